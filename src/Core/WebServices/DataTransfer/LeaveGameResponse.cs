/*
 * Response payload whose success flag stays false unless set.
 */
using System;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class LeaveGameResponse
    {
        public Boolean success = false;
    }
}
