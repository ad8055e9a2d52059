using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.AI.Intel;
using InteractionType = GalsaNia.BW.Game.Core.Units.Weapons.Tool.InteractionType;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
	/// <summary>
	/// Moves to the best scored hex from which a conquer target can be reached, then conquers it.
	/// </summary>
	class ConquerActivity : UnitActivity
    {
	    protected Hex _conquerPosition;
	    protected Units.Unit _conquerTarget;
        protected FieldScore _fieldScore;
       
        public ConquerActivity (UnitPerspective p, FieldScore.Weights weights) : base (p)
        {
            _fieldScore = new FieldScore(p, weights);
            // Scoring ignores combat, so hexes are ranked for conquering alone.
            _fieldScore.IgnoreCombat = true;
        }

        /* we are doing this here instead of in Rate(), as otherwise we'd have twice the calculations per tick (since both Rate
			 * and Run are separately executed each tick), which causes enough lag spikes to be noticeable
			 */

        public override void Plan()
        {
            float bestScore = FieldScore.CRAZY_LOW_VALUE;

            _conquerTarget = null;

            // The current hex is added because MoveOptions may not include it.
            IEnumerable<Hex> fields = this.Actor.MoveOptions.Concat (new[]{ this.Actor.Position});

            foreach (var pos in fields)
            {
                var io = Actor.GetInteractOptions (pos, InteractionType.CONQUER, true).FirstOrDefault();
                if (io != null)
                {
                    var score = this._fieldScore.Evaluate (pos);
                    if (score > bestScore)
                    {
                        bestScore = score;
                        _conquerPosition = pos;
                        _conquerTarget = io.Target;
                    }
                }
            }
        }

		/*
         * if we are on conquering position, then conquering.....\o/
         * otherwise we need to move conquerPos
         */
		public override Order Act()
		{
			
			// When Plan found no target, _conquerPosition can still hold an earlier value;
			// Priority 0 then keeps this activity from being chosen.
			if (Actor.Position != this._conquerPosition)
			{
				return Actor.MoveTo(_conquerPosition);
			}
			else
			{
				return Actor.InteractWith(_conquerTarget);
			}
		}

		public override int Priority
        {
			get
			{
				return _conquerTarget != null ? 2 : 0; //set to 2 only to be faster than hold activity
			}
        }
        public override float Rating
        {
            get
            {
                return _conquerTarget != null ? 1 : 0;
            }
        }
    }
}
