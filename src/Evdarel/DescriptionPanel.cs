/*
 * Fills a detail panel for one item: icon, localized name, stat lines with rating widgets for each
 * category, description and prices. One Show overload takes a crafted recipe and lists its
 * ingredient icons. The other takes a grid cell and picks prices by whether the panel serves a
 * workbench or a shop, a choice fixed by the first cell it shows. Awake must run before either
 * Show, since it builds the rating widgets both use. Items flagged notUsable end with the locked
 * title and description.
 */
using Evdarel.Items;
using Evdarel.Items.Crafting;
using Evdarel.Localization;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Evdarel {
	public class DescriptionPanel : MonoBehaviour {
		/// <summary>
		/// Which screen the panel serves. It stays NONE until the first Show(GridItem) call decides
		/// it.
		/// </summary>
		enum ItemOf {
			NONE,
			WORKBENCH,
			SHOP,
		}
		ItemOf itemOf;
		public Image iconImage;
		public RectTransform PartsContainer;
		public LocalizerView nameText;

		public Text statText;
		public Text statValue;
		public Text statRating;
		/// <summary>
		/// One widget per child of statRating, indexed top to bottom. Show uses indices 0 and 1, so
		/// statRating needs at least two children.
		/// </summary>
		List<RatingWidget> ratingWidgets;
		public LocalizerView descText;
		public Text sellPriceText;
		public Text craftPriceText;

		public Button ButtonCraft;
		public Button ButtonSell;
		/// <summary>
		/// LockedItemTitle and LockedItemDesc replace the name and description of any item flagged
		/// notUsable.
		/// </summary>
		public string LockedItemTitle = "???";
		[TextArea]
		public string LockedItemTooltip = "Lorem ipsum";
		[TextArea]
		public string LockedItemDesc = "Lorem ipsum";

		public void Awake() {
			// Each child gets a widget placed 20 units below the one before (child 2 sits at y =
			// -40) and scaled to 0.8, so each widget lines up with a line of statText.
			int ratings = statRating.transform.childCount;
			ratingWidgets = new List<RatingWidget>();
			for (int i = 0; i < ratings; i++) {
				var widget = RatingWidgetFactory.GetRatingWidget(statRating.transform.GetChild(i).gameObject, 0);
				widget.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, i * -20);
				widget.transform.localScale = new Vector3(0.8f, 0.8f, 1f);
				ratingWidgets.Add(widget);
			}
			// All widgets start hidden; each Show call turns on only the ones its category uses.
			ClearAllRatings();
		}

		void ClearAllRatings() {
			foreach (var item in ratingWidgets) {
				item.gameObject.SetActive(false);
			}
		}
		

		public void Show(CraftedCraftable bc, bool showCrafting = false) {
			// Looks up the inventory entry for the recipe's ItemID and takes the sprite, model and
			// invented state from it.
			var item = GameView.Instance.Inventory.GetItemByID(bc.ItemID);
			iconImage.sprite = item.model.shopPrefab;
			ItemModel model = item.model;
			nameText.Set(model.name);
			statText.text = string.Empty;
			statValue.text = string.Empty;
			ClearAllRatings();
			// Each stat name goes on its own line of statText, and statValue gets a matching
			// newline so the values stay aligned; the rating widget at the same index sits beside
			// that line. Body shows hit points, mass and ability; engine shows speed and ability;
			// wings show turn speed. Weapon shows damage and fire rate, or question marks when
			// notUsable.
			switch (model.Category) {
				case ItemModel.ItemCategory.AirshipBody:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_HITPOINTS");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as BodyItemModel).hitpointRating);
					ratingWidgets[0].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_MASS");
					statValue.text += "\n";
					ratingWidgets[1].SetRating((model as BodyItemModel).massRating);
					ratingWidgets[1].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_ABILITY");
					// Maps the passive ability to a localization key. An empty lookup result shows
					// the localized word for none instead.
					var plainAbilityText = GameView.Instance.LanguageManager.Get(BodyItemModel.PlainTextPassiveAbility[(model as BodyItemModel).passiveAbility]);
					if (string.IsNullOrEmpty(plainAbilityText)) {
						statValue.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NONE");
					}
					else {
						statValue.text += "\n" + plainAbilityText;
					}
					break;
				case ItemModel.ItemCategory.AirshipEngine:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_SPEED");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as EngineItemModel).speedRating);
					ratingWidgets[0].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_ABILITY");
					var plainEngineText = GameView.Instance.LanguageManager.Get(EngineItemModel.PlainTextSpecialAbility[(model as EngineItemModel).specialAbility]);
					if (string.IsNullOrEmpty(plainEngineText)) {
						statValue.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NONE");
					}
					else {
						statValue.text += "\n" + plainEngineText;
					}
					break;
				case ItemModel.ItemCategory.AirshipWings:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_TURNSPEED");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as WingItemModel).turnSpeedRating);
					ratingWidgets[0].gameObject.SetActive(true);
					break;
				case ItemModel.ItemCategory.Weapon:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_DAMAGE");
					statValue.text += string.Empty;
					if (!model.notUsable) {
						ratingWidgets[0].SetRating((model as WeaponItemModel).damageRating);
						ratingWidgets[0].gameObject.SetActive(true);
						statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_FIRERATE");
						statValue.text += "\n";
						ratingWidgets[1].SetRating((model as WeaponItemModel).cooldownRating);
						ratingWidgets[1].gameObject.SetActive(true);
					}
					else {
						statText.text = "???";
						statValue.text = "???";
					}
					break;
				default:
					statText.text = string.Empty;
					statValue.text = string.Empty;
					break;
			}
			descText.Set(model.description);
			sellPriceText.text = model.priceSelling.ToString();
			// Runs after the description is set, so the locked texts win.
			if (model.notUsable) {
				nameText.Set(LockedItemTitle);
				descText.Set(LockedItemDesc);
			}
			// Unity's Destroy takes effect later in the frame, so the children keep their places
			// while this index loop walks them.
			for (int i = 0; i < PartsContainer.childCount; i++) {
				Destroy(PartsContainer.GetChild(i).gameObject);
			}
			// Ingredient icons appear only once the item is invented. Each becomes a new Image
			// child that keeps its aspect and ignores clicks.
			if (item.Invented) {
				foreach (var craftable in bc.Receipe) {
					GameObject ingredientX = new GameObject("Part_"+craftable.ItemID);
					Image moneyicon = ingredientX.AddComponent<Image>();
					moneyicon.preserveAspect = true;
					moneyicon.raycastTarget = false;
					moneyicon.sprite = craftable.ItemIcon;
					ingredientX.transform.SetParent(PartsContainer);
					ingredientX.transform.localScale = Vector3.one;
				}
			}
			gameObject.SetActive(true);
		}
		public void Show(GridItem item) {
			// The mode comes from the first cell's exact runtime type, so a subclass of
			// WorkbenchItem or ShopItem does not match and the call returns without showing
			// anything. Later calls keep that mode whatever cell they get.
			if (itemOf == ItemOf.NONE) {
				if (item.GetType() == typeof(WorkbenchItem))
					itemOf = ItemOf.WORKBENCH;
				else if (item.GetType() == typeof(ShopItem))
					itemOf = ItemOf.SHOP;
				else
					return;
			}
			iconImage.sprite = item.icon.sprite;
			ItemModel model = item.GetModel();
			nameText.Set(model.name);
			statText.text = string.Empty;
			statValue.text = string.Empty;
			ClearAllRatings();
			switch (model.Category) {
				case ItemModel.ItemCategory.AirshipBody:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_HITPOINTS");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as BodyItemModel).hitpointRating);
					ratingWidgets[0].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_MASS");
					statValue.text += "\n";
					ratingWidgets[1].SetRating((model as BodyItemModel).massRating);
					ratingWidgets[1].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_ABILITY");
					var plainAbilityText = GameView.Instance.LanguageManager.Get(BodyItemModel.PlainTextPassiveAbility[(model as BodyItemModel).passiveAbility]);
					if (string.IsNullOrEmpty(plainAbilityText)) {
						statValue.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NONE");
					}
					else {
						statValue.text += "\n" + plainAbilityText;
					}
					break;
				case ItemModel.ItemCategory.AirshipEngine:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_SPEED");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as EngineItemModel).speedRating);
					ratingWidgets[0].gameObject.SetActive(true);
					statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_ABILITY");
					var plainEngineText = GameView.Instance.LanguageManager.Get(EngineItemModel.PlainTextSpecialAbility[(model as EngineItemModel).specialAbility]);
					if (string.IsNullOrEmpty(plainEngineText)) {
						statValue.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_NONE");
					}
					else {
						statValue.text += "\n" + plainEngineText;
					}
					break;
				case ItemModel.ItemCategory.AirshipWings:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_TURNSPEED");
					statValue.text += string.Empty;
					ratingWidgets[0].SetRating((model as WingItemModel).turnSpeedRating);
					ratingWidgets[0].gameObject.SetActive(true);
					break;
				case ItemModel.ItemCategory.Weapon:
					statText.text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_DAMAGE");
					statValue.text += string.Empty;
					if (!model.notUsable) {
						ratingWidgets[0].SetRating((model as WeaponItemModel).damageRating);
						ratingWidgets[0].gameObject.SetActive(true);
						statText.text += "\n" + GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_FIRERATE");
						statValue.text += "\n";
						ratingWidgets[1].SetRating((model as WeaponItemModel).cooldownRating);
						ratingWidgets[1].gameObject.SetActive(true);
					}
					else {
						statText.text = "???";
						statValue.text = "???";
					}
					break;
				default:
					statText.text = string.Empty;
					statValue.text = string.Empty;
					break;
			}
			
			descText.Set(model.description);
			// On the workbench, the craft price shows the blueprint chance as a percentage, so 0.5
			// becomes 50%. Scrap and blueprint cells add a localized suffix straight to the name's
			// Text component and use their own prices.
			switch (itemOf) {
				case ItemOf.WORKBENCH:
					craftPriceText.text = (model.blueprintableProbability * 100).ToString() + "%";
					if (item.ItemType == ItemModel.ItemType.Item) {
						sellPriceText.text = model.priceSelling.ToString();
					}
					else if (item.ItemType == ItemModel.ItemType.Scrap) {
						nameText.gameObject.GetComponent<Text>().text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_SCRAP");
						sellPriceText.text = model.scrapPriceSelling.ToString();
						craftPriceText.text = model.scrapBuildingPrice.ToString();
					}
					else if (item.ItemType == ItemModel.ItemType.Blueprint) {
						nameText.gameObject.GetComponent<Text>().text += GameView.Instance.LanguageManager.Get("SNIPPET_TEXT_BLUEPRINT");
						sellPriceText.text = model.blueprintPriceSelling.ToString();
					}
					break;
				// The shop shows the buying price in sellPriceText for items and the scrap
				// building price for scrap. craftPriceText is left as it was.
				case ItemOf.SHOP:
					if (item.ItemType == ItemModel.ItemType.Item) {
						sellPriceText.text = model.priceBuying.ToString();
					}
					else if (item.ItemType == ItemModel.ItemType.Scrap) {
						sellPriceText.text = model.scrapBuildingPrice.ToString();
					}
					break;
			}

			// Runs after the prices are set, so locked items keep their price but show the locked
			// name and description.
			if (model.notUsable) {
				nameText.Set(LockedItemTitle);
				descText.Set(LockedItemDesc);
			}
			gameObject.SetActive(true);
		}
		public void Hide() {
			gameObject.SetActive(false);
		}
	}
}
