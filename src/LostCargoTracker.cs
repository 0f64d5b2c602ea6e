/*
 * Tallies what the player loses during a run: item IDs, fish entries and an oil count, gathered
 * from PlayerView's static loss events into static collections other code reads. Awake creates the
 * lists and subscribes. The tallies reset on entering customisation or workshop, and when this
 * component is disabled.
 */
using Evdarel;
using Evdarel.Data;
using Evdarel.GameState;
using System;
using System.Collections.Generic;
using UnityEngine;

public class LostCargoTracker : MonoBehaviour
{
	public static List<string> LostItems
	{
		get;
		private set;
	}

	public static List<IEncyclopediaFishEntry> LostFishes
	{
		get;
		private set;
	}

	public static int LostOil
	{
		get;
		private set;
	}

	private void OnEnable()
	{
	}

	private void OnDisable()
	{
		// Relies on Awake having created the lists; Unity runs Awake before any OnDisable.
		LostItems.Clear();
		LostFishes.Clear();
		LostOil = 0;
	}

	private void Awake()
	{
		GameModel.AddOnGameStateChanged(onGameStateChanged);
		LostItems = new List<string>();
		LostFishes = new List<IEncyclopediaFishEntry>();
		PlayerView.OnCargoLost += onCargoLost;
		PlayerView.OnFishLost += onFishLost;
		PlayerView.OnOilLost += onOilLost;
	}

	private void OnDestroy()
	{
		GameModel.RemoveOnGameStateChanged(onGameStateChanged);
		PlayerView.OnCargoLost -= onCargoLost;
		PlayerView.OnFishLost -= onFishLost;
		PlayerView.OnOilLost -= onOilLost;
	}

	private void onGameStateChanged(object sender, EventArgs<GameModel.State> e)
	{
		if (e.Value == GameModel.State.CUSTOMISATION || e.Value == GameModel.State.WORKSHOP)
		{
			LostItems.Clear();
			LostFishes.Clear();
			LostOil = 0;
		}
	}

	private void onCargoLost(Transform cargo, string itemID)
	{
		LostItems.Add(itemID);
	}

	private void onFishLost(Transform cargo, IEncyclopediaFishEntry entry)
	{
		LostFishes.Add(entry);
	}

	private void onOilLost(Transform cargo)
	{
		// Each oil event counts as one, whatever amount was lost.
		LostOil++;
	}
}
