/*
 * Chooses the best reachable boon of the configured types for a unit and moves toward it. Plan
 * scores every reachable boon with a field score that ignores combat and keeps the highest one.
 * Priority and Rating then report that choice, and Act orders the move, so Plan must run before
 * Act.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    class CollectBoonActivity : UnitActivity
    {
        protected Intel.Boon _selectedBoon = null;
        protected float _bestScore = 0;
        protected Intel.FieldScore _fieldScore;

        private readonly Type[] _boonTypes = null;

        public CollectBoonActivity(UnitPerspective p, Intel.FieldScore.Weights weights, params Type[] boonTypes) : base(p)
        {
            _fieldScore = new Intel.FieldScore(p, weights);
            _fieldScore.IgnoreCombat = true;

            _boonTypes = boonTypes;
        }

        public override void Plan()
        {
            // 1. collect all reachable boons
            _bestScore = FieldScore.CRAZY_LOW_VALUE;
            _selectedBoon = null;
            foreach (var boon in Actor.ReachableBoons)
            {
                // Matches the exact runtime type, so subclasses of a listed type are skipped.
                if (!_boonTypes.Contains(boon.GetType())) continue;

                var currentScore = _fieldScore.Evaluate(boon.Position) + 1;
                if (currentScore > _bestScore)
                {
                    _bestScore = currentScore;
                    _selectedBoon = boon;
                }
            }           
        }

        public override Order Act()
        {
            // Assumes Plan selected a boon; when none was selected, _selectedBoon is null here.
            return Actor.MoveTo(_selectedBoon.Position);
        }

        public override int Priority
        {
            get { return _selectedBoon != null ? 2 : 0; }
        }

        public override float Rating
        {
            get { return _bestScore; }
        }
    }
}
