/*
 * Lets a user pick measurement series from a Firebird database, choose the fields to export in a
 * checkable tree, and generate and save XML for them. Load reads a language number and user from
 * the command line, connects with a fallback to a local database file, loads captions and fills
 * the series grid. Each page change records the selected series. Opening the tree page builds the
 * field tree and restores checks from a selection file named in bralerio.ini. Opening the results
 * page passes the checked fields to the generator table by table, builds the XML on a worker
 * thread and opens the save dialog.
 */
namespace BelvaTra
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Windows.Forms;
    using Telerik.WinControls;
    using Telerik.WinControls.Enumerations;
    using Telerik.WinControls.Primitives;
    using Telerik.WinControls.UI;
    using FirebirdSql.Data.FirebirdClient;

    internal partial class MainForm : System.Windows.Forms.Form
    {
        private Telerik.WinControls.UI.RadScrollablePanel radScrollablePanel1;
        private Telerik.WinControls.UI.RadGroupBox radGroupBox1;
        private Telerik.WinControls.UI.RadLabel radLabel1;
        private Telerik.WinControls.UI.RadPageView radPageView1;
        private Telerik.WinControls.UI.RadPageViewPage radPageViewPage1;
        private Telerik.WinControls.UI.RadPageViewPage radPageViewPage2;
        private Telerik.WinControls.UI.RadGridView radGrid_Measurement;
        private System.Windows.Forms.DataGridView dataGridView1;
        private Telerik.WinControls.UI.RadRadioButton RB_Activity_sort;
        /// <summary>
        /// Current sort mode of the selection tree. The radio-button handlers set "ACTIVITY" or
        /// "WORKER", but bralerio.ini and a loaded selection file can also supply it, so other
        /// values can arrive. setze_sortierkriterium treats any value that is not ACTIVITY
        /// (case-insensitive) as worker.
        /// </summary>
        private string sortierkriterium = "ACTIVITY";
        private Telerik.WinControls.UI.RadRadioButton RB_Worker_sort;
        private Telerik.WinControls.UI.RadTreeView tree_select;
        private Telerik.WinControls.UI.RadPageViewPage radPageViewPage3;
        private System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Set only in MainForm_Load, from the final connection string. Every tree, table, file and
        /// XML operation below goes through this object.
        /// </summary>
        private I_GenerateFile generateFile;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The adapter and command are created anew by each getMeasurement call. The connection is
        /// opened once in MainForm_Load and reused by the query, and dt keeps the table bound to
        /// the grid.
        /// </summary>
        private FbDataAdapter dataadapter;
        private FbConnection connection;
        private FbCommand command;
        private DataTable dt;
        private Telerik.WinControls.UI.RadRadioButton RB_OutputXML;
        private System.Windows.Forms.Button B_Save;
        private System.Windows.Forms.Panel p_Wait;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel p_wait_results;
        /// <summary>
        /// Connection string. If the ini-based connection fails to open it is replaced by the
        /// fallback string, so the generator and translator get whichever one actually opened.
        /// </summary>
        private string con;
        /// <summary>
        /// Language number, 1 unless the first command-line argument gives another. It is passed to
        /// TGenerateFile.
        /// </summary>
        private int sprache;
        private string user;
        private string pathApplication;
        /// <summary>
        /// Filled in MainForm_Load. setupGrid takes its entries 0, 1, 3 and 4 by position as grid
        /// column headers, so the list must hold at least five entries.
        /// </summary>
        private System.Collections.Generic.List<TUebersetzer> uebersetzerliste;
        private System.Collections.Generic.List<TUebersetzer> uebersetzer_button;
        private System.Collections.Generic.List<TUebersetzer> uebersetzer_meldung;
        /// <summary>
        /// Measurement IDs taken from column 0 of the selected grid rows, in SelectedRows order. It
        /// is rebuilt on every page change and read by B_Save_Click and threadproc, and stays null
        /// until the first page change.
        /// </summary>
        private System.Collections.ArrayList liste_Messserien;
        private System.Windows.Forms.Button B_Save_Checks;
        private System.Windows.Forms.Button B_Open_Selection;
        private System.Windows.Forms.Button B_Selection_Default;
        private System.Windows.Forms.Button B_Open_Excel;
        private Telerik.WinControls.UI.RadWaitingBar radWaitingBar1;
        private System.Windows.Forms.Button B_Abort;
        private System.Windows.Forms.Label L_Filename;
        private System.Windows.Forms.Label label4;
        private System.IO.StreamWriter sr;
        /// <summary>
        /// Name of the stored selection file, relative to the Selection folder. Null means
        /// bralerio.ini has not been read yet, and an empty string means the ini named no file.
        /// </summary>
        private string xmlexportfile;
        /// <summary>
        /// Holds the generation result. Its schema and xml parts are joined into the text box after
        /// the worker thread ends.
        /// </summary>
        private TXML xml_typ;

        /// <summary>
        /// Builds the controls, shrinks the form to the primary screen when the form is larger, and
        /// tells the tree which data-source columns give each node's text, parent link, own key and
        /// value. Binding the result of fuelle_Baum_Select then produces the hierarchy.
        /// </summary>
        public MainForm()
        {
            this.InitializeComponent();
            // Must run after InitializeComponent, because the designed size it compares against is
            // set there.
            this.Skalieren_allg(this.Size.Height, this.Size.Width);
            tree_select.DisplayMember = "name";
            tree_select.ParentMember = "pid";
            tree_select.ChildMember = "id";
            tree_select.ValueMember = "value";
        }


        /// <summary>
        /// Runs when the form first loads. The order matters: con must be final before
        /// TGenerateFile and the translator receive it, and uebersetzerliste must be filled before
        /// setupGrid reads headers from it.
        /// </summary>
        private void MainForm_Load(object sender, System.EventArgs e)
        {            
            sprache = 1;
            // Element 0 is the program path, so the options start at index 1. For example,
            // "app.exe 2 admin" gives sprache 2 and user "admin". A non-numeric first argument
            // makes Convert.ToInt32 throw.
            string[]parameter= Environment.GetCommandLineArgs();
            if (parameter.Length>1)
            {
                sprache = Convert.ToInt32(parameter[1]);
                if (parameter.Length > 2) user = parameter[2];
            }
           
            con = getConnection();

            DirectoryInfo AppDir = new DirectoryInfo(Application.StartupPath);
            // Any exception from the ini-based connection leads to a second attempt. If that one
            // also fails, the exception leaves the Load handler.
            try
            {
                connection = new FbConnection(con);                
               connection.Open();
            }
            catch (Exception)
            {
                // The fallback has no data source, names the client library and points at
                // database\Bralerio.fdb under the program folder.
                con = "pooling=false;character set=UTF8;ClientLibrary=gds32.dll;user id=Bralerio_Admin;password=<db-password>;initial catalog=" + AppDir.FullName + "\\database\\Bralerio.fdb;servertype=1";
                connection = new FbConnection(con);                
                connection.Open();
            }
         

            // Gets the connection string that actually opened, plus the program folder and
            // language.
            generateFile = new TGenerateFile(con,Application.StartupPath,sprache);
            I_Uebersetzer uebersetzer = new TUebersetzer();
            // Two translation lists are loaded. The first also provides grid headers in setupGrid,
            // and both are handed to caption_setzen_rek together with radPageView1.
            uebersetzerliste = uebersetzer.ermittel_Liste(1, 12000, con);
            uebersetzer_button= uebersetzer.ermittel_Liste(1, 80000, con);

            uebersetzer.caption_setzen_rek(radPageView1, 12001, uebersetzerliste,uebersetzer_button);
                      

            
            setupGrid();
            // Selecting row 0 is guarded because Rows[0] throws on an empty grid. The query sorts
            // by ID descending, so row 0 holds the highest ID.
            if (dataGridView1.RowCount > 0)
                dataGridView1.Rows[0].Selected = true;
            // Both sort buttons start off, while sortierkriterium keeps its "ACTIVITY" default.
            // setze_sortierkriterium turns one button on when the tree page is first opened.
            this.RB_Activity_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.Off;
            this.RB_Worker_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.Off;        
            
        }

        /// <summary>
        /// Proposes a folder and file name from the series list and the sort mode. After the user
        /// confirms, it clears that folder, writes the text box to the chosen file and has the
        /// generator write its files into the same folder. The results page also calls it directly
        /// with null EventArgs, which the method does not read.
        /// </summary>
        private void B_Save_Click(object sender, System.EventArgs e)
        {
            DirectoryInfo directory;
            FileInfo fi;

            System.Windows.Forms.SaveFileDialog SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            // The Export folder is created first, so it exists even when no series gives a
            // subfolder.
            directory = new DirectoryInfo(Application.StartupPath + "\\Export\\");
            if (!directory.Exists)
                directory.Create();


            // Only an Activity button that is On gives the A_ prefix. When both buttons are off,
            // as right after load, the W_ branch is used. Example: Activity on and series "17",
            // "42" in that order gives Export\A_NR_17_42\NR_17_42.xml. First and last follow the
            // selection order, not numeric order.
            if (this.RB_Activity_sort.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
            {
                // With an empty series list neither branch runs, so no start folder or file name
                // is set.
                if (liste_Messserien.Count == 1)
                {

                    directory = new DirectoryInfo(Application.StartupPath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "\\");
                    if (!directory.Exists)
                        directory.Create();
                    // The start folder comes from ExecutablePath's folder and the file name from
                    // StartupPath. For a Windows Forms program both are the folder of the
                    // executable.
                    SaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Export\\A_NR_" + liste_Messserien[0].ToString();
                    SaveFileDialog.FileName = Application.StartupPath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "\\NR_" + liste_Messserien[0].ToString() + ".xml";
                }
                if (liste_Messserien.Count > 1)
                {
                    directory = new DirectoryInfo(Application.StartupPath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + "\\");
                    if (!directory.Exists)
                        directory.Create();
                    SaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString();
                    SaveFileDialog.FileName = Application.StartupPath + "\\Export\\A_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + "\\NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + ".xml";
                }
            }
            else
            {
                if (liste_Messserien.Count == 1)
                {
                    directory = new DirectoryInfo(Application.StartupPath + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "\\");
                    if (!directory.Exists)
                        directory.Create();

                    SaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "\\";
                    SaveFileDialog.FileName = Application.StartupPath + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "\\NR_" + liste_Messserien[0].ToString() + ".xml";
                }
                if (liste_Messserien.Count > 1)
                {
                    directory = new DirectoryInfo(Application.StartupPath + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + "\\");
                    if (!directory.Exists)
                        directory.Create();
                    SaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString();
                    SaveFileDialog.FileName =Application.StartupPath +  "\\Export\\W_NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + "\\NR_" + liste_Messserien[0].ToString() + "_" + liste_Messserien[liste_Messserien.Count - 1].ToString() + ".xml";

                }

            }
            if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                try
                {
                    // Every file in the export folder is deleted first, so files from an earlier
                    // export of the same series do not stay mixed with the new ones. The folder
                    // used is the dialog's start folder, not the folder of the file name the user
                    // picked; without series no start folder was set and nothing is deleted.
                    if (!string.IsNullOrEmpty(SaveFileDialog.InitialDirectory))
                    {
                        directory = new DirectoryInfo(SaveFileDialog.InitialDirectory);
                        FileInfo[] files = directory.GetFiles();
                        for (int filescount = 0; filescount != files.Count(); filescount++)
                        {
                            fi = files[filescount];
                            fi.Delete();
                        }
                    }

                    // OpenFile creates or truncates the file the user chose. The text box content
                    // is written with a trailing line break.
                    sr = new System.IO.StreamWriter(SaveFileDialog.OpenFile());
                    this.L_Filename.Text = SaveFileDialog.FileName;
                    sr.WriteLine(richTextBox1.Text);
                    sr.Close();

                    // The generator writes into the series folder from the dialog's start folder,
                    // not the folder of the chosen file. When no series was selected that value is
                    // an empty string.
                    generateFile.writeDateien(liste_Messserien, SaveFileDialog.InitialDirectory);

                }
                catch (Exception)
                {
                    System.Windows.Forms.MessageBox.Show("File cannot be saved!");
                }
            }

        }


        // The SortNodes function will recursively traverse each node in the tree
        // and call the Sort function on each node.
        private void SortNodes(RadTreeNodeCollection collection)
        {
            Sort(collection);
            foreach (RadTreeNode node in collection)
            {
                if (node.Nodes.Count > 0)
                    SortNodes(node.Nodes);
            }
        }

        /// <summary>
        /// Copies the nodes into an array, sorts it with TreenodeComparer and rebuilds the
        /// collection from the sorted copy. Array.Sort is not stable, so nodes the comparer rates
        /// as equal can change their relative order.
        /// </summary>
        private void Sort(RadTreeNodeCollection collection)
        {            
            RadTreeNode[] nodes = new RadTreeNode[collection.Count];
            collection.CopyTo(nodes, 0);
            System.Array.Sort(nodes, new TreenodeComparer());

            collection.Clear();
            collection.AddRange(nodes);
        }

        /// <summary>
        /// Saves the checked tree as a selection XML file and records the sort mode and file name
        /// in bralerio.ini. The tree page uses these to restore the same selection at its first
        /// visit in a later session.
        /// </summary>
        private void B_Save_Checks_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.SaveFileDialog SaveFileDialog = new System.Windows.Forms.SaveFileDialog();
            SaveFileDialog.Title = "Save XML Document";
            SaveFileDialog.Filter = "XML Files (*.xml)|*.xml";
            SaveFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Selection\\";
            if (SaveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                generateFile.exportToXmlCheckedNodes(tree_select, this.sortierkriterium, SaveFileDialog.FileName);
                this.Cursor = System.Windows.Forms.Cursors.Arrow;

                IInifile ini = new TIniFile();
                DirectoryInfo AppDir = new DirectoryInfo(Application.StartupPath);
                pathApplication = AppDir.FullName;
                ini.IniParser(AppDir.FullName + "\\bralerio.ini");
               
                ini.setKey("Sortierkriterium", this.sortierkriterium);              
                // Only the part after the start folder is stored. For example, start
                // "C:\App\Selection\" and file "C:\App\Selection\mine.xml" store "mine.xml", which
                // the page handler joins back onto StartupPath\Selection\. The stored value
                // therefore only fits files saved inside the Selection folder.
                ini.setKey("XMLExportFile", SaveFileDialog.FileName.Substring(SaveFileDialog.InitialDirectory.Length));
               
                ini.SaveSettings(AppDir.FullName + "\\bralerio.ini");
            }
        }

        /// <summary>
        /// Rebuilds the field tree for the sort mode stored in a chosen selection file, then checks
        /// and enables or disables the fields the file lists. The file is first read into a
        /// temporary RadTreeView. The code reads the root as Nodes[0] and the sort mode from its
        /// first group. Each later group has entries whose Nodes[1] holds the field name and whose
        /// Nodes[0].Nodes[0] holds the enabled flag.
        /// </summary>
        private void B_Open_Selection_Click(object sender, System.EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.Title = "Open XML Document";
            OpenFileDialog.Filter = "XML Files (*.xml)|*.xml";
            OpenFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Selection\\";
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                this.p_Wait.Visible = true;
                this.p_Wait.Refresh();
                FileInfo fi = new FileInfo(OpenFileDialog.FileName);

                if (fi.Exists)
                {
                    try
                    {
                        RadTreeView rd = new RadTreeView();
                        rd = generateFile.populateTreeview(rd, OpenFileDialog.FileName);

                        // The sort mode sits in the first child of group 0. That is why the loop
                        // below starts its groups at 1.
                        this.sortierkriterium = rd.Nodes[0].Nodes[0].FirstNode.Value.ToString();
                        this.setze_sortierkriterium(sortierkriterium);

                        tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                        // setzeIDFelder returns the tree, which is assigned back. The restoring
                        // paths pass false and the default-tree paths pass true.
                        tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, false);
                        String str;
                        RadTreeNodeCollection nodeCollection, nodeCollection2;
                        RadTreeNode rd1, feld;


                        nodeCollection2 = rd.Nodes[0].Nodes;
                        for (int gruppe = 1; gruppe < nodeCollection2.Count; gruppe++)
                        {
                            nodeCollection = nodeCollection2[gruppe].Nodes;
                            // Each group's entries are read from index 1, so the first child of
                            // every group is not treated as a field.
                            for (int eintrag = 1; eintrag < nodeCollection.Count; eintrag++)
                            {

                                str = nodeCollection[eintrag].Nodes[1].Text;
                                // The group text in the file uses underscores where the tree text
                                // has spaces. For example, "Sample_information" is looked up as
                                // "Sample information".
                                feld = tree_select.Find(this.entferne_Unterstriche(nodeCollection2[gruppe].Text));
                                // Searches the field by name under that group. When the file names
                                // a field the tree does not have, rd1 is null and the entry is
                                // skipped without notice.
                                rd1 = tree_select.GetNodeByName(str, feld);

                                if (rd1 != null)
                                {
                                    rd1.Checked = true;
                                    str = nodeCollection[eintrag].Nodes[0].Nodes[0].Text;
                                    // Only the exact text "Enabled" enables the field. Any other
                                    // text leaves it checked but disabled.
                                    if (str.Equals("Enabled"))
                                        rd1.Enabled = true;
                                    else
                                        rd1.Enabled = false;
                                }

                            }

                        }
                        this.p_Wait.Visible = false;
                    }
                    catch (Exception)
                    {
                        tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                        tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                        this.p_Wait.Visible = false;
                    }

                }
                else
                {
                    tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                    tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                    this.p_Wait.Visible = false;
                }
            }
        }


        /// <summary>
        /// Rebuilds the default tree for the current sort mode. The radio handlers also call it
        /// after changing sortierkriterium. Selection and data source are cleared before the new
        /// table is bound, so no node of the old tree stays selected.
        /// </summary>
        private void B_Selection_Default_Click(object sender, System.EventArgs e)
        {
            this.p_Wait.Visible = true;
            this.p_Wait.Refresh();
            tree_select.CollapseAll();
            tree_select.SelectedNode = null;
            tree_select.DataSource = null;
            tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
            tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
            this.p_Wait.Visible = false;
        }

        private void RB_Worker_sort_Click(object sender, System.EventArgs e)
        {
            // Only the mode string is set here before the tree is rebuilt. The button states
            // themselves change through the control's click.
            this.sortierkriterium = "WORKER";
            this.B_Selection_Default_Click(sender, e);
        }

        private void RB_Activity_sort_Click(object sender, System.EventArgs e)
        {
            this.sortierkriterium = "ACTIVITY";
            this.B_Selection_Default_Click(sender, e);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the component container only on an explicit dispose, not from the finalizer
            // path. The base class then disposes the controls.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the Firebird connection string from the dbPfad, Host and servertype keys of
        /// bralerio.ini. servertype "1" adds the gds32.dll client library. Example: Host
        /// "dbserver", dbPfad "D:\data" and servertype "0" give data source=dbserver and initial
        /// catalog=D:\data\Bralerio.fdb with servertype=0. It also sets pathApplication.
        /// </summary>
        protected string getConnection()
        {
            string dbPfad,hostname,constring,servertype;
            IInifile ini = new TIniFile();
            DirectoryInfo AppDir = new DirectoryInfo(Application.StartupPath);
            pathApplication = AppDir.FullName;
            ini.IniParser(AppDir.FullName + "\\bralerio.ini");            
            dbPfad = ini.getKey("dbPfad");
            // Ensures the path ends with a backslash, so "C:\db" becomes "C:\db\". With an empty
            // value LastIndexOf gives -1, so -1 + 1 equals the length 0, nothing is added, and the
            // catalog becomes just "Bralerio.fdb".
            if (dbPfad.LastIndexOf('\\') + 1 != dbPfad.Length)
                dbPfad += "\\";
            hostname = ini.getKey("Host");
            servertype = ini.getKey("servertype");
            if (servertype=="1")
                constring = "pooling=false;character set=UTF8;ClientLibrary=gds32.dll;data source=" + hostname + ";user id=Bralerio_Admin;password=<db-password>;initial catalog=" + dbPfad + "Bralerio.fdb;servertype=" + servertype;
            else
                constring= "pooling=false;character set=UTF8;data source=" + hostname + ";user id=Bralerio_Admin;password=<db-password>;initial catalog=" + dbPfad + "Bralerio.fdb;servertype=" + servertype;

            return constring;
        }

        /// <summary>
        /// Loads one distinct row per measurement series on the shared open connection. The columns
        /// come in this order: ID, institute, intern code, input date, description. setupGrid sets
        /// headers by position, so the column order must stay the same.
        /// </summary>
        protected DataTable getMeasurement(string con)
        {
            DataTable dt = new DataTable();

            dataadapter = new FbDataAdapter();
            command = new FbCommand();

            // The description is joined on fixed language and field numbers in BASICDATATABLE. The
            // left joins keep series without an institute or description, with null in those
            // columns.
            command.CommandText = "Select Distinct ST_0001_Measureid,UM_0500_Institute.UM_0502_INSTITUTE,ST_0010_INTERN_CODE,ST_0005_Inputdate,BASICDATATABLE.BD_Description from ST_0000 " +
                                                    "Left Join BASICDATATABLE ON ( (BASICDATATABLE.BD_LANG=2) and (BASICDATATABLE.BD_FIELD_NO=9) and (ST_0091_OECD=BASICDATATABLE.BD_CODE_NR)) " +
                                                    "Left Join BAS_0550 on (ST_0004_STUDYID=BAS_0550.BAS_0551_STID) " +
                                                    "Left Join UM_0500_INSTITUTE on (ST_0002_Instituteid=UM_0501_IID) order by ST_0001_MEASUREID desc";
            command.Connection = connection;
            dataadapter.SelectCommand = command;

            if (dt != null)
                dataadapter.Fill(dt);

            return dt;
        }

        /// <summary>
        /// Styles the grid, binds the measurement table and sets headers and widths by column
        /// index. This needs at least five columns and a uebersetzerliste of at least five entries.
        /// Column 2 takes its header from entry 10 of a separately loaded list.
        /// </summary>
        protected void setupGrid()
        {
            dataGridView1.ColumnHeadersDefaultCellStyle.BackColor = Color.Gray;
            dataGridView1.ColumnHeadersDefaultCellStyle.ForeColor = Color.Black;
            dataGridView1.ColumnHeadersDefaultCellStyle.Font = new Font(dataGridView1.Font, FontStyle.Bold);
            
            dataGridView1.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.DisplayedCellsExceptHeaders;
            dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.Single;
            dataGridView1.CellBorderStyle = DataGridViewCellBorderStyle.Single;
            dataGridView1.GridColor = Color.Gray;
            dataGridView1.RowHeadersVisible = false;

            dt = this.getMeasurement(con);
            dataGridView1.DataSource = dt;

            I_Uebersetzer uebersetzer = new TUebersetzer();

            dataGridView1.Columns[0].HeaderText = uebersetzerliste[0].text;
            dataGridView1.Columns[0].Width = 100;
            dataGridView1.Columns[1].HeaderText = uebersetzerliste[1].text ;
            dataGridView1.Columns[1].Width = 300;
            dataGridView1.Columns[2].HeaderText = uebersetzer.getTextfromUebersetzer(10, uebersetzer.ermittel_Liste(1, 0, con));
            dataGridView1.Columns[2].Width = 250;
            dataGridView1.Columns[3].HeaderText = uebersetzerliste[3].text;
            dataGridView1.Columns[3].Width = 90;
            dataGridView1.Columns[4].HeaderText = uebersetzerliste[4].text;
           
            dataGridView1.Columns[4].Width = 250;
            dataGridView1.Columns[4].DefaultCellStyle.Font = new Font(dataGridView1.DefaultCellStyle.Font, FontStyle.Italic);

            dataGridView1.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            // Multi-select lets several series go into one export. The order of SelectedRows
            // decides the first and last IDs in the export folder name.
            dataGridView1.MultiSelect = true;
           
        }



        /// <summary>
        /// Turns file group names into tree texts. For example, "Sample_link" becomes "Sample
        /// link".
        /// </summary>
        protected string entferne_Unterstriche(string text)
        {
            text = text.Replace('_', ' ');

            return text;
        }

        /// <summary>
        /// The match on ACTIVITY ignores case. Any other value, including an empty string, sets
        /// Worker on and Activity off.
        /// </summary>
        protected void setze_sortierkriterium(string sortierkriterium)
        {
            if (sortierkriterium.ToUpper().Equals("ACTIVITY"))
            {
                this.RB_Activity_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.On;
                this.RB_Worker_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.Off;
            }
            else
            {
                this.RB_Worker_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.On;
                this.RB_Activity_sort.ToggleState = Telerik.WinControls.Enumerations.ToggleState.Off;
            }
        }

        /// <summary>
        /// Computes one scale factor per axis: 1 when the screen is larger than the form along that
        /// axis, otherwise screen size divided by form size. It then scales the form and its
        /// children, so the form is only ever shrunk. Example: a 1600x900 form on a 1366x768 screen
        /// gives about 0.854 by 0.853.
        /// </summary>
        protected void Skalieren_allg(int h, int w)
        {
            double aspektx, aspekty, screenheight, screenwidth;
            System.Drawing.SizeF resizeFactor;

            screenwidth = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Width;
            screenheight = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Size.Height;

            // When the screen size equals the form size exactly, no scaling is done. When only one
            // axis matches, that axis gets factor 1.
            if ((screenheight != h) || (screenwidth != w))
            {
                if (screenwidth > w)
                {
                    aspektx = 1;
                }
                else
                {
                    aspektx = screenwidth / w;

                }
                if (screenheight > h)
                {
                    aspekty = 1;
                }
                else
                {
                    aspekty = screenheight / h;

                }
                resizeFactor = new System.Drawing.SizeF((float)aspektx, (float)aspekty);
                this.Scale(resizeFactor);

            }

        }


        /// <summary>
        /// Lets the user pick an exported XML file and opens it with the program the operating
        /// system assigns to it. The chosen name is shown in L_Filename.
        /// </summary>
        private void B_Open_Excel_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog OpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            OpenFileDialog.Title = "Open XML Document";
            OpenFileDialog.Filter = "XML Files (*.xml)|*.xml";
            OpenFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath) + "\\Export\\";
            if (OpenFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {

                System.Diagnostics.Process myProcess = new System.Diagnostics.Process();
                myProcess.StartInfo.FileName = OpenFileDialog.FileName;
                // Mono's shell execute does not fall back to the desktop's opener for a file that is
                // not a program, so on Unix the file is handed to xdg-open, with the backslashes
                // that the start folder was joined with turned into slashes.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                {
                    myProcess.StartInfo.FileName = "xdg-open";
                    myProcess.StartInfo.Arguments = "\"" + OpenFileDialog.FileName.Replace('\\', '/') + "\"";
                }
                this.L_Filename.Text = OpenFileDialog.FileName;
                myProcess.Start();

            }

        }

        /// <summary>
        /// The worker thread of the latest XML generation. It is created only on the results page,
        /// and B_Abort_Click uses it.
        /// </summary>
        protected Thread t;

        /// <summary>
        /// Reachable while the results page spins in its DoEvents loop. Aborting ends the worker,
        /// so the loop there exits and goes on with the xml_typ that was emptied before the run.
        /// The waiting bar is stopped here and stopped again by that loop.
        /// </summary>
        private void B_Abort_Click(object sender, EventArgs e)
        {            
            t.Abort();
            this.p_wait_results.Visible = false;
            radWaitingBar1.StopWaiting();
        }

        /// <summary>
        /// Acts only when the node whose check changed is the node last being selected, so checks
        /// set by code on other nodes are ignored. For a leaf, the first fields of its group are
        /// checked according to the group's Name; for example, a Premises leaf checks fields 0 to
        /// 2. A leading field that is unchecked by itself is therefore set back to checked.
        /// </summary>
        private void tree_select_NodeCheckedChanged(object sender, TreeNodeCheckedEventArgs e)
        {
            if (e.Node == selectnode)
            {
                if (e.Node.Nodes.Count <= 0)
                {
                    RadTreeNode nodebasis = e.Node.Parent;
                    // Groups whose Name is not listed here leave their other fields alone.
                    switch (nodebasis.Name)
                    {
                        case "Measurement":
                            nodebasis.Nodes[0].Checked = true;
                            break;
                        case "Premises":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            break;
                        case "Location":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;                           
                            break;
                        case "Worker":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            break;
                        case "Activity":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            break;
                        case "Second source":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            break;
                        case "RMM":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            nodebasis.Nodes[3].Checked = true;
                             break;
                        case "Local control":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            nodebasis.Nodes[3].Checked = true;                     
                            break;
                        case "Materials":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;                            
                            break;
                        case "Material used rate":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            break;
                        case "Sample information":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            nodebasis.Nodes[3].Checked = true;
                            break;
                        case "Sample link":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            nodebasis.Nodes[3].Checked = true;
                            nodebasis.Nodes[4].Checked = true;
                            break;
                        case "Analytical results":
                            nodebasis.Nodes[0].Checked = true;
                            nodebasis.Nodes[1].Checked = true;
                            nodebasis.Nodes[2].Checked = true;
                            nodebasis.Nodes[3].Checked = true;
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Holds the node about to be selected, set before the selection completes.
        /// tree_select_NodeCheckedChanged compares against it.
        /// </summary>
        private RadTreeNode selectnode;
        private void tree_select_SelectedNodeChanging(object sender, RadTreeViewCancelEventArgs e)
        {
            selectnode = e.Node;            
        }

        /// <summary>
        /// On every page change it first records the selected series. On the tree page it builds or
        /// restores the field tree, reading bralerio.ini only on the first visit. On the results
        /// page it makes sure the sort group has fields, passes the checked fields to the generator
        /// grouped by table, generates the XML on a worker thread, shows it and opens the save
        /// flow.
        /// </summary>
        private void radPageView1_SelectedPageChanged(object sender, EventArgs e)
        {
            RadTreeNode knoten, gruppenknoten, rd;
            int i;
            ArrayList stearr=null;
            CheckedTreeNodeCollection nodes;
            RadTreeNodeCollection nodeCollection,nodeCollection2;
            RadTreeNode datanode, feld;
            string TreeFeld, Tabellen_Beziehung, IdFeld_Name = null, Where_Str = null;
            TFelder knotenfeld,gruppenfeld;

            liste_Messserien = new ArrayList();

            i = 0;
            // The IDs are taken from column 0 of each selected row, in the grid's SelectedRows
            // order.
            int rowcount = dataGridView1.SelectedRows.Count - 1;
            for (i = 0; i <= rowcount; i++)
            {
                liste_Messserien.Add(dataGridView1.SelectedRows[i].Cells[0].Value.ToString());               
            }

            if (radPageView1.SelectedPage == radPageViewPage2)
            {
                // xmlexportfile is null only before the first visit, so the ini is read and the
                // selection restored once per session. Later visits with a stored file keep the
                // tree as the user left it.
                if (this.xmlexportfile == null)
                {
                    IInifile ini = new TIniFile();
                    DirectoryInfo AppDir = new DirectoryInfo(Application.StartupPath);
                    pathApplication = AppDir.FullName;
                    ini.IniParser(AppDir.FullName + "\\bralerio.ini");
                    // An empty or missing key reaches setze_sortierkriterium and switches to
                    // Worker.
                    this.sortierkriterium = ini.getKey("Sortierkriterium");
                    this.setze_sortierkriterium(this.sortierkriterium);
                    this.xmlexportfile = ini.getKey("XMLExportFile");                            
                    if (this.xmlexportfile != "")
                    {
                        this.p_Wait.Visible = true;
                        this.p_Wait.Refresh();
                        FileInfo fi = new FileInfo(Application.StartupPath + "\\Selection\\"+this.xmlexportfile);

                        if (fi.Exists)
                        {
                            try
                            {
                                RadTreeView rdTree = new RadTreeView();
                                rdTree = generateFile.populateTreeview(rdTree, Application.StartupPath + "\\Selection\\" + this.xmlexportfile);

                                tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                                tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, false);

                                nodeCollection2 = rdTree.Nodes[0].Nodes;
                                // Unlike the open button's loop, groups start at 0 here and the
                                // sort mode comes from the ini instead of the file.
                                for (int gruppe = 0; gruppe < nodeCollection2.Count; gruppe++)
                                {
                                    nodeCollection = nodeCollection2[gruppe].Nodes;
                                    for (int eintrag = 1; eintrag < nodeCollection.Count; eintrag++)
                                    {

                                        TreeFeld = nodeCollection[eintrag].Nodes[1].Text;
                                        feld = tree_select.Find(this.entferne_Unterstriche(nodeCollection2[gruppe].Text));
                                        datanode = tree_select.GetNodeByName(TreeFeld, feld);

                                        if (datanode != null)
                                        {
                                            datanode.Checked = true;
                                            TreeFeld = nodeCollection[eintrag].Nodes[0].Nodes[0].Text;
                                            if (TreeFeld.Equals("Enabled"))
                                                datanode.Enabled = true;
                                            else
                                                datanode.Enabled = false;
                                        }

                                    }

                                }
                                this.p_Wait.Visible = false;
                            }
                            catch (Exception)
                            {
                                tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                                tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                                this.p_Wait.Visible = false;
                            }

                        }
                        else
                        {
                            tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                            tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                            this.p_Wait.Visible = false;
                        }
                    }
                    else
                    {
                        this.p_Wait.Visible = true;
                        this.p_Wait.Refresh();
                        tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                        tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                        this.p_Wait.Visible = false;
                    }

                }
                else
                {
                    // With no stored file, every later visit rebuilds the default tree, so checks
                    // made on an earlier visit are replaced.
                    if (xmlexportfile == "")
                    {
                        this.p_Wait.Visible = true;
                        this.p_Wait.Refresh();
                        tree_select.DataSource = generateFile.fuelle_Baum_Select(this.sortierkriterium);
                        tree_select = generateFile.setzeIDFelder(tree_select.Nodes, tree_select, true);
                        this.p_Wait.Visible = false;
                    }
                }
            }
            if (radPageView1.SelectedPage == radPageViewPage3)
            {
                try
                {
                    // If nothing in the sort group is checked, the group is marked indeterminate
                    // and its first two fields are checked, so the export has fields of the group
                    // it is sorted by. The Equals here is case-sensitive.
                    if (sortierkriterium.Equals("ACTIVITY"))
                    {
                        // The group is found by its text. A missing group makes the next line
                        // throw, which is reported by the catch below.
                        rd = tree_select.Find("Activity");
                        if (rd.CheckState == ToggleState.Off)
                        {
                            rd.CheckState = ToggleState.Indeterminate;
                            rd.Nodes[0].CheckState = ToggleState.On;
                            rd.Nodes[1].CheckState = ToggleState.On;
                        }
                    }
                    else
                    {
                        rd = tree_select.Find("Worker");
                        if (rd.CheckState == ToggleState.Off)
                        {
                            rd.CheckState = ToggleState.Indeterminate;
                            rd.Nodes[0].CheckState = ToggleState.On;
                            rd.Nodes[1].CheckState = ToggleState.On;
                        }
                    }
                    this.p_wait_results.Visible = true;
                    this.p_wait_results.Refresh();
                    this.radWaitingBar1.StartWaiting();
                    // Called before any setTabelle of this run, and again each time the results
                    // page opens.
                    generateFile.leereTabellen();
                    nodes = tree_select.CheckedNodes;
                    Tabellen_Beziehung = "";                   
                    int counternodes = nodes.Count-1;
                    // Checked nodes are grouped into batches that go to setTabelle once per table,
                    // so nodes of one table must come one after another. Example: leaves a1 and a2
                    // of a group with table X, then group H, then leaf b1 of H with table Y. a1
                    // opens batch X, a2 joins it, H flushes X, b1 opens batch Y, and the final
                    // flush after the loop sends Y.
                    for (i = 0; i <= counternodes; i++)
                    {
                        knoten = nodes[i];
                        gruppenknoten = knoten.Parent;
                        // Top-level nodes have no parent and are skipped; only groups and fields
                        // take part.
                        if (gruppenknoten != null)
                        {
                            
                            // The cast needs every checked node and its parent to carry a TFelder
                            // value. Any other value throws and is reported by the catch.
                            knotenfeld = (TFelder)knoten.Value;
                            
                            gruppenfeld = (TFelder)gruppenknoten.Value;
                            if (gruppenfeld.tabelle.Equals(Tabellen_Beziehung))
                            {
                                if (knoten.GetNodeCount(false) <= 0)
                                {
                                    stearr.Add(knotenfeld);
                                }
                            }
                            else
                            {
                                if (Tabellen_Beziehung != "")
                                    generateFile.setTabelle(Tabellen_Beziehung, stearr, IdFeld_Name, Where_Str);
                                // A group node whose table differs flushes the previous batch
                                // and closes it, so its fields do not flush it again; only a leaf
                                // opens a new one.
                                if (knoten.GetNodeCount(false) <= 0)
                                {
                                    knotenfeld = (TFelder)knoten.Value;
                                    Tabellen_Beziehung = knotenfeld.tabelle;
                                    Where_Str = knotenfeld.wherestr;
                                    IdFeld_Name = knotenfeld.idfeld_name;
                                    stearr = new ArrayList();
                                    stearr.Add(knotenfeld);
                                }
                                else
                                    Tabellen_Beziehung = "";
                            }
                        }
                    }

                    // Sends the last open batch, which the loop never flushes itself.
                    if (nodes.Count > 0)
                    {
                        if (Tabellen_Beziehung != "")
                        {

                            generateFile.setTabelle(Tabellen_Beziehung, stearr, IdFeld_Name, Where_Str);
                        }
                    }

                    

                    // The XML is generated on a worker thread. The UI thread pumps messages until
                    // it finishes, so the waiting bar keeps moving and Abort stays clickable. The
                    // result is emptied first, so an aborted run shows and saves nothing.
                    this.xml_typ = new TXML();
                    this.t = new System.Threading.Thread(new System.Threading.ThreadStart(this.threadproc));
                    t.Start();

                    // The loop spins on the UI thread until the worker ends. Other UI events,
                    // including Abort or another page change, run re-entrantly inside this handler
                    // while it waits.
                    while (t.IsAlive)
                    {
                        Application.DoEvents();
                    }
                    this.radWaitingBar1.StopWaiting();
                    this.L_Filename.Text = "";
                    // C# string concatenation treats a null part as empty, so an empty result
                    // shows nothing here.
                    this.richTextBox1.Text = this.xml_typ.schema + this.xml_typ.xml;                    
                    // Opens the save flow only when the generator produced an xml part. An aborted
                    // run leaves it null.
                    if (this.xml_typ.xml != null) this.B_Save_Click(this, null);
                }
                catch (Exception ex)
                {
                    // Any failure, from node lookup to generation, is shown as its message. The
                    // results panel is hidden afterwards in both cases.
                    System.Windows.Forms.MessageBox.Show(ex.Message);
                }
                this.p_wait_results.Visible = false;
            }
        }

        private void RB_Activity_sort_ToggleStateChanged(object sender, StateChangedEventArgs args)
        {

        }

        /// <summary>
        /// Runs on the worker thread started from the results page. It replaces xml_typ with the
        /// generator's result for the current sort mode and series list, and the UI thread reads
        /// xml_typ only after IsAlive turns false.
        /// </summary>
        protected void threadproc()
        {
            if (this.RB_Activity_sort.ToggleState == Telerik.WinControls.Enumerations.ToggleState.On)
                          this.xml_typ = generateFile.generiereXML(this.sortierkriterium, this.liste_Messserien);
            else
                          this.xml_typ = generateFile.generiereXML(this.sortierkriterium, this.liste_Messserien);
        }
    }
}
