/*
 * Plane controller bound to the risk-taker model; it adds no behaviour.
 */
namespace Evdarel {
public class RiskTakerAIController : PlaneAIController<RiskTakerAIModel> {

}
}
