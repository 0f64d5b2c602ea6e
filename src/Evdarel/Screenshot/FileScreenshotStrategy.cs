using System;
using System.IO;
using UnityEngine;

namespace Evdarel.Screenshot
{
    /// <summary>
    /// Captures to a file, fixing the extension and adding a number suffix instead of overwriting.
    /// </summary>
    public class FileScreenshotStrategy : IFileScreenshotStrategy
    {
        private readonly int _supersize;
        private readonly string _extension;

        public FileScreenshotStrategy(int supersize = 1, string filepath = "", string extension = ".png")
        {
            Filepath = filepath;
            _supersize = supersize;
            _extension = extension;
        }

        public string Filepath { get; private set; }

        public void TakeScreenshot(Action callback)
        {
            // A wrong extension is replaced, for example "shot.jpg" becomes "shot.png"; a path
            // without one gets it appended.
            if (Path.HasExtension(Filepath)) // Path has extension
            {
                if (Path.GetExtension(Filepath) != _extension) // Extension is not correct
                {
                    // Set correct extension
                    Filepath = Path.ChangeExtension(Filepath, _extension);
                }
            }
            else if (!Filepath.EndsWith(_extension)) // Path does not have extension and doesn't end with the correct one.
            {
                // Add extension
                Filepath += _extension;
            }

            // Expand actual path if not on mobile platform
            if (!Application.isMobilePlatform)
            {
                // Turned into a full path only on desktop platforms; on mobile it stays as given.
                Filepath = Path.GetFullPath(Filepath);
            }

            // Create directory if it doesn't exist.
            if (!Directory.Exists(Path.GetDirectoryName(Filepath)))
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Filepath));
            }


            // Already file with this name exists.
            if (File.Exists(Filepath))
            {
                // The suffix starts at 2, so the second capture is "name 2.png", then "name 3.png"
                // and so on.
                int i = 2;
                string nameToCompare = Filepath.Substring(0, Filepath.Length - _extension.Length);
                while (File.Exists($"{nameToCompare} {i}{_extension}"))
                {
                    i++;
                }
                Filepath = $"{nameToCompare} {i}{_extension}";
            }

            // CaptureScreenshot writes the file later, so the callback may run before the file
            // exists.
            ScreenCapture.CaptureScreenshot(Filepath, _supersize);
            callback.Invoke();
        }
    }
}
