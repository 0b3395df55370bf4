/*
 * Offers six layout modes numbered 1–6 (index + 1). The constructor checks the mode equal to
 * viewMode and, for trend-only documents, enables only mode 4. OK stores the checked mode's number
 * in SelectedItem; otherwise SelectedItem keeps viewMode.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Выбор одного из шести режимов расположения окон (SplitConfiguration). Для обследования
    /// только с трендами доступен лишь режим 4.
    /// </summary>
    internal class WindowsConfigDlg : Form
    {
        internal int SelectedItem;
        private RadioButton[] modes;
        private Button buttonOK;
        private Button buttonCancel;

        public WindowsConfigDlg(int viewMode, bool isOnlyTrends)
        {
            this.SelectedItem = viewMode;
            this.InitializeComponent();
            for (int i = 0; i < modes.Length; i++)
            {
                modes[i].Checked = (i + 1 == viewMode);
                modes[i].Enabled = !isOnlyTrends || (i + 1 == 4);
            }
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            string[] names = new string[] {
                "Пульсоксиграмма сверху", "Пульс и сатурация сверху", "Пульсоксиграмма, пульс и сатурация",
                "Только тренды пульса и сатурации", "Только пульсоксиграмма", "Тренды справа" };
            this.modes = new RadioButton[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                this.modes[i] = new RadioButton();
                this.modes[i].Location = new Point(16, 12 + i * 24);
                this.modes[i].Size = new Size(280, 20);
                this.modes[i].Text = names[i];
                base.Controls.Add(this.modes[i]);
            }
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(140, 164);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(221, 164);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(308, 198);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "WindowsConfigDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Конфигурация окон";
            base.ResumeLayout(false);
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // If no radio button is checked, for example viewMode outside 1–6, SelectedItem keeps
            // its constructor value.
            for (int i = 0; i < modes.Length; i++)
            {
                if (modes[i].Checked)
                {
                    SelectedItem = i + 1;
                }
            }
        }
    }
}
