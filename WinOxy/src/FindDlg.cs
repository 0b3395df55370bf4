/*
 * Waiting box shown during device search. OK and FAIL set DialogResult, which closes it with OK or
 * Cancel, and its Cancel button closes it directly.
 */
namespace WinOxy
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Показывается, пока порт опрашивается при автоопределении. Принятые данные закрывают его с
    /// результатом OK, тайм-аут - с Cancel.
    /// </summary>
    internal class FindDlg : Form
    {
        private Label labelText;
        private Button buttonCancel;

        public FindDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.labelText.Location = new Point(12, 12);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(260, 36);
            this.labelText.Text = "Поиск прибора. Подождите...";
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(197, 56);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(284, 90);
            base.Controls.Add(this.labelText);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "FindDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Автоопределение";
            base.ResumeLayout(false);
        }

        internal void OK()
        {
            this.DialogResult = DialogResult.OK;
        }

        internal void FAIL()
        {
            this.DialogResult = DialogResult.Cancel;
        }
    }
}
