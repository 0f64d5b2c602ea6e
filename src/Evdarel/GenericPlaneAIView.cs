/*
 * Concrete plane view that combines the generic model and controller with the on-death explosions.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    public class GenericPlaneAIView : GenericPlaneAIViewInverseProxy<GenericPlaneAIModel, GenericPlaneAIController>
    {
    }
}
