/*
 * Shows a notice about the new examination with four centred links, each passing its click to a
 * command of the containing OxyMainFrm.
 */
namespace WinOxy
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Список действий на вкладке нового обследования. Каждая ссылка вызывает команду главного
	/// окна; ItemCommandMonitor скрывает список.
	/// </summary>
	public class PatientActionList : UserControl
	{
		private Label labelText;

		private LinkLabel linkRunMonitor;

		private LinkLabel linkEditPatient;

		private LinkLabel linkWindowsConfig;

		private LinkLabel linkPlotColors;

		/// <summary>
		/// Each link's Left is computed after AutoSize is set, so PreferredWidth is the width of
		/// its text. A 100-pixel link gets Left = (428 - 100) / 2 = 164.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.linkRunMonitor = new LinkLabel();
			this.linkEditPatient = new LinkLabel();
			this.linkWindowsConfig = new LinkLabel();
			this.linkPlotColors = new LinkLabel();
			base.SuspendLayout();
			this.labelText.AutoSize = false;
			this.labelText.BackColor = Color.Transparent;
			this.labelText.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.labelText.Location = new Point(0, 20);
			this.labelText.Name = "labelText";
			this.labelText.Size = new Size(428, 30);
			this.labelText.TabIndex = 0;
			this.labelText.Text = "Создано новое обследование. \r\nВы можете выбрать следующие действия из списка:";
			this.labelText.TextAlign = ContentAlignment.MiddleCenter;
			this.linkRunMonitor.Location = new Point(0, 64);
			this.linkRunMonitor.Name = "linkRunMonitor";
			this.linkRunMonitor.TabIndex = 1;
			this.linkRunMonitor.Text = "Запустить монитор";
			this.linkRunMonitor.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkRunMonitor_LinkClicked);
			this.linkEditPatient.Location = new Point(0, 88);
			this.linkEditPatient.Name = "linkEditPatient";
			this.linkEditPatient.TabIndex = 2;
			this.linkEditPatient.Text = "Редактировать данные пациента";
			this.linkEditPatient.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkEditPatient_LinkClicked);
			this.linkWindowsConfig.Location = new Point(0, 112);
			this.linkWindowsConfig.Name = "linkWindowsConfig";
			this.linkWindowsConfig.TabIndex = 3;
			this.linkWindowsConfig.Text = "Конфигурация окон";
			this.linkWindowsConfig.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkWindowsConfig_LinkClicked);
			this.linkPlotColors.Location = new Point(0, 136);
			this.linkPlotColors.Name = "linkPlotColors";
			this.linkPlotColors.TabIndex = 4;
			this.linkPlotColors.Text = "Цвета графиков";
			this.linkPlotColors.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkPlotColors_LinkClicked);
			foreach (LinkLabel link in new LinkLabel[] { this.linkRunMonitor, this.linkEditPatient, this.linkWindowsConfig, this.linkPlotColors })
			{
				// Mono draws a link of a wider, centred label away from its text, so each link
				// keeps its text's size and is centred by its location.
				link.AutoSize = true;
				link.BackColor = Color.Transparent;
				link.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
				link.LinkBehavior = LinkBehavior.HoverUnderline;
				link.Left = (428 - link.PreferredWidth) / 2;
				link.TabStop = true;
				base.Controls.Add(link);
			}
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.BackgroundImage = Properties.Resources.master_bkg;
			this.BorderStyle = BorderStyle.FixedSingle;
			base.Controls.Add(this.labelText);
			base.Name = "PatientActionList";
			base.Size = new Size(428, 178);
			base.ResumeLayout(false);
		}

		public PatientActionList()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// The list must sit on an OxyMainFrm for the ParentForm cast in each handler to succeed.
		/// </summary>
		private void linkRunMonitor_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).ItemCommandMonitor(null);
		}

		private void linkEditPatient_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).EditCurrentPatient();
		}

		private void linkWindowsConfig_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).WindowsConfig();
		}

		private void linkPlotColors_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).PlotColorsConfig();
		}
	}
}
