/*
 * Destroys this whole GameObject when the sky actor found among its children reports that it is
 * being destroyed, so the container is removed together with the actor.
 */
using Evdarel;
using JetBrains.Annotations;
using UnityEngine;

namespace Actors.AI
{
    public class HoistedSkyActor : MonoBehaviour
    {
        public ISkyActorView SkyActor { get; set; }

        [UsedImplicitly]
        private void Awake()
        {
            SkyActor = GetComponentInChildren<ISkyActorView>();
            SkyActor.OnBeingDestroyed += Destroyed;
        }

        private void Destroyed(object sender, EventArgs<ISkyActorView> e)
        {
            Destroy(gameObject);
        }
    }
}
