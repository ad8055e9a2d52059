/*
 * Reply listing games as online game descriptors in the myGames array.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetGamesResponse
    {
        public OnlineGameDescriptor[] myGames { get; set; }
    }
}
