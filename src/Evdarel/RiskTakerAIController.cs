using Evdarel.Core.API.Geometry;
using Evdarel.Gameplay.Ingame.Characters;
using Evdarel.Gameplay.Ingame.Characters.Weapons.API;
namespace Evdarel {
/// <summary>
/// Adds no behaviour to the base plane controller.
/// </summary>
public class RiskTakerAIController : PlaneAIController<RiskTakerAIModel> {

}
}
