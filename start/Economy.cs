using System.Collections.Generic;
using System.Linq;
using Evdarel;
using Evdarel.Audio;
using Evdarel.Environment.DisplayControllers;
using Evdarel.Items;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Start
{
    // The economy's screens in the menus scene (shop, gunsmith) and its items in the catalogue.
    public static partial class Scenes
    {
        static partial void AddCatalogueItems(ItemManagerModel model, GameModeData mode)
        {
            model.weaponPrefabs = model.weaponPrefabs.Concat(new[] { ShopGun("WE_Cannon", 300, 150), ShopGun("WE_Laser", 5000, 2500, Weapon<LaserGunView, LaserGunModel>("WE_Laser", 4, 5, null, m => { m.laserDamage = 0.5f; m.shotCooldown = 0f; })) }).ToArray();
            model.moneyPrefab = Pickup("Money");
            // Its second child: the oil that a crashing plane loses.
            new GameObject("Oil", typeof(MeshRenderer)).transform.SetParent(model.moneyPrefab, false);
            model.healthPrefab = Pickup("Health");
            model.genericItemPrefab = Pickup("GenericItem");
            model.weaponChestPrefab = Pickup("WeaponChest");
            model.weaponChestPrefab.gameObject.AddComponent<WeaponChest>();
        }

        // A gun sold in the shop (a standard gun unless given); its model holds the serializer's empty list of selection-only parts.
        static Transform ShopGun(string id, int buying, int selling, Transform item = null)
        {
            item ??= Gun<StandardGunView, StandardGunModel>(id, 4, 2, m => m.OnlyActiveWhenSelected = new GameObject[0]);
            ItemModel model = item.GetComponent<IItemView>().InsecureModelAccess;
            model.priceBuying = buying;
            model.priceSelling = selling;
            return item;
        }

        // A drop as the loot prefabs hold it: a pickup view with its renderer and a trigger box, tagged "Pickup".
        static Transform Pickup(string name)
        {
            var go = new GameObject(name, typeof(BoxCollider)) { tag = "Pickup" };
            go.GetComponent<BoxCollider>().isTrigger = true;
            var view = go.AddComponent<PickupView>();
            // As the serializer keeps it: an empty ID, not none.
            view.Model = new PickupModel { ID = "" };
            view.myRenderer = new GameObject("Renderer", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            view.myRenderer.transform.SetParent(go.transform, false);
            return Asset(go).transform;
        }

        // What a persona enemy drops, as the enemies' sheet gives it: a material or an item for
        // some kinds, oil for the others.
        static LootManager EnemyLoot(string id)
        {
            var items = new Dictionary<string, string> { ["EN_Sniper"] = "WE_Cannon", ["EN_RiskTaker"] = "CR_Scrap", ["EN_Flanking"] = "CR_Spring", ["EN_Avoider"] = "CR_Powder", ["EN_Turret"] = "CR_Tube" };
            Loot loot = items.TryGetValue(id, out string item)
                ? new Loot { lootType = Loot.LootType.ITEM_FULLITEM, lootID = item, lootRarity = 100, numberDroped = 1 }
                : new Loot { lootType = Loot.LootType.MONEY, lootID = "", lootRarity = 100, numberDroped = 3 };
            return new LootManager { dropPropbabilty = 100, dropItems = new[] { loot } };
        }

        // A shop tile as the shop's prefab holds it: texts, price, counter, overlay, icon and its buttons.
        static ShopItemPanel ItemPanelPrefab()
        {
            var panel = Node("ShopItemPanel", null).AddComponent<ShopItemPanel>();
            panel.numOfItemsText = Node("numOfItemsText", Node("Counter", panel.transform).transform, typeof(Text)).GetComponent<Text>();
            foreach (var f in typeof(ShopItemPanel).GetFields().Where(f => f.FieldType == typeof(LocalizerView)))
                f.SetValue(panel, Localized(f.Name, panel.transform));
            Wire(panel);
            Buttons(panel, "ButtonBuy", "ButtonTrade");
            return Asset(panel.gameObject).GetComponent<ShopItemPanel>();
        }

        static T Category<T>(Transform parent, ShopItemPanel prefab, params string[] ids) where T : ShopCategoryPanel
        {
            var go = Node(typeof(T).Name, parent);
            var category = go.AddComponent<T>();
            category.itemIDs = ids;
            category.itemPanelPrefab = prefab;
            category.itemContainer = Node("itemContainer", go.transform).transform;
            return category;
        }

        static partial void BuildEconomyScreens()
        {
            new AudioMixerGroup(Object.FindObjectOfType<AudioManager>()._sfxMixer, "UI");
            new GameObject("AudioUIButtons").AddComponent<AudioUIButtons>();
            ShopItemPanel prefab = ItemPanelPrefab();

            var shop = Wire(Sub<ShopScreen>(BackTo(Screen("ShopCanvas", GameModel.State.SHOP), GameModel.State.WORKSHOP)));
            Category<ShopCategoryPanel>(shop.transform, prefab, "WE_Cannon", "WE_Laser");
            Buttons(shop, "ButtonBack");

            var gunsmith = Wire(Node("GunsmithShopScreen", BackTo(Screen("GunsmithCanvas", GameModel.State.GUNSMITH_SHOP), GameModel.State.LEVEL).transform.GetChild(0).GetChild(0)).AddComponent<GunsmithShopScreen>());
            Category<TradeShopCategoryPanel>(gunsmith.transform, prefab).possibleItemIDs = new[] { "WE_Cannon" };
            Buttons(gunsmith, "ButtonBack");

            // The game screen's offer of a gunmetal trader: the weapon's icon, and the price under
            // its currency icons (money, oil).
            var game = Object.FindObjectOfType<GameScreen>(true);
            if (game == null) return;
            game.WeaponObjectToTrade = Node("WeaponObjectToTrade", game.transform);
            Node("Icon", game.WeaponObjectToTrade.transform, typeof(Image));
            var price = Node("TradePrice", game.transform).transform;
            Node("MoneyIcon", price);
            Node("OilIcon", price);
            game.WeaponObjectToTradePrice = Node("WeaponObjectToTradePrice", price, typeof(Text)).GetComponent<Text>();
        }

        // A friendly trader as the level's trader prefabs hold it: an actor with a body, and the
        // trade interface with its marker, lit while the plane is in reach.
        static GameObject Trader<T>(string name) where T : TradeInterface
        {
            var go = new GameObject(name, typeof(BoxCollider));
            go.SetActive(false);
            go.AddComponent<Rigidbody>().isKinematic = true;
            go.AddComponent<Actors.ActionAI.AISkyActor>().Model = new Actors.ActionAI.AISkyActorModel { healthSystem = new HealthSystem { MaxHealth = 100f, Health = 100f } };
            var trade = go.AddComponent<T>();
            trade.MinDistanceToTrade = 30f;
            trade.ColorFadeTarget = Node("Marker", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            trade.ScaleTarget = Node("MarkerScale", go.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            trade.ColorFadeEasing = AnimationCurve.Linear(0f, 0f, 1f, 1f);
            trade.ActiveColor = Color.white;
            trade.InactiveColor = Color.gray;
            Asset(go).SetActive(true);
            return go;
        }

        // The level's traders on layer 1: a gunsmith and an oil trader beside the launched plane's
        // course, and a gunmetal trader that its spawner puts in the layer with the weapons and
        // price of its settings; and the hub's displays of what the player owns.
        static partial void BuildEconomyWorld()
        {
            HubDisplays();
            Transform enemies = GameObject.Find(GameModeSettings.Current.LevelPrefix + 1).transform.Find("Enemies");
            Place(enemies, new Vector3(15f, 300f, 60f), Trader<TradeInterface>("Gunsmith"), false);
            Place(enemies, new Vector3(-15f, 300f, 180f), Trader<TradeInterfaceOil>("OilTrader"), false);
            GameObject gunmetal = Trader<TradeInterfaceGunmetal>("GunmetalTrader");
            gunmetal.GetComponent<TradeInterfaceGunmetal>().CurrencyType = TradeInterfaceGunmetal.CurrencyTypeEnum.OIL;
            var spawner = new GameObject("GunmetalSpawner");
            spawner.SetActive(false);
            var layered = spawner.AddComponent<LayerBasedSpawnerGunmetal>();
            layered.RandomPrefabs = new[] { gunmetal };
            layered.SpawnOnLayers = new List<SpawnSettings> { new SpawnSettings { Layer = 1, SpawnProbability = 100, WeaponIDs = new[] { "WE_Cannon", "WE_Laser" }, PriceToSwap = 30 } };
            layered.MinWaitTimeToSpawn = layered.MaxWaitTimeToSpawn = 1;
            layered.SpawnType = LayerBasedSpawner.SpawnTypeEnum.INSIDE_LEVEL;
            spawner.SetActive(true);
        }

        // A hub display of what is owned: its shown part under it, checked on entering the hub's states.
        static T HubDisplay<T>(string name, System.Action<T> set) where T : MonoBehaviour
        {
            var go = new GameObject(name);
            go.SetActive(false);
            Node("Shown", go.transform, typeof(MeshRenderer));
            var display = go.AddComponent<T>();
            set(display);
            typeof(T).GetField("CheckOnStates").SetValue(display, new List<GameModel.State> { GameModel.State.MAIN_MENU, GameModel.State.WORKSHOP, GameModel.State.RETURN_HOME, GameModel.State.CRASH_HOME });
            go.SetActive(true);
            return display;
        }

        // Barrels once the money is over 100, a crate once more than five materials and crafted
        // parts are owned (a new game holds five), the shop's cannon once owned, the flak once
        // invented, a fish once caught.
        static void HubDisplays()
        {
            HubDisplay<BarellDisplayController>("HubBarrels", d => d.MinimumOilNeeded = 100f);
            HubDisplay<ScrapDisplayController>("HubScrap", d => d.MinimumScrapNeeded = 5f);
            HubDisplay<ItemDisplayController>("HubItem_WE_Cannon", d => { d.ItemID = "WE_Cannon"; d.DisplayIfPossesed = true; });
            HubDisplay<ItemDisplayController>("HubItem_WE_Flak", d => { d.ItemID = "WE_Flak"; d.DisplayIfInvented = true; });
            HubDisplay<EncyclopediaDisplayController>("HubFish", d => d.FishName = "FI_SmallFish");
        }
    }
}
