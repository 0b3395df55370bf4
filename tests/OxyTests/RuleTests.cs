/*
 * Checks three parts on their own: the parameter panel's alarm rules and its flashing thread, a
 * study file reopened after more data is added, and the command manager's update and click cycle.
 * The panel test writes static Config settings. It sets NoSoundError back to false at the end so
 * the setting does not carry over.
 */
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using CommandManagement;
using WinOxy;
using Xunit;

namespace OxyTests
{
    public class RuleTests
    {
        [Fact]
        public void PanelRaisesAnAlarmOutsideTheLimitsOnlyWhenItIsOn()
        {
            Ui.Install("USB");
            OxyMainFrm frm = Ui.Start();
            ParamPanel panel = frm.paramPanel;
            // The limits are pulse 55 to 110 and saturation 85 to 99.
            Config.PulseDownAlarm = 55;
            Config.PulseUpAlarm = 110;
            Config.SaturDownAlarm = 85;
            Config.SaturUpAlarm = 99;
            Config.PulseAlarm = true;
            Config.SaturAlarm = true;
            Config.NoSoundError = false;

            panel.ShowCurrentPulse(111);
            panel.ShowCurrentSatur(84);
            Assert.True(panel.alarms.pulseAlarm && panel.alarms.soundPulseAlarm);
            Assert.True(panel.alarms.saturAlarm);
            // Values exactly on the limits, 110 and 85, raise no alarm, so the limits themselves
            // count as normal.
            panel.ShowCurrentPulse(110);
            panel.ShowCurrentSatur(85);
            Assert.False(panel.alarms.pulseAlarm || panel.alarms.saturAlarm);

            // With sound errors off, a low pulse of 54 still raises an alarm but not the sound
            // flag. With pulse alarms off, even 200 raises nothing, and Clear(true) drops the
            // saturation alarm.
            Config.NoSoundError = true;
            panel.ShowCurrentPulse(54);
            Assert.True(panel.alarms.pulseAlarm);
            Assert.False(panel.alarms.soundPulseAlarm);
            Config.PulseAlarm = false;
            panel.ShowCurrentPulse(200);
            Assert.False(panel.alarms.pulseAlarm);
            panel.Clear(true);
            Assert.False(panel.alarms.saturAlarm);
            Config.PulseAlarm = true;

            // The flashing runs on the window's thread, and a loop that a restart replaced ends.
            panel.Show();
            Label pulse = Ui.Field<Label>(panel, "labelPulse");
            int windowThread = Thread.CurrentThread.ManagedThreadId;
            bool red = false, otherThread = false;
            // The handler records whether the label ever turned red and whether any change came
            // from a thread other than the window's.
            pulse.BackColorChanged += delegate
            {
                red |= pulse.BackColor == Color.Red;
                otherThread |= Thread.CurrentThread.ManagedThreadId != windowThread;
            };
            panel.Run();
            panel.ShowCurrentPulse(200);
            Assert.True(Ui.Pump(() => red, 2000));
            Assert.False(otherThread);
            // The thread is read from the alarms field before the restart, so the wait checks the
            // old thread and not the one that replaces it.
            Thread replaced = Ui.Field<Thread>(panel.alarms, "ioThread");
            panel.Stop();
            panel.Run();
            Assert.True(Ui.Pump(() => !replaced.IsAlive, 2000));
            Config.NoSoundError = false;
            Ui.Close(frm);
        }

        [Fact]
        public void AStudyKeepsWhatIsAddedAfterItsSaveAndAFileThatCannotBeMadeFails()
        {
            Ui.Install("USB");
            string path = StartTests.MakeStudy("Ivanov");
            Document doc = new Document(1, path);
            Assert.True(doc.OpenDocument());
            // MakeStudy leaves one fragment and three trends. After one of each is added, the
            // reopened study has 2 fragments and 4 trends. The first trend still carries the
            // saturation 96 written by MakeStudy, and the fourth carries the pulse 80 added here.
            doc.AddFragment("Fragment 2", 300, 300, 0);
            doc.AddTrend(80, 97, 40);
            Assert.True(doc.CloseDocument(true));
            // A second close of the same document returns false.
            Assert.False(doc.CloseDocument(true));
            doc = new Document(2, path);
            doc.OpenDocument();
            Assert.Equal(2, doc.Fragments.Count);
            Assert.Equal(4, doc.Trends.Count);
            Assert.Equal(96, ((OxyTrend)doc.Trends[0]).SaturValue);
            Assert.Equal(80, ((OxyTrend)doc.Trends[3]).PulseValue);
            doc.CloseDocument(false);

            // A path in a directory that does not exist makes both create and close return false.
            Document nowhere = new Document(3, "/nonexistent/study.oxy");
            Assert.False(nowhere.CreateDocument(new OxyInvInfo(""), false));
            Assert.False(nowhere.CloseDocument(true));
        }

        [Fact]
        public void CommandsFollowTheirUpdateHandlersAndRunOnClick()
        {
            ToolStripButton button = new ToolStripButton();
            ToolStripMenuItem item = new ToolStripMenuItem();
            int runs = 0;
            bool enabled = false;
            CommandManager manager = new CommandManager();
            int changes = 0;
            // Like UpdateExportItem: Enabled is set more than once in one update.
            manager.Commands.Add(new Command("Run", c => runs++, c => { c.Enabled = true; c.Enabled = enabled; c.Checked = runs > 0; }));
            manager.Commands["Run"].CommandInstances.Add(button, item);
            // Every command is updated once before the event is hooked, so the first disabled
            // state is not counted as a change.
            foreach (Command c in manager.Commands)
            {
                c.ProcessUpdates();
            }
            item.EnabledChanged += delegate { changes++; };
            manager.Commands["Run"].ProcessUpdates();
            Assert.False(button.Enabled || item.Enabled);
            Assert.Equal(0, changes);
            // Once enabled, a click on the menu item runs the command once. The next update checks
            // both instances, because runs is then above zero.
            enabled = true;
            manager.Commands["Run"].ProcessUpdates();
            item.PerformClick();
            manager.Commands["Run"].ProcessUpdates();
            Assert.Equal(1, runs);
            Assert.True(button.Enabled && button.Checked && item.Checked);
        }
    }
}
