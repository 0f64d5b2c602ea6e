/*
 * Base MonoBehaviour that hooks a component's virtual On... methods into the frame loops run by
 * MonoParent and into GameModel's game-state events. Each Register method adds its hook once and
 * records it in a flag. Each Unregister method removes the hook only when that flag is set.
 * OnDestroy tears everything down so a destroyed component is not left in MonoParent's lists.
 * Subclasses override the hooks they need and call the matching Register methods, and
 * MonoParent.Instance must already exist when they do.
 */
using System;

namespace Evdarel
{
    using UnityEngine;

    public class MonoListener : MonoBehaviour
    {
        /// <summary>
        /// One flag per subscription: it stops the same delegate from being added twice and skips
        /// removal of one that was never added.
        /// </summary>
        private bool onUpdate;
        private bool onFixedUpdate;
        private bool onLateUpdate;
        private bool onBeforeGameState;
        private bool onGameState;
        private bool onSuperLateUpdate;

        /// <summary>
        /// Overrides should call this base method, or the component stays registered after
        /// destruction and MonoParent keeps calling into it.
        /// </summary>
        public virtual void OnDestroy()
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

        public void RegisterBeforeGameState()
        {
            if (onBeforeGameState) return;
            GameModel.AddOnBeforeGameStateChange(OnBeforeGameStateChange);
            onBeforeGameState = true;
        }

        public void RegisterGameState()
        {
            if (onGameState) return;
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

        public void TearDownListeners()
        {
            // Each call below does nothing when its flag is clear, so this can run repeatedly or
            // on a listener that registered nothing.
            UnregisterUpdate();
            UnregisterFixedUpdate();
            UnregisterLateUpdate();
            UnregisterBeforeGameState();
            UnregisterGameState();
            UnregisterSuperLateUpdate();
        }

        public void UnregisterUpdate()
        {
            if (!onUpdate) return;
            // A new delegate for the same method is passed here; delegate equality compares target
            // and method, so MonoParent finds the one added in RegisterUpdate.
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

        public void UnregisterBeforeGameState()
        {
            if (!onBeforeGameState) return;
            GameModel.RemoveOnBeforeGameStateChange(OnBeforeGameStateChange);
            onBeforeGameState = false;
        }

        public void UnregisterGameState()
        {
            if (!onGameState) return;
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

        public virtual void OnSuperLateUpdate()
        {
        }

        public virtual void OnBeforeGameStateChange(object sender, EventArgs<GameModel.State> e)
        {
        }

        public virtual void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
        }
    }
}
