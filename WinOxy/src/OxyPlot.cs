/*
 * Draws up to four signal channels of a Document as traces on a WinForms user control, with a
 * toolbar for choosing the shown channels, an overlaid or stacked layout, the gain and the sweep
 * speed. In open mode the control shows a stored document: the scroll bar picks a start sample,
 * and Draw() re-renders a whole window of samples read with Document.ReadSamples. Otherwise
 * Draw(short[]) is called once per incoming sample and sweeps a cursor across the width, wrapping
 * at the right edge. Both paths share the layout and scales computed by resizePlot, a background
 * bitmap holding frames, separators and names, and a paint bitmap that OnPaint copies to the
 * screen. Changes of channels, layout, colour or size go through UpdatePlot, which rebuilds the
 * bitmaps before drawing.
 */
namespace WinOxy
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Drawing2D;

	public class OxyPlot : UserControl {
		#region Fields
		private System.ComponentModel.IContainer components;

		private ToolStrip toolBar;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripButton btnOverlay;
		private ToolStripButton btnNoOverlay;
		
		private ToolStripButton btnIKConst;
		private ToolStripButton btnKVar;
		private ToolStripButton btnIKVar;
		private ToolStripButton btnKConst;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripComboBox comboBoxGain;
		private ToolStripComboBox comboBoxSpeed;
		private ToolStripButton btnClose;
		private HScrollBar hScrollBar;
		private ColorDialog colorDialog;

		/// <summary>
		/// Integer pixel column where the live sweep draws its next sample; it trails xRealOffset,
		/// which adds up the fractional pixels-per-sample step.
		/// </summary>
		private int xOffset = 0;
		private float xRealOffset = 0F;
		/// <summary>
		/// Whole pixels the live sweep moved on its last step; it starts at 1, so the first live
		/// call already erases a strip ahead of the cursor.
		/// </summary>
		private int delta = 1;
		private Rectangle rcArea = new Rectangle();
		private Rectangle rcRedraw = new Rectangle();
		/// <summary>
		/// Previous point of each trace so the next segment can join it; indexed by display slot
		/// (position among shown channels), not by channel number.
		/// </summary>
		private Point[] oldPoint = new Point[4];
		/// <summary>
		/// Vertical band of each display slot in paint-bitmap coordinates; in overlay mode every
		/// slot covers the whole plot area.
		/// </summary>
		private Rectangle[] areaGraphs = new Rectangle[4];
		/// <summary>
		/// Per-channel factor from sample value to pixels, recomputed on every draw for automatic
		/// gain.
		/// </summary>
		private float[] coeffs = new float[4];
		/// <summary>
		/// Height of the strip above the plot frame: 16 pixels in open mode, where it holds the
		/// time marks, 3 otherwise.
		/// </summary>
		private int iMargin = 0;
		/// <summary>
		/// Static background (frames, separators, channel names) that live drawing copies back to
		/// erase old trace columns.
		/// </summary>
		private Bitmap backBmp = null;
		/// <summary>
		/// Composed image shown by OnPaint; traces are drawn into it over a copy of backBmp.
		/// </summary>
		internal Bitmap paintBmp = null;
		private Isoline[] isolines = new Isoline[4];
		/// <summary>
		/// Set for every channel by resizePlot and cleared after the first live sample, which
		/// passes it to RemoveIsoline with that sample.
		/// </summary>
		private bool[] bFirstFragment = new bool[4];
		/// <summary>
		/// Pixels per sample unit at 100 % gain: rcArea height divided by the shown count (the
		/// whole height when overlaid) over Config.MAX_VALUE; fixed gains multiply it by their
		/// percentage.
		/// </summary>
		private float fullCoeff = 1.0F;

		private Pen penBlack = new Pen(Color.Black);
		private Pen penGray = new Pen(Color.LightGray);
		private Pen penDarkGray = new Pen(Color.DarkGray);
		private Font fontSansSerif8 = new Font(FontFamily.GenericSansSerif, 8);
		private SolidBrush brushGray = new SolidBrush(Color.LightGray);
		private SolidBrush brushDarkGray = new SolidBrush(Color.DarkGray);
		private SolidBrush brushBlack = new SolidBrush(Color.Black);
		private SolidBrush brushYellow = new SolidBrush(Color.Yellow);
		private SolidBrush brushFragment = new SolidBrush(Color.Red);
        private SolidBrush brushGreen = new SolidBrush(Color.Green);
        private SolidBrush brushRed = new SolidBrush(Color.Red);

        private SolidBrush brushWhite = new SolidBrush(Color.White);

        private Pen[] pens = new Pen[4] { new Pen(Color.FromArgb(Config.KConstCnannelColor)), new Pen(Color.FromArgb(Config.IKConstCnannelColor)), new Pen(Color.FromArgb(Config.KVarCnannelColor)), new Pen(Color.FromArgb(Config.IKVarCnannelColor))};
		private SolidBrush[] brushes = new SolidBrush[4] { new SolidBrush(Color.FromArgb(Config.KConstCnannelColor)), new SolidBrush(Color.FromArgb(Config.IKConstCnannelColor)), new SolidBrush(Color.FromArgb(Config.KVarCnannelColor)), new SolidBrush(Color.FromArgb(Config.IKVarCnannelColor))};
		private LinkLabel[] labels = new LinkLabel[4] { new LinkLabel(), new LinkLabel(), new LinkLabel(), new LinkLabel() };

		private Document document;
		/// <summary>
		/// The four channel flags plus a fifth that enables the marker triangles of channel index 4
		/// in the open-mode Draw.
		/// </summary>
		private bool[] showChannel = new bool[5] { Config.ShowKConstCnannel, Config.ShowIKConstCnannel, Config.ShowKVarCnannel, Config.ShowIKVarCnannel, Config.ShowTrendsLabel };

		/// <summary>
		/// Chooses between viewing a stored document (scroll bar, clickable channel names) and
		/// drawing live samples.
		/// </summary>
		internal bool IsOpenMode = false; 
		/// <summary>
		/// Stays false until OxyPlot_Load has synced the toolbar, so resize and combo-box events
		/// raised during loading do not lay out or draw.
		/// </summary>
		private bool IsLoaded = false;
		/// <summary>
		/// Number of shown channels among the first four; it divides the plot height into slots,
		/// and zero draws a prompt instead of traces.
		/// </summary>
		private int channelsCount = 0;
		#endregion // Fields

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			if (backBmp != null) {
				backBmp.Dispose();
			}
			if (paintBmp != null) {
				paintBmp.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OxyPlot));
            this.toolBar = new System.Windows.Forms.ToolStrip();
            this.btnKConst = new System.Windows.Forms.ToolStripButton();
            this.btnIKConst = new System.Windows.Forms.ToolStripButton();
            this.btnKVar = new System.Windows.Forms.ToolStripButton();
            this.btnIKVar = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOverlay = new System.Windows.Forms.ToolStripButton();
            this.btnNoOverlay = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.comboBoxGain = new System.Windows.Forms.ToolStripComboBox();
            this.comboBoxSpeed = new System.Windows.Forms.ToolStripComboBox();
            this.btnClose = new System.Windows.Forms.ToolStripButton();
            this.hScrollBar = new System.Windows.Forms.HScrollBar();
            this.colorDialog = new System.Windows.Forms.ColorDialog();
            this.toolBar.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolBar
            // 
            this.toolBar.AutoSize = false;
            this.toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnKConst,
            this.btnIKConst,
            this.btnKVar,
            this.btnIKVar,
            this.toolStripSeparator1,
            this.btnOverlay,
            this.btnNoOverlay,
            this.toolStripSeparator2,
            this.comboBoxGain,
            this.comboBoxSpeed,
            this.btnClose});
            this.toolBar.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolBar.Location = new System.Drawing.Point(0, 0);
            this.toolBar.Name = "toolBar";
            this.toolBar.Size = new System.Drawing.Size(527, 31);
            this.toolBar.TabIndex = 0;
            // 
            // btnKConst
            // 
            this.btnKConst.AutoSize = false;
            this.btnKConst.Checked = true;
            this.btnKConst.CheckOnClick = true;
            this.btnKConst.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnKConst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnKConst.Image = global::WinOxy.Properties.Resources.btnKConst;
            this.btnKConst.ImageScaling = ToolStripItemImageScaling.None;
            this.btnKConst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnKConst.Margin = new System.Windows.Forms.Padding(7, 5, 1, 5);
            this.btnKConst.Name = "btnKConst";
            this.btnKConst.Size = new System.Drawing.Size(23, 21);
            this.btnKConst.ToolTipText = "Красный постоянный";
            this.btnKConst.Click += new System.EventHandler(this.btnChannelClick);
            // 
            // btnIKConst
            // 
            this.btnIKConst.AutoSize = false;
            this.btnIKConst.Checked = true;
            this.btnIKConst.CheckOnClick = true;
            this.btnIKConst.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnIKConst.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnIKConst.Image = global::WinOxy.Properties.Resources.btnIKConst;
            this.btnIKConst.ImageScaling = ToolStripItemImageScaling.None;
            this.btnIKConst.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnIKConst.Margin = new System.Windows.Forms.Padding(0, 1, 1, 2);
            this.btnIKConst.Name = "btnIKConst";
            this.btnIKConst.Size = new System.Drawing.Size(23, 21);
            this.btnIKConst.ToolTipText = "ИК постоянный";
            this.btnIKConst.Click += new System.EventHandler(this.btnChannelClick);
            // 
            // btnKVar
            // 
            this.btnKVar.AutoSize = false;
            this.btnKVar.Checked = true;
            this.btnKVar.CheckOnClick = true;
            this.btnKVar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnKVar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnKVar.Image = global::WinOxy.Properties.Resources.btnKVar;
            this.btnKVar.ImageScaling = ToolStripItemImageScaling.None;
            this.btnKVar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnKVar.Margin = new System.Windows.Forms.Padding(0, 1, 1, 2);
            this.btnKVar.Name = "btnKVar";
            this.btnKVar.Size = new System.Drawing.Size(23, 21);
            this.btnKVar.ToolTipText = "Красный переменный";
            this.btnKVar.Click += new System.EventHandler(this.btnChannelClick);
            // 
            // btnIKVar
            // 
            this.btnIKVar.AutoSize = false;
            this.btnIKVar.Checked = true;
            this.btnIKVar.CheckOnClick = true;
            this.btnIKVar.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnIKVar.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnIKVar.Image = global::WinOxy.Properties.Resources.btnIKVar;
            this.btnIKVar.ImageScaling = ToolStripItemImageScaling.None;
            this.btnIKVar.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnIKVar.Margin = new System.Windows.Forms.Padding(0,1, 3, 2);
            this.btnIKVar.Name = "btnIKVar";
            this.btnIKVar.Size = new System.Drawing.Size(23, 21);
            this.btnIKVar.ToolTipText = "ИК переменный";
            this.btnIKVar.Click += new System.EventHandler(this.btnChannelClick);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 31);
            // 
            // btnOverlay
            // 
            this.btnOverlay.AutoSize = false;
            this.btnOverlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOverlay.Image = global::WinOxy.Properties.Resources.btnNear;
            this.btnOverlay.ImageScaling = ToolStripItemImageScaling.None;
            this.btnOverlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOverlay.Margin = new System.Windows.Forms.Padding(3, 1, 1, 2);
            this.btnOverlay.Name = "btnOverlay";
            this.btnOverlay.Size = new System.Drawing.Size(23, 21);
            this.btnOverlay.ToolTipText = "Вывод с наложением каналов";
            this.btnOverlay.Click += new System.EventHandler(this.btnOverlay_Click);
            // 
            // btnNoOverlay
            // 
            this.btnNoOverlay.AutoSize = false;
            this.btnNoOverlay.Checked = true;
            this.btnNoOverlay.CheckState = System.Windows.Forms.CheckState.Checked;
            this.btnNoOverlay.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNoOverlay.Image = global::WinOxy.Properties.Resources.btnFar;
            this.btnNoOverlay.ImageScaling = ToolStripItemImageScaling.None;
            this.btnNoOverlay.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnNoOverlay.Margin = new System.Windows.Forms.Padding(0,1, 3, 2);
            this.btnNoOverlay.Name = "btnNoOverlay";
            this.btnNoOverlay.Size = new System.Drawing.Size(23, 21);
            this.btnNoOverlay.ToolTipText = "Вывод без наложения каналов";
            this.btnNoOverlay.Click += new System.EventHandler(this.btnNoOverlay_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 31);
            // 
            // comboBoxGain
            // 
            this.comboBoxGain.DropDownHeight = 250;
            this.comboBoxGain.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxGain.IntegralHeight = false;
            this.comboBoxGain.Items.AddRange(new object[] {
            "Автомасштаб",
            "500%",
            "250%",
            "200%",
            "150%",
            "100%",
            "75%",
            "50%",
            "25%"});
            this.comboBoxGain.Margin = new System.Windows.Forms.Padding(3, 0, 3, 0);
            this.comboBoxGain.Name = "comboBoxGain";
            this.comboBoxGain.Size = new System.Drawing.Size(100, 31);
            this.comboBoxGain.SelectedIndexChanged += new System.EventHandler(this.comboBoxGain_SelectedIndexChanged);
            // 
            // comboBoxSpeed
            // 
            this.comboBoxSpeed.DropDownHeight = 250;
            this.comboBoxSpeed.DropDownStyle = ComboBoxStyle.DropDownList;
            this.comboBoxSpeed.IntegralHeight = false;
            this.comboBoxSpeed.Items.AddRange(new object[] {
            "25 мм/сек",
            "50 мм/сек",
            "100 мм/сек",
            "200 мм/сек"});
            this.comboBoxSpeed.Margin = new System.Windows.Forms.Padding(3, 0, 1, 0);
            this.comboBoxSpeed.Name = "comboBoxSpeed";
            this.comboBoxSpeed.Size = new System.Drawing.Size(100, 31);
            this.comboBoxSpeed.SelectedIndexChanged += new System.EventHandler(this.comboBoxSpeed_SelectedIndexChanged);
            // 
            // btnClose
            // 
            this.btnClose.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.btnClose.AutoSize = false;
            this.btnClose.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnClose.Enabled = false;
            this.btnClose.Image = ((System.Drawing.Image)(resources.GetObject("btnClose.Image")));
            this.btnClose.ImageScaling = ToolStripItemImageScaling.None;
            this.btnClose.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnClose.Margin = new System.Windows.Forms.Padding(3, 1, 7, 2);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(23, 21);
            this.btnClose.Text = "Закрыть";
            this.btnClose.ToolTipText = "Закрыть окно";
            this.btnClose.Visible = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // hScrollBar
            // 
            this.hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBar.Location = new System.Drawing.Point(0, 331);
            this.hScrollBar.Name = "hScrollBar";
            this.hScrollBar.Size = new System.Drawing.Size(527, 17);
            this.hScrollBar.TabIndex = 1;
            this.hScrollBar.ValueChanged += new System.EventHandler(this.hScrollBar_ValueChanged);
            // 
            // OxyPlot
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.hScrollBar);
            this.Controls.Add(this.toolBar);
            this.Name = "OxyPlot";
            this.Size = new System.Drawing.Size(527, 348);
            this.Load += new System.EventHandler(this.OxyPlot_Load);
            this.Resize += new System.EventHandler(this.OxyPlot_Resize);
            this.toolBar.ResumeLayout(false);
            this.toolBar.PerformLayout();
            this.ResumeLayout(false);

		}
		#endregion

		#region Function
		/// <summary>
		/// Parameterless constructor for the designer; it leaves the control without a document.
		/// </summary>
		private OxyPlot() : this(null, false) { }

		/// <summary>
		/// The document must be set before the control loads, because OxyPlot_Load reads its
		/// channels and montage settings.
		/// </summary>
		internal OxyPlot(Document document, bool isOpenMode) {
			this.document = document;
			this.IsOpenMode = isOpenMode;
			InitializeComponent();

			// One isoline per channel supplies the baseline and range used to centre and scale
			// that channel.
			for (int i = 0; i < 4; i++) {
				isolines[i] = new Isoline();
			}

			// Double buffering keeps the repeated bitmap copies in OnPaint from flickering.
			DoubleBuffered = true;
		}

		/// <summary>
		/// Copies channel visibility, colours, gain, speed and overlay mode from the document into
		/// the toolbar, then sets IsLoaded and does the first layout and draw.
		/// </summary>
		private void OxyPlot_Load(object sender, System.EventArgs e) {
            this.channelsCount = 0;
            if (document.Channels[0].IsShowChannel) this.channelsCount++;
            if (document.Channels[1].IsShowChannel) this.channelsCount++;
            if (document.Channels[2].IsShowChannel) this.channelsCount++;
            if (document.Channels[3].IsShowChannel) this.channelsCount++;				

			//Использовать надписи в качестве выбора цвета каналов
			if (IsOpenMode) {
				// In open mode the channel names are LinkLabels over the plot, so clicking one
				// opens the colour dialog for that channel.
				for (int i = 0; i < labels.Length; i++) {
					Controls.Add(labels[i]);
					labels[i].Visible = false;
					labels[i].BackColor = Color.Transparent;
					labels[i].LinkBehavior = LinkBehavior.HoverUnderline;
					labels[i].AutoSize = true;
					labels[i].TextAlign = ContentAlignment.MiddleCenter;
					labels[i].BringToFront();
					// The channel index is kept in Tag for btnChannelLabel_Click.
					labels[i].Tag = i;
					labels[i].Click += new System.EventHandler(this.btnChannelLabel_Click);
				}
			}
            this.btnKConst.Checked = showChannel[0] = document.Channels[0].IsShowChannel;
            this.btnIKConst.Checked = showChannel[1] = document.Channels[1].IsShowChannel;
            this.btnKVar.Checked = showChannel[2] = document.Channels[2].IsShowChannel;
            this.btnIKVar.Checked = showChannel[3] = document.Channels[3].IsShowChannel;
			
			// Setting SelectedIndex raises the SelectedIndexChanged handlers, which write the same
			// code back to the montage; their Draw call returns early because IsLoaded is still
			// false.
			this.comboBoxGain.SelectedIndex = document.Montage.GainCode;
			this.comboBoxSpeed.SelectedIndex = document.Montage.SpeedCode;
            this.pens[0].Color = Color.FromArgb(document.Channels[0].Color);
            this.pens[1].Color = Color.FromArgb(document.Channels[1].Color);
            this.pens[2].Color = Color.FromArgb(document.Channels[2].Color);
            this.pens[3].Color = Color.FromArgb(document.Channels[3].Color);
            this.brushes[0].Color = Color
                                    .FromArgb(document.Channels[0].Color);
            this.brushes[1].Color = Color
                                    .FromArgb(document.Channels[1].Color);
            this.brushes[2].Color = Color
                                    .FromArgb(document.Channels[2].Color);
            this.brushes[3].Color = Color
                                    .FromArgb(document.Channels[3].Color);
             			
			if (document.Montage.IsOverlayPlots) {
				btnOverlay.Checked = true;
				btnNoOverlay.Checked = false;
			} else {
				btnOverlay.Checked = false;
				btnNoOverlay.Checked = true;
			}
			
			// Only open mode scrolls through samples; live drawing has no scroll position.
			if (IsOpenMode) {
                configScrollBar();
				hScrollBar.Show();
			} else {
				hScrollBar.Hide();
			}
			IsLoaded = true;
			UpdatePlot(null);
		}

  		private void OxyPlot_Resize(object sender, System.EventArgs e) {
			if (IsLoaded) {
				UpdatePlot(null);
			}
		}

		/// <summary>
		/// Recomputes the plot rectangles, slot bands and scale factors from the current client
		/// size and rebuilds both bitmaps; it does nothing before loading.
		/// </summary>
		private void resizePlot() {
			if (!IsLoaded) return;

			iMargin = 16;
			if (!IsOpenMode) {
				iMargin = 3;
			}
			// rcRedraw starts just below the toolbar; everything drawn into the bitmaps is
			// relative to its top-left corner.
			rcRedraw = new Rectangle(0, toolBar.Height, ClientRectangle.Width - 2, ClientRectangle.Height - toolBar.Height - 1);
			rcArea = new Rectangle(rcRedraw.Left + 1, rcRedraw.Top + iMargin, rcRedraw.Width, rcRedraw.Height);
			if (IsOpenMode) {
				// Labels are hidden here, and drawBackDC shows again only those of shown channels.
				rcArea.Height -= hScrollBar.Height + 2;
				for (int i = 0; i < labels.Length; i++) {
					labels[i].Visible = false;
				}
			}

			int ch = rcArea.Height;
			// Stacked slots share the height left under the margin. For example, with
			// rcArea.Height 300, iMargin 16 and two channels, slot 0 has Y 16 and slot 1 has Y
			// 158, each 142 pixels high.
			if (!document.Montage.IsOverlayPlots && channelsCount > 0) {	
				ch = rcArea.Height / channelsCount;
				for (int i = 0; i < channelsCount; i++) {
					areaGraphs[i].X = rcArea.Left;
					areaGraphs[i].Width = rcArea.Width;
					areaGraphs[i].Y = iMargin + (rcArea.Height - iMargin) * i / channelsCount;
					areaGraphs[i].Height = (rcArea.Height - iMargin) / channelsCount;
				}
			} else {
				// When overlaid, every shown channel uses the same full-height band.
				for (int i = 0; i < channelsCount; i++) {
					areaGraphs[i] = new Rectangle(rcArea.Left, iMargin, rcArea.Width, rcArea.Height - iMargin);
				}
			}

			// With no room to draw, the bitmaps and scale factors of the previous layout are kept.
			if (rcArea.Height <= 0) return;

			if (backBmp != null) {
                backBmp.Dispose();
            }				
			if (paintBmp != null) {
                paintBmp.Dispose();
            }	

			Graphics g = CreateGraphics();
			// The +1 on both sizes lets the bitmap include the right and bottom edge of the frame
			// drawn by drawBackDC.
			backBmp = new Bitmap(rcRedraw.Width+1, rcRedraw.Height+1, g);
			Graphics dc = Graphics.FromImage(backBmp);
			if (Config.AntiAlyasing) {
				dc.SmoothingMode = SmoothingMode.AntiAlias;
			}
			dc.Clear(Color.White);
			drawBackDC(dc);
			paintBmp = new Bitmap(rcRedraw.Width+1, rcRedraw.Height+1, g);
			Graphics paintDC = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing) {
				paintDC.SmoothingMode = SmoothingMode.AntiAlias;
			}
			paintDC.Clear(Color.White);
			// paintBmp starts as a copy of the background, so a new layout shows frames and names
			// before any trace is drawn.
			paintDC.DrawImageUnscaled(backBmp, new Rectangle(0, 0, rcRedraw.Width+1, rcRedraw.Height+1));
			paintDC.Dispose();
			dc.Dispose();
			g.Dispose();
				

			// The live sweep restarts at the left edge, and every channel is marked as starting a
			// new run.
			xOffset = rcArea.Left;
			xRealOffset = rcArea.Left;
			for (int i = 0; i < 4; i++) {
				bFirstFragment[i] = true;
				// All four slots are scaled even when fewer channels are shown, so unused slots
				// keep whatever band they last had.
				coeffs[i] = (float)areaGraphs[i].Height/Config.MAX_VALUE;
			}
			fullCoeff = ch/(float)Config.MAX_VALUE;
		}
			
		/// <summary>
		/// Paints the static parts into the background bitmap: the plot frame, in open mode the
		/// time strip above it, slot separators and channel names; with no channel shown it draws
		/// only the centred prompt text.
		/// </summary>
		private void drawBackDC(Graphics dc) {
			dc.DrawRectangle(penDarkGray, new Rectangle(rcRedraw.Left, iMargin, rcArea.Width, rcArea.Height - iMargin));	
			if (IsOpenMode) {
				dc.DrawRectangle(penDarkGray, new Rectangle(rcRedraw.Left, 1, rcArea.Width, iMargin - 1));	
			}

			if (channelsCount == 0) {
				string st = Properties.Resources.stringChangeChannel;
				SizeF size = dc.MeasureString(st, fontSansSerif8);
				int chH = (int)size.Height;
				SizeF sizeChW = dc.MeasureString(st, fontSansSerif8);
				int chW = (int)sizeChW.Width;
				Point point = new Point(rcArea.Left + rcArea.Width / 2 - chW / 2, rcArea.Height / 2 - chH);
				dc.DrawString(st, fontSansSerif8, brushDarkGray, point);
				return;
			}

			string[] str = new string[4] { Properties.Resources.stringKConst, Properties.Resources.stringIKConst, Properties.Resources.stringKVar, Properties.Resources.stringIKVar};
			int ch = 0;
			for (int i = 0; i < 4; i++) {
				if (showChannel[i]) {
					// In stacked mode each name sits at the top-left of its slot, and a grey line
					// marks the slot's bottom edge.
					if (!document.Montage.IsOverlayPlots) {
						int y = areaGraphs[ch].Y + areaGraphs[ch].Height;
						Point left = new Point(rcArea.Left, y);
						Point right = new Point(rcArea.Right, y);
						Point point = new Point(areaGraphs[ch].Left + 4, areaGraphs[ch].Top + 2);
						// No separator is drawn when only one channel is shown, or for channel
						// index 3.
						if (channelsCount > 1 && i < 3) {
							dc.DrawLine(penGray, left, right);
						}
					
						if (IsOpenMode) {
							labels[i].Text = str[i];
							labels[i].LinkColor = brushes[i].Color;
							labels[i].Left = point.X;
							// Labels are child controls placed in control coordinates, so the
							// toolbar height is added to the bitmap-relative Y.
							labels[i].Top = toolBar.Height + point.Y;
							labels[i].Show();
						} else {
							dc.DrawString(str[i], fontSansSerif8, brushes[i], point);
						}
					} else {
						// When overlaid, names are stacked one text line plus a pixel apart in the
						// top-left corner.
						int le = (int)dc.MeasureString(str[i], fontSansSerif8).Height;
						int chDist = ch * (le + 1);
						Point point = new Point(rcArea.Left + 4, chDist + 2 + iMargin);
						if (IsOpenMode) {
							labels[i].Text = str[i];
							labels[i].LinkColor = brushes[i].Color;
							labels[i].Left = point.X;
							labels[i].Top = toolBar.Height + point.Y;
							labels[i].Show();
						} else {
							dc.DrawString(str[i], fontSansSerif8, brushes[i], point);
						}
					}
					ch++;
				}
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e) {
			base.OnPaintBackground(e);
		}

		/// <summary>
		/// Copies paintBmp to the top of the area below the toolbar; nothing is drawn until
		/// resizePlot has created it.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			if (paintBmp == null) {
				return;
			}
			Graphics dc = e.Graphics;
			if (Config.AntiAlyasing) {
			   dc.SmoothingMode = SmoothingMode.AntiAlias;
		    }
			dc.DrawImageUnscaled(paintBmp, new Point(rcRedraw.Left, rcRedraw.Top));
		}

		/// <summary>
		/// Open-mode render of one screen of samples, starting at the scroll bar value; returns
		/// that start sample, or 0 when not in open mode, not loaded or without a bitmap.
		/// </summary>
		internal int Draw() {
            if (!IsOpenMode || paintBmp == null || !IsLoaded) {
				return 0;
			}
            // With more than four channels in the file, channel index 4 is drawn as markers when
            // the trends-label setting is on.
            if (document.Header.ChanNmb > 4) {
                showChannel[4] = Config.ShowTrendsLabel;
            }

			int sample = hScrollBar.Value;
			int wWidth = rcArea.Width;
			
			short shMax = Config.MAX_VALUE;
			int AreaH = rcArea.Height;
			if (!document.Montage.IsOverlayPlots && channelsCount > 0 ) {
				AreaH = rcArea.Height / channelsCount;
			}
			float fSamplingRate = document.Header.SamplingRate;
			// scX is Config.Santimetr times the speed in mm/s divided by ten, and iStepX is that
			// divided by the sampling rate. For example, with scX 95 and 100 samples per second,
			// iStepX is 0.95, and a 500-pixel width holds 526 samples.
			float scX = Config.Santimetr * getSpeed() / 10.0F;
			float iStepX = (float)scX / (float)fSamplingRate;
			int iNmbPoints = (int)((float)wWidth / iStepX);
			short[,] signal = new short[iNmbPoints, document.Header.ChanNmb];
			// ReadSamples receives the count by reference and may lower it, so every loop below
			// uses the value it returns.
			document.ReadSamples(sample, ref iNmbPoints, ref signal);

            int gain = this.getGain();
			for (int ch = 0; ch < 4; ch++) {
				shMax = isolines[ch].GetDifference(signal, ch, 0, iNmbPoints);
				// Automatic gain makes the isoline's range span 90 % of one slot height; fixed
				// gains instead use fullCoeff times the percentage from getGain.
				coeffs[ch] = ((float)AreaH * 0.9F / shMax);
				for (int i = 0; i < iNmbPoints; i++) {
                    // Samples are scaled in place and truncated to short, so after this loop
                    // signal holds pixel offsets from the slot centre.
                    if (document.Montage.GainCode == 0)
                        signal[i, ch] = (short)(signal[i, ch] * coeffs[ch]);
                    else
                        signal[i, ch] = (short)(signal[i, ch] * fullCoeff * gain / 100.0F);
				}
			}

			Graphics paintDC = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing) {
				paintDC.SmoothingMode = SmoothingMode.AntiAlias;
			}
			Rectangle RcRedraw = new Rectangle(rcRedraw.Location, rcRedraw.Size);
			// Each render starts from a copy of the background, which clears the previous traces
			// and grid.
			paintDC.DrawImage(backBmp, 0, 0);

			// bordSec is the first sample of the second that contains sample, and xSec is the
			// pixel distance to the next whole second. For example, at 100 samples per second and
			// sample 250, bordSec is 200 and xSec is 50 times iStepX; at sample 200, xSec is 0.
			int sec = (int)((float)sample / (float)document.Header.SamplingRate);
			int bordSec =  (int)(sec * document.Header.SamplingRate);
			int xSec = (int)((document.Header.SamplingRate - (sample - bordSec)) * iStepX);
            if (sample - bordSec == 0) xSec = 0;
			int DXSec = (int)(document.Header.SamplingRate * iStepX);

			sec = (int)((float)sample / (float)document.Header.SamplingRate);			
			// The clock is a DateTime counted from tick zero plus elapsed seconds; it is advanced
			// by one second before each label is written.
			if (xSec != 0) sec++;
			DateTime time = new DateTime(0);
			time = time.AddSeconds(sec);
			int t = xSec;
			// One grey line and time label per second, DXSec pixels apart; labels are left out
			// within 12 pixels of the right edge.
			while (t < rcArea.Width) {
				time = time.AddSeconds(1);
				if (t > 0) {
					paintDC.DrawLine(penGray, new Point(t, 2), new Point(t, rcArea.Height - 1));				
				}

				if (t < rcArea.Width - 12) {
					paintDC.DrawString(time.ToLongTimeString(), fontSansSerif8, brushGray, t + 3, 2);
				}				
				t += DXSec;
			}

			// iChCount counts shown channels, so each trace uses the slot that matches its
			// position among shown channels.
			int iChCount = 0;
			for (int i = 0; i < document.Header.ChanNmb; i++) {
				if(showChannel[i])	{
					float x = rcArea.Left;
					for (int j = 0; j < iNmbPoints; j++) {
						if (i < 4) {
							int y = areaGraphs[iChCount].Y + areaGraphs[iChCount].Height/2;
							Point point = new Point((int)x, y + signal[j, i]);
							// Points are clamped to the plot area, and with clipping on in stacked
							// mode also to their own slot.
							if (point.Y < iMargin + 1) {
								point.Y = iMargin + 1;
							}
							if (point.Y > rcArea.Height - 1) {
								point.Y = rcArea.Height - 1;
							}
							if (document.Montage.IsClippingPlots && !document.Montage.IsOverlayPlots) {
								if (point.Y < areaGraphs[iChCount].Top + 1) {
									point.Y = areaGraphs[iChCount].Top + 1;
								}
								if (point.Y > areaGraphs[iChCount].Top + areaGraphs[iChCount].Height - 1) {
									point.Y = areaGraphs[iChCount].Top + areaGraphs[iChCount].Height - 1;
								}
							}
							// The first sample has no segment to join; only its point is
							// remembered.
							if (x > rcArea.Left) {
								paintDC.DrawLine(pens[i], oldPoint[iChCount], point);				
							}
							oldPoint[iChCount] = point;
						} else {
                            // Channel indexes of 4 and above draw a green triangle near the top
                            // wherever the sample value is exactly 1, except right at the left
                            // border.
                            if (signal[j, i] == 1 && x > rcArea.Left+2) {
                               int xPos = (int)x;
                               int yPos = 20;
                               GraphicsPath triangle = new GraphicsPath();
                               triangle.AddLine(new Point(xPos - 3, yPos), new Point(xPos + 3, yPos));
                               triangle.AddLine(new Point(xPos + 3, yPos), new Point(xPos, yPos+10));
                               triangle.AddLine(new Point(xPos, yPos+10), new Point(xPos - 3, yPos));
                               paintDC.FillPath(brushGreen, triangle);
                               triangle.Dispose();
                           }
                        
                        }
						x += iStepX;
					}
					iChCount++;
				}
			}

			sec = 0;
			if (document.Fragments.Count > 0) {
				foreach (OxyFragment fragment in document.Fragments) {
					int f_offsetTime = fragment.OffsetTime;
					int f_size = fragment.Size;
					// The whole second of sample is compared with the fragment's start and end
					// seconds; on a match, sec becomes the recording time of sample, from the
					// fragment's StartTime, in whole seconds.
					if (sample/document.Header.SamplingRate >= 
						f_offsetTime/document.Header.SamplingRate && 
						sample/document.Header.SamplingRate <= 
						(f_offsetTime + f_size)/document.Header.SamplingRate) {
						sec = (fragment.StartTime + sample - f_offsetTime)/document.Header.SamplingRate;	
					}

					// With more than one fragment, each fragment start inside the window gets a
					// red bar plus its name and start time of day.
					if (document.Fragments.Count > 1 && 
						f_offsetTime >= sample && 
						f_offsetTime <= sample + iNmbPoints) {
						int tim = (int)((f_offsetTime-sample)*iStepX);
						int time_offset = rcArea.Left + tim;
						// Fragment starts past sample 0 are moved left by the width of ten
						// samples.
						if (f_offsetTime > 0) {
							time_offset -= (int)(10 * iStepX);
						}
						paintDC.FillRectangle(brushFragment, time_offset, 2, 5, rcArea.Height - 3);

						string str = Win32.CharArrayToString(fragment.FragName, false);
						DateTime time1 = new DateTime(document.Investigation.InvDateTime.Ticks);
						time1 = time1.AddSeconds((int)(fragment.StartTime / document.Header.SamplingRate));
						str += " (" + time1.ToLongTimeString() + ")";
						paintDC.DrawString(str, fontSansSerif8, brushBlack, time_offset + 6, 2);
					}
				}
			}
			// The yellow box at the bottom-left shows the investigation date-time plus sec, which
			// stays 0 when sample lies in no fragment.
			DateTime time2 = new DateTime(document.Investigation.InvDateTime.Ticks);
			time2 = time2.AddSeconds(sec);

			string s = time2.ToLongTimeString();
			float Hs = paintDC.MeasureString(s, fontSansSerif8).Width;
			Rectangle r1 = new Rectangle(rcRedraw.Left + 1, rcArea.Height - 1 - iMargin, rcRedraw.Left + 1 + (int)Hs + 18, iMargin);
			paintDC.FillRectangle(brushYellow, r1);
			paintDC.DrawRectangle(penBlack, r1);
			paintDC.DrawString(s, fontSansSerif8, brushBlack, rcRedraw.Left + 1 + 9, rcArea.Height - iMargin + 1);
			paintDC.DrawLine(penDarkGray, new Point(rcArea.Left, iMargin), new Point(rcArea.Right, iMargin));
			paintDC.Dispose();
			// A copy of rcRedraw is invalidated so that OnPaint shows the new paintBmp.
			Invalidate(RcRedraw);

			return sample;
		}

		/// <summary>
		/// Live render of one multi-channel sample: buffer holds channels 0 to 3 at indexes 0 to 3
		/// and is scaled in place. Returns 4, the number of values taken, or 0 in open mode, before
		/// loading or without a bitmap.
		/// </summary>
		internal int Draw(short[] buffer) {
            if (IsOpenMode || paintBmp == null || !IsLoaded) {				
				return 0;
			}
			int size = 0;

			short shMax = Config.MAX_VALUE;
			int AreaH = rcArea.Height;
			if (!document.Montage.IsOverlayPlots && channelsCount > 0 ) {
				AreaH = rcArea.Height / channelsCount;
			}
            float fSamplingRate = document.Header.SamplingRate;
            float scX = Config.Santimetr * getSpeed() / 10.0F;
            float iStepX = scX / fSamplingRate;

            // Only the four plotted channel values are counted as consumed.
            size += 4;

            int gain = this.getGain();
			for (int cnl = 0; cnl < 4; cnl++) {
				// RemoveIsoline adjusts the sample for its channel and returns the range used for
				// automatic gain; bFirstFragment marks the first sample after a layout reset.
				shMax = isolines[cnl].RemoveIsoline(buffer, cnl, 1, bFirstFragment[cnl]);
				if (bFirstFragment[cnl]) {
					bFirstFragment[cnl] = false;
				}
				// Automatic gain here uses 0.707 of a slot height, not the 0.9 of the open-mode
				// render.
				coeffs[cnl] = ((float)AreaH*0.707f/shMax);
                if (document.Montage.GainCode == 0)
				    buffer[cnl] = (short)(buffer[cnl] * coeffs[cnl]);
                else
                    buffer[cnl] = (short)(buffer[cnl] * fullCoeff * gain / 100.0F);
			}

			Graphics paintDC = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing) {
				paintDC.SmoothingMode = SmoothingMode.AntiAlias;
			}
			// A 16-pixel strip starting where the previous sample was drawn; it bounds both the
			// erased region and the repaint.
			Rectangle r = new Rectangle(xOffset - delta, rcArea.Top, 16, rcArea.Height + iMargin);					

			// When the sweep moved at least one whole pixel, the background is copied over the
			// strip from the current column, wiping the old trace ahead of the cursor. A 4-pixel
			// bar at the strip's right then shows the state: red while recording, green otherwise.
			if (delta > 0) {
				paintDC.DrawImage(backBmp, xOffset, 0,	new Rectangle(xOffset, 0, r.Width, r.Height), GraphicsUnit.Pixel);
                if (Config.Status == Config.RecordStatus.Record)
                {
                    paintDC.FillRectangle(brushRed, new Rectangle(r.Right - 4, iMargin, 4, rcArea.Height));
                }
                else
                {
                    paintDC.FillRectangle(brushGreen, new Rectangle(r.Right - 4, iMargin, 4, rcArea.Height));
                }
			}
		
			int iChCount = 0;
			for (int i = 0; i < 4; i++) {
				if (this.showChannel[i]) {
					int y = areaGraphs[iChCount].Y + areaGraphs[iChCount].Height/2;
					Point point = new Point(this.xOffset, y + buffer[i]);
					if (point.Y < iMargin + 1) {
						point.Y = iMargin + 1;
					}
					if (point.Y > rcArea.Height - 1) {
						point.Y = rcArea.Height - 1;
					}
					if (document.Montage.IsClippingPlots && !document.Montage.IsOverlayPlots) {
						if (point.Y < areaGraphs[iChCount].Top + 1) {
							point.Y = areaGraphs[iChCount].Top + 1;
						}
						if (point.Y > areaGraphs[iChCount].Top + areaGraphs[iChCount].Height - 1) {
							point.Y = areaGraphs[iChCount].Top + areaGraphs[iChCount].Height - 1;
						}
					}
                    // After a wrap, xOffset equals rcArea.Left, so no line is drawn back from the
                    // right edge.
                    if (this.xOffset > rcArea.Left)
                    {
                        paintDC.DrawLine(pens[i], oldPoint[iChCount], point);			
			        }
		            oldPoint[iChCount] = point;
					iChCount++;
				}
			}
			paintDC.Dispose();

            // Вывод номера и окончания периода текущего фрагмента
		   	OxyMainFrm oxyMainFrm = (OxyMainFrm)this.ParentForm;
			// The parent form is cast to OxyMainFrm, so the control must sit on one; its fragment
			// counter picks the status text: fragment number and length while recording,
			// monitoring texts otherwise.
			int iNmb = oxyMainFrm.GetFragmentCounter();
			if (iNmb > 0) {
                if (Config.Status == Config.RecordStatus.Record)
                {
                    DateTime time = new DateTime(0);
                    int size2 = oxyMainFrm.GetFragmentSize();
                    // The fragment length in samples becomes a time from tick zero, so
                    // ToLongTimeString shows its duration.
                    time = time.AddSeconds(((double)size2 / (double)document.Header.SamplingRate));
                    string buff = Properties.Resources.stringFragment + iNmb.ToString() + " - " + time.ToLongTimeString();
                    oxyMainFrm.paramPanel.SetTexts(Properties.Resources.stringRecording, true, Color.Red, false, buff);
                }
                else
                {
                    oxyMainFrm.paramPanel.SetTexts(Properties.Resources.stringRecording, true, Color.DarkRed, false, Properties.Resources.stringMonitoring2);
                }
			} else {
                oxyMainFrm.paramPanel.SetTexts(Properties.Resources.stringMonitoring, true, Color.Green, false, Properties.Resources.stringMonitoring1);
			}

			// The fractional position keeps the speed exact when a sample is less than a pixel
			// wide. For example, with iStepX 0.4, going from 10.8 to 11.2 moves xOffset from 10 to
			// 11 with delta 1, while 11.2 to 11.6 gives delta 0 and no erase.
			this.xRealOffset += iStepX;
			this.delta = (int)this.xRealOffset - this.xOffset;
			this.xOffset = (int)this.xRealOffset;
			// Reaching the right edge restarts the sweep at the left.
			if (this.xOffset >= rcArea.Width) {
				this.xOffset = rcArea.Left;
				this.xRealOffset = rcArea.Left;
			}

			this.Invalidate(r);
	
			return size;
		}

		/// <summary>
		/// The channel buttons check on click, so Checked already holds the new state here; the
		/// flags are written to the document, the shown channels are recounted and the layout is
		/// rebuilt.
		/// </summary>
		private void btnChannelClick(object sender, System.EventArgs e) {
           
			// Определение количества каналов для вывода кривых
			this.channelsCount = 0;
			if (btnKConst.Checked == true){
                this.showChannel[0] = true;
                this.document.Channels[0].IsShowChannel = this.showChannel[0];
                this.channelsCount++;
                
            } else {
                this.showChannel[0] = false;
                this.document.Channels[0].IsShowChannel = this.showChannel[0];
            }
            
            if (btnIKConst.Checked == true){
			    this.showChannel[1] = true;
                this.document.Channels[1].IsShowChannel = this.showChannel[1];
			    this.channelsCount++;
            } else {
                this.showChannel[1] = false;
                this.document.Channels[1].IsShowChannel = this.showChannel[1];
            }
            
            if (btnKVar.Checked == true){
			    this.showChannel[2] = true;
                this.document.Channels[2].IsShowChannel = this.showChannel[2];
			    this.channelsCount++;
            } else {
                this.showChannel[2] = false;
                this.document.Channels[2].IsShowChannel = this.showChannel[2];
            }
			if (btnIKVar.Checked == true) {
				this.showChannel[3] = true;
                this.document.Channels[3].IsShowChannel = this.showChannel[3];
				this.channelsCount++;
            }else {
                this.showChannel[3] = false;
                this.document.Channels[3].IsShowChannel = this.showChannel[3];
            }
                        			
			UpdatePlot(null);
		}

		/// <summary>
		/// Pulls channel visibility from the document into the buttons and flags after it changed
		/// elsewhere, then rebuilds the layout.
		/// </summary>
		internal void ChannelChanged() {
            this.btnKConst.Checked = this.showChannel[0] = document.Channels[0].IsShowChannel;
            this.btnIKConst.Checked = this.showChannel[1] = document.Channels[1].IsShowChannel;
            this.btnKVar.Checked = this.showChannel[2] = document.Channels[2].IsShowChannel;
            this.btnIKVar.Checked = this.showChannel[3] = document.Channels[3].IsShowChannel;
 
			this.channelsCount = 0;
			if (document.Channels[0].IsShowChannel) this.channelsCount++;
			if (document.Channels[1].IsShowChannel) this.channelsCount++;
			if (document.Channels[2].IsShowChannel) this.channelsCount++;
			if (document.Channels[3].IsShowChannel) this.channelsCount++;
            UpdatePlot(null);
		}

		/// <summary>
		/// Syncs the overlay buttons with the document's montage and rebuilds the layout.
		/// </summary>
		internal void OverlayChanged() {
			if (document.Montage.IsOverlayPlots) {
				this.btnOverlay.Checked = true;
				this.btnNoOverlay.Checked = false;
			} else {
				this.btnOverlay.Checked = false;
				this.btnNoOverlay.Checked = true;
			}
			UpdatePlot(null);
		}

		/// <summary>
		/// Gain is read from the montage on every draw, so live mode picks it up on the next
		/// sample; open mode redraws at once.
		/// </summary>
		private void comboBoxGain_SelectedIndexChanged(object sender, EventArgs e) {
			document.Montage.GainCode = comboBoxGain.SelectedIndex;
			if(IsOpenMode) {
 		   		this.Draw();
			}  
		}

		/// <summary>
		/// Speed is likewise read on each draw; in open mode the window is redrawn with the new
		/// pixels per sample.
		/// </summary>
		private void comboBoxSpeed_SelectedIndexChanged(object sender, EventArgs e) {
			document.Montage.SpeedCode = comboBoxSpeed.SelectedIndex;
			if(IsOpenMode) {
 		   		this.Draw();
			}
		}

		/// <summary>
		/// The overlay and stacked buttons act as a pair: one is checked, the other cleared, and
		/// the layout is rebuilt.
		/// </summary>
		private void btnOverlay_Click(object sender, EventArgs e) {
			this.btnOverlay.Checked = true;
			this.btnNoOverlay.Checked = false;
			document.Montage.IsOverlayPlots = true;
			UpdatePlot(null);
		}

		private void btnNoOverlay_Click(object sender, EventArgs e) {
			this.btnOverlay.Checked = false;
			this.btnNoOverlay.Checked = true;
			document.Montage.IsOverlayPlots = false;
			UpdatePlot(null);
		}

		/// <summary>
		/// Closing is handed to the parent OxyMainFrm.
		/// </summary>
		private void btnClose_Click(object sender, EventArgs e) {
			OxyMainFrm oxyMainFrm = (OxyMainFrm)this.ParentForm;
			oxyMainFrm.ItemCommandClose(null);
		}

		/// <summary>
		/// Maps the gain combo index to the percentage its item shows; index 0 (automatic) returns
		/// 0 because the automatic path does not use it, and unknown codes give 100.
		/// </summary>
		private int getGain() {
			switch (document.Montage.GainCode) {
                case 0:
                    return 0;
				case 1:
					return 500;
				case 2:
					return 250;
				case 3:
					return 200;
				case 4:
					return 150;
				case 5:
					return 100;
				case 6:
					return 75;
				case 7:
					return 50;
				case 8:
					return 25;
				default:
					return 100;
			}
		}

		/// <summary>
		/// Maps the speed combo index to the mm/s its item shows; unknown codes give 100.
		/// </summary>
		private int getSpeed(){
			switch (document.Montage.SpeedCode) {
				case 0:
					return 25;
				case 1:
					return 50;
				case 2:
					return 100;
				case 3:
					return 200;
				default:
					return 100;
			}
		}

		/// <summary>
		/// Scrolling redraws the window from the new start sample.
		/// </summary>
		private void hScrollBar_ValueChanged(object sender, EventArgs e) {
			Draw();
		}

		/// <summary>
		/// WinForms limits the value a user can scroll to Maximum minus LargeChange plus 1. For
		/// example, with 10000 samples at 100 per second, Maximum is 15900 and LargeChange 6000, so
		/// the last start sample reachable by scrolling is 9901.
		/// </summary>
		private void configScrollBar() {
			hScrollBar.Minimum = 0;
			hScrollBar.Maximum = document.Header.SampleNmb + document.Header.SamplingRate * 59;
			hScrollBar.SmallChange = document.Header.SamplingRate;
			hScrollBar.LargeChange = document.Header.SamplingRate * 60;
		}

		/// <summary>
		/// A non-null doc replaces the document and brings its channel colours; then the layout and
		/// bitmaps are rebuilt, the whole control is repainted and, in open mode, the samples are
		/// redrawn.
		/// </summary>
		internal void UpdatePlot(Document doc) {
			if (doc != null) {
				this.document = doc;
                this.pens[0].Color = Color.FromArgb(document.Channels[0].Color);
                this.pens[1].Color = Color.FromArgb(document.Channels[1].Color);
                this.pens[2].Color = Color.FromArgb(document.Channels[2].Color);
                this.pens[3].Color = Color.FromArgb(document.Channels[3].Color);
                this.brushes[0].Color = Color
                                        .FromArgb(document.Channels[0].Color);
                this.brushes[1].Color = Color
                                        .FromArgb(document.Channels[1].Color);
                this.brushes[2].Color = Color
                                        .FromArgb(document.Channels[2].Color);
                this.brushes[3].Color = Color
                                        .FromArgb(document.Channels[3].Color);
			}
			this.resizePlot();
			this.Invalidate();
			if (IsOpenMode) {
				this.Draw();
			}
		}

		/// <summary>
		/// Opens the colour dialog for the clicked channel name; only a changed colour is saved to
		/// the document and triggers a rebuild.
		/// </summary>
		private void btnChannelLabel_Click(object sender, System.EventArgs e) {
			LinkLabel label = sender as LinkLabel;
			if (label == null) {
				return;
			}
			int ch = (int)label.Tag;
			colorDialog.Color = Color.FromArgb(document.Channels[ch].Color);
			if (colorDialog.ShowDialog() == DialogResult.OK) {
				int clr = colorDialog.Color.ToArgb();
				if (clr != document.Channels[ch].Color) {
					document.Channels[ch].Color = clr;
					pens[ch].Color = colorDialog.Color;
					brushes[ch].Color = colorDialog.Color;
					label.LinkColor = colorDialog.Color;
					UpdatePlot(null);
				}
			}
		}

		/// <summary>
		/// Moves the open-mode view to start at sample; values above the document's sample count
		/// are ignored.
		/// </summary>
		internal void SetViewTime(int sample) {
			if (document == null || !IsOpenMode) {
				return;
			}
			if (sample <= document.Header.SampleNmb) {
				hScrollBar.Value = sample;
				Draw();
			}
		}
		#endregion // Function
	}
}
