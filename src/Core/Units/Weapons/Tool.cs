/*
 * Decides whether one unit may use an action such as an attack, heal or conquest on another unit,
 * and carries it out. The checks run in a fixed order: faction relation, hex range, resource cost,
 * then tag filters on the user and on the target. The range comes from the "minRange" and
 * "maxRange" properties, as adjusted by the source unit. Use repeats the full check, pays the
 * cost, and then hands off to internalUse, which subclasses may override to produce the actual
 * effect.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Properties;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Units.Weapons
{
	public class Tool
	{
		[System.Flags]
		public enum FactionRelation
		{
			NONE = 0,
			NEUTRAL = 1,
			FRIEND = 2,
			ENEMY = 4,
			/// <summary>
			/// NOTFRIEND is the bitwise union of NEUTRAL and ENEMY, so its value is 5.
			/// </summary>
			NOTFRIEND = (NEUTRAL | ENEMY),
			ALL = (NEUTRAL | FRIEND | ENEMY)
		}
		
		[System.Flags]
		public enum InteractionType
		{
			NONE = 0,
			ATTACK = 1,
			HEAL = 2,
			CONQUER = 4,
			DEMINE = 8,
			/// <summary>
			/// 0xFF sets all eight low bits, so it covers every defined flag as well as the unused
			/// bits.
			/// </summary>
			ANY = 0xFF
		}
		
		public struct SpatialRange
		{
			public class HexPair
			{
				public Hex First, Second;
				
				public HexPair(Hex first, Hex second)
				{
					First = first;
					Second = second;
				}
			}
			
			public int Min, Max;
			
			public SpatialRange(int min, int max)
			{
				Min = min;
				Max = max;
			}
			
			/// <summary>
			/// Scans a square of offsets from -Max to Max on both axes and yields the hexes whose
			/// Distance is within [Min, Max]. A reference hex at distance 0 fails that filter when
			/// Min is 1, so the first line yields it explicitly in that case.
			/// </summary>
			public IEnumerable<Hex> RelativeTo(Hex referencePos)
			{
				if (Min == 1) yield return referencePos;
				
				for (int i = -Max; i <= Max; i++)
				{
					for (int j = -Max; j <= Max; j++)
					{
						// Builds a new Hex from the coordinates so that the offsets never change
						// referencePos.
						var pos = new Hex(referencePos.X, referencePos.Y);
						pos.X += i;
						pos.Y += j;
						
						int dist = pos.Distance(referencePos);
						if (dist <= Max && dist >= Min)
						{
							yield return pos;
						}
					}
				}
			}
			
			/// <summary>
			/// Lazily pairs every hex of first with every hex of second. Callers that use Any()
			/// stop at the first pair in range, and an empty input yields nothing.
			/// </summary>
			internal IEnumerable<HexPair> FindValidPairs(IEnumerable<Hex> first, IEnumerable<Hex> second)
			{
				foreach (var firstHex in first)
				{
					foreach (var secondHex in second)
					{
						int dist = firstHex.Distance(secondHex);
						if (dist >= Min && dist <= Max)
							yield return new HexPair(firstHex, secondHex);
					}
				}
			}
		}
		
		public readonly PropertySet Properties;
		public string Type { get; set; }
		public ResourceCostCollection Costs { get; set; }
		public ActionType ActionCost { get; set; }
		public FactionRelation AffectedFaction { get; set; }
		public InteractionType InteractionTypes { get; set; }
		public TagCollection SelfIncludeTags { get; set; }
		public TagCollection SelfExcludeTags { get; set; }
		public TagCollection TargetIncludeTags { get; set; }
		public TagCollection TargetExcludeTags { get; set; }
		public string EffectOnSelf { get; set; }
		public string EffectOnOpponent { get; set; }
		
		private bool _allowsOpportunityAttack;
		public virtual bool AllowsOpportunityAttack
		{
			get { return _allowsOpportunityAttack; }
			set { _allowsOpportunityAttack = value; }
		}
		
		public Tool()
		{
			Properties = new PropertySet();
			ActionCost = ActionType.Attack;
			InteractionTypes = InteractionType.NONE;
		}
		
		public CanInteractResult CanBeUsedOn(Unit sourceUnit, Unit targetUnit, ResourceCollection resources, bool considerResources)
		{
			return CanBeUsedOn(sourceUnit, sourceUnit.Placement.Position, targetUnit, targetUnit.Placement.Position, resources, considerResources);
		}
		
		/// <summary>
		/// The order of the checks decides which reason is reported. A failure on the user's own
		/// tags returns Possible false with reason NONE.
		/// </summary>
		public virtual CanInteractResult CanBeUsedOn(Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resources, bool considerResources)
		{
			if (!CanAffectFaction(sourceUnit, targetUnit)) return new CanInteractResult(false, CannotInteractReason.UNIT_NOT_MATCHING, this);
			else if (!InRange(sourceUnit, sourcePosition, targetUnit, targetPosition)) return new CanInteractResult(false, CannotInteractReason.NOT_IN_RANGE, this);
			else
			{
				// Costs.CanPay fills this through ref. Only "material" and "ammo" map to specific
				// reasons; any other name becomes OUT_OF_UNKNOWN_RESOURCE.
				string missingResource = "";
				if (considerResources && !CanPay(resources, ref missingResource))
				{
					CannotInteractReason missingResourceReason = CannotInteractReason.OUT_OF_UNKNOWN_RESOURCE;
					if (missingResource == "material") missingResourceReason = CannotInteractReason.OUT_OF_MATERIAL;
					else if (missingResource == "ammo") missingResourceReason = CannotInteractReason.OUT_OF_AMMO;

					return new CanInteractResult(false, missingResourceReason, this);
				}

				if (!TagsMatch(sourceUnit, SelfIncludeTags, SelfExcludeTags)) return new CanInteractResult(false, CannotInteractReason.NONE, this);
				else if (!TagsMatch(targetUnit, TargetIncludeTags, TargetExcludeTags)) return new CanInteractResult(false, CannotInteractReason.UNIT_NOT_MATCHING, this);
				else
				{
					return new CanInteractResult(true, CannotInteractReason.NONE, this);
				}
			}
		}
		
		/// <summary>
		/// Does the same checks as CanBeUsedOn without the range test, and always takes resources
		/// into account.
		/// </summary>
		public virtual bool CanGenerallyBeUsedOn(Unit sourceUnit, Unit targetUnit, ResourceCollection resources)
		{
			return CanAffectFaction(sourceUnit, targetUnit) && CanPay(resources)
				&& TagsMatch(sourceUnit, SelfIncludeTags, SelfExcludeTags) && TagsMatch(targetUnit, TargetIncludeTags, TargetExcludeTags);
		}
		
		/// <summary>
		/// The float properties are truncated by the int cast, so a modified maxRange of 2.7
		/// becomes 2.
		/// </summary>
		public SpatialRange GetRange(Unit sourceUnit)
		{
			return new SpatialRange((int)GetModifiedProperty("minRange", sourceUnit),
			                        (int)GetModifiedProperty("maxRange", sourceUnit));
		}
		
		public InteractWithUnitEventArgs Use(Unit sourceUnit, Unit targetUnit, InteractContext context)
		{
			// Because of &&, Pay runs only after the check passes. Null is returned when either
			// the check or the payment fails.
			if (CanBeUsedOn(sourceUnit, targetUnit, sourceUnit.Resources, true).Possible && Pay(sourceUnit.Resources))
			{
				return internalUse(sourceUnit, targetUnit, context);
			}
			return null;
		}
		
		private bool TagsMatch(Unit unit, TagCollection includeTags, TagCollection excludeTags)
		{
			return unit.Tags.AreMatching(includeTags, excludeTags);
		}
		
		protected bool CanAffectFaction(Unit sourceUnit, Unit targetUnit)
		{
			var val = sourceUnit.GetFactionRelation(targetUnit);
			
			// Passes only when every bit of the relation is present in AffectedFaction. For
			// NOTFRIEND (5) and ENEMY (4), 5&4=4 passes; for FRIEND (2), 5&2=0 fails. A relation
			// of NONE (0) always passes.
			return (AffectedFaction & val) == val;
		}
		
		protected bool CanPay(ResourceCollection resource)
		{
			// A tool with no Costs is free, so paying and checking both succeed.
			if (Costs == null) return true;
			return Costs.CanPay(resource);
		}
		
		protected bool CanPay(ResourceCollection resource, ref string missingResource)
		{
			if (Costs == null) return true;
			return Costs.CanPay(resource, ref missingResource);
		}
		
		protected bool Pay(ResourceCollection resource)
		{
			if (Costs == null) return true;
			return Costs.Pay(resource);
		}
		
		protected float GetModifiedProperty(string propertyName, Unit unit)
		{
			// Without a unit, the raw property value is returned. Otherwise the unit adjusts it,
			// keyed by this tool's Type and the property name.
			if (unit == null) return Properties.Get(propertyName);
			return unit.ModifyProperty(Type, propertyName, Properties.Get(propertyName));
		}
		
		/// <summary>
		/// Uses the units' blocked hexes placed at the given positions, so range can be checked
		/// from positions the units do not occupy yet.
		/// </summary>
		protected bool InRange(Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition)
		{
			return GetRange(sourceUnit).FindValidPairs(sourceUnit.Placement.GetBlockedHexesRelativeTo(sourcePosition),
			                                           targetUnit.Placement.GetBlockedHexesRelativeTo(targetPosition)).Any();
		}
		
		/// <summary>
		/// Uses the hexes the units currently block.
		/// </summary>
		protected bool InRange(Unit sourceUnit, Unit targetUnit)
		{
			return GetRange(sourceUnit).FindValidPairs(sourceUnit.Placement.BlockedHexes,
			                                           targetUnit.Placement.BlockedHexes).Any();
		}
		
		/// <summary>
		/// The default creates only the event args; subclasses override this to apply an effect.
		/// </summary>
		protected virtual InteractWithUnitEventArgs internalUse(Unit sourceUnit, Unit targetUnit, InteractContext context)
		{
			return new InteractWithUnitEventArgs(sourceUnit, targetUnit, this);
		}

		/// <summary>
		/// Unknown strings return NONE, which passes CanAffectFaction only for a relation of NONE.
		/// </summary>
		internal static FactionRelation GetAffectedFactionFromString(string affectedFaction)
		{
			switch (affectedFaction)
			{
				case "all": return FactionRelation.ALL;
				case "friend": return FactionRelation.FRIEND;
				case "notfriend": return FactionRelation.NOTFRIEND;
				case "enemy": return FactionRelation.ENEMY;
				case "neutral": return FactionRelation.NEUTRAL;
				default:
					return FactionRelation.NONE;
			}
		}
	}
}
