/*
 * Holds an ordered list of trigger actions and passes execution, game registration and disposal on
 * to each one in list order. Disposal is guarded by a flag, so only the first call does any work.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Triggers;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
	public class ActionCollection : List<Action>, IEnumerable<Action>, IDisposable
	{
		[NonSerialized]
		private bool _disposed = false;

		/// <summary>
		/// The context, which may be null, is passed unchanged to every action.
		/// </summary>
		internal void ExecuteAll (IEventContext context = null)
		{
			foreach (var action in this)
				action.Execute (context);
		}

		#region IDisposable 

		public void Dispose ()
		{
			Dispose (true);
			GC.SuppressFinalize (this); 
		}

		/// <summary>
		/// Child actions are disposed only on an explicit Dispose call; the finalizer path skips
		/// them and just sets the flag.
		/// </summary>
		protected virtual void Dispose (bool explicitCall)
		{
			if (_disposed)
				return;

			if (explicitCall) {
				foreach (var action in this)
					action.Dispose ();
			}

			_disposed = true;
		}

		~ActionCollection()
		{
			Dispose (false);
		}

		#endregion

		#region Delegate methods

		public void RegisterWithGame (Core.Game.GameInstance game)
		{
			foreach (var action in this)
				action.RegisterWithGame (game);
		}

		public void UnregisterFromGame ()
		{
			foreach (var action in this)
				action.UnregisterFromGame ();
		}

		#endregion
	}
}
