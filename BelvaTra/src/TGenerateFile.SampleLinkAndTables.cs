/*
 * Builds SpreadsheetML (Excel XML) markup as strings and keeps a list of named table definitions.
 * The sample-link method queries the Firebird table ST_11100 through the fields fbconnection and
 * dataadapter and appends one worksheet to xml_typ.xml. That worksheet has a translated header row
 * and one row per record. Helpers escape markup characters, emit empty cells for editable fields,
 * copy an XmlNode tree into a RadTreeNode tree, and write checked tree nodes back out through the
 * writer field sr. The constructor sets the connection string, language, startup path and an empty
 * listeTabellen. setTabelle, getFelder, get_TTabelle and entferneTabelle add, read and remove
 * TTabellen entries in that list by name.
 */
namespace BelvaTra
{
	using System;
	using System.IO;
	using System.Windows.Forms;
	using System.Data;
	using System.Text;
	using System.Xml;
	using Telerik.WinControls.UI;
	using System.Collections;

    public partial class TGenerateFile : I_GenerateFile
	{
		    /// <summary>
		    /// Returns the same xml_typ it was given. A worksheet is appended only when the query
		    /// finds at least one row and both SID and AID are non-empty; otherwise the query still
		    /// runs but xml_typ is unchanged. The method replaces the shared fields fbconnection
		    /// and dataadapter with new objects, connected through mCon.
		    /// </summary>
		    protected TXML fuelleXML_mit_Messwerten_pro_Sample_Link(TXML xml_typ, String MID, String IMID, String AID, String SID, string timestart, string timestop)
        {
            int zaehler_tabellen = 0;
            DataSet ds = new DataSet(); // Messpunkte ut.  
            fbconnection = new FirebirdSql.Data.FirebirdClient.FbConnection(mCon);
            dataadapter = new FirebirdSql.Data.FirebirdClient.FbDataAdapter();
            dataadapter.SelectCommand = new FirebirdSql.Data.FirebirdClient.FbCommand();
            dataadapter.SelectCommand.Connection = fbconnection;
            // Collects the UTF-8 bytes of all data rows. 10000 is only the initial capacity; the
            // stream grows as rows are written.
            System.IO.Stream s = new System.IO.MemoryStream(10000);

            // The four ? placeholders are filled in the order the parameters are added below: MID,
            // IMID, start time, stop time. Rows come sorted by ISID and then RSID, and the loop
            // writes them in that order.
            dataadapter.SelectCommand.CommandText = "Select * from ST_11100 where (ST_11101_MID=?) and (ST_11102_IMID=?) and (ST_11116_TIME between ? and ?) order by ST_11104_ISID,ST_11103_RSID";
            dataadapter.SelectCommand.Parameters.Clear();
            dataadapter.SelectCommand.Parameters.Add("@ID", MID);
            dataadapter.SelectCommand.Parameters.Add("@IMID", IMID);
            dataadapter.SelectCommand.Parameters.Add("@START", timestart);
            dataadapter.SelectCommand.Parameters.Add("@ENDE", timestop);

            // Fill returns the number of rows it loaded, which is used as the row count.
            int anzahl = dataadapter.Fill(ds, "ST_11100" + zaehler_tabellen);
            if (anzahl > 0 && SID != "" && AID != "")
            {
                // Loads the translated column captions for table 11100 in language mSprache; the
                // header cells below pick them by text id.
                uebersetzerliste = uebersetzer.ermittel_Liste(mSprache, 11100, mCon);

                // SID and AID are joined with a separator into the sheet name, so different
                // pairs give different names.
                xml_typ.xml += "<ss:Worksheet ss:Name=\"Samplelink" + SID + "_" + AID + "\">" + "\n" + "\r";
                xml_typ.xml += "<ss:Table ss:DefaultRowHeight=\"14.25\">" + "\n" + "\r";
                // Thirteen header cells, in the same order as the thirteen data cells each record
                // row gets below. The caption texts are not escaped.
                xml_typ.xml += "<ss:Row ss:AutoFitHeight=\"1\" ss:StyleID=\"s70\">" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(1, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(2, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(3, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(4, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(10, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(15, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(16, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(20, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(40, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(41, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(50, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(51, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(61, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                xml_typ.xml += "</ss:Row>" + "\n" + "\r";

                DataRowCollection drwc = ds.Tables["ST_11100" + zaehler_tabellen].Rows;
                UTF8Encoding encoding = new System.Text.UTF8Encoding();
                // Each pair caches the last code seen and its looked-up label. A lookup runs only
                // when the code differs from the previous row. For example, markers A, A, B cause
                // lookups on rows 0 and 2, and row 1 reuses the label from row 0. The null start
                // forces a lookup on the first row.
                string mark1 = null;
                String ausgabetext = null;
                String PClass1 = null;
                String ausgabetext1 = null;
                String P_SIZE_UNIT1 = null;
                String ausgabetext2 = null;
                String VALUE_UNIT1 = null;
                String ausgabetext3 = null;
                for (int i = 0; i < drwc.Count; i++)
                {
                    string zeilentext = "<ss:Row>";
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11101_MID"].ToString() + "</ss:Data></ss:Cell>";
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11102_IMID"].ToString() + "</ss:Data></ss:Cell>";
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11103_RSID"].ToString() + "</ss:Data></ss:Cell>";
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11104_ISID"].ToString() + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    string mark2;
                    if (mark1 != (mark2 =
                        drwc[i]["ST_11110_MARKER"].ToString()))
                    {
                        mark1 = mark2;
                        // Marker and class codes are resolved through the basic data table by
                        // their number (11110, 11120). The two unit columns below use the
                        // dimension table instead.
                        ausgabetext = replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(11110, drwc[i]["ST_11110_MARKER"].ToString()));
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext + "</ss:Data></ss:Cell>";
                    }
                    else
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11115_DATE"].ToString() + "</ss:Data></ss:Cell>";
                    // The time column must hold a DateTime for this cast. Only the time of day is
                    // written, in 24-hour form, e.g. 14:05:09.
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ((DateTime)drwc[i]["ST_11116_TIME"]).ToString("HH:mm:ss") + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    String PClass2;
                    if (PClass1 != (PClass2 = drwc[i]["ST_11120_PCLASS"].ToString()))
                    {
                        PClass1 = PClass2;
                        ausgabetext1 = replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(11120, drwc[i]["ST_11120_PCLASS"].ToString()));
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext1 + "</ss:Data></ss:Cell>";
                    }
                    else
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext1 + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(drwc[i]["ST_11130_CAPTION"].ToString()) + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    String P_SIZE_UNIT2;
                    if (P_SIZE_UNIT1 != (P_SIZE_UNIT2 = drwc[i]["ST_11141_P_SIZE_UNIT"].ToString()))
                    {
                        P_SIZE_UNIT1 = P_SIZE_UNIT2;
                        // Unit codes go through getBezeichnungfromDimTable rather than the basic
                        // data table.
                        ausgabetext2 = replaceXMLSonderzeichen(getBezeichnungfromDimTable(11141, drwc[i]["ST_11141_P_SIZE_UNIT"].ToString()));
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext2 + "</ss:Data></ss:Cell>";
                    }
                    else
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext2 + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11150_VALUE"].ToString() + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    String VALUE_UNIT2;
                    if (VALUE_UNIT1 != (VALUE_UNIT2 = drwc[i]["ST_11151_VALUE_UNIT"].ToString()))
                    {
                        VALUE_UNIT1 = VALUE_UNIT2;
                        ausgabetext3 = replaceXMLSonderzeichen(getBezeichnungfromDimTable(11151, drwc[i]["ST_11151_VALUE_UNIT"].ToString()));
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext3 + "</ss:Data></ss:Cell>";
                    }
                    else
                        zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + ausgabetext3 + "</ss:Data></ss:Cell>";
                    /*------------------------------*/
                    zeilentext += "<ss:Cell><ss:Data ss:Type=\"String\">" + drwc[i]["ST_11161_DN_FACTOR"].ToString() + "</ss:Data></ss:Cell></ss:Row>" + "\n";

                    // Rows go to the stream as bytes, so the long row text is not repeatedly
                    // concatenated onto xml_typ.xml.
                    Byte[] bytes = encoding.GetBytes(zeilentext);
                    s.Write(bytes, 0, bytes.Length);
                }
                // Rewinds the stream so the read starts at the first row. The whole buffer is then
                // decoded with the same UTF-8 encoding and appended in one step.
                s.Seek(0, SeekOrigin.Begin);
                byte[] result = new byte[(int)s.Length];
                s.Read(result, 0, (int)s.Length);
                xml_typ.xml += (encoding.GetString(result));
                // The stream is disposed only on this path.
                s.Dispose();

                xml_typ.xml += "</ss:Table>" + "\n" + "\r";
                // Marks the sheet as selected and freezes it below the first row (SplitHorizontal
                // 1, TopRowBottomPane 1), so the header row stays visible while scrolling.
                xml_typ.xml += "<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">" + "\n" + "\r";
                xml_typ.xml += "<Selected/>" + "\n" + "\r";
                xml_typ.xml += "<FreezePanes/>" + "\n" + "\r";
                xml_typ.xml += "<FrozenNoSplit/>" + "\n" + "\r";
                xml_typ.xml += "<SplitHorizontal>1</SplitHorizontal>" + "\n" + "\r";
                xml_typ.xml += "<TopRowBottomPane>1</TopRowBottomPane>" + "\n" + "\r";
                xml_typ.xml += "<ActivePane>2</ActivePane>" + "\n" + "\r";
                xml_typ.xml += "<Panes>" + "\n" + "\r";
                xml_typ.xml += "<Pane>" + "\n" + "\r";
                xml_typ.xml += "<Number>3</Number>" + "\n" + "\r";
                xml_typ.xml += "</Pane>" + "\n" + "\r";
                xml_typ.xml += "<Pane>" + "\n" + "\r";
                xml_typ.xml += "<Number>2</Number>" + "\n" + "\r";
                xml_typ.xml += "<ActiveRow>0</ActiveRow>" + "\n" + "\r";
                xml_typ.xml += "</Pane>" + "\n" + "\r";
                xml_typ.xml += "</Panes>" + "\n" + "\r";
                xml_typ.xml += "<ProtectObjects>False</ProtectObjects>" + "\n" + "\r";
                xml_typ.xml += "<ProtectScenarios>False</ProtectScenarios>" + "\n" + "\r";
                xml_typ.xml += "</WorksheetOptions>" + "\n" + "\r";
                xml_typ.xml += "</ss:Worksheet>" + "\n" + "\r";
            }

            return xml_typ;
        }//fuelleXML_mit_Messwerten_pro_Sample_Link

        /// <summary>
        /// Turns every slash into an underscore, e.g. "a/b/c" becomes "a_b_c".
        /// </summary>
        protected String tausche_Slash_Unterstrich(String text)
		{
			return text.Replace('/','_');
		}
		protected String tausche_LF(String text)
		{
			// Null passes through unchanged; the markup characters are escaped and line feeds
			// become the numeric reference for a line break.
			if(text!=null)
		    		text=replaceXMLSonderzeichen(text).Replace("\n","&#10;");
			return text;
		}

		/// <summary>
		/// Linear search that returns the first entry whose name equals tabelle exactly. If none
		/// matches, it returns default(TTabellen).
		/// </summary>
		protected TTabellen get_TTabelle(ArrayList liste_Tabellen,String tabelle)
		{
			int i;
            TTabellen aTtabelle = default(TTabellen);
			for (i=0;i<=liste_Tabellen.Count-1;i++)
			{
				// The loop bound comes from liste_Tabellen but the elements are read from the field
				// listeTabellen, so the two must be the same list.
				if(((TTabellen)listeTabellen[i]).name.Equals(tabelle))
				{
					aTtabelle=(TTabellen)listeTabellen[i];
					break;
				}
			}//for
			return aTtabelle;
		}//get_TTabelle
		/*Fuer die leeren Felder im Excel*/
		protected String setze_leere_feld(TFelder feld)
		{
			// Starts as null; appending a string to null yields just that string.
			String text = null;
			if(feld.visibility==TTabellen.bearbeitbar)
			{
				if(feld.dim!=null)
				{
					text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
					text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
				}
				else
				{
					if(feld.codetable!="")
					{
						if(!(feld.codetable.Equals( "DIMENS")))
						{
							text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
							text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
						}//if
						else
							text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
					}//if
					else
						text+="<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>"+"\n"+"\r";
				}//else
			}
			else
				return text;
			return text;
		}//setze_leere_feld
		/// <summary>
		/// Mirrors the XML tree into the tree view by recursion. Each child node is added by name
		/// and then read back at index i, so treeNode must have no nodes before the call. A node
		/// without children gets its trimmed OuterXml as label, replacing the name its parent gave
		/// it.
		/// </summary>
		protected void addTreeNode(XmlNode xmlNode, RadTreeNode treeNode)
		{
			if (xmlNode.HasChildNodes)
			{
				XmlNodeList nodeList = xmlNode.ChildNodes;
				for (int i = 0; i < nodeList.Count; i++)
				{
					XmlNode childNode = xmlNode.ChildNodes[i];
					treeNode.Nodes.Add(new RadTreeNode(childNode.Name));
					RadTreeNode currNode = treeNode.Nodes[i];
					addTreeNode(childNode, currNode);
				}//for
			}//if
			else
			{
				treeNode.Text = xmlNode.OuterXml.Trim();
			}
		}//addTreeNode
		/// <summary>
		/// Writes the tree to sr as nested elements named through setze_Unterstriche, and skips
		/// nodes with empty text. A parent node is written only when checked, partly checked or on,
		/// with a &lt;State&gt;Toggle&lt;/State&gt; line when partly checked or on. Otherwise only
		/// its children are visited. A leaf is written only when checked, with its enabled state
		/// and its text inside.
		/// </summary>
		protected void saveNodeText(RadTreeNodeCollection nodes)
		{
			foreach(RadTreeNode node in nodes)
			{
				if (node.Text!="")
				 	if(node.Nodes.Count>0)
						if(node.Checked==true||node.CheckState==Telerik.WinControls.Enumerations.ToggleState.Indeterminate||node.CheckState==Telerik.WinControls.Enumerations.ToggleState.On)
						{
							sr.WriteLine("<"+setze_Unterstriche(node.Text)+">");
							if(node.CheckState==Telerik.WinControls.Enumerations.ToggleState.Indeterminate ||node.CheckState==Telerik.WinControls.Enumerations.ToggleState.On)
								sr.WriteLine("<State>Toggle</State>");
							saveNodeText(node.Nodes);
							sr.WriteLine("</"+setze_Unterstriche(node.Text)+">");
						}//if
						else
							saveNodeText(node.Nodes);
					else
						if(node.Checked==true)
						{
							sr.WriteLine("<"+setze_Unterstriche(node.Text)+">");
							if(node.Enabled==true)
								sr.WriteLine("<State>Enabled</State>");
							else
								sr.WriteLine("<State>Not Enabled</State>");
							sr.WriteLine(node.Text);
							sr.WriteLine("</"+setze_Unterstriche(node.Text)+">");

						}
			}//foreach
		}//saveNodeText
		/// <summary>
		/// Escapes four markup characters as numeric references; for example, "a&lt;b &amp; c"
		/// becomes "a&amp;#60;b &amp;#38; c". The text must not be null.
		/// </summary>
		protected String replaceXMLSonderzeichen(String text)
		{
			// The ampersand must be replaced first, or the ampersands of the later references
			// would be escaped again. The quote is escaped too, so the text may stand in an
			// attribute.
			text=text.Replace("&","&#38;");
			text=text.Replace("<","&#60;");
			text=text.Replace(">","&#62;");
			text=text.Replace("\"","&#34;");
			return text;

		}//replaceXMLSonderzeichen
		/// <summary>
		/// acon is the Firebird connection string later used for every query. The table list starts
		/// empty, and a translator is created for the caption lookups.
		/// </summary>
		public TGenerateFile(String acon,String aStartuppath,int asprache)
		{
			listeTabellen = new System.Collections.ArrayList();
			mCon=acon;
			mSprache=asprache;
			mStartuppath=aStartuppath;
			uebersetzer = new TUebersetzer();
		}//Konstruktor

        /// <summary>
        /// Keeps scanning after a match, so when names repeat the felder of the last match is
        /// returned. Returns null when no name matches. The stored ArrayList itself is returned, so
        /// changes to it show in the table entry.
        /// </summary>
        public ArrayList getFelder(String name)
        {
            int i;
            ArrayList liste = null;
            for (i = 0; i <= listeTabellen.Count - 1; i++)
            {
                if (((TTabellen)listeTabellen[i]).name.Equals(name))
                    liste = ((TTabellen)listeTabellen[i]).felder;
            }//for
            return liste;
        }//getFelder

        public void setTabelle(String name, ArrayList aliste, String idfeld_name, String wherestr)
        {
            // Fields are assigned on default(TTabellen) directly, so TTabellen is a value type and
            // listeTabellen receives a boxed copy.
            TTabellen tabellen = default(TTabellen);
            tabellen.felder = new ArrayList();
            // Copies the items of aliste into a new list, so later adds or removals on aliste
            // leave the stored entry unchanged.
            for (int i = 0; i <= aliste.Count - 1; i++)
                tabellen.felder.Add(aliste[i]);

            tabellen.name = name;
            tabellen.idfeld_name = idfeld_name;
            tabellen.wherestr = wherestr;
            // No check for an existing name. A repeated name adds a second entry: get_TTabelle and
            // entferneTabelle then act on the first entry, and getFelder reads the last.
            listeTabellen.Add(tabellen);
        }//setTabelle

        /// <summary>
        /// Removes only the first entry with a matching name and does nothing if none matches.
        /// </summary>
        public void entferneTabelle(String name)
        {
            int i;
            for (i = 0; i <= listeTabellen.Count - 1; i++)
            {
                if (((TTabellen)listeTabellen[i]).name.Equals(name))
                {
                    listeTabellen.RemoveAt(i);
                    break;
                }
            }//for
        }//entferneTabelle

	}//TGenerateFile
}//namespace
