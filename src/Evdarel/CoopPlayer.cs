/*
 * Holds one player's identity, Rewired controller, colours and the input delegates that their
 * occupied station subscribes to. The Rewired callbacks below turn raw InputActionEventData into
 * those delegates: buttons send true on press and false on release, and the two stick axes are
 * merged into one Vector2 with a small deadzone. It also tracks the occupied and pointed-at
 * stations and keeps a per-player overlay label showing the current station's localized name.
 * Leave tears this state down and tells the registrar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

namespace Evdarel {
  public class CoopPlayer {

    public int PlayerID;
    
    public bool HasJoined;

    public Player Controller;

    public Color PlayerColor;
    public Color PlayerSubColor;

    /// <summary>
    /// These stay null until a station subscribes, and every invocation below checks for null
    /// first.
    /// </summary>
    public Action<bool> OnInterAction;
    public Action<bool> OnSubmitAction;
    public Action<bool> OnSubmitPressingAction;
    public Action<bool> OnCancelAction;
    public Action<Vector2> OnStick;

    /// <summary>
    /// Rewired reports each axis separately, so the latest value of each is kept to build the
    /// combined vector.
    /// </summary>
    private float stickX;
    private float stickY;

    /// <summary>
    /// Records whether the last report of each axis was outside the deadzone, so only one zero
    /// vector is sent when the stick is released.
    /// </summary>
    private float lastStickX;
    private float lastStickY;

    public EmptyStation MyEmptyStation { get; private set; }
    public BaseStation CurrentPointer { get; private set; }
    public bool IsAtStation { get; private set; }
    public bool InputRegistered { get; private set; }

    private BaseStation currentStation;

    private RectTransform overlayGUI;
    private Text overlayText;
    private int originalOverlayTextFontSize;

    private ZeppelinPlayerRegistrar myRegistrar;

    public void SetRegistrar(ZeppelinPlayerRegistrar zpr) {
      myRegistrar = zpr;
    }

    public void PlayerInputRegistered() {
      InputRegistered = true;
    }

    public void PlayerInputUnregistered() {
      InputRegistered = false;
    }

    /// <summary>
    /// Order matters: rings and pointers are cleared first, including the station an EmptyStation
    /// is aiming at, and only then is UnregisterPlayer called. SetRegistrar must have been called,
    /// and NotAtStation needs MyEmptyStation whenever an overlay is assigned.
    /// </summary>
    public void Leave() {
      if (currentStation != null) {
        currentStation.Unpoint(this);
        if (currentStation is EmptyStation) {
          EmptyStation es = (EmptyStation)currentStation;
          if (es.SelectedStation != null) {
            es.SelectedStation.Unpoint(this);
          }
        }
        currentStation.UnregisterPlayer();
      }

      myRegistrar.Leave();

      HasJoined = false;

      NotAtStation();
    }

    public void AtStation(BaseStation station) {
      if (overlayText != null) {
        overlayText.text = GameView.Instance.LanguageManager.Get(station.StationName);
        // Restores the font size recorded in AssignOverlayGUI.
        overlayText.fontSize = originalOverlayTextFontSize;
      }
      currentStation = station;
      IsAtStation = true;
    }

    public void NotAtStation() {
      if (overlayText != null) {
        overlayText.text = GameView.Instance.LanguageManager.Get(MyEmptyStation.StationName);
      }
      currentStation = null;
      IsAtStation = false;
    }

    public void SetPointer(BaseStation station) {
      CurrentPointer = station;
    }

    public void UnsetPointer() {
      CurrentPointer = null;
    }

    public void AssignEmptyStation(EmptyStation station) {
      MyEmptyStation = station;
      // Tints the home station's arrow and trail, so PlayerColor must be set first.
      MyEmptyStation.SetColor(PlayerColor);
    }

    public void AssignOverlayGUI(RectTransform _overlayGUI) {
      overlayGUI = _overlayGUI;

      // The overlay prefab must keep this child layout: the first child of child 2 is the colour
      // swatch, and child 1 holds the label text.
      overlayGUI.GetChild(2).GetChild(0).GetComponent<Image>().color = PlayerColor;

      overlayText = overlayGUI.GetChild(1).GetComponent<Text>();
      overlayText.text = GameView.Instance.LanguageManager.Get("LOC_STATION_NONE");
      originalOverlayTextFontSize = overlayText.fontSize;

      overlayGUI.gameObject.SetActive(true);
    }

    public void UnassignOverlayGUI(RectTransform _overlayGUI) {
      _overlayGUI.gameObject.SetActive(false);
      overlayGUI = null;
    }

    bool logging = false;
    void bfLog(string logstring) {
      if (!logging) {
        return;
      }
      Debug.Log(logstring);
    }

    public void OnStickX(Rewired.InputActionEventData data) {
      float axis = data.GetAxis();

      // The deadzone is 0.05. An X reading of 0.3 sends (0.3, stickY). A later 0.02 sends (0,
      // stickY) once, because lastStickX was 0.3, and further small readings send nothing.
      if (Mathf.Abs(axis) >= 0.05f) {
        stickX = axis;
        lastStickX = axis;

        if (OnStick != null) {
          OnStick(new Vector2(stickX, stickY));
        }

        bfLog("Player #" + PlayerID + " is using [Stick-X].");
      } else {
        if (Mathf.Abs(lastStickX) > 0.0f) {
          lastStickX = 0.0f;
          if (OnStick != null) {
            OnStick(new Vector2(lastStickX, stickY));
          }
        }
        stickX = 0.0f;
      }
    }

    public void OnStickY(Rewired.InputActionEventData data) {
      float axis = data.GetAxis();
      
      if (Mathf.Abs(axis) >= 0.050f) {
        stickY = axis;
        lastStickY = axis;

        if (OnStick != null) {
          OnStick(new Vector2(stickX, stickY));
        }

        bfLog("Player #" + PlayerID + " is using [Stick-Y].");
      } else {
        if (Mathf.Abs(lastStickY) > 0.0f) {
          lastStickY = 0.0f;
          if (OnStick != null) {
            OnStick(new Vector2(stickX, lastStickY));
          }
        }
        stickY = 0.0f;
      }
    }

    public void OnInteract(Rewired.InputActionEventData data) {
      bool pressed = data.GetButtonDown();
      bool released = data.GetButtonUp();

      // A press sends true and a release sends false, since pressed is false in that branch; calls
      // with neither press nor release send nothing.
      if (pressed) {
        if (OnInterAction != null) {
          OnInterAction(pressed);
        }
        bfLog("Player #" + PlayerID + " is using [Interact]");
      } else if (released) {
        if (OnInterAction != null) {
          OnInterAction(pressed);
        }
      }
    }

    public void OnSubmit(Rewired.InputActionEventData data) {
      bool pressed = data.GetButtonDown();
      bool released = data.GetButtonUp();
      bool pressing = data.GetButton();

      // Sent on every call with the held state, before press or release handling; EmptyStation
      // counts its kick-out time from it.
      if (OnSubmitPressingAction != null) {
        OnSubmitPressingAction(pressing);
      }
      if (pressed) {
        if (OnSubmitAction != null) {
          OnSubmitAction(pressed);
        }
        bfLog("Player #" + PlayerID + " is using [Submit]");
      } else if (released) {
        if (OnSubmitAction != null) {
          OnSubmitAction(pressed);
        }
      }
    }

    public void OnCancel(Rewired.InputActionEventData data) {
      bool pressed = data.GetButtonDown();
      bool released = data.GetButtonUp();

      if (pressed) {
        if (OnCancelAction != null) {
          OnCancelAction(pressed);
        }
        bfLog("Player #" + PlayerID + " is using [Cancel]");
      } else if (released) {
        if (OnCancelAction != null) {
          OnCancelAction(pressed);
        }
      }
    }

    public void OnPauseGame(Rewired.InputActionEventData data) {
      bool pressed = data.GetButtonDown();
      if (pressed) {
        bfLog("Player #" + PlayerID + " is using [PauseGame]");

        // Pausing is ignored on the story screen and while the tutorial waits for a key.
        if (GameView.Instance.CurrentState == GameModel.State.STORY_SCREEN || (GameModeSettings.Instance.LoadTutorial && TutorialController.Instance.WaitingForKey)) {
          return;
        }

        if (GameView.Instance.IsInRun) {
          if (GameView.Instance.CurrentState == GameModel.State.LEVEL || GameView.Instance.CurrentState == GameModel.State.PAUSE) {
            // The 0.2-second window is shared through GameView. Once any player toggles, presses
            // from every player within 0.2 seconds are ignored, so two players pressing together
            // don't pause and unpause at once.
            if (Time.time > GameView.Instance.LastPauseToggled + 0.2f) {
              GameView.Instance.LastPauseToggled = Time.time;
              // From LEVEL the current state is remembered and the game pauses; from PAUSE the
              // remembered state is restored.
              if (GameView.Instance.CurrentState == GameModel.State.LEVEL || GameView.Instance.CurrentState == GameModel.State.ZEPPELIN_LEVEL_RISE) {
                GameView.Instance.StateBeforePause = GameView.Instance.CurrentState;
                GameView.Instance.SetGameState(GameModel.State.PAUSE);
              } else {
                GameView.Instance.SetGameState(GameView.Instance.StateBeforePause);
              }
            }
          }
        }
      }
    }
  }
}
