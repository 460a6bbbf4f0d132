using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Branevik.Lib.Install
{
	/// <summary>
	/// Reads and writes a Windows INI file with the rules of GetPrivateProfileString and
	/// WritePrivateProfileString, in managed code so that it also runs where there is no kernel32.
	/// </summary>
	public class IniConfigManager
	{
		private readonly string iniPath;

		public IniConfigManager(string iniPath)
		{
			this.iniPath = iniPath;
		}

		public string GetPrivateProfileString(string section, string key, string defaultValue)
		{
			if(!File.Exists(iniPath))
				return defaultValue;
			List<string> lines = new List<string>(File.ReadAllLines(iniPath, Encoding.Default));
			int sectionEnd;
			int keyLine = FindKey(lines, section, key, out sectionEnd);
			if(keyLine < 0)
				return defaultValue;
			string line = lines[keyLine];
			return line.Substring(line.IndexOf('=') + 1).Trim();
		}

		public void WritePrivateProfileString(string section, string key, string value)
		{
			List<string> lines = new List<string>();
			if(File.Exists(iniPath))
				lines.AddRange(File.ReadAllLines(iniPath, Encoding.Default));
			int sectionEnd;
			int keyLine = FindKey(lines, section, key, out sectionEnd);
			if(keyLine >= 0)
				lines[keyLine] = lines[keyLine].Substring(0, lines[keyLine].IndexOf('=')).Trim() + "=" + value;
			else if(sectionEnd >= 0)
				lines.Insert(sectionEnd, key + "=" + value);
			else
			{
				lines.Add("[" + section + "]");
				lines.Add(key + "=" + value);
			}
			File.WriteAllLines(iniPath, lines.ToArray(), Encoding.Default);
		}

		/// <summary>
		/// Returns the line of the key in the section, or -1. sectionEnd is the index after the
		/// section's last non-blank line, or -1 when the section is missing.
		/// </summary>
		private static int FindKey(List<string> lines, string section, string key, out int sectionEnd)
		{
			sectionEnd = -1;
			bool inSection = false;
			for(int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if(line.StartsWith("[") && line.EndsWith("]"))
				{
					inSection = line.Substring(1, line.Length - 2).Trim().Equals(section, StringComparison.OrdinalIgnoreCase);
					if(inSection)
						sectionEnd = i + 1;
					continue;
				}
				if(!inSection || line.Length == 0)
					continue;
				sectionEnd = i + 1;
				int equals = line.IndexOf('=');
				if(!line.StartsWith(";") && equals > 0 && line.Substring(0, equals).Trim().Equals(key, StringComparison.OrdinalIgnoreCase))
					return i;
			}
			return -1;
		}
	}
}
