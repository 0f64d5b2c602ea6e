/*
 * Builds a chain of physics joints behind a body and draws it with a LineRenderer. CreateTentacle,
 * which can also run outside play mode, replaces any child joints with new ones linked back to the
 * parent's rigidbody. Each update copies the joint positions into the line and turns the last
 * joint along the final segment. Awake treats the existing children as the joints, so OnUpdate
 * relies on their count matching _numberOfJoints.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.Boid.Behaviors.SecondaryFishes
{
    public class Tentacle : MonoListener
    {
        [SerializeField] private Transform _jointPrefab;
        [SerializeField] private Transform _endPrefab;

        private Transform _transform;
        private Rigidbody _rigidbody;

        [SerializeField] private int _numberOfJoints = 3;
        [SerializeField] private float _tentacleLength = 4f;

        /// <summary>
        /// Children of this transform, in child order; OnUpdate needs at least _numberOfJoints
        /// entries.
        /// </summary>
        private readonly List<Transform> _joints = new List<Transform>();

        private LineRenderer _renderer;

        [UsedImplicitly]
        private void Awake()
        {
            RegisterUpdate();

            _renderer = GetComponent<LineRenderer>();
            _transform = transform;
            _rigidbody = _transform.parent.GetComponent<Rigidbody>();

            GetJoints();
        }

        private void GetJoints()
        {
            // Fills the cached fields if Awake has not run yet, as when CreateTentacle is called
            // outside play mode.
            if (_transform == null)
            {
                _transform = transform;
                _rigidbody = _transform.parent.GetComponent<Rigidbody>();
            }

            _joints.Clear();

            for (var i = 0; i < _transform.childCount; i++)
            {
                _joints.Add(_transform.GetChild(i));
            }
        }

        [UsedImplicitly]
        public void CreateTentacle()
        {
            // Without a joint prefab, the component removes itself.
            if (_jointPrefab == null)
            {
                Destroy(this);
                return;
            }

            GetJoints();

            if (_joints.Count > 0)
            {
                for (var i = 0; i < _joints.Count; i++)
                {
                    // Destroy is not allowed in edit mode, so DestroyImmediate is used there.
                    if (Application.isPlaying)
                    {
                        Destroy(_joints[i].gameObject);
                    }
                    else
                    {
                        DestroyImmediate(_joints[i].gameObject);
                    }
                }

                _joints.Clear();
            }

            // Example: length 4 with 3 joints gives 1.33 per joint, so the joints sit 1.33, 2.67
            // and 4 units along world back from this transform.
            var jointLength = _tentacleLength / _numberOfJoints;

            for (var i = 0; i < _numberOfJoints; i++)
            {
                var jointPosition = _transform.position + Vector3.back * jointLength * (i + 1);
                _joints.Add(Instantiate(_jointPrefab, jointPosition, Quaternion.identity, _transform));
                // The joint prefab must carry a Joint and a Rigidbody. The first joint hangs from
                // the parent's body and gets an added sphere collider with a doubled radius; each
                // later joint hangs from the one before it.
                var joint = _joints[i].GetComponent<Joint>();
                joint.name = "Tentacle_Joint_" + i;

                if (i == 0)
                {
                    joint.connectedBody = _rigidbody;

                    var col = joint.gameObject.AddComponent<SphereCollider>();
                    col.radius *= 2;
                }
                else
                {
                    joint.connectedBody = _joints[i - 1].GetComponent<Rigidbody>();
                }
            }

            if (_endPrefab != null)
            {
                var lastJoint = _joints[_joints.Count - 1];
                var end = Instantiate(_endPrefab, lastJoint.position, Quaternion.identity, lastJoint);
                end.name = "Tentacle_End";
            }


            if (_renderer == null)
            {
                _renderer = GetComponent<LineRenderer>();
            }

            OnUpdate();
        }

        /// <summary>
        /// Writes _numberOfJoints + 1 points with this transform first; with 3 joints that makes 4
        /// points, and the last joint faces from point 2 toward point 3.
        /// </summary>
        public override void OnUpdate()
        {
            var posJoints = new Vector3[_numberOfJoints + 1];
            posJoints[0] = _transform.position;

            for (var i = 0; i < _numberOfJoints; i++)
            {
                posJoints[i + 1] = _joints[i].position;
            }

            _renderer.positionCount = posJoints.Length;
            _renderer.SetPositions(posJoints);

            var lastJoint = _joints[_joints.Count - 1];
            var direction = _renderer.GetPosition(_renderer.positionCount - 1) - _renderer.GetPosition(_renderer.positionCount - 2);
            lastJoint.rotation = Quaternion.LookRotation(direction.normalized);
        }
    }
}
