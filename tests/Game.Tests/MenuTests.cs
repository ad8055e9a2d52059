/*
 * Tests menu-level services on the shared started application: the map list and translated names,
 * campaign unlocks and cutscene nodes, saving, loading and recovering the profile, language
 * fallback, challenge scores, tutorial entries and text messages, turn notifications and random
 * map rebuilds. Each test takes the one application from StartedApp.Get. A test that plays a map
 * starts it through StartedApp and then leaves it, or lets the mission end, so the next test finds
 * the menu. Campaign progress, language, the cutscene setting and the profile file are put back at
 * the end of the tests that change them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Help;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Notifications;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using UnityEngine;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    // The menu jobs on the application as the host starts it (see StartedApp).
    [Collection("GameApplication")]
    public class MenuTests
    {
        /// <summary>
        /// Deals 1000 damage to unit 3 from unit 1, then runs up to 600 frames until the state
        /// leaves Game, which the mission end brings about once the target is destroyed.
        /// </summary>
        static void KillTarget(GameApplication app)
        {
            app.Game.Units.GetUnit(3).Modules.FindFirst<HealthModule>().ApplyDamage(app.Game.Units.GetUnit(1), 1000);
            for (int i = 0; i < 600 && app.StateHandler.CurrentState == "Game"; i++)
                Engine.RunFrame(1 / 60f);
        }

        [Fact]
        public void MapsListWithTranslatedNamesAndAnUnknownGuidFindsNone()
        {
            var app = StartedApp.Get();
            var map = StartedApp.Map(app, MapClassification.Official);

            // The descriptor holds a text key; the English translation gives the shown name.
            Assert.Equal("Demo: First Contact", app.I18n.Translate(map.DisplayName));
            Assert.Equal(2, map.Players.Length);
            Assert.Same(map, app.MapRepository.GetMapByGuid(map.Uid));
            // An unknown guid gives null, not an exception.
            Assert.Null(app.MapRepository.GetMapByGuid(Guid.NewGuid()));
        }

        [Fact]
        public void FinishingACampaignMapUnlocksTheNextNodeInTheProfile()
        {
            var app = StartedApp.Get();
            var campaign = app.CampaignManager.Campaigns.First();
            // Node 2 of campaign 1 starts locked; node 1 is the campaign's first map.
            Assert.False(app.CampaignManager.IsUnlocked(1, 2));
            var first = (CampaignMap)campaign.Nodes[1];
            Assert.Equal("map_outpost_name", app.MapRepository.GetMapByGuid(first.MapGuid).DisplayName);

            StartedApp.StartMap(app, MapClassification.Official, 1, 1);
            KillTarget(app);
            // Loading an empty campaigns document clears the progress in memory, so an unlock seen
            // after LoadProfile can only come from the profile on disk.
            app.CampaignManager.Load(ResourceManagerNode("<campaigns/>"));
            Assert.False(app.CampaignManager.IsUnlocked(1, 2));
            app.Profiles.LoadProfile();

            Assert.True(app.CampaignManager.IsUnlocked(1, 2));
            // Finishing node 1 unlocks only node 2, not node 3.
            Assert.False(app.CampaignManager.IsUnlocked(1, 3));
        }

        // The campaign menu plays the unlocked cutscene node in its scene: with PlayCutscenes on it
        // plays until the scene's camera is done, with it off it is skipped; either way the cutscene
        // completes and the next node unlocks.
        [Fact]
        public void PlayingACutsceneNodeCompletesItAndUnlocksTheNextNode()
        {
            var app = StartedApp.Get();
            var completed = new List<string>();
            EventHandler<CutsceneEventArgs> record = (sender, e) => completed.Add(e.CutsceneName);
            app.CampaignManager.OnCutsceneCompleted += record;
            // Node 1 is completed first, which unlocks node 2, the cutscene node played below.
            app.CampaignManager.CompleteNode(1, 1);
            // One cutscene scene object serves both passes and is destroyed after the loop.
            var scene = new GameObject("Cutscene").AddComponent<Unity.Components.CutsceneComponent>();
            foreach (bool play in new[] { true, false })
            {
                app.Settings.GetBool("PlayCutscenes").Value = play;
                // A fresh camera each pass, with a target and a speed, so IsDone tells whether
                // this pass's camera ran to its end.
                var camera = new GameObject("Cutscene Camera").AddComponent<Unity.Components.CutSceneCamera>();
                camera.Target = new GameObject("Target").transform;
                camera.Speed = 10;
                app.StateHandler.CampaignId = 1;
                app.StateHandler.CampaignNodeId = 2;
                app.StateHandler.LoadCustomScene("first_outro");
                for (int i = 0; i < 3; i++)
                    Engine.RunFrame(1 / 60f);
                // After three frames the state is the cutscene scene when playing, and already
                // back at Menu when skipped.
                Assert.Equal(play ? "first_outro" : "Menu", app.StateHandler.CurrentState);
                // Up to 120 frames let a playing cutscene finish and return to the menu.
                for (int i = 0; i < 120 && app.StateHandler.CurrentState != "Menu"; i++)
                    Engine.RunFrame(1 / 60f);
                Assert.Equal(play, camera.IsDone());
                UnityEngine.Object.Destroy(camera.gameObject);
            }
            app.CampaignManager.OnCutsceneCompleted -= record;
            UnityEngine.Object.Destroy(scene.gameObject);

            // The cutscene completes once per pass, played or skipped.
            Assert.Equal(new[] { "first_outro", "first_outro" }, completed);
            Assert.True(app.CampaignManager.IsUnlocked(1, 3));
            // Clears the campaign progress and restores the cutscene setting for later tests.
            app.CampaignManager.Load(ResourceManagerNode("<campaigns/>"));
            app.Settings.GetBool("PlayCutscenes").Value = true;
        }

        /// <summary>
        /// Wraps an XML string in a serializer opened on its campaigns root, as
        /// CampaignManager.Load takes it.
        /// </summary>
        static GalsaNia.BW.Game.Core.Resources.IGraphSerializer ResourceManagerNode(string xml)
        {
            return GalsaNia.BW.Game.Core.Resources.ResourceManager.CreateSerializer(xml, "campaigns");
        }

        [Fact]
        public void AProfileSavesAndLoadsBack()
        {
            var app = StartedApp.Get();
            var guid = Guid.NewGuid();
            // The test expects addScore to write the profile with this email; clearing the field
            // before LoadProfile shows the value read back comes from the file.
            app.Profiles.CurrentProfile.LastEmail = "player@example.org";
            app.HighScoreManager.addScore(guid, 42, new DateTime(2020, 1, 2));
            app.Profiles.CurrentProfile.LastEmail = null;

            app.Profiles.LoadProfile();

            Assert.Equal("player@example.org", app.Profiles.CurrentProfile.LastEmail);
            Assert.Equal(42, app.HighScoreManager.getScores(guid).Single().value);
        }

        [Fact]
        public void AProfileThatCantBeReadIsReplacedByANewOne()
        {
            var app = StartedApp.Get();
            string file = Path.Combine(app.Profiles.ProfilesPath, "profile.xml");
            string saved = File.ReadAllText(file);
            // Overwrites the profile with broken XML; the finally block writes back the saved text
            // and reloads it.
            File.WriteAllText(file, "<profile><login");
            try
            {
                app.Profiles.LoadProfile();

                Assert.NotNull(app.Profiles.CurrentProfile);
                // The unreadable file is replaced by a new profile that starts with <profile and
                // parses.
                Assert.StartsWith("<profile", File.ReadAllText(file));
                Assert.NotNull(GalsaNia.BW.Game.Core.Resources.ResourceManager.CreateSerializer(File.ReadAllText(file), "profile"));
            }
            finally
            {
                File.WriteAllText(file, saved);
                app.Profiles.LoadProfile();
            }
        }

        [Fact]
        public void TextsFallBackToEnglishAndTheMapsOwnTextsOverride()
        {
            var app = StartedApp.Get();
            try
            {
                // Under German, a key with a German text is translated, a key without one falls
                // back to English, an unknown key returns the given fallback, and a playerName
                // parameter is filled into the text.
                app.I18n.Init("German");
                Assert.Equal("Demo: Erstkontakt", app.I18n.Translate("map_demo_name"));
                Assert.Equal("Light Tank", app.I18n.Translate("unit_lighttank"));
                Assert.Equal("fallback", app.I18n.Translate("no_such_key", "fallback"));
                Assert.Equal("Team 2 is playing.", app.I18n.Translate("notification_otherPlayersTurn",
                    new[] { new KeyValuePair<string, string>("playerName", "Team 2") }));

                // The mission text comes from the map's own texts, so it is asked for only once
                // the map is running.
                StartedApp.StartMap(app, MapClassification.Official);
                Assert.Equal("Destroy the enemy tank at the crossroads.", app.I18n.Translate("mission_killTank"));
                app.StateHandler.LeaveGame();
            }
            finally
            {
                // English is restored whether or not the assertions pass, since later tests expect
                // English texts.
                app.I18n.Init("English");
            }
        }

        [Fact]
        public void AFinishedChallengeRecordsItsScore()
        {
            var app = StartedApp.Get();
            // The descriptor is fetched first for its Uid, under which the score is recorded.
            var challenge = StartedApp.Map(app, MapClassification.OfficialChallenge);
            StartedApp.StartMap(app, MapClassification.OfficialChallenge);

            KillTarget(app);

            // Killing the target finishes the challenge and records a score of 100 for it.
            Assert.Contains(app.HighScoreManager.getScores(challenge.Uid), score => score.value == 100);
        }

        [Fact]
        public void ATutorialEntryUnlocksOnItsTriggerAndTextMessagesShow()
        {
            var app = StartedApp.Get();
            // Loading an empty tutorial document resets the tutorial state before the map starts.
            app.HelpManager.Load(GalsaNia.BW.Game.Core.Resources.ResourceManager.CreateSerializer("<tutorial/>", "tutorial"));
            var unlocked = new List<int>();
            HelpManager.TutorialEntryChangedHandler unlock = (sender, e) => unlocked.Add(e.Entry.TutorialID);
            ShowTextMessageEventArgs shown = null;
            HelpManager.ShowTextMessageHandler show = (sender, e) => shown = e;
            app.HelpManager.OnTutorialEntryUnlock += unlock;
            app.HelpManager.OnShowTextMessage += show;
            StartedApp.StartMap(app, MapClassification.Official);

            // Playing into round 2 is what brings about the tutorial entry's unlock.
            StartedApp.EndTurn(app);
            for (int i = 0; i < 3000 && app.Game.Processor.CurrentRound < 2; i++)
                Engine.RunFrame(1 / 60f);
            app.HelpManager.ShowTextMessage("intro");
            app.HelpManager.OnTutorialEntryUnlock -= unlock;
            app.HelpManager.OnShowTextMessage -= show;
            app.StateHandler.LeaveGame();

            Assert.Contains(1, unlocked);
            Assert.Equal("msg_intro", shown.Text);
            // The expected text holds a backslash followed by n, not a line break, so the
            // translation is expected to keep those two characters.
            Assert.Equal("Welcome, commander.\\nYour orders await.", app.I18n.Translate(shown.Text));
        }

        [Fact]
        public void TheHumansTurnRaisesANotification()
        {
            var app = StartedApp.Get();
            var messages = new List<string>();
            EventHandler<NotificationEventArgs> collect = (sender, e) => messages.Add(e.Notification.Message);
            // The handler collects the text of each notification and is detached before the game
            // is left.
            app.Notification.NotificationChanged += collect;
            StartedApp.StartMap(app, MapClassification.Official);

            StartedApp.EndTurn(app);
            for (int i = 0; i < 3000 && app.Game.Processor.CurrentRound < 2; i++)
                Engine.RunFrame(1 / 60f);
            app.Notification.NotificationChanged -= collect;
            app.StateHandler.LeaveGame();

            Assert.Contains("Your turn.", messages);
            // A message starting with this text shows a mission goal being announced.
            Assert.Contains(messages, message => message.StartsWith("New goal primary goal: "));
        }

        [Fact]
        public void RandomRebuildsDifferAndPutUnitsOnlyWhereTheyMayStand()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            // The randomizer rebuilds the running map in place, twenty times.
            var randomizer = new Randomizer();
            var maps = new HashSet<string>();
            int placed = 0;
            for (int i = 0; i < 20; i++)
            {
                // All units are removed before each rebuild; the list is copied first so the
                // collection is not changed while it is being walked.
                foreach (var unit in app.Game.Units.GetUnits().ToList())
                    app.Game.Units.Remove(unit);
                randomizer.CompleteRebuild(app);
                // The grounds of all hexes joined into one string, so two rebuilds with the same
                // terrain give the same entry in the set.
                maps.Add(string.Join(" ", app.Game.Map.Hexes.Select(hex => app.Game.Map.Grounds[hex.X, hex.Y])));
                var units = app.Game.Units.GetUnitsOnMap().ToList();
                placed += units.Count;
                // Every unit the rebuild placed must stand on a hex its own MovementModule
                // accepts.
                Assert.All(units, unit => Assert.True(unit.Modules.FindFirst<MovementModule>().IsLegalHex(unit.Placement.Position, false)));
            }
            app.StateHandler.LeaveGame();

            // More than one distinct terrain over twenty rebuilds, and at least one unit placed in
            // total.
            Assert.True(maps.Count > 1);
            Assert.True(placed > 0);
        }
    }
}
