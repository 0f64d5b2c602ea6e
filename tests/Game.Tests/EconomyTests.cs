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

        // At the main menu (4 s): the options' developer code opens the cheat panel, whose MONEY adds 50000,
        // and back to the main menu at 6 s. The cannon's 300 would take ten enemies' loot (30 each) to earn.
        internal const string MoneyCheat = "5 click ButtonShowOptions\n5.2 type CheatInput DevMasterCode\n5.4 click CheckCheat\n5.6 click MONEY\n6 click OptionsScreen/ButtonBack\n";
        internal const string RichToWorkshop = StartTests.ToMainMenu + MoneyCheat + "6.5 click ButtonStartLevel\n";

        // Boots to the workshop, with the cheat's money unless poor, and opens the shop from there.
        internal static void Shop(bool poor = false)
        {
            StartTests.Run((poor ? ToWorkshop : RichToWorkshop) + "7 click ButtonStartShop\n", 7.5f);
            Assert.Equal(GameModel.State.SHOP, Game.CurrentState);
        }

        internal static ShopItemPanel Panel<TScreen>(string id) where TScreen : Component =>
            Object.FindObjectOfType<TScreen>().GetComponentsInChildren<ShopItemPanel>().Single(p => p.getItemID() == id);

        internal static void Click(Component panel, string button)
        {
            GameObject target = panel.GetComponentsInChildren<Button>().Single(b => b.name == button).gameObject;
            ExecuteEvents.Execute(target, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            EngineHost.RunFrames(2);
        }

        static bool Saved(string text) => Directory.EnumerateFiles(EngineHost.PersistentDataPath, "*", SearchOption.AllDirectories)
            .Any(f => File.ReadAllText(f).Contains(text));

        // Whether the hub's display of that name shows its part.
        static bool Shown(string display)
        {
            Transform shown = GameObject.Find(display).transform.GetChild(0);
            return shown.gameObject.activeSelf && shown.GetComponent<MeshRenderer>().enabled;
        }

        [Fact]
        public void BuysAnItemInTheShop() => Isolated.Run(() =>
        {
            Shop();
            Assert.False(Shown("HubItem_WE_Cannon"));
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(49700, Game.GameStatusManager.CurrentMoney);
            Assert.Equal("49700", Object.FindObjectOfType<ShopScreen>().moneyText.text);
            Assert.True(Saved("WE_Cannon"));
            // Owned, it is not sold again.
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(49700, Game.GameStatusManager.CurrentMoney);
            // Back in the workshop, the hub shows what is owned.
            Click(Object.FindObjectOfType<ShopScreen>(), "ButtonBack");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.True(Shown("HubItem_WE_Cannon"));
            Assert.True(Shown("HubBarrels"));
            Assert.False(Shown("HubItem_WE_Flak"));
        });

        [Fact]
        public void ShopRefusesWhatCostsMoreThanTheMoneyHeld() => Isolated.Run(() =>
        {
            // A returning player's start holds no money, and the hub no barrels.
            Shop(poor: true);
            Assert.False(Shown("HubBarrels"));
            foreach (string gun in new[] { "WE_Cannon", "WE_Laser" })
            {
                Click(Panel<ShopScreen>(gun), "ButtonBuy");
                Assert.Equal(0, Owned(gun));
                ShopItemPanel panel = Panel<ShopScreen>(gun);
                Assert.Equal(panel.disabledTextColor, panel.priceText.color);
            }
            Assert.Equal(0, Game.GameStatusManager.CurrentMoney);
        });

        [Fact]
        public void SellingPaysTheSellingPriceAndKeepsTheLastStartingItem() => Isolated.Run(() =>
        {
            Shop();
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Game.Inventory.SellItem("WE_Cannon", ItemModel.ItemType.Item);
            Assert.Equal(0, Owned("WE_Cannon"));
            Assert.Equal(49850, Game.GameStatusManager.CurrentMoney);
            Game.Inventory.SellItem("WE_MachineGun", ItemModel.ItemType.Item);
            Assert.Equal(1, Owned("WE_MachineGun"));
            Assert.Equal(49850, Game.GameStatusManager.CurrentMoney);
        });

        const string ToLevel = StartTests.ToLevel;

        // Flies into a level with the starting gun on the plane (and the cheat's money if asked).
        static void InLevel(bool rich = false)
        {
            if (rich) StartTests.Run(RichToWorkshop + "7 click ButtonStartHangar\n7.5 click ButtonStartLevel\n", 11.5f);
            else StartTests.Run(ToLevel, 11f);
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
        }

        // The plane steered by the stick to the level's trader of that kind, until it is in reach; the layer's portal,
        // which would lift the plane to the next layer, is passed by its side.
        static T TraderAtThePlayer<T>() where T : TradeInterface
        {
            T trader = Object.FindObjectsOfType<T>().Single(t => t.GetType() == typeof(T));
            Transform plane = Game.LevelView.Player0.transform;
            Vector3 portal = Object.FindObjectsOfType<PortalManagerView>().Select(p => p.transform.position).OrderBy(p => Vector3.Distance(p, plane.position)).First();
            for (int i = 0; i < 1200 && !trader.IsInRange; i++)
            {
                Vector3 at = trader.transform.position;
                bool portalAhead = Vector3.Distance(plane.position, portal) < Vector3.Distance(plane.position, at) && Vector3.Angle(portal - plane.position, at - plane.position) < 15f;
                StartTests.FlyAndAim(portalAhead ? portal + Vector3.Cross(at - plane.position, Vector3.up).normalized * 40f : at);
                EngineHost.Frame();
            }
            Assert.True(trader.IsInRange);
            return trader;
        }

        [Fact]
        public void TradesAWeaponAtTheGunsmith() => Isolated.Run(() =>
        {
            InLevel(rich: true);
            TraderAtThePlayer<TradeInterface>();
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
            Hold("Interaction", 0.05f);
            Assert.Equal(GameModel.State.GUNSMITH_SHOP, Game.CurrentState);
            Click(Panel<GunsmithShopScreen>("WE_Cannon"), "ButtonTrade");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(0, Owned("WE_MachineGun"));
            Assert.Equal("WE_Cannon", Game.LevelView.Player0.CurrentPrimaryWeaponID);
            Assert.Equal(49700, Game.GameStatusManager.CurrentMoney);
            Click(Object.FindObjectOfType<GunsmithShopScreen>(), "ButtonBack");
            Assert.Equal(GameModel.State.LEVEL, Game.CurrentState);
        });

        // An input action held at the value for the given seconds, then let go.
        internal static void Hold(string action, float seconds, float value = 1f)
        {
            Rewired.RewiredDeviceStandIn.SetAction(0, action, value);
            EngineHost.RunSeconds(seconds);
            Rewired.RewiredDeviceStandIn.SetAction(0, action, 0f);
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void TradesOilForMoneyAtAnOilTrader() => Isolated.Run(() =>
        {
            InLevel();
            // Two seconds at the launch before the chase: set off at once, it drove the scout tower west through the
            // visit-locations mission and past the layer's edge that the plane can fly to, where its oil fell.
            EngineHost.RunSeconds(2f);
            ShootDown(OilKind);
            Assert.Equal(30f, Game.GameStatusManager.CurrentOil);
            // Then west, south of the visit-locations mission (a mission entered holds its screen, and the
            // traders shut, until both its places are visited) and of the portal.
            for (var at = new Vector3(-100f, 300f, -100f); Vector3.Distance(Game.LevelView.Player0.transform.position, at) > 20f;)
            {
                StartTests.FlyAndAim(at);
                EngineHost.Frame();
            }
            TraderAtThePlayer<TradeInterfaceOil>();
            // With any fish caught on the way.
            float oil = Game.GameStatusManager.CurrentOil;
            Hold("Interaction", 0.05f);
            Assert.True(Game.GameStatusManager.CurrentOil < oil);
            Assert.Equal((int)oil - (int)Game.GameStatusManager.CurrentOil, Game.GameStatusManager.CurrentMoney);
        });

        [Fact]
        public void SwapsTheWeaponOnceAtAGunmetalTraderForOil() => Isolated.Run(() =>
        {
            InLevel();
            // The gunmetal trader's spawner forces its layer by its own count: the whale's lost one for this run alone.
            Assert.Equal(PlayerSettings.FIRST_TIME_WHALE_FORCER_MAX_VALUE - 1, Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt(PlayerSettings.PPKEY_FIRST_TIME_WHALE_FORCER, -1));
            // Two seconds at the launch before the chase, as in the oil trade: set off at once, the scout tower's oil fell
            // past the layer's edge that the plane can fly to.
            EngineHost.RunSeconds(2f);
            ShootDown(OilKind);
            Assert.Equal(30f, Game.GameStatusManager.CurrentOil);
            TraderAtThePlayer<TradeInterfaceGunmetal>();
            Hold("Interaction", 0.1f);
            Hold("Interaction", 0.1f);
            Assert.Contains(Game.GameStatusManager.CurrentMainWeapon, new[] { "WE_Cannon", "WE_Laser" });
            Assert.Equal(0f, Game.GameStatusManager.CurrentOil);
        });

        [Fact]
        public void TradersRefuseWhatCostsMoreThanTheMoneyOrOilHeld() => Isolated.Run(() =>
        {
            // A returning player's run starts with neither money nor oil.
            InLevel();
            TraderAtThePlayer<TradeInterfaceGunmetal>();
            Hold("Interaction", 0.1f);
            Assert.Equal("WE_MachineGun", Game.GameStatusManager.CurrentMainWeapon);
            Assert.Equal(0f, Game.GameStatusManager.CurrentOil);
            TraderAtThePlayer<TradeInterface>();
            Hold("Interaction", 0.05f);
            Assert.Equal(GameModel.State.GUNSMITH_SHOP, Game.CurrentState);
            Click(Panel<GunsmithShopScreen>("WE_Cannon"), "ButtonTrade");
            Assert.Equal(0, Owned("WE_Cannon"));
            Assert.Equal(0, Game.GameStatusManager.CurrentMoney);
        });

        // The enemy whose loot is oil (three drops of 10), unarmed and near the launch.
        const string OilKind = "EN_ScoutTower";

        // A persona enemy of the level, of the kind named (or its ace), chased and shot down by the stick and the gun, then its
        // loot, dropped where it fell, flown into (a stray shot of the chase may have hit a mission's target, whose reward is
        // no loot of the enemy's).
        internal static void ShootDown(string kind)
        {
            var enemy = (Component)Object.FindObjectsOfType<MonoBehaviour>().OfType<IAIView>().First(v => ((Component)v).name.StartsWith(kind));
            PickupView[] before = Object.FindObjectsOfType<PickupView>();
            Vector3 fell = enemy.transform.position;
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 1f);
            for (int i = 0; i < 3600 && enemy != null && ((ISkyActorView)enemy).CurrentHealth > 0f; i++)
            {
                StartTests.FlyAndAim(fell = enemy.transform.position);
                EngineHost.Frame();
            }
            Rewired.RewiredDeviceStandIn.SetAction(0, "ShootWeapon", 0f);
            PickupView Loot() => Object.FindObjectsOfType<PickupView>().Except(before).FirstOrDefault(p => Vector3.Distance(p.transform.position, fell) < 20f);
            for (int i = 0; i < 1200 && Loot() is PickupView loot; i++)
            {
                StartTests.FlyAndAim(loot.transform.position);
                EngineHost.Frame();
            }
            Assert.Null(Loot());
        }

        [Fact]
        public void LootPickedUpInARunIsCommittedToTheInventory() => Isolated.Run(() =>
        {
            StartTests.Run(ToLevel, 11f);
            Assert.False(Shown("HubScrap"));
            ShootDown("EN_RiskTaker");
            Assert.Equal(1, Owned("CR_Scrap"));
            // The material's visual brings no pickup entry of its own.
            Assert.DoesNotContain(Evdarel.Data.Encyclopedia.Instance.CurrentRun.OfType<Evdarel.Data.IEncyclopediaPickupEntry>(), e => e.GetLootType() == Loot.LootType.NONE);
            // The dive home, steered left past what stands on its line and would take cargo.
            Hold("ReturnHome", 1.5f);
            Hold("MoveHorizontal", 4f, -1f);
            EngineHost.RunSeconds(6f);
            Click(Object.FindObjectsOfType<Button>().Single(b => b.name == "ButtonWorkshop" && b.GetComponentsInParent<Canvas>().All(c => c.enabled)), "ButtonWorkshop");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.Equal(2, Owned("CR_Scrap"));
            Assert.True(Shown("HubScrap"));
            Assert.True(Saved("{\"ID\":\"CR_Scrap\",\"NumOwned\":2,"));
        });

        [Fact]
        public void ACancelledRunDiscardsItsLoot() => Isolated.Run(() =>
        {
            // The risk taker's scrap picked up (a returning player's start holds one), then the run quit from the pause screen
            // to the main menu, and the next run launched and shot down: its crash home commits what that run holds, and the
            // quit one's scrap is not among it.
            InLevel();
            ShootDown("EN_RiskTaker");
            Assert.Contains(Evdarel.Data.Encyclopedia.Instance.CurrentRun.OfType<Evdarel.Data.IEncyclopediaPickupEntry>(), e => e.GetID() == "CR_Scrap");
            Hold("Pause", 0.05f);
            StartTests.Click("ButtonStartMainMenu");
            StartTests.Click("button2");
            EngineHost.RunSeconds(1f);
            Assert.Equal(GameModel.State.MAIN_MENU, Game.CurrentState);
            StartTests.Click("ButtonStartLevel");
            StartTests.Click("ButtonStartHangar");
            StartTests.Click("ButtonStartLevel");
            for (float end = Time.time + 6f; Game.CurrentState != GameModel.State.LEVEL && Time.time < end; ) EngineHost.Frame();
            StartTests.ShotDown();
            for (float end = Time.time + 10f; Game.CurrentState == GameModel.State.DIVE && Time.time < end; ) EngineHost.Frame();
            EngineHost.RunSeconds(1f);
            StartTests.Click("ButtonWorkshop");
            Assert.Equal(GameModel.State.WORKSHOP, Game.CurrentState);
            Assert.Equal(1, Owned("CR_Scrap"));
        });
    }
}
