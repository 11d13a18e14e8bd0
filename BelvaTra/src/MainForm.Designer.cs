namespace BelvaTra
{
    internal partial class MainForm
    {
        private void InitializeComponent()
        {
            this.radPageView1 = new Telerik.WinControls.UI.RadPageView();
            this.radPageViewPage1 = new Telerik.WinControls.UI.RadPageViewPage();
            this.radPageViewPage2 = new Telerik.WinControls.UI.RadPageViewPage();
            this.radPageViewPage3 = new Telerik.WinControls.UI.RadPageViewPage();
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.tree_select = new Telerik.WinControls.UI.RadTreeView();
            this.label4 = new System.Windows.Forms.Label();
            this.RB_Activity_sort = new Telerik.WinControls.UI.RadRadioButton();
            this.RB_Worker_sort = new Telerik.WinControls.UI.RadRadioButton();
            this.B_Save_Checks = new System.Windows.Forms.Button();
            this.B_Open_Selection = new System.Windows.Forms.Button();
            this.B_Selection_Default = new System.Windows.Forms.Button();
            this.p_Wait = new System.Windows.Forms.Panel();
            this.label2 = new System.Windows.Forms.Label();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.B_Save = new System.Windows.Forms.Button();
            this.B_Open_Excel = new System.Windows.Forms.Button();
            this.L_Filename = new System.Windows.Forms.Label();
            this.p_wait_results = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.radWaitingBar1 = new Telerik.WinControls.UI.RadWaitingBar();
            this.B_Abort = new System.Windows.Forms.Button();
            this.radPageView1.SuspendLayout();
            this.radPageViewPage1.SuspendLayout();
            this.radPageViewPage2.SuspendLayout();
            this.radPageViewPage3.SuspendLayout();
            this.p_Wait.SuspendLayout();
            this.p_wait_results.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            //
            // radPageView1
            //
            this.radPageView1.Controls.Add(this.radPageViewPage1);
            this.radPageView1.Controls.Add(this.radPageViewPage2);
            this.radPageView1.Controls.Add(this.radPageViewPage3);
            this.radPageView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.radPageView1.Name = "radPageView1";
            this.radPageView1.Size = new System.Drawing.Size(980, 680);
            this.radPageView1.SelectedPageChanged += new System.EventHandler(this.radPageView1_SelectedPageChanged);
            //
            // radPageViewPage1: measurement selection
            //
            this.radPageViewPage1.Controls.Add(this.dataGridView1);
            this.radPageViewPage1.Controls.Add(this.label1);
            this.radPageViewPage1.Name = "radPageViewPage1";
            this.radPageViewPage1.Size = new System.Drawing.Size(972, 654);
            this.radPageViewPage1.Text = "Measurement selection";
            this.label1.Dock = System.Windows.Forms.DockStyle.Top;
            this.label1.Name = "label1";
            this.label1.Tag = "12006";
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dataGridView1.Name = "dataGridView1";
            //
            // radPageViewPage2: results selection
            //
            this.radPageViewPage2.Controls.Add(this.p_Wait);
            this.radPageViewPage2.Controls.Add(this.tree_select);
            this.radPageViewPage2.Controls.Add(this.label4);
            this.radPageViewPage2.Controls.Add(this.RB_Activity_sort);
            this.radPageViewPage2.Controls.Add(this.RB_Worker_sort);
            this.radPageViewPage2.Controls.Add(this.B_Save_Checks);
            this.radPageViewPage2.Controls.Add(this.B_Open_Selection);
            this.radPageViewPage2.Controls.Add(this.B_Selection_Default);
            this.radPageViewPage2.Name = "radPageViewPage2";
            this.radPageViewPage2.Size = new System.Drawing.Size(972, 654);
            this.radPageViewPage2.Text = "Results selection";
            this.tree_select.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tree_select.Location = new System.Drawing.Point(8, 8);
            this.tree_select.Name = "tree_select";
            this.tree_select.Size = new System.Drawing.Size(700, 600);
            this.tree_select.SelectedNodeChanging += new System.EventHandler<Telerik.WinControls.UI.RadTreeViewCancelEventArgs>(this.tree_select_SelectedNodeChanging);
            this.tree_select.NodeCheckedChanged += new System.EventHandler<Telerik.WinControls.UI.TreeNodeCheckedEventArgs>(this.tree_select_NodeCheckedChanged);
            this.label4.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.label4.Location = new System.Drawing.Point(720, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(240, 20);
            this.label4.Tag = "12007";
            this.RB_Activity_sort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.RB_Activity_sort.Location = new System.Drawing.Point(720, 32);
            this.RB_Activity_sort.Name = "RB_Activity_sort";
            this.RB_Activity_sort.Size = new System.Drawing.Size(240, 24);
            this.RB_Activity_sort.Text = "Activity";
            this.RB_Activity_sort.Click += new System.EventHandler(this.RB_Activity_sort_Click);
            this.RB_Activity_sort.ToggleStateChanged += new System.EventHandler<Telerik.WinControls.Primitives.StateChangedEventArgs>(this.RB_Activity_sort_ToggleStateChanged);
            this.RB_Worker_sort.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.RB_Worker_sort.Location = new System.Drawing.Point(720, 60);
            this.RB_Worker_sort.Name = "RB_Worker_sort";
            this.RB_Worker_sort.Size = new System.Drawing.Size(240, 24);
            this.RB_Worker_sort.Text = "Worker";
            this.RB_Worker_sort.Click += new System.EventHandler(this.RB_Worker_sort_Click);
            this.B_Save_Checks.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.B_Save_Checks.Location = new System.Drawing.Point(720, 100);
            this.B_Save_Checks.Name = "B_Save_Checks";
            this.B_Save_Checks.Size = new System.Drawing.Size(240, 30);
            this.B_Save_Checks.Tag = "80201";
            this.B_Save_Checks.Click += new System.EventHandler(this.B_Save_Checks_Click);
            this.B_Open_Selection.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.B_Open_Selection.Location = new System.Drawing.Point(720, 136);
            this.B_Open_Selection.Name = "B_Open_Selection";
            this.B_Open_Selection.Size = new System.Drawing.Size(240, 30);
            this.B_Open_Selection.Tag = "80202";
            this.B_Open_Selection.Click += new System.EventHandler(this.B_Open_Selection_Click);
            this.B_Selection_Default.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.B_Selection_Default.Location = new System.Drawing.Point(720, 172);
            this.B_Selection_Default.Name = "B_Selection_Default";
            this.B_Selection_Default.Size = new System.Drawing.Size(240, 30);
            this.B_Selection_Default.Tag = "80203";
            this.B_Selection_Default.Click += new System.EventHandler(this.B_Selection_Default_Click);
            this.p_Wait.Controls.Add(this.label2);
            this.p_Wait.Location = new System.Drawing.Point(200, 200);
            this.p_Wait.Name = "p_Wait";
            this.p_Wait.Size = new System.Drawing.Size(300, 60);
            this.p_Wait.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.p_Wait.Visible = false;
            this.label2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.label2.Name = "label2";
            this.label2.Tag = "12008";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            //
            // radPageViewPage3: results
            //
            this.radPageViewPage3.Controls.Add(this.p_wait_results);
            this.radPageViewPage3.Controls.Add(this.richTextBox1);
            this.radPageViewPage3.Controls.Add(this.B_Save);
            this.radPageViewPage3.Controls.Add(this.B_Open_Excel);
            this.radPageViewPage3.Controls.Add(this.L_Filename);
            this.radPageViewPage3.Name = "radPageViewPage3";
            this.radPageViewPage3.Size = new System.Drawing.Size(972, 654);
            this.radPageViewPage3.Text = "Results";
            this.richTextBox1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.richTextBox1.Location = new System.Drawing.Point(8, 8);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.Size = new System.Drawing.Size(700, 560);
            this.B_Save.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.B_Save.Location = new System.Drawing.Point(720, 8);
            this.B_Save.Name = "B_Save";
            this.B_Save.Size = new System.Drawing.Size(240, 30);
            this.B_Save.Tag = "80204";
            this.B_Save.Click += new System.EventHandler(this.B_Save_Click);
            this.B_Open_Excel.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.B_Open_Excel.Location = new System.Drawing.Point(720, 44);
            this.B_Open_Excel.Name = "B_Open_Excel";
            this.B_Open_Excel.Size = new System.Drawing.Size(240, 30);
            this.B_Open_Excel.Tag = "80205";
            this.B_Open_Excel.Click += new System.EventHandler(this.B_Open_Excel_Click);
            this.L_Filename.Anchor = System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.L_Filename.Location = new System.Drawing.Point(8, 576);
            this.L_Filename.Name = "L_Filename";
            this.L_Filename.Size = new System.Drawing.Size(700, 24);
            this.p_wait_results.Controls.Add(this.B_Abort);
            this.p_wait_results.Controls.Add(this.radWaitingBar1);
            this.p_wait_results.Controls.Add(this.label3);
            this.p_wait_results.Location = new System.Drawing.Point(200, 200);
            this.p_wait_results.Name = "p_wait_results";
            this.p_wait_results.Size = new System.Drawing.Size(300, 120);
            this.p_wait_results.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.p_wait_results.Visible = false;
            this.label3.Location = new System.Drawing.Point(8, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(280, 24);
            this.label3.Tag = "12009";
            this.radWaitingBar1.Location = new System.Drawing.Point(8, 40);
            this.radWaitingBar1.Name = "radWaitingBar1";
            this.radWaitingBar1.Size = new System.Drawing.Size(280, 24);
            this.B_Abort.Location = new System.Drawing.Point(8, 76);
            this.B_Abort.Name = "B_Abort";
            this.B_Abort.Size = new System.Drawing.Size(280, 30);
            this.B_Abort.Tag = "80206";
            this.B_Abort.Click += new System.EventHandler(this.B_Abort_Click);
            //
            // MainForm
            //
            this.ClientSize = new System.Drawing.Size(980, 680);
            this.Controls.Add(this.radPageView1);
            this.Name = "MainForm";
            this.Text = "BelvaTra";
            this.Load += new System.EventHandler(this.MainForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.p_wait_results.ResumeLayout(false);
            this.p_Wait.ResumeLayout(false);
            this.radPageViewPage3.ResumeLayout(false);
            this.radPageViewPage2.ResumeLayout(false);
            this.radPageViewPage1.ResumeLayout(false);
            this.radPageView1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
