/*
 * Shared base for special abilities attached to a sky actor, with the model and controller types
 * given as generics. The IsActive property turns state changes into OnActivateAbility and
 * OnDeactivateAbility calls. For player owners, left bumper presses go to the abstract
 * OnSpecialAbility handler, and Teardown removes that subscription.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public abstract class BaseSpecialAbilityView<M, C> : BaseNonMonoView<M, C>,ISpecialAbility
        where M : BaseSpecialAbilityModel, new()
        where C : BaseController<M>, new()
    {
        protected abstract void OnSpecialAbility(object sender, EventArgs<bool> e);

        #region state handling

        private bool _isActive;

        #endregion

        #region accessors

        protected virtual bool IsActive
        {
            get { return _isActive; }
            // Callbacks fire only on a real transition and run before the new value is stored, so
            // inside them IsActive still reads the old value.
            set
            {
                if (_isActive && !value)
                    OnDeactivateAbility();
                else if (!_isActive && value)
                    OnActivateAbility();
                _isActive = value;
            }
        }

        protected ISkyActorView Owner { get; private set; }

        protected Rigidbody Rigidbody
        {
            get { return Owner.myRigidbody; }
        }

        #endregion

        protected BaseSpecialAbilityView(ISkyActorView owner)
        {
            Owner = owner;

            var player = owner as PlayerView;
            if (player != null)
                player.OnLeftBumper += OnSpecialAbility;
        }

        public virtual void OnActivateAbility()
        {
            GameScreen.Instance.FlashSpecialAbility(Model.AbilityType, 2f);
        }

        public virtual void OnDeactivateAbility()
        {
        }

        public virtual void Teardown()
        {
            base.Teardown();
            // Forcing IsActive to false runs OnDeactivateAbility if the ability was still active.
            IsActive = false;

            var player = Owner as PlayerView;
            if (player != null)
                player.OnLeftBumper -= OnSpecialAbility;
        }
    }
}
