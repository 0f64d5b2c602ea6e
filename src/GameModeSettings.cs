/*
 * MonoBehaviour that selects the active GameModeData and publishes it through the static Current
 * and the OnGameModeChanged callback. It also holds the sandbox and tutorial loading flags. Awake
 * picks the first configured mode and, when the active scene is named Game, loads further build
 * scenes additively. Start then applies the mode's initial game state through GameView.
 */
using UnityEngine;
using System;

public class GameModeSettings : UnityEngine.MonoBehaviour
{
    public static GameModeData Current;

    public static GameModeSettings Instance;

    [Tooltip("First mode is default mode")]
    public GameModeData[] GameModes;

    public static Action OnGameModeChanged;

    bool scenesLoaded;


    System.Collections.Generic.List<UnityEngine.GameObject> disabledMenus;
    UnityEngine.GameObject CanvasMenu;
    public bool LoadSandbox
    {
        get
        {
            return loadSandbox;
        }
    }

    public bool LoadTutorial
    {
        get
        {
            return loadTutorial;
        }
    }

    bool loadSandbox;

    bool loadTutorial;

    public void EnableSandboxLevelLoading()
    {
        loadSandbox = true;
    }

    public void DisableSandboxLevelLoading()
    {
        loadSandbox = false;
    }

    public void EnableTutorialLevelLoading()
    {
        loadTutorial = true;
        // Tutorial loading also turns GameView's invincibility on, and DisableTutorialLevelLoading
        // turns it off; SetTutorialFinished clears the flag without touching it.
        Evdarel.GameView.Instance.SetInvincible(true);
    }

    public void DisableTutorialLevelLoading()
    {
        loadTutorial = false;
        Evdarel.GameView.Instance.SetInvincible(false);
    }

    public void SetTutorialFinished()
    {
        loadTutorial = false;
        // The old value is read before 1 is written, so Save runs only the first time the tutorial
        // is finished.
        int isTutorialFinished = Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetInt("ingametutorial", 0);
        Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.SetInt("ingametutorial", 1);

        if (isTutorialFinished != 1)
            Evdarel.AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.Save();
    }

    void Awake()
    {
        disabledMenus = new System.Collections.Generic.List<UnityEngine.GameObject>();

        // A later instance leaves Instance unchanged but still runs the rest of Awake, so it also
        // resets Current to its own first mode.
        if (Instance == null)
            Instance = this;

        if (GameModes.Length > 0)
        {
            Current = GameModes[0];
        }
        SetGameMode(GameModes[0].name);

        if (!scenesLoaded)
        {
            scenesLoaded = true;
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Game")
            {
                LoadAllScenesAdditive();
            }
        }
    }

    void LoadAllScenesAdditive()
    {
        // Loads build indices from the last one down to 2, leaving 0 and 1 out; with five scenes
        // in the build it loads 4, 3 and 2.
        for (int sceneIndex = UnityEngine.SceneManagement.SceneManager.sceneCountInBuildSettings - 1; sceneIndex > 1; sceneIndex--)
        {
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneIndex, UnityEngine.SceneManagement.LoadSceneMode.Additive);
        }
    }

    void Start()
    {
        Evdarel.GameView.Instance.SetGameState(Current.InitalGameState);
    }

    void toggleOnGUI()
    {
        Current.DisplayOnGUI = !Current.DisplayOnGUI;
    }


    public void SetGameMode(string GameMode)
    {
        // An exact name match wins; otherwise the first mode whose name contains the argument is
        // used. If neither matches, Current stays as it is and OnGameModeChanged does not fire.
        var result = System.Linq.Enumerable.ToList(GameModes).Find(gm => gm.name == GameMode);
        if (result == null)
        {
            result = System.Linq.Enumerable.ToList(GameModes).Find(gm => gm.name.Contains(GameMode));
        }

        if (result != null)
        {
            Current = result;
            if (disabledMenus.Count > 0)
            {
                foreach (var go in disabledMenus)
                {
                    go.SetActive(true);
                }
            }

            if (OnGameModeChanged != null)
            {
                OnGameModeChanged();
            }
        }
    }
}
