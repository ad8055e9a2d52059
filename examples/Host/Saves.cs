// The host's save menu: save after the played turns, the save list, loading a save and restarting
// the map, each through the game's own calls; the game's state is printed to compare them.
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Gamestate;
using UnityEngine;

public static partial class Program
{
    private static void Save(string name)
    {
        PrintState("Before saving");
        var saved = _app.SaveGameManager.CreateSavegame(name);
        Console.WriteLine("Saved " + name + " to " + saved.Filename);
        PrintSave(_app.SaveGameManager.GetSavegames().First(each => each.Filename == saved.Filename));
    }

    // The save list, newest first; a file that can't be read is left out.
    private static void ListSaves()
    {
        var saves = _app.SaveGameManager.GetSavegames();
        Console.WriteLine(saves.Length + " saves in " + _app.SaveGameManager.SaveGamePath);
        foreach (var save in saves)
            PrintSave(save);
    }

    private static void PrintSave(SaveGameDescriptor save)
    {
        var map = _app.MapRepository.GetMapByGuid(save.MapGuid);
        var processor = save.GameState.GetChildNode("map/state/processor");
        Console.WriteLine("Save \"" + save.Name + "\" (" + System.IO.Path.GetFileName(save.Filename) + "): date "
            + save.Date.ToString("yyyy-MM-dd HH:mm:ss") + ", map " + (map != null ? _app.I18n.Translate(map.DisplayName) : save.MapGuid.ToString())
            + ", round " + processor.GetAttribute<int>("currentRound", 0) + ", players "
            + string.Join(", ", save.Players.Select(each => each.Team + ":" + each.PlayerType)));
    }

    private static void LoadGame(string name)
    {
        var save = _app.SaveGameManager.GetSavegames().FirstOrDefault(each => each.Name == name);
        if (save == null)
        {
            Console.WriteLine("No save named " + name);
            return;
        }
        _app.StateHandler.LoadGame(save.GameState, save.CampaignId, save.CampaignNodeId, save.MapGuid);
        BuildScene();
        WaitForLoading();
        EndUnlessRunning(true, "Loading " + name);
        Console.WriteLine("Loaded " + name);
        PrintState("After loading");
        PlayTurns(int.Parse(Arg("turns", "1")));
    }

    // The Restart button, pressed on the human's next turn: the same map (a loaded game's by its
    // guid) starts anew with the same players.
    private static void Restart()
    {
        for (int i = 0; i < 20000 && _app.StateHandler.CurrentState == "Game" && (!_app.Game.OrderDispatcher.IsEmpty
            || _app.Game.Processor.CurrentPlayer.PlayerType != PlayerType.LocalHuman); i++)
            Engine.RunFrame(1 / 60f);
        PrintState("Before restarting");
        bool taken = false;
        EventHandler<GameProcessorEventArgs> started = (sender, e) => taken = true;
        _app.Game.Processor.GameStarted += started;
        _app.StateHandler.RestartGame();
        // A loaded game's map data comes with a later frame.
        for (int i = 0; i < 60 && !taken && !_app.StateHandler.Loading; i++)
            Engine.RunFrame(1 / 60f);
        taken |= _app.StateHandler.Loading;
        _app.Game.Processor.GameStarted -= started;
        WaitForLoading();
        // A loaded game's map guid that no map holds: the game goes on asking for the map's data.
        if (!taken && _app.StateHandler.MapGuid != Guid.Empty && _app.MapRepository.GetMapByGuid(_app.StateHandler.MapGuid) == null)
        {
            Console.WriteLine("Restarting failed: the game is still looking for the data of map " + _app.StateHandler.MapGuid + ", which no map holds");
            Environment.Exit(1);
        }
        EndUnlessRunning(taken, "Restarting");
        PrintState("Restarted " + _app.I18n.Translate(_app.MapRepository.GetMapByGuid(_app.StateHandler.MapGuid).DisplayName));
    }

    // Round, player on turn, state hash, each unit's field and health, the human's visibility and
    // the game log's rounds.
    private static void PrintState(string title)
    {
        var game = _app.Game;
        Console.WriteLine(title + ": round " + game.Processor.CurrentRound + ", team " + game.Processor.CurrentPlayer.Team
            + " on turn, state hash " + game.GetStateHash());
        foreach (var unit in game.Units.GetUnits().OrderBy(each => each.Id))
            Console.WriteLine("  unit " + unit.Id + " " + unit.Template.Name + " team " + unit.Team + " at "
                + (unit.Placement.IsOnMap ? unit.Placement.Position.ToString() : "none") + ", hit points " + Health(unit));
        foreach (var player in game.Processor.GetPlayers())
        {
            var layer = game.Map.Visibility.GetLayer(player.Team);
            int visible = 0, discovered = 0;
            for (int x = 0; x < layer.Width; x++)
            {
                for (int y = 0; y < layer.Height; y++)
                {
                    if (layer[x, y].Visible) visible++;
                    if (layer[x, y].Discovered) discovered++;
                }
            }
            Console.WriteLine("  team " + player.Team + " sees " + visible + " fields, has discovered " + discovered);
        }
        foreach (var round in game.GameLog.Rounds)
            Console.WriteLine("  game log round " + round.Round + ": overall might " + round.OverallMight + ", "
                + string.Join(", ", round.TeamStates.Select(each => "team " + each.Key + " might " + each.Value.Might + " units "
                + each.Value.UnitCount + " lost " + each.Value.UnitsLost + " destroyed " + each.Value.UnitsDestroyed)));
    }
}
