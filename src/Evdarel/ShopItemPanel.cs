/*
 * Shows one shop item as a panel: icon, discounted price and category-specific stat lines. It
 * keeps the price colour and owned state in step with the player's money and inventory. Setup
 * fills the panel and records each child graphic's colour, so owned items can be greyed and later
 * restored. While enabled, OnMoneyChanged reruns on every money change. ButtonBuy and ButtonTrade
 * buy through the inventory, save and refresh the owned view; trading also gives Player0 the item
 * as primary weapon and removes one unit of the old one.
 */
using CydaNix;
using CydaNix.Util;
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using CydaNix.UI.Dialogue;
using Evdarel.SaveSystem;
using Evdarel.Audio;
using Evdarel.Items;
using Evdarel.Localization;
namespace Evdarel
{
	public class ShopItemPanel : EquipItemPanel
	{
		#region serialized fields
		[Header ("Stat Titles")]
		public LocalizerView statTitleText1;
		public LocalizerView statTitleText2;
		public LocalizerView statTitleText3;
		[Header ("Stats")]
		public LocalizerView statText1;
		public Text statText2;
		public LocalizerView statText3;
		[Header ("Price")]
		public Text priceText;

		/// <summary>
		/// Parallel arrays filled by getGraphics; the colour at index i is the original colour of
		/// graphics[i].
		/// </summary>
		MaskableGraphic[] graphics;
		Color[] originalGraphicsColor;

		[Header ("Visualization")]
		[SerializeField]
		bool useOwnedOverlay = false;
		[SerializeField]
		bool useGreyedOut = false;
		[SerializeField, Evdarel.Utilities.Attributes.ConditionalHide("useOwnedOverlay", true)]
		Transform ownedOverlay;

		[Header ("Item Counter")]
		public Text numOfItemsText;


		#endregion

		public override string getItemID()
		{
			return item.ID;
		}

        public void OnEnable()
        {            
            GameStatusManagerModel.OnMoneyChanged += OnMoneyChanged;
			// Reflects the current money straight away; it does nothing until Setup has assigned
			// item.
			OnMoneyChanged();
        }

		public void OnDisable()
		{
			GameStatusManagerModel.OnMoneyChanged -= OnMoneyChanged;
		}

		/// <summary>
		/// item and discount are set first because SetPrice and OnMoneyChanged read them.
		/// getGraphics runs before OnMoneyChanged because the owned and unowned views loop over
		/// graphics.
		/// </summary>
		public override void Setup(RepositoryItem item, float _discount = 1f)
		{
			this.item = item;

			discount = _discount;
			
			SetIcon();
			SetPrice(_discount);
			SetStats();
			// For skins, this runs after SetupSkins has destroyed the third stat objects; their
			// graphics are still collected this frame and are later skipped by the null checks.
			getGraphics();

			OnMoneyChanged();
		}

		void getGraphics()
		{
			graphics = GetComponentsInChildren<MaskableGraphic>();
			int num = graphics.Length;
			originalGraphicsColor = new Color[num];
			for (int i = 0; i < num; i++)
				originalGraphicsColor[i] = graphics[i].color;
		}

		#region private stuff
		public override void SetIcon()
		{
			if (item != null && item.model != null && item.model.shopPrefab != null)
			{
				iconImage.sprite = item.model.shopPrefab;				
			}
		}

		void SetPrice(float discount = 1f)
		{
			// The price is rounded to whole units; a priceBuying of 300 at discount 0.9 shows 270.
			priceText.text = Mathf.RoundToInt(item.model.priceBuying * discount).ToString ();
		}

		void SetStats()
		{
			try
			{
				statText1.Set(item.model.name);
			}
			catch (NullReferenceException e)
			{
				throw e;
			}

			// Categories without a case keep the stat lines as laid out in the prefab.
			switch (item.model.Category)
			{
				case ItemModel.ItemCategory.Weapon:
					SetupWeapon(item.model as WeaponItemModel);
					break;
				case ItemModel.ItemCategory.AirshipBody:
					SetupBody(item.model as BodyItemModel);
					break;
				case ItemModel.ItemCategory.AirshipEngine:
					SetupEngine(item.model as EngineItemModel);
					break;
				case ItemModel.ItemCategory.AirshipWings:
					SetupWings(item.model as WingItemModel);
					break;
				case ItemModel.ItemCategory.Skins:
					SetupSkins(item.model as SkinItemModel);
					break;
			}
		}

		void SetupBody(BodyItemModel body)
		{
			statTitleText1.Set("SNIPPET_TEXT_PART");
			
			statTitleText2.Set("SNIPPET_TEXT_HITPOINTS");
			statText2.text = body.hitpointRating.ToString();
			// The numeric rating is written as text, and a rating widget is also built on the same
			// object.
			RatingWidgetFactory.GetRatingWidget(statText2.gameObject, body.hitpointRating);

			statTitleText3.Set("SNIPPET_TEXT_ABILITY");
			// The ability enum is mapped through a static table to a key for the localizer.
			statText3.Set(BodyItemModel.PlainTextPassiveAbility[body.passiveAbility]);
		}

		void SetupEngine(EngineItemModel engine)
		{
			statTitleText1.Set("SNIPPET_TEXT_PART");

			statTitleText2.Set("SNIPPET_TEXT_SPEED");
			statText2.text = engine.speedRating.ToString();
			RatingWidgetFactory.GetRatingWidget(statText2.gameObject, engine.speedRating);

			statTitleText3.Set("SNIPPET_TEXT_ABILITY");
			statText3.Set(EngineItemModel.PlainTextSpecialAbility[engine.specialAbility]);
		}

		void SetupWings(WingItemModel wings)
		{
			statTitleText1.Set("SNIPPET_TEXT_PART");

			statTitleText2.Set("SNIPPET_TEXT_AGILITY");
			statText2.text = wings.turnSpeedRating.ToString();
			RatingWidgetFactory.GetRatingWidget(statText2.gameObject, wings.turnSpeedRating);

			statTitleText3.Set("SNIPPET_TEXT_WEAPONRY");
			// The localization key is the mount type's enum name with a LOC_ prefix.
			statText3.Set("LOC_" + wings.WeaponMountType.ToString());
		}

		void SetupWeapon(WeaponItemModel weapon)
		{
			statTitleText1.Set("SNIPPET_TEXT_WEAPON");

			statTitleText2.Set("SNIPPET_TEXT_DAMAGE");
			statText2.text = weapon.damageRating.ToString();
			RatingWidgetFactory.GetRatingWidget(statText2.gameObject, weapon.damageRating);

			statTitleText3.Set("SNIPPET_TEXT_FIRERATE");
			// For weapons, the third stat is written as raw text on the Text component beside the
			// LocalizerView instead of through a key.
			statText3.gameObject.GetComponent<Text>().text = weapon.cooldownRating.ToString();
			RatingWidgetFactory.GetRatingWidget(statText3.gameObject, weapon.cooldownRating);
		}

		void SetupSkins(SkinItemModel skin)
		{
			statTitleText1.Set("SNIPPET_TEXT_SKIN");
			statText1.Set(skin.name);

			statTitleText2.Set("SNIPPET_TEXT_AIRPLANE");
			statText2.text = GameView.Instance.LanguageManager.Get(skin.AirplaneType);

			// Skins have only two stat lines, so the third title and value objects are removed.
			Destroy(statTitleText3.gameObject);
			Destroy(statText3.gameObject);
		}

		public override void OnItemNumberChanged()
		{
			// The counter's parent badge is visible only when at least one is owned.
			numOfItemsText.transform.parent.gameObject.SetActive(item.NumOwned > 0);
			numOfItemsText.text = item.NumOwned.ToString();

			if (item.NumOwned > 0)
				setOwned();
			else
				setUnowned();
		}
		#endregion


		void OnMoneyChanged()
        {
			if (item != null)
			{
				// The price turns the disabled colour when the inventory says the item is
				// unaffordable at this panel's discount.
				bool isEnoughMoney = GameView.Instance.Inventory.CanBuy(item.ID, discount);
				priceText.color = isEnoughMoney ? standardTextColor : disabledTextColor;
				OnItemNumberChanged();
			}
        }

		public override void SetRowAndColumn(int row, int column)
		{
			Row = row;
			Column = column;
		}

		public override void ActivateButton(bool activate)
		{
			button.interactable = activate;
		}

		public override void EventItemSelected()
		{
			if (ReWiredMouseHider.UsingController)
			{
				// Grid snapping happens only while a controller is in use.
				HelperClass.SnapGrid(this, Row, Column);
			}
		}

		/// <summary>
		/// The discount comes from the nearest ShopCategoryPanel above this panel, which must
		/// exist.
		/// </summary>
		float getOwnDiscount()
		{
			ShopCategoryPanel panel = GetComponentInParent<ShopCategoryPanel>();
			return panel.Discount;
		}

		void setOwned()
		{
			if (useOwnedOverlay)
				ownedOverlay.gameObject.SetActive(true);

			if (useGreyedOut)
			{
				Color col = Color.white;
				col.a = 0.3f;

				int num = graphics.Length;
				for (int i = 0; i < num; i++)
				{
					// Destroyed graphics are skipped, and the overlay's own graphics keep their
					// colour.
					if (graphics[i] == null || isPartOfOverlay(graphics[i]))
						continue;

					graphics[i].color = col;
				}
			}
		}

		bool isPartOfOverlay(MaskableGraphic maskable)
		{
			// A graphic counts as part of the overlay when its grandparent or great-grandparent is
			// ownedOverlay; graphics at other depths do not.
			if (maskable.transform.parent.parent == ownedOverlay || maskable.transform.parent.parent.parent == ownedOverlay)
				return true;			
			
			return false;
		}

		void setUnowned()
		{
			if (useOwnedOverlay)
				ownedOverlay.gameObject.SetActive(false);

			if (useGreyedOut)
			{
				int num = graphics.Length;
				for (int i = 0; i < num; i++)
				{
					if (graphics[i] == null || isPartOfOverlay(graphics[i]))
						continue;

					graphics[i].color = originalGraphicsColor[i];
				}
			}
		}



		/// <summary>
		/// Only weapons change equipment here; other categories just play the sound.
		/// </summary>
		public override void ButtonEquip()
		{
			switch (item.model.Category)
			{
				case ItemModel.ItemCategory.Weapon:
					GameView.Instance.LevelView.Player0.AssignNewPrimaryWeapon(item.ID);
					break;
				case ItemModel.ItemCategory.AirshipBody:
					break;
				case ItemModel.ItemCategory.AirshipEngine:
					break;
				case ItemModel.ItemCategory.AirshipWings:
					break;
			}

			AudioUIButtons.Instance.PlayTradeButton();			
		}


		#region buttonEvents
		public void ButtonBuy()
		{
			
			if (GameView.Instance.Inventory.CanBuy(item.ID, discount))
			{
				// The purchase is made at the discount read from the parent category panel, and
				// the game is saved right after.
				GameView.Instance.Inventory.BuyItem(item.ID, getOwnDiscount());

				AudioUIButtons.Instance.PlayBuyButton();
				SingletonSaveSystem.Instance.SaveAll();
				
				OnItemNumberChanged();
			}
		}


		public void ButtonTrade()
		{
			if (GameView.Instance.Inventory.CanBuy(item.ID, discount))
			{
				GameView.Instance.Inventory.BuyItem(item.ID, getOwnDiscount());

				// The bought item is looked up again to get its display name for the announcement.
				RepositoryItem newItem = GameView.Instance.Inventory.GetItemByID(item.ID);
				string name_newItem = newItem.model.name;

				AudioUIButtons.Instance.PlayTradeButton();

				int price = Mathf.RoundToInt (item.model.priceBuying * getOwnDiscount ());

				// Read before AssignNewPrimaryWeapon so it still names the weapon being traded
				// away.
				string name_oldWeaponID = GameView.Instance.LevelView.Player0.CurrentPrimaryWeaponID;

				GameView.Instance.LevelView.Player0.AssignNewPrimaryWeapon(item.ID);

				GameView.Instance.Inventory.RemoveOwnedItem(name_oldWeaponID, ItemModel.ItemType.Item, 1);

				SingletonSaveSystem.Instance.SaveAll();
				OnItemNumberChanged();

				string path = GameView.Instance.LanguageManager.Get("MODAL_TEXT_ANNOUNCEMENT_TRADE");
				// The format arguments are, in order, the old weapon's ID, the new item's name and
				// the price.
				Announcer.Instance.ShowFlash(string.Format(path, name_oldWeaponID, name_newItem, price.ToString()), true);
			}
		}
		#endregion
	}
}
