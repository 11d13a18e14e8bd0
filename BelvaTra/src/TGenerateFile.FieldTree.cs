/*
 * Builds a flat tree table from a Firebird query that reads each field whose FE_VISIBLE is nonzero
 * and FE_GUELT is 0, together with its name in the current language. Each node is a row of id,
 * name, parent id and a TFelder payload. A fixed root node comes first. A switch maps each row's
 * FE_FELDGRUPPE code to a table string and a group id, and that mapping depends on the sort
 * criterion. A group node is added only when the table string differs from the previous matched
 * row's, so the query's ordering by group keeps each group's fields together under one node. The
 * method overwrites the instance fields fbconnection, dataadapter and uebersetzerliste, and it
 * re-sorts the result by id before returning it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Windows.Forms;

namespace BelvaTra
{
    public partial class TGenerateFile : I_GenerateFile
    {
        // Funktionen

        public DataTable fuelle_Baum_Select(string sortierkriterium)
        {
            DataTable baumtabelle;
            DataColumn datacolumn;
            DataRow datarow;
            DataSet daten;
            DataRowCollection drc;
            int count;
            // gruppen_id, gruppen_name, idfeld_name, visibility and enabled are assigned only
            // inside a matching case and are never reset, so each matched row reads them from the
            // case it just took.
            int parent_id = 0;
            int gruppen_id=0;
            string tabelle = null;
            string letzte_tabelle;
            string idfeld_name = null;
            string gruppen_name = null;
            string wherestr = null;
            bool selected = false;
            bool enabled = false;
            int visibility = 0;
            // Column order matters because the rows below are filled by index: 0 is id, 1 is name,
            // 2 is pid and 3 is value.
            baumtabelle = new DataTable();
            datacolumn = new DataColumn();
            datacolumn.ColumnName = "id";
            // id and pid are Int16, so every id written must fit that type's range, including 13 +
            // count for field rows.
            datacolumn.DataType = typeof(System.Int16);
            baumtabelle.Columns.Add(datacolumn);
            datacolumn = new DataColumn();
            datacolumn.ColumnName = "name";
            datacolumn.DataType = typeof(System.String);
            baumtabelle.Columns.Add(datacolumn);
            datacolumn = new DataColumn();
            datacolumn.ColumnName = "pid";
            datacolumn.DataType = typeof(System.Int16);
            baumtabelle.Columns.Add(datacolumn);
            datacolumn = new DataColumn();
            datacolumn.ColumnName = "value";
            // value holds one TFelder per node, so the table carries the field metadata next to
            // the display text.
            datacolumn.DataType = typeof(System.Object);
            baumtabelle.Columns.Add(datacolumn);
            daten = new DataSet();
            // The connection and adapter are stored in instance fields, replacing whatever an
            // earlier call left there. Fill opens the closed connection itself and closes it again
            // afterwards.
            this.fbconnection = new FirebirdSql.Data.FirebirdClient.FbConnection(mCon);
            this.dataadapter = new FirebirdSql.Data.FirebirdClient.FbDataAdapter();
            this.dataadapter.SelectCommand = new FirebirdSql.Data.FirebirdClient.FbCommand();
            this.dataadapter.SelectCommand.Connection = this.fbconnection;
            // Rows whose FE_DB_FIELDNAME is '1' are excluded, and each kept field is joined to its
            // name for mSprache. Ordering by FE_FELDGRUPPE and then FE_FELD keeps each group's
            // fields contiguous, and the group-change test in the loop depends on that.
            this.dataadapter.SelectCommand.CommandText = "Select FE_FELDGRUPPE,FE_VISIBLE,FE_FELD,FE_DB_FIELDNAME,FE_CODETABLE,FN_IDENTIFIER from N_feld,N_FELDNAMEN where (FE_Visible<>0) and (FE_GUELT=0) and FE_DB_FIELDNAME <> '1' and FN_FELD=FE_FELD and FN_LANGUAGE='" + mSprache + "' order by FE_FELDGRUPPE,FE_FELD";
            dataadapter.Fill(daten);
            // Only the first table of the filled DataSet is used. Its rows are walked by index,
            // and that index also builds the field node ids.
            drc = daten.Tables[0].Rows;
            // Because letzte_tabelle starts empty, the first row that matches a case always
            // differs from it and opens a group.
            letzte_tabelle = "";
            tabelle = "";
            // The root gets id 0 and a DBNull parent. After the final sort it is the first row and
            // the only row with no parent.
            datarow = baumtabelle.NewRow();
            datarow[0] = 0;
            // The translation list is loaded with 80000, and entry 2 of that list names the root.
            uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
            datarow[1] = this.getTextfromUebersetzer(2, uebersetzerliste);
            datarow[2] = System.DBNull.Value;
            TFelder lfelder;
            lfelder = new TFelder();
            lfelder.name = this.getTextfromUebersetzer(2, uebersetzerliste);
            lfelder.db_Fieldname = "";
            lfelder.codetable = "";
            lfelder.visibility = TTabellen.bearbeitbar;
            lfelder.enabled = true;
            lfelder.selected = false;
            lfelder.tabelle = "";
            lfelder.feld_nr = 0;
            lfelder.wherestr = "";
            // The root also carries a TFelder, so every node in the value column has one: root,
            // group and field.
            datarow[3] = lfelder;
            baumtabelle.Rows.Add(datarow);
            // Each pass handles one query row, and count serves as both the row index and the base
            // of the field node id.
            for (count = 0; count != drc.Count; count++)
            {
                // Reset on every row so that a group value not listed in the switch leaves tabelle
                // empty, and that row is skipped entirely; selected and the where clause are set
                // only by the groups that need them.
                tabelle = "";
                selected = false;
                wherestr = null;
                // The two switches share most cases but differ in codes and ids. With ACTIVITY,
                // 5000 is the disabled, preselected, visibility 99 group with id 4, and 5100
                // exists with id 5. Otherwise 8000 takes that role and id 4, 5000 becomes an
                // ordinary group with id 7, and 5100 has no case.
                if (sortierkriterium.Equals("ACTIVITY"))
                {
                    // Group ids run from 1 to 12, which keeps them below 13 so they never clash
                    // with field node ids, which start at 13.
                    switch (drc[count]["FE_FELDGRUPPE"].ToString())
                    {
                        case "0":
                            {
                                gruppen_id = 1;
                                // The list is reloaded on every matched row and written to the
                                // uebersetzerliste field. After the loop, that field holds the
                                // list loaded for the last matched row.
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_0000";
                                gruppen_name = this.getTextfromUebersetzer(93, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_0001_Measureid";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        // 1000 and 1100 share one case and one table string, so their rows fall
                        // under a single group node with id 2. This holds even when unmatched
                        // codes sort between them, because skipped rows leave letzte_tabelle
                        // unchanged.
                        case "1000":
                        case "1100":
                            {
                                gruppen_id = 2;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_1000,BAS_1100";
                                gruppen_name = this.getTextfromUebersetzer(16, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_1001_MID";
                                // This group spans two tables, so the join condition goes into
                                // wherestr. From there it is copied to the group node and to every
                                // field node of the group.
                                wherestr = "(ST_1002_PID=BAS_1102_PID)";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "2000":
                            {
                                gruppen_id = 3;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_2000";
                                gruppen_name = this.getTextfromUebersetzer(23, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_2001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "5000":
                            {
                                gruppen_id = 4;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_5000";
                                gruppen_name = this.getTextfromUebersetzer(31, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_5001_MID";
                                // Only this group is disabled, preselected and given visibility 99
                                // instead of TTabellen.bearbeitbar. These values reach only the
                                // group node, because field nodes take visibility from FE_VISIBLE
                                // and never set enabled or selected.
                                enabled = false;
                                selected = true;
                                visibility = 99;
                                break;
                            }
                        case "5100":
                            {
                                gruppen_id = 5;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_5100";
                                gruppen_name = this.getTextfromUebersetzer(57, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_5101_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "4000":
                            {
                                gruppen_id = 6;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_4000";
                                gruppen_name = this.getTextfromUebersetzer(42, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_4001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "4100":
                            {
                                gruppen_id = 7;
                                // Unlike the other cases, this one loads the translation list with
                                // 4100 instead of 80000, so entry 82 for the group name is looked
                                // up in that list.
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 4100, mCon);
                                tabelle = "ST_4100";
                                gruppen_name = this.getTextfromUebersetzer(82, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_4101_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "7000":
                            {
                                gruppen_id = 8;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_7000";
                                gruppen_name = this.getTextfromUebersetzer(33, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_7001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "5300":
                            {
                                gruppen_id = 9;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_5300";
                                gruppen_name = this.getTextfromUebersetzer(30, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_5301_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "3000":
                            {
                                gruppen_id = 10;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_3000";
                                gruppen_name = this.getTextfromUebersetzer(22, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_3001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "3100":
                            {
                                gruppen_id = 11;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_3100";
                                gruppen_name = this.getTextfromUebersetzer(54, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_3101_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        // 9000 gets the highest group id, 12. A new group needs an id still below
                        // 13, or the field id offset of 13 must move with it.
                        case "9000":
                            {
                                gruppen_id = 12;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_9000";
                                gruppen_name = this.getTextfromUebersetzer(116, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_9001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }

                    }
                }

                else
                {
                    // Used for every sort criterion other than ACTIVITY. Because the output is
                    // sorted by id, group 4000 (id 5) comes before 5000 (id 7) here, while under
                    // ACTIVITY 5000 (id 4) comes before 4000 (id 6).
                    switch (drc[count]["FE_FELDGRUPPE"].ToString())
                    {
                        case "0":
                            {
                                gruppen_id = 1;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_0000";
                                gruppen_name = this.getTextfromUebersetzer(93, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_0001_Measureid";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "1000":
                        case "1100":
                            {
                                gruppen_id = 2;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_1000,BAS_1100";
                                gruppen_name = this.getTextfromUebersetzer(16, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_1001_MID";
                                wherestr = "(ST_1002_PID=BAS_1102_PID)";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "2000":
                            {
                                gruppen_id = 3;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_2000";
                                gruppen_name = this.getTextfromUebersetzer(23, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_2001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        // Here 8000 takes id 4 and the disabled, preselected, visibility 99
                        // settings that 5000 has under ACTIVITY.
                        case "8000":
                            {
                                gruppen_id = 4;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_8000";
                                gruppen_name = this.getTextfromUebersetzer(25, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_8001_MID";
                                enabled = false;
                                selected = true;
                                visibility = 99;
                                break;
                            }
                        case "4000":
                            {
                                gruppen_id = 5;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_4000";
                                gruppen_name = this.getTextfromUebersetzer(42, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_4001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "4100":
                            {
                                gruppen_id = 6;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 4100, mCon);
                                tabelle = "ST_4100";
                                gruppen_name = this.getTextfromUebersetzer(82, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_4101_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "5000":
                            {
                                gruppen_id = 7;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_5000";
                                gruppen_name = this.getTextfromUebersetzer(31, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_5001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "7000":
                            {
                                gruppen_id = 8;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_7000";
                                gruppen_name = this.getTextfromUebersetzer(33, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_7001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "5300":
                            {
                                gruppen_id = 9;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_5300";
                                gruppen_name = this.getTextfromUebersetzer(30, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_5301_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "3000":
                            {
                                gruppen_id = 10;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_3000";
                                gruppen_name = this.getTextfromUebersetzer(22, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_3001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "3100":
                            {
                                gruppen_id = 11;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_3100";
                                gruppen_name = this.getTextfromUebersetzer(54, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_3101_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }
                        case "9000":
                            {
                                gruppen_id = 12;
                                this.uebersetzerliste = this.uebersetzer.ermittel_Liste(mSprache, 80000, mCon);
                                tabelle = "ST_9000";
                                gruppen_name = this.getTextfromUebersetzer(116, uebersetzerliste);
                                parent_id = 0;
                                idfeld_name = "ST_9001_MID";
                                visibility = TTabellen.bearbeitbar;
                                enabled = true;
                                break;
                            }

                    }
                }
                // An empty tabelle means the group value matched no case, so nothing is added for
                // this row.
                if (!tabelle.Equals(""))
                {
                    // letzte_tabelle holds the table string of the group opened last. A change means
                    // this row starts a new group. In that case both the group node and this row's
                    // own field node are added.
                    if (!tabelle.Equals(letzte_tabelle))
                    {
                        // A group that reappeared after a different group would get a second node
                        // with the same id. Each group's rows must therefore stay contiguous in
                        // the query result.
                        letzte_tabelle = tabelle;
                        datarow = baumtabelle.NewRow();
                        // The group node's id is the gruppen_id chosen above, and its parent is
                        // parent_id, which every case sets to 0, the root.
                        datarow[0] = gruppen_id;
                        datarow[1] = gruppen_name;
                        datarow[2] = parent_id;
                        // The group node's TFelder copies the code table and feld_nr of the
                        // group's first field, plus the case's table, id field, where string,
                        // visibility, selected and enabled. It gets no db_Fieldname or name.
                        lfelder = new TFelder();
                        lfelder.codetable = drc[count]["FE_CODETABLE"].ToString();
                        lfelder.tabelle = tabelle;
                        lfelder.idfeld_name = idfeld_name;
                        lfelder.wherestr = wherestr;
                        // Convert.ToInt32 throws if FE_FELD is DBNull, which would abort the whole
                        // build.
                        lfelder.feld_nr = Convert.ToInt32(drc[count]["FE_FELD"]);
                        lfelder.visibility = visibility;
                        lfelder.selected = selected;
                        lfelder.enabled = enabled;
                        datarow[3] = lfelder;
                        baumtabelle.Rows.Add(datarow);
                        // The row that opened the group is added straight away as the group's
                        // first child, so no field is lost when a group starts.
                        datarow = baumtabelle.NewRow();
                        if (sortierkriterium.Equals("ACTIVITY"))
                        {
                            // Field ids start at 13, above the group ids 1 to 12. For example,
                            // count 0 gives 13 and count 7 gives 20.
                            datarow[0] = 13 + count;
                        }
                        else
                        {
                            datarow[0] = 13 + count;
                        }
                        datarow[1] = drc[count]["FN_IDENTIFIER"].ToString();
                        // pid points at the group just opened, which links this field under it.
                        datarow[2] = gruppen_id;
                        // This field node does not go through the feld_nr switch used for
                        // continuation rows. Its sort_nr, datentyp and dim therefore keep
                        // TFelder's initial values, and enabled and selected are not set here.
                        lfelder = new TFelder();
                        lfelder.codetable = drc[count]["FE_CODETABLE"].ToString();
                        lfelder.tabelle = tabelle;
                        lfelder.idfeld_name = idfeld_name;
                        lfelder.db_Fieldname = drc[count]["FE_DB_FIELDNAME"].ToString();
                        lfelder.name = drc[count]["FN_IDENTIFIER"].ToString();
                        lfelder.feld_nr = Convert.ToInt32(drc[count]["FE_FELD"]);
                        lfelder.wherestr = wherestr;
                        // Field visibility comes from the FE_VISIBLE column, not from the case's
                        // visibility value. Convert.ToInt16 throws if the stored value does not
                        // fit.
                        lfelder.visibility = Convert.ToInt16(drc[count]["FE_VISIBLE"]);
                        datarow[3] = lfelder;
                        baumtabelle.Rows.Add(datarow);
                    }
                    else
                    {
                        // A row whose table string equals the open group's table string becomes a
                        // further child of that group.
                        lfelder = new TFelder();
                        // The default sort number is 4 + count. A continuation row is never the
                        // first matched row, so count is at least 1 and the default is at least 5,
                        // above the fixed values 0 to 4 set below. For example, count 3 gives 7.
                        lfelder.sort_nr = 4 + count;
                        // Any feld_nr not listed keeps the defaults: sort_nr 4 + count, with
                        // datentyp and dim left untouched.
                        switch (Convert.ToInt32(drc[count]["FE_FELD"]))
                        {
                            // Field 1 gets sort_nr 0, and 5005, 9002, 9003 and 9004 get 1 to 4,
                            // which places them ahead of every default sort number.
                            case 1:
                                {
                                    lfelder.sort_nr = 0;
                                    break;
                                }
                            // Fields 5, 21, 30, 36, 42, 44 and 3006 each set datentyp to DATE, in
                            // separate cases with the same body.
                            case 5:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 21:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 30:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 36:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 42:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 44:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            case 3006:
                                {
                                    lfelder.datentyp = "DATE";
                                    break;
                                }
                            // Fields 4042, 4044, 4070, 4072 and 4078 set only a unit string in
                            // dim, and their sort_nr stays at the default.
                            case 4042:
                                {
                                    lfelder.dim = "per hour";
                                    break;
                                }
                            case 4044:
                                {
                                    lfelder.dim = "m/s";
                                    break;
                                }
                            case 4070:
                                {
                                    lfelder.dim = "%";
                                    break;
                                }
                            case 4072:
                                {
                                    lfelder.dim = "m/s";
                                    break;
                                }
                            case 4078:
                                {
                                    lfelder.dim = "hPa";
                                    break;
                                }
                            case 5005:
                                {
                                    lfelder.sort_nr = 1;
                                    break;
                                }
                            case 9002:
                                {
                                    lfelder.sort_nr = 2;
                                    break;
                                }
                            case 9003:
                                {
                                    lfelder.sort_nr = 3;
                                    break;
                                }
                            case 9004:
                                {
                                    lfelder.sort_nr = 4;
                                    break;
                                }
                        }
                        // lfelder was created before the switch, so the sort number, type and unit
                        // chosen there are kept on the node built below.
                        datarow = baumtabelle.NewRow();
                        // Continuation rows of a group get 13 + count under both orders, like the
                        // first field of a group. For example, count 4 gives 17.
                        if (sortierkriterium.Equals("ACTIVITY"))
                        {
                            datarow[0] = 13 + count;
                        }
                        else
                        {
                            datarow[0] = 13 + count;
                        }
                        datarow[1] = drc[count]["FN_IDENTIFIER"].ToString();
                        // gruppen_id comes from this row's own case. That case gives the same id
                        // as the group node, because equal table strings come from the same case.
                        datarow[2] = gruppen_id;
                        lfelder.codetable = drc[count]["FE_CODETABLE"].ToString();
                        lfelder.tabelle = tabelle;
                        lfelder.wherestr = wherestr;
                        lfelder.db_Fieldname = drc[count]["FE_DB_FIELDNAME"].ToString();
                        lfelder.idfeld_name = idfeld_name;
                        lfelder.name = drc[count]["FN_IDENTIFIER"].ToString();
                        lfelder.feld_nr = Convert.ToInt32(drc[count]["FE_FELD"]);
                        lfelder.visibility = Convert.ToInt16(drc[count]["FE_VISIBLE"]);
                        datarow[3] = lfelder;
                        baumtabelle.Rows.Add(datarow);
                    }
                }
            }
            // Sorting by id puts the root (0) first, then the group nodes in gruppen_id order,
            // then the field nodes in query row order, since field ids grow with count.
            baumtabelle.DefaultView.Sort = "id ASC";
            // ToTable copies the rows in view order into a new DataTable that replaces the built
            // one, so the caller receives the rows physically in id order.
            baumtabelle = baumtabelle.DefaultView.ToTable();
            return baumtabelle;
        }
    }
}
