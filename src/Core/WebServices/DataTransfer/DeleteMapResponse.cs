/*
 * Carries a single flag telling whether the map delete succeeded.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class DeleteMapResponse
    {
        public bool success { get; set; }
    }
}
