using ActionAI.Core.AIAgents;
using NodeCanvas.Framework;
using ParadoxNotion.Design;

namespace ActionAI.NCExtended.NCActions.Weapon
{
    /// <summary>
    /// Gates firing: succeeds while shots are allowed and fails while waiting on the first delay or
    /// the cooldown.
    /// </summary>
    [Name("Shoot Sequence")]
    [Category("☼ Evdarel/Weapon")]
    public class NCShootSequence : ActionTask
    {
        public BBParameter<float> InitialDelay;
        public BBParameter<float> Cooldown;
        public BBParameter<float> TriggerHold;

        float _updateRate;

        float _delayTimer;
        float _cooldownTimer;
        float _triggerTimer;

        bool _initial = true;

        protected override string OnInit()
        {
            _updateRate = agent.GetComponentInParent<AIAgent>().AIUpdateRate;

            // The cooldown starts full, so after the first delay the first shot fires at once.
            _cooldownTimer = Cooldown.value;
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            base.OnExecute();

            // first shot will have a delay before firing
            if (_initial && _delayTimer < InitialDelay.value)
            {
                _delayTimer += _updateRate;
                EndAction(false);
                return;
            }

            // The first delay is never repeated once it has passed.
            _initial = false;

            // subsequent shots have cooldown delays
            if (_cooldownTimer < Cooldown.value)
            {
                _cooldownTimer += _updateRate;
                EndAction(false);
                return;
            }

            // after the cooldown, fire
            EndAction(true);

            // trigger is held for X seconds
            if (_triggerTimer < TriggerHold.value)
            {
                // Each hold tick succeeds again; with a 0.2 rate and a hold of 1, firing lasts
                // about six ticks.
                _triggerTimer += _updateRate;
                return;
            }

            // reset the trigger delay
            _triggerTimer = 0;
              
            // and reset the cooldown to go to the next shot
            _cooldownTimer = 0;

            // after the trigger delay is reached, we stop firing
            EndAction(false);
        }
    }
}
