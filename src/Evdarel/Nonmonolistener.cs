/*
 * Plain-class counterpart of MonoListener for objects that are not components. It hooks its
 * virtual methods into MonoParent's update lists and GameModel's state events, with one flag per
 * subscription so each hook is added once and removed only if present. Having no OnDestroy, it
 * depends on its owner calling Teardown before dropping it; otherwise MonoParent's delegates keep
 * the object reachable and keep calling it.
 */
using System;

namespace Evdarel
{
    using UnityEngine;

    public class NonMonoListener
    {
        private bool onUpdate;
        private bool onFixedUpdate;
        private bool onLateUpdate;
        /// <summary>
        /// A single flag covers both the before-change and the changed event, which are always
        /// added and removed together.
        /// </summary>
        private bool onGameState;
        private bool onSuperLateUpdate;

        /// <summary>
        /// Entry point for owners; it runs TearDownListeners, so overriding either one changes what
        /// gets released.
        /// </summary>
        public virtual void Teardown()
        {
            TearDownListeners();
        }

        //Register Updates

        public void RegisterUpdate()
        {
            if (onUpdate) return;
            MonoParent.Instance.AddUpdate(OnUpdate);
            onUpdate = true;
        }


        public void RegisterFixedUpdate()
        {
            if (onFixedUpdate) return;
            MonoParent.Instance.AddFixedUpdate(OnFixedUpdate);
            onFixedUpdate = true;
        }

        public void RegisterLateUpdate()
        {
            if (onLateUpdate) return;
            MonoParent.Instance.AddLateUpdate(OnLateUpdate);
            onLateUpdate = true;
        }

        /// <summary>
        /// Unlike MonoListener, there is no separate before-state registration; both GameModel
        /// events are subscribed here.
        /// </summary>
        public void RegisterGameState()
        {
            if (onGameState) return;
            GameModel.AddOnBeforeGameStateChange(OnBeforeGameStateChange);
            GameModel.AddOnGameStateChanged(OnGameStateChanged);
            onGameState = true;
        }

        public void RegisterSuperLateUpdate()
        {
            if (onSuperLateUpdate) return;
            MonoParent.Instance.AddSuperLateUpdate(OnSuperLateUpdate);
            onSuperLateUpdate = true;
        }

        //Unregister Listeners

        public virtual void TearDownListeners()
        {
            // Virtual so subclasses can release more; an override should still call the base to
            // clear the update and state subscriptions.
            UnregisterUpdate();
            UnregisterFixedUpdate();
            UnregisterLateUpdate();
            UnregisterGameState();
            UnregisterSuperLateUpdate();
        }

        public void UnregisterUpdate()
        {
            if (!onUpdate) return;
            MonoParent.Instance.RemoveUpdate(OnUpdate);
            onUpdate = false;
        }

        public void UnregisterFixedUpdate()
        {
            if (!onFixedUpdate) return;
            MonoParent.Instance.RemoveFixedUpdate(OnFixedUpdate);
            onFixedUpdate = false;
        }

        public void UnregisterLateUpdate()
        {
            if (!onLateUpdate) return;
            MonoParent.Instance.RemoveLateUpdate(OnLateUpdate);
            onLateUpdate = false;
        }

        public void UnregisterGameState()
        {
            if (!onGameState) return;
            GameModel.RemoveOnBeforeGameStateChange(OnBeforeGameStateChange);
            GameModel.RemoveOnGameStateChanged(OnGameStateChanged);
            onGameState = false;
        }
        public void UnregisterSuperLateUpdate()
        {
            if (!onSuperLateUpdate) return;
            MonoParent.Instance.RemoveSuperLateUpdate(OnSuperLateUpdate);
            onSuperLateUpdate = false;
        }
        //Listeners

        public virtual void OnUpdate()
        {
        }

        public virtual void OnFixedUpdate()
        {
        }

        public virtual void OnLateUpdate()
        {
        }

        public virtual void OnSuperLateUpdate() { }

        public virtual void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e) { }

        public virtual void OnGameStateChanged(object sender, EventArgs<GameModel.State> e) { }
    }
}
