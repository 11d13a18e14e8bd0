using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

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

        public static string Run(string scenario)
        {
            string exe = new Uri(typeof(FormRunner).Assembly.CodeBase).LocalPath;
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + exe + "\" 1 tester " + scenario);
            start.UseShellExecute = false;
            start.RedirectStandardOutput = true;
            start.RedirectStandardError = true;
            start.WorkingDirectory = Path.GetDirectoryName(exe);
            using (Process child = Process.Start(start))
            {
                string output = child.StandardOutput.ReadToEnd();
                string error = child.StandardError.ReadToEnd();
                child.WaitForExit();
                if (child.ExitCode != 0) throw new Exception("scenario " + scenario + " failed: " + error + output);
                return output;
            }
        }

        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
        }
    }
}
