/*
 * Copies the team, faction, player type and allied teams of a PlayerDescriptor into a plain object
 * with lowercase public properties, a form used for online map player data; the parameterless
 * constructor leaves every field at its default so the properties can be filled one by one.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Maps;

namespace GalsaNia.BW.Game.Core.Model {
	public class OnlineMapPlayerDescriptor {		
		private int _team;
		private string _faction;
		private PlayerType _playerType;
		private int[] _alliedTeams;
		
		public OnlineMapPlayerDescriptor() {
		}
		
		public OnlineMapPlayerDescriptor(PlayerDescriptor player) {
			this.team = player.Team;
			this.faction = player.Faction;
			this.playerType = player.PlayerType;
			this.alliedTeams = player.AlliedTeams;
		}
		
		#region Properties
		
		public int team {
			get { return this._team; }
			set { this._team = value; }
		}
		
		public string faction {
			get { return this._faction; }
			set { this._faction = value; }
		}
		
		public PlayerType playerType {
			get { return this._playerType; }
			set { this._playerType = value; }
		}
		
		public int[] alliedTeams {
			get { return this._alliedTeams; }
			set { this._alliedTeams = value; }
		}
		#endregion
	}
}
