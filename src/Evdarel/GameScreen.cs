/*
 * Drives the in-level HUD. It listens to static game events (oil, money, level built, game mode,
 * boss entering and leaving, trade prompts) and to the player's health and weapon events, and
 * writes values into a single-player and a co-op set of widgets, choosing by the current player
 * style. Game-state changes arrive in onGameStateChanged, which shows or hides the screen,
 * switches cameras and wires the low-health warning. Rewired delegates for holding dive and
 * holding to skip the tutorial are added in OnEnable and removed in OnDisable, while Update runs
 * the timed-mode countdown. Coroutines animate the ability banner, the health warning and a
 * timed-weapon bar, and each is kept in a field so a new run can stop the old one.
 */
using System.Collections;
using Rewired;
using Evdarel.Data;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Evdarel.Items;

namespace Evdarel
{
	public class GameScreen : UISubCanvas
	{
		/// <summary>
		/// Rewired action ids polled by OnDive and OnSkipTutorial; they are passed straight to
		/// AddInputEventDelegate and RemoveInputEventDelegate as the action to listen for.
		/// </summary>
		private const int DiveActionId = 19;
		private const int SkipTutorialActionId = 22;

		/// <summary>
		/// Rewired player for PlayerID, fetched in Awake, or lazily by RegisterInputDive and
		/// UnregisterInputDive if those run first; only player 0 drives dive and skip.
		/// </summary>
		private Player playerinput;
		private int PlayerID = 0;

        /// <summary>
        /// Set in Awake only while still null, so the first GameScreen to wake keeps the slot and
        /// later ones never replace it.
        /// </summary>
        public static GameScreen Instance;

        [Header("Special Ability Announcement")]
        public RectTransform SpecialAbilityAnnouncer;
        public Image SpecialAbility_Boost;
        public Image SpecialAbility_Overdrive;
        public Image SpecialAbility_Rage;
        public Image SpecialAbility_Reflect;
        public Image SpecialAbility_SlowDown;
        public Image SpecialAbility_Standoff;
        public AnimationCurve FlyInEasing;
        public float FlyInDuration;
        public AnimationCurve FlyOutEasing;
        public float FlyOutDuration;

		public Text healthText;
		public Text oilText;
		public Text moneyText;
		public GameObject WeaponObjectContainer;
		public GameObject[] weaponObjects;
		public GameObject[] weaponAlternateObjects;
		public GameObject[] harpoonObjects;
        public GameObject WeaponObjectToTrade;
        public Text WeaponObjectToTradePrice;

        [Header("Launch animation")]
		public GameObject animatedCamera;
		public GameObject staticCamera;
		/// <summary>
		/// Single-player plane, assigned by SetPlayer from LevelView.Player0; OnHealthChanged,
		/// OnDive and the time-limit dive in Update all read it.
		/// </summary>
		private PlayerView player;
		public Animation LaunchAnimation;

		/// <summary>
		/// Seconds the dive button has been held in the current press; OnDive fires the dive once
		/// it passes one second, and resetDiveTimer zeroes it.
		/// </summary>
		private float diveTimer;
		public Image DiveTimerBar;

        public RectTransform TempPanel;
        public Image TempBar;

        public RectTransform InteractableInfo;
        public RectTransform PositionSwitcher;
        public Image PositionSwitcherTop;
        public Image PositionSwitcherBottom;

        public RectTransform PressToPlay;

        public float PositionSwitchTime = 1f;

        [Header("ReturnHome Warning")]
        public GameObject ReturnHomeContainer;
        /// <summary>
        /// Running show or hide coroutine of the low-health banner, kept so a new transition can
        /// stop the one in progress; each routine clears it when it finishes.
        /// </summary>
        private IEnumerator returnWarningCacheRoutine;
        public AnimationCurve TransitionEasing;
        public Image returnHomeBackground;
        public float TransitionDuration = 0.4f;
        /// <summary>
        /// Background colour captured in onLowHealth before it is made transparent; the show
        /// routine fades back to it and both hide paths restore it.
        /// </summary>
        private Color originalBackgroundColor;
        /// <summary>
        /// Wrapper rest position captured in Awake; the off-screen position used by the warning
        /// animations is derived from it by doubling y.
        /// </summary>
        private Vector2 originalWrapperPos;
        public RectTransform Wrapper;
        public float SlowestBlinkSpeed;
        public float FastestBlinkSpeed;
        private float currentBlinkSpeed;
        public StandardUIBlinker[] Blinkers;
        /// <summary>
        /// True from showHealthWarning until hideHealthWarning; onLowHealth and onSafeHealth use it
        /// to ignore repeated notifications.
        /// </summary>
        private bool healthWarningShown;
        [Header("Exhibition Addition")]
        public RectTransform MainGame;
        public RectTransform TimeLimitGame;
        /// <summary>
        /// fillBar and numericTime are looked up in Start as children 0 and 2 of TimeLimitGame, so
        /// that child order must be kept.
        /// </summary>
        private Image fillBar;
        private Text numericTime;
        public Gradient TimeLimitBarColor;
        /// <summary>
        /// Seconds left in the timed run, recomputed each Update as the limit minus gameTimeLimit.
        /// </summary>
        private float timeLeft;
        [Header("Boss Config Singleplayer")]
        public RectTransform BossHealthPanel;
        public Image BossHealthFill;
        public Text BossName;
        public RectTransform BossHealthStagesPanel;
        [Header("Tutorial Config")]
        public RectTransform TutorialPanels;
        public RectTransform Skipper;
        public Image SkipFill;
        /// <summary>
        /// Seconds the skip button has been held; reset to zero on any frame that reports it
        /// released.
        /// </summary>
        float skipTime;
        [SerializeField]
        float TimeToSkip = 1.5f;

        /// <summary>
        /// Boss whose health the bar shows; updateBossHealth reads it instead of the event
        /// arguments.
        /// </summary>
        private ISkyActorView currentBossHealth;

        [Header("Multiplayer References")]
        public GameObject animatedCameraCoop;
        public GameObject staticCameraCoop;
        private PlayerCoopView playerCoop;
        public Animation LaunchAnimationCoop;
        public Text healthTextCoop;
        public Text oilTextCoop;
        public Text moneyTextCoop;
        public Text scrapTextCoop;
        public Image hyperFuelFill;
        public RectTransform P1Panel;
        public RectTransform P2Panel;
        public RectTransform P3Panel;
        public RectTransform P4Panel;
        [Header("Boss Config Singleplayer")]
        public RectTransform BossHealthPanelCoop;
        public Image BossHealthFillCoop;
        public Text BossNameCoop;
        public RectTransform BossHealthStagesPanelCoop;
        /// <summary>
        /// Set true by RegisterInputDive and false by UnregisterInputDive; the delegates added in
        /// OnEnable do not change it.
        /// </summary>
        private bool diveInputRegistered;
        /// <summary>
        /// Despite the name, holds elapsed seconds of the timed run: Update adds deltaTime to it
        /// and wraps it to zero at the limit, and onGameModeChanged and resetGameTime also zero it.
        /// </summary>
        private float gameTimeLimit=  0f;
        /// <summary>
        /// Timed-weapon countdown started by WeaponDuration, kept so a restart or
        /// ResetWeaponDuration can stop it.
        /// </summary>
        private IEnumerator weaponDurationRoutine;
        /// <summary>
        /// Fraction of the time limit still left, from 1 at the start down to 0; it is also the key
        /// into TimeLimitBarColor.
        /// </summary>
        private float linearTimeLeft = 1f;

        public bool DiveInputRegistered { get => diveInputRegistered;}
        /// <summary>
        /// Current run's encyclopedia entries filtered to pickup entries; rebuilt on each read, so
        /// UpdateScrapUI always counts the live run.
        /// </summary>
        EncyclopediaList CurrentRunPickups
        {
            get
            {
                return Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>();
            }
        }
        /// <summary>
        /// Subscribes to static events, so the matching removals in UnregisterEvents, run from
        /// OnDestroy, are needed to stop static events calling a destroyed screen. The co-op scrap
        /// event is hooked only if the style is ZEPPELIN_COOP when Awake runs.
        /// </summary>
        private void RegisterEvents()
        {
            GameStatusManagerModel.OnOilChanged += OnOilChanged;
            GameStatusManagerModel.OnMoneyChanged += OnMoneyChanged;
            LevelView.OnLevelBuilt += SetPlayer;
            GameModeSettings.OnGameModeChanged += onGameModeChanged;
            EnemyNotifier.OnBossInBound += OnBossInBound;
            EnemyNotifier.OnBossOutBound += OnBossOutBound;
            TradeInterface.OnTradable += onTradable;

            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
            {
                GameView.Instance.LevelView.PlayerCoop.OnScrapCollected += onScrapCollected;
            }
		}

        private void onScrapCollected()
        {
            UpdateScrapUI();
        }

        /// <summary>
        /// Counts the current run's pickup entries of type ITEM_FULLITEM and shows the count in the
        /// co-op scrap text. Every matching entry is added to the list, so an ID appearing twice
        /// counts twice; with no pickups the text shows 0.
        /// </summary>
        public void UpdateScrapUI()
        {
            List<string> pickups = new List<string>();
            foreach (IEncyclopediaPickupEntry item in CurrentRunPickups)
            {
                if (item.GetLootType() == Loot.LootType.ITEM_FULLITEM)
                {
                    pickups.Add(item.GetID());
                }
            }

            scrapTextCoop.text = pickups.Count.ToString();
        }

        /// <summary>
        /// Mirrors RegisterEvents, and also removes the health and weapon handlers that SetPlayer
        /// added to the single-player plane.
        /// </summary>
        private void UnregisterEvents()
        {
            if (player != null)
            {
                player.UnregisterHealthChanged(OnHealthChanged);
                player.OnWeaponChanged -= onWeaponChanged;
            }

            if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
            {
                GameView.Instance.LevelView.PlayerCoop.OnScrapCollected -= onScrapCollected;
            }

            TradeInterface.OnTradable -= onTradable;

            GameStatusManagerModel.OnOilChanged -= OnOilChanged;
            GameStatusManagerModel.OnMoneyChanged -= OnMoneyChanged;
            LevelView.OnLevelBuilt -= SetPlayer;
            GameModeSettings.OnGameModeChanged -= onGameModeChanged;
            EnemyNotifier.OnBossInBound -= OnBossInBound;
            EnemyNotifier.OnBossOutBound -= OnBossOutBound;
        }

        /// <summary>
        /// Shows the interaction hint only for an oil trade interface whose first flag is true and
        /// second false; any other trade event, from any interface, hides it. For example, an oil
        /// interface sending (true, true) hides the hint.
        /// </summary>
        private void onTradable(object sender, EventArgs<bool, bool> e)
        {
            if (sender is TradeInterfaceOil && e.Value == true && e.Value2 == false)
            {
                InteractableInfo.gameObject.SetActive(true);
            }
            else
            {
                InteractableInfo.gameObject.SetActive(false);
            }
        }
        /// <summary>
        /// Shows the container and only the child at index, hiding its siblings. An index outside
        /// 0..childCount-1 leaves every child hidden while the container itself stays visible.
        /// </summary>
        public void ShowTutorialPanel(int index)
        {

            TutorialPanels.gameObject.SetActive(true);
            for (int i = 0; i < TutorialPanels.childCount; i++)
            {
                if (i == index)
                {
                    TutorialPanels.GetChild(i).gameObject.SetActive(true);
                    
                }
                else
                {
                    TutorialPanels.GetChild(i).gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides every child first and then the container, so the next ShowTutorialPanel starts
        /// from an all-hidden set.
        /// </summary>
        public void HideTutorialPanels()
        {
            for (int i = 0; i < TutorialPanels.childCount; i++)
            {

                TutorialPanels.GetChild(i).gameObject.SetActive(false);

            }
            TutorialPanels.gameObject.SetActive(false);
        }
        /// <summary>
        /// Subscribes to the boss's health events, remembers it for updateBossHealth and sets the
        /// bar before showing the panels. Fill is health over max, clamped to 0..1 by InverseLerp:
        /// 300 of 1200 gives 0.25.
        /// </summary>
        private void OnBossInBound(ISkyActorView skyact,string bossName)
        {
            skyact.OnHealthChanged += updateBossHealth;
            currentBossHealth = skyact;
            var normaLife = Mathf.InverseLerp(0, currentBossHealth.MaxHealth, currentBossHealth.CurrentHealth);
            setBossHealthFill(normaLife);
            showBossHealth(skyact,bossName);
        }

        /// <summary>
        /// Removes the handler from the leaving actor; currentBossHealth keeps pointing at it until
        /// the next boss enters.
        /// </summary>
        private void OnBossOutBound(ISkyActorView skyact)
        {
            skyact.OnHealthChanged -= updateBossHealth;
            hideBossHealth();
        }

        /// <summary>
        /// Ignores the event value and recomputes the fill from currentBossHealth, so the result
        /// follows whichever boss that field holds.
        /// </summary>
        private void updateBossHealth(object sender, EventArgs<float> e)
        {
            var normaLife = Mathf.InverseLerp(0, currentBossHealth.MaxHealth, currentBossHealth.CurrentHealth);
            setBossHealthFill(normaLife);
        }

        /// <summary>
        /// Writes both the single-player and the co-op bar whatever the style, so whichever one is
        /// visible stays current.
        /// </summary>
        private void setBossHealthFill(float fill)
        {
            BossHealthFillCoop.fillAmount = fill;
            BossHealthFill.fillAmount = fill;
        }

        private void hideBossHealth()
        {
            BossHealthPanelCoop.gameObject.SetActive(false);
            BossHealthPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Sets the localized name on both panels and shows them, then builds stage markers for the
        /// two boss kinds it recognises; any other boss gets the bar with whatever markers are
        /// already there. Markers are rebuilt only when a panel's child count differs from the
        /// stage count.
        /// </summary>
        private void showBossHealth(ISkyActorView skyact, string bossName)
        {
            BossName.text = GameView.Instance.LanguageManager.Get(bossName);
            BossHealthPanel.gameObject.SetActive(true);
            BossNameCoop.text = GameView.Instance.LanguageManager.Get(bossName);
            BossHealthPanelCoop.gameObject.SetActive(true);
             if (skyact.myTransform.GetComponent<ZeppelinAIView>() != null)
            {
                ZeppelinAIView z = skyact.myTransform.GetComponent<ZeppelinAIView>();
                float[] stages = new float[z.Model.nrOfStages];
                for (int i = 0; i < stages.Length; i++)
                {
                    // Zeppelin stages are spread evenly from the left edge: with 4 stages,
                    // InverseLerp(0, 4, i) gives 0, 0.25, 0.5 and 0.75.
                    float normalizedLife = Mathf.InverseLerp(0f, stages.Length, i);
                    stages[i] = normalizedLife;
                }
                if (BossHealthStagesPanel.childCount != z.Model.nrOfStages)
                {
                    spawnStages(stages);
                }
                if (BossHealthStagesPanelCoop.childCount != z.Model.nrOfStages)
                 {
                    spawnStages(stages);
                }
                
            }else if (skyact.myTransform.GetComponent<BossSSWhaleStateController>() != null)
            {
                BossSSWhaleStateController w = skyact.myTransform.GetComponent<BossSSWhaleStateController>();
                float[] stages = new float[w.Stages.Length];
                for (int i = 0; i < stages.Length; i++)
                {
                    // Whale stages use each stage's own LinearLifeTrigger as the marker position.
                    stages[i] = w.Stages[i].LinearLifeTrigger;
                }
                if (BossHealthStagesPanel.childCount != w.Stages.Length)
                {
                    spawnStages(stages);
                }
                if (BossHealthStagesPanelCoop.childCount != w.Stages.Length)
                {
                    spawnStages(stages);
                }
            }
        }

        /// <summary>
        /// Places marker i on the panel for the current style. Child 0 is the template: marker 0
        /// reuses it, and every other marker is an Instantiate of it that is reparented, reset to
        /// unit scale and zero position, and stripped of its first child. Its x is stage times
        /// panel width, so on a 400-wide panel stage 0.25 lands at 100.
        /// </summary>
        private void spawnStage(int i, float[] stages)
        {
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {


                var width = BossHealthStagesPanel.rect.width;
                RectTransform copy = null;
                if (i == 0)
                {
                    copy = BossHealthStagesPanel.GetChild(i).GetComponent<RectTransform>();
                }
                else
                {
                    copy = Instantiate(BossHealthStagesPanel.GetChild(0).gameObject.GetComponent<RectTransform>(), Vector3.zero, Quaternion.identity);
                }
                copy.SetParent(BossHealthStagesPanel.transform);
                copy.localScale = Vector3.one;
                copy.localPosition = Vector3.zero;
                if (copy.childCount > 0)
                {
                    Destroy(copy.GetChild(0).gameObject);
                }


                var pos = copy.anchoredPosition;
                var stage = stages[i];
                pos.x = Mathf.Lerp(0f, width, stage);
                copy.anchoredPosition = pos;


            }
            else
            {
                var width = BossHealthStagesPanelCoop.rect.width;
                RectTransform copy = null;
                if (i == 0)
                {
                    copy = BossHealthStagesPanelCoop.GetChild(i).GetComponent<RectTransform>();
                }
                else
                {
                    copy = Instantiate(BossHealthStagesPanelCoop.GetChild(0).gameObject.GetComponent<RectTransform>(), Vector3.zero, Quaternion.identity);
                }
                copy.SetParent(BossHealthStagesPanelCoop.transform);
                copy.localScale = Vector3.one;
                copy.localPosition = Vector3.zero;
                if (copy.childCount > 0)
                {
                    Destroy(copy.GetChild(0).gameObject);
                }


                var pos = copy.anchoredPosition;
                var stage = stages[i];
                pos.x = Mathf.Lerp(0f, width, stage);
                copy.anchoredPosition = pos;
            }


        }
        /// <summary>
        /// Keeps child 0 as the template, destroys all other markers, then places one marker per
        /// stage. Destroy takes effect at the end of the frame, so the old markers still count as
        /// children until then.
        /// </summary>
        private void spawnStages(float[] stages)
        {
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {

                float width = BossHealthStagesPanel.rect.width;
                for (int i = 1; i < BossHealthStagesPanel.childCount; i++)
                {
                    Destroy(BossHealthStagesPanel.GetChild(i).gameObject);
                }
                spawnStage(0, stages);
                for (int i = 1; i < stages.Length; i++)
                {
                    spawnStage(i, stages);
                }
            }
            else
            {
                float width = BossHealthStagesPanelCoop.rect.width;
                for (int i = 1; i < BossHealthStagesPanelCoop.childCount; i++)
                {
                    Destroy(BossHealthStagesPanelCoop.GetChild(i).gameObject);
                }
                spawnStage(0, stages);
                for (int i = 1; i < stages.Length; i++)
                {
                    spawnStage(i, stages);
                }
            }
        }

        /// <summary>
        /// Picks the animated launch camera for the current style; GetFixedCam does the same for
        /// the static camera that onGameStateChanged enables on LEVEL.
        /// </summary>
        public GameObject GetLaunchCam()
        {
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                return animatedCamera.gameObject;
            }
            else
            {
                return animatedCameraCoop.gameObject;
            }
        }

        public GameObject GetFixedCam()
        {
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                return staticCamera;
            }
            else
            {
                return staticCameraCoop;
            }
        }

		/// <summary>
		/// Registers events and hooks up input and cameras before Start. originalWrapperPos must be
		/// captured here, before any low-health warning moves the wrapper, because every warning
		/// animation measures from it.
		/// </summary>
		public void Awake()
		{
			if (Instance == null)
            {
                Instance = this;
            }

			RegisterEvents();
			playerinput =  ReInput.players.GetPlayer(PlayerID);
			setUpCameraHinge();
            originalWrapperPos = Wrapper.anchoredPosition;
        }

        /// <summary>
        /// Toggles the parent objects of both money texts, so label and value show or hide together
        /// in either layout.
        /// </summary>
        public void ShowMoney()
        {
            moneyText.transform.parent.gameObject.SetActive(true);
            moneyTextCoop.transform.parent.gameObject.SetActive(true);
        }

        public void HideMoney()
        {
            moneyText.transform.parent.gameObject.SetActive(false);
            moneyTextCoop.transform.parent.gameObject.SetActive(false);
        }

        /// <summary>
        /// Points the hinge and fixed Cinemachine cameras under Background at the first
        /// PlayerCameraComponent found in the scene, setting both the composer and the transposer
        /// target; each camera is found by its exact child name.
        /// </summary>
        private void setUpCameraHinge()
        {
            var player = GameObject.FindObjectOfType<PlayerCameraComponent>();
            Background.transform.Find("AUTOGEN_HingeCam").GetComponent<Cinemachine.CinemachineVirtualCamera>().CameraComposerTarget = player.transform;
            Background.transform.Find("AUTOGEN_HingeCam").GetComponent<Cinemachine.CinemachineVirtualCamera>().CameraTransposerTarget = player.transform;

            
            Background.transform.Find("AUTOGEN_FixedCam").GetComponent<Cinemachine.CinemachineVirtualCamera>().CameraComposerTarget = player.transform;
            Background.transform.Find("AUTOGEN_FixedCam").GetComponent<Cinemachine.CinemachineVirtualCamera>().CameraTransposerTarget = player.transform;
        }

        /// <summary>
        /// Formats seconds as mm:ss. For 95, floor(95/60) = 1 gives "01" and 95 % 60 = 35 gives
        /// "35", so the result is "01:35".
        /// </summary>
        private string formatTime(float sec)
        {
            string s, m;
            m = Mathf.Floor(sec / 60f).ToString("00");
            var secs = (sec % 60f).ToString("00");
            s = m + ":" + secs;
            return s;
        }

        /// <summary>
        /// Runs after Awake and OnEnable: it registers the parent canvas background and the
        /// late-update loop, caches the time-limit widgets, shows the full limit, and applies the
        /// current game mode's layout.
        /// </summary>
        public void Start ()
        {
            SetBackground(GetComponentInParent<UICanvas>().CameraBackground);
            RegisterLateUpdate();
            fillBar = TimeLimitGame.transform.GetChild(0).gameObject.GetComponent<Image>();
            numericTime = TimeLimitGame.transform.GetChild(2).gameObject.GetComponent<Text>();
            numericTime.text = formatTime(GameModeSettings.Current.TimeLimit);
            onGameModeChanged();
        }

        /// <summary>
        /// Restarts the elapsed time. Only for the mode named ExhibitionMode it lowers MainGame by
        /// 18 units and shows the time-limit panel; every other mode restores y = 0 and hides it.
        /// Update's countdown keys on HasTimeLimit, not on this name.
        /// </summary>
        private void onGameModeChanged()
        {
            gameTimeLimit = 0;
            if (GameModeSettings.Current.name == "ExhibitionMode")
            {
                var pos = MainGame.anchoredPosition;
                pos.y = -18f;
                MainGame.anchoredPosition = pos;
                TimeLimitGame.gameObject.SetActive(true);
            }
            else
            {
                var pos = MainGame.anchoredPosition;
                pos.y = 0f;
                MainGame.anchoredPosition = pos;
                TimeLimitGame.gameObject.SetActive(false);
                
            }
        }

		/// <summary>
		/// Runs the countdown only outside the tutorial, in a mode with a time limit, while the
		/// state is LEVEL. Example: a 120 s limit after 30 s gives timeLeft 90, shown as "01:30",
		/// and a bar at 0.75 coloured by the gradient at 0.75.
		/// </summary>
		private void Update () {
            

            

            if (!GameModeSettings.Instance.LoadTutorial && GameModeSettings.Current.HasTimeLimit && GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                
                    gameTimeLimit += Time.deltaTime;
                    timeLeft = GameModeSettings.Current.TimeLimit - gameTimeLimit;
                linearTimeLeft = 1f-Mathf.InverseLerp(0,GameModeSettings.Current.TimeLimit,gameTimeLimit);
                fillBar.fillAmount = linearTimeLeft;
                    fillBar.color = TimeLimitBarColor.Evaluate(linearTimeLeft);
                    numericTime.text = formatTime(timeLeft);
                    // When the exhibition time limit runs out, the single-player plane is forced
                    // to dive exactly as if the dive button had been held. The timer then
                    // restarts from zero.
                    if (gameTimeLimit >= GameModeSettings.Current.TimeLimit)
                    {
                        gameTimeLimit = 0f;
                        linearTimeLeft = 1f;
                    fillBar.fillAmount = 1f;
                    fillBar.color = TimeLimitBarColor.Evaluate(linearTimeLeft);
                    numericTime.text = formatTime(0f);
                    // The co-op's zeppelin has no single-player view and the dive level takes
                    // only the single-player plane, so there the clock just starts over.
                    if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
                        player.StartDive();
                        // Runs on every expiry in both styles, since only the StartDive call above
                        // sits under the style check.
                        resetDiveTimer();
                    }
                
            }
            // While the timed-weapon panel is visible, the bar is driven every frame from
            // Player0's remaining fraction.
            if (TempPanel.gameObject.activeInHierarchy)
            {
                TempBar.fillAmount = 1f - GameView.Instance.LevelView.Player0.LinearTempWeaponTime;
            }
            
           
           
		}

		/// <summary>
		/// Elapsed time is kept when coming back from PAUSE or LEVEL_RISE and zeroed otherwise.
		/// SetPlayer is retried here only while no player's health handler has been registered. In
		/// single-player it adds the dive and skip delegates, parks the ability banner above its
		/// rest spot, and chooses between the weapon container and the alternate-weapon objects
		/// from Player0's state.
		/// </summary>
		public void OnEnable()
		{
            if (GameView.Instance.LastState != GameModel.State.PAUSE && GameView.Instance.LastState != GameModel.State.LEVEL_RISE)
            {
                resetGameTime();
            }

            resetDiveTimer();

            OnOilChanged();
            if (!playerHealthRegistered)
            {
                SetPlayer();
            }

            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                playerinput.AddInputEventDelegate(OnDive, UpdateLoopType.Update, DiveActionId);
                playerinput.AddInputEventDelegate(OnSkipTutorial, UpdateLoopType.Update, SkipTutorialActionId);

                SpecialAbilityAnnouncer.anchoredPosition = new Vector2(0, SpecialAbilityAnnouncer.sizeDelta.y);



                // When the alternate weapon is in use but none is equipped, the normal weapon
                // container gives way to the alternate placeholders. If neither branch matches,
                // both are left as they were.
                if (GameView.Instance.LevelView.Player0.UsingAlternateWeapon && GameView.Instance.LevelView.Player0.WeaponAlternate == null)
                {
                    WeaponObjectContainer.SetActive(false);
                    foreach (var item in weaponAlternateObjects)
                    {
                        item.SetActive(true);
                    }
                }
                else if (GameView.Instance.LevelView.Player0.Weapon != null)
                {
                    WeaponObjectContainer.SetActive(true);
                    foreach (var item in weaponAlternateObjects)
                    {
                        item.SetActive(false);
                    }
                }
            }
            else
            {
                ZeppelinCoopPlayerManager.Instance.AssignOverlayUIs();
            }
        }

		/// <summary>
		/// Removes both delegates added in OnEnable so input is not handled while the screen is
		/// disabled.
		/// </summary>
		public void OnDisable()
		{
			playerinput.RemoveInputEventDelegate(OnDive, UpdateLoopType.Update, DiveActionId);
            playerinput.RemoveInputEventDelegate(OnSkipTutorial, UpdateLoopType.Update, SkipTutorialActionId);
        }

        /// <summary>
        /// Hold-to-skip: each frame the button is held adds deltaTime, and the fill shows progress
        /// toward TimeToSkip, so with 1.5 s a 0.75 s hold shows half. Passing the limit hides the
        /// skipper and skips once; releasing resets both. Input is ignored unless the skipper is
        /// visible and the state is LEVEL.
        /// </summary>
        private void OnSkipTutorial(InputActionEventData data)
        {
            if (!Skipper.gameObject.activeInHierarchy || GameView.Instance.CurrentState != GameModel.State.LEVEL)

            {
                return;
            }
            var button = data.GetButton();
            if (button)
            {
                skipTime += Time.deltaTime;
                SkipFill.fillAmount = Mathf.InverseLerp(0, TimeToSkip, skipTime);
                if (skipTime > TimeToSkip)
                {
                    Skipper.gameObject.SetActive(false);
                    skipTutorial();
                }
            }
            else
            {
                skipTime = 0f;
                SkipFill.fillAmount = 0f;
            }
         
        }

        /// <summary>
        /// Marks the tutorial finished before cancelling it, then sends Player0 into the dive.
        /// </summary>
        private void skipTutorial()
        {
            GameModeSettings.Instance.SetTutorialFinished();
            TutorialController.Instance.CancelTutorial();
			PlayerView LastPlayer = GameView.Instance.LevelView.Player0;
			LastPlayer.StartDive();
        }

        /// <summary>
        /// Unregisters every event before the base cleanup so no static event keeps calling into
        /// this destroyed screen.
        /// </summary>
        public override void OnDestroy()
		{
			UnregisterEvents();

			base.OnDestroy();
        }

        /// <summary>
        /// Shows the timed-weapon panel and restarts the countdown, stopping any earlier run so two
        /// routines never drive TempBar together.
        /// </summary>
        private void WeaponDuration(float duration)
        {
            TempPanel.gameObject.SetActive(true);
            if(weaponDurationRoutine != null)
            {
                StopCoroutine(weaponDurationRoutine);
            }
            weaponDurationRoutine = WeaponDurationRoutine(duration);
            TempBar.fillAmount = 1;
            StartCoroutine(weaponDurationRoutine);
        }

        /// <summary>
        /// Stops the countdown and refills the bar, but leaves the panel's visibility unchanged.
        /// </summary>
        private void ResetWeaponDuration()
        {
            if (weaponDurationRoutine != null)
            {
                StopCoroutine(weaponDurationRoutine);
            }
            TempBar.fillAmount = 1;
        }

        /// <summary>
        /// Drains the bar linearly over duration seconds: with 4 s, after 1 s the fill is 0.75. A
        /// duration of zero or less skips the loop and hides the panel at once.
        /// </summary>
        private IEnumerator WeaponDurationRoutine(float duration)
        {
            float normalizedDuration = 0;
            for (float i = 0; i < duration; i += Time.deltaTime)
            {
                normalizedDuration = Mathf.InverseLerp(0, duration, i);
                TempBar.fillAmount = 1f - normalizedDuration;
                yield return null;
            }
            TempBar.fillAmount = 0;
            TempPanel.gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows health as an int. Below 1 it rounds up, so any health between 0 and 1 reads 1 (0.3
        /// shows 1); otherwise it rounds to nearest (3.6 shows 4). In single-player it also sets
        /// the warning blink speed from how far health is below the low threshold: 25% of 100 gives
        /// a threshold of 25, and 10 health gives 1 - 0.4 = 0.6 of the way from slowest to fastest.
        /// At or above the threshold the blink is slowest.
        /// </summary>
        private void OnHealthChanged()
		{
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {
                int roundedHealth = player.Health < 1f ? Mathf.CeilToInt(player.Health) : Mathf.RoundToInt(player.Health);
                healthText.text = roundedHealth.ToString();

                float threshHold = player.Model.lowHealthPercentage * player.MaxHealth;
                float inverseHealth = 1f - Mathf.InverseLerp(0, threshHold, player.Health);
                float blinkSpeed = Mathf.Lerp(SlowestBlinkSpeed, FastestBlinkSpeed, inverseHealth);

                for (int i = 0; i < Blinkers.Length; i++)
                {
                    Blinkers[i].SetSpeed(blinkSpeed);
                }
            }
            else
            {
                int roundedHealth = playerCoop.Health < 1f ? Mathf.CeilToInt(playerCoop.Health) : Mathf.RoundToInt(playerCoop.Health);
                healthTextCoop.text = roundedHealth.ToString();
            }
        }

        /// <summary>
        /// Writes the same oil value to both layouts; it is also called from OnEnable so the text
        /// is current each time the screen is shown.
        /// </summary>
        private void OnOilChanged()
        {
            oilText.text = GameView.Instance.GameStatusManager.CurrentOil.ToString();
            oilTextCoop.text = GameView.Instance.GameStatusManager.CurrentOil.ToString();
        }

        /// <summary>
        /// Writes the current money to both layouts.
        /// </summary>
        private void OnMoneyChanged()
        {
            moneyText.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
            moneyTextCoop.text = GameView.Instance.GameStatusManager.CurrentMoney.ToString();
        }

        /// <summary>
        /// Set once SetPlayer has hooked a player's health; OnEnable then stops calling SetPlayer,
        /// though each LevelView.OnLevelBuilt still re-runs it.
        /// </summary>
        private bool playerHealthRegistered;
		/// <summary>
		/// Binds this screen to the level's player for the current style and hooks health, updating
		/// the text at once; in single-player it also hooks weapon changes. It returns early with
		/// nothing registered while there is no LevelView. The weapon icon shows the primary weapon
		/// unless the alternate one is in use and equipped.
		/// </summary>
		private void SetPlayer()
		{
            if (GameView.Instance.LevelView == null)
            {
                return;
            }
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {

                player = GameView.Instance.LevelView.Player0;
                if (player != null)
                {
                    player.RegisterHealthChanged(OnHealthChanged);
                    OnHealthChanged();
                    playerHealthRegistered = true;

                    player.OnWeaponChanged += onWeaponChanged;
                    if (weaponObjects != null && weaponObjects.Length > 0 && player.Weapon != null && !player.UsingAlternateWeapon)
                    {
                        weaponObjects[0].transform.GetChild(0).GetComponent<Image>().sprite = player.Weapon.ShopIcon;
                    }
                    else if (player.WeaponAlternate != null && player.UsingAlternateWeapon)
                    {
                        weaponObjects[0].transform.GetChild(0).GetComponent<Image>().sprite = player.WeaponAlternate.ShopIcon;
                    }
                }
            }
            else
            {
                playerCoop = GameView.Instance.LevelView.PlayerCoop;
                if (playerCoop != null)
                {
                    playerCoop.RegisterHealthChanged(OnHealthChanged);
                    OnHealthChanged();
                    playerHealthRegistered = true;
                }
            }
		}

        /// <summary>
        /// The event carries the new icon and a duration; a positive duration shows the
        /// timed-weapon panel, and zero or less hides it.
        /// </summary>
        private void onWeaponChanged(object sender, EventArgs<Sprite, float> e)
        {

            weaponObjects[0].transform.GetChild(0).GetComponent<Image>().sprite = e.Value;
            if (e.Value2 > 0)
            {
                TempPanel.gameObject.SetActive(true);
            }
            else
            {
                TempPanel.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Hides every icon under the banner's first child, shows the one for abilityType (none for
        /// an unlisted value), then plays the banner. A flash arriving mid-animation stops the old
        /// routine and snaps the banner back above its rest spot, so the new one flies in from the
        /// top.
        /// </summary>
        public void FlashSpecialAbility(EngineItemModel.SpecialAbility abilityType, float duration = 2f)
        {
            for (int i = 0; i < SpecialAbilityAnnouncer.GetChild(0).childCount; i++)
            {
                SpecialAbilityAnnouncer.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }
            switch (abilityType)
            {
                case EngineItemModel.SpecialAbility.BOOST:
                    SpecialAbility_Boost.gameObject.SetActive(true);
                    break;
                case EngineItemModel.SpecialAbility.OVERDRIVE:
                    SpecialAbility_Overdrive.gameObject.SetActive(true);
                    break;
                case EngineItemModel.SpecialAbility.RAGE:
                    SpecialAbility_Rage.gameObject.SetActive(true);
                    break;
                case EngineItemModel.SpecialAbility.REFLECT:
                    SpecialAbility_Reflect.gameObject.SetActive(true);
                    break;
                case EngineItemModel.SpecialAbility.SLOWDOWNGAS:
                    SpecialAbility_SlowDown.gameObject.SetActive(true);
                    break;
                case EngineItemModel.SpecialAbility.STANDOFF:
                    SpecialAbility_Standoff.gameObject.SetActive(true);
                    break;
                default:
                    break;
            }
            SpecialAbilityAnnouncer.gameObject.SetActive(true);

            if(abilityAnnounceRoutineCache != null)
            {
                StopCoroutine(abilityAnnounceRoutineCache);
                SpecialAbilityAnnouncer.anchoredPosition = new Vector2(0, SpecialAbilityAnnouncer.sizeDelta.y);
            }

            abilityAnnounceRoutineCache = flyInSpecialAbilityRoutine(duration);
            StartCoroutine(abilityAnnounceRoutineCache);
        }

        private IEnumerator abilityAnnounceRoutineCache;
        /// <summary>
        /// Eases the banner from its current position to (0,0) over FlyInDuration, holds it for
        /// duration seconds, then chains the fly-out and stores it in abilityAnnounceRoutineCache
        /// so a new flash can still stop it.
        /// </summary>
        private IEnumerator flyInSpecialAbilityRoutine(float duration)
        {
            Vector2 startPo = SpecialAbilityAnnouncer.anchoredPosition;
            Vector2 endPos = new Vector2(0, 0);
            Vector2 newPos = startPo;
            for (float i = 0; i < FlyInDuration; i += Time.deltaTime)
            {
                float normI = Mathf.InverseLerp(0, FlyInDuration, i);
                float v = FlyInEasing.Evaluate(normI);
                newPos = Vector3.Lerp(startPo, endPos, v);
                SpecialAbilityAnnouncer.anchoredPosition = newPos;
                yield return null;
            }
            SpecialAbilityAnnouncer.anchoredPosition = endPos;
          
            yield return new WaitForSeconds(duration);

            
            
            abilityAnnounceRoutineCache =    flyOutSpecialAbilityRoutine();
            StartCoroutine(abilityAnnounceRoutineCache);

        }

        /// <summary>
        /// Moves the banner from (0,0) to one banner height up over FlyOutDuration, hides all icons
        /// and clears the cache so FlashSpecialAbility sees nothing running.
        /// </summary>
        private IEnumerator flyOutSpecialAbilityRoutine()
        {
            Vector2 startPo = new Vector2(0, 0);
            Vector2 endPos = new Vector2(0, SpecialAbilityAnnouncer.sizeDelta.y);
            Vector2 newPos = startPo;
            for (float i = 0; i < FlyOutDuration; i += Time.deltaTime)
            {
                float normI = Mathf.InverseLerp(0, FlyOutDuration, i);
                float v = FlyInEasing.Evaluate(normI);
                newPos = Vector3.Lerp(startPo, endPos, v);
                SpecialAbilityAnnouncer.anchoredPosition = newPos;
                yield return null;
            }
            SpecialAbilityAnnouncer.anchoredPosition = endPos;

            for (int i = 0; i < SpecialAbilityAnnouncer.GetChild(0).childCount; i++)
            {
                SpecialAbilityAnnouncer.GetChild(0).GetChild(i).gameObject.SetActive(false);
            }
            abilityAnnounceRoutineCache = null;
        }

        /// <summary>
        /// Hides the whole banner object, whereas the fly-out routine hides only the icons.
        /// </summary>
        private void disableAbilityFlash()
        {
            SpecialAbilityAnnouncer.gameObject.SetActive(false);
        }

        /// <summary>
        /// Removes the dive delegate and records that in DiveInputRegistered; like
        /// RegisterInputDive, it fetches the Rewired player itself in case it runs before Awake.
        /// </summary>
        public void UnregisterInputDive()
        {
            if (playerinput == null)
            {
                playerinput = ReInput.players.GetPlayer(PlayerID);
            }
            playerinput.RemoveInputEventDelegate(OnDive, UpdateLoopType.Update, DiveActionId);
            diveInputRegistered = false;
        }

        public void RegisterInputDive()
        {
            if (playerinput == null)
            {
                playerinput = ReInput.players.GetPlayer(PlayerID);
            }
            playerinput.AddInputEventDelegate(OnDive, UpdateLoopType.Update, DiveActionId);
            diveInputRegistered = true;
        }

		/// <summary>
		/// Hold-to-dive, only in LEVEL: each held frame adds deltaTime, and passing one second
		/// starts the dive and resets the timer. The bar fills over that second, so a 0.5 s hold
		/// shows half; releasing resets the bar and hides its grandparent panel.
		/// </summary>
		private void OnDive(InputActionEventData data)
		{
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                float normalizedDiveTime = 0.0f;


                var button = data.GetButton();
                if (button)
                {
                    DiveTimerBar.transform.parent.parent.gameObject.SetActive(true);
                    diveTimer += Time.deltaTime;
                    if (diveTimer > 1f)
                    {
                        player.StartDive();
                        resetDiveTimer();
                    }

                    normalizedDiveTime = Mathf.InverseLerp(0, 1, diveTimer);
                    DiveTimerBar.fillAmount = normalizedDiveTime;
                }
                else
                {
                    resetDiveTimer();
                }
            }
        }

        /// <summary>
        /// Hides the dive bar's grandparent panel and zeroes timer and fill; it runs on release,
        /// after a dive and on several state changes.
        /// </summary>
        private void resetDiveTimer()
        {
            DiveTimerBar.transform.parent.parent.gameObject.SetActive(false);
            diveTimer = 0.0f;
            DiveTimerBar.fillAmount = 0f;
        }

        /// <summary>
        /// Restarts the timed run; the null checks cover calls from OnEnable, which runs before
        /// Start has cached the widgets.
        /// </summary>
        private void resetGameTime()
        {
            gameTimeLimit = 0f;
            linearTimeLeft = 1f;
            if (fillBar != null)
            {
                fillBar.fillAmount = 1f;
                fillBar.color = TimeLimitBarColor.Evaluate(linearTimeLeft);
            }
            if (numericTime != null)
            {
                numericTime.text = formatTime(0f);
            }
        }

        /// <summary>
        /// In single-player, entering LEVEL hooks the low and safe health events and asks the
        /// player to recheck its health; any other state unhooks them and hides a shown warning
        /// instantly. The switch then shows or hides the screen for the state before the base
        /// handler runs.
        /// </summary>
        override public void onGameStateChanged(GameModel.State e)
		{
            if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
            {

                if (e == Evdarel.GameModel.State.LEVEL)
                {
                    GameView.Instance.LevelView.Player0.Model.OnHealthIsLow += onLowHealth;
                    GameView.Instance.LevelView.Player0.Model.OnHealthIsSafe += onSafeHealth;
                    GameView.Instance.LevelView.Player0.CheckCriticalHealth();
                }
                else
                {
                    GameView.Instance.LevelView.Player0.Model.OnHealthIsLow -= onLowHealth;
                    GameView.Instance.LevelView.Player0.Model.OnHealthIsSafe -= onSafeHealth;

                    if (GameView.Instance.Style.CurrentPlayerStyle != PlayerStyleEnum.ZEPPELIN_COOP)
                    {
                        if (healthWarningShown)
                        {
                            hideHealthWarning(true);
                        }
                    }
                }
            }

			switch (e)
			{
				case GameModel.State.LEVEL_RISE:
                case GameModel.State.ZEPPELIN_LEVEL_RISE:
                    Activate();
                    // The launch animation plays only when the rise comes directly from
                    // CUSTOMISATION or, for the zeppelin, from its hangar.
                    if (GameView.Instance.LastState == GameModel.State.CUSTOMISATION || GameView.Instance.LastState == GameModel.State.ZEPPELIN_HANGAR)
                    {
                        LaunchAnimationManager.Instance.StartAnimation();
                    }
                    // A rise starts without a boss bar left over from the previous level.
                    hideBossHealth();
                    break;
				case GameModel.State.LEVEL:
                    Activate();
                    // The skip prompt appears only when the mode shows in-game tutorials and the
                    // tutorial is being loaded.
                    if (GameModeSettings.Current.ShowInGameTutorial)
                    {
                        if (GameModeSettings.Instance.LoadTutorial)
                        {
                            Skipper.gameObject.SetActive(true);
                        }
                        else
                        {
                            Skipper.gameObject.SetActive(false);
                        }
                    }
                    else
                    {
                        Skipper.gameObject.SetActive(false);
                    }
                    // Gameplay hands the view from the animated launch cameras to the static ones
                    // in both layouts.
                    animatedCamera.SetActive(false);
                    animatedCameraCoop.SetActive(false);
                    staticCamera.SetActive(true);
                    staticCameraCoop.SetActive(true);
                    resetDiveTimer();
                    break;
                case GameModel.State.DIVE:
                    // Diving clears the timed-weapon bar, dive progress and boss bar but keeps the
                    // screen active.
                    TempPanel.gameObject.SetActive(false);
                    resetDiveTimer();
                    hideBossHealth();
                    Activate();
                    break;
				// Any other state hides the screen.
				default:
					Deactivate();
					break;
			}

			base.onGameStateChanged(e);
		}


        /// <summary>
        /// Ignores repeats while a warning is shown. It moves the wrapper to its off position (y
        /// doubled, x kept, so (0,-50) becomes (0,-100)), captures the background colour and makes
        /// it transparent, then shows the container and starts the slide-in.
        /// </summary>
        private void onLowHealth()
        {
            if (healthWarningShown)
            {
                return;
            }
            Vector2 from = originalWrapperPos * 2;
            from.x = originalWrapperPos.x;
            Wrapper.anchoredPosition = from;
            originalBackgroundColor = returnHomeBackground.color;
            Color bgColor = returnHomeBackground.color;
            bgColor.a = 0;
            returnHomeBackground.color = bgColor;
            ReturnHomeContainer.SetActive(true);
            showHealthWarning();

        }

        /// <summary>
        /// Only hides a warning that is showing, and uses the animated path.
        /// </summary>
        private void onSafeHealth()
        {
            if (!healthWarningShown)
            {
                return;
            }
            hideHealthWarning();
        }

        /// <summary>
        /// Marks the warning shown and replaces any running transition with the slide-in.
        /// </summary>
        private void showHealthWarning()
        {
            healthWarningShown = true;
            if (returnWarningCacheRoutine != null)
            {
                StopCoroutine(returnWarningCacheRoutine);
            }
            returnWarningCacheRoutine = showHealthWarningRoutine();
            StartCoroutine(returnWarningCacheRoutine);
        }

        /// <summary>
        /// Marks the warning hidden and stops any transition. The animated path slides it out; the
        /// instant path restores position and colour and hides the container on the spot, as used
        /// when leaving LEVEL.
        /// </summary>
        private void hideHealthWarning(bool instantly = false)
        {
            healthWarningShown = false;
            if (returnWarningCacheRoutine != null)
            {
                StopCoroutine(returnWarningCacheRoutine);
            }
            if (!instantly)
            {
                returnWarningCacheRoutine = hideHealthWarningRoutine();
                StartCoroutine(returnWarningCacheRoutine);
            }
            else
            {
                Wrapper.anchoredPosition = originalWrapperPos;
                returnHomeBackground.color = originalBackgroundColor;
                ReturnHomeContainer.SetActive(false);
            }
        }

        /// <summary>
        /// Slides the wrapper from the off position to rest and fades the background from
        /// transparent to the captured colour over TransitionDuration, shaped by TransitionEasing,
        /// then snaps to the exact end values.
        /// </summary>
        private IEnumerator showHealthWarningRoutine()
        {
            Vector2 from = originalWrapperPos * 2;
            from.x = originalWrapperPos.x;
            Vector2 to = originalWrapperPos;

            Color fromColor = originalBackgroundColor;
            fromColor.a = 0;
            for (float i = 0; i < TransitionDuration; i += Time.deltaTime)
            {
                float normI = Mathf.InverseLerp(0, TransitionDuration, i);
                float v = TransitionEasing.Evaluate(normI);
                Wrapper.anchoredPosition = Vector2.Lerp(from, to, v);
                returnHomeBackground.color = Color.Lerp(fromColor, originalBackgroundColor, v);
                yield return null;
            }
            Wrapper.anchoredPosition = to;
            returnHomeBackground.color = originalBackgroundColor;
            returnWarningCacheRoutine = null;
        }

        /// <summary>
        /// Reverse of the show routine: slides out and fades to transparent, hides the container,
        /// then restores the full colour.
        /// </summary>
        private IEnumerator hideHealthWarningRoutine()
        {
            Vector2 from = originalWrapperPos * 2;
            from.x = originalWrapperPos.x;
            Vector2 to = originalWrapperPos;

            Color fromColor = originalBackgroundColor;
            fromColor.a = 0;
            for (float i = 0; i < TransitionDuration; i += Time.deltaTime)
            {
                float normI = Mathf.InverseLerp(0, TransitionDuration, i);
                float v = TransitionEasing.Evaluate(normI);
                Wrapper.anchoredPosition = Vector2.Lerp(to, from, v);
                returnHomeBackground.color = Color.Lerp(originalBackgroundColor, fromColor, v);
                yield return null;
            }
            Wrapper.anchoredPosition = from;
            returnHomeBackground.color = fromColor;
            ReturnHomeContainer.SetActive(false);
            // Restoring the colour after hiding means the next onLowHealth captures the opaque
            // colour instead of the transparent one.
            returnHomeBackground.color = originalBackgroundColor;
            returnWarningCacheRoutine = null;
        }
    }
}
