/*
 * Request body naming the turn to end by its integer id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class EndTurnRequest
    {
        public int turnId { get; set; }
    }
}
