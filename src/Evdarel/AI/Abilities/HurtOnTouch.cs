using JetBrains.Annotations;
using UnityEngine;
using Actors.AI;

namespace Evdarel.AI.Abilities
{
    public class HurtOnTouch : MonoBehaviour
    {
        [SerializeField] float _damage = 2;
        
        ISkyActorView _skyActor;

        [UsedImplicitly]
        void Start()
        {
            // The owner is found through HoistedSkyActor in the parents, so this script can sit on
            // a child attack collider.
            var skyActor = GetComponentInParent<HoistedSkyActor>();
            _skyActor = skyActor.SkyActor;
        }

        [UsedImplicitly]
        void OnTriggerEnter( Collider other )
        {
            //This is an overlap between the specific collider on the ISkyActor and the attackCollider
            ISkyActorView enemy = other.GetComponentInParent<ISkyActorView>();

            if (enemy == null)
                return; //Couldn't find the needed SkyActorComponent.

            if (_skyActor == enemy)
                return; // Don't attack ourself

            enemy.GotAttackedBy( _skyActor, _damage );
        }
    }
}
