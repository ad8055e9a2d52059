/*
 * Keeps a registry of view models by name, one current window with a stack of earlier windows for
 * Back, and at most one open dialog. InitializeComponent lets each window register itself, then
 * shows StartWindow and, if present, a window named in the startup info. Every ShowWindow overload
 * ends in the one taking a ViewModel. That overload hides the current window, optionally pushes
 * it, then shows the new one. Dialogs are tracked apart from windows and never touch the window
 * stack.
 */
using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    using System.Collections.Generic;

    using GalsaNia.BW.Game.Unity.Viewmodels;

    using UnityEngine;
    
    /// <summary>
    /// The window manager contains <see cref="ViewModel" />s. It can
    /// show ony of the windows or dialogs.
    /// </summary>
    [AddComponentMenu("GalsaNia/Battleworlds/Game Components/Window Manager")]
    
    public class WindowManagerComponent : GameComponent
    {
        public delegate void OnFinishDelegate();

        /// <summary>
        /// Registering the same name again replaces the earlier view model.
        /// </summary>
        private Dictionary<string, ViewModel> _registeredViewmodels;
        /// <summary>
        /// Holds windows that were hidden by a newer one, so Back can show them again in reverse
        /// order.
        /// </summary>
        protected Stack<ViewModel> _windowStack;
        protected ViewModel _currentWindow;
        protected PopupViewModel _currentDialog;

        public WindowManagerComponent()
        {
            _registeredViewmodels = new Dictionary<string, ViewModel>();
            _windowStack = new Stack<ViewModel>();
        }

        public ViewModel[] Windows;
        public ViewModel StartWindow;

        /// <summary>
        /// Returns false if StartWindow exists but has not finished loading, with startup info left
        /// in place for a later call. Otherwise it shows the start window, then the startup window
        /// by name, which pushes the start window onto the stack. It then clears StartupInfo so it
        /// is used only once.
        /// </summary>
        public override bool InitializeComponent()
        {
            base.InitializeComponent();
            foreach (var window in Windows) 
            {
                window.RegisterViewmodel(this);                
            }

            _currentWindow = StartWindow;
            if (StartWindow != null)
            { 
                if (StartWindow.IsLoadingComplete)
                { 
                    StartWindow.Show();
                }
                else
                {
                    return false;
                }
            }

            if (GameApp.StateHandler != null && GameApp.StateHandler.StartupInfo != null)
            {


                var info = GameApp.StateHandler.StartupInfo;
                if (info != null)
                {
                    if ( !String.IsNullOrEmpty( info.StartWindowName ) &&  _registeredViewmodels.ContainsKey(info.StartWindowName))
                    { 
                        if (!String.IsNullOrEmpty(info.StartWindowParams))
                            ShowWindow(info.StartWindowName, info.StartWindowParams, false);
                        else
                            ShowWindow(info.StartWindowName, false);
                    }
                }

                GameApp.StateHandler.StartupInfo = null;
            }

            return true;
        }

        /// <summary>
        /// Deregisters every view model and empties the registry; the current window and stack are
        /// left as they are.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();

            foreach (var pair in _registeredViewmodels)
            {                
                pair.Value.Deregister(this);

            }
            _registeredViewmodels.Clear();
            
        }

        public void RegisterViewmodel(ViewModel vm, String name)
        {
            _registeredViewmodels[name] = vm;
        }
        
        /// <summary>
        /// An unknown name throws; a registered view model that isn't a T comes back as null.
        /// </summary>
        public T GetViewModel<T>(String name) where T : ViewModel
        {
            if (_registeredViewmodels.ContainsKey(name))
            {
                return _registeredViewmodels[name] as T;
            }

            throw new KeyNotFoundException("No Popup for " + name + " registered");
        }

        public void HideCurrentWindow()
        {
            HideCurrentWindow(null);
        }

        /// <summary>
        /// The hidden window is pushed so Back can return to it; onFinish runs only if a window was
        /// open.
        /// </summary>
        public virtual void HideCurrentWindow(OnFinishDelegate onFinish)
        {            
            if (_currentWindow != null)
            {
                _currentWindow.Hide();
                _windowStack.Push(_currentWindow);
                _currentWindow = null;

                if (onFinish != null)
                {
                    onFinish();
                }
            }        
        }

        public void ShowWindow(ViewModel window, bool isModal)
        {
            ShowWindow(window, null, true, null, isModal);
        }

        public void ShowWindow(ViewModel window, bool pushCurrent, bool isModal)
        {
            ShowWindow(window, null, pushCurrent, null, isModal);
        }

        public void ShowWindow(ViewModel window, bool pushCurrent, OnFinishDelegate onFinish, bool isModal)
        {
            ShowWindow(window, null, pushCurrent, onFinish, isModal);
        }

        /// <summary>
        /// Order matters: the old window is hidden before the new one is shown, and Parameters are
        /// set before Show so the window can read them. Null parameters clear any earlier ones.
        /// </summary>
        public virtual void ShowWindow(ViewModel window, String[,] parameters, bool pushCurrent, OnFinishDelegate onFinish, bool isModal)
        {
            if (_currentWindow != null)
            {                
                _currentWindow.Hide();
                if (pushCurrent)
                {
                    _windowStack.Push(_currentWindow);
                }
            }
            _currentWindow = window;
            _currentWindow.Parameters = parameters;
            _currentWindow.Show();
            if (onFinish != null)
            {
                onFinish();
            }
        }

        public void ShowWindow(String window, bool isModal)
        {
            // Passes an empty 0×0 array, not null.
            ShowWindow(window, new String[0, 0], isModal);
        }

        public void ShowWindow(String window, String parameters, bool isModal)
        {
            ShowWindow(window, parseParameters(parameters), isModal);
        }

        /// <summary>
        /// "a=1,b=2" gives rows {a,1} and {b,2}. A part without exactly one '=', such as "x" or
        /// "x=1=2", leaves its row as two nulls. An empty string still yields one null row.
        /// </summary>
        private static String[,] parseParameters(String parameters)
        {
            var parts = parameters.Split(new[] { ',' });

            var arr = new String[parts.Length, 2];

            for (var i = 0; i < parts.Length; i++)
            {
                var fields = parts[i].Split(new[] { '=' });

                if (fields.Length==2)
                {
                    arr[i,0] = fields[0];
                    arr[i,1] = fields[1];
                }
                
            }

            return arr;
        }

        public void ShowWindow(String window, String[,] parameters, bool isModal)
        {
            ShowWindow(window, parameters, null, isModal);   
        }

        public void ShowWindow(String window, OnFinishDelegate onFinish, bool isModal)
        {
            ShowWindow(window, null, onFinish, isModal);
        }

        public virtual void ShowWindow(String window, String[,] parameters, OnFinishDelegate onFinish, bool isModal)
        {
            // Throws KeyNotFoundException for a name that was never registered.
            ViewModel vm = GetViewModel<ViewModel>(window);
            ShowWindow(vm, parameters, true, onFinish, isModal);
        }

        /* 
         * User navigation Back button.
         * 
         * Removes one level of windows of previously shown menus.
         * If no previous window is left, the current window is hidden
         * and the stack is cleared.
         * 
         */
        public virtual void Back(OnFinishDelegate onFinish, bool isModal)
        {
            if (_windowStack.Count > 0)
            {
                var view = _windowStack.Pop();
                // pushCurrent is false, so the window being left is dropped instead of returning
                // to the stack.
                ShowWindow(view, null, false, onFinish, isModal);
            }
            else
            {
                // Hiding pushes the current window, and the callback then clears the stack so
                // nothing is left. If no window is open, the callback and onFinish don't run.
                this.HideCurrentWindow(() =>
                    {
                        this.ClearStack();
                        if (onFinish != null) onFinish();
                    });
            }
        }

        public void Back()
        {
            Back(null, false);
        }

        public virtual void ShowMessageBox(string title, string message, PopupViewModel.DialogResult buttons, PopupViewModel.DialogCloseDelegate onClose)
        {
            // This version only writes to the log; the buttons and close callback are not acted on
            // here.
            Debug.Log( title + ": " + message);            
        }

        public void ShowDialog(PopupViewModel popup, PopupViewModel.DialogCloseDelegate onClose) 
        {
            ShowDialog(popup, onClose,null);
        }

        public virtual void ShowDialog(PopupViewModel popup, PopupViewModel.DialogCloseDelegate onClose, OnFinishDelegate onFinish)
        {
            // While a dialog is open, a new request is ignored and its onFinish is not called.
            if ( _currentDialog == null) 
            {
                _currentDialog = popup;
                popup.ShowDialog(onClose);
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }

        public void ShowDialog(String popup, PopupViewModel.DialogCloseDelegate onClose) 
        {
            ShowDialog(popup, onClose, null);
        }

        public virtual void ShowDialog(String popup, PopupViewModel.DialogCloseDelegate onClose, OnFinishDelegate onFinish)
        {
            ShowDialog(GetViewModel<PopupViewModel>(popup), onClose, onFinish);
        }

        public void HideDialog(PopupViewModel.DialogResult result) 
        {
            HideDialog(result, null);
        }
        
        public virtual void HideDialog(PopupViewModel.DialogResult result, OnFinishDelegate onFinish)
        {
            if ( _currentDialog != null) 
            {
                _currentDialog.Close(result);
                // Clearing the field after Close lets the next ShowDialog go through.
                _currentDialog = null;
                if (onFinish != null)
                {
                    onFinish();
                }
            }
        }

        public void ClearStack()
        {
            _windowStack.Clear();
        }

        public void ClearCurrentWindow()
        {
            // Drops the reference without hiding the window or pushing it onto the stack.
            _currentWindow = null;
        }

        public bool IsActive(ViewModel viewModel)
        {
            return _currentWindow == viewModel;
        }

        public bool IsWindowOpen()
        {
            return _currentWindow != null;
        }

        public bool IsDialogOpen()
        {
            return _currentDialog != null;
        }

        public string GetCurrentWindowName()
        {
            if (_currentWindow  ==null )
            {
                return null;
            }
            return _currentWindow.Name();
        }

        public ViewModel getCurrentWindow()
        {
            return _currentWindow;
        }
    }
}
