/*
 * Shows a trade prompt on a non-hostile AI actor while the player stands within range during the
 * LEVEL state, and opens the gunsmith shop when the player interacts. FixedUpdate polls CheckRange
 * and assigns IsInRange only when the result changes. The property's setter broadcasts the static
 * OnTradable event (in range, hostile) and starts the matching fade. The fades animate a sprite's
 * colour and scale and set traderOnline, which subclasses use to decide whether trading is open.
 * Subclasses override the fade, interaction and FixedUpdate methods.
 */
using System;
using System.Collections;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Items;
using Rewired;
using UnityEngine;

public class TradeInterface : MonoBehaviour
{
	public static event EventHandler<EventArgs<bool, bool>> OnTradable;

	public bool IsInRange
	{
		get
		{
			return this.isInRange;
		}
		// Every assignment raises OnTradable and starts a fade, even if the value is unchanged.
		// The action name is chosen by whether a controller is in use.
		set
		{
			this.isInRange = value;
			if (ReWiredMouseHider.UsingController)
			{
				this.sendAction = this.ActionToTradeC;
			}
			else
			{
				this.sendAction = this.ActionToTradeK;
			}
			if (TradeInterface.OnTradable != null)
			{
				TradeInterface.OnTradable(this, new EventArgs<bool, bool>(this.isInRange, this.myAI.IsHostile));
			}
			if (this.isInRange)
			{
				this.FadeToRange();
				return;
			}
			this.FadeToOutrange();
		}
	}

	private void Awake()
	{
		this.sendAction = this.ActionToTradeC;
		this.myAI = base.GetComponent<AISkyActor>();
		this.myAI.OnBeingShot += this.onBeingShot;
	}

	public void OnDestroy()
	{
		this.myAI.OnBeingShot -= this.onBeingShot;
	}

	private void onBeingShot(object sender, EventArgs<ISkyActorView> e)
	{
		// A hostile actor that is shot rebroadcasts its state so listeners can drop the prompt; a
		// non-hostile one does not.
		if (this.myAI.IsHostile && TradeInterface.OnTradable != null)
		{
			TradeInterface.OnTradable(this, new EventArgs<bool, bool>(this.isInRange, this.myAI.IsHostile));
		}
	}

	private void setMyLoot()
	{
		base.GetComponent<LootManagerComponent>().SetSingleLoot(TradeShopCategoryPanel.Instance.itemID, 100, Loot.LootType.ITEM_SCRAPS);
	}

	public virtual void FadeToRange()
	{
		// Does nothing if the prompt is already visible or the actor is hostile.
		if (this.inRangeVisible || (this.myAI != null && this.myAI.IsHostile))
		{
			return;
		}
		// Cancels any half-finished fade so older routines do not fight the new ones.
		base.StopAllCoroutines();
		this.inRangeVisible = true;
		this.traderOnline = true;
		// FadeToColor starts first and runs up to its first yield immediately, resetting
		// ScaleTarget to one. FadeToScale therefore grows it from one to ColorFadeTarget's scale.
		base.StartCoroutine(this.FadeToColor(this.ActiveColor, this.FadeDuration));
		base.StartCoroutine(this.FadeToScale(this.ColorFadeTarget.transform.localScale, this.FadeDuration));
	}

	public virtual void FadeToOutrange()
	{
		// Only a visible prompt fades out, so repeated calls from FixedUpdate cost nothing.
		if (!this.inRangeVisible)
		{
			return;
		}
		base.StopAllCoroutines();
		this.traderOnline = false;
		this.inRangeVisible = false;
		base.StartCoroutine(this.FadeToColor(this.InactiveColor, this.FadeDuration));
		base.StartCoroutine(this.FadeToScale(Vector3.one, this.FadeDuration));
	}

	private IEnumerator FadeToColor(Color col, float duration)
	{
		Color colOrigin = this.ColorFadeTarget.color;
		this.ScaleTarget.transform.localScale = Vector3.one;
		for (float f = 0f; f < duration; f += Time.deltaTime)
		{
			float l = Mathf.InverseLerp(0f, duration, f);
			// The curve shapes progress; the final assignment lands exactly on the target even
			// when frame steps overshoot.
			float easedL = Utils.Ease.GetEase(this.ColorFadeEasing, l, 0f, 1f);
			this.ColorFadeTarget.color = Color.Lerp(colOrigin, col, easedL);
			yield return null;
		}
		this.ColorFadeTarget.color = col;
		yield break;
	}

	private IEnumerator FadeToScale(Vector3 scale, float duration)
	{
		Vector3 scaleOrigin = this.ScaleTarget.transform.localScale;
		for (float f = 0f; f < duration; f += Time.deltaTime)
		{
			float l = Mathf.InverseLerp(0f, duration, f);
			float easedL = Utils.Ease.GetEase(this.ColorFadeEasing, l, 0f, 1f);
			this.ScaleTarget.transform.localScale = Vector3.Lerp(scaleOrigin, scale, easedL);
			yield return null;
		}
		this.ScaleTarget.transform.localScale = scale;
		yield break;
	}

	private void OnEnable()
	{
		// If Rewired is not ready yet, no interaction delegate is registered and player stays
		// unset.
		if (!ReInput.isReady)
		{
			return;
		}
		this.player = ReInput.players.GetPlayer(this.PlayerID);
		this.player.AddInputEventDelegate(new Action<InputActionEventData>(this.OnInteraction), UpdateLoopType.Update, RewiredConsts.Action.Interaction);
	}

	private void OnDisable()
	{
		// Reports out of range on disable so listeners hide any prompt.
		if (TradeInterface.OnTradable != null)
		{
			TradeInterface.OnTradable(this, new EventArgs<bool, bool>(false, this.myAI.IsHostile));
		}
		this.player.RemoveInputEventDelegate(new Action<InputActionEventData>(this.OnInteraction), UpdateLoopType.Update, RewiredConsts.Action.Interaction);
	}

	public virtual void OnInteraction(InputActionEventData data)
	{
		// The base trader opens the shop only while in range and on the press frame.
		if (this.IsInRange && data.GetButtonDown())
		{
			GameView.Instance.SetGameState(GameModel.State.GUNSMITH_SHOP);
		}
	}

	public virtual void FixedUpdate()
	{
		// Range is polled every physics step but set only on change, so OnTradable fires once per
		// crossing. Any other state, or a hostile actor, forces a fade-out.
		if (GameView.Instance.CurrentState == GameModel.State.LEVEL && this.myAI != null && !this.myAI.IsHostile)
		{
			bool inRange = this.CheckRange();
			if (inRange != this.IsInRange)
			{
				this.IsInRange = inRange;
				return;
			}
		}
		else
		{
			this.FadeToOutrange();
		}
	}

	private bool CheckRange()
	{
		// With NeedsAtLeastOneWeapon set, an unarmed player is never in range.
		if (this.NeedsAtLeastOneWeapon && GameView.Instance.LevelView.Player0.Weapon == null)
		{
			return false;
		}
		Vector3 position = GameView.Instance.LevelView.PlayerTransform.position;
		// For example, with MinDistanceToTrade 5, a player 4.8 units away counts as in range.
		return Vector3.Distance(position, base.transform.position) <= this.MinDistanceToTrade && this.myAI != null && !this.myAI.IsHostile;
	}

	public float FadeDuration = 0.4f;

	private int PlayerID;

	public bool NeedsAtLeastOneWeapon;

	private Player player;

	public float MinDistanceToTrade;

	public string ActionToTradeC;

	public string ActionToTradeK;

	private string sendAction;

	public SpriteRenderer ColorFadeTarget;

	public SpriteRenderer ScaleTarget;

	public AnimationCurve ColorFadeEasing;

	public Color InactiveColor;

	public Color ActiveColor;

	protected AISkyActor myAI;

	private RectTransform rect;

	private bool isInRange;

	/// <summary>
	/// True between a completed fade-in call and a fade-out call; subclasses gate trades on it.
	/// </summary>
	protected bool traderOnline;

	private bool inRangeVisible;
}
