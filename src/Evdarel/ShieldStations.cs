/*
 * Runs a shield-building station on a co-op ship. The stick aims an arrow, and a ray along the
 * arrow picks one of the shield slot colliders. Pressing submit on an aimed slot, with enough
 * scrap, pays up front and starts a timed minigame: a random row of submit and interact prompts
 * that must be pressed in order. Finishing the row builds or levels up that slot's shield. A wrong
 * button, a cancel or the timer running out ends the attempt as a failure. The input handlers and
 * Update share the build state (slotSelected, selectedSlot, currentSequence, currentSequencePos).
 * Each ShieldSlot wraps one collider and owns the shield spawned there.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Evdarel.Data;

namespace Evdarel
{
    /// <summary>
    /// Shield building mechanic for co-op ship.
    /// Controls:
    /// - Stick: change aim
    /// - Action Button 2 (Action): Buy new shield in current crafting direction
    /// </summary>
    public class ShieldStation : BaseStation
    {
        /// <summary>
        /// getRandomSequence casts drawn integers to this enum, so the declared order (SUBMIT as 0,
        /// INTERACT as 1) decides which integer maps to which prompt.
        /// </summary>
        public enum CraftingInput
        {
            SUBMIT,
            INTERACT
        }

        public GameObject ShieldPrefab;
        public GameObject ShieldHighlighter;
        public GameObject NotEnoughScrap;

        /// <summary>
        /// This is the ShieldHighlighter component taken from the ShieldHighlighter object in
        /// Awake; each ShieldSlot looks up the same component on the same shared object.
        /// </summary>
        ShieldHighlighter hologram;

        /// <summary>
        /// One ShieldSlot is made per collider, and ray hits are matched against these colliders.
        /// Each collider needs a child at index 0, which becomes the slot's Locator.
        /// </summary>
        public Collider[] ShieldPositions;

        ShieldSlot[] shieldSlots;
        /// <summary>
        /// Holds the slot under the arrow, or the slot being built while slotSelected is true;
        /// EndBuild clears it.
        /// </summary>
        ShieldSlot selectedSlot;

        /// <summary>
        /// Re-evaluated on every access, so hasEnoughScrap and payForShield always read the run's
        /// current entries.
        /// </summary>
        private EncyclopediaList CurrentRunPickups => Encyclopedia.Instance.CurrentRun.Filter<IEncyclopediaPickupEntry>();

        [Header("Crafting Config")]
        public int ShieldBuildScrapPrice;
        [SerializeField]
        private float craftingTime = 4f;
        public Image TimerFill;

        Transform timer;

        public RectTransform SequenceHolder;
        public GameObject SubmitButtonPrefab;
        public GameObject InteractButtonPrefab;

        List<CraftingInput> currentSequence;
        /// <summary>
        /// Index of the next expected input in currentSequence; only meaningful while slotSelected
        /// is true.
        /// </summary>
        int currentSequencePos;

        public LayerMask rayMask;

        public Image MyArrow;


        /// <summary>
        /// True from StartBuild until EndBuild. While it is set, the stick no longer changes the
        /// aimed slot and the buttons are checked against the sequence.
        /// </summary>
        bool slotSelected;
        float enterTime;

        [SerializeField]
        private GameObject smallGear;
        [SerializeField]
        private GameObject largeGear;

        /// <summary>
        /// Maps normalized elapsed time (0 to 1) to the blend factor for the per-frame gear step.
        /// </summary>
        public AnimationCurve gearRunEasing;
        [SerializeField]
        private float gearRunDuration = 3f;

        public AudioClip ShieldBuildingSuccess;
        public AudioClip ShieldBuildingFail;

        AudioSource mySource;

        /// <summary>
        /// Height of the first slot's collider, used as the ray origin height in checkShieldSlots;
        /// this assumes ShieldPositions is not empty.
        /// </summary>
        private float shieldSlotY
        {
            get { return shieldSlots[0].Col.transform.position.y; }
        }

        /// <summary>
        /// timer is the parent of TimerFill, so showing or hiding timer also shows or hides the
        /// fill. Slots are built after base.Awake, which is where Owner is expected to be
        /// available.
        /// </summary>
        public override void Awake()
        {
            base.Awake();
            mySource = GetComponent<AudioSource>(); 

            timer = TimerFill.transform.parent;
            hologram = ShieldHighlighter.GetComponent<ShieldHighlighter>();

            initalizeShieldSlots();
        }

        /// <summary>
        /// Binds the hologram's button prompt to the joining player's ID so it shows that player's
        /// button.
        /// </summary>
        public override void RegisterPlayer(CoopPlayer p)
        {
            MyArrow.gameObject.SetActive(true);
            hologram.InteractionButton.GetComponent<VisualButtonDisplay>().SetPlayerID(p.PlayerID);
            base.RegisterPlayer(p);
        }

        /// <summary>
        /// Hides every visual the station can show before handing back to the base class.
        /// </summary>
        public override void UnregisterPlayer()
        {
            MyArrow.gameObject.SetActive(false);
            hologram.InteractionButton.SetActive(false);
            ShieldHighlighter.SetActive(false);
            NotEnoughScrap.SetActive(false);
            SequenceHolder.gameObject.SetActive(false);
            timer.gameObject.SetActive(false);

            base.UnregisterPlayer();
        }

        /// <summary>
        /// The 0.01 squared-magnitude threshold is a dead zone of stick length 0.1. During a build
        /// (slotSelected) aiming is skipped and the else branch runs instead.
        /// </summary>
        public override void OnStick(Vector2 axis)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            if (axis.sqrMagnitude > 0.01f && !slotSelected)
            {//Rotate Arrow and check where it's pointing. Make visual and enable indicator for the slot we're on.
                if (!MyArrow.enabled) { MyArrow.enabled = true; }
                rotateArrow(axis);
                scaleArrow(axis);
                checkShieldSlots(axis);
            }
            else
            {
                {//We're not pointing... disable arrow visual and reset local movement
                    if (MyArrow.enabled) { MyArrow.enabled = false; }
                    // checkShieldSlots does not use the vector for its ray; it casts along the
                    // arrow's last orientation. selectedSlot can therefore stay set after the
                    // stick is released, and the Unpoint below only hides the visuals.
                    checkShieldSlots(Vector3.zero);
                    scaleArrow(Vector3.zero);
                    if (!slotSelected && selectedSlot != null)
                    {
                        selectedSlot.Unpoint();
                    }
                }
            }
            base.OnStick(axis);
        }

        /// <summary>
        /// Mirrors the sequence check in OnSubmitAction, but for INTERACT prompts. StartBuild only
        /// sets slotSelected after a slot was chosen, so selectedSlot is non-null here. For
        /// example, with [SUBMIT, INTERACT], a submit press moves pos to 1, this press moves it to
        /// 2, which equals Count, so the shield is built.
        /// </summary>
        public override void OnInterAction(bool pressed)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }
            // Only presses count; release events (pressed false) are ignored.
            if (pressed && slotSelected)
            {
                if (currentSequence[currentSequencePos] == CraftingInput.INTERACT)
                {
                    currentSequencePos++;
                    if (currentSequencePos >= currentSequence.Count)
                    {
                        selectedSlot.Build();
                        EndBuild(true);
                    }
                    else
                    {
                        // pos was just advanced, so pos - 1 is the prompt that was matched. For
                        // example, after the first correct press pos is 1 and prompt 0 fades.
                        markAsCorrect(currentSequencePos - 1);
                    }
                }
                else
                {
                    EndBuild(false);
                }
            }
        }

        /// <summary>
        /// Submit has two roles. Outside a build it starts one on the aimed slot. During a build it
        /// is checked against the expected prompt like interact.
        /// </summary>
        public override void OnSubmitAction(bool pressed)
        {
            if (GameView.Instance.Paused)
            {
                return;
            }

            if (pressed)
            {
                if (slotSelected && selectedSlot != null)
                {
                    if (currentSequence[currentSequencePos] == CraftingInput.SUBMIT)
                    {
                        currentSequencePos++;
                        if (currentSequencePos >= currentSequence.Count)
                        {
                            selectedSlot.Build();
                            EndBuild(true);
                        }
                        else
                        {
                            markAsCorrect(currentSequencePos - 1);
                        }
                    }
                    else
                    {
                        EndBuild(false);
                    }
                }
                else
                {
                    if (selectedSlot != null)
                    {
                        // Scrap is checked again here because it may have changed since Point last
                        // showed the prompt.
                        if (hasEnoughScrap())
                        {
                            StartBuild();
                        }                    
                    }
                }
            }
        }

        /// <summary>
        /// Counts only entries of loot type ITEM_FULLITEM. For example, with a price of 3, two full
        /// items plus any number of other entries gives false; a price of 0 always gives true.
        /// </summary>
        private bool hasEnoughScrap()
        {
            bool answer = false;
            List<string> PU_IDs = new List<string>();

            foreach (IEncyclopediaPickupEntry pickup in CurrentRunPickups)
            {
                if (pickup.GetLootType() == Items.Loot.LootType.ITEM_FULLITEM)
                {
                    PU_IDs.Add(pickup.GetID());
                }
            }

            if (PU_IDs.Count >= ShieldBuildScrapPrice)
            {
                answer = true;
            }

            return answer;
        }

        /// <summary>
        /// During a build, cancel aborts it as a failure; the scrap already taken in StartBuild is
        /// not returned. Otherwise the base class handles cancel.
        /// </summary>
        public override void OnCancelAction(bool pressed)
        {
            if (slotSelected)
            {
                EndBuild(false);
            }
            else
            {
                base.OnCancelAction(pressed);
            }
        }

        /// <summary>
        /// Handle to the running fade, kept so a newer mark can stop it first.
        /// </summary>
        IEnumerator markCorrectRoutineCache;

        /// <summary>
        /// Stops an unfinished fade and snaps that button to its end scale and faded look, so quick
        /// presses leave no half-faded prompt behind.
        /// </summary>
        private void markAsCorrect(int index)
        {
            if (markCorrectRoutineCache != null)
            {
                StopCoroutine(markCorrectRoutineCache);
                if (currentButton != null)
                {
                    currentButton.color = new Color(255, 255, 255, 0.4f);
                    currentButton.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
                    currentButton = null;
                }
                markCorrectRoutineCache = null;
            }

            if (SequenceHolder.transform.childCount < index - 1)
            {
                return;
            }

            markCorrectRoutineCache = markCorrectRoutine(index, 0.5f);
            StartCoroutine(markCorrectRoutineCache);
        }

        Image currentButton;

        /// <summary>
        /// Over duration, shrinks the prompt from full size to half and fades it to 40% alpha. It
        /// stops early if clearSequence destroyed the image; a destroyed Unity object compares
        /// equal to null. Clearing the cache at the end tells markAsCorrect there is nothing to
        /// stop.
        /// </summary>
        IEnumerator markCorrectRoutine(int index, float duration)
        {
            currentButton = SequenceHolder.GetChild(index).gameObject.GetComponent<Image>();
            float t = 0;
            Vector3 endScale = new Vector3(0.5f, 0.5f, 0.5f);
            Color endColor = Color.white;
            endColor.a = .4f;

            for (float f = 0; f < duration; f += Time.deltaTime)
            {
                t = Mathf.InverseLerp(0, duration, f);

                if (currentButton == null)
                {
                    break;
                }

                currentButton.transform.localScale = Vector3.Lerp(Vector3.one, endScale, t);
                currentButton.color = Color.Lerp(Color.white, endColor, t);

                yield return null;
            }

            if (currentButton != null)
            {
                currentButton.transform.localScale = endScale;
                currentButton.color = endColor;
            }


            markCorrectRoutineCache = null;



        }

        IEnumerator gearsCache;

        /// <summary>
        /// Restarts the gear spin from the beginning if a previous one is still running.
        /// </summary>
        void runGears()
        {
            if (gearsCache != null)
            {
                StopCoroutine(gearsCache);
            }

            gearsCache = runGearsRoutine();
            StartCoroutine(gearsCache);
        }


        /// <summary>
        /// The step is applied each frame, in degrees per frame. When the curve reaches 1, the
        /// small gear turns 10 degrees and the large gear 5 each frame, so the small gear always
        /// spins twice as fast.
        /// </summary>
        IEnumerator runGearsRoutine()
        {
            float targetRotation = 5;
            float currentRotation = 0;

            for (float f = 0; f < gearRunDuration; f += Time.deltaTime)
            {
                float t = Mathf.InverseLerp(0, gearRunDuration, f);
                float e = gearRunEasing.Evaluate(t);

                currentRotation = Mathf.Lerp(0, targetRotation, e);
                smallGear.transform.Rotate(0, currentRotation * 2, 0);
                largeGear.transform.Rotate(0, currentRotation, 0);
                yield return null;
            }
        }

        /// <summary>
        /// Drives the countdown bar and the timeout. With craftingTime 4, one second after
        /// enterTime the fill is 1 - 0.25 = 0.75. At or after the deadline the attempt fails.
        /// </summary>
        private void Update()
        {
            if (GameView.Instance.Paused)
            {
                return;
            }

            if (slotSelected)
            {
                TimerFill.fillAmount = 1 - Mathf.InverseLerp(enterTime, enterTime + craftingTime, Time.time);

                if (Time.time >= enterTime + craftingTime)
                {
                    EndBuild(false);
                }
            }
        }

        /// <summary>
        /// A finished slot is refused before payment. Payment happens before the minigame, so it is
        /// spent whether or not the sequence is completed.
        /// </summary>
        private void StartBuild()
        {
            if (selectedSlot.IsFinished)
            {
                return;
            }

            payForShield();

            hologram.Hide();

            enterTime = Time.time;
            slotSelected = true;
            currentSequencePos = 0;

            // Sequence length grows with the shield level: an empty slot (level 0) needs 2 inputs,
            // and a level-1 shield needs 3.
            currentSequence = getRandomSequence(selectedSlot.CurrentLevel + 2);
            spawnSequence(currentSequence);

            SequenceHolder.gameObject.SetActive(true);
            timer.gameObject.SetActive(true);
        }

        /// <summary>
        /// Resets the shared build state so stick aiming works again. On success the caller has
        /// already called Build; this method only adds the sound and gear spin.
        /// </summary>
        private void EndBuild(bool success = false)
        {
            slotSelected = false;
            selectedSlot = null;
            currentSequencePos = 0;

            ShieldHighlighter.SetActive(false);

            SequenceHolder.gameObject.SetActive(false);
            timer.gameObject.SetActive(false);

            if (success)
            {
                mySource.PlayOneShot(ShieldBuildingSuccess);
                runGears();
            }
            else
            {
                mySource.PlayOneShot(ShieldBuildingFail);
            }
        }

        /// <summary>
        /// Walking backwards means a removal only shifts positions already visited, whether or not
        /// the filtered list reflects removals. The loop stops at the price or when the list runs
        /// out.
        /// </summary>
        private void payForShield()
        {
            // Removes the most recent scrap (full-item) entries, one per unit of price; other entries stay.
            EncyclopediaList pickups = CurrentRunPickups;
            for (int i = pickups.Count - 1, paid = 0; i >= 0 && paid < ShieldBuildScrapPrice; i--)
            {
                if ((pickups[i] as IEncyclopediaPickupEntry).GetLootType() == Items.Loot.LootType.ITEM_FULLITEM)
                {
                    Encyclopedia.Instance.RemoveEntry(pickups[i]);
                    paid++;
                }
            }

            GameScreen.Instance.UpdateScrapUI();
        }

        /// <summary>
        /// Every slot shares the same highlighter, prefab, owner and not-enough-scrap objects.
        /// </summary>
        private void initalizeShieldSlots()
        {
            shieldSlots = new ShieldSlot[ShieldPositions.Length];
            for (int i = 0; i < ShieldPositions.Length; i++)
            {
                shieldSlots[i] = new ShieldSlot(ShieldPositions[i], ShieldHighlighter, ShieldPrefab, Owner, NotEnoughScrap);
            }
        }

        /// <summary>
        /// LookRotation gives the stick's yaw on the ground plane. Because the arrow is a flat
        /// image, that yaw is written into the z angle and the other angles are kept. For example,
        /// stick (0, 1) gives dir3 (0, 0, 1), yaw 0, so z becomes 180.
        /// </summary>
        private void rotateArrow(Vector2 dir)
        {
            //Fixing inverted axes at source
            dir.x *= -1;

            float offset = 180; //offset because the arrow image points the other way by default
            Vector3 dir3 = new Vector3(dir.x, 0, dir.y);

            Quaternion lookRotation = Quaternion.LookRotation(dir3, Vector3.up); //considering the arrow is a 2D visual for now 
            Vector3 rotator = MyArrow.transform.localRotation.eulerAngles; //pulling the old rotation values
            rotator.z = lookRotation.eulerAngles.y + offset; //replacing the z rotation
            MyArrow.transform.localRotation = Quaternion.Euler(rotator); //applying the rotated arrow.
        }


        /// <summary>
        /// Only the x axis stretches with stick deflection. A diagonal stick can have a magnitude
        /// near 1.41, which is clamped to 1.
        /// </summary>
        private void scaleArrow(Vector2 dir)
        {
            float scale = Mathf.Clamp(dir.magnitude, 0, 1);

            Vector3 scaleDir = new Vector3(scale, 1, 1); //Don't actually need to mess with y and z
            MyArrow.transform.localScale = scaleDir;
        }

        /// <summary>
        /// Casts 50 units from the arrow, at slot height, along the arrow's local right axis and
        /// filtered by rayMask. A hit on a collider that is not a slot leaves selectedSlot null.
        /// </summary>
        private void checkShieldSlots(Vector2 dir)
        {
            if (slotSelected)
            {
                return;
            }

            //fixing inverted axes at source
            dir.x *= -1;

            Vector3 dir3 = new Vector3(dir.x, 0, dir.y);

            Vector3 pos = MyArrow.transform.position;
            pos.y = shieldSlotY; //Compensating wrong origin

            RaycastHit hit;
            // The return value is not used; hit.collider stays null when nothing is hit, and the
            // branch below tests that instead.
            Physics.Raycast(pos, MyArrow.transform.right, out hit, 50f, rayMask);

            Debug.DrawRay(pos, MyArrow.transform.right * 50f, Color.cyan);
           
            if (hit.collider != null)
            {
                if (selectedSlot != null)
                {
                    selectedSlot.Unpoint();
                }
                
                selectedSlot = getShieldFromHit(hit);

                if (selectedSlot != null)
                {
                    selectedSlot.Point(hasEnoughScrap());
                }               
            }
            else
            {
                if (selectedSlot != null)
                {
                    selectedSlot.Unpoint();
                    selectedSlot = null;
                }
            }
        }

        private ShieldSlot getShieldFromHit(RaycastHit hit)
        {
            // Returns null when the hit collider is not one of the slot colliders.
            ShieldSlot s = shieldSlots.ToList().Find(sh => sh.Col.Equals(hit.collider));
            return s;
        }

        /// <summary>
        /// Each element is the drawn integer cast to CraftingInput; spawnSequenceButton creates
        /// nothing for any other value.
        /// </summary>
        private List<CraftingInput> getRandomSequence(int length)
        {
            int t = 0;
            List<CraftingInput> seq = new List<CraftingInput>();

            for (int i = 0; i < length; i++)
            {
                t = CydaNix.Util.RealRandom.Next(0, 2);
                seq.Add((CraftingInput)t);
            }

            return seq;
        }

        /// <summary>
        /// The player ID is set on the prefab objects themselves before instantiating, so the
        /// spawned copies show the current player's button glyphs.
        /// </summary>
        private void spawnSequence(List<CraftingInput> sequence)
        {
            clearSequence();
            SubmitButtonPrefab.GetComponentInChildren<VisualButtonDisplay>().SetPlayerID(CurrentPlayer.PlayerID);
            InteractButtonPrefab.GetComponentInChildren<VisualButtonDisplay>().SetPlayerID(CurrentPlayer.PlayerID);

            foreach (CraftingInput ci in sequence)
            {
                spawnSequenceButton(ci);
            }
        }

        private void clearSequence()
        {
            // The true argument includes inactive children. The holder's own transform is also
            // returned, so it is skipped.
            Transform[] children = SequenceHolder.GetComponentsInChildren<Transform>(true);
            foreach (Transform child in children) if (child != SequenceHolder.transform) Destroy(child.gameObject);
        }

        /// <summary>
        /// Children are appended in sequence order, and markCorrectRoutine relies on that when it
        /// finds the prompt with GetChild(index).
        /// </summary>
        private void spawnSequenceButton(CraftingInput ci)
        {
            GameObject button = null;

            switch (ci)
            {
                case CraftingInput.SUBMIT:
                    button = Instantiate(SubmitButtonPrefab, transform.position, Quaternion.identity);
                    break;
                case CraftingInput.INTERACT:
                    button = Instantiate(InteractButtonPrefab, transform.position, Quaternion.identity);
                    break;
                default:
                    return;
            }

            button.transform.SetParent(SequenceHolder);
            button.transform.localScale = Vector3.one;
            button.transform.localPosition = Vector3.zero;
            button.transform.localRotation = Quaternion.identity;
        }

        /// <summary>
        /// Finds the slot whose ShieldLogic is this shield and empties it, so that slot's next
        /// build instantiates a fresh shield at level 0.
        /// </summary>
        public void RemoveShield(CoopShield cs)
        {
            if(cs == null || shieldSlots == null || shieldSlots.Length < 1)
            {
                return;
            }

            // The slot is the one that built this shield.
            ShieldSlot ss = shieldSlots.ToList().FirstOrDefault(s => s.ShieldLogic == cs);
            if (ss != null)
            {
                ss.RemoveShield();
            }
        }
    }



    /// <summary>
    /// Wraps one slot collider. It holds at most one spawned shield and moves the shared
    /// highlighter and labels over itself when aimed at.
    /// </summary>
    public class ShieldSlot
    {
        public Collider Col;

        GameObject shieldObject;
        GameObject highlighter;
        GameObject notEnoughScrap;

        ShieldHighlighter hologram;
        GameObject prefab;

        public Transform Locator { get; private set; }

        PlayerCoopView owner;
        public CoopShield ShieldLogic { get; private set; }

        /// <summary>
        /// Locator is the collider's first child; Unity's GetChild throws if the collider has no
        /// children.
        /// </summary>
        public ShieldSlot(Collider c, GameObject _highlighter, GameObject _prefab, PlayerCoopView _owner, GameObject _notEnoughScrap)
        {
            Col = c;
            highlighter = _highlighter;
            hologram = highlighter.GetComponent<ShieldHighlighter>();
            prefab = _prefab;
            owner = _owner;

            Locator = Col.gameObject.transform.GetChild(0).transform;
            notEnoughScrap = _notEnoughScrap;
        }

        /// <summary>
        /// Afterwards IsFinished is false and CurrentLevel is 0, so the slot counts as empty.
        /// </summary>
        public void RemoveShield()
        {
            GameObject.Destroy(shieldObject);
            ShieldLogic = null;
        }

        /// <summary>
        /// An empty slot is never finished.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                if (ShieldLogic == null)
                {
                    return false;
                }
                else
                {
                    return ShieldLogic.IsFinished;
                }
            }
        }

        public int CurrentLevel
        {
            get
            {
                if (ShieldLogic == null)
                {
                    return 0;
                }
                else
                {
                    return ShieldLogic.CurrentShieldLevel;
                }
            }
        }

        /// <summary>
        /// Unlike RemoveShield, this leaves ShieldLogic set.
        /// </summary>
        public void DestroyShield()
        {
            Object.Destroy(shieldObject);
        }

        /// <summary>
        /// A finished slot shows nothing. Otherwise it shows the build prompt or the
        /// not-enough-scrap label 7 units above the collider, a hologram of the current level, and
        /// the highlighter placed at the Locator.
        /// </summary>
        public void Point(bool hasEnoughScrap)
        {
            if (IsFinished)
            {
                return;
            }

            if (hasEnoughScrap)
            {
                hologram.InteractionButton.transform.position = Col.transform.position + new Vector3(0, 7, 0);
                hologram.InteractionButton.SetActive(true);

                notEnoughScrap.SetActive(false);
            }
            else
            {
                notEnoughScrap.transform.position = Col.transform.position + new Vector3(0, 7, 0);
                notEnoughScrap.SetActive(true);

                hologram.InteractionButton.SetActive(false);
            }

            hologram.ShowFromLevel(CurrentLevel);

            highlighter.transform.position = Locator.position;
            highlighter.transform.rotation = Locator.rotation;

            if (!highlighter.activeInHierarchy)
            {
                highlighter.SetActive(true);

            }
        }

        /// <summary>
        /// The hidden objects are shared by all slots, so this hides whatever any slot was showing.
        /// </summary>
        public void Unpoint()
        {
            hologram.InteractionButton.SetActive(false);
            notEnoughScrap.SetActive(false);
            highlighter.SetActive(false);
        }

        /// <summary>
        /// The first build spawns the prefab under the Locator and gives it the owner. Each later
        /// build only calls LevelUp on the existing shield.
        /// </summary>
        public void Build()
        {
            if (ShieldLogic == null)
            {
                shieldObject = Object.Instantiate(prefab, Locator.position, Locator.rotation);
                shieldObject.transform.SetParent(Locator);
                shieldObject.transform.position = Locator.position;
                shieldObject.transform.rotation = Locator.rotation;

                ShieldLogic = shieldObject.GetComponent<CoopShield>();
                ShieldLogic.SetOwner(owner);
            }
            else
            {
                ShieldLogic.LevelUp();
            }
        }
    }
}
