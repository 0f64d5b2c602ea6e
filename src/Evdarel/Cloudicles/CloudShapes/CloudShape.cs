/*
 * Abstract scene component for cloud shapes that holds a serialized Origin offset, a serialized
 * but hidden Factor, a Selected flag and two handle colors, and leaves point sampling to
 * subclasses.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.CloudShapes
{
    [System.Serializable]
    public abstract class CloudShape : MonoBehaviour
    {
        [SerializeField]
        private Vector3 _origin;

        public Vector3 Origin
        {
            get => _origin;
            set => _origin = value;
        }

        /// <summary>
        /// HideInInspector keeps the value serialized but out of the Inspector, so it can only be
        /// set from code.
        /// </summary>
        [SerializeField, HideInInspector]
        private float _factor;

        public float Factor
        {
            get => _factor;
            set => _factor = value;
        }

        public bool Selected { get; set; }

        /// <summary>
        /// Both handle colors use an alpha of 0.5.
        /// </summary>
        protected static readonly Color HandleColor = new Color(1, 0, 0, 0.5f);
        protected static readonly Color SelectedHandleColor = new Color(0, 1, 0, 0.5f);
        
        public abstract Vector3 RandomPointInShape();
    }
}
