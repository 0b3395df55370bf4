/*
 * Fixed-size box showing the program name, a description line and the application version; its one
 * button both accepts and cancels.
 */
namespace WinOxy
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// О программе.
    /// </summary>
    internal class AboutDlg : Form
    {
        private Label labelText;
        private Button buttonOK;

        public AboutDlg()
        {
            this.InitializeComponent();
        }

        private void InitializeComponent()
        {
            this.labelText = new Label();
            this.buttonOK = new Button();
            base.SuspendLayout();
            this.labelText.Location = new Point(12, 12);
            this.labelText.Name = "labelText";
            this.labelText.Size = new Size(280, 60);
            this.labelText.Text = Properties.Resources.stringWinOxy + "\r\nПрограмма пульсоксиметрии\r\nВерсия " + Application.ProductVersion;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(217, 80);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonOK;
            base.ClientSize = new Size(304, 114);
            base.Controls.Add(this.labelText);
            base.Controls.Add(this.buttonOK);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "AboutDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "О программе";
            base.ResumeLayout(false);
        }
    }
}
