namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateMapResponse
    {

        private bool ark;

        /// <summary>
        /// Backed by ark, which defaults to false, so an unset response reads as failure.
        /// </summary>
        public bool success
        {
            get { return ark; }
            set { ark = value; }
        }

        
    }
}
