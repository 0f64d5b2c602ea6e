using System;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.Fishes;
using Evdarel.Items;
using Evdarel.SaveSystem;
using CydaNix.UI.Dialogue;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class SaveTests
    {
        const string Menu = "3 key Space\n4 press UISubmit\n";

        // A data folder per test, the same in every load context of this test process.
        static string Folder(string test) => Path.Combine(Path.GetTempPath(), $"save-tests-{Environment.ProcessId}-{test}");

        static GameRun Boot(string folder, string script, float seconds)
        {
            EngineHost.PersistentDataPath = folder;
            var run = new GameRun(InputScript.Parse(script));
            run.Run(seconds);
            return run;
        }

        static void Earn()
        {
            GameView game = GameView.Instance;
            game.GameStatusManager.ChangeCurrentMoney(1234 - game.GameStatusManager.CurrentMoney);
            game.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON, "WE_Shotgun");
            game.Inventory.AddOwnedItem("WE_Rocket", ItemModel.ItemType.Item, 2);
            game.FishPopulation.LevelPopulationList[2] = new LevelPopulation(0.5f, 0.75f);
            game.PlayerCrash();
        }

        [Fact]
        public void WhatACrashSavesIsThereAfterTheNextStart()
        {
            Isolated.Run(() => { Boot(Folder("crash"), Menu, 5f); Earn(); });
            Isolated.Run(() =>
            {
                Boot(Folder("crash"), Menu, 5f);
                GameView game = GameView.Instance;
                Assert.Equal(1234, game.GameStatusManager.CurrentMoney);
                Assert.Equal("WE_Shotgun", game.GameStatusManager.CurrentMainWeapon);
                Assert.Equal(3, game.Inventory.NumItemsOwned("WE_Rocket", ItemModel.ItemType.Item));
                Assert.Equal(1, game.StatManager.Inventory.GetStatData("WE_Rocket", false).Collected);
                Assert.Equal(0.5f, game.FishPopulation.LevelPopulationList[2].LevelPopulationFactor);
                Assert.Equal(0.75f, game.FishPopulation.LevelPopulationList[2].SecondaryPopulationFactor);
            });
            Directory.Delete(Folder("crash"), true);
        }

        [Fact]
        public void NewGameAsksThenWipesTheSaveAndGoesThroughTheTitleStoryToTheWorkshop()
        {
            Isolated.Run(() => { Boot(Folder("new"), Menu, 5f); Earn(); });
            Isolated.Run(() =>
            {
                GameRun run = Boot(Folder("new"), Menu + "5 click ButtonStartNewGame\n6 click button2\n9 press UISubmit\n11 press UISubmit", 5.5f);
                Assert.True(Announcer.Instance.ModalVisible);
                Assert.Equal("Really delete your progress?", Announcer.Instance.question.GetComponent<Text>().text);
                EngineHost.RunSeconds(7f);
                Assert.Equal(new[] { GameModel.State.SPLASH_SCREEN, GameModel.State.START, GameModel.State.MAIN_MENU, GameModel.State.STORY_SCREEN, GameModel.State.WORKSHOP }, run.States);
                Assert.Equal(0, GameView.Instance.GameStatusManager.CurrentMoney);
                Assert.Equal(1, GameView.Instance.Inventory.NumItemsOwned("WE_Rocket", ItemModel.ItemType.Item));
                Assert.Empty(GameView.Instance.FishPopulation.LevelPopulationList);
                Assert.False(File.Exists(Path.Combine(Folder("new"), "Save.Player.bin")));
            });
            Directory.Delete(Folder("new"), true);
        }

        [Fact]
        public void ACorruptSaveFileShowsTheModalAndTheGameGoesOn() => Isolated.Run(() =>
        {
            Directory.CreateDirectory(Folder("corrupt"));
            File.WriteAllText(Path.Combine(Folder("corrupt"), "Save.Player.bin"), "{\"GameStatusManagerModel");
            GameRun run = Boot(Folder("corrupt"), "2.6 click button2\n3 key Space", 2.5f);
            Assert.True(Announcer.Instance.ModalVisible);
            Assert.Equal("The save file is damaged.", Announcer.Instance.question.GetComponent<Text>().text);
            Assert.False(File.Exists(Path.Combine(Folder("corrupt"), "Save.Player.bin")));
            EngineHost.RunSeconds(1f);
            Assert.False(Announcer.Instance.ModalVisible);
            Assert.Equal(GameModel.State.START, run.States.Last());
            Directory.Delete(Folder("corrupt"), true);
        });
    }
}
