/*
 * Tests of the main window's lifetime: exit, saved size, keyboard start of monitoring and
 * recording, clipboard copy, single-instance handoff, conclusions and the database button. Some
 * tests run the program as separate mono processes and control them with xdotool, xclip and a
 * window manager started by Ui.WindowManager. Device tests talk to the oxydevice program through a
 * pseudo-terminal used as the serial port. Each test begins with Ui.Install, which resets the
 * registry, Config and any queued dialog answers. Windows are shut either with Ui.Close or through
 * the exit dialog, which is answered in advance with Ui.OnDialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class WindowTests
    {
        [Fact]
        public void ExitAsksWhenAStudyIsOpenAndCloses()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start(2, StartTests.MakeStudy("Ivanov"));
            bool about = false;
            // Setting DialogResult ends the modal About loop without clicking a button.
            Ui.OnDialog<AboutDlg>(d => { about = true; d.DialogResult = DialogResult.OK; });
            Ui.Click(frm, "aboutMenuItem");
            Assert.True(about);

            string question = null;
            Ui.OnDialog<ExitDlg>(d => { question = Ui.Field<Label>(d, "labelText").Text; Ui.ClickButton(d, "ОК"); });
            Ui.Click(frm, "exitMenuItem");
            // Exit disposes the form, so the test polls until that happens instead of calling
            // Ui.Close.
            Assert.True(Ui.Pump(() => frm.IsDisposed, 5000));
            Assert.Equal("Закончить работу с программой?", question);
            // paramPanel is disposed here because Ui.Close, which normally does it, is skipped on
            // this path.
            frm.paramPanel.Dispose();

            // Exit while recording stops the device and keeps the fragment being recorded.
            using (Device device = new Device())
            {
                // The port is the device's pseudo-terminal, so monitoring reads real frames.
                Ui.Install(device.Port);
                frm = Ui.Start();
                frm.ItemCommandMonitor(null);
                frm.ItemCommandRecord(null);
                Document recorded = frm.GetCurrentDocument();
                // Waiting for at least 100 samples makes sure the fragment being recorded has data
                // when the exit starts.
                Assert.True(Ui.Pump(() => recorded.Header.SampleNmb >= 100, 5000));
                Ui.OnDialog<ExitDlg>(d => Ui.ClickButton(d, "ОК"));
                Ui.Click(frm, "exitMenuItem");
                Assert.True(Ui.Pump(() => frm.IsDisposed, 5000));
                // A null io shows that exit stopped the device.
                Assert.Null(frm.io);
                // The file is reopened as a fresh Document, with the same first argument as Start,
                // so the check reads what was written to disk.
                Document saved = new Document(2, recorded.DocPath);
                saved.OpenDocument();
                Assert.Single(saved.Fragments);
                saved.CloseDocument(false);
                frm.paramPanel.Stop();
                frm.paramPanel.Dispose();
            }
        }

        /// <summary>
        /// Starts a program without the shell. Only when readOutput is set is stdout redirected so
        /// the caller can read it.
        /// </summary>
        private static System.Diagnostics.Process run(string program, string arguments, bool readOutput = false)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo(program, arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = readOutput;
            return System.Diagnostics.Process.Start(psi);
        }

        private static string xdotool(string arguments)
        {
            // The whole output is read before WaitForExit, so a full pipe cannot block the child
            // process.
            System.Diagnostics.Process p = run("xdotool", arguments, true);
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output;
        }

        [Fact]
        public void TheNextStartTakesBackTheWindowsSizeAndMaximizedItKeepsItsToolbars()
        {
            System.Diagnostics.Process wm = Ui.WindowManager();
            try
            {
                Ui.Install("USB");
                // Removing the per-user settings folder means the first start has no saved size to
                // restore.
                string settings = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "WinOxy");
                if (Directory.Exists(settings))
                {
                    Directory.Delete(settings, true);
                }
                System.Diagnostics.Process first = run("mono", "\"" + typeof(OxyMainFrm).Assembly.Location + "\"");
                // --sync blocks until a window with exactly that title exists.
                xdotool("search --sync --name ^WinOxy$");
                Ui.Pump(() => false, 2000);
                xdotool("search --name ^WinOxy$ windowsize --sync 1000 700");
                Ui.Pump(() => false, 500);
                IntPtr window = IntPtr.Zero;
                // EnumWindows stops as soon as the callback returns false, which happens once the
                // window titled "WinOxy" is found.
                Win32.EnumWindows((h, l) =>
                {
                    StringBuilder title = new StringBuilder(255);
                    Win32.GetWindowText(h, title, title.Capacity);
                    window = title.ToString() == "WinOxy" ? h : window;
                    return window == IntPtr.Zero;
                }, 0);
                // As File > Exit does.
                Win32.PostMessage(window, Win32.WM_CLOSE, 0, 0);
                // The WM_CLOSE message above takes the same exit path as the menu. The process
                // must end within ten seconds so that it saves the size.
                Assert.True(first.WaitForExit(10000));

                System.Diagnostics.Process second = run("mono", "\"" + typeof(OxyMainFrm).Assembly.Location + "\"");
                xdotool("search --sync --name ^WinOxy$");
                // The window may show before it takes its saved size.
                string geometry = "";
                // geometry keeps the last output read, so the assertion below reports what the
                // window actually had.
                Ui.Pump(() => (geometry = xdotool("search --name ^WinOxy$ getwindowgeometry")).Contains("Geometry: 1000x700"), 5000);
                second.Kill();
                Assert.Contains("Geometry: 1000x700", geometry);

                // Maximized, the window keeps its toolbars in view.
                OxyMainFrm frm = Ui.Start();
                frm.WindowState = FormWindowState.Maximized;
                Ui.Pump(() => false, 1000);
                ToolStrip toolBar = Ui.Field<ToolStrip>(frm, "toolBarInput");
                // A bottom between 1 and the parent's height means the toolbar was laid out inside
                // the maximized window.
                Assert.InRange(toolBar.Bottom, 1, toolBar.Parent.Height);
                Ui.Close(frm);
            }
            finally
            {
                wm.Kill();
            }
        }

        [Fact]
        public void SpaceAndEnterTypedWhileThePanelComesUpRunMonitorAndRecord()
        {
            System.Diagnostics.Process wm = Ui.WindowManager();
            try
            {
                using (Device device = new Device())
                {
                    Ui.Install(device.Port);
                    OxyMainFrm frm = Ui.Start();
                    // xdotool types into whichever window has the focus, so the test waits until
                    // this form holds it.
                    Assert.True(Ui.Pump(() => frm.ContainsFocus, 3000));
                    xdotool("key space");
                    // Space must start monitoring and also bring up the parameter panel.
                    Assert.True(Ui.Pump(() => Config.Status == Config.RecordStatus.Monitor && frm.paramPanel.Visible, 5000));
                    // The pause lets the panel finish coming up before Return is typed.
                    Ui.Pump(() => false, 500);
                    xdotool("key Return");
                    Assert.True(Ui.Pump(() => Config.Status == Config.RecordStatus.Record, 5000));
                    Ui.Close(frm);
                }
            }
            finally
            {
                wm.Kill();
            }
        }

        private static string clipboardTargets()
        {
            // The clipboard's target list is read from the X clipboard.
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("xclip", "-selection clipboard -t TARGETS -o");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            // The read runs asynchronously while Pump keeps the message loop going. If this
            // process holds the clipboard, it can then serve xclip's request instead of
            // deadlocking.
            System.Threading.Tasks.Task<string> read = System.Diagnostics.Process.Start(psi).StandardOutput.ReadToEndAsync();
            Ui.Pump(() => read.IsCompleted, 5000);
            return read.Result;
        }

        [Fact]
        public void CopyPutsAPictureOfTheViewOnTheClipboard()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start(2, StartTests.MakeStudy("Ivanov"));
            WinOxy.View view = frm.GetActiveView();
            // This is the same picture that Copy is expected to place on the clipboard, taken from
            // the view's window.
            Bitmap picture = (Bitmap)Win32.GetImageFromHwnd(view.Handle, true);
            Assert.Equal(view.Size, picture.Size);
            // The infrared trace is drawn in its colour on the white plot.
            int[] colours = Enumerable.Range(0, picture.Width * picture.Height)
                .Select(i => picture.GetPixel(i % picture.Width, i / picture.Width).ToArgb()).Distinct().ToArray();
            Assert.Contains(Config.IKVarCnannelColor, colours);
            Assert.Contains(Color.White.ToArgb(), colours);
            // Checking before the copy proves that PIXMAP appears only because of the Copy
            // command.
            Assert.DoesNotContain("PIXMAP", clipboardTargets());
            Ui.Click(frm, "copyMenuItem");
            Assert.Contains("PIXMAP", clipboardTargets());
            Ui.Close(frm);
        }

        [Fact]
        public void ASecondStartHandsItsStudyToTheRunningWindow()
        {
            System.Diagnostics.Process wm = Ui.WindowManager();
            try
            {
                Ui.Install("USB");
                OxyMainFrm frm = Ui.Start();
                string study = StartTests.MakeStudy("Ivanov");
                // The second process gets the study path and is expected to pass it to the running
                // window and then exit.
                System.Diagnostics.Process second = run("mono", "\"" + typeof(OxyMainFrm).Assembly.Location + "\" \"" + study + "\"");
                // The wait is long because the second mono process has to start up before the
                // handoff.
                Assert.True(Ui.Pump(() => frm.GetActiveView() is OpenView, 15000));
                Assert.True(second.WaitForExit(5000));
                Assert.Equal("Ivanov", frm.GetCurrentDocument().GetPatientName());
                // The handoff must leave no files behind in the atoms folder under the temp path.
                Assert.Empty(Directory.GetFiles(Path.Combine(Path.GetTempPath(), "win32stub-atoms")));
                Ui.Close(frm);
            }
            finally
            {
                wm.Kill();
            }
        }

        [Fact]
        public void ConclusionFromTheTemplateGetsThePatientCard()
        {
            string opened = Path.GetTempFileName();
            // Programs found first on PATH, from the repository's desktop folder, write every file
            // they are asked to open into this log.
            Environment.SetEnvironmentVariable("OXY_OPENED_LOG", opened);
            Environment.SetEnvironmentVariable("PATH", Ui.RepoPath("stubs/desktop") + ":" + Environment.GetEnvironmentVariable("PATH"));
            string template = Path.Combine(Application.StartupPath, "Template.doc");
            // Deleting the template forces the template command to create it.
            File.Delete(template);
            Ui.Install("USB");
            string study = StartTests.MakeStudy("Ivanov");
            // The last four characters of the study path, the extension, are replaced, so
            // "study.ext" becomes "study.doc".
            string conclusion = study.Substring(0, study.Length - 4) + ".doc";
            OxyMainFrm frm = Ui.Start(2, study);

            Ui.Click(frm, "conclusionTemplateMenuItem");
            Assert.True(File.Exists(template));
            Ui.Click(frm, "conclusionNewMenuItem");
            Assert.True(File.Exists(conclusion));
            Ui.Click(frm, "conclusionAddPatientMenuItem");
            string card = File.ReadAllText(conclusion);
            // Each card line ends in CRLF, and the exam date is followed by a space before the
            // time.
            Assert.Contains("ФИО: Ivanov\r\n", card);
            Assert.Contains("Дата рождения: 17.05.1970\r\n", card);
            Assert.Contains("Дата обследования: 01.12.2026 ", card);
            Ui.Click(frm, "conclusionOpenMenuItem");
            // The open command works through a separate program, so the test polls its log rather
            // than checking right away.
            Assert.True(Ui.Pump(() => File.ReadAllLines(opened).Contains(conclusion), 3000));
            // Ui.Messages collects every message box shown since Install, so any exception that
            // was reported in one fails the test.
            Assert.DoesNotContain(Ui.Messages, m => m.Contains("Exception"));
            Ui.Close(frm);
        }

        [Fact]
        public void DatabaseButtonStartsTheDatabaseWhenInstalled()
        {
            string log = Path.GetTempFileName();
            // The database program at the installed path records its start in this log.
            Environment.SetEnvironmentVariable("OXY_MDB_LOG", log);
            // The path ends in "/", like the installer's database path.
            Ui.Install("USB", Ui.RepoPath("stubs/mdb") + "/");
            OxyMainFrm frm = Ui.Start();
            Ui.Click(frm, "databaseToolButton");
            Assert.True(Ui.Pump(() => File.ReadAllText(log).Contains("mdb started"), 3000));
            Ui.Close(frm);

            Ui.Install("USB");
            frm = Ui.Start();
            // Toolbar state is updated on idle, so Idle runs before the button is checked.
            Ui.Idle();
            Assert.False(Ui.Field<ToolStripItem>(frm, "databaseToolButton").Enabled);
            Ui.Close(frm);
        }
    }
}
