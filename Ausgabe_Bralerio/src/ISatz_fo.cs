/*
 * Interface of three members: an ArrayList lookup by user and connection, a MemoryStream builder,
 * and a path setter.
 */
using System.IO;
using System.Collections;

namespace Ausgabe_Bralerio
{
	public interface ISatz_fo
	{
		ArrayList ermittelRechte(string user, string con);

		MemoryStream Protokoll_Messerie_XML(
			int aMID,
			string aCon,
			int aSprache,
			string path,
			string aUser
		);

		void setzePath(string path);
	}
}
