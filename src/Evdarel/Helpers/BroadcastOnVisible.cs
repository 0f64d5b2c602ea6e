/*
 * Tracks whether any camera has ever seen this object's renderer and whether one sees it now,
 * using Unity's visibility callbacks. It raises an event on the first sighting and on every
 * change.
 */
using System;
using UnityEngine;

namespace Evdarel.Helpers
{
    /// <summary>
    /// Broadcasts when the screen is first visible and if it becomes invisible or visible again
    /// </summary>
    public class BroadcastOnVisible : MonoBehaviour
    {
        public event Action OnVisibleOnce;
        public event Action OnVisibilityChanged;
        
        public bool WasOnceVisible { get; private set; }
        public bool IsVisible { get; private set; }
        /// <summary>
        /// Events are raised only when this is true; the two flags update either way.
        /// </summary>
        public bool broadcastStatus= false;

        public void Awake()
        {
            WasOnceVisible = false;
            IsVisible = false;
        }
        
        public void OnBecameVisible()
        {
            // On the first sighting, OnVisibleOnce is raised before OnVisibilityChanged.
            if (!WasOnceVisible)
            {
                WasOnceVisible = true;
                if(broadcastStatus && OnVisibleOnce != null)
                {
                    OnVisibleOnce();
                }
            }

            IsVisible = true;
            if(broadcastStatus && OnVisibilityChanged != null)
            {
                OnVisibilityChanged();
            }
        }

        private void OnBecameInvisible()
        {
            IsVisible = false;
            if (broadcastStatus && OnVisibilityChanged != null)
            {
                OnVisibilityChanged();
            }
        }
    }
}
