/*
 * Keeps only a path. Each read scans the whole file again as UTF-8. Each write loads every line,
 * changes or adds one line, and rewrites the whole file as UTF-8 without a byte order mark. Reads
 * and writes stay consistent with each other: both find a section by its trimmed bracketed header
 * and a key by the text before the first '='.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Allano
{
    /// <summary>
    /// Reads and writes one INI file in managed code: sections in [brackets], key=value lines,
    /// names compared without case. A missing file, section or key reads as "".
    /// </summary>
    public class INIManager
    {
        private readonly string path;

        public INIManager(string iniPath)
        {
            path = iniPath;
        }

        public string GetPrivateString(string section, string key)
        {
            if (!File.Exists(path)) return "";
            bool inSection = false;
            // Every line starting with "[" switches the current section on or off. Lines before
            // the first header are never matched, and the first matching key in a matching section
            // wins.
            foreach (string raw in File.ReadAllLines(path, Encoding.UTF8))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                    inSection = string.Equals(line.Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase);
                else if (inSection && line.Contains("=") && string.Equals(line.Substring(0, line.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase))
                    return line.Substring(line.IndexOf('=') + 1).Trim();
            }
            return "";
        }

        public void WritePrivateString(string section, string key, string value)
        {
            List<string> lines = File.Exists(path) ? new List<string>(File.ReadAllLines(path, Encoding.UTF8)) : new List<string>();
            // Only the first header matching the section, ignoring case, is updated.
            int sectionLine = lines.FindIndex(l => string.Equals(l.Trim().Trim('[', ']'), section, StringComparison.OrdinalIgnoreCase) && l.Trim().StartsWith("["));
            if (sectionLine < 0)
            {
                // A missing section is appended at the end of the file together with its key.
                lines.Add("[" + section + "]");
                lines.Add(key + "=" + value);
            }
            else
            {
                // The section runs until the next header or the end of the file. With the header
                // at index 2 and the next header at 5, the key is searched in indexes 3 and 4
                // only.
                int end = lines.FindIndex(sectionLine + 1, l => l.Trim().StartsWith("["));
                if (end < 0) end = lines.Count;
                int keyLine = lines.FindIndex(sectionLine + 1, end - sectionLine - 1, l => l.Contains("=") && string.Equals(l.Substring(0, l.IndexOf('=')).Trim(), key, StringComparison.OrdinalIgnoreCase));
                // A replaced line is rewritten as key=value, so its old spacing and key casing are
                // lost.
                if (keyLine >= 0) lines[keyLine] = key + "=" + value;
                else lines.Insert(end, key + "=" + value);
            }
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }
    }
}
