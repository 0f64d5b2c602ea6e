/*
 * Holds a pickup model's rules. PickMeUp decides which loot effect applies for the collecting
 * actor, and SetupLoot assigns the type and id. TimePassed ages the pickup, starts blinking near
 * the end of its life, flips RendererState on an interval and reports expiry. The view calls
 * TimePassed each fixed step and copies RendererState onto its renderer.
 */
using CydaNix.Util;
using UnityEngine;

namespace Evdarel.Items
{
    public class PickupController : BaseController<PickupModel>
    {
        public Loot.LootType PickMeUp(ISkyActorView skyActor)
        {
            // Health applies to any actor; every other type applies only to a PlayerView, so a
            // non-player collecting money or scraps gets NONE.
            if (skyActor is PlayerView && Model.LootType == Loot.LootType.MONEY)
            {
                return Loot.LootType.MONEY;
            }

            if (Model.LootType == Loot.LootType.HEALTH)
            {
                return Loot.LootType.HEALTH;
            }

            if (skyActor is PlayerView && Model.LootType == Loot.LootType.ITEM_SCRAPS)
            {
                return Loot.LootType.ITEM_SCRAPS;
            }

            if (skyActor is PlayerView && Model.LootType == Loot.LootType.ITEM_FULLITEM)
            {
                return Loot.LootType.ITEM_FULLITEM;
            }

            if (skyActor is PlayerView && Model.LootType == Loot.LootType.WEAPONCHEST)
            {
                return Loot.LootType.WEAPONCHEST;
            }

            return Loot.LootType.NONE;
        }

        public void SetupLoot(Loot.LootType type, string id)
        {

            Model.LootType = type;
            Model.ID = id;
        }

        public bool TimePassed(float timePassed)
        {
            Model.TimeLived += timePassed;

            // Blinking begins once less than blinkTime is left; for example, lifeTime 10 and
            // blinkTime 3 start it after 7 seconds.
            if (!Model.Blinking && Model.TimeLived > Model.lifeTime - Model.blinkTime)
            {
                Model.Blinking = true;
            }

            if (Model.Blinking)
            {
                Model.blinkCounter += timePassed;
                // The renderer state flips each time the counter passes blinkInterval, and then
                // the counter restarts from zero.
                if (Model.blinkCounter > Model.blinkInterval)
                {
                    Model.RendererState = !Model.RendererState;
                    Model.blinkCounter = 0;
                }
            }

            if (Model.TimeLived >= Model.lifeTime)
            {
                return true;
            }

            return false;
        }
    }
}
