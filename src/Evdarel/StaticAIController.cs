using Evdarel.Core.API.Geometry;
using Evdarel.Gameplay.Ingame.Characters;
using Evdarel.Gameplay.Ingame.Characters.Weapons.API;
using UnityEngine;

namespace Evdarel
{
    public class StaticAIController : PlaneAIController<StaticAIModel>
    {
    }
}
