/*
 * Runs the tutorial as a linear chain of missions, from collecting scraps to diving. When the
 * level finishes rising, it freezes the player, spawns scraps and shows the first tip. Each
 * pressed button then reaches OnContinue and shows the next tip; after the last tip, the Setup
 * method for the current TutorialState places goals, sets the goal count and unfreezes the plane.
 * Goal objects such as drones, fish, trees and targets call UpdateMissionProgress, which advances
 * TutorialState once the count is reached and starts the next tip sequence. TutorialGoals holds
 * the transforms of goals still open, and CancelTutorial reverses the input, radar and scene
 * changes when the game enters the dive state.
 */
using System;
using System.Collections.Generic;
using ActionAI.Core.AIControllers;
using Evdarel;
using Evdarel.Items;
using NodeCanvas.Framework;
using Rewired;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Scene configuration for the missions: placeholders, prefabs, goal counts and the tip
    /// sequences matched to each TutorialState.
    /// </summary>
    public TutorialSettings settings;

    //mission progress
    private int currentText = 0;
    /// <summary>
    /// Tip list and progress title for the active mission, picked from settings.missionSettings by
    /// getCurrentMissionSettings. ShowTip and resetProgress dereference it, so it must be set
    /// before either runs.
    /// </summary>
    private MissionSettings currentMissionSettings = null;
    /// <summary>
    /// Number of counted hits that finishes the mission. Each Setup method sets it before calling
    /// resetProgress, so the progress text reads 0 out of the new goal.
    /// </summary>
    private int missionGoal = 0;
    private int missionProgress = 0;
    /// <summary>
    /// Latched when progress reaches the goal, so later hits are ignored until the next Setup
    /// method calls resetProgress.
    /// </summary>
    private bool missionCompleted = false;

    //player reference
    private PlayerView playerView;

    //Input
    private Player player; // The Rewired Player
    /// <summary>
    /// Index of the Rewired player whose input advances the tips.
    /// </summary>
    private int PlayerID = 0;

    //game status
    private bool isPaused = false;
    /// <summary>
    /// Read on resume from pause: the crosshair is hidden again unless a shooting mission has
    /// turned it on.
    /// </summary>
    private bool crosshairVisible = false;
    /// <summary>
    /// True while OnContinue is subscribed to input. Pause removes the delegate and resume adds it
    /// back only when this is set, so there is one subscription at a time.
    /// </summary>
    private bool waitingForKey = false;
    /// <summary>
    /// Set once the dive mission begins; on resume it decides between unregistering dive input and
    /// hiding the skipper.
    /// </summary>
    private bool divePossible = false;
    /// <summary>
    /// Reset by showFirstTip; once set, OnContinue stops advancing tips for the current mission.
    /// </summary>
    private bool allTipsShown;

    //tutorial states
    public enum TutorialStateEnum
    {
        /// <summary>
        /// Declaration order is the mission order. UpdateMissionProgress steps through it one value
        /// at a time, and restartPlane and CancelTutorial compare states with &gt;=, so reordering
        /// changes which inputs and cleanups apply.
        /// </summary>
        START,
        COLLECT_TRASH,
        FLY_THROUGH_TREES,
        FLY_BELOW_ARCHES,
        CATCH_FISH,
        SHOOT_TARGETS,
        SHOOT_DRONES,
        UNLOCK_PORTAL,
        HARPOON_SHIELDS,
        DIVE
    }

    /// <summary>
    /// Current mission. Goal objects pass their own mission's value to UpdateMissionProgress, and
    /// only a match counts.
    /// </summary>
    public TutorialStateEnum TutorialState { get; set; }

    private string tutorialGoalTag = "TutorialGoal";
    
    /// <summary>
    /// Found by tag in Start and handed to each portal drone's blackboard under the key Portal.
    /// </summary>
    private GameObject portal;
    private GameObject granariaPolice;

    // Is waiting for a key before showing the next tip?
    public bool WaitingForKey => waitingForKey;

    // All collectables tags goals
    public List<Transform> TutorialGoals { get; set; }
    
    /// <summary>
    /// Assigned in Start, so it holds whichever instance ran Start last.
    /// </summary>
    public static TutorialController Instance;

    // Start is called before the first frame update
    void Start()
    {
        // Assigned before the Rewired check so the reference exists even when the rest of Start is
        // skipped.
        Instance = this;
        
        // Without Rewired ready, the rest is skipped, leaving player, TutorialGoals and portal
        // unset.
        if (!ReInput.isReady) return;
        
        player = ReInput.players.GetPlayer(PlayerID);
        
        TutorialGoals = new List<Transform>();
        
        portal = GameObject.FindWithTag("Portal");

        // Targets are tagged and linked here, before their mission; SetupShootTargetsMission later
        // clears their shot latch.
        foreach (var target in settings.targets)
        {
            target.MyTutorialController = this;
            target.gameObject.tag = tutorialGoalTag;
        }
    }

    /// <summary>
    /// Resets the tip and pause flags, subscribes to game state changes, switches the radar to
    /// tutorial goals and spawns the police plane and the turret under their placeholders. Unity
    /// runs OnEnable before Start on first activation, and this method touches neither player nor
    /// TutorialGoals.
    /// </summary>
    private void OnEnable()
    {
        currentText = 0;
        currentMissionSettings = null;
        isPaused = false;
        crosshairVisible = false;
        waitingForKey = false;
        divePossible = false;

        GameModel.AddOnGameStateChanged(OnGameStateChanged);

        Radar.Instance.IsTutorial = true;
        Radar.Instance.ResetFilterMatrix();
        Radar.Instance.UpdateFilterMatrix(Radar.RadarFilterMatrix.TUTORIAL_GOALS);
        
        // Kept so the police plane can be given its follow target, frozen with the player and
        // destroyed in CancelTutorial.
        granariaPolice = Instantiate(settings.policePrefab, settings.policePlaceholder.position, Quaternion.identity, settings.policePlaceholder);
        var turret = Instantiate(settings.turretPrefab, settings.turretPlaceholder.position, Quaternion.identity, settings.turretPlaceholder);
        turret.GetComponent<DetachableTrainerController>().MyTutorialController = this;
    }

    private void OnDisable()
    {
        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
    }

    /// <summary>
    /// Looks up the tip's text through LanguageManager and shows the continue button only when
    /// waitForKey is true. INSTRUCTOR tips call changeText with true and GAME_MECHANICS tips with
    /// false. tipNumber must be a valid index into currentMissionSettings.tips.
    /// </summary>
    private void ShowTip(int tipNumber, bool waitForKey = true)
    {
        var langText = GameView.Instance.LanguageManager.Get(currentMissionSettings.tips[tipNumber].tipText);
        TutorialScreen.Instance.TipsPanel.continueButton.SetActive(waitForKey);
        switch (currentMissionSettings.tips[tipNumber].tipWindow)
        {
            case TutorialTip.TipWindow.INSTRUCTOR:
                TutorialScreen.Instance.TipsPanel.changeText(true, langText);
                break;
            case TutorialTip.TipWindow.GAME_MECHANICS:
                TutorialScreen.Instance.TipsPanel.changeText(false, langText);
                break;
        }
    }

    private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
    {
        // Every state change is ignored unless the game mode loads the tutorial.
        if (!GameModeSettings.Instance.LoadTutorial) return;
        // While paused, the continue delegate is dropped, so presses do not advance tips.
        if (e.Value == GameModel.State.PAUSE)
        {
            isPaused = true;
            if (waitingForKey)
            {
                player.RemoveInputEventDelegate(OnContinue);
            }
        }
        if (e.Value == GameModel.State.LEVEL)
        {
            // Only a resume from pause restores tutorial input and UI. The crosshair stays hidden
            // before the shooting missions, the continue delegate returns if a tip is waiting, and
            // dive input is removed until the dive mission, after which the skipper is hidden
            // instead.
            if (isPaused)
            {
                isPaused = false;
                if (!crosshairVisible)
                {
                    TutorialScreen.Instance.crosshair.SetActive(false);
                }

                if (waitingForKey)
                {
                    player.AddInputEventDelegate(OnContinue);
                }

                if (!divePossible)
                {
                    GameScreen.Instance.UnregisterInputDive();
                }
                else
                {
                    GameScreen.Instance.Skipper.gameObject.SetActive(false);
                }
            }
            // Entering LEVEL right after LEVEL_RISE starts the tutorial. The player view is
            // fetched and the police plane follows it; portal, weapon, harpoon and dive input are
            // disabled, and both planes freeze while the first tips show.
            if (GameView.Instance.LastState == GameModel.State.LEVEL_RISE)
            {
                playerView = GameView.Instance.LevelView.Player0;
                granariaPolice.GetComponent<Blackboard>().SetValue("FollowTarget", playerView.transform);
                playerView.Model.CanUsePortal = false;
                playerView.UnregisterInputsWeapon();
                playerView.UnregisterInputHarpoon();
                GameScreen.Instance.UnregisterInputDive();
                TutorialScreen.Instance.crosshair.SetActive(false);
                stopPlane();
                TutorialState = TutorialStateEnum.COLLECT_TRASH;
                // Scraps are spawned now so they are in place while the first tips are read;
                // SetupCollectScrapMission only tags them later.
                spawnScraps();
                showFirstTip();
            }
        }
        // Reaching the dive state marks the tutorial finished and tears it down.
        if (e.Value == GameModel.State.DIVE)
        {
            GameModeSettings.Instance.SetTutorialFinished();
            CancelTutorial();
        }
    }

    /// <summary>
    /// Starts the tip sequence for TutorialState. It subscribes OnContinue and reloads the mission
    /// settings, which resets currentText to 0. It then shows tip 0 with its continue button and
    /// moves currentText to 1, so the first press shows tip 1.
    /// </summary>
    private void showFirstTip()
    {
        allTipsShown = false;
        player.AddInputEventDelegate(OnContinue);
        waitingForKey = true;
        getCurrentMissionSettings();
        GameScreen.Instance.ShowTutorialPanel(0);
        ShowTip(currentText, waitingForKey);
        TutorialScreen.Instance.TipsPanel.Show();
        currentText++;
    }

    /// <summary>
    /// Freezes the player and the police plane and removes weapon and harpoon input; restartPlane
    /// gives back only what the current state allows.
    /// </summary>
    private void stopPlane()
    {
        playerView.Movement.Model.CanMove = false;
        playerView.UnregisterInputsWeapon();
        playerView.UnregisterInputHarpoon();
        granariaPolice.GetComponent<AIPlaneController>().CanMove = false;
    }

    private void restartPlane()
    {
        playerView.Movement.Model.CanMove = true;
        // The police plane is unfrozen only while it still exists.
        if (granariaPolice != null)
        {
            granariaPolice.GetComponent<AIPlaneController>().CanMove = true;
        }
        // Inputs follow enum order. At CATCH_FISH neither weapon nor harpoon comes back, at
        // SHOOT_DRONES weapons do, and from HARPOON_SHIELDS both do.
        if (TutorialState >= TutorialStateEnum.SHOOT_TARGETS)
        {
            playerView.RegisterInputsWeapon();
        }
        if (TutorialState >= TutorialStateEnum.HARPOON_SHIELDS)
        {
            playerView.RegisterInputHarpoon();
        }
    }

    /// <summary>
    /// Called by goal objects with the mission they belong to. A call counts only while that
    /// mission is current and not yet completed, and each counted call refreshes the text, e.g.
    /// "Title: 2/3". On reaching the goal it freezes the plane, clears open goals and button hints,
    /// hides the progress panel, moves TutorialState one step on and starts the next mission's
    /// tips.
    /// </summary>
    public void UpdateMissionProgress(TutorialStateEnum progressState)
    {
        if (missionCompleted) return;
        if (progressState != TutorialState) return;
        missionProgress++;
        var langText = GameView.Instance.LanguageManager.Get(currentMissionSettings.progressTitle);
        TutorialScreen.Instance.TipsPanel.progressText.text = langText + ": " + missionProgress + "/" + missionGoal ;

        // Exact equality: only the hit that makes progress equal the goal closes the mission, and
        // missionCompleted stops any later hits.
        if (missionProgress != missionGoal) return;
        bool setupNewMission = true;
        stopPlane();
        TutorialGoals.Clear();
        foreach (Transform buttonTip in TutorialScreen.Instance.TipsPanel.ButtonTipsParent)
        {
            Destroy(buttonTip.gameObject);
        }
        
        missionCompleted = true;
        TutorialScreen.Instance.TipsPanel.hideProgressPanel();
        // DIVE has no successor, so completing it leaves TutorialState at DIVE.
        switch (TutorialState)
        {
            case TutorialStateEnum.COLLECT_TRASH:
                TutorialState = TutorialStateEnum.FLY_THROUGH_TREES;
                break;
            case TutorialStateEnum.FLY_THROUGH_TREES:
                TutorialState = TutorialStateEnum.FLY_BELOW_ARCHES;
                break;
            case TutorialStateEnum.FLY_BELOW_ARCHES:
                TutorialState = TutorialStateEnum.CATCH_FISH;
                break;
            case TutorialStateEnum.CATCH_FISH:
                TutorialState = TutorialStateEnum.SHOOT_TARGETS;
                break;
            case TutorialStateEnum.SHOOT_TARGETS:
                TutorialState = TutorialStateEnum.SHOOT_DRONES;
                break;
            case TutorialStateEnum.SHOOT_DRONES:
                TutorialState = TutorialStateEnum.UNLOCK_PORTAL;
                break;
            case TutorialStateEnum.UNLOCK_PORTAL:
                TutorialState = TutorialStateEnum.HARPOON_SHIELDS;
                break;
            case TutorialStateEnum.HARPOON_SHIELDS:
                TutorialState = TutorialStateEnum.DIVE;
                break;
        }
        if (setupNewMission)
        {
            getCurrentMissionSettings();
            showFirstTip();
        }
    }
    
    /// <summary>
    /// The scraps already exist from tutorial start. Here their placeholders become goals, one per
    /// configured craftable.
    /// </summary>
    private void SetupCollectScrapMission()
    {
        foreach (var collectable in settings.tutorialCraftables)
        {
            collectable.placeholder.gameObject.tag = tutorialGoalTag;
            TutorialGoals.Add(collectable.placeholder);
        }

        missionGoal = settings.tutorialCraftables.Count;
        resetProgress();
        restartPlane();
    }

    /// <summary>
    /// Spawns one generic pickup per configured craftable under its placeholder and overrides its
    /// loot with that craftable. It keeps the pickup from dying, enables its collider and attaches
    /// a TutorialCollectable that holds this controller.
    /// </summary>
    private void spawnScraps()
    {
        foreach (var collectable in settings.tutorialCraftables)
        {
            var craftable = Instantiate(ItemManagerView.Instance.GenericItemPrefab, collectable.placeholder.position, Quaternion.identity, collectable.placeholder);
            craftable.gameObject.GetComponent<PickupView>()
                .SetupLootOverride(Loot.LootType.ITEM_FULLITEM, collectable.craftableID, ItemManagerView.Instance.GetCraftable(collectable.craftableID).PickupItem);
            craftable.gameObject.GetComponent<PickupView>().Model.neverDies = true;
            craftable.gameObject.GetComponent<Collider>().enabled = true;
            craftable.gameObject.AddComponent<TutorialCollectable>();
            craftable.gameObject.GetComponent<TutorialCollectable>().SetTutorialController(this);
        }
    }
    
    /// <summary>
    /// Adds a golden-tree controller to each configured tree, fills in the gold material, slot
    /// index, that slot's current material and the glow, then turns the tree gold. Each of the
    /// tree's colliders gets a trigger component pointing at that tree and at this controller. The
    /// goal is one per tree.
    /// </summary>
    private void SetupGoldenTreesMission()
    {
        missionGoal = settings.trees.Count;
        resetProgress();
        foreach (var tree in settings.trees)
        {
            tree.tree.AddComponent<TutorialGoldenTreeController>();
            TutorialGoldenTreeController tutorialGoldenTreeController = tree.tree.GetComponent<TutorialGoldenTreeController>();
            tutorialGoldenTreeController.goldMaterial = settings.goldenLeaves;

            tutorialGoldenTreeController.goldMaterialArrayPosition = tree.positionInArray;
            // Read from the slot before setToGold overwrites it, so setToNormal can restore the
            // same material.
            tutorialGoldenTreeController.originalMaterial = tutorialGoldenTreeController.gameObject.GetComponent<Renderer>().materials[tree.positionInArray];
            tutorialGoldenTreeController.myGlow = tree.glowEffect;
            tutorialGoldenTreeController.setToGold();
            
            tutorialGoldenTreeController.gameObject.tag = tutorialGoalTag;
            TutorialGoals.Add(tutorialGoldenTreeController.transform);

            foreach (var treeCollider in tree.colliders)
            {
                treeCollider.AddComponent<TutorialGoldenTreeColliderController>();
                TutorialGoldenTreeColliderController tutorialGoldenTreeColliderController = treeCollider.GetComponent<TutorialGoldenTreeColliderController>();
                tutorialGoldenTreeColliderController.myTree = tutorialGoldenTreeController;
                tutorialGoldenTreeColliderController.tutorialController = this;
            }
        }
        restartPlane();
    }

    /// <summary>
    /// Spawns a gate prefab inside each gate container, links its archway collision controller to
    /// this controller and activates the container. The goal is gates.Count.
    /// </summary>
    private void SetupArchwaysMission()
    {
        missionGoal = settings.gates.Count;
        resetProgress();
        foreach (var gateContainer in settings.gates)
        {
            GameObject gate = Instantiate(settings.gatePrefab, gateContainer.transform);
            gate.GetComponent<TutorialGateController>().archwayCollisionController.MyTutorialController = this;
            gateContainer.SetActive(true);
            gate.tag = tutorialGoalTag;
            TutorialGoals.Add(gate.transform);
        }
        restartPlane();
    }

    private void SetupFishMission()
    {
        // The goal comes from fishToCatchNumber, so it can differ from the number of fish spawned
        // below.
        missionGoal = settings.fishToCatchNumber;
        resetProgress();
        foreach (var fish in settings.fishes)
        {
            var fishController = Instantiate(fish.prefab, fish.placeholder.position, Quaternion.identity, fish.placeholder).AddComponent<TutorialFishController>();
            // An empty child at the fish's origin carries the goal tag and is the entry in
            // TutorialGoals; the fish keeps it as tTagOwner so it can remove exactly that entry
            // when caught.
            GameObject tempGameObject = new GameObject();
            tempGameObject.transform.SetParent(fishController.transform);
            tempGameObject.transform.localPosition = Vector3.zero;
            tempGameObject.tag = tutorialGoalTag;
            TutorialGoals.Add(tempGameObject.transform);
            
            fishController.myTutorialController = this;
            fishController.tTagOwner = tempGameObject.transform;
        }
        restartPlane();
    }

    /// <summary>
    /// Targets already sit in the scene. Resetting their latch lets them count even if they were
    /// hit earlier. Weapons and crosshair are switched on here, and crosshairVisible keeps the
    /// crosshair shown after a pause.
    /// </summary>
    private void SetupShootTargetsMission()
    {
        missionGoal = settings.targets.Count;
        resetProgress();
        foreach (var target in settings.targets)
        {
            target.resetTarget();
            TutorialGoals.Add(target.transform);
        }
        playerView.RegisterInputsWeapon();
        TutorialScreen.Instance.crosshair.SetActive(true);
        crosshairVisible = true;
        restartPlane();
    }

    /// <summary>
    /// Each spawned drone gets an empty tagged child as its goal marker, following the same pattern
    /// as the fish mission.
    /// </summary>
    private void SetupShootDronesMission()
    {
        missionGoal = settings.dronesPlaceholders.Count;
        resetProgress();
        foreach (var dronePlaceholder in settings.dronesPlaceholders)
        {
            var drone = Instantiate(
                settings.dronePrefab,
                dronePlaceholder.transform.position, Quaternion.identity, dronePlaceholder.transform).GetComponent<TutorialDroneController>();
            GameObject tempGameObject = new GameObject();
            tempGameObject.transform.SetParent(drone.transform);
            tempGameObject.transform.localPosition = Vector3.zero;
            tempGameObject.tag = tutorialGoalTag;
            TutorialGoals.Add(tempGameObject.transform);
            drone.MyTutorialController = this;
            drone.tTagOwner = tempGameObject.transform;
        }
        restartPlane();
    }

    /// <summary>
    /// Like the drone mission, but each drone's blackboard also receives the portal transform under
    /// the key Portal.
    /// </summary>
    private void SetupUnlockPortalMission()
    {
        missionGoal = settings.portalDronesPlaceholders.Count;
        resetProgress();
        foreach (var portalDronePlaceholder in settings.portalDronesPlaceholders)
        {
            var drone = Instantiate(
                settings.portalDronePrefab,
                portalDronePlaceholder.transform.position,
                Quaternion.identity,portalDronePlaceholder.transform).GetComponent<Blackboard>();
            drone.SetValue("Portal", portal.transform);
            var droneController = drone.GetComponent<TutorialDroneController>();
            
            GameObject tempGameObject = new GameObject();
            tempGameObject.transform.SetParent(droneController.transform);
            tempGameObject.transform.localPosition = Vector3.zero;
            tempGameObject.tag = tutorialGoalTag;
            TutorialGoals.Add(tempGameObject.transform);
            droneController.MyTutorialController = this;
            droneController.tTagOwner = tempGameObject.transform;
        }
        restartPlane();
    }

    /// <summary>
    /// The goal count is shieldsNumber, and the turret placeholder is the single goal marker.
    /// </summary>
    private void SetupHarpoonShieldsMission()
    {
        missionGoal = settings.shieldsNumber;
        resetProgress();
        playerView.RegisterInputHarpoon();
        settings.turretPlaceholder.gameObject.tag = tutorialGoalTag;
        TutorialGoals.Add(settings.turretPlaceholder);
        restartPlane();
    }

    /// <summary>
    /// A one-step goal. Dive input is registered, and divePossible switches resume handling to
    /// hiding the skipper. The tutorial ends through the DIVE game state in OnGameStateChanged.
    /// </summary>
    private void SetupDiveMission()
    {
        missionGoal = 1;
        resetProgress();
        GameScreen.Instance.RegisterInputDive();
        divePossible = true;
        restartPlane();
        GameScreen.Instance.Skipper.gameObject.SetActive(false);
        
    }

    /// <summary>
    /// Scans all mission settings and keeps the last one whose mission equals TutorialState; if
    /// none matches, the previous settings stay. Always restarts the tip index at 0.
    /// </summary>
    private void getCurrentMissionSettings()
    {
        foreach (var missionSetting in settings.missionSettings)
        {
            if (missionSetting.mission == TutorialState)
            {
                currentMissionSettings = missionSetting;
            }
        }
        currentText = 0;
    }

    /// <summary>
    /// Needs missionGoal and currentMissionSettings set first; the text shows 0 out of the goal.
    /// </summary>
    private void resetProgress()
    {
        missionCompleted = false;
        missionProgress = 0;
        var langText = GameView.Instance.LanguageManager.Get(currentMissionSettings.progressTitle); 
        TutorialScreen.Instance.TipsPanel.progressText.text = langText + ": " + missionProgress + "/" + missionGoal;
    }

    /// <summary>
    /// Reverses the tutorial's changes: clears goals, restores the radar, drops the continue
    /// delegate and the state subscription, and unfreezes the player. It also allows the portal,
    /// hides the tips and re-registers any weapon, harpoon or dive input still missing. Scene
    /// cleanup depends on how far TutorialState got. It uses playerView, so the tutorial must have
    /// started first.
    /// </summary>
    public void CancelTutorial()
    {
        TutorialGoals.Clear();
        missionCompleted = false;
        Radar.Instance.IsTutorial = false;
        Radar.Instance.ResetFilterMatrix();
        if (waitingForKey)
        {
            player.RemoveInputEventDelegate(OnContinue);
            waitingForKey = false;
        }

        GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
        
        restartPlane();
        playerView.Model.CanUsePortal = true;
        TutorialScreen.Instance.TipsPanel.Hide();
        foreach (Transform buttonTip in TutorialScreen.Instance.TipsPanel.ButtonTipsParent)
        {
            Destroy(buttonTip.gameObject);
        }
        if (!GameView.Instance.LevelView.Player0.WeaponInputRegistered)
        {
            GameView.Instance.LevelView.Player0.RegisterInputsWeapon();
        }
        if (!GameView.Instance.LevelView.Player0.HarpoonInputRegistered)
        {
            GameView.Instance.LevelView.Player0.RegisterInputHarpoon();
        }
        if (!GameScreen.Instance.DiveInputRegistered)
        {
            GameScreen.Instance.RegisterInputDive();
        }
        //Remove remaining items after collect trash mission
        if (TutorialState == TutorialStateEnum.COLLECT_TRASH)
        {
            // Leftover scraps are destroyed only when cancelling during the trash mission.
            foreach (var collectable in settings.tutorialCraftables)
            {
                foreach (Transform child in collectable.placeholder.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }
        //Remove golden trees tutorial components
        if (TutorialState >= TutorialStateEnum.FLY_THROUGH_TREES)
        {
            // Tree components exist only once the tree mission has been set up, hence the null
            // checks. Trees still gold are turned back before their components go.
            foreach (var tree in settings.trees)
            {
                TutorialGoldenTreeController tutorialGoldenTreeController = tree.tree.GetComponent<TutorialGoldenTreeController>();
                if (tutorialGoldenTreeController != null)
                {
                    tutorialGoldenTreeController.setToNormal();
                }

                foreach (var treeCollider in tree.colliders)
                {
                    Destroy(treeCollider.GetComponent<TutorialGoldenTreeColliderController>());
                }
                if (tutorialGoldenTreeController != null)
                {
                    Destroy(tutorialGoldenTreeController);
                }
            }
        }

        //Remove gates tutorial components
        if (TutorialState == TutorialStateEnum.FLY_BELOW_ARCHES)
        {
            // Spawned gates are destroyed only when cancelling during the arch mission itself.
            foreach (var gate in settings.gates)
            {
                foreach (Transform child in gate.transform)
                {
                    Destroy(child.gameObject);
                }
            }
        }

        Destroy(granariaPolice); 
    }

    /// <summary>
    /// Handles a button-down from the Rewired player while a tip waits. Before the last tip it
    /// shows tip currentText and advances. Otherwise it shows the final tip without a continue
    /// button, spawns the mission's button hints and sets the mission up. With three tips,
    /// showFirstTip shows tip 0, one press shows tip 1, and the next shows tip 2 and starts the
    /// mission.
    /// </summary>
    private void OnContinue(InputActionEventData data)
    {
        if (!data.GetButtonDown()) return;
        var setupNewMission = false;
        if (!allTipsShown)
        {
            if (currentText < (currentMissionSettings.tips.Length - 1))
            {
                ShowTip(currentText);
                currentText++;
            }
            else
            {
                // Math.Min covers a mission with a single tip: currentText is already 1, so tip 0
                // is shown again instead of reading past the array.
                ShowTip(Math.Min(currentText, currentMissionSettings.tips.Length - 1), false);
                allTipsShown = true;
                setupNewMission = true;
                foreach (var buttonPrefab in currentMissionSettings.buttonPrefabs)
                {
                    Instantiate(buttonPrefab, TutorialScreen.Instance.TipsPanel.ButtonTipsParent);
                }
            }
        }

        // The delegate is removed after setup, so further presses do nothing until showFirstTip
        // subscribes again.
        if (!setupNewMission) return;
        player.RemoveInputEventDelegate(OnContinue);
        TutorialScreen.Instance.TipsPanel.showProgressPanel();
        waitingForKey = false;
        switch (TutorialState)
        {
            case TutorialStateEnum.COLLECT_TRASH:
                SetupCollectScrapMission();
                break;
            case TutorialStateEnum.FLY_THROUGH_TREES:
                SetupGoldenTreesMission();
                break;
            case TutorialStateEnum.FLY_BELOW_ARCHES:
                SetupArchwaysMission();
                break;
            case TutorialStateEnum.CATCH_FISH:
                SetupFishMission();
                break;
            case TutorialStateEnum.SHOOT_TARGETS:
                SetupShootTargetsMission();
                break;
            case TutorialStateEnum.SHOOT_DRONES:
                SetupShootDronesMission();
                break;
            case TutorialStateEnum.UNLOCK_PORTAL:
                SetupUnlockPortalMission();
                break;
            case TutorialStateEnum.HARPOON_SHIELDS:
                SetupHarpoonShieldsMission();
                break;
            // The dive mission runs with the progress panel hidden.
            case TutorialStateEnum.DIVE:
                TutorialScreen.Instance.TipsPanel.hideProgressPanel();
                SetupDiveMission();
                break;
        }
    }
}
    
/// <summary>
/// Inspector-edited mission configuration. fishToCatchNumber and shieldsNumber set their goals
/// directly, while the sizes of the target, tree, gate, drone and craftable lists set the others.
/// </summary>
[Serializable]
public class TutorialSettings
{
    public List<TutorialCraftableSettings> tutorialCraftables;
    public List<TutorialGoldenTreeSettings> trees;
    public Material goldenLeaves;
    public List<GameObject> gates;
    public GameObject gatePrefab;
    public Transform policePlaceholder;
    public GameObject policePrefab;
    public List<TutorialFishSettings> fishes;
    public int fishToCatchNumber;
    public List<TutorialTargetController> targets;
    public int shieldsNumber;
    public GameObject turretPrefab;
    public Transform turretPlaceholder;
    public List<GameObject> dronesPlaceholders;
    public List<GameObject> portalDronesPlaceholders;
    public GameObject dronePrefab;
    public GameObject portalDronePrefab;
    public List<MissionSettings> missionSettings;

    public Transform portalPos;
}

[Serializable]
public class TutorialGoldenTreeSettings
{
    public GameObject tree;
    public GameObject[] colliders;
    /// <summary>
    /// Index into the tree renderer's materials array of the slot that is swapped to gold.
    /// </summary>
    public int positionInArray;
    public GameObject glowEffect;
}

[Serializable]
public class TutorialFishSettings
{
    public GameObject prefab;
    public Transform placeholder;
}

[Serializable]
public class TutorialCraftableSettings
{
    /// <summary>
    /// Passed to SetupLootOverride and GetCraftable when the scrap pickup is spawned.
    /// </summary>
    public String craftableID;
    public Transform placeholder;
}

[Serializable]
public class TutorialTip
{
    /// <summary>
    /// Chooses the form of the tips panel: INSTRUCTOR passes true to changeText and GAME_MECHANICS
    /// passes false.
    /// </summary>
    public enum TipWindow
    {
        INSTRUCTOR,
        GAME_MECHANICS
    }

    public TipWindow tipWindow;
    /// <summary>
    /// Key passed to LanguageManager.Get to obtain the displayed text.
    /// </summary>
    public String tipText;
}
