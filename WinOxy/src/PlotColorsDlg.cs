/*
 * Lets the user pick six plot colors: the four channel colors and the montage's pulse and
 * saturation colors. The constructor builds a label and a color button per row and fills each
 * button's BackColor from the document. A button click edits only that button. Only the OK handler
 * writes to the document, so Cancel leaves it unchanged.
 */
namespace WinOxy
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Цвета каналов, пульса и сатурации обследования. По «ОК» цвета записываются в документ, а
    /// флаги Change* говорят, какие графики перерисовать.
    /// </summary>
    internal class PlotColorsDlg : Form
    {
        internal bool ChangeOxyColor;
        internal bool ChangePulseColor;
        internal bool ChangeSaturColor;
        private Document document;
        private Button[] colorButtons;
        private Button buttonOK;
        private Button buttonCancel;
        private ColorDialog colorDialog;

        public PlotColorsDlg(Document document)
        {
            this.document = document;
            this.InitializeComponent();
            // Buttons 0–3 follow the names order in InitializeComponent and map to channels 0–3; 4
            // is pulse and 5 is saturation.
            for (int i = 0; i < 4; i++)
            {
                colorButtons[i].BackColor = Color.FromArgb(document.Channels[i].Color);
            }
            colorButtons[4].BackColor = Color.FromArgb(document.Montage.PulseColor);
            colorButtons[5].BackColor = Color.FromArgb(document.Montage.SaturColor);
        }

        private void InitializeComponent()
        {
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.colorDialog = new ColorDialog();
            base.SuspendLayout();
            string[] names = new string[] { Properties.Resources.stringKConst, Properties.Resources.stringIKConst,
                Properties.Resources.stringKVar, Properties.Resources.stringIKVar,
                Properties.Resources.stringPulse, Properties.Resources.stringSatur };
            this.colorButtons = new Button[names.Length];
            for (int i = 0; i < names.Length; i++)
            {
                base.Controls.Add(new Label() { Text = names[i], Location = new Point(12, 16 + i * 28), Size = new Size(160, 20) });
                this.colorButtons[i] = new Button();
                this.colorButtons[i].Location = new Point(180, 12 + i * 28);
                this.colorButtons[i].Size = new Size(60, 23);
                this.colorButtons[i].Click += new EventHandler(this.colorButton_Click);
                base.Controls.Add(this.colorButtons[i]);
            }
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(84, 186);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.Text = "ОК";
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(165, 186);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.Text = "Отмена";
            base.AcceptButton = this.buttonOK;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(252, 220);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.buttonCancel);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "PlotColorsDlg";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Цвета графиков";
            base.ResumeLayout(false);
        }

        private void colorButton_Click(object sender, EventArgs e)
        {
            Button button = (Button)sender;
            // The single ColorDialog is shared by all six buttons, so it is seeded with the
            // clicked button's color; cancelling keeps that color.
            colorDialog.Color = button.BackColor;
            if (colorDialog.ShowDialog() == DialogResult.OK)
            {
                button.BackColor = colorDialog.Color;
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < 4; i++)
            {
                // Colors are compared as ARGB ints, so a named color equal in value to the stored
                // one counts as unchanged.
                int color = colorButtons[i].BackColor.ToArgb();
                if (color != document.Channels[i].Color)
                {
                    document.Channels[i].Color = color;
                    // One flag covers all four channels, set if any of them differs.
                    ChangeOxyColor = true;
                }
            }
            if (colorButtons[4].BackColor.ToArgb() != document.Montage.PulseColor)
            {
                document.Montage.PulseColor = colorButtons[4].BackColor.ToArgb();
                ChangePulseColor = true;
            }
            if (colorButtons[5].BackColor.ToArgb() != document.Montage.SaturColor)
            {
                document.Montage.SaturColor = colorButtons[5].BackColor.ToArgb();
                ChangeSaturColor = true;
            }
        }
    }
}
