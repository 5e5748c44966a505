using System;
using System.Collections.Generic;
using System.IO;

namespace Pelnomex.Utils.FileClasses
{
    /// <summary>
    /// The sections and keys of an INI file, read once. Section and key names are not case
    /// sensitive; lines starting with ';' are comments.
    /// </summary>
    public class IniStructure
    {
        private readonly Dictionary<string, Dictionary<string, string>> _sections =
            new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Reads the file; null when it does not exist.
        /// </summary>
        public static IniStructure ReadIni(string path)
        {
            if (!File.Exists(path))
            {
                return null;
            }
            var ini = new IniStructure();
            var section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            ini._sections[""] = section;
            foreach (string raw in File.ReadAllLines(path))
            {
                string line = raw.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    string name = line.Substring(1, line.Length - 2).Trim();
                    if (!ini._sections.TryGetValue(name, out section))
                    {
                        section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                        ini._sections[name] = section;
                    }
                }
                else if (line.IndexOf('=') > 0 && !line.StartsWith(";"))
                {
                    int eq = line.IndexOf('=');
                    section[line.Substring(0, eq).Trim()] = line.Substring(eq + 1).Trim();
                }
            }
            return ini;
        }

        /// <summary>
        /// The key's value; null when the section or key is missing.
        /// </summary>
        public string GetValue(string section, string key)
        {
            Dictionary<string, string> keys;
            string value;
            if (_sections.TryGetValue(section, out keys) && keys.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }
    }
}
