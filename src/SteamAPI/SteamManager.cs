/*
 * Provides Update and GrantAchievement entry points and passes exception messages to Logger.
 */
using System;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.SteamAPI
{
	public class SteamManager
    {
        private bool _updateStats = false;

        public SteamManager()
        {
            try
            {
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }
        
        public void Update()
        {
        }

        public void GrantAchievement(string id)
        {
        }

		/// <summary>
		/// Logs only the message at Log level, without the stack trace or inner exceptions.
		/// </summary>
		private void LogException(Exception e)
		{
			Logger.Log(e.Message, LogLevel.Log);
		}
	}
}
