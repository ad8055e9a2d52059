// The menus around a game: the options, a random map, a map's data by guid, help, high scores,
// notifications and texts, each through the game's own managers.
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Help;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Notifications;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

public static partial class Program
{
    // "--setting Name=Value,Name=Value": the options screen's picks in the main menu, each set
    // through the game's settings before a campaign or map starts; the scene's components read them
    // as they start ("--dump-view" shows it). An unknown name or a value the setting does not offer
    // goes as the setting's own code takes it.
    private static void ChangeSettings(string picks)
    {
        foreach (string pick in picks.Split(','))
        {
            string[] parts = pick.Split(new[] { '=' }, 2);
            string value = parts.Length > 1 ? parts[1] : "";
            try
            {
                ISetting setting = _app.Settings.Get(parts[0]);
                string old = setting.Selection;
                setting.Selection = value;
                Console.WriteLine("Setting " + parts[0] + ": " + old + " -> " + setting.Selection
                    + (string.Equals(setting.Selection, value, StringComparison.OrdinalIgnoreCase) ? "" : " (" + value + " is not one of " + string.Join(", ", setting.Values) + ")"));
            }
            catch (Exception e) when (e is KeyNotFoundException || e is FormatException)
            {
                Console.WriteLine("Setting " + pick + " refused: " + e.Message);
            }
        }
    }

    // "--random [map]": starts the map, rebuilds it at random twice (its units make way for the
    // rebuild's, whose ids count from 0) and plays on the second one.
    private static void RandomMap(MapDescriptor map)
    {
        if (map == null)
            return;
        StartMap(map, 0, 0);
        var randomizer = new Randomizer();
        for (int i = 1; i <= 2; i++)
        {
            foreach (var unit in _app.Game.Units.GetUnits().ToList())
                _app.Game.Units.Remove(unit);
            randomizer.CompleteRebuild(_app);
            var grounds = _app.Game.Map.Grounds;
            Console.WriteLine("Rebuild " + i + " grounds: " + string.Join(" / ", Enumerable.Range(0, grounds.Height)
                .Select(y => string.Join(" ", Enumerable.Range(0, grounds.Width).Select(x => grounds[x, y])))));
            Console.WriteLine("Rebuild " + i + " map objects: " + string.Join(", ", _app.Game.MapObjects.GetMapObjects()
                .Select(each => each.Name + " at " + each.Position)));
            var units = _app.Game.Units.GetUnitsOnMap().ToList();
            Console.WriteLine("Rebuild " + i + " units: " + string.Join(", ", units.Select(each => each.Template.Name + " of team "
                + each.Team + " at " + each.Placement.Position)) + "; on fields they may not stand on: "
                + units.Count(each => !each.Modules.FindFirst<MovementModule>().IsLegalHex(each.Placement.Position, false)));
        }
        PlayTurns(int.Parse(Arg("turns", "1")));
    }

    // "--map-data <guid>": the map's data from the repository, or the guid refused.
    private static void MapDataByGuid(string guid)
    {
        Guid uid;
        var map = Guid.TryParse(guid, out uid) ? _app.MapRepository.GetMapByGuid(uid) : null;
        if (map == null)
        {
            Console.WriteLine("No map with guid " + guid);
            return;
        }
        MapData data = null;
        _app.MapRepository.GetMapDataByGuid(uid, loaded => data = loaded);
        while (data == null)
            Engine.RunFrame(1 / 60f);
        Console.WriteLine("Map data " + data.Name + " for " + _app.I18n.Translate(map.DisplayName) + ": "
            + data.Data.GetAttribute("width", "") + "x" + data.Data.GetAttribute("height", "") + ", "
            + data.Data.GetChildNode("units").GetChildNodes("unit").Count() + " units");
    }

    // "--help-entries": the help and tutorial entries with their state, then the text message "intro".
    private static void HelpEntries()
    {
        foreach (var entry in _app.HelpManager.GetTutorialEntries())
            Console.WriteLine("Help entry " + entry.TutorialID + " (" + entry.GetType().Name + ", help " + entry.HelpID + "): "
                + (_app.HelpManager.GetUnlockedTutorialEntries().Contains(entry) ? "unlocked" : "locked"));
        HelpManager.ShowTextMessageHandler show = (sender, e) =>
            Console.WriteLine("Text message " + _app.I18n.Translate(e.Title) + ": " + _app.I18n.Translate(e.Text));
        _app.HelpManager.OnShowTextMessage += show;
        _app.HelpManager.ShowTextMessage("intro");
        _app.HelpManager.OnShowTextMessage -= show;
    }

    // "--highscores": each map's scores, best first.
    private static void HighScores()
    {
        foreach (var map in Maps(MapClassification.Official).Concat(Maps(MapClassification.OfficialChallenge)))
        {
            var scores = _app.HighScoreManager.getScores(map.Uid);
            Console.WriteLine("High scores of " + _app.I18n.Translate(map.DisplayName) + ": " + (scores == null ? "none"
                : string.Join(", ", scores.OrderByDescending(each => each.value).Select(each => each.value + " (" + each.date + ")"))));
        }
    }

    // "--notifications": the notifications the game raises from here on.
    private static void Notifications()
    {
        _app.Notification.NotificationChanged += (sender, e) => Console.WriteLine("Notification: " + e.Notification.Message);
    }

    // "--translate key,key": the texts in the chosen language.
    private static void Translate(string keys)
    {
        foreach (string key in keys.Split(','))
            Console.WriteLine("Text " + key + " (" + _app.I18n.Language + "): " + _app.I18n.Translate(key));
    }
}
