/*
 * Request payload holding save game data as a string property.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateCurrentSavegameRequest
    {
        private string _data;
        public string data
        {
            get { return _data; }
            set { _data = value; }
        }
    }
}
