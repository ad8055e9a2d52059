using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Unity.Game;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// A class representing a updatable, visible component that is part of the game.
    /// </summary>
    /// <remarks>
    /// All Unity MonoBehaviour scripts should be derived from this class instead of the original ones.
    /// This class provides a unified way to access the main game, the main game view, the Game data and the
    /// central simulation, and also a priority / dependency system.
    /// </remarks>
    public class GameComponent : MonoBehaviour, System.IComparable<GameComponent>
    {
        /// <summary>
        /// Never is the last member, so CompareTo sorts never-updated components after Late ones;
        /// IsUpdateRequired returns false only for Never.
        /// </summary>
        public enum UpdatePriority { Early, Default, Late, Never }

        /// <summary>
        /// Shared static edge length used for hex mesh generation, e.g. by the fog of war meshes.
        /// </summary>
        public static float HexEdge = 1;

		private bool _initialized = false;

        /// A user defined priority value for ordering
        public UpdatePriority Priority = UpdatePriority.Default;

        private GameApplication _gameApp = null;

        public GameComponent()
        {
        }

        public virtual bool IsUpdateRequired
        {
            get { return Priority != UpdatePriority.Never; }
        }

        /// <summary>
        /// Orders only by Priority; components with equal priority compare as 0, so their relative
        /// order depends on the sort used. Throws on a null argument.
        /// </summary>
        public int CompareTo(GameComponent obj)
        {
            return Priority.CompareTo(obj.Priority);
        }

        /// <summary>
        /// Register the component on the central application instance if it exists, otherwise wait for it to be initialized.
        /// </summary>
        public void Awake()
        {
            // If Awake runs before the application exists, registration is deferred to the
            // OnGameInitialized event; the handler is never unsubscribed here.
            if (GameApplication.Instance == null) {
                GameApplication.OnGameInitialized += OnGameInitialized;
            } else {
                OnGameInitialized(GameApplication.Instance);
            }
        }

        private void OnGameInitialized(GameApplication instance)
        {
            // GameApp stays null until this runs, so Game and anything using GameApp must not be
            // touched before registration.
            _gameApp = instance;
            _gameApp.Components.Register(this);
        }

        /// <summary>
        /// Retrieves the central application instance game controller.
        /// </summary>
        public GameApplication GameApp
        {
            get { return _gameApp; }
        }

        /// <summary>
        /// Retrieves the current games data controller.
        /// </summary>
        public GameInstance Game
        {
            // Throws a NullReferenceException while the component is not yet registered.
            get { return _gameApp.Game; }
        }

        public virtual bool IsLoadingComplete
        {
            get { return true; }
        }

        /// <summary>
        /// Initialization method of this component is called each time a new game is started.
        /// </summary>
        /// <returns>true if the component is successfully initialized, otherwise false.</returns>
        public virtual bool InitializeComponent()
        {
            Debug.Log(name + " wird initialisiert.");
            return true;
        }

        /// <summary>
        /// Deinitialise the component.
        /// </summary>
        public virtual void DeinitializeComponent()
        {
        }

        /// <summary>
        /// Update the component.
        /// </summary>
        /// <param name="deltaTime">The number of seconds since the last update.</param>
        public virtual void UpdateComponent(float deltaTime)
        {
        }

		/// <summary>
		/// Not set anywhere in this class; callers decide when a component counts as initialized.
		/// </summary>
		public bool Initialized {
			get => _initialized;
			set => _initialized = value;
		}
    }
}
