/*
 * Builds a PDF protocol for one measurement series from a Firebird database and writes the series'
 * stored files to disk. Protokoll_Messerie_XML stores the connection string and language in
 * fields, reads the series row, its measured values and its file list, resolves codes to text
 * through the lookup helpers, and assembles XSL-FO markup with the foBlock, foTabelleAnfang and
 * foZeile helpers. The markup is saved into the folder set by setzePath, rendered by the external
 * fop program, and the resulting PDF is returned as a memory stream. Each lookup helper opens its
 * own connection from mCon and reads mSprache, so both must be set before any helper runs.
 * ermittelRechte separately collects the application names granted to a user's role.
 */
using System;
using System.Data;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using System.Text;
using System.Diagnostics;


namespace Ausgabe_Bralerio
{
    public partial class TSatz_fo : ISatz_fo
    {
        /// <summary>
        /// Escapes the characters that would break the generated XML text content; null and empty
        /// strings are returned unchanged.
        /// </summary>
        protected string ReplaceFoSonderzeichen(string text)
        {
            if (text != null)
            {
                if (text.Length > 0)
                {
                    // The ampersand must be replaced first. Otherwise the '&' inside the "&#60;"
                    // and "&#62;" entities added next would be escaped a second time.
                    text = text.Replace("&", "&#38;");
                    text = text.Replace("<", "&#60;");
                    text = text.Replace(">", "&#62;");
                }
            }
                     
            return text;
        }

        /// <summary>
        /// Looks up the description of a code in BASICDATATABLE for the current language and
        /// returns "-" when no row matches or the first row's description is empty.
        /// </summary>
        protected string getBezeichnungfromBasicDatatable(int field, int code)
        {
            DataTable mTableBralerio;
            FbDataAdapter mAdapterBralerio;

            FbConnection mSqlConn = new FbConnection(mCon);
            mSqlConn.Open();

            mTableBralerio = new DataTable();
            mAdapterBralerio = new FbDataAdapter();
            mAdapterBralerio.SelectCommand = new FbCommand();
            mAdapterBralerio.SelectCommand.Connection = mSqlConn;
            mAdapterBralerio.SelectCommand.Parameters.Clear();
            // The three ? placeholders take their values in the order the parameters are added
            // below, so field, code and language must keep this order.
            mAdapterBralerio.SelectCommand.CommandText = "Select * from BASICDATATABLE where BD_FIELD_NO=? and BD_CODE_NR=? and BD_LANG=?";
            mAdapterBralerio.SelectCommand.Parameters.Add("@Field", field);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Sprache", mSprache);

            // Fill returns the number of rows added; the connection is closed straight after
            // because the DataTable keeps the rows without it.
            int result = mAdapterBralerio.Fill(mTableBralerio);
            mSqlConn.Close();
            if (result > 0)
            {
                // A DB null description also gives "" through ToString and so also yields "-".
                if(mTableBralerio.Rows[0]["BD_DESCRIPTION"].ToString().Equals(""))
                    return "-";

                else
                    return mTableBralerio.Rows[0]["BD_DESCRIPTION"].ToString();
            }
            else
                return "-";
        }

        /// <summary>
        /// Linear search for the first entry whose ind equals the wanted index; a null list or no
        /// match gives "", so a missing translation leaves the caption cell empty.
        /// </summary>
        protected string getTextfromUebersetzer(int ind, List<TListeUebersetzungen> liste)
        {
            if (liste != null)
            {
                for (int a = 0; a <= liste.Count - 1; a++)
                {
                    if (liste[a].ind == ind)
                    {
                        return liste[a].text;
                    }
                }
            }
            return "";
        }

        /// <summary>
        /// Accepts only non-empty names made of letters, digits, '_' and '$'. getStammbezeichnung
        /// uses it on table and column names because those are concatenated into the SQL text and
        /// cannot be passed as parameters.
        /// </summary>
        private static bool istBezeichner(string name)
        {
            if (string.IsNullOrEmpty(name))
                return false;

            foreach (char zeichen in name)
            {
                if (!char.IsLetterOrDigit(zeichen) && zeichen != '_' && zeichen != '$')
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the text column fieldtext of the first row in table whose code column equals
        /// code, optionally restricted to the current language; an empty code, a rejected name, no
        /// row or an empty text all give "-".
        /// </summary>
        protected string getStammbezeichnung(string fieldcode, string fieldsprache, string fieldtext, string table, string code)
        {
            if(code != "")
            {
                if (!istBezeichner(table) || !istBezeichner(fieldcode) || (fieldsprache != null && !fieldsprache.Equals("") && !istBezeichner(fieldsprache)))
                    return "-";

                DataTable mTableBralerio;
                FbDataAdapter mAdapterBralerio;

                FbConnection mSqlConn = new FbConnection(mCon);
                mSqlConn.Open();

                mTableBralerio = new DataTable();
                mAdapterBralerio = new FbDataAdapter();
                mAdapterBralerio.SelectCommand = new FbCommand();
                mAdapterBralerio.SelectCommand.Connection = mSqlConn;
                mAdapterBralerio.SelectCommand.Parameters.Clear();

                // With an empty language column only the code is compared. Example from the series
                // table: table "UM_0500_INSTITUTE", fieldcode "UM_0501_IID", fieldsprache "" gives
                // "Select * from UM_0500_INSTITUTE where UM_0501_IID=?".
                if (fieldsprache.Equals(""))
                {
                    mAdapterBralerio.SelectCommand.CommandText = "Select * from " + table + " where " + fieldcode + "=?";
                    mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
                }
                else
                {
                    mAdapterBralerio.SelectCommand.CommandText = "Select * from " + table + " where " + fieldcode + "=? and " + fieldsprache + "=?";
                    mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
                    mAdapterBralerio.SelectCommand.Parameters.Add("@Sprache", mSprache);
                }

                mAdapterBralerio.Fill(mTableBralerio);
                mSqlConn.Close();

                if (mTableBralerio.Rows.Count > 0)
                {
                    if (mTableBralerio.Rows[0][fieldtext].ToString().Equals(""))
                        return "-";
                    else
                        return mTableBralerio.Rows[0][fieldtext].ToString();
                }
                else
                    return "-";
            }
            else
                return "-";
        }

        /// <summary>
        /// Looks up the unit or dimension text for a field and code in VIEWFIELDDIMENS, restricted
        /// to rows with VDIM_VALID=0 and the current language.
        /// </summary>
        protected string getBezeichnungfromDimTable(int field, int code)
        {
            DataTable mTableBralerio;
            FbDataAdapter mAdapterBralerio;

            FbConnection mSqlConn = new FbConnection(mCon);
            mSqlConn.Open();

            mTableBralerio = new DataTable();
            mAdapterBralerio = new FbDataAdapter();
            mAdapterBralerio.SelectCommand = new FbCommand();
            mAdapterBralerio.SelectCommand.Connection = mSqlConn;
            mAdapterBralerio.SelectCommand.Parameters.Clear();
            mAdapterBralerio.SelectCommand.CommandText = "Select * from VIEWFIELDDIMENS where VDIM_FIELD=? and VDIM_CODE=? and VDIM_VALID=0 and VDIM_LANG=?";
            mAdapterBralerio.SelectCommand.Parameters.Add("@Field", field);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Sprache", mSprache);

            int result = mAdapterBralerio.Fill(mTableBralerio);
            mSqlConn.Close();
            if (result > 0)
            {
                if (mTableBralerio.Rows[0]["VDIM_DIM"].ToString().Equals(""))
                    return "-";

                else
                    return mTableBralerio.Rows[0]["VDIM_DIM"].ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Same lookup as getBezeichnungfromDimTable, additionally keyed by vde, against
        /// VIEWVDEDIMENS; no row gives "", an empty text gives "-".
        /// </summary>
        protected string getBezeichnungfromVDEDimTable(int field, int vde, int code)
        {
            DataTable mTableBralerio;
            FbDataAdapter mAdapterBralerio;

            FbConnection mSqlConn = new FbConnection(mCon);
            mSqlConn.Open();

            mTableBralerio = new DataTable();
            mAdapterBralerio = new FbDataAdapter();
            mAdapterBralerio.SelectCommand = new FbCommand();
            mAdapterBralerio.SelectCommand.Connection = mSqlConn;
            mAdapterBralerio.SelectCommand.Parameters.Clear();
            mAdapterBralerio.SelectCommand.CommandText = "Select * from VIEWVDEDIMENS where VVDIM_FIELD=? and VVDIM_VDE=? and VVDIM_CODE=? and VVDIM_VALID=0 and VVDIM_LANG=?";
            mAdapterBralerio.SelectCommand.Parameters.Add("@Field", field);
            mAdapterBralerio.SelectCommand.Parameters.Add("@VDE", vde);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Sprache", mSprache);

            int result = mAdapterBralerio.Fill(mTableBralerio);
            mSqlConn.Close();
            if (result > 0)
            {
                if (mTableBralerio.Rows[0]["VVDIM_DIM"].ToString().Equals(""))
                    return "-";

                else
                    return mTableBralerio.Rows[0]["VVDIM_DIM"].ToString();
            }
            else
                return "";
        }

        /// <summary>
        /// Streams the blob stored for one file record (series, file id, position) into
        /// path\filename.
        /// </summary>
        protected void writeDatei(string mid, string fileid, string filepos, string filename, string path)
        {
            FbCommand sqlcomm;

            FbConnection mSqlConn = new FbConnection(mCon);
            mSqlConn.Open();

            sqlcomm = new FbCommand();
            sqlcomm.Connection = mSqlConn;
            sqlcomm.Parameters.Clear();

            sqlcomm.CommandText = "Select ST_2590_BLOB from ST_2500 where ST_2501_MID=? and ST_2502_FILE_ID=? and ST_2503_FILEPOSITION=?";
            sqlcomm.Parameters.Add("@mid", mid);
            sqlcomm.Parameters.Add("@fileid", fileid);
            sqlcomm.Parameters.Add("@filepos", filepos);

            FbDataReader dr;
            byte[] ba;


            dr = sqlcomm.ExecuteReader();

            // FileMode.Create overwrites an existing file of that name, and the file is created
            // before any row is read, so a query without matches still leaves an empty file.
            FileStream fs = new FileStream(path + "\\" + filename, FileMode.Create, FileAccess.Write);
            // BinaryWriter.Write(byte[]) writes the bytes unchanged; the UTF-8 encoding only
            // matters for strings and chars, which are not written here.
            BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);
            
            // If several rows match, their blobs are appended one after another into the same
            // file. Reader, file and connection are closed also when reading or writing fails.
            try
            {
                while (dr.Read())
                {
                    // The "as" cast gives null for a DB null value, which adds nothing to the file.
                    ba = dr[0] as byte[];
                    if (ba != null)
                        bw.Write(ba);
                    bw.Flush();
                }
            }
            finally
            {
                dr.Close();
                bw.Close();
                mSqlConn.Close();
            }
        }

        /// <summary>
        /// Writes the picture with record id pic_id into path under the file name stored in its row
        /// and returns the full path; an empty id or no matching row returns "" and writes nothing.
        /// </summary>
        protected string writePicture(string pic_id, string path)
        {
            if (pic_id != "")
            {
                FbCommand sqlcomm;
                FbDataAdapter da;
                FbConnection mSqlConn = new FbConnection(mCon);
                mSqlConn.Open();

                // The first query reads the whole row to learn NP_Filename; the blob is then
                // fetched separately through a reader on the same open connection.
                DataSet ds1 = new DataSet();

                sqlcomm = new FbCommand();
                sqlcomm.Connection = mSqlConn;
                sqlcomm.Parameters.Clear();

                sqlcomm.CommandText = "Select * from N_Pictures where NP_RID=?";

                sqlcomm.Parameters.Add("@NP_RID", pic_id);

                da = new FbDataAdapter();
                da.SelectCommand = sqlcomm;
                da.Fill(ds1);

                if (ds1.Tables[0].Rows.Count > 0)
                {

                    sqlcomm = new FbCommand();
                    sqlcomm.Connection = mSqlConn;
                    sqlcomm.Parameters.Clear();

                    sqlcomm.CommandText = "Select NP_BLOB from N_Pictures where NP_RID=?";

                    sqlcomm.Parameters.Add("@NP_RID", pic_id);

                    FbDataReader dr;
                    dr = sqlcomm.ExecuteReader();
                    // The file name comes from the first row of the first query, while every row
                    // of the blob query is appended into that one file.
                    FileStream fs = new FileStream(path + "\\" + ds1.Tables[0].Rows[0]["NP_Filename"].ToString(), FileMode.Create, FileAccess.Write);
                    BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);

                    try
                    {
                        while (dr.Read())
                        {
                            byte[] ba = dr[0] as byte[];
                            if (ba != null)
                                bw.Write(ba);
                            bw.Flush();
                        }
                    }
                    finally
                    {
                        dr.Close();
                        bw.Close();
                        mSqlConn.Close();
                    }
                    return (path + "\\" + ds1.Tables[0].Rows[0]["NP_Filename"].ToString());
                }
                else
                {
                    mSqlConn.Close();
                    return "";
                }
            }
            else
                return "";
        }

        /// <summary>
        /// Inserts a space after every run of 80 non-space characters so that long unbroken text
        /// can wrap in the rendered cell. Example: 85 letters without spaces; at ind1 = 79 the
        /// count reaches 80, a space is inserted at index 80 and the string grows to 86 characters.
        /// text must not be null.
        /// </summary>
        protected string setzeLeerzeichen(string text)
        {
          
            int ind1 = 0;
            int ind2 = 0;

            // The loop stops before the last character, so that character is never counted; an
            // empty string skips the loop entirely.
            while (ind1 < text.Length - 1)
            {

                if (text[ind1] != ' ')
                    ind2 += 1;
                else
                    ind2 = 0;

                if (ind2 == 80)
                {
                    // After the insert the next iteration looks at the new space, which resets the
                    // count to zero.
                    text = text.Substring(0, ind1 + 1) +" "+ text.Substring(ind1+1, text.Length -  (ind1+1));
                    ind2 = 0;
                }
                ind1 += 1;
            }
            return text;
        }


        /// <summary>
        /// Rebuilds mListe_Rechte with the application names of the role assigned to user, using
        /// the given connection string rather than mCon; a user without a role entry gets an empty
        /// list.
        /// </summary>
        public ArrayList ermittelRechte(string user, string con)
        {
            mListe_Rechte = new ArrayList();
   
            DataTable mTableBralerio;
            FbDataAdapter mAdapterBralerio;

            FbConnection mSqlConn = new FbConnection(con);
            mSqlConn.Open();

            mTableBralerio = new DataTable();
            mAdapterBralerio = new FbDataAdapter();
            mAdapterBralerio.SelectCommand = new FbCommand();
            mAdapterBralerio.SelectCommand.Connection = mSqlConn;
            mAdapterBralerio.SelectCommand.Parameters.Clear();
            mAdapterBralerio.SelectCommand.CommandText = "Select * from USERSINROLES where USERNAME=?";
            mAdapterBralerio.SelectCommand.Parameters.Add("@USERNAME", user);

            int result = mAdapterBralerio.Fill(mTableBralerio);
            // The role query below opens and closes the connection itself.
            mSqlConn.Close();
            if (result > 0)
            {
                mAdapterBralerio.SelectCommand.CommandText = "Select * from ROLES where ROLENAME=?";
                mAdapterBralerio.SelectCommand.Parameters.Clear();
                // Only the role of the first USERSINROLES row is used, even when the user has
                // several.
                mAdapterBralerio.SelectCommand.Parameters.Add("@ROLENNAME", mTableBralerio.Rows[0]["Rolename"].ToString());

                mTableBralerio = new DataTable();
                result = mAdapterBralerio.Fill(mTableBralerio);

                // result is the number of role rows, so the loop adds one Applicationname per row,
                // from index 0 to result - 1.
                int rows = result - 1;

                for (int i = 0; i <= rows; i++)
                {
                    mListe_Rechte.Add(mTableBralerio.Rows[i]["Applicationname"].ToString());
                }
            }
            return mListe_Rechte;
        }

        public TSatz_fo()
        {
            uebersetzer = new TUebersetzer();
        }

        /// <summary>
        /// Keeps the folder that Protokoll_Messerie_XML writes its XSL-FO and PDF files into.
        /// </summary>
        public void setzePath(string path)
        {
            pathApplication = path;
        }

        /// <summary>
        /// The protocol of series aMID as a PDF: heading, the series' values, its measured values and
        /// its files (each written into path). Apache FOP renders the XSL-FO file written into the
        /// folder of setzePath.
        /// </summary>
        public MemoryStream Protokoll_Messerie_XML(int aMID, string aCon, int aSprache, string path, string aUser)
        {
            // These fields must be set first because every lookup helper below opens its
            // connection from mCon and filters by mSprache.
            mCon = aCon;
            mSprache = aSprache;
            uebersetzerliste = uebersetzer.ermittel_Liste(aSprache, 0, aCon);

            DataTable serie = lesen("Select * from ST_0000 where ST_0001_MEASUREID=?", aMID);
            mZeilen = serie.Rows;
            string[] felder = { "ST_0001_MEASUREID", "ST_0002_INSTITUTEID", "ST_0004_STUDYID", "ST_0005_INPUTDATE", "ST_0010_INTERN_CODE", "ST_0091_OECD" };
            string[] werte = new string[felder.Length];
            // Missing series row or DB null columns give "", which the table below shows as "-"
            // and which skips the lookups that need a code.
            for (int i = 0; i < felder.Length; i++)
                werte[i] = (mZeilen.Count > 0 && !(mZeilen[0][felder[i]] is DBNull)) ? mZeilen[0][felder[i]].ToString() : "";
            if (mZeilen.Count > 0 && !(mZeilen[0]["ST_0005_INPUTDATE"] is DBNull))
                werte[3] = ((DateTime)mZeilen[0]["ST_0005_INPUTDATE"]).ToString("yyyy/MM/dd");

            StringBuilder fo = new StringBuilder();
            fo.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<fo:root xmlns:fo=\"http://www.w3.org/1999/XSL/Format\">\n");
            fo.Append("<fo:layout-master-set><fo:simple-page-master master-name=\"A4\" page-height=\"29.7cm\" page-width=\"21cm\" margin=\"2cm\">");
            fo.Append("<fo:region-body/></fo:simple-page-master></fo:layout-master-set>\n");
            fo.Append("<fo:page-sequence master-reference=\"A4\"><fo:flow flow-name=\"xsl-region-body\" font-family=\"Helvetica\" font-size=\"10pt\">\n");
            fo.Append(foBlock(getTextfromUebersetzer(1, uebersetzerliste) + " " + aMID, "font-size=\"16pt\" font-weight=\"bold\""));
            fo.Append(foBlock(aUser, "space-after=\"12pt\""));

            fo.Append(foTabelleAnfang(2));
            // Each row pairs a translated caption with a value; the translation index matches the
            // number in the field name (1, 2, 4, 5, 10, 91).
            fo.Append(foZeile(getTextfromUebersetzer(1, uebersetzerliste), werte[0] == "" ? "-" : werte[0]));
            fo.Append(foZeile(getTextfromUebersetzer(2, uebersetzerliste), getStammbezeichnung("UM_0501_IID", "", "UM_0502_INSTITUTE", "UM_0500_INSTITUTE", werte[1])));
            fo.Append(foZeile(getTextfromUebersetzer(4, uebersetzerliste), getStammbezeichnung("BAS_0551_STID", "", "BAS_0555_ABBREV", "BAS_0550", werte[2])));
            fo.Append(foZeile(getTextfromUebersetzer(5, uebersetzerliste), werte[3] == "" ? "-" : werte[3]));
            fo.Append(foZeile(getTextfromUebersetzer(10, uebersetzerliste), werte[4] == "" ? "-" : werte[4]));
            // The OECD value is converted with Convert.ToInt32, so a non-numeric value throws
            // FormatException before the lookup in field 9 of BASICDATATABLE.
            fo.Append(foZeile(getTextfromUebersetzer(91, uebersetzerliste), werte[5] == "" ? "-" : getBezeichnungfromBasicDatatable(9, Convert.ToInt32(werte[5]))));
            fo.Append("</fo:table-body></fo:table>\n");

            // Measured values are sorted by ST_11104_ISID, then ST_11103_RSID; the table is only
            // added when at least one row exists.
            DataRowCollection messwerte = lesen("Select * from ST_11100 where ST_11101_MID=? order by ST_11104_ISID,ST_11103_RSID", aMID).Rows;
            if (messwerte.Count > 0)
            {
                fo.Append(foTabelleAnfang(3));
                foreach (DataRow messwert in messwerte)
                    fo.Append(foZeile(messwert["ST_11130_CAPTION"].ToString(), messwert["ST_11150_VALUE"].ToString(),
                        messwert["ST_11151_VALUE_UNIT"] is DBNull ? "" : getBezeichnungfromDimTable(11151, Convert.ToInt32(messwert["ST_11151_VALUE_UNIT"]))));
                fo.Append("</fo:table-body></fo:table>\n");
            }

            DataRowCollection dateien = lesen("Select ST_2501_MID,ST_2502_FILE_ID,ST_2503_FILEPOSITION,ST_2511_FILENAME from ST_2500 where ST_2501_MID=?", aMID).Rows;
            // A spacing block separates the file list from the tables only when there are files.
            if (dateien.Count > 0)
                fo.Append(foBlock("", "space-before=\"12pt\""));
            foreach (DataRow datei in dateien)
            {
                fo.Append(foBlock(datei["ST_2511_FILENAME"].ToString(), ""));
                // Files are written into path, not into the folder set by setzePath that receives
                // the .fo and .pdf files.
                writeDatei(datei["ST_2501_MID"].ToString(), datei["ST_2502_FILE_ID"].ToString(), datei["ST_2503_FILEPOSITION"].ToString(), datei["ST_2511_FILENAME"].ToString(), path);
            }
            fo.Append("</fo:flow></fo:page-sequence>\n</fo:root>\n");

            // Example: aMID 42 gives Protokoll_42.fo and Protokoll_42.pdf in pathApplication; both
            // stay on disk and are overwritten by the next call for the same series.
            string foDatei = Path.Combine(pathApplication, "Protokoll_" + aMID + ".fo");
            string pdfDatei = Path.ChangeExtension(foDatei, ".pdf");
            // UTF8Encoding(false) writes no byte order mark in front of the XML declaration.
            File.WriteAllText(foDatei, fo.ToString(), new UTF8Encoding(false));
            // fop is started by name, so it must be found on the process search path; -q reduces
            // its console output.
            ProcessStartInfo start = new ProcessStartInfo("fop", "-q -fo \"" + foDatei + "\" -pdf \"" + pdfDatei + "\"");
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            using (Process fop = Process.Start(start))
            {
                // Standard error is read to the end before WaitForExit so that fop cannot block on
                // a full error pipe while this method waits for it to exit.
                string fehler = fop.StandardError.ReadToEnd();
                fop.WaitForExit();
                if (fop.ExitCode != 0)
                    throw new InvalidOperationException("fop: " + fehler);
            }
            // The PDF is read fully into memory, so the returned stream does not depend on the
            // file staying in place.
            return new MemoryStream(File.ReadAllBytes(pdfDatei));
        }

        /// <summary>
        /// Rows of a query whose one parameter is the series number.
        /// </summary>
        private DataTable lesen(string sql, int mid)
        {
            DataTable tabelle = new DataTable();
            FbDataAdapter adapter = new FbDataAdapter(sql, new FbConnection(mCon));
            adapter.SelectCommand.Parameters.Add("@MID", mid);
            adapter.Fill(tabelle);
            return tabelle;
        }

        /// <summary>
        /// Breaks long runs before escaping, so the 80-character count applies to the raw text and
        /// an inserted space can never split an entity such as "&amp;#60;". An empty attribute
        /// string gives "&lt;fo:block &gt;", which is still valid XML.
        /// </summary>
        private string foBlock(string text, string attribute)
        {
            return "<fo:block " + attribute + ">" + ReplaceFoSonderzeichen(setzeLeerzeichen(text)) + "</fo:block>\n";
        }

        /// <summary>
        /// Opens a fixed-layout table with spalten equal-width columns and an open table-body; the
        /// caller appends rows and closes both elements, and each foZeile must supply as many cells
        /// as columns were declared here.
        /// </summary>
        private string foTabelleAnfang(int spalten)
        {
            string text = "<fo:table table-layout=\"fixed\" width=\"100%\" space-after=\"12pt\">";
            for (int i = 0; i < spalten; i++)
                text += "<fo:table-column column-width=\"proportional-column-width(1)\"/>";
            return text + "<fo:table-body>\n";
        }

        /// <summary>
        /// One bordered cell per argument, each cell text escaped and wrapped through foBlock.
        /// </summary>
        private string foZeile(params string[] zellen)
        {
            string text = "<fo:table-row>";
            foreach (string zelle in zellen)
                text += "<fo:table-cell border=\"0.5pt solid black\" padding=\"2pt\">" + foBlock(zelle, "") + "</fo:table-cell>";
            return text + "</fo:table-row>\n";
        }

        string mCulture;
        string mCountry;
        string mLanguage;
        /// <summary>
        /// Language code set by Protokoll_Messerie_XML and passed as the language parameter of
        /// every language-dependent lookup.
        /// </summary>
        int mSprache;
        /// <summary>
        /// Connection string set by Protokoll_Messerie_XML; every helper opens and closes its own
        /// connection from it.
        /// </summary>
        string mCon;
        /// <summary>
        /// Rebuilt on each ermittelRechte call and returned to the caller.
        /// </summary>
        ArrayList mListe_Rechte;


        IUebersetzer uebersetzer;
        /// <summary>
        /// Translations for the current language, loaded at the start of Protokoll_Messerie_XML and
        /// searched by index in getTextfromUebersetzer.
        /// </summary>
        System.Collections.Generic.List<TListeUebersetzungen> uebersetzerliste;
        string pathApplication;

        ArrayList mListe;
        /// <summary>
        /// Rows of the series query from the latest Protokoll_Messerie_XML call; at most the first
        /// row is read.
        /// </summary>
        DataRowCollection mZeilen;

    }
}
