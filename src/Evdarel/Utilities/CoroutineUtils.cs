/*
 * Coroutine helpers that run an action after a delay in scaled seconds or on the next frame. They
 * do nothing until started with StartCoroutine.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Evdarel.Utilities
{
    public static class CoroutineUtils
    {
        public static IEnumerator ExecuteDelayed(Action action, float delay)
        {
            yield return new WaitForSeconds(delay);
            action.Invoke();
        }
		
        public static IEnumerator TriggerAction(Action trigger)
        {
            yield return null;
            trigger();
        }
    }
}
