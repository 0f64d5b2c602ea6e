/*
 * Shows a save icon or a load icon on a UICanvas and keeps it up for at least _minIndicatorVisible
 * seconds. Each Start call shows its icon and starts a timer coroutine, and the matching Stop call
 * marks the work finished. Whichever of the two comes last hides the canvas and resets that
 * indicator's flags. A screenshot hides both indicators at once.
 */
using System.Collections;
using Evdarel.Screenshot;
using UnityEngine;

public class SaveLoadIndicator : MonoBehaviour
{
    [SerializeField]
    float _minIndicatorVisible;
    [SerializeField]
    GameObject _save = default;
    [SerializeField]
    GameObject _load = default;

    UICanvas _canvas;

    bool _hideSaveIndicator = false;
    bool _hideLoadIndicator = false;
    bool _finishedSaving = false;
    bool _finishedLoading = false;
    bool _isLoading = false;
    bool _isSaving = false;

    public static SaveLoadIndicator Instance { get; private set; }

    void Start()
    {
    }

    void Awake()
    {
        _canvas = this.GetComponent<UICanvas>();
        // The first instance to wake becomes Instance. Later ones still work but cannot be reached
        // through it.
        if (Instance == null)
        {
            Instance = this;
        }
    }

    void OnEnable()
    {
        // Subscribing only while enabled keeps the static event from calling a disabled or
        // destroyed indicator.
        ScreenshotHelper.OnBeforeScreenshot += ForceHideAllIndicators;
    }

    void OnDisable()
    {
        ScreenshotHelper.OnBeforeScreenshot -= ForceHideAllIndicators;
    }

    void OnDestroy()
    {
        this.StopAllCoroutines();
    }

    void ResetSaveHelperVariables()
    {
        this._isSaving = false;
        this._finishedSaving = false;
        this._hideSaveIndicator = false;
        this._save.SetActive(false);
    }

    void ResetLoadHelperVariables()
    {
        this._isLoading = false;
        this._finishedLoading = false;
        this._hideLoadIndicator = false;
        this._load.SetActive(false);
    }

    /// <summary>
    /// Example with a 1.5 s minimum. If saving stops at 0.4 s, Stop only sets _finishedSaving and
    /// this coroutine hides the icon at 1.5 s. If saving runs for 3 s, this sets _hideSaveIndicator
    /// at 1.5 s and Stop hides the icon at 3 s.
    /// </summary>
    IEnumerator WaitMinSaveTime()
    {
        yield return new WaitForSeconds(this._minIndicatorVisible);

        if (this._finishedSaving)
        {
            this._canvas.ForceHide();
            this.ResetSaveHelperVariables();
        }
        else if (this._isSaving)
        {
            this._hideSaveIndicator = true;
        }
    }

    IEnumerator WaitMinLoadTime()
    {
        yield return new WaitForSeconds(this._minIndicatorVisible);

        if (this._finishedLoading)
        {
            this._canvas.ForceHide();
            this.ResetLoadHelperVariables();
        }
        else if (this._isLoading)
        {
            this._hideLoadIndicator = true;
        }
    }

    public void StartSavingIndicator()
    {
        // A repeated start while only the save icon shows is ignored, so no second timer starts.
        // If the load icon shows, this switches to saving.
        if (this._save.activeSelf && !this._load.activeSelf)
        {
            return;
        }

        this._isSaving = true;
        this._save.SetActive(true);
        this._load.SetActive(false);

        this.StartCoroutine(this.WaitMinSaveTime());
        this._canvas.ForceShow();
    }

    public void StopSavingIndicator()
    {
        this._finishedSaving = true;
        if (this._hideSaveIndicator)
        {
            this._canvas.ForceHide();
            this.ResetSaveHelperVariables();
        }
    }

    public void StartLoadingIndicator()
    {
        if (!this._save.activeSelf && this._load.activeSelf)
        {
            return;
        }

        this._isLoading = true;
        this._save.SetActive(false);
        this._load.SetActive(true);

        this.StartCoroutine(this.WaitMinLoadTime());
        this._canvas.ForceShow();
    }

    public void StopLoadingIndicator()
    {
        this._finishedLoading = true;
        if (this._hideLoadIndicator)
        {
            this._canvas.ForceHide();
            this.ResetLoadHelperVariables();
        }
    }

    void ForceHideAllIndicators()
    {
        // Stopping the timers first keeps a pending coroutine from hiding or resetting a later
        // indicator.
        this.StopAllCoroutines();
        this._canvas.ForceHide();
        this.ResetLoadHelperVariables();
        this.ResetSaveHelperVariables();
    }
}
