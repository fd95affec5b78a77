using System;
using System.Collections.Generic;
using System.IO;

namespace TakeOwnershipEx
{
    // Reads and writes an INI file; sections and keys match without regard to case, as Windows' own
    // INI functions do.
    public class IniFile
    {
        private string path;

        public IniFile(string INIPath)
        {
            path = INIPath;
        }

        public string IniReadValue(string Section, string Key)
        {
            foreach (string entry in GetKeys(Section))
            {
                int pos = entry.IndexOf('=');
                if (pos >= 0 && SameName(entry.Substring(0, pos), Key))
                    return entry.Substring(pos + 1).Trim();
            }
            return "";
        }

        // A null value removes the key.
        public void IniWriteValue(string Section, string Key, string Value)
        {
            List<string> lines = ReadLines();
            int section = FindSection(lines, Section);
            if (section < 0)
            {
                if (Value == null)
                    return;
                lines.Add("[" + Section + "]");
                section = lines.Count - 1;
            }

            int insertAt = section + 1;
            for (int i = section + 1; i < lines.Count && !IsSection(lines[i]); i++)
            {
                int pos = lines[i].IndexOf('=');
                if (pos >= 0 && SameName(lines[i].Substring(0, pos), Key))
                {
                    lines.RemoveAt(i);
                    insertAt = i;
                    break;
                }
                if (lines[i].Trim().Length > 0)
                    insertAt = i + 1;
            }

            if (Value != null)
                lines.Insert(insertAt, Key + "=" + Value);
            File.WriteAllLines(path, lines.ToArray());
        }

        // The section's entries as "key=value", in file order.
        public string[] GetKeys(string Section)
        {
            List<string> lines = ReadLines();
            List<string> keys = new List<string>();
            int i = FindSection(lines, Section);
            if (i >= 0)
            {
                for (i++; i < lines.Count && !IsSection(lines[i]); i++)
                {
                    string line = lines[i].Trim();
                    if (line.Length > 0 && !line.StartsWith(";"))
                        keys.Add(line);
                }
            }
            return keys.ToArray();
        }

        private List<string> ReadLines()
        {
            if (!File.Exists(path))
                return new List<string>();
            return new List<string>(File.ReadAllLines(path));
        }

        private static int FindSection(List<string> lines, string Section)
        {
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i].Trim();
                if (IsSection(line) && line.EndsWith("]") && SameName(line.Substring(1, line.Length - 2), Section))
                    return i;
            }
            return -1;
        }

        private static bool IsSection(string line)
        {
            return line.Trim().StartsWith("[");
        }

        private static bool SameName(string name, string other)
        {
            return string.Equals(name.Trim(), other.Trim(), StringComparison.OrdinalIgnoreCase);
        }
    }
}
