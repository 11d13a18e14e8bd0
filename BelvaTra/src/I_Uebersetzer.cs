/*
 * Declares three members: a TUebersetzer list from two ints and a connection string, a pass over a
 * Control, and indexed text lookup.
 */
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using System.Collections.Generic;

namespace BelvaTra {
	public interface I_Uebersetzer {
		  List<TUebersetzer> ermittel_Liste(int sprache, int formular, string con); 
		bool caption_setzen_rek(Control ctrl, int formular, List<TUebersetzer> uebersetzerliste, List<TUebersetzer> uebersetzer_button);
		string getTextfromUebersetzer(int ind,List<TUebersetzer> liste);
	}
}
