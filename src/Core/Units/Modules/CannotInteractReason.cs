/*
 * Reasons an interaction is refused, with NONE for no reason. They cover missing resources or
 * actions, range, free fields or slots, unit or armor class mismatches, nearby enemies and healing
 * cases.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public enum CannotInteractReason
    {
        NONE,
        OUT_OF_AMMO,
        OUT_OF_MATERIAL,
        OUT_OF_UNKNOWN_RESOURCE,
        NOT_IN_RANGE,
        NO_JOKER_ACTION,
        NO_ATTACK_ACTION,
        NO_MOVE_ACTION,
        NO_FREE_FIELDS,
        NO_FREE_SLOTS,
        NO_HEALTH_MODULE,
        UNIT_NOT_MATCHING,
        ENEMIES_IN_SENSOR_RANGE,
        NOT_CONQUERABLE,
        WRONG_AC,
        NO_HEAL_POWER,
        NOTHING_TO_HEAL,
        NO_SELF_INTERACTION
    }
}
