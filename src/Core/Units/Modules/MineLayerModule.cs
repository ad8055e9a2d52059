/*
 * Lets a unit tagged "minelayer" spend a Joker action and one "mines" resource to spawn a mine
 * unit of a configured type on a target field, and then hides the mine. Init must run before the
 * checks or the order are used, since it registers the LayMineOrder handler and looks up the
 * unit's ActionModule. CanLayMine checks the tag, the action and the resource. CanLayMineAt tests
 * the terrain at a hex against the mine template's move costs. Unload hexes are stored in
 * unit-local coordinates and exposed in map coordinates through DeployHexes.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class MineLayerModule : Module
    {
        /// <summary>
        /// Raised with the newly spawned mine after each successful lay.
        /// </summary>
        public event EventHandler<UnitEventArgs.UnitEventArgs> ExecutedLayMineOrder;

        public bool Active
        {
            get
            {
                // Checked on each access, so adding or removing the tag at run time turns the
                // module on or off.
                return Container.Unit.Tags.Has("minelayer");
            }
        }
        public IEnumerable<Hex> DeployHexes
        {
            get
            {
                // Evaluated lazily, so the global hexes follow the unit's placement at the time of
                // enumeration.
                foreach (Hex hex in _unloadHexes)
                {
                    yield return Container.Unit.Placement.LocalToGlobalHex(hex);
                }
            }
        }

        /// <summary>
        /// Set semantics drop duplicate local hexes.
        /// </summary>
        private readonly HashSet<Hex> _unloadHexes;
        private ActionModule _actionModule;
        private UnitManager _manager;
        private string _mineType;
        private UnitTemplate _template;

        public MineLayerModule(UnitManager manager, string mineType)
        {
            _unloadHexes = new HashSet<Hex>();
            _manager = manager;
            _mineType = mineType;
            // The mine template is resolved once, and CanLayMineAt uses it for terrain checks.
            _template = _manager.UnitTemplates.GetEntry(mineType);
        }

        public void AddUnloadHex(Hex localHex)
        {
            _unloadHexes.Add(localHex);
        }

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            Container.RegisterCallback<LayMineOrder>(ExecuteLayMineOrder);
            _actionModule = moduleContainer.FindFirst<ActionModule>();
        }

        public bool CanLayMineAt(Map map, Hex position)
        {
            // Checks run in this order: a map object with a positive movecost id can forbid the
            // hex, a street then decides outright, and otherwise the ground's movecost decides.
            int movecostId = map.MapObjectLayer.GetMovecostId(position);
            if (movecostId > 0 && !_template.MoveCostProvider.MayEnter(movecostId))
                return false;

            int mapStreetId = map.Streets[position];
            // On a street it is enough that any one of the street's movecost ids is enterable,
            // whatever the ground beneath.
            if (mapStreetId > 0)
            {
                List<int> movecostIds = map.Streets.GetMovecostIds(mapStreetId);
                return _template.MoveCostProvider.MayEnterAny(movecostIds);
            }

            int moveCostId = map.Grounds.GetGroundDefinitionOfField(position).MovecostID;
            return _template.MoveCostProvider.MayEnter(moveCostId);
        }

        public bool CanLayMine()
        {
            if (!Active)
                return false;

            if (!_actionModule.HasAction(ActionType.Joker))
                return false;

            ResourceCollection minelayerResources = Container.Unit.Resources;
            // A unit without a resource collection cannot lay mines.
            if (minelayerResources == null || !minelayerResources.Has("mines", 1))
                return false;

            return true;
        }

        private bool ExecuteLayMineOrder(LayMineOrder order)
        {
            Logger.Log("Please Lay Mine at " + order.TargetField);

            if (!Active)
                return false;

            Action action = _actionModule.UseAction(ActionType.Joker);
            // A null result means no Joker action could be used, so nothing is spawned.
            if (action != null)
            {
                ResourceCollection resources = Container.Unit.Resources;
                if (resources != null && resources.Has("mines", 1))
                {
                    int res = resources.ChangeAmount("mines", -1);
                    // The mine is spawned only when ChangeAmount returns exactly -1.
                    if (res == -1)
                    {
                        Logger.Log("Lay Mine at " + order.TargetField);

                        int freeUnitId = _manager.GetFreeUnitId();
                        // Spawns with a fresh id on the layer's team at the target field, facing
                        // north.
                        Unit mine = _manager.Spawn(freeUnitId, _mineType, Container.Unit.Team, order.TargetField, SegmentDirection.North);

                        if (ExecutedLayMineOrder != null)
                        {
                            // Listeners get the mine before Hide runs on it.
                            ExecutedLayMineOrder(this, new UnitEventArgs.UnitEventArgs(mine));
                        }
                        mine.Hide();
                        return true;
                    }
                }
            }

            return false;
        }
    }

}
