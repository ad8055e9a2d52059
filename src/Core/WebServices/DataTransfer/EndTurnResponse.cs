/*
 * Reply to ending a turn; it declares no fields at all.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class EndTurnResponse
    {
    }
}
