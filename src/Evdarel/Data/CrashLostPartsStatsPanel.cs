/*
 * Runs the after-crash roll that decides which equipped plane parts are lost, and shows the result
 * one part at a time. Enabling the panel dims every part image, shows the current parts and starts
 * a coroutine that checks the main weapon, alternate weapon, engine, chassis and wings in that
 * order, waiting before each one. Each check rolls against a chance that shrinks as more parts are
 * lost. A lost part is removed from the inventory and its equipped slot falls back to the game
 * mode's starting part. Per-part flags record progress, so disabling the panel mid-sequence stops
 * the coroutine and resolves every remaining part at once.
 */
using System.Collections;
using System.Collections.Generic;
using Evdarel.Items;
using CydaNix.Util;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel.Data {
	/// <summary>
	/// Each part image needs an overlay as child 0. setPlanePartImages hides it and markDestroyed
	/// turns it on when the part is lost.
	/// </summary>
	public class CrashLostPartsStatsPanel : AbstractStatsPanel {
		public Transform itemIconPrefab;
		public Transform scrapContainer;
		[Header("Plane Parts")]
		public Image PrimaryWeaponImg;

		public Image AlternateWeaponImg;
		public Image EngineImg;
		public Image ChassisImg;
		public Image WingsImg;

		[Header("Animation Config")]
		[SerializeField]
		float delayBetweenParts;

		[SerializeField]
		AudioClip SuccessSFX;

		[SerializeField]
		AudioClip FailSFX;

		/// <summary>
		/// Holds the running check sequence, so it can be stopped before a new one starts or when
		/// the panel is disabled.
		/// </summary>
		IEnumerator cachedRoutine;
		AudioSource mySource;
		/// <summary>
		/// Chance of losing the first part rolled; shouldBeDestroyed divides it by destroyedParts
		/// for later rolls.
		/// </summary>
		public float InitalPlanePartDestroyProbability = 0.25f;
		/// <summary>
		/// Divisor for the loss chance. It starts at 1 and grows by one with each lost roll, so
		/// with 0.25 the chances run 0.25, 0.125 and 0.0833 after zero, one and two losses.
		/// </summary>
		int destroyedParts = 1;
		/// <summary>
		/// The coroutine sets these flags once a part has been handled, so OnDisable knows which
		/// checks are still owed.
		/// </summary>
		bool weapon1Checked;
		bool weapon2Checked;
		bool chassiChecked;
		bool wingsChecked;
		bool engineChecked;
		private void OnEnable() {
			weapon1Checked = false;
			weapon2Checked = false;
			chassiChecked = false;
			wingsChecked = false;
			engineChecked = false;
			destroyedParts = 1;
			// Color.white has alpha 1, so every part starts at 0.25 opacity. Each check restores
			// full white to show that part is settled.
			var color = Color.white;
			color.a /= 4;

			PrimaryWeaponImg.color = color;
			AlternateWeaponImg.color = color;
			EngineImg.color = color;
			ChassisImg.color = color;
			WingsImg.color = color;

			mySource = GetComponent<AudioSource>();
			Populate();
		}
		private void OnDisable() {
			// The coroutine is stopped first so it cannot resume later. Each part it has not
			// reached is then rolled here instead of being skipped when the panel closes early.
			if (cachedRoutine != null)
				StopCoroutine(cachedRoutine);
			if (!weapon1Checked) {
				checkMainWeapon();
			}
			if (!weapon2Checked) {
				checkAlternateWeapon();
			}
			if (!wingsChecked) {
				checkWings();
			}
			if (!chassiChecked) {
				checkChassis();
			}
			if (!engineChecked) {
				checkEngine();
			}
		}
		/// <summary>
		/// Stops whatever this source is playing so result sounds do not pile up, then plays the
		/// clip as a one-shot.
		/// </summary>
		void playSFX(AudioClip clip) {
			if (mySource.isPlaying)
				mySource.Stop();
			mySource.clip = clip;
			mySource.PlayOneShot(clip);
		}
		/// <summary>
		/// Rolls for the chassis. If the equipped chassis is the game mode's starting chassis, it
		/// is lost only when more than one copy is owned; otherwise nothing is marked, removed or
		/// played, though the roll has already raised destroyedParts. Any other chassis is removed,
		/// and the equipped slot is reset to the starting chassis.
		/// </summary>
		void checkChassis() {
			var itemName = string.Empty;
			var removeFromInv = new List<string>();
			if (shouldBeDestroyed(ChassisImg)) {
				itemName = GameView.Instance.GameStatusManager.CurrentChassis;
				if (GameModeSettings.Current.Start_Chassis == itemName) {
					if (GameView.Instance.Inventory.NumItemsOwned(itemName, ItemModel.ItemType.Item) > 1) {
						removeFromInv.Add(itemName);
						markDestroyed(ChassisImg);
						playSFX(FailSFX);
					}
				}
				else {
					removeFromInv.Add(itemName);
					markDestroyed(ChassisImg);
					playSFX(FailSFX);
					GameView.Instance.GameStatusManager.Model.CurrentChassis = GameModeSettings.Current.Start_Chassis;
				}
			}
			else {
				playSFX(SuccessSFX);
			}
			// Full opacity marks the part as resolved whether it survived or not. The inventory
			// removal comes after the visual update and handles at most one name.
			ChassisImg.color = Color.white;
			foreach (var item in removeFromInv) {
				GameView.Instance.Inventory.RemoveItem(item);
			}
		}
		/// <summary>
		/// Same rule as checkChassis, applied to the engine slot and the starting engine.
		/// </summary>
		void checkEngine() {
			var itemName = string.Empty;
			var removeFromInv = new List<string>();
			if (shouldBeDestroyed(EngineImg)) {
				itemName = GameView.Instance.GameStatusManager.CurrentEngine;
				if (GameModeSettings.Current.Start_Engine == itemName) {
					if (GameView.Instance.Inventory.NumItemsOwned(itemName, ItemModel.ItemType.Item) > 1) {
						removeFromInv.Add(itemName);
						markDestroyed(EngineImg);
						playSFX(FailSFX);
					}
				}
				else {
					removeFromInv.Add(itemName);
					markDestroyed(EngineImg);
					playSFX(FailSFX);
					GameView.Instance.GameStatusManager.Model.CurrentEngine = GameModeSettings.Current.Start_Engine;
				}
			}
			else {
				playSFX(SuccessSFX);
			}
			EngineImg.color = Color.white;
			foreach (var item in removeFromInv) {
				GameView.Instance.Inventory.RemoveItem(item);
			}
		}
		/// <summary>
		/// Same rule as checkChassis, applied to the wings slot.
		/// </summary>
		void checkWings() {
			var itemName = string.Empty;
			var lostItems = new List<string>();
			if (shouldBeDestroyed(WingsImg)) {
				itemName = GameView.Instance.GameStatusManager.CurrentWings;
				if (GameModeSettings.Current.Start_Wings == itemName) {
					if (GameView.Instance.Inventory.NumItemsOwned(itemName, ItemModel.ItemType.Item) > 1) {
						lostItems.Add(itemName);
						markDestroyed(WingsImg);
						playSFX(FailSFX);
					}
				}
				else {
					lostItems.Add(itemName);
					markDestroyed(WingsImg);
					playSFX(FailSFX);
					GameView.Instance.GameStatusManager.Model.CurrentWings = GameModeSettings.Current.Start_Wings;
				}
			}
			else {
				playSFX(SuccessSFX);
			}
			WingsImg.color = Color.white;
			foreach (var item in lostItems) {
				GameView.Instance.Inventory.RemoveItem(item);
			}
		}
		/// <summary>
		/// A weapon counts as starting gear when it matches any of the mode's three starting
		/// weapons. A lost main weapon that is not starting gear is replaced by the starting
		/// primary weapon.
		/// </summary>
		void checkMainWeapon() {
			var itemName = string.Empty;
			var removeFromInv = new List<string>();
			if (shouldBeDestroyed(PrimaryWeaponImg)) {
				itemName = GameView.Instance.GameStatusManager.CurrentMainWeapon;
				if (GameModeSettings.Current.Start_Primary_Weapon == itemName ||
					GameModeSettings.Current.Start_Alternate_Weapon == itemName ||
					GameModeSettings.Current.Start_Secondary_Weapon == itemName) {
					if (GameView.Instance.Inventory.NumItemsOwned(itemName, ItemModel.ItemType.Item) > 1) {
						removeFromInv.Add(itemName);
						markDestroyed(PrimaryWeaponImg);
						playSFX(FailSFX);
					}
				}
				else {
					removeFromInv.Add(itemName);
					markDestroyed(PrimaryWeaponImg);
					playSFX(FailSFX);
					GameView.Instance.GameStatusManager.Model.CurrentMainWeapon = GameModeSettings.Current.Start_Primary_Weapon;
				}
			}
			else {
				playSFX(SuccessSFX);
			}
			PrimaryWeaponImg.color = Color.white;
			foreach (var item in removeFromInv) {
				GameView.Instance.Inventory.RemoveItem(item);
			}
		}
		/// <summary>
		/// Uses the same starting-weapon test as checkMainWeapon, but a lost alternate weapon is
		/// replaced by the starting alternate weapon.
		/// </summary>
		void checkAlternateWeapon() {
			var itemName = string.Empty;
			var removeFromInv = new List<string>();
			if (shouldBeDestroyed(AlternateWeaponImg)) {
				itemName = GameView.Instance.GameStatusManager.CurrentAlternateWeapon;
				if (GameModeSettings.Current.Start_Primary_Weapon == itemName ||
					GameModeSettings.Current.Start_Alternate_Weapon == itemName ||
					GameModeSettings.Current.Start_Secondary_Weapon == itemName) {
					if (GameView.Instance.Inventory.NumItemsOwned(itemName, ItemModel.ItemType.Item) > 1) {
						removeFromInv.Add(itemName);
						markDestroyed(AlternateWeaponImg);
						playSFX(FailSFX);
					}
				}
				else {
					removeFromInv.Add(itemName);
					markDestroyed(AlternateWeaponImg);
					playSFX(FailSFX);
					GameView.Instance.GameStatusManager.Model.CurrentAlternateWeapon = GameModeSettings.Current.Start_Alternate_Weapon;
				}
			}
			else {
				playSFX(SuccessSFX);
			}
			AlternateWeaponImg.color = Color.white;
			foreach (var item in removeFromInv) {
				GameView.Instance.Inventory.RemoveItem(item);
			}
		}

		/// <summary>
		/// Stops any earlier run so only one sequence changes the flags and inventory at a time.
		/// </summary>
		private void sequencedItemCheck() {
			if (cachedRoutine != null)
				StopCoroutine(cachedRoutine);
			cachedRoutine = sequencedItemCheckRoutine();
			StartCoroutine(cachedRoutine);
		}
		IEnumerator sequencedItemCheckRoutine() {
			// An empty weapon slot is skipped with no delay but still gets its flag set. Engine,
			// chassis and wings are checked after a delay in every case.
			if (GameView.Instance.GameStatusManager.CurrentMainWeapon != "NONE") {
				yield return new WaitForSeconds(delayBetweenParts);
				checkMainWeapon();
			}
			weapon1Checked = true;
			if (GameView.Instance.GameStatusManager.CurrentAlternateWeapon != "NONE") {
				yield return new WaitForSeconds(delayBetweenParts);
				checkAlternateWeapon();
			}
			weapon2Checked = true;
			yield return new WaitForSeconds(delayBetweenParts);
			checkEngine();
			engineChecked = true;
			yield return new WaitForSeconds(delayBetweenParts);
			checkChassis();
			chassiChecked = true;
			yield return new WaitForSeconds(delayBetweenParts);
			checkWings();
			wingsChecked = true;
		}

		/// <summary>
		/// Resets the loss divisor so each crash starts at the full chance. It then draws the
		/// parts, clears old scrap icons and starts the sequence.
		/// </summary>
		public override void Populate() {
			destroyedParts = 1;
			setPlanePartImages();
			ClearPanel(scrapContainer);
			sequencedItemCheck();
		}

		void setPlanePartImages() {
			// A slot holding a part shows that part's shop sprite with the lost overlay hidden; a
			// slot set to NONE hides its image.
			if (GameView.Instance.GameStatusManager.CurrentMainWeapon != "NONE") {
				PrimaryWeaponImg.gameObject.SetActive(true);
				var itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentMainWeapon);
				PrimaryWeaponImg.sprite = itemModel.model.shopPrefab;
				PrimaryWeaponImg.transform.GetChild(0).gameObject.SetActive(false);
			}
			else {
				PrimaryWeaponImg.gameObject.SetActive(false);
			}

			if (GameView.Instance.GameStatusManager.CurrentAlternateWeapon != "NONE") {
				AlternateWeaponImg.gameObject.SetActive(true);
				var itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
				itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
				AlternateWeaponImg.sprite = itemModel.model.shopPrefab;
				AlternateWeaponImg.transform.GetChild(0).gameObject.SetActive(false);
			}
			else {
				AlternateWeaponImg.gameObject.SetActive(false);
			}

			if (GameView.Instance.GameStatusManager.CurrentEngine != "NONE") {
				EngineImg.gameObject.SetActive(true);
				var itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentEngine);
				itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentEngine);
				EngineImg.sprite = itemModel.model.shopPrefab;
				EngineImg.transform.GetChild(0).gameObject.SetActive(false);
			}
			else {
				EngineImg.gameObject.SetActive(false);
			}

			if (GameView.Instance.GameStatusManager.CurrentChassis != "NONE") {
				ChassisImg.gameObject.SetActive(true);
				var itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentChassis);
				itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentChassis);
				ChassisImg.sprite = itemModel.model.shopPrefab;
				ChassisImg.transform.GetChild(0).gameObject.SetActive(false);
			}
			else {
				ChassisImg.gameObject.SetActive(false);
			}

			if (GameView.Instance.GameStatusManager.CurrentWings != "NONE") {
				WingsImg.gameObject.SetActive(true);
				var itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentWings);
				itemModel = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentWings);
				WingsImg.sprite = itemModel.model.shopPrefab;
				WingsImg.transform.GetChild(0).gameObject.SetActive(false);
			}
			else {
				WingsImg.gameObject.SetActive(false);
			}

		}

		/// <summary>
		/// Groups the names through BulkItems and lays out the icons under this panel's own
		/// transform; SetRetrievedScraps takes counts that are already grouped and uses
		/// scrapContainer.
		/// </summary>
		void SetIcons(List<string> itemList) {
			SetupScrapIcons(itemIconPrefab, this.transform, BulkItems(itemList), ItemModel.ItemType.Item, true);
		}
		void SetRetrievedScraps(Dictionary<string, int> scrapList) {
			SetupScrapIcons(itemIconPrefab, scrapContainer, scrapList, ItemModel.ItemType.Item, false);

		}

		/// <summary>
		/// Turns on the overlay child that marks the part as lost.
		/// </summary>
		void markDestroyed(Image part) {
			part.transform.GetChild(0).gameObject.SetActive(true);
		}
		/// <summary>
		/// Draws a value between 0 and 1 from RealRandom and loses the part when the value is below
		/// the current chance. For example, with 0.25 and one part already lost, a draw of 0.1
		/// loses the part (0.1 &lt; 0.125) and raises the divisor to 3.
		/// </summary>
		bool shouldBeDestroyed(Image planePartImg) {
			var newProb = InitalPlanePartDestroyProbability / destroyedParts;
			var result = RealRandom.Next(0f, 1f);
			if (result < newProb) {
				destroyedParts++;
				return true;
			}
			return false;
		}
	}
}
