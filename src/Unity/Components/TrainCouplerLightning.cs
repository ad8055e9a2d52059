/*
 * Draws a pulsing white line between two coupler transforms on each Update while Visible is set,
 * using a BatchedLine whose helper GameObject is parented under the start transform. The color is
 * held in static fields and recomputed at most once per frame, so every instance pulses in step.
 * Detach unparents and destroys the helper object.
 */
using System.Collections.Generic;

using GalsaNia.BW.Game.Unity.Rendering;

using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
	internal class TrainCouplerLightning
	{
		private const float MaxAngle = 0.13962634f;
		private const float Width = 0.1f;
		private const float ColorCycleLength = 1f;
		private const float ColorEffectAmplitude = 0.2f;
		private const float Pi2 = 6.2831855f;
		private const float ColorEffectReference = 0.4f;

		/// <summary>
		/// Frame number of the last color calculation, so any number of instances share one result
		/// per frame.
		/// </summary>
		private static int _colorUpdateFrame;
		private static Color _color;

		private readonly BatchedLine _line;
		private readonly Transform _startTransform;
		private readonly Transform _endTransform;
		private readonly Vector3 _localDisplacement;
		private readonly List<Vector3> _rendererPoints;
		private readonly List<Vector3> _directions;
		private readonly GameObject _gameObject;

		private bool _visible;

		public TrainCouplerLightning(Transform startTransform, Transform endTransform, 
		                             Material material,
		                             Vector3 localDisplacement)
		{
			_rendererPoints = new List<Vector3>();
			_directions = new List<Vector3>();
			_startTransform = startTransform;
			_endTransform = endTransform;
			_localDisplacement = localDisplacement;
			_gameObject = new GameObject("TrainCouplerLightning");
			_line = new BatchedLine();
			_line.material = material;
			_line.SetWidth(Width);
			_line.SetTransforms(startTransform, endTransform);
			_gameObject.transform.parent = startTransform;
		}

		public void Detach()
		{
			_gameObject.transform.parent = null;
			Object.Destroy(_gameObject);
		}

		public void Update()
		{
			// The helper object's active state follows Visible; hidden lines skip the color update
			// and drawing.
			_gameObject.SetActive(Visible);
			if (!Visible) return;
			ConditionallyUpdateColor();
			_line.SetColor(_color);
			_line.Draw();
		}

		public bool Visible { get => _visible; set => _visible = value; }

		private static void ConditionallyUpdateColor()
		{
			if (_colorUpdateFrame == Time.frameCount) return;
			_colorUpdateFrame = Time.frameCount;
			float time = (Time.time / ColorCycleLength);
			// Keeps only the fractional part as the cycle phase; for example, Time.time 2.25 gives
			// 0.25.
			time -= (int)time;
			_color = GetLineColor(time);
		}

		private static Color GetLineColor(float time)
		{
			// Sine swings lerp between 0.2 and 0.6 around 0.4; phase 0.25 gives sin 1, so lerp is
			// 0.6, meaning all channels and alpha are 0.6.
			float lerp = ColorEffectReference + (Mathf.Sin(time * Pi2) * ColorEffectAmplitude);
			return Color.Lerp(Color.clear, Color.white, lerp);
		}
	}
}
