using System.Linq;
using Evdarel;
using Evdarel.Audio;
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
            model.weaponPrefabs = model.weaponPrefabs.Concat(new[] { ShopGun("WE_Cannon", 300, 150), ShopGun("WE_Laser", 5000, 2500) }).ToArray();
            model.moneyPrefab = Pickup("Money");
            model.healthPrefab = Pickup("Health");
            model.genericItemPrefab = Pickup("GenericItem");
            model.weaponChestPrefab = Pickup("WeaponChest");
            model.weaponChestPrefab.gameObject.AddComponent<WeaponChest>();
        }

        // A gun sold in the shop; its model holds the serializer's empty list of selection-only parts.
        static Transform ShopGun(string id, int buying, int selling)
        {
            Transform item = Gun<StandardGunView, StandardGunModel>(id);
            item.GetComponent<StandardGunView>().Model.OnlyActiveWhenSelected = new GameObject[0];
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
            view.Model = new PickupModel();
            view.myRenderer = new GameObject("Renderer", typeof(MeshRenderer)).GetComponent<MeshRenderer>();
            view.myRenderer.transform.SetParent(go.transform, false);
            return Asset(go).transform;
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

            var shop = Wire(Sub<ShopScreen>(Screen("ShopCanvas", GameModel.State.SHOP)));
            Category<ShopCategoryPanel>(shop.transform, prefab, "WE_Cannon", "WE_Laser");
            Buttons(shop, "ButtonBack");

            var gunsmith = Wire(Node("GunsmithShopScreen", Screen("GunsmithCanvas", GameModel.State.GUNSMITH_SHOP).transform.GetChild(0).GetChild(0)).AddComponent<GunsmithShopScreen>());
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
    }
}
