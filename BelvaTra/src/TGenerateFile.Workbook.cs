/*
 * Builds a SpreadsheetML workbook as text for a list of measurement IDs, reading the data from a
 * Firebird database through FbDataAdapter. The prologue, style table, column widths and header row
 * go into TXML.schema. The data rows, the sheet options and a second "Files" sheet go into
 * TXML.xml. The header comes from the table and field definitions in listeTabellen. Each ID then
 * gets a fresh DataSet, filled table by table under keys that encode the loop position, and the
 * fuelleXML_* helpers read those keys back to append cells. sortierkriterium selects one of two
 * nesting orders: "WORKER", driven by ST_8000 and ST_5800 rows, or "ACTIVITY", driven by ST_5000
 * rows.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Windows.Forms;
using System.Linq;

using FirebirdSql.Data.FirebirdClient;

namespace BelvaTra
{
    public partial class TGenerateFile : I_GenerateFile
    {
        // erzeugen der XML-File
        public TXML generiereXML(string sortierkriterium, ArrayList liste_Messserien)
        {
            // These counters are method-wide rather than loop-local, and several take more than
            // one role. i is the header table index and later a scan index in ACTIVITY and the
            // Files loop. k, j and w hold the positions that become DataSet key suffixes and
            // filler arguments, and n selects an ST_9000 row. p only ever receives the row count
            // returned by the latest Fill call, and it decides which branch runs next and how long
            // the IN lists are.
            int i = 0;
            int j = 0;
            int k = 0;
            int p;
            int y;
            int w = 0;
            int n = 0;
            int u;
            string sql;
            // ds is replaced by a new DataSet for every measurement, so keys such as "ST_5400" + k
            // only ever refer to the current measurement's data. The Files loop at the end adds
            // its ST_2500 tables to whichever DataSet the last measurement left here.
            DataSet ds = null;
            DataRowCollection Zeilen;
            // The row collections start as null because later steps test them against null to tell
            // whether the matching query ran at all. Zeilen8 holds the driving rows (ST_8000 in
            // WORKER, ST_5000 in ACTIVITY), Zeilen4 holds the ST_3100 link rows and Zeilen9 holds
            // the ST_9000 value rows.
            DataRowCollection Zeilen4 = null;
            DataRowCollection Zeilen8 = null;
            DataRowCollection Zeilen9 = null;
            DataRowCollection Zeilen30;
            // The returned TXML carries two strings. schema receives the workbook prologue, the
            // style table, the Column widths and the header row. xml receives the data rows, the
            // closing of the first sheet, whatever fuelleXML_mit_Messwerten appends and the Files
            // sheet. The fillers reassign xml after each call, so the latest instance is the one
            // returned.
            TXML xml = new TXML();
            string id_feld;
            // xmlZelle starts as null, and C# string concatenation treats null as empty, so the
            // first += yields just the first header cell. It collects header cells only. The
            // matching Column width elements go straight into schema at the same moment, which
            // keeps the two sequences in step.
            string xmlZelle = null;			    // die in der xml-File verwendete Zelle "<Cell .............  <Data ss:Type="String"...........</Data></Cell>"


            // Example: a 10-character field name gives a data column of 10 * 12 = 120 and a sort
            // column of 10 * 4 = 40. Width is a plain product of the character count, so it grows
            // linearly with the name, and an empty name gives width 0.
            int breite_char = 12;				// Breite je Zeichen des Feldnamens fuer die Datenfelder
            int breite_dim = 4;				    // Breite je Zeichen des Feldnamens fuer die Sortierfelder

            // A null list returns an empty TXML with neither schema nor xml set. sortierkriterium
            // must not be null, because Equals is called on it; any value other than "WORKER" or
            // "ACTIVITY" leaves only the style prologue plus the closing parts below.
            if (liste_Messserien != null)
            {
                // The workbook prologue and style table go into schema and data rows into xml.
                // Header cells pick "s" + (100 + table index + 1), so each source table's columns
                // get their own header colour from s101 upward; s100 marks the sort-key columns,
                // s62 the file links, and s69/s70 the orange title and header rows.
                xml.schema =		"<?xml version=\"1.0\"?>\n\r" + 
                                "<?mso-application progid=\"Excel.Sheet\"?>\n\r" +
                                "<ss:Workbook xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\"\n\r" +
                                "             xmlns:x=\"urn:schemas-microsoft-com:office:excel\">\n\r" +
                                "<ss:Styles>\n\r" +
                                "<ss:Style ss:ID=\"Default\" ss:Name=\"Normal\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Font ss:FontName=\"Arial\" x:Family=\"Swiss\" ss:Size=\"11\" ss:Color=\"#000000\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s62\" ss:Name=\"Hyperlink\">\n\r"+
                                "<ss:Font ss:FontName=\"Arial\" ss:Size=\"11\" ss:Color=\"#0000FF\" ss:Underline=\"Single\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s69\">\n\r" +
                                "<ss:Font ss:FontName=\"Arial\" x:Family=\"Swiss\" ss:Size=\"14\" ss:Color=\"#000000\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#FFC000\" ss:Pattern=\"Solid\"/>\n\r"+
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s70\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#FFC000\" ss:Pattern=\"Solid\"/>\n\r" +
                                "<ss:Font ss:Bold=\"1\" />\n\r" +
								"</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s100\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#F2F2F2\" ss:Pattern=\"Solid\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s101\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#808080\" ss:Pattern=\"Solid\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s102\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#696969\" ss:Pattern=\"Solid\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s103\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#D3D3D3\" ss:Pattern=\"Solid\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s104\">\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>\n\r" +
                                "<ss:Interior ss:Color=\"#C0C0C0\" ss:Pattern=\"Solid\"/>\n\r" +
                                "</ss:Style>\n\r" +
                                "<ss:Style ss:ID=\"s105\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#708090\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s106\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#FFFAFA\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s107\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#778899\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s108\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#F0FFF0\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s109\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#A9A9A9\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s110\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#DCDCDC\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s111\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#FFFFFF\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "<ss:Style ss:ID=\"s112\">" + "\n\r" +
                                "<ss:Alignment ss:Vertical=\"Bottom\" ss:WrapText=\"1\"/>" + "\n\r" +
                                "<ss:Interior ss:Color=\"#B0E0E6\" ss:Pattern=\"Solid\"/>" + "\n\r" +
                                "</ss:Style>" + "\n\r" +
                                "</ss:Styles>" + "\n\r" +
                                "<ss:Worksheet ss:Name=\"Measurement\">" + "\n\r" +
                                "<ss:Table x:FullColumns=\"1\" x:FullRows=\"1\" >" + "\n\r";


                //--------------------
                // das erste Blatt beschreiben (Messdaten-Tabelle)
                //------------------------------------------------
                if (sortierkriterium.Equals("WORKER"))
                {
                    //-------------------------------------------------------
                    // im Header in der ersten Zeile die Sortierfelder eintragen
                    // danach alle anderen Felder im Überschriftenformat
                    //-------------------------------------------------------
                    Object o = findefeld("ST_0000", "ST_0001_MEASUREID");
                    // WORKER puts up to six fixed sort columns first. Each one is added only when
                    // findefeld returns a non-null entry for the given table and field. A missing
                    // field drops its Column element and its header cell together, so the two
                    // lists stay aligned. All of them use style s100 and, except VID, the narrow
                    // breite_dim factor.
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        // Example: a 17-character sort field name gives 17 * 4 = 68.
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    // i is still 0 at this point, so 100 + i also resolves to s100, the same style
                    // as the other sort columns.
                    o = findefeld("ST_8000", "ST_8008_WID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    // AID comes from the ST_5000 definitions and MPID and SID from ST_3000. The
                    // order of these blocks is the order of the sheet's first columns, so
                    // reordering them moves those columns too.
                    o = findefeld("ST_5000", "ST_5005_AID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    o = findefeld("ST_3000", "ST_3002_MPID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";

                    }
                    o = findefeld("ST_3000", "ST_3003_SID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    // Unlike the other sort columns, VID is sized with breite_char, so a
                    // 10-character name gives 120 instead of 40. Its header cell still uses s100.
                    o = findefeld("ST_9000", "ST_9004_VID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    i = 0;
                    // Each entry of listeTabellen contributes its header cells in list order. Its
                    // position i picks the header colour through style s(101 + i): index 0 gives
                    // s101 and index 4 gives s105. The style table defines s101 through s112,
                    // which covers indices 0 to 11.
                    for (i = 0; i <= listeTabellen.Count - 1; i++)				        // alle Tabellen der zukuenftigen XML-File durchlaufen
                    {
                        TTabellen T = (TTabellen)listeTabellen[i];
                        switch (T.name)
                        {
                            //----------------
                            // spezielle Felder
                            //-----------------
                            case "ST_5100":
                                // ST_5100 and ST_4100 get exactly one header column each, whatever
                                // fields they define. Each has a fixed label and a fixed width of
                                // 13 * 12 = 156. The labels match the strings later passed to
                                // fuelleXML_mit_Rowdaten_MEMO: "Local control" in both branches
                                // and "Second source" in ACTIVITY.
                                xml.schema += "<ss:Column ss:Width=\"" + (13 * breite_char) + "\"/>";
                                xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\">"
                                     + "<ss:Data ss:Type=\"String\">Second source</ss:Data></ss:Cell>" + "\n\r";
                                break;
                            // Same single fixed-width column as ST_5100, here labelled "Local
                            // control".
                            case "ST_4100":
                                xml.schema += "<ss:Column ss:Width=\"" + (13 * breite_char) + "\"/>";
                                xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\">"
                                     + "<ss:Data ss:Type=\"String\">Local control</ss:Data></ss:Cell>" + "\n\r";
                                break;

                            default:
                                // Every other table is expanded field by field in the order of
                                // T.felder. Only fields whose visibility is editable or
                                // display-only produce columns; any other visibility value leaves
                                // the field out of both schema and the header row.
                                for (j = 0; j <= T.felder.Count - 1; j++)
                                {
                                    TFelder f = (TFelder)T.felder[j];
                                    if (f.visibility == TTabellen.bearbeitbar || f.visibility == TTabellen.nurAnzeige)
                                    {
                                        // A field with a dim value gets two adjacent columns: the
                                        // value itself and a second one headed by the name plus
                                        // "_DIM". The dim test comes first, so such a field never
                                        // reaches the code-table handling below, even when it also
                                        // has a codetable.
                                        if (f.dim != null)
                                        {
                                            xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                            // The value column uses the normal data width and the
                                            // table's header colour.
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                            // The _DIM column is five characters wider than the
                                            // name: a 10-character name gives (10 + 5) * 12 = 180.
                                            xml.schema += "<ss:Column ss:Width=\"" + ((f.name.Length + 5) * breite_char) + "\"/>";
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "_DIM</ss:Data></ss:Cell>" + "\n\r";
                                        }
                                        else
                                        {
                                        
                                        // A field with a codetable gets its code column and
                                        // sometimes a text column. A null codetable also passes
                                        // this test, because null is not equal to "". It then
                                        // reaches the default case of the switch, since null
                                        // matches no case label.
                                        if (f.codetable != "")
                                        {                                          // im XSD ist explizit eine Tabelle mit Code angegeben....... ABSCODE, ANNOT,.........
                                            switch (f.codetable)
                                            {
                                                // Fields coded against DIMENS get only the single
                                                // code column and never a _T text column.
                                                case "DIMENS":
                                                    xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                                    xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                         + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                                    break;

                                                // Every other code table gets the code column first.
                                                // The text column follows only for editable fields,
                                                // so a display-only coded field yields one column
                                                // and an editable one yields two.
                                                default:									 // zu dem Code gibt es die Text-Tabelle---> "XY_T" vermerken in der XML-File
                                                    xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                                    xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                         + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                                    if (f.visibility == TTabellen.bearbeitbar)
                                                    {
                                                        // The _T column adds two characters to the name: a
                                                        // 10-character name gives (10 + 2) * 12 = 144.
                                                        xml.schema += "<ss:Column ss:Width=\"" + ((f.name.Length + 2) * breite_char) + "\"/>";
                                                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">" + f.name + "_T" + "</ss:Data></ss:Cell>" + "\n\r";
                                                    }
                                                    break;
                                            }									// Ende: switch (f.codetable)
                                        }
                                        else
                                        {
                                            //----------------------------------
                                            // im XSD ist diesem Feld keine Tabelle zugeordnet ( "" )
                                            //-----------------------------------
                                            xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "</ss:Data></ss:Cell>" + "\n\r";

                                        }
                                        
                                        }
                                    }
                                }
                                break;
                        }											// Ende: switch (T.name)
                    }												// Ende: for alle Tabellen
                    // The header row is closed only after all tables have been scanned, because
                    // xmlZelle collects the cells while schema collects the matching Column widths.
                    // Both must stay in the same order.
                    xml.schema += "<ss:Row ss:AutoFitHeight=\"1\" ss:StyleID=\"s70\">" + "\n\r";
                    // The header row is placed after all Column elements, because SpreadsheetML
                    // requires Column definitions to come before the first Row of a Table. The row
                    // style s70 gives the orange fill and bold font, and each cell also names its
                    // own s100 or s10x style.
                    xml.schema += xmlZelle;
                    xml.schema += "</ss:Row>" + "\n\r";

                    // Loop = eine Messung
                    //------------------
                    for (y = 0; y <= liste_Messserien.Count - 1; y++)
                    {
                        // Every measurement ID gets a fresh DataSet, so keys such as "ST_5800" + k
                        // restart for each ID. The fillers then only see this measurement's
                        // tables.
                        ds = new DataSet();
                        //====================
                        // Definition der Geraeteztabellen
                        // hole die Daten jeder Tabelle der beiden XSD Tabellen --- "ST_0000" und "ST_1000" 
                        //========================================
                       k = 0;
                        // Each of the following scans of listeTabellen looks for one table name
                        // and stops at the first match. If no entry has that name, nothing is
                        // queried and the DataSet simply has no table under that key.
                        for (k = 0; k <= listeTabellen.Count - 1; k++)
                        {
                            if ((((TTabellen)(listeTabellen[k])).name) == "ST_0000")
                            {
                                // generiereSQL builds the select part from the table definition.
                                // The where clause is appended here, using the table's ID column
                                // name from idfeld_name.
                                sql = generiereSQL((TTabellen)listeTabellen[k]);
                                TTabellen T = (TTabellen)listeTabellen[k];
                                id_feld = T.idfeld_name;

                                // Every query in this method builds a new FbConnection from mCon
                                // and a new FbDataAdapter and stores them in the shared
                                // fbconnection and dataadapter fields. The connection is never
                                // opened explicitly: DataAdapter.Fill opens a closed connection
                                // for the call and closes it again afterwards.
                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                // Firebird's client binds "?" placeholders by position. The
                                // parameter names added below are only labels; what matters is
                                // that parameters are added in the same order as their
                                // placeholders appear in the text.
                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=?";
                                dataadapter.SelectCommand.Parameters.Clear();
                                // The measurement ID is passed as the string form of the list
                                // element, whatever the element's own type is.
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                // The DataSet table is keyed by the plain table name with no
                                // suffix, matching the empty suffix and row index 0 passed for
                                // "ST_0000" in every data row.
                                p = dataadapter.Fill(ds, ((TTabellen)listeTabellen[k]).name);
                                break;
                            }

                        }
                        k = 0;
                        for (k = 0; k <= listeTabellen.Count - 1; k++)
                        {
                            // "ST_1000,BAS_1100" is the name of a single entry that contains a
                            // comma. The same string serves as its DataSet key and as the name
                            // passed to the row filler.
                            if ((((TTabellen)(listeTabellen[k])).name) == "ST_1000,BAS_1100")
                            {
                                sql = generiereSQL((TTabellen)listeTabellen[k]);
                                TTabellen T = (TTabellen)listeTabellen[k];
                                id_feld = T.idfeld_name;

                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                // When the definition carries a wherestr, it is joined with "and"
                                // after the ID condition and inserted into the SQL text exactly as
                                // it stands.
                                if (T.wherestr != null)
                                {
                                    dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and " + T.wherestr;
                                }
                                else
                                {
                                    dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=?";
                                }
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                p = dataadapter.Fill(ds, ((TTabellen)listeTabellen[k]).name);
                                break;
                            }

                        }
                        k = 0;
                        //-------------------
                        for (k = 0; k <= listeTabellen.Count - 1; k++)
                        {
                            if ((((TTabellen)(listeTabellen[k])).name) == "ST_8000")
                            {
                                sql = generiereSQL((TTabellen)listeTabellen[k]);
                                TTabellen T = (TTabellen)listeTabellen[k];
                                id_feld = T.idfeld_name;

                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                // ST_8000 rows are read in ST_8008_WID order, and that order
                                // drives the outer k loop, so the rows of one measurement appear
                                // grouped by ascending WID.
                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? order by ST_8008_WID";
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                dataadapter.Fill(ds, ((TTabellen)listeTabellen[k]).name);
                                // Zeilen8 points at the Rows of the "ST_8000" table. Later fills
                                // go to other keys, so its contents stay fixed during the k loop.
                                Zeilen8 = ds.Tables["ST_8000"].Rows;
                                break;
                            }
                        }
                        //-----------------------
                        if (Zeilen8 != null)
                        {
                            k = 0;
                            // k is the index of the ST_8000 row and becomes the first part of
                            // every key built inside this loop. It is also the row index passed
                            // for "ST_8000" in each data row.
                            for (k = 0; k <= Zeilen8.Count - 1; k++)
                            {
                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                // ST_5800 links this measurement and WID to activities. The links
                                // go into a per-k table, for example "ST_58002" for k = 2, sorted
                                // by ST_5805_AID so the activity rows for one WID follow AID
                                // order.
                                dataadapter.SelectCommand.CommandText = "Select * from ST_5800 where ST_5801_MID=? and ST_5808_WID=? order by ST_5805_AID";
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                dataadapter.SelectCommand.Parameters.Add("@WID", (Zeilen8[k]["ST_8008_WID"]));
                                p = dataadapter.Fill(ds, "ST_5800" + k);
                                // Zeilen30 holds the link rows for this k. The fills inside the j
                                // loop use other keys, so it stays unchanged while j walks through
                                // it.
                                Zeilen30 = ds.Tables["ST_5800" + k].Rows;

                                // A WID with no ST_5800 links produces no spreadsheet row at all,
                                // because every row write in this branch happens inside the j
                                // loop.
                                if (p > 0)
                                {
                                    // j indexes the link rows. From here on, keys take the form
                                    // name + k + "_" + j, so k = 1 and j = 2 give "ST_50001_2".
                                    // The same pair is passed as the suffix k + "_" + j to the row
                                    // fillers.
                                    for (j = 0; j <= Zeilen30.Count - 1; j++)
                                    {
                                        //-------------------
                                        // hole die Daten aus der "ST_5000" tabelle
                                        //------------------------------
                                        TTabellen T = get_TTabelle(listeTabellen, "ST_5000");
                                        // get_TTabelle looks the table up by name. Each block
                                        // below runs only when the returned entry's name is
                                        // non-null, so for an absent table the key is never
                                        // filled.
                                        if (T.name != null)
                                        {
                                            sql = generiereSQL(T);
                                            id_feld = T.idfeld_name;

                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            // The activity record is selected by measurement ID
                                            // and by the AID of the current ST_5800 link row.
                                            dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_5005_AID=? order by ST_5005_AID";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            // Example key: k = 0 and j = 1 give "ST_50000_1",
                                            // which is what the ST_5000 filler receives as its
                                            // suffix k + "_" + j.
                                            p = dataadapter.Fill(ds, (((TTabellen)T).name + k + "_" + j));
                                        }
                                        //-----------------------
                                        // hole die Daten aus der "ST_2000" tabelle
                                        //------------------------------
                                        T = get_TTabelle(listeTabellen, "ST_2000");
                                        if (T.name != null)
                                        {
                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            // ST_5400 maps the measurement and AID to LID and LCID
                                            // values, which the ST_2000, ST_4000 and ST_4100
                                            // lookups then use as filters.
                                            dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            p = dataadapter.Fill(ds, "ST_5400" + k + "_" + j);
                                            // Only when the link query returned rows is there a
                                            // LID to look up. Otherwise the ST_2000 key for this k
                                            // and j is not filled.
                                            if (p > 0)
                                            {
                                                sql = generiereSQL(T);
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_2003_LID=?";
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                // The LID comes from row 0 of the link table. If
                                                // several link rows exist, only the first one
                                                // decides which ST_2000 record is fetched.
                                                dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k + "_" + j].Rows[0]["ST_5403_LID"]));
                                                // The ST_2000 record is stored under its own k_j
                                                // key, which the filler later reads with row index
                                                // 0.
                                                dataadapter.Fill(ds, T.name + k + "_" + j);
                                            }
                                        }
                                        //-----------------------
                                        //-----------------------
                                        // hole die Daten aus der "ST_4000" tabelle
                                        //------------------------------
                                        T = get_TTabelle(listeTabellen, "ST_4000");
                                        if (T.name != null)
                                        {
                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            // This fills into the same "ST_5400" + k + "_" + j table as
                                            // the "ST_2000" step. p is the number of rows this
                                            // call added.
                                            p = dataadapter.Fill(ds, "ST_5400" + k + "_" + j);
                                            if (p > 0)     // es gehoeren mehrere lokale Kontrollen zu dieser ST_2000-Messworte-Tabelle
                                            {
                                                sql = generiereSQL(T);
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                // The IN list gets one "?" for each row counted in
                                                // p. Example with p = 3: the text grows to "...
                                                // ST_4004_LCID in (?,?,?," and the next two
                                                // statements cut the final comma and close it as "in
                                                // (?,?,?)". p is at least 1 here, so the list is
                                                // never empty.
                                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_4003_LID=? and ST_4004_LCID in (";
                                                //-------------
                                                for (u = 0; u <= p - 1; u++)
                                                {
                                                    dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + "?,";
                                                }

                                                // Substring removes exactly one character, the last
                                                // comma added by the loop above. This depends on the
                                                // loop having run at least once.
                                                dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText.Substring(0, dataadapter.SelectCommand.CommandText.Length - 1);  // das last "," entfernen(im string ist das Komma das letzte)
                                                dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + ")";														// die geschlossene Klammer wieder einfügen
                                                //----------------
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                // Parameters follow placeholder order: ID first,
                                                // then LID, then the LCID values, matching "=? and
                                                // ST_4003_LID=? and ST_4004_LCID in (...)".
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k + "_" + j].Rows[0]["ST_5403_LID"]));
                                                // The LCID values are read from rows 0 to p - 1 of
                                                // the key "ST_5400" + k + "_" + j, one for each
                                                // placeholder in the IN list.
                                                for (u = 0; u <= p - 1; u++)
                                                {
                                                    dataadapter.SelectCommand.Parameters.Add("@LCID" + u, ds.Tables["ST_5400" + k + "_" + j].Rows[u]["ST_5404_LCID"]);
                                                }
                                                // Several ST_4000 rows can come back. They share the
                                                // key "ST_4000" + k + "_" + j and are read by the
                                                // multi-row filler.
                                                dataadapter.Fill(ds, T.name + k + "_" + j);

                                            }
                                        }
                                        //-----------------------
                                        //-----------------------
                                        // hole die Daten aus der "ST_4100" tabelle
                                        //------------------------------
                                        T = get_TTabelle(listeTabellen, "ST_4100");
                                        if (T.name != null)
                                        {
                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            // This is the third fill into the same link key for
                                            // this k and j. p again counts only the rows this call
                                            // added.
                                            dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            p = dataadapter.Fill(ds, "ST_5400" + k + "_" + j);
                                            if (p > 0)
                                            {
                                                sql = generiereSQL(T);
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                // ST_4100 is matched on one LID and one LCID, both
                                                // taken from row 0 of the link table, so only one
                                                // local-control combination is looked up per
                                                // activity.
                                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_4103_LID=? and ST_4104_LCID=?";
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k + "_" + j].Rows[0]["ST_5403_LID"]));
                                                dataadapter.SelectCommand.Parameters.Add("@LCID", (ds.Tables["ST_5400" + k + "_" + j].Rows[0]["ST_5404_LCID"]));
                                                dataadapter.Fill(ds, T.name + k + "_" + j);
                                            }
                                        }
                                        //-----------------------
                                        //-----------------------
                                        // hole die Daten aus der "ST_7000" tabelle
                                        //------------------------------
                                        T = get_TTabelle(listeTabellen, "ST_7000");
                                        if (T.name != null)
                                        {
                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            // ST_5300 rows link the activity to product values. If
                                            // any exist, their ST_5307_PRO values are used to
                                            // build the ST_7000 product list.
                                            dataadapter.SelectCommand.CommandText = "Select * from ST_5300 where ST_5301_MID=? and ST_5305_AID=?";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            p = dataadapter.Fill(ds, "ST_5300" + k + "_" + j);
                                            //-------------
                                            if (p > 0)
                                            {
                                                sql = generiereSQL(T);
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                // Built the same way as the LCID list: one "?" per
                                                // ST_5300 row, then the trailing comma replaced by
                                                // ")". Example with p = 2: "... ST_7007_PRODUCTID in
                                                // (?,?)".
                                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_7007_PRODUCTID in (";
                                                //---------------
                                                for (u = 0; u <= p - 1; u++)
                                                {
                                                    dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + "?,";
                                                }

                                                dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText.Substring(0, dataadapter.SelectCommand.CommandText.Length - 1);  // das last "," entfernen(im string ist das Komma das letzte)
                                                dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + ")";														// die geschlossene Klammer wieder einfügen
                                                //---------------
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                // ID comes first, then the PRO values from rows 0 to
                                                // p - 1, in the same order as their placeholders.
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                for (u = 0; u <= p - 1; u++)
                                                {
                                                    dataadapter.SelectCommand.Parameters.Add("@PRO" + u, ds.Tables["ST_5300" + k + "_" + j].Rows[u]["ST_5307_PRO"]);
                                                }
                                                // Matched products go under "ST_7000" + k + "_" + j,
                                                // where the multi-row filler reads them.
                                                dataadapter.Fill(ds, T.name + k + "_" + j);

                                            }
                                        }
                                        else
                                        {       // gab keine ST_7000-Produkt-Tabelle, aber vielleicht ST_5300 = Roheinschliff
                                            //-----------------------
                                            // hole die Daten aus der "ST_5300" tabelle
                                            //------------------------------
                                            T = get_TTabelle(listeTabellen, "ST_5300");
                                            // When listeTabellen has no ST_7000, the ST_5300 rows
                                            // themselves are fetched using the table's own select
                                            // list. They are stored under "ST_5300" + k + "_" + j,
                                            // the key the ST_5300 filler reads.
                                            if (T.name != null)
                                            {
                                                sql = generiereSQL(T);
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                // The filter names ST_5301_MID and ST_5305_AID
                                                // directly rather than building on idfeld_name.
                                                dataadapter.SelectCommand.CommandText = sql + " where ST_5301_MID=? and ST_5305_AID=?";
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                                dataadapter.Fill(ds, T.name + k + "_" + j);
                                            }
                                        }
                                        //-----------------------
                                        //-----------------------
                                        // hole die Daten aus der "ST_3000" tabelle --> der Prisma ist rechts links vorhanden , für weitere Schleife die "ST_9000" hole
                                        //------------------------------
                                        T = get_TTabelle(listeTabellen, "ST_3000");
                                        if (T.name != null)
                                        {
                                            fbconnection = new FbConnection(mCon);
                                            dataadapter = new FbDataAdapter();
                                            dataadapter.SelectCommand = new FbCommand();
                                            dataadapter.SelectCommand.Connection = fbconnection;
                                            // ST_3100 rows are sorted by MP_ID, then SID, so the w
                                            // loop writes points in that order. Each row supplies
                                            // the ST_3103_SID used to fetch ST_3000 and ST_9000.
                                            dataadapter.SelectCommand.CommandText = "Select * from ST_3100 where ST_3101_MID=? and ST_3105_AID=? order by ST_3102_MP_ID,ST_3103_SID";
                                            dataadapter.SelectCommand.Parameters.Clear();
                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                            dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen30[j]["ST_5805_AID"]));
                                            // The ST_3100 links are stored under the k_j key, the
                                            // same suffix later passed for ST_3100 to the row
                                            // filler.
                                            dataadapter.Fill(ds, "ST_3100" + k + "_" + j);
                                            // The loop below runs once per link row. The DataSet
                                            // table key adds w, as in "ST_3000" + k + "_" + j + "_" + w.
                                            Zeilen4 = ds.Tables["ST_3100" + k + "_" + j].Rows;			// die Daten liegen unter der "ST_3000" Unterstruktur, die Tabelle selber heißt aber ST_3100
                                            //---------------
                                            if (Zeilen4.Count > 0)  // es gibt links rechts Prisma
                                            {
                                                // One pass per ST_3100 row. w becomes the third part
                                                // of the ST_3000 and ST_9000 keys, so k = 1, j = 2
                                                // and w = 0 give "ST_30001_2_0" and "ST_90001_2_0".
                                                for (w = 0; w <= Zeilen4.Count - 1; w++)
                                                {
                                                    //-------------------
                                                    T = get_TTabelle(listeTabellen, "ST_3000");
                                                    // T is looked up again here because the earlier
                                                    // blocks pointed it at other tables. The ST_9000
                                                    // lookup inside this loop reassigns it once more
                                                    // before the next pass.
                                                    sql = generiereSQL(T);
                                                    id_feld = T.idfeld_name;

                                                    fbconnection = new FbConnection(mCon);
                                                    dataadapter = new FbDataAdapter();
                                                    dataadapter.SelectCommand = new FbCommand();
                                                    dataadapter.SelectCommand.Connection = fbconnection;
                                                    dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_3003_SID=?";
                                                    dataadapter.SelectCommand.Parameters.Clear();
                                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                    dataadapter.SelectCommand.Parameters.Add("@SID", (Zeilen4[w]["ST_3103_SID"]));
                                                    // p counts the ST_3000 rows for this SID and selects
                                                    // which row-writing branch runs below.
                                                    p = dataadapter.Fill(ds, T.name + k + "_" + j + "_" + w);
                                                    //--------------------
                                                    if (p > 0)
                                                    {
                                                        //-------------------
                                                        // hole die Daten aus der "ST_9000" tabelle
                                                        T = get_TTabelle(listeTabellen, "ST_9000");
                                                        // Runs only if listeTabellen has an ST_9000 entry.
                                                        // Its values are stored under the same k_j_w key
                                                        // shape.
                                                        if (T.name != null)
                                                        {
                                                            sql = generiereSQL(T);
                                                            id_feld = T.idfeld_name;

                                                            fbconnection = new FbConnection(mCon);
                                                            dataadapter = new FbDataAdapter();
                                                            dataadapter.SelectCommand = new FbCommand();
                                                            dataadapter.SelectCommand.Connection = fbconnection;
                                                            // ST_9000 rows are matched by measurement and
                                                            // ST_9003_SID, the same SID that selected the
                                                            // ST_3000 record.
                                                            dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_9003_SID=?";
                                                            dataadapter.SelectCommand.Parameters.Clear();
                                                            dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                            dataadapter.SelectCommand.Parameters.Add("@SID", (Zeilen4[w]["ST_3103_SID"]));
                                                            dataadapter.Fill(ds, T.name + k + "_" + j + "_" + w);
                                                            // Zeilen9 now holds the values for this point. Its
                                                            // null state and row count decide whether one
                                                            // spreadsheet row per value or a single row is
                                                            // written.
                                                            Zeilen9 = ds.Tables[T.name + k + "_" + j + "_" + w].Rows;
                                                        }
                                                        //--------------------
                                                        if (Zeilen9 != null)
                                                            if (Zeilen9.Count > 0)
                                                            {
                                                                // Each ST_9000 row yields one spreadsheet row. All
                                                                // other tables contribute the same values to each of
                                                                // these rows, and only the ST_9000 filler receives n
                                                                // to choose its row.
                                                                for (n = 0; n <= Zeilen9.Count - 1; n++)
                                                                {
                                                                    // Each row is opened here and closed after the last
                                                                    // filler, so the fillers only append cells between
                                                                    // these two tags.
                                                                    xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                                    //--------------------------------
                                                                    xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, n);
                                                                    // The fillers run in a fixed order, each appending
                                                                    // its cells to xml.xml. Every row-writing branch
                                                                    // below repeats the same sequence, so changing it in
                                                                    // one branch makes that branch's rows differ in cell
                                                                    // order from the rest. Tables keyed without a suffix
                                                                    // pass "" with an explicit row index; suffixed ones
                                                                    // pass their suffix with row index 0.
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                                                    // ST_8000 is keyed by its plain name, so the current
                                                                    // WID row is selected by passing k as the row index.
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                                                    // The multi-row fillers read the first row of the
                                                                    // activity's own table, as in every branch.
                                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                                                    // ST_4100 is passed with its header label, the same
                                                                    // text used for its single header column.
                                                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                                                    // Only ST_9000 gets n as its row index. Its k_j_w
                                                                    // key holds all values of this point, so n steps
                                                                    // through them one spreadsheet row at a time.
                                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w , n);
                                                                    xml.xml += "</ss:Row>" + "\n\r";
                                                                }
                                                            }
                                                            else
                                                            {												// keine Daten in der "ST_9000" enthalten
                                                                // This else belongs to the Count test, not to the
                                                                // null test above it. It runs when ST_9000 was
                                                                // queried but returned no rows, and it writes one
                                                                // row using row index 0.
                                                                xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                                //--------------------------------
                                                                xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w, 0);
                                                                xml.xml += "</ss:Row>" + "\n\r";
                                                            } // Ende ELSE
                                                        else
                                                        {
                                                            // This else belongs to the outer Zeilen9 != null
                                                            // test. It runs when no ST_9000 rows have been
                                                            // stored in this call, and it writes one row for
                                                            // this link.
                                                            xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                            //--------------------------------
                                                            xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w, 0);
                                                            xml.xml += "</ss:Row>" + "\n\r";
                                                        }
                                                    }	// Ende IF (p > 0) ... es gibt welche aus der Prisma-Tabelle
                                                    else
                                                    {
                                                        //-------------------
                                                        // im XML-Result selber wird der SID-Platz und der MPID Platz vorgehalten, sollten die nachfolgenden Tabellen( ST_3100 und ST_9000) keine Eintraege haben, uebergebe ich die Informationen aus ST_3000
                                                        //--------------------
                                                        xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                        //--------------------------------
                                                        xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, 0);
                                                        // Taken when no ST_3000 record matches the link's
                                                        // SID. A row is still written for this w, so every
                                                        // ST_3100 link keeps one line in the sheet.
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w, 0);
                                                        xml.xml += "</ss:Row>" + "\n\r";

                                                    }	// Ende -ELSE ----- IF (p > 0) ... es gibt welche aus der Prisma-Tabelle
                                                }		// Ende FOR  w = 0 TO Zeilen4.Count - 1
                                            }			// Ende IF ( Zeilen4.Count > 0 )
                                            else
                                            {
                                                // No ST_3100 links exist for this activity. A single
                                                // row is written for the current k and j, so the
                                                // activity still appears once in the sheet.
                                                xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                //--------------------------------
                                                xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w, 0);
                                                xml.xml += "</ss:Row>" + "\n\r";
                                            }
                                        }
                                        else
                                        {
                                            // listeTabellen has no ST_3000 entry, so there is no
                                            // point or value level. One row is written for each
                                            // activity link.
                                            xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                            //--------------------------------
                                            xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), j, w, 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_8000", "", k);
                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k + "_" + j);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + j + "_" + w , 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k + "_" + j, 0);
                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + j + "_" + w, 0);
                                            xml.xml += "</ss:Row>" + "\n\r";

                                        }
                                    }		// Ende FOR j = 0 TO Zeilen30.Count - 1	
                                }			// Ende IF (p > 0)
                            }			// Ende FOR k = 0 TO Zeilen8.Count - 1
                        }				// Ende	IF (Zeilen8 != null)

                    }			// Ende  for jede einzelne Messung
                }			// Ende if (sortierkriterium.Equals("WORKER"))
                // ###########################################################################################################
                if (sortierkriterium.Equals("ACTIVITY"))
                {
                    //-------------------------------------------------------
                    // im Header in der ersten Zeile die Sortierfelder eintragen
                    // danach alle anderen Felder im Überschriftenformat
                    //-------------------------------------------------------
                    Object o = findefeld("ST_0000", "ST_0001_MEASUREID");
                    // ACTIVITY uses five sort columns: the WORKER set without the WID column, all
                    // styled s100.
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    o = findefeld("ST_5000", "ST_5005_AID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    o = findefeld("ST_3000", "ST_3002_MPID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";

                    }
                    o = findefeld("ST_3000", "ST_3003_SID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    o = findefeld("ST_9000", "ST_9004_VID");
                    if (o != null)
                    {
                        TFelder f = (TFelder)o;
                        // Here VID uses breite_dim like the other sort columns, so a 10-character
                        // name gives 40.
                        xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_dim) + "\"/>";
                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100) + "\"><ss:Data ss:Type=\"String\">"
                             + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                    }
                    i = 0;
                    // The per-table header columns follow the WORKER rules: colour s(101 + i),
                    // ST_5100 and ST_4100 as single fixed columns, and visible fields only.
                    for (i = 0; i <= listeTabellen.Count - 1; i++)				        // alle Tabellen der zukuenftigen XML-File durchlaufen
                    {
                        TTabellen T = (TTabellen)listeTabellen[i];
                        switch (T.name)
                        {
                            //----------------
                            // spezielle Felder
                            //-----------------
                            case "ST_5100":
                                // Fixed width 13 * 12 = 156, as in the WORKER header.
                                xml.schema += "<ss:Column ss:Width=\"" + (13 * breite_char) + "\"/>";
                                xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">Second source</ss:Data></ss:Cell>" + "\n\r";
                                break;
                            case "ST_4100":
                                xml.schema += "<ss:Column ss:Width=\"" + (13 * breite_char) + "\"/>";
                                xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">Local control</ss:Data></ss:Cell>" + "\n\r";
                                break;

                            default:
                                for (j = 0; j <= T.felder.Count - 1; j++)
                                {
                                    TFelder f = (TFelder)T.felder[j];
                                    if (f.visibility == TTabellen.bearbeitbar || f.visibility == TTabellen.nurAnzeige)
                                    {
                                        if (f.dim != null)
                                        {
                                            xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                            // In this branch the _DIM column adds four characters:
                                            // a 10-character name gives (10 + 4) * 12 = 168.
                                            xml.schema += "<ss:Column ss:Width=\"" + ((f.name.Length + 4) * breite_char) + "\"/>";
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "_DIM</ss:Data></ss:Cell>" + "\n\r";
                                        }
                                        else if (f.codetable != "")
                                        {                                          // im XSD ist explizit eine Tabelle mit Code angegeben....... ABSCODE, ANNOT,.........
                                            switch (f.codetable)
                                            {
                                                case "DIMENS":
                                                    xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                                    xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                         + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                                    break;

                                                default:									 // zu dem Code gibt es die Text-Tabelle---> "XY_T" vermerken in der XML-File
                                                    xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                                    xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                         + f.name + "</ss:Data></ss:Cell>" + "\n\r";
                                                    // The text column is added only for editable coded
                                                    // fields. Display-only ones keep just the code
                                                    // column.
                                                    if (f.visibility == TTabellen.bearbeitbar)
                                                    {
                                                        xml.schema += "<ss:Column ss:Width=\"" + ((f.name.Length + 2) * breite_char) + "\"/>";
                                                        xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">" + f.name + "_T" + "</ss:Data></ss:Cell>" + "\n\r";
                                                    }
                                                    break;
                                            }									// Ende: switch (f.codetable)
                                        }
                                        else
                                        {
                                            //----------------------------------
                                            // im XSD ist diesem Feld keine Tabelle zugeordnet ( "" )
                                            //-----------------------------------
                                            xml.schema += "<ss:Column ss:Width=\"" + (f.name.Length * breite_char) + "\"/>";
                                            // Plain fields map to one column with the table's
                                            // header colour.
                                            xmlZelle += "<ss:Cell ss:StyleID=\"s" + (100 + i + 1) + "\"><ss:Data ss:Type=\"String\">"
                                                 + f.name + "</ss:Data></ss:Cell>" + "\n\r";

                                        }


                                    }
                                }
                                break;
                        }											// Ende: switch (T.name)
                    }												// Ende: for alle Tabellen
                    // The header row goes after all Column elements, as in WORKER.
                    xml.schema += "<ss:Row ss:AutoFitHeight=\"1\" ss:StyleID=\"s70\">" + "\n\r";
                    xml.schema += xmlZelle;
                    xml.schema += "</ss:Row>" + "\n\r";

                    // Loop = eine Messung
                    //------------------
                    for (y = 0; y <= liste_Messserien.Count - 1; y++)
                    {
                        // Fresh DataSet per measurement. In this branch the keys use only k and w,
                        // for example "ST_20003" for the activity at index 3.
                        ds = new DataSet();
                        //====================
                        // Definition der Geraeteztabellen
                        // hole die Daten jeder Tabelle der beiden XSD Tabellen --- "ST_0000" und "ST_1000" 
                        //========================================
                        i = 0;
                        // i is reused as the scan index, since its header role ended with the
                        // header loop above.
                        for (i = 0; i <= listeTabellen.Count - 1; i++)
                        {
                            if ((((TTabellen)(listeTabellen[i])).name) == "ST_0000")
                            {
                                sql = generiereSQL((TTabellen)listeTabellen[i]);
                                TTabellen T = (TTabellen)listeTabellen[i];
                                id_feld = T.idfeld_name;

                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=?";
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                p = dataadapter.Fill(ds, ((TTabellen)listeTabellen[i]).name);
                                break;
                            }

                        }
                        i = 0;
                        for (i = 0; i <= listeTabellen.Count - 1; i++)
                        {
                            if ((((TTabellen)(listeTabellen[i])).name) == "ST_1000,BAS_1100")
                            {
                                sql = generiereSQL((TTabellen)listeTabellen[i]);
                                TTabellen T = (TTabellen)listeTabellen[i];
                                id_feld = T.idfeld_name;
                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                if (T.wherestr != null)
                                {
                                    // When wherestr is set, it narrows the ST_1000,BAS_1100 rows
                                    // exactly as in WORKER.
                                    dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and " + T.wherestr;
                                }
                                else
                                {
                                    dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=?";
                                }
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                p = dataadapter.Fill(ds, ((TTabellen)listeTabellen[i]).name);
                                break;
                            }

                        }
                        i = 0;
                        for (i = 0; i <= listeTabellen.Count - 1; i++)
                        {
                            if ((((TTabellen)(listeTabellen[i])).name) == "ST_5000")
                            {
                                sql = generiereSQL((TTabellen)listeTabellen[i]);
                                TTabellen T = (TTabellen)listeTabellen[i];
                                id_feld = T.idfeld_name;

                                fbconnection = new FbConnection(mCon);
                                dataadapter = new FbDataAdapter();
                                dataadapter.SelectCommand = new FbCommand();
                                dataadapter.SelectCommand.Connection = fbconnection;
                                // ST_5000 rows, ordered by ST_5005_AID, are the driving rows in
                                // this branch. Each activity gets its own k, so within a
                                // measurement the sheet lists activities in AID order.
                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? order by ST_5005_AID";
                                dataadapter.SelectCommand.Parameters.Clear();
                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                dataadapter.Fill(ds, ((TTabellen)listeTabellen[i]).name);
                                // The key is the plain "ST_5000", so the row filler later passes
                                // "" and uses k as the row index.
                                Zeilen8 = ds.Tables["ST_5000"].Rows;
                                break;
                            }
                        }
                        //-----------------------
                        if (Zeilen8 != null)
                        {
                        k = 0;
                        // k indexes the activity row, and every key built below appends k: k = 3
                        // gives "ST_51003", "ST_54003" and "ST_20003".
                        for (k = 0; k <= Zeilen8.Count - 1; k++)
                        {
                            for (j = 0; j <= listeTabellen.Count - 1; j++)
                            {
                                if ((((TTabellen)(listeTabellen[j])).name) == "ST_5100")
                                {
                                    fbconnection = new FbConnection(mCon);
                                    dataadapter = new FbDataAdapter();
                                    dataadapter.SelectCommand = new FbCommand();
                                    dataadapter.SelectCommand.Connection = fbconnection;
                                    // ST_5100 rows for this activity are keyed "ST_5100" + k. They
                                    // are later passed to the MEMO filler with the "Second source"
                                    // label.
                                    dataadapter.SelectCommand.CommandText = "Select * from ST_5100 where ST_5101_MID=? and ST_5105_AID=?";
                                    dataadapter.SelectCommand.Parameters.Clear();
                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                    dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                    p = dataadapter.Fill(ds, "ST_5100" + k);
                                    break;
                                }

                            }
                            j = 0;
                            for (j = 0; j <= listeTabellen.Count - 1; j++)
                            {
                                if ((((TTabellen)(listeTabellen[j])).name) == "ST_2000")
                                {
                                    fbconnection = new FbConnection(mCon);
                                    dataadapter = new FbDataAdapter();
                                    dataadapter.SelectCommand = new FbCommand();
                                    dataadapter.SelectCommand.Connection = fbconnection;
                                    dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                    dataadapter.SelectCommand.Parameters.Clear();
                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                    dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                    // Same link lookup as in WORKER, but keyed "ST_5400" + k. The
                                    // ST_4000 and ST_4100 blocks fill into this same key again,
                                    // adding rows to it.
                                    p = dataadapter.Fill(ds, "ST_5400" + k);
                                    if (p > 0)
                                    {
                                        sql = generiereSQL((TTabellen)listeTabellen[j]);
                                        TTabellen T = (TTabellen)listeTabellen[j];
                                        id_feld = T.idfeld_name;

                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_2003_LID=?";
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        // The LID from row 0 of the link table selects the ST_2000
                                        // record, stored under "ST_2000" + k.
                                        dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k].Rows[0]["ST_5403_LID"]));
                                        p = dataadapter.Fill(ds, T.name + k);
                                    }
                                    break;
                                }
                            }
                            j = 0;
                            for (j = 0; j <= listeTabellen.Count - 1; j++)
                            {
                                if ((((TTabellen)(listeTabellen[j])).name) == "ST_4000")
                                {
                                    fbconnection = new FbConnection(mCon);
                                    dataadapter = new FbDataAdapter();
                                    dataadapter.SelectCommand = new FbCommand();
                                    dataadapter.SelectCommand.Connection = fbconnection;
                                    dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                    dataadapter.SelectCommand.Parameters.Clear();
                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                    dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                    // Second fill into "ST_5400" + k for the same activity. p
                                    // counts only the rows this call added and sets the length of
                                    // the LCID list.
                                    p = dataadapter.Fill(ds, "ST_5400" + k);
                                    if (p > 0)     // es gehoeren mehrere lokale Kontrollen zu dieser ST_2000-Messworte-Tabelle
                                    {
                                        sql = generiereSQL((TTabellen)listeTabellen[j]);
                                        TTabellen T = (TTabellen)listeTabellen[j];
                                        id_feld = T.idfeld_name;

                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        // One "?" per counted row, then the final comma is cut and
                                        // ")" appended. With p = 2 the text ends "ST_4004_LCID in
                                        // (?,?)".
                                        dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_4003_LID=? and ST_4004_LCID in (";
                                        //-------------
                                        for (u = 0; u <= p - 1; u++)
                                        {
                                            dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + "?,";
                                        }

                                        dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText.Substring(0, dataadapter.SelectCommand.CommandText.Length - 1);  // das last "," entfernen(im string ist das Komma das letzte)
                                        dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + ")";														// die geschlossene Klammer wieder einfügen
                                        //----------------
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k].Rows[0]["ST_5403_LID"]));
                                        // The LCID parameters follow ID and LID, in the same order
                                        // as their placeholders, read from rows 0 to p - 1.
                                        for (u = 0; u <= p - 1; u++)
                                        {
                                            dataadapter.SelectCommand.Parameters.Add("@LCID" + u, ds.Tables["ST_5400" + k].Rows[u]["ST_5404_LCID"]);
                                        }
                                        dataadapter.Fill(ds, T.name + k);
                                    } 
                                    break;
                                }
                            }
                            j = 0;
                            for (j = 0; j <= listeTabellen.Count - 1; j++)
                            {
                                if ((((TTabellen)(listeTabellen[j])).name) == "ST_4100")
                                {
                                    fbconnection = new FbConnection(mCon);
                                    dataadapter = new FbDataAdapter();
                                    dataadapter.SelectCommand = new FbCommand();
                                    dataadapter.SelectCommand.Connection = fbconnection;
                                    dataadapter.SelectCommand.CommandText = "Select * from ST_5400 where ST_5401__MID=? and ST_5405_AID=?";
                                    dataadapter.SelectCommand.Parameters.Clear();
                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                    dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                    // Third fill into the same key. Row 0 of that table supplies
                                    // both the LID and the LCID for the ST_4100 lookup.
                                    p = dataadapter.Fill(ds, "ST_5400" + k);
                                    if (p > 0)
                                    {
                                        sql = generiereSQL((TTabellen)listeTabellen[j]);
                                        TTabellen T = (TTabellen)listeTabellen[j];
                                        id_feld = T.idfeld_name;

                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_4103_LID=? and ST_4104_LCID=?";
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        dataadapter.SelectCommand.Parameters.Add("@LID", (ds.Tables["ST_5400" + k].Rows[0]["ST_5403_LID"]));
                                        dataadapter.SelectCommand.Parameters.Add("@LCID", (ds.Tables["ST_5400" + k].Rows[0]["ST_5404_LCID"]));
                                        dataadapter.Fill(ds, T.name + k);
                                    }
                                    break;
                                }
                                
                            }

                            //-----------------------
                            // hole die Daten aus der "ST_7000" tabelle
                            //------------------------------
                            TTabellen z = get_TTabelle(listeTabellen, "ST_7000");
                                // z holds the ST_7000 definition. When it is absent, the else
                                // branch fetches ST_5300 directly, as in WORKER.
                                if (z.name != null)
                                {
                                    fbconnection = new FbConnection(mCon);
                                    dataadapter = new FbDataAdapter();
                                    dataadapter.SelectCommand = new FbCommand();
                                    dataadapter.SelectCommand.Connection = fbconnection;
                                    dataadapter.SelectCommand.CommandText = "Select * from ST_5300 where ST_5301_MID=? and ST_5305_AID=?";
                                    dataadapter.SelectCommand.Parameters.Clear();
                                    dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                    dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                    // ST_5300 rows for this activity go under "ST_5300" + k, and
                                    // their count p sets the length of the product IN list.
                                    p = dataadapter.Fill(ds, "ST_5300" + k);
                                    //-------------
                                    if (p > 0)
                                    {
                                        sql = generiereSQL(z);
                                        id_feld = z.idfeld_name;

                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_7007_PRODUCTID in (";
                                        //---------------
                                        for (u = 0; u <= p - 1; u++)
                                        {
                                            dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + "?,";
                                        }

                                        dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText.Substring(0, dataadapter.SelectCommand.CommandText.Length - 1);  // das last "," entfernen(im string ist das Komma das letzte)
                                        dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + ")";														// die geschlossene Klammer wieder einfügen
                                        //---------------
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        for (u = 0; u <= p - 1; u++)
                                        {
                                            // One PRO value per placeholder, taken from rows 0 to
                                            // p - 1 and added after the ID.
                                            dataadapter.SelectCommand.Parameters.Add("@PRO" + u, ds.Tables["ST_5300" + k].Rows[u]["ST_5307_PRO"]);
                                        }
                                        dataadapter.Fill(ds, z.name + k);

                                    }
                                }
                                else
                                {       // gab keine ST_7000-Produkt-Tabelle, aber vielleicht ST_5300 = Roheinschliff
                                    //-----------------------
                                    // hole die Daten aus der "ST_5300" tabelle
                                    //------------------------------
                                    z = get_TTabelle(listeTabellen, "ST_5300");
                                    if (z.name != null)
                                    {
                                        sql = generiereSQL(z);
                                        id_feld = z.idfeld_name;

                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        dataadapter.SelectCommand.CommandText = sql + " where ST_5301_MID=? and ST_5305_AID=?";
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                        // The ST_5300 rows themselves go under "ST_5300" + k for
                                        // the multi-row filler.
                                        dataadapter.Fill(ds, z.name + k);
                                    }
                                }
                            //-----------------------
                            //-----------------------
                            // hole die Daten aus der "ST_3000" tabelle --> der Prisma ist rechts links vorhanden , für weitere Schleife die "ST_9000" hole
                            //------------------------------
                                j = 0;
                                // This scan wraps the whole point and value handling. It has no
                                // break, so it always walks the full list.
                                for (j = 0; j <= listeTabellen.Count - 1; j++)
                                {
                                    if ((((TTabellen)(listeTabellen[j])).name) == "ST_3000")
                                    {
                                        fbconnection = new FbConnection(mCon);
                                        dataadapter = new FbDataAdapter();
                                        dataadapter.SelectCommand = new FbCommand();
                                        dataadapter.SelectCommand.Connection = fbconnection;
                                        // Here ST_3100 is sorted by MP_ID only.
                                        dataadapter.SelectCommand.CommandText = "Select * from ST_3100 where ST_3101_MID=? and ST_3105_AID=? order by ST_3102_MP_ID";
                                        dataadapter.SelectCommand.Parameters.Clear();
                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                        dataadapter.SelectCommand.Parameters.Add("@AID", (Zeilen8[k]["ST_5005_AID"]));
                                        dataadapter.Fill(ds, "ST_3100" + k);
                                        // Zeilen4 is assigned here only, and the fallback rows
                                        // after this loop test its null state and count.
                                        Zeilen4 = ds.Tables["ST_3100" + k].Rows;			// die Daten liegen unter der "ST_3000" Unterstruktur, die Tabelle selber heißt aber ST_3100
                                        //---------------
                                        if (Zeilen4.Count > 0)  // es gibt links rechts Prisma
                                        {
                                            // w indexes the ST_3100 rows. ST_3000 and ST_9000 keys
                                            // are k + "_" + w, so k = 3 and w = 1 give
                                            // "ST_30003_1" and "ST_90003_1".
                                            for (w = 0; w <= Zeilen4.Count - 1; w++)
                                            {

                                                sql = generiereSQL((TTabellen)listeTabellen[j]);
                                                TTabellen T = (TTabellen)listeTabellen[j];
                                                id_feld = T.idfeld_name;

                                                fbconnection = new FbConnection(mCon);
                                                dataadapter = new FbDataAdapter();
                                                dataadapter.SelectCommand = new FbCommand();
                                                dataadapter.SelectCommand.Connection = fbconnection;
                                                dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_3003_SID=?";
                                                dataadapter.SelectCommand.Parameters.Clear();
                                                dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                dataadapter.SelectCommand.Parameters.Add("@SID", (Zeilen4[w]["ST_3103_SID"]));
                                                // p counts the ST_3000 rows for link w's SID and
                                                // selects the branch below.
                                                p = dataadapter.Fill(ds, T.name + k + "_" + w);
                                                //--------------------
                                                if (p > 0)
                                                {
                                                    //-------------------
                                                    // hole die Daten aus der "ST_9000" tabelle
                                                    //-------------------
                                                    TTabellen B = get_TTabelle(listeTabellen, "ST_9000");
                                                    // B is a separate variable, so T still refers to the
                                                    // ST_3000 entry in the next pass of the w loop.
                                                    if (B.name != null)
                                                    {
                                                        sql = generiereSQL(B);
                                                        id_feld = B.idfeld_name;

                                                        fbconnection = new FbConnection(mCon);
                                                        dataadapter = new FbDataAdapter();
                                                        dataadapter.SelectCommand = new FbCommand();
                                                        dataadapter.SelectCommand.Connection = fbconnection;
                                                        dataadapter.SelectCommand.CommandText = sql + " where " + id_feld + "=? and ST_9003_SID=?";
                                                        dataadapter.SelectCommand.Parameters.Clear();
                                                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[y].ToString()));
                                                        dataadapter.SelectCommand.Parameters.Add("@SID", (Zeilen4[w]["ST_3103_SID"]));
                                                        dataadapter.Fill(ds, B.name + k + "_" + w);
                                                        // Zeilen9 points at the values just fetched for this
                                                        // k and w.
                                                        Zeilen9 = ds.Tables[B.name + k + "_" + w].Rows;
                                                    }
                                                    //--------------------
                                                    if (Zeilen9 != null)
                                                        if (Zeilen9.Count > 0)
                                                        {
                                                            // One spreadsheet row per ST_9000 value, with n
                                                            // passed as the ST_9000 row index.
                                                            for (n = 0; n <= Zeilen9.Count - 1; n++)
                                                            {
                                                                xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                                //--------------------------------
                                                                xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, n);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                                                // ST_5000 is keyed by its plain name here, so the
                                                                // current activity is selected by passing k as the
                                                                // row index.
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                                                // ST_5100 is written only in this branch, through
                                                                // the MEMO filler with its header label.
                                                                xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                                                xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                                                xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                                                // ST_3000 is read under the k_w key and ST_3100
                                                                // under the k key. Only ST_3000 and ST_9000 carry
                                                                // the w level in this branch.
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                                                xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                                                xml.xml += "</ss:Row>" + "\n\r";
                                                            }
                                                        }
                                                        else
                                                        {												// keine Daten in der "ST_9000" enthalten
                                                            // This else belongs to the Count test: ST_9000 was
                                                            // queried but returned no rows, so a single row is
                                                            // written.
                                                            xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                            //--------------------------------
                                                            xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                                            xml.xml += "</ss:Row>" + "\n\r";
                                                        } // Ende ELSE
                                                    else
                                                    {
                                                        // This else belongs to the null test: no ST_9000
                                                        // rows have been stored in this call.
                                                        xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                        //--------------------------------
                                                        xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                                        xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                                        xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                                        xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                                        xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                                        xml.xml += "</ss:Row>" + "\n\r";
                                                    }
                                                }	// Ende IF (p > 0) ... es gibt welche aus der Prisma-Tabelle
                                                else
                                                {
                                                    //-------------------
                                                    // im XML-Result selber wird der SID-Platz und der MPID Platz vorgehalten, sollten die nachfolgenden Tabellen( ST_3100 und ST_9000) keine Eintraege haben, uebergebe ich die Informationen aus ST_3000
                                                    //--------------------
                                                    xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                                    //--------------------------------
                                                    xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                                                    // No ST_3000 record matches this link's SID. One row
                                                    // is still written for this w.
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                                    xml.xml += "</ss:Row>" + "\n\r";

                                                }	// Ende -ELSE ----- IF (p > 0) ... es gibt welche aus der Prisma-Tabelle
                                            }		// Ende FOR  w = 0 TO Zeilen4.Count - 1
                                        }			// Ende IF ( Zeilen4.Count > 0 )
                                    }
                                }			// Ende FOR j = 0 TO listeTabellen.Count
                                // Zeilen4 is null only when no ST_3100 query has run in this call,
                                // which happens when listeTabellen has no ST_3000. The loop above
                                // then wrote nothing, so one row per activity is written here.
                                if (Zeilen4 == null)
                                {
                                    xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                    //--------------------------------
                                    xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                    xml.xml += "</ss:Row>" + "\n\r";
                                }
                                else if (Zeilen4.Count == 0)
                                {
                                    // The ST_3100 query for this activity returned no rows, so the
                                    // w loop did not run. This single row keeps the activity in
                                    // the sheet.
                                    xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                                    //--------------------------------
                                    xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                                    xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                                    xml.xml += "</ss:Row>" + "\n\r";
                                }
                              }		// Ende FOR k = 0 TO Zeilen8.Count - 1
                        }
                        else
                        {
                            // Zeilen8 is null when listeTabellen has no ST_5000 entry. One row per
                            // measurement is written with the position variables as they stand.
                            xml.xml += "<ss:Row ss:AutoFitHeight=\"1\">" + "\n\r";
                            //--------------------------------
                            xml = fuelleXML_mit_Sortierfelder(sortierkriterium, xml, ds, k.ToString(), liste_Messserien[y].ToString(), w, n, 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_0000", "", 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_1000,BAS_1100", "", 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_2000", k.ToString(), 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_5000", "", k);
                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_5100", "Second source", k.ToString());
                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_4000", k.ToString(), 0);
                            xml = fuelleXML_mit_Rowdaten_MEMO(xml, ds, "ST_4100", "Local control", k.ToString());
                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_7000", k.ToString(), 0);
                            xml = fuelleXML_mit_Rowdaten_mehrzeilig(xml, ds, "ST_5300", k.ToString(), 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3000", k + "_" + w, 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_3100", k.ToString(), 0);
                            xml = fuelleXML_mit_Rowdaten(xml, ds, "ST_9000", k + "_" + w, n);
                            xml.xml += "</ss:Row>" + "\n\r";
                        }		//	Ende - ELSE IF (Zeilen8 != null)

                    }			// Ende  for jede einzelne Messung
                }			// Ende if (sortierkriterium.Equals("ACTIVITY"))

                // schema is always set once the list is non-null, so the closing parts are always
                // appended.
                if (xml.schema != null)
                {
                    // Closes the first sheet's table and adds its options. The panes are frozen
                    // below row 1 (SplitHorizontal) and to the right of the column count held in
                    // sortierfelder (SplitVertical), so the header row and the sort columns stay
                    // in view while scrolling.
                    xml.xml += "</ss:Table>" + "\n\r" + 
                        "<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">" + "\n\r" +
                    "<Selected/>" + "\n\r" +
                    "<FreezePanes/>" + "\n\r" +
                    "<FrozenNoSplit/>" + "\n\r" +
                    "<SplitHorizontal>1</SplitHorizontal>" + "\n\r" +
                    "<TopRowBottomPane>1</TopRowBottomPane>" + "\n\r" +
                    "<SplitVertical>" + sortierfelder + "</SplitVertical>" + "\n\r" +
                    "<ActivePane>0</ActivePane>" + "\n\r" + 
                    "<Panes>" + "\n\r" +
                    "<Pane>" + "\n\r" +
                    "<Number>3</Number>" + "\n\r" +
                    "</Pane>" + "\n\r" +
                    "<Pane>" + "\n\r" +
                    "<Number>2</Number>" + "\n\r" +
                    "<ActiveRow>" + sortierfelder + "</ActiveRow>" + "\n\r" +
                    "</Pane>" + "\n\r" +
                    "</Panes>" + "\n\r" +
                    "<ProtectObjects>False</ProtectObjects>" + "\n\r" +
                    "<ProtectScenarios>False</ProtectScenarios>" + "\n\r" +
                    "</WorksheetOptions>" + "\n\r" +
                    "</ss:Worksheet>" + "\n\r";


                    // Called after the Measurement sheet is closed and before the Files sheet is
                    // opened, so anything it appends to xml.xml lands between the two.
                    xml = fuelleXML_mit_Messwerten(xml, liste_Messserien);

                    //--------------------
                    // the Files for download will be posted in a sheet
                    xml.xml += "<ss:Worksheet ss:Name=\"Files\">" + "\n\r" +
                    "<ss:Table  ss:DefaultRowHeight=\"14.25\">" + "\n\r" +
                    "<ss:Row ss:AutoFitHeight=\"1\"  ss:StyleID=\"s70\">" + "\n\r" +
                    "<ss:Cell ss:StyleID=\"s69\"><ss:Data ss:Type=\"String\">Append Files..</ss:Data></ss:Cell>" + "\n\r" +
                    "</ss:Row>" + "\n\r";

                    // Each measurement ID is queried for its ST_2500 entries under the key
                    // "ST_2500" + i. These tables are added to the DataSet left by the last
                    // measurement.
                    for ( i = 0; i <= liste_Messserien.Count - 1; i++)
                    { 
                        fbconnection = new FbConnection(mCon);
                        dataadapter = new FbDataAdapter();
                        dataadapter.SelectCommand = new FbCommand();
                        dataadapter.SelectCommand.Connection = fbconnection;
                        // ST_2500 is queried directly by ST_2501_MID, whether or not listeTabellen
                        // contains it.
                        dataadapter.SelectCommand.CommandText = "Select * from ST_2500 where ST_2501_MID=?";			
                        dataadapter.SelectCommand.Parameters.Clear();
                        dataadapter.SelectCommand.Parameters.Add("@ID", (liste_Messserien[i].ToString()));
                        p = dataadapter.Fill(ds, "ST_2500" + i );   // p = Anzahl ALLER zugehoerigen Eintraege aus der ST_2500-Tabelle
                            // The else further down belongs to the Count == 1 test, not to this
                            // one, so an ID with no ST_2500 rows writes nothing.
                            if (p > 0)
                                if (liste_Messserien.Count == 1)
                                {
                                    Zeilen = ds.Tables["ST_2500" + i ].Rows;
                                    for (j = 0; j <= Zeilen.Count - 1; j++)
                                    {
                                        xml.xml += "<ss:Row>" + "\n\r";
                                        // Only "ACTIVITY" selects the A_NR_ folder; every other
                                        // criterion, WORKER included, uses W_NR_. The file name
                                        // passes through replaceXMLSonderzeichen in both the HRef
                                        // and the visible text, and style s62 shows it as a
                                        // hyperlink.
                                        if (sortierkriterium.Equals("ACTIVITY"))
                                            xml.xml += "<ss:Cell ss:StyleID=\"s62\" ss:HRef=\"" + mStartuppath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "\\" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "\"><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "</ss:Data></ss:Cell>" + "\n\r";
                                        else
                                            xml.xml += "<ss:Cell ss:StyleID=\"s62\" ss:HRef=\"" + mStartuppath + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "\\" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "\"><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "</ss:Data></ss:Cell>" + "\n\r";
                                        xml.xml += "</ss:Row>" + "\n\r";
                                    }
                                }
                                else
                                {
                                    // With several IDs, the folder name joins the first and last
                                    // list elements. IDs 17, 20 and 23 with ACTIVITY give
                                    // "\Export\A_NR_17_23\", and every file of every ID links into
                                    // that one folder.
                                    Zeilen = ds.Tables["ST_2500" + i ].Rows;
                                    for (j = 0; j <= Zeilen.Count - 1; j++)
                                    {
                                        xml.xml += "<ss:Row>" + "\n\r";
                                        if (sortierkriterium.Equals("ACTIVITY"))
                                        xml.xml += "<ss:Cell ss:StyleID=\"s62\" ss:HRef=\"" + mStartuppath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1] + "\\" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "\"><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "</ss:Data></ss:Cell>" + "\n\r";
                                        else
                                        xml.xml += "<ss:Cell ss:StyleID=\"s62\" ss:HRef=\"" + mStartuppath + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1] + "\\" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "\"><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(Zeilen[j]["ST_2511_FILENAME"].ToString()) + "</ss:Data></ss:Cell>" + "\n\r";
                                        xml.xml += "</ss:Row>" + "\n\r";
                                    }
                                }
                    }



                    // Closes the "Files" sheet and the workbook. The result is complete only once
                    // schema and xml are written out together.
                    xml.xml += "</ss:Table>" + "\n\r" +
                               "</ss:Worksheet>" + "\n\r" +
                               "</ss:Workbook>" + "\n\r";
                }
            }
            // The returned object holds the style prologue and header in schema and everything
            // after it in xml. For a null list neither part has been set by this method.
            return xml;
        }
        

    }
}
