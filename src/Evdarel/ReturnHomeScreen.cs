using Evdarel.Data;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    /// <summary>
    /// Summary screen shown when a run ends. Each time it is enabled it fills the stats panels,
    /// shows the current money and reports the win.
    /// </summary>
    public class ReturnHomeScreen : MonoBehaviour
    {
        int PlayerID;

        public ReturnHomeStatsPanel statsPanel;
        public CrashLostCargoStatsPanel craftableStatsPanel;

        public ScrollRect FishScroll;

        public Text moneyText;

        Player player;

        public void OnEnable()
        {
            // PlayerID is never assigned, so this is always the Rewired player with id 0.
            player = ReInput.players.GetPlayer(PlayerID);
            statsPanel.Populate();
            craftableStatsPanel.Populate();
            moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            GameView.Instance.PlayerWin();
            // The vertical scroll action drives the scroll. OnDisable removes it with the same update loop and
            // id, and the two must stay matched or the handler stays attached.
            player.AddInputEventDelegate(OnScroll, Rewired.UpdateLoopType.Update, RewiredConsts.Action.ScrollVertical);
        }

        void OnDisable()
        {
            player.RemoveInputEventDelegate(OnScroll, Rewired.UpdateLoopType.Update, RewiredConsts.Action.ScrollVertical);
        }

        private void OnScroll(InputActionEventData data)
        {
            var axis = data.GetAxis();
            // The 0.1 dead zone keeps resting stick noise from moving the list. The axis is
            // scaled by frame time before it is added to a 0–1 scrollbar value, so a full
            // deflection moves it by up to a whole list length each second.
            if (Mathf.Abs(axis) > 0.1f)
            {
                FishScroll.verticalScrollbar.value += axis * Time.unscaledDeltaTime;
            }
        }

        public void ButtonStartMainMenu()
        {
            GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
        }

        public void ButtonWorkshop()
        {
            GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
        }
    }
}
