/*
 * Saves the shared player preferences on any game state change whose previous state was OPTIONS;
 * Awake registers the listener that receives these changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using Evdarel.AbstractPlayerPrefs;

namespace Evdarel
{
	public class PlayerPrefsSaver : MonoListener
	{
		void Awake()
		{
			RegisterGameState();
		}
		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			if (GameView.Instance.Model.LastState == GameModel.State.OPTIONS)
			{
				Debug.Log("{SAVING} Options");
				SingletonPlayerPrefs.Instance.Save();
			}
		}
	}
}
