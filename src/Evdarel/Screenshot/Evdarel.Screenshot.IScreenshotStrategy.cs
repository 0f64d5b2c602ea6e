/*
 * This screenshot contract has a single method that takes a parameterless Action callback.
 */
using System;

namespace Evdarel.Screenshot
{
    public interface IScreenshotStrategy
    {
        void TakeScreenshot(Action callback);
    }
}
