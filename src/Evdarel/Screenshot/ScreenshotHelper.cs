/*
 * Takes a screenshot through a short-lived GameObject whose ScreenshotTaker drives the work from
 * LateUpdate over several frames. It raises OnBeforeScreenshot and hands the capture to the
 * strategy from ScreenshotStrategyFactory. Once the strategy's callback has fired, it raises
 * OnScreenshotDone and destroys itself.
 */
using System;
using UnityEngine;
using JetBrains.Annotations;

namespace Evdarel.Screenshot
{
    public static class ScreenshotHelper
    {
        public static event System.Action OnBeforeScreenshot;
        public static event System.Action OnScreenshotDone;

        public static void TakeScreenshot(int supersize)
        {
            var go = new GameObject("ScreenshotTaker");
            var component = go.AddComponent<ScreenshotTaker>();
            component.Strategy = ScreenshotStrategyFactory.Create(supersize);
        }

        private class ScreenshotTaker : MonoBehaviour
        {
            private bool _captured = false;
            private bool _requestedScreenshot = false;

            public IScreenshotStrategy Strategy { get; set; }

            [UsedImplicitly]
            private void LateUpdate()
            {
                // Checked before the request so that the done event and destruction happen on a
                // later frame than the request, including when the strategy calls back only after
                // a coroutine.
                if (this._captured)
                {
                    OnScreenshotDone?.Invoke();
                    Destroy(this.gameObject);
                    return;
                }

                if (!this._requestedScreenshot)
                {
                    this._requestedScreenshot = true;
                    OnBeforeScreenshot?.Invoke();

                    this.Strategy.TakeScreenshot(() => _captured = true);
                }
            }
        }
    }
}
