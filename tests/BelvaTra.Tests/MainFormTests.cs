/*
 * Checks that loading MainForm fills the series grid from ST_0000 with captioned columns and shows
 * its label and button texts. The test inserts series 9101, runs the SeriesGrid scenario in a
 * child process and deletes the row again.
 */
using System.Windows.Forms;
using Xunit;

namespace BelvaTra.Tests
{
    public class MainFormTests
    {
        [Fact]
        public void LoadListsTheSeriesWithCaptionsFromTheDatabase()
        {
            // Deleting first clears a row left by an earlier run that stopped before its own
            // cleanup.
            Database.Execute("delete from ST_0000 where ST_0001_MEASUREID=?", 9101);
            Database.Execute("insert into ST_0000 (ST_0001_MEASUREID, ST_0010_INTERN_CODE, ST_0091_OECD) values (?, ?, ?)", 9101, "SERIES1", 2);

            string shown = FormRunner.Run("MainFormTests.SeriesGrid");

            Assert.Contains("Measure ID|Institute|Internal code|Input date|OECD sector", shown);
            // OECD code 2 is shown as Construction, its caption from the database, not as the
            // number.
            Assert.Contains("9101|SERIES1|Construction", shown);
            Assert.Contains("Select the measurement series to export", shown);
            Assert.Contains("Save selection", shown);
            Database.Execute("delete from ST_0000 where ST_0001_MEASUREID=?", 9101);
        }

        internal static string SeriesGrid(MainForm form)
        {
            DataGridView grid = FormRunner.Field<DataGridView>(form, "dataGridView1");
            string shown = "";
            foreach (DataGridViewColumn column in grid.Columns) shown += column.HeaderText + "|";
            foreach (DataGridViewRow row in grid.Rows)
                shown += "\n" + row.Cells[0].Value + "|" + row.Cells[2].Value + "|" + row.Cells[4].Value;
            return shown + "\n" + FormRunner.Field<Label>(form, "label1").Text + "\n" + FormRunner.Field<Button>(form, "B_Save_Checks").Text;
        }
    }
}
