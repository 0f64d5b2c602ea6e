/*
 * Draws screen-space arrows at the screen edge for radar targets outside the view. It turns itself
 * on in the LEVEL state and off when rising, diving or crashing home. Enabling subscribes to the
 * radar and to the player's off-screen event and starts the radar, and disabling undoes all of it.
 * Each late update places one pooled Indicator per off-screen target.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class RadarReciever : MonoListener
    {
        public IndicatorPool indicatorPool;
        List<Transform> targets = new List<Transform>();

        Transform playerTransform;
        Vector3 screenCenter;
        Vector3 screenBounds;
        bool playerIsOffScreen;
        Camera _mainCamera;

        public Color NearColor;
        public Color FarColor;
        public float FadeStartDistanceToEdge = 80f;

        public void Awake()
        {
            indicatorPool = gameObject.GetComponent<IndicatorPool>();
            RegisterGameState();
            // Starts inactive until a LEVEL state change enables it.
            gameObject.SetActive(false);
        }

        public void OnEnable()
        {
            screenCenter = new Vector3(Screen.width, Screen.height, 0) / 2;
            // Indicators sit on a rectangle at 90% of the half screen size; at 1920×1080 the
            // center is (960, 540) and the bounds are (864, 486).
            screenBounds = screenCenter * 0.9f;

            LevelView myLevelView =  GameView.Instance.LevelView;

            // The player is only cached when the receiver is enabled in LEVEL with a player
            // present, and GetColorByDistance needs it.
            if(GameView.Instance.CurrentState == GameModel.State.LEVEL && GameView.Instance.LevelView.PlayerTransform != null)
            {
                playerTransform = GameView.Instance.LevelView.PlayerTransform;
            }

            // Subscribes before EnableRadar, because EnableRadar's immediate rebuild raises the
            // event.
            Radar.Instance.RadarRecalcEvent += OnRadarRecalculated;
            Radar.Instance.EnableRadar();
            PlayerCameraComponent.OnPlayerOutOfScreen += OnPlayerOutOfScreen;
            _mainCamera = Camera.main;

            RegisterLateUpdate();
        }

        public void OnDisable()
        {
            UnregisterLateUpdate();

            PlayerCameraComponent.OnPlayerOutOfScreen -= OnPlayerOutOfScreen;
            Radar.Instance.DisableRadar();
            Radar.Instance.RadarRecalcEvent -= OnRadarRecalculated;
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
                case GameModel.State.LEVEL_RISE:
                    {
                        gameObject.SetActive(false);
                        break;
                    }
                case GameModel.State.DIVE:
                case GameModel.State.CRASH_HOME:
                    {
                        gameObject.SetActive(false);
                        break;
                    }
            }
        }

        void OnPlayerOutOfScreen(object sender, EventArgs<bool> e)
        {
            // The event value is inverted: false marks the player as off screen.
            playerIsOffScreen = !e.Value;
        }

        void OnRadarRecalculated(object sender, EventArgs e)
        {
            targets = Radar.Instance.GetTargets();

            if (playerIsOffScreen)
            {
                // Appends to the radar's own list, and the next rebuild clears it.
                targets.Add(playerTransform);
            }
        }

        public override void OnLateUpdate()
        {
            indicatorPool.Reset();

            int count = targets.Count;
            // Iterates backwards so RemoveAt on destroyed targets skips no entries.
            for (int i = count - 1; i >= 0; i--)
            {
                Transform targetTransform = targets[i];
                if (targetTransform == null)
                {
                    targets.RemoveAt(i);
                    continue;
                }

                Vector3 screenPos = _mainCamera.WorldToScreenPoint(targetTransform.position);

                // Targets behind the camera get no marker, and targets on screen are skipped next.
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

                // The angle is measured from screen up toward +x. The marker is first put on the
                // top or bottom edge and moved to a side edge if x exceeds bounds.x. Example at
                // 1920×1080: an offset of (2000, 500) gives cotan 0.25 and x = 486/0.25 = 1944 >
                // 864, so the point becomes (864, 216), or (1824, 756) on screen.
                float angle = Mathf.Atan2(screenPos.x, screenPos.y);
                float sin = Mathf.Sin(angle);
                float cos = Mathf.Cos(angle);
                float cotan = cos / sin;

                float signY = Mathf.Sign(cos);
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
                indicator.transform.position = screenPos;
                // Turning by -angle makes an up-pointing sprite face the target, about 76°
                // clockwise in the example above.
                indicator.transform.localEulerAngles = new Vector3(0, 0, -angle * Mathf.Rad2Deg); // Radians to Degrees

                if (indicator.gameObject.GetComponentInChildren<Image>())
                {
                    indicator.gameObject.GetComponentInChildren<Image>().color
                        = GetColorByDistance(targetTransform);
                }
            }

            // Hides pooled markers not handed out this frame.
            indicatorPool.Clean();
        }

        Color GetColorByDistance(Transform t)
        {
            float maxDistance = Radar.Instance.EnemyRadius;
            float minDistance = 76.321686f;
            float distance = Vector3.Distance(t.position, playerTransform.position);
            // The ratio is 0 at EnemyRadius or farther and 1 at 76.321686 or nearer. For example,
            // a radius of 250 and a distance of 163.16 give 0.5, halfway from FarColor to
            // NearColor.
            float ratio = Mathf.InverseLerp(maxDistance, minDistance, distance);

            Color newColor = Color.Lerp(FarColor, NearColor, ratio);
            return newColor;
        }
    }
}
