/*
 * Carries one reply's outcome as plain settable properties: a success flag, error text, an access
 * token string, and three bwk flags, each stored in its own private field with no checks or logic.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetAccessTokenResponse
    {
        #region Members
        
        /// <summary>
        /// Until set, every bool here reads false and each string reads null, so an unfilled
        /// instance looks like a failure with no error text.
        /// </summary>
        private bool _success;
        private string _error;
        private string _access_token;
        private bool _bwk_owner;
        private bool _bwk_ios_unlocked;
        private bool _bwk_android_unlocked;
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// The properties keep the lower-case, underscored spelling of their fields; renaming one
        /// changes a public member name that callers use.
        /// </summary>
        public bool success
        {
            get { return _success; }
            set { _success = value; }
        }
        
        public string error
        {
            get { return _error; }
            set { _error = value; }
        }
        
        public string access_token
        {
            get { return _access_token; }
            set { _access_token = value; }
        }
        
        public bool bwk_owner
        {
            get { return _bwk_owner; }
            set { _bwk_owner = value; }
        }
        
        /// <summary>
        /// Each platform unlock flag is stored separately from bwk_owner, and nothing here keeps
        /// the three consistent.
        /// </summary>
        public bool bwk_ios_unlocked
        {
            get { return _bwk_ios_unlocked; }
            set { _bwk_ios_unlocked = value; }
        }
        
        public bool bwk_android_unlocked
        {
            get { return _bwk_android_unlocked; }
            set { _bwk_android_unlocked = value; }
        }
        
        #endregion
    }
}
