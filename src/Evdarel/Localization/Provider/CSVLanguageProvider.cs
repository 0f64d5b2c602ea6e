/*
 * Builds the localization maps from the "Localization" text asset in Resources. GetLanguages reads
 * the text, splits it with CSVReader into a jagged array of rows and cells, and then fills
 * per-language maps; parsing must finish before processing, because processing reads the array
 * that parsing fills. The first row supplies the language names, column 0 of each row supplies the
 * key, and each other cell is that key's text in its column's language. UnknownLanguage leads to
 * an empty map being returned; other exceptions propagate.
 */
using Evdarel.Localization.Exceptions;
using Evdarel.Localization.Maps;
using Evdarel.Utilities;
using System;
using System.Linq;
using UnityEngine;

namespace Evdarel.Localization.Provider
{
    public class CSVLanguageProvider : ILanguageProvider
    {
        /// <summary>
        /// Kept between calls, so calling GetLanguages again adds to the same map, and values
        /// already stored for a key are not overwritten.
        /// </summary>
        private LocalizationMap _localMap = new LocalizationMap();
        /// <summary>
        /// Row-major: row 0 is the header row and column 0 holds the keys.
        /// </summary>
        private string[][] _raw2Dcsv;


        private void ParseCSV(string text)
        {
            string[] rawLines = CSVReader.SplitCsvToLines(text, '\n');
            this._raw2Dcsv = new string[rawLines.Length][];
            for (int i = 0; i < rawLines.Length; i++)
            {
                string[] rawCol = CSVReader.SplitCsvLineToCells(rawLines[i], ',');
                this._raw2Dcsv[i] = new string[rawCol.Length];
                for (int j = 0; j < rawCol.Length; j++)
                {
                    this._raw2Dcsv[i][j] = rawCol[j];
                }
            }
        }

        private string GetCSVText()
        {
            TextAsset textObj = Resources.Load<TextAsset>("Localization");
            // ReferenceEquals bypasses Unity's overloaded null comparison; a missing asset yields
            // empty text.
            if (object.ReferenceEquals(textObj, null))
            {
                return string.Empty;
            }

            return textObj.text;
        }

        private void ProcessData()
        {
            // Maps each SystemLanguage enum name to its value; the ContainsKey guard keeps Add
            // from throwing if two values resolve to the same name.
            var allLangs = new System.Collections.Generic.Dictionary<string, SystemLanguage>();
            foreach (SystemLanguage lang in Enum.GetValues(typeof(SystemLanguage)))
            {
                string logName = Enum.GetName(typeof(SystemLanguage), lang);
                if (!object.ReferenceEquals(logName, null))
                {
                    if (!allLangs.ContainsKey(logName))
                    {
                        allLangs.Add(logName, lang);
                    }
                }
            }

            var headers = this._raw2Dcsv[0];
            for (int i = 0; i < this._raw2Dcsv.Length; i++)
            {
                // Start at index 1 as index 0 is the localization name
                for (int j = 1; j < headers.Length; j++)
                {
                    // Rows shorter than the header stop at their last cell.
                    if (j >= this._raw2Dcsv[i].Length)
                    {
                        break;
                    }

                    string key = this._raw2Dcsv[i][0];
                    string locVal = this._raw2Dcsv[i][j];
                    string language = headers[j];
                    // Any header that contains "IGNORE" marks a column that is skipped entirely.
                    if (language.Contains("IGNORE"))
                    {
                        continue;
                    }

                    // Empty cells add nothing, so Get later returns "LOC_MISSING" for that key in
                    // that language rather than falling back to English.
                    if (string.IsNullOrEmpty(language)
                       || string.IsNullOrEmpty(key)
                       || string.IsNullOrEmpty(locVal))
                    {
                        continue;
                    }

                    // Headers must match an enum name exactly and with the same case, for example
                    // "English" or "ChineseSimplified"; other columns are skipped.
                    if (!allLangs.ContainsKey(language))
                    {
                        continue;
                    }

                    SystemLanguage currentLanguage = allLangs[language];
                    if (this._localMap.ContainsKey(currentLanguage))
                    {
                        // When a key repeats, the first row's text wins.
                        if (!this._localMap[currentLanguage].ContainsKey(key))
                        {
                            this._localMap[currentLanguage].Add(key, locVal);
                        }
                    }
                    else
                    {
                        // A language's map is created when its first non-empty cell is found.
                        this._localMap.Add(currentLanguage, new LanguageMap { { key, locVal } });
                    }
                }
            }
        }

        public LocalizationMap GetLanguages()
        {
            try
            {
                string text = this.GetCSVText();
                this.ParseCSV(text);
                this.ProcessData();
                return this._localMap;
            }
            catch (UnknownLanguage)
            {
                return new LocalizationMap();
            }
        }
    }
}
