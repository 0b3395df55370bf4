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
        /// Monitor, Record for about two seconds, Stop: the study reopens for review with its
        /// samples, one fragment, its trends and the pulse marks in the service channel.
        /// </summary>
        private static void RecordAndReopen(string port)
        {
            using (Device device = new Device())
            {
                Ui.Install(port);
                Environment.SetEnvironmentVariable("OXY_DEVICE", device.Port);
                OxyMainFrm frm = Ui.Start();
                frm.ItemCommandMonitor(null);
                Assert.Equal(Config.RecordStatus.Monitor, Config.Status);
                RecordView view = Assert.IsType<RecordView>(frm.GetActiveView());
                Assert.True(Ui.Pump(() => frm.paramPanel.Controls.Cast<Control>().Any(c => c.Text == "72"), 5000));
                frm.ItemCommandRecord(null);
                Document recorded = view.document;
                Assert.True(Ui.Pump(() => recorded.Header.SampleNmb >= 250, 8000));
                frm.ItemCommandStop(null);

                OpenView review = Assert.IsType<OpenView>(frm.GetActiveView());
                Document doc = review.document;
                Assert.Equal(recorded.DocPath, doc.DocPath);
                Assert.True(doc.Header.SampleNmb >= 200);
                Assert.Single(doc.Fragments);
                Assert.InRange(((OxyFragment)doc.Fragments[0]).Size, doc.Header.SampleNmb - 10, doc.Header.SampleNmb + 10);
                Assert.True(doc.Trends.Count >= 2);
                Assert.Equal(72, ((OxyTrend)doc.Trends[0]).PulseValue);
                Assert.Equal(97, ((OxyTrend)doc.Trends[0]).SaturValue);
                Assert.Contains(frm.paramPanel.Controls.Cast<Control>(), c => c.Text == "72 - 72");
                int n = doc.Header.SampleNmb;
                short[,] samples = new short[n, doc.Header.ChanNmb];
                doc.ReadSamples(0, ref n, ref samples);
                Assert.Contains(Enumerable.Range(0, n), i => samples[i, 4] == 7);
                Assert.All(Enumerable.Range(0, n), i => Assert.InRange(samples[i, 3], (short)0, (short)4095));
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
