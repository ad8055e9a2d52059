/*
 * Keeps a list of area change trackers and relays each area change that any of them raises to the
 * subscribers of its own OnAreaChanged event. Adding, inserting or assigning an item attaches the
 * list's handler to that item's event. Removing, clearing or replacing an item detaches it. All
 * other list operations pass straight through to an inner List.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core {
	public class AreaChangeTrackerList : IList<AreaChangeTracker>, IAreaChangeTracker {
		private IList<AreaChangeTracker> _trackers = new List<AreaChangeTracker>();

		private void RegisterItem(AreaChangeTracker item) {
			item.OnAreaChanged += OnItemAreaChanged;
		}

		private void UnregisterItem(AreaChangeTracker item) {
			item.OnAreaChanged -= OnItemAreaChanged;
		}

		private EventHandler<AreaChangeEventArgs> OnAreaChangedInvoker;
		private void OnItemAreaChanged(object sender, AreaChangeEventArgs e) {
			// The sender passed on is the tracker that raised the change, not this list, and the
			// null check covers the case where nobody has subscribed.
			if(OnAreaChangedInvoker != null) OnAreaChangedInvoker(sender, e);
		}
		public event EventHandler<AreaChangeEventArgs> OnAreaChanged {
			add {
				OnAreaChangedInvoker += value;
			}

			remove {
				OnAreaChangedInvoker -= value;
			}
		}

		public IEnumerator<AreaChangeTracker> GetEnumerator() {
			return _trackers.GetEnumerator();
		}

		public void Add(AreaChangeTracker item) {
			RegisterItem(item);
			_trackers.Add(item);
		}

		public void Clear() {
			foreach(AreaChangeTracker item in _trackers) {
				UnregisterItem(item);
			}
			_trackers.Clear();
		}

		public bool Contains(AreaChangeTracker item) {
			return _trackers.Contains(item);
		}

		public void CopyTo(AreaChangeTracker[] array, int arrayIndex) {
			_trackers.CopyTo(array, arrayIndex);
		}

		public bool Remove(AreaChangeTracker item) {
			UnregisterItem(item);
			return _trackers.Remove(item);
		}

		public int Count {
			get {
				return _trackers.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return _trackers.IsReadOnly;
			}
		}

		public int IndexOf(AreaChangeTracker item) {
			return _trackers.IndexOf(item);
		}

		public void Insert(int index, AreaChangeTracker item) {
			RegisterItem(item);
			_trackers.Insert(index, item);
		}

		public void RemoveAt(int index) {
			// Reading the item first means an out-of-range index throws before any handler is
			// detached.
			UnregisterItem(_trackers[index]);
			_trackers.RemoveAt(index);
		}

		public AreaChangeTracker this[int index] {
			get {
				return _trackers[index];
			}
			set {
				AreaChangeTracker old = _trackers[index];
				// Null slots are skipped because accessing the event of a null item would throw.
				if(old != null) UnregisterItem(old);
				if(value != null) RegisterItem(value);
				_trackers[index] = value;
			}
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}
	}
}
