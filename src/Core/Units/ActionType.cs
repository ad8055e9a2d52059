/*
 * Names the kinds of action a unit can take: attack, move, joker, repair and hide.
 */
namespace GalsaNia.BW.Game.Core.Units
{
    public enum ActionType
    {
        Attack,
        Move,
        Joker,
        Repair,
        Hide
    }
}
