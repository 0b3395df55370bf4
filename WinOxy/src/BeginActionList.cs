/*
 * A start panel with a caption and five links. Each link click casts ParentForm to OxyMainFrm and
 * calls one of its commands, so the panel only works when hosted in that form. On Enter, the
 * database link's Enabled state is copied from the form's IsDatabaseItemEnabled flag.
 */
namespace WinOxy
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using WinOxy.Properties;

	public class BeginActionList : UserControl
	{
		private IContainer components;

		private Label labelText;

		private LinkLabel linkCreateNewPatient;

		private LinkLabel linkRunDataRecord;

		private LinkLabel linkLoadTrends;

		private LinkLabel linkGoToDB;

		private LinkLabel linkOpenFile;

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// TabIndex values order the links from top to bottom by Location.Y, not by the order they
		/// are created or added.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelText = new Label();
			this.linkCreateNewPatient = new LinkLabel();
			this.linkRunDataRecord = new LinkLabel();
			this.linkLoadTrends = new LinkLabel();
			this.linkGoToDB = new LinkLabel();
			this.linkOpenFile = new LinkLabel();
			base.SuspendLayout();
			this.labelText.Anchor = AnchorStyles.None;
			this.labelText.AutoSize = true;
			this.labelText.BackColor = Color.Transparent;
			this.labelText.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.labelText.Location = new Point(52, 35);
			this.labelText.Name = "labelText";
			this.labelText.Size = new Size(325, 26);
			this.labelText.TabIndex = 0;
			this.labelText.Text = "Открытые документы отсутствуют. \r\nВы можете выбрать следующие действия из списка:";
			this.labelText.TextAlign = ContentAlignment.MiddleCenter;
			this.linkCreateNewPatient.Anchor = AnchorStyles.None;
			this.linkCreateNewPatient.AutoSize = true;
			this.linkCreateNewPatient.BackColor = Color.Transparent;
			this.linkCreateNewPatient.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.linkCreateNewPatient.LinkBehavior = LinkBehavior.HoverUnderline;
			this.linkCreateNewPatient.Location = new Point(134, 74);
			this.linkCreateNewPatient.Name = "linkCreateNewPatient";
			this.linkCreateNewPatient.Size = new Size(160, 13);
			this.linkCreateNewPatient.TabIndex = 1;
			this.linkCreateNewPatient.TabStop = true;
			this.linkCreateNewPatient.Text = "Создать нового пациента";
			this.linkCreateNewPatient.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkCreateNewPatient_LinkClicked);
			this.linkRunDataRecord.Anchor = AnchorStyles.None;
			this.linkRunDataRecord.AutoSize = true;
			this.linkRunDataRecord.BackColor = Color.Transparent;
			this.linkRunDataRecord.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.linkRunDataRecord.LinkBehavior = LinkBehavior.HoverUnderline;
			this.linkRunDataRecord.Location = new Point(153, 131);
			this.linkRunDataRecord.Name = "linkRunDataRecord";
			this.linkRunDataRecord.Size = new Size(122, 13);
			this.linkRunDataRecord.TabIndex = 4;
			this.linkRunDataRecord.TabStop = true;
			this.linkRunDataRecord.Text = "Запустить монитор\r\n";
			this.linkRunDataRecord.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkRunDataRecord_LinkClicked);
			this.linkLoadTrends.Anchor = AnchorStyles.None;
			this.linkLoadTrends.AutoSize = true;
			this.linkLoadTrends.BackColor = Color.Transparent;
			this.linkLoadTrends.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.linkLoadTrends.LinkBehavior = LinkBehavior.HoverUnderline;
			this.linkLoadTrends.Location = new Point(157, 150);
			this.linkLoadTrends.Name = "linkLoadTrends";
			this.linkLoadTrends.Size = new Size(115, 13);
			this.linkLoadTrends.TabIndex = 5;
			this.linkLoadTrends.TabStop = true;
			this.linkLoadTrends.Text = "Загрузить тренды";
			this.linkLoadTrends.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLoadTrends_LinkClicked);
			this.linkGoToDB.Anchor = AnchorStyles.None;
			this.linkGoToDB.AutoSize = true;
			this.linkGoToDB.BackColor = Color.Transparent;
			this.linkGoToDB.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.linkGoToDB.LinkBehavior = LinkBehavior.HoverUnderline;
			this.linkGoToDB.Location = new Point(141, 112);
			this.linkGoToDB.Name = "linkGoToDB";
			this.linkGoToDB.Size = new Size(147, 13);
			this.linkGoToDB.TabIndex = 3;
			this.linkGoToDB.TabStop = true;
			this.linkGoToDB.Text = "Перейти к базе данных";
			this.linkGoToDB.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkGoToDB_LinkClicked);
			this.linkOpenFile.Anchor = AnchorStyles.None;
			this.linkOpenFile.AutoSize = true;
			this.linkOpenFile.BackColor = Color.Transparent;
			this.linkOpenFile.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 204);
			this.linkOpenFile.LinkBehavior = LinkBehavior.HoverUnderline;
			this.linkOpenFile.Location = new Point(122, 93);
			this.linkOpenFile.Name = "linkOpenFile";
			this.linkOpenFile.Size = new Size(185, 13);
			this.linkOpenFile.TabIndex = 2;
			this.linkOpenFile.TabStop = true;
			this.linkOpenFile.Text = "Открыть существующий файл\r\n";
			this.linkOpenFile.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkOpenFile_LinkClicked);
			base.AutoScaleDimensions = new SizeF(6f, 13f);
			base.AutoScaleMode = AutoScaleMode.Font;
			this.BackColor = SystemColors.Window;
			this.BackgroundImage = Resources.master_bkg;
			this.BorderStyle = BorderStyle.FixedSingle;
			base.Controls.Add(this.linkOpenFile);
			base.Controls.Add(this.linkGoToDB);
			base.Controls.Add(this.linkLoadTrends);
			base.Controls.Add(this.linkRunDataRecord);
			base.Controls.Add(this.linkCreateNewPatient);
			base.Controls.Add(this.labelText);
			base.Name = "BeginActionList";
			base.Size = new Size(428, 198);
			base.Enter += new EventHandler(this.BeginActionList_Enter);
			base.ResumeLayout(false);
			base.PerformLayout();
		}

		public BeginActionList()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// If the parent form is not an OxyMainFrm, the cast throws, and with no parent form the
		/// call fails on null.
		/// </summary>
		private void linkCreateNewPatient_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).createDocFromPatienDlg();
		}

		/// <summary>
		/// Hands the link's sender and event args straight to the form's menu handler.
		/// </summary>
		private void linkOpenFile_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).openMenuItem_Click(sender, e);
		}

		private void linkGoToDB_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).ItemCommandDatabase(null);
		}

		private void linkRunDataRecord_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).ItemCommandMonitor(null);
		}

		private void linkLoadTrends_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			((OxyMainFrm)base.ParentForm).ItemCommandLoadTrends(null);
		}

		/// <summary>
		/// The form's flag is read again each time focus enters the panel, so the database link
		/// follows changes made while the panel was inactive.
		/// </summary>
		private void BeginActionList_Enter(object sender, EventArgs e)
		{
			if (((OxyMainFrm)base.ParentForm).IsDatabaseItemEnabled)
			{
				this.linkGoToDB.Enabled = true;
			}
			else
			{
				this.linkGoToDB.Enabled = false;
			}
		}
	}
}
