/*
 * Describes a pickup on the hex map that AI units can collect. The base class holds a position and
 * a lazily built influence map. The generic subclass binds an action and defines equality, and
 * HealBoon decides usability from that heal action and the unit's health.
 */
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class Boon
    {
        protected Hex _position;
        // internal map with probabilities of all adjacent nodes being the target of this boon
        protected Layers.FieldValueLayer _influenceMap = null;

        public Hex Position
        {
            get { return _position; }
            set { _position = value; }
        }

        public Layers.FieldValueLayer GetInfluenceMap()
        {
            // Built once, on first request; later changes to Position do not rebuild it.
            if (_influenceMap == null)
            {
                _influenceMap = new FieldValueLayer();
                Hex field;
                int value;
                // Covers the nine offsets around the position, with q and r each from -1 to 1, and
                // gives every one of them the value 1.
                for (int q = -1; q <= 1; q++)
                {
                    for (int r = -1; r <= 1; r++)
                    {
                        field = new Hex(q, r) + _position;
                        value = 1;
                        _influenceMap.Add(field, value);
                    }
                }
            }
            return _influenceMap;
        }

        public virtual bool IsUsableBy(Unit unit) { return false; }

        public Boon(Hex pos)
        {
            _position = pos;
        }
    }

    public class Boon<T> : Boon
    {
        protected T _action;

        public Boon(Hex pos, T action) : base(pos)
        {
            _position = pos;
            _action = action;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            else if (!(obj is Boon<T>))
            {
                return false;
            }
            else
            {
                Boon<T> other = obj as Boon<T>;
                // Two boons are equal only when the position matches and both hold the very same
                // action instance; GetHashCode uses the position alone, which stays consistent
                // with this.
                return Position == other.Position && ReferenceEquals(_action, other._action);
            }            
        }

        public override int GetHashCode()
        {
            return Position.GetHashCode();
        }
    }

    public class HealBoon : Boon<HealUnit>
    {
        public HealBoon(Hex position, HealUnit action) : base(position, action)
        {
        }

        public override bool IsUsableBy(Unit unit)
        {
            var heal = _action;
            // A unit qualifies only if its tags pass the heal's include and exclude tags, it has a
            // health module, and its health is below 1f; for example, health 0.4 passes and 1.0
            // does not.
            if (!unit.Tags.AreMatching(heal.IncludeTags, heal.ExcludeTags)) return false;
            var health = unit.Modules.FindFirst<HealthModule>();
            if (health == null) return false;
            return health.Health < 1f;
        }
    }
}
