using System;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Viewmodels
{
    public class PopupViewModel : ViewModel
    {
        #region Const
        /// <summary>
        /// Values are distinct powers of two, so results can be combined into a mask of several
        /// accepted answers.
        /// </summary>
        [Flags]
        public enum DialogResult
        {
            OK = 1,
            YES = 2,
            CANCEL = 4,
            NO = 8
        };
        
        public delegate void DialogCloseDelegate(PopupViewModel popup, DialogResult result);
        #endregion //Const

        #region Variables
        private DialogCloseDelegate _closeDelegate;        //Just one result closebutton pressed and method
        #endregion //Variables


        #region Methods
        public PopupViewModel(string name) : base(name)
        {
            
        }

        public override void UpdateComponent(float deltaTime)
        {
            base.UpdateComponent(deltaTime);
            
            // Escape answers the dialog as CANCEL through the window manager, after the base
            // update has run for this frame.
            if( escPressed ) 
                _windowManagerComponent.HideDialog(DialogResult.CANCEL);
        }

        /// <summary>
        /// Show the dialog with the current configurations
        /// </summary>
        /// <param name="closeDelegate">Delegate that will process the result of the close event</param>
        public void ShowDialog( DialogCloseDelegate closeDelegate )
        {
            Show();
            
            //send it top
             transform.localPosition = new Vector3( transform.localPosition.x, transform.localPosition.y, -20 );   
            
            //set the result close delegate
            _closeDelegate = closeDelegate;  
        }

        /// <summary>
        /// This function closes the pupup and call the delegate callback so it process the result
        /// </summary>
        /// <param name="result"></param>
        public void Close(DialogResult result)
        {
            // Order: the subclass hook runs first, then the caller's callback, then the popup is
            // hidden.
            OnClose();
            
            // With no delegate set, the popup still hides; the result just goes unreported.
            if(_closeDelegate != null) 
                _closeDelegate(this, result);

            Hide();
        }

        protected virtual void OnClose()
        {
            
        }
        #endregion //Methods
    }
}
