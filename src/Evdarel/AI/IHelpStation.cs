/*
 * Takes a help request naming the helper's transform, the requesting actor and the actor under
 * attack.
 */
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel.AI
{
    public interface IHelpStation
    {
        void RequestHelp(Transform helper, ISkyActorView requestor, ISkyActorView attackee);
    }
}
