/*
 * Destroys its whole game object as soon as its sky actor raises OnHooked; the handler is attached
 * in Start.
 */
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.AI.Abilities
{
    [RequireComponent(typeof(ISkyActorView))]
    public class DieOnHook : MonoBehaviour
    {
        [UsedImplicitly]
        void Start()
        {
            GetComponent<ISkyActorView>().OnHooked += Hooked;
        }

        void Hooked(object sender, EventArgs<bool> e)
        {
            Destroy(gameObject);
        }
    }
}
