/*
 * Samples random points inside a ball of Radius centered on the local position plus Origin, and
 * maps a vector Scale onto that single radius.
 */
using UnityEngine;

namespace Evdarel.Cloudicles.CloudShapes
{
    public class SphereCloudShape : CloudShape, IScaleableShape
    {
        [SerializeField, Range(0.1f, 500)]
        private float _radius;

        public float Radius
        {
            get => _radius;
            set => _radius = value;
        }

        public Vector3 Scale
        {
            get => Vector3.one * _radius;
            // Takes the first component that differs from the current radius: with radius 5,
            // setting (5, 7, 5) gives 7; if no component differs, z is used.
            set => _radius = Mathf.Abs(value.x - _radius) > Mathf.Epsilon
                ? value.x
                : Mathf.Abs(value.y - _radius) > Mathf.Epsilon
                    ? value.y
                    : value.z;
        }

        public override Vector3 RandomPointInShape()
        {
            return transform.localPosition + Origin + Random.insideUnitSphere  * Radius;
        }
    }
}
