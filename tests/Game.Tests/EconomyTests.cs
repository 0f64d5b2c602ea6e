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
        const string ToWorkshop = "3 key Space\n4 press UISubmit\n5 click ButtonStartLevel";

        static GameView Game => GameView.Instance;
        static int Owned(string id) => Game.Inventory.NumItemsOwned(id, ItemModel.ItemType.Item);

        // Boots to the workshop with the given money and shows the state's screen.
        static void Open(GameModel.State state, int money)
        {
            StartTests.Run(ToWorkshop, 6f);
            Game.GameStatusManager.ChangeCurrentMoney(money);
            Game.SetGameState(state);
            EngineHost.RunFrames(3);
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
            Open(GameModel.State.SHOP, 500);
            Click(Panel<ShopScreen>("WE_Cannon"), "ButtonBuy");
            Assert.Equal(1, Owned("WE_Cannon"));
            Assert.Equal(200, Game.GameStatusManager.CurrentMoney);
            Assert.Equal("200", Object.FindObjectOfType<ShopScreen>().moneyText.text);
            Assert.True(Saved("WE_Cannon"));
        });
    }
}
