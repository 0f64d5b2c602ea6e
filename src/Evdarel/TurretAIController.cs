/*
 * Plane controller bound to the turret model; it adds no behaviour.
 */
using UnityEngine;
namespace Evdarel
{
    public class TurretAIController : PlaneAIController<TurretAIModel>
    {
    }
}
