/*
 * Checks saving and loading across restarts. Each test points EngineHost.PersistentDataPath at its
 * own temp folder. Tests that need a restart run two Isolated.Run blocks one after the other on
 * the same folder: the first plays and saves, and the second boots fresh and reads what the first
 * left. FileStrategy is also tested directly against missing, corrupt and deleted files. Each test
 * deletes its folder at the end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CydaNix.UI.Dialogue;
using Evdarel;
using Evdarel.Items;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SaveStrategies;
using Evdarel.SaveSystem.SerializeMethods;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        const string Menu = StartTests.ToMainMenu;

        // A data folder per test, the same in every load context of this test process.
        internal static string Folder(string test) => Path.Combine(Path.GetTempPath(), $"save-tests-{Environment.ProcessId}-{test}");

        /// <summary>
        /// The data path is set before the GameRun is built, so everything the new run loads and
        /// saves goes to that folder.
        /// </summary>
        static GameRun Boot(string folder, string script, float seconds)
        {
            EngineHost.PersistentDataPath = folder;
            var run = new GameRun(InputScript.Parse(script));
            run.Run(seconds);
            return run;
        }

        // Boots to the main menu, where the money comes from the options' cheat panel, and fits the shotgun in the hangar, which saves on
        // leaving it; with a crash, flies and is shot down by the pirates, and the crash screen's way to the workshop saves the run.
        static void Earn(string folder, bool crash = true)
        {
            // The last click is appended to the same script. With a crash the run lasts 12 s and
            // enters the level; otherwise it lasts 8.5 s and goes to the workshop.
            StartTests.Run(Menu + EconomyTests.MoneyCheat + "6.5 click ButtonStartLevel\n7 click ButtonStartHangar\n7.5 click ShiftPrimaryWeaponLeft\n8 click "
                + (crash ? "ButtonStartLevel\n" : "ButtonStartWorkshop\n"), crash ? 12f : 8.5f, folder);
            if (!crash) return;
            StartTests.ShotDown();
            // Waits up to 15 s for the crash screen after the plane is shot down.
            RunExtrasTests.Until(GameModel.State.CRASH_HOME, 15f);
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
            Assert.Equal(GameModel.State.WORKSHOP, GameView.Instance.CurrentState);
        }

        [Fact]
        public void WhatACrashSavesIsThereAfterTheNextStart()
        {
            Isolated.Run(() => Earn(Folder("crash")));
            Isolated.Run(() =>
            {
                // A fresh context has no memory of the first one, so anything found here came from
                // the save files.
                Boot(Folder("crash"), Menu, 5f);
                GameView game = GameView.Instance;
                // The amount is the one the cheat panel gave in Earn, so spending and the crash
                // left it unchanged.
                Assert.Equal(50000, game.GameStatusManager.CurrentMoney);
                // A starting gun owned once, kept whatever the crash's roll.
                Assert.Equal("WE_Shotgun", game.GameStatusManager.CurrentMainWeapon);
                // The first layer's fish that the run's crash left.
                Assert.True(game.FishPopulation.LevelPopulationList[1].LevelPopulationFactor < 1f);
            });
            // Removed only after both contexts have run, since the second one reads what the first
            // one wrote.
            Directory.Delete(Folder("crash"), true);
        }

        [Fact]
        public void NewGameAsksThenWipesTheSaveAndGoesThroughTheTitleStoryToTheWorkshop()
        {
            Isolated.Run(() => Earn(Folder("new"), crash: false));
            Isolated.Run(() =>
            {
                // Stopping at 5.5 s, between the New Game click at 5 and the click at 6, shows the
                // confirmation still open.
                GameRun run = Boot(Folder("new"), Menu + "5 click ButtonStartNewGame\n6 click button2\n9 press UISubmit\n11 press UISubmit", 5.5f);
                Assert.True(Announcer.Instance.ModalVisible);
                Assert.Equal("Really delete your progress?", Announcer.Instance.question.GetComponent<Text>().text);
                // This takes the run to 12.5 s, past the confirm at 6 and the two submits at 9 and
                // 11.
                EngineHost.RunSeconds(7f);
                Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN, GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.STORY_SCREEN, GameModel.State.WORKSHOP }, run.States);
                Assert.Equal(0, GameView.Instance.GameStatusManager.CurrentMoney);
                // The wiped game keeps exactly one rocket, so the starting inventory is restored.
                Assert.Equal(1, GameView.Instance.Inventory.NumItemsOwned("WE_Rocket", ItemModel.ItemType.Item));
                Assert.Empty(GameView.Instance.FishPopulation.LevelPopulationList);
                Assert.False(File.Exists(Path.Combine(Folder("new"), "Save.Player.bin")));
                Assert.False(PlayerPrefHelper.HasSaveGame);
                SingletonSaveSystem.Instance.SaveAll();
                // The save flag comes back only once something is saved again.
                Assert.True(PlayerPrefHelper.HasSaveGame);
            });
            Directory.Delete(Folder("new"), true);
        }

        [Fact]
        public void NewGameWithoutASaveStartsTheStoryWithoutAsking() => Isolated.Run(() =>
        {
            // Without a data folder nothing was saved, so no confirmation is needed.
            GameRun run = StartTests.Run(Menu + "5 click ButtonStartNewGame", 7f);
            Assert.False(Announcer.Instance.ModalVisible);
            Assert.Equal(GameModel.State.STORY_SCREEN, run.States.Last());
        });

        [Fact]
        public void ACorruptSaveFileShowsTheModalAndTheGameGoesOn() => Isolated.Run(() =>
        {
            Directory.CreateDirectory(Folder("corrupt"));
            // A truncated JSON text stands in as the player save, so reading it fails.
            File.WriteAllText(Path.Combine(Folder("corrupt"), "Save.Player.bin"), "{\"GameStatusManagerModel");
            GameRun run = Boot(Folder("corrupt"), "2.6 click button2\n3 key Space", 2.5f);
            Assert.True(Announcer.Instance.ModalVisible);
            Assert.Equal("The save file is damaged.", Announcer.Instance.question.GetComponent<Text>().text);
            // With the first button hidden, the modal offers a single choice.
            Assert.False(Announcer.Instance.button1.gameObject.activeSelf);
            // The damaged file is already gone while the modal is showing.
            Assert.False(File.Exists(Path.Combine(Folder("corrupt"), "Save.Player.bin")));
            // This covers the click at 2.6 and the Space at 3.
            EngineHost.RunSeconds(1f);
            Assert.False(Announcer.Instance.ModalVisible);
            Assert.Equal(GameModel.State.START, run.States.Last());
            Directory.Delete(Folder("corrupt"), true);
        });

        [Fact]
        public void FileStrategyTellsMissingUnreadableAndDeletedFilesApart() => Isolated.Run(() =>
        {
            string folder = Folder("files");
            Directory.CreateDirectory(folder);
            // The strategy calls each callback before returning, so every assertion after a call
            // sees its result.
            var strategy = new FileStrategy(folder, new JsonSerializer());
            // The key "a" maps to int, so the loaded value compares equal to the integer 3.
            var types = new Dictionary<string, Type> { ["a"] = typeof(int) };
            ResultState state = ResultState.Successful;
            bool exists = true;
            strategy.SaveFileExists(r => exists = r.Data);
            Assert.False(exists);
            strategy.Load(SaveTypes.Fish, types, r => state = r.State);
            Assert.Equal(ResultState.NonExistent, state);
            strategy.Save(SaveTypes.Fish, new Dictionary<string, object> { ["a"] = 3 }, r => { });
            strategy.Save(SaveTypes.Player, new Dictionary<string, object> { ["a"] = 4 }, r => { });
            strategy.SaveFileExists(r => exists = r.Data);
            Assert.True(exists);
            strategy.Load(SaveTypes.Fish, types, r => Assert.Equal(3, r.Data["a"]));
            // "[1," cannot be parsed, so loading the player save reports Corrupt rather than
            // NonExistent.
            File.WriteAllText(Path.Combine(folder, "Save.Player.bin"), "[1,");
            strategy.Load(SaveTypes.Player, types, r => state = r.State);
            Assert.Equal(ResultState.Corrupt, state);
            strategy.Delete(SaveTypes.Player, r => state = r.State);
            // Files are named Save.TYPE.bin; deleting the player save leaves only the fish save.
            Assert.Equal(new[] { "Save.Fish.bin" }, Directory.GetFiles(folder).Select(Path.GetFileName));
            Directory.Delete(folder, true);
        });

        [Fact]
        public void ASaveShowsTheIndicatorForItsMinimumTime() => Isolated.Run(() =>
        {
            // An empty script is enough; only the engine has to be running.
            StartTests.Run("", 0.5f);
            SingletonSaveSystem.Instance.SaveAll();
            GameObject save = GameObject.Find("_save");
            Assert.True(save.activeInHierarchy);
            EngineHost.RunSeconds(1.2f);
            // After 1.2 s the indicator has turned itself off.
            Assert.False(save.activeSelf);
        });
    }
}
