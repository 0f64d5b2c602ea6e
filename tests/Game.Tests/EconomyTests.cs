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

        // Whether the hub's display of that name shows its part.
        static bool Shown(string display)
        {
            Transform shown = GameObject.Find(display).transform.GetChild(0);
            return shown.gameObject.activeSelf && shown.GetComponent<MeshRenderer>().enabled;
        }

        [Fact]
        public void ShopBackReturnsToTheWorkshopWhereTheHubShowsWhatIsOwned() => Isolated.Run(() =>
        {
            Shop(500);
            Assert.False(Shown("HubItem_WE_Cannon"));
            Assert.False(Shown("HubBarrels"));
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Click(Object.FindObjectOfType<ShopScreen>(), "ButtonBack");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.True(Shown("HubItem_WE_Cannon"));
            Assert.True(Shown("HubBarrels"));
            Assert.False(Shown("HubItem_WE_Flak"));
        });

        const string ToLevel = StartTests.ToLevel;

        // Flies into a level with the starting gun on the plane, which is held still there.
        static void InLevel()
        {
            StartTests.Run(ToLevel, 12f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Game.LevelView.Player0.GetComponent<Rigidbody>().isKinematic = true;
        }

        // The level's trader of that kind, come within reach of the plane.
        static T TraderAtThePlayer<T>() where T : TradeInterface
        {
            T trader = Object.FindObjectsOfType<T>().Single(t => t.GetType() == typeof(T));
            trader.transform.position = Game.LevelView.PlayerTransform.position + Vector3.right * 10f;
            EngineHost.RunFrames(3);
            return trader;
        }

        [Fact]
        public void J2_TradesAWeaponAtTheGunsmith() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentMoney(500);
            TraderAtThePlayer<TradeInterface>();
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

        static void Hold(string action, float seconds)
        {
            Rewired.RewiredDeviceStandIn.SetAction(0, action, 1f);
            EngineHost.RunSeconds(seconds);
            Rewired.RewiredDeviceStandIn.SetAction(0, action, 0f);
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void J3_TradesTheOilOfAKillForMoneyAtAnOilTrader() => Isolated.Run(() =>
        {
            InLevel();
            KillAtThePlayer("EN_Rusher");
            float oil = Game.GameStatusManager.CurrentOil;
            Assert.True(oil > 0f);
            TraderAtThePlayer<TradeInterfaceOil>();
            Hold("Interaction", 0.05f);
            Assert.True(Game.GameStatusManager.CurrentOil < oil);
            Assert.Equal((int)oil - (int)Game.GameStatusManager.CurrentOil, Game.GameStatusManager.CurrentMoney);
        });

        [Fact]
        public void J3_SwapsTheWeaponOnceAtAGunmetalTraderForOil() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentOil(100f);
            TraderAtThePlayer<TradeInterfaceGunmetal>();
            Hold("Interaction", 0.1f);
            Hold("Interaction", 0.1f);
            Assert.Contains(Game.GameStatusManager.CurrentMainWeapon, new[] { "WE_Cannon", "WE_Laser" });
            Assert.Equal(70f, Game.GameStatusManager.CurrentOil);
        });

        [Fact]
        public void TradersRefuseWhatCostsMoreThanTheMoneyOrOilHeld() => Isolated.Run(() =>
        {
            InLevel();
            Game.GameStatusManager.ChangeCurrentMoney(100);
            Game.GameStatusManager.ChangeCurrentOil(10f);
            TraderAtThePlayer<TradeInterfaceGunmetal>();
            Hold("Interaction", 0.1f);
            Assert.Equal("WE_MachineGun", Game.GameStatusManager.CurrentMainWeapon);
            Assert.Equal(10f, Game.GameStatusManager.CurrentOil);
            TraderAtThePlayer<TradeInterface>();
            Hold("Interaction", 0.05f);
            Assert.Equal(GameModel.State.GUNSMITH_SHOP, Game.CurrentState);
            Click(Panel<GunsmithShopScreen>("WE_Cannon"), "ButtonTrade");
            Assert.Equal(0, Owned("WE_Cannon"));
            Assert.Equal(100, Game.GameStatusManager.CurrentMoney);
        });

        // A persona enemy of the level, of the kind named, killed by the player where the plane
        // flies: its loot drops into the plane.
        static void KillAtThePlayer(string kind)
        {
            var enemy = (Component)Object.FindObjectsOfType<MonoBehaviour>().OfType<IAIView>().First(v => ((Component)v).name.StartsWith(kind));
            enemy.transform.position = Game.LevelView.PlayerTransform.position;
            ((ISkyActorView)enemy).GotAttackedBy(Game.LevelView.Player0, 1000f);
            EngineHost.RunFrames(3);
            Assert.Empty(Object.FindObjectsOfType<PickupView>());
        }

        [Fact]
        public void J4_LootPickedUpInARunIsCommittedToTheInventory() => Isolated.Run(() =>
        {
            // The dive steered left, past the rock on its line that would take cargo.
            StartTests.Run(ToLevel + "12 press ReturnHome 1.5\n13.5 press MoveHorizontal 4 -1\n20 click ButtonWorkshop", 11f);
            Assert.False(Shown("HubScrap"));
            KillAtThePlayer("EN_RiskTaker");
            Assert.Equal(1, Owned("CR_Scrap"));
            // The material's visual brings no pickup entry of its own.
            Assert.DoesNotContain(Evdarel.Data.Encyclopedia.Instance.CurrentRun.OfType<Evdarel.Data.IEncyclopediaPickupEntry>(), e => e.GetLootType() == Loot.LootType.NONE);
            EngineHost.RunSeconds(10f);
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.Equal(2, Owned("CR_Scrap"));
            Assert.True(Shown("HubScrap"));
            Assert.True(Saved("{\"ID\":\"CR_Scrap\",\"NumOwned\":2,"));
        });

        [Fact]
        public void ACancelledRunDiscardsItsLoot() => Isolated.Run(() =>
        {
            InLevel();
            KillAtThePlayer("EN_Sniper");
            Game.PlayerCancelRun();
            Game.PlayerCrash();
            Assert.Equal(0, Owned("WE_Cannon"));
        });
    }
}
