using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    public class Unit : GalsaNia.BW.Game.Core.Layers.NavLayer.IBlocker, GalsaNia.BW.Game.Core.Orders.IOrderExecuter
    {
        public Unit(int id, UnitManager unitManager, UnitTemplate template, int team) { throw new NotImplementedException(); }

        public TagCollection Tags { get; set; }
        public GalsaNia.BW.Game.Core.Units.Resources.ResourceCollection Resources { get; set; }
        public string ArmorClass { get; set; }
        public GalsaNia.BW.Game.Core.Units.Modules.IModuleContainer Modules { get; set; }
        public UnitPlacement Placement { get; set; }
        public GalsaNia.BW.Game.Core.Units.Properties.PropertySet Properties { get; set; }
        public GalsaNia.BW.Game.Core.Game.Player OwnerPlayer { get; set; }
        public string SquadName { get; set; }
        public int Team { get; set; }
        public int Id { get; set; }
        public event EventHandler OrderVisualized;
        public event EventHandler OrderReceived;
        public event EventHandler<UnitEventArgs.DieEventArgs> Died;
        public EventHandler<HiddenEventArgs> HiddenChanged { get; set; }
        public UnitTemplate Template { get; set; }
        public string Name { get; set; }
        public bool Displayed { get; set; }
        public UnitManager Manager { get; set; }
        public string UniqueID { get; set; }
        public bool IsHidden { get; set; }
        public bool IsOnTurn { get; set; }

        public event EventHandler UnHighlightAllActions;
        public event EventHandler ActionPossible;
        public event EventHandler NoActionPossible;
        public event EventHandler<UnitEventArgs.AuraEventArgs> AuraAdded;
        public event EventHandler<UnitEventArgs.AuraEventArgs> AuraRemoved;

        public void AddAura(Properties.Aura aura) { throw new NotImplementedException(); }

        public void AddToMap(Map map, Hex validHex, SegmentDirection direction) { throw new NotImplementedException(); }

        public void ChangeTeam(int newTeam, bool triggered) { throw new NotImplementedException(); }

        public void Destroy() { throw new NotImplementedException(); }

        public Weapons.Tool.FactionRelation GetFactionRelation(Unit targetUnit) { throw new NotImplementedException(); }

        public Modules.MovementModule.PathPruning GetPathPruning(object unit) { throw new NotImplementedException(); }

        public int GetTeam() { throw new NotImplementedException(); }

        public bool HasActiveAbilities() { throw new NotImplementedException(); }

        public bool HasAura(string v) { throw new NotImplementedException(); }

        public void Hide() { throw new NotImplementedException(); }

        public bool InSensorRange(object position) { throw new NotImplementedException(); }

        public bool IsActive() { throw new NotImplementedException(); }

        public bool IsAlly(int team) { throw new NotImplementedException(); }

        public bool IsEnemy(Unit target) { throw new NotImplementedException(); }

        public bool IsFacility() { throw new NotImplementedException(); }

        public bool IsHiddenFor(int team) { throw new NotImplementedException(); }

        public bool IsMyTeam(Unit unit) { throw new NotImplementedException(); }

        public bool IsMyTeam(int team) { throw new NotImplementedException(); }

        public bool MayHideOn(Hex position) { throw new NotImplementedException(); }

        public float ModifyProperty(string type, string propertyName, float v) { throw new NotImplementedException(); }

        public void MoveTo(Hex hex, SegmentDirection arrival_direction) { throw new NotImplementedException(); }

        public void OnOrderVisualized(UnitEventArgs.UnitOrderVisualisationEventArgs orderEventArgs) { throw new NotImplementedException(); }

        public void Plan() { throw new NotImplementedException(); }

        public void Prepare() { throw new NotImplementedException(); }

        public void QueueUnitEffect(string effectName, Unit otherUnit) { throw new NotImplementedException(); }

        public Properties.Aura RemoveAura(string auraName) { throw new NotImplementedException(); }

        public Properties.Aura RemoveAura(Properties.Aura aura) { throw new NotImplementedException(); }

        public void RemoveFromMap() { throw new NotImplementedException(); }

        public void TrackCombat(bool v) { throw new NotImplementedException(); }

        public void TurnEnded(object player) { throw new NotImplementedException(); }

        public void TurnStarted(object ownerPlayer, bool v) { throw new NotImplementedException(); }

        public void UnHide() { throw new NotImplementedException(); }

        public IEnumerable<Unit> UnitsSensoringMe() { throw new NotImplementedException(); }
        public bool IsEnemy(int team) { throw new NotImplementedException(); }

        public void GetOccupationFlags(Unit unit, Hex field, ref Layers.NavLayer.FieldOccupationFlags flags) { throw new NotImplementedException(); }

        public bool ExecuteOrder(Orders.Order o) { throw new NotImplementedException(); }
    }
}
