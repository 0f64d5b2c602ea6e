/*
 * Player view that, after base setup, tags its object "Player" and registers for per-frame
 * updates.
 */
namespace Evdarel
{
    using UnityEngine;

    public class MultiPlayerView : PlayerView
    {
        public override void Awake()
        {
            base.Awake();
            this.gameObject.tag = "Player";
            this.RegisterUpdate();
        }
    }
}
