/*
 * Builds an Excel XML spreadsheet (SpreadsheetML) as text by appending markup to the xml string of
 * a TXML object. Each method adds its part to that object and returns the same object to the
 * caller. One method adds the sort-key cells for one output row, reading them from tables in a
 * DataSet that the caller has already filled. It counts those cells in the sortierfelder field.
 * The other method adds a complete "Data" worksheet: a translated header row, then one row per
 * measurement value queried from Firebird for each measurement series in a list, and finally the
 * worksheet options.
 */
using System;
using System.Data;
using System.IO;
using System.Text;
using Telerik.WinControls.UI;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;


namespace BelvaTra
{
    public partial class TGenerateFile : I_GenerateFile
    {

        /// <summary>
        /// Appends up to six sort-key cells: measure ID, frequency unit, activity, measuring point,
        /// its S-ID and variant. zaehler selects the record, and zindex, zindex2 and zindex3 select
        /// the sub-table and row. sortierkriterium "ACTIVITY" reads activity from the shared
        /// ST_5000 table and names the point and variant tables with two suffixes. Any other value
        /// names all three with per-record suffixes. For example, zaehler "2", zindex 1 and zindex2
        /// 0 give "ST_90002_1_0" for the variant.
        /// </summary>
        protected TXML fuelleXML_mit_Sortierfelder(string sortierkriterium, TXML xml_typ, DataSet ds, string zaehler, string messid, int zindex, int zindex2, int zindex3)
        {
            // The field is reset on every call, so after return it holds exactly the number of
            // cells this call appended, from 0 to 6.
            sortierfelder = 0;

            // Messindex
            object obj = findefeld("ST_0000", "ST_0001_MEASUREID");
            // A column is written only when findefeld returns non-null. A null result skips both
            // the cell and its count, so the selected fields alone decide how many columns appear.
            if (obj != null)
            {
                // The measure ID always comes from row 0 of ST_0000, whatever record is being
                // written.
                DataRowCollection rows = ds.Tables["ST_0000"].Rows;
                // An empty table still yields an empty cell, so the column stays in place and
                // remains counted.
                if (rows.Count > 0)
                    xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_0001_MEASUREID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                else
                    xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                sortierfelder++;
            }

            // WIG_Frequenzeinheit
            obj = findefeld("ST_8000", "ST_8008_WID");
            if (obj != null)
            {
                // This table must exist in ds when the field is selected, because its Rows are
                // read without a null check.
                DataRowCollection rows = ds.Tables["ST_8000"].Rows;
                // zaehler must be a decimal integer string, since Convert.ToInt32 parses it. It is
                // used as the row index into the shared ST_8000 table, for example "3" reads the
                // fourth row.
                if (rows.Count > 0)
                    xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[Convert.ToInt32(zaehler)]["ST_8008_WID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                else
                    xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                sortierfelder++;
            }
            // Messungsausführungsaktivität
            if (sortierkriterium.Equals("ACTIVITY"))
            {
                // In ACTIVITY mode, the activity comes from the shared ST_5000 table, indexed by
                // the record number zaehler, like the frequency unit above.
                obj = findefeld("ST_5000", "ST_5005_AID");
                if (obj != null)
                {
                    DataRowCollection rows = ds.Tables["ST_5000"].Rows;
                    if (rows.Count > 0)
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[Convert.ToInt32(zaehler)]["ST_5005_AID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    // This count, like every increment in the method, sits inside the findefeld
                    // check but outside the row test, so an empty cell counts as well.
                    sortierfelder++;
                }
            }
            else
            {
                obj = findefeld("ST_5000", "ST_5005_AID");
                if (obj != null)
                {
                    // Outside ACTIVITY sorting, the activity rows come from a per-record table
                    // whose name is the base name followed by zaehler and zindex joined by "_".
                    // For example, zaehler "2" and zindex 1 give "ST_50002_1". Only the first row
                    // of that table is used.
                    DataRowCollection rows = ds.Tables["ST_5000" + zaehler + "_" + zindex.ToString()].Rows;
                    if (rows.Count > 0)
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_5005_AID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }
            }
            // Messstelle
            if (sortierkriterium.Equals("ACTIVITY"))
            {
                obj = findefeld("ST_3000", "ST_3002_MPID");
                if (obj != null)
                {
                    // The per-record table may be absent. The null check then writes an empty cell
                    // instead of failing, which keeps this row's columns aligned with rows that do
                    // have data.
                    if (ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString()].Rows;
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_3002_MPID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    // The measuring point columns are each counted even when their table is
                    // missing, so the header and data column counts depend only on findefeld.
                    sortierfelder++;
                }

                // The S-ID reads the same per-record table as the measuring point ID, taking row 0
                // again.
                obj = findefeld("ST_3000", "ST_3003_SID");
                if (obj != null)
                {
                    if (ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString()].Rows;
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_3003_SID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }
            }
            else
            {
                // This is the same two-column pair as in ACTIVITY mode, but the tables are named
                // one level deeper.
                obj = findefeld("ST_3000", "ST_3002_MPID");
                if (obj != null)
                {
                    // Outside ACTIVITY sorting, the measuring point table name has one more level,
                    // zindex2. For example, "ST_3000" with "2", 1 and 0 gives "ST_30002_1_0".
                    if (ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()].Rows;
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_3002_MPID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }

                obj = findefeld("ST_3000", "ST_3003_SID");
                if (obj != null)
                {
                    if (ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_3000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()].Rows;
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[0]["ST_3003_SID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }

            }
            // Aktivitätsvariant
            if (sortierkriterium.Equals("ACTIVITY"))
            {
                obj = findefeld("ST_9000", "ST_9004_VID");
                if (obj != null)
                {
                    // Variant tables follow the same naming as the measuring point tables in each
                    // mode: two suffixes here, three in the other branch.
                    if (ds.Tables["ST_9000" + zaehler + "_" + zindex.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_9000" + zaehler + "_" + zindex.ToString()].Rows;
                        // The variant takes row zindex3, not row 0. The row-count test only
                        // ensures the table is non-empty, so zindex3 must lie within its rows.
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[zindex3]["ST_9004_VID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }
            }
            else
            {
                obj = findefeld("ST_9000", "ST_9004_VID");
                if (obj != null)
                {
                    if (ds.Tables["ST_9000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()] != null)
                    {
                        DataRowCollection rows = ds.Tables["ST_9000" + zaehler + "_" + zindex.ToString() + "_" + zindex2.ToString()].Rows;
                        // As in ACTIVITY mode, zindex3 picks the variant row within the deeper
                        // per-record table.
                        if (rows.Count > 0)
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[zindex3]["ST_9004_VID"].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                        else
                            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                    }
                    else
                        xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";

                    sortierfelder++;
                }
            }
            // The same TXML instance that came in is returned, now extended with the appended
            // cells.
            return xml_typ;
        }

        /// <summary>
        /// Appends the whole "Data" worksheet: a 15-cell header row, the data rows of each series
        /// in liste_Messserien in list order, then options that freeze the header row. It replaces
        /// the class fields fbconnection and dataadapter, and overwrites uebersetzerliste with each
        /// translation list it loads.
        /// </summary>
        protected TXML fuelleXML_mit_Messwerten(TXML xml_typ, ArrayList liste_Messserien)
        {

            int wert;
            DataSet ds;
            int i, anzahl;
            DataRowCollection rows;
            Stream stream;
            Byte[] info;
            string absatz;
            UTF8Encoding encoding;
            // These four pairs cache the last raw code and its looked-up text for marker, class
            // and the two units. They are declared outside the series loop, so the cache carries
            // over from one series to the next.
            string marker = null, markertext = null;
            string wcl = null, wcltext = null;
            string einheit = null, einheittext = null;
            string einheit2 = null, einheittext2 = null;

            // Header markup lines end with "\n" followed by "\r". Data rows further down end with
            // "\n" only.
            xml_typ.xml = xml_typ.xml + "<ss:Worksheet ss:Name=\"Data\">" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Table ss:DefaultRowHeight=\"14.25\">" + "\n" + "\r";

            //Zeilen der Transfertabelle aufbauen 

            xml_typ.xml = xml_typ.xml + "<ss:Row ss:AutoFitHeight=\"1\" ss:StyleID=\"s70\">" + "\n" + "\r";
            // The header texts come from three translation lists, selected by 3100, 11000 and
            // 11100. Each getTextfromUebersetzer call reads the list loaded just before it, so the
            // order of these calls matters.
            uebersetzerliste = uebersetzer.ermittel_Liste(mSprache, 3100, mCon);
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(1, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(5, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            uebersetzerliste = uebersetzer.ermittel_Liste(mSprache, 11000, mCon);
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(3, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(4, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            // From this point, the remaining eleven header cells come from list 11100. Together
            // with two cells each from 3100 and 11000, that gives 15 header cells, matching the 15
            // cells of each data row.
            uebersetzerliste = uebersetzer.ermittel_Liste(mSprache, 11100, mCon);
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(3, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(4, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(10, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(15, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(16, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(20, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(40, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(41, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(50, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(51, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ss:Cell><ss:Data ss:Type=\"String\">" + getTextfromUebersetzer(61, uebersetzerliste) + "</ss:Data></ss:Cell>" + "\n" + "\r";

            // A single DataSet, connection and adapter serve every series. Each series fills its
            // own table inside that DataSet.
            xml_typ.xml = xml_typ.xml + "</ss:Row>" + "\n" + "\r";
            ds = new DataSet();
            // No explicit Open is needed, since DbDataAdapter.Fill opens a closed connection
            // itself and closes it again afterwards.
            fbconnection = new FbConnection(mCon);
            dataadapter = new FbDataAdapter();

            dataadapter.SelectCommand = new FbCommand();
            dataadapter.SelectCommand.Connection = fbconnection;

            for (i = 0; i <= liste_Messserien.Count - 1; i++)
            {
                // A fresh in-memory buffer per series collects that series' rows as UTF-8 bytes.
                // The 10000 is only its initial capacity, and the stream grows as needed.
                stream = new MemoryStream(10000);
                dataadapter.SelectCommand.CommandText = "Select ST_11101_MID,ST_3105_AID,ST_11003_SID,ST_11004_DID,ST_11103_RSID,ST_11104_ISID,ST_11110_MARKER,ST_11115_DATE,ST_11116_TIME,ST_11120_PCLASS,ST_11130_CAPTION,ST_11141_P_SIZE_UNIT,ST_11150_VALUE,ST_11151_VALUE_UNIT,ST_11161_DN_FACTOR from ST_11100,ST_11000,ST_3100 ";
                // The join links series, items and activity through MID, IMID and SID, with the
                // series ID as the single positional "?" parameter. Rows come back sorted by ISID
                // and then RSID.
                dataadapter.SelectCommand.CommandText = dataadapter.SelectCommand.CommandText + "where (ST_11003_SID=ST_3103_SID) and (ST_11102_IMID=ST_11002_IMID) and (ST_11001_MID=ST_11101_MID) and (ST_3101_MID=ST_11101_MID) and (ST_11101_MID=?) order by ST_11104_ISID,ST_11103_RSID";
                // The parameters are cleared first because the same command is reused on every
                // pass. Without this, earlier IDs would pile up as extra parameters.
                dataadapter.SelectCommand.Parameters.Clear();
                dataadapter.SelectCommand.Parameters.Add("@ID", liste_Messserien[i].ToString());
                // Each series goes into its own table, "ST_11100" followed by i, so series do not
                // merge. Fill returns the number of rows added, and 0 skips the series completely.
                anzahl = dataadapter.Fill(ds, "ST_11100" + i);
                if (anzahl > 0)
                {
                    rows = ds.Tables["ST_11100" + i].Rows;
                    // The encoder is created only for a series that has rows, and the decode below
                    // uses it inside the same block.
                    encoding = new UTF8Encoding();

                    // Each result row becomes one spreadsheet row with 15 cells in header order.
                    // For example, 40 rows in one series append 40 rows.
                    for (wert = 0; wert <= rows.Count - 1; wert++)
                    {
                        absatz = "<ss:Row><ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11101_MID"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_3105_AID"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11003_SID"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11004_DID"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11103_RSID"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11104_ISID"].ToString() + "</ss:Data></ss:Cell>";
                        // A row value's ToString is never null, so the first row always differs
                        // from the initial null and triggers a lookup. After that, a lookup runs
                        // only when the marker code changes. For example, codes 1, 1, 2 cause two
                        // lookups. Both branches append the same cached text.
                        if (marker != rows[wert]["ST_11110_MARKER"].ToString())
                        {
                            marker = rows[wert]["ST_11110_MARKER"].ToString();
                            markertext = replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(11110, rows[wert]["ST_11110_MARKER"].ToString()));
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + markertext + "</ss:Data></ss:Cell>";
                        }
                        else
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + markertext + "</ss:Data></ss:Cell>";

                        // The date uses the default ToString of its value, which depends on the
                        // current culture. The time column must hold a DateTime, because a DBNull
                        // value would make the cast throw. It is formatted as 24-hour "HH:mm:ss",
                        // for example "14:05:09".
                        absatz = absatz +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11115_DATE"].ToString() + "</ss:Data></ss:Cell>" +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + ((DateTime)rows[wert]["ST_11116_TIME"]).ToString("HH:mm:ss") + "</ss:Data></ss:Cell>";

                        // The class text is cached like the marker. It uses the basic-data lookup
                        // under key 11120, and a new lookup runs only when the class code changes.
                        if (wcl != rows[wert]["ST_11120_PCLASS"].ToString())
                        {
                            wcl = rows[wert]["ST_11120_PCLASS"].ToString();
                            wcltext = replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(11120, rows[wert]["ST_11120_PCLASS"].ToString()));
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + wcltext + "</ss:Data></ss:Cell>";
                        }
                        else
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + wcltext + "</ss:Data></ss:Cell>";

                        // The caption is passed through replaceXMLSonderzeichen on every row,
                        // because it is free text and is not cached.
                        absatz = absatz +
                                 "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(rows[wert]["ST_11130_CAPTION"].ToString()) + "</ss:Data></ss:Cell>";

                        // Both unit columns use getBezeichnungfromDimTable instead of the
                        // basic-data lookup, keyed 11141 here and 11151 for the value unit.
                        if (einheit != rows[wert]["ST_11141_P_SIZE_UNIT"].ToString())
                        {
                            einheit = rows[wert]["ST_11141_P_SIZE_UNIT"].ToString();
                            einheittext = replaceXMLSonderzeichen(getBezeichnungfromDimTable(11141, rows[wert]["ST_11141_P_SIZE_UNIT"].ToString()));
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + einheittext + "</ss:Data></ss:Cell>";
                        }
                        else

                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + einheittext + "</ss:Data></ss:Cell>";

                        // The measured value is written as a String cell using its default
                        // ToString, so its decimal separator follows the current culture.
                        absatz = absatz +
                                  "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11150_VALUE"].ToString() + "</ss:Data></ss:Cell>";

                        if (einheit2 != rows[wert]["ST_11151_VALUE_UNIT"].ToString())
                        {
                            einheit2 = rows[wert]["ST_11151_VALUE_UNIT"].ToString();
                            einheittext2 = replaceXMLSonderzeichen(getBezeichnungfromDimTable(11151, rows[wert]["ST_11151_VALUE_UNIT"].ToString()));
                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + einheittext2 + "</ss:Data></ss:Cell>";
                        }
                        else

                            absatz = absatz +
                                      "<ss:Cell><ss:Data ss:Type=\"String\">" + einheittext2 + "</ss:Data></ss:Cell>";

                        // The factor closes the row. A single "\n" ends it, with no "\r".
                        absatz = absatz +
                                  "<ss:Cell><ss:Data ss:Type=\"String\">" + rows[wert]["ST_11161_DN_FACTOR"].ToString() + "</ss:Data></ss:Cell></ss:Row>" + "\n";



                        // Rows are encoded into the stream one at a time and are decoded back to a
                        // string only once, after the whole series is complete.
                        info = encoding.GetBytes(absatz);
                        stream.Write(info, 0, info.Length);
                    }

                    // The stream must be rewound before reading, because the write position sits
                    // at its end. Decoding the full buffer with the same UTF-8 encoding gives back
                    // the concatenated row strings.
                    stream.Seek(0, SeekOrigin.Begin);
                    info = new byte[(int)stream.Length];
                    stream.Read(info, 0, (int)stream.Length);
                    xml_typ.xml = xml_typ.xml + encoding.GetString(info);
                }
            }

            // The table closes once every series has been appended, including when none returned
            // rows, which leaves only the header row.
            xml_typ.xml = xml_typ.xml + "</ss:Table>" + "\n" + "\r";
            // The options use the Excel namespace. Selected makes this sheet the active one.
            xml_typ.xml = xml_typ.xml + "<WorksheetOptions xmlns=\"urn:schemas-microsoft-com:office:excel\">" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<Selected/>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<FreezePanes/>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<FrozenNoSplit/>" + "\n" + "\r";

            // A horizontal split after row 1 with frozen panes keeps the header row fixed. The
            // bottom pane starts at row 1 and is the active pane, pane 2.
            xml_typ.xml = xml_typ.xml + "<SplitHorizontal>1</SplitHorizontal>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<TopRowBottomPane>1</TopRowBottomPane>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ActivePane>2</ActivePane>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<Panes>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<Pane>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<Number>3</Number>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "</Pane>" + "\n" + "\r";

            xml_typ.xml = xml_typ.xml + "<Pane>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<Number>2</Number>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ActiveRow>0</ActiveRow>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "</Pane>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "</Panes>" + "\n" + "\r";
            // Object and scenario protection are both switched off for this sheet.
            xml_typ.xml = xml_typ.xml + "<ProtectObjects>False</ProtectObjects>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "<ProtectScenarios>False</ProtectScenarios>" + "\n" + "\r";
            xml_typ.xml = xml_typ.xml + "</WorksheetOptions>" + "\n" + "\r";
            // Closing the worksheet completes the fragment, and the caller receives the same TXML
            // instance back.
            xml_typ.xml = xml_typ.xml + "</ss:Worksheet>" + "\n" + "\r";

            return xml_typ;

        }

    }

}
