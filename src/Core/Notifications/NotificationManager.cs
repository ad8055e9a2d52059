/*
 * Turns game processor and mission events into translated player notifications and republishes
 * them through NotificationChanged. The constructor subscribes TurnStartedProcessor and
 * MissionTargetChangedProcessor. Each handler picks a translation key, builds the text through
 * _game.I18n and hands it with a sound name to SetNotification, which raises the event. Whether an
 * online game is running, checked through _game.Multiplayer.CurrentOnlineGame, decides how turn
 * starts and mission changes are filtered.
 */
using System;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Notifications
{
    public class NotificationManager
    {
        /// <summary>
        /// Subscribers are forwarded to the private NotificationChangedInvoker, which
        /// SetNotification null-checks and invokes.
        /// </summary>
        public event EventHandler<NotificationEventArgs> NotificationChanged
        {
            add { NotificationChangedInvoker += value; }
            remove { NotificationChangedInvoker -= value; }
        }
        private event EventHandler<NotificationEventArgs> NotificationChangedInvoker;

        private readonly GameApplication _game;

        /// <summary>
        /// _game.Game.Processor and _game.Game.Mission are dereferenced here, so both must exist
        /// when the manager is built.
        /// </summary>
        public NotificationManager(GameApplication game)
        {
            _game = game;
            _game.Game.Processor.TurnStarted += TurnStartedProcessor;
            _game.Game.Mission.MissionTargetChanged += MissionTargetChangedProcessor;
        }

        private void TurnStartedProcessor(object sender, GameProcessorEventArgs e)
        {
            // Online games always announce whose turn it is; single-player games do so only after
            // turn 1.
            if(_game.Multiplayer.CurrentOnlineGame != null)
            {
                // A local human gets the yourTurn text with the turn_started sound; any other
                // player gets otherPlayersTurn with playerName filled in and the plain
                // notification sound.
                if (e.Player.PlayerType == PlayerType.LocalHuman)
                    SetNotification(_game.I18n.Translate("notification_yourTurn"), "turn_started");
                else
                {
                    var parameters = new[]
                    {
                        new System.Collections.Generic.KeyValuePair<string, string>("playerName", e.Player.Name)
                    };

                    SetNotification(_game.I18n.Translate("notification_otherPlayersTurn", parameters),
                                    "notification");
                }
            }
            else
            {
                // On turn 1 no turn message is sent; instead one notification is raised per
                // matching mission target, so three started targets for the team give three
                // notifications.
                if (_game.Game.Processor.CurrentTurn == 1)
                {
                    // for the first turn of the player, show the mission
                    // goals as a notification

                    foreach (var mt in _game.Game.Mission.MissionTargets)
                    {
                        // The team match uses Processor.CurrentPlayer, not e.Player.
                        if(mt.State == MissionTarget.MissionState.Started
                            && mt.State != MissionTarget.MissionState.Success
                            && _game.Game.Processor.CurrentPlayer.Team == mt.Team)
                        {
                            string fragment = mt.IsPrimary ? 
                                _game.I18n.Translate("notification_midSentence_mission_primary")
                                : _game.I18n.Translate("notification_midSentence_mission_secondary");

                            // The text is the newGoal text, a space, the primary or secondary
                            // fragment, a colon and the target's status text.
                            SetNotification(_game.I18n.Translate("notification_newGoal") + " " + fragment + ": "
                                + mt.GetStatusText(_game.I18n), "notification");
                        }
                    }
                }
                else
                {
                    if (e.Player.PlayerType == PlayerType.LocalHuman) 
                        SetNotification(_game.I18n.Translate("notification_yourTurn"), "turn_started");
                    else
                    {
                        var parameters = new[]
                        {
                            new System.Collections.Generic.KeyValuePair<string, string>("playerName", e.Player.Name)
                        };

                        SetNotification(_game.I18n.Translate("notification_otherPlayersTurn", parameters),
                                        "notification");
                    }
                }
            }
        }

        private void MissionTargetChangedProcessor(object sender, MissionTargetEventArgs e)
        {
            Logger.Log("Got a mission Target: " + e.MissionTarget.Name, LogLevel.Log);

            // only show the notification if we're single player, or the mission
            // target is for this player (team).
            if(_game.Multiplayer.CurrentOnlineGame != null &&
               e.MissionTarget.Team != _game.Multiplayer.CurrentPlayer.team)
                return;

            // A fulfilled target gives only the goalAchieved message; MissionTargetChanged and
            // MissionTargetStateChanged are then not consulted.
            if (e.MissionTarget.Fullfilled)
            {
                string fragment = e.MissionTarget.IsPrimary ?
                    _game.I18n.Translate("notification_startSentence_mission_primary")
                    : _game.I18n.Translate("notification_startSentence_mission_secondary");

                SetNotification(fragment + " " + _game.I18n.Translate("notification_goalAchieved")
                + ": " + e.MissionTarget.GetStatusText(_game.I18n), "notification");
            }
            else
            {
                if (e.MissionTargetChanged)
                {
                    string fragment = e.MissionTarget.IsPrimary ?
                      _game.I18n.Translate("notification_startSentence_mission_primary")
                      : _game.I18n.Translate("notification_startSentence_mission_secondary");

                    SetNotification(fragment + " " + _game.I18n.Translate("notification_goalUpdated")
                        + ": " + e.MissionTarget.GetStatusText(_game.I18n), "notification");
                }

                // This check is independent of the one above, so a target with both flags set
                // yields two notifications: first the goalUpdated text, then the bare status text.
                if (e.MissionTargetStateChanged)
                {
                    SetNotification(e.MissionTarget.GetStatusText(_game.I18n), "notification");
                }
            }
        }

        /// <summary>
        /// With no subscribers the message is dropped, not queued; each call builds a fresh
        /// Notification carrying the message and the sound name.
        /// </summary>
        public void SetNotification(string message, string soundFile) {
            if(NotificationChangedInvoker != null)
                NotificationChangedInvoker(this, new NotificationEventArgs(new Notification { Message = message, Sound = soundFile }));
        }
    }
}
