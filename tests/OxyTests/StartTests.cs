/*
 * Builds study files for the tests, checks how the main window starts from each form of its
 * arguments, and checks how the separate importer writes out a study's details. MakeStudy writes a
 * study through Document and is also used by other test classes. Importer starts the importer
 * executable under mono and waits for it to end, so its output file can be read right afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class StartTests
    {
        /// <summary>
        /// A study as WinOxy saves it: samples of 5 channels, one fragment, one trend a second.
        /// </summary>
        internal static string MakeStudy(string name, int samples = 300)
        {
            // Eight hex characters of a new GUID give each study its own file in the temp folder.
            string path = Path.Combine(Path.GetTempPath(), "study" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".oxy");
            OxyInvInfo inv = new OxyInvInfo("");
            // The name is copied into the fixed char array from index 0. A name longer than the
            // array makes CopyTo throw.
            name.CopyTo(0, inv.PatName, 0, name.Length);
            "M".CopyTo(0, inv.PatGender, 0, 1);
            inv.PatBorn = new DateTime(1970, 5, 17);
            Win32.ClearString(inv.InvName);
            "Pulse".CopyTo(0, inv.InvName, 0, 5);
            inv.InvDateTime = new DateTime(2026, 12, 1, 10, 30, 0);
            Document doc = new Document(1, path);
            doc.CreateDocument(inv, false);
            doc.IsRecordRunned = true;
            for (int i = 0; i < samples; i++)
            {
                // Channel 4 holds a 1 on every hundredth sample, which for the default 300 means
                // samples 0, 100 and 200. A trend follows each full block of 100 samples, so the
                // default study has three trends.
                doc.WriteSample(new short[] { 2000, 1500, (short)(2048 + i % 100), (short)(2048 - i % 100), (short)(i % 100 == 0 ? 1 : 0) });
                if (i % 100 == 99)
                {
                    doc.AddTrend(70, 96, 30);
                }
            }
            doc.AddFragment("Fragment 1", 0, 0, samples);
            doc.CloseDocument(true);
            return path;
        }

        [Fact]
        public void StartsWithEachKindOfArgument()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start();
            Assert.Null(frm.GetActiveView());
            Assert.Equal(Config.RecordStatus.Suppression, Config.Status);
            // Enter with no study records nothing.
            frm.ItemCommandRecord(null);
            Assert.Equal(Config.RecordStatus.Suppression, Config.Status);
            Assert.Equal(0, frm.GetFragmentCounter());
            Ui.Close(frm);

            string study = MakeStudy("Ivanov");
            // With a study path, Start(2, ...) and Start(4, ...) both open that study in an
            // OpenView.
            frm = Ui.Start(2, study);
            Assert.IsType<OpenView>(frm.GetActiveView());
            Assert.Equal("Ivanov", frm.GetCurrentDocument().GetPatientName());
            Assert.Equal(300, frm.GetCurrentDocument().Header.SampleNmb);
            Ui.Close(frm);

            frm = Ui.Start(4, study);
            Assert.IsType<OpenView>(frm.GetActiveView());
            Ui.Close(frm);

            string newStudy = Path.Combine(Path.GetTempPath(), "new" + Guid.NewGuid().ToString("N").Substring(0, 8) + ".oxy");
            string[] lines = new string[] { newStudy, "Petrov", "1970-05-17", "M", "123", "Lenina 1", "555", "Works",
                "4510", "Dr. Who", "Doc", "Engineer", "Center", "Oxy", "", "", "56", "Healthy", "None", "Sidorov" };
            // Start(1, "") takes the new study's path from the first line of PatData.dat in the
            // startup folder and the doctor from its last line. The file is written in
            // windows-1251 and deleted after the checks.
            File.WriteAllLines(Path.Combine(Application.StartupPath, "PatData.dat"), lines, Encoding.GetEncoding("windows-1251"));
            frm = Ui.Start(1, "");
            Assert.IsType<RecordView>(frm.GetActiveView());
            Document doc = frm.GetCurrentDocument();
            Assert.Equal(newStudy, doc.DocPath);
            Assert.Equal("Petrov", doc.GetPatientName());
            Assert.Equal("Sidorov", Win32.CharArrayToString(doc.Investigation.Doctor, false));
            Ui.Close(frm);
            File.Delete(Path.Combine(Application.StartupPath, "PatData.dat"));
        }

        [Fact]
        public void ImporterWritesTheStudyInItsOrderAndNothingWithoutOne()
        {
            string study = MakeStudy("Ivanov");
            string exe = Path.Combine(Ui.RepoPath("OxyImporter"), "bin", "Debug", "net48", "OxyImporter.exe");
            string output = Path.Combine(Path.GetDirectoryName(exe), "OxyData.imp");

            // The output file sits next to the executable and must hold 19 lines. The date and
            // time checks use the current culture's short date and long time formats.
            Importer.Run(exe, study);
            string[] lines = File.ReadAllLines(output);
            Assert.Equal(19, lines.Length);
            Assert.Equal("Ivanov", lines[0]);
            Assert.Equal(new DateTime(1970, 5, 17).ToShortDateString(), lines[1]);
            Assert.Equal("M", lines[2]);
            Assert.Equal("Pulse", lines[12]);
            Assert.Equal(new DateTime(2026, 12, 1, 10, 30, 0).ToLongTimeString(), lines[14]);

            // A run on a path that does not exist, or with no argument at all, must leave no
            // output file, even right after a run that wrote one.
            Importer.Run(exe, study + ".missing");
            Assert.False(File.Exists(output));
            Importer.Run(exe, study);
            Importer.Run(exe, null);
            Assert.False(File.Exists(output));
        }
    }

    static class Importer
    {
        /// <summary>
        /// The executable path and the argument are each wrapped in double quotes, so a path with
        /// spaces stays one argument. A null argument adds nothing. For example, "/a/b.exe" with
        /// "/t/s.oxy" runs mono "/a/b.exe" "/t/s.oxy".
        /// </summary>
        internal static void Run(string exe, string argument)
        {
            System.Diagnostics.ProcessStartInfo psi = new System.Diagnostics.ProcessStartInfo("mono",
                "\"" + exe + "\"" + (argument == null ? "" : " \"" + argument + "\""));
            psi.UseShellExecute = false;
            // WaitForExit makes Run return only after the importer process has ended.
            System.Diagnostics.Process.Start(psi).WaitForExit();
        }
    }
}
