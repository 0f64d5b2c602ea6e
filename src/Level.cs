/*
 * Manages one level's child objects through the game-state flow. Awake reads the level index from
 * the object's name, and Start hides all children and starts micro missions. Each state change
 * then rebuilds, hides or partly re-enables the children, depending on the current layer and on
 * whether sandbox or tutorial mode is loaded. _levelCreated stops the build from running twice
 * until a menu, end or dive state clears it.
 */
using Evdarel;
using Evdarel.Data;
using Evdarel.GameState;
using Evdarel.Items;
using Evdarel.MicroMissions;
using Evdarel.SaveSystem;
using Evdarel.SaveSystem.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Level : MonoBehaviour
{
	public bool IsSandboxLevel;

	public bool IsTutorialLevel;

	private bool childrenEnabled;

	private bool sequencialActivation;

	private int lvlIndex;

	private bool _levelCreated;

	/// <summary>
	/// Names of child groups left inactive for levels below the current layer and for non-final
	/// debug starts.
	/// </summary>
	private static readonly string[] ExcludeDive = new string[3]
	{
		"Enemies",
		"Turrets",
		"Fishes"
	};

	public Transform FishContainer;

	public bool ChildrenEnabled => childrenEnabled;

	public int LvlIndex => lvlIndex;

	public PortalManagerView MyPortal
	{
		get;
		private set;
	}

	public static PickupView[] HyperFuels => hyperFuels;

	/// <summary>
	/// Shared by every level: holds the pickups of whichever level last ran getHyperFuels, and
	/// stays empty until then.
	/// </summary>
	private static PickupView[] hyperFuels = new PickupView[0];

	private PickupView[] localhyperFuels;

	public static List<Level> All;

	private void addToAll()
	{
		if (All == null)
		{
			All = new List<Level>();
		}
		if (!All.Contains(this))
		{
			All.Add(this);
		}
	}

	private void getHyperFuels()
	{
		localhyperFuels = GetComponentsInChildren<PickupView>(true);
		hyperFuels = localhyperFuels;
	}

	private void Awake()
	{
		// The index is whatever remains after the prefix is removed, so "SandboxLevel3" gives 3.
		// Any other leftover text makes int.Parse throw.
		if (base.gameObject.name.Contains("Sandbox"))
		{
			lvlIndex = int.Parse(base.gameObject.name.Replace("SandboxLevel", string.Empty));
		}
		else if (base.gameObject.name.Contains("Tutorial"))
		{
			lvlIndex = int.Parse(base.gameObject.name.Replace("TutorialLevel", string.Empty));
		}
		else
		{
			lvlIndex = int.Parse(base.gameObject.name.Replace(GameModeSettings.Current.LevelPrefix, string.Empty));
		}
	}

	private void Start()
	{
		GameModel.AddOnGameStateChanged(OnGameStateChanged);
		// Micro missions are set up once now and again after the first save load that is not
		// corrupt, so they can pick up loaded data.
		SingletonSaveSystem.Instance.OnFinishLoad.Subscribe(OnSaveGameLoaded);
		disableChildren();
		initalizeMicroMissions();
	}

	private void OnSaveGameLoaded(object sender, SaveSystemEventArgs saveSystemEventArgs)
	{
		if (saveSystemEventArgs.State != ResultState.Corrupt)
		{
			SingletonSaveSystem.Instance.OnFinishLoad.Unsubscribe(OnSaveGameLoaded);
			initalizeMicroMissions();
		}
	}

	private void initalizeMicroMissions()
	{
		// Only regular levels run missions. Inactive children are searched too, but disabled
		// components are skipped.
		if (!IsSandboxLevel && !IsTutorialLevel)
		{
			StandardMicroMission[] componentsInChildren = GetComponentsInChildren<StandardMicroMission>(true);
			foreach (StandardMicroMission standardMicroMission in componentsInChildren)
			{
				if (standardMicroMission.enabled)
				{
					standardMicroMission.Ini(lvlIndex);
				}
			}
		}
	}

	private void delayedStart(float delay)
	{
		StartCoroutine(delayedStartRoutine(delay));
	}

	private IEnumerator delayedStartRoutine(float delay)
	{
		yield return new WaitForSeconds(delay);
		customStart();
	}

	public void CustomStart(bool isLast, Vector3 safePos)
	{
		debugCustomStart(safePos, isLast);
	}

	private void customStart()
	{
		// Runs once per build. Height is layer times Level_Y_Interval, so layer 2 with an interval
		// of 50 gives y = 100.
		if (!_levelCreated)
		{
			_levelCreated = true;
			Vector3 levelPos = Vector3.zero;
			levelPos.y = (float)GameView.Instance.LevelView.CurrentLayer * PlayerSettings.Level_Y_Interval;
			// Only the first two layers move the player to the level height; X and Z are kept.
			if (GameView.Instance.LevelView.CurrentLayer <= 1)
			{
				GameView.Instance.LevelView.PlayerTransform.position = new Vector3(GameView.Instance.LevelView.PlayerTransform.position.x, levelPos.y, GameView.Instance.LevelView.PlayerTransform.position.z);
			}
			// Children are shown only during a rise; otherwise the level is marked created but
			// stays hidden.
			if (GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE || GameView.Instance.CurrentState == GameModel.State.ZEPPELIN_LEVEL_RISE)
			{
				enableChildren();
			}
			MyPortal = GetComponentInChildren<PortalManagerView>(true);
			GameView.Instance.LevelView.TriggerLayerReady();
		}
	}

	private void debugCustomStart(Vector3 safePos, bool isLast = true)
	{
		// Proceeds only when the level's sandbox and tutorial flags both match the loaded mode.
		if (!(!GameModeSettings.Instance.LoadSandbox && IsSandboxLevel) && !(GameModeSettings.Instance.LoadSandbox && !IsSandboxLevel) && (GameModeSettings.Instance.LoadTutorial || !IsTutorialLevel) && (!GameModeSettings.Instance.LoadTutorial || IsTutorialLevel))
		{
			// The final level is fully enabled; earlier ones leave enemies, turrets and fishes
			// off.
			if (isLast)
			{
				enableChildren();
			}
			else
			{
				enableChildren(ExcludeDive);
			}
			if (isLast)
			{
				Vector3 position = safePos;
				// The player keeps its own X and Z and takes only this Y, lvlIndex times
				// Level_Y_Interval.
				position.y = (float)lvlIndex * PlayerSettings.Level_Y_Interval;
				GameView.Instance.LevelView.PlayerTransform.position = new Vector3(GameView.Instance.LevelView.PlayerTransform.position.x, position.y, GameView.Instance.LevelView.PlayerTransform.position.z);
			}
			MyPortal = GetComponentInChildren<PortalManagerView>(true);
			if (isLast)
			{
				GameView.Instance.LevelView.TriggerLayerReady();
			}
		}
	}

	public void ShowHideLevel()
	{
		if (childrenEnabled)
		{
			disableChildren();
		}
		else
		{
			enableChildren();
		}
	}

	private void enableChildren(string[] exceptions = null)
	{
		// With sequential activation during play, children are turned on one per frame.
		// childrenEnabled is still set at once, before the coroutine has finished.
		if (sequencialActivation && Application.isPlaying)
		{
			StartCoroutine(enableChildrenRoutine(exceptions));
		}
		else
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				if (exceptions != null)
				{
					if (!Enumerable.Contains(exceptions, base.transform.GetChild(i).gameObject.name))
					{
						base.transform.GetChild(i).gameObject.SetActive(true);
					}
				}
				else
				{
					base.transform.GetChild(i).gameObject.SetActive(true);
				}
			}
		}
		childrenEnabled = true;
	}

	/// <summary>
	/// Unlike disableChildren, this leaves childrenEnabled unchanged, so ShowHideLevel still sees
	/// the old flag.
	/// </summary>
	public void DisableChildren()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(false);
		}
	}

	private void disableChildren()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(false);
		}
		childrenEnabled = false;
	}

	private IEnumerator enableChildrenRoutine(string[] exceptionList = null)
	{
		if (exceptionList != null)
		{
			for (int i = 0; i < base.transform.childCount; i++)
			{
				// A frame is yielded only after a child is activated, so excluded children cost no
				// frame.
				if (!Enumerable.Contains(exceptionList, base.transform.GetChild(i).gameObject.name))
				{
					base.transform.GetChild(i).gameObject.SetActive(true);
					yield return null;
				}
			}
			yield break;
		}
		for (int i = 0; i < base.transform.childCount; i++)
		{
			base.transform.GetChild(i).gameObject.SetActive(true);
			yield return null;
		}
	}

	private void OnDestroy()
	{
		GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
		SingletonSaveSystem.Instance.OnFinishLoad.Unsubscribe(OnSaveGameLoaded);
	}

	private void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
	{
		switch (e.Value)
		{
		default:
			return;
		// Leaving play hides the level and clears _levelCreated, so the next rise can rebuild it.
		case GameModel.State.MAIN_MENU:
		case GameModel.State.WORKSHOP:
		case GameModel.State.CUSTOMISATION:
		case GameModel.State.GAME_OVER:
		case GameModel.State.ZEPPELIN_GAME_OVER:
		case GameModel.State.GAME_WON:
		case GameModel.State.RETURN_HOME:
		case GameModel.State.CRASH_HOME:
			disableChildren();
			_levelCreated = false;
			break;
		case GameModel.State.LEVEL:
			// In zeppelin co-op, the level on the current layer publishes its pickups through
			// HyperFuels.
			if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP && GameView.Instance.LevelView.CurrentLayer == lvlIndex)
			{
				getHyperFuels();
			}
			break;
		case GameModel.State.LEVEL_RISE:
		case GameModel.State.ZEPPELIN_LEVEL_RISE:
			// Skipped when sandbox mode is loaded but this is not a sandbox level, and when the
			// rise comes from the story screen.
			if ((!GameModeSettings.Instance.LoadSandbox || IsSandboxLevel) && GameView.Instance.LastState != GameModel.State.STORY_SCREEN)
			{
				string prefix = GameModeSettings.Current.LevelPrefix;
				if (GameModeSettings.Instance.LoadSandbox)
				{
					prefix = "SandboxLevel";
				}
				else if (GameModeSettings.Instance.LoadTutorial)
				{
					prefix = "TutorialLevel";
				}
				// Only the level whose name carries the mode's prefix and whose index equals the
				// current layer is built.
				if (base.gameObject.name.Contains(prefix) && GameView.Instance.LevelView.CurrentLayer == lvlIndex && !_levelCreated)
				{
					customStart();
				}
				// Levels far below are hidden: with layer 5 and MaxLevelsActive 2, indices 0 to 2
				// are disabled.
				if (LvlIndex < GameView.Instance.LevelView.CurrentLayer - GameModeSettings.Current.MaxLevelsActive)
				{
					disableChildren();
				}
			}
			break;
		case GameModel.State.DIVE:
			// Applies to non-sandbox levels matching the tutorial mode. Levels below the current
			// layer come back without their dive-excluded groups.
			if (!IsSandboxLevel && (GameModeSettings.Instance.LoadTutorial || !IsTutorialLevel) && (!GameModeSettings.Instance.LoadTutorial || IsTutorialLevel))
			{
				_levelCreated = false;
				if (LvlIndex < GameView.Instance.LevelView.CurrentLayer)
				{
					enableChildren(ExcludeDive);
				}
			}
			break;
		}
	}
}
