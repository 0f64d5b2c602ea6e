using System.IO;
using System.Linq;
using Evdarel;
using Evdarel.Items;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class EconomyTests
    {
        const string ToWorkshop = StartTests.ToWorkshop;

        static GameView Game => GameView.Instance;
        static int Owned(string id) => Game.Inventory.NumItemsOwned(id, ItemModel.ItemType.Item);

        // Boots to the workshop, opens the shop from there and hands the player money.
        static void Shop(int money)
        {
            StartTests.Run(ToWorkshop + "\n6 click ButtonStartShop", 7f);
            Assert.Equal(GameModel.State.SHOP, Game.CurrentState);
            Game.GameStatusManager.ChangeCurrentMoney(money);
        }

        static ShopItemPanel Panel<TScreen>(string id) where TScreen : Component =>
            Object.FindObjectOfType<TScreen>().GetComponentsInChildren<ShopItemPanel>().Single(p => p.getItemID() == id);

        static void Click(Component panel, string button)
        {
            GameObject target = panel.GetComponentsInChildren<Button>().Single(b => b.name == button).gameObject;
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunFrames(2);
        }

        static bool Saved(string text) => Directory.EnumerateFiles(EngineHost.PersistentDataPath, "*", SearchOption.AllDirectories)
            .Any(f => File.ReadAllText(f).Contains(text));

        [Fact]
        public void J1_BuysAnItemInTheShop() => Isolated.Run(() =>
        {
            Shop(500);
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(200, Game.GameStatusManager.CurrentMoney);
            Assert.Equal("200", Object.FindObjectOfType<ShopScreen>().moneyText.text);
            Assert.True(Saved("WE_Cannon"));
        });

        [Fact]
        public void ShopRefusesWhatCostsMoreThanTheMoneyHeldOrIsOwned() => Isolated.Run(() =>
        {
            Shop(500);
            Click(Panel<ShopScreen>("WE_Laser"), "ButtonBuy");
            Assert.Equal(0, Owned("WE_Laser"));
            Assert.Equal(500, Game.GameStatusManager.CurrentMoney);
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(200, Game.GameStatusManager.CurrentMoney);
            ShopItemPanel laser = Panel<ShopScreen>("WE_Laser");
            Assert.Equal(laser.disabledTextColor, laser.priceText.color);
        });

        [Fact]
        public void SellingPaysTheSellingPriceAndKeepsTheLastStartingItem() => Isolated.Run(() =>
        {
            Shop(500);
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Game.Inventory.SellItem("WE_Cannon", ItemModel.ItemType.Item);
            Assert.Equal(0, Owned("WE_Cannon"));
            Assert.Equal(350, Game.GameStatusManager.CurrentMoney);
            Game.Inventory.SellItem("WE_MachineGun", ItemModel.ItemType.Item);
            Assert.Equal(1, Owned("WE_MachineGun"));
            Assert.Equal(350, Game.GameStatusManager.CurrentMoney);
        });

        [Fact]
        public void ShopBackReturnsToTheWorkshop() => Isolated.Run(() =>
        {
            Shop(0);
            Click(Object.FindObjectOfType<ShopScreen>(), "ButtonBack");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
        });

        const string ToLevel = StartTests.ToLevel;

        // Flies into a level with the starting gun on the plane.
        static void InLevel()
        {
            StartTests.Run(ToLevel, 12f);
            // The game screen's weapon slot (an icon under a slot), until the run's scene holds it.
            var slot = new GameObject("Weapon");
            new GameObject("Icon", typeof(Image)).transform.SetParent(slot.transform, false);
            Object.FindObjectOfType<GameScreen>(true).weaponObjects = new[] { slot };
            Game.SetGameState(GameModel.State.LEVEL);
            Game.LevelView.Player0.AssignNewPrimaryWeapon("WE_MachineGun");
        }

        [Fact]
        public void J2_TradesAWeaponAtTheGunsmith() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentMoney(500);
            Trader<TradeInterface>();
            EngineHost.RunFrames(3);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Hold("Interaction", 0.05f);
            Assert.Equal(GameModel.State.GUNSMITH_SHOP, Game.CurrentState);
            Click(Panel<GunsmithShopScreen>("WE_Cannon"), "ButtonTrade");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(0, Owned("WE_MachineGun"));
            Assert.Equal("WE_Cannon", Game.LevelView.Player0.CurrentPrimaryWeaponID);
            Assert.Equal(200, Game.GameStatusManager.CurrentMoney);
            Click(Object.FindObjectOfType<GunsmithShopScreen>(), "ButtonBack");
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
        });

        // A friendly trader of the level next to the player, as the level's trader prefab holds it.
        static T Trader<T>() where T : TradeInterface
        {
            var go = new GameObject("Trader", typeof(BoxCollider));
            go.SetActive(false);
            go.transform.position = Game.LevelView.PlayerTransform.position + Vector3.right * 10f;
            go.AddComponent<Actors.ActionAI.AISkyActor>();
            var trade = go.AddComponent<T>();
            trade.MinDistanceToTrade = 200f;
            trade.ColorFadeTarget = new GameObject("Fade", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            trade.ScaleTarget = new GameObject("Scale", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            trade.ColorFadeEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            go.SetActive(true);
            return trade;
        }

        static void Hold(string action, float seconds)
        {
            Rewired.RewiredDeviceStandIn.SetAction(0, action, 1f);
            EngineHost.RunSeconds(seconds);
            Rewired.RewiredDeviceStandIn.SetAction(0, action, 0f);
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void J3_TradesOilForMoneyAtAnOilTrader() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentOil(100f);
            Trader<TradeInterfaceOil>();
            EngineHost.RunFrames(3);
            Hold("Interaction", 0.3f);
            Assert.True(Game.GameStatusManager.CurrentOil < 100f);
            Assert.Equal(100 - (int)Game.GameStatusManager.CurrentOil, Game.GameStatusManager.CurrentMoney);
        });

        [Fact]
        public void J3_SwapsTheWeaponOnceAtAGunmetalTraderForOil() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentOil(100f);
            var trader = Trader<TradeInterfaceGunmetal>();
            trader.CurrencyType = TradeInterfaceGunmetal.CurrencyTypeEnum.OIL;
            trader.SetWeaponIDs(new[] { "WE_Cannon" });
            trader.SetSwapPrice(30);
            trader.Initalize();
            EngineHost.RunFrames(3);
            Hold("Interaction", 0.1f);
            Hold("Interaction", 0.1f);
            Assert.Equal("WE_Cannon", Game.GameStatusManager.CurrentMainWeapon);
            Assert.Equal(70f, Game.GameStatusManager.CurrentOil);
        });

        [Fact]
        public void TradersRefuseWhatCostsMoreThanTheMoneyOrOilHeld() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentMoney(100);
            Game.GameStatusManager.ChangeCurrentOil(10f);
            var gunmetal = Trader<TradeInterfaceGunmetal>();
            gunmetal.CurrencyType = TradeInterfaceGunmetal.CurrencyTypeEnum.OIL;
            gunmetal.SetWeaponIDs(new[] { "WE_Cannon" });
            gunmetal.SetSwapPrice(30);
            gunmetal.Initalize();
            EngineHost.RunFrames(3);
            Hold("Interaction", 0.1f);
            Assert.Equal("WE_MachineGun", Game.GameStatusManager.CurrentMainWeapon);
            Assert.Equal(10f, Game.GameStatusManager.CurrentOil);
            Game.SetGameState(GameModel.State.GUNSMITH_SHOP);
            EngineHost.RunFrames(2);
            Click(Panel<GunsmithShopScreen>("WE_Cannon"), "ButtonTrade");
            Assert.Equal(0, Owned("WE_Cannon"));
            Assert.Equal(100, Game.GameStatusManager.CurrentMoney);
        });

        // An enemy dies at the player's plane and drops the item, which the plane flies into.
        static PickupView DropAtThePlayer(string id)
        {
            // A particle of each type for the pickup effects, until the run's particle spawner holds them.
            if (ParticleSpawner.Instance != null) Object.Destroy(ParticleSpawner.Instance.gameObject);
            ParticleSpawner.Instance = null;
            var particles = new GameObject("ParticleSpawner").AddComponent<ParticleSpawner>();
            particles.allParticles = System.Enum.GetValues(typeof(ParticleSpawner.ParticleType)).Cast<object>().Select(t => new GameObject(t.ToString())).ToArray();
            var enemy = new GameObject("Enemy").AddComponent<LootManagerComponent>();
            enemy.transform.position = Game.LevelView.PlayerTransform.position;
            enemy.SetSingleLoot(id, 100, Loot.LootType.ITEM_FULLITEM);
            enemy.DropLoot();
            PickupView pickup = Object.FindObjectsOfType<PickupView>().Single();
            EngineHost.RunFrames(3);
            return pickup;
        }

        [Fact]
        public void J4_LootPickedUpInARunIsCommittedToTheInventory() => Isolated.Run(() =>
        {
            InLevel();
            Assert.True(DropAtThePlayer("WE_Laser") == null);
            Assert.Equal(0, Owned("WE_Laser"));
            Game.PlayerCrash();
            Assert.Equal(1, Owned("WE_Laser"));
            Assert.True(Saved("WE_Laser"));
        });

        [Fact]
        public void ACancelledRunDiscardsItsLoot() => Isolated.Run(() =>
        {
            InLevel();
            DropAtThePlayer("WE_Laser");
            Game.PlayerCancelRun();
            Game.PlayerCrash();
            Assert.Equal(0, Owned("WE_Laser"));
        });
    }
}
