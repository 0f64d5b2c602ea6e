/*
 * Turns the CSV text asset into AchievementDataModel entries for the achievement manager. It skips
 * the header row and any row whose first cell is empty. Missing trailing cells fall back: the name
 * to the ID, the description to an empty string, and the data type and maximum to their defaults.
 */
using System;
using System.Collections.Generic;
using Evdarel.Utilities;
using UnityEngine;

namespace Evdarel.Achievements.Framework.Provider
{
    // Reads the "Achievements" text asset in Resources: a header row, then
    // ID,Name,Description,StatDataType,MaxValue per achievement.
    public class CSVAchievementProvider : IAchievementProvider
    {
        public IList<AchievementDataModel> GetAchievements()
        {
            var list = new List<AchievementDataModel>();
            TextAsset textObj = Resources.Load<TextAsset>("Achievements");
            // A missing asset gives an empty list instead of an error.
            if (object.ReferenceEquals(textObj, null))
            {
                return list;
            }
            string[] lines = CSVReader.SplitCsvToLines(textObj.text, '\n');
            for (int i = 1; i < lines.Length; i++)
            {
                string[] cells = CSVReader.SplitCsvLineToCells(lines[i], ',');
                if (cells.Length == 0 || string.IsNullOrEmpty(cells[0]))
                {
                    continue;
                }
                var data = new AchievementDataModel { ID = cells[0].Trim() };
                data.Name = cells.Length > 1 ? cells[1] : data.ID;
                data.Description = cells.Length > 2 ? cells[2] : string.Empty;
                if (cells.Length > 3 && !string.IsNullOrEmpty(cells[3]))
                {
                    // The type name is matched ignoring case, so "int" and "Int" both work. A name
                    // that matches no StatDataType makes Enum.Parse throw.
                    data.DataType = (StatDataType)Enum.Parse(typeof(StatDataType), cells[3].Trim(), true);
                }
                if (cells.Length > 4 && !string.IsNullOrEmpty(cells[4]))
                {
                    // Surrounding spaces are trimmed before parsing. A cell that isn't a whole
                    // number makes int.Parse throw.
                    data.MaxValue = int.Parse(cells[4].Trim());
                }
                list.Add(data);
            }
            return list;
        }
    }
}
