/*
 * Stores score lists per map, keyed by the string form of the map GUID, and records a score
 * whenever the running mission ends. It writes and reads those lists through a graph serializer.
 * The constructor subscribes to the current game's mission, so that game and mission must exist
 * when it runs.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Profiles;

namespace GalsaNia.BW.Game.Core.Maps
{
	public class HighScoreManager
	{
		GameApplication _gameApp;
		Dictionary<string, List<Score>> _scores;

		public HighScoreManager(GameApplication gameApp)
		{
			_gameApp = gameApp;
			_gameApp.Game.Mission.MissionEnded += Mission_MissionEnded;
			_scores = new Dictionary<string,List<Score>>();
		}

		public void addScore(Guid mapGuid, int value, DateTime date)
		{
			string guidStr = mapGuid.ToString();
			if (!_scores.ContainsKey(guidStr) || _scores[guidStr] == null)
				_scores[guidStr] = new List<Score>();

			Score s;
			s.value = value;
			s.date = date;

			_scores[guidStr].Add(s);

			// The profile is saved after every added score.
			_gameApp.Profiles.SaveProfile();
		}

		public List<Score> getScores(Guid mapGuid)
		{
			string guidStr = mapGuid.ToString();
			// Returns null, not an empty list, for a map with no recorded scores.
			if (_scores.ContainsKey(guidStr))
				return _scores[guidStr];

			return null;
		}

		internal void Save(IGraphSerializer highScoreNode)
		{
			foreach (KeyValuePair<string, List<Score>> mapScores in _scores)
			{
				string guidStr = mapScores.Key;
				List<Score> scoreList = mapScores.Value;

				IGraphSerializer mapScore = highScoreNode.CreateChildNode("map");
				mapScore.SetAttribute("guid", guidStr);

				foreach (Score score in scoreList)
				{
					IGraphSerializer scoreEntry = mapScore.CreateChildNode("score");
					scoreEntry.SetAttribute("value", score.value.ToString());
					scoreEntry.SetAttribute("date", score.date.ToString());
				}
			}
		}

		internal void Load(IGraphSerializer highScoreNode)
		{
			foreach (IGraphSerializer mapScore in highScoreNode.GetChildNodes("map"))
			{
				if (!mapScore.HasAttribute("guid"))
					continue;

				// Parsing and reformatting the GUID gives the same string form that addScore uses,
				// and entries naming the empty GUID are skipped.
				string mapGuidStr = new Guid(mapScore.GetAttribute("guid", "")).ToString();
				if (mapGuidStr == Guid.Empty.ToString())
					continue;

				// Replaces any list already held for this map.
				_scores[mapGuidStr] = new List<Score>();

				foreach (IGraphSerializer score in mapScore.GetChildNodes("score"))
				{
					// Entries lacking a value or date, or whose date fails to parse, are skipped;
					// the value's default is 0.
					if (!score.HasAttribute("value"))
						continue;
					if (!score.HasAttribute("date"))
						continue;

					Score s;
					s.value = score.GetAttribute<int>("value", 0);

					if (!DateTime.TryParse(score.GetAttribute("date", ""), out s.date))
						continue;

					_scores[mapGuidStr].Add(s);
				}
			}
		}

		void Mission_MissionEnded(object sender, GalsaNia.BW.Game.Core.Missions.MissionEndEventArgs e)
		{
			// Any exception while reading the score or map GUID, or while saving, leaves the
			// mission without a recorded score.
			try
			{
				int score = _gameApp.Game.Variables.GetValue<int>("challenge_score");
				Guid mapGuid = _gameApp.StateHandler.MapGuid;
				addScore(mapGuid, score, DateTime.Now);
			}
			catch
			{
				// well fine, no score.
			}
		}
	}
}
