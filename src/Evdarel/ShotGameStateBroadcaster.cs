/*
 * Central update loop for shots. Shots register for fixed updates once per instance ID, and while
 * the game is in the LEVEL state this component calls each one's OnFixedUpdate. In late update it
 * drops any shot that is no longer active and enabled. A separate list of shot views is destroyed
 * whenever the state changes to DIVE or LEVEL_RISE.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
	public class ShotGameStateBroadcaster : MonoListener
	{

		/* Declaration *********************************************/
		private List<IShotView> _shots = new List<IShotView>();
		private List<MonoListener> _shotsUpdate = new List<MonoListener>();
		private List<int> _shotsIDs = new List<int>();
		private HashSet<int> _shotsRegistered = new HashSet<int>();


		/* Initialization ******************************************/
		void Awake()
		{
			RegisterGameState();
		}

		void OnEnable()
		{
			RegisterFixedUpdate();
			RegisterLateUpdate();
		}

		void OnDisable()
		{
			UnregisterFixedUpdate();
			UnregisterLateUpdate();
		}


		/* Function ************************************************/
		public void RegisterShot(IShotView shot)
		{
			_shots.Add(shot);
		}

		public void RegisterFixedUpdate(MonoListener shot, int instanceId)
		{
			// HashSet.Add returns false for an ID already present, so repeat registrations are
			// ignored and the update and ID lists stay index-aligned.
			if (_shotsRegistered.Add(instanceId))
			{
				_shotsUpdate.Add(shot);
				_shotsIDs.Add(instanceId);
			}
		}


		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			if (e.Value != GameModel.State.DIVE && e.Value != GameModel.State.LEVEL_RISE)
			{
				return;
			}

			var count = _shots.Count;
			for (var i = 0; i < count; i++)
			{
				_shots[i].DestroyMe();
			}
		}

		public override void OnFixedUpdate()
		{
			if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
			{
				return;
			}

			for (var i = _shotsUpdate.Count - 1; i >= 0; i--)
			{
				_shotsUpdate[i].OnFixedUpdate();
			}
		}

		public override void OnLateUpdate()
		{
			if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
			{
				return;
			}

			// Iterating backwards keeps the remaining indexes valid while RemoveAt shrinks the
			// lists.
			for (var i = _shotsUpdate.Count - 1; i >= 0; i--)
			{
				if (_shotsUpdate[i].isActiveAndEnabled)
				{
					continue;
				}
				
				// The ID is removed from all three collections, so the same instance can register
				// again later.
				_shotsRegistered.Remove(_shotsIDs[i]);
				_shotsIDs.RemoveAt(i);
				_shotsUpdate.RemoveAt(i);
			}
		}
	}
}
