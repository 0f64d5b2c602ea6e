/*
 * Binds the generic SkyActorController to AISkyActorModel, a serializable model with no added
 * members.
 */
using ActionAI.Core;
using ActionAI.Core.AIActions;
using Evdarel;

namespace Actors.ActionAI
{
    [System.Serializable]
    public class AISkyActorModel : SkyActorModel
    {
    }

    public class AISkyActorController : SkyActorController<AISkyActorModel>
    {
    }
}
