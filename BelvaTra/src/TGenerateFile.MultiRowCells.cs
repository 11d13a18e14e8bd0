/*
 * Appends Excel worksheet cells, ss:Cell elements holding String ss:Data, to xml_typ.xml for the
 * records of the DataSet table named tablename plus zaehler. The first method writes one or two
 * cells for each configured visible column. Each cell stacks the value of every record, separated
 * by encoded double line feeds, and extra cells hold a dimension unit or a text looked up through
 * the code-table helpers. The second method puts all records into a single cell: a "|"-separated
 * header line followed by one line per record. Both use findefeld to map a column to its TFelder
 * settings, and skip columns with no configured field or whose visibility is neither bearbeitbar
 * nor nurAnzeige. When the table is missing or has no rows, they still write placeholder cells,
 * built per configured field by setze_leere_feld or as one empty cell.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace BelvaTra
{
    /// <summary>
    ///  in dieser Klasse werden die Dateien in das gewünschte Format
    /// generiert...zum jetzigen Zeitpunkt wird das xml mit Worksheets gefüllt
    /// </summary>
    public partial class TGenerateFile : I_GenerateFile
    {
        //**************holen der Daten von der Datanbank und auffüllen der Strukturen mit den Strukturen mit einer Zeile***********
        protected TXML fuelleXML_mit_Rowdaten_mehrzeilig(TXML xml_typ, DataSet ds, String tablename, String zaehler, int zindex)
        {
            //zusamengehörende Datensätze dargestellt nacheinander
            if (ds.Tables[tablename + zaehler] != null)
            {
                // Every record in this table becomes one line block inside each cell written
                // below, so one spreadsheet cell shows all linked records stacked in record order.
                DataRowCollection dataRows = ds.Tables[tablename + zaehler].Rows;

                // A table with zero rows is handled like a missing one: the else branch writes
                // placeholder cells from the configured fields and reads no data.
                if (dataRows.Count > 0)
                {
                    //die dargestellten Spalten im DataSet werden im DataColumnCollection gespeichert
                    DataColumnCollection columns = ds.Tables[tablename + zaehler].Columns;
                    TFelder feld;
                  
                     

                    // Cells are emitted in the DataSet's column order, and one column can produce
                    // zero, one or two cells depending on its configuration, so the cell count per
                    // worksheet row depends on both the query's columns and the field settings.
                    for (int i = 0; i < columns.Count; i++)
                    {

                        // findefeld is called with tablename alone, without zaehler, so numbered
                        // copies of a table share one field configuration. A column without a
                        // configured field writes no cell at all.
                        if (findefeld(tablename, columns[i].ToString()) != null)
                        {
                            feld = (TFelder)findefeld(tablename, columns[i].ToString());

                            // The branch order below matters: a non-null dim wins over the
                            // DateTime check, which wins over the code-table check. So a DateTime
                            // column with a dim is written through plain ToString, followed by its
                            // unit cell.
                            if (feld.visibility == TTabellen.bearbeitbar || feld.visibility == TTabellen.nurAnzeige)
                            {
                                //zur Kontrolle wird die excel-Version mit Dimensionsangaben erzeugt
                                if (feld.dim != null)
                                {
                                    // Each linked record adds its value plus two encoded line
                                    // feeds ("&#10;&#10;"). An empty value still adds the
                                    // separator, so row j sits at the same line position in every
                                    // cell of this row. For example, with 3 records every cell
                                    // holds 6 line feeds.
                                    xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                        for (int j = 0; j < dataRows.Count; j++)
                                        {
                                            // DBNull.Value.ToString() returns an empty string, so
                                            // database nulls take the separator-only branch here.
                                            // Non-empty values go through replaceXMLSonderzeichen
                                            // before they enter the markup.
                                            if (dataRows[j][columns[i]].ToString() != "")
                                                xml_typ.xml += replaceXMLSonderzeichen(dataRows[j][columns[i]].ToString()) + "&#10;&#10;";
                                            else
                                                xml_typ.xml += "&#10;&#10;"; 

                                           
                                        }


                                        
                                    // This closes the value cell, and the unit cell that follows
                                    // means every field with a dim takes up two adjacent cells.
                                    xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";

                                    xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";

                                    // The unit is repeated once per record so that each unit line
                                    // sits beside its value line. For example, two records with
                                    // values "5" and "" and dim "mm" give a value cell of 5
                                    // followed by four line feeds, and a unit cell of mm, two line
                                    // feeds, mm, two line feeds.
                                    for (int j = 0; j < dataRows.Count; j++)
                                    {
                                        // A dim of "" still writes the separators, so the unit
                                        // cell keeps the same line count as the value cell.
                                        if (feld.dim != "")
                                            xml_typ.xml += feld.dim + "&#10;&#10;";
                                        else
                                            xml_typ.xml += "&#10;&#10;";
                                    }
                                    xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";

                                }
                                else if (columns[i].DataType.ToString().Equals("System.DateTime"))
                                {
                                    // Only datentyp "DATE" gets date-only output; any other
                                    // datentyp keeps the time part like a field without one.
                                    if ("DATE".Equals(feld.datentyp))
                                    {
                                        if (feld.datentyp.Equals("DATE"))
                                        {
                                            // This branch writes exactly one cell holding every
                                            // record's date as year/month/day, for example
                                            // 2020/03/05 for 5 March 2020.
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                // The DBNull test has to come before the cast,
                                                // because casting DBNull.Value to DateTime throws an
                                                // InvalidCastException. A null date therefore leaves
                                                // only the separator on its line.
                                                if (!(dataRows[j][columns[i]] is System.DBNull))
                                                    if (((DateTime)dataRows[j][columns[i]]).ToString("yyyy/MM/dd") != "")
                                                        xml_typ.xml += ((DateTime)dataRows[j][columns[i]]).ToString("yyyy/MM/dd") + "&#10;&#10;";
                                                    else
                                                        xml_typ.xml += "&#10;&#10;";
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }
                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";

                                        }
                                    }
                                    else
                                    {
                                        // Without datentyp DATE, the time part is kept, for
                                        // example 2020/03/05 14:07:09. The "/" in the format is
                                        // the culture's date separator, so the output can differ
                                        // between cultures.
                                        xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                        // Same per-record pattern as the date-only branch, but the
                                        // format adds hours, minutes and seconds in 24-hour form.
                                        for (int j = 0; j < dataRows.Count; j++)
                                        {
                                            if (!(dataRows[j][columns[i]] is System.DBNull))
                                                if (((DateTime)dataRows[j][columns[i]]).ToString("yyyy/MM/dd HH:mm:ss") != "")
                                                    xml_typ.xml += ((DateTime)dataRows[j][columns[i]]).ToString("yyyy/MM/dd HH:mm:ss") + "&#10;&#10;";
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            else
                                                xml_typ.xml += "&#10;&#10;";
                                        }
                                        xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                        
                                    }
                                }

                               else if (feld.codetable != "")
                                {
                                    // Each code-table case decides its own cell count. Most cases
                                    // write a raw code cell first and the looked-up text second,
                                    // and add the code cell only for bearbeitbar fields, so
                                    // nurAnzeige fields get just the text cell. A null codetable
                                    // also passes the test above and, matching no case, lands in
                                    // default.
                                    switch (feld.codetable)
                                    {
                                        // DIMENS writes a single cell of names resolved by
                                        // getBezeichnungfromDimTable from feld_nr and each
                                        // record's raw value, with no raw code cell even for
                                        // bearbeitbar fields. An empty lookup result leaves only
                                        // the separator for that record.
                                        case "DIMENS":
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                if (getBezeichnungfromDimTable(feld.feld_nr, dataRows[j][columns[i]].ToString()) != "")
                                                    xml_typ.xml += (replaceXMLSonderzeichen(getBezeichnungfromDimTable(feld.feld_nr, dataRows[j][columns[i]].ToString())) + "&#10;&#10;");
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }

                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        case "BASICDATATABLE":
                                            // For bearbeitbar fields, the raw codes of all records
                                            // come first in their own cell. They are stacked with
                                            // the same separators as the text cell that follows,
                                            // so both cells line up record by record.
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                            {
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                                for (int j = 0; j < dataRows.Count; j++)
                                                {
                                                    if (dataRows[j][columns[i]].ToString() != "")
                                                        xml_typ.xml += dataRows[j][columns[i]].ToString() + "&#10;&#10;";
                                                    else
                                                        xml_typ.xml += "&#10;&#10;";
                                                }
                                                xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            }

                                            // Text cell: each record's code is resolved through
                                            // getBezeichnungfromBasicDatatable with feld_nr and
                                            // then escaped. Codes without a text keep an empty
                                            // line pair so later records stay aligned.
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                if (getBezeichnungfromBasicDatatable(feld.feld_nr, dataRows[j][columns[i]].ToString()) != "")
                                                    xml_typ.xml += replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(feld.feld_nr, dataRows[j][columns[i]].ToString())) + "&#10;&#10;";
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }
                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            break;
                                   
                                        // ST_0800 and the other single-value cases read only the
                                        // row at zindex instead of looping, so their cells hold
                                        // one value with no line-feed separators. zindex has to be
                                        // a valid row index of this table, or the row indexer
                                        // throws.
                                        case "ST_0800":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            // The empty second argument means no language column
                                            // is passed to getStammbezeichnung for this table.
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("ST_0802_DID", "", "ST_0804_INTERN_NAME", "ST_0800", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            break;

                                        // Same two-cell pattern as ST_0800, with its own column
                                        // and table names passed to getStammbezeichnung and again
                                        // an empty second argument.
                                        case "BAS_0550":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("BAS_0551_STID", "", "BAS_0555_ABBREV", "BAS_0550", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            break;
                                        // From here on, the single-value cases pass a non-empty
                                        // second argument to getStammbezeichnung. The optional
                                        // code cell and the text cell both come from row zindex.
                                        case "ACTIVITY_CLASS":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("ACT_CODE", "ACT_LANG", "ACT_TITEL", "ACTIVITY_CLASS", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        case "DEVICES_CLASS":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("DEV_CODE", "DEV_LANG", "DEV_SHORT_TITEL", "DEVICES_CLASS", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        // COUNTRY, ISCO_08 and NACE2 below follow the same
                                        // single-row pattern and differ only in the names passed
                                        // to the lookup.
                                        case "COUNTRY":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("C_NUMBER", "C_LANG", "C_NAME", "COUNTRY", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        case "ISCO_08":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("IS_CODE", "IS_LANG", "IS_TITEL", "ISCO_08", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        case "NACE2":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("NAC_CODECLASS", "NAC_LANG", "NAC_TITEL", "NACE2", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        // RMM_CLASS, like BASICDATATABLE and FILTER_CLASS, loops
                                        // over all records instead of reading row zindex, so its
                                        // cells stack one line pair per record.
                                        case "RMM_CLASS":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                            {
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                                for (int j = 0; j < dataRows.Count; j++)
                                                {
                                                    if (dataRows[j][columns[i]].ToString() != "")
                                                        xml_typ.xml += dataRows[j][columns[i]].ToString() + "&#10;&#10;";
                                                    else
                                                        xml_typ.xml += "&#10;&#10;";
                                                }
                                                xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            }


                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                // Each record's code is resolved with
                                                // getStammbezeichnung. An empty result keeps just
                                                // the separator, so later records stay on their
                                                // lines.
                                                if (getStammbezeichnung("RMM_CODE", "RMM_LANG", "RMM_TITEL", "RMM_CLASS", dataRows[j][columns[i]].ToString()) != "")
                                                    xml_typ.xml += replaceXMLSonderzeichen(getStammbezeichnung("RMM_CODE", "RMM_LANG", "RMM_TITEL", "RMM_CLASS", dataRows[j][columns[i]].ToString())) + "&#10;&#10;";
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }

                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;
                                        // VDE_CLASS has no visibility check, so it writes the raw
                                        // code cell for nurAnzeige fields as well and always
                                        // produces two cells, both taken from row zindex.
                                        case "VDE_CLASS":
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("VDE_CODE", "VDE_LANG",
                                                "VDE_TITEL", "VDE_CLASS", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;

                                        // FILTER_CLASS mirrors RMM_CLASS: an optional raw code
                                        // cell for bearbeitbar fields, then a looked-up text cell,
                                        // both covering every record.
                                        case "FILTER_CLASS":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                            {
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                                for (int j = 0; j < dataRows.Count; j++)
                                                {
                                                    if (dataRows[j][columns[i]].ToString() != "")
                                                        xml_typ.xml += dataRows[j][columns[i]].ToString() + "&#10;&#10;";
                                                    else
                                                        xml_typ.xml += "&#10;&#10;";
                                                }
                                                xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            }

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                if (getStammbezeichnung("FIL_CODE_NR", "FIL_LANG",
                                            "FIL_TITEL", "FILTER_CLASS", dataRows[j][columns[i]].ToString()) != "")
                                                    xml_typ.xml += replaceXMLSonderzeichen(getStammbezeichnung("FIL_CODE_NR", "FIL_LANG",
                                                "FIL_TITEL", "FILTER_CLASS", dataRows[j][columns[i]].ToString())) + "&#10;&#10;";
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }
                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            break;

                                        // COLLECTION_MEDIA and ANALYTICAL_CLASS go back to the
                                        // single-row pattern using row zindex.
                                        case "COLLECTION_MEDIA":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("CM_CODE", "CM_LANG", "CM_TITEL", "COLLECTION_MEDIA", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;
                                        case "ANALYTICAL_CLASS":
                                            if (feld.visibility == TTabellen.bearbeitbar)
                                                xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString() + "</ss:Data></ss:Cell>" + "\n" + "\r";

                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + replaceXMLSonderzeichen(getStammbezeichnung("AC_CODE", "AC_LANG", "AC_TITEL", "ANALYTICAL_CLASS", ds.Tables[tablename + zaehler].Rows[zindex][columns[i]].ToString())) + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;
                                    
                                        // A codetable that matches no case stacks the values of
                                        // all records after passing each through tausche_LF, then
                                        // adds a second cell.
                                        default:
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                            for (int j = 0; j < dataRows.Count; j++)
                                            {
                                                if (tausche_LF(dataRows[j][columns[i]].ToString()) != "")
                                                    xml_typ.xml += (tausche_LF(dataRows[j][columns[i]].ToString()) + "&#10;&#10;");
                                                else
                                                    xml_typ.xml += "&#10;&#10;";
                                            }
                                            xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            // The second cell holds only an apostrophe character,
                                            // so an unmatched code table still takes up two cells.
                                            xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + '\'' + "</ss:Data></ss:Cell>" + "\n" + "\r";
                                            break;
                                    }
                                }

                                else
                                {
                                    // Plain fields, with no dim, no DateTime type and an empty
                                    // codetable, get one cell of stacked values, each passed
                                    // through tausche_LF first. A value that comes back empty
                                    // keeps only its separator.
                                    xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">";
                                    for (int j = 0; j < dataRows.Count; j++)
                                    {
                                        if (tausche_LF(dataRows[j][columns[i]].ToString()) != "")
                                            xml_typ.xml += (tausche_LF(dataRows[j][columns[i]].ToString()) + "&#10;&#10;");
                                        else
                                            xml_typ.xml += "&#10;&#10;";
                                    }


                                    xml_typ.xml += "</ss:Data></ss:Cell>" + "\n" + "\r";
                                }
                            }
                        }
                    }
                }
                else //wenn die Tabelle leer zurückkommt muss die cell leer erzeugt werden
                {
                    //sichtbare Spalten werden in eine Cell gelesen
                    TTabellen tabelle = get_TTabelle(listeTabellen, tablename);

                    // Empty cells are built from every field of the configured table through
                    // setze_leere_feld, which is expected to apply the same visibility and
                    // cell-count rules as the filled path.
                    if (tabelle.felder != null)
                    {
                        for (int i = 0; i < tabelle.felder.Count; i++)
                        {
                            // Each configured field of the table is handed to setze_leere_feld in
                            // configuration order, and the markup it returns is appended. Here the
                            // order comes from tabelle.felder, not from the DataSet columns.
                            xml_typ.xml += setze_leere_feld((TFelder)tabelle.felder[i]);
                        }
                    }
                }
            }
            else //wenn die Tabelle leer zurückkommt muss die cell leer erzeugt werden
            {
                //sichtbare Spalten werden in eine Cell gelesen
                TTabellen tabelle = get_TTabelle(listeTabellen, tablename);

                // Same placeholder logic as the empty-table case, used when the DataSet has no
                // table named tablename plus zaehler at all.
                if (tabelle.felder != null)
                {
                    for (int i = 0; i < tabelle.felder.Count; i++)
                    {
                        xml_typ.xml += setze_leere_feld((TFelder)tabelle.felder[i]);
                    }
                }
            }
            return xml_typ;

        }

        //**************holen der Daten von der Datanbank und auffüllen der Strukturen mit den Strukturen in einer Zelle p.F. entfaellt**************
        protected TXML fuelleXML_mit_Rowdaten_MEMO(TXML xml_typ, DataSet ds, String tablename, String feldbezeichnung, String zaehler)
        {
            //alle datensätze werden in den Wert eines Feldes in einem Worksheet geschrieben...in der ersten Zeile wird die Uebergeordnete Zeile geschrieben
            //in der 2.Zeile die untergeordneten wenn es welche gibt

            string vortext = null;
            // kopftext collects the column names and vortext collects the values, both separated
            // by "|". vortext starts as null, and appending to null in C# treats it as "".
            string kopftext = null;
            TFelder feld;

            // The table name is built the same way as in the multi-row method, from tablename plus
            // zaehler.
            if (ds.Tables[tablename + zaehler] != null)
            {
                DataRowCollection dataRows = ds.Tables[tablename + zaehler].Rows;

                if (dataRows.Count > 0)
                {
                    // Each record adds one line to vortext. The column loop below runs again for
                    // every record, so kopftext is rebuilt on each pass.
                    for (int j = 0; j < dataRows.Count; j++)
                    {
                        // kopftext is reset for each record, so only the names from the last
                        // record are kept. These are the same for every record, because every
                        // record has the same columns.
                        kopftext = "";
                        //die dargestellte Spalte im DataSet wird im DataColumnCollection gespeichert
                        DataColumnCollection columns = ds.Tables[tablename + zaehler].Columns;
                        // Only configured columns with bearbeitbar or nurAnzeige visibility add to
                        // the texts, using the same findefeld lookup as the multi-row method.
                        for (int i = 0; i < columns.Count; i++)
                        {
                            if (findefeld(tablename, columns[i].ToString()) != null)
                            {
                                feld = (TFelder)findefeld(tablename, columns[i].ToString());

                                if ((feld.visibility == TTabellen.bearbeitbar) || (feld.visibility == TTabellen.nurAnzeige))
                                {
                                    //zur Kontrolle wird die excel-Version mit Dimensionsangaben erzeugt
                                    if (feld.dim != null)
                                    {
                                        // A field with a dim adds two header entries, its name and
                                        // its name with _DIM, and two values, the escaped raw
                                        // value and the unit itself.
                                        kopftext += feld.name + "|";
                                        vortext += replaceXMLSonderzeichen(dataRows[j][columns[i]].ToString()) + "|";
                                        kopftext += feld.name + "_DIM" + "|";
                                        vortext += feld.dim + "|";

                                    }
                                    else if (feld.codetable != "")
                                    {
                                        // Only BASICDATATABLE and RMM_CLASS are handled. Any other
                                        // code table adds nothing to the header or the values,
                                        // because the switch has no default.
                                        switch (feld.codetable)
                                        {
                                            case "BASICDATATABLE":
                                                // bearbeitbar fields show the raw code under the
                                                // plain name and the looked-up text under the name
                                                // plus _T. nurAnzeige fields show only the text,
                                                // under the plain name. For example, a bearbeitbar
                                                // field X gives the header X|X_T|.
                                                if (feld.visibility == TTabellen.bearbeitbar)
                                                {
                                                    kopftext += feld.name + "|";
                                                    vortext += replaceXMLSonderzeichen(dataRows[j][columns[i]].ToString()) + "|";
                                                }
                                                if (feld.visibility == TTabellen.bearbeitbar)
                                                    kopftext += feld.name + "_T" + "|";
                                                else
                                                    kopftext += feld.name + "|";

                                                // The text is resolved from feld_nr and the raw
                                                // value, and escaped before it is stored.
                                                vortext += replaceXMLSonderzeichen(getBezeichnungfromBasicDatatable(feld.feld_nr, dataRows[j][columns[i]].ToString())) + "|";
                                                break;

                                            case "RMM_CLASS":
                                                // Same header rule as BASICDATATABLE, but the text
                                                // comes from getStammbezeichnung with the RMM column
                                                // and table names.
                                                if (feld.visibility == TTabellen.bearbeitbar)
                                                {
                                                    kopftext += feld.name + "|";
                                                    vortext += replaceXMLSonderzeichen(dataRows[j][columns[i]].ToString()) + "|";
                                                }

                                                if (feld.visibility == TTabellen.bearbeitbar)
                                                    kopftext += feld.name + "_T" + "|";
                                                else
                                                    kopftext += feld.name + "|";

                                                vortext += replaceXMLSonderzeichen(getStammbezeichnung("RMM_CODE", "RMM_LANG",
                                                "RMM_TITEL", "RMM_CLASS", dataRows[j][columns[i]].ToString())) + "|";
                                                break;
                                        }

                                    }
                                    else
                                    {
                                        // Other fields add their name and the value after
                                        // tausche_LF. The value uses its default ToString, so
                                        // DateTime values appear in the current culture's default
                                        // format here.
                                        kopftext += feld.name + "|";
                                        vortext += tausche_LF(dataRows[j][columns[i]].ToString()) + "|";
                                    }
                                }
                            }
                        }

                        // The encoded line feed ends this record's line, even when no column added
                        // a value.
                        vortext += "&#10;";
                    }
                    // The header gets a single trailing line feed after the loop, so the cell
                    // reads the header line first and then one line per record. For example, two
                    // records with columns A and B give A|B|, then a1|b1|, then a2|b2|, each line
                    // followed by &#10;.
                    kopftext += "&#10;";
                    // All records end up in this one cell, so the method adds exactly one cell
                    // whenever the table exists.
                    xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\">" + kopftext + vortext + "</ss:Data></ss:Cell>" + "\n" + "\r";
                }
                else //wenn die Tabelle leer zurückkommt muss die cell leer erzeugt werden
                {
                    // Unlike the multi-row method, an empty table yields a single empty cell
                    // rather than one placeholder per configured field.
                    xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                }
            }
            else //wenn die Tabelle leer zurückkommt muss die cell leer erzeugt werden
            {
                // When the table is missing, one empty cell is written for each entry in
                // listeTabellen with a matching name, which is normally exactly one.
                for (int j = 0; j < listeTabellen.Count; j++)
                {
                    // Each entry is cast to TTabellen before its name is compared. An element of
                    // any other type would make the cast throw an InvalidCastException.
                    TTabellen tabelle = (TTabellen)listeTabellen[j];
                    if (tabelle.name.Equals(tablename))
                        xml_typ.xml += "<ss:Cell><ss:Data ss:Type=\"String\"></ss:Data></ss:Cell>" + "\n" + "\r";
                }
            }

            // The xml_typ parameter is returned with the memo cell or the placeholder cells
            // appended to its xml text.
            return xml_typ;
        }
    }
}
