using System;
using System.Collections.Generic;
using System.Collections;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.League;

namespace GalsaNia.BW.Game.Core.WebServices {

	public class RemoteServices {

		private JsonRpcMessageQueue queue;
		private readonly Action<IEnumerator> _startCoroutine;

		public PlayerService PlayerService { get; private set; }
		public GameService GameService { get; private set; }
		public AchievementService AchievementService { get; private set; }
		public LeagueService LeagueService { get; private set; }
		public PortalService PortalService { get; private set; }
		public MapService MapService { get; private set; }

		/* Create a instance of the game services.
		 * startCoroutine is the function, that should be used 
		 * to start the communication with the backend */
		public RemoteServices(Action<IEnumerator> startCoroutine) {
			_startCoroutine = startCoroutine;
			// When GAME_SERVER is set it replaces both built-in bases. For example, X gives
			// X/portalapi and X/api/userservice.php. A trailing slash on X gives a double slash.
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			string bwplUrl = server == null ? "https://secure.portal.example/portalapi" : server + "/portalapi";
			string beta = server == null ? "http://203.0.113.10/api/" : server + "/api/";
			// All services share this one queue, so a single Update call drives every service's
			// pending calls.
			queue = new JsonRpcMessageQueue(_startCoroutine);

			PlayerService = new PlayerService(queue, beta + "userservice.php");

			GameService = new GameService(queue, beta + "gameservice.php");
			AchievementService = new AchievementService(queue, beta + "achievementservice.php");

			LeagueService = new LeagueService(queue, beta + "leagueservice.php");
			// The portal service uses its base url directly, with no file name appended.
			PortalService = new PortalService(queue, bwplUrl);
			MapService = new MapService(queue, beta + "mapservice.php");
		}

		/* This function should be called as often as possible.
		 * It processes the queued calls to the backend.
		 */
		public void Update() {
			queue.Update();
		}
	}

}
