using System;
using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.Fishes;
using Evdarel.Items;
using Evdarel.SaveSystem;
using Start;
using UnityEngine;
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
    }
}
