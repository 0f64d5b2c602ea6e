/*
 * Shows a canvas section when the state it is given equals the game's current state and hides it
 * otherwise, toggling a camera background along with it. The background comes from the parent
 * UICanvas through SetVirtualCameraTargets. That method also aims every Cinemachine virtual camera
 * inside the background at scene objects found by name. Until a background is set, Activate and
 * Deactivate leave backgrounds alone.
 */
using Cinemachine;
using UnityEngine;


namespace Evdarel
{
    public class UISubCanvas : MonoListener
    {


        /// <summary>
        /// Scene object names looked up with GameObject.Find; an empty string leaves that target
        /// unchanged on the cameras.
        /// </summary>
        public string ComposerGameObjectString;
        public string TransposerGameObjectString;


        private GameObject background;

        public GameObject Background { get => background; }

        public void SetBackground(GameObject bg)
        {
            background = bg;
        }
        public GameObject MainCamera { get => GameView.Instance.MainCamera; }


        public void SetVirtualCameraTargets()
        {
            SetBackground(GetComponentInParent<UICanvas>().CameraBackground);

            // Passing true includes inactive children, so cameras in a currently hidden background
            // still get their targets.
            CinemachineVirtualCamera[] cmvcs = background.GetComponentsInChildren<CinemachineVirtualCamera>(true);
            if (cmvcs.Length > 0)
            {
                if (ComposerGameObjectString != string.Empty)
                {
                    GameObject composerGO = GameObject.Find(ComposerGameObjectString);
                    foreach (var item in cmvcs) { item.CameraComposerTarget = composerGO.transform;  }
                }

                if (TransposerGameObjectString != string.Empty)
                {
                    GameObject transposerGO = GameObject.Find(TransposerGameObjectString);
                    foreach (var item in cmvcs) { item.CameraTransposerTarget = transposerGO.transform; }
                }

            }
        }


        public void SetState(GameModel.State newState)
        {
            GameView.Instance.SetGameState(newState);
        }

        #region gameStateChange Handling

        /// <summary>
        /// Compares against GameView's current state rather than a stored per-canvas state. It
        /// activates only when newState equals CurrentState, and otherwise hides the canvas if it
        /// is visible.
        /// </summary>
        public virtual void onGameStateChanged(GameModel.State newState)
        {

            if (newState == GameView.Instance.CurrentState)
            {
                Activate();

            }
            else if (newState != GameView.Instance.CurrentState && gameObject.activeSelf)
                Deactivate();
        }

        public void Activate()
        {

            gameObject.SetActive(true);
            MainCamera.SetActive(true);
            if (background != null)
                ActivateBackground();

        }

        public void Deactivate()
        {

            gameObject.SetActive(false);
            if (background != null)
                DeactivateBackground();
        }


        private void ActivateBackground()
        {
            // Coming from LEVEL_RISE or STORY_SCREEN, the background is left untouched and the
            // main camera stays on from Activate.
            if(GameView.Instance.LastState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.LastState == GameModel.State.STORY_SCREEN)
            {
                return;
            }
            Camera isActiveCamera = background.GetComponentInChildren<Camera>();
            background.SetActive(true);
            if (isActiveCamera != null)
                MainCamera.SetActive(false);
            


        }

        private void DeactivateBackground()
        {
            // Same exception on the way out, so after those states the background keeps whatever
            // visibility it had.
            if (GameView.Instance.LastState == GameModel.State.LEVEL_RISE ||
                GameView.Instance.LastState == GameModel.State.STORY_SCREEN)
            {
                return;
            }
            background.SetActive(false);
        }
        #endregion
    }


}
