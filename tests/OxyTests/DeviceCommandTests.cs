/*
 * Drives the main window against a simulated device and checks both ends of each device command:
 * the command lines the device logs, and the window's state, status text, dialogs and messages.
 * Each test creates a Device and points the program at its port with Ui.Install before starting
 * the window. It then waits for a condition with Ui.Pump, giving a limit in milliseconds. Dialogs
 * are answered by handlers registered with Ui.OnDialog before the action that opens them. A
 * handler that finds its dialog not yet filled in registers itself again and returns.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class DeviceCommandTests
    {
        [Fact]
        public void SyncTimeSendsSecondsSince2000()
        {
            using (Device device = new Device())
            {
                Ui.Install(device.Port);
                OxyMainFrm frm = Ui.Start();
                frm.ItemCommandSyncTime(null);
                Assert.True(Ui.Pump(() => device.Has("clock "), 3000));
                // The device logs the value after the six characters of "clock ". The expected
                // value is taken only after that entry is found, so the sent value may lag it but
                // should not run ahead of it. For example, with expected at 1000, any sent value
                // from 995 to 1000 passes.
                long sent = long.Parse(device.Log.First(l => l.StartsWith("clock ")).Substring(6));
                long expected = (long)(DateTime.Now - new DateTime(2000, 1, 1)).TotalSeconds;
                Assert.InRange(sent, expected - 5, expected);
                // No connection stays open after the one-off command, so io must be null again.
                Assert.Null(frm.io);
                Ui.Close(frm);
            }
        }

        [Fact]
        public void SoundRestartAndPowerOffReachTheDevice()
        {
            using (Device device = new Device())
            {
                Ui.Install(device.Port);
                OxyMainFrm frm = Ui.Start();
                // Monitoring is running before the sound and restart clicks. The wait needs both
                // logged commands, and each is checked on its own, so their order does not matter.
                frm.ItemCommandMonitor(null);
                Ui.Click(frm, "soundMenuItem");
                Ui.Click(frm, "restartMenuItem");
                Assert.True(Ui.Pump(() => device.Has("command EC 01") && device.Has("command CF FF"), 3000));
                Assert.True(Ui.Pump(() => Ui.Field<ToolStripItem>(frm, "statusLabelDevice").Text.Contains("Рестарт"), 3000));
                // After power off the window has no active view, and its status text reports that
                // the power is off.
                Ui.Click(frm, "powerOffMenuItem");
                Assert.True(Ui.Pump(() => device.Has("command EC 80"), 3000));
                Assert.Null(frm.GetActiveView());
                Assert.Contains("Питание выключено", Ui.Field<ToolStripItem>(frm, "statusLabelDevice").Text);
                Ui.Close(frm);
            }
        }

        /// <summary>
        /// Once the device has sent all its blocks, leaves out the first and loads the others.
        /// </summary>
        private static void pickAllButFirst(LoadTrendsDlg d)
        {
            // While the OK button is still disabled, the dialog is not ready. The handler
            // registers itself again and returns, leaving the dialog open for the next pass.
            if (!d.Controls.OfType<Button>().First(b => b.Text == "ОК").Enabled)
            {
                Ui.OnDialog<LoadTrendsDlg>(pickAllButFirst);
                return;
            }
            // With a single block, unchecking it would leave nothing to load, so the first block
            // is unchecked only when there are two or more.
            if (d.checkedListBox.Items.Count > 1)
            {
                d.checkedListBox.SetItemChecked(0, false);
            }
            Ui.ClickButton(d, "ОК");
        }

        [Fact]
        public void LoadsPickedTrendBlocksAsATrendsOnlyStudyAndClearsThem()
        {
            using (Device device = new Device("/dev/ttyUSB7", 2))
            {
                // The block request, and the idle waits around it, all come before Install and
                // Start. Each idle wait is a Pump whose condition never holds, so it runs for its
                // whole limit.
                Ui.Pump(() => false, 3500);
                device.Tell("block");
                Ui.Pump(() => false, 2500);
                Ui.Install(device.Port);
                OxyMainFrm frm = Ui.Start();
                // The dialog object is taken from the window's field before loading, so its
                // trendsList can still be inspected after it closes.
                LoadTrendsDlg dlg = Ui.Field<LoadTrendsDlg>(frm, "loadTrendsDlg");
                Ui.OnDialog<LoadTrendsDlg>(pickAllButFirst);
                frm.ItemCommandLoadTrends(null);
                // Both blocks are listed, but only the second one is loaded, because
                // pickAllButFirst unchecks the first.
                Assert.Equal(2, dlg.trendsList.Count);
                byte[] second = (byte[])dlg.trendsList[1];
                Document doc = frm.GetCurrentDocument();
                Assert.True(doc.Header.IsOnlyTrends);
                Assert.Equal(4, doc.Montage.ViewMode);
                // Each block is read as an 8-byte head followed by 4 bytes per trend point, with a
                // 32-bit start time in seconds at byte 2. For example, a 48-byte block gives (48 -
                // 8) / 4 = 10 trends, and the study's time is the base date plus that count of
                // seconds.
                Assert.Equal((second.Length - 8) / 4, doc.Trends.Count);
                Assert.Equal(97, ((OxyTrend)doc.Trends[0]).SaturValue);
                DateTime start = new DateTime(2000, 1, 1).AddSeconds(BitConverter.ToInt32(second, 2));
                Assert.Equal(start, doc.Investigation.InvDateTime);
                Assert.Null(frm.io);
                // At 2 s a point the clock row's first tick lies where the clock reads a whole minute.
                TrendPlot plot = frm.GetActiveView().plotSatur;
                System.Drawing.Rectangle graph = Ui.Field<System.Drawing.Rectangle>(plot, "rcGraph");
                // The first dark gray pixel in the row three pixels above the graph area marks the
                // first tick of the clock row.
                int tick = Enumerable.Range(graph.Left, graph.Width).First(x => plot.paintBmp.GetPixel(x, graph.Top - 3).ToArgb() == System.Drawing.Color.DarkGray.ToArgb());
                // Traced: a start at second 0 puts the tick on the graph's left edge, and a start
                // at second 20 puts it 60 - 20 / 2 = 50 pixels to the right of that edge.
                Assert.Equal(start.Second == 0 ? 0 : 60 - start.Second / 2, tick - graph.Left);

                Ui.Pump(() => false, 500);
                // Clearing must show its message, and the device must log the clear command.
                frm.ItemCommandClearTrends(null);
                Assert.Contains("Тренды были удалены из памяти прибора.", Ui.Messages);
                Assert.True(Ui.Pump(() => device.Has("command EF 02"), 3000));
                Ui.Pump(() => false, 500);
                // Loading again may find at most one block, and any block it finds must start
                // later than the one loaded before. No message may mention an exception.
                Ui.OnDialog<LoadTrendsDlg>(pickAllButFirst);
                frm.ItemCommandLoadTrends(null);
                Assert.True(dlg.trendsList.Count <= 1);
                Assert.All(dlg.trendsList.Cast<byte[]>(), b => Assert.True(BitConverter.ToInt32(b, 2) > BitConverter.ToInt32(second, 2)));
                Assert.DoesNotContain(Ui.Messages, m => m.Contains("Exception"));
                Ui.Close(frm);
            }
        }

        [Fact]
        public void DeviceInformationShowsCountersAndProgramData()
        {
            using (Device device = new Device())
            {
                Ui.Install(device.Port);
                OxyMainFrm frm = Ui.Start();
                string[] shown = null;
                // read starts as null so that the lambda can name itself and register again until
                // the dialog shows its processor label. Then it copies every label's text and
                // closes the dialog with OK.
                Action<DeviceInfoDlg> read = null;
                read = d =>
                {
                    if (!d.Controls.OfType<Label>().Any(l => l.Text == "ATmega64"))
                    {
                        Ui.OnDialog(read);
                        return;
                    }
                    shown = d.Controls.OfType<Label>().Select(l => l.Text).ToArray();
                    d.DialogResult = DialogResult.OK;
                };
                Ui.OnDialog(read);
                Ui.Click(frm, "deviceInfoMenuItem");
                // The copied texts must include the counter, the version, zero hours and zero
                // minutes, and one text that ends in a space, which is matched exactly.
                Assert.Contains("1337", shown);
                Assert.Contains("1.2.34", shown);
                Assert.Contains("Dec 14 2026 ", shown);
                Assert.Contains("0 ч 0 мин", shown);
                Ui.Close(frm);
            }
        }

        [Fact]
        public void AutoDetectPassesOverASilentPortAndFindsTheDevice()
        {
            using (Device silent = new Device("/dev/ttyUSB6"))
            {
                // While only the silent device exists, the search returns an empty string, yet the
                // probe command still reaches that port's log. OXY_DEVICE is cleared before the
                // window starts.
                silent.Tell("silent");
                Ui.Install(silent.Port);
                Environment.SetEnvironmentVariable("OXY_DEVICE", null);
                OxyMainFrm frm = Ui.Start();
                Assert.Equal("", frm.AutoFindDevice());
                Assert.True(silent.Has("command CF 00"));
                // Once a responding device is added, the same search returns that device's port.
                // It ends with the searching flag off and leaves no connection open.
                using (Device device = new Device())
                {
                    Assert.Equal("/dev/ttyUSB7", frm.AutoFindDevice());
                    Assert.False(Config.IsFindingDevices);
                    Assert.Null(frm.io);
                }
                Ui.Close(frm);
            }
        }

        [Fact]
        public void DeviceStatusAndSilenceShowTheirNotices()
        {
            using (Device device = new Device())
            {
                Ui.Install(device.Port);
                OxyMainFrm frm = Ui.Start();
                Config.NoSoundError = true;
                frm.ItemCommandMonitor(null);
                // The notice dialog is a field of the window. Each wait below checks whether it is
                // visible and what its single label says.
                MessageDlg notice = Ui.Field<MessageDlg>(frm, "messageDlg");
                // A sensor fault shows the notice and changes the status text, and the ok state
                // hides the notice again.
                device.Tell("nosensor");
                Assert.True(Ui.Pump(() => notice.Visible && notice.Controls.OfType<Label>().Single().Text.StartsWith("Отсутствует или неисправен датчик"), 4000));
                Assert.Contains("Нет датчика", Ui.Field<ToolStripItem>(frm, "statusLabelDevice").Text);
                device.Tell("ok");
                Assert.True(Ui.Pump(() => !notice.Visible, 4000));
                // Mono's own message when the pointer enters the window is no device notice.
                Win32.SendMessage(frm.Handle, 0x0401, 0, 0);
                Assert.False(Ui.Pump(() => notice.Visible, 500));
                Assert.DoesNotContain("Нет данных", Ui.Field<ToolStripItem>(frm, "statusLabelDevice").Text);
                // Low battery brings the notice back with its own text.
                device.Tell("battery10");
                Assert.True(Ui.Pump(() => notice.Visible && notice.Controls.OfType<Label>().Single().Text.Contains("Низкий заряд"), 4000));
                // Once the device falls silent, the no-data notice must appear within six seconds
                // and stay up for three more, until the device resumes.
                device.Tell("silent");
                Assert.True(Ui.Pump(() => notice.Visible && notice.Controls.OfType<Label>().Single().Text.StartsWith("Нет данных"), 6000));
                Assert.False(Ui.Pump(() => !notice.Visible, 3000));
                device.Tell("resume");
                Assert.True(Ui.Pump(() => !notice.Visible, 4000));
                // A frame whose last byte comes in the next read is still taken.
                device.Tell("split");
                device.Tell("nosensor");
                Assert.True(Ui.Pump(() => notice.Visible && notice.Controls.OfType<Label>().Single().Text.StartsWith("Отсутствует или неисправен датчик"), 4000));
                // The port gone: one message, not one on every pass.
                device.Dispose();
                Ui.Pump(() => false, 3000);
                Assert.Single(Ui.Messages, m => m.Contains("IODeviceCom"));
                Ui.Close(frm);
            }
        }
    }
}
