/*
 * Records a live study from a simulated device, once over a named port and once over USB, then
 * stops and checks the reopened study. Both tests share one helper that differs only in the port
 * handed to Ui.Install. OXY_DEVICE always names the simulated device's own port.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class DeviceTests
    {
        /// <summary>
        /// Monitor, Record for about two seconds, Stop with the focus left in the view: the study
        /// reopens for review with its samples, one fragment, its trends and the pulse marks in
        /// the service channel, and exports a row at each mark.
        /// </summary>
        private static void RecordAndReopen(string port)
        {
            using (Device device = new Device())
            {
                Ui.Install(port);
                Environment.SetEnvironmentVariable("OXY_DEVICE", device.Port);
                // The device sends pulse 90 and saturation 95. The panel waits for 95, and the
                // reopened study expects 90 in its first trend, in its range text and at the end
                // of every exported row.
                device.Tell("pulse 90\nspo2 95");
                OxyMainFrm frm = Ui.Start();
                frm.ItemCommandMonitor(null);
                Assert.Equal(Config.RecordStatus.Monitor, Config.Status);
                RecordView view = Assert.IsType<RecordView>(frm.GetActiveView());
                Assert.True(Ui.Pump(() => frm.paramPanel.Controls.Cast<Control>().Any(c => c.Text == "95"), 5000));
                frm.ItemCommandRecord(null);
                // Its pockets come in while recording.
                Ui.OnDialog<DeviceInfoDlg>(d => d.DialogResult = DialogResult.OK);
                Ui.Click(frm, "deviceInfoMenuItem");
                Document recorded = view.document;
                // Recording goes on until the live document holds at least 250 samples, with eight
                // seconds allowed.
                Assert.True(Ui.Pump(() => recorded.Header.SampleNmb >= 250, 8000));
                view.plotOxy.Select();
                frm.ItemCommandStop(null);

                OpenView review = Assert.IsType<OpenView>(frm.GetActiveView());
                Document doc = review.document;
                Assert.Equal(recorded.DocPath, doc.DocPath);
                Assert.True(doc.Header.SampleNmb >= 200);
                Assert.Single(doc.Fragments);
                // The single fragment spans every sample of the reopened study.
                Assert.Equal(doc.Header.SampleNmb, ((OxyFragment)doc.Fragments[0]).Size);
                Assert.True(doc.Trends.Count >= 2);
                Assert.Equal(90, ((OxyTrend)doc.Trends[0]).PulseValue);
                Assert.Contains(frm.paramPanel.Controls.Cast<Control>(), c => c.Text == "90 - 90");
                int n = doc.Header.SampleNmb;
                short[,] samples = new short[n, doc.Header.ChanNmb];
                doc.ReadSamples(0, ref n, ref samples);
                // Channel 4 carries the pulse marks, so at least one sample there must be 1, while
                // channel 0 must never be zero.
                Assert.Contains(Enumerable.Range(0, n), i => samples[i, 4] == 1);
                Assert.DoesNotContain(Enumerable.Range(0, n), i => samples[i, 0] == 0);
                string[] rows = StudyDialogTests.Export(frm, 2, true, true);
                Assert.NotEmpty(rows);
                Assert.All(rows, r => Assert.EndsWith(",90", r));
                Ui.Close(frm);
            }
        }

        [Fact]
        public void RecordsFromTheSerialPortAndReopensTheStudy()
        {
            RecordAndReopen("/dev/ttyUSB7");
        }

        [Fact]
        public void RecordsThroughUsb()
        {
            RecordAndReopen("USB");
        }
    }
}
