/*
 * Chooses the fortune hunter's next state.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
    public class FortuneHunterAIController : PlaneAIController<FortuneHunterAIModel>
    {
        /// <summary>
        /// From NONE it rolls a random number between 0 and CollectProbability + RushProbability,
        /// and a roll up to CollectProbability picks COLLECT, anything higher RUSH. With the
        /// defaults 70 and 50 the range ends at 120, and a roll of 70 or less means COLLECT. In any
        /// other state it switches to DIVE once CollectedLoot reaches MaxItemsHolding.
        /// </summary>
        public void EvaluteState()
        {
            if (Model.CurrState == FortuneHunterAIModel.FortuneHunterState.NONE)
            {
                var fate = CydaNix.Util.RealRandom.Next(0, Model.CollectProbability + Model.RushProbability);

                if (fate <= Model.CollectProbability)
                {
                    Model.CurrState = FortuneHunterAIModel.FortuneHunterState.COLLECT;
                }
                else
                {
                    Model.CurrState = FortuneHunterAIModel.FortuneHunterState.RUSH;
                }
            }
            else if (Model.CollectedLoot.Count >= Model.MaxItemsHolding)
            {
                Model.CurrState = FortuneHunterAIModel.FortuneHunterState.DIVE;
            }
        }
    }
}
