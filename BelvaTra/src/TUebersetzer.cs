/*
 * Loads translated captions and help texts for one form from the N_Feldnamen table and writes them
 * onto a WinForms control tree. ermittel_Liste runs first and returns a list of TUebersetzer
 * entries, each keyed by ind, its field number minus the form's base number. caption_setzen_rek
 * then walks the controls recursively and uses each control's numeric Tag to look up its entry.
 * getTextfromUebersetzer and getTooltipfromUebersetzer do those lookups. Tags above 80000 are
 * looked up in a separate button list, and the other positive Tags in the form list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using FirebirdSql.Data.FirebirdClient;
using System.Data;


namespace BelvaTra
{
    public class TUebersetzer : I_Uebersetzer
    {
        /// <summary>
        /// Field number minus the formular base, so the same offset can be matched against a
        /// control's Tag minus that base.
        /// </summary>
        public int ind;
        public string text;
        public string helptext;
        public int bold; // 0-normal 1-bold 2-group
        /// <summary>
        /// Created lazily in caption_setzen_rek and reused for every control visited through this
        /// instance.
        /// </summary>
        public ToolTip tooltip;

        /// <summary>
        /// Fetches the rows of one language whose FN_FELD lies just above formular - 1 and below
        /// the window end, and sorts them by FN_FELD. It returns null after a database error and an
        /// empty list when no rows match.
        /// </summary>
        public List<TUebersetzer> ermittel_Liste(int sprache, int formular, string con)
        {
           List<TUebersetzer> uebersetzerliste = new List<TUebersetzer>();

            DataTable tbl = new DataTable();
            FbCommand cm = new FbCommand();

            cm.CommandText = "Select * from N_Feldnamen ";
            // Below 1000 the window spans 100 fields, otherwise 1000. For example, formular 500
            // gives > '499' and < '600', and formular 2000 gives > '1999' and < '3000'.
            if (formular < 1000) cm.CommandText += "Where FN_FELD>'" + (formular - 1).ToString() + "' AND FN_FELD<'" + (formular + 100).ToString() + "' AND FN_LANGUAGE='" + sprache.ToString() + "'";
            else cm.CommandText += "Where FN_FELD>'" + (formular - 1).ToString() + "' AND FN_FELD<'" + (formular + 1000).ToString() + "' AND FN_LANGUAGE='" + sprache.ToString() + "'";
            cm.CommandText += " order by FN_FELD";

            FbDataAdapter adapter = new FbDataAdapter();
            adapter.SelectCommand = cm;
                        
            try
            {
                using (FbConnection connection1 = new FbConnection(con))
                {
                    connection1.Open();
                    cm.Connection = connection1;
                    adapter.Fill(tbl);
                }
            }
            catch (FbException ex)
            {
                MessageBox.Show("Database Error : " + ex.Message + "\r\rNotify you please, the KORVEX-SUPPORT", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                // Callers must check for null before using the result.
                return null;
            }

            DataRowCollection drc = tbl.Rows;
            for (int i = 0; i <= drc.Count - 1; i++)
            {
                DataRow drw = drc[i];
                TUebersetzer uebersetzer = new TUebersetzer();
                // With formular 500, a row with FN_FELD 512 gets ind 12.
                uebersetzer.ind = Convert.ToInt32(drw["FN_FELD"]) - formular;
                uebersetzer.text = drw["FN_IDENTIFIER"].ToString();
                uebersetzer.helptext = drw["FN_HELPTEXT"].ToString();
                uebersetzer.bold = 0;
                // A null grade, or any grade other than 1 or 2, leaves bold at 0.
                if (!(drw["FN_GRADE"] is DBNull))
                {
                    if (Convert.ToInt32(drw["FN_GRADE"]) == 1) uebersetzer.bold = 1;
                    if (Convert.ToInt32(drw["FN_GRADE"]) == 2) uebersetzer.bold = 2;
                }
                uebersetzerliste.Add(uebersetzer);
            }

            return uebersetzerliste;
       }

        /// <summary>
        /// Returns the help text of the first entry whose ind matches, or "" if none does.
        /// </summary>
        private string getTooltipfromUebersetzer(int ind, List<TUebersetzer> liste)
        {
            for (int i = 0; i <= liste.Count - 1; i++)
            {
                if (liste[i].ind == ind) return liste[i].helptext;
            }
            return "";
        }

        /// <summary>
        /// Always returns false. For example, Tag 80012 reads entry 12 of uebersetzer_button.
        /// Convert.ToInt32 turns a null Tag into 0, so untagged controls are skipped.
        /// </summary>
        public bool caption_setzen_rek(Control ctrl, int formular, List<TUebersetzer> uebersetzerliste, List<TUebersetzer> uebersetzer_button)
        {
           // The recursive calls run on this same instance, so all controls share one ToolTip.
           if (this.tooltip == null) this.tooltip = new ToolTip();
           // A control with no children is a leaf, and only Buttons and Labels tagged above 80000
           // are changed here.
           if (ctrl.Controls.Count == 0)
            {
                if (ctrl is Button && Convert.ToInt32(((Button)ctrl).Tag) > 80000)
                {
                    ((Button)ctrl).Text = getTextfromUebersetzer(Convert.ToInt32(((Button)ctrl).Tag) - 80000, uebersetzer_button);
                    tooltip.SetToolTip((Button)ctrl, getTooltipfromUebersetzer(Convert.ToInt32(((Button)ctrl).Tag) - 80000, uebersetzer_button));
                }

                if (ctrl is Label && Convert.ToInt32(((Label)ctrl).Tag) > 80000)
                {
                    ((Label)ctrl).Text = getTextfromUebersetzer(Convert.ToInt32(((Label)ctrl).Tag) - 80000, uebersetzer_button);
                    tooltip.SetToolTip((Label)ctrl, getTooltipfromUebersetzer(Convert.ToInt32(((Label)ctrl).Tag) - 80000, uebersetzer_button));
                }
                return false;
            }

             // Every child is recursed into, so leaves are handled there. This loop then sets
             // Labels again from their parent.
             for (int i = 0; i <= ctrl.Controls.Count - 1; i++)
            {
                try
                {
                    if (ctrl.Controls[i] is Control)
                    {
                        caption_setzen_rek(ctrl.Controls[i], formular, uebersetzerliste, uebersetzer_button);
                    }
                    else if (ctrl.Controls[i] is Button && Convert.ToInt32(((Button)ctrl.Controls[i]).Tag) > 80000)
                    {
                        ((Button)ctrl.Controls[i]).Text = getTextfromUebersetzer(Convert.ToInt32(((Button)ctrl).Tag) - 80000, uebersetzer_button);
                        tooltip.SetToolTip((Button)ctrl.Controls[i], getTooltipfromUebersetzer(Convert.ToInt32(((Button)ctrl).Tag) - 80000, uebersetzer_button));

                    }

                    // Labels are only rewritten when the form list has entries.
                    if (uebersetzerliste.Count > 0)
                    {
                        if (ctrl.Controls[i] is Label && Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) > 0)
                        {
                            if (ctrl.Controls[i] is Label && Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) > 80000)
                                ((Label)ctrl.Controls[i]).Text = getTextfromUebersetzer(Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) - 80000, uebersetzer_button);
                            else
                            {
                                ((Label)ctrl.Controls[i]).Text = getTextfromUebersetzer(Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) - formular, uebersetzerliste);
                                // With formular 500, Tag 512 reads entry 12, and the tooltip
                                // becomes "512: " followed by its help text.
                                tooltip.SetToolTip((Label)ctrl.Controls[i], Convert.ToString(((Label)ctrl.Controls[i]).Tag) + ": " + getTooltipfromUebersetzer(Convert.ToInt32(((Label)ctrl.Controls[i]).Tag) - formular, uebersetzerliste));
                            }                            
                        }
                    }

                }
                catch (Exception)
                {
                    // A Tag that cannot be converted to an int ends up here, and the loop goes on
                    // with the next child.
                    MessageBox.Show("Tag=" + Convert.ToString(ctrl.Controls[i].Tag) + " non-existent", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
            return false;
        }

        /// <summary>
        /// Works like the tooltip lookup but returns the caption, or "" when no ind matches.
        /// </summary>
        public string getTextfromUebersetzer(int ind, List<TUebersetzer> liste)
        {

            for (int i = 0; i <= liste.Count - 1; i++)
            {
                if (liste[i].ind == ind) return liste[i].text;
            }
            return "";
        }

    }
}
