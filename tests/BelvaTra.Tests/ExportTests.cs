/*
 * Tests the export of measurement series. Most tests seed series through TestSeries and write the
 * ini through SelectionTests.Ini. They then drive MainForm in a child process through the
 * FormRunner scenarios GenerateAll, GenerateAndAbort and OpenChosen, and check the returned
 * workbook XML, the Export folder or the opened file. Other tests call the generator directly
 * through Registered to check the CSV text and that no database connection stays open. Prepare and
 * Dispose both clear series 9201 to 9204, so each test starts from its own rows and leaves none
 * behind.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Telerik.WinControls.UI;
using Xunit;

namespace BelvaTra.Tests
{
    /// <summary>Generate, save and open the export, and the CSV export.</summary>
    public class ExportTests : IDisposable
    {
        /// <summary>
        /// Folder where the ini is written and where the Export folder of a run is looked for.
        /// </summary>
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        public void Dispose()
        {
            // Also drops the activity class 9 inserted by the activity-sorted test, because
            // TestSeries.Remove does not touch ACTIVITY_CLASS.
            for (int mid = 9201; mid <= 9204; mid++) TestSeries.Remove(mid);
            Database.Execute("delete from ACTIVITY_CLASS where ACT_CODE=9");
        }

        /// <summary>
        /// First removes all four test series, so rows from an earlier test cannot reach this
        /// export. Then it adds the requested series, writes the ini with the sort criterion and no
        /// saved selection, and deletes any Export folder so later checks see only this run's
        /// output.
        /// </summary>
        static void Prepare(string criterion, params int[] series)
        {
            for (int mid = 9201; mid <= 9204; mid++) TestSeries.Remove(mid);
            foreach (int mid in series) TestSeries.Add(mid);
            SelectionTests.Ini(criterion, "");
            if (Directory.Exists(Path.Combine(Dir, "Export"))) Directory.Delete(Path.Combine(Dir, "Export"), true);
        }

        /// <summary>Rows of a sheet, each as its cells' texts.</summary>
        static string[][] Sheet(XmlDocument workbook, string name)
        {
            // The workbook is SpreadsheetML, whose elements live in the Office spreadsheet
            // namespace, so the XPath needs the ss prefix bound to it.
            XmlNamespaceManager ns = new XmlNamespaceManager(workbook.NameTable);
            ns.AddNamespace("ss", "urn:schemas-microsoft-com:office:spreadsheet");
            // Rows come in document order, so index 0 is the header row; each cell text is trimmed
            // of surrounding whitespace.
            return workbook.SelectNodes("//ss:Worksheet[@ss:Name='" + name + "']//ss:Row", ns).Cast<XmlNode>()
                .Select(row => row.SelectNodes("ss:Cell", ns).Cast<XmlNode>().Select(cell => cell.InnerText.Trim()).ToArray()).ToArray();
        }

        /// <summary>A generator with these tables registered with all their fields, as the results page does.</summary>
        static I_GenerateFile Registered(params string[] tables)
        {
            // Builds the activity-sorted field tree. For each named table it registers every field
            // of that table that has a database column, and takes the id field name from the first
            // of them.
            I_GenerateFile generate = new TGenerateFile(Database.Con, Dir, 1);
            DataTable tree = generate.fuelle_Baum_Select("ACTIVITY");
            foreach (string table in tables)
            {
                ArrayList fields = new ArrayList();
                foreach (DataRow row in tree.Rows)
                {
                    TFelder field = (TFelder)row["value"];
                    if (field.tabelle == table && !string.IsNullOrEmpty(field.db_Fieldname)) fields.Add(field);
                }
                // An empty field list makes fields[0] throw, so each table named must have at
                // least one such field in the tree.
                generate.setTabelle(table, fields, ((TFelder)fields[0]).idfeld_name, null);
            }
            return generate;
        }

        [Fact]
        public void ResultsPageGeneratesTheWorkbookSortedByActivity()
        {
            Prepare("ACTIVITY", 9201);
            // These updates put &, <, > and quotes into names, so the checks below see whether
            // they come back in the workbook as plain text.
            Database.Execute("update ST_2000 set ST_2004_NAME='Hall A & B <east>' where ST_2001_MID=9201");
            Database.Execute("update ST_11100 set ST_11130_CAPTION='PM <10' where ST_11101_MID=9201");
            Database.Execute("update ST_2500 set ST_2511_FILENAME='notes & \"more\".txt' where ST_2501_MID=9201");
            // Class 9 is created and assigned to the series' activity, so its caption must appear
            // in the measurement row.
            Database.Execute("insert into ACTIVITY_CLASS values (9, 1, 'Cutting & grinding')");
            Database.Execute("update ST_5000 set ST_5010_ACTIVITY=9 where ST_5001_MID=9201");
            XmlDocument workbook = new XmlDocument();
            // GenerateAll selects grid rows 9201 to 9202, and only 9201 exists here.
            workbook.LoadXml(FormRunner.Run("ExportTests.GenerateAll"));

            string[][] measurement = Sheet(workbook, "Measurement");
            // One header row plus one row for the series' single activity.
            Assert.Equal(2, measurement.Length);
            Assert.Equal(measurement[0].Length, measurement[1].Length);
            Assert.Equal(new[] { "Measure ID", "Activity ID", "Measuring point ID", "Sample ID", "Value ID" }, measurement[0].Take(5));
            Assert.Equal(1, measurement[0].Count(cell => cell == "Activity class_T"));
            // The description from TestSeries keeps its line break in the workbook.
            Assert.Contains("Line one\nLine two", measurement[1]);
            Assert.Contains("Hall A & B <east>", measurement[1]);
            Assert.Contains("Cutting & grinding", measurement[1]);
            string[][] data = Sheet(workbook, "Data");
            Assert.Equal(new[] { "9201", "1", "1", "1", "1", "1", "Start" }, data[1].Take(7));
            Assert.Contains("PM <10", data[1]);
            Assert.Equal(data[0].Length, data[1].Length);
            // The Files sheet's last row holds the file name with its quotes and ampersand intact.
            Assert.Equal("notes & \"more\".txt", Sheet(workbook, "Files").Last()[0]);
        }

        [Theory]
        [InlineData("ACTIVITY")]
        [InlineData("WORKER")]
        public void EachOfTwelveActivitiesShowsItsOwnSamples(string criterion)
        {
            Prepare(criterion, 9201);
            for (int aid = 2; aid <= 12; aid++)
            {
                // Each extra activity gets an ST_5000 and an ST_5800 row, as TestSeries gives
                // activity 1.
                Database.Execute("insert into ST_5000 values (9201, ?, 1, NULL)", aid);
                Database.Execute("insert into ST_5800 values (9201, ?, 1, NULL)", aid);
            }
            // The second activity has samples 101 to 111, the twelfth sample 200.
            for (int sid = 101; sid <= 112; sid++)
            {
                // For sid 101 to 111 the sample id is sid and its activity is 2. For sid 112 the
                // sample becomes 200 with activity 12, so the twelfth activity has exactly one
                // sample.
                Database.Execute("insert into ST_3100 values (9201, 1, ?, ?, NULL, NULL)", sid == 112 ? 200 : sid, sid == 112 ? 12 : 2);
                Database.Execute("insert into ST_3000 (ST_3001_MID, ST_3002_MPID, ST_3003_SID) values (9201, 1, ?)", sid == 112 ? 200 : sid);
            }
            XmlDocument workbook = new XmlDocument();
            workbook.LoadXml(FormRunner.Run("ExportTests.GenerateAll"));

            string[][] measurement = Sheet(workbook, "Measurement");
            // Columns are found by their header text, so the checks do not depend on which columns
            // come first.
            int activity = Array.IndexOf(measurement[0], "Activity ID"), sample = Array.IndexOf(measurement[0], "Sample ID");
            // Activity 12 must list only sample 200, and activity 2 its eleven samples 101 to 111.
            Assert.Equal(new[] { "200" }, measurement.Where(row => row[activity] == "12").Select(row => row[sample]));
            Assert.Equal(11, measurement.Where(row => row[activity] == "2").Select(row => row[sample]).Distinct().Count());
        }

        [Fact]
        public void ResultsPageGeneratesTheWorkbookSortedByWorkerAndSavesItWithTheFiles()
        {
            Prepare("WORKER", 9201);
            string xml = FormRunner.Run("ExportTests.GenerateAll");
            XmlDocument workbook = new XmlDocument();
            workbook.LoadXml(xml);

            string[][] measurement = Sheet(workbook, "Measurement");
            Assert.Equal(new[] { "Measure ID", "Worker ID" }, measurement[0].Take(2));
            Assert.Equal(measurement[0].Length, measurement[1].Length);
            Assert.Contains("Welders and flame cutters", measurement[1]);
            // The saved folder is named W_NR_ plus the series id. It holds the workbook as
            // NR_9201.xml and the series' attached file.
            string folder = Path.Combine(Dir, "Export", "W_NR_9201");
            // The saved workbook must equal the text the results page showed, apart from
            // surrounding whitespace.
            Assert.Equal(xml.Trim(), File.ReadAllText(Path.Combine(folder, "NR_9201.xml")).Trim());
            Assert.Equal("attached notes", File.ReadAllText(Path.Combine(folder, "notes.txt")));
        }

        [Fact]
        public void SavingSeveralSeriesNamesTheFolderByTheFirstAndLastAndWritesEachSeriesFiles()
        {
            Prepare("ACTIVITY", 9201, 9202);
            // Gives 9202 its own file name so both series' files can be told apart in the folder.
            Database.Execute("update ST_2500 set ST_2511_FILENAME='second.txt' where ST_2501_MID=9202");
            FormRunner.Run("ExportTests.GenerateAll");

            string[] folders = Directory.GetDirectories(Path.Combine(Dir, "Export")).Select(Path.GetFileName).ToArray();
            // The two ids may appear in either order, so both folder names are accepted; the
            // failure message lists the folders found.
            Assert.True(folders.SequenceEqual(new[] { "A_NR_9202_9201" }) || folders.SequenceEqual(new[] { "A_NR_9201_9202" }), string.Join(",", folders));
            string[] files = Directory.GetFiles(Path.Combine(Dir, "Export", folders[0])).Select(Path.GetFileName).OrderBy(f => f, StringComparer.Ordinal).ToArray();
            // Substring(5) cuts the A_NR_ prefix, so A_NR_9201_9202 expects NR_9201_9202.xml. The
            // ordinal sort puts upper-case NR_ before the lower-case file names.
            Assert.Equal(new[] { "NR_" + folders[0].Substring(5) + ".xml", "notes.txt", "second.txt" }, files);
        }

        [Fact]
        public void AbortStopsARunningGeneration()
        {
            // Twelve series, 9201 to 9212, give the generation enough work for the one-second
            // abort timer to fire during it.
            Prepare("ACTIVITY", Enumerable.Range(9201, 4).ToArray());
            for (int mid = 9205; mid <= 9212; mid++) TestSeries.Add(mid);
            string shown = FormRunner.Run("ExportTests.GenerateAndAbort");
            // 9205 to 9212 are removed here because Prepare and Dispose clear only 9201 to 9204.
            for (int mid = 9205; mid <= 9212; mid++) TestSeries.Remove(mid);

            // An empty results text and a hidden wait panel show that the abort ended the
            // generation.
            Assert.Equal("|False", shown.Trim());
            Assert.False(Directory.Exists(Path.Combine(Dir, "Export")));
        }

        internal static string GenerateAndAbort(MainForm form)
        {
            // A WinForms timer ticks on the UI thread through the message loop, so its click
            // reaches B_Abort only while the generation is pumping messages. It stops itself so it
            // clicks only once.
            Timer abort = new Timer();
            abort.Interval = 1000;
            abort.Tick += delegate { abort.Stop(); FormRunner.Click(FormRunner.Field<Button>(form, "B_Abort")); };
            abort.Start();
            return GenerateUpTo(form, 9212) + "|" + FormRunner.Field<Panel>(form, "p_wait_results").Visible;
        }

        internal static string GenerateAll(MainForm form) { return GenerateUpTo(form, 9202); }

        /// <summary>
        /// Follows the user's path: select the grid rows from 9201 to last, open the selection
        /// page, check the tree's first root node, and answer the next dialog as it stands. Then it
        /// opens the results page and returns its text.
        /// </summary>
        static string GenerateUpTo(MainForm form, int last)
        {
            DataGridView grid = FormRunner.Field<DataGridView>(form, "dataGridView1");
            // Every row's selection is assigned, so rows outside the range end up deselected.
            foreach (DataGridViewRow row in grid.Rows) row.Selected = (int)row.Cells[0].Value >= 9201 && (int)row.Cells[0].Value <= last;
            RadPageView pages = FormRunner.Field<RadPageView>(form, "radPageView1");
            pages.SelectedPage = FormRunner.Field<RadPageViewPage>(form, "radPageViewPage2");
            FormRunner.Field<RadTreeView>(form, "tree_select").Nodes[0].Checked = true;
            // Answer must be armed before the page switch that opens the dialog, since that switch
            // does not return until the dialog is closed.
            FormRunner.Answer((string)null);
            pages.SelectedPage = FormRunner.Field<RadPageViewPage>(form, "radPageViewPage3");
            return FormRunner.Field<RichTextBox>(form, "richTextBox1").Text;
        }

        [Fact]
        public void GenerateAndWriteDateienOnTheirOwnLeaveNoConnectionOpen()
        {
            Prepare("ACTIVITY", 9203);
            string folder = Path.Combine(Path.GetTempPath(), "belvatra-files");
            Directory.CreateDirectory(folder);
            // The count is taken before the generator runs, so the comparison afterwards sees only
            // connections it left open.
            int open = Database.OpenConnections();
            I_GenerateFile generate = Registered("ST_0000", "ST_5000", "ST_3000", "ST_9000");

            TXML xml = generate.generiereXML("ACTIVITY", new ArrayList { "9203" });
            // writeDateien writes each listed series' attached files into folder; here that is
            // notes.txt from TestSeries.
            generate.writeDateien(new ArrayList { "9203" }, folder);

            Assert.Equal(open, Database.OpenConnections());
            Assert.Contains("Grinding", xml.xml);
            Assert.Contains("Manufacturing", xml.xml);
            Assert.Contains("mg/m3", xml.xml);
            Assert.Equal("attached notes", File.ReadAllText(Path.Combine(folder, "notes.txt")));
        }

        [Fact]
        public void OpenExportHandsTheChosenFileToTheDesktopsOpener()
        {
            Prepare("ACTIVITY");
            Directory.CreateDirectory(Path.Combine(Dir, "Export"));
            File.WriteAllText(Path.Combine(Dir, "Export", "chosen.xml"), "<x/>");
            string bin = Path.Combine(Dir, "opener");
            Directory.CreateDirectory(bin);
            // A shell script named xdg-open, put first on the child's PATH, records its first
            // argument in the file named opened.
            File.WriteAllText(Path.Combine(bin, "xdg-open"), "#!/bin/sh\nprintf %s \"$1\" > \"" + Path.Combine(bin, "opened") + "\"\n");
            // The script must be executable or the process launcher cannot run it.
            System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(bin, "xdg-open")).WaitForExit();
            FormRunner.Run("ExportTests.OpenChosen", "PATH", bin + ":" + Environment.GetEnvironmentVariable("PATH"));

            // Opening may finish after the scenario ends, so the test polls up to 50 times at 100
            // ms, five seconds in all.
            for (int i = 0; i < 50 && !File.Exists(Path.Combine(bin, "opened")); i++) System.Threading.Thread.Sleep(100);
            Assert.Equal(Path.Combine(Dir, "Export", "chosen.xml"), Path.GetFullPath(File.ReadAllText(Path.Combine(bin, "opened")).Trim()));
        }

        internal static string OpenChosen(MainForm form)
        {
            // Answers the file dialog with chosen.xml before the click that opens it.
            FormRunner.Answer("chosen.xml");
            FormRunner.Click(FormRunner.Field<Button>(form, "B_Open_Excel"));
            return FormRunner.Field<Label>(form, "L_Filename").Text;
        }

        [Fact]
        public void CsvHasAHeaderAndALinePerSampleOfEachActivity()
        {
            Prepare("ACTIVITY", 9204);
            // Adds sample 2 to activity 1, so the CSV should have one line per sample.
            Database.Execute("insert into ST_3100 values (9204, 1, 2, 1, NULL, 'Second sample')");
            Database.Execute("insert into ST_3000 (ST_3001_MID, ST_3002_MPID, ST_3003_SID) values (9204, 1, 2)");
            // The registered tables set the CSV columns: ID, then the ST_5000, ST_2000 and ST_3000
            // fields in that order, as the header check shows.
            I_GenerateFile generate = Registered("ST_5000", "ST_2000", "ST_3000");

            TCSV csv = generate.generiereCSV("ACTIVITY", new ArrayList { "9204" });

            // Lines end in CRLF; empty entries are dropped so the trailing line break adds no
            // line.
            string[] lines = csv.csv.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(2, lines.Length);
            Assert.StartsWith("ID;ST_5005_AID;ST_5010_ACTIVITY;ST_5027_AC_TIME;ST_2003_LID;ST_2004_NAME;ST_2005_DESCRIPTION;ST_2006_ROOM;ST_3002_MPID;ST_3003_SID;", csv.csvkopf);
            Assert.StartsWith("9204;1;1;", lines[0]);
            // In the CSV the description's line break becomes a space.
            Assert.Contains(";Hall A;Line one Line two;R1;1;1;", lines[0]);
            Assert.Contains(";Hall A;Line one Line two;R1;1;2;", lines[1]);
        }

        [Fact]
        public void CsvSkipsASampleWithoutDetailsAndNeedsTheActivities()
        {
            Prepare("ACTIVITY", 9204);
            // The series' ST_3000 rows are deleted first and only sample 2 is re-added, so sample
            // 1 has an ST_3100 row but no ST_3000 row and is left out.
            Database.Execute("delete from ST_3000 where ST_3001_MID=9204");
            Database.Execute("insert into ST_3100 values (9204, 1, 2, 1, NULL, 'Second sample')");
            Database.Execute("insert into ST_3000 (ST_3001_MID, ST_3002_MPID, ST_3003_SID) values (9204, 1, 2)");
            I_GenerateFile generate = Registered("ST_5000", "ST_2000", "ST_3000");

            TCSV csv = generate.generiereCSV("ACTIVITY", new ArrayList { "9204" });

            Assert.Contains(";Hall A;Line one Line two;R1;1;2;", csv.csv.Split(new[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries).Single());
            // With ST_5000 unregistered, the CSV comes out empty.
            generate.entferneTabelle("ST_5000");
            Assert.Equal("", generate.generiereCSV("ACTIVITY", new ArrayList { "9204" }).csv);
        }
    }
}
