/*
 * Drives the hangar menu, where the player builds a plane from five part rows (chassis, wings,
 * engine, main weapon and alternate weapon) and then starts a run, tutorial, sandbox or workshop.
 * On enable it builds one icon row per slot from the repository and shows only owned items. It
 * then turns each row so the saved part sits in its middle container, reapplies the saved skin and
 * binds Rewired input. Stick, d-pad and button handlers rotate a row's active list, and the middle
 * entry of each row is the live selection that ButtonApply, the ID properties and the static
 * OnNewSelection event read. ButtonApply writes that selection and the weapon slots the wing
 * allows into GameStatusManager and saves; it also runs on any game-state change other than
 * LEVEL_RISE.
 */
using System;
using System.Collections.Generic;
using Evdarel.Audio;
using Evdarel.Items;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using CydaNix.Analytics;
using System.Linq;
using Evdarel.Localization;

namespace Evdarel
{
    /// <summary>
    /// Holds one HangarUICluster per slot; the clusters exist only after PopulateLists has created
    /// them, so most members, including the Current*ID properties, assume OnEnable has already run.
    /// </summary>
    public class HangarScreen : MonoBehaviour
    {
        // Rewired action ids
        private const int HangarScrollHorizontalAction = 32;
        /// <summary>
        /// The add and remove calls must pass the same action ids, so that OnDisable unbinds
        /// exactly what OnEnable bound.
        /// </summary>
        private const int MenuStartAction = 34;
        private const int HangarDPadLeftAction = 38;
        private const int HangarDPadRightAction = 36;

        /// <summary>
        /// Set only when ReInput was ready in OnEnable; OnDisable uses the null check to skip
        /// unbinding when nothing was bound.
        /// </summary>
        private Player player;
        private int PlayerID = 0; // The Rewired player id of this character

        public GameObject launchButton;
        /// <summary>
        /// Template that PopulateListOfType instantiates once per repository item for each row; it
        /// needs an Image component to carry the part sprite.
        /// </summary>
        public RectTransform iconPrefab;

        /// <summary>
        /// Each slot has left, middle and right containers. RearrangeIcons puts the active items
        /// before the list midpoint in left, the midpoint item in middle as the selection, and the
        /// rest in right; the description view shows the middle item's model name.
        /// </summary>
        [Header("Chassis Containers")]
        public Transform chassisLeft;

        public Transform chassisMiddle;
        public Transform chassisRight;
        public LocalizerView chassisDescription;

        [Header("Wings Containers")]
        public Transform wingLeft;

        public Transform wingMiddle;
        public Transform wingRight;
        public LocalizerView wingDescription;

        [Header("Engine Containers")]
        public Transform engineLeft;

        public Transform engineMiddle;
        public Transform engineRight;
        public LocalizerView engineDescription;

        [Header("Weapon Containers")]
        public Transform weaponLeft;

        public Transform weaponMiddle;
        public Transform weaponRight;
        public LocalizerView weaponDescription;

        [Header("Secondary Weapon Containers")]
        public Transform alternateWeaponLeft;

        public Transform alternateWeaponMiddle;
        public Transform alternateWeaponRight;
        public LocalizerView alternateWeaponDescription;

        /// <summary>
        /// Row that receives horizontal stick and d-pad input; NONE makes OnLeftAxisX ignore the
        /// stick and sends the d-pad handlers to their default case. SetButton and every Shift
        /// method set it, and GetOwnedSkins() and GetCurrentSelected() read it.
        /// </summary>
        public GameStatusManagerModel.AirplaneSlotType selectedButton;

        // These are now list around rendition of airplane
        // Each air plane part initializes itself with the air plane
        private HangarUICluster chassisCluster;
        /// <summary>
        /// Created on the first PopulateLists call and reused afterwards, so icon instances survive
        /// disable and enable cycles and only their active set and order are refreshed.
        /// </summary>
        private HangarUICluster wingCluster;
        private HangarUICluster engineCluster;
        private HangarUICluster weaponCluster;
        private HangarUICluster alternateWeaponCluster;

        // Convenience access to process all UICluster at once
        private HangarUICluster[] allClusters;

        // Control Buttons on the Hangar HUD instead of gameobjects
        public Button PrimaryWeaponButton;
        /// <summary>
        /// updateWeaponSlots toggles their interactable flag and the alpha of the matching row
        /// icons according to the weapon mount type of the selected wing.
        /// </summary>
        public Button AlternateWeaponButton;
        /// <summary>
        /// Shown only when the current game mode's ShowExplicitTutorialButton is set; this is
        /// checked again on each enable.
        /// </summary>
        public RectTransform TutorialLaunchButton;

        // Player Input Stuff
        private float lastInput;

        /// <summary>
        /// Minimum seconds between two stick-driven shifts in OnLeftAxisX; with 0.2 a held stick
        /// moves a row at most about five times a second.
        /// </summary>
        public float inputInterval = .2f;
        /// <summary>
        /// Degrees per axis unit used by OnRightAxisX on each call; a full deflection of 1 turns
        /// the plane 5 degrees each time the handler runs.
        /// </summary>
        public float PlaneRotationSpeed = 5f;

        /// <summary>
        /// These read the middle entry of each cluster, so they are valid only after PopulateLists
        /// has created the clusters; ButtonApply and updateWeaponSlots pass CurrentWingID to
        /// GetWeaponMountType.
        /// </summary>
        public string CurrentChassisID { get { return chassisCluster.CurrentlySelected.ID; } }
        public string CurrentWingID { get { return wingCluster.CurrentlySelected.ID; } }
        public string CurrentEngineID { get { return engineCluster.CurrentlySelected.ID; } }
        public string CurrentWeaponID { get { return weaponCluster.CurrentlySelected.ID; } }


        public string CurrentAlternateWeaponID { get { return alternateWeaponCluster.CurrentlySelected.ID; } }

        /// <summary>
        /// Assigned in OnEnable by finding the active scene object named PlaneMount_Base; the skin
        /// methods look up body, engine and wing views among its children, and rotatePlane turns
        /// it.
        /// </summary>
        public GameObject PlaneRotator { get; private set; }
        /// <summary>
        /// Static, so a handler receives the selection from any HangarScreen instance;
        /// UpdateSkinsEvent raises it with all five selected IDs.
        /// </summary>
        public static event EventHandler<EventArgs<PlaneConstelation>> OnNewSelection;



        // Simple interface for skin change on Pagination skin selector
        public Action SkinChanged;

        [Header("Skin Switchers")]
        public SkinsSwitchPanel ChassiSkins;
        public SkinsSwitchPanel EngineSkins;
        public SkinsSwitchPanel WingsSkins;
        /// <summary>
        /// Invoked with the skin now on a part by the update*Selector methods and the Next/Previous
        /// skin methods; each is null-checked first, so an unassigned callback is simply skipped.
        /// </summary>
        public Action<SkinItemView> SkinChangedChassi;
        public Action<SkinItemView> SkinChangedEngine;
        public Action<SkinItemView> SkinChangedWings;
        /// <summary>
        /// Last skin passed to SetCurrentSkin for each part, exposed read-only through the
        /// properties below.
        /// </summary>
        private SkinItemView currentChassiSkin;
        private SkinItemView currentEngineSkin;
        private SkinItemView currentWingSkin;

        public SkinItemView CurrentChassiSkin { get { return currentChassiSkin; } }
        public SkinItemView CurrentEngineSkin { get { return currentEngineSkin; } }
        public SkinItemView CurrentWingSkin { get { return currentWingSkin; } }

        /// <summary>
        /// Stores the skin for chassis, engine or wings only; any other slot type, such as a
        /// weapon, falls to the default case and is ignored.
        /// </summary>
        public void SetCurrentSkin(SkinItemView siv, GameStatusManagerModel.AirplaneSlotType part)
        {
            switch (part)
            {
                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    currentChassiSkin = siv;
                    break;
                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    currentEngineSkin = siv;
                    break;
                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    currentWingSkin = siv;
                    break;
                default: break;
            }
        }

        [Header("Stat References")]
        public GameObject WeaponPrimaryStats;
        /// <summary>
        /// Shown in place of the primary stats block when the weapon row is disabled, and hidden
        /// when the row is enabled.
        /// </summary>
        public GameObject WeaponPrimaryStatsSpacer;
        public GameObject WeaponAltStats;
        public GameObject WeaponAltStatsSpacer;

        private float enterStateTime;

        /// <summary>
        /// Order matters: PopulateLists must create the clusters before ActivateOwnedItems walks
        /// allClusters. Owned items must be active before ShiftAllToCurrent turns each row to the
        /// saved part, and PlaneRotator must be found before the skin methods look up part views
        /// under it. The state listener is added before the ReInput check, so OnDisable's
        /// unconditional removal stays balanced even when input binding is skipped.
        /// </summary>
        public void OnEnable()
        {
            enterStateTime = Time.time;

            GameModel.AddOnBeforeGameStateChange(onBeforeGameStateChanged);

            // Tut Button explicit only in freeplay
            TutorialLaunchButton.gameObject.SetActive(GameModeSettings.Current.ShowExplicitTutorialButton);

            // Refresh all the available planes
            PopulateLists();

            // Get Hangar Plane Object
            PlaneRotator = GameObject.Find("PlaneMount_Base").gameObject;

            // Make sure this player has this item in the inventory
            ActivateOwnedItems();

            // Adjust the icon position in the UI lists to match with the last setup
            SetLastSetup();

            // show it
            ShiftAllToCurrent();

            // Update RotationDirector with new Plane information
            UpdateSkinsEvent();

            // Refresh all the skin Lists
            updateSkinSelectors();

            // Update weapon slots
            updateWeaponSlots();

            // Stepping each part's skin forward and then back notifies that part's skin callback
            // twice; the last call carries the result of PreviousSkin.
            ChassiBackAndForth();
            EngineBackAndForth();
            WingBackAndForth();

            // Setup Player Inputs
            if (!ReInput.isReady)
            {
                // When Rewired is not ready, player stays null and no input delegates are bound,
                // so Rewired does not call the stick, d-pad or start handlers.
                return;
            }
            // The delegates run in Rewired's Update loop, and OnDisable removes them with the same
            // handler, loop type and action id.
            player = ReInput.players.GetPlayer(PlayerID);
            player.AddInputEventDelegate(OnLeftAxisX, UpdateLoopType.Update, HangarScrollHorizontalAction);
            player.AddInputEventDelegate(onStart, UpdateLoopType.Update, MenuStartAction);
            player.AddInputEventDelegate(OnDPadLeft, UpdateLoopType.Update, HangarDPadLeftAction);
            player.AddInputEventDelegate(OnDPadRight, UpdateLoopType.Update, HangarDPadRightAction);
        }

        // The plane's one saved skin, which each part takes again when the hangar opens.
        private SkinItemView savedSkin()
        {
            // Resolves GameStatusManager.CurrentSkin through the inventory and returns the
            // SkinItemView component on that item's prefab.
            return GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentSkin).prefab.GetComponent<SkinItemView>();
        }

        private void updateSkinSelectors()
        {
            // All three parts receive the same saved skin, in chassis, engine, wing order.
            updateChassisSelector();
            updateEngineSelector();
            updateWingSelector();
        }

        private void updateChassisSelector()
        {
            // Records the skin, applies it to the body view under PlaneRotator, then notifies the
            // chassis callback if one is set; the engine and wing selectors below follow the same
            // steps with their own views and callbacks.
            var skin = savedSkin();
            SetCurrentSkin(skin, GameStatusManagerModel.AirplaneSlotType.CHASSIS);
            SwitchChassiSkin(skin);
            if (SkinChangedChassi != null)
            {
                SkinChangedChassi(skin);
            }
        }

        private void updateEngineSelector()
        {
            var skin = savedSkin();
            SetCurrentSkin(skin, GameStatusManagerModel.AirplaneSlotType.ENGINE);
            SwitchEngineSkin(skin);
            if (SkinChangedEngine != null)
            {
                SkinChangedEngine(skin);
            }
        }

        private void updateWingSelector()
        {
            var skin = savedSkin();
            SetCurrentSkin(skin, GameStatusManagerModel.AirplaneSlotType.WINGS);
            SwitchWingSkin(skin);
            if (SkinChangedWings != null)
            {
                SkinChangedWings(skin);
            }
        }

        /// <summary>
        /// Mirrors OnEnable: the input delegates are removed only if a player was obtained, while
        /// the state listener is removed in every case.
        /// </summary>
        public void OnDisable()
        {
            if (player != null)
            {
                player.RemoveInputEventDelegate(OnLeftAxisX, UpdateLoopType.Update, HangarScrollHorizontalAction);
                player.RemoveInputEventDelegate(onStart, UpdateLoopType.Update, MenuStartAction);
                player.RemoveInputEventDelegate(OnDPadLeft, UpdateLoopType.Update, HangarDPadLeftAction);
                player.RemoveInputEventDelegate(OnDPadRight, UpdateLoopType.Update, HangarDPadRightAction);
            }
            GameModel.RemoveOnBeforeGameStateChange(onBeforeGameStateChanged);
        }

        private void onBeforeGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // Apprently ButtonApply was supposed to prepare the planeInventory for the case of starting a level.
            // However, this happens too late since the buttons war on the HangarScreen that is already disabled at that point.
            // Hence we call it before going out of the hangar - or before going into workshop
            if (e.Value != GameModel.State.LEVEL_RISE)
            {
                // Every transition except LEVEL_RISE applies the selection; the start buttons call
                // ButtonApply themselves before they switch to LEVEL_RISE.
                ButtonApply();
            }
        }

        private void onStart(InputActionEventData data)
        {
            // Reacts only on the frame the button goes down, so holding the start button starts
            // the level once.
            if (data.GetButtonDown())
            {
                ButtonStartLevel();
            }
        }

        // Set lists to the icon of the current plane
        private void SetLastSetup()
        {
            // Each LastSelected is resolved from the ID stored in GameStatusManager, so after
            // ButtonApply it reflects the plane just applied, and on enable it reflects the plane
            // saved earlier.
            chassisCluster.LastSelected = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentChassis);
            engineCluster.LastSelected = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentEngine);
            wingCluster.LastSelected = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentWings);
            weaponCluster.LastSelected = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentMainWeapon);
            alternateWeaponCluster.LastSelected = GameView.Instance.Inventory.GetItemByID(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
        }

        /// <summary>
        /// The clusters are built only on the first call and reused later, but all five are
        /// rearranged on every call. The main and alternate weapon rows both draw on the Weapon
        /// category, yet each gets its own icon instances because PopulateListOfType instantiates
        /// new icons for each list.
        /// </summary>
        public void PopulateLists()
        {
            // Create full icon lists for each plane part type
            if (chassisCluster == null)
            {
                List<KeyValuePair<RepositoryItem, RectTransform>> chassisItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>();
                PopulateListOfType(ItemModel.ItemCategory.AirshipBody, chassisItemList);
                chassisCluster = new HangarUICluster(chassisItemList, chassisLeft, chassisMiddle, chassisRight, chassisDescription, new RepositoryItem());
            }
            RearrangeIcons(chassisCluster);

            if (wingCluster == null)
            {
                List<KeyValuePair<RepositoryItem, RectTransform>> wingItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>();
                PopulateListOfType(ItemModel.ItemCategory.AirshipWings, wingItemList);
                wingCluster = new HangarUICluster(wingItemList, wingLeft, wingMiddle, wingRight, wingDescription, new RepositoryItem());
            }
            RearrangeIcons(wingCluster);

            if (weaponCluster == null)
            {
                List<KeyValuePair<RepositoryItem, RectTransform>> weaponItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>();
                PopulateListOfType(ItemModel.ItemCategory.Weapon, weaponItemList);
                weaponCluster = new HangarUICluster(weaponItemList, weaponLeft, weaponMiddle, weaponRight, weaponDescription, new RepositoryItem());
            }
            RearrangeIcons(weaponCluster);

            if (alternateWeaponCluster == null)
            {
                List<KeyValuePair<RepositoryItem, RectTransform>> abilityItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>();
                PopulateListOfType(ItemModel.ItemCategory.Weapon, abilityItemList);
                alternateWeaponCluster = new HangarUICluster(abilityItemList, alternateWeaponLeft, alternateWeaponMiddle, alternateWeaponRight, alternateWeaponDescription, new RepositoryItem());
            }
            RearrangeIcons(alternateWeaponCluster);

            if (engineCluster == null)
            {
                List<KeyValuePair<RepositoryItem, RectTransform>> engineItemList = new List<KeyValuePair<RepositoryItem, RectTransform>>();
                PopulateListOfType(ItemModel.ItemCategory.AirshipEngine, engineItemList);
                engineCluster = new HangarUICluster(engineItemList, engineLeft, engineMiddle, engineRight, engineDescription, new RepositoryItem());
            }
            RearrangeIcons(engineCluster);

            // Also bundle it for convenience access
            allClusters = new List<HangarUICluster> { chassisCluster, engineCluster, wingCluster, weaponCluster, alternateWeaponCluster }.ToArray();

            // Update RotationDirector with new Plane information
            UpdateSkinsEvent();

        }

        /// <summary>
        /// Appends to targetList one new icon for each repository item of the category, in
        /// repository order; icons start unparented at the origin, and RearrangeIcons places them
        /// later. An icon without an Image is still added; it just has no sprite, and an error is
        /// logged.
        /// </summary>
        private void PopulateListOfType(ItemModel.ItemCategory category, List<KeyValuePair<RepositoryItem, RectTransform>> targetList)
        {
            // Get all items of all types in this hangar
            InventoryList toCopy = GameView.Instance.Inventory.RetrieveAllRepositoryItems();
            // Get the specific type of body item
            toCopy = toCopy.FilterByCategory(category);

            // Load the respective icons of the plane part list
            for (int i = 0; i < toCopy.Count; i++)
            {
                RectTransform tempInstance = Instantiate(iconPrefab, Vector3.zero, Quaternion.identity);
                var image = tempInstance.GetComponent<Image>();
                if (image != null)
                {
                    image.sprite = toCopy[i].model.shopPrefab;
                }
                else
                {
                    Debug.LogError("HangarScreen can't get Image on ItemPrefab on: " + tempInstance, null);
                }

                // Naming the instance after the item ID makes each icon easy to pick out in the
                // scene hierarchy.
                tempInstance.name = toCopy[i].ID;

                targetList.Add(new KeyValuePair<RepositoryItem, RectTransform>(toCopy[i], tempInstance));
            }
        }

        // Check which plane parts are present in the inventory, to limit the visible parts to the unlocked parts
        private void ActivateOwnedItems()
        {
            // The owned items are the whole repository filtered by ownership for ItemType.Item;
            // each icon in every cluster's full ItemList is then matched by ID against them.
            InventoryList ownedItemsFromFile = GameView.Instance.Inventory.RetrieveAllRepositoryItems();
            ownedItemsFromFile = ownedItemsFromFile.FilterByOwned(ItemModel.ItemType.Item);

            int totalCheckItemsRemove = 0;

            // Check all lists of parts icons
            for (int h = 0; h < allClusters.Length; h++)
            {
                HangarUICluster cluster = allClusters[h];
                List<KeyValuePair<RepositoryItem, RectTransform>> checkItemList = cluster.ItemList;

                // Check each icon in this part
                for (int i = 0; i < checkItemList.Count; i++)
                {
                    KeyValuePair<RepositoryItem, RectTransform> checkObject =
                        checkItemList[i];
                    bool isAvailable = false;

                    // Check if this part is actually in the inventory
                    for (int j = 0; j < ownedItemsFromFile.Count; j++)
                    {
                        // A match against any owned entry marks the icon available; for n icons
                        // and m owned items this makes n times m ID comparisons per enable.
                        if (ownedItemsFromFile[j].ID == checkObject.Key.ID)
                        {
                            isAvailable = true;
                        }
                    }

                    // Move this icon into the correct  List and Remove it from other list
                    if (isAvailable && !cluster.ActiveItemList.Contains(checkObject))
                    {
                        // A newly owned icon is appended to the end of ActiveItemList, after
                        // whatever rotation the row already has, and the Contains checks keep
                        // repeated enables from adding duplicates.
                        cluster.ActiveItemList.Add(checkObject);
                    }
                    else if (!isAvailable && cluster.ActiveItemList.Contains(checkObject))
                    {
                        // Icons that are no longer owned leave the active list, so a row cycles
                        // only through owned parts.
                        cluster.ActiveItemList.Remove(checkObject);
                    }

                    // Finally, activate or deactivate the icon
                    checkObject.Value.gameObject.SetActive(isAvailable);

                    totalCheckItemsRemove++;
                }
            }
        }

        // Icons are relocated to their respective containers
        private void RearrangeIcons(HangarUICluster cluster)
        {
            // Going through the whole active list of this part
            for (int i = 0; i < cluster.ActiveItemList.Count; i++)
            {
                // Going to the appropriate containers
                if (i < Mathf.Floor(cluster.ActiveItemList.Count / 2))
                {
                    // Worked example: with 5 active items the midpoint is 5/2 = 2 (integer
                    // division, then Floor), so indices 0 and 1 go left, index 2 goes to the
                    // middle and becomes CurrentlySelected, and indices 3 and 4 go right. With 4
                    // items, 0 and 1 go left, 2 to the middle and 3 right. With no active items
                    // nothing moves and CurrentlySelected keeps its previous value.
                    SetParentContainer(cluster.ContainerLeft, cluster.ActiveItemList[i].Value);
                }
                else if (i == Mathf.Floor(cluster.ActiveItemList.Count / 2))
                {
                    SetParentContainer(cluster.ContainerMiddle, cluster.ActiveItemList[i].Value);
                    cluster.CurrentlySelected = cluster.ActiveItemList[i].Key;
                }
                else
                {
                    SetParentContainer(cluster.ContainerRight, cluster.ActiveItemList[i].Value);
                }
                // Moving each icon to last sibling in list order makes the order inside each
                // container follow ActiveItemList, even for icons that were already parented
                // there.
                cluster.ActiveItemList[i].Value.SetAsLastSibling();
            }
           // Update description text under each row of Icons
            UpdatePartDescription(cluster);
        }

        private void UpdatePartDescription(HangarUICluster cluster)
        {
            // Shows the middle item's model name through the localizer view, so CurrentlySelected
            // needs a model when this runs.
            cluster.PartDescription.Set(cluster.CurrentlySelected.model.name);
        }

        // Change the parent container, also set the scale back to 1 again if required
        private void SetParentContainer(Transform container, RectTransform icon)
        {
            // SetParent keeps world scale by default, which can leave an odd local scale under a
            // scaled container; resetting it to one afterwards keeps icons at prefab size. Icons
            // already in the target container are left untouched.
            if (icon.parent != container)
            {
                icon.SetParent(container);
                icon.localScale = Vector3.one;
            }
        }

        // Shift the icons in their appropriate lists
        private void ShiftList(HangarUICluster cluster, bool toTheRight)
        {
            // Rotates ActiveItemList by one and expects at least one active item. Example with
            // [A,B,C,D,E] and C in the middle: toTheRight gives [E,A,B,C,D], so B, the item just
            // left of the middle, becomes selected, while the other way gives [B,C,D,E,A] and
            // selects D. RearrangeIcons then reparents the icons and updates CurrentlySelected and
            // the description.
            if (toTheRight)
            {
                KeyValuePair<RepositoryItem, RectTransform> addToFront = cluster.ActiveItemList[cluster.ActiveItemList.Count - 1];
                cluster.ActiveItemList.RemoveAt(cluster.ActiveItemList.Count - 1);
                cluster.ActiveItemList.Insert(0, addToFront);
            }
            else
            {
                KeyValuePair<RepositoryItem, RectTransform> addToBack = cluster.ActiveItemList[0];
                cluster.ActiveItemList.RemoveAt(0);
                cluster.ActiveItemList.Add(addToBack);
            }

            // The exchange sound plays only when the audio singleton exists, and then it plays on
            // every call, including each repeated shift that ShiftToCurrent makes on enable.
            if (AudioUIButtons.Instance != null)
            {
                AudioUIButtons.Instance.PlayExchangeAirplanePartEvent();
            }
            // Rearrange the icons
            RearrangeIcons(cluster);
        }

        // Shift all lists to the last active plane configuration
        private void ShiftAllToCurrent()
        {
            // The targets are the IDs saved in GameStatusManager, so each row opens on the part
            // the plane already uses.
            ShiftToCurrent(chassisCluster, GameView.Instance.GameStatusManager.CurrentChassis);
            ShiftToCurrent(engineCluster, GameView.Instance.GameStatusManager.CurrentEngine);
            ShiftToCurrent(wingCluster, GameView.Instance.GameStatusManager.CurrentWings);
            ShiftToCurrent(weaponCluster, GameView.Instance.GameStatusManager.CurrentMainWeapon);
            ShiftToCurrent(alternateWeaponCluster, GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
        }

        // For specific part type lists, try to move current icons to target ID (stop if list is empty)
        private void ShiftToCurrent(HangarUICluster cluster, string targetID)
        {
            // First, align the list
            RearrangeIcons(cluster);

            // Then shift as many times as there are icons in the list
            for (int i = 0; i < cluster.ActiveItemList.Count; i++)
            {
                // If we're in the right place, step out
                if (cluster.CurrentlySelected.ID == targetID)
                {
                    return;
                }
                // At most Count shifts run: if the target ID is not among the active items, Count
                // right shifts turn the row fully back to its starting order. Example: for target
                // D in [A,B,C,D,E] with C selected, it takes four right shifts, selecting B, A, E
                // and then D.
                ShiftList(cluster, true);
            }
        }

        // Main Button Action Functions
        public void ButtonStartLevel()
        {
            // Sandbox loading is switched off first; tutorial loading is then chosen from the game
            // mode and the ingametutorial preference.
            GameModeSettings.Instance.DisableSandboxLevelLoading();
            if (GameModeSettings.Current.ShowInGameTutorial)
            {
                // The preference defaults to 0, so a player with no stored value gets the tutorial
                // level whenever the mode shows in-game tutorials; any positive value skips it.
                int showTutorial = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("ingametutorial", 0);
                if (showTutorial <= 0)
                {
                    GameModeSettings.Instance.EnableTutorialLevelLoading();
                }
                else
                {
                    GameModeSettings.Instance.DisableTutorialLevelLoading();
                }
            }
            else
            {
                GameModeSettings.Instance.DisableTutorialLevelLoading();
            }

            // Applies and saves the plane, shows only the primary weapon on the model and sets the
            // single-player style, then switches to LEVEL_RISE, for which onBeforeGameStateChanged
            // does not apply a second time.
            ButtonApply();
            enableFirstWeapon();
            GameView.Instance.Style.SetPlayerStyle(PlayerStyleEnum.SINGLEPLAYER_DEFAULT);
            GameView.Instance.SetGameState(GameModel.State.LEVEL_RISE);
        }

        /// <summary>
        /// With applyPlane false the current selection is neither applied nor saved and weapon
        /// visibility is left as it is; analytics are logged only on this start path, using the
        /// values in GameStatusManager.
        /// </summary>
        public void ButtonStartTutorial(bool applyPlane = true)
        {
            GameModeSettings.Instance.DisableSandboxLevelLoading();
            GameModeSettings.Instance.EnableTutorialLevelLoading();
            if (applyPlane)
            {
                ButtonApply();
                enableFirstWeapon();
            }
            logStart();
            GameView.Instance.Style.SetPlayerStyle(PlayerStyleEnum.SINGLEPLAYER_DEFAULT);
            GameView.Instance.SetGameState(GameModel.State.LEVEL_RISE);
        }

        public void ButtonStartSandbox()
        {
            // tutorial level loading is not to be used anymore unless explicit tut button is desired, just for backwards compatibility, but should reset explicit tutorial level loading
            GameModeSettings.Instance.EnableSandboxLevelLoading();
            GameModeSettings.Instance.DisableTutorialLevelLoading();
            ButtonApply();
            enableFirstWeapon();
            GameView.Instance.Style.SetPlayerStyle(PlayerStyleEnum.SINGLEPLAYER_DEFAULT);
            GameView.Instance.SetGameState(GameModel.State.LEVEL_RISE);
        }


        // Analytics
        private void logStart()
        {
            // Sends one event per slot with the saved part ID and -1 as the value; the weapon IDs
            // can be "NONE" when ButtonApply cleared those slots.
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.StartRunInteraction,
                AnalyticsCommon.EvAction.Chassis, GameView.Instance.GameStatusManager.CurrentChassis, -1);
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.StartRunInteraction,
                AnalyticsCommon.EvAction.Engine, GameView.Instance.GameStatusManager.CurrentEngine, -1);
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.StartRunInteraction,
                AnalyticsCommon.EvAction.Wings, GameView.Instance.GameStatusManager.CurrentWings, -1);
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.StartRunInteraction,
                AnalyticsCommon.EvAction.Weapon, GameView.Instance.GameStatusManager.CurrentMainWeapon, -1);
            AnalyticsCommon.GUAEventHit(AnalyticsCommon.EvCategory.StartRunInteraction,
                AnalyticsCommon.EvAction.AlternateWeapon, GameView.Instance.GameStatusManager.CurrentAlternateWeapon,
                -1);
        }

        /// <summary>
        /// ButtonApply runs here and again in onBeforeGameStateChanged, since WORKSHOP is not
        /// LEVEL_RISE; both runs write and save the same selection.
        /// </summary>
        public void ButtonStartWorkshop()
        {
            ButtonApply();
            GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
        }

        public void ButtonFocusLaunch()
        {
            // Moves the EventSystem's current selection to the launch button.
            EventSystem.current.SetSelectedGameObject(launchButton);
        }

        // Top Right Button Focus on GUI
        public void ButtonFocus(Selectable selectable)
        {
            EventSystem.current.SetSelectedGameObject(selectable.gameObject);
        }

        // Start Again
        public void ButtonApply()
        {
            // Every part takes the skin chosen last, so a part that is made anew does not bring back its own.
            updateSkinSelectors();

            // Set the game state and then the current plane before going into the scene

            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.CHASSIS,
                chassisCluster.CurrentlySelected.ID);
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ENGINE,
                engineCluster.CurrentlySelected.ID);
            GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.WINGS,
                wingCluster.CurrentlySelected.ID);

            // The wing decides how many weapon slots are stored. NOWEAPON clears both to "NONE",
            // TWO_WEAPONS stores both rows, and ONE_WEAPON or any other mount type stores only the
            // main weapon and clears the alternate. Example: a two-weapon wing with rows on X and
            // Y stores X as main and Y as alternate, while with a one-weapon wing it stores X and
            // NONE.
            switch (GetWeaponMountType(CurrentWingID))
            {
                case WingItemModel.WeaponMountTypeEnum.NOWEAPON:
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON,
                        "NONE");
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON,
                        "NONE");
                    break;                

                case WingItemModel.WeaponMountTypeEnum.ONE_WEAPON:
                default:
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON,
                        weaponCluster.CurrentlySelected.ID);
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON,
                        "NONE");
                    break;

                case WingItemModel.WeaponMountTypeEnum.TWO_WEAPONS:
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON,
                        weaponCluster.CurrentlySelected.ID);
                    GameView.Instance.GameStatusManager.SetPlanePart(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON,
                        alternateWeaponCluster.CurrentlySelected.ID);
                    break;
            }



            // Apply cluster to airplane: housekeeping (current plane config) and apply inventory to custom manager (MVC view) 
            // is in the game manager state listener!

            // Save plane setup to lastSetup
            SetLastSetup();

            // Save the plane construction
            SaveSystem.SingletonSaveSystem.Instance.SaveAll();
        }

        /// <summary>
        /// UI selection hook; passing false clears selectedButton to NONE, which stops stick and
        /// d-pad shifting until a row is selected again.
        /// </summary>
        public void EventChassisSelected(bool isSelecting)
        {
            SetButton(GameStatusManagerModel.AirplaneSlotType.CHASSIS, isSelecting);
        }

        public void EventEngineSelected(bool isSelecting)
        {
            SetButton(GameStatusManagerModel.AirplaneSlotType.ENGINE, isSelecting);
        }

        public void EventWingSelected(bool isSelecting)
        {
            SetButton(GameStatusManagerModel.AirplaneSlotType.WINGS, isSelecting);
        }

        // Enable or disable weapon GUI depending on weapon type
        private void updateWeaponSlots()
        {
            // Mirrors the mount-type switch in ButtonApply for the UI. Disabled rows fade to alpha
            // 0.25 and their buttons become non-interactable, and weapons the wing cannot carry
            // are removed from the 3D model through PlaneCustomizationManager.
            switch (GetWeaponMountType(CurrentWingID))
            {
                case WingItemModel.WeaponMountTypeEnum.NOWEAPON:
                    setPrimaryWeaponsGUI(false);
                    setAlternateWeaponsGUI(false);
                    PlaneCustomizationManager.Instance.RemoveWeapon();
                    PlaneCustomizationManager.Instance.RemoveAlternateWeapon();
                    break;
                case WingItemModel.WeaponMountTypeEnum.ONE_WEAPON:
                default:
                    setPrimaryWeaponsGUI(true);
                    setAlternateWeaponsGUI(false);
                    PlaneCustomizationManager.Instance.RemoveAlternateWeapon();
                    break;
                case WingItemModel.WeaponMountTypeEnum.TWO_WEAPONS:
                    setPrimaryWeaponsGUI(true);
                    setAlternateWeaponsGUI(true);
                    break;
            }
        }

        private WingItemModel.WeaponMountTypeEnum GetWeaponMountType(string wingItemID)
        {
            // Finds the wing prefab whose WingItemView model ID equals the given ID; a null view
            // falls back to NOWEAPON.
            WingItemView wv = ItemManagerView.Instance.Model.wingPrefabs.ToList().Find(c => c.GetComponent<WingItemView>().Model.ID.Equals(wingItemID)).GetComponent<WingItemView>();

            if (wv != null)
            {
                return wv.Model.WeaponMountType;
            }

            return WingItemModel.WeaponMountTypeEnum.NOWEAPON;
        }

        /// <summary>
        /// Each CurrentWeapon pair holds two objects that are toggled together; this shows the
        /// primary pair and hides the alternate pair, so only the main weapon is visible. A pair
        /// with a null Key is skipped.
        /// </summary>
        private void enableFirstWeapon()
        {
            // Set scene to visible
            if (PlaneCustomizationManager.Instance.CurrentWeapon.Key != null)
            {
                PlaneCustomizationManager.Instance.CurrentWeapon.Key.gameObject.SetActive(true);
                PlaneCustomizationManager.Instance.CurrentWeapon.Value.gameObject.SetActive(true);
            }
            if (PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Key != null)
            {
                PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Key.gameObject.SetActive(false);
                PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Showing the primary weapon before SetButton makes the model display the weapon of the
        /// row being edited; EventAlternateWeaponSelected does the reverse.
        /// </summary>
        public void EventWeaponSelected(bool isSelecting)
        {
            enableFirstWeapon();

            SetButton(GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON, isSelecting);
        }

        public void EventAlternateWeaponSelected(bool isSelecting)
        {
            if (PlaneCustomizationManager.Instance.CurrentWeapon.Key != null)
            {
                PlaneCustomizationManager.Instance.CurrentWeapon.Key.gameObject.SetActive(false);
                PlaneCustomizationManager.Instance.CurrentWeapon.Value.gameObject.SetActive(false);
            }

            if (PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Key != null)
            {
                PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Key.gameObject.SetActive(true);
                PlaneCustomizationManager.Instance.CurrentAlternateWeapon.Value.gameObject.SetActive(true);
            }

            SetButton(GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON, isSelecting);
        }

        // X-Axis Player controls
        public void OnLeftAxisX(InputActionEventData data)
        {
            // The stick must pass half deflection in either direction while a row is selected; the
            // time gate then allows one shift per inputInterval. Example: with inputInterval 0.2
            // and a shift at 10.0 s, the next held-stick shift comes on the first event after 10.2
            // s.
            float val = data.GetAxis();

            if ((val < -.5f && selectedButton != GameStatusManagerModel.AirplaneSlotType.NONE)
                || (val > .5f && selectedButton != GameStatusManagerModel.AirplaneSlotType.NONE))
            {
                if (Time.time > lastInput + inputInterval)
                {
                    lastInput = Time.time;

                    switch (selectedButton)
                    {
                        case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                            // A positive axis calls the Left methods, which rotate with toTheRight
                            // false and select the item to the right of the middle; a negative
                            // axis does the opposite.
                            if (val > 0)
                            {
                                ShiftChassiLeft();
                            }
                            else
                            {
                                ShiftChassiRight();
                            }
                            break;
                        case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                            if (val > 0)
                            {
                                ShiftEngineLeft();
                            }
                            else
                            {
                                ShiftEngineRight();
                            }
                            break;
                        case GameStatusManagerModel.AirplaneSlotType.WINGS:
                            if (val > 0)
                            {
                                ShiftWingsLeft();
                            }
                            else
                            {
                                ShiftWingsRight();
                            }
                            break;
                        case GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON:
                            if (val > 0)
                            {
                                ShiftPrimaryWeaponLeft();
                            }
                            else
                            {
                                ShiftPrimaryWeaponRight();
                            }
                            break;
                        case GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON:
                            if (val > 0)
                            {
                                ShiftAlternateWeaponLeft();
                            }
                            else
                            {
                                ShiftAlternateWeaponRight();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        public void OnDPadLeft(InputActionEventData data)
        {
            // Reacts to button-down only and has no time gate, so each press shifts once. The left
            // pad calls the Right methods, whose right rotation brings the item from the left
            // container into the middle.
            if (data.GetButtonDown())
            {
                switch (selectedButton)
                {
                    case GameStatusManagerModel.AirplaneSlotType.CHASSIS:

                        ShiftChassiRight();
                        break;

                    case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                        ShiftEngineRight();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.WINGS:
                        ShiftWingsRight();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON:
                        ShiftPrimaryWeaponRight();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON:
                        ShiftAlternateWeaponRight();

                        break;

                    default:
                        break;
                }
            }
        }

        public void OnDPadRight(InputActionEventData data)
        {
            // The right pad calls the Left methods, which bring the item from the right container
            // into the middle; when selectedButton is NONE nothing happens.
            if (data.GetButtonDown())
            {
                switch (selectedButton)
                {
                    case GameStatusManagerModel.AirplaneSlotType.CHASSIS:

                        ShiftChassiLeft();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                        ShiftEngineLeft();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.WINGS:
                        ShiftWingsLeft();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON:
                        ShiftPrimaryWeaponLeft();

                        break;

                    case GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON:
                        ShiftAlternateWeaponLeft();

                        break;

                    default:
                        break;
                }
            }
        }

        // Dealing with the skins
        public void NextChassisSkin()
        {
            // Steps the body view under PlaneRotator to its next skin and passes the returned skin
            // to the chassis callback; this method does not itself call SetCurrentSkin.
            SkinItemView siv = PlaneRotator.GetComponentInChildren<BodyItemView>().NextSkin();
            if (SkinChangedChassi != null)
            {
                SkinChangedChassi(siv);
            }
        }

        public void NextEngineSkin()
        {
            SkinItemView siv = PlaneRotator.GetComponentInChildren<EngineItemView>().NextSkin();
            if (SkinChangedEngine != null)
            {
                SkinChangedEngine(siv);
            }
        }

        public void NextWingsSkin()
        {
            SkinItemView siv = PlaneRotator.GetComponentInChildren<WingItemView>().NextSkin();
            if (SkinChangedWings != null)
            {
                SkinChangedWings(siv);
            }
        }

        public void PreviousChassisSkin()
        {
            // Works like the Next methods above but steps the skin backwards.
            SkinItemView siv = PlaneRotator.GetComponentInChildren<BodyItemView>().PreviousSkin();
            if (SkinChangedChassi != null)
            {
                SkinChangedChassi(siv);
            }
        }

        public void PreviousEngineSkin()
        {
            SkinItemView siv = PlaneRotator.GetComponentInChildren<EngineItemView>().PreviousSkin();
            if (SkinChangedEngine != null)
            {
                SkinChangedEngine(siv);
            }
        }

        public void PreviousWingsSkin()
        {
            SkinItemView siv = PlaneRotator.GetComponentInChildren<WingItemView>().PreviousSkin();
            if (SkinChangedWings != null)
            {
                SkinChangedWings(siv);
            }

        }

        /// <summary>
        /// Steps forward and then back, which leaves the chassis callback last called with the
        /// result of PreviousSkin; OnEnable runs these after the saved skin has been applied.
        /// </summary>
        public void ChassiBackAndForth()
        {
            NextChassisSkin();
            PreviousChassisSkin();
        }

        public void WingBackAndForth()
        {
            NextWingsSkin();
            PreviousWingsSkin();

        }
        public void EngineBackAndForth()
        {
            NextEngineSkin();
            PreviousEngineSkin();
        }

        public void OnSwitchSkinNext(InputActionEventData data)
        {
        }

        /// <summary>
        /// Records the skin and applies it to the body view; unlike the Next/Previous methods it
        /// does not notify SkinChangedChassi.
        /// </summary>
        public void SwitchChassiSkin(SkinItemView siv)
        {
            SetCurrentSkin(siv, GameStatusManagerModel.AirplaneSlotType.CHASSIS);
            PlaneRotator.GetComponentInChildren<BodyItemView>().ApplySkin(siv);
        }

        public void SwitchEngineSkin(SkinItemView siv)
        {
            SetCurrentSkin(siv, GameStatusManagerModel.AirplaneSlotType.ENGINE);
            PlaneRotator.GetComponentInChildren<EngineItemView>().ApplySkin(siv);
        }

        public void SwitchWingSkin(SkinItemView siv)
        {
            SetCurrentSkin(siv, GameStatusManagerModel.AirplaneSlotType.WINGS);
            PlaneRotator.GetComponentInChildren<WingItemView>().ApplySkin(siv);
        }

        /// <summary>
        /// Takes the part ID for the selected row from its cluster, or from GameStatusManager when
        /// the cluster or its selection is null, then finds the matching prefab and returns its
        /// OwnedSkins. Weapon rows and NONE get an empty array.
        /// </summary>
        public SkinItemView[] GetOwnedSkins()
        {
            string itemID = string.Empty;
            switch (selectedButton)
            {
                // Skin Stuffs
                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    if (engineCluster == null || engineCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentEngine;
                    }
                    else
                    {
                        itemID = engineCluster.CurrentlySelected.model.ID;
                    }
                    EngineItemView ev = ItemManagerView.Instance.Model.enginePrefabs.ToList().Find(
                        c => c.GetComponent<EngineItemView>().Model.ID.Equals(itemID)).GetComponent<EngineItemView>();
                    return ev.OwnedSkins;

                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    if (wingCluster == null || wingCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentWings;
                    }
                    else
                    {
                        itemID = wingCluster.CurrentlySelected.model.ID;
                    }
                    WingItemView wv = ItemManagerView.Instance.Model.wingPrefabs.ToList().Find(
                        c => c.GetComponent<WingItemView>().Model.ID.Equals(itemID)).GetComponent<WingItemView>();
                    return wv.OwnedSkins;

                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    if (chassisCluster == null || chassisCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentChassis;
                    }
                    else
                    {
                        itemID = chassisCluster.CurrentlySelected.model.ID;
                    }
                    BodyItemView bv = ItemManagerView.Instance.Model.chassisPrefabs.ToList().Find(
                        c => c.GetComponent<BodyItemView>().Model.ID.Equals(itemID)).GetComponent<BodyItemView>();
                    return bv.OwnedSkins;

                default:
                    return new SkinItemView[0];
            }
        }

        /// <summary>
        /// Performs the same lookup as the overload without parameters, but for the given part
        /// instead of selectedButton.
        /// </summary>
        public SkinItemView[] GetOwnedSkins(GameStatusManagerModel.AirplaneSlotType part)
        {
            string itemID = string.Empty;
            switch (part)
            {
                // Skin Stuffs
                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    if (engineCluster == null || engineCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentEngine;
                    }
                    else
                    {
                        itemID = engineCluster.CurrentlySelected.model.ID;
                    }
                    EngineItemView ev = ItemManagerView.Instance.Model.enginePrefabs.ToList().Find(
                        c => c.GetComponent<EngineItemView>().Model.ID.Equals(itemID)).GetComponent<EngineItemView>();
                    return ev.OwnedSkins;

                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    if (wingCluster == null || wingCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentWings;
                    }
                    else
                    {
                        itemID = wingCluster.CurrentlySelected.model.ID;
                    }
                    WingItemView wv = ItemManagerView.Instance.Model.wingPrefabs.ToList().Find(
                        c => c.GetComponent<WingItemView>().Model.ID.Equals(itemID)).GetComponent<WingItemView>();
                    return wv.OwnedSkins;

                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    if (chassisCluster == null || chassisCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentChassis;
                    }
                    else
                    {
                        itemID = chassisCluster.CurrentlySelected.model.ID;
                    }
                    BodyItemView bv = ItemManagerView.Instance.Model.chassisPrefabs.ToList().Find(
                        c => c.GetComponent<BodyItemView>().Model.ID.Equals(itemID)).GetComponent<BodyItemView>();
                    return bv.OwnedSkins;

                default:
                    return new SkinItemView[0];
            }
        }

        /// <summary>
        /// Returns the current skin of the selected part's prefab view; for any other row,
        /// including NONE and the weapons, it returns the skin prefab whose ID matches the saved
        /// CurrentSkin.
        /// </summary>
        public SkinItemView GetCurrentSelected()
        {
            string itemID = string.Empty;
            switch (selectedButton)
            {
                // Skin Stuffs
                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    if (engineCluster == null || engineCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentEngine;
                    }
                    else
                    {
                        itemID = engineCluster.CurrentlySelected.model.ID;
                    }
                    EngineItemView ev = ItemManagerView.Instance.Model.enginePrefabs.ToList().Find(
                        c => c.GetComponent<EngineItemView>().Model.ID.Equals(itemID)).GetComponent<EngineItemView>();
                    return ev.CurrentSkin;

                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    if (wingCluster == null || wingCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentWings;
                    }
                    else
                    {
                        itemID = wingCluster.CurrentlySelected.model.ID;
                    }
                    WingItemView wv = ItemManagerView.Instance.Model.wingPrefabs.ToList().Find(
                        c => c.GetComponent<WingItemView>().Model.ID.Equals(itemID)).GetComponent<WingItemView>();
                    return wv.CurrentSkin;

                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    if (chassisCluster == null || chassisCluster.CurrentlySelected == null)
                    {
                        itemID = GameView.Instance.GameStatusManager.CurrentChassis;
                    }
                    else
                    {
                        itemID = chassisCluster.CurrentlySelected.model.ID;
                    }
                    BodyItemView bv = ItemManagerView.Instance.Model.chassisPrefabs.ToList().Find(
                        c => c.GetComponent<BodyItemView>().Model.ID.Equals(itemID)).GetComponent<BodyItemView>();
                    return bv.CurrentSkin;

                default:
                    itemID = GameView.Instance.GameStatusManager.CurrentSkin;
                    SkinItemView siv = ItemManagerView.Instance.Model.skinPrefabs.ToList().Find(
                        c => c.GetComponent<SkinItemView>().Model.ID.Equals(itemID)).GetComponent<SkinItemView>();
                    return siv;
            }
        }

        // Tilt the plane
        public void OnRightAxisX(InputActionEventData data)
        {
            // Any nonzero axis turns the plane. Example: axis 0.5 with speed 5 rotates 2.5 degrees
            // about the vertical through PlaneRotator's own position, so the plane spins in place;
            // negative values turn it the other way.
            float val = data.GetAxis();
            if (Mathf.Abs(val) > 0)
            {
                rotatePlane(val * PlaneRotationSpeed);
            }
        }

        // Hide and show GUI of weapons
        private void setPrimaryWeaponsGUI(bool guiVisible)
        {
            // A hidden row stays in place but fades to 0.25 alpha, and its stats block is swapped
            // for its spacer.
            PrimaryWeaponButton.interactable = guiVisible;

            var alpha = guiVisible ? 1f : 0.25f;

            setChildGraphicsAlpha(weaponLeft, alpha);
            setChildGraphicsAlpha(weaponMiddle, alpha);
            setChildGraphicsAlpha(weaponRight, alpha);

            WeaponPrimaryStats.SetActive(guiVisible);
            WeaponPrimaryStatsSpacer.SetActive(!guiVisible);
        }

        private void setAlternateWeaponsGUI(bool guiVisible)
        {
            AlternateWeaponButton.interactable = guiVisible;

            var alpha = guiVisible ? 1f : 0.25f;

            setChildGraphicsAlpha(alternateWeaponLeft, alpha);
            setChildGraphicsAlpha(alternateWeaponMiddle, alpha);
            setChildGraphicsAlpha(alternateWeaponRight, alpha);

            WeaponAltStats.SetActive(guiVisible);
            WeaponAltStatsSpacer.SetActive(!guiVisible);
        }

        private void setChildGraphicsAlpha(Transform container, float newAlpha)
        {
            // GetComponentsInChildren without includeInactive skips inactive objects, so icons of
            // unowned parts keep their alpha, though an Image on the container itself is included.
            // Only the alpha channel changes; the color stays.
            var uiImages = container.GetComponentsInChildren<UnityEngine.UI.Image>();

            foreach (UnityEngine.UI.Image img in uiImages)
            {
                var col = img.color;
                col.a = newAlpha;
                img.color = col;
            }
        }

        private void rotatePlane(float dir)
        {
            PlaneRotator.transform.RotateAround(PlaneRotator.transform.position, Vector3.up, dir);
        }

        // For Shopping mode
        public void ShiftChassiRight() // Here we actually go to LEFT side of 3D Skin
        {
            // SetButton, reached through the Event call, raises OnNewSelection before the shift,
            // and PrepareToShift raises it again afterwards with the new part.
            EventChassisSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.CHASSIS;
            PrepareToShift(true, selectedButton);
        }

        // For Shopping mode
        public void ShiftChassiLeft() // Here we actually go to RIGHT side of 3D Skin
        {
            EventChassisSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.CHASSIS;
            PrepareToShift(false, selectedButton);
        }

        public void ShiftEngineRight()
        {
            EventEngineSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.ENGINE;
            PrepareToShift(true, selectedButton);
        }

        public void ShiftEngineLeft()
        {
            EventEngineSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.ENGINE;
            PrepareToShift(false, selectedButton);
        }

        public void ShiftWingsRight()
        {
            EventWingSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.WINGS;
            PrepareToShift(true, selectedButton);
        }

        public void ShiftWingsLeft()
        {
            EventWingSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.WINGS;
            PrepareToShift(false, selectedButton);
        }

        public void ShiftPrimaryWeaponRight()
        {
            // For the weapon rows the Event call also switches which weapon the model shows.
            EventWeaponSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON;
            PrepareToShift(true, selectedButton);
        }

        public void ShiftPrimaryWeaponLeft()
        {
            EventWeaponSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON;
            PrepareToShift(false, selectedButton);
        }

        public void ShiftAlternateWeaponRight()
        {
            EventAlternateWeaponSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON;
            PrepareToShift(true, selectedButton);
        }

        public void ShiftAlternateWeaponLeft()
        {
            EventAlternateWeaponSelected(true);
            selectedButton = GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON;
            PrepareToShift(false, selectedButton);
        }

        // Should have be part of the hangar UI. Instigates the actions that needs to take place for each button
        private void PrepareToShift(bool toTheRight, GameStatusManagerModel.AirplaneSlotType airplanePart)
        {
            // Shifting the lists/icons
            switch (airplanePart)
            {
                // After the row shift, the new selection is broadcast, the saved skin is reapplied
                // to chassis, engine and wings, and the weapon rows are updated for what may be a
                // new wing. A slot type without a cluster shifts nothing but still runs these
                // updates.
                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    ShiftList(chassisCluster, toTheRight);
                    break;

                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    ShiftList(engineCluster, toTheRight);
                    break;

                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    ShiftList(wingCluster, toTheRight);
                    break;

                case GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON:
                    ShiftList(weaponCluster, toTheRight);
                    break;

                case GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON:
                    ShiftList(alternateWeaponCluster, toTheRight);
                    break;

                default:
                    break;
            }

            // Update RotationDirector with new Plane information
            UpdateSkinsEvent();

            // The newly mounted parts take the plane's saved skin.
            updateSkinSelectors();

            // Update weapon slots
            updateWeaponSlots();
        }

        // Sending the newly selected plane parts to the rotation director
        public void UpdateSkinsEvent()
        {
            // Reads all five clusters, so it must not run before PopulateLists has created them.
            PlaneConstelation airplaneConstallation = default(PlaneConstelation);
            airplaneConstallation.ChassisID = chassisCluster.CurrentlySelected.ID;
            airplaneConstallation.WingID = wingCluster.CurrentlySelected.ID;
            airplaneConstallation.EngineID = engineCluster.CurrentlySelected.ID;
            airplaneConstallation.WeaponID = weaponCluster.CurrentlySelected.ID;
            airplaneConstallation.AlternateWeaponID = alternateWeaponCluster.CurrentlySelected.ID;
            if (OnNewSelection != null)
            {
                OnNewSelection(this, new EventArgs<PlaneConstelation>(airplaneConstallation));
            }
        }

        // Sets the button and the appropriately currently active button to color change effect in the HUD
        private void SetButton(GameStatusManagerModel.AirplaneSlotType type, bool isSelecting)
        {
            // Selecting also broadcasts the current plane; deselecting only clears selectedButton
            // and raises no event.
            if (isSelecting)
            {
                selectedButton = type;
                UpdateSkinsEvent();
            }
            else
            {
                selectedButton = GameStatusManagerModel.AirplaneSlotType.NONE;
            }
        }

        // Use if we don't like our new selection and want to revert to the last airplane construction
        public void ButtonRevert()
        {
        }
    }
}
