/*
 * Reply carrying online game orders as an enumerable sequence, not an array.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetOrdersResponse
    {
        public IEnumerable<OnlineGameOrder> orders { get; set; }
    }
}
