using System;
using System.Runtime.InteropServices;
using System.Data;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Telerik.WinControls.UI;
using System.Text;
using TVegaCommon;
using Shared.ScriptFunctions;


namespace Ausgabe_Bralerio
{
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    public partial class TSatz_fo : ISatz_fo
    {
        /// <summary>
        /// Escapes the characters that are markup in XSL-FO/XML text. Null and empty input come
        /// back unchanged.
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
        /// Returns the description for field, code and the current language mSprache. Both "no row"
        /// and "empty description" give "-", so callers cannot tell them apart.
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
            mAdapterBralerio.SelectCommand.CommandText = "Select * from BASICDATATABLE where BD_FIELD_NO=? and BD_CODE_NR=? and BD_LANG=?";
            mAdapterBralerio.SelectCommand.Parameters.Add("@Field", field);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Code", code);
            mAdapterBralerio.SelectCommand.Parameters.Add("@Sprache", mSprache);

            int result = mAdapterBralerio.Fill(mTableBralerio);
            if (result > 0)
            {
                if(mTableBralerio.Rows[0]["BD_DESCRIPTION"].ToString().Equals(""))
                    return "-";

                else
                    return mTableBralerio.Rows[0]["BD_DESCRIPTION"].ToString();
            }
            else
                return "-";
        }

        /// <summary>
        /// Linear search that returns the text of the first entry whose ind matches. A null list or
        /// no match gives "".
        /// </summary>
        protected string getTextformUebersetzer(int ind, List<TListeUebersetzungen> liste)
        {
            if (liste != null)
            {
                int rows = 0;

                rows = liste.Count - 1;

                for (int a = 0; a <= rows; a++)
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
        /// Accepts only letters, digits, '_' and '$', so a name containing spaces, quotes or
        /// operators is rejected. Null or empty also gives false.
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
        /// Generic description lookup in any master table. Only the first matching row is used. An
        /// empty code, no row, or an empty text field all give "-".
        /// </summary>
        protected string getStammbezeichnug(string fieldcode, string fieldsprache, string fieldtext, string table, string code)
        {
            if(code != "")
            {
                // Table and column names are joined straight into the SQL text below, so each must
                // pass istBezeichner first. Only the code and language values go in as parameters.
                // An empty fieldsprache skips the check and selects the single-condition query.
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

                // This dereferences fieldsprache, so a null value that got past the check above
                // throws here.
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
        /// Only rows with VDIM_VALID=0 count. Unlike the other lookups, a missing row gives "" and
        /// an empty unit gives "-".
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
        /// Same as getBezeichnungfromDimTable but also filtered by vde. A missing row gives "" and
        /// an empty unit gives "-".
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
        /// Writes the blob for mid, fileid and filepos to path\filename. An existing file is
        /// overwritten. If there is no row, an empty file is still created.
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

            FileStream fs = new FileStream(path + "\\" + filename, FileMode.Create, FileAccess.Write);
            BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);
            
            // If several rows match, their blobs are appended one after another into the same
            // file.
            while (dr.Read())
            {
                // The "as" cast gives null for a DB null value, so BinaryWriter.Write would throw
                // on it.
                ba = dr[0] as byte[];
                bw.Write(ba);
                bw.Flush();
            }

            dr.Close();
            bw.Close();
        }

        /// <summary>
        /// Returns the full path of the written picture file, or "" for an empty id or an unknown
        /// NP_RID.
        /// </summary>
        protected string writePicture(string pic_id, string path)
        {
            if (pic_id != "")
            {
                FbCommand sqlcomm;
                FbDataAdapter da;
                FbConnection mSqlConn = new FbConnection(mCon);
                mSqlConn.Open();

                DataSet ds1 = new DataSet();

                sqlcomm = new FbCommand();
                sqlcomm.Connection = mSqlConn;
                sqlcomm.Parameters.Clear();

                sqlcomm.CommandText = "Select * from N_Pictures where NP_RID=?";

                sqlcomm.Parameters.Add("@NP_RID", pic_id);

                da = new FbDataAdapter();
                da.SelectCommand = sqlcomm;
                // The first query only finds out whether the picture exists and reads NP_Filename.
                // The blob is then read by a second query on the same connection.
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
                    // The file name comes from the first row only. The blob of every matching row
                    // is written into this one file.
                    FileStream fs = new FileStream(path + "\\" + ds1.Tables[0].Rows[0]["NP_Filename"].ToString(), FileMode.Create, FileAccess.Write);
                    BinaryWriter bw = new BinaryWriter(fs, Encoding.UTF8);

                    while (dr.Read())
                    {
                        byte[] ba = dr[0] as byte[];
                        bw.Write(ba);
                        bw.Flush();
                    }

                    dr.Close();
                    bw.Close();
                    return (path + "\\" + ds1.Tables[0].Rows[0]["NP_Filename"].ToString());
                }
                else
                    return "";
            }
            else
                return "";
        }

        protected string setzeLeerzeichen(string text)
        {
          
            int ind1 = 0;
            int ind2 = 0;

            // Scans up to the second-to-last index, so the last character never adds to the run
            // count. The length is re-read each pass because inserting a space makes the string
            // longer.
            while (ind1 < text.Length - 1)
            {

                if (text[ind1] != ' ')
                    ind2 += 1;
                else
                    ind2 = 0;

                // After 80 characters in a row without a space, one space is inserted after the
                // 80th, so the text can break there. The counter restarts, so a run of 200
                // non-space characters gets spaces after positions 80 and 160.
                if (ind2 == 80)
                {
                    text = text.Substring(0, ind1 + 1) +" "+ text.Substring(ind1+1, text.Length -  (ind1+1));
                    ind2 = 0;
                }
                ind1 += 1;
            }
            return text;
        }


        /// <summary>
        /// Returns the application names granted to the user's role. Only the first USERSINROLES
        /// row is used, so a user with several roles gets the rights of one of them. An unknown
        /// user gives an empty list.
        /// </summary>
        public ArrayList ermittelRechte(string user, string con)
        {
            // The rights list is replaced on each call, so the field and the returned list always
            // describe the latest user.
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
            if (result > 0)
            {
                mAdapterBralerio.SelectCommand.CommandText = "Select * from ROLES where ROLENAME=?";
                mAdapterBralerio.SelectCommand.Parameters.Clear();
                // The parameter is positional ("?"), so its name does not have to match the
                // column.
                mAdapterBralerio.SelectCommand.Parameters.Add("@ROLENNAME", mTableBralerio.Rows[0]["Rolename"].ToString());

                // A fresh table is needed so that the role rows are not merged into the
                // USERSINROLES rows filled above.
                mTableBralerio = new DataTable();
                result = mAdapterBralerio.Fill(mTableBralerio);

                // Fill returns the number of rows added, which here equals the number of rows in
                // the new table.
                int rows = result - 1;

                for (int i = 0; i <= rows; i++)
                {
                    mListe_Rechte.Add(mTableBralerio.Rows[i]["Applicationname"].ToString());
                }
            }
            return mListe_Rechte;
        }

        string mCulture;
        string mCountry;
        string mLanguage;
        int mSprache;
        string mCon;
        ArrayList mListe_Rechte;


        IUebersetzer uebersetzer;
        System.Collections.Generic.List<TListeUebersetzungen> uebersetzerliste;
        string pathApplication;

        ArrayList mListe;
        DataRowCollection mZeilen;

    }
}
