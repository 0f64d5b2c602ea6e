/*
 * Reels a hooked catch in. Each execution shortens the harpoon rope by ReelSpeed times
 * AIUpdateRate. Once the rope is within CollectDistance, the rope is detached; if the hooked
 * object belongs to a FishAIView, that fish is unhooked and handed to the agent's LootCollector.
 */
using ActionAI.Core.AIAgents;
using Actors.AI;
using Evdarel;
using NodeCanvas.Framework;
using ParadoxNotion;
using ParadoxNotion.Design;
using UnityEngine;

namespace ActionAI.NCExtended.NCActions.Weapon
{
    [Name("Reel In")]
    [Category("☼ Evdarel/Weapon")]
    public class NCReelIn : ActionTask
    {
        public float ReelSpeed = 0.1f;
        public float CollectDistance = 5;
        private HarpoonGunView _harpoon;
        private LootCollector _collector;
        float _updateRate;

        protected override string OnInit()
        {
            _harpoon = agent.GetComponent<HarpoonGunView>();
            _collector = agent.GetComponentInParent<LootCollector>();
            _updateRate = agent.GetComponentInParent<AIAgent>().AIUpdateRate;
            return base.OnInit();
        }

        protected override void OnExecute()
        {
            // With a ReelSpeed of 0.1 and a rate of 0.5, each call takes 0.05 off the rope.
            _harpoon.HarpoonRope.ShortenRope(ReelSpeed * _updateRate);

            if (_harpoon.HarpoonRope.CurrentDistance <= CollectDistance)
            {
                var loot = _harpoon.Hooked.GetComponentInParent<FishAIView>();
                _harpoon.DetachRope();

                if (loot != null)
                {
                    loot.SetHooked(false);
                    loot.CollisionWithActor(_collector);
                }
            }

            EndAction(true);
        }
    }
}
