/*
 * Tests the results-selection page: its field tree for each sort criterion, the locking of
 * mandatory fields, and saving and opening selection files. Each test writes bralerio.ini through
 * Ini, and for some tests a selection file through Selection. It then runs a scenario in a child
 * process that shows the selection page and returns FormRunner.Dump of the tree, one line per node
 * with its text, check state and enabled flag. ExportTests also calls Ini to set the sort
 * criterion before an export.
 */
using System;
using System.IO;
using System.Linq;
using Telerik.WinControls.UI;
using Xunit;

namespace BelvaTra.Tests
{
    /// <summary>The field tree of the results-selection page and its selection files.</summary>
    public class SelectionTests
    {
        static readonly string Dir = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Overwrites bralerio.ini with local server settings, the given sort criterion and
        /// selection file name (empty for none). It also makes sure the Selection folder exists.
        /// </summary>
        internal static void Ini(string criterion, string file)
        {
            File.WriteAllLines(Path.Combine(Dir, "bralerio.ini"), new[] { "[Database]", "dbPfad=", "Host=localhost", "servertype=0",
                "[Export]", "Sortierkriterium=" + criterion, "XMLExportFile=" + file });
            Directory.CreateDirectory(Path.Combine(Dir, "Selection"));
        }

        static string Selection(string name, string criterion, string group, string field)
        {
            // Spaces become underscores because group and field names serve as XML element names;
            // the text inside keeps its spaces.
            string tag = group.Replace(' ', '_'), element = field.Replace(' ', '_');
            // Uses the layout that the save test expects: the criterion, then one group in Toggle
            // state holding one field in Enabled state.
            File.WriteAllText(Path.Combine(Dir, "Selection", name), "<?xml version=\"1.0\" encoding=\"utf-8\" ?>\n<CheckedNodes>\n<Sortierkriterium>\n"
                + criterion + "\n</Sortierkriterium>\n<" + tag + ">\n<State>Toggle</State>\n<" + element + ">\n<State>Enabled</State>\n"
                + field + "\n</" + element + ">\n</" + tag + ">\n</CheckedNodes>\n");
            return name;
        }

        static MainForm ShowSelectionPage(MainForm form)
        {
            RadPageView pages = FormRunner.Field<RadPageView>(form, "radPageView1");
            pages.SelectedPage = FormRunner.Field<RadPageViewPage>(form, "radPageViewPage2");
            return form;
        }

        static RadTreeView Tree(MainForm form) { return FormRunner.Field<RadTreeView>(form, "tree_select"); }

        /// <summary>What a user's click on the check box of a field does: select it, then check it.</summary>
        static void Click(RadTreeView tree, string field)
        {
            RadTreeNode node = tree.GetNodeByName(field, null);
            tree.SelectedNode = node;
            node.Checked = !node.Checked;
        }

        [Fact]
        public void DefaultTreeChecksAndLocksMandatoryFieldsOnly()
        {
            Ini("ACTIVITY", "");
            string tree = FormRunner.Run("SelectionTests.TreeOfSelectionPage");

            Assert.StartsWith("\nResults|", tree);
            // Mandatory ids are On and disabled, other fields Off and enabled, so a group with
            // both shows Indeterminate.
            Assert.Contains("\n  Measurement|Indeterminate|True\n    Measure ID|On|False\n    Institute ID|Off|True", tree);
            Assert.Contains("\n  Activity|Indeterminate|False\n    Activity ID|On|False\n    Activity class|Off|True", tree);
            // Second source appears only in the activity tree, and the Worker group only in the
            // worker tree.
            Assert.Contains("\n  Second source|", tree);
            Assert.DoesNotContain("\n  Worker|", tree);
        }

        [Fact]
        public void SavedSelectionNamedInTheIniIsRestored()
        {
            // The ini names the saved file, so loading builds the WORKER tree with Age checked.
            Ini("WORKER", Selection("restore.xml", "WORKER", "Worker", "Age"));
            string tree = FormRunner.Run("SelectionTests.TreeOfSelectionPage");

            // Worker ID is Off here, unlike in the default worker tree, because the saved file
            // does not list it.
            Assert.Contains("\n  Worker|Indeterminate|False\n    Worker ID|Off|False\n    Occupation|Off|True\n    Age|On|True", tree);
            Assert.DoesNotContain("\n  Second source|", tree);
        }

        [Fact]
        public void SelectionNamedInTheIniThatIsMissingGivesTheDefaultTree()
        {
            // A selection file that does not exist is passed over, and the load builds the default
            // tree.
            Ini("ACTIVITY", "missing.xml");
            string tree = FormRunner.Run("SelectionTests.TreeOfSelectionPage");

            Assert.Contains("\n    Measure ID|On|False\n    Institute ID|Off|True", tree);
        }

        internal static string TreeOfSelectionPage(MainForm form)
        {
            return FormRunner.Dump(Tree(ShowSelectionPage(form)).Nodes);
        }

        [Fact]
        public void WorkerTreeGivesEveryFieldItsOwnId()
        {
            // The tree is built directly by the generator without the form; every row id must be
            // unique.
            System.Data.DataTable tree = new TGenerateFile(Database.Con, Dir, 1).fuelle_Baum_Select("WORKER");

            var ids = tree.Rows.Cast<System.Data.DataRow>().Select(row => row["id"]).ToList();
            Assert.Equal(ids.Count, ids.Distinct().Count());
        }

        [Fact]
        public void SortButtonsRebuildTheTreeForTheirCriterion()
        {
            Ini("ACTIVITY", "");
            // The scenario returns both dumps joined by #.
            string[] trees = FormRunner.Run("SelectionTests.WorkerThenActivity").Split('#');

            Assert.Contains("\n  Worker|Indeterminate|False\n    Worker ID|On|False", trees[0]);
            Assert.DoesNotContain("\n  Second source|", trees[0]);
            Assert.Contains("\n  Activity|", trees[1]);
            Assert.Contains("\n  Second source|", trees[1]);
            Assert.DoesNotContain("\n  Worker|", trees[1]);
        }

        internal static string WorkerThenActivity(MainForm form)
        {
            ShowSelectionPage(form);
            FormRunner.Field<RadRadioButton>(form, "RB_Worker_sort").PerformClick();
            string worker = FormRunner.Dump(Tree(form).Nodes);
            FormRunner.Field<RadRadioButton>(form, "RB_Activity_sort").PerformClick();
            return worker + "#" + FormRunner.Dump(Tree(form).Nodes);
        }

        [Fact]
        public void CheckingAFieldChecksTheFirstFieldsOfItsGroup()
        {
            Ini("ACTIVITY", "");
            string tree = FormRunner.Run("SelectionTests.CheckRoom");

            // Checking Room also checks every field above it in Location, and the group becomes
            // On. Institute ID in Measurement stays Off.
            Assert.Contains("\n  Location|On|True\n    Location ID|On|False\n    Location name|On|True\n    Location description|On|True\n    Room|On|True", tree);
            Assert.Contains("\n    Institute ID|Off|True", tree);
        }

        internal static string CheckRoom(MainForm form)
        {
            RadTreeView tree = Tree(ShowSelectionPage(form));
            Click(tree, "Room");
            return FormRunner.Dump(tree.Nodes);
        }

        [Fact]
        public void SaveSelectionWritesTheCheckedFieldsAndRecordsTheFileInTheIni()
        {
            Ini("ACTIVITY", "");
            // The file is deleted first so the one read below can only come from this run.
            File.Delete(Path.Combine(Dir, "Selection", "saved.xml"));
            FormRunner.Run("SelectionTests.SaveWithAge");

            string saved = File.ReadAllText(Path.Combine(Dir, "Selection", "saved.xml"));
            // The criterion switched in the scenario is saved, not the one in the ini.
            Assert.Contains("<Sortierkriterium>\nWORKER\n</Sortierkriterium>", saved);
            // Mandatory Worker ID is written with state Not Enabled, and unchecked Occupation is
            // left out.
            Assert.Contains("<Worker>\n<State>Toggle</State>\n<Worker_ID>\n<State>Not Enabled</State>\nWorker ID\n</Worker_ID>\n<Age>\n<State>Enabled</State>\nAge\n</Age>\n</Worker>", saved);
            Assert.DoesNotContain("<Occupation>", saved);
            string ini = File.ReadAllText(Path.Combine(Dir, "bralerio.ini"));
            Assert.Contains("Sortierkriterium=WORKER", ini);
            Assert.Contains("XMLExportFile=saved.xml", ini);
        }

        internal static string SaveWithAge(MainForm form)
        {
            ShowSelectionPage(form);
            FormRunner.Field<RadRadioButton>(form, "RB_Worker_sort").PerformClick();
            RadTreeView tree = Tree(form);
            tree.GetNodeByName("Age", null).Checked = true;
            // Answer is armed before the click that opens the save dialog.
            FormRunner.Answer("saved.xml");
            FormRunner.Field<System.Windows.Forms.Button>(form, "B_Save_Checks").PerformClick();
            return "";
        }

        [Fact]
        public void OpenSelectionRestoresItsCriterionAndChecks()
        {
            Ini("ACTIVITY", "");
            Selection("worker.xml", "WORKER", "Worker", "Occupation");
            string tree = FormRunner.Run("SelectionTests.OpenWorkerSelection");

            // The worker radio button's ToggleState comes first in the result, so On shows that
            // the criterion switched to WORKER.
            Assert.StartsWith("On|", tree);
            Assert.Contains("\n    Occupation|On|True\n    Age|Off|True", tree);
        }

        [Fact]
        public void OpeningAFileThatCannotBeReadLeavesTheDefaultTree()
        {
            Ini("ACTIVITY", "");
            // Unclosed XML, which cannot be parsed.
            File.WriteAllText(Path.Combine(Dir, "Selection", "broken.xml"), "<CheckedNodes><Worker>");
            string tree = FormRunner.Run("SelectionTests.OpenBroken");

            // The criterion stays on activity and the default tree remains.
            Assert.StartsWith("Off|", tree);
            Assert.Contains("\n    Measure ID|On|False\n    Institute ID|Off|True", tree);
        }

        internal static string OpenWorkerSelection(MainForm form) { return Open(form, "worker.xml"); }

        /// <summary>
        /// The second answer, null, takes the dialog that follows the file dialog as it stands.
        /// </summary>
        internal static string OpenBroken(MainForm form) { return Open(form, "broken.xml", null); }

        static string Open(MainForm form, params string[] answers)
        {
            ShowSelectionPage(form);
            FormRunner.Answer(answers);
            FormRunner.Field<System.Windows.Forms.Button>(form, "B_Open_Selection").PerformClick();
            return FormRunner.Field<RadRadioButton>(form, "RB_Worker_sort").ToggleState + "|" + FormRunner.Dump(Tree(form).Nodes);
        }
    }
}
