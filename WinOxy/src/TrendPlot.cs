/*
 * Draws one trend channel (pulse, saturation or PI, set by the TrendType given to the constructor)
 * as a chart with a value axis on the left and two rows of minute labels, above and below the
 * plot. In open mode DrawViewPlot reads the stored document.Trends list starting at the scroll
 * position. Otherwise AddNewValue feeds a ring buffer one value at a time and DrawRecordPlot
 * redraws it. Both copy backBmp, which resizePlot rebuilds with the frame and time labels, into
 * paintBmp and draw on top, while OnPaint only blits paintBmp and the mouse cursor. resizePlot
 * must run before any drawing, and each run with a document clears the ring buffer and the scale.
 * Cursor values and fragment double-clicks are handed to the parent OxyMainFrm.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace WinOxy
{
	internal class TrendPlot : UserControl
	{
		/// <summary>
		/// iMin starts above iMax (110 against 50) on purpose: DrawRecordPlot sees iMin &gt;= iMax
		/// and falls back to the minValue..maxValue scale until AddNewValue computes a real range.
		/// resizePlot restores these same two values.
		/// </summary>
		private int iMin = 110;

		private int iMax = 50;

		/// <summary>
		/// True while the ring buffer is still filling for the first time; AddNewValue clears it
		/// once every slot but the last holds a value, and resizePlot sets it again.
		/// </summary>
		private bool firstReceived = true;

		/// <summary>
		/// minValue and maxValue clamp the rounded axis range. TrendPlot_Load sets them per trend
		/// type: 20..250 for pulse, 20..100 for saturation, 0..300 for PI.
		/// </summary>
		private short maxValue = 255;

		private Pen grayPen = new Pen(Color.LightGray);

		private Pen plotPen = new Pen(Color.Blue);

		private Pen darkGrayPen = new Pen(Color.DarkGray);

		private Pen cursorPen = new Pen(Color.DarkGray);

		private Pen fragmentPen = new Pen(Color.Red, 1f);

		private Font font = new Font(FontFamily.GenericSansSerif, 8f);

		private SolidBrush brushBlack = new SolidBrush(Color.Black);

		private SolidBrush brushDarkGray = new SolidBrush(Color.DarkGray);

		private SolidBrush brushBack = new SolidBrush(Color.White);

		/// <summary>
		/// Start of the bottom label row. In record mode it counts elapsed time from zero, in open
		/// mode it is rebuilt from the scroll position.
		/// </summary>
		private DateTime dtBegin = new DateTime(0L);

		/// <summary>
		/// Clock time at the left edge of the top label row.
		/// </summary>
		private DateTime dtInvTime = new DateTime(0L);

		/// <summary>
		/// Cursor x in control coordinates while the left button is held in open mode; -1 means no
		/// cursor is drawn.
		/// </summary>
		private int mouseX = -1;

		private IContainer components = null;

		private ToolStrip toolBar;

		private ToolStripLabel plotNameLabel;

		private HScrollBar hScrollBar;

		private ColorDialog colorDialog;

		private ToolStripButton btnEnvelope;

		private ToolStripButton btnTrend;

		private Document document;

		internal bool IsOpenMode;

		private bool IsLoaded;

		private Config.TrendType trendType;

		private Config.TrendViewType viewType;

		/// <summary>
		/// Ring-buffer length in record mode, equal to rcGraph.Width, so one slot maps to one pixel
		/// column.
		/// </summary>
		private int size;

		/// <summary>
		/// In record mode this is the next slot to overwrite, which is also the oldest value once
		/// the buffer has wrapped. In open mode DrawViewPlot sets it to the first visible trend
		/// index.
		/// </summary>
		private int counter;

		/// <summary>
		/// Number of slots filled during the first pass through the buffer.
		/// </summary>
		private int counterBegin;

		private short[] buffer;

		/// <summary>
		/// Pixels per value unit on the vertical axis, rcGraph.Height / (iMax - iMin); for example
		/// a height of 200 with a 50..100 range gives 4.
		/// </summary>
		private float coeff;

		private short minValue;

		/// <summary>
		/// rcArea is the drawing area below the toolbar in control coordinates. rcGraph is the plot
		/// rectangle inside it, in bitmap coordinates.
		/// </summary>
		private Rectangle rcArea;

		private Rectangle rcGraph;

		/// <summary>
		/// backBmp holds the static frame and labels; paintBmp is the composed frame that OnPaint
		/// copies to the screen.
		/// </summary>
		private Bitmap backBmp;

		internal Bitmap paintBmp;

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			if (backBmp != null)
			{
				backBmp.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			toolBar = new System.Windows.Forms.ToolStrip();
			plotNameLabel = new System.Windows.Forms.ToolStripLabel();
			btnEnvelope = new System.Windows.Forms.ToolStripButton();
			btnTrend = new System.Windows.Forms.ToolStripButton();
			hScrollBar = new System.Windows.Forms.HScrollBar();
			colorDialog = new System.Windows.Forms.ColorDialog();
			toolBar.SuspendLayout();
			base.SuspendLayout();
			toolBar.AutoSize = false;
			toolBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			toolBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[3] { plotNameLabel, btnEnvelope, btnTrend });
			toolBar.Location = new System.Drawing.Point(0, 0);
			toolBar.Name = "toolBar";
			toolBar.Size = new System.Drawing.Size(485, 31);
			toolBar.TabIndex = 0;
			plotNameLabel.BackColor = System.Drawing.SystemColors.Control;
			plotNameLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
			plotNameLabel.ImageTransparentColor = System.Drawing.SystemColors.Control;
			plotNameLabel.IsLink = true;
			plotNameLabel.LinkBehavior = System.Windows.Forms.LinkBehavior.HoverUnderline;
			plotNameLabel.Margin = new System.Windows.Forms.Padding(10, 1, 2, 2);
			plotNameLabel.Name = "plotNameLabel";
			plotNameLabel.Size = new System.Drawing.Size(55, 28);
			plotNameLabel.Text = "Plot Name";
			plotNameLabel.Click += new System.EventHandler(plotNameLabel_Click);
			btnEnvelope.AutoSize = false;
			btnEnvelope.CheckOnClick = true;
			btnEnvelope.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnEnvelope.Image = WinOxy.Properties.Resources.btnEnvelope;
			btnEnvelope.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnEnvelope.Margin = new System.Windows.Forms.Padding(8, 1, 1, 2);
			btnEnvelope.Name = "btnEnvelope";
			btnEnvelope.Size = new System.Drawing.Size(23, 21);
			btnEnvelope.Text = "Огибающая";
			btnEnvelope.Click += new System.EventHandler(btnEnvelope_Click);
			btnTrend.AutoSize = false;
			btnTrend.CheckOnClick = true;
			btnTrend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			btnTrend.Image = WinOxy.Properties.Resources.btnTrend;
			btnTrend.ImageTransparentColor = System.Drawing.Color.Magenta;
			btnTrend.Margin = new System.Windows.Forms.Padding(0, 1, 3, 2);
			btnTrend.Name = "btnTrend";
			btnTrend.Size = new System.Drawing.Size(23, 21);
			btnTrend.Text = "Тренд";
			btnTrend.Click += new System.EventHandler(btnTrend_Click);
			hScrollBar.Dock = System.Windows.Forms.DockStyle.Bottom;
			hScrollBar.Location = new System.Drawing.Point(0, 311);
			hScrollBar.Name = "hScrollBar";
			hScrollBar.Size = new System.Drawing.Size(485, 17);
			hScrollBar.TabIndex = 1;
			hScrollBar.ValueChanged += new System.EventHandler(hScrollBar_ValueChanged);
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.Controls.Add(hScrollBar);
			base.Controls.Add(toolBar);
			base.Name = "TrendPlot";
			base.Size = new System.Drawing.Size(485, 328);
			base.Load += new System.EventHandler(TrendPlot_Load);
			base.MouseDown += new System.Windows.Forms.MouseEventHandler(TrendPlot_MouseDown);
			base.MouseMove += new System.Windows.Forms.MouseEventHandler(TrendPlot_MouseMove);
			base.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(TrendPlot_MouseDoubleClick);
			base.Resize += new System.EventHandler(TrendPlot_Resize);
			base.MouseUp += new System.Windows.Forms.MouseEventHandler(TrendPlot_MouseUp);
			toolBar.ResumeLayout(false);
			toolBar.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Parameterless form with no document: TrendPlot_Load and resizePlot return early, so
		/// nothing is drawn.
		/// </summary>
		internal TrendPlot()
			: this(null, false, Config.TrendType.Pulse)
		{
		}

		internal TrendPlot(Document document, bool isOpenMode, Config.TrendType type)
		{
			this.document = document;
			IsOpenMode = isOpenMode;
			trendType = type;
			InitializeComponent();
			// The cursor line is dashed; DoubleBuffered stops the blits from flickering.
			cursorPen.DashStyle = DashStyle.Dash;
			DoubleBuffered = true;
		}

		/// <summary>
		/// Sets the axis limits, pen colour, label and view buttons for the trend type, then builds
		/// the bitmaps. The view type for pulse and saturation comes from the Montage, where 0 is
		/// envelope and any other value is trend.
		/// </summary>
		private void TrendPlot_Load(object sender, EventArgs e)
		{
			plotNameLabel.BackColor = System.Drawing.SystemColors.Control;
			if (document == null)
			{
				return;
			}
			if (trendType == Config.TrendType.Pulse)
			{
				minValue = 20;
				maxValue = 250;
				plotPen.Color = Color.FromArgb(document.Montage.PulseColor);
				plotNameLabel.Text = WinOxy.Properties.Resources.stringPulse;
				plotNameLabel.LinkColor = Color.FromArgb(document.Montage.PulseColor);
				if (document.Montage.PulseViewType == 0)
				{
					viewType = Config.TrendViewType.Envelope;
					btnEnvelope.Checked = true;
					btnTrend.Checked = false;
				}
				else
				{
					viewType = Config.TrendViewType.Trend;
					btnEnvelope.Checked = false;
					btnTrend.Checked = true;
				}
			}
			if (trendType == Config.TrendType.Satur)
			{
				minValue = 20;
				maxValue = 100;
				plotPen.Color = Color.FromArgb(document.Montage.SaturColor);
				plotNameLabel.Text = WinOxy.Properties.Resources.stringSatur;
				plotNameLabel.LinkColor = Color.FromArgb(document.Montage.SaturColor);
				if (document.Montage.SaturViewType == 0)
				{
					viewType = Config.TrendViewType.Envelope;
					btnEnvelope.Checked = true;
					btnTrend.Checked = false;
				}
				else
				{
					viewType = Config.TrendViewType.Trend;
					btnEnvelope.Checked = false;
					btnTrend.Checked = true;
				}
			}
			// PI has no colour link or view buttons. Its view type comes from Config, not from the
			// Montage.
			if (trendType == Config.TrendType.PI)
			{
				minValue = 0;
				maxValue = 300;
				plotPen.Color = Color.Green;
				plotNameLabel.Text = WinOxy.Properties.Resources.stringIKPercentAmplitude2;
				plotNameLabel.ForeColor = Color.FromArgb(Config.PIColor);
				plotNameLabel.IsLink = false;
				viewType = (Config.TrendViewType)Config.PIViewType;
				btnEnvelope.Checked = false;
				btnEnvelope.Visible = false;
				btnTrend.Checked = true;
				btnTrend.Visible = false;
			}
			IsLoaded = true;
			dtInvTime = new DateTime(document.Investigation.InvDateTime.Ticks);
			// Building the bitmaps here needs the document, which is why Load returns early when
			// it is null.
			resizePlot();
			if (IsOpenMode)
			{
				hScrollBar.Show();
			}
			else
			{
				hScrollBar.Hide();
			}
			Invalidate();
		}

		/// <summary>
		/// In open mode a resize also moves the scroll position back to the start; in record mode
		/// the scroll is left alone. In both cases the layout is rebuilt.
		/// </summary>
		private void TrendPlot_Resize(object sender, EventArgs e)
		{
			if (IsOpenMode)
			{
				UpdatePlot(null, isNullableBeginCounter: true);
			}
			else
			{
				UpdatePlot(null, isNullableBeginCounter: false);
			}
		}

		/// <summary>
		/// Recomputes rcArea and rcGraph from the client size, resets all record-mode state and
		/// rebuilds both bitmaps. Any buffered values are lost, so every caller of UpdatePlot
		/// discards the live history.
		/// </summary>
		private void resizePlot()
		{
			if (document == null)
			{
				return;
			}
			int height = toolBar.Height;
			rcArea = new Rectangle(0, height + 1, base.ClientRectangle.Width - 2, base.ClientRectangle.Height - height - 3);
			if (IsOpenMode)
			{
				// The scroll bar is shown only when there are more trend points than about the
				// graph width (rcArea.Width - 30), and its height is then taken from the plot
				// area.
				if (document.Header.TrendNmb > rcArea.Width - 30)
				{
					rcArea.Height -= hScrollBar.Height + 2;
					hScrollBar.Show();
					configScrollBar();
				}
				else
				{
					hScrollBar.Hide();
				}
			}
			// A very small control can give a height or width too small for the margins below.
			// Fixed minimums keep the bitmap sizes and rcGraph usable.
			if (rcArea.Height < 52)
			{
				rcArea.Height = 52;
			}
			if (rcArea.Width < 65)
			{
				rcArea.Width = 65;
			}
			// Margins of 30 left, 22 top, 4 right and 23 bottom leave room for value labels and
			// both time rows. The 65 by 52 minimum gives a graph of at least 31 by 7 pixels.
			rcGraph = new Rectangle(30, 22, rcArea.Width - 34, rcArea.Height - 45);
			// Moves the elapsed-time origin forward past the data about to be cleared:
			// counterBegin seconds while still filling, or a full buffer of size seconds after the
			// wrap. The clock row restarts at the current time.
			if (firstReceived)
			{
				dtBegin = dtBegin.AddSeconds(counterBegin);
				dtInvTime = DateTime.Now;
			}
			else
			{
				dtBegin = dtBegin.AddSeconds(size);
				dtInvTime = DateTime.Now;
			}
			counter = 0;
			counterBegin = 0;
			firstReceived = true;
			mouseX = -1;
			iMin = 110;
			iMax = 50;
			// The buffer is reallocated to the new graph width, so a width change can never index
			// past its end.
			size = rcGraph.Width;
			buffer = new short[size];
			Array.Clear(buffer, 0, size);
			if (counter >= rcGraph.Width - 1)
			{
				counter = 0;
			}
			if (backBmp != null)
			{
				backBmp.Dispose();
			}
			if (paintBmp != null)
			{
				paintBmp.Dispose();
			}
			// Both bitmaps are one pixel larger than rcArea in each direction so the frame drawn
			// at rcArea.Width and rcArea.Height still fits inside them.
			Graphics graphics = CreateGraphics();
			backBmp = new Bitmap(rcArea.Width + 1, rcArea.Height + 1, graphics);
			Graphics backGraphics = Graphics.FromImage(backBmp);
			if (Config.AntiAlyasing)
			{
				backGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			}
			backGraphics.Clear(Color.White);
			drawBackDC(backGraphics);
			paintBmp = new Bitmap(rcArea.Width + 1, rcArea.Height + 1, graphics);
			Graphics paintGraphics = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing)
			{
				paintGraphics.SmoothingMode = SmoothingMode.AntiAlias;
			}
			paintGraphics.Clear(Color.White);
			paintGraphics.DrawImageUnscaled(backBmp, new Rectangle(0, 0, rcArea.Width + 1, rcArea.Height + 1));
			paintGraphics.Dispose();
			backGraphics.Dispose();
			graphics.Dispose();
		}

		/// <summary>
		/// Draws the outer frame and the plot frame (shifted one pixel left), then the time labels,
		/// into the given Graphics.
		/// </summary>
		private void drawBackDC(Graphics dc)
		{
			dc.DrawRectangle(darkGrayPen, new Rectangle(0, 0, rcArea.Width, rcArea.Height));
			dc.DrawRectangle(darkGrayPen, new Rectangle(rcGraph.Left - 1, rcGraph.Top, rcGraph.Width, rcGraph.Height));
			drawBottomAndTopText(dc);
		}

		/// <summary>
		/// Clears the two 20-pixel strips above and below the plot and draws minute ticks with "t"
		/// (short time) labels. Each 60 pixels step adds TrendsInterval minutes, so TrendsInterval
		/// is treated as seconds per pixel and must be nonzero, or the division throws.
		/// </summary>
		private void drawBottomAndTopText(Graphics dc)
		{
			if (IsOpenMode)
			{
				// In open mode the bottom row is elapsed time from zero and the top row is clock
				// time from the investigation start, both moved by the scroll position in trend
				// points of TrendsInterval seconds each.
				dtBegin = Convert.ToDateTime("0:00:00");
				dtBegin = dtBegin.AddSeconds(hScrollBar.Value * document.Header.TrendsInterval);
				dtInvTime = new DateTime(document.Investigation.InvDateTime.Ticks);
				dtInvTime = dtInvTime.AddSeconds(hScrollBar.Value * document.Header.TrendsInterval);
			}
			int bottom = rcGraph.Top + rcGraph.Height;
			dc.FillRectangle(brushBack, new Rectangle(1, bottom + 1, rcArea.Right - rcArea.Left - 4, 20));
			int top = rcGraph.Top;
			dc.FillRectangle(brushBack, new Rectangle(1, 1, rcArea.Right - rcArea.Left - 4, 20));
			float labelWidth = 0f;
			float labelHeight = 0f;
			string text = "";
			DateTime bottomTime = dtBegin;
			int bottomTick = bottomTime.Second;
			// Gives the offset to the first whole-minute tick as minus the current second, e.g.
			// second 45 gives -45. It is divided by TrendsInterval (seconds per pixel), and ticks
			// then follow every 60 pixels.
			bottomTick = bottomTick / 60 * 60 - bottomTick;
			bottomTick /= document.Header.TrendsInterval;
			// Ticks before the left edge (negative i) are skipped but still advance the label
			// time. Example with interval 1 and dtBegin at 10:00:45: i starts at -45 and is
			// skipped, then at pixel 15 (10:01:00) the label shows 10:01.
			for (int i = bottomTick; i < rcGraph.Width; i += 60)
			{
				if (i >= 0)
				{
					dc.DrawLine(darkGrayPen, new Point(rcGraph.Left + i, bottom), new Point(rcGraph.Left + i, bottom + 5));
					text = bottomTime.ToString("t");
					labelWidth = dc.MeasureString(text, font).Width;
					// A label is drawn only if its centre lies left of rcGraph.Right minus half
					// its width. A tick near the right edge keeps its mark but loses its text.
					if (rcGraph.Left + i < rcGraph.Right - labelWidth / 2f)
					{
						dc.DrawString(text, font, brushBlack, new PointF(rcGraph.Left + i - labelWidth / 2f + 1f, bottom + 7));
					}
				}
				bottomTime = bottomTime.AddMinutes(1 * document.Header.TrendsInterval);
			}
			DateTime topTime = dtInvTime;
			int topTick = topTime.Second;
			topTick = topTick / 60 * 60 - topTick;
			topTick /= document.Header.TrendsInterval;
			for (int j = topTick; j < rcGraph.Width; j += 60)
			{
				if (j >= 0)
				{
					dc.DrawLine(darkGrayPen, new Point(rcGraph.Left + j, top - 1), new Point(rcGraph.Left + j, top - 5));
					text = topTime.ToString("t");
					labelWidth = dc.MeasureString(text, font).Width;
					labelHeight = dc.MeasureString(text, font).Height;
					if (rcGraph.Left + j < rcGraph.Right - labelWidth / 2f)
					{
						dc.DrawString(text, font, brushBlack, new PointF(rcGraph.Left + j - labelWidth / 2f + 1f, top - labelHeight - 6f));
					}
				}
				topTime = topTime.AddMinutes(1 * document.Header.TrendsInterval);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
		}

		/// <summary>
		/// Blits the composed bitmap and, while a cursor is set, draws it and reports the values
		/// under it. This cast requires the parent form to be an OxyMainFrm.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			if (paintBmp == null)
			{
				return;
			}
			Graphics graphics = e.Graphics;
			if (Config.AntiAlyasing)
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
			}
			// paintBmp is placed at rcArea's corner, which sits one pixel below the toolbar; the
			// cursor line below adds the toolbar height for the same reason.
			graphics.DrawImageUnscaled(paintBmp, new Point(rcArea.Left, rcArea.Top));
			if (mouseX >= 0)
			{
				int height = toolBar.Height;
				graphics.DrawLine(cursorPen, new Point(mouseX, height + rcGraph.Top + 2), new Point(mouseX, height + rcGraph.Top + rcGraph.Height + 1));
				if (document == null)
				{
					return;
				}
				string saturText = "---";
				string pulseText = "---";
				string piText = "---";
				// Converts the cursor column into a trend index by adding the scroll offset.
				// Indexes past the end of the list leave all three texts as "---".
				int trendIndex = mouseX - rcGraph.Left + hScrollBar.Value;
				if (trendIndex < document.Trends.Count)
				{
					OxyTrend oxyTrend = (OxyTrend)document.Trends[trendIndex];
					if (oxyTrend.SaturValue > 0)
					{
						saturText = oxyTrend.SaturValue.ToString();
					}
					if (oxyTrend.PulseValue > 0)
					{
						pulseText = oxyTrend.PulseValue.ToString();
					}
					if (oxyTrend.PIValue > 0)
					{
						// PI is stored in tenths and shown with one decimal, for example 57 shows
						// as 5.7. Zero values are shown as "---".
						piText = (oxyTrend.PIValue * 0.1).ToString("N1");
					}
				}
				OxyMainFrm oxyMainFrm = ParentForm as OxyMainFrm;
				oxyMainFrm.SetTrendValueInTexts(saturText, pulseText, piText);
			}
		}

		/// <summary>
		/// Redraws the stored trend list from the scroll position; it does nothing unless the
		/// control is loaded in open mode with a document. The scale comes from the nonzero values
		/// of the whole list, not only the visible part.
		/// </summary>
		internal void DrawViewPlot()
		{
			if (paintBmp == null || !IsOpenMode || !IsLoaded || document == null)
			{
				return;
			}
			Graphics graphics = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing)
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
			}
			graphics.DrawImage(backBmp, 0, 0);
			counter = hScrollBar.Value;
			int left = rcGraph.Left;
			int bottom = rcGraph.Top + rcGraph.Height;
			// Start outside any real range so that the first nonzero value sets both limits.
			iMin = 200;
			iMax = 0;
			for (int i = 0; i < document.Trends.Count; i++)
			{
				OxyTrend oxyTrend = (OxyTrend)document.Trends[i];
				short value = 0;
				if (trendType == Config.TrendType.Pulse)
				{
					value = oxyTrend.PulseValue;
				}
				if (trendType == Config.TrendType.Satur)
				{
					value = oxyTrend.SaturValue;
				}
				if (trendType == Config.TrendType.PI)
				{
					value = oxyTrend.PIValue;
				}
				if (value < iMin && value != 0)
				{
					iMin = value;
				}
				if (value > iMax && value != 0)
				{
					iMax = value;
				}
			}
			// Rounds the range out to tens with room to spare. For example a minimum of 63 gives
			// (58 / 10) * 10 = 50, and a maximum of 97 gives (107 / 10) * 10 = 100. Both results
			// are then clamped to minValue and maxValue.
			iMin = (iMin - 5) / 10 * 10;
			if (iMin < minValue)
			{
				iMin = minValue;
			}
			iMax = (iMax + 10) / 10 * 10;
			if (iMax > maxValue)
			{
				iMax = maxValue;
			}
			coeff = (float)rcGraph.Height / (iMax - iMin);
			// If every value is zero, iMin rounds to 190 and iMax to 10, so this fallback applies:
			// minValue to maxValue with the top capped at 120, for example 20..120 for pulse.
			if (iMin >= iMax)
			{
				iMin = minValue;
				iMax = maxValue;
				if (iMax > 120)
				{
					iMax = 120;
				}
				coeff = (float)rcGraph.Height / (iMax - iMin);
			}
			if (coeff == 0f)
			{
				coeff = 1f;
			}
			drawBottomAndTopText(graphics);
			float labelWidth = 0f;
			float labelHeight = 0f;
			string text = "";
			// These checks run in sequence, so a later match replaces an earlier one: a range up
			// to 20 gives step 5, 21 to 50 gives 10, 51 to 90 gives 20, and over 90 gives 40. For
			// example 20..120 gives marks at 120, 80 and 40.
			int step = 10;
			if (iMax - iMin < 10)
			{
				step = 1;
			}
			if (iMax - iMin <= 20)
			{
				step = 5;
			}
			if (iMax - iMin > 50)
			{
				step = 20;
			}
			if (iMax - iMin > 90)
			{
				step = 40;
			}
			int mark = iMax;
			while (mark >= iMin)
			{
				graphics.DrawLine(darkGrayPen, new Point(rcGraph.Left - 5, bottom - (int)((mark - iMin) * coeff)), new Point(rcGraph.Left - 1, bottom - (int)((mark - iMin) * coeff)));
				text = ((trendType != Config.TrendType.PI) ? mark.ToString() : (mark * 0.1).ToString("N1"));
				labelWidth = graphics.MeasureString(text, font).Width;
				labelHeight = graphics.MeasureString(text, font).Height;
				graphics.DrawString(text, font, brushBlack, new PointF(rcGraph.Left - 5 - labelWidth, bottom - (int)((mark - iMin) * coeff) - labelHeight / 2f + 1f));
				mark -= step;
			}
			int column = 0;
			// Values are plotted from one pixel above the frame's bottom line so the plot does not
			// overwrite it.
			bottom--;
			short prevValue = 0;
			int trendIndex = counter;
			// Draws at most rcGraph.Width - 1 points, one per pixel column, starting at the
			// scrolled index and stopping at the end of the list.
			while (trendIndex < counter + rcGraph.Width - 1 && trendIndex < document.Trends.Count)
			{
				OxyTrend oxyTrend = (OxyTrend)document.Trends[trendIndex];
				short value = 0;
				if (trendType == Config.TrendType.Pulse)
				{
					value = oxyTrend.PulseValue;
				}
				if (trendType == Config.TrendType.Satur)
				{
					value = oxyTrend.SaturValue;
				}
				if (trendType == Config.TrendType.PI)
				{
					value = oxyTrend.PIValue;
				}
				if (value != 0 && coeff != 0f)
				{
					// Envelope joins the previous value to this one, clamped inside the frame. A
					// zero value resets prevValue, so the line breaks at gaps instead of dropping
					// to the axis.
					if (viewType == Config.TrendViewType.Envelope && prevValue != 0)
					{
						int y1 = bottom - (int)((prevValue - iMin) * coeff);
						if (y1 < rcGraph.Top + 1)
						{
							y1 = rcGraph.Top + 1;
						}
						if (y1 > rcGraph.Top + rcGraph.Height - 1)
						{
							y1 = rcGraph.Top + rcGraph.Height - 1;
						}
						int y2 = bottom - (int)((value - iMin) * coeff);
						if (y2 < rcGraph.Top + 1)
						{
							y2 = rcGraph.Top + 1;
						}
						if (y2 > rcGraph.Top + rcGraph.Height - 1)
						{
							y2 = rcGraph.Top + rcGraph.Height - 1;
						}
						graphics.DrawLine(plotPen, new Point(left + column, y1), new Point(left + column + 1, y2));
					}
					// Trend view draws a vertical bar from the value down to the bottom of the
					// graph, and unlike the envelope it is not clamped.
					if (viewType == Config.TrendViewType.Trend)
					{
						int y = bottom - (int)((value - iMin) * coeff);
						int yBottom = rcGraph.Top + rcGraph.Height - 1;
						graphics.DrawLine(plotPen, new Point(left + column, y), new Point(left + column, yBottom));
					}
				}
				prevValue = value;
				column++;
				trendIndex++;
			}
			if (document.Fragments.Count > 0)
			{
				foreach (OxyFragment fragment in document.Fragments)
				{
					// Fragment start and length are divided by SamplingRate so they can be
					// compared with trend indexes. SamplingRate must be nonzero.
					int fragStart = fragment.StartTime / document.Header.SamplingRate;
					int fragSize = fragment.Size / document.Header.SamplingRate;
					// A fragment that starts inside the window gets a red tick at its start (3, 6
					// and 3 pixels tall) and a bar along the top for its length, cut at the right
					// edge.
					if (counter <= fragStart && fragStart <= counter + rcGraph.Width - 2)
					{
						int x = rcGraph.Left + fragStart - counter;
						graphics.DrawLine(fragmentPen, new Point(x - 1, rcGraph.Top + 1), new Point(x - 1, rcGraph.Top + 4));
						graphics.DrawLine(fragmentPen, new Point(x, rcGraph.Top + 1), new Point(x, rcGraph.Top + 7));
						graphics.DrawLine(fragmentPen, new Point(x + 1, rcGraph.Top + 1), new Point(x + 1, rcGraph.Top + 4));
						if (x + fragSize <= rcGraph.Right - 2)
						{
							graphics.DrawLine(fragmentPen, new Point(x, rcGraph.Top + 1), new Point(x + fragSize, rcGraph.Top + 1));
						}
						else
						{
							graphics.DrawLine(fragmentPen, new Point(x, rcGraph.Top + 1), new Point(rcGraph.Right - 2, rcGraph.Top + 1));
						}
					}
					// A fragment that started left of the window but still covers it gets only the
					// rest of its bar, from the left edge. Example: start 100, length 50, view at
					// 120 gives a 30-pixel bar.
					if (fragStart < counter && counter <= fragStart + fragSize)
					{
						int restSize = fragSize - (counter - fragStart);
						if (restSize <= rcGraph.Width - 2)
						{
							graphics.DrawLine(fragmentPen, new Point(rcGraph.Left, rcGraph.Top + 1), new Point(rcGraph.Left + restSize, rcGraph.Top + 1));
						}
						else
						{
							graphics.DrawLine(fragmentPen, new Point(rcGraph.Left, rcGraph.Top + 1), new Point(rcGraph.Right - 2, rcGraph.Top + 1));
						}
					}
				}
			}
			graphics.Dispose();
			Invalidate();
		}

		/// <summary>
		/// Redraws the ring buffer in record mode; it does nothing in open mode or before loading.
		/// It uses the scale set by AddNewValue, or the fallback range while iMin &gt;= iMax.
		/// </summary>
		internal void DrawRecordPlot()
		{
			if (paintBmp == null || IsOpenMode || !IsLoaded)
			{
				return;
			}
			Graphics graphics = Graphics.FromImage(paintBmp);
			if (Config.AntiAlyasing)
			{
				graphics.SmoothingMode = SmoothingMode.AntiAlias;
			}
			graphics.DrawImage(backBmp, 0, 0);
			int left = rcGraph.Left;
			int bottom = rcGraph.Top + rcGraph.Height;
			if (iMin >= iMax)
			{
				iMin = minValue;
				iMax = maxValue;
				if (iMax > 120)
				{
					iMax = 120;
				}
				coeff = (float)rcGraph.Height / (iMax - iMin);
			}
			if (coeff == 0f)
			{
				coeff = 1f;
			}
			drawBottomAndTopText(graphics);
			float labelWidth = 0f;
			float labelHeight = 0f;
			string text = "";
			int step = 10;
			if (iMax - iMin < 10)
			{
				step = 1;
			}
			if (iMax - iMin <= 20)
			{
				step = 5;
			}
			if (iMax - iMin > 50)
			{
				step = 20;
			}
			if (iMax - iMin > 90)
			{
				step = 40;
			}
			int mark = iMax;
			while (mark >= iMin)
			{
				graphics.DrawLine(darkGrayPen, new Point(rcGraph.Left - 5, bottom - (int)((mark - iMin) * coeff)), new Point(rcGraph.Left - 1, bottom - (int)((mark - iMin) * coeff)));
				text = ((trendType != Config.TrendType.PI) ? mark.ToString() : (mark * 0.1).ToString("N1"));
				labelWidth = graphics.MeasureString(text, font).Width;
				labelHeight = graphics.MeasureString(text, font).Height;
				graphics.DrawString(text, font, brushBlack, new PointF(rcGraph.Left - 5 - labelWidth, bottom - (int)((mark - iMin) * coeff) - labelHeight / 2f + 1f));
				mark -= step;
			}
			int column = 0;
			bottom--;
			// First the oldest part, from counter to the end of the buffer, as pairs of
			// neighbouring slots. While still filling, counter is 0, so this loop covers the whole
			// buffer and empty zero slots draw nothing.
			for (int i = counter; i < size - 1; i++)
			{
				if (buffer[i] != 0 && buffer[i + 1] != 0 && coeff != 0f)
				{
					if (viewType == Config.TrendViewType.Envelope)
					{
						int y1 = bottom - (int)((buffer[i] - iMin) * coeff);
						if (y1 < rcGraph.Top + 1)
						{
							y1 = rcGraph.Top + 1;
						}
						if (y1 > rcGraph.Top + rcGraph.Height - 1)
						{
							y1 = rcGraph.Top + rcGraph.Height - 1;
						}
						int y2 = bottom - (int)((buffer[i + 1] - iMin) * coeff);
						if (y2 < rcGraph.Top + 1)
						{
							y2 = rcGraph.Top + 1;
						}
						if (y2 > rcGraph.Top + rcGraph.Height - 1)
						{
							y2 = rcGraph.Top + rcGraph.Height - 1;
						}
						graphics.DrawLine(plotPen, new Point(left + column, y1), new Point(left + column + 1, y2));
					}
					if (viewType == Config.TrendViewType.Trend)
					{
						int y = bottom - (int)((buffer[i] - iMin) * coeff);
						int yBottom = rcGraph.Top + rcGraph.Height - 1;
						graphics.DrawLine(plotPen, new Point(left + column, y), new Point(left + column, yBottom));
					}
				}
				column++;
			}
			for (int j = 0; j < counter; j++)
			{
				// Each pair joins the slot before j (the last slot for j = 0) to slot j, so the
				// wrap from the last slot to slot 0 is drawn and the newest value ends the line.
				if (buffer[(j + size - 1) % size] != 0 && buffer[j] != 0 && coeff != 0f)
				{
					if (viewType == Config.TrendViewType.Envelope)
					{
						int y1 = bottom - (int)((buffer[(j + size - 1) % size] - iMin) * coeff);
						if (y1 < rcGraph.Top + 1)
						{
							y1 = rcGraph.Top + 1;
						}
						if (y1 > rcGraph.Top + rcGraph.Height - 1)
						{
							y1 = rcGraph.Top + rcGraph.Height - 1;
						}
						int y2 = bottom - (int)((buffer[j] - iMin) * coeff);
						if (y2 < rcGraph.Top + 1)
						{
							y2 = rcGraph.Top + 1;
						}
						if (y2 > rcGraph.Top + rcGraph.Height - 1)
						{
							y2 = rcGraph.Top + rcGraph.Height - 1;
						}
						graphics.DrawLine(plotPen, new Point(left + column, y1), new Point(left + column + 1, y2));
					}
					if (viewType == Config.TrendViewType.Trend)
					{
						int y = bottom - (int)((buffer[(j + size - 1) % size] - iMin) * coeff);
						int yBottom = rcGraph.Top + rcGraph.Height - 1;
						graphics.DrawLine(plotPen, new Point(left + column, y), new Point(left + column, yBottom));
					}
				}
				column++;
			}
			graphics.Dispose();
			Invalidate();
		}

		/// <summary>
		/// Stores one live value and redraws; open mode ignores it. Example with size 100: the
		/// first 99 calls fill slots 0..98. The 100th call sets counter to 99, writes slot 99 and
		/// wraps counter to 0. After that each call overwrites the oldest slot, and both clocks
		/// move on one second per value.
		/// </summary>
		internal void AddNewValue(short value)
		{
			if (IsOpenMode)
			{
				return;
			}
			if (counterBegin < size - 1)
			{
				buffer[counterBegin] = value;
				counterBegin++;
			}
			else if (firstReceived)
			{
				firstReceived = false;
				counter = counterBegin;
			}
			if (!firstReceived)
			{
				buffer[counter] = value;
				counter++;
				dtBegin = dtBegin.AddSeconds(1.0);
				dtInvTime = dtInvTime.AddSeconds(1.0);
			}
			// The wrap keeps counter within 0..size-1, so it can be used directly as the next
			// write index.
			if (counter >= size)
			{
				counter = 0;
			}
			// The scale is rebuilt from every nonzero slot on each value, so old peaks leave the
			// axis as soon as they are overwritten.
			iMin = 200;
			iMax = 1;
			for (int i = 0; i < size; i++)
			{
				if (buffer[i] < iMin && buffer[i] != 0)
				{
					iMin = buffer[i];
				}
				if (buffer[i] > iMax && buffer[i] != 0)
				{
					iMax = buffer[i];
				}
			}
			iMin = (iMin - 5) / 10 * 10;
			if (iMin < minValue)
			{
				iMin = minValue;
			}
			iMax = (iMax + 10) / 10 * 10;
			if (iMax > maxValue)
			{
				iMax = maxValue;
			}
			// With an empty buffer iMin rounds to 190 and iMax to 10, which makes coeff negative;
			// DrawRecordPlot then sees iMin >= iMax and uses the fallback scale.
			coeff = (float)rcGraph.Height / (iMax - iMin);
			DrawRecordPlot();
		}

		/// <summary>
		/// Integer mean of the positive slots, truncated, or -1 when there are none.
		/// </summary>
		public int GetAverageValue()
		{
			int count = 0;
			int sum = 0;
			for (int i = 0; i < size; i++)
			{
				if (buffer[i] > 0)
				{
					sum += buffer[i];
					count++;
				}
			}
			if (count != 0)
			{
				return (short)(sum / count);
			}
			return -1;
		}

		/// <summary>
		/// Maximum is set 240 past the list length. With LargeChange 300, WinForms lets the user
		/// scroll to Maximum - LargeChange + 1, which is Count - 59.
		/// </summary>
		private void configScrollBar()
		{
			hScrollBar.Minimum = 0;
			hScrollBar.Maximum = document.Trends.Count + 240;
			hScrollBar.SmallChange = 60;
			hScrollBar.LargeChange = 300;
		}

		private void hScrollBar_ValueChanged(object sender, EventArgs e)
		{
			DrawViewPlot();
		}

		/// <summary>
		/// Optionally switches to a new document and refreshes the pen colours, then rebuilds the
		/// layout and redraws for the current mode. When isNullableBeginCounter is true, the scroll
		/// position and fill count are reset first.
		/// </summary>
		internal void UpdatePlot(Document doc, bool isNullableBeginCounter)
		{
			if (doc != null)
			{
				document = doc;
				if (trendType == Config.TrendType.Pulse)
				{
					plotPen.Color = Color.FromArgb(document.Montage.PulseColor);
					plotNameLabel.LinkColor = Color.FromArgb(document.Montage.PulseColor);
				}
				if (trendType == Config.TrendType.Satur)
				{
					plotPen.Color = Color.FromArgb(document.Montage.SaturColor);
					plotNameLabel.LinkColor = Color.FromArgb(document.Montage.SaturColor);
				}
				if (trendType == Config.TrendType.PI)
				{
					plotPen.Color = Color.Green;
					plotNameLabel.LinkColor = Color.Green;
				}
			}
			if (isNullableBeginCounter)
			{
				counterBegin = 0;
				// Setting the scroll value raises ValueChanged, which may redraw once before
				// resizePlot rebuilds everything.
				hScrollBar.Value = 0;
			}
			resizePlot();
			if (IsOpenMode)
			{
				DrawViewPlot();
			}
			else
			{
				DrawRecordPlot();
			}
		}

		/// <summary>
		/// Lets the user pick a new colour for pulse or saturation and stores it in the Montage.
		/// The pen is refreshed even when the dialog is cancelled. A redraw, which also resets the
		/// record buffer, happens only when the colour actually changed.
		/// </summary>
		private void plotNameLabel_Click(object sender, EventArgs e)
		{
			bool changed = false;
			int pulseArgb;
			int saturArgb;
			if (trendType == Config.TrendType.Pulse)
			{
				colorDialog.Color = Color.FromArgb(document.Montage.PulseColor);
				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					pulseArgb = colorDialog.Color.ToArgb();
					if (pulseArgb != document.Montage.PulseColor)
					{
						document.Montage.PulseColor = pulseArgb;
						changed = true;
					}
				}
				plotPen.Color = Color.FromArgb(document.Montage.PulseColor);
				plotNameLabel.LinkColor = Color.FromArgb(document.Montage.PulseColor);
			}
			if (trendType == Config.TrendType.Satur)
			{
				colorDialog.Color = Color.FromArgb(document.Montage.SaturColor);
				if (colorDialog.ShowDialog() == DialogResult.OK)
				{
					saturArgb = colorDialog.Color.ToArgb();
					if (saturArgb != document.Montage.SaturColor)
					{
						document.Montage.SaturColor = saturArgb;
						changed = true;
					}
				}
				plotPen.Color = Color.FromArgb(document.Montage.SaturColor);
				plotNameLabel.LinkColor = Color.FromArgb(document.Montage.SaturColor);
			}
			if (changed)
			{
				UpdatePlot(null, isNullableBeginCounter: false);
			}
		}

		/// <summary>
		/// The two view buttons act as a radio pair. The choice is saved to the Montage as 0 for
		/// envelope and 1 for trend, the same values TrendPlot_Load reads; PI is not saved here.
		/// </summary>
		private void btnEnvelope_Click(object sender, EventArgs e)
		{
			btnEnvelope.Checked = true;
			btnTrend.Checked = false;
			viewType = Config.TrendViewType.Envelope;
			if (trendType == Config.TrendType.Pulse)
			{
				document.Montage.PulseViewType = 0;
			}
			if (trendType == Config.TrendType.Satur)
			{
				document.Montage.SaturViewType = 0;
			}
			UpdatePlot(null, isNullableBeginCounter: false);
		}

		private void btnTrend_Click(object sender, EventArgs e)
		{
			btnEnvelope.Checked = false;
			btnTrend.Checked = true;
			viewType = Config.TrendViewType.Trend;
			if (trendType == Config.TrendType.Pulse)
			{
				document.Montage.PulseViewType = 1;
			}
			if (trendType == Config.TrendType.Satur)
			{
				document.Montage.SaturViewType = 1;
			}
			UpdatePlot(null, isNullableBeginCounter: false);
		}

		/// <summary>
		/// A single left click inside the plot columns places the cursor; clicks outside keep the
		/// previous cursor position.
		/// </summary>
		private void TrendPlot_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks == 1 && IsOpenMode)
			{
				int x = e.X;
				if (x >= rcGraph.Left && x <= rcGraph.Left + rcGraph.Width - 1)
				{
					mouseX = x;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Releasing the button removes the cursor and resets the parent form's three value texts
		/// to "---".
		/// </summary>
		private void TrendPlot_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && e.Clicks == 1 && IsOpenMode)
			{
				mouseX = -1;
				Invalidate();
				OxyMainFrm oxyMainFrm = ParentForm as OxyMainFrm;
				oxyMainFrm.SetTrendValueInTexts("---", "---", "---");
			}
		}

		/// <summary>
		/// Dragging with the left button moves the cursor, but it stops at the last column inside
		/// the plot.
		/// </summary>
		private void TrendPlot_MouseMove(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && IsOpenMode)
			{
				int x = e.X;
				if (x >= rcGraph.Left && x <= rcGraph.Left + rcGraph.Width - 1)
				{
					mouseX = x;
				}
				Invalidate();
			}
		}

		/// <summary>
		/// Double-clicking a column inside a fragment asks the parent form to show that point in
		/// time. The first fragment whose start..start+length range (inclusive) holds the clicked
		/// trend index is used.
		/// </summary>
		private void TrendPlot_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			if (document == null || !IsOpenMode)
			{
				return;
			}
			int x = e.X - rcGraph.Left;
			if (x < 0 || x > rcGraph.Width - 1)
			{
				return;
			}
			int trendIndex = x + hScrollBar.Value;
			if (document.Fragments.Count <= 0)
			{
				return;
			}
			foreach (OxyFragment fragment in document.Fragments)
			{
				int fragStart = fragment.StartTime / document.Header.SamplingRate;
				int fragSize = fragment.Size / document.Header.SamplingRate;
				if (trendIndex >= fragStart && trendIndex <= fragStart + fragSize)
				{
					OxyMainFrm oxyMainFrm = ParentForm as OxyMainFrm;
					// The sample is the fragment's offset, rounded down to whole SamplingRate
					// units, plus the clicked distance into the fragment. Example: rate 100,
					// OffsetTime 5000, start 30, index 42 gives (50 + 12) * 100 = 6200.
					int sample = (fragment.OffsetTime / document.Header.SamplingRate + (trendIndex - fragStart)) * document.Header.SamplingRate;
					oxyMainFrm.SetOxyViewTime(sample);
					break;
				}
			}
		}
	}
}
