/*
 * Turns game, campaign and lobby events into numbered stat increases and achievement unlocks on an
 * AchievementManager, plus named grants through the game's SteamManager. The constructor
 * subscribes private handlers to these events: mission end, unit death, unit team change, cutscene
 * completion, and three web game-service completions. After construction all work happens inside
 * those callbacks. Online play only raises numbered stats. An offline win measures rounds, units
 * lost, orbital support and secondary goals, resolves the campaign mission number, and passes
 * string tags to two per-mission unlockers. One unlocker sets numbered achievements, skipping ids
 * already in the manager's userAchievements map; the other grants named achievements when a
 * SteamManager is present.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;
using GalsaNia.BW.Game.Core.Units;
using System;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Achievements
{
    /// <summary>
    /// Keeps no state beyond the two references below, so every effect of an event lands either in
    /// the AchievementManager or in the SteamManager reached through the game object.
    /// </summary>
    public class AchievementUnlockManager
    {
        /// <summary>
        /// Root object that the handlers read the running game, multiplayer flag, campaign
        /// position, web calls and SteamManager from; it is read at each event, not cached per
        /// value.
        /// </summary>
        GameApplication _game;
        /// <summary>
        /// Receives every stat increase and achievement set made here, and its userAchievements map
        /// is read by the campaign unlocker to skip ids that are already present as keys.
        /// </summary>
        AchievementManager _manager;

        /// <summary>
        /// Both references are stored before any subscription because the subscription lines
        /// dereference _game and a handler may need _manager as soon as an event fires. Game,
        /// Mission, Units, CampaignManager, Web.GameService and its three calls must already be
        /// non-null, or construction throws on the first null in the chain.
        /// </summary>
        public AchievementUnlockManager(AchievementManager manager, GameApplication game)
        {
            _game = game;
            _manager = manager;
            //Mission End Listener
            _game.Game.Mission.MissionEnded += new EventHandler<MissionEndEventArgs>(OnMissionEnded);
            //Unit Team Change Listener
            _game.Game.Units.OnUnitDied += new EventHandler<GalsaNia.BW.Game.Core.Units.UnitEventArgs.DieEventArgs>(OnDestroyedUnit);
            // This event fires for team changes of any unit; OnConquerBuilding narrows it to
            // buildings that end up on the local player's team.
            _game.Game.Units.OnUnitChangedTeam += new EventHandler<GalsaNia.BW.Game.Core.Units.UnitEventArgs.UnitChangedEventArgs>(OnConquerBuilding);
            // Cutscene Listener
            _game.CampaignManager.OnCutsceneCompleted += new EventHandler<CutsceneEventArgs>(OnCutscene);
            //Create Game and Open Game Listener
            _game.Web.GameService.createGame.onComplete += new AsyncCall<CreateGameResponse>.AsyncCallComplete(OnCreateGame);
            // Together with the createGame subscription just above, these route three different
            // lobby completions into the single stat 36 counter handled below.
            _game.Web.GameService.createOpenGame.onComplete += new AsyncCall<CreateOpenGameResponse>.AsyncCallComplete(OnCreateOpenGame);
            _game.Web.GameService.joinGame.onComplete += new AsyncCall<JoinGameResponse>.AsyncCallComplete(OnJoinGame);
            Logger.Log("AchievementUnlockManager initialized!", LogLevel.Log);
        }

        /// <summary>
        /// The LastLocalHuman null test comes first so its Team is only read when a local human
        /// exists. Any dying unit not on that team raises stat 47 by one in an online game, whoever
        /// caused the death, since no killer is examined; offline deaths are ignored entirely.
        /// </summary>
        private void OnDestroyedUnit(object Sender, GalsaNia.BW.Game.Core.Units.UnitEventArgs.DieEventArgs e)
        {
            if (_game.Game.Processor.LastLocalHuman != null && !e.Unit.IsMyTeam(_game.Game.Processor.LastLocalHuman.Team) && _game.Multiplayer.IsOnlineGameRunning)
                _manager.IncreaseStat(47);
        }

        private void OnConquerBuilding(object Sender, GalsaNia.BW.Game.Core.Units.UnitEventArgs.UnitChangedEventArgs e)
        {
            // Category is matched exactly against "Buildings", case included. The team test reads
            // the unit as it stands when the event fires. Stat 48 rises by one per such building
            // whose team is now the local player's, and only in online games.
            if (e.Unit.Template.Category == "Buildings" && _game.Game.Processor.LastLocalHuman != null && e.Unit.IsMyTeam(_game.Game.Processor.LastLocalHuman.Team) && _game.Multiplayer.IsOnlineGameRunning)
                _manager.IncreaseStat(48);
        }

        /// <summary>
        /// Maps two cutscene names, matched exactly and case-sensitively, to achievements 15 and
        /// 16; any other name falls through the switch with no effect. Unlike the campaign unlocks
        /// below there is no userAchievements check, so SetAchievement runs again every time one of
        /// those cutscenes completes.
        /// </summary>
        private void OnCutscene(object Sender, CutsceneEventArgs e)
        {
            Logger.Log("AchievementManager evaluating CutsceneEvent", LogLevel.Log);
            switch (e.CutsceneName)
            {
                case "Cutscene04":
                    _manager.SetAchievement(15);
                    break;
                case "Cutscene08":
                    _manager.SetAchievement(16);
                    break;
            }
        }

        /// <summary>
        /// Online games add one to stat 39 on every ending, won or not, and one more to stat 44 on
        /// a win. The per-mission campaign checks are reached only when the local team won and no
        /// online game is running.
        /// </summary>
        private void OnMissionEnded(object Sender, MissionEndEventArgs e)
        {
            Logger.Log("AchievementManager evaluating MissionEnd", LogLevel.Log);
            Mission.IMissionEnd missionEnded = e.MissionEnd;
            if (_game.Multiplayer.IsOnlineGameRunning)
                _manager.IncreaseStat(39);
            // Takes the first player whose type is LocalHuman; with none, FirstOrDefault yields
            // null, playerTeam becomes -1 and the victory test below is asked about team -1.
            Player player = _game.Game.Processor.GetPlayers().FirstOrDefault(delegate(Player p) { return (p.PlayerType == PlayerType.LocalHuman); });
            int playerTeam = player != null ? player.Team : -1;
            // Everything after this depends on the local team being reported victorious; any other
            // ending leaves only the stat 39 increase above.
            if (missionEnded.IsTeamVictorious(playerTeam))
            {
                // Online wins stop at stat 44, so multiplayer victories never feed the per-mission
                // campaign achievements or the SteamManager grants.
                if (_game.Multiplayer.IsOnlineGameRunning)
                {
                    _manager.IncreaseStat(44);
                }
                else
                {
                    /* Campaign achievements */
                    int numberSecondaryGoals = 0;
                    int numberCompleteSecondaryGoals = 0;
                    // Only targets whose Team is 1 are looked at, and among those only non-primary
                    // ones are counted; primary targets are skipped whatever their state.
                    foreach (MissionTarget target in _game.Game.Mission.MissionTargets)
                    {
                        if (target.Team != 1)
                            continue;
                        if (!target.IsPrimary)
                        {
                            numberSecondaryGoals++;
                            // Fullfilled is read as it stands when the mission ends, so a
                            // secondary target counts as done only if it is set at that moment.
                            if (target.Fullfilled)
                            {
                                numberCompleteSecondaryGoals++;
                            }
                        }
                    }
                    // With no team-1 secondary targets both counters stay 0, so 0 == 0 makes this
                    // true and such a mission still earns the secondaryGoals unlocks. With 3
                    // targets of which 2 are fulfilled, 3 != 2 and it stays false.
                    bool fullSecondaryGoals = numberSecondaryGoals == numberCompleteSecondaryGoals;
                    // Inclusive bound: ending in round 15 with MaxRounds 15 qualifies, round 16
                    // does not. The next two flags sum UnitsLost of TeamStates[1] over every
                    // logged round, e.g. 2 + 0 + 3 = 5 against MaxUnitsLost 5 passes, and treat an
                    // OrbitalSupportCount of zero or less as no support used.
                    bool lessRounds = _game.Game.Processor.CurrentRound <= _game.Game.Mission.Badges.MaxRounds;
                    //If the player lost less number of units than in the mission definition
                    bool lessUnitsLost = _game.Game.GameLog.Rounds.Select(r => r.TeamStates[1].UnitsLost).Sum() <= _game.Game.Mission.Badges.MaxUnitsLost;
                    //If the player didn't require orbital support
                    bool noOrbitalSupport = _game.Game.Abilities.OrbitalSupportCount <= 0;
                    // The mission number comes from the current campaign and node ids held by the
                    // StateHandler. Both unlockers act only on 1 to 13, so any other value still
                    // computes the flags but unlocks nothing.
                    int missionNumber = _game.CampaignManager.GetMissionNumber(_game.StateHandler.CampaignId, _game.StateHandler.CampaignNodeId);
                    // Each flag is tested on its own, so one win can unlock several achievements
                    // at once. lessRounds and lessLost reach only the numbered unlocker, noSupport
                    // and secondaryGoals reach both unlockers, and primaryGoals goes only to the
                    // SteamManager path.
                    if (lessRounds)
                        UnlockMissionAchievement(missionNumber, "lessRounds");
                    if (lessUnitsLost)
                        UnlockMissionAchievement(missionNumber, "lessLost");
                    if (noOrbitalSupport)
                    {
                        UnlockMissionAchievement(missionNumber, "noSupport");
                        UnlockMissionAchievementSteam(missionNumber, "noSupport");
                    }
                    if (fullSecondaryGoals)
                    {
                        UnlockMissionAchievement(missionNumber, "secondaryGoals");
                        UnlockMissionAchievementSteam(missionNumber, "secondaryGoals");
                    }
                    // Called on every offline win without a further condition, since reaching this
                    // branch already means the local team was victorious.
                    UnlockMissionAchievementSteam(missionNumber, "primaryGoals");
                }
            }
        }

        /// <summary>
        /// Ignores its response and adds one to stat 36 each time the call completes; no field of
        /// the response, success or otherwise, is examined.
        /// </summary>
        private void OnCreateGame(CreateGameResponse response)
        {
            _manager.IncreaseStat(36);
        }

        private void OnCreateOpenGame(CreateOpenGameResponse response)
        {
            _manager.IncreaseStat(36);
        }

        /// <summary>
        /// Joining shares stat 36 with both create paths, so that stat counts the three outcomes
        /// combined rather than any one of them.
        /// </summary>
        private void OnJoinGame(JoinGameResponse response)
        {
            _manager.IncreaseStat(36);
        }

        #region SteamAchievements
        
        /// <summary>
        /// Grants a named achievement for a tag and mission number. Only primaryGoals,
        /// secondaryGoals and noSupport are recognised, and only missions 1 to 13; any other tag or
        /// number falls through without a call. Names follow M, the number, then a tag suffix, e.g.
        /// mission 7 with noSupport grants M7_WITHOUT_SUPPORT. Nothing here records what was
        /// granted, so repeated calls repeat the grant request.
        /// </summary>
        public void UnlockMissionAchievementSteam(int missionNumber, string tag)
        {
            // When SteamManager is null the method returns before the switch, so no grant is
            // attempted and no error is raised.
            if (_game.SteamManager==null)
                return;
            switch (tag)
            {
                case "primaryGoals":
                    // Mission 1 is handled by this if and 2 to 13 by the inner switch; together
                    // they give the same mapping a single switch would.
                    if (missionNumber == 1)
                    {
                        _game.SteamManager.GrantAchievement("M1_PRIMARY_GOALS");
                    }
                    else
                    {
                        // Zero, negative numbers and numbers above 13 match no case here and grant
                        // nothing.
                        switch (missionNumber)
                        {
                            case 2:
                                _game.SteamManager.GrantAchievement("M2_PRIMARY_GOALS");
                                break;
                            case 3:
                                _game.SteamManager.GrantAchievement("M3_PRIMARY_GOALS");
                                break;
                            case 4:
                                _game.SteamManager.GrantAchievement("M4_PRIMARY_GOALS");
                                break;
                            case 5:
                                _game.SteamManager.GrantAchievement("M5_PRIMARY_GOALS");
                                break;
                            case 6:
                                _game.SteamManager.GrantAchievement("M6_PRIMARY_GOALS");
                                break;
                            case 7:
                                _game.SteamManager.GrantAchievement("M7_PRIMARY_GOALS");
                                break;
                            case 8:
                                _game.SteamManager.GrantAchievement("M8_PRIMARY_GOALS");
                                break;
                            case 9:
                                _game.SteamManager.GrantAchievement("M9_PRIMARY_GOALS");
                                break;
                            case 10:
                                _game.SteamManager.GrantAchievement("M10_PRIMARY_GOALS");
                                break;
                            case 11:
                                _game.SteamManager.GrantAchievement("M11_PRIMARY_GOALS");
                                break;
                            case 12:
                                _game.SteamManager.GrantAchievement("M12_PRIMARY_GOALS");
                                break;
                            case 13:
                                _game.SteamManager.GrantAchievement("M13_PRIMARY_GOALS");
                                break;
                        }
                    }
                    break;
                // Reached only when OnMissionEnded found every team-1 secondary target fulfilled,
                // which includes missions that have none.
                case "secondaryGoals":         
                    if (missionNumber == 1)
                    {
                        _game.SteamManager.GrantAchievement("M1_SECONDARY_GOALS");
                    }
                    else
                    {
                        switch (missionNumber)
                        {
                            case 2:
                                _game.SteamManager.GrantAchievement("M2_SECONDARY_GOALS");
                                break;
                            case 3:
                                _game.SteamManager.GrantAchievement("M3_SECONDARY_GOALS");
                                break;
                            case 4:
                                _game.SteamManager.GrantAchievement("M4_SECONDARY_GOALS");
                                break;
                            case 5:
                                _game.SteamManager.GrantAchievement("M5_SECONDARY_GOALS");
                                break;
                            case 6:
                                _game.SteamManager.GrantAchievement("M6_SECONDARY_GOALS");
                                break;
                            case 7:
                                _game.SteamManager.GrantAchievement("M7_SECONDARY_GOALS");
                                break;
                            case 8:
                                _game.SteamManager.GrantAchievement("M8_SECONDARY_GOALS");
                                break;
                            case 9:
                                _game.SteamManager.GrantAchievement("M9_SECONDARY_GOALS");
                                break;
                            case 10:
                                _game.SteamManager.GrantAchievement("M10_SECONDARY_GOALS");
                                break;
                            case 11:
                                _game.SteamManager.GrantAchievement("M11_SECONDARY_GOALS");
                                break;
                            case 12:
                                _game.SteamManager.GrantAchievement("M12_SECONDARY_GOALS");
                                break;
                            case 13:
                                _game.SteamManager.GrantAchievement("M13_SECONDARY_GOALS");
                                break;
                        }
                    }                    
                    break;
                // Reached only when OnMissionEnded saw an OrbitalSupportCount of zero or less.
                case "noSupport":
                    if (missionNumber == 1)
                    {
                        _game.SteamManager.GrantAchievement("M1_WITHOUT_SUPPORT");
                    }
                    else
                    {
                        switch (missionNumber)
                        {
                            case 2:
                                _game.SteamManager.GrantAchievement("M2_WITHOUT_SUPPORT");
                                break;
                            case 3:
                                _game.SteamManager.GrantAchievement("M3_WITHOUT_SUPPORT");
                                break;
                            case 4:
                                _game.SteamManager.GrantAchievement("M4_WITHOUT_SUPPORT");
                                break;
                            case 5:
                                _game.SteamManager.GrantAchievement("M5_WITHOUT_SUPPORT");
                                break;
                            case 6:
                                _game.SteamManager.GrantAchievement("M6_WITHOUT_SUPPORT");
                                break;
                            case 7:
                                _game.SteamManager.GrantAchievement("M7_WITHOUT_SUPPORT");
                                break;
                            case 8:
                                _game.SteamManager.GrantAchievement("M8_WITHOUT_SUPPORT");
                                break;
                            case 9:
                                _game.SteamManager.GrantAchievement("M9_WITHOUT_SUPPORT");
                                break;
                            case 10:
                                _game.SteamManager.GrantAchievement("M10_WITHOUT_SUPPORT");
                                break;
                            case 11:
                                _game.SteamManager.GrantAchievement("M11_WITHOUT_SUPPORT");
                                break;
                            case 12:
                                _game.SteamManager.GrantAchievement("M12_WITHOUT_SUPPORT");
                                break;
                            case 13:
                                _game.SteamManager.GrantAchievement("M13_WITHOUT_SUPPORT");
                                break;
                        }
                    }                    
                    break;
            }
        }
        #endregion

        #region CampaignAchievements

        /// <summary>
        /// Sets a numbered achievement for a tag and mission and, on that first set, adds one to a
        /// per-tag stat: secondaryGoals uses ids 47 to 59 with stat 41, lessRounds 60 to 72 with
        /// stat 42, noSupport 73 to 85 with stat 43, lessLost 86 to 98 with stat 46. Within a tag
        /// the id rises by one per mission, so mission n maps to the tag's first id plus n minus 1.
        /// </summary>
        private void UnlockMissionAchievement(int missionNumber, string tag)
        {
            // Logs every call, including tag and mission pairs that match no case below.
            Logger.Log("AchievementManager evaluating MissionEnd with tag " + tag + " for mission " + missionNumber, LogLevel.Log);
            // There is no primaryGoals case, so that tag, like any unrecognised one, is logged and
            // then has no effect.
            switch (tag)
            {
                case "secondaryGoals":
                    {
                        if (missionNumber == 1)
                        {
                            // If id 47 is already a key in userAchievements, neither
                            // SetAchievement nor IncreaseStat runs. Replaying a mission therefore
                            // adds nothing to stat 41 as long as the map holds the id.
                            if (!_manager.userAchievements.ContainsKey(47))
                            {
                                _manager.SetAchievement(47);
                                _manager.IncreaseStat(41);
                            }
                        }
                        else
                        {
                            // Missions 2 to 13 map to ids 48 to 59; a number outside 1 to 13
                            // matches nothing and leaves both the achievements and stat 41
                            // untouched.
                            switch (missionNumber)
                            {
                                case 2:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(48))
                                        {
                                            // SetAchievement comes before IncreaseStat in every
                                            // branch, so the stat only rises in the same step as a
                                            // fresh achievement set here.
                                            _manager.SetAchievement(48);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 3:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(49))
                                        {
                                            _manager.SetAchievement(49);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 4:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(50))
                                        {
                                            _manager.SetAchievement(50);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 5:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(51))
                                        {
                                            _manager.SetAchievement(51);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                // Worked case: mission 6 with secondaryGoals lands here and checks
                                // id 52; on the first such win it sets 52 and adds one to stat 41.
                                case 6:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(52))
                                        {
                                            _manager.SetAchievement(52);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 7:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(53))
                                        {
                                            _manager.SetAchievement(53);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 8:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(54))
                                        {
                                            _manager.SetAchievement(54);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 9:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(55))
                                        {
                                            _manager.SetAchievement(55);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 10:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(56))
                                        {
                                            _manager.SetAchievement(56);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 11:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(57))
                                        {
                                            _manager.SetAchievement(57);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                case 12:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(58))
                                        {
                                            _manager.SetAchievement(58);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                                // Mission 13 maps to 59, the top of the secondaryGoals range.
                                case 13:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(59))
                                        {
                                            _manager.SetAchievement(59);
                                            _manager.IncreaseStat(41);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    // Each tag block ends in its own break, so one call touches the ids and stat
                    // of exactly one tag.
                    break;
                // Reached when CurrentRound was at most MaxRounds; ids run from 60 to 72 and the
                // shared counter is stat 42.
                case "lessRounds":
                    {
                        if (missionNumber == 1)
                        {
                            if (!_manager.userAchievements.ContainsKey(60))
                            {
                                _manager.SetAchievement(60);
                                _manager.IncreaseStat(42);
                            }
                        }
                        else
                        {
                            // Example: mission 5 arrives here and checks id 64; on first success
                            // it sets 64 and adds one to stat 42, while a second win of mission 5
                            // finds 64 present and does nothing.
                            switch (missionNumber)
                            {
                                case 2:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(61))
                                        {
                                            _manager.SetAchievement(61);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 3:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(62))
                                        {
                                            _manager.SetAchievement(62);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 4:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(63))
                                        {
                                            _manager.SetAchievement(63);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 5:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(64))
                                        {
                                            _manager.SetAchievement(64);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 6:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(65))
                                        {
                                            _manager.SetAchievement(65);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 7:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(66))
                                        {
                                            _manager.SetAchievement(66);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 8:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(67))
                                        {
                                            _manager.SetAchievement(67);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 9:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(68))
                                        {
                                            _manager.SetAchievement(68);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 10:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(69))
                                        {
                                            _manager.SetAchievement(69);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }                                
                                case 11:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(70))
                                        {
                                            _manager.SetAchievement(70);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                case 12:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(71))
                                        {
                                            _manager.SetAchievement(71);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                                // Mission 13 maps to 72, the top id for lessRounds.
                                case 13:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(72))
                                        {
                                            _manager.SetAchievement(72);
                                            _manager.IncreaseStat(42);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    break;
                // Reached when OrbitalSupportCount was zero or less; ids 73 to 85 pair with stat
                // 43, and OnMissionEnded also sends this same tag to
                // UnlockMissionAchievementSteam.
                case "noSupport":
                    {
                        if (missionNumber == 1)
                        {
                            if (!_manager.userAchievements.ContainsKey(73))
                            {
                                _manager.SetAchievement(73);
                                _manager.IncreaseStat(43);
                            }
                        }
                        else
                        {
                            // Mission 9 here resolves to id 81, that is 73 + 9 - 1; numbers
                            // outside 2 to 13 match no case.
                            switch (missionNumber)
                            {
                                case 2:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(74))
                                        {
                                            _manager.SetAchievement(74);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 3:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(75))
                                        {
                                            _manager.SetAchievement(75);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 4:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(76))
                                        {
                                            _manager.SetAchievement(76);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 5:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(77))
                                        {
                                            _manager.SetAchievement(77);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 6:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(78))
                                        {
                                            _manager.SetAchievement(78);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 7:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(79))
                                        {
                                            _manager.SetAchievement(79);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 8:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(80))
                                        {
                                            _manager.SetAchievement(80);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 9:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(81))
                                        {
                                            _manager.SetAchievement(81);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 10:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(82))
                                        {
                                            _manager.SetAchievement(82);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 11:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(83))
                                        {
                                            _manager.SetAchievement(83);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 12:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(84))
                                        {
                                            _manager.SetAchievement(84);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                                case 13:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(85))
                                        {
                                            _manager.SetAchievement(85);
                                            _manager.IncreaseStat(43);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    break;
                // Reached when the team-1 UnitsLost total over all logged rounds was at most
                // MaxUnitsLost; ids 86 to 98 pair with stat 46.
                case "lessLost":
                    {
                        if (missionNumber == 1)
                        {
                            if (!_manager.userAchievements.ContainsKey(86))
                            {
                                _manager.SetAchievement(86);
                                _manager.IncreaseStat(46);
                            }
                        }
                        else
                        {
                            // Mission 2 maps to 87 and mission 13 to 98; values outside 1 to 13
                            // fall through with no effect.
                            switch (missionNumber)
                            {
                                case 2:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(87))
                                        {
                                            _manager.SetAchievement(87);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 3:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(88))
                                        {
                                            _manager.SetAchievement(88);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 4:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(89))
                                        {
                                            _manager.SetAchievement(89);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 5:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(90))
                                        {
                                            _manager.SetAchievement(90);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 6:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(91))
                                        {
                                            _manager.SetAchievement(91);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 7:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(92))
                                        {
                                            _manager.SetAchievement(92);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 8:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(93))
                                        {
                                            _manager.SetAchievement(93);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 9:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(94))
                                        {
                                            _manager.SetAchievement(94);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 10:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(95))
                                        {
                                            _manager.SetAchievement(95);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 11:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(96))
                                        {
                                            _manager.SetAchievement(96);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                case 12:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(97))
                                        {
                                            _manager.SetAchievement(97);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                                // Mission 13 maps to 98, the highest achievement id set anywhere
                                // in this class.
                                case 13:
                                    {
                                        if (!_manager.userAchievements.ContainsKey(98))
                                        {
                                            _manager.SetAchievement(98);
                                            _manager.IncreaseStat(46);
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                    break;
            }
        }
        #endregion
    }
}
