/*
 * Fish controller that adds nothing to AIController for FishAIModel.
 */
using UnityEngine;

namespace Evdarel
{
    public class FishAIController : AIController<FishAIModel>
    {
    }
}
