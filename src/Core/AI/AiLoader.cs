/*
 * Converts the AI manager's state to and from a serializer tree. LoadMap clears the manager,
 * creates one player agent per player node keyed by its team, and rebuilds each squad through
 * LoadSquad. SaveMap walks the same agents and squads and writes them back through SaveSquad. Both
 * directions share the node and attribute names held in the fields, so a save followed by a load
 * restores names, class, state, combat radius, mission, properties, operation area, points of
 * interest and member unit ids.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.BW.Game.Core.AI;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.AI {
	/// <summary>
	/// This class loads and stores the serialized AI data.
	/// </summary>
	public class AiLoader : IMapLoader {
		#region Member Variables

		/// <summary>
		/// The manager that LoadMap rebuilds and SaveMap reads; it is set only in the constructor.
		/// </summary>
		AiManager _ai;

		/// <summary>
		/// Element and attribute names of the saved format. LoadSquad and SaveSquad must agree on
		/// them, or saved squads will not read back.
		/// </summary>
		private string PLAYER_NODE              = "player";
		private string PLAYER_TEAM_ATTRIBUTE    = "team";
		private string SQUAD_NODE               = "squad";
		private string SQUAD_CLASS_ATTRIBUTE    = "class";
		private string SQUAD_TRAIN_CLASS        = "train";
		private string SQUAD_NAME_ATTRIBUTE     = "name";
		private string SQUAD_STATE_ATTRIBUTE    = "state";
		private string SQUAD_OPERATION_AREA_NODE = "operation_area";
		private string SQUAD_MISSION_ATTRIBUTE  = "mission";
		private string SQUAD_COMBAT_RADIUS_ATTRIBUTE  = "combat_radius";
		private string POINTS_OF_INTEREST_GROUP_NODE  = "points_of_interest";
		private string POINTS_OF_INTEREST_ENTRY_NODE  = "poi";
		private string UNIT_NODE                = "unit";
		private string PROPERTIES_NODE          = "properties";
		private string UNIT_ID_ATTRIBUTE        = "id";
		
		#endregion

		#region Constructor

		public AiLoader(AiManager ai) {
			_ai = ai;
		}

		#endregion

		#region Public Methods

		public void LoadMap(IGraphSerializer rootNode) {
			// Clearing first makes a loaded map replace the existing agents and squads instead of
			// adding to them.
			_ai.Clear();
			
			foreach (IGraphSerializer playerNode in rootNode.GetChildNodes(PLAYER_NODE)) {
				// A player node without a team attribute gets team 0.
				int team = playerNode.GetAttribute<int>(PLAYER_TEAM_ATTRIBUTE, 0);
				PlayerAgent playerAgent = _ai.CreatePlayerAgent(team);

				foreach (IGraphSerializer squadNode in playerNode.GetChildNodes(SQUAD_NODE)) {
					LoadSquad(playerAgent, squadNode);
				}
			}
		}
		
		public void SaveMap(IGraphSerializer rootNode) {
			foreach (PlayerAgent player in _ai.PlayerAgents) {
				IGraphSerializer playerNode = rootNode.CreateChildNode(PLAYER_NODE);
				playerNode.SetAttribute(PLAYER_TEAM_ATTRIBUTE, player.Perspective.Team);

				foreach (Squad squad in player.Squads) {
					IGraphSerializer squadNode = playerNode.CreateChildNode(SQUAD_NODE);
					SaveSquad(squad, squadNode);
				}
			}
		}

		#endregion

		#region Private Methods

		private void LoadSquad(PlayerAgent player, IGraphSerializer squadNode) {
			string squadName = squadNode.GetAttribute(SQUAD_NAME_ATTRIBUTE, "");
			string squadClass = squadNode.GetAttribute(SQUAD_CLASS_ATTRIBUTE, "");
			Squad squad = null;
			// Only the exact class value "train" creates a train squad; any other or missing class
			// gives a plain squad. This matches SaveSquad, which writes the class only for a
			// TrainSquad.
			if (squadClass == SQUAD_TRAIN_CLASS)
				squad = player.CreateTrain(squadName);
			else
				squad = player.CreateSquad(squadName);

			IGraphSerializer propertiesNode = squadNode.GetChildNode(PROPERTIES_NODE);
			if (propertiesNode != null) {
				// Existing properties are dropped only when a properties node exists; otherwise
				// the squad keeps whatever properties it was created with.
				squad.Properties.Clear();
				// Each child element is one property: its element name is the key and its text is
				// the value. The text is parsed with the invariant culture, so "0.5" reads as 0.5
				// whatever the machine's locale.
				foreach (IGraphSerializer propertyNode in propertiesNode.GetChildNodes("*"))
					squad.Properties.Add(propertyNode.Name, float.Parse(propertyNode.Text, CultureInfo.InvariantCulture));
			}

			foreach (IGraphSerializer unitNode in squadNode.GetChildNodes(UNIT_NODE)) {
				int id = unitNode.GetAttribute<int>(UNIT_ID_ATTRIBUTE, 0);
				// A missing id reads as 0. Members are enlisted before the state is assigned
				// below.
				_ai.EnlistUnit(player, squad, id);
			}
			// The state attribute is required: its text must name a SquadState member, and a
			// missing or unknown value makes Enum.Parse throw.
			squad.State = (Squad.SquadState)Enum.Parse(typeof(Squad.SquadState), squadNode.GetAttribute<string>(SQUAD_STATE_ATTRIBUTE, null));
			
			// Combat radius and mission are optional on load, so nodes without them keep the
			// squad's defaults, although SaveSquad always writes both.
			if (squadNode.HasAttribute(SQUAD_COMBAT_RADIUS_ATTRIBUTE))
				squad.CombatRadius = squadNode.GetAttribute<int>(SQUAD_COMBAT_RADIUS_ATTRIBUTE, 0);
			
			if (squadNode.HasAttribute(SQUAD_MISSION_ATTRIBUTE))
				squad.Mission = (Squad.SquadMission)Enum.Parse(typeof(Squad.SquadMission), squadNode.GetAttribute<string>(SQUAD_MISSION_ATTRIBUTE, null));

			// The operation area is a single hex; a missing x or y falls back to 0.
			IGraphSerializer operationAreaNode = squadNode.GetChildNode(SQUAD_OPERATION_AREA_NODE);
			if (operationAreaNode != null) {
				int x = operationAreaNode.GetAttribute<int>("x", 0);
				int y = operationAreaNode.GetAttribute<int>("y", 0);
				squad.OperationAreaRefPoint = new Hex(x, y);
			}

			// Points of interest are added to the squad's targets in document order.
			IGraphSerializer pointsOfInterestNode = squadNode.GetChildNode(POINTS_OF_INTEREST_GROUP_NODE);
			if (pointsOfInterestNode != null) {
				foreach (IGraphSerializer poiNode in pointsOfInterestNode.GetChildNodes(POINTS_OF_INTEREST_ENTRY_NODE)) {
					int x = poiNode.GetAttribute<int>("x", 0);
					int y = poiNode.GetAttribute<int>("y", 0);
					squad.Targets.AddPointOfInterest(new Hex(x, y));
				}
			}
		}
		
		/// <summary>
		/// Writes the squad in the shape LoadSquad reads. Properties, operation area and points of
		/// interest are left out when empty or null, which LoadSquad treats as absent.
		/// </summary>
		private void SaveSquad(Squad squad, IGraphSerializer squadNode) {
			squadNode.SetAttribute(SQUAD_NAME_ATTRIBUTE, squad.Name);
			squadNode.SetAttribute(SQUAD_STATE_ATTRIBUTE, squad.State);
			squadNode.SetAttribute(SQUAD_COMBAT_RADIUS_ATTRIBUTE, squad.CombatRadius);
			squadNode.SetAttribute(SQUAD_MISSION_ATTRIBUTE, squad.Mission);
			if (squad is TrainSquad)
				squadNode.SetAttribute(SQUAD_CLASS_ATTRIBUTE, SQUAD_TRAIN_CLASS);
			
			// Values are written with the invariant culture to match the float parse in LoadSquad.
			if (squad.Properties.Count > 0) {
				IGraphSerializer propertiesNode = squadNode.CreateChildNode(PROPERTIES_NODE);
				foreach (KeyValuePair<string, float> keyValuePair in squad.Properties)
					propertiesNode.CreateChildNode(keyValuePair.Key).Text = keyValuePair.Value.ToString(CultureInfo.InvariantCulture);
			}

			if (squad.OperationAreaRefPoint != null) {
				IGraphSerializer operationAreaNode = squadNode.CreateChildNode(SQUAD_OPERATION_AREA_NODE);
				Hex hex = squad.OperationAreaRefPoint;
				operationAreaNode.SetAttribute("x", hex.X);
				operationAreaNode.SetAttribute("y", hex.Y);
			}

			if (squad.Targets.PointsOfInterest.Any()) {
				IGraphSerializer pointsOfInterestNode = squadNode.CreateChildNode(POINTS_OF_INTEREST_GROUP_NODE);
				foreach (Hex hex in squad.Targets.PointsOfInterest) {
					IGraphSerializer poiNode = pointsOfInterestNode.CreateChildNode(POINTS_OF_INTEREST_ENTRY_NODE);
					poiNode.SetAttribute("x", hex.X);
					poiNode.SetAttribute("y", hex.Y);
				}
			}

			// Only the unit id is stored; LoadSquad enlists each id again through the AI manager.
			foreach (UnitAgent unitAgent in squad.Members) {
				IGraphSerializer unitNode = squadNode.CreateChildNode(UNIT_NODE);
				unitNode.SetAttribute(UNIT_ID_ATTRIBUTE, unitAgent.Unit.Id);
			}
		}
		
		#endregion
	}
}
