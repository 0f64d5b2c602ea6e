using UnityEngine;
using Evdarel.Core.API.Geometry;
using Evdarel.Gameplay.Ingame.Characters;
using Evdarel.Gameplay.Ingame.Characters.Weapons.API;
namespace Evdarel
{
    public class TurretAIController : PlaneAIController<TurretAIModel>
    {
    }
}
