/*
 * A modal dialog that edits the shared hardware settings in Config: the connection port, the
 * sampling rate and the monitor size. Load fills the port list and selects the stored values. OK
 * writes the selections back to Config, and Cancel keeps the stored values. Auto-detection and the
 * open-connection check go through mainFrm, so the caller must set that field before showing the
 * dialog. If it is left null, those steps are skipped.
 */
namespace WinOxy
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO.Ports;
    using System.Windows.Forms;

    public class InputDeviceSettings : Form
    {
        /// <summary>
        /// Set by the owner after construction, because the constructor only builds controls.
        /// </summary>
        internal OxyMainFrm mainFrm;
        private IContainer components = null;
        private Label label1;
        private Button buttonAuto;
        private Label label2;
        private ComboBox rateComboBox;
        private Button buttonOK;
        private Button buttonCancel;
        private ComboBox portComboBox;
        private Label label3;
        private ComboBox monitorComboBox;
        private Panel panel;

        public InputDeviceSettings()
        {
            this.InitializeComponent();
        }

        private void buttonAuto_Click(object sender, EventArgs e)
        {
            if (this.mainFrm != null)
            {
                // The detected port is written to the shared configuration at once, so it stays
                // even if the dialog is then cancelled.
                Config.CurrentPort = this.mainFrm.AutoFindDevice();
                // Both "" and "No" mean no port; either selects the "Не выбран" entry at index 0.
                if ((Config.CurrentPort != "") && (Config.CurrentPort != "No"))
                {
                    this.portComboBox.SelectedItem = Config.CurrentPort;
                }
                else
                {
                    this.portComboBox.SelectedIndex = 0;
                }
            }
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            // An unset port is stored as "No", so cancelling counts as an explicit choice of no
            // port.
            if (Config.CurrentPort == "")
            {
                Config.CurrentPort = "No";
            }
        }

        private void buttonOK_Click(object sender, EventArgs e)
        {
            if (this.portComboBox.SelectedItem != null)
            {
                // Index 0 is the "Не выбран" placeholder and is saved as "No".
                if (this.portComboBox.SelectedIndex != 0)
                {
                    Config.CurrentPort = this.portComboBox.SelectedItem.ToString();
                }
                else
                {
                    Config.CurrentPort = "No";
                }
                // Parses the selected text, so "100" becomes 100. The rate list is disabled, so
                // this saves the value Load selected.
                Config.SamplingRate = Convert.ToInt32(this.rateComboBox.SelectedItem.ToString());
                // Saved as a list index, not inches: 0 is the first entry and 5 the last of the
                // six sizes.
                Config.MonitorSize = this.monitorComboBox.SelectedIndex;
            }
            else
            {
                // This overrides the button's OK result, so the caller sees Cancel and nothing is
                // saved.
                this.DialogResult = DialogResult.Cancel;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enter and Esc map to OK and Cancel through AcceptButton and CancelButton. Each button's
        /// Click handler runs before the button's DialogResult closes the form, which lets
        /// buttonOK_Click replace OK with Cancel.
        /// </summary>
        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.buttonAuto = new Button();
            this.label2 = new Label();
            this.rateComboBox = new ComboBox();
            this.buttonOK = new Button();
            this.buttonCancel = new Button();
            this.portComboBox = new ComboBox();
            this.label3 = new Label();
            this.monitorComboBox = new ComboBox();
            this.panel = new Panel();
            base.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(20, 27);
            this.label1.Name = "label1";
            this.label1.Size = new Size(102, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Порт подключения";
            this.buttonAuto.Location = new Point(230, 22);
            this.buttonAuto.Name = "buttonAuto";
            this.buttonAuto.Size = new Size(119, 23);
            this.buttonAuto.TabIndex = 2;
            this.buttonAuto.Text = "Автоопределение";
            this.buttonAuto.UseVisualStyleBackColor = true;
            this.buttonAuto.Click += new EventHandler(this.buttonAuto_Click);
            this.label2.AutoSize = true;
            this.label2.Location = new Point(75, 64);
            this.label2.Name = "label2";
            this.label2.Size = new Size(150, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Частота дискретизации (Гц)";
            this.rateComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.rateComboBox.FormattingEnabled = true;
            this.rateComboBox.Items.AddRange(new object[] { "100" });
            this.rateComboBox.Location = new Point(231, 61);
            this.rateComboBox.Name = "rateComboBox";
            this.rateComboBox.Size = new Size(59, 21);
            this.rateComboBox.TabIndex = 4;
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Location = new Point(206, 156);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.Size = new Size(75, 23);
            this.buttonOK.TabIndex = 5;
            this.buttonOK.Text = "ОК";
            this.buttonOK.UseVisualStyleBackColor = true;
            this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Location = new Point(287, 156);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new Size(75, 23);
            this.buttonCancel.TabIndex = 6;
            this.buttonCancel.Text = "Отмена";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new EventHandler(this.buttonCancel_Click);
            this.portComboBox.DropDownHeight = 250;
            this.portComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.portComboBox.FormattingEnabled = true;
            this.portComboBox.IntegralHeight = false;
            this.portComboBox.Items.AddRange(new object[] { "Не выбран", "USB" });
            this.portComboBox.Location = new Point(128, 23);
            this.portComboBox.Name = "portComboBox";
            this.portComboBox.Size = new Size(92, 21);
            this.portComboBox.TabIndex = 1;
            this.label3.AutoSize = true;
            this.label3.Location = new Point(127, 95);
            this.label3.Name = "label3";
            this.label3.Size = new Size(98, 13);
            this.label3.TabIndex = 7;
            this.label3.Text = "Размер монитора";
            this.monitorComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.monitorComboBox.Enabled = false;
            this.monitorComboBox.FormattingEnabled = true;
            this.monitorComboBox.Items.AddRange(new object[] { "14''", "15''", "17''", "19''", "20''", "21''" });
            this.monitorComboBox.Location = new Point(230, 92);
            this.monitorComboBox.Name = "monitorComboBox";
            this.monitorComboBox.Size = new Size(60, 21);
            this.monitorComboBox.TabIndex = 8;
            this.panel.BorderStyle = BorderStyle.Fixed3D;
            this.panel.Location = new Point(10, 141);
            this.panel.Name = "panel";
            this.panel.Size = new Size(355, 4);
            this.panel.TabIndex = 18;
            base.AcceptButton = this.buttonOK;
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = SystemColors.Control;
            base.CancelButton = this.buttonCancel;
            base.ClientSize = new Size(374, 191);
            base.Controls.Add(this.panel);
            base.Controls.Add(this.monitorComboBox);
            base.Controls.Add(this.label3);
            base.Controls.Add(this.portComboBox);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.Controls.Add(this.rateComboBox);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.buttonAuto);
            base.Controls.Add(this.label1);
            base.FormBorderStyle = FormBorderStyle.FixedDialog;
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "InputDeviceSettings";
            base.ShowInTaskbar = false;
            base.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Конфигурация оборудования";
            base.Load += new EventHandler(this.InputDeviceSettings_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        private void InputDeviceSettings_Load(object sender, EventArgs e)
        {
            // Only names that exist on this machine at load time are offered, after "Не выбран"
            // and "USB".
            string[] portNames = SerialPort.GetPortNames();
            // Detected ports go after the fixed entries, so index 0 stays the placeholder.
            this.portComboBox.Items.AddRange(portNames);
            if ((Config.CurrentPort != "") && (Config.CurrentPort != "No"))
            {
                // If this port is not listed, the selection can stay empty and OK then falls back
                // to Cancel.
                this.portComboBox.SelectedItem = Config.CurrentPort;
            }
            else
            {
                this.portComboBox.SelectedIndex = 0;
            }
            // The value is matched as text against the single "100" entry.
            this.rateComboBox.SelectedItem = Config.SamplingRate.ToString();
            this.rateComboBox.Enabled = false;
            // Config.MonitorSize is used directly as an index, so it must be 0 to 5 to match the
            // six entries.
            this.monitorComboBox.SelectedIndex = Config.MonitorSize;
            // The port cannot change while a connection is open; without mainFrm the controls stay
            // enabled.
            if ((this.mainFrm != null) && ((this.mainFrm.io != null) && this.mainFrm.io.IsOpen()))
            {
                this.portComboBox.Enabled = false;
                this.buttonAuto.Enabled = false;
            }
            else
            {
                this.portComboBox.Enabled = true;
                this.buttonAuto.Enabled = true;
            }
        }
    }
}
