/*
 * Draws one radar marker and pools such markers for reuse. An Indicator holds one child object per
 * target kind. SetType maps a target's tag to a kind, shows only that child and remembers the
 * kind, and UpdateScale and SetColor then act on that kind's SpriteRenderer. IndicatorPool hands
 * markers out with a cursor: callers Reset it, call GetIndicator once per marker wanted, then call
 * Clean to hide every marker past the cursor. The pool grows to the largest count ever requested
 * and never shrinks.
 */
using Evdarel.Fishes;
using CydaNix.UI.Dialogue;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel
{
    public class Indicator : MonoListener
    {
        [SerializeField]
        private float _indicatorSizePercentage = 0.05f;

        [SerializeField]
        private Vector2 _standardAspectRation = new Vector2(16f, 9f);

        public GameObject enemyIndicator, portalIndicator, fishIndicator, fortuneHunter, tutorialGoalIndicator, playerOffScreenIndicator, hyperFuelIndicator;

        /// <summary>
        /// Filled once in Awake with one entry per kind. The comparer matches kinds by value and
        /// hashes each kind to its integer value.
        /// </summary>
        readonly Dictionary<IndicatorType, SpriteRenderer> _renderers = new Dictionary<IndicatorType, SpriteRenderer>(new IndicatorTypeComparer());

        /// <summary>
        /// Kind chosen by the last SetType that matched a tag. A null tag, an unknown tag, or a
        /// portal during a tutorial leaves it at its previous value.
        /// </summary>
        private IndicatorType _currentIndicator;
        private string _currentTag;

        void Awake()
        {
            _renderers.Add(IndicatorType.Enemy, enemyIndicator.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.Portal, portalIndicator.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.Fish, fishIndicator.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.Fortune, fortuneHunter.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.Tutorial, tutorialGoalIndicator.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.Player, playerOffScreenIndicator.GetComponent<SpriteRenderer>());
            _renderers.Add(IndicatorType.HyperFuel, hyperFuelIndicator.GetComponent<SpriteRenderer>());
        }

        public void UpdateScale(float screenWidth)
        {
            if (!_renderers.TryGetValue(_currentIndicator, out SpriteRenderer renderer))
            {
                return;
            }

            var rendererSize = renderer.sprite.bounds.size.x;

            // Scales the sprite so it spans _indicatorSizePercentage of screenWidth, corrected by
            // the real screen aspect against the standard one. Example: 0.05 × 100 / sprite width
            // 1 = 5, times 9/16 = 2.8125, times 1920/1080 = 5 again, so on a 16:9 screen the
            // aspect terms cancel.
            var xScale = _indicatorSizePercentage * screenWidth / rendererSize * _standardAspectRation.y / _standardAspectRation.x
                * Screen.width / Screen.height;

            transform.localScale = Vector3.one * xScale;
        }

        /// <summary>
        /// Tag-to-case map shared by all indicators, built on the first SetType call with a
        /// non-null tag.
        /// </summary>
        static Dictionary<string, int> tagLookup;

        public void SetType(string tag)
        {
            // A repeat call with the same tag keeps the shown child as it is, so the tutorial
            // check below is only evaluated when the tag changes.
            if (_currentTag == tag)
            {
                return;
            }

            _currentTag = tag;

            // Hides every kind first, so at most one child is visible after the switch.
            enemyIndicator.SetActive(false);
            portalIndicator.SetActive(false);
            playerOffScreenIndicator.SetActive(false);
            fishIndicator.SetActive(false);
            fortuneHunter.SetActive(false);
            tutorialGoalIndicator.SetActive(false);
            hyperFuelIndicator.SetActive(false);

            if (tag != null)
            {
                if (tagLookup == null)
                {
                    tagLookup = new Dictionary<string, int>(7)
                    {
                        {"Portal", 0},
                        {"Player", 1},
                        {"SmallFish", 2},
                        {"FortuneHunter", 3},
                        {"TutorialGoal", 4},
                        {"Enemy", 5},
                        {"Pickup", 6},
                    };
                }

                if (tagLookup.TryGetValue(tag, out int n))
                {
                    switch (n)
                    {
                        case 0:
                            // Portals get no marker during a tutorial, so the object stays blank.
                            if (!Radar.Instance.IsTutorial)
                            {
                                portalIndicator.SetActive(true);
                                _currentIndicator = IndicatorType.Portal;
                            }
                            break;
                        case 1:
                            playerOffScreenIndicator.SetActive(true);
                            _currentIndicator = IndicatorType.Player;
                            break;
                        case 2:
                            fishIndicator.SetActive(true);
                            _currentIndicator = IndicatorType.Fish;
                            break;
                        case 3:
                            fortuneHunter.SetActive(true);
                            _currentIndicator = IndicatorType.Fortune;
                            break;
                        case 4:
                            tutorialGoalIndicator.SetActive(true);
                            _currentIndicator = IndicatorType.Tutorial;
                            break;
                        case 5:
                            enemyIndicator.SetActive(true);
                            _currentIndicator = IndicatorType.Enemy;
                            break;
                        // The Pickup tag shows the hyper-fuel marker.
                        case 6:
                            hyperFuelIndicator.SetActive(true);
                            _currentIndicator = IndicatorType.HyperFuel;
                            break;
                    }
                }
            }
        }

        public void SetColor(Color mycolor)
        {
            if (_renderers.TryGetValue(_currentIndicator, out SpriteRenderer renderer))
            {
                renderer.color = mycolor;
            }
        }
    }

    public class IndicatorPool : MonoBehaviour
    {
        [Header("Prefab")]
        public Indicator indicatorPrefab;

        List<Indicator> pool = new List<Indicator>();
        int cursor;

        /// <summary>
        /// Starts a new pass from the first pooled marker without touching any active state.
        /// </summary>
        public void Reset()
        {
            cursor = 0;
        }

        /// <summary>
        /// Deactivates markers from the cursor to the end, walking backwards. Example: with 5
        /// pooled and the cursor at 3, l = 2, which hides pool[4] and pool[3].
        /// </summary>
        public void Clean()
        {
            int c = pool.Count;
            for (int i = 0, l = c - cursor; i < l; i++)
            {
                pool[c - i - 1].gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Activates the first count markers and instantiates any that are missing, but leaves the
        /// cursor untouched. A later Reset, GetIndicator and Clean pass decides which markers stay
        /// visible.
        /// </summary>
        public void PreWarmIndicators(int count)
        {
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                Indicator indicator;
                if (j < pool.Count)
                {
                    indicator = pool[j];
                }
                else
                {
                    indicator = Instantiate(indicatorPrefab);
                    pool.Add(indicator);
                }

                indicator.gameObject.SetActive(true);

                j++;
            }
        }

        /// <summary>
        /// Returns the marker at the cursor, creating one when the pool is exhausted. It then
        /// activates the marker, sets its kind from tag and advances the cursor.
        /// </summary>
        public Indicator GetIndicator(string tag)
        {
            Indicator indicator;
            if (cursor < pool.Count)
            {
                indicator = pool[cursor];
            }
            else
            {
                indicator = Instantiate(indicatorPrefab);
                pool.Add(indicator);
            }

            indicator.gameObject.SetActive(true);
            indicator.SetType(tag);

            cursor++;
            return indicator;
        }
    }

    public struct IndicatorTypeComparer : IEqualityComparer<IndicatorType>
    {
        public bool Equals(IndicatorType x, IndicatorType y)
        {
            return x == y;
        }
        public int GetHashCode(IndicatorType indicator)
        {
            return (int)indicator;
        }
    }
}
