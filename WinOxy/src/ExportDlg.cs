/*
 * Collects export options and copies them into the internal fields only when OK succeeds, so the
 * caller reads iDataType, iSeparator, iShowTime and strFileName after a DialogResult of OK. The OK
 * button has no preset DialogResult; buttonOK_Click sets it, which keeps the dialog open while no
 * file name is given. IsEnableExportTime must be set before the form loads, because the Load
 * handler reads it.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Параметры экспорта: тип данных (0 - исходные каналы, 1 - SpO2, 2 - пульс, 3 - ПИ),
    /// разделитель (0 - табуляция, 1 - запятая), столбец времени и имя файла.
    /// </summary>
    internal class ExportDlg : Form
    {
        internal bool IsEnableExportTime = true;
        internal int iDataType = 0;
        internal int iSeparator = 0;
        internal int iShowTime = 0;
        internal string strFileName = "";
        private RadioButton[] dataTypes;
        private RadioButton radioTab;
        private RadioButton radioComma;
        private CheckBox checkTime;
        private TextBox textFileName;
        private Button buttonBrowse;
        private Button buttonOK;
        private Button buttonCancel;
        private GroupBox groupData;
        private GroupBox groupSeparator;

        public ExportDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.groupData = new GroupBox();
            this.groupSeparator = new GroupBox();
            this.radioTab = new RadioButton();
            this.radioComma = new RadioButton();
            this.checkTime = new CheckBox();
            this.textFileName = new TextBox();
            this.buttonBrowse = new Button();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            string[] names = new string[] { "Исходные данные каналов", "Сатурация (SpO2)", "Пульс", "Перфузионный индекс" };
            this.dataTypes = new RadioButton[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                this.dataTypes[i] = new RadioButton();
                this.dataTypes[i].Location = new Point(10, 20 + i * 22);
                this.dataTypes[i].Size = new Size(200, 20);
                this.dataTypes[i].Text = names[i];
                this.groupData.Controls.Add(this.dataTypes[i]);
            }
            this.dataTypes[0].Checked = true;
            this.groupData.Location = new Point(12, 8);
            this.groupData.Size = new Size(220, 112);
            this.groupData.Text = "Данные";
            this.radioTab.Checked = true;
            this.radioTab.Location = new Point(10, 20);
            this.radioTab.Size = new Size(110, 20);
            this.radioTab.Text = "Табуляция";
            this.radioComma.Location = new Point(10, 42);
            this.radioComma.Size = new Size(110, 20);
            this.radioComma.Text = "Запятая";
            this.groupSeparator.Controls.Add(this.radioTab);
            this.groupSeparator.Controls.Add(this.radioComma);
            this.groupSeparator.Location = new Point(240, 8);
            this.groupSeparator.Size = new Size(130, 72);
            this.groupSeparator.Text = "Разделитель";
            this.checkTime.Location = new Point(240, 90);
            this.checkTime.Size = new Size(130, 20);
            this.checkTime.Text = "Время (мс)";
            this.textFileName.Location = new Point(12, 130);
            this.textFileName.Name = "textFileName";
            this.textFileName.Size = new Size(320, 20);
            this.buttonBrowse.Location = new Point(338, 128);
            this.buttonBrowse.Size = new Size(32, 23);
            this.buttonBrowse.Text = "...";
            this.buttonBrowse.Click += new EventHandler(this.buttonBrowse_Click);
            this.buttonOK.Location = new Point(214, 162);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(295, 162);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(382, 196);
            base.Controls.Add(this.groupData);
            base.Controls.Add(this.groupSeparator);
            base.Controls.Add(this.checkTime);
            base.Controls.Add(this.textFileName);
            base.Controls.Add(this.buttonBrowse);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ExportDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Экспорт данных";
            base.Load += new EventHandler(this.ExportDlg_Load);
            base.ResumeLayout(false);
        }

        private void ExportDlg_Load(object sender, EventArgs e)
        {
            checkTime.Enabled = IsEnableExportTime;
            if (!IsEnableExportTime)
            {
                checkTime.Checked = false;
            }
        }

        private void buttonBrowse_Click(object sender, EventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "Текстовые файлы (*.txt)|*.txt|Все файлы (*.*)|*.*";
            // The save dialog opens in Program.OxyFilesPath.
            sfd.InitialDirectory = Program.OxyFilesPath;
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                textFileName.Text = sfd.FileName;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // An empty or blank name opens the save dialog. If that is cancelled too, the click
            // returns without setting DialogResult and the export dialog stays open.
            if (textFileName.Text.Trim() == "")
            {
                buttonBrowse_Click(sender, e);
                if (textFileName.Text.Trim() == "")
                {
                    return;
                }
            }
            // Only one radio button in the group can be checked; the loop keeps the last checked
            // index, and the first one is checked by default.
            for (int i = 0; i < dataTypes.Length; i++)
            {
                if (dataTypes[i].Checked)
                {
                    iDataType = i;
                }
            }
            iSeparator = radioComma.Checked ? 1 : 0;
            iShowTime = checkTime.Checked ? 1 : 0;
            strFileName = textFileName.Text.Trim();
            this.DialogResult = DialogResult.OK;
        }
    }
}
