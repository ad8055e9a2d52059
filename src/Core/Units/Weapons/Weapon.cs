/*
 * Weapon is a tool that attacks non-friendly units and uses the target's armor class to decide
 * whether an attack is possible. CanBeUsedOn and CanGenerallyBeUsedOn add two checks to the base
 * tool rules: the target must have a HealthModule, and the weapon must deal positive scaled damage
 * to that armor class. EvalAttackResult and internalUse fill an AttackResult with this weapon and
 * a damage range.
 */
using UnityEngine;

using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Units.Modules;


namespace GalsaNia.BW.Game.Core.Units.Weapons
{
	public class Weapon : Tool
	{
		public Weapon()
		{
			this.ActionCost = ActionType.Attack;
			this.AffectedFaction = FactionRelation.NOTFRIEND;
			this.InteractionTypes = InteractionType.ATTACK;
		}

		public override CanInteractResult CanBeUsedOn( Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resources, bool considerResources )
		{
			CanInteractResult toolResult = base.CanBeUsedOn( sourceUnit, sourcePosition, targetUnit, targetPosition, resources, considerResources );
			if( !toolResult.Possible )
			{
				return toolResult;
			}

			// This check runs before the armor class check, so a target with no health reports
			// NO_HEALTH_MODULE even if its armor class would also fail.
			if( !HasHealthModule( targetUnit ) )
			{
				return new CanInteractResult( false, CannotInteractReason.NO_HEALTH_MODULE, this );
			}

			bool possible = CanDamageAc( targetUnit.ArmorClass, sourceUnit );
			if( !possible )
			{
				return new CanInteractResult( false, CannotInteractReason.WRONG_AC, this );
			}

			return new CanInteractResult( true, CannotInteractReason.NONE, this );
		}

		public override bool CanGenerallyBeUsedOn( Unit sourceUnit, Unit targetUnit, ResourceCollection resources )
		{
			return base.CanGenerallyBeUsedOn( sourceUnit, targetUnit, resources ) && HasHealthModule( targetUnit ) && CanDamageAc( targetUnit.ArmorClass, sourceUnit );
		}

		private bool HasHealthModule( Unit targetUnit )
		{
			return ( null != targetUnit.Modules.FindFirst<HealthModule>() );
		}

		public void EvalAttackResult( AttackResult result )
		{
			// If the attack is not possible, the result is left unchanged.
			if( CanBeUsedOn( result.Attacker, result.AttackPosition, result.Defender, result.DefendPosition, result.Attacker.Resources, true ).Possible )
			{
				result.Weapon = this;

				result.DamageRange = GetDamageRangeAgainstAC( result.Defender.ArmorClass, result.Attacker );

				// mark attack as possible
				result.Possible = true;
			}
		}

		// hook for logics if a unit likes to use a tool
		protected override InteractWithUnitEventArgs internalUse( Unit sourceUnit, Unit targetUnit, InteractContext context )
		{
			// An attacker with no HealthModule is treated as having health 1.
			float sourceHealth = 1;

			if( HasHealthModule( sourceUnit ) )
			{
				sourceHealth = sourceUnit.Modules.FindFirst<HealthModule>().Health;
			}

			AttackResult result = new AttackResult( sourceUnit, sourceHealth, targetUnit );

			result.AttackPosition = sourceUnit.Placement.Position;
			result.DefendPosition = targetUnit.Placement.Position;

			result.Weapon = this;

			result.DamageRange = GetDamageRangeAgainstAC( targetUnit.ArmorClass, sourceUnit );

			// mark attack as possible
			result.Possible = true;

			return new AttackUnitEventArgs( sourceUnit, result );
		}

		public DamageRange GetDamageRangeAgainstAC( string ac, Unit sourceUnit )
		{
			float baseDamage = GetBaseDamage( ac, sourceUnit );
			// The range is the base damage plus or minus five percent, so a base of 20 gives 19 to
			// 21.
			return new DamageRange( baseDamage * 0.95f, baseDamage * 1.05f );
		}

		private float GetBaseDamage( string ac, Unit sourceUnit )
		{
			// Each armor class has its own damage property, named "dmg" plus the class, so class X
			// reads dmgX. A missing property gives 0.
			string propKey = "dmg" + ac;
			if( Properties.Has( propKey ) )
			{
				return GetModifiedProperty( propKey, sourceUnit );
			}

			return 0f;
		}

		private bool CanDamageAc( string ac, Unit sourceUnit )
		{
			float damage = GetBaseDamage( ac, sourceUnit );

			// If attackpower is zero, the weapon is unusable even when its base damage is
			// positive. This product is only used for the check, not as damage.
			damage *= sourceUnit.Properties.Get( "attackpower" );

			return damage > 0;
		}

		public struct DamageRange
		{
			public float Min;
			public float Max;

			public DamageRange( float min, float max )
			{
				Min = min;
				Max = max;
			}

			public override string ToString()
			{
				// A zero maximum prints as a dash. Otherwise both bounds are truncated, so 19.9 to
				// 21.0 shows as 19-21.
				return ( Max == 0 ? "-" : ( (int)Min + "-" + (int)Max ) );
			}

			public float Avg
			{
				get
				{
					return 0.5f * ( Min + Max );
				}
			}
		}
	}
}
