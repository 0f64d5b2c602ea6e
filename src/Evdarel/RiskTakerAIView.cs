/*
 * While pursuing, this plane breaks off as soon as its target comes within ShiftDistance. It then
 * pathfinds toward a target built from its reversed heading, and it ignores StartPursuit until
 * ShiftTime seconds have passed.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;
using UnityEngine;

namespace Evdarel
{
    public class RiskTakerAIView : GenericPlaneAIViewInverseProxy<RiskTakerAIModel, RiskTakerAIController> {

        bool isShifting;
        float currShiftTime;

        public override void OnUpdate() {
            base.OnUpdate();
            if(Model.currentPersonaMovement == Persona.PersonaMoveActions.PURSUING && !isShifting)
            {
                if (!ReferenceEquals(Model.ActionTarget, null) && Vector3.Distance(transform.position, Model.ActionTarget.myTransform.position) <= Model.ShiftDistance)
                {
                    isShifting = true;
                    // The goal is the vector -transform.forward * 20, which is not offset from the
                    // plane's position.
                    StartPathfinding(new VecOrTrans(-transform.forward * 20), Model.aggroRepathRate);
                }
            }

            if (isShifting)
                Shift();
        }

        public override void StartPursuit() {
            if (!isShifting)
                base.StartPursuit();
        }

        void Shift()
        {
            currShiftTime += Time.deltaTime;

            // The timer resets to zero, so the next shift again lasts the full ShiftTime; 1.5 s at
            // 60 fps is 90 frames.
            if (currShiftTime >= Model.ShiftTime)
            {
                isShifting = false;
                currShiftTime = 0f;
            }
        }
    }
}
