/*
 * Keeps the camera above the mean position of the player targets and pulls it back toward the
 * world centre when that point passes the current level's radius. It also tracks whether each
 * target is on screen and raises static events when that changes. The target list is rebuilt when
 * the player count changes, when a level is built and when the game enters LEVEL. Shake coroutines
 * write position and yaw offsets, and LateUpdate applies them each frame.
 */
using UnityEngine;
using System.Collections;
using Utils;
using System.Collections.Generic;
using CydaNix.Util;
using System;
using Evdarel.AbstractPlayerPrefs;

namespace Evdarel
{
    public class PlayerCameraComponent : MonoListener
    {
        /// <summary>
        /// CalculateLevelBorder resets and sets these two fields on every frame, before LateUpdate
        /// reads them.
        /// </summary>
        private bool canCameraFollow = true;

        public Transform[] multiTargetObject;
        /// <summary>
        /// multiCanMove and multiRadarNeeded run parallel to multiTargetObject, holding the last
        /// reported screen state of the target at the same index; setTarget rebuilds all three
        /// together.
        /// </summary>
        public List<bool> multiCanMove;
        public List<bool> multiRadarNeeded;
        public float verticalDistance;

        private float excess = 0;

        public static EventHandler<EventArgs<Transform>> OnPlayerVisible;
        public static EventHandler<EventArgs<Transform>> OnPlayerInvisible;

        public static EventHandler<EventArgs<bool>> OnPlayerOutOfScreen;

        /// <summary>
        /// Only the first instance to wake is stored; later instances leave Instance unchanged.
        /// </summary>
        public static PlayerCameraComponent Instance;

        public List<ShakeSet> ShakeSets;
        /// <summary>
        /// The shake coroutine writes shakeOffset and shakeOffsetRot, and LateUpdate reads them;
        /// appliedShakeOffsetRot remembers what was last added to the rotation so it can be taken
        /// off again.
        /// </summary>
        Vector3 shakeOffset = Vector3.zero;
        Vector3 shakeOffsetRot = Vector3.zero;
        Vector3 appliedShakeOffsetRot = Vector3.zero;
        bool shakeEnabled = true; 
        Coroutine shakeRoutine;

        public void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            // With an empty target array, LateUpdate does nothing until setTarget fills it.
            multiTargetObject = new Transform[0];
            multiCanMove = new List<bool>();
            multiRadarNeeded = new List<bool>();
            GameModel.OnPlayerCountChanged += SetTarget;
            LevelView.OnLevelBuilt += setTarget;
        }

        public override void OnDestroy()
        {
            GameModel.OnPlayerCountChanged -= SetTarget;
            LevelView.OnLevelBuilt -= setTarget;
            base.OnDestroy();
        }

        private void OnEnable()
        {
            GameModel.AddOnBeforeGameStateChange(OnGameStateChanged);
            // Read each time the component is enabled; any stored value other than "on" turns
            // shaking off.
            shakeEnabled = AbstractPlayerPrefs.SingletonPlayerPrefs.Instance.GetString("camerashake", "on") == "on" ? true : false;
        }

        private void OnDisable()
        {
            GameModel.RemoveOnBeforeGameStateChange(OnGameStateChanged);
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            if (e.Value == GameModel.State.LEVEL)
            {
                setTarget();
            }
        }

        public void SetTarget(object sender, EventArgs<int> count)
        {
            setTarget();
        }

        /// <summary>
        /// Rebuilds targets only in LEVEL, LEVEL_RISE or ZEPPELIN_LEVEL_RISE; in other states the
        /// previous arrays stay. Single player and arcade coop take every player, and zeppelin coop
        /// takes the one player transform. Any other style leaves the lists empty, so the camera
        /// stops moving. Each new target starts as able to move.
        /// </summary>
        private void setTarget()
        {
            List<Transform> multiTTs = new List<Transform>();
            List<bool> levelMulti = new List<bool>();
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL || GameView.Instance.CurrentState == GameModel.State.LEVEL_RISE || GameView.Instance.CurrentState == GameModel.State.ZEPPELIN_LEVEL_RISE)
            {
                multiRadarNeeded = new List<bool>();
                if ((GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT || GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ARCADE_COOP))
                {
                    foreach (PlayerView player in GameView.Instance.LevelView.Players)
                    {
                        multiTTs.Add(player.transform);
                        levelMulti.Add(true);
                        // multiRadarNeeded is rebuilt together with multiCanMove, so both
                        // keep the same length as the targets.
                        multiRadarNeeded.Add(false);
                    }

                }
                if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.ZEPPELIN_COOP)
                {
                    GameObject player = GameView.Instance.LevelView.PlayerTransform.gameObject;
                    if (player != null)
                    {
                        multiTTs.Add(player.transform);
                        levelMulti.Add(true);
                        multiRadarNeeded.Add(false);
                    }
                }

                // The new lists replace the fields only after they are built, so the three
                // collections change together and keep the same length.
                multiCanMove = levelMulti;
                multiTargetObject = multiTTs.ToArray();
            }
        }

        // Update is called once per frame
        public void LateUpdate()
        {
            // Averages the non-null targets: targets at (10,0,0) and (30,0,20) give (20,0,10). If
            // every target is null, div stays 0 and pos stays at the origin.
            Vector3 pos = Vector3.zero;
            if (multiTargetObject.Length > 0 && !GameView.Instance.Paused)
            {
                int div = 0;
                foreach (Transform t in multiTargetObject)
                {
                    if (t != null)
                    {
                        pos += t.position;
                        div++;
                    }
                }
                if(div > 0)
                {
                    pos /= div;
                }

                // Must run before the position is set, since it decides canCameraFollow and excess
                // for this frame.
                CalculateLevelBorder(pos);
                if (canCameraFollow)
                {
                    transform.position = new Vector3(pos.x, pos.y + verticalDistance, pos.z) + shakeOffset;
                }
                else
                {
                    // Pulls the point back toward the origin by excess. For example, pos (100,0,0)
                    // with excess 10 gives (90,0,0). Only x and z come from newPos; the height
                    // still uses pos.y.
                    Vector3 newPos = pos - (pos.normalized * excess);
                    transform.position = new Vector3(newPos.x, pos.y + verticalDistance, newPos.z) + shakeOffset;
                }
                // The previous frame's rotation offset is removed before the current one is
                // added, so shake rotation does not accumulate.
                transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles - appliedShakeOffsetRot + shakeOffsetRot);
                appliedShakeOffsetRot = shakeOffsetRot;
            }
        }

        public void ShakeSetShake(string lable)
        {
            // Labels are matched exactly; if no set matches, nothing shakes.
            ShakeSet setToShake = ShakeSets.Find(sa => sa.Lable.Equals(lable));
            if (setToShake != null)
            {
                ShakeCamera(setToShake.Duration, setToShake.MaxStrength, setToShake.MaxRotation, setToShake.Easing);
            }
        }

        public void ShakeSetShake(int index)
        {
            // The index must be within ShakeSets, or the list indexer throws.
            ShakeSet setToShake = ShakeSets[index];
            if (setToShake != null)
            {
                ShakeCamera(setToShake.Duration, setToShake.MaxStrength, setToShake.MaxRotation, setToShake.Easing);
            }
        }

        /// <summary>
        /// The short overloads default to a one-second duration, no rotation and the default
        /// easing.
        /// </summary>
        public void ShakeCamera(float strength)
        {
            ShakeCamera(1.0f, strength, 0);
        }
        public void ShakeCamera(float strength, float maxrotation)
        {
            ShakeCamera(1.0f, strength, maxrotation);
        }
        public void ShakeCamera(float duration, float strength, float maxrotation)
        {
            ShakeCamera(duration, strength, maxrotation, null);
        }

        public void ShakeCamera(float duration, float strength, float maxrotation, AnimationCurve easing)
        {
            if (!shakeEnabled)
                return;
            // Stops any running shake so that only one coroutine writes the offsets; the new shake
            // starts again from zero strength.
            if (shakeRoutine != null)
                StopCoroutine(shakeRoutine);
            shakeRoutine = StartCoroutine(ShakeCameraRoutine(duration, strength, maxrotation, easing));
        }

        /// <summary>
        /// Ramps the amplitude from zero up to strength along the easing curve, so the shake grows
        /// over its duration and then drops straight to zero. Each frame picks new random x and z
        /// offsets and a random yaw within the current amplitude; y position and other rotation
        /// axes are untouched.
        /// </summary>
        IEnumerator ShakeCameraRoutine(float duration, float strength, float maxrotation, AnimationCurve easing)
        {
            float shakeVal = 0;
            float rotVal = 0;

            float startStrength = 0;
            float targetStrength = strength;
            float startRot = 0;
            float targetRot = maxrotation;

            float timer = 0;
            while (timer < duration)
            {
                // interp is the elapsed fraction: timer 0.5 of a 2-second duration gives 0.25.
                float interp = Mathf.InverseLerp(0.0f, duration, timer);
                float ease;
                if (easing == null)
                {
                    //Default
                    ease = Ease.GetEase(Ease.EaseFunctions.ExponentialEaseInOut, interp, 0, 1);
                }
                else
                {
                    ease = Ease.GetEase(easing, interp, 0, 1);
                }

                shakeVal = Mathf.Lerp(startStrength, targetStrength, ease);
                // With maxrotation 0, rotVal stays 0, so the yaw offset is always zero.
                if (maxrotation != 0)
                {
                    rotVal = Mathf.Lerp(startRot, targetRot, ease);
                }
                shakeOffset.x = RealRandom.Next(-shakeVal, shakeVal);
                shakeOffset.z = RealRandom.Next(-shakeVal, shakeVal);
                shakeOffsetRot.y = RealRandom.Next(-rotVal, rotVal);
                // Waits one frame before advancing the timer; a duration of 0 skips the loop and
                // resets the offsets at once.
                yield return null;
                timer += Time.deltaTime;
            }
            // Zeroing the rotation offset lets LateUpdate remove the last applied yaw on the next
            // frame.
            shakeOffset = Vector3.zero;
            shakeOffsetRot = Vector3.zero;
        }

        public void CalculateLevelBorder(Vector3 currentPos)
        {
            canCameraFollow = true;
            excess = 0;

            int level = 0;

            // The level index is the height divided by Level_Y_Interval, rounded and kept at least
            // 0; with an interval of 100, y = 260 gives level 3.
            level = Mathf.Max(0, Mathf.RoundToInt(currentPos.y / PlayerSettings.Level_Y_Interval));

            float radiusPos = Vector3.Distance(new Vector3(currentPos.x, 0, currentPos.z), Vector3.zero);
            float radiusLimit = 0f;
            // Beyond the end of LEVEL_SETRADIUS the limit stays 0, so any horizontal distance from
            // the centre counts as excess.
            if (level < PlayerSettings.LEVEL_SETRADIUS.Length)
            {
                radiusLimit = PlayerSettings.LEVEL_SETRADIUS[level];
                radiusLimit -= 70.0f;
            } 
            // Example: a set radius of 500 gives a limit of 430, so a point 450 from the centre
            // gives an excess of 20.
            if (radiusPos > radiusLimit)
            {
                canCameraFollow = false;
                excess = radiusPos - radiusLimit;
            }

            for(int i = 0; i < multiTargetObject.Length; i++)
            {
                if (multiTargetObject[i] == null)
                    continue;

                // A padding of -0.1 widens the accepted viewport to -0.1 through 1.1, so a target
                // slightly off the edge still counts as visible.
                bool visibleState = IsVisible(multiTargetObject[i], -0.1f);

                if (!visibleState)
                {
                    Vector3 negativeToCenter = multiTargetObject[i].position * -1;
                    if (negativeToCenter != Vector3.zero)
                    {
                        // An off-screen player heading roughly toward the world centre still
                        // counts as visible. The check compares only yaw and wraps at 360
                        // degrees.
                        Vector3 negativeQuaterniongotoCenter = Quaternion.LookRotation(negativeToCenter).eulerAngles;
                        float degreeDiff =  Mathf.Abs(Mathf.DeltaAngle(negativeQuaterniongotoCenter.y, multiTargetObject[i].rotation.eulerAngles.y));
                        if(degreeDiff < PlayerSettings.Level_Radius_Rotation)
                        {
                            visibleState = true;
                        }
                    }
                }

                // Changes are recorded and reported only in LEVEL. In other states multiCanMove
                // keeps its old value, so the change is reported once LEVEL resumes.
                if (multiCanMove[i] != visibleState)
                {
                    if (visibleState && GameView.Instance.CurrentState == GameModel.State.LEVEL)
                    {
                        multiCanMove[i] = true;
                        if (OnPlayerVisible != null)
                        {
                            OnPlayerVisible(this, new EventArgs<Transform>(multiTargetObject[i]));
                        }
                    }
                    else if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
                    {
                        multiCanMove[i] = false;
                        if (OnPlayerInvisible != null)
                        {
                            OnPlayerInvisible(this, new EventArgs<Transform>(multiTargetObject[i]));
                        }
                    }
                }
            }

            for (int i = 0; i < multiTargetObject.Length; i++)
            {
                if (multiTargetObject[i] == null)
                    continue;

                // A padding of 0.1 narrows the accepted area to 0.1 through 0.9. The event carries
                // only the new state, not which target changed.
                bool visibleState = IsVisible(multiTargetObject[i], 0.1f);

                if (multiRadarNeeded[i] != visibleState)
                {
                    multiRadarNeeded[i] = visibleState;
                    if (OnPlayerOutOfScreen != null)
                    {
                        OnPlayerOutOfScreen(this, new EventArgs<bool>(visibleState));
                    }
                }
            }
        }

        /// <summary>
        /// With no targets, IsAllVisible returns true and IsOneVisible returns false; a null entry
        /// is passed straight to IsVisible.
        /// </summary>
        bool IsAllVisible(float padding = -0.2f)
        {
            bool result = true;
            foreach(Transform t in multiTargetObject)
            {
                if(!IsVisible(t, padding))
                    result = false;
            }
            return result;
        }

        bool IsOneVisible(float padding = -0.2f)
        {
            bool result = false;
            foreach (Transform t in multiTargetObject)
            {
                if (IsVisible(t, padding))
                    result = true;
            }
            return result;
        }

        /// <summary>
        /// Projects through Camera.main, not necessarily this object's camera, and tests only
        /// viewport x and y, so depth is ignored. Negative padding enlarges the 0 to 1 range and
        /// positive padding shrinks it.
        /// </summary>
        bool IsVisible(Transform me, float padding = -0.2f)
        {
            float min = 0f;
            float max = 1.0f;

            bool res = false;

            Vector3 spos = Camera.main.WorldToViewportPoint(me.position);
            if (spos.x > min + padding && spos.x < max - padding && spos.y > min + padding && spos.y < max - padding)
            {
                res = true;
            }
            return res;
        }
    }

    /// <summary>
    /// A named shake preset; ShakeSetShake selects one by exact Lable or by list index and passes
    /// its fields to ShakeCamera.
    /// </summary>
    [Serializable]
    public class ShakeSet
    {
        public string Lable;
        public AnimationCurve Easing;
        public float MaxStrength;
        public float Duration;
        public float MaxRotation;
    }
}
