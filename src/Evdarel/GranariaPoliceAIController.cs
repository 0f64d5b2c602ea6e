/*
 * Plane controller bound to GranariaPoliceAIModel, with nothing added.
 */
using UnityEngine;
using Evdarel.AI.Personas;
using Evdarel.Interfaces;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Evdarel
{
    public class GranariaPoliceAIController : PlaneAIController<GranariaPoliceAIModel>
    {
    }
}
