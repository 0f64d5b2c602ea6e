/*
 * Concrete flee behaviour that binds the flee proxy to its model and controller.
 */
using System;


using UnityEngine;

using Random = CydaNix.Util.RealRandom;

namespace Evdarel.Boid.Behaviors {

    public class BoidFleeView : BoidFleeProxy<BoidFleeModel, BoidFleeController<BoidFleeModel>> { }
}
