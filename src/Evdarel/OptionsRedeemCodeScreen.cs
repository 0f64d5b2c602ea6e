/*
 * Handles typed codes and debug cheats on an options page. CheckCheat compares the input field
 * with one master code, which reveals the cheat panel and sets the global MasterCheat flag, and
 * with three redeem codes that each grant one item. ActivateCheat takes a CheatEnum value as an
 * int, runs that cheat against the game's shared singletons and then shows a flash message. It
 * also notifies OnCheatCodeEntered subscribers. Invincibility is the only cheat whose on/off state
 * is kept in cheatStatus.
 */
namespace Evdarel
{
	using System;
	using CydaNix.UI.Dialogue;
	using Evdarel.SaveSystem;
	using Evdarel.AbstractPlayerPrefs;
    using Evdarel.Items;
    using UnityEngine;
	using UnityEngine.UI;
	using Evdarel.Effects;

	public class OptionsRedeemCodeScreen : MonoBehaviour
	{
		/// <summary>
		/// Static, so every subscriber hears cheats from any instance; it is raised after the
		/// flash, once per ActivateCheat call that gets past the signup-screen check.
		/// </summary>
		public static Action<CheatEnum> OnCheatCodeEntered;

		[Header("Cheat Settings")]
		public RectTransform CheatPanel;
		public InputField CheatInput;
		public Text MoneyText;
		public ShopScreen ShopScreen;

		[System.Serializable]
		public enum CheatEnum{
			INVINCIBLE,
			LEVELUP,
			MONEY,
			ALLITEMS,
			EXHIBITION_MODE,
			WINGBREAKER,
			CLEARSAVEGAME,
			CLEARPLAYERPREFS,
			ALLRESOURCES,
			GUITOGGLE,
			LEVELUP_COOP
		}

		/// <summary>
		/// One flag per CheatEnum value, indexed by the cheat's int value.
		/// </summary>
		bool[] cheatStatus;

		public void CheckCheat ()
		{
			
			// Comparison is exact and case-sensitive against the constants; input matching none of
			// them is left in the field.
			if (CheatInput.text == PlayerSettings.MASTER_CHEAT) {
				CheatPanel.gameObject.SetActive(true);
				GameView.Instance.MasterCheat = true;
				CheatInput.text = string.Empty;

			} else if (CheatInput.text == PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GAMESCOM) {
				int numOwnedItem = GameView.Instance.Inventory.GetItemByID(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GAMESCOM_ITEMID).NumOwned;
				// An item is granted only if none is owned, and the field is cleared only then, so
				// a code for an item already owned stays visible.
				if (numOwnedItem < 1) {
					GameView.Instance.Inventory.AddItem(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GAMESCOM_ITEMID, true);
					CheatInput.text = string.Empty;
				}

			} else if (CheatInput.text == PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC) {
				int numOwnedItem = GameView.Instance.Inventory.GetItemByID(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC_ITEMID).NumOwned;
				if (numOwnedItem < 1) {
					GameView.Instance.Inventory.AddItem(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC_ITEMID, true);
					CheatInput.text = string.Empty;
				}
			} else if (CheatInput.text == PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC2017) {
				int numOwnedItem = GameView.Instance.Inventory.GetItemByID(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC2017_ITEMID).NumOwned;
				if (numOwnedItem < 1) {
					GameView.Instance.Inventory.AddItem(PlayerSettings.CODEREDEEM_SPECIAL_SKIN_GDC2017_ITEMID, true);
					CheatInput.text = string.Empty;
				}
			}
		}

		/// <summary>
		/// Takes an int so UI events can pass the enum value; a value outside CheatEnum matches no
		/// case and is flashed as its number.
		/// </summary>
		public void ActivateCheat (int cheat)
		{
			if(GameView.Instance.CurrentState == GameModel.State.SIGNUP_SCREEN)
			{
				return;
			}
			string cheatActivation = string.Empty;

			// Created here too in case this runs before Awake has sized the array.
			if(cheatStatus == null)
			{
				cheatStatus = new bool[Enum.GetValues(typeof(CheatEnum)).Length];
			}

			switch (cheat) {
				case (int)CheatEnum.INVINCIBLE:
					cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_ENABLED");
					// Toggles invincibility: the message says disabled if it was on before the
					// flip, and GameView gets the new state.
					if (cheatStatus [cheat]) {
						cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_DISABLED");
					}
					cheatStatus [cheat] = !cheatStatus[cheat];
					GameView.Instance.SetInvincible (cheatStatus [cheat]);
					break;
				case (int)CheatEnum.LEVELUP:
					if (GameView.Instance.CurrentState == GameModel.State.LEVEL) {
						// Outside the coop style the first player is sent through the portal
						// manager found in the scene; in the coop style the coop player ascends
						// instead.
						PortalManagerView pm = FindObjectOfType<PortalManagerView> ();
						if(GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
						{
							GameView.Instance.LevelView.Player0.UsePortal(pm.gameObject);
						}
						else
						{
							GameView.Instance.LevelView.PlayerCoop.Ascend();
						}
					} else {
						cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_ONLYINRUN");
					}
					break;
				case (int)CheatEnum.MONEY:
					int previousmoney = GameView.Instance.GameStatusManager.CurrentMoney;
					// Adds a fixed 50000; for example 1200 becomes 51200, the label is refreshed
					// and everything is saved at once.
					int newmoney = 50000;
					GameView.Instance.GameStatusManager.Controller.SetCurrentMoney(previousmoney + newmoney);
					cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_INCREASED");
					MoneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
					SingletonSaveSystem.Instance.SaveAll();
					break;
				case (int)CheatEnum.ALLITEMS:
					ShopScreen.DebugShopAllYouCan();
					cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_BOUGHT");
					break;
				case (int)CheatEnum.EXHIBITION_MODE:
					if(GameView.Instance.CurrentState == GameModel.State.MAIN_MENU)
					{	
						// Switches between the two named modes, and only from the main menu.
						if(GameModeSettings.Current.name == "DefaultMode")
						{
							GameModeSettings.Instance.SetGameMode("ExhibitionMode");
							cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_ENABLED");
						}
						else
						{
							GameModeSettings.Instance.SetGameMode("DefaultMode");
							cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_DISABLED");
						}
					}
					else
					{
						cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_CANNOTTOGGLE");
					}
					break;
				case (int)CheatEnum.WINGBREAKER:
					GameView.Instance.Inventory.BuyItem("WE_WingBreaker",1);
					cheatActivation = GameView.Instance.LanguageManager.Get ("MODAL_TEXT_ANNOUNCEMENT_CHEATS_UNLOCKED");
					break;
				case (int)CheatEnum.CLEARSAVEGAME:
					SingletonSaveSystem.Instance.DeleteAll();
					cheatActivation = GameView.Instance.LanguageManager.Get("SaveGame cleared.");
					break;
				case (int)CheatEnum.CLEARPLAYERPREFS:
					SingletonPlayerPrefs.Instance.DeleteAll();
					cheatActivation = GameView.Instance.LanguageManager.Get("PlayerPrefs cleared.");
					break;
				case (int)CheatEnum.ALLRESOURCES:
					foreach (var item in ItemManagerView.Instance.Model.baseMaterialPrefabs)
					{
						// Every base material is added ten times, one call per unit.
						for(int i = 0; i < 10; i++)
						{
							GameView.Instance.Inventory.AddItem(item.ItemID, true);
						}
					}
					break;
				case (int)CheatEnum.GUITOGGLE:
					UICanvas.GUIVisible = !UICanvas.GUIVisible;
					break;
				case (int)CheatEnum.LEVELUP_COOP:
					if(GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
					{
						GameView.Instance.LevelView.PlayerCoop.Ascend();
					}
					break;
			}

			// Cases that set no message, such as GUITOGGLE, flash only the cheat name followed by
			// a space.
			CydaNix.UI.Dialogue.Announcer.Instance.ShowFlash(((CheatEnum)cheat).ToString() + " " + cheatActivation, true);
			if(OnCheatCodeEntered != null)
			{
				OnCheatCodeEntered.Invoke((CheatEnum)cheat);
			}
		}

		public void Awake()
		{
			cheatStatus = new bool[Enum.GetValues(typeof(CheatEnum)).Length];
		}

		public void OnEnable()
		{
			// Refreshes the money label each time the page opens, since money can change
			// elsewhere.
			MoneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
		}

		public void ButtonBack()
		{
			GameView.Instance.SetGameState(GameModel.State.OPTIONS);
        }
	}
}
