/*
 * Panel created hidden. Show sets the text and icon, shows Cancel only for OKCancel and brings the
 * panel to the front. OK clears the main form's message flag through SetMessageDlgFlag(false)
 * before hiding.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Сообщение о состоянии прибора поверх вкладок главного окна. «ОК» снова разрешает
    /// сообщение об отсутствии данных; «Отмена» скрывает его до прихода данных.
    /// </summary>
    public class MessageDlg : UserControl
    {
        private PictureBox pictureIcon;
        private Label labelMessage;
        private Button buttonOK;
        private Button buttonCancel;

        public MessageDlg()
        {
            this.InitializeComponent();
            base.Hide();
        }

        private void InitializeComponent()
        {
            this.pictureIcon = new PictureBox();
            this.labelMessage = new Label();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            base.SuspendLayout();
            this.pictureIcon.Location = new Point(12, 12);
            this.pictureIcon.Name = "pictureIcon";
            this.pictureIcon.Size = new Size(32, 32);
            this.labelMessage.Location = new Point(56, 12);
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.Size = new Size(256, 56);
            this.buttonOK.Location = new Point(156, 76);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.Location = new Point(237, 76);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            base.Controls.Add(this.pictureIcon);
            base.Controls.Add(this.labelMessage);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            this.BackColor = SystemColors.Info;
            base.Name = "MessageDlg";
            base.Size = new Size(324, 108);
            base.ResumeLayout(false);
        }

        public void Show(string text, Icon icon, MessageBoxButtons buttons)
        {
            labelMessage.Text = text;
            pictureIcon.Image = icon.ToBitmap();
            buttonCancel.Visible = (buttons == MessageBoxButtons.OKCancel);
            // 237 is Cancel's own position, so a lone OK takes the right-hand slot.
            buttonOK.Left = buttonCancel.Visible ? 156 : 237;
            base.Show();
            base.BringToFront();
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            ((OxyMainFrm)base.ParentForm).SetMessageDlgFlag(false);
            base.Hide();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            base.Hide();
        }
    }
}
