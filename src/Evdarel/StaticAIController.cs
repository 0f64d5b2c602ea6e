/*
 * Plane controller for static enemies; it adds no behaviour.
 */
using UnityEngine;

namespace Evdarel
{
    public class StaticAIController : PlaneAIController<StaticAIModel>
    {
    }
}
