/*
 * Keeps one single-hex highlight per threatening unit, keyed by unit, and changes only the
 * difference when the list of threats changes.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Units;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Highlights
{
	public class ThreatOverlay : Overlay 
	{
		readonly Dictionary<Unit, HighlightSet> _threats = new Dictionary<Unit, HighlightSet>();

    	public ThreatOverlay(HighlightManager manager) : base(manager)
    	{
    	}

    	public override void Clear(HighlightSet.Behavior style = HighlightSet.Behavior.Instant)
		{
			_threats.Clear();
            base.Clear(style);
		}

		public void ShowThreats(List<Unit> threatSources)
		{
			// Both differences are copied into lists before the dictionary changes, since Except
			// reads _threats.Keys lazily.
			var removals = new List<Unit>(_threats.Keys.Except(threatSources));
			var additions = new List<Unit>(threatSources.Except(_threats.Keys));

			foreach (var removal in removals)
			{
				var threatSource = removal;
				Remove(_threats[threatSource], HighlightSet.Behavior.Vanish);
				_threats.Remove(threatSource);
			}
			foreach (var addition in additions)
			{
				// A unit in both lists keeps its existing set at the position it held when added;
				// new units are drawn in their team's color.
				var threatSource = addition;
				var ownerColor = Manager.GetUnitColor(threatSource.GetTeam());
				var set = Add(threatSource.Placement.Position, HighlightType.NEUTRAL, ownerColor);
				_threats[threatSource] = set;
			}
		}
	}
}
