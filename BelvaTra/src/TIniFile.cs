using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace BelvaTra {
	public interface IInifile
	{
		/// <summary>
		/// Reads the file at iniPath; setKey changes take effect on disk only after SaveSettings.
		/// </summary>
		void IniParser(string iniPath);
		string getKey(string sectionName);
		void setKey(string settingName, string settingInhalt); 
		void SaveSettings(string iniPath);
	} 

	/// <summary>
	/// Pairs a section name with one key.
	/// </summary>
	internal struct sectionpair
	{
		internal string section;
		internal string key;
	}

	/// <summary>
	/// INI file of [section] lines and key=value lines; keys are found by name in any section.
	/// </summary>
	public class TIniFile : IInifile
	{
		private List<sectionpair> keys = new List<sectionpair>();
		private Dictionary<sectionpair, string> values = new Dictionary<sectionpair, string>();

		public void IniParser(string iniPath)
		{
			string section = "";
			foreach (string line in File.ReadAllLines(iniPath))
			{
				string zeile = line.Trim();
				if (zeile.StartsWith("[") && zeile.EndsWith("]"))
					section = zeile.Substring(1, zeile.Length - 2).Trim();
				else if (zeile.IndexOf('=') > 0)
				{
					sectionpair pair;
					pair.section = section;
					pair.key = zeile.Substring(0, zeile.IndexOf('=')).Trim();
					if (!values.ContainsKey(pair)) keys.Add(pair);
					values[pair] = zeile.Substring(zeile.IndexOf('=') + 1).Trim();
				}
			}
		}

		/// <summary>
		/// The value of the key, "" for an empty value, null for a key that the file does not hold.
		/// </summary>
		public string getKey(string sectionName)
		{
			foreach (sectionpair pair in keys)
				if (pair.key == sectionName) return values[pair];
			return null;
		}

		/// <summary>
		/// Changes the key where it stands, or adds it to the last section.
		/// </summary>
		public void setKey(string settingName, string settingInhalt)
		{
			foreach (sectionpair pair in keys)
				if (pair.key == settingName)
				{
					values[pair] = settingInhalt;
					return;
				}
			sectionpair neu;
			neu.section = keys.Count > 0 ? keys[keys.Count - 1].section : "";
			neu.key = settingName;
			keys.Add(neu);
			values[neu] = settingInhalt;
		}

		public void SaveSettings(string iniPath)
		{
			List<string> zeilen = new List<string>();
			List<string> sections = new List<string>();
			foreach (sectionpair pair in keys)
				if (!sections.Contains(pair.section)) sections.Add(pair.section);
			foreach (string section in sections)
			{
				if (section != "") zeilen.Add("[" + section + "]");
				foreach (sectionpair pair in keys)
					if (pair.section == section) zeilen.Add(pair.key + "=" + values[pair]);
			}
			File.WriteAllLines(iniPath, zeilen.ToArray());
		}
	}
}
