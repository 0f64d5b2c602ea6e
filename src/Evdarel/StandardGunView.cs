/*
 * Fires the standard gun with a short rumble and keeps a set of objects visible according to
 * selection while the state is LEVEL. SetOwner subscribes to an owning PlayerView's weapon-change
 * event and records this in the model, so OnDestroy knows to unsubscribe. Those objects are
 * toggled again on every game state change and every weapon change.
 */
using UnityEngine;

namespace Evdarel
{
    public class StandardGunView : WeaponView<StandardGunModel, WeaponController<StandardGunModel>>
    {
        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            if(owner is PlayerView)
            {
                var pView = owner as PlayerView;
                pView.Vibrate(0.2f, 0.2f, 0.15f, RumbleTypeEnum.WEAPON);
            }
            if (owner is PlayerCoopView)
            {
                var pView = owner as PlayerCoopView;
                CoopPlayer cPlayer = getCoopPlayerOnWeapon();
                // The co-op rumble goes to the controller of the player found on this weapon.
                pView.Vibrate(0.2f, 0.2f, RumbleTypeEnum.BOTH, cPlayer.Controller);
            }

            base.InstantiateShot(rot, damageAmplifier);

        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            // Outside LEVEL every listed object is hidden. In LEVEL each one follows the model's
            // selection flag.
            if (e.Value != GameModel.State.LEVEL)
            {
                foreach (var item in Model.OnlyActiveWhenSelected)
                {
                    item.SetActive(false);
                }
            }
            else
            {
                foreach (var item in Model.OnlyActiveWhenSelected)
                {
                    item.SetActive(Model.IsCurrentlySelected);
                }
            }

            base.OnGameStateChanged(sender, e);
        }

        public override void SetOwner(ISkyActorView owner)
        {
            if (owner is PlayerView)
            {
                (owner as PlayerView).OnWeaponChanged += onWeaponChanged;
                // Marks that OnDestroy must remove this handler from the owner.
                Model.WeaponChangeRegistered = true;
            }

            base.SetOwner(owner);
        }

        void onWeaponChanged(object sender, EventArgs<Sprite, float> e)
        {
            // Weapon changes are ignored outside LEVEL, where the state handler keeps these
            // objects hidden.
            if (GameView.Instance.CurrentState == GameModel.State.LEVEL)
            {
                foreach (var item in Model.OnlyActiveWhenSelected)
                {
                    if (item == null)
                        continue;
                    // Each object is set to the opposite of the model's current selection flag,
                    // and null entries are skipped.
                    item.SetActive(!Model.IsCurrentlySelected);
                }
            }
        }

        public override void OnDestroy()
        {

            if (Model.WeaponChangeRegistered)
            {

                (owner as PlayerView).OnWeaponChanged -= onWeaponChanged;
            }
            
            base.OnDestroy();
        }
    }
}
