// Stand-in for Org.Mentalis.Files.IniReader, third-party INI code that no package registry
// serves. Only the members Talmevel's Form1 calls, written from those calls: it really reads and
// writes the INI file. A missing file or key reads as "". With no Section set, keys are read and
// written at the top of the file, before the first [section].
using System;
using System.Collections.Generic;
using System.IO;

namespace Org.Mentalis.Files
{
	public class IniReader
	{
		private string m_Filename;

		public IniReader(string file)
		{
			m_Filename = file;
		}

		public string Section { get; set; }

		public string ReadString(string key)
		{
			List<string> lines = ReadLines();
			int start, end;
			FindSection(lines, out start, out end);
			int i = FindKey(lines, start, end, key);
			if (i < 0)
				return "";
			string line = lines[i];
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		public void Write(string key, int value)
		{
			Write(key, value.ToString());
		}

		public void Write(string key, string value)
		{
			List<string> lines = ReadLines();
			int start, end;
			if (!FindSection(lines, out start, out end))
			{
				lines.Add("[" + Section + "]");
				start = end = lines.Count;
			}
			int i = FindKey(lines, start, end, key);
			if (i >= 0)
				lines[i] = key + "=" + value;
			else
				lines.Insert(end, key + "=" + value);
			File.WriteAllLines(m_Filename, lines.ToArray());
		}

		private List<string> ReadLines()
		{
			return File.Exists(m_Filename) ? new List<string>(File.ReadAllLines(m_Filename)) : new List<string>();
		}

		// start..end is the range of the section's key lines; end stops before trailing blank lines.
		private bool FindSection(List<string> lines, out int start, out int end)
		{
			bool found = string.IsNullOrEmpty(Section);
			start = end = 0;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				bool header = line.StartsWith("[") && line.EndsWith("]");
				if (found && header)
					break;
				if (header && string.Equals(line.Substring(1, line.Length - 2).Trim(), Section, StringComparison.OrdinalIgnoreCase))
				{
					found = true;
					start = end = i + 1;
				}
				else if (found && line.Length > 0)
					end = i + 1;
			}
			return found;
		}

		private static int FindKey(List<string> lines, int start, int end, string key)
		{
			for (int i = start; i < end; i++)
			{
				int eq = lines[i].IndexOf('=');
				if (eq > 0 && string.Equals(lines[i].Substring(0, eq).Trim(), key, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}
	}
}
