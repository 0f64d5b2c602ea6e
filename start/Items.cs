using System;
using System.Collections.Generic;
using Evdarel;
using Evdarel.Items;
using Evdarel.Items.Crafting;
using UnityEngine;

namespace Start
{
    // The item catalogue that the game scene's ItemManagerView holds: prefabs carrying their item
    // views and models (IDs, prices); art is a blank placeholder.
    public static partial class Scenes
    {
        static GameObject Asset(GameObject go)
        {
            EngineHost.MakeAsset(go);
            return go;
        }

        // anchors: the art's children that the plane's other parts are mounted on.
        static Transform Item<TView, TModel>(string id, Action<TModel> set = null, params string[] anchors) where TView : Component where TModel : ItemModel, new()
        {
            var go = new GameObject(id);
            var view = go.AddComponent<TView>();
            var art = new GameObject(id + " (art)");
            foreach (string a in anchors) new GameObject(a).transform.SetParent(art.transform, false);
            var model = new TModel { ID = id, name = id, gamePrefab = Asset(art).transform, priceBuying = 100, priceSelling = 50 };
            set?.Invoke(model);
            typeof(TView).GetField("Model").SetValue(view, model);
            return Asset(go).transform;
        }

        // A weapon item whose prefab carries its gun view, firing the run's bullet; its model's lists
        // are empty, as the serializer leaves them. The ratings are the hangar's stats (0-5).
        static Transform Gun<TGun, TGunModel>(string id, int damageRating = 0, int cooldownRating = 0, Action<TGunModel> set = null) where TGun : Component where TGunModel : BaseModel, new()
        {
            Transform item = Item<WeaponItemView, WeaponItemModel>(id, m => { m.damageRating = damageRating; m.cooldownRating = cooldownRating; });
            var model = new TGunModel();
            foreach (var f in typeof(TGunModel).GetFields())
                if (f.FieldType.IsArray && f.GetValue(model) == null) f.SetValue(model, Array.CreateInstance(f.FieldType.GetElementType(), 0));
            var gun = item.gameObject.AddComponent<TGun>();
            set?.Invoke(model);
            typeof(TGun).GetField("Model").SetValue(gun, model);
            if (!(gun is HarpoonGunView)) ((IWeaponView)gun).ShotPrefab = Bullet();
            return item;
        }

        static void BuildItemCatalogue(ItemManagerView items, GameModeData mode)
        {
            Transform skin = Item<SkinItemView, SkinItemModel>("SK_Starter");
            var skins = new List<SkinItemView> { skin.GetComponent<SkinItemView>() };
            items.Model = new ItemManagerModel
            {
                // The starter's health lasts some 30 s under the first layer's fire (the launch pirate and its helper lead every
                // shot): time to fight them off, chase the oil tower and trade.
                chassisPrefabs = new[] { Item<BodyItemView, BodyItemModel>("CH_Starter", m => { m.health = 200f; m.AvailableSkins = m.ownedSkins = skins; m.CurrentSkin = skins[0]; }, "WI_ME", "WM_ME") },
                enginePrefabs = new[] { Item<EngineItemView, EngineItemModel>("EN_Starter", m => { m.AvailableSkins = m.ownedSkins = skins; m.CurrentSkin = skins[0]; }) },
                wingPrefabs = new[] { Item<WingItemView, WingItemModel>("WI_Starter", m => { m.WeaponMountType = WingItemModel.WeaponMountTypeEnum.TWO_WEAPONS; m.turnSpeed = 180f; m.AvailableSkins = m.ownedSkins = skins; m.CurrentSkin = skins[0]; }, "EN_ME") },
                weaponPrefabs = new[]
                {
                    Gun<MachineGunView, MachineGunModel>("WE_MachineGun", 1, 4),
                    Gun<ShotGunView, ShotGunModel>("WE_Shotgun", 3, 1, m => { m.nrOfBullets = 5; m.spreadAngle = 30f; m.shotCooldown = 0.8f; }),
                    Gun<StandardGunView, StandardGunModel>("WE_Rocket", 2, 2),
                },
                // The starter skin and the skins that the event codes redeem.
                skinPrefabs = new[] { skin, Item<SkinItemView, SkinItemModel>(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC_ITEMID), Item<SkinItemView, SkinItemModel>(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GAMESCOM_ITEMID),
                    Item<SkinItemView, SkinItemModel>(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC2017_ITEMID) },
                enemyPrefabs = new Transform[0],
                baseMaterialPrefabs = new BaseCraftable[0],
                craftablePrefabs = new CraftedCraftable[0],
                finalCraftedPrefabs = new CraftedCraftable[0],
                fishPrefabs = new FishAIView[0],
                harpoonPrefab = Gun<HarpoonGunView, HarpoonGunModel>("WE_Harpoon"),
            };
            // The harpoon's rope manager, which it hangs on its owner.
            items.Model.harpoonPrefab.GetComponent<HarpoonGunView>().harpoonManagerPrefab = Asset(new GameObject("HarpoonRope", typeof(LineRenderer), typeof(ConstrainedRope))).transform;
            mode.Start_Chassis = "CH_Starter";
            mode.Start_Engine = "EN_Starter";
            mode.Start_Wings = "WI_Starter";
            mode.Start_Skin = "SK_Starter";
            mode.Start_Primary_Weapon = "WE_MachineGun";
            mode.Start_Secondary_Weapon = "WE_Rocket";
            mode.Start_Alternate_Weapon = "WE_Shotgun";
            mode.AdditionlStartingItems = new List<string>();
            AddCatalogueItems(items.Model, mode);
            AddWeaponItems(items.Model, mode);
            AddCraftingItems(items.Model, mode);
        }
    }
}
