/*
 * Picks uniformly random points inside a box whose half-extents are Scale, rotated by the Euler
 * angles in Rotation and offset by the component's local position plus Origin.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.CloudShapes
{
    public class BoxCloudShape: CloudShape, IRotatableShape, IScaleableShape
    {
        [SerializeField]
        private Vector3 _rotation;
        public Vector3 Rotation
        {
            get => _rotation;
            set => _rotation = value;
        }

        
        [SerializeField]
        private Vector3 _scale;
        public Vector3 Scale
        {
            get => _scale;
            set => _scale = value;
        }

        public override Vector3 RandomPointInShape()
        {
            // Scale (2, 1, 1) spreads x over -2 to 2, so each component is a half-width.
            float x = Random.Range(-Scale.x, Scale.x);
            float y = Random.Range(-Scale.y, Scale.y);
            float z = Random.Range(-Scale.z, Scale.z);
            return transform.localPosition + Origin + Quaternion.Euler(Rotation) * new Vector3(x, y, z);
        }
    }
}
