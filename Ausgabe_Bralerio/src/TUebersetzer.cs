/*
 * Loads display texts and help texts for one language and form number from the N_Feldnamen table,
 * then writes them into a WinForms control tree. ermittel_Liste turns each matching row into an
 * entry whose index is the field number minus the form number. caption_setzen_rek takes the list
 * it returns, plus a second list for controls tagged above 80000, and walks the controls
 * recursively. It sets Text and tooltips on Buttons and Labels according to their numeric Tag. The
 * lists have to be loaded first, because caption_setzen_rek only reads the lists it is given.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using Telerik.WinControls.UI;

namespace Ausgabe_Bralerio
{
    /// <summary>
    /// One translation row: ind is FN_FELD minus the form number, text and helptext come from
    /// FN_IDENTIFIER and FN_HELPTEXT, and bold is 0, 1 or 2 from FN_GRADE.
    /// </summary>
    public struct TListeUebersetzungen
    {
        public int ind;
        public string text;
        public string helptext;
        public int bold;
    }

    public interface IUebersetzer
    {
        List<TListeUebersetzungen> ermittel_Liste(int sprache, int formularnr, string con);

        bool caption_setzen_rek(
            Control ctrl,
            int formular,
            List<TListeUebersetzungen> uebersetzerliste,
            List<TListeUebersetzungen> uebersetzer_button
        );
    }

    internal class TUebersetzer : IUebersetzer
    {
        /// <summary>
        /// Created lazily on the first caption_setzen_rek call and then reused, so each instance
        /// owns one ToolTip for every control it touches.
        /// </summary>
        public ToolTip tooltip;

        /// <summary>
        /// Linear scan that returns the first entry with a matching index, or an empty string when
        /// none matches, so a control with no entry gets blank text.
        /// </summary>
        string getTextfromUebersetzer(int ind, List<TListeUebersetzungen> liste)
        {
            for (int i = 0; i <= liste.Count - 1; i++)
            {
                if (liste[i].ind == ind)
                {
                    return liste[i].text;
                }
            }
            return "";
        }

        /// <summary>
        /// Same scan as getTextfromUebersetzer, but returns the help text.
        /// </summary>
        string getTooltipfromUebersetzer(int ind, List<TListeUebersetzungen> liste)
        {
            for (int i = 0; i <= liste.Count - 1; i++)
            {
                if (liste[i].ind == ind)
                {
                    return liste[i].helptext;
                }
            }
            return "";
        }

        public List<TListeUebersetzungen> ermittel_Liste(int sprache, int formular, string con)
        {
            FbDataAdapter dataAdapter;
            FbCommand command;
            FbConnection fBConnection;
            DataTable dataTable;
            DataRowCollection rows;
            List<TListeUebersetzungen> liste = new List<TListeUebersetzungen>();
            dataTable = new DataTable();
            command = new FbCommand();
            // The trailing space keeps "Where" separate from the table name when the strings are
            // joined.
            command.CommandText = "Select * from N_Feldnamen ";
            // Forms below 1000 cover a block of 100 field numbers: formular 200 gives FN_FELD >
            // 199 and < 300, so fields 200 to 299.
            if (formular < 1000)
            {
                command.CommandText = command.CommandText
                    + "Where FN_FELD>@vonFeld AND FN_FELD<@bisFeld AND FN_LANGUAGE=@sprache";
                command.Parameters.AddWithValue("@vonFeld", (formular - 1).ToString());
                command.Parameters.AddWithValue("@bisFeld", (formular + 100).ToString());
                command.Parameters.AddWithValue("@sprache", sprache.ToString());
            }
            // The two conditions exclude each other, so exactly one filter is added. Formular 2000
            // gives FN_FELD > 1999 and < 3000, a block of 1000 fields.
            if (formular >= 1000)
            {
                command.CommandText = command.CommandText
                    + "Where FN_FELD>@vonFeld AND FN_FELD<@bisFeld AND FN_LANGUAGE=@sprache";
                command.Parameters.AddWithValue("@vonFeld", (formular - 1).ToString());
                command.Parameters.AddWithValue("@bisFeld", (formular + 1000).ToString());
                command.Parameters.AddWithValue("@sprache", sprache.ToString());
            }
            command.CommandText = command.CommandText + " order by FN_FELD";
            dataAdapter = new FbDataAdapter();
            dataAdapter.SelectCommand = command;
            try
            {
                using (fBConnection = new FbConnection(con))
                {
                    fBConnection.Open();
                    command.Connection = fBConnection;
                    dataAdapter.Fill(dataTable);
                }
            }
            catch (FbException ex)
            {
                MessageBox.Show(
                    "Database Error : " + ex.Message + "\r\rNotify you please, the Contoso support",
                    "",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Exclamation
                );
                return null;
            }
            rows = dataTable.Rows;
            for (int i = 0; i <= rows.Count - 1; i++)
            {
                DataRow dataRow = rows[i];
                TListeUebersetzungen tListeUebersetzungen = default(TListeUebersetzungen);
                // Example: FN_FELD 215 with formular 200 gives ind 15, the value a Label tagged
                // 215 later looks up.
                tListeUebersetzungen.ind = Convert.ToInt32(dataRow["FN_FELD"]) - formular;
                tListeUebersetzungen.text = dataRow["FN_IDENTIFIER"].ToString();
                tListeUebersetzungen.helptext = dataRow["FN_HELPTEXT"].ToString();
                tListeUebersetzungen.bold = 0;
                // bold stays 0 when FN_GRADE is null or is anything other than 1 or 2.
                if (!(dataRow["FN_GRADE"] is DBNull))
                {
                    if (Convert.ToInt32(dataRow["FN_GRADE"]) == 1)
                    {
                        tListeUebersetzungen.bold = 1;
                    }
                    if (Convert.ToInt32(dataRow["FN_GRADE"]) == 2)
                    {
                        tListeUebersetzungen.bold = 2;
                    }
                }
                liste.Add(tListeUebersetzungen);
            }
            return liste;
        }

        /// <summary>
        /// Always returns false; the result of the recursive calls is ignored.
        /// </summary>
        public bool caption_setzen_rek(
            Control ctrl,
            int formular,
            List<TListeUebersetzungen> uebersetzerliste,
            List<TListeUebersetzungen> uebersetzer_button
        )
        {
            // The recursive calls run on this same instance, so all controls share one ToolTip.
            if (this.tooltip == null)
            {
                this.tooltip = new ToolTip();
            }
            // Only leaf controls check their own Tag here. A null Tag converts to 0 and is
            // skipped, while a non-numeric Tag throws. That exception is caught only when the leaf
            // was reached through a parent's loop.
            if (ctrl.Controls.Count == 0)
            {
                // Tags above 80000 index the button list after the offset is removed: Tag 80015
                // looks up entry 15 in uebersetzer_button.
                if (ctrl is Button && Convert.ToInt32(((Button)ctrl).Tag) > 80000)
                {
                    ((Button)ctrl).Text = this.getTextfromUebersetzer(
                        Convert.ToInt32(((Button)ctrl).Tag) - 80000,
                        uebersetzer_button
                    );
                    this.tooltip.SetToolTip(
                        (Button)ctrl,
                        this.getTooltipfromUebersetzer(
                            Convert.ToInt32(((Button)ctrl).Tag) - 80000,
                            uebersetzer_button
                        )
                    );
                }
                // Leaf Labels tagged above 80000 also read from the button list, not from the form
                // list.
                if (ctrl is Label && Convert.ToInt32(((Label)ctrl).Tag) > 80000)
                {
                    ((Label)ctrl).Text = this.getTextfromUebersetzer(
                        Convert.ToInt32(((Label)ctrl).Tag) - 80000,
                        uebersetzer_button
                    );
                    this.tooltip.SetToolTip(
                        (Label)ctrl,
                        this.getTooltipfromUebersetzer(
                            Convert.ToInt32(((Label)ctrl).Tag) - 80000,
                            uebersetzer_button
                        )
                    );
                }
            }
            // Each child is recursed into first, and then the parent handles it as a Label. A leaf
            // Label tagged above 80000 is therefore set twice: once with its tooltip in its own
            // call, and again here with text only.
            for (int i = 0; i <= ctrl.Controls.Count - 1; i++)
            {
                try
                {
                    if (ctrl.Controls[i] is Control)
                    {
                        this.caption_setzen_rek(
                            ctrl.Controls[i],
                            formular,
                            uebersetzerliste,
                            uebersetzer_button
                        );
                    }
                    // When the form list is empty, no child Label is set from this loop, including
                    // those tagged above 80000.
                    if (uebersetzerliste.Count > 0)
                    {
                        if (
                            ctrl.Controls[i] is Label
                            && Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) > 0
                        )
                        {
                            if (
                                ctrl.Controls[i] is Label
                                && Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) > 80000
                            )
                            {
                                ((Label)ctrl.Controls[i]).Text = this.getTextfromUebersetzer(
                                    Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) - 80000,
                                    uebersetzer_button
                                );
                            }
                            else
                            {
                                ((Label)ctrl.Controls[i]).Text = this.getTextfromUebersetzer(
                                    Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) - formular,
                                    uebersetzerliste
                                );
                                this.tooltip.SetToolTip(
                                    (Label)ctrl.Controls[i],
                                    Convert.ToString(((Label)ctrl.Controls[i]).Tag)
                                        + ": "
                                        + this.getTooltipfromUebersetzer(
                                            Convert.ToInt32(((Label)ctrl.Controls[i]).Tag)
                                                - formular,
                                            uebersetzerliste
                                        )
                                );
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(
                        "Tag=" + Convert.ToString(ctrl.Controls[i].Tag) + " non-existent",
                        "",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation
                    );
                }
            }
            return false;
        }

        public TUebersetzer() { }
    }
}
