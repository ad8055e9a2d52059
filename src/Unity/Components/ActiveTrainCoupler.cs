/*
 * Gives a coupler lightning links to the unit coupled at its end of the hitch (front or back).
 * Update polls the hitch each frame, and when the coupled unit changes it queues a rebuild. For a
 * new partner, one shared SyncJob goes on both units, then a code job on this unit, so the rebuild
 * waits until both have finished their current jobs. With no partner, the rebuild runs at once and
 * leaves no links. Each tagged child gets one lightning aimed at the partner's matching passive
 * coupler.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Unity.Units;
using UT = UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class ActiveTrainCoupler : TrainCoupler
    {
        private List<TrainCouplerLightning> _lightnings = new List<TrainCouplerLightning>();

        private List<UT.Transform> _sourceTransforms = new List<UT.Transform>();

        UnitController _registeredUnit = null; // The other unit after coupling finished
        public UT.Material Material;

        protected override bool CheckPosition()
        {
            // True when x and z share a sign or x is zero, e.g. x=0.5, z=-1 gives signs 1 and -1,
            // so false.
            return System.Math.Sign( _positionInRoot.x ) == System.Math.Sign( _positionInRoot.z ) || System.Math.Sign( _positionInRoot.x ) == 0;
        }

        /// <summary>
        /// Holds the hitch's partner at once, so a changed partner queues only one refresh, while
        /// _registeredUnit updates only when the callback runs.
        /// </summary>
        UnitController _queuedRegisteredUnit = null;

        public override void Update()
        {
			if( _unitController == null )
				return;

            base.Update();

            var newCoupledUnit = _front ? _unitController.Manager.GetUnitControllerByUnit( _hitch.FrontCoupledUnit ) : _unitController.Manager.GetUnitControllerByUnit( _hitch.BackCoupledUnit );

            if( newCoupledUnit != _queuedRegisteredUnit )
            {
                RefreshRegisteredUnit( newCoupledUnit );
            }

            foreach( var lightning in _lightnings )
            {
                // Uses the queued unit, so links hide as soon as the partner changes, even before
                // the rebuild.
                lightning.Visible = ( _unitController.GetUnitGameObject().activeInHierarchy && _queuedRegisteredUnit != null && _queuedRegisteredUnit.GetUnitGameObject().activeInHierarchy );

                lightning.Update();
            }
        }

        void RefreshRegisteredUnit( UnitController newCoupledUnit )
        {
            _queuedRegisteredUnit = newCoupledUnit;

            var callback = new CallbackAnimationJob.AnimationCallback(
                () =>
            {
                // When set to null, the old links are detached and CreateLightnings returns early,
                // leaving none.
                _registeredUnit = newCoupledUnit;

                foreach( var lightning in _lightnings )
                    lightning.Detach();

                _lightnings.Clear();

                CreateLightnings();
            } );

            if( newCoupledUnit != null )
            { // Wait till both units have finished their current jobs first
                var sj = new SyncJob( new[] { _unitController, newCoupledUnit } );

                _unitController.AddJob( sj );
                newCoupledUnit.AddJob( sj );
                _unitController.AddCodeJob( callback );
            }
            else // Ok, 1 unit only
                callback();
        }

        private void CreateLightnings()
        {
            if( _registeredUnit == null )
                return;
            
            // Finds which end of the partner faces this unit; First throws if the partner has no
            // HitchModule or no matching PassiveTrainCoupler.
            bool toFront = _registeredUnit.GetUnit().Modules.OfType<HitchModule>().First().FrontCoupledUnit == _unitController.GetUnit();

            foreach( var ts in _sourceTransforms )
            {
                _lightnings.Add( new TrainCouplerLightning(

                    transform,
                    _registeredUnit.GetComponentsInChildren<PassiveTrainCoupler>().First( eachChild => eachChild.Front == toFront ).transform,
                    Material,
                    ts.localPosition
                ) );
            }
        }

        public override void Start()
        {
            base.Start();

            // Start points are gathered once, so tagged children added later get no lightning.
            foreach( UT.Transform child in gameObject.transform )
            {
                if( child.gameObject.tag == "TrainCouplerStartPoint" )
                    _sourceTransforms.Add( child );
            }
        }
    }

}
