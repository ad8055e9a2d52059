/*
 * Holds one dialog step: its text, speaker, follow-up and enter/leave actions, plus an ordered
 * list of transitions; callers read ActiveTransitions to see which transitions currently have
 * Active set, and Reset resets every transition.
 */
using System.Linq;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.Dialogs
{
	public class DialogNode
	{
		public string Name { get; set; }
		public string Text { get; set; }
		public string FollowUp { get; set; }
		public ActionCollection OnEnterActions { get; set; }
		public ActionCollection OnLeaveActions { get; set; }

		private readonly List<Transition> _transitions;

		public DialogNode()
			: base()
		{
			_transitions = new List<Transition>();
		}

		public void AddTransition(Transition transition)
		{
			_transitions.Add(transition);
		}

		public IEnumerable<Transition> Transitions
		{
			get { return _transitions; }
		}

		public IEnumerable<Transition> ActiveTransitions
		{
			// The query is deferred, so each enumeration re-reads Active and sees later list
			// changes.
			get { return from t in _transitions where t.Active select t; }
		}

		public string Speaker { get; set; }

		public void RemoveTransition(Transition transition)
		{
			// List.Remove drops only the first matching entry and does nothing if none matches.
			_transitions.Remove(transition);
		}

		public void Reset()
		{
			foreach (var t in Transitions)
				t.Reset();
		}
	}
}
