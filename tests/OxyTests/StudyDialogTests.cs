/*
 * Tests that drive the main window's study dialogs the way a user would. Each test resets the
 * registry and Config with Ui.Install and starts an OxyMainFrm, usually on a study built by
 * StartTests.MakeStudy. It then queues a dialog answer with Ui.OnDialog and clicks the menu item
 * that opens that dialog. The answer must be queued before the click, because Ui runs it when the
 * modal dialog's loop goes idle. After the click, the test checks the document, the view, Config
 * or the exported file.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class StudyDialogTests
    {
        /// <summary>
        /// Exports the current study through ExportDlg and returns the file's lines. dataType
        /// selects the radio button by index, comma selects the comma separator, and time adds a
        /// time column.
        /// </summary>
        internal static string[] Export(OxyMainFrm frm, int dataType, bool comma, bool time)
        {
            // GetTempFileName creates an empty file, so the path exists and the result is whatever
            // the export wrote into it.
            string file = Path.GetTempFileName();
            Ui.OnDialog<ExportDlg>(d =>
            {
                Ui.Field<RadioButton[]>(d, "dataTypes")[dataType].Checked = true;
                Ui.Field<RadioButton>(d, "radioComma").Checked = comma;
                Ui.Field<CheckBox>(d, "checkTime").Checked = time;
                Ui.Field<TextBox>(d, "textFileName").Text = file;
                // The button is found by its exact text, so this must match the dialog's own
                // caption.
                Ui.ClickButton(d, "ОК");
            });
            // The queued answer runs inside this click, while the modal ExportDlg is showing, so
            // the file is complete once the call returns.
            Ui.Click(frm, "exportDataMenuItem");
            return File.ReadAllLines(file);
        }

        [Fact]
        public void ExportsEachDataType()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start(2, StartTests.MakeStudy("Ivanov"));

            // With type 0, tabs and no time, each of the 300 rows has four sample columns.
            string[] raw = Export(frm, 0, false, false);
            Assert.Equal(300, raw.Length);
            Assert.Equal("2000\t1500\t2048\t2048", raw[0]);
            Assert.Equal("2000\t1500\t2049\t2047", raw[1]);
            Assert.Equal(new[] { "96", "96", "96" }, Export(frm, 1, false, false));
            // With the comma separator and the time column, each row is "time,value", and the time
            // steps by 1000 per row.
            Assert.Equal(new[] { "0,70", "1000,70", "2000,70" }, Export(frm, 2, true, true));
            // The expected text is formatted with the current culture, like the export, so the
            // assertion holds under any decimal separator.
            Assert.Equal(Enumerable.Repeat(((float)30 * 0.1).ToString("N1"), 3), Export(frm, 3, false, false));
            // For the same data row 1 as above, the time column adds a leading "10".
            Assert.Equal("10,2000,1500,2049,2047", Export(frm, 0, true, true)[1]);

            // Closed with the focus left in the view: Close, then Close all.
            frm.OpenInvestigation(StartTests.MakeStudy("Petrov"));
            // Three studies are now open, Ivanov, Petrov and Sidorov, and the last one opened is
            // active.
            frm.OpenInvestigation(StartTests.MakeStudy("Sidorov"));
            // Focus sits on a child plot rather than on the view itself, so Close has to find the
            // document from a focused child control.
            frm.GetActiveView().plotOxy.Select();
            Ui.Click(frm, "closeMenuItem");
            // Only the active study (Sidorov) was closed, which leaves Petrov current.
            Assert.Equal("Petrov", frm.GetCurrentDocument().GetPatientName());
            frm.GetActiveView().plotOxy.Select();
            Ui.Click(frm, "closeAllMenuItem");
            Assert.Null(frm.GetActiveView());
            Ui.Close(frm);
        }

        [Fact]
        public void EditsThePatientOfAReopenedStudy()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start(2, StartTests.MakeStudy("Иванов"));
            string shown = null;
            // Index 0 of the dialog's boxes holds the patient name and index 15 holds the comment,
            // as the assertions below show.
            Ui.OnDialog<PatientEditDlg>(d =>
            {
                // The prefilled name is captured before it is overwritten, which proves that the
                // dialog loaded the reopened study's patient.
                shown = Ui.Field<TextBox[]>(d, "boxes")[0].Text;
                Ui.Field<TextBox[]>(d, "boxes")[0].Text = "Петров";
                Ui.Field<TextBox[]>(d, "boxes")[15].Text = "Note";
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "editPatientMenuItem");
            Assert.Equal("Иванов", shown);
            Document doc = frm.GetCurrentDocument();
            Assert.Equal("Петров", doc.GetPatientName());
            Assert.Equal("Note", Win32.CharArrayToString(doc.Investigation.Comments, false));
            // The window caption is rebuilt from the new name followed by " [".
            Assert.StartsWith("Петров [", frm.GetActiveView().Parent.Text);
            Ui.Close(frm);
        }

        [Fact]
        public void NewAndEditedPatientGoToTheStudy()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start();
            // The New command opens PatientEditDlg first. Box 16 is written to
            // Investigation.Doctor.
            Ui.OnDialog<PatientEditDlg>(d =>
            {
                Ui.Field<TextBox[]>(d, "boxes")[0].Text = "Kuznetsov";
                Ui.Field<TextBox[]>(d, "boxes")[16].Text = "Dr. House";
                Ui.Field<DateTimePicker>(d, "patBornPicker").Value = new DateTime(1980, 2, 3);
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "newMenuItem");
            Document doc = frm.GetCurrentDocument();
            // A new study gets a RecordView whose patient action list is shown.
            Assert.True(Assert.IsType<RecordView>(frm.GetActiveView()).patientActionList.Visible);
            Assert.Equal("Kuznetsov", doc.GetPatientName());
            Assert.Equal("Dr. House", Win32.CharArrayToString(doc.Investigation.Doctor, false));
            Assert.Equal(new DateTime(1980, 2, 3), doc.Investigation.PatBorn);
            Assert.Equal("Kuznetsov [" + WinOxy.Properties.Resources.stringNew + "]", frm.GetActiveView().Parent.Text);

            Ui.OnDialog<PatientEditDlg>(d =>
            {
                // The second edit opens prefilled with the current name, and the name box is
                // limited to 64 characters.
                Assert.Equal("Kuznetsov", Ui.Field<TextBox[]>(d, "boxes")[0].Text);
                Assert.Equal(64, Ui.Field<TextBox[]>(d, "boxes")[0].MaxLength);
                Ui.Field<TextBox[]>(d, "boxes")[0].Text = "Smirnov";
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "editPatientMenuItem");
            Assert.Equal("Smirnov", frm.GetCurrentDocument().GetPatientName());
            // Editing only the name leaves the doctor that was set when the study was created.
            Assert.Equal("Dr. House", Win32.CharArrayToString(frm.GetCurrentDocument().Investigation.Doctor, false));
            Assert.StartsWith("Smirnov [", frm.GetActiveView().Parent.Text);
            Ui.Close(frm);
        }

        [Fact]
        public void LayoutAndColoursChangeTheView()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start(2, StartTests.MakeStudy("Ivanov"));
            WinOxy.View view = frm.GetActiveView();
            Ui.OnDialog<WindowsConfigDlg>(d =>
            {
                // With a study open, every layout mode can be chosen.
                Assert.True(Ui.Field<RadioButton[]>(d, "modes").All(r => r.Enabled));
                Ui.Field<RadioButton[]>(d, "modes")[4].Checked = true;
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "viewWindowsConfigMenuItem");
            // The radio buttons are indexed from zero, but ViewMode counts from one: button 4
            // stores mode 5.
            Assert.Equal(5, frm.GetCurrentDocument().Montage.ViewMode);
            Assert.False(view.splitContainerHorz.Panel2.Visible);

            Ui.OnDialog<PlotColorsDlg>(d =>
            {
                // Colour button 4 maps to the pulse colour, which Montage stores as an ARGB
                // integer.
                Ui.Field<Button[]>(d, "colorButtons")[4].BackColor = Color.Red;
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "viewPlotColorsMenuItem");
            Assert.Equal(Color.Red.ToArgb(), frm.GetCurrentDocument().Montage.PulseColor);

            // A trend plot narrower than its margins still lays out.
            Exception thrown = null;
            // Exceptions from layout in WinForms event code go to Application.ThreadException
            // instead of escaping. The handler is attached only around the resize, so the test
            // relies on layout running inside the Width setter.
            System.Threading.ThreadExceptionEventHandler caught = (s, e) => thrown = e.Exception;
            Application.ThreadException += caught;
            view.plotPulse.Dock = DockStyle.None;
            view.plotPulse.Width = 20;
            Application.ThreadException -= caught;
            Assert.Null(thrown);
            Ui.Close(frm);
        }

        [Fact]
        public void OptionsAreSavedAndReadBackAtTheNextStart()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start();
            // Options are saved also where the installer made no key.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Ralvidor\WinOxy", false);
            // With the options key deleted, only the dialog's own save can make the values below
            // survive a restart.
            Ui.OnDialog<OptionsDlg>(d =>
            {
                Ui.Field<NumericUpDown>(d, "numPulseUp").Value = 130;
                Ui.Field<CheckBox>(d, "checkNoSoundError").Checked = true;
                Ui.ClickButton(d, "ОК");
            });
            Ui.Click(frm, "optionsMenuItem");
            Assert.Equal(130, Config.PulseUpAlarm);
            Ui.Close(frm);

            // The in-memory values are overwritten, so the asserts after the next Start pass only
            // if Start reads them back from the registry.
            Config.PulseUpAlarm = 110;
            Config.NoSoundError = false;
            frm = Ui.Start();
            Assert.Equal(130, Config.PulseUpAlarm);
            Assert.True(Config.NoSoundError);
            Assert.Equal("USB", Config.CurrentPort);
            Ui.Close(frm);
            // Config is static and tests run one at a time in the same process, so the flag is
            // reset for the tests that follow.
            Config.NoSoundError = false;
        }
    }
}
