/*
 * Loads the game's scenes additively behind a loading screen, and DontDestroyOnLoad keeps this
 * object alive while they load. In build-settings mode it loads scenes one at a time from index 1,
 * each coroutine starting the next; in bundle mode one coroutine loads asset bundles, then every
 * scene they hold, and releases each bundle once its scenes are loaded. Both paths write per-scene
 * progress into _totalProgress, which updateTotalProgress averages into the fill image. When
 * loading completes the static OnAllScenesLoaded fires, which sets the initial game state,
 * destroys the loading canvas and, in most cases, this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Evdarel;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class FirstSceneLoader : MonoBehaviour
{
    public Image ProgressFill;
    public GameObject LoadingCanvas;
    [SerializeField]
    private bool _loadFromBundles;
    private int _totalScenesToLoad = 1; //Only the first scene will be started with this script, the rest is controller by game flow.
    private List<AsyncOperation> _async;
    private IEnumerator _loadRoutine;
    private Scene _myScene;
    [SerializeField, Evdarel.Utilities.Attributes.ConditionalHide(nameof(_loadFromBundles), true)]
    private int _levelsBundlesToLoad = 15; //Limit the amount of levels to load (starts at 0)
    private const string BUNDLE_MANIFEST = "AirheartManifest";
    private const string MAIN_BUNDLE = "main_scenes";
    private const string LEVELS_PREFIX = "scenes_";

    [SerializeField, Evdarel.Utilities.Attributes.ConditionalHide(nameof(_loadFromBundles), true)]
    private bool _showGameASAP;

    public static Action OnAllScenesLoaded;
    /// <summary>
    /// Holds one slot per scene in build-settings mode and a single shared slot in bundle mode;
    /// each slot holds a value from 0 to 1.
    /// </summary>
    private float[] _totalProgress;

    private void Awake()
    {
        // Resetting the serialized flag here means Awake and iniLoad always take the
        // build-settings branch.
        _loadFromBundles = false;
        DontDestroyOnLoad(this.gameObject);
        _async = new List<AsyncOperation>();
        _myScene = SceneManager.GetActiveScene();

        if (_loadFromBundles)
        {
            _totalScenesToLoad = 1;
        }
        else
        {
            // Index 0 is not counted because loading starts at index 1; with 5 scenes in build
            // settings this gives 4 slots, for indices 1 to 4.
            _totalScenesToLoad = SceneManager.sceneCountInBuildSettings - 1;
        }
        _totalProgress = new float[_totalScenesToLoad];
        OnAllScenesLoaded += onAllScenesLoaded;
        iniLoad();
    }

    private void OnDestroy()
    {
        OnAllScenesLoaded -= onAllScenesLoaded;
    }

    private void onAllScenesLoaded()
    {
        StartCoroutine(activateAllScenes());
    }

    private IEnumerator activateAllScenes()
    {
        yield return new WaitForEndOfFrame();
        GameView.Instance.SetGameState(GameModeSettings.Current.InitalGameState);
        Destroy(LoadingCanvas);
        // With bundles and _showGameASAP set, the load routine is still running at this point, so
        // that routine destroys this object itself when it ends.
        if (!_loadFromBundles || !_showGameASAP)
        {
            Destroy(this.gameObject);
        }
    }

    private void iniLoad()
    {
        if (_loadFromBundles)
        {
            LoadSceneBundlesAsync(LoadSceneMode.Additive);
        }
        else
        {
            loadSceneAsync(1, LoadSceneMode.Additive);
        }
    }

    private void LoadSceneBundlesAsync(LoadSceneMode mode)
    {
        // Only one load coroutine runs at a time; a newer request stops the older one.
        if (_loadRoutine != null)
        {
            StopCoroutine(_loadRoutine);
        }

        _loadRoutine = LoadSceneBundleAsyncRoutine(mode);
        StartCoroutine(_loadRoutine);
    }

    private IEnumerator LoadSceneBundleAsyncRoutine(LoadSceneMode mode)
    {

   string bundlePath = Application.streamingAssetsPath + "/Bundles";
            AssetBundle assetBundle = AssetBundle.LoadFromFile(Path.Combine(bundlePath, BUNDLE_MANIFEST));
            AssetBundleManifest manifest = assetBundle.LoadAsset<AssetBundleManifest>("AssetBundleManifest");

            // With _levelsBundlesToLoad at 15 this yields the names scenes_0 to scenes_14.
            string[] levelsBundles = Enumerable.Range(0, _levelsBundlesToLoad).Select(n => LEVELS_PREFIX + n).ToArray();
            IEnumerable<string> tempDependencies = manifest.GetAllDependencies(MAIN_BUNDLE);
            // Union drops dependency names shared by several bundles, so each dependency is loaded
            // only once.
            tempDependencies = levelsBundles.Aggregate(tempDependencies, (current, t) => current.Union(manifest.GetAllDependencies(t)));
            string[] dependencies = tempDependencies.ToArray();

            //Laod Dependencies
            AssetBundle[] dependencyBundles = new AssetBundle[dependencies.Length];
            for (int i = 0; i < dependencies.Length; i++)
            {
                AssetBundle bundle = AssetBundle.LoadFromFile(Path.Combine(bundlePath, dependencies[i]));
                dependencyBundles[i] = bundle;
                yield return null;
            }

            AssetBundle mainAssetBundle = AssetBundle.LoadFromFile(Path.Combine(bundlePath, MAIN_BUNDLE));
            List<string> tempPaths = new List<string>();
            var mainScenesPaths = mainAssetBundle.GetAllScenePaths();
            // Only the first two scene paths are read, so the main bundle must hold at least two
            // scenes; the one whose path contains Game is queued first.
            if (mainScenesPaths[0].Contains("Game"))
            {
                tempPaths.Add(mainScenesPaths[0]);
                tempPaths.Add(mainScenesPaths[1]);
            }
            else
            {
                tempPaths.Add(mainScenesPaths[1]);
                tempPaths.Add(mainScenesPaths[0]);
            }

            //Load Levels
            AssetBundle[] sceneBundles = new AssetBundle[levelsBundles.Length];
            for (int i = 0; i < levelsBundles.Length; i++)
            {
                sceneBundles[i] = AssetBundle.LoadFromFile(Path.Combine(bundlePath, levelsBundles[i]));
                tempPaths.AddRange(sceneBundles[i].GetAllScenePaths());
                yield return null;
            }


            List<string> loadedScenes = new List<string>();
            string[] scenePaths = tempPaths.ToArray();
            float scenePercentage = 1f / scenePaths.Length;
            for (int i = 0; i < scenePaths.Length; i++)
            {
                _async.Add(SceneManager.LoadSceneAsync(scenePaths[i], mode));
                while (!_async.Last().isDone)
                {
                    // All bundle scenes share slot 0: scene i contributes i/n plus its own
                    // progress divided by n, so with 4 scenes, i = 2 and progress 0.5 the slot
                    // reads 0.5 + 0.125 = 0.625.
                    _totalProgress[0] = i * scenePercentage + _async.Last().progress / scenePaths.Length;
                    updateTotalProgress();
                    yield return null;
                }

                loadedScenes.Add(scenePaths[i]);

                if (mainAssetBundle != null)
                {
                    // Once none of the main bundle's scene paths is still unloaded, the event can
                    // fire early and the bundle is released; Unload(false) keeps objects already
                    // loaded from it.
                    if (!mainAssetBundle.GetAllScenePaths().Except(loadedScenes).Any())
                    {
                        if (_showGameASAP && OnAllScenesLoaded != null)
                        {
                            OnAllScenesLoaded();
                        }
                        
                        mainAssetBundle.Unload(false);
                        mainAssetBundle = null;
                    }
                }

                // Level bundles are released the same way, each as soon as all its scenes are
                // loaded, and set to null so later passes skip them.
                for (int j = 0; j < sceneBundles.Length; j++)
                {
                    if (sceneBundles[j] == null)
                        continue;

                    if (sceneBundles[j].GetAllScenePaths().Except(loadedScenes).Any())
                        continue;

                    sceneBundles[j].Unload(false);
                    sceneBundles[j] = null;
                }
            }


            //Unload dependencies
            for (int i = 0; i < dependencyBundles.Length; i++)
            {
                dependencyBundles[i].Unload(false);
                dependencyBundles[i] = null;
            }

            //Dont forget this
            AsyncOperation asyncUnload = Resources.UnloadUnusedAssets();
            while (!asyncUnload.isDone)
            {
                yield return null;
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();


            // Without _showGameASAP the game starts only after the bundles are released and unused
            // assets are collected.
            if (!_showGameASAP && OnAllScenesLoaded != null)
            {
                OnAllScenesLoaded();
            }

        _loadRoutine = null;

        if (_showGameASAP)
        {
            Destroy(this.gameObject);
        }
        
    }

    private void loadSceneAsync(int sceneIndex, LoadSceneMode mode)
    {
        if (_loadRoutine != null)
        {
            StopCoroutine(_loadRoutine);
        }

        _loadRoutine = loadSceneAsyncRoutine(sceneIndex, mode);
        StartCoroutine(_loadRoutine);
    }

    private void updateTotalProgress()
    {
        float all = 0;
        for (int i = 0; i < _totalProgress.Length; i++)
        {
            all += _totalProgress[i];
        }

        if (ProgressFill != null)
        {
            // The fill is the mean of the slots: [1, 1, 0.5, 0] gives 0.625.
            ProgressFill.fillAmount = all / _totalProgress.Length;
        }
    }

    private IEnumerator loadSceneAsyncRoutine(int sceneIndex, LoadSceneMode mode)
    {
        _async.Add(SceneManager.LoadSceneAsync(sceneIndex, mode));

        // LastOrDefault returns the operation added just above.
        while (!_async.LastOrDefault().isDone)
        {
            _totalProgress[sceneIndex - 1] = _async.LastOrDefault().progress;
            updateTotalProgress();
            yield return null;
        }

        // The slot is set to 1 so the bar completes no matter what progress was last reported
        // before isDone.
        _totalProgress[sceneIndex - 1] = 1f;
        updateTotalProgress();

        // Cleared before the next load starts, so loadSceneAsync does not stop this running
        // routine.
        _loadRoutine = null;

        // With 4 slots, indices 1 to 4 load in turn and the event fires after index 4.
        if (sceneIndex < _totalScenesToLoad)
        {
            loadSceneAsync(sceneIndex + 1, mode);
        }
        else if (OnAllScenesLoaded != null)
        {
            OnAllScenesLoaded();
        }
    }

}
