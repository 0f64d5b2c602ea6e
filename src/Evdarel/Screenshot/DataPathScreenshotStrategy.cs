/*
 * Points the file screenshot strategy at a Screenshots folder next to the application's data
 * folder and creates that folder if it is missing. The file name is built from the current quality
 * level's name and the local date and time to the minute, with no zero padding.
 */
using System;
using System.IO;
using UnityEngine;

namespace Evdarel.Screenshot
{
    public class DataPathScreenshotStrategy : FileScreenshotStrategy
    {
        /// <summary>
        /// FullPath is read once here, so the timestamp is when the strategy is built. Two shots in
        /// the same minute share a base name, and FileScreenshotStrategy appends " 2" to the
        /// second.
        /// </summary>
        public DataPathScreenshotStrategy(int supersize = 1) : base(supersize, FullPath)
        {
        }

        private static string FullPath
        {
            get
            {
                var Directory = Application.dataPath + "/../Screenshots/";

                if (!System.IO.Directory.Exists(Directory))
                {
                    System.IO.Directory.CreateDirectory(Directory);
                }

                string qualityString = QualitySettings.names[QualitySettings.GetQualityLevel()];

                var s = new System.Text.StringBuilder();
                s.Append(Directory);
                s.Append($"Screenshot_");
                s.Append(qualityString);
                s.Append($"_");
                s.Append(DateTime.Now.Year);
                s.Append($"-");
                s.Append(DateTime.Now.Month);
                s.Append($"-");
                s.Append(DateTime.Now.Day);
                s.Append($" at ");
                s.Append(DateTime.Now.Hour);
                s.Append($"-");
                s.Append(DateTime.Now.Minute);

                return s.ToString();
            }
        }
    }
}
