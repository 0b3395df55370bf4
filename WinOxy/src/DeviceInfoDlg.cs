/*
 * Modal dialog with six label pairs. Each value shows "---" until its setter fills it. Every
 * setter writes by fixed index into values, so the order of the names array decides which label
 * each setter changes.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Сведения о приборе; поля заполняются по мере прихода пакетов счётчиков и данных программы.
    /// </summary>
    internal class DeviceInfoDlg : Form
    {
        private Label[] values;
        private Button buttonOK;

        public DeviceInfoDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            base.SuspendLayout();
            string[] names = new string[] { "Номер прибора", "Время работы", "Время работы с пациентом",
                "Версия программы", "Тип процессора", "Дата программы" };
            this.values = new Label[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                base.Controls.Add(new Label() { Text = names[i], Location = new Point(12, 12 + i * 24), Size = new Size(170, 20) });
                this.values[i] = new Label();
                this.values[i].Location = new Point(190, 12 + i * 24);
                this.values[i].Size = new Size(170, 20);
                this.values[i].Text = "---";
                base.Controls.Add(this.values[i]);
            }
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(285, 162);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonOK;
            base.ClientSize = new Size(372, 196);
            base.Controls.Add(this.buttonOK);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "DeviceInfoDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Информация о приборе";
            base.ResumeLayout(false);
        }

        internal void SetDeviceNumber(string number)
        {
            values[0].Text = number;
        }

        /// <summary>
        /// Счётчики прибора в секундах.
        /// </summary>
        internal void SetDeviceWorkTime(int seconds)
        {
            values[1].Text = formatTime(seconds);
        }

        internal void SetDeviceWorkTimeWithPatient(int seconds)
        {
            values[2].Text = formatTime(seconds);
        }

        internal void SetDeviceProgramVersion(byte major, byte minor, short build)
        {
            // Bytes and short print as decimal numbers; for example 2, 5, 301 gives 2.5.301.
            values[3].Text = major + "." + minor + "." + build;
        }

        internal void SetDeviceProcessorType(char[] type)
        {
            values[4].Text = Win32.CharArrayToString(type, false);
        }

        internal void SetDeviceProgramCreateDate(char[] date)
        {
            values[5].Text = Win32.CharArrayToString(date, false);
        }

        private string formatTime(int seconds)
        {
            // Whole hours and leftover minutes, with seconds dropped: 7384 s gives 7384/3600 = 2
            // and 7384/60 = 123, 123 % 60 = 3, so "2 ч 3 мин".
            return (seconds / 3600) + " ч " + (seconds / 60 % 60) + " мин";
        }
    }
}
