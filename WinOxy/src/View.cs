/*
 * Hosts an oximetry display as a WinForms user control. It has two split containers, a bottom flow
 * toolbar that carries a PI trend plot, and a context menu that copies a plot image, toggles four
 * channels and overlay, and opens commands on the parent form. The constructor stores the
 * document, builds the layout and then creates the perfusion trend inside the toolbar. plotOxy,
 * plotPulse and plotSatur are never assigned in this class, so they must be set before the menu
 * opens or UpdateTrends runs. Opening the menu picks the plot under the cursor and reloads checks
 * from the document, and a click writes the new state back. Splitter double-clicks apply view-mode
 * presets, and resize events keep the PI plot as wide as the toolbar.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;


namespace WinOxy
{
    internal class View : UserControl
    {
        private System.ComponentModel.IContainer components;
        internal System.Windows.Forms.SplitContainer splitContainerVert;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        protected System.Windows.Forms.ToolStripMenuItem contextKConstMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem contextIKConstMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem contextKVarMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem contextIKVarMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem contextWindowsConfigMenuItem;
        protected System.Windows.Forms.ToolStripMenuItem contextCloseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem plotColorsMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem contextOverlayMenuItem;
        internal System.Windows.Forms.SplitContainer splitContainerHorz;
        internal System.Windows.Forms.ToolStrip toolBarPI;
        private System.Windows.Forms.ToolStripMenuItem contextCopyMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        /// <summary>
        /// Null when the parameterless constructor is used; contextMenu_Opening checks for that and
        /// returns.
        /// </summary>
        internal Document document;

        /// <summary>
        /// Of these four plots, only plotPerfusion is assigned in this class, to the trend held by
        /// the PI toolbar.
        /// </summary>
        internal OxyPlot plotOxy;
        internal TrendPlot plotPulse;
        internal TrendPlot plotSatur;
        internal TrendPlot plotPerfusion;


        /// <summary>
        /// Set on each menu opening to the plot under the cursor, or null; only the Copy item reads
        /// it.
        /// </summary>
        private UserControl copyControl;

        /// <summary>
        /// Created hidden in the constructor and not added to Controls here.
        /// </summary>
        internal PatientActionList patientActionList;

        protected override void Dispose(bool disposing)
        {
            // components owns only the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Every control is created first, and layout is suspended while properties and handlers
        /// are set. It is then resumed without forcing a layout pass. splitContainerVert is
        /// configured but not added to any Controls collection here.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.splitContainerVert = new System.Windows.Forms.SplitContainer();
            this.contextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.contextCopyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.contextKConstMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextIKConstMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextKVarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextIKVarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.contextOverlayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextWindowsConfigMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.plotColorsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.contextCloseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarPI = new System.Windows.Forms.ToolStrip();
            this.splitContainerHorz = new System.Windows.Forms.SplitContainer();
            this.splitContainerVert.SuspendLayout();
            this.contextMenu.SuspendLayout();
            this.splitContainerHorz.SuspendLayout();
            this.SuspendLayout();
            //
            // splitContainerVert
            //
            this.splitContainerVert.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerVert.Location = new System.Drawing.Point(0, 0);
            this.splitContainerVert.Name = "splitContainerVert";
            this.splitContainerVert.Panel1MinSize = 0;
            this.splitContainerVert.Panel2MinSize = 0;
            this.splitContainerVert.Size = new System.Drawing.Size(852, 205);
            this.splitContainerVert.SplitterDistance = 421;
            this.splitContainerVert.TabIndex = 0;
            this.splitContainerVert.DoubleClick += new System.EventHandler(this.splitContainerVert_DoubleClick);
            //
            // contextMenu
            //
            this.contextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.contextCopyMenuItem,
            this.toolStripSeparator1,
            this.contextKConstMenuItem,
            this.contextIKConstMenuItem,
            this.contextKVarMenuItem,
            this.contextIKVarMenuItem,
            this.toolStripSeparator2,
            this.contextOverlayMenuItem,
            this.contextWindowsConfigMenuItem,
            this.plotColorsMenuItem,
            this.toolStripSeparator3,
            this.contextCloseMenuItem});
            this.contextMenu.Name = "contextMenuStrip1";
            this.contextMenu.Size = new System.Drawing.Size(199, 242);
            this.contextMenu.Opening += new System.ComponentModel.CancelEventHandler(this.contextMenu_Opening);
            this.contextMenu.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMenu_ItemClicked);
            //
            // contextCopyMenuItem
            //
            this.contextCopyMenuItem.Name = "contextCopyMenuItem";
            this.contextCopyMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextCopyMenuItem.Text = "Копировать";
            //
            // toolStripSeparator1
            //
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(195, 6);
            //
            // contextKConstMenuItem
            //
            this.contextKConstMenuItem.Checked = true;
            this.contextKConstMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.contextKConstMenuItem.Name = "contextKConstMenuItem";
            this.contextKConstMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextKConstMenuItem.Text = "Красный постоянный";
            //
            // contextIKConstMenuItem
            //
            this.contextIKConstMenuItem.Checked = true;
            this.contextIKConstMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.contextIKConstMenuItem.Name = "contextIKConstMenuItem";
            this.contextIKConstMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextIKConstMenuItem.Text = "ИК постоянный";
            //
            // contextKVarMenuItem
            //
            this.contextKVarMenuItem.Checked = true;
            this.contextKVarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.contextKVarMenuItem.Name = "contextKVarMenuItem";
            this.contextKVarMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextKVarMenuItem.Text = "Красный переменный";
            //
            // contextIKVarMenuItem
            //
            this.contextIKVarMenuItem.Checked = true;
            this.contextIKVarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.contextIKVarMenuItem.Name = "contextIKVarMenuItem";
            this.contextIKVarMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextIKVarMenuItem.Text = "ИК переменный";
            //
            // toolStripSeparator2
            //
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(195, 6);
            //
            // contextOverlayMenuItem
            //
            this.contextOverlayMenuItem.Name = "contextOverlayMenuItem";
            this.contextOverlayMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextOverlayMenuItem.Text = "Наложение каналов";
            //
            // contextWindowsConfigMenuItem
            //
            this.contextWindowsConfigMenuItem.Name = "contextWindowsConfigMenuItem";
            this.contextWindowsConfigMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextWindowsConfigMenuItem.Text = "Конфигурация окон...";
            //
            // plotColorsMenuItem
            //
            this.plotColorsMenuItem.Name = "plotColorsMenuItem";
            this.plotColorsMenuItem.Size = new System.Drawing.Size(198, 22);
            this.plotColorsMenuItem.Text = "Цвета графиков...";
            //
            // toolStripSeparator3
            //
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(195, 6);
            //
            // contextCloseMenuItem
            //
            this.contextCloseMenuItem.Name = "contextCloseMenuItem";
            this.contextCloseMenuItem.Size = new System.Drawing.Size(198, 22);
            this.contextCloseMenuItem.Text = "Закрыть";
            //
            // toolBarPI
            //
            this.toolBarPI.AutoSize = false;
            this.toolBarPI.CanOverflow = false;
            this.toolBarPI.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.toolBarPI.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            this.toolBarPI.Location = new System.Drawing.Point(0, 376);
            this.toolBarPI.Name = "toolBarPI";
            this.toolBarPI.Size = new System.Drawing.Size(852, 166);
            this.toolBarPI.Stretch = true;
            this.toolBarPI.TabIndex = 16;
            //
            // splitContainerHorz
            //
            this.splitContainerHorz.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainerHorz.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainerHorz.Location = new System.Drawing.Point(0, 0);
            this.splitContainerHorz.Name = "splitContainerHorz";
            this.splitContainerHorz.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainerHorz.Panel1MinSize = 0;
            this.splitContainerHorz.Panel2MinSize = 0;
            this.splitContainerHorz.Size = new System.Drawing.Size(852, 376);
            this.splitContainerHorz.SplitterDistance = 200;
            this.splitContainerHorz.TabIndex = 17;
            this.splitContainerHorz.DoubleClick += new System.EventHandler(this.splitContainerHorz_DoubleClick);
            //
            // View
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Window;
            this.ContextMenuStrip = this.contextMenu;
            this.Controls.Add(this.splitContainerHorz);
            this.Controls.Add(this.toolBarPI);
            this.Name = "View";
            this.Size = new System.Drawing.Size(852, 542);
            this.VisibleChanged += new System.EventHandler(this.View_VisibleChanged);
            this.Resize += new System.EventHandler(this.View_Resize);
            this.splitContainerVert.ResumeLayout(false);
            this.contextMenu.ResumeLayout(false);
            this.splitContainerHorz.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Creates a view with no document, in open mode, with the PI toolbar hidden.
        /// </summary>
        internal View()
            : this(null, true, false)
        {
        }

        internal View(Document document, bool bOpenMode, bool showPI)
        {
            // The document is stored before the PI control is built, because that control is given
            // this.document.
            this.document = document;
            InitializeComponent();
            
            // A new list is built on each construction and left hidden.
            patientActionList = new PatientActionList();
            patientActionList.Hide();
            
            // No perfusion plot is assigned before this point in this constructor, so the PI trend
            // is always created here.
            if (plotPerfusion == null)
            {
                // bOpenMode and the PI trend type go to the toolbar control, and the plot it owns
                // becomes plotPerfusion.
                ToolStripPIControl toolStripPIControl =
                    new ToolStripPIControl(this.document, bOpenMode, Config.TrendType.PI);

                toolStripPIControl.TrendPlot.AutoSize = false;
                // The plot is one pixel shorter than the non-autosizing toolbar, so it fits inside
                // the flow layout.
                toolStripPIControl.TrendPlot.Height = toolBarPI.Height - 1;
                // This width is kept in step with the toolbar by View_Resize and
                // View_VisibleChanged.
                toolStripPIControl.TrendPlot.Width = toolBarPI.Width;
                toolBarPI.Items.Add(toolStripPIControl);
                plotPerfusion = toolStripPIControl.TrendPlot;
                // showPI only sets visibility. The PI plot exists either way, so the handlers that
                // size plotPerfusion still work while the bar is hidden.
                if (showPI)
                {
                    toolBarPI.Visible = true;
                }
                else
                {
                    toolBarPI.Visible = false;
                }
            }

        }

        /// <summary>
        /// Empty in the base view.
        /// </summary>
        internal virtual void SetFocus()
        {
        }

        /// <summary>
        /// plotPulse and plotSatur must be assigned before this is called. Only plotPerfusion is
        /// created in the constructor.
        /// </summary>
        internal virtual void UpdateTrends(Document doc)
        {
            this.plotPulse.UpdatePlot(doc, true);
            this.plotSatur.UpdatePlot(doc, true);
            this.plotPerfusion.UpdatePlot(doc, true);
        }

        /// <summary>
        /// The base view draws nothing and reports 0.
        /// </summary>
        internal virtual int Draw()
        {
            return 0;
        }

        /// <summary>
        /// Here data is not read, serviceChannel is left unchanged, and 0 is returned.
        /// </summary>
        internal virtual int Draw(short[] data, ref short serviceChannel)
        {
            return 0;
        }


        /// <summary>
        /// Every plot under the cursor is tested and the last match wins, so perfusion beats
        /// saturation, which beats pulse, which beats the oxygen plot. If the cursor is over none
        /// of them, copyControl stays null and Copy does nothing.
        /// </summary>
        private void contextMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Returning here skips the reset below, so copyControl keeps whatever the last opening
            // set.
            if (document == null)
            {
                return;
            }

            // Cursor.Position is in screen coordinates, so each plot's display rectangle is
            // converted to screen before the test.
            Point mousePos = Cursor.Position;


            copyControl = null;

            Rectangle r = plotOxy.RectangleToScreen(plotOxy.DisplayRectangle);
            if (r.Contains(mousePos))
            {
                copyControl = plotOxy;
            }

            r = plotPulse.RectangleToScreen(plotPulse.DisplayRectangle);
            if (r.Contains(mousePos))
            {
                copyControl = plotPulse;
            }
            r = plotSatur.RectangleToScreen(plotSatur.DisplayRectangle);
            if (r.Contains(mousePos))
            {
                copyControl = plotSatur;
            }
            r = plotPerfusion.RectangleToScreen(plotPerfusion.DisplayRectangle);
            if (r.Contains(mousePos))
            {
                copyControl = plotPerfusion;
            }

            // Channel checks are reloaded from the document on each opening, so the menu reflects
            // changes made elsewhere. Index 0 to 3 must match the order of the four channel items.
            contextKConstMenuItem.Checked = document.Channels[0].IsShowChannel;
            contextIKConstMenuItem.Checked = document.Channels[1].IsShowChannel;
            contextKVarMenuItem.Checked = document.Channels[2].IsShowChannel;
            contextIKVarMenuItem.Checked = document.Channels[3].IsShowChannel;
            contextOverlayMenuItem.Checked = document.Montage.IsOverlayPlots;
        }

        private void contextMenu_ItemClicked(object sender, System.Windows.Forms.ToolStripItemClickedEventArgs e)
        {
            // Only ToolStripMenuItem clicks are handled. Any other item type casts to null and the
            // handler returns.
            var item = e.ClickedItem as ToolStripMenuItem;
            if (item == null) 
                return;

            // The checks below are independent ifs, but only one can match because the clicked
            // item is a single object.
            if (item == contextCopyMenuItem)
            {
                if (copyControl != null)
                {
                    // The matching plot's paintBmp is put on the clipboard as an image.
                    OxyPlot plotOxy = copyControl as OxyPlot;
                    if (plotOxy != null)
                        Clipboard.SetImage(plotOxy.paintBmp);
                    // This also matches plotSatur and plotPerfusion, since they are TrendPlot as
                    // well. The local names hide the fields.
                    TrendPlot plotPulse = copyControl as TrendPlot;
                    if (plotPulse != null)
                        Clipboard.SetImage(plotPulse.paintBmp);
                }
            }
            if (item == contextKConstMenuItem)
            {
                // Items do not check themselves on click, so the check is flipped here first and
                // the document then takes the new state.
                contextKConstMenuItem.Checked = !contextKConstMenuItem.Checked;
                this.document.Channels[0].IsShowChannel = contextKConstMenuItem.Checked;
                // plotOxy is told only after the document holds the new channel state.
                plotOxy.ChannelChanged();
            }
            if (item == contextIKConstMenuItem)
            {
                contextIKConstMenuItem.Checked = !contextIKConstMenuItem.Checked;
                // Same flip-then-store order as above, for channel 1.
                document.Channels[1].IsShowChannel = contextIKConstMenuItem.Checked;
                plotOxy.ChannelChanged();
            }
            if (item == contextKVarMenuItem)
            {
                contextKVarMenuItem.Checked = !contextKVarMenuItem.Checked;
                this.document.Channels[2].IsShowChannel = contextKVarMenuItem.Checked;
                plotOxy.ChannelChanged();
            }
            if (item == contextIKVarMenuItem)
            {
                contextIKVarMenuItem.Checked = !contextIKVarMenuItem.Checked;
                this.document.Channels[3].IsShowChannel = contextIKVarMenuItem.Checked;
                plotOxy.ChannelChanged();
            }
            if (item == contextOverlayMenuItem)
            {
                contextOverlayMenuItem.Checked = !contextOverlayMenuItem.Checked;
                this.document.Montage.IsOverlayPlots = contextOverlayMenuItem.Checked;
                plotOxy.OverlayChanged();
            }
            if (item == contextWindowsConfigMenuItem)
            {
                // This throws when the view is hosted by any form other than OxyMainFrm, and fails
                // when there is no parent form.
                var parentForm = (OxyMainFrm)this.ParentForm;
                parentForm.WindowsConfig();
            }
            if (item == plotColorsMenuItem)
            {
                var parentForm = (OxyMainFrm)this.ParentForm;
                parentForm.PlotColorsConfig();
            }
            if (item == contextCloseMenuItem)
            {
                var parentForm = (OxyMainFrm)this.ParentForm;
                parentForm.ItemCommandClose(null);
            }

        }

        /// <summary>
        /// Resets the horizontal splitter to a preset for the current view mode, using the size
        /// left after a visible PI toolbar.
        /// </summary>
        private void splitContainerHorz_DoubleClick(object sender, System.EventArgs e)
        {
            int nWidth, nHeight;
            nWidth = this.Size.Width;
            nHeight = this.Size.Height;
            // A visible PI toolbar is taken out of the height. At 852x542 with the 166-pixel bar,
            // nHeight is 376.
            if (toolBarPI.Visible) nHeight -= toolBarPI.Height;
            // Unlisted view modes leave the splitter where it is.
            switch (document.Montage.ViewMode)
            {
                case 1:
                    // With nHeight 376, this gives 752 / 3 - 32 = 218.
                    splitContainerHorz.SplitterDistance = 2 * nHeight / 3 - 32;
                    break;
                case 2:
                    // Mode 2 uses the same split as mode 1.
                    splitContainerHorz.SplitterDistance = 2 * nHeight / 3 - 32;
                    break;
                case 3:
                    // With nHeight 376, this gives 125.
                    splitContainerHorz.SplitterDistance = nHeight / 3;
                    break;
                case 4:
                    // Panel1MinSize is 0, so 0 collapses the upper panel and nHeight collapses the
                    // lower one.
                    splitContainerHorz.SplitterDistance = 0;
                    break;
                case 5:
                    splitContainerHorz.SplitterDistance = nHeight;
                    break;
                case 6:
                    // This mode uses width. At 852 it gives 568.
                    splitContainerHorz.SplitterDistance = 2 * nWidth / 3;
                    break;
            }
        }


        /// <summary>
        /// Resets the vertical splitter. Modes 1, 2 and 5 halve the width, while modes 3, 4 and 6
        /// use the height left after a visible PI toolbar.
        /// </summary>
        private void splitContainerVert_DoubleClick(object sender, System.EventArgs e)
        {
            int nWidth, nHeight;
            nWidth = this.Size.Width;
            nHeight = this.Size.Height;
            if (toolBarPI.Visible) nHeight -= toolBarPI.Height;

            switch (document.Montage.ViewMode)
            {
                case 1:
                    // With a width of 852, this gives 426.
                    splitContainerVert.SplitterDistance = nWidth / 2;
                    break;
                case 2:
                    splitContainerVert.SplitterDistance = nWidth / 2;
                    break;
                case 3:
                    // With nHeight 376, this gives 125; modes 4 and 6 give 188.
                    splitContainerVert.SplitterDistance = nHeight / 3;
                    break;
                case 4:
                    splitContainerVert.SplitterDistance = nHeight / 2;
                    break;
                case 5:
                    splitContainerVert.SplitterDistance = nWidth / 2;
                    break;
                case 6:
                    splitContainerVert.SplitterDistance = nHeight / 2;
                    break;
            }
        }

        private void View_Resize(Object sender, System.EventArgs e)
        {
            // Mono's automatic scaling resizes the view inside InitializeComponent, before the PI
            // plot exists.
            if (plotPerfusion != null)
                plotPerfusion.Width = toolBarPI.Width;
        }

        /// <summary>
        /// Applies the same width rule as View_Resize when the view's visibility changes.
        /// </summary>
        private void View_VisibleChanged(Object sender, System.EventArgs e)
        {
            plotPerfusion.Width = toolBarPI.Width;
        }

    }
}
