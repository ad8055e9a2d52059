/*
 * On Start, the coupler finds the UnitController on unitGO's parent and records its own position
 * in that parent's local space. It then gets the unit's first HitchModule and decides whether it
 * is the front coupler. Subclasses must override CheckPosition, because the base version throws.
 */
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Utils;
using UnityEngine;
using System;
using Logger = GalsaNia.BW.Game.Core.Utils.Logger;

namespace GalsaNia.BW.Game.Unity.Components
{
	public class TrainCoupler : MonoBehaviour
	{
		public GameObject unitGO;

		protected bool _front;
		protected HitchModule _hitch;
		protected UnitController _unitController;
		protected Vector3 _positionInRoot;

		public virtual void Update() {}

		public virtual void Start ()
		{
			InitializeUnitController();
			// Without a controller, the hitch and the front flag stay unset and CheckPosition is
			// never reached.
			if (_unitController == null) return;
			InitializeHitchModule();
			InitializeIsFront();
			if (!CheckPosition())
				Logger.Log("TrainCoupler is mounted incorrectly", LogLevel.Error);
		}

		public bool Front { get { return _front; } }

		protected virtual bool CheckPosition() { throw new NotImplementedException("CheckPosition not overridden"); }

		private void InitializeIsFront()
		{
			// A local z of 1.5 gives a front coupler, and a z of 0 or below gives a rear one.
			_front = _positionInRoot.z > 0;
		}

		private void InitializeHitchModule()
		{
			_hitch = _unitController.GetUnit().Modules.FindFirst<HitchModule>();
		}

		private void InitializeUnitController()
		{
			if (unitGO.transform.parent == null)
			{
				Logger.Log("unitGO for TrainCoupler not specified", LogLevel.Error);
				return;
			}

			_positionInRoot = unitGO.transform.parent.InverseTransformPoint(transform.position);
			_unitController = unitGO.transform.parent.gameObject.GetComponent<UnitController>();
		}
	}
}
