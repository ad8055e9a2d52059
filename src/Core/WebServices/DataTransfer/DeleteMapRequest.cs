/*
 * Carries the numeric id of the map that a delete request targets.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class DeleteMapRequest
    {
        public int id { get; set; }
    }
}
