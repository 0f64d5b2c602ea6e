/*
 * Saves the screenshot as a file through the data-path strategy. A coroutine on MonoParent then
 * waits for the file and adds it to the Steam screenshot library. It sets the location from the
 * localized current layer name and tags the local user when the player is on screen. The caller's
 * callback runs when that coroutine ends.
 */
using Evdarel.Localization.Exceptions;
using Steamworks;
using System.Collections;
using UnityEngine;

namespace Evdarel.Screenshot
{
    public class SteamScreenshotStrategy : IScreenshotStrategy
    {
        private readonly int _superSize;

        public SteamScreenshotStrategy(int superSize)
        {
            _superSize = superSize;
        }

        public void TakeScreenshot(System.Action callback)
        {
            var localCallback = callback;
            var defaultStrategy = ScreenshotStrategyFactory.CreateDataPathStrategy(_superSize) as IFileScreenshotStrategy;

            defaultStrategy.TakeScreenshot(() =>
            {
                // The file strategy calls back right after requesting the capture, which can be
                // before the file is on disk, so the coroutine polls each frame until the file
                // exists.
                MonoParent.Instance.StartCoroutine(WaitForFile(defaultStrategy.Filepath, localCallback));
            });
        }

        private IEnumerator WaitForFile(string path, System.Action callback)
        {
            yield return new WaitUntil(() => System.IO.File.Exists(path));
            // The finally block runs the callback on every exit, including the early break when
            // Steam is not initialized and any exception from the Steam calls, so ScreenshotHelper
            // can finish.
            try
            {
                if (!(SteamManager.Initialized))
                {
                    yield break;
                }

                // The reported size is the screen size times supersize: a 1920 by 1080 screen with
                // supersize 2 gives 3840 by 2160.
                var handle = SteamScreenshots.AddScreenshotToLibrary(path, null, Screen.width * _superSize, Screen.height * _superSize);
                AddLocation(handle);
                TagUser(handle);
            }
            finally
            {
                callback();
            }
        }

        private void AddLocation(ScreenshotHandle handle)
        {
            try
            {
                var locationKey = GameView.Instance.LevelView.CurrentLayerName;
                var location = GameView.Instance.LanguageManager.Get(locationKey);
                SteamScreenshots.SetLocation(handle, location);
            }
            catch (LocalizationNotFound)
            {
                // it's fine
            }
        }

        private void TagUser(ScreenshotHandle handle)
        {
            var camera = GameView.Instance.MainCamera.GetComponent<Camera>();
            var player = GameView.Instance.LevelView.Player0;

            var pos = camera.WorldToViewportPoint(player.transform.position);
            // Viewport values from 0 to 1 on both axes count as inside the view, so a player at
            // (0.5, 1.2) is off screen and not tagged.
            var isInCameraX = pos.x >= 0 && pos.x <= 1;
            var isInCameraY = pos.y >= 0 && pos.y <= 1;

            var isOnScreen = isInCameraX && isInCameraY;

            if (isOnScreen)
            {
                var playerSteamID = SteamUser.GetSteamID();
                SteamScreenshots.TagUser(handle, playerSteamID);
            }
        }
    }

}
