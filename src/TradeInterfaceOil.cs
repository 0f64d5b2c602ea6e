/*
 * Converts the player's oil into money continuously while the interaction button is held.
 * OnInteraction records whether the button is held. FixedUpdate first runs the base range logic
 * and then trades one step of oil per physics step. The money display is shown on entering range
 * and hidden on leaving it.
 */
using Evdarel;
using Rewired;
using UnityEngine;

public class TradeInterfaceOil : TradeInterface
{
	public override void OnInteraction(InputActionEventData data)
	{
		if (this.traderOnline)
		{
			this.oilTrading = data.GetButton();
			if (!this.oilTrading)
			{
				// Releasing the button resets the running total of money earned.
				this.moneyMade = 0f;
			}
		}
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
		if (!this.myAI.IsHostile && this.oilTrading)
		{
			// Each step removes OilChangePerFixedTimeStep oil and adds the floored money value of
			// that amount times ExchangeRate. With the defaults 10 and 1, that is the money value
			// of 10 oil per step. Trading stops once oil reaches 0 or less.
			float currentOil = GameView.Instance.Model.GameStatusManager.CurrentOil;
			if (currentOil <= 0f)
			{
				return;
			}
			float currentMoney = GameView.Instance.Model.GameStatusManager.CurrentMoney;
			float moneyForOilValue = GameView.Instance.Model.GameStatusManager.Controller.GetMoneyForOilValue(this.OilChangePerFixedTimeStep * this.ExchangeRate);
			this.moneyMade += moneyForOilValue;
			GameView.Instance.Model.GameStatusManager.Controller.SetCurrentOil(currentOil - this.OilChangePerFixedTimeStep);
			GameView.Instance.Model.GameStatusManager.Controller.SetCurrentMoney(Mathf.FloorToInt(currentMoney + moneyForOilValue));
		}
	}

	public override void FadeToOutrange()
	{
		this.oilTrading = false;
		GameScreen.Instance.HideMoney();
		base.FadeToOutrange();
	}

	public override void FadeToRange()
	{
		// Money is shown even with no oil left, but in that case the fade-in and traderOnline do
		// not happen.
		GameScreen.Instance.ShowMoney();
		if (GameView.Instance.Model.GameStatusManager.CurrentOil <= 0f)
		{
			return;
		}
		base.FadeToRange();
	}

	[SerializeField]
	private float OilChangePerFixedTimeStep = 10f;

	private bool oilTrading;

	private float moneyMade;

	[SerializeField]
	private float ExchangeRate = 1f;
}
