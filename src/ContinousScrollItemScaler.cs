/*
 * Drives a horizontal carousel of panels with controller input from Rewired. The active children
 * of the first grandchild become the cells; the first and last are edge cells, and the panels that
 * can be current run from index 1 to cells.Length - 2. Tab input moves currentPanel, links the
 * back button's navigation to it, and makes only that panel's selectables interactable. It then
 * starts an eased coroutine that moves the horizontal scrollbar and rescales every cell by its
 * distance from the scrollbar value. Long presses of Reset and Craft, cancel and the vertical axis
 * are handled through Rewired input event delegates, which need Ini to have run after Rewired is
 * ready.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Rewired;
using Evdarel;
using AbstractPlayerPrefs = Evdarel.AbstractPlayerPrefs;
using UnityEngine.EventSystems;
using Evdarel.SaveSystem;
using System.Linq;
using CydaNix.UI.Dialogue;

public class ContinousScrollItemScaler : MonoBehaviour
{
    private Player player;

    /// <summary>
    /// Index passed to ReInput.players.GetPlayer in Ini.
    /// </summary>
    private int PlayerID = 0;
    /// <summary>
    /// Active children of content in sibling order. Index 0 and the last index are edge cells and
    /// never become currentPanel.
    /// </summary>
    private Transform[] cells;
    /// <summary>
    /// Holds only the cells that carry a ScrollRect, in cell order. An entry's index differs from
    /// its cell index whenever an earlier cell has no ScrollRect.
    /// </summary>
    private ScrollRect[] scrolls;
    public Scrollbar HorizontalScrollbar;
    public AnimationCurve ScrollEasing;
    public float ScrollSpeed = 1.8f;
    public float ScrollDuration = 0.5f;
    public float inputInterval = 0.2f;
    /// <summary>
    /// Target of the most recent scroll, set when the coroutine starts, not the animated value in
    /// between.
    /// </summary>
    private float currentScrollPos;
    private float lastInput;
    private Transform content;
    private float stepSize;
    /// <summary>
    /// Exponent in updateLocalScale. Higher values shrink off-centre cells faster.
    /// </summary>
    [SerializeField] private float scalingFactor = 3f;
    [SerializeField] private bool loop = true;
    public Button BackButtonLink;
    private bool inInputMode = false;
    private GameObject selectedBeforeInput;
    [SerializeField] private bool listenForReset = false;
    [SerializeField] private bool listenForSave = false;
    public Image ResetFill;
    public Image SaveFill;
    private float resetTime;
    private float saveTime;
    /// <summary>
    /// Hold time in seconds for both the reset and the save long press.
    /// </summary>
    [SerializeField] private float timeToReset = 2;
    private bool screensReset = false;
    private bool screensSaved = false;
    [SerializeField] private bool updateUIAnchorPositions = false;
    private ScrollRect[] allRects;
    private float[] allRectHeights;
    private bool allowScrolling = true;
    public BFPS4OnScreenInput OnScreenControllerPS4;
    public BFXboxOneOnScreenInput OnScreenControllerXboxOne;

    /// <summary>
    /// Starts at 1, the first non-edge cell, and stays within 1 to cells.Length - 2.
    /// </summary>
    private int currentPanel = 1;
    /// <summary>
    /// Cached once and reused by every step of scrollToRoutine, so each step waits for the next
    /// fixed update.
    /// </summary>
    private WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    /// <summary>
    /// Scrollbar that OnVerticalScroll moves. registerScrollPanel sets it from the centre panel,
    /// and it is null when that panel has no scroll view.
    /// </summary>
    private Scrollbar currentVerticalScroll;

    public bool AllowScrolling { get => allowScrolling; }


    public void EnableScrolling()
    {
        allowScrolling = true;
    }

    public void DisableScrolling()
    {
        allowScrolling = false;
    }

    /// <summary>
    /// While inInputMode is set, tab input is ignored and cancel only leaves input mode.
    /// </summary>
    public void EnterInputMode(GameObject lastSelected)
    {
        selectedBeforeInput = lastSelected;
        inInputMode = true;
    }

    public void ExitInputMode()
    {
        inInputMode = false;
        if (selectedBeforeInput != null)
        {
            // The previous selection is restored only when a controller is in use.
            if (ReWiredMouseHider.UsingController)
            {
                EventSystem.current.SetSelectedGameObject(selectedBeforeInput);
            }
        }
    }


    void Awake()
    {
        // Captures every ScrollRect below this object, inactive ones included, for
        // updateScalingOnAllRectTrans.
        allRects = GetComponentsInChildren<ScrollRect>(true);
        allRectHeights = new float[allRects.Length];
        for (int i = 0; i < allRects.Length; i++)
        {
            allRectHeights[i] = allRects[i].content.offsetMax.y * 1;
        }
    }

    public void ButtonBack()
    {
        // The back state is read from the parent UICanvas, but during a run the target is always
        // PAUSE.
        GameModel.State backState = GetComponentInParent<UICanvas>().BackState;
        if (GameView.Instance.IsInRun)
        {
            GameView.Instance.SetGameState(GameModel.State.PAUSE);
            return;
        }
        GameView.Instance.SetGameState(backState);
    }

    private void Start()
    {
        Ini();
    }

    private void Ini()
    {
        // Returns early before input is ready, which leaves player and cells null; OnEnable then
        // waits for input to be ready and runs again.
        if (!ReInput.isReady) return;
        player = ReInput.players.GetPlayer(PlayerID);
        // content is the first child of the first child, and the cells are its children.
        content = transform.GetChild(0).GetChild(0).transform;
        List<Transform> cs = new List<Transform>();
        List<ScrollRect> sc = new List<ScrollRect>();
        for (int i = 0; i < content.childCount; i++)
        {
            // Inactive children are skipped, so cell indexes depend on which children are active
            // when Ini runs.
            if (!content.GetChild(i).transform.gameObject.activeInHierarchy)
                continue;

            if (content.GetChild(i).GetComponent<ScrollRect>() != null)
            {
                sc.Add(content.GetChild(i).GetComponent<ScrollRect>());
            }
            cs.Add(content.GetChild(i).transform);
        }
        cells = cs.ToArray();
        scrolls = sc.ToArray();
        // -3 because first and last cells are not scollable
        stepSize = 1f / (cells.Length - 3);
        // Puts the scrollbar at the last target first, because scrollToRoutine animates from
        // currentScrollPos.
        HorizontalScrollbar.value = currentScrollPos;
        activatePanel(currentPanel);
        linkBackButton(currentPanel);
        if (scrollRoutineCache != null)
            StopCoroutine(scrollRoutineCache);
        // Example with 6 cells: panels run from 1 to 4, so panel 2 maps to InverseLerp(1, 4, 2) =
        // 1/3.
        float targetPos = Mathf.InverseLerp(1, cells.Length - 2, currentPanel);
        scrollRoutineCache = scrollToRoutine(targetPos);
        StartCoroutine(scrollRoutineCache);
        setSelectorToCenterPanel();
    }

    /// <summary>
    /// On first activation Unity calls OnEnable before Start, so Ini runs in both.
    /// </summary>
    void OnEnable()
    {
        Ini();
        // A null player means Ini returned early because Rewired was not ready. Subscribing is
        // deferred to the coroutine.
        if (player == null)
        {
            StartCoroutine(enableWhenReadyRoutine());
            return;
        }
        // The trailing arguments are Rewired action ids; each must match the id in the matching
        // RemoveInputEventDelegate call in OnDisable.
        player.AddInputEventDelegate(OnPreviousTab, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
        player.AddInputEventDelegate(OnNextTab, UpdateLoopType.Update, RewiredConsts.Action.NextTab);
        player.AddInputEventDelegate(OnCancel, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
        player.AddInputEventDelegate(OnVerticalScroll, UpdateLoopType.Update, RewiredConsts.Action.ScrollVertical);
        if (listenForReset)
            player.AddInputEventDelegate(OnReset, UpdateLoopType.Update, RewiredConsts.Action.Reset);
        if (listenForSave)
            player.AddInputEventDelegate(OnSave, UpdateLoopType.Update, RewiredConsts.Action.Craft);
        // Applies cell scales and selection at once instead of waiting for the first scroll step.
        OnScrollUpdate();
    }

    

    /// <summary>
    /// Polls once per frame, then re-enters OnEnable, which runs Ini again and subscribes the
    /// delegates.
    /// </summary>
    private IEnumerator enableWhenReadyRoutine()
    {
        while (!ReInput.isReady)
            yield return null;
        OnEnable();
    }

    void OnDisable()
    {
        // Nothing was subscribed if the player was never obtained.
        if (player == null)
            return;
        player.RemoveInputEventDelegate(OnPreviousTab, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
        player.RemoveInputEventDelegate(OnNextTab, UpdateLoopType.Update, RewiredConsts.Action.NextTab);
        player.RemoveInputEventDelegate(OnCancel, UpdateLoopType.Update, RewiredConsts.Action.UICancel);
        player.RemoveInputEventDelegate(OnVerticalScroll, UpdateLoopType.Update, RewiredConsts.Action.ScrollVertical);
        if (listenForReset)
            player.RemoveInputEventDelegate(OnReset, UpdateLoopType.Update, RewiredConsts.Action.Reset);
        if (listenForSave)
            player.RemoveInputEventDelegate(OnSave, UpdateLoopType.Update, RewiredConsts.Action.Craft);

    }

    /// <summary>
    /// Each call while the button is held adds Time.deltaTime and fills ResetFill. With timeToReset
    /// 2, about 2 seconds of holding passes before the confirmation opens. screensReset latches
    /// after that, so one hold opens it once until the button is released.
    /// </summary>
    private void OnReset(InputActionEventData data)
    {
        bool pressed = data.GetButton();
        // fade on long press
        if (pressed)
        {
            if (!screensReset)
            {
                // check if animation is complete
                if (resetTime > timeToReset)
                {
                    ResetFill.fillAmount = 0;
                    resetScreens();
                    screensReset = true;
                }
                else
                {
                    ResetFill.fillAmount = Mathf.InverseLerp(0, timeToReset, resetTime);
                    resetTime += Time.deltaTime;
                }
            }
        }
        else
        {
            // reset fill anim when button
            // is not pressed
            if (resetTime != 0)
            {
                ResetFill.fillAmount = 0;
                screensReset = false;
                resetTime = 0;
            }
        }
    }

    /// <summary>
    /// Same long-press pattern as OnReset, with its own timer and latch but the shared timeToReset.
    /// Completing the hold calls SaveAll directly, with no confirmation.
    /// </summary>
    private void OnSave(InputActionEventData data)
    {
        bool pressed = data.GetButton();
        // fade on long press
        if (pressed)
        {
            if (!screensSaved)
            {
                // check if animation is complete
                if (saveTime > timeToReset)
                {
                    SaveFill.fillAmount = 0;
                    SaveAll();
                    screensSaved = true;
                }
                else
                {
                    SaveFill.fillAmount = Mathf.InverseLerp(0, timeToReset, saveTime);
                    saveTime += Time.deltaTime;
                }
            }
        }
        else
        {
            // reset fill anim when button
            // is not pressed
            if (saveTime != 0)
            {
                SaveFill.fillAmount = 0;
                screensSaved = false;
                saveTime = 0;
            }
        }
    }
    
    /// <summary>
    /// Saves Rewired user data, then player prefs, then the save system, in that order.
    /// </summary>
    public void SaveAll()
    {
        ReInput.userDataStore.Save();
        AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.Save();
        SingletonSaveSystem.Instance.SaveAll();
    }

    /// <summary>
    /// Opens a two-button modal. Cancel hides it, and OK calls reallyReset.
    /// </summary>
    private void resetScreens()
    {
        ModalDialogueDetails details = new ModalDialogueDetails();
        details.question = GameView.Instance.LanguageManager.Get("LOC_RESET_OPTIONS");
        details.button1Details = new EventButtonDetails();
        details.button1Details.buttonTitle = GameView.Instance.LanguageManager.Get("LOC_CANCEL");
        details.button1Details.action = Announcer.Instance.HideModal;

        details.button2Details = new EventButtonDetails();
        details.button2Details.buttonTitle = GameView.Instance.LanguageManager.Get("LOC_OK");
        details.button2Details.action = reallyReset;
        details.isRaw = true;
        Announcer.Instance.ShowModal(details);
    }

    private void reallyReset()
    {
        // Looks only at components on the current cell's own GameObject, not on its children.
        IResetableScreen[] screens = cells[currentPanel].GetComponents<IResetableScreen>();
        foreach (IResetableScreen screen in screens)
        {
            if (screen != null)
                screen.ResetScreen();
        }
    }

    /// <summary>
    /// The checks run in order. Only a press-down counts; input mode consumes the cancel; an open
    /// modal blocks it; in a run it pauses; BlockCancel stops it; otherwise it goes to MAIN_MENU.
    /// </summary>
    private void OnCancel(InputActionEventData data)
    {
        if (!isActiveAndEnabled)
            return;
        if (!data.GetButtonDown())
            return;
        if (inInputMode)
        {
            ExitInputMode();
            return;
        }
        if (Announcer.Instance.ModalVisible)
            return;
        if (GameView.Instance.IsInRun)
        {
            GameView.Instance.SetGameState(GameModel.State.PAUSE);
            return;
        }
        if (GetComponentInParent<UICanvas>().BlockCancel)
            return;
        GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
    }

    /// <summary>
    /// Both tab handlers ignore input while scrolling is disabled or a text field is being edited,
    /// and act only on press-down.
    /// </summary>
    private void OnPreviousTab(InputActionEventData data)
    {
        if (!allowScrolling)
            return;
        if (inInputMode)
            return;
        if (data.GetButtonDown())
        {
            ScrollToPrevious();
        }
    }

    private void OnNextTab(InputActionEventData data)
    {
        if (!allowScrolling)
            return;
        if (inInputMode)
            return;
        if (data.GetButtonDown())
        {
            ScrollToNext();
        }
    }

    /// <summary>
    /// Maps an item index to a vertical scrollbar value through the content's child count. With 10
    /// children, item 5 gives 0.5. The ScrollRect is picked as scrolls[currentPanel - 1].
    /// </summary>
    public void AdjustScrollRect(int itemIndex)
    {
        ScrollRect rect = scrolls[currentPanel - 1];

        int y = rect.content.childCount;
        float val = Mathf.InverseLerp(0, y, itemIndex);
        rect.verticalScrollbar.value = val;
    }

    /// <summary>
    /// Rescales all cells from the scrollbar's current value and re-runs centre selection on every
    /// call. Anchors are rewritten only when reposition is passed and updateUIAnchorPositions is
    /// set.
    /// </summary>
    public void OnScrollUpdate(bool reposition = false)
    {
        float value = HorizontalScrollbar.value;
        for (int i = 0; i < cells.Length; i++)
        {
            updateLocalScale(i, value);
        }
        setSelectorToCenterPanel();
        if (reposition)
        if (updateUIAnchorPositions)
        {
            updateScalingOnAllRectTrans();
        }
    }

    private void onConsoleDialogClosed()
    {
        ExitInputMode();
    }

    /// <summary>
    /// Focuses the first InputField under the button and stores the button so ExitInputMode can
    /// select it again.
    /// </summary>
    public void SelectInputInside(Button b)
    {
        var inputField = b.GetComponentInChildren<InputField>();
        inputField.Select();
        this.EnterInputMode(b.gameObject);
    }

    private void updateLocalScale(int index, float value)
    {
        // Mathf.InverseLerp clamps, so edge cell 0 shares position 0 with panel 1, and the last
        // cell shares 1 with the last panel.
        float targ = Mathf.InverseLerp(1, cells.Length - 2, index);
        Transform cell = cells[index];
        // Example with 6 cells: cell 2 sits at 1/3. At value 1/3 its scale is 1; at value 2/3 it
        // is 1 - 1/3 = 0.667, raised to the power 3 to give about 0.30.
        float scale = (1 - Mathf.Abs(value - targ));
        scale = Mathf.Pow(scale, scalingFactor);
        cell.localScale = new Vector3(scale, scale, scale);
    }

    public void ScrollToNext()
    {
        float newScrollPos = currentScrollPos + stepSize;
        if (loop)
        {
            if (newScrollPos > 1f)
            {
                newScrollPos = 0;
            }
        }
        else
        {
            if (newScrollPos > 1f)
            {
                newScrollPos = 1;
            }
        }


        // The panel index, not the stepped scroll position, decides where the scroll lands. With
        // loop on, moving past the last panel wraps to 1; with loop off, it stays on the last
        // panel.
        currentPanel++;
        if (loop)
        {
            if (currentPanel > cells.Length - 2)
            {
                currentPanel = 1;
            }
        }
        else
        {
            if (currentPanel > cells.Length - 2)
            {
                currentPanel = cells.Length - 2;
            }
        }


        // handle back button link
        if (BackButtonLink != null)
            linkBackButton(currentPanel);

        activatePanel(currentPanel);

        // Stops an earlier animation so two coroutines don't write the scrollbar. The new one
        // starts from the previous target, so an interrupted scroll jumps to that target first.
        if (scrollRoutineCache != null)
            StopCoroutine(scrollRoutineCache);
        // Recomputed from the panel, so every scroll ends exactly on a panel position.
        newScrollPos = Mathf.InverseLerp(1, cells.Length - 2, currentPanel);
        scrollRoutineCache = scrollToRoutine(newScrollPos);
        StartCoroutine(scrollRoutineCache);
    }

    public void ScrollToPrevious()
    {
        float newScrollPos = currentScrollPos - stepSize;
        if (loop)
        {
            if (newScrollPos < 0)
            {
                newScrollPos = 1;
            }
        }
        else
        {
            if (newScrollPos < 0)
            {
                newScrollPos = 0;
            }
        }

        // Mirror of ScrollToNext. With loop on, going below 1 wraps to the last panel; with loop
        // off, it stays on 1.
        currentPanel--;
        if (loop)
        {
            if (currentPanel < 1)
            {
                currentPanel = cells.Length - 2;
            }
        }
        else
        {
            if (currentPanel < 1)
            {
                currentPanel = 1;
            }
        }

        // handle back button link
        if (BackButtonLink != null)
            linkBackButton(currentPanel);

        activatePanel(currentPanel);

        if (scrollRoutineCache != null)
            StopCoroutine(scrollRoutineCache);
        newScrollPos = Mathf.InverseLerp(1, cells.Length - 2, currentPanel);
        scrollRoutineCache = scrollToRoutine(newScrollPos);
        StartCoroutine(scrollRoutineCache);
    }

    

    private IEnumerator scrollToRoutine(float targetPos)
    {
        // currentScrollPos is set to the target at once, so the next scroll starts from there.
        float startPos = currentScrollPos;
        currentScrollPos = targetPos;
        // If ScrollDuration is 0 or less, the loop does not run and the scrollbar jumps straight
        // to the target.
        for (float t = 0; t < ScrollDuration; t += Time.deltaTime)
        {
            float time = Mathf.InverseLerp(0, ScrollDuration, t);            
            float blend = ScrollEasing.Evaluate(time);
            HorizontalScrollbar.value = Mathf.Lerp(startPos, targetPos, blend);
            OnScrollUpdate();
            yield return this.waitForFixedUpdate;
        }
        // Sets the exact target, since the eased steps may stop short, then passes reposition so
        // anchors can be rewritten.
        HorizontalScrollbar.value = targetPos;
        OnScrollUpdate(true);
        scrollRoutineCache = null;
    }

    private void lateSelection(GameObject go)
    {
        // Starting a coroutine on an inactive GameObject fails in Unity, so the selection is
        // skipped there.
        if (!this.gameObject.activeInHierarchy) return;
        StartCoroutine(lateSelectionRoutine(go));
    }

    private IEnumerator lateSelectionRoutine(GameObject gameObject)
    {
        // Waits for the end of the frame before setting the selection instead of setting it right
        // away.
        yield return new WaitForEndOfFrame();
        EventSystem.current.SetSelectedGameObject(gameObject);
    }

    /// <summary>
    /// Handle of the running scroll animation. It is null when no scroll animation is running.
    /// </summary>
    private IEnumerator scrollRoutineCache = null;

    /// <summary>
    /// Each cell reached here must carry a ScrollBladeConfiguration, because sbc is used without a
    /// null check. FirstSelectable is preferred; otherwise the first Selectable under the cell is
    /// used.
    /// </summary>
    private void setSelectorToCenterPanel()
    {
        if (cells.Length > currentPanel)
        {
            ScrollBladeConfiguration sbc = cells[currentPanel].GetComponent<ScrollBladeConfiguration>();
            Selectable targetSelectable = sbc.FirstSelectable;
            if (targetSelectable == null)
                targetSelectable = cells[currentPanel].GetComponentsInChildren<Selectable>().FirstOrDefault();
            if (targetSelectable != null)
            {
                if (EventSystem.current.enabled && ReWiredMouseHider.UsingController)
                    lateSelection(targetSelectable.gameObject);
            }
            registerScrollPanel(sbc);
        }
    }

    private void OnVerticalScroll(InputActionEventData data)
    {
        float value = data.GetAxis();
        if (currentVerticalScroll != null && value != 0)
        {
            // Unity's Scrollbar clamps its value to 0 to 1. An axis of 0.5 with ScrollSpeed 1.8
            // adds 0.9 per call.
            currentVerticalScroll.value += value * ScrollSpeed;
        }
    }

    private void registerScrollPanel(ScrollBladeConfiguration sbc)
    {
        if (sbc.ScrollViewContainer != null)
        {
            currentVerticalScroll = sbc.ScrollViewContainer.verticalScrollbar;

        }
        else
        {
            currentVerticalScroll = null;
        }
    }

    /// <summary>
    /// Anchors the content of each captured ScrollRect (except one on this object) to the bottom
    /// edge, stretched horizontally. Padding and height come from the parent's
    /// ScrollBladeConfiguration. Example: DefaultHeight 200 gives a bottom offset of 10 - 100 = -90
    /// and a top of 200, so the content is 290 tall.
    /// </summary>
    private void updateScalingOnAllRectTrans()
    {
        Vector3 scale = Vector3.one;
        float cellHeight = 10;
        Vector2 newRectSize = Vector2.zero;
        for  (int i = 0; i < allRects.Length; i++)
        {
            if (allRects[i] == null || allRects[i].transform == this.transform)
                continue;
            ScrollBladeConfiguration parentBlade = allRects[i].transform.parent.gameObject.GetComponent<ScrollBladeConfiguration>();
            if (allRects[i].transform == this.transform)
                continue;
            newRectSize.x = parentBlade.LeftPadding;
            newRectSize.y = cellHeight - parentBlade.DefaultHeight/2;
            allRects[i].content.anchorMin = new Vector2(0, 0);
            allRects[i].content.anchorMax = new Vector2(1, 0);
            allRects[i].content.offsetMin = newRectSize;
            allRects[i].content.offsetMax = new Vector2(-parentBlade.RightPadding, parentBlade.DefaultHeight);
        }
    }

    /// <summary>
    /// Navigation is a struct, so the edited copy has to be assigned back for Down from the back
    /// button to reach the panel.
    /// </summary>
    private void linkBackButton(int index)
    {
        if (BackButtonLink != null)
        {
            Navigation n = BackButtonLink.navigation;
            ScrollBladeConfiguration sbc = cells[index].GetComponent<ScrollBladeConfiguration>();
            if (sbc != null && sbc.FirstSelectable != null)
            {
                
                n.selectOnDown = sbc.FirstSelectable;
                BackButtonLink.navigation = n;
            }
            else
            {
                var selectables = cells[currentPanel].GetComponentsInChildren<Selectable>().FirstOrDefault();
                if (selectables != null)
                {
                    n.selectOnDown = selectables;
                    BackButtonLink.navigation = n;
                }
            }
        }
    }

    /// <summary>
    /// Includes inactive children, so selectables that become active later are already set. Only
    /// the given panel stays reachable by controller navigation.
    /// </summary>
    private void activatePanel(int index)
    {
        for (int i = 0; i < cells.Length; i++)
        {
            Selectable[] selectables = cells[i].GetComponentsInChildren<Selectable>(true);
            if (i == index)
            {
                foreach (Selectable t in selectables)
                {
                    t.interactable = true;
                }
            }
            else
            {
                foreach (Selectable t in selectables)
                {
                    t.interactable = false;
                }
            }
        }
    }

}
