/*
 * Turns query results into export text: semicolon-separated CSV lines, or spreadsheet XML cells.
 * The table and field configuration in listeTabellen drives the work, and findefeld looks up each
 * result column by table and column name. Depending on the matched field's code table, dimension
 * text and data type, a raw value is written as is, reformatted, or swapped for a readable label.
 * Labels come from lookup queries, each on its own connection built from mCon and, where the table
 * has a language column, filtered by mSprache. So mCon, mSprache and listeTabellen must be set
 * before any fill method runs. Each fill method appends to the TCSV or TXML object it is given and
 * returns that same object.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Data;
using FirebirdSql.Data.FirebirdClient;

namespace BelvaTra
{
	public partial class TGenerateFile : I_GenerateFile
	{
		//	 Befehlszeilentrennzeichen in Commando CSV-File
		internal const char trennzeichen = ';';
		FbConnection fbconnection;
		FbDataAdapter dataadapter;
		FbConnection connection = null;
		FbCommand command = null;
		/// <summary>
		/// Connection string for the lookup methods; each of them opens and closes its own
		/// FbConnection with it.
		/// </summary>
		string mCon;                                          //Connectionsstring
		/// <summary>
		/// Language code bound as a parameter in every language-filtered lookup query.
		/// </summary>
		int mSprache;                                         //Sprachencode

		string mStartuppath;
		I_Uebersetzer uebersetzer;
		List<TUebersetzer> uebersetzerliste;
		StreamWriter sr;
		int sortierfelder;
		/// <summary>
		/// Holds TTabellen entries, each with a felder list of TFelder; findefeld, getAnzahlFelder
		/// and get_TTabelle search it by table name.
		/// </summary>
		ArrayList listeTabellen = new ArrayList();


		/// <summary>
		/// Linear search for the first entry whose ind matches; returns an empty string when the
		/// list is null or has no match.
		/// </summary>
		protected string getTextfromUebersetzer(int ind, List<TUebersetzer> liste)
		{
			if (liste != null)
			{
				for (int i = 0; i <= liste.Count -1; i++)
				{
					if (liste[i].ind == ind)
						return liste[i].text;
				}

			}

			return "";
		}

		/// <summary>
		/// Builds a plain SELECT of the configured columns of one table, for example fields A and B
		/// of table T give "Select A,B from T".
		/// </summary>
		protected string generiereSQL(TTabellen itemTabelle)
		{
			string ergebnis = "";

			string tablename = itemTabelle.name;
			ArrayList felder = itemTabelle.felder;
			string fieldsname = "";

			for (int i = 0; i <= felder.Count - 1; i++)
			{
				fieldsname = fieldsname + ((TFelder)felder[i]).db_Fieldname;
				// A field whose name is null adds nothing and no comma, so it is skipped without
				// leaving an empty slot in the list.
				if (((TFelder)felder[i]).db_Fieldname != null) fieldsname = fieldsname + ",";
			}
			// Drops the trailing comma left by the loop; with no named fields the string stays
			// empty and nothing is cut.
			if (fieldsname.Length > 0) fieldsname = fieldsname.Substring(0,fieldsname.Length-1);
			ergebnis = "Select " + fieldsname + " from " + tablename;
			return ergebnis;
		}

		//----------------Entfernt Leerzeichen im Feldnamen des XML - Files------------
		protected string setze_Unterstriche(string text) 
		{
			// Makes a column name usable as a header or element name by turning space, comma,
			// slash, en dash and question mark into underscores, e.g. "Probe Nr/Jahr" becomes
			// "Probe_Nr_Jahr"; null is returned unchanged.
			if (text != null)
			{
				text = text.Replace(' ', '_');
				text = text.Replace(',', '_');
				text = text.Replace('/', '_');
				text = text.Replace('–', '_');
				text = text.Replace('?', '_');
				return text;
			}

			return text;
		}

		//----------------------Anzahl der verwendeten Spalten---------------------
		protected int getAnzahlFelder(string tabelle)
		{
			// Returns the field count of the table with this name, or 0 if none matches; when
			// several entries share the name, the last one wins.
			int anzahl = 0;

			for (int i = 0; i <= listeTabellen.Count - 1; i++)
				if (((TTabellen)(listeTabellen[i])).name.Equals(tabelle)) anzahl = ((TTabellen)(listeTabellen[i])).felder.Count;

			return anzahl;
		}

		//----------------Entfernt alle Toten Zeichen Linefeeds------------
		protected string entferne_CR_LF(string text) 
		{
			// Each CR and LF becomes one space, so "a\r\nb" becomes "a  b" and a value cannot
			// break a CSV record over two lines; null passes through.
			if (text != null)
			{
				text = text.Replace('\r', ' ');
				text = text.Replace('\n', ' ');
			}
			return text;
		}

		/// <summary>
		/// Returns the first TFelder whose db_Fieldname equals feldname within the first table of
		/// that name, typed as object, so callers cast it; null means the column has no
		/// configuration.
		/// </summary>
		protected object findefeld(string tablename,string feldname)
		{
			for (int i = 0; i <= listeTabellen.Count - 1; i++)
			{
				if (((TTabellen)listeTabellen[i]).name.Equals(tablename)) 
				{
					for (int j = 0; j <= ((TTabellen)(listeTabellen[i])).felder.Count - 1; j++)
					{
						// The comparison is called on feldname, so feldname must not be null.
						if (feldname.Equals(((TFelder)((TTabellen)(listeTabellen[i])).felder[j]).db_Fieldname))
						return (TFelder)(((TTabellen)(listeTabellen[i])).felder[j]);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Looks up the text column fieldtext of the first row in table where fieldcode equals
		/// code. For example, ACTIVITY_CLASS is read by ACT_CODE and ACT_LANG and returns
		/// ACT_TITEL. An empty code, no matching row or an empty text all give "-".
		/// </summary>
		protected string getStammbezeichnung(string fieldcode,string fieldsprache,string fieldtext,string table, string code)
		{
			if (code != "")
			{
				DataTable dt;
				FbDataAdapter da = new FbDataAdapter();
				FbConnection connect = new FbConnection(mCon);
				connect.Open();
				dt = new DataTable();
				da.SelectCommand = new FbCommand();
				da.SelectCommand.Connection = connect;
				da.SelectCommand.Parameters.Clear();
				// An empty language column name means the table is searched by code alone;
				// otherwise rows are also restricted to mSprache.
				if (fieldsprache.Equals(""))
				{
					// Table and column names are joined into the SQL text, while the code and
					// language values go in as parameters, one per placeholder, added in
					// placeholder order.
					da.SelectCommand.CommandText = "Select * from " + table + " where " + fieldcode + "=?";
					da.SelectCommand.Parameters.Add("@Code", code);
				}
				else
				{
					da.SelectCommand.CommandText = "Select * from " + table + " where " + fieldcode + "=? and " + fieldsprache + "=?";
					da.SelectCommand.Parameters.Add("@Code", code);
					da.SelectCommand.Parameters.Add("@Sprache", mSprache);
				}
				da.Fill(dt);
				connect.Close();
				// Only the first returned row is used when several match.
				if (dt.Rows.Count > 0)
					if (dt.Rows[0][fieldtext].ToString().Equals("")) return "-";
					else return dt.Rows[0][fieldtext].ToString();
				else
					return "-";
			}
			else return "-";
		}

		/// <summary>
		/// Reads BD_DESCRIPTION from BASICDATATABLE for a field number, code and the current
		/// language; unlike getStammbezeichnung it returns an empty string, not "-", when the code
		/// is empty or nothing is found.
		/// </summary>
		protected string getBezeichnungfromBasicDatatable(int field, string code)
		{
			if (code != "")
			{
				DataTable dt;
				FbDataAdapter da = new FbDataAdapter();
				FbConnection connect = new FbConnection(mCon);
				connect.Open();
				dt = new DataTable();
				da.SelectCommand = new FbCommand();
				da.SelectCommand.Connection = connect;
				da.SelectCommand.Parameters.Clear();
				da.SelectCommand.CommandText = "Select * from BASICDATATABLE where BD_FIELD_NO=? and BD_CODE_NR=? and BD_LANG=?";
				da.SelectCommand.Parameters.Add("@Field", field);
				da.SelectCommand.Parameters.Add("@Code", code);
				da.SelectCommand.Parameters.Add("@Sprache", mSprache);
				// Fill returns the number of rows added, which decides below whether a description
				// exists.
				int datafillresult = da.Fill(dt);
				connect.Close();
				if (datafillresult > 0)
					if (dt.Rows[0]["BD_DESCRIPTION"].ToString().Equals("")) return "";
					else return dt.Rows[0]["BD_DESCRIPTION"].ToString();
				else
					return "";
			}
			else return "";
		}

		/// <summary>
		/// Reads the dimension text VDIM_DIM from VIEWFIELDDIMENS for valid entries (VDIM_VALID=0).
		/// When no row matches, it tries VIEWVDEDIMENS with the same three parameters. An empty
		/// string means nothing was found in either view.
		/// </summary>
		protected string getBezeichnungfromDimTable(int field, string code)
		{
			// Unlike the other lookups this calls Equals on code, so a null code is not accepted
			// here.
			if (!code.Equals(""))
			{
				DataTable dt;
				FbDataAdapter da = new FbDataAdapter();
				FbConnection connect = new FbConnection(mCon);
				connect.Open();
				dt = new DataTable();
				da.SelectCommand = new FbCommand();
				da.SelectCommand.Connection = connect;
				da.SelectCommand.Parameters.Clear();
				da.SelectCommand.CommandText = "Select * from VIEWFIELDDIMENS where VDIM_FIELD=? and VDIM_CODE=? and VDIM_VALID=0 and VDIM_LANG=?";
				da.SelectCommand.Parameters.Add("@Field", field);
				da.SelectCommand.Parameters.Add("@Code", code);
				da.SelectCommand.Parameters.Add("@Sprache", mSprache);
				int datafillresult = da.Fill(dt);
				connect.Close();
				if (datafillresult > 0)
					if (dt.Rows[0]["VDIM_DIM"].ToString().Equals("")) return "";
					else return dt.Rows[0]["VDIM_DIM"].ToString();
				else
				{
                    //Spezialabfrage für VDE_CLASS,die Spaltenwerte nicht in der normalen Dimentable liegen.
                    da.SelectCommand.CommandText = "Select * from VIEWVDEDIMENS where VVDIM_FIELD=? and VVDIM_CODE=? and VVDIM_VALID=0 and VVDIM_LANG=?";
					// This runs after the connection was closed above; a data adapter opens a
					// closed connection for the fill and closes it again, and the three parameters
					// are reused as they are.
					datafillresult = da.Fill(dt);
					if (datafillresult > 0)
						if (dt.Rows[0]["VVDIM_DIM"].ToString().Equals("")) return "";
						else return dt.Rows[0]["VVDIM_DIM"].ToString();
					else
						return "";
				}

			}
			else return "";
		}


		//------------------Sortierung der Daten in CSV Datei eintragen -------------------
		protected TCSV fuelle_mit_Rowdaten(TCSV csv_typ, DataSet ds, string tablename, string zaehler, int zindex)
		{
			// Appends one row (zindex) of the result table named tablename plus zaehler to both
			// the data line (csv) and the header line (csvkopf). Every value and header ends with
			// the separator, the last one included.
			TFelder tf;
			//Spaltenansicht
			DataRowCollection drc = ds.Tables[tablename + zaehler].Rows;
			DataColumnCollection dc = ds.Tables[tablename + zaehler].Columns;
			for (int i = 0; i <= dc.Count - 1; i++)
			{
				// The cast result is used without a null check, so every result column must have
				// an entry in listeTabellen.
				tf = (TFelder)findefeld(tablename, dc[i].ToString());
				if (tf.codetable != "")
				{
					csv_typ.csv = csv_typ.csv + entferne_CR_LF(drc[zindex][dc[i]].ToString()) + trennzeichen;
					csv_typ.csvkopf = csv_typ.csvkopf + setze_Unterstriche(dc[i].ToString()) + trennzeichen;
					// BASICDATATABLE fields get a second column holding the description, e.g.
					// column ST_X gives headers "ST_X;ST_X_Klartext;" and values
					// "code;description;"; any other code table writes only the raw code.
					if (tf.codetable.Equals("BASICDATATABLE"))
					{
						csv_typ.csv = csv_typ.csv + entferne_CR_LF(getBezeichnungfromBasicDatatable(tf.feld_nr, drc[zindex][dc[i]].ToString())) + trennzeichen;
						csv_typ.csvkopf = csv_typ.csvkopf + setze_Unterstriche(dc[i].ToString()+"_Klartext") + trennzeichen;
					}
				}
				else
				{
					csv_typ.csv = csv_typ.csv + entferne_CR_LF(drc[zindex][dc[i]].ToString()) + trennzeichen;
					csv_typ.csvkopf = csv_typ.csvkopf + setze_Unterstriche(dc[i].ToString()) + trennzeichen;
				}
			}
			return csv_typ;
		}

		/// <summary>
		/// Appends one row of the result table named tablename plus zaehler as ss:Cell elements,
		/// each followed by '\n' and '\r'. A column is written only if it has a configuration entry
		/// and its visibility is bearbeitbar or nurAnzeige. When the table is missing or has no
		/// rows, placeholder cells for every configured field are appended instead.
		/// </summary>
		protected TXML fuelleXML_mit_Rowdaten(TXML xml_typ, DataSet ds, string tablename, string zaehler,int zindex)
		{
			TFelder tf;

			//Spaltenansicht
			if (ds.Tables[tablename + zaehler] != null)
			{
				DataRowCollection drc = ds.Tables[tablename + zaehler].Rows;

				//Leere Liste von Feldern abfangen, zuerst wird in den Datarows geholt, sind diese dann 0 holt
				//die Informationen aus der TTabellenliste

				if (drc.Count > 0) 
				{
					DataColumnCollection dc = ds.Tables[tablename + zaehler].Columns;
					for (int i = 0; i <= dc.Count - 1; i++)
					{
						// Result columns without a configuration entry are skipped and produce no
						// cell.
						object temp = findefeld(tablename, dc[i].ToString());
						if (temp != null)
						{
							tf = (TFelder)temp;

							//Einbeziehung Visibility 1 und 3
							if (tf.visibility == TTabellen.bearbeitbar || tf.visibility == TTabellen.nurAnzeige)
								if (tf.dim != null)
								{
									//Dimensionstextinhalt
									xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(drc[zindex][dc[i]].ToString()) + "</ss:Data></ss:Cell>" + '\n' + '\r';
									// A field with dimension text gives two cells: the escaped
									// value, then the dimension text itself.
									xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + tf.dim + "</ss:Data></ss:Cell>" + '\n' + '\r';
								}
								else //Zeitinhalt
									if (dc[i].DataType.ToString().Equals("System.DateTime"))
									{
										// A null date gives one empty cell. A date otherwise
										// becomes date only for type DATE, time only (HH:mm:ss)
										// for the three listed time fields, and date and time for
										// every other field.
										if (!(drc[zindex][dc[i]] is System.DBNull))
											if ("DATE".Equals(tf.datentyp))
											{
												// A configured data type of DATE drops the time
												// part, for example 2014/03/07; any other type keeps
												// it, as a field without one does.
												if (tf.datentyp.Equals("DATE"))
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + ((DateTime)(drc[zindex][dc[i]])).ToString("yyyy/MM/dd") + "</ss:Data></ss:Cell>" + '\n' + '\r';
											}
											else
												if (Array.IndexOf(new string[] { "ST_5027_AC_TIME", "ST_3016_SAMPTIME", "ST_5822_WORKING_TIME" }, tf.db_Fieldname) != -1)
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + ((DateTime)(drc[zindex][dc[i]])).ToString("HH:mm:ss") + "</ss:Data></ss:Cell>" + '\n' + '\r';
												else
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + ((DateTime)(drc[zindex][dc[i]])).ToString("yyyy/MM/dd HH:mm:ss") + "</ss:Data></ss:Cell>" + '\n' + '\r';
										else
											xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + '\n' + '\r';
									}
									else //andere Inhalte
										if (tf.codetable != "")
										{
											// Each code table gets a readable label from its own
											// lookup. Most write the raw code first only when the
											// field is bearbeitbar, so display-only fields show
											// just the label. VDE_CLASS always writes both cells,
											// and DIMENS writes only the label.
											switch (tf.codetable)
											{
												case "DIMENS":
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getBezeichnungfromDimTable(tf.feld_nr, drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "BASICDATATABLE":
													// The raw code cell is written without
													// replaceXMLSonderzeichen, while the label cell
													// below goes through it.
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(tf.feld_nr, drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "ST_0800":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("ST_0802_DID", "", "ST_0804_INTERN_NAME", "ST_0800", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "BAS_0550":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("BAS_0551_STID", "", "BAS_0555_ABBREV", "BAS_0550", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "ACTIVITY_CLASS":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("ACT_CODE", "ACT_LANG", "ACT_TITEL", "ACTIVITY_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "DEVICES_CLASS":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("DEV_CODE", "DEV_LANG", "DEV_SHORT_TITEL", "DEVICES_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "COUNTRY":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("C_NUMBER", "C_LANG", "C_NAME", "COUNTRY", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "ISCO_08":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("IS_CODE", "IS_LANG", "IS_TITEL", "ISCO_08", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "NACE2":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("NAC_CODECLASS", "NAC_LANG", "NAC_TITEL", "NACE2", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "RMM_CLASS":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("RMM_CODE", "RMM_LANG", "RMM_TITEL", "RMM_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "VDE_CLASS":
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("VDE_CODE", "VDE_LANG", "VDE_TITEL", "VDE_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "FILTER_CLASS":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("FIL_CODE_NR", "FIL_LANG", "FIL_TITEL", "FILTER_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "COLLECTION_MEDIA":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("CM_CODE", "CM_LANG", "CM_TITEL", "COLLECTION_MEDIA", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												case "ANALYTICAL_CLASS":
													if (tf.visibility == TTabellen.bearbeitbar) xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + drc[zindex][dc[i]].ToString() + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("AC_CODE", "AC_LANG", "AC_TITEL", "ANALYTICAL_CLASS", drc[zindex][dc[i]].ToString())) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
												// An unlisted code table still yields two cells, the
												// value and a cell holding a single apostrophe,
												// which keeps its cell count the same as the listed
												// tables that write both code and label.
												default:
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + tausche_LF(drc[zindex][dc[i]].ToString()) + "</ss:Data></ss:Cell>" + '\n' + '\r';
													xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">'</ss:Data></ss:Cell>" + '\n' + '\r';
													break;
											}
										}
										else //Inhalt simple Übergabe des Textes
											xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + tausche_LF(drc[zindex][dc[i]].ToString()) + "</ss:Data></ss:Cell>" + '\n' + '\r';
						}
					
						
					}
				}
				else //Wenn leere Datenzeilen vorhanden sind, trotzdem leere Spalten merken 
				{
					// With a table but zero rows, one cell from setze_leere_feld is appended per
					// configured field, keeping the columns of the other rows in step.
					TTabellen tt = get_TTabelle(listeTabellen, tablename);
					if (tt.felder != null)
					{
						for (int i = 0; i <= tt.felder.Count - 1; i++)
						{
							xml_typ.xml = xml_typ.xml + setze_leere_feld((TFelder)tt.felder[i]);
						}
					}
				}
			}
			else //keine Daten vorhanden
			{
				// Same fallback when the DataSet has no table of that name at all.
				TTabellen tt = get_TTabelle(listeTabellen, tablename);
				if (tt.felder != null)
				{
					for (int i = 0; i <= tt.felder.Count - 1; i++)
					{
						xml_typ.xml = xml_typ.xml + setze_leere_feld((TFelder)tt.felder[i]);
					}
				}
			}

			// The same TXML object is returned with the new cells appended, so a caller can chain
			// calls for further rows or tables.
			return xml_typ;
		}
	}
}
