/*
 * Swaps the scene ambient light to AmbientColor only while this camera renders, then restores the
 * saved value so other cameras are unaffected.
 */
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
	[AddComponentMenu( "GalsaNia/Battleworlds/UnitPreview Camera" )]
	class UnitPreviewCameraComponent : MonoBehaviour
	{
		public Color AmbientColor;
		Color _oldColor;

		void OnPreRender()
		{
			if( !camera )
				return;

			_oldColor = RenderSettings.ambientLight;
			RenderSettings.ambientLight = AmbientColor;
		}

		void OnPostRender()
		{
			if( !camera )
				return;

			RenderSettings.ambientLight = _oldColor;
		}
	}
}
