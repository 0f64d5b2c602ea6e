/*
 * Keeps a version string, build number and patch number as one comma-separated line in a text
 * resource, and reads them back from it.
 */
using System;
using System.IO;
using UnityEngine;

namespace CydaNix.Util
{
    public static class AppVersion
    {
        /// <summary>
        /// Splits the loaded text on commas, so "1.2,15,3" yields Version "1.2", BuildNumber 15 and
        /// PatchNumber 3; the text needs at least three parts.
        /// </summary>
        public static VersionObject ReadVersionFile()
        {
            TextAsset t = Resources.Load("version") as TextAsset;
            string fileContent = t.text;
            var words = fileContent.Split(',');
            
            return new VersionObject()
            {
                Version = words[0],
                BuildNumber = int.Parse(words[1]),
                PatchNumber = int.Parse(words[2])
            };
        }

        public static void WriteVersionFile(VersionObject vo)
        {
            string path = Path.Combine(Application.dataPath, "Resources/version.txt");
            StreamWriter writer = new StreamWriter(path);
            writer.WriteLine(String.Format("{0},{1},{2}", vo.Version, vo.BuildNumber, vo.PatchNumber));
            writer.Close();
        }
    }
}
