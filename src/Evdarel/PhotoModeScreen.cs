/*
 * A free-camera photo mode driven by Rewired input that takes over the main camera while enabled.
 * On disable it restores the camera's field of view and turns depth of field off. Update polls
 * both sticks each frame through the LeftStick and RightStick setters, and button actions arrive
 * as event delegates registered in OnEnable. In default mode the controls move, orbit, rotate,
 * roll and zoom the camera. In edit mode they move an on-screen cursor and step through tool and
 * filter lists, whose per-tool values drive depth of field. Taking a screenshot hides the canvas
 * and drops all input until the screenshot helper signals completion, which registers the controls
 * again.
 */
using CydaNix.UI.Dialogue;
using Cinemachine;
using Rewired;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Utils.Helpers;

namespace Evdarel
{
	public class PhotoModeScreen : MonoBehaviour
	{
		/// <summary>
		/// Parent canvas, taken from the parent in Awake; it is disabled both by the GUI toggle and
		/// during screenshots.
		/// </summary>
		private Canvas myCanvas;
		public CinemachineVirtualCamera CinemachineCamera;
		/// <summary>
		/// Supersampling factor passed to the screenshot helper; Awake sets it to 1 regardless of
		/// the serialized value.
		/// </summary>
		public int ScreenshotSuperSize = 4;

		private Player player;
		private int PlayerID = 0;
		/// <summary>
		/// Multiplier on every translation step; OnFastMove switches it to fastMoveSpeed while the
		/// Reset action is held and back to defaultMoveSpeed on release.
		/// </summary>
		private float currentMoveSpeed = 1f;
		[SerializeField] private float defaultMoveSpeed = 1f;
		[SerializeField] private float fastMoveSpeed = 4f;

		public RectTransform DefaultPanel;
		public RectTransform EditPanel;
		public ScrollRect ToolsScrollView;
		public ScrollRect FiltersScrollView;
		public Image ToolSliderImage;
		public RectTransform CircleCursor;

		/// <summary>
		/// Index into the tool list's children and into toolValues; NextTool and PreviousTool keep
		/// it in 0..totalTools-1 by wrapping.
		/// </summary>
		private int currentTool;
		private int totalTools;

		private int currentFilter;
		private int totalFilter;

		private Vector2 leftStick;
		private Vector2 rightStick;
		public float RightStickSensitivity = 0.5f;
		private bool allowMouseAim;
		private Vector3 lastMousePos;
		/// <summary>
		/// Orbit state around the player, captured in OnEnable by SetSphericalPosition and changed
		/// only by orbit input; free movement does not update it, so the next orbit step places the
		/// camera from these stored values.
		/// </summary>
		private Transform rotationTarget;
		private float distanceToTarget;
		private float polar;
		private float elevation;
		private Vector3 planarOffset;

		public float ToolSliderSensitivity;

		/// <summary>
		/// True in camera mode; false in edit mode, where the right stick drives the cursor and the
		/// bumpers and D-pad move through filters and tools.
		/// </summary>
		private bool isDefaultMode = true;

		[Header("FoV Settings")]
		private float originalFoV;

		private float currentFoV;
		public float MinFieldOfView, MaxFieldOfView;

		[Header("Movement Settings")]
		public float PlanarSpeed;

		public float RotationSpeedX, RotationSpeedY, MinElevation, MaxElevation = 180f;
		public float TiltSpeed = 2f;

		[Header("Zoom Settings")]
		public float MinZoom = 2f, MaxZoom = 120f, ZoomSpeed = 1f;

		public Vector2 LeftStick
		{
			get { return leftStick; }
			// Holding the right stick click turns the left stick into orbit control around the
			// player; holding both clicks moves neither way, since that chord toggles the GUI.
			set
			{
				leftStick = value;

				if (!rightStickPressed)
				{
					updateWorldPosition(leftStick);
				}
				else if (!leftStickPressed)
				{
					updateOrbitPosition(leftStick);
				}
			}
		}

		public Vector2 RightStick
		{
			get { return rightStick; }
			// The same stick value rotates the camera in camera mode, but in edit mode it is
			// scaled by RightStickSensitivity and moves the cursor.
			set
			{
				rightStick = value;

				if (isDefaultMode)
				{
					updateLook(rightStick);
				}
				else
				{
					updateCursor(rightStick * RightStickSensitivity);
				}
			}
		}

		public Vector3 PlanarOffset
		{
			get { return new Vector3(planarOffset.x, planarOffset.y, 0); }
			set { planarOffset = value; }
		}

		/// <summary>
		/// One normalized value per tool in 0..1, each starting at 0.5 and kept across mode
		/// switches.
		/// </summary>
		private float[] toolValues;

		private Camera cam;
		private DepthOfField dof;

		private bool controlsRegistered;

		private int originalQualityLevel;

		public void ButtonBack()
		{
			GameView.Instance.SetGameState(GameModel.State.PAUSE);
		}

		/// <summary>
		/// Clearing controlsRegistered makes Update stop polling the sticks, so the camera holds
		/// still while controls are off.
		/// </summary>
		private void unregisterControls()
		{
			if (player != null)
			{
				player.RemoveInputEventDelegate(OnTakeScreenshot, UpdateLoopType.Update, RewiredConsts.Action.UISubmit);

				player.RemoveInputEventDelegate(OnZoomIn, UpdateLoopType.Update, RewiredConsts.Action.NextPage);
				player.RemoveInputEventDelegate(OnZoomOut, UpdateLoopType.Update, RewiredConsts.Action.PreviousPage);

				player.RemoveInputEventDelegate(OnLeftBumper, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
				player.RemoveInputEventDelegate(OnRightBumper, UpdateLoopType.Update, RewiredConsts.Action.NextTab);

				player.RemoveInputEventDelegate(OnDPadDown, UpdateLoopType.Update, RewiredConsts.Action.DPadDown);
				player.RemoveInputEventDelegate(OnDPadUp, UpdateLoopType.Update, RewiredConsts.Action.DPadUp);
				player.RemoveInputEventDelegate(OnDPadRight, UpdateLoopType.Update, RewiredConsts.Action.DPadRight);
				player.RemoveInputEventDelegate(OnDPadLeft, UpdateLoopType.Update, RewiredConsts.Action.DPadLeft);

				player.RemoveInputEventDelegate(OnModeChange, UpdateLoopType.Update, RewiredConsts.Action.LeftStick);
				player.RemoveInputEventDelegate(OnRightStickPressed, UpdateLoopType.Update, RewiredConsts.Action.RightStick);
				player.RemoveInputEventDelegate(OnLeftStickPressed, UpdateLoopType.Update, RewiredConsts.Action.LeftStick);

				player.RemoveInputEventDelegate(OnFastMove, UpdateLoopType.Update, RewiredConsts.Action.Reset);

				controlsRegistered = false;
			}
		}

		/// <summary>
		/// Called from OnEnable and again from onScreenshotDone; setting controlsRegistered lets
		/// Update resume polling.
		/// </summary>
		private void registerControls()
		{
			player = ReInput.players.GetPlayer(PlayerID);

			player.AddInputEventDelegate(OnTakeScreenshot, UpdateLoopType.Update, RewiredConsts.Action.UISubmit);

			player.AddInputEventDelegate(OnZoomIn, UpdateLoopType.Update, RewiredConsts.Action.NextPage);
			player.AddInputEventDelegate(OnZoomOut, UpdateLoopType.Update, RewiredConsts.Action.PreviousPage);

			player.AddInputEventDelegate(OnLeftBumper, UpdateLoopType.Update, RewiredConsts.Action.PreviousTab);
			player.AddInputEventDelegate(OnRightBumper, UpdateLoopType.Update, RewiredConsts.Action.NextTab);

			player.AddInputEventDelegate(OnDPadDown, UpdateLoopType.Update, RewiredConsts.Action.DPadDown);
			player.AddInputEventDelegate(OnDPadUp, UpdateLoopType.Update, RewiredConsts.Action.DPadUp);
			player.AddInputEventDelegate(OnDPadRight, UpdateLoopType.Update, RewiredConsts.Action.DPadRight);
			player.AddInputEventDelegate(OnDPadLeft, UpdateLoopType.Update, RewiredConsts.Action.DPadLeft);

			// The LeftStick action has two handlers: its press toggles mode in OnModeChange, and
			// its held state feeds the GUI chord and the orbit check.
			player.AddInputEventDelegate(OnModeChange, UpdateLoopType.Update, RewiredConsts.Action.LeftStick);
			player.AddInputEventDelegate(OnRightStickPressed, UpdateLoopType.Update, RewiredConsts.Action.RightStick);
			player.AddInputEventDelegate(OnLeftStickPressed, UpdateLoopType.Update, RewiredConsts.Action.LeftStick);

			player.AddInputEventDelegate(OnFastMove, UpdateLoopType.Update, RewiredConsts.Action.Reset);

			controlsRegistered = true;
		}

		private void OnToggleGUI(InputActionEventData data)
		{
		}

		private void toggleGUI()
		{
			if (guiVisible)
			{
				hideGUI();
			}
			else
			{
				showGUI();
			}
		}

		private bool guiVisible = true;

		private void showGUI()
		{
			guiVisible = true;
			myCanvas.enabled = true;
		}

		private void hideGUI()
		{
			guiVisible = false;
			myCanvas.enabled = false;
		}

		/// <summary>
		/// The tool and filter counts come from the scroll views' content children, so the list
		/// lengths follow the UI hierarchy.
		/// </summary>
		private void Awake()
		{
			cam = Camera.main;
			dof = cam.GetComponent<DepthOfField>();
			myCanvas = transform.parent.GetComponent<Canvas>();
			iniTools();
			iniFilter();

			ScreenshotSuperSize = 1;
		}

		private void TakeScreenshot(bool raw)
		{
			StartCoroutine(takeScreenshotRoutine(raw));
		}

		/// <summary>
		/// The raw flag is passed in, but the capture call below uses only ScreenshotSuperSize.
		/// </summary>
		private IEnumerator takeScreenshotRoutine(bool raw)
		{
			if (Announcer.Instance.FlashVisible || Announcer.Instance.ModalVisible)
			{
				Announcer.Instance.HideImmediately();
			}

			// Controls are removed here and restored only in onScreenshotDone, so input stays off
			// until the helper raises OnScreenshotDone.
			myCanvas.enabled = false;
			unregisterControls();

			originalQualityLevel = QualitySettings.GetQualityLevel();

			// Two end-of-frame waits let frames render with the canvas and announcer hidden before
			// the capture.
			yield return new WaitForEndOfFrame();
			yield return new WaitForEndOfFrame();

			Evdarel.Screenshot.ScreenshotHelper.TakeScreenshot(ScreenshotSuperSize);
			AnnouncerDetails ad = new AnnouncerDetails();
			ad.announcement = (GameView.Instance.LanguageManager.Get("PHOTOMODE_SCREENSHOT_TAKEN"));
			ad.time = 3;
			ad.isRaw = true;
			Announcer.Instance.ShowFlash(ad);
		}

		private void iniFilter()
		{
			totalFilter = FiltersScrollView.content.childCount;
		}

		private void iniTools()
		{
			totalTools = ToolsScrollView.content.childCount;
			// One slot per tool, each starting mid-range at 0.5.
			toolValues = new float[totalTools];
			for (int i = 0; i < totalTools; i++)
			{
				toolValues[i] = 0.5f;
			}
		}

		/// <summary>
		/// The camera is fetched again here because OnDisable and the handlers rely on cam and dof.
		/// </summary>
		private void OnEnable()
		{
			showGUI();

			cam = Camera.main;
			dof = cam.GetComponent<DepthOfField>();
			// Stored so OnDisable can undo any zoom.
			originalFoV = cam.fieldOfView;
			rotationTarget = GameView.Instance.LevelView.PlayerTransform;
			// Needs rotationTarget set on the line above, because it measures the camera's
			// distance, polar angle and elevation from the player.
			SetSphericalPosition();

			ImposterManager.instance.active = false;

			registerControls();

			Evdarel.Screenshot.ScreenshotHelper.OnScreenshotDone += onScreenshotDone;
		}

		/// <summary>
		/// Reverses OnEnable: it unsubscribes from the helper, removes input and turns the imposter
		/// manager back on, then resets the zoom and depth of field.
		/// </summary>
		private void OnDisable()
		{
			Evdarel.Screenshot.ScreenshotHelper.OnScreenshotDone -= onScreenshotDone;
			unregisterControls();

			ImposterManager.instance.active = true;

			if (CinemachineCamera != null)
			{
				CinemachineCamera.enabled = true;
			}
			cam.fieldOfView = originalFoV;
			dof.enabled = false;
		}

		private void OnFastMove(InputActionEventData data)
		{
			bool move = data.GetButton();
			currentMoveSpeed = move ? fastMoveSpeed : defaultMoveSpeed;
		}

		private void onScreenshotDone()
		{
			if (myCanvas != null) myCanvas.enabled = true;

			registerControls();
		}

		/// <summary>
		/// Held states of the two stick clicks; guiToggled latches so that one chord toggles the
		/// GUI once until both clicks are released.
		/// </summary>
		private bool rightStickPressed = false;
		private bool leftStickPressed = false;
		private bool guiToggled = false;

		private void OnRightStickPressed(InputActionEventData data)
		{
			rightStickPressed = data.GetButton();
			// Example: left held, right pressed gives toggle and latch; releasing only the right
			// stick keeps the latch; releasing both clears it.
			if (rightStickPressed && leftStickPressed && !guiToggled)
			{
				guiToggled = true;
				toggleGUI();
			}

			if (!rightStickPressed && !leftStickPressed)
			{
				guiToggled = false;
			}
		}

		private void OnLeftStickPressed(InputActionEventData data)
		{
			leftStickPressed = data.GetButton();
		}

		private void OnTakeScreenshot(InputActionEventData data)
		{
			// Fires only on the frame the button goes down, so holding it takes one screenshot.
			bool take = data.GetButtonDown();
			if (take)
			{
				TakeScreenshot(false);
			}
		}

		private void OnTakeRawScreenshot(InputActionEventData data)
		{
			bool take = data.GetButtonDown();
			if (take)
			{
				TakeScreenshot(true);
			}
		}

		private void OnZoomIn(InputActionEventData data)
		{
			// Only positive axis values count, and the value is added to the field of view.
			float zoomIn = data.GetAxis();
			if (zoomIn > 0.0f)
			{
				updateFoV(zoomIn);
			}
		}

		private void OnZoomOut(InputActionEventData data)
		{
			float zoomOut = data.GetAxis();
			if (zoomOut > 0.0f)
			{
				updateFoV(-zoomOut);
			}
		}

		private void OnLeftBumper(InputActionEventData data)
		{
			// In camera mode this rolls by TiltSpeed degrees every frame the button is held; in
			// edit mode each press steps the filter index.
			if (isDefaultMode)
			{
				bool tilt = data.GetButton();
				if (tilt)
				{
					updateCameraTilt(TiltSpeed);
				}
			}
			else
			{
				bool previous = data.GetButtonDown();
				if (previous)
				{
					NextFilter();
				}
			}
		}

		private void OnRightBumper(InputActionEventData data)
		{
			if (isDefaultMode)
			{
				bool tilt = data.GetButton();
				if (tilt)
				{
					updateCameraTilt(-TiltSpeed);
				}
			}
			else
			{
				bool next = data.GetButtonDown();
				if (next)
				{
					PreviousFilter();
				}
			}
		}

		private void OnDPadDown(InputActionEventData data)
		{
			// In edit mode a press steps to the next tool; in camera mode, while held, the camera
			// moves down along its own up axis every frame.
			if (!isDefaultMode)
			{
				bool nextTool = data.GetButtonDown();
				if (nextTool)
				{
					NextTool();
				}
			}
			else
			{
				bool down = data.GetButton();
				if (down)
				{
					cameraOffset(new Vector2(0, -1));
				}
			}
		}

		private void OnDPadUp(InputActionEventData data)
		{
			if (!isDefaultMode)
			{
				bool prevTool = data.GetButtonDown();
				if (prevTool)
				{
					PreviousTool();
				}
			}
			else
			{
				bool up = data.GetButton();
				if (up)
				{
					cameraOffset(new Vector2(0, 1));
				}
			}
		}

		private void OnDPadRight(InputActionEventData data)
		{
			bool right = data.GetButton();
			if (right)
			{
				if (isDefaultMode)
				{
					cameraOffset(new Vector2(1, 0));
				}
				else
				{
					// Slider change scales with frame time, so at ToolSliderSensitivity 0.5 a full
					// sweep from 0 to 1 takes 2 seconds whatever the frame rate.
					float newValue = ToolSliderSensitivity * Time.deltaTime;
					toolValues[currentTool] = Mathf.Clamp(toolValues[currentTool] + newValue, 0.0f, 1.0f);
					updateToolSlider();
				}
			}
		}

		private void OnDPadLeft(InputActionEventData data)
		{
			bool left = data.GetButton();
			if (left)
			{
				if (isDefaultMode)
				{
					cameraOffset(new Vector2(-1, 0));
				}
				else
				{
					float newValue = ToolSliderSensitivity * Time.deltaTime;
					toolValues[currentTool] = Mathf.Clamp(toolValues[currentTool] - newValue, 0.0f, 1.0f);
					updateToolSlider();
				}
			}
		}

		private void OnModeChange(InputActionEventData data)
		{
			bool toggleMode = data.GetButtonDown();
			if (toggleMode)
			{
				// Skipped while the right stick click is held; pressing the left stick first still
				// switches mode before the chord forms.
				if (!rightStickPressed)
				{
					ToggleMode();
				}
			}
		}

		/// <summary>
		/// Entering edit mode turns depth of field on and then applies the current tool again,
		/// which turns it off if the depth tool's value is 1.
		/// </summary>
		private void ToggleMode()
		{
			isDefaultMode = !isDefaultMode;

			DefaultPanel.gameObject.SetActive(isDefaultMode);
			EditPanel.gameObject.SetActive(!isDefaultMode);

			if (isDefaultMode)
			{
				dof.enabled = false;
			}
			else
			{
				dof.enabled = true;
				updateToolSlider();
			}
		}

		private void NextTool()
		{
			if (isDefaultMode) { return; }
			currentTool++;
			// Wraps at the end: with 4 tools, index 3 goes to 0.
			if (currentTool >= totalTools)
			{
				currentTool = 0;
			}
			updateToolsScrollView();
		}

		private void PreviousTool()
		{
			if (isDefaultMode) { return; }
			currentTool--;
			if (currentTool < 0)
			{
				currentTool = totalTools - 1;
			}
			updateToolsScrollView();
		}

		private void NextFilter()
		{
			if (isDefaultMode) { return; }
			// Called by the left bumper; it decrements, wrapping from 0 to the last filter, and
			// changes only the scroll position.
			currentFilter--;
			if (currentFilter < 0)
			{
				currentFilter = totalFilter - 1;
			}
			updateFilterScrollView();
		}

		private void PreviousFilter()
		{
			if (isDefaultMode) { return; }
			currentFilter++;
			if (currentFilter >= totalFilter)
			{
				currentFilter = 0;
			}
			updateFilterScrollView();
		}

		private void cameraOffset(Vector2 offset)
		{
			updateGlobalWorldPosition(offset);
		}

		private void updateDoFSize(float newSize)
		{
			// A size of zero or below turns the effect off; otherwise the focal size is twice the
			// input, so 0.5 gives 1.0.
			if (newSize > 0)
			{
				dof.enabled = true;
			}
			else
			{
				dof.enabled = false;
			}

			dof.focalSize = newSize * 2f;
		}

		private void updateDoFFocus(float distance)
		{
			dof.focalLength = distance;
		}

		private void updateToolsScrollView()
		{
			// Maps index 0 to the top of the scrollbar: with 5 tools, index 0 gives 1, index 2
			// gives 0.5 and index 4 gives 0; with one tool InverseLerp returns 0, giving 1.
			ToolsScrollView.verticalScrollbar.value = 1 - Mathf.InverseLerp(0, totalTools - 1, (float)currentTool);
			updateToolSlider();
		}

		private void updateFilterScrollView()
		{
			FiltersScrollView.verticalScrollbar.value = 1 - Mathf.InverseLerp(0, totalFilter - 1, (float)currentFilter);
		}

		private void updateToolSlider()
		{
			ToolSliderImage.fillAmount = toolValues[currentTool];
			// The tool is identified by the name of its child GameObject, so renaming an entry
			// changes which effect it drives.
			updateTool(ToolsScrollView.content.GetChild(currentTool).gameObject.name);
		}

		private void updateTool(string currentToolName)
		{
			// Only the depth-of-field entry has an effect; other names pass through with no
			// change.
			switch (currentToolName)
			{
				case "Loc_DepthOfField":
					{
						// Inverted: slider 1 gives size 0 and turns the effect off, and slider 0
						// gives the largest focal size, 2.
						updateDoFSize(1f - toolValues[currentTool]);
						break;
					}
			}
		}

		/// <summary>
		/// Moves along the camera's right and up axes by a fixed step per call, not scaled by time.
		/// A step that would put the camera below the player's height is rejected outright rather
		/// than clamped.
		/// </summary>
		private void updateGlobalWorldPosition(Vector2 dir)
		{
			Vector3 dirWorld = dir.x * cam.transform.right + dir.y * cam.transform.up;
			dirWorld = dirWorld * currentMoveSpeed;
			Vector3 newPos = cam.transform.position + dirWorld;

			if (newPos.y >= GameView.Instance.LevelView.PlayerTransform.position.y)
			{
				cam.transform.position += dirWorld;
			}
		}

		private void updateWorldPosition(Vector2 dir)
		{
			// The right component is flattened to the horizontal plane, but forward keeps its
			// vertical part. Pushing forward while pitched down therefore lowers the camera until
			// the floor check at the player's height stops it.
			Vector3 dirWorld = cam.transform.right * dir.x;
			dirWorld.y = 0.0f;
			dirWorld += cam.transform.forward * dir.y;
			dirWorld = dirWorld * currentMoveSpeed;
			Vector3 newPos = cam.transform.position + dirWorld;

			if (newPos.y >= GameView.Instance.LevelView.PlayerTransform.position.y)
			{
				cam.transform.position += dirWorld;
			}
		}

		private void updateLook(Vector2 dir)
		{
			// Yaw turns about world up, so sideways look does not depend on pitch; pitch then
			// turns about the camera's own right axis.
			cam.transform.RotateAround(cam.transform.position, Vector3.up, dir.x * RotationSpeedX);
			cam.transform.RotateAround(cam.transform.position, cam.transform.right, dir.y * -RotationSpeedY);
		}

		private void updateOrbitPosition(Vector2 dir)
		{
			// RotationSpeedX and RotationSpeedY act as degrees per frame at full deflection,
			// converted to radians for the spherical update.
			float newPolarDir = dir.x * Mathf.Deg2Rad * RotationSpeedX;
			float newElevationDir = dir.y * Mathf.Deg2Rad * RotationSpeedY;

			updateSphericalToWorldPosition(newPolarDir, newElevationDir);
		}

		private void updateCursor(Vector2 dir)
		{
			// A controller moves the cursor by steps; otherwise the cursor jumps to the mouse,
			// converted to canvas units by dividing by the canvas scale factor.
			if (ReWiredMouseHider.UsingController)
			{
				Vector2 newPos = CircleCursor.anchoredPosition + dir;
				// Bounds are the screen size in canvas units, and a step that would leave them is
				// dropped, not clamped.
				if (newPos.x > 0 && newPos.x < Screen.width / myCanvas.scaleFactor &&
						newPos.y > 0 && newPos.y < Screen.height / myCanvas.scaleFactor)
				{
					CircleCursor.anchoredPosition = newPos;
				}
			}
			else
			{
				CircleCursor.anchoredPosition = Input.mousePosition / myCanvas.scaleFactor;
			}

			if (ToolsScrollView.content.GetChild(currentTool).name == "Loc_DepthOfField")
			{
				// The cursor's transform position serves as the screen point. The ray reaches 1000
				// units, and a miss leaves the collider null, so the focal length stays as it was.
				Ray ray = cam.ScreenPointToRay(CircleCursor.transform.position);
				RaycastHit hit;
				Physics.Raycast(ray.origin, ray.direction, out hit, 1000f);
				if (hit.collider != null)
				{
					updateDoFFocus(Vector3.Distance(cam.transform.position, hit.point));
				}
			}
		}

		/// <summary>
		/// Steps that would leave the range are ignored entirely. With FoV 59.5, a maximum of 60
		/// and a diff of 1, the sum is 60.5 and the FoV stays at 59.5.
		/// </summary>
		private void updateFoV(float diff)
		{
			currentFoV = cam.fieldOfView;
			if (currentFoV + diff >= MinFieldOfView && currentFoV + diff <= MaxFieldOfView)
			{
				currentFoV = currentFoV + diff;
				cam.fieldOfView = currentFoV;
			}
		}

		private void updateCameraTilt(float x)
		{
			// Adds to the Euler z angle, rolling the camera about its view direction.
			Vector3 eulerRotation = cam.transform.rotation.eulerAngles;
			eulerRotation.z = eulerRotation.z + x;
			cam.transform.rotation = Quaternion.Euler(eulerRotation);
		}

		private void SetSphericalPosition()
		{
			Vector3 sphericalOffset = Camera.main.transform.position - rotationTarget.position;

			VectorHelper.CartesianToSpherical(sphericalOffset, out distanceToTarget, out polar, out elevation);
		}

		/// <summary>
		/// Polar accumulates without bounds, while elevation is clamped to the Min/MaxElevation
		/// degrees converted to radians. Example: with MaxElevation 80 (1.396 rad), elevation 1.35
		/// plus 0.1 goes over and is set to 1.396. The distance stays at the value captured in
		/// OnEnable.
		/// </summary>
		private void updateSphericalToWorldPosition(float polarDir, float elevationDir)
		{
			polar += polarDir;
			if (elevation + elevationDir > MaxElevation * Mathf.Deg2Rad)
			{
				elevation = MaxElevation * Mathf.Deg2Rad;
			}
			else if (elevation + elevationDir < MinElevation * Mathf.Deg2Rad)
			{
				elevation = MinElevation * Mathf.Deg2Rad;
			}
			else
			{
				elevation = elevation + elevationDir;
			}

			Vector3 offset;
			VectorHelper.SphericalToCartesian(distanceToTarget, polar, elevation, out offset);
			cam.transform.position = rotationTarget.transform.position + offset;
			cam.transform.LookAt(rotationTarget.position);
		}

		private void Update()
		{
			// Nothing is polled while controls are unregistered, which covers the time a
			// screenshot is in progress.
			if (player == null || !controlsRegistered) { return; }

			LeftStick = player.GetAxis2D(RewiredConsts.Action.MoveHorizontal, RewiredConsts.Action.MoveVertical);
			if (ReWiredMouseHider.UsingController)
			{
				// The right stick reads the aim axes on a controller and the mouse-look axes
				// otherwise.
				RightStick = player.GetAxis2D(RewiredConsts.Action.AimHorizontal, RewiredConsts.Action.AimVertical);
			}
			else
			{
				RightStick = player.GetAxis2D(RewiredConsts.Action.MouseLookX, RewiredConsts.Action.MouseLookY);
			}
		}
	}
}
