using System;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Components;

namespace GalsaNia.BW.Game.Unity.Viewmodels {
    /// <summary>
    /// Base class for UI screens run as game components. Show and Hide switch every direct child
    /// object on or off and then call the OnShow or OnHide hooks. Clicks from UIElements are sent
    /// to handlers that subclasses register under the element's object name. While the screen is
    /// visible, a fresh Escape press calls onCloseDelegate. The class also offers translation
    /// helpers that turn literal "\n" into line breaks, and a lookup of key/value pairs in the
    /// Parameters table.
    /// </summary>
    public class ViewModel : GameComponent {
        protected bool escPressed = false;
        
        public ViewModel(string name) {
            _name = name;
        }
        
        /// <summary>
        /// Initialization succeeds only if the base succeeds and a WindowManagerComponent is found;
        /// the sound manager may be left null.
        /// </summary>
        public override bool InitializeComponent() {
            if (base.InitializeComponent()) {
                _windowManagerComponent = GameApp.Components.Find<WindowManagerComponent>();
                _soundManagerComponent = GameApp.Components.Find<SoundManagerComponent>();
                return _windowManagerComponent != null;
            }
            else {
                return false;
            }
        }
        
        public override void DeinitializeComponent() {
            base.DeinitializeComponent();
            _windowManagerComponent = null;
            _soundManagerComponent = null;
        }
        
        public override void UpdateComponent(float deltaTime) {
            base.UpdateComponent(deltaTime);
            bool escJustPressed = Input.GetKeyDown(KeyCode.Escape);
            // Fires only on a frame where Escape goes down and the stored escPressed differs, and
            // only if a close delegate is set.
            if (IsVisible && escJustPressed && escJustPressed != escPressed
                && onCloseDelegate != null) {
                Debug.Log(this + ", " + onCloseDelegate);
                onCloseDelegate();
            }
            // Records this frame's key-down state so the next frame can compare against it.
            escPressed = escJustPressed;
        }
        
        /// <summary>
        /// The factory is looked up once, on first access, and its Translator is set to the app's
        /// I18n at that moment.
        /// </summary>
        public IWidgetFactory Factory {
            get {
                if (_factory == null) {
                    _factory = GameApp.Components.Find<IWidgetFactory>();
                    _factory.Translator = GameApp.I18n;
                }
                return _factory;
            }
        }

        protected delegate void UIElementClickHandler();
        
        public bool IsVisible {
            get { return _visible; }
        }
        
        public string[,] Parameters {
            get {
                // An unset table becomes an empty 0x2 array, so the parameter loops run zero times
                // and no null check is needed.
                if (_parameters == null) _parameters = new string[0, 2];
                return _parameters;
            }
            set {
                _parameters = value;
            }
        }
        
        public void RegisterViewmodel(WindowManagerComponent windowManager) {
            _windowManagerComponent = windowManager;
            _windowManagerComponent.RegisterViewmodel(this, _name);
        }
        
        /// <summary>
        /// Only clears the stored reference; the manager passed in is not used.
        /// </summary>
        public void Deregister(WindowManagerComponent windowManagerComponent) {
            _windowManagerComponent = null;
        }
        
        public GameObject FindGameObject(string name) {
            return FindGameObjectIn(name, gameObject.transform);
        }
        
        /// <summary>
        /// Searches depth-first: each child's name is checked before its own subtree, and the first
        /// match is returned. The starting transform itself is never compared.
        /// </summary>
        public GameObject FindGameObjectIn(string name, Transform transform) {
            GameObject result = null;
            foreach (Transform child in transform) {
                if (child.name == name)
                    return child.gameObject;
                result = FindGameObjectIn(name, child);
                if (result) return result;
            }
            return null;
        }
        
        /// <summary>
        /// Returns null both when no object has that name and when the object lacks a component of
        /// type T.
        /// </summary>
        protected T FindUIElementIn<T>(string name, Transform transform) where T : UnityEngine.Component
        {
            GameObject go = FindGameObjectIn(name, transform);
            if (go != null)
                return go.GetComponent<T>();
            return default(T);
        }
        
        protected T GetUIElement<T>(string name)
            where T: UnityEngine.Component
        {
            GameObject go = FindGameObject(name);
            if (go != null)
                return go.GetComponent<T>();
            return null;
        }
        
        public void Toggle() {
            if (_visible) {
                Hide();
            } else {
                Show();
            }
        }
        
        public void Show() {
            // Records whether Escape went down this frame, so the press that opened the screen
            // cannot close it in the same frame's update.
            escPressed = Input.GetKeyDown(KeyCode.Escape);
            _visible = true;
            // Only direct children are toggled; the ViewModel's own object stays active, so its
            // updates and lookups keep working while hidden.
            foreach (Transform child in transform) {
                child.gameObject.SetActive(_visible);
            }
            OnShow();
        }
        
        public void Hide() {
            _visible = false;
            foreach (Transform child in transform) {
                child.gameObject.SetActive(_visible);
            }
            OnHide();
        }

        public virtual void UpdateTranslation() {
        }

        protected virtual void OnShow() {
        }
        
        protected virtual void OnHide() {
        }
        
        public virtual void OnClick(UIElement uIElement) {
            // The handler is chosen by the GameObject name of the clicked element; names with no
            // registered handler are ignored.
            if (_clickHandlers != null && _clickHandlers.ContainsKey(uIElement.name)) _clickHandlers[uIElement.name]();
        }
        
        protected void SetClickHandler(string name, UIElementClickHandler handler) {
            if (_clickHandlers == null) {
                _clickHandlers = new Dictionary<string,UIElementClickHandler>();
            }
            // Registering a name again replaces the earlier handler.
            _clickHandlers[name] = handler;
        }
        
        public string translate(string key, KeyValuePair<string, string>[] tokens) {
            // Translated text may contain the two characters backslash and n, which become a real
            // line break here; the same holds for the two overloads below.
            return BW.Game.GameApp.I18n.Translate(key, tokens).Replace("\\n", "\n");
        }

        public string translate(string key) {
            return BW.Game.GameApp.I18n.Translate(key).Replace("\\n", "\n");
        }

        public string translate(string key, string standard) {
            return BW.Game.GameApp.I18n.Translate(key, standard).Replace("\\n", "\n");
        }

        public virtual void OnTooltip(UIElement uIElement, bool show) {

        }

        public string Name() {
            return _name;
        }

        /// <summary>
        /// Scans the rows in order, comparing column 0 and returning column 1 of the first match.
        /// For example, with {{"id","5"}}, GetParameter("id") returns "5" and GetParameter("x",
        /// "0") returns "0".
        /// </summary>
        protected string GetParameter(string parameter, string standard = null)
        {
            for (int i = 0; i < Parameters.GetLength(0); ++i)
            {
                if (Parameters[i, 0] == parameter)
                    return Parameters[i, 1];
            }
            return standard;
        }

        /// <summary>
        /// Uses the same row scan as GetParameter, but only reports whether the key is present, so
        /// a key whose value is null still counts.
        /// </summary>
        protected bool HasParameter(string parameter)
        {
            for (int i = 0; i < Parameters.GetLength(0); ++i)
            {
                if (Parameters[i, 0] == parameter)
                    return true;
            }
            return false;
        }

        private bool _visible;
        
        private IWidgetFactory _factory;
        
        protected WindowManagerComponent _windowManagerComponent;
        
        protected SoundManagerComponent _soundManagerComponent;
        
        private Dictionary<string, UIElementClickHandler> _clickHandlers;
        
        public Dictionary<object, string> _localizationKeyMap;

        private string _name;

        protected OnClose onCloseDelegate;

        private string[,] _parameters;
    } // end of class ViewModel
} // end of namespace GalsaNia.BW.Game.Unity.Viewmodels
