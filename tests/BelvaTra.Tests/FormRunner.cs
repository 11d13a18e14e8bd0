using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Telerik.WinControls.UI;

namespace BelvaTra.Tests
{
    /// <summary>
    /// Runs MainForm in a child process started as "BelvaTra.Tests.exe 1 tester Class.Method", so that
    /// MainForm_Load reads the program's own arguments (language, user); the scenario method gets the
    /// loaded form and returns what the test checks.
    /// </summary>
    public static class FormRunner
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string[] name = args[2].Split('.');
            MethodInfo scenario = typeof(FormRunner).Assembly.GetType("BelvaTra.Tests." + name[0])
                .GetMethod(name[1], BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            MainForm form = new MainForm();
            form.Show();
            Application.DoEvents();
            Console.WriteLine(scenario.Invoke(null, new object[] { form }));
            form.Close();
            return 0;
        }

        public static string Run(string scenario, string variable = null, string value = null)
        {
            string exe = new Uri(typeof(FormRunner).Assembly.CodeBase).LocalPath;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" 1 tester " + scenario);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.WorkingDirectory = Path.GetDirectoryName(exe);
            if (variable != null) start.EnvironmentVariables[variable] = value;
            using (Process child = Process.Start(start))
            {
                var output = child.StandardOutput.ReadToEndAsync();
                var error = child.StandardError.ReadToEndAsync();
                if (!child.WaitForExit(120000))
                {
                    child.Kill();
                    throw new TimeoutException("scenario " + scenario + " did not end");
                }
                if (child.ExitCode != 0) throw new Exception("scenario " + scenario + " failed: " + error.Result + output.Result);
                return output.Result;
            }
        }

        /// <summary>
        /// Answers the dialogs that the next step of the scenario opens, one after the other: a file
        /// dialog with its file name, or as it stands (null), a message box by its button.
        /// </summary>
        public static void Answer(params string[] fileNames)
        {
            int forms = Application.OpenForms.Count, next = 0;
            Form answered = null;
            Timer timer = new Timer();
            timer.Interval = 500;
            timer.Tick += delegate
            {
                Form dialog = Application.OpenForms[Application.OpenForms.Count - 1];
                if (Application.OpenForms.Count <= forms || dialog == answered) return;
                foreach (Control box in All(dialog))
                    if (box is ComboBox && ((ComboBox)box).DropDownStyle == ComboBoxStyle.DropDown && fileNames[next] != null) box.Text = fileNames[next];
                answered = dialog;
                if (++next == fileNames.Length) timer.Stop();
                ((Button)dialog.AcceptButton).PerformClick();
            };
            timer.Start();
        }

        static System.Collections.Generic.IEnumerable<Control> All(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control below in All(child)) yield return below;
            }
        }

        /// <summary>Each node as "text|state|enabled", indented by depth.</summary>
        public static string Dump(RadTreeNodeCollection nodes, string indent = "\n")
        {
            string text = "";
            foreach (RadTreeNode node in nodes)
                text += indent + node.Text + "|" + node.CheckState + "|" + node.Enabled + Dump(node.Nodes, indent + "  ");
            return text;
        }

        /// <summary>Raises a control's Click event, also where its page is not the one shown.</summary>
        public static void Click(Control control)
        {
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
