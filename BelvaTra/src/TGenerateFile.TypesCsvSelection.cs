/*
 * Builds exports from a Firebird database for each ID in liste_Messserien and drives a Telerik
 * tree of selectable fields. generiereCSV walks the TTabellen entries registered in the shared
 * listeTabellen field, queries per ID and per activity row through the connection string in mCon,
 * and gathers header and data lines into a TCSV. writeDateien copies stored BLOBs into files under
 * a folder. populateTreeview and exportToXmlCheckedNodes move a tree to and from XML, the latter
 * through the shared sr writer, and setzeIDFelder sets node states from the TFelder value each
 * node carries.
 */
using System;
using System.IO;
using System.Data;
using System.Windows.Forms;
using System.Collections;
using Telerik.WinControls.UI;
using System.Xml;
using FirebirdSql.Data.FirebirdClient;
using System.Collections.Generic;

namespace BelvaTra {
	/// <summary>
	/// Field entry held as a tree node's Value; setzeIDFelder reads visibility, enabled and
	/// selected from it, and TFelderComparer orders entries by sort_nr.
	/// </summary>
	public struct TFelder {
	internal string name;
	internal string codetable;
	internal string db_Fieldname;
	internal string tabelle;
	internal string idfeld_name;
	/// <summary>
	/// Compared in setzeIDFelder with 1 (TTabellen.bearbeitbar) and 2; any other value leaves
	/// Checked and Enabled as set before.
	/// </summary>
	internal int visibility;
	internal int feld_nr;
	internal string dim;
	internal int sort_nr;
	internal string datentyp;
	internal string wherestr;
	internal bool enabled;
	internal bool selected;
	}
	
	/// <summary>
	/// Registered table: generiereCSV finds entries by name and filters their query on the
	/// idfeld_name column with the current ID.
	/// </summary>
	public struct TTabellen {
	internal string name;
	internal ArrayList felder;
	internal string idfeld_name;
	internal string wherestr;
	internal const int bearbeitbar = 1;
	internal const int nurAnzeige = 3;
	}
	public struct TXML {
		internal string schema;
		internal string xml;
	}
	/// <summary>
	/// Built in parallel: each data line in csv gets its own header line in csvkopf.
	/// </summary>
	public struct TCSV {
		internal string csvkopf;
		internal string csv;
	}
	
	
	
	#region interface I_GenerateFile
	public interface I_GenerateFile {
		ArrayList getFelder (string name);
		void setTabelle (string name, ArrayList aliste, string idfeld_name, string wherestr);
		void entferneTabelle(string name);
		DataTable fuelle_Baum_Select (string sortierkriterium);
		TXML generiereXML(string sortierkriterium, ArrayList liste_Messserien);
		TCSV generiereCSV(string sortierkriterium, ArrayList liste_Messserien);
		RadTreeView setzeIDFelder(RadTreeNodeCollection anodes, RadTreeView atree, bool selected);
		void leereTabellen();
		void writeDateien(ArrayList liste_Messserien, string path);
		RadTreeView populateTreeview(RadTreeView tv, String filename);
		void exportToXmlCheckedNodes(RadTreeView tv, string sortierkriterium, string filename);
	}
	#endregion
	



	#region Sort interface
	/// <summary>
	/// Orders boxed TFelder ascending by sort_nr; any other element type makes the cast throw
	/// InvalidCastException.
	/// </summary>
	internal class TFelderComparer : IComparer
	{
		public int Compare(object obj1, object obj2)
		{
			TFelder felder1 = (TFelder) obj1;
			TFelder felder2 = (TFelder) obj2;
			return felder1.sort_nr.CompareTo(felder2.sort_nr);
		}

	}
	#endregion

		
	public partial class TGenerateFile : I_GenerateFile{

		/// <summary>
		/// Only the "ACTIVITY" criterion produces lines; any other criterion, or a null list,
		/// returns empty csv and csvkopf.
		/// </summary>
		public TCSV generiereCSV(string sortierkriterium, ArrayList liste_Messserien) {
			string query, idfeld;
 			int dima, i,j,z,f;
 			TCSV dpaar;
			DataSet firebirdDataSet;
			DataRowCollection datas, datasHeater=null;
			dpaar.csv="";
			dpaar.csvkopf="";
			if (liste_Messserien!=null) {
				for(j=0;j<liste_Messserien.Count;j++) {
						// A fresh DataSet per ID; within it each activity row dima gets its own
						// suffixed tables, so results of different activities never mix.
						firebirdDataSet=new DataSet(); 
					if (sortierkriterium.Equals("ACTIVITY")) {

					//tabelle activity selektieren
					for (i=0;i<listeTabellen.Count;i++) 
					{
						if (((TTabellen)listeTabellen[i]).name.Equals("ST_5000"))
						{
							query=generiereSQL((TTabellen)listeTabellen[i]);
							idfeld=((TTabellen)listeTabellen[i]).idfeld_name;
							fbconnection =new FbConnection(mCon);
							dataadapter = new FbDataAdapter();
							dataadapter.SelectCommand = new FbCommand();
							dataadapter.SelectCommand.Connection = fbconnection;
							dataadapter.SelectCommand.CommandText =query +" where "+idfeld+"=?"; 
							dataadapter.SelectCommand.Parameters.Clear();
							// The "?" placeholders are bound by position, so Add order must match
							// the order of "?" in the text.
							dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
							// Every activity row of this ID lands in the one "ST_5000" table,
							// whose row index dima is read again when the line is built.
							dataadapter.Fill(firebirdDataSet,"ST_5000");
							datasHeater=firebirdDataSet.Tables["ST_5000"].Rows;
						break;
						}
                    }

					// Rows come only from the ST_5000 query above; when no table named ST_5000 is
					// registered, datasHeater stays null and no line is written.
					for (dima=0;datasHeater!=null && dima<datasHeater.Count;dima++) 
					{
								// The header is cleared per activity row and restored at its end when
								// the row produced no line, so after the loops it holds only the header
								// lines built for the last activity row that produced data.
								string kopf=dpaar.csvkopf;
								dpaar.csvkopf="";

								for (i=0;i<listeTabellen.Count;i++) 
									 {
										// Looks up the link rows in ST_5400 for this ID and
										// activity; only if there are any is ST_2000 queried, with
										// the LID of the first link row only.
										if (((TTabellen)listeTabellen[i]).name.Equals("ST_2000"))
										{
											fbconnection =new FbConnection(mCon);
											dataadapter = new FbDataAdapter();
											dataadapter.SelectCommand = new FbCommand();
											dataadapter.SelectCommand.Connection = fbconnection;
											dataadapter.SelectCommand.CommandText ="Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?"; 
											dataadapter.SelectCommand.Parameters.Clear();
											dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
											dataadapter.SelectCommand.Parameters.Add ("@AID",datasHeater[dima]["ST_5005_AID"]);
											f=dataadapter.Fill(firebirdDataSet,"ST_5400"+dima.ToString());
									if (f>0) {
											query=generiereSQL((TTabellen)listeTabellen[i]);
											idfeld=((TTabellen)listeTabellen[i]).idfeld_name;
											fbconnection =new FbConnection(mCon);
											dataadapter = new FbDataAdapter();
											dataadapter.SelectCommand = new FbCommand();
											dataadapter.SelectCommand.Connection = fbconnection;
											dataadapter.SelectCommand.CommandText =query +" where "+idfeld+"=? and ST_2003_LID=?"; 
											dataadapter.SelectCommand.Parameters.Clear();
											dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
											dataadapter.SelectCommand.Parameters.Add ("@LID",firebirdDataSet.Tables["ST_5400"+dima.ToString()].Rows[0]["ST_5403_LID"]);
											f=dataadapter.Fill(firebirdDataSet,((TTabellen)listeTabellen[i]).name+dima.ToString());
										}
										break;
										}
									 }

									// tabelle activityheater selektieren
								for (i=0;i<listeTabellen.Count;i++) 
									{
										if (((TTabellen)listeTabellen[i]).name.Equals("ST_4000"))
										{
											fbconnection =new FbConnection(mCon);
											dataadapter = new FbDataAdapter();
											dataadapter.SelectCommand = new FbCommand();
											dataadapter.SelectCommand.Connection = fbconnection;
											dataadapter.SelectCommand.CommandText ="Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?"; 
											dataadapter.SelectCommand.Parameters.Clear();
											dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
											dataadapter.SelectCommand.Parameters.Add ("@AID",datasHeater[dima]["ST_5005_AID"]);
											// Same query as in the ST_2000 block; Fill appends to
											// the existing "ST_5400"+dima table, so Rows[0] stays
											// the first link row and both blocks use the same
											// link.
											f=dataadapter.Fill(firebirdDataSet,"ST_5400"+dima.ToString());
									if (f>0) {
											query=generiereSQL((TTabellen)listeTabellen[i]);
											idfeld=((TTabellen)listeTabellen[i]).idfeld_name;
											fbconnection =new FbConnection(mCon);
											dataadapter = new FbDataAdapter();
											dataadapter.SelectCommand = new FbCommand();
											dataadapter.SelectCommand.Connection = fbconnection;
											dataadapter.SelectCommand.CommandText =query +" where "+idfeld+"=? and ST_4003_LID=? and ST_4004_LCID=?"; 
											dataadapter.SelectCommand.Parameters.Clear();
											dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
											dataadapter.SelectCommand.Parameters.Add ("@LID",firebirdDataSet.Tables["ST_5400"+dima.ToString()].Rows[0]["ST_5403_LID"]);
											dataadapter.SelectCommand.Parameters.Add ("@LCID",firebirdDataSet.Tables["ST_5400"+dima.ToString()].Rows[0]["ST_5404_LCID"]);
											f=dataadapter.Fill(firebirdDataSet,((TTabellen)listeTabellen[i]).name+dima.ToString());
										}
										break;
										}
									}
						    for (i=0;i<listeTabellen.Count;i++) 
							{
								// One ST_3100 row per SID of this activity; each SID whose ST_3000
								// query returns rows yields one CSV line, e.g. SIDs yielding 2, 0
								// and 1 rows give two lines.
								if (((TTabellen)listeTabellen[i]).name.Equals("ST_3000"))
								{
									fbconnection =new FbConnection(mCon);
									dataadapter = new FbDataAdapter();
									dataadapter.SelectCommand = new FbCommand();
									dataadapter.SelectCommand.Connection = fbconnection;
									dataadapter.SelectCommand.CommandText ="Select * from ST_3100 where ST_3101_MID=? and ST_3105_AID=?"; 
									dataadapter.SelectCommand.Parameters.Clear();
									dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
									dataadapter.SelectCommand.Parameters.Add ("@AID",datasHeater[dima]["ST_5005_AID"]);
									dataadapter.Fill(firebirdDataSet,"ST_3100"+dima.ToString());
									datas=firebirdDataSet.Tables["ST_3100"+dima.ToString()].Rows;
									if (datas.Count>0) {
									for (z=0;z<datas.Count;z++) {
										query=generiereSQL((TTabellen)listeTabellen[i]);
										idfeld=((TTabellen)listeTabellen[i]).idfeld_name;
										fbconnection =new FbConnection(mCon);
										dataadapter = new FbDataAdapter();
										dataadapter.SelectCommand = new FbCommand();
										dataadapter.SelectCommand.Connection = fbconnection;
										dataadapter.SelectCommand.CommandText =query +" where "+idfeld+"=? and ST_3003_SID=?" ; 
										dataadapter.SelectCommand.Parameters.Clear();
										dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
										dataadapter.SelectCommand.Parameters.Add ("@SID",datas[z]["ST_3103_SID"]);
										// All ST_3000 results for one activity accumulate in one
										// table, so the first row for this SID is the first one
										// that this query added.
										f=dataadapter.Fill(firebirdDataSet,((TTabellen)listeTabellen[i]).name+dima.ToString());
										if (f>0) {
											dpaar.csv=dpaar.csv + liste_Messserien[j].ToString()+ trennzeichen;
											// Each data line begins with the ID and a separator,
											// matched by an "ID" column in its header line.
											dpaar.csvkopf=dpaar.csvkopf + "ID"+ trennzeichen;
											dpaar=fuelle_mit_Rowdaten(dpaar,firebirdDataSet,"ST_5000","",dima);
											dpaar=fuelle_mit_Rowdaten(dpaar,firebirdDataSet,"ST_2000",dima.ToString(),0);
											// Rows.Count minus f is the index of the first row
											// this fill added, e.g. 2 earlier rows plus 3 new
											// gives 5-3=2.
											dpaar=fuelle_mit_Rowdaten(dpaar,firebirdDataSet,"ST_3000",dima.ToString(),firebirdDataSet.Tables["ST_3000"+dima.ToString()].Rows.Count-f);
											// Lines end with CR LF in both strings.
											dpaar.csv=dpaar.csv +"\r"+"\n";
											dpaar.csvkopf=dpaar.csvkopf +"\r"+"\n";
										}
									}
									}
								}
							}
								if (dpaar.csvkopf=="") dpaar.csvkopf=kopf;
					}
					}
				}
			}
			return dpaar;
		}


		/// <summary>
		/// Uses one open connection for all IDs; for each file row of an ID it re-reads the BLOB
		/// alone by MID, file ID and file position and writes it to path\FILENAME.
		/// </summary>
		public void writeDateien(ArrayList liste_Messserien, string path) {
 			int i,j,f;
			DataSet firebirdDataSet;
			DataRowCollection datas;
			FbDataAdapter dataadapter;
			FbCommand blobcommand;
			FbConnection fbcon= new FbConnection(mCon);
			fbcon.Open();
			// The connection is closed when all files are written or one of them fails.
			try {
			firebirdDataSet=new DataSet(); 
			for(j=0;j<liste_Messserien.Count;j++) {
										dataadapter = new FbDataAdapter();
										dataadapter.SelectCommand = new FbCommand();
										dataadapter.SelectCommand.Connection = fbcon;
										dataadapter.SelectCommand.CommandText ="Select * from ST_2500 where ST_2501_MID=?"; 
										dataadapter.SelectCommand.Parameters.Clear();
										dataadapter.SelectCommand.Parameters.Add ("@ID",liste_Messserien[j].ToString());
										// Tables are named by the ID text in one DataSet, so a
										// repeated ID appends rows and the loop below rereads the
										// first f rows, writing the same files again.
										f=dataadapter.Fill(firebirdDataSet,liste_Messserien[j].ToString());
										datas=firebirdDataSet.Tables[liste_Messserien[j].ToString()].Rows;

										for (i=0;i<f;i++) {
											//reading a field with mixed storage types not allowed by interbase.
											//see http://tracker.firebirdsql.org/browse/DNET-646
											//---------- Read BLOB from a database (Query) ------------
											blobcommand= new FbCommand();
											blobcommand.Connection=fbcon;
											blobcommand.Parameters.Clear();
											blobcommand.CommandText="Select ST_2590_BLOB from ST_2500 where ST_2501_MID=? and ST_2502_FILE_ID=? and ST_2503_FILEPOSITION=?";
											blobcommand.Parameters.Add("@mid",datas[i]["ST_2501_MID"].ToString());
											blobcommand.Parameters.Add("@fileid",datas[i]["ST_2502_FILE_ID"].ToString());
											blobcommand.Parameters.Add("@filepos",datas[i]["ST_2503_FILEPOSITION"].ToString());
											FbDataReader r = blobcommand.ExecuteReader();
											// FileMode.Create overwrites an existing file, so two
											// rows with the same file name leave the last BLOB
											// written.
											FileStream fs = new FileStream(path+"\\"+datas[i]["ST_2511_FILENAME"].ToString(), FileMode.Create, FileAccess.Write);
											// Write(byte[]) puts raw bytes; the encoding only
											// matters for string writes.
											BinaryWriter w = new BinaryWriter(fs, System.Text.Encoding.UTF8);
											// If the query returns several rows, their BLOBs are
											// appended to the same file; a null BLOB adds nothing.
											// Reader and file are closed also when a write fails.
											try {
											while (r.Read())
											{
												byte[] byteBLOBData = r[0] as byte[];
												if (byteBLOBData != null) w.Write(byteBLOBData);
												w.Flush();
											}
											} finally {
											r.Close();
											w.Close();
											}
										}


				}
			} finally {
			fbcon.Close();
			}
		}

		/// <summary>
		/// Returns tv on success and null after any error, which is only shown in a message box;
		/// since Clear runs after Load, a load error leaves the tree as it was.
		/// </summary>
		public RadTreeView populateTreeview (RadTreeView tv, String filename)
		{
			RadTreeView t=null;

			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(filename);
				tv.Nodes.Clear();
				tv.Nodes.Add(new RadTreeNode(doc.DocumentElement.Name));
				RadTreeNode mapNode = tv.Nodes[0];

				addTreeNode(doc.DocumentElement, mapNode);

				tv.ExpandAll();
				t=tv;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message);
			}
			return t;
		}

		public void exportToXmlCheckedNodes(RadTreeView tv, string sortierkriterium, string filename)
		{
			// Overwrites filename; sr is a field shared with saveNodeText, which writes the nodes
			// into the open stream. The stream is closed also when writing fails.
			sr = new StreamWriter(filename,false,System.Text.Encoding.UTF8);
			try {
			sr.WriteLine("<?xml version=\"1.0\" encoding=\"utf-8\" ?>");
			sr.WriteLine("<CheckedNodes>");
			sr.WriteLine("<Sortierkriterium>");
			sr.WriteLine(sortierkriterium);
			sr.WriteLine("</Sortierkriterium>");
			// Only the children of each top-level node are passed on; the top-level nodes
			// themselves are not written.
			foreach (RadTreeNode Node in tv.Nodes)  saveNodeText(Node.Nodes);
			sr.WriteLine("</CheckedNodes>");
			} finally {
			sr.Close();
			}


		}

		public ArrayList sortiere_Felder ()
		{
			return null;
		}

		//setzt die sichtbaren Felder
		public RadTreeView setzeIDFelder(RadTreeNodeCollection anodes, RadTreeView atree, bool selected)
		{		
			int i;
			RadTreeNode tn;
			RadTreeView atree2=atree;
				// Each node's Value must be a TFelder. A node with descendants takes enabled and
				// selected from it before its children are visited, then every node gets the
				// visibility rules below.
				for (i=0;i<anodes.Count;i++) {
					tn=anodes[i];
				
				if (tn.GetNodeCount(true)>0) {
					TFelder felder2=(TFelder)tn.Value;
					tn.Enabled=felder2.enabled;
					tn.Selected=felder2.selected;
					atree2=setzeIDFelder(tn.Nodes,atree2,selected);
				}
					TFelder felder=(TFelder)tn.Value;
				// Editable fields start unchecked and can be changed by the user.
				if (felder.visibility==TTabellen.bearbeitbar) {
					    tn.Checked=false;
						tn.Enabled=true;
				}
					//es soll wert nicht hinzugezogen werden, ist aber trotzdem verpflichtend
				if (felder.visibility==2) 
				{
					// Mandatory fields are checked only when selected is true, and are disabled so
					// the user cannot uncheck them.
					if (selected) {tn.Checked=true;}
					tn.Enabled=false;
				}
					// Disabled entries are expanded so their children stay visible.
					if (!felder.enabled) tn.Expand();

				}
			// The same tree reference that came in; only its nodes are changed.
			return atree2;
		}

		/// <summary>
		/// With no tables registered, generiereCSV finds no ST_5000 entry and adds no lines.
		/// </summary>
		public void leereTabellen() {listeTabellen.Clear();}
	}
	
}
