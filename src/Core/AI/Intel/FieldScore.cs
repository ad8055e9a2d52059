/*
 * Scores a hex for one unit by adding up weighted terms: normalized threat, distance to the
 * squad's operation area and to its distribution, the best attack from that hex, distance from the
 * unit's current position, and the tactical value the squad's targets give the hex. Each term goes
 * through its own Transform, which clamps, subtracts a baseline and scales. A term is skipped when
 * its scale is zero, so a term whose weight was never set costs no query. Attack options come from
 * the unit's perspective, either plainly or ranked by forecast, and are scored by damage dealt
 * against damage taken plus a kill bonus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class FieldScore
    {
        /// <summary>
        /// Passed as the fallback to the layers' GetValue in Evaluate, so a hex without a value
        /// reads as very far; the transform's MaxRange then limits how much that counts.
        /// </summary>
        public const float CRAZY_HIGH_VALUE = 1000f;
        public const float CRAZY_LOW_VALUE = -1000f;

        /// <summary>
        /// Turns one raw measurement into a score contribution.
        /// </summary>
        public class Transform
        {
            /// <summary>
            /// A Scale of zero makes Evaluate skip the term entirely.
            /// </summary>
            public float Scale, MinRange, MaxRange, Baseline;

            /// <summary>
            /// No clamping, and Scale and Baseline stay 0, so Modify returns 0 until a scale is
            /// set.
            /// </summary>
            public Transform()
            {
                MinRange = float.MinValue;
                MaxRange = float.MaxValue;
            }

            public Transform(float scale,
                             float minRange = float.MinValue,
                             float maxRange = float.MaxValue,
                             float baseline = 0f)
            {
                Scale = scale;
                MinRange = minRange;
                MaxRange = maxRange;
                Baseline = baseline;
            }

            /// <summary>
            /// Clamps first, then shifts, then scales. For example, MinRange 0, MaxRange 10,
            /// Baseline 2, Scale -0.5 and input 15: the clamp gives 10, the shift gives 8, and the
            /// result is -4. Because Max is applied last, a MinRange above MaxRange always yields
            /// MinRange.
            /// </summary>
            public float Modify(float input)
            {
                input = Math.Max(Math.Min(input, MaxRange), MinRange);
                input -= Baseline;

                return input * Scale;
            }
        }

        /// <summary>
        /// Holds one readonly Transform per term, so the references never change. The lowercase
        /// setters are write-only and change only each transform's Scale, keeping its range and
        /// baseline.
        /// </summary>
        public class Weights
        {
            public readonly Transform Threat;
            public readonly Transform OperationAreaDistance;
            public readonly Transform SquadDistance;
            public readonly Transform DamageDealt;
            public readonly Transform DamageTaken;
            public readonly Transform MoveDistance;
            public readonly Transform TacticalValue;

            /// <summary>
            /// Multiplies the target's tactical value when the best attack is fatal. Any nonzero
            /// value, including the default 0.2, is enough to turn on combat evaluation in
            /// Evaluate.
            /// </summary>
            public float KillBonus;

            public float threat
            {
                set { Threat.Scale = value; }
            }

            public float operationAreaDistance
            {
                set { OperationAreaDistance.Scale = value; }
            }

            public float squadDistance
            {
                set { SquadDistance.Scale = value; }
            }

            public float damageDealt
            {
                set { DamageDealt.Scale = value; }
            }

            public float damageTaken
            {
                set { DamageTaken.Scale = value; }
            }

            public float moveDistance
            {
                set { MoveDistance.Scale = value; }
            }

            public float tacticalValue
            {
                set { TacticalValue.Scale = value; }
            }

            public Weights()
            {
                Threat = new Transform();
                OperationAreaDistance = new Transform();
                SquadDistance = new Transform();
                DamageDealt = new Transform();
                DamageTaken = new Transform();
                MoveDistance = new Transform();
                TacticalValue = new Transform();
                KillBonus = 0.2f;
            }
        }

        /// <summary>
        /// Passed straight through to the perspective's attack option queries.
        /// </summary>
        public bool VerifyAttackActionPayable = false;
        /// <summary>
        /// Switches to the forecast query, whose priority option skips the ranking in
        /// BestAttackOption.
        /// </summary>
        public bool UseForecast = false;
        /// <summary>
        /// Drops the attack term and leaves the out option null.
        /// </summary>
        public bool IgnoreCombat = false;

        private UnitPerspective _subject;
        private Weights _weights;

        public Weights ScoreWeights
        {
            get { return _weights; }
        }

        public FieldScore(UnitPerspective subject, Weights weights)
        {
            _subject = subject;
            _weights = weights;
        }

        /// <summary>
        /// Returns null when there are no options. A priority option from the forecast is returned
        /// without being scored.
        /// </summary>
        public AttackOption BestAttackOption(Hex hex)
        {
            List<AttackOption> options;

            if (UseForecast)
            {
                AttackOption priorityOption;
                options = _subject.GetAttackOptionsWithPriorityByForecast(hex, VerifyAttackActionPayable, out priorityOption);

                if (priorityOption != null)
                    return priorityOption;
            }
            else
            {
                options = _subject.GetAttackOptionsList(hex, VerifyAttackActionPayable);
            }

            if (options.Count == 0)
                return null;


            // OrderByDescending is stable, so among equal scores the first option in list order
            // wins.
            return options
                .OrderByDescending(ao => GetAttackOptionsScore(ao))
                .FirstOrDefault();
        }

        /// <summary>
        /// Divides the dealt term by one minus the taken term. For example, dealt 6 and taken -2 (a
        /// negative taken scale) give 6 / 3 = 2. The bonus is added only for a fatal hit with a
        /// positive KillBonus.
        /// </summary>
        private float GetAttackOptionsScore(AttackOption ao)
        {
            var dealt = _weights.DamageDealt.Modify(ao.Dealt.Rating);
            var taken = _weights.DamageTaken.Modify(ao.Taken.Rating);
            var score = dealt / (-taken + 1f);

            if (ao.Dealt.IsFatal && _weights.KillBonus > 0f)
            {
                var value = _subject.Squad.Targets.GetTacticalValueOfTarget(ao.Target);
                score += _weights.KillBonus * value;
            }

            return score;
        }

        /// <summary>
        /// Scores the hex and discards the chosen attack option.
        /// </summary>
        public float Evaluate(Hex hex)
        {
            AttackOption validOpt = null;
            return Evaluate(hex, out validOpt);
        }

        /// <summary>
        /// validAttackOption is non-null only when the combat term ran and found an option; it is
        /// the same option whose score was added.
        /// </summary>
        public float Evaluate(Hex hex, out AttackOption validAttackOption)
        {
            var total = 0f;

            validAttackOption = null;

            if (_weights.Threat.Scale != 0f)
            {
                var threat = _weights.Threat.Modify(_subject.GetNormalizedThreat(hex));
                total += threat;
            }

            // An empty operation area or distribution layer skips its term instead of using the
            // fallback value.
            if (_weights.OperationAreaDistance.Scale != 0f
                && !_subject.Squad.OperationArea.Empty)
            {
                var opDistance = _weights.OperationAreaDistance
                    .Modify(_subject.Squad.OperationArea.GetValue(hex, CRAZY_HIGH_VALUE));
                total += opDistance;
            }

            if (_weights.SquadDistance.Scale != 0f
                && !_subject.Squad.Distribution.Empty)
            {
                var squadDist = _weights.SquadDistance
                    .Modify(_subject.Squad.Distribution.GetValue(hex, CRAZY_HIGH_VALUE));
                total += squadDist;
            }

            // This also runs when only KillBonus is nonzero; a negative bonus triggers the query
            // but adds nothing.
            if (!IgnoreCombat
                && (_weights.DamageDealt.Scale != 0f || _weights.DamageTaken.Scale != 0f || _weights.KillBonus != 0f))
            {
                validAttackOption = BestAttackOption(hex);

                if (validAttackOption != null)
                    total += GetAttackOptionsScore(validAttackOption);
            }

            if (_weights.MoveDistance.Scale != 0f)
            {
                // Distance is measured from where the unit currently stands, not from any planned
                // path.
                var moveDist = _weights.MoveDistance.Modify(_subject.Position.Distance(hex));
                total += moveDist;
            }

            if (_weights.TacticalValue.Scale != 0f)
            {
                var tv = _weights.TacticalValue.Modify(_subject.Squad.Targets.GetTacticalValue(hex));
                total += tv;
            }

            return total;
        }
    }
}
