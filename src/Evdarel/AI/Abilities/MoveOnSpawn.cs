/*
 * On Start, gives the rigidbody, if any, one impulse of fixed strength in a uniformly random
 * direction, then removes this component.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    public class MoveOnSpawn : MonoBehaviour
    {
        [SerializeField] float _force = 100;

        [UsedImplicitly]
        void Start()
        {
            var rb = GetComponent<Rigidbody>();
            if (rb != null)
                rb.AddForce(Random.rotationUniform * (Vector3.forward * _force), ForceMode.Impulse);
            Destroy(this);
        }
    }
}
