/*
 * A trader that swaps the player's current weapon for one picked at random from a configured list,
 * paid for in money or oil. Setup calls SetWeaponIDs and SetSwapPrice, then Initalize, which
 * chooses the weapon and its shop sprite. Coming into range shows a shared on-screen offer only if
 * the player can afford it and has not swapped yet. The static weaponToTradeOwner records which
 * trader's offer is on screen, so only that trader hides it. A swap happens at most once per
 * instance.
 */
using Evdarel;
using Evdarel.Items;
using Rewired;
using UnityEngine;
using UnityEngine.UI;

public class TradeInterfaceGunmetal : TradeInterface
{
	private void Start()
	{
		// Shows one of the first two siblings of the price label and hides the other to match the
		// currency: child 0 for money, child 1 for oil.
		switch (this.CurrencyType)
		{
		case TradeInterfaceGunmetal.CurrencyTypeEnum.MONEY:
			GameScreen.Instance.WeaponObjectToTradePrice.transform.parent.GetChild(0).gameObject.SetActive(true);
			GameScreen.Instance.WeaponObjectToTradePrice.transform.parent.GetChild(1).gameObject.SetActive(false);
			break;
		case TradeInterfaceGunmetal.CurrencyTypeEnum.OIL:
			GameScreen.Instance.WeaponObjectToTradePrice.transform.parent.GetChild(1).gameObject.SetActive(true);
			GameScreen.Instance.WeaponObjectToTradePrice.transform.parent.GetChild(0).gameObject.SetActive(false);
			break;
		}
		// Forces the base range check to fail while the player holds no weapon.
		this.NeedsAtLeastOneWeapon = true;
	}

	public override void OnInteraction(InputActionEventData data)
	{
		// Unlike the base trader, this ignores IsInRange and relies on traderOnline, which only
		// becomes true after FadeToRange passed its funds check.
		if (data.GetButtonDown() && this.traderOnline)
		{
			this.swapWeapons();
		}
	}

	public void SetWeaponIDs(string[] _w)
	{
		this.possibleWeaponTrades = _w;
	}

	public void SetSwapPrice(int _p)
	{
		this.swapPrice = _p;
	}

	private void swapWeapons()
	{
		// Returns without charging if a swap has already happened or the player cannot afford it.
		if (this.swapped)
		{
			return;
		}
		switch (this.CurrencyType)
		{
		case TradeInterfaceGunmetal.CurrencyTypeEnum.MONEY:
			if (GameView.Instance.GameStatusManager.Model.CurrentMoney < this.swapPrice)
			{
				return;
			}
			break;
		case TradeInterfaceGunmetal.CurrencyTypeEnum.OIL:
			if (GameView.Instance.GameStatusManager.Model.CurrentOil < this.swapPrice)
			{
				return;
			}
			break;
		}
		// Replaces whichever weapon slot is in use.
		if (GameView.Instance.LevelView.Player0.Model.UsingAlternateWeapon)
		{
			GameView.Instance.LevelView.Player0.AssignNewAlternateWeapon(this.weaponToTradeID);
		}
		else
		{
			GameView.Instance.LevelView.Player0.AssignNewPrimaryWeapon(this.weaponToTradeID);
		}
		// Funds are reread after the swap and reduced by the price. For example, 250 money with
		// price 100 leaves 150.
		float funds = 0f;
		switch (this.CurrencyType)
		{
		case TradeInterfaceGunmetal.CurrencyTypeEnum.MONEY:
			funds = GameView.Instance.GameStatusManager.Model.CurrentMoney;
			if (GameView.Instance.GameStatusManager.Model.CurrentMoney >= this.swapPrice)
			{
				GameView.Instance.GameStatusManager.Model.SetCurrentMoney(Mathf.FloorToInt(funds - this.swapPrice));
			}
			break;
		case TradeInterfaceGunmetal.CurrencyTypeEnum.OIL:
			funds = GameView.Instance.GameStatusManager.Model.CurrentOil;
			if (GameView.Instance.GameStatusManager.Model.CurrentOil >= this.swapPrice)
			{
				GameView.Instance.GameStatusManager.Model.SetCurrentOil(Mathf.FloorToInt(funds - this.swapPrice));
			}
			break;
		}
		// Marking the swap stops later FadeToRange calls from showing the offer again.
		this.swapped = true;
		this.hideWeaponToTrade();
	}

	public void Initalize()
	{
		// The weapon list must be non-empty; the index is drawn from 0 up to Length minus one.
		int tradeIndex = global::CydaNix.Util.RealRandom.Next(0, this.possibleWeaponTrades.Length);
		this.weaponToTradeID = this.possibleWeaponTrades[tradeIndex];
		RepositoryItem itemByID = GameView.Instance.Inventory.GetItemByID(this.weaponToTradeID);
		// An ID missing from the inventory logs an error and leaves the sprite as it was.
		if (itemByID == null)
		{
			Debug.LogError("No item " + this.weaponToTradeID + " available!", null);
			return;
		}
		this.weaponToTradeSprite = itemByID.model.shopPrefab;
	}

	public override void FixedUpdate()
	{
		base.FixedUpdate();
	}

	public override void FadeToOutrange()
	{
		// Hides the shared offer only if this trader owns it, so leaving one trader's range does
		// not hide another trader's offer.
		if (TradeInterfaceGunmetal.weaponToTradeOwner == this)
		{
			this.hideWeaponToTrade();
		}
		base.FadeToOutrange();
	}

	public override void FadeToRange()
	{
		float funds = 0f;
		switch (this.CurrencyType)
		{
		case TradeInterfaceGunmetal.CurrencyTypeEnum.MONEY:
			funds = GameView.Instance.GameStatusManager.Model.CurrentMoney;
			break;
		case TradeInterfaceGunmetal.CurrencyTypeEnum.OIL:
			funds = GameView.Instance.GameStatusManager.Model.CurrentOil;
			break;
		}
		// If funds fall short or the swap is done, neither the offer nor the base fade happens, so
		// traderOnline stays false.
		if (this.swapPrice <= funds && !this.swapped)
		{
			this.displayWeaponToTrade();
			base.FadeToRange();
		}
	}

	private void displayWeaponToTrade()
	{
		GameScreen.Instance.WeaponObjectToTrade.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = this.weaponToTradeSprite;
		GameScreen.Instance.WeaponObjectToTradePrice.text = this.swapPrice.ToString();
		GameScreen.Instance.WeaponObjectToTrade.SetActive(true);
		TradeInterfaceGunmetal.weaponToTradeOwner = this;
	}

	private void hideWeaponToTrade()
	{
		GameScreen.Instance.WeaponObjectToTrade.SetActive(false);
		TradeInterfaceGunmetal.weaponToTradeOwner = null;
	}

	private string[] possibleWeaponTrades;

	private string weaponToTradeID;

	private int swapPrice;

	private Sprite weaponToTradeSprite;

	private bool swapped;

	/// <summary>
	/// Shared across all instances: the trader whose offer is currently displayed, or null.
	/// </summary>
	private static TradeInterfaceGunmetal weaponToTradeOwner;

	public TradeInterfaceGunmetal.CurrencyTypeEnum CurrencyType;

	public enum CurrencyTypeEnum
	{
		MONEY,
		OIL
	}
}
