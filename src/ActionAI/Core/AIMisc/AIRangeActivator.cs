/*
 * Tracks the AI agents of the current level, flags which ones are close enough to act, and
 * destroys agents left behind when the player changes layer. OnLevelChanged sets the layer height
 * and collects agents from the actor manager, which then reports later joins and leaves. Game
 * state changes arm a one-shot destroy action, and OnUpdate calls it every frame until it fires.
 */
using System;
using System.Collections.Generic;
using ActionAI.Core.AIAgents;
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace ActionAI.Core.AIMisc
{
	public class AIRangeActivator : MonoListener
	{
		[SerializeField]
		private float _diveDestroyHeight = 200f;
		[SerializeField]
		private float _riseDestroyHeight = 150f;

		private readonly List<AIAgent> _agents = new List<AIAgent>();

		private LevelController _levelController;
		private float _currentLayerY;
		private float _destroyHeight;
		private Action _destroyAction;

		[UsedImplicitly]
		private void Start()
		{
			RegisterUpdate();
			RegisterGameState();
			LevelModel.OnLevelChanged += OnLevelChanged;
		}

		private void OnSubscribeAgent(object sender, EventArgs<AIAgent> e)
		{
			// Agents arriving on a layer below the current one are destroyed at once instead of
			// tracked.
			if (e.Value.Actor.currentLayer < GameView.Instance.LevelView.CurrentLayer)
			{
				Destroy(e.Value.gameObject);
				return;
			}

			_agents.Add(e.Value);
		}

		private void OnUnsubscribeAgent(object sender, EventArgs<AIAgent> e)
		{
			_agents.Remove(e.Value);
		}

		public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
		{
			// Layer n sits at n times the interval. A dive fires once the player drops to 200
			// below the layer; a rise fires once the player climbs to 150 above the layer one
			// interval lower.
			if (e.Value == GameModel.State.DIVE)
			{
				_destroyHeight = _currentLayerY - _diveDestroyHeight;
				_destroyAction = DestroyDive;
			}
			else if (e.Value == GameModel.State.LEVEL_RISE || e.Value == GameModel.State.ZEPPELIN_LEVEL_RISE)
			{
				_destroyHeight = _currentLayerY - (PlayerSettings.Level_Y_Interval - _riseDestroyHeight);
				_destroyAction = DestroyRise;
			}
			else if (e.Value == GameModel.State.ZEPPELIN_GAME_OVER || e.Value == GameModel.State.MAIN_MENU)
			{
				DestroyAll();
			}
		}

		private void OnLevelChanged(object sender, EventArgs<int> e)
		{
			_currentLayerY = e.Value * PlayerSettings.Level_Y_Interval;

			var manager = GameView.Instance.LevelView.ActorManager;
			_levelController = GameView.Instance.LevelView.Controller;

			manager.OnAIAgentSubscribed += OnSubscribeAgent;
			manager.OnAIAgentUnsubscribed += OnUnsubscribeAgent;

			var actors = manager.Planes;
			int count = actors.Length;

			for (int i = 0; i < count; i++)
			{
				var agent = actors[i].GetComponent<AIAgent>();
				if (agent != null)
					_agents.Add(agent);
			}
		}

		private void DestroyRise()
		{
			var level = GameView.Instance.LevelView;

			// Waits until the player reaches the rise height. Only agents on lower layers are
			// destroyed, and null entries are dropped from the list.
			if (level == null || level.PlayerTransform.position.y < _destroyHeight)
				return;

			for (int i = _agents.Count - 1; i >= 0; i--)
			{
				var agent = _agents[i];

				if (agent != null)
				{
					if (agent.Actor.currentLayer >= level.CurrentLayer)
						continue;

					Destroy(agent.gameObject);
				}

				_agents.Remove(agent);
			}

			// Clearing the action makes the destroy happen once per state change.
			_destroyAction = null;
		}

		private void DestroyDive()
		{
			var level = GameView.Instance.LevelView;

			// Once the player is at or below the dive height, every tracked agent is destroyed
			// regardless of layer.
			if (level == null || level.PlayerTransform.position.y > _destroyHeight)
				return;

			for (int i = _agents.Count - 1; i >= 0; i--)
			{
				var agent = _agents[i];
				if (agent != null)
					Destroy(agent.gameObject);
			}

			_agents.Clear();
			_destroyAction = null;
		}

		private void DestroyAll()
		{
			for (int i = _agents.Count - 1; i >= 0; i--)
			{
				if (_agents[i] != null)
					Destroy(_agents[i].gameObject);
			}

			_agents.Clear();
		}

		public override void OnUpdate()
		{
			_destroyAction?.Invoke();

			// Activity flags are refreshed only in the LEVEL state, and only for live, undived
			// agents on the current layer; other agents keep their last value.
			if (GameView.Instance.CurrentState != GameModel.State.LEVEL)
				return;

			int actorsCount = _agents.Count;

			for (int i = 0; i < actorsCount; i++)
			{
				var agent = _agents[i];

				if (agent == null || agent.Actor.Dived)
					continue;

				if (agent.Actor.CurrentLayer != GameView.Instance.LevelView.CurrentLayer)
					continue;

				Vector3 pos = agent.Actor.Position;

				float sqPlanarDistance = _levelController.GetPlanarSquareDistanceToCam(pos);

				// Active means within 180 units of the camera on the plane, since 32400 is
				// compared against a squared distance, and within 50 units vertically of the layer
				// height.
				agent.IsReallyActive = sqPlanarDistance <= 32400f &&
				                        Mathf.Abs(pos.y - _currentLayerY) <= 50f;
			}
		}
	}
}
