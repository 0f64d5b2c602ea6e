/*
 * Builds and swaps the plane's parts (chassis, wings, engines, turret, weapons, harpoon,
 * secondaries, skin) as child objects. The part ids come from the game status manager or from a
 * hangar selection. Each part is kept as a pair: the Key is the item's model placed on a mount
 * transform, and the Value is the item's prefab instance. Mounts are found by name markers in the
 * hierarchy and cached by GetParents, which the mount properties call lazily. Most setters skip an
 * unchanged id, destroy the old pair and build the new one. A chassis swap re-homes wings, engines
 * and turret first, and a wing swap rebuilds engines and secondaries. Awake subscribes to status,
 * game-state and hangar events, and OnDestroy removes them.
 */
using System.Collections.Generic;
using System.Linq;
using Evdarel.Items;
using UnityEngine;

namespace Evdarel
{
    public class PlaneCustomizationManager : MonoListener
    {
        /**Fields for Setup in editor*/
        public static PlaneCustomizationManager Instance;
        /// <summary>
        /// Spawned once under the turret mount on the first chassis build, then carried across
        /// chassis swaps.
        /// </summary>
        public Transform turretPrefab;

        // parts to instantiate
        private List<KeyValuePair<Transform, Transform>> currentEngine = new List<KeyValuePair<Transform, Transform>>();
        /// <summary>
        /// Key is the chassis model under the graphics container; Value is its prefab under this
        /// transform. SetChassis destroys both together.
        /// </summary>
        private KeyValuePair<Transform, Transform> currentChassis;
        /// <summary>
        /// Single transform, not a pair, because it is a bare prefab with no item behind it.
        /// </summary>
        private Transform currentTurret;
        private KeyValuePair<Transform, Transform> currentWings;
        private KeyValuePair<Transform, Transform> currentWeapon;
        private KeyValuePair<Transform, Transform> currentAlternateWeapon;
        /// <summary>
        /// Built only when empty, so it survives every rebuild path shown here.
        /// </summary>
        private KeyValuePair<Transform, Transform> currentHarpoon;
        /// <summary>
        /// One pair per secondary mount, all of the same item.
        /// </summary>
        private List<KeyValuePair<Transform, Transform>> currentSecondary = new List<KeyValuePair<Transform, Transform>>();
        /// <summary>
        /// Key is the spawned skin copy; Value is the SkinItemView on the source prefab, not on the
        /// copy.
        /// </summary>
        private KeyValuePair<Transform, SkinItemView> currentSkin;
        public Transform MyTurret => currentTurret;
        public KeyValuePair<Transform, Transform> CurrentWeapon => currentWeapon;
        public KeyValuePair<Transform, Transform> CurrentAlternateWeapon => currentAlternateWeapon;

        /// <summary>
        /// Mount caches filled by GetParents. A destroyed entry compares equal to null in Unity,
        /// which triggers a rescan.
        /// </summary>
        private Transform _graphicsContainer;
        private Transform _wingParent;
        private Transform _turretParent;
        private List<Transform> _engineParent;
        private Transform _weaponParent;
        private Transform[] _secondaryParent;


        /** !used for hangar screen!*/
        private TrailRenderer[] trails;
        /// <summary>
        /// These report the id last passed to a setter, including "NONE" or an id whose item was
        /// not found.
        /// </summary>
        public string CurrentChassisID => currentChassisID;
        public string CurrentWingsID => currentWingsID;
        public string CurrentEngineID => currentEngineID;
        public string CurrentWeaponID => currentWeaponID;
        public string CurrentAlternateWeaponID => currentAlternateWeaponID;
        private string currentChassisID;
        private string currentWingsID;
        private string currentEngineID;
        private string currentWeaponID;
        private string currentAlternateWeaponID;
        private string currentSecondaryID;
        private string currentSkinID;
        private HangarScreen hangarScreen;
        /// <summary>
        /// When set, each rebuild ends by removing the weapon components, leaving only the looks.
        /// </summary>
        public bool VisualsOnly;
        /// <summary>
        /// The first build runs before the event subscriptions, so it uses the status manager's
        /// current values directly.
        /// </summary>
        public void Awake()
        {
            // set instance
            if (Instance == null)
            {
                // Only the first instance to wake claims the static; later ones still build and
                // subscribe.
                Instance = this;
            }

            /** get current Plane-Parts from GameData */
            SetPlanePartsFromStatusManager();

            //setup Listener for render changes
            GameStatusManagerModel.OnPlanePartChanged += SetPlanePartsFromStatusManager;
            //setup Listender for gameState changes
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
            //setup Listener in HangarScreen
            HangarScreen.OnNewSelection += OnNewSelection;

            // Gathered after the parts exist so their trail renderers are included.
            trails = gameObject.GetComponentsInChildren<TrailRenderer>();
        }

        /// <summary>
        /// Called at the end of every rebuild path, because newly spawned weapons bring their
        /// components back.
        /// </summary>
        private void StripAllfunctionallity()
        {
            if (!VisualsOnly)
                return;
            var weapons = GetComponentsInChildren<IWeaponView>();
            foreach (var weapon in weapons)
            {
                // Each IWeaponView found anywhere below this object is stripped, not just the
                // current slots.
                weapon.RemoveWeaponComponent();
            }
        }

        /// <summary>
        /// Unsubscribes the same three handlers that Awake added, so the static events stop holding
        /// this destroyed object.
        /// </summary>
        public override void OnDestroy()
        {
            //remove Listener for render changes
            GameStatusManagerModel.OnPlanePartChanged -= SetPlanePartsFromStatusManager;
            //remove Listener for HangarScreen Service
            HangarScreen.OnNewSelection -= OnNewSelection;
            //remove Listener for gameState changes
            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);

            base.OnDestroy();
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            setTrails(e.Value);
        }

        //!used for hangarscreen!
        private void setTrails(GameModel.State state)
        {
            // Re-collected on each call because parts may have been replaced since Awake.
            trails = gameObject.GetComponentsInChildren<TrailRenderer>();
            // Trails are hidden only in the customisation state and shown in every other state.
            if (state == GameModel.State.CUSTOMISATION)
            {
                setTrailRenderers(false);
            }
            else
            {
                setTrailRenderers(true);
            }
        }

        private void setTrailRenderers(bool trailRendererStatus)
        {
            if (trails.Length > 0)
            {
                foreach (TrailRenderer trail in trails)
                {
                    // Skips renderers whose objects were destroyed after collection.
                    if (trail != null)
                    {
                        trail.enabled = trailRendererStatus;
                    }
                }
            }
        }

        /// <summary>
        /// Full rebuild from the status manager. The setters skip ids that have not changed, so
        /// mostly changed slots are rebuilt, but skin and engine are rebuilt every time. The
        /// chassis comes before engine and wings so those land on the new chassis's mounts.
        /// </summary>
        public void SetPlanePartsFromStatusManager()
        {
            SetSkin(GameView.Instance.GameStatusManager.CurrentSkin);
            SetChassis(GameView.Instance.GameStatusManager.CurrentChassis);
            SetEngine(GameView.Instance.GameStatusManager.CurrentEngine);
            SetWings(GameView.Instance.GameStatusManager.CurrentWings);
            SetWeapon(GameView.Instance.GameStatusManager.CurrentMainWeapon);
            SetAlternateWeapon(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
            SetHarpoon();
            StripAllfunctionallity();

            // After game over, win or credits the alternate weapon is rebuilt like the rest, so it
            // is hidden again here. With "NONE" there is no alternate weapon, so nothing is
            // hidden.
            if ((GameView.Instance.CurrentState == GameModel.State.GAME_OVER || GameView.Instance.CurrentState == GameModel.State.GAME_WON || GameView.Instance.CurrentState == GameModel.State.ENDCREDITS_SCREEN)
                && CurrentAlternateWeapon.Key != null && CurrentAlternateWeapon.Value != null)
            {
                //HidingWeapons after Dieing
                var alternateWeapon = CurrentAlternateWeapon;
                alternateWeapon.Key.gameObject.SetActive(false);
                CurrentAlternateWeapon.Value.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Rebuilds only the named slot. Any other slot value rebuilds nothing but still runs the
        /// harpoon and strip steps.
        /// </summary>
        public void SetPlanePartsFromStatusManager(GameStatusManagerModel.AirplaneSlotType type)
        {
            switch (type)
            {
                case GameStatusManagerModel.AirplaneSlotType.CHASSIS:
                    SetChassis(GameView.Instance.GameStatusManager.CurrentChassis);
                    break;
                case GameStatusManagerModel.AirplaneSlotType.ENGINE:
                    SetEngine(GameView.Instance.GameStatusManager.CurrentEngine);
                    break;
                case GameStatusManagerModel.AirplaneSlotType.WINGS:
                    SetWings(GameView.Instance.GameStatusManager.CurrentWings);
                    break;
                case GameStatusManagerModel.AirplaneSlotType.MAIN_WEAPON:
                    SetWeapon(GameView.Instance.GameStatusManager.CurrentMainWeapon);
                    break;
                case GameStatusManagerModel.AirplaneSlotType.ALTERNATE_WEAPON:
                    SetAlternateWeapon(GameView.Instance.GameStatusManager.CurrentAlternateWeapon);
                    break;
            }

            SetHarpoon();
            StripAllfunctionallity();
        }

        /// <summary>
        /// Applies a hangar selection. Unlike the status-manager path, it leaves skin and harpoon
        /// alone and sets wings before the engine.
        /// </summary>
        private void OnNewSelection(object sender, EventArgs<PlaneConstelation> e)
        {
            //HangarScreen Listener
            SetChassis(e.Value.ChassisID);
            SetWings(e.Value.WingID);
            SetEngine(e.Value.EngineID);
            SetWeapon(e.Value.WeaponID);
            SetAlternateWeapon(e.Value.AlternateWeaponID);
            StripAllfunctionallity();
        }

        /// <summary>
        /// The wings, engines and turret are moved onto this transform first, because destroying
        /// the chassis object would destroy them with it.
        /// </summary>
        public void SetChassis(string id)
        {
            if (id == currentChassisID)
            {
                return;
            }

            if (currentChassis.Key != null)
            {
                if (currentWings.Key != null)
                    currentWings.Key.SetParent(transform);

                if (currentEngine.Count > 0)
                {
                    for (int i = 0; i < currentEngine.Count; i++)
                    {
                        var engine = currentEngine[i];
                        engine.Key.SetParent(transform);
                    }
                }
                if (currentTurret != null)
                    currentTurret.SetParent(transform);

                // DestroyImmediate removes the old chassis at once, so cached mounts that lived
                // under it read as null and the mount properties rescan. With Destroy, the old
                // transforms would still be found until the end of the frame.
                DestroyImmediate(currentChassis.Value.gameObject);
                DestroyImmediate(currentChassis.Key.gameObject);
            }

            currentChassisID = id;
            InstantiateChassis();
            // SetParent puts each surviving part at its new mount's origin.
            if (currentWings.Key != null)
                SetParent(currentWings.Key, WingParent);
            if (currentEngine.Count > 0)
            {
                for (int i = 0; i < currentEngine.Count; ++i)
                {
                    // Engine i goes to mount i, in the order the scan found the mounts.
                    SetParent(currentEngine[i].Key, EngineParent[i]);
                }
            }
            if (currentTurret != null)
                SetParent(currentTurret, TurretParent);
        }

        /// <summary>
        /// Engines and secondaries are removed before the wings are replaced, and rebuilt
        /// afterwards only if they existed. Example: with two engines, both are destroyed, the
        /// mount list is cleared, and after the new wings exist InstantiateEngine rescans and
        /// builds one engine per mount found.
        /// </summary>
        public void SetWings(string id)
        {
            if (id == currentWingsID)
            {
                return;
            }

            bool hadEngine = ResetEngine();
            // Captured before ResetSecondary empties the list.
            bool hadSecondary = currentSecondary.Count > 0;
            ResetSecondary();

            if (currentWings.Key != null)
            {
                DestroyImmediate(currentWings.Value.gameObject);
                DestroyImmediate(currentWings.Key.gameObject);
            }


            currentWingsID = id;
            InstantiateWings();

            if (hadEngine)
                InstantiateEngine();

            if (hadSecondary)
                InstantiateSecondary();

            // Trail renderers brought by the new wings follow the current game state.
            setTrails(GameView.Instance.CurrentState);
        }

        /// <summary>
        /// No same-id check, so the engines are always torn down and rebuilt.
        /// </summary>
        public void SetEngine(string id)
        {
            ResetEngine();

            currentEngineID = id;

            InstantiateEngine();
        }

        /// <summary>
        /// Returns whether any engine existed, which SetWings uses to decide on a rebuild. Clearing
        /// _engineParent forces the next EngineParent read to rescan the mounts.
        /// </summary>
        public bool ResetEngine()
        {
            if (currentEngine.Count > 0)
            {
                // Walks backwards so RemoveAt does not shift entries that are still to be visited.
                for (int i = currentEngine.Count - 1; i >= 0; --i)
                {
                    var engine = currentEngine[i];
                    DestroyImmediate(engine.Value.gameObject);
                    DestroyImmediate(currentEngine[i].Key.gameObject);
                    currentEngine.RemoveAt(i);
                }

                currentEngine.Clear();
                _engineParent.Clear();

                return true;
            }

            return false;
        }

        public void SetWeapon(string id)
        {
            if (id == currentWeaponID)
            {
                return;
            }

            if (currentWeapon.Key != null)
            {
                // Destroy is deferred to the end of the frame, unlike the DestroyImmediate calls
                // used for chassis, wings and engines.
                Destroy(currentWeapon.Key.gameObject);
                Destroy(currentWeapon.Value.gameObject);
            }


            currentWeaponID = id;

            // "NONE" stores the id but spawns nothing, so the slot stays empty until another id
            // arrives.
            if (id == "NONE")
            {
                return;
            }

            InstantiateWeapon();
        }
        public void SetAlternateWeapon(string id)
        {
            if (id == currentAlternateWeaponID)
            {
                return;
            }

            if (currentAlternateWeapon.Key != null)
            {
                Destroy(currentAlternateWeapon.Key.gameObject);
                Destroy(currentAlternateWeapon.Value.gameObject);
            }

            currentAlternateWeaponID = id;

            if (id == "NONE")
            {
                return;
            }

            InstantiateAlternateWeapon();
        }

        /// <summary>
        /// The harpoon is built only when none exists; later calls do nothing.
        /// </summary>
        public void SetHarpoon()
        {
            if (currentHarpoon.Key == null)
            {
                InstantiateHarpoon();
            }
        }

        /// <summary>
        /// The same secondary item is placed on every secondary mount.
        /// </summary>
        public void SetSecondary(string id)
        {
            if (id == currentSecondaryID)
            {
                return;
            }

            ResetSecondary();

            currentSecondaryID = id;

            InstantiateSecondary();
        }

        public void ResetSecondary()
        {
            if (currentSecondary.Count > 0)
            {
                for (int i = currentSecondary.Count - 1; i >= 0; --i)
                {
                    var secondary = currentSecondary[i];
                    Destroy(secondary.Key.gameObject);
                    Destroy(currentSecondary[i].Value.gameObject);
                    currentSecondary.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// No same-id check, so the skin is replaced on every call.
        /// </summary>
        public void SetSkin(string id)
        {
            currentSkinID = id;
            InstantiateSkin();
        }

        /// <summary>
        /// When the item or its model is missing, both halves of the returned pair are null
        /// (GetItem has already logged the id).
        /// </summary>
        private KeyValuePair<Transform, Transform> SetupPlanePart(string id, Transform meshParent, Transform viewParent)
        {
            var item = GetItem(id);
            Transform model = null;
            Transform prefab = null;
            if (item != null && item.model != null)
            {
                // The model goes on the part's mount; the prefab goes under viewParent, which is
                // this transform for most parts.
                model = AddPrefab(item.model.gamePrefab, meshParent);
                prefab = AddPrefab(item.prefab, viewParent);
            }


            return new KeyValuePair<Transform, Transform>(model, prefab);
        }

        private void InstantiateChassis()
        {
            currentChassis = SetupPlanePart(currentChassisID, GraphicContainer, transform);

            // Only the first chassis spawns a turret; SetChassis re-parents the existing one
            // afterwards.
            if (currentTurret == null)
                currentTurret = AddPrefab(turretPrefab, TurretParent);
        }

        private void InstantiateWings()
        {
            currentWings = SetupPlanePart(currentWingsID, WingParent, transform);
        }

        private void InstantiateEngine()
        {
            // One copy of the same engine item per engine mount; the mount lookup may trigger a
            // rescan.
            for (int i = 0; i < EngineParent.Count; i++)
                currentEngine.Add(SetupPlanePart(currentEngineID, EngineParent[i], transform));
        }

        private void disableRotation(List<KeyValuePair<Transform, Transform>> engines)
        {
            for (int i = 0; i < engines.Count; i++)
            {
                // Takes the first RotateMeByAxis under each engine prefab and switches it off;
                // enableRotation below does the reverse.
                var rotateMyByAxis = engines[i].Value.GetComponentInChildren<RotateMeByAxis>();
                rotateMyByAxis.enabled = false;
            }
        }

        private void enableRotation(List<KeyValuePair<Transform, Transform>> engines)
        {
            for (int i = 0; i < engines.Count; i++)
            {
                var rotateMyByAxis = engines[i].Value.GetComponentInChildren<RotateMeByAxis>();
                rotateMyByAxis.enabled = true;
            }
        }


        public void RemoveWeapon()
        {
            if (currentWeapon.Key != null)
            {
                Destroy(currentWeapon.Key.gameObject);
                Destroy(currentWeapon.Value.gameObject);
            }
        }

        public void RemoveAlternateWeapon()
        {
            if (currentAlternateWeapon.Key != null)
            {
                Destroy(currentAlternateWeapon.Key.gameObject);
                Destroy(currentAlternateWeapon.Value.gameObject);
            }
        }

        private void InstantiateWeapon()
        {
            currentWeapon = SetupWeapon(currentWeaponID, WeaponParent, transform, WeaponModel.WeaponSlot.PRIMARY);
        }
        private void InstantiateAlternateWeapon()
        {
            currentAlternateWeapon = SetupAlternateWeapon(currentAlternateWeaponID, WeaponParent, transform, WeaponModel.WeaponSlot.ALTERNATE);
        }

        private void InstantiateHarpoon()
        {
            // The harpoon's model half is hidden as soon as it is built.
            currentHarpoon = SetupWeapon(PlayerSettings.Player_Base_Harpoon, WeaponParent, transform,
                WeaponModel.WeaponSlot.HARPOON);
            currentHarpoon.Key.gameObject.SetActive(false);
        }

        private void InstantiateSecondary()
        {
            for (int i = 0; i < SecondaryParent.Length; i++)
                currentSecondary.Add(SetupWeapon(currentSecondaryID, SecondaryParent[i], SecondaryParent[i], WeaponModel.WeaponSlot.SECONDARY));
        }

        private void InstantiateSkin()
        {
            SetUpSkin(currentSkinID);
        }

        private Transform AddPrefab(Transform prefab, Transform parent)
        {
            // It spawns at the parent's world pose, and SetParent below then zeroes the local
            // offset anyway.
            var go = Instantiate(prefab, parent.transform.position, parent.rotation);
            SetParent(go, parent);
            return go;
        }

        private void SetParent(Transform child, Transform parent)
        {
            // After reparenting, local position and rotation are reset, so the child sits exactly
            // on the mount.
            child.SetParent(parent);
            child.localPosition = Vector3.zero;
            child.localRotation = Quaternion.identity;
        }

        // Setup functions

        private RepositoryItem GetItem(string id)
        {
            // A missing id is logged but still returned as null.
            var item = GameView.Instance.Inventory.GetItemByID(id);

            if (item == null)
                Debug.LogError("Could not find Item with ID: " + id);

            return item;
        }


        private KeyValuePair<Transform, Transform> SetupWeapon(string id, Transform meshParent, Transform weaponParent, WeaponModel.WeaponSlot slot)
        {
            var objectTuple = SetupPlanePart(id, meshParent, weaponParent);

            // The prefab must carry an IWeaponView; it is set up with the slot and the model
            // transform.
            var weaponView = objectTuple.Value.gameObject.GetComponent<IWeaponView>();
            weaponView.Setup(slot, objectTuple.Key);

            return objectTuple;
        }

        private KeyValuePair<Transform, Transform> SetupAlternateWeapon(string id, Transform meshParent, Transform weaponParent, WeaponModel.WeaponSlot slot)
        {
            // Same steps as SetupWeapon.
            var objectTuple = SetupPlanePart(id, meshParent, weaponParent);

            var weaponView = objectTuple.Value.gameObject.GetComponent<IWeaponView>();
            weaponView.Setup(slot, objectTuple.Key);
            return objectTuple;
        }

        private void SetUpSkin(string id)
        {
            // An id missing from the inventory returns silently, keeping the current skin.
            var item = GameView.Instance.Inventory.GetItemByID(id);
            if (item == null)
            {
                return;
            }

            // Finds the skin prefab whose SkinItemView ID matches the id.
            SkinItemView childView = ItemManagerView.Instance.SkinPrefab.ToList().Find(s =>
                s.GetComponent<SkinItemView>().ID == id).GetComponent<SkinItemView>();

            if (currentSkin.Key != null)
            {
                Destroy(currentSkin.Key.gameObject);
            }

            var go = Instantiate(childView.gameObject, childView.gameObject.transform.position,
                childView.gameObject.transform.rotation);
            // Parented without resetting its pose, so it keeps the prefab's world position and
            // rotation.
            go.transform.SetParent(transform);

            currentSkin = new KeyValuePair<Transform, SkinItemView>(go.transform, childView);

            // ApplySkin is called on the prefab's component, not on the spawned copy.
            currentSkin.Value.ApplySkin();
        }

        private void GetParents()
        {
            // One scan over all descendants, including inactive-free children as
            // GetComponentsInChildren returns them, fills every empty cache at once.
            var transforms = GetComponentsInChildren<Transform>();
            bool engineParentNeedsFill = false;
            var engineParent = new List<Transform>();
            // The engine list counts as empty when missing, of length zero, or when its first
            // entry was destroyed.
            if (_engineParent == null || _engineParent.Count <= 0 || _engineParent[0] == null)
            {
                engineParentNeedsFill = true;
            }

            var secondaryParent = new List<Transform>();
            bool secondaryParentNeedsFill = false;
            if (_secondaryParent == null || _secondaryParent.Length <= 0 || _secondaryParent[0] == null)
            {
                secondaryParentNeedsFill = true;
            }
            for (int i = 0; i < transforms.Length; i++)
            {
                // Each single mount keeps the first match in scan order and is filled only while
                // null.
                if (_graphicsContainer == null)
                {
                    if (transforms[i].name.Contains("GRA-CON"))
                    {
                        _graphicsContainer = transforms[i];
                    }
                }
                if (_wingParent == null)
                {
                    if (transforms[i].name.Contains("WI_ME"))
                    {
                        _wingParent = transforms[i];
                    }
                }
                if (_turretParent == null)
                {
                    if (transforms[i].name.Contains("WM_ME"))
                    {
                        _turretParent = transforms[i];
                    }
                }
                if (engineParentNeedsFill)
                {
                    if (transforms[i].name.Contains("EN_ME"))
                    {
                        engineParent.Add(transforms[i]);
                    }
                }
                if (_weaponParent == null)
                {
                    if (transforms[i].name.Contains("WE_TU_ME"))
                    {
                        _weaponParent = transforms[i];
                    }
                }
                if (secondaryParentNeedsFill)
                {
                    // Left and right secondary mounts share one array in scan order.
                    if (transforms[i].name.Contains("WI_WE_ME_L") ||
                        transforms[i].name.Contains("WI_WE_ME_R"))
                    {
                        secondaryParent.Add(transforms[i]);
                    }
                }
            }
            // The check is repeated so that a list that is still valid is kept and not replaced by
            // the fresh scan.
            if (_engineParent == null || _engineParent.Count <= 0 || _engineParent[0] == null)
            {
                _engineParent = engineParent;
            }
            if (_secondaryParent == null || _secondaryParent.Length <= 0 || _secondaryParent[0] == null)
            {
                _secondaryParent = secondaryParent.ToArray();
            }
        }

        /// <summary>
        /// Each mount property calls GetParents only when its cache is empty, and that call
        /// refreshes every other empty cache too.
        /// </summary>
        public Transform GraphicContainer
        {
            get
            {
                if (_graphicsContainer == null)
                {
                    GetParents();
                }

                return _graphicsContainer;
            }
        }

        public Transform WingParent
        {
            get
            {
                if (_wingParent == null)
                {
                    GetParents();
                }

                return _wingParent;
            }
        }

        public Transform TurretParent
        {
            get
            {
                if (_turretParent == null)
                {
                    GetParents();
                }

                return _turretParent;
            }
        }

        public List<Transform> EngineParent
        {
            get
            {
                // A list whose first mount was destroyed, as after a chassis swap, triggers a
                // rescan.
                if (_engineParent == null || _engineParent.Count <= 0 || _engineParent[0] == null)
                {
                    GetParents();
                }

                return _engineParent;
            }
        }

        public Transform WeaponParent
        {
            get
            {
                if (_weaponParent == null)
                {
                    GetParents();
                }

                return _weaponParent;
            }
        }

        public Transform[] SecondaryParent
        {
            get
            {
                if (_secondaryParent == null || _secondaryParent.Length <= 0 || _secondaryParent[0] == null)
                {
                    GetParents();
                }

                return _secondaryParent;
            }
        }

    }
}
