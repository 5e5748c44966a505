using System;
using System.IO;

namespace Pelnomex.Utils.LogClasses
{
    public enum eloglevel
    {
        debug,
        error
    }

    /// <summary>
    /// A plain text log. UseSensibleDefaults names the file (name.log in folder, a Windows path
    /// read with this system's separator) and the lowest level written; nothing touches the file
    /// or its folder until the first line at or above that level.
    /// </summary>
    public class Log
    {
        private static string _file;
        private static eloglevel _level = eloglevel.debug;

        public static void UseSensibleDefaults(string name, string folder, eloglevel level)
        {
            _file = Path.Combine(folder.Replace('\\', Path.DirectorySeparatorChar), name + ".log");
            _level = level;
        }

        /// <summary>
        /// Appends a line with the time and level; does nothing before UseSensibleDefaults.
        /// </summary>
        public static void LogThis(string text, eloglevel level)
        {
            if (_file == null || level < _level)
            {
                return;
            }
            Directory.CreateDirectory(Path.GetDirectoryName(_file));
            File.AppendAllText(_file, string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, level, text, Environment.NewLine));
        }
    }
}
