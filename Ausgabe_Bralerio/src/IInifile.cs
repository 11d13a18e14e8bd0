namespace Ausgabe_Bralerio
{
	/// <summary>
	/// Contract for INI settings: parse a file by path, then read values by section name.
	/// </summary>
	public interface IInifile
	{
		/// <summary>
		/// Parses the specified ini file name.
		/// </summary>
		/// <param name="iniPath">Path to the INI file to parse</param>
		void IniParser(string iniPath);

		/// <summary>
		/// Gets the key.
		/// </summary>
		/// <param name="sectionName">Section to search under for the key you're looking for</param>
		string getKey(string sectionName);
	}
}
