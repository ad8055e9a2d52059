namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateMapResponse
    {

        private bool _success;

        /// <summary>
        /// Backed by _success, which defaults to false, so an unset response reads as failure.
        /// </summary>
        public bool success
        {
            get { return _success; }
            set { _success = value; }
        }

        
    }
}
