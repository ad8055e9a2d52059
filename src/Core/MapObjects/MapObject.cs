/*
 * Places a template-based object on a hex map, where it blocks movement on some hexes and runs
 * actions when units enter or leave others. Both hex sets are stored as offsets relative to the
 * object, and are turned into map hexes on demand from Position and Direction. AddToMap and MoveTo
 * register the object as a blocker in the navigation layer and subscribe its handlers to
 * trigger-layer tiles. RemoveBlocker and RemoveListener must run while Position and Direction
 * still hold their old values, because that is the only way to find the same map hexes again. A
 * positive LifeTime counts down once per TurnStarted call, and at zero the object asks its manager
 * to remove it.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Properties;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    /// <summary>
    /// The geometry of the <see cref="MapObject"/> is constructed from the <see cref="Position"/> and the relative
    /// coordinates of the hexes in <see cref="MapObjectTemplate.BlockedHexes"/> (rotated by <see cref="Direction"/>)
    /// added to the position.
    /// 
    /// The move-cost is determined by the <see cref="MapObjectTemplate.MovecostID"/>. If and only if this ID is -1, the
    /// <see cref="MapObject"/> has an infinite move-cost.
    /// </summary>
    public class MapObject : NavLayer.IBlocker, IAuraSource, IRegistryEntry
    {
        /// <summary>
        /// Set only by the constructor that takes a guide unit; null otherwise.
        /// </summary>
        private Unit guideUnit;

        private MapObjectManager mapObjectManager;
        private MapObjectTemplate template;

        private MapObjectLayer layer;

        private NavLayer _navLayer;
        private TriggerLayer _triggerLayer;

        /// <summary>
        /// Offsets relative to the object, not map hexes; the set ignores duplicates.
        /// </summary>
        private HashSet<Hex> _blockedHexes;

        private HashSet<Hex> _listenerHexes;

        private TagCollection _includeTags;
        private TagCollection _excludeTags;

        public Unit GuideUnit
        {
            get { return guideUnit; }
        }

        public ActionCollection EnterActions { get; set; }
        public ActionCollection LeaveActions { get; set; }

        public int LifeTime { get; set; }

        /// <summary>
        /// Avoids null checks at call sites: both null gives an empty sequence, one null gives the
        /// other sequence as it is, and otherwise the two are concatenated lazily with a first.
        /// </summary>
        private IEnumerable<Triggers.Action> Combine(IEnumerable<Triggers.Action> a, IEnumerable<Triggers.Action> b)
        {
            if (a == null && b == null)
                return Enumerable.Empty<Triggers.Action>();
            if (a == null)
                return b;
            if (b == null)
                return a;
            return a.Concat(b);
        }

        /// <summary>
        /// Instance actions come before template actions in this sequence.
        /// </summary>
        public IEnumerable<Triggers.Action> CombinedEnterActions
        {
            get { return Combine(EnterActions, Template.EnterActions); }
        }
        public IEnumerable<Triggers.Action> CombinedLeaveActions
        {
            get { return Combine(LeaveActions, Template.LeaveActions); }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="MapObject">map-object</see> from <paramref name="template">
        /// </paramref>.
        /// </summary>
        public MapObject(MapObjectManager mapObjectManager, MapObjectTemplate template)
        {
            // The template's hex lists are copied into this instance's own sets, so later
            // AddBlockedHex or AddListenerHex calls affect only this object.
            this.mapObjectManager = mapObjectManager;
            this.template = template;
            this.Name = template.Name;
            this.LifeTime = template.LifeTime;
            this._includeTags = template.IncludeTags;
            this._excludeTags = template.ExcludeTags;

            foreach (Hex blockedHex in template.BlockedHexes)
                AddBlockedHex(blockedHex);
            foreach (Hex listenerHex in template.ListenerHexes)
                AddListenerHex(listenerHex);
        }

        public MapObject(MapObjectManager mapObjectManager, MapObjectTemplate template, Unit guide)
            : this(mapObjectManager, template)
        {
            this.guideUnit = guide;
        }

        public int Id { get; set; }

        public string Name { get; set; }

        public Hex Position { get; set; }

        public SegmentDirection Direction { get; set; }

        public IEnumerable<Hex> BlockedHexes
        {
            // Lazy: Position and Direction are read when enumeration starts, so the result depends
            // on when it is enumerated, not when the property is read.
            get
            {
                if (_blockedHexes == null)
                    yield break;
                NonOrthoCoordinates p = new NonOrthoCoordinates(Position);
                foreach (Hex blockedHex in _blockedHexes)
                {
                    NonOrthoCoordinates r = new NonOrthoCoordinates(blockedHex);
                    // The offset is rotated by the integer value of Direction and then added to
                    // the object's position to give the hex on the map.
                    r = NonOrthoCoordinates.Rotate(r, (int) Direction);
                    yield return (new Hex(p + r));
                }
            }
        }

        public IEnumerable<Hex> ListenerHexes
        {
            get
            {
                if (_listenerHexes == null)
                    yield break;
                NonOrthoCoordinates p = new NonOrthoCoordinates(Position);
                foreach (Hex listenerHex in _listenerHexes)
                {
                    NonOrthoCoordinates r = new NonOrthoCoordinates(listenerHex);
                    r = NonOrthoCoordinates.Rotate(r, (int) Direction);
                    yield return (new Hex(p + r));
                }
            }
        }

        public MapObjectTemplate Template
        {
            get { return template; }
        }

        public void GetOccupationFlags(Unit unit, Hex field, ref NavLayer.FieldOccupationFlags occupation)
        {
            // A move-cost ID of -1 blocks every unit. Any other ID blocks only units whose
            // movement module refuses it. The flags are only ORed, never cleared, so other
            // blockers' flags are kept.
            if (template.MovecostID == -1)
                occupation |= (NavLayer.FieldOccupationFlags.BLOCKED);

            else
            {
                MovementModule mod =
                    unit.Modules.OfType<MovementModule>().FirstOrDefault();

                // A unit without a movement module is never blocked by a finite-cost object.
                if (mod == null)
                    return;

                if (!mod.MoveCostProvider.MayEnter(template.MovecostID))
                    occupation |= (NavLayer.FieldOccupationFlags.BLOCKED);
            }
        }

        /// <summary>
        /// Hexes added after placement are not registered in the navigation layer until the next
        /// AddToMap or MoveTo.
        /// </summary>
        public void AddBlockedHex(Hex localSpaceHex)
        {
            if (_blockedHexes == null)
                _blockedHexes = new HashSet<Hex>();
            _blockedHexes.Add(localSpaceHex);
        }

        public void AddListenerHex(Hex localSpaceHex)
        {
            if (_listenerHexes == null)
                _listenerHexes = new HashSet<Hex>();
            _listenerHexes.Add(localSpaceHex);
        }


        /// <summary>
        /// Used as initial spawning position. As required by <see cref="AddBlocker()">AddBlocker</see>.
        /// Also sets the <see cref="layer">layer</see>.
        /// </summary>
        public void AddToMap(Map map, Hex field, SegmentDirection dir)
        {
            // Clears earlier registrations while the old layers and position are still stored, so
            // placing the object again does not leave stale blockers or listeners.
            RemoveFromMap();
            layer = map.MapObjectLayer;
            _navLayer = map.Navigation;
            _triggerLayer = map.Trigger;

            // If the map has no map-object layer, Position and Direction stay unchanged, but
            // listeners and blockers are still registered using them.
            if (layer != null)
            {
                Position = field;
                Direction = dir;
                layer.Add(this, field);
            }
            AddListener();
            AddBlocker();
        }

        /// <summary>
        /// Requires an earlier AddToMap with a map-object layer, since layer is used without a null
        /// check.
        /// </summary>
        public void MoveTo(Hex field, SegmentDirection dir)
        {
            // Must come before Position changes, so that the old map hexes are deregistered.
            RemoveBlocker();
            RemoveListener();
            layer.Remove(this, Position);
            Position = field;
            Direction = dir;
            layer.Add(this, field);
            AddListener();
            AddBlocker();
        }

        /// <summary>
        /// EVENT HANDLER
        /// <para />
        /// Checks whether a unit met at the triggered tile has the right qualities and executes the <see cref="EnterActions">
        /// EnterActions</see> if and only if it has.
        /// </summary>
        private void MapObject_UnitEntered(object sender, UnitFieldEventArgs e)
        {
            // Actions run only for units whose tags pass the include and exclude collections
            // copied from the template. Each collection gets its own action context.
            if (e.Unit.Tags.AreMatching(_includeTags, _excludeTags))
            {
                // Here template actions run before instance actions.
                if (Template.EnterActions != null)
                    Template.EnterActions.ExecuteAll(new MapObjectActionContext(this, e.Unit));
                if (EnterActions != null)
                    EnterActions.ExecuteAll(new MapObjectActionContext(this, e.Unit));
            }
        }

        /// <summary>
        /// EVENT HANDLER
        /// <para />
        /// Checks whether a unit met at the triggered tile has the right qualities and executes the <see cref="LeaveActions">
        /// LeaveActions</see> if and only if it has.
        /// </summary>
        private void MapObject_UnitLeft(object sender, UnitFieldEventArgs e)
        {
            if (e.Unit.Tags.AreMatching(_includeTags, _excludeTags))
            {
                if (Template.LeaveActions != null)
                    Template.LeaveActions.ExecuteAll(new MapObjectActionContext(this, e.Unit));
                if (LeaveActions != null)
                    LeaveActions.ExecuteAll(new MapObjectActionContext(this, e.Unit));
            }
        }

        private void AddListener()
        {
            if (_triggerLayer == null) return;
            // Hexes with no trigger tile are skipped, so listener offsets that fall outside the
            // trigger layer are ignored.
            foreach (Hex hex in ListenerHexes)
            {
                if (_triggerLayer.Keys.Contains(hex))
                {
                    _triggerLayer[hex].UnitEntered += MapObject_UnitEntered;
                    _triggerLayer[hex].UnitLeft += MapObject_UnitLeft;
                }
            }
        }

        private void RemoveListener()
        {
            if (_triggerLayer == null) return;
            foreach (Hex hex in ListenerHexes)
            {
                if (_triggerLayer.Keys.Contains(hex))
                {
                    // Unsubscribes the same method groups that AddListener subscribed, so the
                    // delegates match.
                    _triggerLayer[hex].UnitEntered -= MapObject_UnitEntered;
                    _triggerLayer[hex].UnitLeft -= MapObject_UnitLeft;
                }
            }
        }

        public void RemoveFromMap()
        {
            // layer is cleared only when the layer has an entry at Position. _navLayer and
            // _triggerLayer are kept either way, so the blockers and listeners are still removed
            // below.
            if (layer != null && layer[Position] != null)
            {
                layer.Remove(this, Position);
                layer = null;
            }
            RemoveBlocker();
            RemoveListener();
        }


        private void AddBlocker()
        {
            if (_navLayer == null) return;
            foreach (Hex hex in BlockedHexes)
            {
                _navLayer.RegisterBlocker(hex, this);
            }
        }

        private void RemoveBlocker()
        {
            if (_navLayer == null) return;
            foreach (Hex hex in BlockedHexes)
            {
                _navLayer.DeregisterBlocker(hex, this);
            }
        }

        /// <summary>
        /// Removal is delegated to the manager, which is given this instance.
        /// </summary>
        internal void Remove()
        {
            mapObjectManager.MapObjectDied(this);
        }

        internal virtual void Serialize(IGraphSerializer objectNode)
        {
            // Only the instance's own actions are written; template actions are not saved.
            if (EnterActions != null)
                ActionFactory.Save(EnterActions, objectNode.CreateChildNode("onenter"));
            if (LeaveActions != null)
                ActionFactory.Save(LeaveActions, objectNode.CreateChildNode("onleave"));
            // Lifetime is written only when positive, so an absent attribute means no expiry.
            if (LifeTime > 0)
                objectNode.SetAttribute("lifetime", LifeTime);
        }
        internal virtual void Deserialize(IGraphSerializer objectNode)
        {
            // When a node is absent, the current instance actions are left unchanged.
            IGraphSerializer enterActions = objectNode.GetChildNode("onenter");
            if (enterActions != null)
                EnterActions = ActionFactory.FromXml(enterActions.GetChildNodes("action"), true);

            IGraphSerializer leaveActions = objectNode.GetChildNode("onleave");
            if (leaveActions != null)
                LeaveActions = ActionFactory.FromXml(leaveActions.GetChildNodes("action"), true);

            // An absent attribute gives -1, which TurnStarted treats as no expiry, as it does any
            // value of zero or less.
            LifeTime = objectNode.GetAttribute<int>("lifetime", -1);
        }

        public string UniqueID
        {
            // For example, Id 7 gives "mapobject|7".
            get { return "mapobject|" + Id; }
        }


        internal virtual void TurnStarted(Player player)
        {
            // Each call counts down whichever player is passed. With LifeTime 2, the first call
            // leaves 1 and the second reaches 0 and triggers removal, after which LifeTime stays
            // at 0 and is no longer counted down.
            if (LifeTime > 0)
            {
                LifeTime--;
                if (LifeTime == 0)
                    Remove();
            }
        }
    }
}
