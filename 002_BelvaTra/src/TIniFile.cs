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
}
