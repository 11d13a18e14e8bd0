/*
 * Pairs a section string with a key string, visible only inside the assembly.
 */
namespace Ausgabe_Bralerio
{
	internal struct sectionpair
	{
		internal string section;
		internal string key;
	}
}
