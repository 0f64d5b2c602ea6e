/*
 * Shows radar targets outside the view as world-space sprite indicators placed just before the
 * camera renders. It is active only in the LEVEL state. Enabling hooks the radar, the player's
 * off-screen event and the parent OnPreRenderBroadcaster; disabling unhooks them and hides every
 * pooled indicator. Late update pre-activates one indicator per target, and the pre-render handler
 * then positions, turns, tints and scales one indicator per off-screen target and hides the rest.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class SpriteRadarReceiver : MonoListener
    {
        public IndicatorPool indicatorPool;
        OnPreRenderBroadcaster _preRenderBroadcaster;
        List<Transform> targets = new List<Transform>();

        Transform playerTransform;
        Vector3 screenCenter;
        Vector3 screenBounds;
        bool playerIsOffScreen;
        Camera _mainCamera;

        [SerializeField]
        private float _boundsPercentage = 0.9f;

        public Color NearColor;
        public Color FarColor;
        public float FadeStartDistanceToEdge = 80f;

        public void Awake()
        {
            indicatorPool = GetComponent<IndicatorPool>();
            // OnEnable and OnDisable subscribe to this broadcaster, so a parent must have one.
            _preRenderBroadcaster = GetComponentInParent<OnPreRenderBroadcaster>();
            RegisterGameState();
            gameObject.SetActive(false);
        }

        public void OnEnable()
        {
            screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;
            // Uses the same edge rectangle as the screen-space receiver, sized by
            // _boundsPercentage (0.9 gives 864×486 half-extents at 1920×1080).
            screenBounds = screenCenter * _boundsPercentage;

            LevelView myLevelView = GameView.Instance.LevelView;
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL && GameView.Instance.LevelView.PlayerTransform != null)
            {
                playerTransform = GameView.Instance.LevelView.PlayerTransform;
            }

            Radar.Instance.RadarRecalcEvent += OnRadarRecalculated;
            Radar.Instance.EnableRadar();
            PlayerCameraComponent.OnPlayerOutOfScreen += OnPlayerOutOfScreen;
            _mainCamera = Camera.main;

            _preRenderBroadcaster.OnCameraPreRender += OnPreRenderEvent;

            RegisterLateUpdate();
        }

        public void OnDisable()
        {
            _preRenderBroadcaster.OnCameraPreRender -= OnPreRenderEvent;

            UnregisterLateUpdate();

            PlayerCameraComponent.OnPlayerOutOfScreen -= OnPlayerOutOfScreen;
            Radar.Instance.DisableRadar();
            Radar.Instance.RadarRecalcEvent -= OnRadarRecalculated;

            // Reset followed by Clean with the cursor at 0 deactivates every pooled indicator.
            indicatorPool.Reset();
            indicatorPool.Clean();

            targets.Clear();
            playerTransform = null;
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            switch (e.Value)
            {
                case GameModel.State.LEVEL:
                    {
                        gameObject.SetActive(true);
                        break;
                    }
                // Any state other than LEVEL turns the receiver off.
                default:
                    {
                        gameObject.SetActive(false);
                        break;
                    }
            }
        }

        void OnPlayerOutOfScreen(object sender, EventArgs<bool> e)
        {
            playerIsOffScreen = !e.Value;
        }

        void OnRadarRecalculated(object sender, EventArgs e)
        {
            targets = Radar.Instance.GetTargets();

            if (playerIsOffScreen)
            {
                targets.Add(playerTransform);
            }
        }

        public override void OnLateUpdate()
        {
            // Activates as many indicators as there are targets, instantiating any that are
            // missing, ahead of the pre-render pass, whose Clean hides the unused ones.
            indicatorPool.PreWarmIndicators(targets.Count);
        }

        public void OnPreRenderEvent()
        {
            indicatorPool.Reset();

            Transform camTransform = _mainCamera.transform;
            // Indicators are turned so their up axis points back toward the camera.
            Vector3 camDirection = -camTransform.forward;

            int count = targets.Count;
            for (int i = count - 1; i >= 0; i--)
            {
                Transform targetTransform = targets[i];
                if (targetTransform == null)
                {
                    targets.RemoveAt(i);
                    continue;
                }

                Vector3 screenPos = _mainCamera.WorldToScreenPoint(targetTransform.position);

                if (screenPos.z < _mainCamera.nearClipPlane)
                {
                    continue;
                }

                if (screenPos.x >= 0 && screenPos.x <= Screen.width && screenPos.y >= 0 && screenPos.y <= Screen.height)
                {
                    continue;
                }

                screenPos -= screenCenter;

                screenPos.z = 0;

                // Keeps the center-relative offset for the rotation after screenPos is replaced by
                // the edge point.
                Vector3 offsetScreenPosition = screenPos;

                float angle = Mathf.Atan2(screenPos.x, screenPos.y);
                float sin = Mathf.Sin(angle);
                float cos = Mathf.Cos(angle);
                float cotan = cos / sin;

                float signY = Mathf.Sign(cos);
                // Uses the same edge projection as the screen-space receiver: the top or bottom
                // edge first, then a side edge when x passes bounds.x.
                screenPos = new Vector3(signY * screenBounds.y / cotan, signY * screenBounds.y, 0);

                if (screenPos.x > screenBounds.x)
                {
                    screenPos = new Vector3(screenBounds.x, screenBounds.x * cotan, 0);
                }
                else if (screenPos.x < -screenBounds.x)
                {
                    screenPos = new Vector3(-screenBounds.x, -screenBounds.x * cotan, 0);
                }

                screenPos += screenCenter;

                var indicator = indicatorPool.GetIndicator(targetTransform.tag);

                //calculate indicator rotation around forward axis of camera:
                screenPos.z = 100f;

                Transform indicatorTransform = indicator.transform;
                // With z set to 100, the edge point is unprojected to world space 100 units in
                // front of the camera.
                Vector3 worldPosition = _mainCamera.ScreenToWorldPoint(screenPos);

                indicatorTransform.position = worldPosition;

                // Forward points along the screen offset in the x–z plane, with the camera's
                // backward axis as the up hint.
                Quaternion rot = Quaternion.LookRotation(new Vector3(offsetScreenPosition.x, 0, offsetScreenPosition.y), camDirection);
                indicatorTransform.SetPositionAndRotation(worldPosition, rot);

                // Tints only the renderer of the kind SetType chose for this tag.
                indicator.SetColor(GetColorByDistance(targetTransform));

                // This is half the frustum width at distance 200. For example, a 60° field of view
                // gives 200·tan 30° ≈ 115.5, and times an aspect of 16/9 that is ≈ 205.3, which is
                // passed to UpdateScale as the width.
                float halfW = 200f * Mathf.Tan(_mainCamera.fieldOfView * 0.5f * Mathf.Deg2Rad);
                indicator.UpdateScale(halfW * _mainCamera.aspect);
            }

            // Hides indicators that OnLateUpdate activated but that no off-screen target used this
            // frame.
            indicatorPool.Clean();
        }

        Color GetColorByDistance(Transform t)
        {
            float maxDistance = Radar.Instance.EnemyRadius;
            float minDistance = 76.321686f;
            float distance = Vector3.Distance(t.position, playerTransform.position);
            // The ratio is 0 at EnemyRadius or beyond and 1 at 76.321686 or closer, linear in
            // between.
            float ratio = Mathf.InverseLerp(maxDistance, minDistance, distance);

            Color newColor = Color.Lerp(FarColor, NearColor, ratio);
            return newColor;
        }
    }
}
