/*
 * Forwards press, click and tooltip events from a UI object to the nearest ViewModel, found on the
 * object itself or on one of its parents. OnPress(true) resets a hold timer, and Update adds frame
 * time to it while the press lasts. Once the hold passes tooltipTime, the tooltip is shown, and it
 * is hidden again on release. OnClick only reaches the ViewModel if the press lasted less than
 * tooltipTime. For example, a 0.4 s press clicks, while a 1.2 s press shows a tooltip and its
 * click is ignored.
 */
using UnityEngine;
using GalsaNia.BW.Game.Unity;

namespace GalsaNia.BW.Game.Unity.Viewmodels {
    [AddComponentMenu("GalsaNia/Battleworlds/GUI/UIElement")]
    public class UIElement : MonoBehaviour
    {
        /// <summary>
        /// When this is set in advance, the search up the hierarchy is skipped; otherwise it caches
        /// the first ViewModel found.
        /// </summary>
        public ViewModel viewModel;
        
        public string UITag;
        
        /// <summary>
        /// The hold time, in seconds, that separates a click from a tooltip; the same value is
        /// shared by every element.
        /// </summary>
        private static float tooltipTime = 1.0f;
        
        private void OnClick() {
            if (_timePressed < tooltipTime) {
                Viewmodels.ViewModel viewModel = FindViewmodel(transform);
                if (viewModel != null)
                    viewModel.OnClick(this);
            }
        }
        
        private void OnPress(bool down) {
            if (down) {
                // The timer is only reset when a press begins, so a click after release reads the
                // total length of that hold.
                _timePressed = 0.0f;
            }
            else {
                if (_tooltipActive) {
                    _tooltipActive = false;
                    Viewmodels.ViewModel viewModel = FindViewmodel(transform);
                    if (viewModel != null)
                        viewModel.OnTooltip(this, false);
                }
            }
            if (_pressed != down) {
                _pressed = down;
            }
        }
        
        private void Update() {
            if (_pressed) {
                _timePressed+= Time.deltaTime;
                // The _tooltipActive check makes sure the tooltip opens only once per hold, even
                // though Update keeps running.
                if (_timePressed > tooltipTime && !_tooltipActive) {
                    _tooltipActive = true;
                    Viewmodels.ViewModel viewModel = FindViewmodel(transform);
                    if (viewModel != null)
                        viewModel.OnTooltip(this, true);
                }
            }
        }
        
        /// <summary>
        /// Returns the cached or assigned ViewModel if there is one; otherwise it checks this
        /// transform and then each parent in turn, caches the first match and returns null at the
        /// root.
        /// </summary>
        private Viewmodels.ViewModel FindViewmodel(Transform transform) {
            if (viewModel != null)
                return viewModel;
            Viewmodels.ViewModel viewmodel = transform.GetComponent<Viewmodels.ViewModel>();
            if (viewmodel) {
                viewModel = viewmodel;
                return viewmodel;
            }
            if (transform.parent != null)
                return FindViewmodel(transform.parent);
            return null;
        }
        
        private bool _pressed;
        
        private float _timePressed;
        
        private bool _tooltipActive;
    } // end of class UIElement
} // end of namespace GalsaNia.BW.Game.Unity.Viewmodels
