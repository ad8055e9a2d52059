/*
 * Stores a named, categorized value of type T and raises Changed with the old and new value when
 * Value receives a different value; subclasses may write _value directly to skip the event.
 */
using System;

namespace GalsaNia.BW.Game.Core.Game
{
	public abstract class BaseSetting<T>
	{
		private string _name;
		private string _category;
		protected T _value;

		public BaseSetting(string name, string category)
		{
			_name = name;
			_category = category;
		}

		public string Name {
			get { return _name; }
		}

		public string Category {
			get { return _category; }
		}

		public T Value {
			get { return _value; }
			set {
				// Null is tested first so Equals is never called on a null reference.
				if (_value == null || !_value.Equals(value)) {
					T lastValue = _value;
					_value = value;
					NotifyChanged (lastValue, _value);
				}
			}
		}

		private void NotifyChanged(T oldValue, T newValue) {
			if (ChangedInvoker != null)
				ChangedInvoker(this,new ValueChangedEventArgs<T>(Name, oldValue, newValue));
		}

		private EventHandler<ValueChangedEventArgs<T>> ChangedInvoker;
		
		public event EventHandler<ValueChangedEventArgs<T>> Changed {
			add { ChangedInvoker += value; }
			remove { ChangedInvoker -= value; }
		}
	}
}
