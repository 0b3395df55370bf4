/*
 * Lists trend blocks as they arrive. Each show clears the list, AddTrend stores a copy of each
 * block and adds a checked line for it, and TrendsLoaded enables OK. On OK, bResult is true only
 * when at least one line is checked. Lines are added in the same order as trendsList, so the
 * checked indices select blocks.
 */
namespace WinOxy
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Загрузка трендов из памяти прибора: один пункт на каждый присланный блок. Отмеченные блоки
    /// ItemCommandLoadTrends собирает в обследование только с трендами.
    /// </summary>
    internal class LoadTrendsDlg : Form
    {
        internal ArrayList trendsList = new ArrayList();
        internal CheckedListBox checkedListBox;
        internal bool bResult;
        private Label labelState;
        private Button buttonOK;
        private Button buttonCancel;

        public LoadTrendsDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.checkedListBox = new CheckedListBox();
            this.labelState = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.labelState.Location = new Point(12, 8);
            this.labelState.Name = "labelState";
            this.labelState.Size = new Size(340, 20);
            this.labelState.Text = "Ожидание данных от прибора...";
            this.checkedListBox.CheckOnClick = true;
            this.checkedListBox.Location = new Point(12, 32);
            this.checkedListBox.Name = "checkedListBox";
            this.checkedListBox.Size = new Size(340, 180);
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new Point(196, 222);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(277, 222);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(364, 256);
            base.Controls.Add(this.labelState);
            base.Controls.Add(this.checkedListBox);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "LoadTrendsDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Загрузка трендов";
            base.VisibleChanged += new EventHandler(this.LoadTrendsDlg_VisibleChanged);
            base.ResumeLayout(false);
        }

        private void LoadTrendsDlg_VisibleChanged(object sender, EventArgs e)
        {
            // Окно используется повторно: каждый показ начинается с пустого списка, без результата.
            if (Visible)
            {
                bResult = false;
                TrendsLoading();
            }
        }

        internal void TrendsLoading()
        {
            trendsList.Clear();
            checkedListBox.Items.Clear();
            buttonOK.Enabled = false;
            labelState.Text = "Идёт загрузка трендов...";
        }

        /// <summary>
        /// Байты 2-5 блока - начало в секундах от 01.01.2000 (младший байт первым), байт 7 -
        /// интервал, с байта 8 - записи по 4 байта.
        /// </summary>
        internal void AddTrend(byte[] pocket)
        {
            // Stored as a copy, so later changes to the caller's buffer do not reach the list.
            trendsList.Add(pocket.Clone());
            DateTime start = new DateTime(2000, 1, 1).AddSeconds(BitConverter.ToInt32(pocket, 2));
            // For example, a 48-byte block holds (48 - 8) / 4 = 10 records; with pocket[7] = 60
            // that is 600 s, shown as 00:10:00. Durations of a day or more wrap, because only
            // HH:mm:ss is printed.
            int records = (pocket.Length - 8) / 4;
            int seconds = records * pocket[7];
            checkedListBox.Items.Add(start.ToString("dd.MM.yyyy HH:mm:ss") + " - " +
                new DateTime(0).AddSeconds(seconds).ToString("HH:mm:ss"), true);
        }

        internal void TrendsLoaded()
        {
            buttonOK.Enabled = true;
            labelState.Text = "Загружено блоков: " + trendsList.Count;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // OK with nothing checked still closes with OK, but bResult is false.
            bResult = checkedListBox.CheckedIndices.Count > 0;
            this.DialogResult = DialogResult.OK;
        }
    }
}
