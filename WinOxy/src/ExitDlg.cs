/*
 * Confirms exit with text the caller passes to SetText. When OK is pressed, the check box state is
 * copied into isCheckSaveAll, which the caller reads after the dialog closes.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Вопрос о завершении работы при открытых обследованиях.
    /// </summary>
    internal class ExitDlg : Form
    {
        internal bool isCheckSaveAll = true;
        private Label labelText;
        private CheckBox checkSaveAll;
        private Button buttonOK;
        private Button buttonCancel;

        public ExitDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.checkSaveAll = new CheckBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.labelText.Location = new Point(12, 12);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(320, 40);
            this.checkSaveAll.Checked = true;
            this.checkSaveAll.Location = new Point(12, 56);
            this.checkSaveAll.Name = "checkSaveAll";
            this.checkSaveAll.Size = new Size(320, 20);
            this.checkSaveAll.Text = "Сохранить все открытые обследования";
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(176, 86);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(257, 86);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(344, 120);
            base.Controls.Add(this.labelText);
            base.Controls.Add(this.checkSaveAll);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "ExitDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = Properties.Resources.stringWinOxy;
            base.ResumeLayout(false);
        }

        internal void SetText(string text)
        {
            labelText.Text = text;
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            // This runs only on OK's click, so Cancel or Esc leaves the field at its previous
            // value.
            isCheckSaveAll = checkSaveAll.Checked;
        }
    }
}
