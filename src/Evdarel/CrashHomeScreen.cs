/*
 * Fills the crash screen each time it is enabled. It populates the lost and salvaged cargo panels,
 * shows the current money and the money offered for oil, and sends an analytics hit carrying the
 * last level reached before the dive. Both exit buttons apply the crash before changing state.
 */
using Evdarel.Data;
using CydaNix.Analytics;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel {
	public class CrashHomeScreen:MonoBehaviour {
		public CrashLostCargoStatsPanel lostCargoPanel;
		public CrashLostCargoStatsPanel salvagedCargoPanel;
		public Text numMoneyExchangeText;
		public Text ownedMoneyText;

		public void OnEnable() {
			PopulatePanels();
		}

		private void PopulatePanels() {
			lostCargoPanel.Populate();
			salvagedCargoPanel.Populate();
			PopulateMoneyExchange();
			AnalyticsCommon.GUAEventHit( AnalyticsCommon.EvCategory.GameInteraction , AnalyticsCommon.EvAction.CrashHome , AnalyticsCommon.EvLabel.Level , GameView.Instance.LastLevelReachedBeforeDive );
		}

		private void PopulateMoneyExchange() {
			ownedMoneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
			{
				int exchangeMoney = GameView.Instance.GameStatusManager.GetMoneyForOilValue();
				numMoneyExchangeText.text = exchangeMoney.ToString();
			}
		}

		/// <summary>
		/// PlayerCrash runs before the state change in both buttons, so the crash is applied
		/// whichever exit is taken.
		/// </summary>
		public void ButtonStartMainMenu() {
			GameView.Instance.PlayerCrash();
			GameView.Instance.SetGameState( GameModel.State.MAIN_MENU );
		}



		public void ButtonWorkshop() {
			GameView.Instance.PlayerCrash();
			GameView.Instance.SetGameState( GameModel.State.WORKSHOP );
		}


	}
}
