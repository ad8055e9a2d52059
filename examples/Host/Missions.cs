// "--log-triggers": logs the map's triggers firing, their effects, the dialogs, the variables and
// the mission, from the game's own events; the player answers a running dialog at its turn's start.
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Dialogs;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;

public static partial class Program
{
    /// <summary>
    /// Only subscribes handlers; nothing is logged until the game raises these events. Main calls
    /// it before starting a campaign or map, so the GameStarted handler is already attached when a
    /// game starts.
    /// </summary>
    private static void LogTriggers()
    {
        GameInstance game = _app.Game;
        // The trigger and dialog lists are read only when the game starts, so the handlers attach
        // to what the started map holds.
        game.Processor.GameStarted += (sender, e) =>
        {
            foreach (Trigger trigger in game.Triggers.Triggers)
                LogTrigger(game, trigger);
            // Each change logs the dialog's current node, its speaker, the translated text and
            // every active transition with its id and translated text.
            foreach (Dialog dialog in game.Dialogs.Repository.Dialogs)
                dialog.DialogChanged += (s, d) => Console.WriteLine("Dialog " + d.dialog.Name + " at node " + d.dialog.CurrentNode.Name
                    + ": " + d.dialog.CurrentNode.Speaker + " says \"" + _app.I18n.Translate(d.dialog.CurrentNode.Text) + "\", answers "
                    + string.Join(", ", d.dialog.CurrentNode.ActiveTransitions.Select(t => t.Id + " \"" + _app.I18n.Translate(t.Text) + "\"")));
            // After the triggers, so a dialog that a turn's start opens is answered in that turn.
            game.Processor.TurnStarted += (s, t) => AnswerDialog(game);
        };
        // At each round's start, logs the round number and each mission target's name and state.
        game.Processor.RoundStarted += (sender, e) => Console.WriteLine("Round " + game.Processor.CurrentRound + " starts; targets "
            + string.Join(", ", game.Mission.MissionTargets.Select(t => t.Name + " " + t.State)));
        game.Variables.OnValueChanged += (sender, e) => Console.WriteLine("Variable " + e.name + ": " + e.oldValue + " -> " + e.value);
        game.Triggers.NamedEventOccurred += (sender, e) => Console.WriteLine("Named event " + e.Event);
        // Together with the died and team-change handlers, follows units as the map's triggers and
        // orders change them.
        game.Units.OnUnitAdded += (sender, e) => Console.WriteLine("Unit " + e.Unit.Id + " (" + e.Unit.Template.Name + ") of team "
            + e.Unit.Team + " added");
        game.Units.OnUnitDied += (sender, e) => Console.WriteLine("Unit " + e.Unit.Id + " (" + e.Unit.Template.Name + ") died");
        game.Units.OnUnitChangedTeam += (sender, e) => Console.WriteLine("Unit " + e.Unit.Id + " changed team " + e.OldTeam + " -> "
            + e.Unit.Team);
        game.MapObjects.OnMapObjectRemoved += (sender, e) => Console.WriteLine("Map object " + e.MapObject.Template.Name + " at "
            + e.MapObject.Position + " removed");
        // MissionTargetStateChanged picks the message: a state change logs the new state, any
        // other change logs the target's translated status text.
        game.Mission.MissionTargetChanged += (sender, e) => Console.WriteLine("Mission target " + e.MissionTarget.Name + " ("
            + e.MissionTarget.GetType().Name + ", team " + e.MissionTarget.Team + ") " + (e.MissionTargetStateChanged
            ? "state " + e.MissionTarget.State : "progress: " + e.MissionTarget.GetStatusText(_app.I18n)));
        // The summary is built in LogMissionEnd from the game's state at the moment the mission
        // ends.
        game.Mission.MissionEnded += (sender, e) => LogMissionEnd(game, e.MissionEnd);
    }

    // The trigger has decided before this handler runs: a run takes one off a positive count, an
    // unlimited trigger runs when its condition holds; a used-up trigger is not logged.
    private static void LogTrigger(GameInstance game, Trigger trigger)
    {
        // A trigger without an event is logged once and gets no handler, so it never shows up
        // again.
        if (trigger.TriggerEvent == null)
        {
            Console.WriteLine("Trigger \"" + trigger.Name + "\" has no event the game loaded; it never fires");
            return;
        }
        // A snapshot of the run count, taken when the handler attaches and refreshed after every
        // firing. Comparing it with TriggerCount shows whether this firing used up a run.
        int count = trigger.TriggerCount;
        trigger.TriggerEvent.Triggered += (sender, e) =>
        {
            // Example with a limited trigger: count 3, and TriggerCount 2 after the firing, gives
            // ran = true. With an unlimited trigger (negative count), the condition is evaluated
            // again on the event's value, and a null condition counts as holding.
            bool ran = count > 0 ? trigger.TriggerCount < count : count < 0 && (trigger.Condition == null || trigger.Condition.Evaluate(e.Value));
            // A trigger that had 0 runs before this firing is used up. It is skipped silently,
            // though count still follows TriggerCount.
            bool usedUp = count == 0;
            count = trigger.TriggerCount;
            if (usedUp)
                return;
            // The unit comes from the event's "unit" value; when that yields null, the unit and
            // hit-point part is left out of the line.
            var unit = e.Value.GetValue<Unit>("unit");
            var health = unit == null ? null : unit.Modules.FindFirst<HealthModule>();
            Console.WriteLine("Trigger \"" + trigger.Name + "\" " + (ran ? "ran" : "not run, condition " + trigger.Condition + " false")
                + " (" + trigger.TriggerEvent + ")"
                + (unit == null ? "" : " by unit " + unit.Id + (health == null ? "" : ", hit points " + health.Hitpoints))
                + ", runs left " + trigger.TriggerCount);
        };
    }

    // The dialog window: the player picks the first answer offered.
    private static void AnswerDialog(GameInstance game)
    {
        // Called at each turn's start. It does nothing without a current dialog, without a node,
        // or without active transitions, and nothing on a turn that isn't a local human's.
        Dialog dialog = game.Dialogs.CurrentDialog;
        if (dialog == null || dialog.CurrentNode == null || !dialog.CurrentNode.ActiveTransitions.Any()
            || game.Processor.CurrentPlayer.PlayerType != PlayerType.LocalHuman)
            return;
        // The first active transition's id stands for the player's pick.
        int answer = dialog.CurrentNode.ActiveTransitions.First().Id;
        Console.WriteLine("The player answers " + answer + " in dialog " + dialog.Name);
        dialog.TakeTransition(answer);
    }

    /// <summary>
    /// Prints the end type and round, the winning teams, each target's outcome, and the badge
    /// limits.
    /// </summary>
    private static void LogMissionEnd(GameInstance game, Mission.IMissionEnd end)
    {
        // Winners are the players whose team IsTeamVictorious reports true; with none, the list is
        // empty.
        Console.WriteLine("Mission end (" + end.GetType().Name + ") in round " + game.Processor.CurrentRound + ", winners: "
            + string.Join(", ", game.Processor.GetPlayers().Where(p => end.IsTeamVictorious(p.Team)).Select(p => "team " + p.Team)));
        // Each target is reported as success or failed only by Fullfilled; primary targets are
        // marked.
        foreach (MissionTarget target in game.Mission.MissionTargets)
            Console.WriteLine("  target " + target.Name + " (" + target.GetType().Name + ", team " + target.Team
                + (target.IsPrimary ? ", primary" : "") + "): " + (target.Fullfilled ? "success" : "failed"));
        // Which badges the game grants its achievement manager decides (and logs) on the mission end.
        var badges = game.Mission.Badges;
        // challenge_score is read as an int from the game's variables, even on maps that are not
        // challenges.
        Console.WriteLine("  badges: at most " + badges.MaxRounds + " rounds, at most " + badges.MaxUnitsLost + " units lost"
            + "; challenge score " + game.Variables.GetValue<int>("challenge_score"));
    }
}
