/*
 * Scrolls a credits scrollbar from the top (value 1) toward the bottom (value 0). With autoScroll
 * set, scrolling starts on enable. Otherwise the stick and mouse-wheel actions scroll by hand, and
 * automatic scrolling starts once inputWaitTimeToScroll seconds of game time have passed since
 * lastInput. When the bar reaches 0 and exitState is not NONE, the panel switches to exitState
 * after exitDelay seconds. If skipping is allowed, a UISubmit press switches at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using Evdarel;

using Rewired;

namespace Evdarel {
	public class CreditsPanel:MonoBehaviour {
		private Player player; // The Rewired Player
		private int PlayerID; // The Rewired player id of this character
		public Scrollbar verticalScrollbar;

		/// <summary>
		/// Stays 0 until manual input first stops scrolling. Without autoScroll, scrolling
		/// therefore begins once Time.time exceeds inputWaitTimeToScroll.
		/// </summary>
		private float lastInput = 0;

		[SerializeField]
		private bool autoScroll;
		//for controller
		[SerializeField]
		private float controllerSpeed = 0.1f;

		//for mouse
		[SerializeField]
		private float scrollWheelSpeed = 0.2f;

		//for both: when it should start scrolling automatically
		[SerializeField]
		private float inputWaitTimeToScroll = 3;

		//scroll speed
		[Range( 0 , 1 )]
		[SerializeField]
		private float scrollingSpeed = 1;

		[SerializeField]
		private float exitDelay = 3;

		/// <summary>
		/// Example: with scrollingSpeed 0.05 the bar goes from 1 to 0 in about 20 seconds of
		/// scrolling.
		/// </summary>
		private bool isScrolling;

		[SerializeField]
		private GameModel.State exitState;
		/// <summary>
		/// Set once the bar reaches the bottom, so the exit coroutine starts only once. It is
		/// cleared in OnDisable.
		/// </summary>
		private bool exitTriggered = false;

		[SerializeField]
		private bool allowSkipping;


		public void ButtonBack() {
			GameView.Instance.SetGameState( GameModel.State.MAIN_MENU );
		}

		void OnEnable() {
			// Returns before subscribing or resetting the scrollbar when Rewired is not ready.
			if(!ReInput.isReady) { return; }
			player = ReInput.players.GetPlayer( PlayerID );

			if(!autoScroll) {
				// The Rewired action ids must match those used in OnDisable.
				player.AddInputEventDelegate( onLeftStickY , UpdateLoopType.Update , RewiredConsts.Action.AimVertical );
				player.AddInputEventDelegate( onMouseScroll , UpdateLoopType.Update , RewiredConsts.Action.ScrollVertical );
			} else {
				isScrolling = true;
			}

			if(allowSkipping && exitState != GameModel.State.NONE) {
				player.AddInputEventDelegate( OnSkip , UpdateLoopType.Update , RewiredConsts.Action.UISubmit );
			}


			verticalScrollbar.value = 1;
		}
		void OnDisable() {
			if(!autoScroll) {
				player.RemoveInputEventDelegate( onLeftStickY , UpdateLoopType.Update , RewiredConsts.Action.AimVertical );
				player.RemoveInputEventDelegate( onMouseScroll , UpdateLoopType.Update , RewiredConsts.Action.ScrollVertical );
			}

			if(allowSkipping && exitState != GameModel.State.NONE) {
				player.RemoveInputEventDelegate( OnSkip , UpdateLoopType.Update , RewiredConsts.Action.UISubmit );
			}

			verticalScrollbar.value = 1;
			exitTriggered = false;
		}

		void OnSkip(InputActionEventData data) {
			bool test = data.GetButtonDown();
			if(test) {
				GameView.Instance.SetGameState( exitState );
			}
		}

		void Update() {
			if(isScrolling && verticalScrollbar.value != 0) {
				verticalScrollbar.value -= scrollingSpeed * Time.deltaTime;
			} else {
				// Resumes automatic scrolling after the wait. This branch is also taken while
				// scrolling with the bar already at 0.
				if(Time.time > lastInput + inputWaitTimeToScroll) {
					isScrolling = true;
				}
			}

			// The exit check runs every frame but fires only once, because of exitTriggered.
			if(verticalScrollbar.value <= 0 && exitState != GameModel.State.NONE && exitTriggered == false) {
				exitTriggered = true;
				exit( exitDelay );
			}
		}

		void exit(float delay) {
			StartCoroutine( exitRoutine( delay ) );
		}

		IEnumerator exitRoutine(float delay) {
			yield return new WaitForSeconds( delay );

			GameView.Instance.SetGameState( exitState );
		}

		void onMouseScroll(InputActionEventData data) {
			// Axis values of 0.1 or less in magnitude are ignored as a dead zone.
			if(Mathf.Abs( data.GetAxis() ) > 0.1f) {
				scrollManually( data.GetAxis() * scrollWheelSpeed );
			}
		}

		void onLeftStickY(InputActionEventData data) {
			if(Mathf.Abs( data.GetAxis() ) > 0.1f) {
				scrollManually( data.GetAxis() * controllerSpeed );
			}
		}

		private void scrollManually(float axisValue) {
			// lastInput is stamped only by the input that stops scrolling, so automatic scrolling
			// resumes inputWaitTimeToScroll seconds after that first input, even if input
			// continues.
			if(isScrolling) {
				isScrolling = false;
				lastInput = Time.time;
			}

			verticalScrollbar.value += axisValue * Time.deltaTime;
		}
	}
}
