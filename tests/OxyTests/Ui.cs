using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using WinOxy;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace OxyTests
{
    /// <summary>
    /// Runs the program's windows in the test: pumps messages, answers modal dialogs and message
    /// boxes, and sets the registry as the installer would.
    /// </summary>
    static class Ui
    {
        private static readonly List<KeyValuePair<Type, Action<Form>>> answers = new List<KeyValuePair<Type, Action<Form>>>();
        private static bool answering;

        /// <summary>Texts of the message boxes shown since the last Install.</summary>
        internal static readonly List<string> Messages = new List<string>();

        /// <summary>Message boxes are answered with this button text ("Yes", "No", "OK").</summary>
        internal static string MessageAnswer = "Yes";

        internal static string RepoPath(string relative)
        {
            for (DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); d != null; d = d.Parent)
            {
                if (Directory.Exists(Path.Combine(d.FullName, "stubs")))
                {
                    return Path.Combine(d.FullName, relative);
                }
            }
            throw new DirectoryNotFoundException(relative);
        }

        /// <summary>
        /// The installer's part: the options key (with the port) and, when given, the database path.
        /// </summary>
        internal static void Install(string port, string database = null)
        {
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Ralvidor", false);
            RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\Ralvidor\WinOxy\1.0");
            key.SetValue("CurrentPort", port);
            key.Close();
            if (database != null)
            {
                key = Registry.CurrentUser.CreateSubKey(@"Software\Ralvidor\Path");
                key.SetValue("DataBase", database);
                key.Close();
            }
            Config.Status = Config.RecordStatus.Suppression;
            Config.IsFindingDevices = false;
            Messages.Clear();
            answers.Clear();
            MessageAnswer = "Yes";
            if (!answering)
            {
                // Modal loops raise Idle when their queue is empty: dialogs are answered there.
                Application.Idle += delegate { answer(); };
                answering = true;
            }
        }

        /// <summary>
        /// A window manager frames the windows, as on a desktop.
        /// </summary>
        internal static Process WindowManager()
        {
            ProcessStartInfo psi = new ProcessStartInfo("openbox");
            psi.UseShellExecute = false;
            Process wm = Process.Start(psi);
            Pump(() => false, 300);
            return wm;
        }

        internal static OxyMainFrm Start(int runStatus = -10, string fileName = "")
        {
            OxyMainFrm frm = new OxyMainFrm(runStatus, fileName);
            frm.Show();
            Pump(() => false, 300);
            return frm;
        }

        internal static void Close(OxyMainFrm frm)
        {
            if (frm.io != null)
            {
                frm.io.Stop();
                frm.io = null;
            }
            MessageAnswer = "Yes";
            OnDialog<ExitDlg>(d => d.DialogResult = DialogResult.OK);
            frm.Close();
            frm.paramPanel.Stop();
            frm.paramPanel.Dispose();
            frm.Dispose();
            Pump(() => false, 100);
        }

        /// <summary>
        /// The next modal dialog of type T gets this action when it shows.
        /// </summary>
        internal static void OnDialog<T>(Action<T> act) where T : Form
        {
            answers.Add(new KeyValuePair<Type, Action<Form>>(typeof(T), f => act((T)f)));
        }

        /// <summary>
        /// A private field of the form, e.g. a menu item or a dialog.
        /// </summary>
        internal static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        /// <summary>
        /// Clicks a menu item or toolbar button of the form, as the user would.
        /// </summary>
        internal static void Click(object owner, string item)
        {
            Idle();
            Field<ToolStripItem>(owner, item).PerformClick();
        }

        /// <summary>
        /// The application goes idle, as between two user actions (DoEvents does not raise Idle).
        /// </summary>
        internal static void Idle()
        {
            typeof(Application).GetMethod("RaiseIdle", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, new object[] { EventArgs.Empty });
        }

        internal static void ClickButton(Control owner, string text)
        {
            owner.Controls.OfType<Button>().First(b => b.Text == text).PerformClick();
        }

        internal static bool Pump(Func<bool> until, int ms = 10000)
        {
            Stopwatch sw = Stopwatch.StartNew();
            while (sw.ElapsedMilliseconds < ms)
            {
                Application.DoEvents();
                answer();
                if (until())
                {
                    return true;
                }
                Thread.Sleep(10);
            }
            return until();
        }

        private static void answer()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Visible || !form.Modal)
                {
                    continue;
                }
                if (form.GetType().Name == "MessageBoxForm")
                {
                    string text = form.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                        .Where(f => f.FieldType == typeof(string)).Select(f => (string)f.GetValue(form))
                        .FirstOrDefault(s => s != null && s != form.Text) ?? form.Text;
                    Messages.Add(text);
                    Button button = form.Controls.OfType<Button>().FirstOrDefault(b => b.Text == MessageAnswer)
                        ?? form.Controls.OfType<Button>().First();
                    button.PerformClick();
                    continue;
                }
                int i = answers.FindIndex(a => a.Key == form.GetType());
                if (i >= 0)
                {
                    Action<Form> act = answers[i].Value;
                    answers.RemoveAt(i);
                    act(form);
                }
            }
        }
    }

    /// <summary>
    /// The oximeter stand-in (stubs/build/oxydevice) on a pseudo-terminal linked as a serial port.
    /// </summary>
    sealed class Device : IDisposable
    {
        internal readonly string Port;
        private readonly Process process;
        private readonly List<string> log = new List<string>();

        internal Device(string port = "/dev/ttyUSB7", int interval = 1)
        {
            Port = port;
            ProcessStartInfo psi = new ProcessStartInfo(Ui.RepoPath("stubs/build/oxydevice"), port + " " + interval);
            psi.UseShellExecute = false;
            psi.RedirectStandardInput = true;
            psi.RedirectStandardOutput = true;
            process = Process.Start(psi);
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (log) log.Add(e.Data); };
            process.BeginOutputReadLine();
            Ui.Pump(() => Has("device "), 5000);
        }

        internal void Tell(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        internal bool Has(string text)
        {
            lock (log)
            {
                return log.Any(l => l.StartsWith(text));
            }
        }

        internal string[] Log
        {
            get { lock (log) return log.ToArray(); }
        }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                process.Kill();
            }
            process.WaitForExit();
            File.Delete(Port);
        }
    }
}
