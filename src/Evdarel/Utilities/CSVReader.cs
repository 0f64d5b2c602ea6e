/*
 * Splits CSV text in two stages: SplitCsvToLines cuts the text into rows and ignores delimiters
 * inside double quotes, then SplitCsvLineToCells cuts each row into cells, strips the surrounding
 * quotes and turns doubled quotes into one.
 */
using System.Collections.Generic;
using System.Text;

namespace Evdarel.Utilities {

    //This is by no means performant and doesn't use everything a CSV could do, but it should work for most cases
    public static class CSVReader {
        public static string[] SplitCsvToLines(string csv, char delimeter = '\n') {
            // Line endings become a single newline first, so rows split on '\n' keep no stray
            // carriage return.
            csv = csv.Replace("\r\n", "\n").Replace("\n\r", "\n");

            var list = new List<string>();
            var line = new StringBuilder();
            var inQuotationBlock = false;
            foreach (var c in csv) {
                if (c == delimeter) {
                    if (!inQuotationBlock) {
                        list.Add(line.ToString());
                        line = new StringBuilder();
                    } else {
                        line.Append(c);
                    }
                    continue;
                }
                line.Append(c);
                // A doubled quote flips the state twice, so escaped quotes do not end a quoted
                // block.
                if (c == '"') {
                    inQuotationBlock = !inQuotationBlock;
                }
            }

            // A trailing newline leaves an empty buffer, so no empty final row is added; blank
            // rows in the middle still come out as empty strings.
            if (line.Length > 0) {
                list.Add(line.ToString());
            }
            return list.ToArray();
        }

        public static string[] SplitCsvLineToCells(string line, char delimeter = ',') {
            var list = new List<string>();
            do {
                if (line.StartsWith("\"")) {
                    line = line.Substring(1);

                    var endQuotationIndex = line.IndexOf("\"");
                    // Skips escaped pairs. For the row "a""b",c the body left after the opening
                    // quote is a""b",c; the first quote, at 1, starts a pair, so the search
                    // resumes at 3 and stops at the closing quote at 4. The cell becomes a"b, and
                    // the +2 below also skips the comma.
                    while (line.IndexOf("\"", endQuotationIndex) == line.IndexOf("\"\"", endQuotationIndex)) {
                        endQuotationIndex = line.IndexOf("\"\"", endQuotationIndex) + 2;
                    }
                    endQuotationIndex = line.IndexOf("\"", endQuotationIndex);
                    list.Add(line.Substring(0, endQuotationIndex).Replace("\"\"", "\""));
                    if (endQuotationIndex + 2 < line.Length) {
                        line = line.Substring(endQuotationIndex + 2);
                    } else {
                        line = string.Empty;
                    }
                } else {
                    if (line.IndexOf(delimeter) == -1 && line.Length > 0) {
                        break;
                    }
                    list.Add(line.Substring(0, System.Math.Max(line.IndexOf(delimeter), 0)).Replace("\"\"", "\""));
                    line = line.Substring(line.IndexOf(delimeter) + 1);
                }
            } while (line.IndexOf(delimeter) != -1); 
            
            // The last cell is added here; after a row such as a, the remainder is empty, so no
            // empty trailing cell is added.
            if (!string.IsNullOrEmpty(line)) {
                if (line.StartsWith("\"") && line.EndsWith("\"")) { 
                    line = line.Substring(1, line.Length -2);
                }

                list.Add(line.Replace("\"\"", "\"")); 
            }

            return list.ToArray();
        }
    }
}
