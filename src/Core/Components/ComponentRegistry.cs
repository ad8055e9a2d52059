/*
 * Keeps game components in two lists, pending and initialized, and drives them once per frame.
 * Update drops null entries, moves at most one pending component into the initialized list once
 * its InitializeComponent succeeds, then updates the initialized components grouped by priority.
 * Find searches both lists, and DeinitializeComponents tears down the initialized components and
 * empties both lists.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

namespace GalsaNia.BW.Game.Core.Components
{
    public class ComponentRegistry
	{
		private List<GameComponent> _pendingInitialization = new List<GameComponent>();
		private List<GameComponent> _initializedComponents = new List<GameComponent>();

		public IEnumerable<GameComponent> Pending { get { return _pendingInitialization; } }
		public IEnumerable<GameComponent> Initialized { get { return _initializedComponents; } }

		/// <summary>
		/// Lazily yields initialized components whose IsLoadingComplete is false; pending
		/// components are never included.
		/// </summary>
		public IEnumerable<GameComponent> Loading {
			get
			{
				foreach (GameComponent each in _initializedComponents)
				{
					if (!each.IsLoadingComplete) yield return each;
				}
			}
		}

		public void Register(GameComponent gameComponent) {
			_pendingInitialization.Add(gameComponent);
		}

		public void Update(float deltaTime)
		{
			_initializedComponents = _initializedComponents.Where(each => each != null).ToList();
			// Initialization runs before the update passes, so a component that succeeds here is
			// also updated in this same call.
			InitializePendingComponents();
			UpdateComponents(deltaTime);
		}

        private void UpdateComponents(float deltaTime) {
			// Three passes run all Early components, then all Default, then all Late; within a
			// group the order is the list order left by Sort.
			foreach (var component in _initializedComponents.Where(component => component.Priority == GameComponent.UpdatePriority.Early))
			{
				component.UpdateComponent(deltaTime);
			}
			foreach (var component in _initializedComponents.Where(component => component.Priority == GameComponent.UpdatePriority.Default))
			{
				component.UpdateComponent(deltaTime);
			}
			foreach (var component in _initializedComponents.Where(component => component.Priority == GameComponent.UpdatePriority.Late))
			{
				component.UpdateComponent(deltaTime);
			}
		}
		
        private void InitializePendingComponents() {
			if (_pendingInitialization.Count == 0) return;

			UnityEngine.Resources.UnloadUnusedAssets();
			Debug.Log("Pending: " + _pendingInitialization.Count);

			var initializationFinished = new List<GameComponent>();
			// The loop never gets past the first component: success moves it over via break, and
			// failure returns and leaves it pending to retry on the next Update. Pending
			// components therefore initialize one per call, in list order.
			foreach (var component in _pendingInitialization) {
				var initialized = component.InitializeComponent();
				if (initialized) {
					component.Initialized = true;
					initializationFinished.Add(component);
					break;
				}
				else return;
			}
			foreach (var component in initializationFinished) {
				_pendingInitialization.Remove(component);
				_initializedComponents.Add(component);
			}
			_initializedComponents.Sort();
		}

		public void DeinitializeComponents() {
			foreach (var component in _initializedComponents) {
				component.DeinitializeComponent();
				component.Initialized = false;
			}
			_initializedComponents.Clear();
			// Pending components are dropped without a DeinitializeComponent call.
			_pendingInitialization.Clear();
		}
		
		public T Find<T>() where T : GameComponent 
		{
			_initializedComponents = _initializedComponents.Where(each => each != null).ToList();
			_pendingInitialization = _pendingInitialization.Where(each => each != null).ToList();
			// Pending components take precedence over initialized ones, the first match in list
			// order wins, and the result is null when no component is of type T.
			var result = _pendingInitialization.Find(c => c is T) as T;
			if (result == null) result = _initializedComponents.Find(c => c is T) as T;
			return result;
		}
	}
}
