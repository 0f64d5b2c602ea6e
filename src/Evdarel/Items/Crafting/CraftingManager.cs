/*
 * Runs the crafting screen: a five-slot workbench filled from per-material lists of resource
 * buttons, a paid and timed craft that matches the bench against every recipe, an ideas strip that
 * suggests craftable sub-parts of unowned airplane parts, and an inventions gallery for selling
 * items and reloading recipes. Rewired delegates registered in OnEnable route controller actions
 * to tab changes, placing, removing, crafting and panel switches. EventTrigger callbacks on the
 * spawned buttons record which resource is current. craftingSlots and currentSlot hold the bench
 * as a stack that fills and empties from the end, and each button's count labels hold how many
 * units are still free to place. Initalize rebuilds every list from the inventory after it settles
 * the tutorial state and the exclusions, and it runs again after each successful craft; until the
 * tutorial is done, placement is limited to the starting weapon's recipe and removal is blocked.
 */
namespace Evdarel.Items.Crafting
{
    using Rewired;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using Evdarel;
    using Evdarel.Localization;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.EventSystems;
    using UnityEngine.UI;

    /// <summary>
    /// A MonoBehaviour that expects an AudioSource on its own GameObject and a UICanvas among its
    /// parents. The Inspector must link five Workbench_Slots images. ResourceButtonsContainer must
    /// hold one tab button per material group, in enum order. The prefabs' child order must match
    /// the GetChild indices used throughout this class.
    /// </summary>
    public class CraftingManager : MonoBehaviour
    {
        /// <summary>
        /// Rewired player fetched by PlayerID in OnEnable. OnDisable unregisters the delegates from
        /// this same object, so it must not be replaced while the component is enabled.
        /// </summary>
        private Player player;
        private int PlayerID;
        /// <summary>
        /// Cached from EventSystem.current in OnEnable. Selection changes check its enabled flag
        /// because tryToCraft turns the current event system off for the whole craft and onAnyInput
        /// turns it back on.
        /// </summary>
        private EventSystem currentEventSystem;

        /// <summary>
        /// Fees per filled bench slot, one per material group. getCraftingPrice picks one fee per
        /// slot, and the base scrap fee doubles as the fallback for any group without its own case,
        /// such as airplane parts.
        /// </summary>
        [SerializeField]
        private int craftingPriceBaseScrap = 15;

        [SerializeField]
        private int craftingPriceMetalworks = 15;

        [SerializeField]
        private int craftingPriceMechanism = 15;

        [SerializeField]
        private int craftingPricePirotechnique = 15;

        [SerializeField]
        private int craftingPriceAmmo = 15;

        [SerializeField]
        private int craftingPriceAdvancedParts = 15;

        /// <summary>
        /// Bounds in seconds for the random craft duration shown on the progress bar. The matching
        /// recipe is chosen before the wait, and the inventory changes only after it.
        /// </summary>
        [SerializeField]
        private float minCraftTime = 1;

        [SerializeField]
        private float maxCraftTime = 2;

        /// <summary>
        /// Cap on idea buttons. The idea builder stops collecting once it holds this many distinct
        /// entries, and spawnIdeas stops spawning after this many.
        /// </summary>
        [SerializeField]
        private int maxIdeas = 6;

        /// <summary>
        /// Seconds the Reset action must be held during the tutorial before the tutorial is
        /// skipped; onCraftAgain compares the accumulated frame time against it.
        /// </summary>
        [SerializeField]
        private float TimeToSkip = 1.5f;

        /// <summary>
        /// hideNotInventedItems hides non-scrap resources that are not invented, and
        /// hideNotOwnedItem hides any resource with none owned. A hidden resource gets no button
        /// and no resourceItems entry, so later lookups by its id find nothing.
        /// </summary>
        [SerializeField]
        private bool hideNotInventedItems;

        [SerializeField]
        private bool hideNotOwnedItem;

        [SerializeField]
        private Color ideaNotFilledColor;

        [SerializeField]
        private float lightUpDuration;
        [SerializeField]
        private float lightUpDelay;
        [SerializeField]
        private AnimationCurve lightUpEasing;

        [Header("Main Panel Links")]
        public RectTransform CraftingPanel;
        public RectTransform InventionsPanel;
        public RectTransform BackButton;
        public RectTransform CraftAgainButton;
        public RectTransform AddButton;
        /// <summary>
        /// Hold-to-skip indicator, shown only while the tutorial is unfinished. SkipperFill shows
        /// skipTime as a 0 to 1 fraction of TimeToSkip.
        /// </summary>
        public RectTransform Skipper;
        public Image SkipperFill;
        float skipTime;

        public Image CraftingSuccessIcon;
        public RectTransform CraftingSuccessPanel;
        public RectTransform CraftingFailPanel;
        public RectTransform EmptyPanel;


        [Header("Ideas & Inventions UI Links")]
        public RectTransform IdeasContainer;
        public RectTransform InventionsContainer_Weapons_Top;
        public RectTransform InventionsContainer_Weapons_Middle;
        public RectTransform InventionsContainer_Weapons_Bottom;
        public RectTransform InventionsContainer_Airplaneparts;
        public GameObject IdeaButtonPrefab;
        public GameObject InventionButtonPrefab;

        /// <summary>
        /// Inclusive index limits for the invention rows. With the defaults, indices 0 to 8 go to
        /// the top row, 9 to 16 to the middle row, and 17 onward to the bottom row.
        /// </summary>
        public int WeaponsTopMaxIndex = 8;
        public int WeaponsMiddleMaxIndex = 16;
        public DescriptionPanel DescriptionTop;
        public DescriptionPanel DescriptionBottom;
        /// <summary>
        /// Crafted item whose description is open. onSubmit sells it and onCraft loads its recipe;
        /// GoToCrafting and HideDescription clear it.
        /// </summary>
        CraftedCraftable currentDetailItem;

        [Header("Workbench UI Links")]
        public Image[] Workbench_Slots;
        public RectTransform CraftingInteractionConsole;
        public RectTransform RemoveInteractionConsole;
        /// <summary>
        /// Number of filled bench slots, from 0 to 5. Slot currentSlot - 1 holds the most recently
        /// placed item, and Workbench_Slots[currentSlot] is the next free image.
        /// </summary>
        int currentSlot;
        public Sprite EmptySlotSprite;
        public Sprite EmptyResultSprite;
        public RectTransform CraftingInfo;
        public Image CraftingProgress;

        /// <summary>
        /// Shows the summed fee of the current bench; it is refreshed after each placement and each
        /// removal.
        /// </summary>
        public Text CraftPriceInfo;
        public Text CurrentMoney;

        [Header("Resources UI Links")]
        public RectTransform ResourceButtonsContainer;
        public RectTransform ResourcesContainer_Scrap;
        public RectTransform ResourcesContainer_Metalworks;
        public RectTransform ResourcesContainer_Pyrotechnics;
        public RectTransform ResourcesContainer_AmmoCases;
        public RectTransform ResourcesContainer_Mechanisms;
        public RectTransform ResourcesContainer_AdvancedParts;
        public GameObject ResourceItemPrefab;

        [Header("Resource ColorMappings")]
        [SerializeField]
        private Color ScrapColor;
        [SerializeField]
        private Color MetalworksColor;
        [SerializeField]
        private Color PyrotechniquesColor;
        [SerializeField]
        private Color AmmoCasesColor;
        [SerializeField]
        private Color MechanismsColor;
        [SerializeField]
        private Color AdvancedPartsColor;
        [SerializeField]
        private Sprite IdeaSuccessIcon;
        [SerializeField]
        private Sprite IdeaWrongIcon;


        [Header("Resource IdeaMapping")]
        [SerializeField]
        private Sprite MetalworksSprite;
        [SerializeField]
        private Sprite PyrotechniquesSprite;
        [SerializeField]
        private Sprite AmmoCasesSprite;
        [SerializeField]
        private Sprite MechanismsSprite;
        [SerializeField]
        private Sprite AdvancedPartsSprite;
        [SerializeField]
        private Sprite AirplanePartsSprite;

        [Header("Crafting Data")]
        [SerializeField]
        private List<string> excludedItemIDs;
        /// <summary>
        /// Bench contents by slot. Awake replaces any serialized array with five empty entries.
        /// Filled entries stay contiguous from index 0 because both placement and removal go
        /// through currentSlot.
        /// </summary>
        [SerializeField]
        private BaseCraftable[] craftingSlots;
        
        public BaseCraftable[] CraftingSlots => craftingSlots;

        /// <summary>
        /// Every raw material and craftable item the screen knows about. It is the source for
        /// resource buttons, recipe matching, ideas and inventions. Entries that are
        /// CraftedCraftable carry a Receipe of ingredients.
        /// </summary>
        [SerializeField]
        private List<BaseCraftable> allResources;

        public List<BaseCraftable> AllResources => allResources;
        /// <summary>
        /// First interactable button of the shown tab, or the canvas's first button when
        /// GoToCrafting finds none among the scrap resources. ActivateResourceTab moves the
        /// selection here.
        /// </summary>
        private Selectable firstActiveResource;


        private AudioSource myAudioSource;

        [Header("Audio FX")]
        [SerializeField]
        private AudioClip CashFlow;
        [SerializeField]
        private AudioClip PlaceInSlot;
        [SerializeField]
        private AudioClip RemoveFromSlot;
        [SerializeField]
        private AudioClip Craft;
        [SerializeField]
        private AudioClip Craft_Success;
        [SerializeField]
        private AudioClip Craft_Fail;
        [SerializeField]
        private AudioClip Hint_Correct;
        [SerializeField]
        private AudioClip Hint_Wrong;
        [SerializeField]
        private AudioClip Hint_Empty;

        /// <summary>
        /// Bench action flags, kept by getFreeSlot and removeItemFormSlot. Crafting needs at least
        /// two filled slots; removing and resetting need at least one.
        /// </summary>
        bool readyToCraft;
        bool readyToReset;
        bool readyToRemove;

        Dictionary<string, int> ownedCraftables;

        List<CraftedCraftable> inventedCraftables;

        /// <summary>
        /// Index of the shown material tab. It serves both as a MaterialGroup value and as a child
        /// index of ResourceButtonsContainer.
        /// </summary>
        int activeTab = 0;
        /// <summary>
        /// Maps an item id to its spawned resource button. resetItemPopulation clears it together
        /// with the buttons, and spawnResources fills it again.
        /// </summary>
        Dictionary<string, GameObject> resourceItems;
        /// <summary>
        /// True from the moment a craft is paid until onAnyInput dismisses the result panel. While
        /// set, it blocks new crafts, placements, removals and recrafts.
        /// </summary>
        bool craftingInProgress = false;
        /// <summary>
        /// Set while a description panel is open; it changes what the submit, craft and cancel
        /// actions do.
        /// </summary>
        bool viewingDescription = false;

        /// <summary>
        /// Tutorial step last activated through disableAllTutorialSteps. It is reset to 0 when the
        /// tutorial ends and when the screen is enabled.
        /// </summary>
        int currentStep = 0;
        public int CurrentStep => currentStep;

        /// <summary>
        /// Hooks for other components: a slot was filled, a tab was shown, a craft succeeded, or a
        /// new-item marker was cleared. Each one is invoked only when it is non-null.
        /// </summary>
        public Action<RepositoryItem> onSlotFilled;
        public Action<MaterialGroup> onResourceTabSelected;
        public Action<CraftedCraftable> onItemCrafted;
        public Action onNewLabelChanged;

        /// <summary>
        /// Runs before OnEnable, so craftingSlots and resourceItems exist by the time Initalize
        /// fills them.
        /// </summary>
        private void Awake()
        {
            craftingSlots = new BaseCraftable[5];
            resourceItems = new Dictionary<string, GameObject>();
            CraftPriceInfo.text = "0";

            myAudioSource = GetComponent<AudioSource>();
        }


        /// <summary>
        /// Tutorial steps. The parent of entry 0 is the overlay that holds them all.
        /// disableAllTutorialSteps matches entries by their Step value, and an exclusion equal to
        /// Tutorials.Count ends the tutorial.
        /// </summary>
        public List<CraftingTutorialStep> Tutorials;
        /// <summary>
        /// 0 while the tutorial runs and 1 afterwards. Below 1 it blocks removal, bench resets and
        /// recrafts, limits placement to the starting weapon's recipe, and turns the Reset action
        /// into hold-to-skip.
        /// </summary>
        private int tutCompleted = 0;

        /// <summary>
        /// Invention button that was last clicked. GoToInventions reselects it instead of searching
        /// for the first interactable button.
        /// </summary>
        private GameObject lastSelectedDetail;
        /// <summary>
        /// Crafted resource that OnResourceSelected offers for the recraft shortcut. CraftAgain
        /// clears it after using it.
        /// </summary>
        private CraftedCraftable quickCraftItem;
        /// <summary>
        /// The resource under the selection or the pointer, written by the EventTrigger callbacks
        /// in spawnResources. It is used to reselect a button and to restore the tab after a craft.
        /// </summary>
        private string currentlySelectedResourceItemID;
        private MaterialGroup currentlySelectedMaterialGroup;
        private GameObject currentlySelectedResource;
        /// <summary>
        /// Time.time when a description was last opened; onSubmit ignores presses within 0.1
        /// seconds of it.
        /// </summary>
        private float enterDescriptionTime;
        /// <summary>
        /// True while a success or fail panel is up. The next qualifying button press seen by
        /// onAnyInput dismisses the panel.
        /// </summary>
        private bool resultPanelShown;

        [SerializeField]
        private Text SuccessPanelItemName;


        #region CRAFTING UTIL 

        /// <summary>
        /// Maps a material group to its fee. Groups without a case keep the initial base scrap fee.
        /// </summary>
        private int getCraftingPrice(MaterialGroup _mg)
        {
            int price = craftingPriceBaseScrap;
            switch (_mg)
            {
                case MaterialGroup.SCRAP_MATERIAL: price = craftingPriceBaseScrap; break;
                case MaterialGroup.METALWORK: price = craftingPriceMetalworks; break;
                case MaterialGroup.AMMO: price = craftingPriceAmmo; break;
                case MaterialGroup.MECHANISM: price = craftingPriceMechanism; break;
                case MaterialGroup.PYROTECHNIQUE: price = craftingPricePirotechnique; break;
                case MaterialGroup.ADVANCED_PART: price = craftingPriceAdvancedParts; break;
            }
            return price;
        }


        /// <summary>
        /// Adds one fee per filled slot. Example with the default fees of 15: a bench holding
        /// scrap, metalwork and ammo costs 15 + 15 + 15 = 45, and an empty bench costs 0.
        /// </summary>
        private int getCraftingPriceOfWorkbench()
        {
            int price = 0;
            for (int i = 0; i < craftingSlots.Length; i++)
            {
                if (craftingSlots[i] != null)
                {
                    price += getCraftingPrice(craftingSlots[i].Category);
                }
            }
            return price;
        }

        #endregion

        #region UNITY LIFECYCLE METHODS 
        /// <summary>
        /// Registers the Rewired delegates and rebuilds the screen each time it is shown. If
        /// Rewired is not ready, it returns before registering or initialising anything, and player
        /// stays unset.
        /// </summary>
        private void OnEnable()
        {
            currentEventSystem = EventSystem.current;
            if (!ReInput.isReady) return;
            player = ReInput.players.GetPlayer(PlayerID);
            // This delegate has no action filter and receives every action; onAnyInput filters out
            // the navigation and menu ids itself.
            player.AddInputEventDelegate(onAnyInput, UpdateLoopType.Update);

            player.AddInputEventDelegate(onSubmit, UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
            player.AddInputEventDelegate(onCraft, UpdateLoopType.Update, RewiredConsts.Action.Craft);
            player.AddInputEventDelegate(onCraftAgain, UpdateLoopType.Update, RewiredConsts.Action.Reset);
            player.AddInputEventDelegate(onRemove, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
            player.AddInputEventDelegate(onLeftBumper, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
            player.AddInputEventDelegate(onRightBumper, UpdateLoopType.Update, RewiredConsts.Action.NextTab);
            player.AddInputEventDelegate(onLeftTrigger, UpdateLoopType.Update, RewiredConsts.Action.PreviousPage);
            player.AddInputEventDelegate(onRightTrigger, UpdateLoopType.Update, RewiredConsts.Action.NextPage);

            // Initalize must run before GoToCrafting, which searches for the resource buttons that
            // Initalize spawns.
            currentStep = 0;
            Initalize();
            GoToCrafting(true);

            // s starts at 1, so the tutorial overlay opens only when the game mode enables the
            // tutorial and the saved craftingtutorial value is below 1.
            int s = 1;
            if (GameModeSettings.Current.ShowCraftingTutorial)
            {
                s = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("craftingtutorial", 0);
            }
            if (s < 1)
            {
                Tutorials[0].gameObject.transform.parent.gameObject.SetActive(true);
                Tutorials[0].gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Public entry for the tutorial steps; called with no argument, it hides every step.
        /// </summary>
        public void DisableAllTutorialSteps(int exclusion = -1)
        {
            disableAllTutorialSteps(exclusion);
        }
        /// <summary>
        /// Shows only the step whose Step equals exclusion and records that step as current; -1
        /// hides all steps without touching currentStep. An exclusion equal to Tutorials.Count also
        /// ends the tutorial after the loop.
        /// </summary>
        private void disableAllTutorialSteps(int exclusion = -1)
        {
            if (exclusion != -1)
            {
                currentStep = exclusion;
            }
            for (int i = 0; i < Tutorials.Count; i++)
            {
                CraftingTutorialStep step = Tutorials[i];
                if (step.Step == exclusion)
                {
                    step.gameObject.SetActive(true);
                    step.EnableTutorial();
                }
                else
                {
                    step.gameObject.SetActive(false);
                }
            }
            if (exclusion == Tutorials.Count)
            {
                // disableTutorial calls back into this method with -1, which can never equal a
                // count, so the recursion stops after one level.
                disableTutorial();
            }
        }

        /// <summary>
        /// Ends the tutorial: it stores the flag, re-enables the resource buttons, the tabs and the
        /// back button, hides the overlay and resets every step. With skipping set, it also takes
        /// back the items and money that Initalize handed out for the tutorial.
        /// </summary>
        private void disableTutorial(bool skipping = false)
        {
            // Save is forced only the first time the stored value changes to 1; later calls just
            // write it again.
            bool first = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("craftingtutorial", 0) == 1 ? false : true;
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("craftingtutorial", 1);
            if (first)
            {
                Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.Save();
            }
            // Disable tutorials
            disableAllTutorialSteps();
            setResourcesInteraction(true);
            setResourceTabInteraction(true);
            setBackButtonInteraction(true);
            Skipper.gameObject.SetActive(false);

            Tutorials[0].transform.parent.gameObject.SetActive(false);

            for (int i = 0; i < Tutorials.Count; i++)
            {
                CraftingTutorialStep step = Tutorials[i];
                step.TutorialComplete = false;
            }

            currentStep = 0;
            if (skipping)
            {
                // Take back the tutorial items
                CraftedCraftable cc_Item = (CraftedCraftable)allResources.Find(it => it.ItemID == GameModeSettings.Current.Start_Primary_Weapon);
                // For each recipe entry, RemoveItem is called only while at least one is still
                // owned, so a recipe listing an item twice takes it twice only if it is still
                // owned at the second check.
                for (int i = 0; i < cc_Item.Receipe.Length; i++)
                {
                    if (GameView.Instance.Inventory.GetItemByID(cc_Item.Receipe[i].ItemID).NumOwned > 0)
                        GameView.Instance.Inventory.RemoveItem(cc_Item.Receipe[i].ItemID);
                }

                // Take back the money
                int price = getCraftingPriceOfWorkbench();
                // The bench price is read before resetWorkbench empties the bench; after the reset
                // it would be 0.
                GameView.Instance.GameStatusManager.ChangeCurrentMoney(-price);
                updateMoney();

                // All the updates
                resetWorkbench();
                // The buttons are rebuilt only after the bench is emptied, so their counts come
                // from the inventory alone.
                resetItemPopulation();
                populateResources();
            }
        }

        /// <summary>
        /// Rebuilds the whole screen from the inventory: exclusions, tutorial grants, the money
        /// label, the bench, the resource buttons, navigation, the first tab, ideas and inventions.
        /// It runs on enable and again after every successful craft.
        /// </summary>
        private void Initalize()
        {

            if (excludedItemIDs == null)
            {
                excludedItemIDs = new List<string>();
            }
            // Cleared on every call, so repeated calls do not stack duplicate ids.
            excludedItemIDs.Clear();
            // Exclude Items that player starts with (can't be crafted)
            excludedItemIDs.Add(GameModeSettings.Current.Start_Chassis);
            excludedItemIDs.Add(GameModeSettings.Current.Start_Engine);
            excludedItemIDs.Add(GameModeSettings.Current.Start_Wings);
            excludedItemIDs.Add(GameModeSettings.Current.Start_Alternate_Weapon);

            // tutCompleted mirrors the saved flag only when the game mode shows the tutorial;
            // otherwise the tutorial counts as done.
            if (GameModeSettings.Current.ShowCraftingTutorial)
            {
                tutCompleted = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("craftingtutorial", 0);
            }
            else
            {
                tutCompleted = 1;
            }

            // Once the tutorial is done, the starting primary weapon joins the exclusions, so
            // crafts can no longer match it and it is not listed as an invention. During the
            // tutorial it stays matchable, so the bench can produce it.
            if (tutCompleted > 0)
            {
                // EXCLUDE TEST WEAPON PROTOTYPE
                excludedItemIDs.Add(GameModeSettings.Current.Start_Primary_Weapon);
                Skipper.gameObject.SetActive(false);
            }
            else
            {
                // GIVE WEAPON PROTOTYPE
                Skipper.gameObject.SetActive(true);
                // The starting primary weapon must be in allResources as a CraftedCraftable, or
                // this cast and the loop below fail.
                CraftedCraftable cc = (CraftedCraftable)allResources.Find(it => it.ItemID == GameModeSettings.Current.Start_Primary_Weapon);
                // Grants one unit of each recipe item that is not owned at all. An item owned even
                // once gets nothing, so a recipe that needs two of something may still come up
                // short.
                for (int i = 0; i < cc.Receipe.Length; i++)
                {
                    if (GameView.Instance.Inventory.GetItemByID(cc.Receipe[i].ItemID).NumOwned < 1)
                        GameView.Instance.Inventory.AddItem(cc.Receipe[i].ItemID, true);
                }

                // GIVE ENOUGH MONEY for the prototype (the bench is still empty here)
                int price = cc.Receipe.Sum(r => getCraftingPrice(r.Category));
                // Tops up by the full recipe fee, not by the shortfall, and only when money is
                // below that fee. Example with fees of 15 and three ingredients, so a price of 45:
                // with 30 money the player gets 45 more and ends at 75, and with 50 money nothing
                // is added.
                if (GameView.Instance.GameStatusManager.CurrentMoney < price)
                {
                    GameView.Instance.GameStatusManager.ChangeCurrentMoney(price);
                }
            }
            // Order matters. resetWorkbench works on the old buttons, which are destroyed next.
            // resetItemPopulation must clear resourceItems before populateResources adds the same
            // ids again, because Dictionary.Add throws on a repeated key.
            updateMoney();
            resetWorkbench();
            resetItemPopulation();
            populateResources();
            updateResourceNavigation();
            // updateResourceNavigation above used the previous activeTab; ActivateResourceTab(0)
            // switches to scrap and runs the navigation update again for it.
            ActivateResourceTab(0);

            // Ideas and inventions come last because they read the inventory as the tutorial
            // grants above left it.
            populateIdeasJeremyStyle();
            populateInventions();
        }


        /// <summary>
        /// Unregisters every delegate that OnEnable added, with the same action ids, so enabling
        /// the screen again does not register them twice.
        /// </summary>
        private void OnDisable()
        {
            player.RemoveInputEventDelegate(onAnyInput, UpdateLoopType.Update);

            player.RemoveInputEventDelegate(onSubmit, UpdateLoopType.Update, RewiredConsts.Action.UISubmit);
            player.RemoveInputEventDelegate(onCraft, UpdateLoopType.Update, RewiredConsts.Action.Craft);
            player.RemoveInputEventDelegate(onCraftAgain, UpdateLoopType.Update, RewiredConsts.Action.Reset);
            player.RemoveInputEventDelegate(onRemove, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
            player.RemoveInputEventDelegate(onLeftTrigger, UpdateLoopType.Update, RewiredConsts.Action.PreviousPage);
            player.RemoveInputEventDelegate(onRightTrigger, UpdateLoopType.Update, RewiredConsts.Action.NextPage);
            player.RemoveInputEventDelegate(onLeftBumper, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
            player.RemoveInputEventDelegate(onRightBumper, UpdateLoopType.Update, RewiredConsts.Action.NextTab);

        }

        #endregion





        #region INPUT HANDLING 

        /// <summary>
        /// Acts only on the inventions panel. A press within 0.1 seconds of ShowDescription is
        /// ignored, so a press arriving right as the description opens does not sell the item.
        /// </summary>
        private void onSubmit(InputActionEventData data)
        {
            if (!InventionsPanel.gameObject.activeInHierarchy) return;
            bool down = data.GetButtonDown();
            if (!down) return;

            if (viewingDescription && currentDetailItem != null && Time.time >= (enterDescriptionTime + 0.1f))
            {
                // Selling needs at least one owned. sellItem reopens the description afterwards,
                // so further presses can sell again while NumOwned stays above 0.
                RepositoryItem owned = GameView.Instance.Inventory.GetItemByID(currentDetailItem.ItemID);
                if (owned.NumOwned > 0)
                {
                    sellItem(currentDetailItem);
                }
            }
        }
            
        /// <summary>
        /// Dismisses the success or fail panel on the first button press of any action other than
        /// the listed navigation and menu ids, then re-enables the event system and restores a
        /// selection.
        /// </summary>
        private void onAnyInput(InputActionEventData data)
        {
            if (data.actionId == 51 || data.actionId == 52 || //joystick move L, R
                data.actionId == 10 || data.actionId == 11 || //dpad horizontal, vertical
                data.actionId == 31 || data.actionId == 32 || // left bumper, trigger
                data.actionId == 30 || data.actionId == 29 || // right trigger, bumper
                data.actionId == 6) // Menu
                return;

            bool down = data.GetButtonDown();
            if (down && resultPanelShown)
            {
                resultPanelShown = false;
                craftingInProgress = false;
                // This pairs with tryToCraft disabling EventSystem.current. Both refer to the same
                // object only if the current event system has not changed since OnEnable cached
                // it.
                currentEventSystem.enabled = true;
                // A material that the craft used up has lost its button (unowned ones are hidden),
                // so the canvas's first button is selected in its place.
                GameObject tempButton = resourceItems.ContainsKey(currentlySelectedResourceItemID) ? getResourceUIButton(currentlySelectedResourceItemID, currentlySelectedMaterialGroup) : GetComponentInParent<UICanvas>().FirstSelectedButton.gameObject;
                lateSelection(tempButton);
                CraftingSuccessPanel.gameObject.SetActive(false);
                CraftingFailPanel.gameObject.SetActive(false);
            }
        }


        /// <summary>
        /// Runs selectButtonRoutine on this component; StopAllCoroutines in TryToCraft cancels a
        /// selection that is still pending.
        /// </summary>
        private void lateSelection(GameObject button)
        {
            StartCoroutine(selectButtonRoutine(button));
        }


        /// <summary>
        /// Clears the selection, waits for the end of the frame, then selects the target. Clearing
        /// first makes the target receive a fresh Select event even when it was already selected,
        /// which reruns the EventTrigger callbacks that record the current resource.
        /// </summary>
        private IEnumerator selectButtonRoutine(GameObject button, float delay = 0f)
        {
            if (EventSystem.current != null)
            {
                EventSystem.current.SetSelectedGameObject(null);
                yield return new WaitForEndOfFrame();
                EventSystem.current.SetSelectedGameObject(button); 
            }
            else
            {
                yield return null;
            }
        }

        /// <summary>
        /// Tab switching works only while the crafting panel is visible; the right bumper below
        /// follows the same rule.
        /// </summary>
        private void onLeftBumper(InputActionEventData data)
        {
            bool down = data.GetButtonDown();
            if (down && CraftingPanel.gameObject.activeInHierarchy)
            {
                int tab = getPreviousActiveTab(activeTab);
                ActivateResourceTab(tab);
            }
        }

        private void onRightBumper(InputActionEventData data)
        {
            bool down = data.GetButtonDown();
            if (down && CraftingPanel.gameObject.activeInHierarchy)
            {
                int tab = getNextActiveTab(activeTab, activeTab);
                ActivateResourceTab(tab);
            }
        }


        /// <summary>
        /// Steps one tab to the left, skipping tab buttons that are inactive in the hierarchy.
        /// Example: from tab 3 with tab 2 hidden, it checks 2, then 1, and returns 1. An index
        /// outside the container's children returns currTab.
        /// </summary>
        private int getPreviousActiveTab(int currTab)
        {
            int tab = Mathf.Max(0, currTab - 1);
            if (tab < ResourceButtonsContainer.childCount && tab >= 0)
            {
                GameObject go = ResourceButtonsContainer.GetChild(tab).gameObject;
                if (go.activeInHierarchy)
                {
                    return tab;
                }
                else
                {
                    return getPreviousActiveTab(tab);
                }
            }
            return currTab;
        }


        /// <summary>
        /// Steps one tab to the right, skipping inactive tab buttons, and is capped at two below
        /// the MaterialGroup member count. If the search reaches the cap and the tab there is
        /// hidden, it returns original, the tab it started from, so the selection stays put.
        /// </summary>
        private int getNextActiveTab(int currTab, int original)
        {
            int length = System.Enum.GetValues(typeof(MaterialGroup)).Length - 2;
            int tab = Mathf.Min(length, currTab + 1);
            if (tab < ResourceButtonsContainer.childCount && tab >= 0)
            {
                GameObject go = ResourceButtonsContainer.GetChild(tab).gameObject;
                if (go.activeInHierarchy)
                {
                    return tab;
                }
                else
                {
                    if (currTab == length)
                    {
                        return original;
                    }
                    else
                    {
                        return getNextActiveTab(tab, original);
                    }
                }
            }
            return currTab;
        }

        /// <summary>
        /// Destroys the idea buttons and every resource button, then empties the id map. Groups
        /// without a container of their own map to the scrap container in getResourceSlot, so the
        /// scrap container is cleared more than once.
        /// </summary>
        private void resetItemPopulation()
        {
            clearChildren(IdeasContainer);
            int length = System.Enum.GetValues(typeof(MaterialGroup)).Length;
            for (int i = 0; i < length; i++)
            {
                RectTransform t = getResourceSlot((MaterialGroup)i);
                clearChildren(t.transform);
            }
            resourceItems.Clear();
        }


        /// <summary>
        /// For the shown tab, stores the first interactable resource button in firstActiveResource,
        /// or sets it to null and stops when there is none. It also points every tab button's up
        /// move at the back button and shows the marker child only on that first button.
        /// </summary>
        private void updateResourceNavigation()
        {
            MaterialGroup mg = (MaterialGroup)activeTab;
            RectTransform t = getResourceSlot(mg);
            // An empty tab returns here and leaves firstActiveResource as it was.
            if (t.transform.childCount <= 0) return;
            int startIndex = -1;
            for (int i = 0; i < t.transform.childCount; i++)
            {
                Button b = t.transform.GetChild(i).gameObject.GetComponent<Button>();
                if (b != null && b.interactable)
                {
                    startIndex = i;
                    break;
                }
            }
            if (startIndex == -1)
            {
                firstActiveResource = null;
                return;
            }
            firstActiveResource = t.transform.GetChild(startIndex).gameObject.GetComponent<Selectable>();

            Button[] buttons = ResourceButtonsContainer.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                Navigation nav = b.navigation;
                nav.selectOnUp = BackButton.GetComponent<Selectable>();
                b.navigation = nav;
            }

            Button[] resourceButtons = t.GetComponentsInChildren<Button>();
            foreach (Button b in resourceButtons)
            {
                Transform parent = b.transform;
                // Child 0 of child 0 is the marker that the Select and Deselect callbacks in
                // spawnResources also toggle.
                parent.GetChild(0).GetChild(0).gameObject.SetActive(false);
            }
            firstActiveResource.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
        }


        private void onLeftTrigger(InputActionEventData data)
        {
            bool down = data.GetButtonDown();
            if (down)
            {
                GoToCrafting();
            }
        }
        /// <summary>
        /// Shows the crafting panel and selects the first interactable scrap button, or the
        /// canvas's first button when there is none. It then shows a tab: scrap when initalState is
        /// set, otherwise the group of the resource selected last. Airplane parts have no resource
        /// tab, so for them the current tab stays.
        /// </summary>
        public void GoToCrafting(bool initalState = false)
        {
            currentDetailItem = null;
            CraftingPanel.gameObject.SetActive(true);
            InventionsPanel.gameObject.SetActive(false);

            RectTransform mg_container = getResourceSlot(MaterialGroup.SCRAP_MATERIAL);
            int startIndex = -1;
            for (int i = 0; i < mg_container.transform.childCount; i++)
            {
                Button b = mg_container.transform.GetChild(i).gameObject.GetComponent<Button>();
                if (b != null && b.interactable)
                {
                    startIndex = i;
                    break;
                }
            }
            if (startIndex == -1)
            {
                firstActiveResource = GetComponentInParent<UICanvas>().FirstSelectedButton;
            }
            else
            {
                firstActiveResource = mg_container.transform.GetChild(startIndex).gameObject.GetComponent<Selectable>();
            }
            // While a craft runs the event system is off, and onAnyInput restores the selection
            // later.
            if (currentEventSystem.enabled)
            {
                currentEventSystem.SetSelectedGameObject(firstActiveResource.gameObject);
            }

            if (!initalState)
            {
                if(currentlySelectedMaterialGroup != MaterialGroup.AIRPLANE_PART){ActivateResourceTab((int)currentlySelectedMaterialGroup);}
            }
            else
            {
                ActivateResourceTab(0);
            }
        }


        private void onRightTrigger(InputActionEventData data)
        {
            bool down = data.GetButtonDown();
            if (down)
            {
                GoToInventions();
            }
        }
        /// <summary>
        /// Hides both description panels and shows the inventions panel. It then selects the last
        /// clicked invention; otherwise it picks the first interactable button, scanning the top,
        /// middle and bottom weapon rows and then the airplane parts, and finally falls back to the
        /// back button. Every child of these rows must carry a Button.
        /// </summary>
        public void GoToInventions()
        {
            DescriptionBottom.gameObject.SetActive(false);
            DescriptionTop.gameObject.SetActive(false);
            CraftingPanel.gameObject.SetActive(false);
            InventionsPanel.gameObject.SetActive(true);
            if (lastSelectedDetail != null)
            {
                if (currentEventSystem.enabled) currentEventSystem.SetSelectedGameObject(lastSelectedDetail);
                return;
            }

            for (int i = 0; i < InventionsContainer_Weapons_Top.childCount; i++)
            {
                if (InventionsContainer_Weapons_Top.GetChild(i).GetComponent<Button>().interactable)
                {
                    if (currentEventSystem.enabled)
                    {
                        currentEventSystem.SetSelectedGameObject(InventionsContainer_Weapons_Top.GetChild(i).gameObject);
                    }
                    return;
                }
            }
            for (int i = 0; i < InventionsContainer_Weapons_Middle.childCount; i++)
            {
                if (InventionsContainer_Weapons_Middle.GetChild(i).GetComponent<Button>().interactable)
                {
                    if (currentEventSystem.enabled)
                    {
                        currentEventSystem.SetSelectedGameObject(InventionsContainer_Weapons_Middle.GetChild(i).gameObject);
                    }
                    return;
                }
            }
            for (int i = 0; i < InventionsContainer_Weapons_Bottom.childCount; i++)
            {
                if (InventionsContainer_Weapons_Bottom.GetChild(i).GetComponent<Button>().interactable)
                {
                    if (currentEventSystem.enabled)
                    {
                        currentEventSystem.SetSelectedGameObject(InventionsContainer_Weapons_Bottom.GetChild(i).gameObject);
                    }
                    return;
                }
            }
            for (int i = 0; i < InventionsContainer_Airplaneparts.childCount; i++)
            {
                if (InventionsContainer_Airplaneparts.GetChild(i).GetComponent<Button>().interactable)
                {
                    if (currentEventSystem.enabled)
                    {
                        currentEventSystem.SetSelectedGameObject(InventionsContainer_Airplaneparts.GetChild(i).gameObject);
                    }
                    return;
                }
            }
            if (currentEventSystem.enabled)
            {
                currentEventSystem.SetSelectedGameObject(BackButton.gameObject);
            }
        }

        /// <summary>
        /// On the crafting panel this tries to craft what is on the bench. On the inventions panel,
        /// with a description open, it loads the shown item's recipe onto the bench if the
        /// inventory covers it.
        /// </summary>
        private void onCraft(InputActionEventData data)
        {
            if (craftingInProgress) return;
            bool down = data.GetButtonDown();
            if (down)
            {
                if (CraftingPanel.gameObject.activeInHierarchy)
                {
                    TryToCraft();
                }
                else if (viewingDescription && currentDetailItem != null && isCraftable(currentDetailItem))
                {
                    PrepareSelectedResourceForCrafting(currentDetailItem);
                }
            }
        }

        /// <summary>
        /// Does nothing unless at least two slots are filled. If money is short of the bench fee,
        /// it shows a localized flash message instead. Before crafting, StopAllCoroutines cancels
        /// every coroutine on this component, including waiting idea hint reveals and pending late
        /// selections.
        /// </summary>
        public void TryToCraft()
        {
            if (readyToCraft && !craftingInProgress)
            {
                int price = getCraftingPriceOfWorkbench();
                if (GameView.Instance.GameStatusManager.CurrentMoney >= price)
                {
                    StopAllCoroutines();
                    tryToCraft();
                }
                else
                {
                    string message = GameView.Instance.LanguageManager.Get("LOC_NOT_ENOUGH_MONEY_TO_CRAFT");
                    CydaNix.UI.Dialogue.Announcer.Instance.ShowFlash(message, true);
                }
            }
        }

        /// <summary>
        /// Pays the fee up front, so a failed craft still costs money, then looks for a recipe that
        /// matches the bench exactly. isCraftableFromWorkbench requires the recipe length to equal
        /// the number of filled slots, so every match has the same length and the strict &gt; keeps
        /// the first match in allResources order. Example: with bench [A, B], recipe X = [A, B]
        /// listed before Y = [B, A] wins.
        /// </summary>
        private void tryToCraft()
        {
            // The UI event system stays off for the whole craft, so navigation and clicks cannot
            // change the bench while the timer runs.
            EventSystem.current.enabled = false;
            craftingInProgress = true;

            int price = getCraftingPriceOfWorkbench();
            myAudioSource.PlayOneShot(Craft);
            GameView.Instance.GameStatusManager.ChangeCurrentMoney(-price);
            updateMoney();

            float craftTime = CydaNix.Util.RealRandom.Next(minCraftTime, maxCraftTime);
            CraftedCraftable cc = null;
            int mostIngredientsNeeded = 0;
            foreach (BaseCraftable bc in allResources)
            {
                if (bc is CraftedCraftable)
                {
                    CraftedCraftable potential = bc as CraftedCraftable;
                    // Excluded ids never match, so the starting equipment cannot be produced by
                    // the bench.
                    if (!excludedItemIDs.Contains(potential.ItemID) && isCraftableFromWorkbench(potential))
                    {
                        if (potential.Receipe.Length > mostIngredientsNeeded)
                        {
                            cc = potential;
                            mostIngredientsNeeded = potential.Receipe.Length;
                        }
                    }
                }
            }

            if (cc != null)
            {
                craftingProgress(cc, craftTime);
            }
            else
            {
                // The fail path saves here, right after the fee is paid; the success path saves at
                // the end of craftingProgressRoutine.
                failProgress(craftTime);
                Evdarel.SaveSystem.SingletonSaveSystem.Instance.SaveAll();
            }
        }

        private void updateMoney()
        {
            CurrentMoney.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
        }

        private void craftingProgress(CraftedCraftable cc, float dur)
        {
            StartCoroutine(craftingProgressRoutine(cc, dur));
        }
        private void failProgress(float dur)
        {
            StartCoroutine(failProgressRoutine(dur));
        }

        /// <summary>
        /// Fills the progress bar over the given duration. It then removes one inventory item per
        /// recipe entry, adds the result and marks it invented, reports the craft, shows the
        /// success panel and rebuilds the screen.
        /// </summary>
        private IEnumerator craftingProgressRoutine(CraftedCraftable cc, float duration)
        {
            CraftingProgress.fillAmount = 0;
            CraftingInfo.gameObject.SetActive(true);
            float p = 0f;
            for (float f = 0; f < duration; f += Time.deltaTime)
            {
                p = Mathf.InverseLerp(0f, duration, f);
                CraftingProgress.fillAmount = p;
                yield return null;
            }
            CraftingProgress.fillAmount = p;
            CraftingInfo.gameObject.SetActive(false);

            SuccessPanelItemName.text = GameView.Instance.LanguageManager.Get(cc.DisplayName);

            // Duplicate recipe entries remove the item once per entry, so [A, A, B] takes two A
            // and one B.
            foreach (BaseCraftable item in cc.Receipe)
            {
                GameView.Instance.Inventory.RemoveItem(item.ItemID);
            }
            GameView.Instance.Inventory.AddItem(cc.ItemID, true);
            GameView.Instance.Inventory.SetItemInvented(cc.ItemID);
            yield return null;

            if (onItemCrafted != null)
                onItemCrafted(cc);

            // Weapons also raise a per-item stat and a shared WEAPON_CRAFTED counter. When the
            // stat manager is the derived manager type, crafted weapons are unlocked as well.
            if (cc.FinalItemGroup == CraftedCraftable.FinalItemGroupEnum.WEAPON)
            {
                GameView.Instance.StatManager.Inventory.GetStatData(cc.ItemID, true).Increment(1);
                GameView.Instance.StatManager.Inventory.GetStatData("WEAPON_CRAFTED", true).Increment(1);

                Evdarel.InventorySystem.AirheartStatManager asm = GameView.Instance.StatManager as Evdarel.InventorySystem.AirheartStatManager;
                if (asm != null){
                    asm.UnlockCraftedWeapons();
                }
            }

            CraftingFailPanel.gameObject.SetActive(false);
            CraftingSuccessIcon.sprite = cc.ItemIcon;
            CraftingSuccessPanel.gameObject.SetActive(true);

            resultPanelShown = true;

            // Stop followed by Play restarts each particle system from the beginning, even if it
            // is still playing from an earlier craft.
            var pfx = CraftingSuccessPanel.GetComponentsInChildren<ParticleSystem>();
            foreach (var ps in pfx)
            {
                ps.Stop();
                ps.Play();
            }
            // The bench items were already taken from the inventory, so resetWorkbench only clears
            // the bench and the old buttons' counts. Initalize then rebuilds the buttons, ideas
            // and inventions from the updated inventory, and afterwards the tab of the last used
            // resource is restored.
            resetWorkbench();
            Initalize();
            ActivateResourceTab((int)currentlySelectedMaterialGroup);
            lateSelection(currentlySelectedResource);
            Evdarel.SaveSystem.SingletonSaveSystem.Instance.SaveAll();
        }

        /// <summary>
        /// Shows the same progress bar as a success, then the fail panel, and rebuilds the ideas so
        /// their hint marks compare each idea with the bench that failed. The bench keeps its
        /// items, so the player can adjust them and try again.
        /// </summary>
        private IEnumerator failProgressRoutine(float duration)
        {
            CraftingProgress.fillAmount = 0;
            CraftingInfo.gameObject.SetActive(true);
            float p = 0f;
            for (float f = 0; f < duration; f += Time.deltaTime)
            {
                p = Mathf.InverseLerp(0f, duration, f);
                CraftingProgress.fillAmount = p;
                yield return null;
            }
            CraftingFailPanel.gameObject.SetActive(true);
            CraftingSuccessPanel.gameObject.SetActive(false);
            resultPanelShown = true;

            populateIdeasJeremyStyle();

            CraftingProgress.fillAmount = p;
            CraftingInfo.gameObject.SetActive(false);

            myAudioSource.PlayOneShot(Craft_Fail);
        }

        /// <summary>
        /// Cancel steps back one level. On the crafting panel it first removes the last bench item,
        /// then closes an open description, then leaves for the workshop; it does nothing while a
        /// craft runs or a result panel is up. On the inventions panel it closes the description or
        /// leaves.
        /// </summary>
        private void onRemove(InputActionEventData data)
        {
            bool down = data.GetButtonDown();
            if (down)
            {
                if (!this.isActiveAndEnabled) return;

                if (!InventionsPanel.gameObject.activeInHierarchy)
                {
                    if (craftingInProgress || resultPanelShown) return;
                    if (readyToRemove && !craftingInProgress)
                    {
                        removeItemFormSlot();
                    }
                    else if (viewingDescription)
                    {
                        HideDescription();
                    }
                    else
                    {
                        ButtonBack();
                    }
                }
                else if (viewingDescription)
                {
                    HideDescription();
                }
                else
                {
                    ButtonBack();
                }
            }
        }

        /// <summary>
        /// Public removal entry with the same craft and readiness guards as the cancel path.
        /// </summary>
        public void RemoveItem()
        {
            if (readyToRemove && !craftingInProgress)
            {
                removeItemFormSlot();
            }
        }
        /// <summary>
        /// Removes the most recently placed item: it clears slot currentSlot - 1, returns one unit
        /// to that resource's shown count and lowers the counter. With three items, one call leaves
        /// two, still enough to craft; a second call leaves one and hides the craft prompt; a third
        /// hides the remove prompt. It does nothing during the tutorial or on an empty bench.
        /// </summary>
        private void removeItemFormSlot()
        {
            if (tutCompleted < 1) return;
            if (craftingSlots == null || currentSlot <= 0 || craftingSlots[currentSlot - 1] == null) return;

            string itemID_oldSlot = craftingSlots[currentSlot - 1].ItemID;

            Workbench_Slots[currentSlot - 1].sprite = EmptySlotSprite;
            // Child 0 of each slot image holds the item name that PutInSlot wrote.
            Workbench_Slots[currentSlot - 1].transform.GetChild(0).gameObject.GetComponent<Text>().text = string.Empty;

            craftingSlots[currentSlot - 1] = null;

            currentSlot--;
            increaseResourceAmount(itemID_oldSlot);
            if (currentSlot < 2)
            {
                readyToCraft = false;
                CraftingInteractionConsole.gameObject.SetActive(readyToCraft);
            }
            if (currentSlot <= 0)
            {
                readyToReset = false;
                readyToRemove = false;
                RemoveInteractionConsole.gameObject.SetActive(readyToRemove);
            }
            myAudioSource.PlayOneShot(RemoveFromSlot);

            CraftPriceInfo.text = getCraftingPriceOfWorkbench().ToString();
        }

        /// <summary>
        /// Writes only the inner count label, at child 2, then 0, then 0, and leaves the outer
        /// label at child 2 untouched.
        /// </summary>
        private void setResourceAmount(string itemID, int amount)
        {
            GameObject uiObj = null;
            resourceItems.TryGetValue(itemID, out uiObj);
            if (uiObj == null) return;

            Button button = uiObj.GetComponent<Button>();
            Text resourceAmount = uiObj.transform.GetChild(2).GetChild(0).GetChild(0).gameObject.GetComponent<Text>();
            resourceAmount.text = amount.ToString();
            if (amount > 0)
            {
                button.interactable = true;
            }
        }
        /// <summary>
        /// Adds one to both count labels of a resource button. The outer label is parsed as the
        /// current value, so it must hold a plain integer, or int.Parse throws. Resources without a
        /// button, such as hidden ones, are skipped.
        /// </summary>
        private void increaseResourceAmount(string itemID)
        {
            int amount = 0;
            GameObject uiObj = null;
            resourceItems.TryGetValue(itemID, out uiObj);
            BaseCraftable cc = allResources.Find(bc => bc.ItemID == itemID);
            if (uiObj == null) return;

            Button button = uiObj.GetComponent<Button>();
            Text resourceAmount = uiObj.transform.GetChild(2).gameObject.GetComponent<Text>();
            Text numLabelAmount = resourceAmount.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Text>();
            amount = int.Parse(resourceAmount.text);
            amount++;
            resourceAmount.text = amount.ToString();
            numLabelAmount.text = amount.ToString();
            if (amount > 0)
            {
                button.interactable = true;
            }

            if (uiObj != null && cc != null)
            {
                updateInteractions(uiObj, cc);
            }
        }
        /// <summary>
        /// Mirror of increaseResourceAmount. A count that reaches 0 does not disable the button
        /// here; PutInSlot calls updateInteractions right afterwards, which dims it.
        /// </summary>
        private void decreaseResourceAmount(string itemID)
        {
            int amount = 0;
            GameObject uiObj = null;
            resourceItems.TryGetValue(itemID, out uiObj);
            if (uiObj == null) return;

            Button button = uiObj.GetComponent<Button>();
            Text resourceAmount = uiObj.transform.GetChild(2).gameObject.GetComponent<Text>();
            Text numLabelAmount = resourceAmount.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Text>();
            amount = int.Parse(resourceAmount.text);
            amount--;
            resourceAmount.text = amount.ToString();
            numLabelAmount.text = amount.ToString();

            if (amount > 0)
            {
                button.interactable = true;
            }
        }

        /// <summary>
        /// Leaves the screen by switching the game state to the workshop.
        /// </summary>
        public void ButtonBack()
        {
            GameView.Instance.SetGameState(GameModel.State.WORKSHOP);
        }

        /// <summary>
        /// During the tutorial, the Reset action is a hold-to-skip. Each call while the button is
        /// held adds the frame time to skipTime, and releasing the button resets it, so the logic
        /// relies on this delegate running every frame. Example with TimeToSkip 1.5: after 0.75
        /// seconds held the fill is 0.5, and past 1.5 seconds the tutorial is skipped. After the
        /// tutorial, a press recrafts.
        /// </summary>
        private void onCraftAgain(InputActionEventData data)
        {
            if (craftingInProgress) return;
            if (tutCompleted < 1)
            {
                bool down = data.GetButton();
                if (down)
                {
                    skipTime += Time.deltaTime;
                    SkipperFill.fillAmount = Mathf.InverseLerp(0, TimeToSkip, skipTime);
                    if (skipTime > TimeToSkip)
                    {
                        SkipperFill.fillAmount = 1f;
                        skipTime = 0f;
                        // tutCompleted must be 1 before disableTutorial runs; otherwise
                        // removeItemFormSlot's tutorial guard would block the resetWorkbench call
                        // inside it.
                        tutCompleted = 1;
                        disableTutorial(true);
                    }
                }
                else
                {
                    skipTime = 0f;
                    SkipperFill.fillAmount = 0f;
                }
            }
            else
            {
                bool down = data.GetButtonDown();
                if (down)
                {
                    CraftAgain();
                }
            }
        }

        /// <summary>
        /// Loads the recipe of the selected crafted resource onto the bench while the inventory
        /// still covers it. The shortcut is used up afterwards, so the resource has to be selected
        /// again to repeat it.
        /// </summary>
        public void CraftAgain()
        {
            if (tutCompleted < 1)
            {
                return;
            }
            if (!craftingInProgress && quickCraftItem != null && isCraftable(quickCraftItem))
            {
                PrepareSelectedResourceForCrafting(quickCraftItem);
                quickCraftItem = null;
                disableButton(CraftAgainButton.gameObject);
            }
        }


        /// <summary>
        /// Clears the bench only after the tutorial, when something is on the bench and no craft is
        /// running.
        /// </summary>
        private void resetBench()
        {
            if (tutCompleted < 1) return;
            if (readyToReset && !craftingInProgress)
            {
                resetWorkbench();
            }
        }

        /// <summary>
        /// Calls removeItemFormSlot once per slot. Each call removes the last item and returns
        /// early on an empty bench, so five calls empty a full bench and play one removal sound per
        /// item. During the tutorial nothing is removed.
        /// </summary>
        private void resetWorkbench()
        {
            for (int i = 0; i < craftingSlots.Length; i++)
            {
                removeItemFormSlot();
            }
        }

        #endregion

        #region RESOURCES 

        /// <summary>
        /// Builds the buttons for each MaterialGroup value except 6 and wires each tab button's
        /// down move into its list. Tab buttons are taken by child index, so the children of
        /// ResourceButtonsContainer must be ordered like MaterialGroup.
        /// </summary>
        private void populateResources()
        {
            int mgLength = System.Enum.GetValues(typeof(MaterialGroup)).Length;
            for (int i = 0; i < mgLength; i++)
            {
                if(i == 6) continue;
                populateGroupedResources((MaterialGroup)i);
                Button tabButton = ResourceButtonsContainer.transform.GetChild(i).GetComponent<Button>();
                setOnDownNavigation(tabButton, (MaterialGroup)i);
            }
        }

        /// <summary>
        /// Spawns the group's visible resources in SortNumber order and links them into a
        /// horizontal chain: each button points left and right to its neighbours and up to the tab
        /// button. Example with A, B, C: A.right = B; B.left = A and B.right = C; C.left = B; all
        /// three point up to the tab. The ends keep their own outer link, and a single button only
        /// gets its up link.
        /// </summary>
        private void populateGroupedResources(MaterialGroup _mg)
        {
            var list = allResources.Where(bc => bc.Category.Equals(_mg)).ToList();
            list = list.OrderBy(gr => gr.SortNumber).ToList();
            var selectables = new List<Selectable>();

            foreach (var item in list)
            {
                Selectable s = spawnResources(item.Category, item);
                if (s != null)
                {
                    selectables.Add(s);
                }
            }
            Button tabButton = ResourceButtonsContainer.transform.GetChild((int)_mg).GetComponent<Button>();
            if (selectables.Count > 1)
            {
                for (int i = 1; i < selectables.Count; i++)
                {
                    // Navigation is a struct, so ownNav and otherNav are copies that take effect
                    // only when they are assigned back at the end of the iteration.
                    Navigation ownNav = selectables[i - 1].navigation;
                    Navigation otherNav = selectables[i - 1].navigation;
                    if (selectables[i] != null)
                    {
                        otherNav = selectables[i].navigation;
                    }
                    if (i == 1)
                    {
                        ownNav.selectOnRight = selectables[i];
                        ownNav.selectOnUp = tabButton;
                        if (selectables[i] != null)
                        {
                            otherNav.selectOnLeft = selectables[i - 1];
                            if (selectables.Count > 2)
                            {
                                otherNav.selectOnRight = selectables[i + 1];
                            }
                            otherNav.selectOnUp = tabButton;
                        }
                    }
                    else if (i == selectables.Count - 1)
                    {
                        ownNav.selectOnLeft = selectables[i - 2];
                        ownNav.selectOnRight = selectables[i];
                        ownNav.selectOnUp = tabButton;
                        if (selectables[i] != null)
                        {
                            otherNav.selectOnLeft = selectables[i - 1];
                            otherNav.selectOnUp = tabButton;
                        }
                    }
                    else
                    {
                        ownNav.selectOnLeft = selectables[i - 2];
                        ownNav.selectOnRight = selectables[i];
                        ownNav.selectOnUp = tabButton;
                        if (selectables[i] != null)
                        {
                            otherNav.selectOnLeft = selectables[i - 1];
                            if (selectables[i + 1] != null)
                            {
                                otherNav.selectOnRight = selectables[i + 1];
                            }
                            otherNav.selectOnUp = tabButton;
                        }
                    }
                    selectables[i - 1].navigation = ownNav;
                    if (selectables[i] != null)
                    {
                        selectables[i].navigation = otherNav;
                    }
                }
            }
            else if (selectables.Count == 1)
            {
                Navigation singleNav = selectables.FirstOrDefault().navigation;
                singleNav.selectOnUp = tabButton;
                selectables[0].navigation = singleNav;
            }
        }
        /// <summary>
        /// Destroys every child of t and ignores a null transform. Unity's Destroy takes effect at
        /// the end of the frame, so childCount and Find still see the children until then.
        /// </summary>
        private void clearChildren(Transform t)
        {
            if (t == null) return;

            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child == null) continue;

                Destroy(child.gameObject);
            }
        }
        /// <summary>
        /// Places the resource that the Select or PointerEnter callbacks recorded last.
        /// </summary>
        public void PutSelectedInSlot()
        {
            if (currentlySelectedResource != null && currentlySelectedResourceItemID != null)
            {
                PutInSlot(currentlySelectedResourceItemID, currentlySelectedResource);
            }
        }

        /// <summary>
        /// Creates one resource button unless the item is hidden, and returns it as the Selectable
        /// used for navigation, or null when it is hidden. The prefab layout is fixed: child 0/0 is
        /// the marker with the name label below it, child 1 is the icon, child 2 is the outer count
        /// with the inner count at 2/0/0, and child 3 is the new-item marker.
        /// </summary>
        private Selectable spawnResources(MaterialGroup _mg, BaseCraftable item)
        {
            string itemID = item.ItemID;

            RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(itemID);
            if (hideNotOwnedItem && repoItem.NumOwned <= 0)
            {
                return null;
            }
            if (_mg != MaterialGroup.SCRAP_MATERIAL && hideNotInventedItems && !repoItem.Invented)
            {
                return null;
            }
            RectTransform container = getResourceSlot(_mg);
            GameObject resourceItem = Instantiate(ResourceItemPrefab, this.transform.position, Quaternion.identity);
            // Dictionary.Add throws if the id is already mapped, so resourceItems must be cleared
            // before a group is spawned again, and an id can have only one button.
            resourceItems.Add(itemID, resourceItem);
            resourceItem.name = "Resource_" + itemID;
            resourceItem.transform.SetParent(container);
            resourceItem.transform.localScale = Vector3.one;
            resourceItem.transform.localPosition = Vector3.zero;

            Image icon = resourceItem.transform.GetChild(1).gameObject.GetComponent<Image>();
            icon.sprite = repoItem.model.shopPrefab;

            resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

            GameObject resourceAmountObj = resourceItem.transform.GetChild(2).gameObject;

            Text resourceAmount = resourceAmountObj.GetComponent<Text>();
            Text numLabelAmount = resourceAmount.transform.GetChild(0).GetChild(0).GetComponent<Text>();

            resourceAmount.text = repoItem.NumOwned.ToString();
            numLabelAmount.text = repoItem.NumOwned.ToString();

            Button buttonComponent = resourceItem.GetComponent<Button>();
            // The lambda captures itemID and resourceItem, so each button places its own item and
            // passes itself to PutInSlot.
            buttonComponent.onClick.AddListener(() =>
            {
                PutInSlot(itemID, resourceItem);
            });

            Transform NameLabelTransform = resourceItem.transform.GetChild(0).GetChild(0).GetChild(0);
            ILocalizable nameLoc = NameLabelTransform.GetComponent<ILocalizable>();
            Text nameLabel = NameLabelTransform.GetComponent<Text>();
            nameLoc.Set(repoItem.model.name);
            nameLabel.color = Color.white;

            // SHOW NEW MARKER HERE
            if (!repoItem.SeenInInventory)
            {
                resourceItem.transform.GetChild(3).gameObject.SetActive(true);
            }
            else
            {
                resourceItem.transform.GetChild(3).gameObject.SetActive(false);
            }

            // enableButton and disableButton only tint the images; whether a click places anything
            // is decided by PutInSlot's count check.
            if (repoItem.NumOwned > 0)
            {
                enableButton(resourceItem);
            }
            else
            {
                disableButton(resourceItem);
            }
            resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);

            var eventTrigger = resourceItem.gameObject.AddComponent<EventTrigger>();

            //Select
            EventTrigger.Entry entry1 = new EventTrigger.Entry();
            // Select, from a controller, and PointerEnter, from the mouse, run the same steps:
            // record the current resource, show its marker, clear its new flag, refresh the add
            // and recraft buttons, and offer it as the recraft shortcut.
            entry1.eventID = EventTriggerType.Select;
            entry1.callback.AddListener((data) =>
            {
                currentlySelectedResource = resourceItem;
                currentlySelectedResourceItemID = itemID;
                currentlySelectedMaterialGroup = item.Category;
                resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                markAsSeen(item, resourceItem);
                updateInteractions(resourceItem, item);
                OnResourceSelected(data, item, repoItem.Invented);
            });
            eventTrigger.triggers.Add(entry1);

            //PointerEnter
            EventTrigger.Entry entry2 = new EventTrigger.Entry();
            entry2.eventID = EventTriggerType.PointerEnter;
            entry2.callback.AddListener((data) =>
            {
                currentlySelectedResource = resourceItem;
                currentlySelectedMaterialGroup = item.Category;
                currentlySelectedResourceItemID = itemID;
                resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(true);
                markAsSeen(item, resourceItem);
                updateInteractions(resourceItem, item);
                OnResourceSelected(data, item, repoItem.Invented);
            });
            eventTrigger.triggers.Add(entry2);

            //Deselect
            EventTrigger.Entry entry3 = new EventTrigger.Entry();
            // Deselect and PointerExit only hide the marker; the recorded current resource is
            // kept.
            entry3.eventID = EventTriggerType.Deselect;
            entry3.callback.AddListener((data) =>
            {
                resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            });
            eventTrigger.triggers.Add(entry3);

            //PointerExit
            EventTrigger.Entry entry4 = new EventTrigger.Entry();
            entry4.eventID = EventTriggerType.PointerExit;
            entry4.callback.AddListener((data) =>
            {
                resourceItem.transform.GetChild(0).GetChild(0).gameObject.SetActive(false);
            });
            eventTrigger.triggers.Add(entry4);

            return buttonComponent;
        }

        /// <summary>
        /// Offers a crafted resource for the recraft shortcut only when it is invented and the
        /// inventory covers its recipe. Anything else clears the shortcut and dims the recraft
        /// button.
        /// </summary>
        private void OnResourceSelected(BaseEventData data, BaseCraftable item, bool invented)
        {

            if (item is CraftedCraftable)
            {
                if ((isCraftable(item as CraftedCraftable)) && invented != false)
                {
                    quickCraftItem = item as CraftedCraftable;
                    enableButton(CraftAgainButton.gameObject);
                }
                else
                {
                    quickCraftItem = null;
                    disableButton(CraftAgainButton.gameObject);
                }
            }
            else
            {
                quickCraftItem = null;
                disableButton(CraftAgainButton.gameObject);
            }
        }


        /// <summary>
        /// Tints every Image under go white at 25% alpha, skipping objects whose name contains
        /// bgHighlight. Button.interactable is left unchanged.
        /// </summary>
        private void disableButton(GameObject go)
        {
            Image[] comps = go.GetComponentsInChildren<Image>();
            Color c = Color.white;
            c.a = 0.25f;
            foreach (Image img in comps)
            {
                if (img.gameObject.name.Contains("bgHighlight")) continue;
                img.color = c;
            }
        }

        /// <summary>
        /// Restores full opacity, with the same bgHighlight exception.
        /// </summary>
        private void enableButton(GameObject go)
        {
            Image[] comps = go.GetComponentsInChildren<Image>();
            Color c = Color.white;
            c.a = 1f;
            foreach (Image img in comps)
            {
                if (img.gameObject.name.Contains("bgHighlight")) continue;
                img.color = c;
            }
        }

        /// <summary>
        /// Dims or lights the resource and the add button from the inner count label. For crafted
        /// items it also lights the recraft button when the inventory covers the recipe.
        /// </summary>
        private void updateInteractions(GameObject uiObject, BaseCraftable bc)
        {
            Text resourceAmount = uiObject.transform.GetChild(2).GetChild(0).GetChild(0).gameObject.GetComponent<Text>();
            int amount = int.Parse(resourceAmount.text);
            if (amount > 0)
            {
                enableButton(uiObject);
                enableButton(AddButton.gameObject);
            }
            else
            {
                disableButton(uiObject);
                disableButton(AddButton.gameObject);
            }

            if (bc is CraftedCraftable)
            {
                CraftedCraftable cc = bc as CraftedCraftable;
                if (isCraftable(cc))
                {
                    enableButton(CraftAgainButton.gameObject);
                }
                else
                {
                    disableButton(CraftAgainButton.gameObject);
                }
            }
        }

        /// <summary>
        /// The first time a resource is focused, this clears its new flag in the inventory, hides
        /// child 3 and raises onNewLabelChanged; later focuses change nothing.
        /// </summary>
        private void markAsSeen(BaseCraftable item, GameObject uiObject)
        {
            RepositoryItem ri = GameView.Instance.Inventory.GetItemByID(item.ItemID);
            if (!ri.SeenInInventory)
            {
                GameView.Instance.Inventory.SetItemSeen(item.ItemID);
                uiObject.transform.GetChild(3).gameObject.SetActive(false);

                if (onNewLabelChanged != null)
                    onNewLabelChanged();
            }
        }

        #endregion

        #region INVENTIONS 

        /// <summary>
        /// Empties the bench, then places each recipe entry through PutInSlot, so the usual count
        /// and tutorial checks apply. Every entry needs a spawned button in its group container for
        /// the lookup to succeed. Only airplane parts switch back to the crafting panel.
        /// </summary>
        private void PrepareSelectedResourceForCrafting(CraftedCraftable item)
        {
            resetWorkbench();
            foreach (BaseCraftable b in item.Receipe)
            {
                GameObject go = getResourceUIButton(b.ItemID, b.Category);
                PutInSlot(b.ItemID, go);
            }
            myAudioSource.PlayOneShot(PlaceInSlot);
            if(item.Category == MaterialGroup.AIRPLANE_PART){
                GoToCrafting();
            }
        }

        /// <summary>
        /// Rebuilds the invention buttons from the CraftedCraftable entries in the airplane part
        /// group that are not excluded and have an inventory entry, sorted by SortNumber. An
        /// entry's position in that sorted list decides its weapon row in spawnInvention.
        /// </summary>
        private void populateInventions()
        {

            clearChildren(InventionsContainer_Weapons_Top);
            clearChildren(InventionsContainer_Weapons_Middle);
            clearChildren(InventionsContainer_Weapons_Bottom);

            clearChildren(InventionsContainer_Airplaneparts);
            inventedCraftables = new List<CraftedCraftable>();
            foreach (BaseCraftable item in allResources)
            {
                if (!(item is CraftedCraftable)) continue;
                if(excludedItemIDs.Contains(item.ItemID)) continue;
                if((item as CraftedCraftable).Category != MaterialGroup.AIRPLANE_PART) continue;
                RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(item.ItemID);
                if (repoItem == null) continue;
                inventedCraftables.Add(item as CraftedCraftable);
            }
            inventedCraftables = inventedCraftables.OrderBy(x => x.SortNumber).ToList();
            spawnInventions(inventedCraftables);
        }

        private void spawnInventions(List<CraftedCraftable> inventions)
        {
            if (inventions.Count <= 0)
            {
            }
            for (int i = 0; i < inventions.Count; i++)
            {
                spawnInvention(inventions[i], i);
            }
        }

        /// <summary>
        /// Example with the default limits 8 and 16: index 12 lands in the middle row, and a
        /// negative index falls through to the bottom row.
        /// </summary>
        private Transform getWeaponContainer(int index)
        {
            if (index >= 0 && index <= WeaponsTopMaxIndex)
            {
                return InventionsContainer_Weapons_Top;
            }
            else if (index > WeaponsTopMaxIndex && index <= WeaponsMiddleMaxIndex)
            {
                return InventionsContainer_Weapons_Middle;
            }
            else
            {
                return InventionsContainer_Weapons_Bottom;
            }
        }

        /// <summary>
        /// Places the button by FinalItemGroup: NONE and WEAPON use the row for index, AIRPLANEPART
        /// uses the airplane part container, and any other value leaves it unparented. Its look
        /// follows ownership: an owned item shows the shop image with a count badge above 1, an
        /// invented but unowned one shows the blueprint, and otherwise the unknown image shows and
        /// the button is disabled. Only items ever owned open a description on click.
        /// </summary>
        private void spawnInvention(CraftedCraftable _invention, int index)
        {
            GameObject idea = Instantiate(InventionButtonPrefab, this.transform.position, Quaternion.identity);
            idea.name = "Invention_" + _invention.ItemID;

            ILocalizable idea_NameLoc = idea.transform.GetChild(1).GetChild(0).GetComponent<ILocalizable>();
            idea_NameLoc.Set(_invention.DisplayName);

            switch (_invention.FinalItemGroup)
            {
                case CraftedCraftable.FinalItemGroupEnum.NONE:
                    var container = getWeaponContainer(index);
                    idea.transform.SetParent(container);
                break;
                case CraftedCraftable.FinalItemGroupEnum.WEAPON:
                    container = getWeaponContainer(index);
                    idea.transform.SetParent(container);
                break;
                case CraftedCraftable.FinalItemGroupEnum.AIRPLANEPART:
                    idea.transform.SetParent(InventionsContainer_Airplaneparts);
                break;
            }
            idea.transform.localPosition = Vector3.zero;
            idea.transform.localScale = Vector3.one;

            RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(_invention.ItemID);
            Image imageComp = idea.GetComponent<Image>();

            Button buttonComponent = idea.transform.GetComponent<Button>();
            if (repoItem.EverOwned)
            {
                buttonComponent.onClick.AddListener(() =>
                {
                    lastSelectedDetail = idea;
                    ShowDescription(_invention);
                });
            }

            GameObject labelBG = idea.transform.GetChild(2).gameObject;
            Text NumberLabel = labelBG.transform.GetChild(0).GetChild(0).GetComponent<Text>();
            if (repoItem.NumOwned > 0)
            {
                if (repoItem.NumOwned > 1)
                {
                    labelBG.SetActive(true);
                    NumberLabel.text = repoItem.NumOwned.ToString();
                }
                else
                {
                    labelBG.SetActive(false);
                }
                imageComp.sprite = repoItem.model.shopPrefab;
            }
            else if (repoItem.Invented)
            {
                labelBG.SetActive(false);
                imageComp.sprite = repoItem.model.shopBlueprintPrefab;
            }
            else
            {
                labelBG.SetActive(false);
                imageComp.sprite = repoItem.model.unknownItemPrefab;
                buttonComponent.interactable = false;
            }
        }

        /// <summary>
        /// Weapons use the bottom panel and everything else the top one. Both buttons lose their
        /// listeners first, since the same panel serves every item and old listeners would still
        /// act on the previous item. Craft needs the item invented and its recipe covered by the
        /// inventory; sell needs at least one owned.
        /// </summary>
        public void ShowDescription(CraftedCraftable cc)
        {
            enterDescriptionTime = Time.time;
            currentDetailItem = cc;
            var usedDescriptionPanel = DescriptionTop;
            if (cc.FinalItemGroup == CraftedCraftable.FinalItemGroupEnum.WEAPON)
            {
                usedDescriptionPanel = DescriptionBottom;
            }

            RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(cc.ItemID);

            viewingDescription = true;
            usedDescriptionPanel.gameObject.SetActive(true);

            usedDescriptionPanel.ButtonCraft.onClick.RemoveAllListeners();
            if (isCraftable(cc) && repoItem.Invented)
            {
                usedDescriptionPanel.ButtonCraft.gameObject.SetActive(true);
                usedDescriptionPanel.ButtonCraft.interactable = true;
                // Same placement as PrepareSelectedResourceForCrafting, but this always returns to
                // the crafting panel.
                usedDescriptionPanel.ButtonCraft.onClick.AddListener(() =>
                {
                    resetWorkbench();
                    foreach (BaseCraftable item in cc.Receipe)
                    {
                        GameObject go = getResourceUIButton(item.ItemID, item.Category);
                        PutInSlot(item.ItemID, go);
                    }
                    myAudioSource.PlayOneShot(PlaceInSlot);
                    GoToCrafting();
                });
            }
            else
            {
                usedDescriptionPanel.ButtonCraft.interactable = false;
                usedDescriptionPanel.ButtonCraft.gameObject.SetActive(false);
            }

            usedDescriptionPanel.ButtonSell.onClick.RemoveAllListeners();
            if (repoItem.NumOwned > 0)
            {
                usedDescriptionPanel.ButtonSell.gameObject.SetActive(true);
                usedDescriptionPanel.ButtonSell.interactable = true;
                usedDescriptionPanel.ButtonSell.onClick.AddListener(() =>
                {
                    sellItem(cc);
                });
            }
            else
            {
                usedDescriptionPanel.ButtonSell.interactable = false;
                usedDescriptionPanel.ButtonSell.gameObject.SetActive(false);
            }

            usedDescriptionPanel.Show(cc, repoItem.Invented);
        }

        /// <summary>
        /// Sells the item through the inventory, refreshes the money label and the invention
        /// buttons, reopens the description to show the new state, reselects the item's rebuilt
        /// button by name, and saves.
        /// </summary>
        private void sellItem(CraftedCraftable cc)
        {
            GameView.Instance.Inventory.SellItem(cc.ItemID, ItemModel.ItemType.Item);
            myAudioSource.PlayOneShot(CashFlow);
            updateMoney();
            populateInventions();
            ShowDescription(cc);

            GameObject go = getInventionUIButton(cc.ItemID, cc.FinalItemGroup);
            lateSelection(go);

            Evdarel.SaveSystem.SingletonSaveSystem.Instance.SaveAll();
        }
        /// <summary>
        /// Closes the description by returning to the inventions panel, then reselects the button
        /// of the item that was shown; this overrides GoToInventions' own selection a frame later.
        /// </summary>
        public void HideDescription()
        {
            viewingDescription = false;
            GoToInventions();

            if(currentDetailItem != null)
            {
                GameObject go = getInventionUIButton(currentDetailItem.ItemID, currentDetailItem.FinalItemGroup);
                currentDetailItem = null;
                lateSelection(go);
            }
        }

        /// <summary>
        /// Finds the button by the Resource_ name that spawnResources gave it. The id must have a
        /// spawned button in that group's container.
        /// </summary>
        private GameObject getResourceUIButton(string id, MaterialGroup _mg)
        {
            RectTransform group = getResourceSlot(_mg);
            GameObject go = group.transform.Find("Resource_" + id).gameObject;
            return go;
        }

        /// <summary>
        /// Weapons are searched in the top, middle and bottom rows in turn, and airplane parts in
        /// their own container. Any other group returns this component's own GameObject.
        /// </summary>
        private GameObject getInventionUIButton(string id, CraftedCraftable.FinalItemGroupEnum finalItemGroup)
        {
            Transform tf = transform;
            switch(finalItemGroup)
            {
                case CraftedCraftable.FinalItemGroupEnum.WEAPON:
                    tf = InventionsContainer_Weapons_Top.transform.Find("Invention_" + id);
                    if (tf == null){
                        tf = InventionsContainer_Weapons_Middle.transform.Find("Invention_" + id);
                    }
                    if (tf == null){
                        tf = InventionsContainer_Weapons_Bottom.transform.Find("Invention_" + id);
                    }
                break;
                case CraftedCraftable.FinalItemGroupEnum.AIRPLANEPART:
                    tf = InventionsContainer_Airplaneparts.transform.Find("Invention_" + id);
                break;
            }
            return tf.gameObject;
        }

        #endregion


        #region IDEAS 

        /// <summary>
        /// Alternative idea list: every non-excluded crafted item whose recipe the inventory covers
        /// and that is not yet invented, ordered by Category and cut to maxIdeas.
        /// </summary>
        private void populateIdeas()
        {
            clearChildren(IdeasContainer);
            var ideas = new List<CraftedCraftable>();

            foreach (BaseCraftable item in allResources)
            {
                if (!(item is CraftedCraftable)) continue;


                if(excludedItemIDs.Contains(item.ItemID)) continue;
                // Test if Item is Craftable

                bool craftable = isCraftable(item as CraftedCraftable);
                if (craftable)
                {
                    // Test if the Item is not invented yet
                    RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(item.ItemID);

                    bool inventable = repoItem == null ? true : !repoItem.Invented;
                    if (inventable)
                    {
                        ideas.Add(item as CraftedCraftable);
                    }
                }
            }

            ideas = ideas.OrderBy(x => x.Category).ToList();
            spawnIdeas(ideas, maxIdeas);
        }

        /// <summary>
        /// Builds the idea strip around airplane parts not yet owned. Their craftable sub-parts are
        /// collected first, until maxIdeas distinct entries exist, and sorted by descending Rarity.
        /// Craftable unowned parts are then appended in ascending Rarity, up to the cap. After
        /// duplicates are dropped and the list is reversed, the strip shows those parts first,
        /// highest Rarity first, followed by the sub-parts, lowest Rarity first.
        /// </summary>
        private void populateIdeasJeremyStyle()
        {
            clearChildren(IdeasContainer);
            var ideas = new List<CraftedCraftable>();
            var planeParts = new List<CraftedCraftable>();
            foreach (BaseCraftable bc in allResources)
            {
                if(bc.Category != MaterialGroup.AIRPLANE_PART) continue;
                // Parts without an inventory entry are skipped.
                RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(bc.ItemID);
                // not owned
                if (repoItem != null && repoItem.NumOwned < 1)
                {
                    planeParts.Add(bc as CraftedCraftable);
                }
            }
            planeParts = planeParts.OrderBy(ap => ap.Rarity).ToList();

            foreach (CraftedCraftable ap in planeParts)
            {
                // The cap is checked before each part, so the last part's sub-parts can push the
                // list past maxIdeas; spawnIdeas trims the excess.
                if (getUniqueCount(ideas) >= maxIdeas)
                {
                    break;
                }
                var list = getListOfCraftables(ap, 0);
                ideas.AddRange(list);
            }

            ideas = ideas.OrderBy(ap => ap.Rarity).ToList();
            ideas.Reverse();
            foreach (CraftedCraftable ap in planeParts)
            {
                if (isCraftable(ap))
                {
                    ideas.Add(ap);
                    if (getUniqueCount(ideas) >= maxIdeas)
                    {
                        break;
                    }
                }
            }

            // Preserve order and remove duplicates
            ideas = removeDuplicates(ideas);
            ideas.Reverse();
            ideas = removeDuplicates(ideas);

            spawnIdeas(ideas, maxIdeas);
        }

        /// <summary>
        /// Counts distinct entries using List.Contains.
        /// </summary>
        private int getUniqueCount(List<CraftedCraftable> listToCheck)
        {
            List<CraftedCraftable> uniqueList = new List<CraftedCraftable>();
            foreach (CraftedCraftable c in listToCheck)
            {
                if (!uniqueList.Contains(c))
                {
                    uniqueList.Add(c);
                }
            }
            return uniqueList.Count();
        }

        /// <summary>
        /// Keeps the first occurrence of each entry and preserves order. Example: [A, B, A, C]
        /// becomes [A, B, C].
        /// </summary>
        private List<CraftedCraftable> removeDuplicates(List<CraftedCraftable> craftables)
        {
            List<CraftedCraftable> uniqueList = new List<CraftedCraftable>();
            foreach (CraftedCraftable c in craftables)
            {
                if (!uniqueList.Contains(c))
                {
                    uniqueList.Add(c);
                }
            }
            return uniqueList;
        }

        /// <summary>
        /// Finds the nearest sub-parts of craftable that can be crafted now. A non-airplane item
        /// the inventory can craft comes back alone if it is not owned, and as an empty list if it
        /// is. Otherwise each crafted recipe entry is checked: if the inventory covers it, it is
        /// added when fewer are owned than craftable's recipe needs; if not, the search descends
        /// into its recipe. Raw materials are skipped. Example: part P needs [G, G, S], G is
        /// craftable and one G is owned, so G is added and S is searched further.
        /// </summary>
        private List<CraftedCraftable> getListOfCraftables(CraftedCraftable craftable, int currentCount)
        {
            List<CraftedCraftable> list = new List<CraftedCraftable>();
            RepositoryItem repoItem = null;

            if (craftable != null && isCraftable(craftable) && craftable.Category != MaterialGroup.AIRPLANE_PART)
            {
                repoItem = GameView.Instance.Inventory.GetItemByID(craftable.ItemID);
                if (repoItem == null || repoItem.NumOwned < 1)
                {
                    list.Add(craftable);
                    currentCount++;
                    if (getUniqueCount(list) >= maxIdeas)
                    {
                        return list;
                    }
                }
            }
            else
            {
                foreach (BaseCraftable item in craftable.Receipe)
                {
                    if (!(item is CraftedCraftable)) continue;


                    CraftedCraftable potentialItem = item as CraftedCraftable;

                    if (isCraftable(potentialItem))
                    {
                        repoItem = GameView.Instance.Inventory.GetItemByID(potentialItem.ItemID);

                        if (!list.Contains(potentialItem))
                        {
                            if (repoItem == null || repoItem.NumOwned < getAmount(craftable, item as CraftedCraftable))
                            {
                                list.Add(potentialItem);
                                currentCount++;
                            }
                        }

                        if (getUniqueCount(list) >= maxIdeas)
                        {
                            return list;
                        }
                    }
                    else
                    {
                        var result = getListOfCraftables(potentialItem, currentCount);
                        currentCount += result.Count;
                        list.AddRange(result);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// Counts the filled bench slots whose item id appears in cc's recipe.
        /// </summary>
        private int getCraftCorrectness(CraftedCraftable cc)
        {
            // Hints Idea by what is filled in the current workbench yet
            int matching = 0;

            List<CraftCompareHelper> checkedSlots = new List<CraftCompareHelper>();
            for (int i = 0; i < cc.Receipe.Length; i++)
            {
                checkedSlots.Add(new CraftCompareHelper(cc.Receipe[i].ItemID));
            }
            for (int i = 0; i < craftingSlots.Length; i++)
            {
                if (craftingSlots[i] == null) continue;
                CraftCompareHelper ccs = checkedSlots.Find(x => x.ItemID == craftingSlots[i].ItemID && !x.Checked);
                if (ccs != null)
                {
                    matching++;
                }
            }

            return matching;
        }

        /// <summary>
        /// Spawns at most limit ideas, in list order.
        /// </summary>
        private void spawnIdeas(List<CraftedCraftable> ideas, int limit)
        {
            if (ideas.Count <= 0)
            {
            }
            int i = 0;
            foreach (CraftedCraftable _idea in ideas)
            {
                i++;
                if (i > limit)
                {
                    // LIMIT NUMBER OF SHOWN IDEAS
                    return;
                }
                spawnIdea(_idea);
            }
        }

        /// <summary>
        /// Group badge for an idea; scrap and any group without a case fall back to the metalworks
        /// sprite.
        /// </summary>
        private Sprite getIdeaSprite(MaterialGroup mg)
        {
            switch (mg)
            {
                case MaterialGroup.PYROTECHNIQUE:
                    return this.PyrotechniquesSprite;
                case MaterialGroup.METALWORK:
                    return this.MetalworksSprite;
                case MaterialGroup.MECHANISM:
                    return this.MechanismsSprite;
                case MaterialGroup.AMMO:
                    return this.AmmoCasesSprite;
                case MaterialGroup.ADVANCED_PART:
                    return this.AdvancedPartsSprite;
                case MaterialGroup.AIRPLANE_PART:
                    return this.AirplanePartsSprite;
                default:
                    return this.MetalworksSprite;
            }

        }

        /// <summary>
        /// Builds one idea button and shows how the bench compares with its recipe. Child 3 shows
        /// while the item is not invented. Match markers at child 4 take each recipe entry's group
        /// colour. Hint markers at child 1 start black, and for each filled bench slot i they later
        /// get a success or wrong icon. A bench item matches a recipe entry only once: with recipe
        /// [A, B] and bench [A, A], slot 0 succeeds and slot 1 is wrong. Markers past the recipe
        /// length are hidden.
        /// </summary>
        private void spawnIdea(CraftedCraftable _idea)
        {
            GameObject idea = Instantiate(IdeaButtonPrefab, this.transform.position, Quaternion.identity);
            idea.name = "Idea_" + _idea.ItemID;
            idea.transform.SetParent(IdeasContainer);
            idea.transform.localPosition = Vector3.zero;
            idea.transform.localScale = Vector3.one;

            ILocalizable nameLoc = idea.transform.GetChild(2).GetChild(0).gameObject.GetComponent<ILocalizable>();
            nameLoc.Set(_idea.DisplayName);

            idea.transform.GetChild(0).gameObject.GetComponent<Image>().sprite = _idea.ItemIcon;
            idea.transform.GetChild(0).GetChild(0).gameObject.GetComponent<Image>().sprite = getIdeaSprite(_idea.Category);

            RepositoryItem repo = GameView.Instance.Inventory.GetItemByID(_idea.ItemID);

            idea.transform.GetChild(3).gameObject.SetActive(!repo.Invented);

            Transform hints = idea.transform.GetChild(1);
            Transform matches = idea.transform.GetChild(4);

            if (craftingSlots.Length >= 0)
            {
                var checkedSlots = new List<CraftCompareHelper>();
                for (int i = 0; i < _idea.Receipe.Length; i++)
                {
                    checkedSlots.Add(new CraftCompareHelper(_idea.Receipe[i].ItemID));
                }

                if (checkedSlots.Count <= 0)
                {
                }

                for (int i = 0; i < _idea.Receipe.Length; i++)
                {
                    Color c = GetColor(_idea.Receipe[i].Category);

                    hints.GetChild(i).GetComponent<Image>().color = Color.black;
                    matches.GetChild(i).GetComponent<Image>().color = c;
                }
                for (int i = 0; i < craftingSlots.Length; i++)
                {
                    if (craftingSlots[i] == null) continue;
                    CraftCompareHelper ccs = checkedSlots.Find(x => x.ItemID == craftingSlots[i].ItemID && !x.Checked);
                    Color c = GetColor(craftingSlots[i].Category);
                    c = Color.black;
                    if (ccs != null)
                    {
                        ccs.Checked = true;
                        // Hints are indexed by bench slot, not by recipe entry. Slot i is revealed
                        // after i * lightUpDelay, so with 0.2 seconds slot 0 shows at once and
                        // slot 3 after 0.6 seconds.
                        delayedLightUp(hints.GetChild(i).GetComponent<Image>(), c, i * lightUpDelay, true);
                    }
                    else
                    {
                        delayedLightUp(hints.GetChild(i).GetComponent<Image>(), c, i * lightUpDelay, false);
                    }
                }
            }

            for (int i = _idea.Receipe.Length; i < hints.childCount; i++)
            {
                hints.GetChild(i).gameObject.SetActive(false);
                matches.GetChild(i).gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Recipe group colour for the match markers; scrap, airplane parts and any group without a
        /// case use ScrapColor.
        /// </summary>
        private Color GetColor(MaterialGroup mg)
        {
            switch (mg)
            {
                default:
                    return ScrapColor;
                case MaterialGroup.METALWORK: return MetalworksColor;
                case MaterialGroup.PYROTECHNIQUE: return PyrotechniquesColor;
                case MaterialGroup.AMMO: return AmmoCasesColor;
                case MaterialGroup.MECHANISM: return MechanismsColor;
                case MaterialGroup.ADVANCED_PART: return AdvancedPartsColor;
            }
        }

        private void delayedLightUp(Image target, Color color, float delay, bool success)
        {
            StartCoroutine(delayedLightUpRoutine(target, color, delay, success));
        }
        /// <summary>
        /// After the delay, sets the hint's inner icon to success or wrong, plays the matching
        /// sound and colours the hint. StopAllCoroutines in TryToCraft cancels reveals that are
        /// still waiting.
        /// </summary>
        private IEnumerator delayedLightUpRoutine(Image target, Color color, float delay, bool success)
        {
            yield return new WaitForSeconds(delay);
            target.transform.GetChild(0).GetComponent<Image>().sprite = success ? IdeaSuccessIcon : IdeaWrongIcon;
            if(success)myAudioSource.PlayOneShot(Hint_Correct);
            if(!success)myAudioSource.PlayOneShot(Hint_Wrong);
            target.color = color;
        }

        /// <summary>
        /// True when the inventory owns at least as many of each item as the recipe lists, whatever
        /// is on the bench. Example: recipe [A, A, B] needs 2 A and 1 B, so owning a single A
        /// fails. Null entries are ignored, and an empty recipe counts as craftable.
        /// </summary>
        private bool isCraftable(CraftedCraftable potentialCraftableItem)
        {
            // Collect Item Amount inside CraftedCraftable Receipe
            Dictionary<string, int> count = new Dictionary<string, int>();
            foreach (BaseCraftable item in potentialCraftableItem.Receipe)
            {
                if (item == null) continue;
                if (!count.ContainsKey(item.ItemID))
                {
                    count.Add(item.ItemID, 1);
                }
                else
                {
                    int val = -1;
                    count.TryGetValue(item.ItemID, out val);
                    val++;
                    count.Remove(item.ItemID);
                    count.Add(item.ItemID, val);
                }
            }

            // Check if supply is sufficient
            foreach (var item in count)
            {
                int currentOwnedAmount = GameView.Instance.Inventory.GetItemByID(item.Key).NumOwned;
                if (currentOwnedAmount < item.Value)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the bench holds exactly the recipe's items with the same counts, in any slot
        /// order. Example: recipe [A, A, B] matches bench [B, A, A] but not [A, B] or [A, A, B, B].
        /// The length test against the number of filled slots comes before the per-item counts.
        /// </summary>
        private bool isCraftableFromWorkbench(CraftedCraftable potentialCraftableItem)
        {
            // Collect Item Amount inside CraftedCraftable Receipe
            Dictionary<string, int> count = new Dictionary<string, int>();
            foreach (BaseCraftable item in potentialCraftableItem.Receipe)
            {
                if (item == null) continue;
                if (!count.ContainsKey(item.ItemID))
                {
                    count.Add(item.ItemID, 1);
                }
                else
                {
                    int val = -1;
                    count.TryGetValue(item.ItemID, out val);
                    val++;
                    count.Remove(item.ItemID);
                    count.Add(item.ItemID, val);
                }
            }
            int itemsOnBench = getItemsOnBench();
            if (potentialCraftableItem.Receipe.Length != itemsOnBench)
            {
                return false;
            }

            // Check if the workbench holds exactly the receipe
            foreach (var item in count)
            {
                int currentOwnedAmount = getAmountOnWorkbench(item.Key);
                if (currentOwnedAmount != item.Value)
                {
                    return false;
                }
            }
            return true;
        }

        private int getItemsOnBench()
        {
            int counter = 0;
            for (int i = 0; i < craftingSlots.Length; i++)
            {
                if (craftingSlots[i] == null) continue;
                counter++;
            }
            return counter;
        }
        /// <summary>
        /// Counts how many filled slots hold itemID.
        /// </summary>
        private int getAmountOnWorkbench(string itemID)
        {
            int amount = 0;
            for (int i = 0; i < craftingSlots.Length; i++)
            {
                if (craftingSlots[i] == null) continue;
                if (craftingSlots[i].ItemID == itemID)
                {
                    amount++;
                }
            }
            return amount;
        }

        /// <summary>
        /// Counts how many entries of toCheck's recipe are toCount itself, compared with ==; the
        /// idea builder uses it to tell how many of a sub-part a recipe needs.
        /// </summary>
        private int getAmount(CraftedCraftable toCheck, CraftedCraftable toCount)
        {
            int count = 0;
            for (int i = 0; i < toCheck.Receipe.Length; i++)
            {
                if (toCheck.Receipe[i] == null) continue;
                if (toCheck.Receipe[i] == toCount)
                {
                    count++;
                }
            }

            return count;
        }

        #endregion

        #region ADDING/REMOVING RESOURCES TO WORKBENCH 

        /// <summary>
        /// Places one unit of itemID in the next free slot. It refuses during a craft, during the
        /// tutorial for ids outside the starting weapon's StringReceipe, when the button is
        /// missing, when the outer count shows 0 because every owned unit is already on the bench,
        /// and when the bench is full. Example: owning 2 of an item, two placements drop its count
        /// to 0 and a third is refused.
        /// </summary>
        public void PutInSlot(string itemID, GameObject _self)
        {
            if (craftingInProgress) return;
            CraftedCraftable cc;
            if (tutCompleted < 1)
            {
                cc = (CraftedCraftable)allResources.Find(it => it.ItemID == GameModeSettings.Current.Start_Primary_Weapon);
                if (!cc.StringReceipe.Contains(itemID))
                {
                    return;
                }
            }

            RepositoryItem item = GameView.Instance.Inventory.GetItemByID(itemID);
            int amount = 0;

            GameObject go = null;
            resourceItems.TryGetValue(itemID, out go);
            if (go == null) return;
            Text resourceAmount = go.transform.GetChild(2).GetComponent<Text>();
            amount = int.Parse(resourceAmount.text);

            if (amount > 0 && item.NumOwned > 0)
            {
                Image slot = getFreeSlot();
                if (slot == null) return;
                var resourceName = slot.transform.GetChild(0).gameObject.GetComponent<Text>();

                if (slot == null) return;

                slot.name = itemID;

                // getFreeSlot has already advanced currentSlot, so currentSlot - 1 is the slot
                // whose image it just returned.
                craftingSlots[currentSlot - 1] = ItemManagerView.Instance.GetCraftable(itemID);
                resourceName.text = GameView.Instance.LanguageManager.Get(item.model.name);
                decreaseResourceAmount(itemID);

                if (onSlotFilled != null)
                    onSlotFilled(item);

                myAudioSource.PlayOneShot(PlaceInSlot);
                slot.sprite = item.model.shopPrefab;

                var bc = allResources.Find(it => it.ItemID == itemID);
                updateInteractions(_self, bc);
                CraftPriceInfo.text = getCraftingPriceOfWorkbench().ToString();
            }
        }

        /// <summary>
        /// Hides both indicator children under the first child of each tab button, for one tab
        /// fewer than the MaterialGroup member count, and hides the empty panel.
        /// </summary>
        private void deselectAllResourceTab()
        {
            EmptyPanel.gameObject.SetActive(false);
            for (int i = 0; i < System.Enum.GetValues(typeof(MaterialGroup)).Length - 1; i++)
            {
                Transform tt = ResourceButtonsContainer.GetChild(i).GetChild(0).transform;
                tt.gameObject.transform.GetChild(0).gameObject.SetActive(false);
                tt.gameObject.transform.GetChild(1).gameObject.SetActive(false);
            }

        }

        /// <summary>
        /// Marks tab _mg, shows its resource list, raises onResourceTabSelected and moves the
        /// selection to the tab's first interactable button. The selection is skipped while the
        /// event system is off or is already applying a selection.
        /// </summary>
        public void ActivateResourceTab(int _mg)
        {
            MaterialGroup mgEnum = (MaterialGroup)_mg;

            deselectAllResourceTab();
            activeTab = _mg;
            Transform tt = ResourceButtonsContainer.GetChild(_mg).GetChild(0).transform;
            tt.gameObject.transform.GetChild(0).gameObject.SetActive(true);
            tt.gameObject.transform.GetChild(1).gameObject.SetActive(true);

            if (activateResourceTab(mgEnum))
            {
                if (onResourceTabSelected != null) onResourceTabSelected(mgEnum);
                updateResourceNavigation();

                if (firstActiveResource != null && currentEventSystem.enabled && !currentEventSystem.alreadySelecting)
                {
                    currentEventSystem.SetSelectedGameObject(firstActiveResource.gameObject);
                }
            }
        }

        public void SelectResourceTab(int _mg)
        {
        }

        /// <summary>
        /// Shows the grandparent panel of the chosen group's container and hides the other five.
        /// Groups without a case, such as airplane parts, leave every panel as it was, and the
        /// method returns true in every case.
        /// </summary>
        private bool activateResourceTab(MaterialGroup _mg)
        {
            switch (_mg)
            {
                case MaterialGroup.SCRAP_MATERIAL:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(true);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(false);
                    break;
                case MaterialGroup.METALWORK:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(true);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(false);
                    break;
                case MaterialGroup.PYROTECHNIQUE:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(true);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(false);
                    break;
                case MaterialGroup.AMMO:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(true);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(false);
                    break;
                case MaterialGroup.MECHANISM:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(true);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(false);
                    break;
                case MaterialGroup.ADVANCED_PART:
                    ResourcesContainer_Scrap.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Metalworks.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.SetActive(false);
                    ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.SetActive(true);
                    break;
            }
            return true;
        }

        /// <summary>
        /// Points the tab button's down move at the first Selectable under the group's panel. An
        /// empty container, or a group without a case, leaves the button's navigation unchanged.
        /// </summary>
        private void setOnDownNavigation(Button b, MaterialGroup _mg)
        {
            Navigation navigation = b.navigation;
            switch (_mg)
            {
                case MaterialGroup.SCRAP_MATERIAL:
                    if (ResourcesContainer_Scrap.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_Scrap.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
                case MaterialGroup.METALWORK:
                    if (ResourcesContainer_Metalworks.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_Metalworks.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
                case MaterialGroup.PYROTECHNIQUE:
                    if (ResourcesContainer_Pyrotechnics.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_Pyrotechnics.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
                case MaterialGroup.AMMO:
                    if (ResourcesContainer_AmmoCases.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_AmmoCases.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
                case MaterialGroup.MECHANISM:
                    if (ResourcesContainer_Mechanisms.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_Mechanisms.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
                case MaterialGroup.ADVANCED_PART:
                    if (ResourcesContainer_AdvancedParts.childCount <= 0) return;
                    navigation.selectOnDown = ResourcesContainer_AdvancedParts.transform.parent.parent.gameObject.GetComponentInChildren<Selectable>();
                    break;
            }
            b.navigation = navigation;
        }

        /// <summary>
        /// Reserves the next slot: it returns Workbench_Slots[currentSlot] and advances
        /// currentSlot, or returns null when all five are full. It also refreshes the ready flags
        /// and the craft and remove prompts. Example: with one item placed, the call returns slot
        /// image 1, sets currentSlot to 2 and enables crafting.
        /// </summary>
        private Image getFreeSlot()
        {
            int savedIndex = currentSlot;
            if (currentSlot < 5)
            {
                currentSlot++;
            }
            if (currentSlot > 0)
            {
                readyToRemove = true;
                readyToReset = true;
            }
            if (currentSlot >= 2)
            {
                readyToCraft = true;
            }
            else
            {
                readyToCraft = false;
            }

            CraftingInteractionConsole.gameObject.SetActive(readyToCraft);
            RemoveInteractionConsole.gameObject.SetActive(readyToRemove);
            if (savedIndex < 5)
            {
                return Workbench_Slots[savedIndex];
            }
            return null;
        }

        /// <summary>
        /// Public access to the container that holds a group's resource buttons.
        /// </summary>
        public RectTransform GetResourceSlot(MaterialGroup _mg)
        {
            return getResourceSlot(_mg);
        }

        /// <summary>
        /// True if any resource of the group is invented in the inventory; every resource in the
        /// group needs an inventory entry for this scan and the two below.
        /// </summary>
        private bool hasInventedItems(MaterialGroup _mg)
        {
            var list = allResources.Where(it => it.Category.Equals(_mg)).ToList();
            foreach (var item in list)
            {
                RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(item.ItemID);
                if (repoItem.Invented)
                {
                    return true;
                }
            }
            return false;
        }


        private bool hasItems(MaterialGroup _mg)
        {
            var list = allResources.Where(it => it.Category.Equals(_mg)).ToList();
            foreach (var item in list)
            {
                RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(item.ItemID);
                if (repoItem.NumOwned > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only owned resources count as new; unowned ones are skipped even if they were never
        /// seen.
        /// </summary>
        private bool hasNewItems(MaterialGroup _mg)
        {
            var list = allResources.Where(it => it.Category.Equals(_mg)).ToList();
            foreach (var item in list)
            {
                RepositoryItem repoItem = GameView.Instance.Inventory.GetItemByID(item.ItemID);
                if (repoItem.NumOwned < 1)
                    continue;

                if (!repoItem.SeenInInventory)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Any group without its own container, including airplane parts, falls back to the scrap
        /// container.
        /// </summary>
        private RectTransform getResourceSlot(MaterialGroup _mg)
        {
            switch (_mg)
            {
                default:
                case MaterialGroup.SCRAP_MATERIAL:
                    return ResourcesContainer_Scrap;
                case MaterialGroup.METALWORK:
                    return ResourcesContainer_Metalworks;
                case MaterialGroup.PYROTECHNIQUE:
                    return ResourcesContainer_Pyrotechnics;
                case MaterialGroup.AMMO:
                    return ResourcesContainer_AmmoCases;
                case MaterialGroup.MECHANISM:
                    return ResourcesContainer_Mechanisms;
                case MaterialGroup.ADVANCED_PART:
                    return ResourcesContainer_AdvancedParts;
            }
        }

		/// <summary>
		/// Public wrappers over the private toggles that disableTutorial uses to unlock the tabs,
		/// the resources and the back button.
		/// </summary>
		public void SetResourceTabInteraction(bool interactable)
		{
			setResourceTabInteraction(interactable);
		}
        private void setResourceTabInteraction(bool interactable)
        {
            Button[] buttons = ResourceButtonsContainer.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }
        }

		public void SetResourcesInteraction(bool interactable)
		{
			setResourcesInteraction(interactable);
		}		
        /// <summary>
        /// Sets Button.interactable on every resource button in the six group containers. Unlike
        /// enableButton and disableButton, this blocks or allows clicks and navigation rather than
        /// only changing the tint.
        /// </summary>
        private void setResourcesInteraction(bool interactable)
        {
            Button[] buttons = ResourcesContainer_Scrap.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }

            buttons = ResourcesContainer_Metalworks.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }

            buttons = ResourcesContainer_Pyrotechnics.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }

            buttons = ResourcesContainer_AmmoCases.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }

            buttons = ResourcesContainer_AdvancedParts.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }

            buttons = ResourcesContainer_Mechanisms.GetComponentsInChildren<Button>();
            foreach (Button b in buttons)
            {
                b.interactable = interactable;
            }
        }

		public void SetBackButtonInteraction(bool interactable)
		{
			setBackButtonInteraction(interactable);
		}
        private void setBackButtonInteraction(bool interactable)
        {
            BackButton.GetComponent<Button>().interactable = interactable;
        }
        #endregion
    }
}
