using System.Collections.Generic;
using Evdarel;
using Evdarel.Items;
using Evdarel.Items.Crafting;
using UnityEngine;

namespace Game.Tests
{
    // The least a scene holds for MonoParent to build GameView: a game mode starting in LEVEL whose
    // start items all name one weapon item, the item manager holding it, and a localization table.
    public static class GameScene
    {
        public static void Build()
        {
            EngineHost.RegisterResource("Localization", new TextAsset("Key,English\nDYN_HELLO,Hello\n"));
            var mode = ScriptableObject.CreateInstance<GameModeData>();
            mode.name = "Arcade";
            mode.InitalGameState = GameModel.State.LEVEL;
            mode.Start_Chassis = mode.Start_Engine = mode.Start_Wings = "WE_Item";
            mode.Start_Primary_Weapon = mode.Start_Alternate_Weapon = mode.Start_Secondary_Weapon = "WE_Item";
            mode.AdditionlStartingItems = new List<string>();
            var item = new GameObject("WE_Item");
            item.AddComponent<WeaponItemView>().Model = new WeaponItemModel { ID = "WE_Item" };
            EngineHost.MakeAsset(item);
            var game = new GameObject("Game");
            game.AddComponent<GameModeSettings>().GameModes = new[] { mode };
            var none = new Transform[0];
            game.AddComponent<ItemManagerView>().Model = new ItemManagerModel
            {
                chassisPrefabs = none, enginePrefabs = none, wingPrefabs = none, skinPrefabs = none,
                weaponPrefabs = new[] { item.transform }, harpoonPrefab = item.transform,
                baseMaterialPrefabs = new BaseCraftable[0], craftablePrefabs = new CraftedCraftable[0]
            };
            game.AddComponent<MonoParent>();
        }
    }
}
