using System.Collections.Generic;
using System.Linq;
using Actors.ActionAI;
using CydaNix.Util;
using Evdarel;
using Evdarel.Data;
using Evdarel.Items;
using Start;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class RunExtrasTests
    {
        const string ToLevel = StartTests.ToLevel;

        static GameModel.State[] From(GameRun run, GameModel.State first) => run.States.Skip(run.States.LastIndexOf(first)).ToArray();

        [Fact]
        public void HoldingReturnHomeDivesHomeAndCommitsTheRunsOil() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "11 press ReturnHome 1.5\n18 click ButtonWorkshop", 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            status.ChangeCurrentOil(100f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.RETURN_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.True(status.CurrentMoney > money);
        });

        [Fact]
        public void LosingAllHealthCrashesHome() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "18 click ButtonWorkshop", 11f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GotAttackedBy(player, player.Model.healthSystem.MaxHealth * 2, true);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.CRASH_HOME, GameModel.State.WORKSHOP }, From(run, GameModel.State.LEVEL));
        });

        [Fact]
        public void QuittingFromThePauseScreenThrowsTheRunAway() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "11 press Pause\n12 click ButtonStartMainMenu\n13 click button2", 10.5f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            status.ChangeCurrentOil(100f);
            EngineHost.RunSeconds(3f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.PAUSE, GameModel.State.MAIN_MENU }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.Equal(money, status.CurrentMoney);
        });
    
        [Fact]
        public void FlyingIntoTheOpenPortalRisesToLayerTwo() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            LevelView level = GameView.Instance.LevelView;
            level.Player0.GetComponent<Rigidbody>().position = level.Player0.transform.position = new Vector3(-150f, 300f, -25f);
            EngineHost.RunSeconds(8f);
            Assert.Equal(new[] { GameModel.State.LEVEL_RISE, GameModel.State.LEVEL, GameModel.State.LEVEL_RISE, GameModel.State.LEVEL }, From(run, GameModel.State.CUSTOMISATION).Skip(1));
            Assert.Equal(2, level.CurrentLayer);
            Assert.Equal(600f, level.Player0.transform.position.y, 1);
            Assert.Equal(PlayerSettings.LEVEL_SETRADIUS[1], level.LevelBounds);
        });
    
        [Fact]
        public void ABoostEngineMultipliesCollisionDamageForTheBoostOnly() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "11 press SpecialAbility 0.2", 5.5f);
            ItemManagerView.Instance.Model.enginePrefabs[0].GetComponent<EngineItemView>().Model.specialAbility = EngineItemModel.SpecialAbility.BOOST;
            EngineHost.RunSeconds(5f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GetComponent<Rigidbody>().isKinematic = true;
            // Health enough to outlast the level's enemies' fire, so the run stays in the level.
            player.Model.healthSystem.MaxHealth = player.Model.healthSystem.Health = 1000f;
            float damage = player.DealingCollisionDamage;
            EngineHost.RunSeconds(1f);
            Assert.Equal(damage * 5f, player.DealingCollisionDamage);
            EngineHost.RunSeconds(9f);
            Assert.Equal(damage, player.DealingCollisionDamage);
        });
    
        [Fact]
        public void ARageEngineMakesThePlaneTakeHalfAgainTheDamageWhileItLasts() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "11 press SpecialAbility 0.2", 5.5f);
            ItemManagerView.Instance.Model.enginePrefabs[0].GetComponent<EngineItemView>().Model.specialAbility = EngineItemModel.SpecialAbility.RAGE;
            EngineHost.RunSeconds(6f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            float health = player.Health;
            player.GotAttackedBy(player, 2f, true);
            Assert.Equal(health - 3f, player.Health, 3);
        });

        [Fact]
        public void ThePortalClosesWhileAHostileIsNearAndOpensWhenTheAreaIsClear() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GetComponent<Rigidbody>().isKinematic = true;
            player.Model.healthSystem.MaxHealth = player.Model.healthSystem.Health = 1000f;
            PortalManagerView portal = Object.FindObjectOfType<PortalManagerView>();
            AISkyActor pirate = Object.FindObjectOfType<AISkyActor>();
            Assert.True(portal.PortalCollider.enabled);
            pirate.IsHostile = true;
            pirate.GetComponent<Rigidbody>().position = pirate.transform.position = portal.transform.position + Vector3.right * 20f;
            EngineHost.Frame();
            portal.CheckForSafety();
            Assert.False(portal.PortalCollider.enabled);
            pirate.GotAttackedBy(player, 150f);
            EngineHost.RunSeconds(3f);
            Assert.True(pirate == null);
            Assert.True(portal.PortalCollider.enabled);
        });

        [Fact]
        public void TheRunsTimeLimitForcesTheDive() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel, 11f);
            GameModeSettings.Current.HasTimeLimit = true;
            GameModeSettings.Current.TimeLimit = 2f;
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(GameModel.State.LEVEL, GameView.Instance.CurrentState);
            EngineHost.RunSeconds(1f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE }, From(run, GameModel.State.LEVEL).Take(2));
        });

        // Draws handed out in order, so each part's roll is known.
        sealed class Draws : System.Random
        {
            readonly Queue<double> next;
            public Draws(params double[] draws) { next = new Queue<double>(draws); }
            public override double NextDouble() => next.Dequeue();
        }

        // The rule: part i is lost when its draw is below 0.25 / (parts lost so far + 1); a lost starter part the
        // plane owns only once is kept (the divisor still rises), a lost other part is taken and the starter fitted.
        [Fact]
        public void ACrashLosesPartsByTheShrinkingProbabilityKeepingTheLastStarterPart() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            Inventory inventory = GameView.Instance.Inventory;
            inventory.AddItem("WE_Cannon");
            status.Model.CurrentMainWeapon = "WE_Cannon";
            inventory.AddItem(status.CurrentEngine);
            int engines = inventory.NumItemsOwned(status.CurrentEngine, ItemModel.ItemType.Item);
            string alternate = status.CurrentAlternateWeapon, chassis = status.CurrentChassis, wings = status.CurrentWings;
            int alternates = inventory.NumItemsOwned(alternate, ItemModel.ItemType.Item);
            Assert.Equal(1, inventory.NumItemsOwned(chassis, ItemModel.ItemType.Item));
            // Other parts of the game draw from the same generator (the flocks even on the end screen): the draws are handed
            // in as the crash screen opens, with the flocks put away.
            // main weapon 0.2 < 0.25 lost; alternate 0.9 kept; engine 0.1 < 0.125 lost; chassis 0.05 < 0.083 lost
            // but kept as the only starter; wings 0.07 < 0.083 yet >= 0.0625, so kept.
            GameModel.AddOnGameStateChanged((sender, e) =>
            {
                if (e.Value != GameModel.State.CRASH_HOME) return;
                foreach (AIFlockingView flock in Object.FindObjectsOfType<AIFlockingView>()) flock.gameObject.SetActive(false);
                RealRandom.rnd = new Draws(0.2, 0.9, 0.1, 0.05, 0.07);
            });
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GotAttackedBy(player, player.Model.healthSystem.MaxHealth * 2, true);
            EngineHost.RunSeconds(8f);
            Assert.Equal(0, inventory.NumItemsOwned("WE_Cannon", ItemModel.ItemType.Item));
            Assert.Equal(GameModeSettings.Current.Start_Primary_Weapon, status.CurrentMainWeapon);
            Assert.Equal(alternates, inventory.NumItemsOwned(alternate, ItemModel.ItemType.Item));
            Assert.Equal(engines - 1, inventory.NumItemsOwned(status.CurrentEngine, ItemModel.ItemType.Item));
            Assert.Equal(1, inventory.NumItemsOwned(chassis, ItemModel.ItemType.Item));
            Assert.Equal(chassis, status.CurrentChassis);
            Assert.Equal(wings, status.CurrentWings);
        });

        [Fact]
        public void MissingTheIslandInACrashIsGameOverAndTheHangarStartsAfresh() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "15 click ButtonStartHangar", 11f);
            GameView.Instance.Inventory.AddItem("WE_Cannon");
            PlayerView player = GameView.Instance.LevelView.Player0;
            player.GotAttackedBy(player, player.Model.healthSystem.MaxHealth * 2, true);
            while (GameView.Instance.LevelView.DiveManager == null) EngineHost.Frame();
            GameView.Instance.LevelView.DiveManager.transform.Find("HomeIsland").gameObject.SetActive(false);
            EngineHost.RunSeconds(0.5f);
            player.GetComponent<Rigidbody>().position = player.transform.position = new Vector3(player.transform.position.x, -700f, player.transform.position.z);
            EngineHost.RunSeconds(4f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.DIVE, GameModel.State.GAME_OVER, GameModel.State.CUSTOMISATION }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0, GameView.Instance.Inventory.NumItemsOwned("WE_Cannon", ItemModel.ItemType.Item));
        });

        [Fact]
        public void ARockOnTheWayDownSlowsTheDiveAndDropsTheLastCargoShownAsLostAtHome() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel + "11 press ReturnHome 1.5", 11f);
            PlayerView player = GameView.Instance.LevelView.Player0;
            foreach (string id in new[] { "CR_Scrap", "CR_Tube" })
            {
                var loot = Object.Instantiate(ItemManagerView.Instance.Model.genericItemPrefab).GetComponent<PickupView>();
                loot.SetupLoot(Loot.LootType.ITEM_SCRAPS, id);
                player.PickupPickup(loot);
            }
            EngineHost.RunSeconds(2f);
            Assert.Equal(GameModel.State.DIVE, GameView.Instance.CurrentState);
            var rock = new GameObject("Rock", typeof(BoxCollider)) { tag = "Rock" };
            rock.transform.SetParent(new GameObject("Rocks").transform, false);
            rock.GetComponent<BoxCollider>().isTrigger = true;
            float speed = player.Movement.DiveSpeed;
            // The number of items dropped is Random.Range(0, 3); this seed draws 1.
            Random.InitState(1);
            player.OnTriggerEnter(rock.GetComponent<Collider>());
            Assert.Equal(new[] { "CR_Tube" }, LostCargoTracker.LostItems);
            Assert.True(player.Movement.DiveSpeed < speed);
            Assert.False(rock.transform.parent.gameObject.activeSelf);
            EngineHost.RunSeconds(6f);
            Assert.Equal(GameModel.State.RETURN_HOME, GameView.Instance.CurrentState);
            Transform lost = Object.FindObjectOfType<ReturnHomeScreen>().craftableStatsPanel.Pipes.transform;
            Assert.Equal("CR_Tube", lost.name);
            Assert.Equal("1", lost.GetComponentInChildren<UnityEngine.UI.Text>().text);
        });

        [Fact]
        public void TheGameWonScreenCommitsTheRunAndGoesBackToTheMainMenu() => Isolated.Run(() =>
        {
            GameRun run = StartTests.Run(ToLevel + "13 click ButtonStartMainMenu", 11f);
            GameStatusManagerView status = GameView.Instance.GameStatusManager;
            int money = status.CurrentMoney;
            status.ChangeCurrentOil(100f);
            // What a boss zeppelin whose model ends the game sets as it dies.
            GameView.Instance.SetGameState(GameModel.State.GAME_WON);
            EngineHost.RunSeconds(3f);
            Assert.Equal(new[] { GameModel.State.LEVEL, GameModel.State.GAME_WON, GameModel.State.MAIN_MENU }, From(run, GameModel.State.LEVEL));
            Assert.Equal(0f, status.CurrentOil);
            Assert.True(status.CurrentMoney > money);
        });
    }
}
