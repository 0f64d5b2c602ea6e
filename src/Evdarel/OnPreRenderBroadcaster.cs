/*
 * Forwards this camera's OnPreRender callback, raised just before it renders, to both a C# event
 * and an inspector-wired UnityEvent, skipping either one that is null.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Evdarel
{
    public class OnPreRenderBroadcaster : MonoBehaviour
    {
        public event Action OnCameraPreRender;
        public UnityEvent UnityOnCameraPreRender;

        private void OnPreRender()
        {
            if (OnCameraPreRender != null)
            {
                OnCameraPreRender();
            }

            if (UnityOnCameraPreRender != null)
            {
                UnityOnCameraPreRender.Invoke();
            }
        }
    }
}
