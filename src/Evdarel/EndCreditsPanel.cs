/*
 * Auto-scrolls the end credits from top to bottom while a song plays, then switches to an exit
 * state after exitDelay seconds once the credits have reached the bottom and the song is over.
 * Manual scroll input pauses auto-scroll until inputWaitTimeToScroll seconds have passed since the
 * pause began. Holding the Reset action fills a ring and skips after holdTimeToSkip seconds.
 * Skipping is allowed once the bottom is reached, or from the start when the previous state was
 * the cinematics screen, which then also becomes the exit target. OnEnable resets the scroll and
 * spawns or reactivates the end camera object; OnDisable hides it and re-arms the auto-exit.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
	public class EndCreditsPanel : MonoBehaviour
	{
		Rewired.Player player;
		int PlayerID = 0;

		[SerializeField]
		GameModel.State exitState;

		/// <summary>
		/// Returns to the cinematics screen when the credits were opened from it, and otherwise
		/// uses exitState.
		/// </summary>
		GameModel.State adaptiveExitState
		{
			get
			{
				if (GameView.Instance.LastState == GameModel.State.CINEMATICS_SCREEN)
					return GameModel.State.CINEMATICS_SCREEN;

				return exitState;
			}
		}

		bool CanSkip
		{
			get
			{
				if (GameView.Instance.LastState == GameModel.State.CINEMATICS_SCREEN)
					return true;

				return canSkip;
			}
		}

		[SerializeField]
		float controllerSpeed = .1f;
		[SerializeField]
		float scrollWheelSpeed = .2f;
		[SerializeField]
		float inputWaitTimeToScroll = 3f;
		public Scrollbar verticalScrollbar;
		/// <summary>
		/// Scrollbar units per second; the value starts at 1 and falls to 0, so at 0.05 a full pass
		/// takes about 20 seconds.
		/// </summary>
		[Range (0, 1)]
		[SerializeField]
		float scrollingSpeed = 1f;


		float lastInput;
		bool isScrolling;

		[SerializeField]
		float exitDelay = 3f;

		[Header("Skip Configuration")]
		[SerializeField]
		float holdTimeToSkip = 2f;
		public Image SkipRing;
		bool canSkip; // Allow player to skip after the credits have scrolled through
		float currentSkipTime;

		public void ButtonBack()
		{
			GameView.Instance.SetGameState(GameModel.State.MAIN_MENU);
		}

		bool exitTriggered;

		public AudioSource SkyWhaleSongAudioSource;

		public GameObject EndCameraGameObject;
		GameObject spawnedEndPlane;

		void OnEnable ()
		{
			// If Rewired is not ready, the whole setup is skipped: no scrolling reset, song or end
			// camera.
			if (!Rewired.ReInput.isReady) return;
			player = Rewired.ReInput.players.GetPlayer (PlayerID);
			player.AddInputEventDelegate(OnSkip, Rewired.UpdateLoopType.Update, RewiredConsts.Action.Reset);

			isScrolling = true;
			verticalScrollbar.value = 1;

			SkyWhaleSongAudioSource.Play();

			if (GameView.Instance.LastState == GameModel.State.CINEMATICS_SCREEN)
			{
				SkipRing.transform.parent.gameObject.SetActive (true);
			}

			// The end camera object is instantiated once and reused on later enables.
			if (spawnedEndPlane == null)
				spawnedEndPlane = Instantiate(EndCameraGameObject, EndCameraGameObject.transform.position, EndCameraGameObject.transform.rotation);
			else
				spawnedEndPlane.SetActive(true);

		}

		void OnDisable ()
		{
			player.RemoveInputEventDelegate(OnSkip, Rewired.UpdateLoopType.Update, RewiredConsts.Action.Reset);

			if (spawnedEndPlane != null)
				spawnedEndPlane.SetActive(false);

			verticalScrollbar.value = 1;

			exitTriggered = false;
		}

		void OnSkip(Rewired.InputActionEventData data)
		{
			if (!CanSkip)
				return;

			bool isPressed = data.GetButton();
			if (isPressed)
			{
				// The fill is the held fraction; with holdTimeToSkip 2, holding for 0.5 seconds
				// fills a quarter of the ring.
				currentSkipTime += Time.deltaTime;
				SkipRing.fillAmount = Mathf.InverseLerp(0, holdTimeToSkip, currentSkipTime);
				if (currentSkipTime >= holdTimeToSkip)
				{
					skip();

					SkipRing.transform.parent.gameObject.SetActive(false);

					//reset
					SkipRing.fillAmount = 0;
					currentSkipTime = 0f;
				}
			}	
			else
			{
				// Releasing the button drops all progress, so the hold must be continuous.
				SkipRing.fillAmount = 0f;
				currentSkipTime = 0f;
			}
		}

		void skip ()
		{
			SkyWhaleSongAudioSource.Stop ();
			GameView.Instance.SetGameState (adaptiveExitState);
		}

		void Update ()
		{			
			// Once manual input has stopped auto-scroll, it resumes after inputWaitTimeToScroll
			// seconds counted from lastInput.
			if (isScrolling && verticalScrollbar.value != 0)
			{
				verticalScrollbar.value -= scrollingSpeed * Time.deltaTime;
			} else if (Time.time > lastInput + inputWaitTimeToScroll)
			{
				isScrolling = true;
			}

			// Reaching the bottom unlocks skipping and shows the ring.
			if (verticalScrollbar.value <= 0)
			{
				canSkip = true;
				SkipRing.transform.parent.gameObject.SetActive (true);
			}

			// Auto-exit waits until the credits have reached the bottom and the song has ended or
			// stopped. A NONE exitState turns auto-exit off, and exitTriggered makes sure it
			// starts only once.
			if (!exitTriggered && verticalScrollbar.value <= 0 && exitState != GameModel.State.NONE)
			{
				// The song counts as over when playback reached the clip length or it is no longer
				// playing.
				if (SkyWhaleSongAudioSource.time >= SkyWhaleSongAudioSource.clip.length || !SkyWhaleSongAudioSource.isPlaying )
				{
					exitTriggered = true;
					exit(exitDelay);										
				}
			}
		}

		void exit(float delay)
		{
			SkyWhaleSongAudioSource.Stop();
			StartCoroutine(exitRoutine(delay));
		}

		IEnumerator exitRoutine(float delay)
		{
			yield return new WaitForSeconds(delay);
			GameView.Instance.SetGameState(adaptiveExitState);
		}

		void onMouseScroll(Rewired.InputActionEventData data)
		{
			// Axis values within 0.05 of zero are ignored as a dead zone.
			if (Mathf.Abs (data.GetAxis ()) > .05f)
			{
				scrollManually(data.GetAxis() * scrollWheelSpeed);
			}
		}

		void onLeftStickY(Rewired.InputActionEventData data)
		{
			if (Mathf.Abs (data.GetAxis ()) > .05f)
			{
				scrollManually(data.GetAxis() * controllerSpeed);
			}
		}

		/// <summary>
		/// Only the first input of a pause stamps lastInput, so further input does not extend the
		/// wait; an axis of 1 with speed 0.2 over a 0.02-second frame moves the scrollbar 0.004.
		/// </summary>
		void scrollManually(float axisValue)
		{
			if (isScrolling)
			{
				isScrolling = false;
				lastInput = Time.time;
			}

			verticalScrollbar.value += axisValue * Time.deltaTime;
		}
	}
}
