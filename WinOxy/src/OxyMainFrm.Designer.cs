namespace WinOxy
{
    partial class OxyMainFrm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OxyMainFrm));
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.statusBar = new System.Windows.Forms.StatusStrip();
            this.statusLabelTips = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelTime = new System.Windows.Forms.ToolStripStatusLabel();
            this.statusLabelDevice = new System.Windows.Forms.ToolStripStatusLabel();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.messageDlg = new WinOxy.MessageDlg();
            this.beginActionList = new WinOxy.BeginActionList();
            this.menuBar = new System.Windows.Forms.MenuStrip();
            this.menuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.newMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.databaseMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.openMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.saveMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.exportDataMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.closeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.closeAllMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.exitMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.copyMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.editPatientMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuView = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarStandardMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarInputMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.statusBarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paramPanelMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paramPerfusionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.viewKVarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewKConstMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewIKConstMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewIKVarMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.viewOverlayMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewWindowsConfigMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.viewPlotColorsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuInput = new System.Windows.Forms.ToolStripMenuItem();
            this.monitorMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.recordMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.stopMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.loadTrendsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.clearTrendsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator17 = new System.Windows.Forms.ToolStripSeparator();
            this.syncTimeMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.soundMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.restartMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.powerOffMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator18 = new System.Windows.Forms.ToolStripSeparator();
            this.deviceInfoMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.заключениеToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conclusionNewMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.conclusionOpenMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.conclusionAddPatientMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.conclusionTemplateMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.optionsMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.inputDeviceMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.menuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.aboutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolBarStandard = new System.Windows.Forms.ToolStrip();
            this.databaseToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.newToolButton = new System.Windows.Forms.ToolStripButton();
            this.openToolButton = new System.Windows.Forms.ToolStripButton();
            this.saveToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.copyToolButton = new System.Windows.Forms.ToolStripButton();
            this.patientToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.helpToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolBarInput = new System.Windows.Forms.ToolStrip();
            this.monitorToolButton = new System.Windows.Forms.ToolStripButton();
            this.recordToolButton = new System.Windows.Forms.ToolStripButton();
            this.stopToolButton = new System.Windows.Forms.ToolStripButton();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            this.toolStripContainer.BottomToolStripPanel.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.TopToolStripPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            this.statusBar.SuspendLayout();
            this.menuBar.SuspendLayout();
            this.toolBarStandard.SuspendLayout();
            this.toolBarInput.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanel.Controls.Add(this.statusBar);
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.tabControl);
            this.toolStripContainer.ContentPanel.Controls.Add(this.messageDlg);
            this.toolStripContainer.ContentPanel.Controls.Add(this.beginActionList);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(792, 468);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.Location = new System.Drawing.Point(0, 0);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.Size = new System.Drawing.Size(792, 564);
            this.toolStripContainer.TabIndex = 9;
            this.toolStripContainer.Text = "toolStripContainer1";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.menuBar);
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolBarStandard);
            this.toolStripContainer.TopToolStripPanel.Controls.Add(this.toolBarInput);
            // 
            // statusBar
            // 
            this.statusBar.Dock = System.Windows.Forms.DockStyle.None;
            this.statusBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.statusLabelTips,
            this.statusLabelTime,
            this.statusLabelDevice});
            this.statusBar.Location = new System.Drawing.Point(0, 0);
            this.statusBar.Name = "statusBar";
            this.statusBar.RenderMode = System.Windows.Forms.ToolStripRenderMode.ManagerRenderMode;
            this.statusBar.Size = new System.Drawing.Size(792, 22);
            this.statusBar.TabIndex = 4;
            // 
            // statusLabelTips
            // 
            this.statusLabelTips.AutoSize = false;
            this.statusLabelTips.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelTips.Margin = new System.Windows.Forms.Padding(3, 3, 0, 2);
            this.statusLabelTips.Name = "statusLabelTips";
            this.statusLabelTips.Size = new System.Drawing.Size(275, 17);
            this.statusLabelTips.Text = "Готов";
            this.statusLabelTips.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusLabelTime
            // 
            this.statusLabelTime.AutoSize = false;
            this.statusLabelTime.BorderSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.statusLabelTime.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.statusLabelTime.Name = "statusLabelTime";
            this.statusLabelTime.Size = new System.Drawing.Size(275, 17);
            this.statusLabelTime.Text = "Размер записи: 0:00:00; всего фрагментов - 0";
            this.statusLabelTime.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // statusLabelDevice
            // 
            this.statusLabelDevice.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusLabelDevice.Margin = new System.Windows.Forms.Padding(5, 3, 0, 2);
            this.statusLabelDevice.Name = "statusLabelDevice";
            this.statusLabelDevice.Size = new System.Drawing.Size(157, 17);
            this.statusLabelDevice.Text = "Статус прибора: Не найден";
            this.statusLabelDevice.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // tabControl
            // 
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.HotTrack = true;
            this.tabControl.Location = new System.Drawing.Point(0, 0);
            this.tabControl.Margin = new System.Windows.Forms.Padding(5, 3, 3, 3);
            this.tabControl.Name = "tabControl";
            this.tabControl.Size = new System.Drawing.Size(792, 468);
            this.tabControl.TabIndex = 44;
            this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
            // 
            // messageDlg
            // 
            this.messageDlg.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.messageDlg.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.messageDlg.Location = new System.Drawing.Point(234, 116);
            this.messageDlg.Name = "messageDlg";
            this.messageDlg.Size = new System.Drawing.Size(324, 108);
            this.messageDlg.TabIndex = 1;
            // 
            // beginActionList
            // 
            this.beginActionList.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.beginActionList.BackColor = System.Drawing.SystemColors.Window;
            this.beginActionList.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("beginActionList.BackgroundImage")));
            this.beginActionList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.beginActionList.Location = new System.Drawing.Point(182, 69);
            this.beginActionList.Name = "beginActionList";
            this.beginActionList.Size = new System.Drawing.Size(428, 198);
            this.beginActionList.TabIndex = 0;
            // 
            // menuBar
            // 
            this.menuBar.AllowItemReorder = true;
            this.menuBar.Dock = System.Windows.Forms.DockStyle.None;
            this.menuBar.GripStyle = System.Windows.Forms.ToolStripGripStyle.Visible;
            this.menuBar.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuFile,
            this.menuEdit,
            this.menuView,
            this.menuInput,
            this.заключениеToolStripMenuItem,
            this.menuSetup,
            this.menuHelp});
            this.menuBar.Location = new System.Drawing.Point(0, 0);
            this.menuBar.Name = "menuBar";
            this.menuBar.Size = new System.Drawing.Size(792, 24);
            this.menuBar.TabIndex = 4;
            this.menuBar.Text = "mainMenu";
            this.menuBar.MenuDeactivate += new System.EventHandler(this.menuBar_MenuDeactivate);
            // 
            // menuFile
            // 
            this.menuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.newMenuItem,
            this.toolStripSeparator2,
            this.databaseMenuItem,
            this.openMenuItem,
            this.toolStripSeparator3,
            this.saveMenuItem,
            this.exportDataMenuItem,
            this.toolStripSeparator4,
            this.closeMenuItem,
            this.closeAllMenuItem,
            this.toolStripSeparator6,
            this.exitMenuItem});
            this.menuFile.Name = "menuFile";
            this.menuFile.Size = new System.Drawing.Size(48, 20);
            this.menuFile.Text = "Файл";
            // 
            // newMenuItem
            // 
            this.newMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("newMenuItem.Image")));
            this.newMenuItem.Name = "newMenuItem";
            this.newMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.newMenuItem.Size = new System.Drawing.Size(209, 22);
            this.newMenuItem.Text = "Новый...";
            this.newMenuItem.Click += new System.EventHandler(this.newMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(206, 6);
            // 
            // databaseMenuItem
            // 
            this.databaseMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("databaseMenuItem.Image")));
            this.databaseMenuItem.Name = "databaseMenuItem";
            this.databaseMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.B)));
            this.databaseMenuItem.Size = new System.Drawing.Size(209, 22);
            this.databaseMenuItem.Text = "База пациентов...";
            // 
            // openMenuItem
            // 
            this.openMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("openMenuItem.Image")));
            this.openMenuItem.Name = "openMenuItem";
            this.openMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.openMenuItem.Size = new System.Drawing.Size(209, 22);
            this.openMenuItem.Text = "Открыть файл...";
            this.openMenuItem.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(206, 6);
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("saveMenuItem.Image")));
            this.saveMenuItem.Name = "saveMenuItem";
            this.saveMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.saveMenuItem.Size = new System.Drawing.Size(209, 22);
            this.saveMenuItem.Text = "Сохранить как...";
            // 
            // exportDataMenuItem
            // 
            this.exportDataMenuItem.Enabled = false;
            this.exportDataMenuItem.Name = "exportDataMenuItem";
            this.exportDataMenuItem.Size = new System.Drawing.Size(209, 22);
            this.exportDataMenuItem.Text = "Экспорт данных...";
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(206, 6);
            // 
            // closeMenuItem
            // 
            this.closeMenuItem.Name = "closeMenuItem";
            this.closeMenuItem.Size = new System.Drawing.Size(209, 22);
            this.closeMenuItem.Text = "Закрыть";
            // 
            // closeAllMenuItem
            // 
            this.closeAllMenuItem.Name = "closeAllMenuItem";
            this.closeAllMenuItem.Size = new System.Drawing.Size(209, 22);
            this.closeAllMenuItem.Text = "Закрыть все";
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(206, 6);
            // 
            // exitMenuItem
            // 
            this.exitMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("exitMenuItem.Image")));
            this.exitMenuItem.Name = "exitMenuItem";
            this.exitMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.X)));
            this.exitMenuItem.Size = new System.Drawing.Size(209, 22);
            this.exitMenuItem.Text = "Выход";
            this.exitMenuItem.Click += new System.EventHandler(this.menuFileExit_Click);
            // 
            // menuEdit
            // 
            this.menuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyMenuItem,
            this.toolStripSeparator13,
            this.editPatientMenuItem});
            this.menuEdit.Name = "menuEdit";
            this.menuEdit.Size = new System.Drawing.Size(59, 20);
            this.menuEdit.Text = "Правка";
            // 
            // copyMenuItem
            // 
            this.copyMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("copyMenuItem.Image")));
            this.copyMenuItem.Name = "copyMenuItem";
            this.copyMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.copyMenuItem.Size = new System.Drawing.Size(181, 22);
            this.copyMenuItem.Text = "Копировать";
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(178, 6);
            // 
            // editPatientMenuItem
            // 
            this.editPatientMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("editPatientMenuItem.Image")));
            this.editPatientMenuItem.Name = "editPatientMenuItem";
            this.editPatientMenuItem.Size = new System.Drawing.Size(181, 22);
            this.editPatientMenuItem.Text = "Данные пациента...";
            this.editPatientMenuItem.Click += new System.EventHandler(this.editPatientMenuItem_Click);
            // 
            // menuView
            // 
            this.menuView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarsMenuItem,
            this.statusBarMenuItem,
            this.paramPanelMenuItem,
            this.paramPerfusionMenuItem,
            this.toolStripSeparator14,
            this.viewKVarMenuItem,
            this.viewKConstMenuItem,
            this.viewIKConstMenuItem,
            this.viewIKVarMenuItem,
            this.toolStripSeparator7,
            this.viewOverlayMenuItem,
            this.viewWindowsConfigMenuItem,
            this.viewPlotColorsMenuItem});
            this.menuView.Name = "menuView";
            this.menuView.Size = new System.Drawing.Size(39, 20);
            this.menuView.Text = "Вид";
            this.menuView.DropDownOpening += new System.EventHandler(this.menuView_DropDownOpening);
            // 
            // toolBarsMenuItem
            // 
            this.toolBarsMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolBarStandardMenuItem,
            this.toolBarInputMenuItem});
            this.toolBarsMenuItem.Name = "toolBarsMenuItem";
            this.toolBarsMenuItem.Size = new System.Drawing.Size(219, 22);
            this.toolBarsMenuItem.Text = "Панели инструментов";
            // 
            // toolBarStandardMenuItem
            // 
            this.toolBarStandardMenuItem.Checked = true;
            this.toolBarStandardMenuItem.CheckOnClick = true;
            this.toolBarStandardMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolBarStandardMenuItem.Name = "toolBarStandardMenuItem";
            this.toolBarStandardMenuItem.Size = new System.Drawing.Size(149, 22);
            this.toolBarStandardMenuItem.Text = "Стандартная";
            this.toolBarStandardMenuItem.Click += new System.EventHandler(this.toolBarStandardMenuItem_Click);
            // 
            // toolBarInputMenuItem
            // 
            this.toolBarInputMenuItem.Checked = true;
            this.toolBarInputMenuItem.CheckOnClick = true;
            this.toolBarInputMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.toolBarInputMenuItem.Name = "toolBarInputMenuItem";
            this.toolBarInputMenuItem.Size = new System.Drawing.Size(149, 22);
            this.toolBarInputMenuItem.Text = "Панель ввода";
            this.toolBarInputMenuItem.Click += new System.EventHandler(this.toolBarInputMenuItem_Click);
            // 
            // statusBarMenuItem
            // 
            this.statusBarMenuItem.Checked = true;
            this.statusBarMenuItem.CheckOnClick = true;
            this.statusBarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.statusBarMenuItem.Name = "statusBarMenuItem";
            this.statusBarMenuItem.Size = new System.Drawing.Size(219, 22);
            this.statusBarMenuItem.Text = "Строка состояния";
            this.statusBarMenuItem.Click += new System.EventHandler(this.statusBarMenuItem_Click);
            // 
            // paramPanelMenuItem
            // 
            this.paramPanelMenuItem.Checked = true;
            this.paramPanelMenuItem.CheckOnClick = true;
            this.paramPanelMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.paramPanelMenuItem.Name = "paramPanelMenuItem";
            this.paramPanelMenuItem.Size = new System.Drawing.Size(219, 22);
            this.paramPanelMenuItem.Text = "Панель \"Пульсоксиметр\"";
            this.paramPanelMenuItem.Click += new System.EventHandler(this.panelPulseMenuItem_Click);
            // 
            // paramPerfusionMenuItem
            // 
            this.paramPerfusionMenuItem.CheckOnClick = true;
            this.paramPerfusionMenuItem.Name = "paramPerfusionMenuItem";
            this.paramPerfusionMenuItem.Size = new System.Drawing.Size(219, 22);
            this.paramPerfusionMenuItem.Text = "График индекса перфузии";
            this.paramPerfusionMenuItem.Click += new System.EventHandler(this.paramPerfusionMenuItem_Click);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(216, 6);
            // 
            // viewKVarMenuItem
            // 
            this.viewKVarMenuItem.Checked = true;
            this.viewKVarMenuItem.CheckOnClick = true;
            this.viewKVarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.viewKVarMenuItem.Name = "viewKVarMenuItem";
            this.viewKVarMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewKVarMenuItem.Text = "Красный переменный";
            this.viewKVarMenuItem.Click += new System.EventHandler(this.channelsMenuItem_Click);
            // 
            // viewKConstMenuItem
            // 
            this.viewKConstMenuItem.Checked = true;
            this.viewKConstMenuItem.CheckOnClick = true;
            this.viewKConstMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.viewKConstMenuItem.Name = "viewKConstMenuItem";
            this.viewKConstMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewKConstMenuItem.Text = "Красный постоянный";
            this.viewKConstMenuItem.Click += new System.EventHandler(this.channelsMenuItem_Click);
            // 
            // viewIKConstMenuItem
            // 
            this.viewIKConstMenuItem.Checked = true;
            this.viewIKConstMenuItem.CheckOnClick = true;
            this.viewIKConstMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.viewIKConstMenuItem.Name = "viewIKConstMenuItem";
            this.viewIKConstMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewIKConstMenuItem.Text = "ИК постоянный";
            this.viewIKConstMenuItem.Click += new System.EventHandler(this.channelsMenuItem_Click);
            // 
            // viewIKVarMenuItem
            // 
            this.viewIKVarMenuItem.Checked = true;
            this.viewIKVarMenuItem.CheckOnClick = true;
            this.viewIKVarMenuItem.CheckState = System.Windows.Forms.CheckState.Checked;
            this.viewIKVarMenuItem.Name = "viewIKVarMenuItem";
            this.viewIKVarMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewIKVarMenuItem.Text = "ИК переменный";
            this.viewIKVarMenuItem.Click += new System.EventHandler(this.channelsMenuItem_Click);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(216, 6);
            // 
            // viewOverlayMenuItem
            // 
            this.viewOverlayMenuItem.CheckOnClick = true;
            this.viewOverlayMenuItem.Name = "viewOverlayMenuItem";
            this.viewOverlayMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewOverlayMenuItem.Text = "Наложение каналов";
            this.viewOverlayMenuItem.Click += new System.EventHandler(this.viewOverlayMenuItem_Click);
            // 
            // viewWindowsConfigMenuItem
            // 
            this.viewWindowsConfigMenuItem.Name = "viewWindowsConfigMenuItem";
            this.viewWindowsConfigMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewWindowsConfigMenuItem.Text = "Конфигурация окон...";
            this.viewWindowsConfigMenuItem.Click += new System.EventHandler(this.viewWindowsConfigMenuItem_Click);
            // 
            // viewPlotColorsMenuItem
            // 
            this.viewPlotColorsMenuItem.Name = "viewPlotColorsMenuItem";
            this.viewPlotColorsMenuItem.Size = new System.Drawing.Size(219, 22);
            this.viewPlotColorsMenuItem.Text = "Цвета графиков...";
            this.viewPlotColorsMenuItem.Click += new System.EventHandler(this.viewPlotColorsMenuItem_Click);
            // 
            // menuInput
            // 
            this.menuInput.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.monitorMenuItem,
            this.recordMenuItem,
            this.stopMenuItem,
            this.toolStripSeparator16,
            this.loadTrendsMenuItem,
            this.clearTrendsMenuItem,
            this.toolStripSeparator17,
            this.syncTimeMenuItem,
            this.soundMenuItem,
            this.restartMenuItem,
            this.powerOffMenuItem,
            this.toolStripSeparator18,
            this.deviceInfoMenuItem});
            this.menuInput.Name = "menuInput";
            this.menuInput.Size = new System.Drawing.Size(45, 20);
            this.menuInput.Text = "Ввод";
            // 
            // monitorMenuItem
            // 
            this.monitorMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("monitorMenuItem.Image")));
            this.monitorMenuItem.Name = "monitorMenuItem";
            this.monitorMenuItem.ShortcutKeyDisplayString = "Space";
            this.monitorMenuItem.Size = new System.Drawing.Size(223, 22);
            this.monitorMenuItem.Text = "Монитор";
            this.monitorMenuItem.MouseHover += new System.EventHandler(this.MenuSelect);
            // 
            // recordMenuItem
            // 
            this.recordMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("recordMenuItem.Image")));
            this.recordMenuItem.Name = "recordMenuItem";
            this.recordMenuItem.ShortcutKeyDisplayString = "Enter";
            this.recordMenuItem.Size = new System.Drawing.Size(223, 22);
            this.recordMenuItem.Text = "Запись";
            this.recordMenuItem.MouseHover += new System.EventHandler(this.MenuSelect);
            // 
            // stopMenuItem
            // 
            this.stopMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("stopMenuItem.Image")));
            this.stopMenuItem.Name = "stopMenuItem";
            this.stopMenuItem.ShortcutKeyDisplayString = "Esc";
            this.stopMenuItem.Size = new System.Drawing.Size(223, 22);
            this.stopMenuItem.Text = "Стоп";
            this.stopMenuItem.MouseHover += new System.EventHandler(this.MenuSelect);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(220, 6);
            // 
            // loadTrendsMenuItem
            // 
            this.loadTrendsMenuItem.Enabled = false;
            this.loadTrendsMenuItem.Image = global::WinOxy.Properties.Resources.trends;
            this.loadTrendsMenuItem.Name = "loadTrendsMenuItem";
            this.loadTrendsMenuItem.Size = new System.Drawing.Size(223, 22);
            this.loadTrendsMenuItem.Text = "Загрузить тренды";
            // 
            // clearTrendsMenuItem
            // 
            this.clearTrendsMenuItem.Enabled = false;
            this.clearTrendsMenuItem.Name = "clearTrendsMenuItem";
            this.clearTrendsMenuItem.Size = new System.Drawing.Size(223, 22);
            this.clearTrendsMenuItem.Text = "Очистить тренды";
            // 
            // toolStripSeparator17
            // 
            this.toolStripSeparator17.Name = "toolStripSeparator17";
            this.toolStripSeparator17.Size = new System.Drawing.Size(220, 6);
            // 
            // syncTimeMenuItem
            // 
            this.syncTimeMenuItem.Enabled = false;
            this.syncTimeMenuItem.Name = "syncTimeMenuItem";
            this.syncTimeMenuItem.Size = new System.Drawing.Size(223, 22);
            this.syncTimeMenuItem.Text = "Синхронизировать время";
            // 
            // soundMenuItem
            // 
            this.soundMenuItem.Name = "soundMenuItem";
            this.soundMenuItem.Size = new System.Drawing.Size(223, 22);
            this.soundMenuItem.Text = "Включить/выключить звук";
            this.soundMenuItem.Click += new System.EventHandler(this.soundMenuItem_Click);
            // 
            // restartMenuItem
            // 
            this.restartMenuItem.Name = "restartMenuItem";
            this.restartMenuItem.Size = new System.Drawing.Size(223, 22);
            this.restartMenuItem.Text = "Рестарт прибора";
            this.restartMenuItem.Click += new System.EventHandler(this.restartMenuItem_Click);
            // 
            // powerOffMenuItem
            // 
            this.powerOffMenuItem.Name = "powerOffMenuItem";
            this.powerOffMenuItem.Size = new System.Drawing.Size(223, 22);
            this.powerOffMenuItem.Text = "Выключить питание";
            this.powerOffMenuItem.Click += new System.EventHandler(this.powerOffMenuItem_Click);
            // 
            // toolStripSeparator18
            // 
            this.toolStripSeparator18.Name = "toolStripSeparator18";
            this.toolStripSeparator18.Size = new System.Drawing.Size(220, 6);
            // 
            // deviceInfoMenuItem
            // 
            this.deviceInfoMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("deviceInfoMenuItem.Image")));
            this.deviceInfoMenuItem.Name = "deviceInfoMenuItem";
            this.deviceInfoMenuItem.Size = new System.Drawing.Size(223, 22);
            this.deviceInfoMenuItem.Text = "Информация о приборе...";
            this.deviceInfoMenuItem.Click += new System.EventHandler(this.deviceInfoMenuItem_Click);
            // 
            // заключениеToolStripMenuItem
            // 
            this.заключениеToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.conclusionNewMenuItem,
            this.conclusionOpenMenuItem,
            this.toolStripSeparator8,
            this.conclusionAddPatientMenuItem,
            this.toolStripSeparator5,
            this.conclusionTemplateMenuItem});
            this.заключениеToolStripMenuItem.Name = "заключениеToolStripMenuItem";
            this.заключениеToolStripMenuItem.Size = new System.Drawing.Size(88, 20);
            this.заключениеToolStripMenuItem.Text = "Заключение";
            // 
            // conclusionNewMenuItem
            // 
            this.conclusionNewMenuItem.Name = "conclusionNewMenuItem";
            this.conclusionNewMenuItem.Size = new System.Drawing.Size(233, 22);
            this.conclusionNewMenuItem.Text = "Новое заключение...";
            this.conclusionNewMenuItem.Click += new System.EventHandler(this.conclusionNewMenuItem_Click);
            // 
            // conclusionOpenMenuItem
            // 
            this.conclusionOpenMenuItem.Name = "conclusionOpenMenuItem";
            this.conclusionOpenMenuItem.Size = new System.Drawing.Size(233, 22);
            this.conclusionOpenMenuItem.Text = "Открыть заключение";
            this.conclusionOpenMenuItem.Click += new System.EventHandler(this.conclusionOpenMenuItem_Click);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(230, 6);
            // 
            // conclusionAddPatientMenuItem
            // 
            this.conclusionAddPatientMenuItem.Name = "conclusionAddPatientMenuItem";
            this.conclusionAddPatientMenuItem.Size = new System.Drawing.Size(233, 22);
            this.conclusionAddPatientMenuItem.Text = "Добавить карточку пациента";
            this.conclusionAddPatientMenuItem.Click += new System.EventHandler(this.conclusionAddPatientMenuItem_Click);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(230, 6);
            // 
            // conclusionTemplateMenuItem
            // 
            this.conclusionTemplateMenuItem.Name = "conclusionTemplateMenuItem";
            this.conclusionTemplateMenuItem.Size = new System.Drawing.Size(233, 22);
            this.conclusionTemplateMenuItem.Text = "Шаблон заключения...";
            this.conclusionTemplateMenuItem.Click += new System.EventHandler(this.conclusionTemplateMenuItem_Click);
            // 
            // menuSetup
            // 
            this.menuSetup.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.optionsMenuItem,
            this.inputDeviceMenuItem});
            this.menuSetup.Name = "menuSetup";
            this.menuSetup.Size = new System.Drawing.Size(78, 20);
            this.menuSetup.Text = "Настройка";
            // 
            // optionsMenuItem
            // 
            this.optionsMenuItem.Name = "optionsMenuItem";
            this.optionsMenuItem.Size = new System.Drawing.Size(246, 22);
            this.optionsMenuItem.Text = "Параметры...";
            this.optionsMenuItem.Click += new System.EventHandler(this.optionsMenuItem_Click);
            // 
            // inputDeviceMenuItem
            // 
            this.inputDeviceMenuItem.Name = "inputDeviceMenuItem";
            this.inputDeviceMenuItem.Size = new System.Drawing.Size(246, 22);
            this.inputDeviceMenuItem.Text = "Конфигурация оборудования...";
            this.inputDeviceMenuItem.Click += new System.EventHandler(this.inputDeviceMenuItem_Click);
            // 
            // menuHelp
            // 
            this.menuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpMenuItem,
            this.toolStripSeparator9,
            this.aboutMenuItem});
            this.menuHelp.Name = "menuHelp";
            this.menuHelp.Size = new System.Drawing.Size(65, 20);
            this.menuHelp.Text = "Справка";
            // 
            // helpMenuItem
            // 
            this.helpMenuItem.Enabled = false;
            this.helpMenuItem.Name = "helpMenuItem";
            this.helpMenuItem.ShortcutKeys = System.Windows.Forms.Keys.F1;
            this.helpMenuItem.Size = new System.Drawing.Size(200, 22);
            this.helpMenuItem.Text = "Справка";
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(197, 6);
            // 
            // aboutMenuItem
            // 
            this.aboutMenuItem.Image = ((System.Drawing.Image)(resources.GetObject("aboutMenuItem.Image")));
            this.aboutMenuItem.Name = "aboutMenuItem";
            this.aboutMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F1)));
            this.aboutMenuItem.Size = new System.Drawing.Size(200, 22);
            this.aboutMenuItem.Text = "О программе...";
            this.aboutMenuItem.Click += new System.EventHandler(this.aboutMenuItem_Click);
            // 
            // toolBarStandard
            // 
            this.toolBarStandard.AllowItemReorder = true;
            this.toolBarStandard.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBarStandard.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.databaseToolButton,
            this.toolStripSeparator1,
            this.newToolButton,
            this.openToolButton,
            this.saveToolButton,
            this.toolStripSeparator10,
            this.copyToolButton,
            this.patientToolButton,
            this.toolStripSeparator12,
            this.helpToolButton});
            this.toolBarStandard.Location = new System.Drawing.Point(3, 24);
            this.toolBarStandard.Name = "toolBarStandard";
            this.toolBarStandard.Size = new System.Drawing.Size(191, 25);
            this.toolBarStandard.TabIndex = 6;
            // 
            // databaseToolButton
            // 
            this.databaseToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.databaseToolButton.Image = ((System.Drawing.Image)(resources.GetObject("databaseToolButton.Image")));
            this.databaseToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.databaseToolButton.Name = "databaseToolButton";
            this.databaseToolButton.Size = new System.Drawing.Size(23, 22);
            this.databaseToolButton.Text = "База пациентов";
            this.databaseToolButton.ToolTipText = "База пациентов";
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // newToolButton
            // 
            this.newToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.newToolButton.Image = ((System.Drawing.Image)(resources.GetObject("newToolButton.Image")));
            this.newToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.newToolButton.Name = "newToolButton";
            this.newToolButton.Size = new System.Drawing.Size(23, 22);
            this.newToolButton.Text = "Новый";
            this.newToolButton.Click += new System.EventHandler(this.newMenuItem_Click);
            // 
            // openToolButton
            // 
            this.openToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.openToolButton.Image = ((System.Drawing.Image)(resources.GetObject("openToolButton.Image")));
            this.openToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.openToolButton.Name = "openToolButton";
            this.openToolButton.Size = new System.Drawing.Size(23, 22);
            this.openToolButton.Text = "Открыть";
            this.openToolButton.Click += new System.EventHandler(this.openMenuItem_Click);
            // 
            // saveToolButton
            // 
            this.saveToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.saveToolButton.Image = ((System.Drawing.Image)(resources.GetObject("saveToolButton.Image")));
            this.saveToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.saveToolButton.Name = "saveToolButton";
            this.saveToolButton.Size = new System.Drawing.Size(23, 22);
            this.saveToolButton.Text = "Сохранить как";
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(6, 25);
            // 
            // copyToolButton
            // 
            this.copyToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.copyToolButton.Image = ((System.Drawing.Image)(resources.GetObject("copyToolButton.Image")));
            this.copyToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.copyToolButton.Name = "copyToolButton";
            this.copyToolButton.Size = new System.Drawing.Size(23, 22);
            this.copyToolButton.Text = "Копировать";
            // 
            // patientToolButton
            // 
            this.patientToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.patientToolButton.Image = ((System.Drawing.Image)(resources.GetObject("patientToolButton.Image")));
            this.patientToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.patientToolButton.Name = "patientToolButton";
            this.patientToolButton.Size = new System.Drawing.Size(23, 22);
            this.patientToolButton.Text = "Данные пациента";
            this.patientToolButton.ToolTipText = "Данные пациента";
            this.patientToolButton.Click += new System.EventHandler(this.editPatientMenuItem_Click);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(6, 25);
            // 
            // helpToolButton
            // 
            this.helpToolButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.helpToolButton.Image = ((System.Drawing.Image)(resources.GetObject("helpToolButton.Image")));
            this.helpToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.helpToolButton.Name = "helpToolButton";
            this.helpToolButton.Size = new System.Drawing.Size(23, 22);
            this.helpToolButton.Text = "О программе";
            this.helpToolButton.Click += new System.EventHandler(this.helpToolButton_Click);
            // 
            // toolBarInput
            // 
            this.toolBarInput.AllowItemReorder = true;
            this.toolBarInput.Dock = System.Windows.Forms.DockStyle.None;
            this.toolBarInput.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.monitorToolButton,
            this.recordToolButton,
            this.stopToolButton});
            this.toolBarInput.Location = new System.Drawing.Point(3, 49);
            this.toolBarInput.Name = "toolBarInput";
            this.toolBarInput.Size = new System.Drawing.Size(210, 25);
            this.toolBarInput.TabIndex = 7;
            // 
            // monitorToolButton
            // 
            this.monitorToolButton.Image = ((System.Drawing.Image)(resources.GetObject("monitorToolButton.Image")));
            this.monitorToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.monitorToolButton.Name = "monitorToolButton";
            this.monitorToolButton.Size = new System.Drawing.Size(78, 22);
            this.monitorToolButton.Text = "Монитор";
            this.monitorToolButton.ToolTipText = "Монитор (Space)";
            // 
            // recordToolButton
            // 
            this.recordToolButton.Image = ((System.Drawing.Image)(resources.GetObject("recordToolButton.Image")));
            this.recordToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.recordToolButton.Name = "recordToolButton";
            this.recordToolButton.Size = new System.Drawing.Size(66, 22);
            this.recordToolButton.Text = "Запись";
            this.recordToolButton.ToolTipText = "Запись (Enter)";
            // 
            // stopToolButton
            // 
            this.stopToolButton.Image = ((System.Drawing.Image)(resources.GetObject("stopToolButton.Image")));
            this.stopToolButton.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.stopToolButton.Name = "stopToolButton";
            this.stopToolButton.Size = new System.Drawing.Size(54, 22);
            this.stopToolButton.Text = "Стоп";
            this.stopToolButton.ToolTipText = "Стоп (Escape)";
            // 
            // toolStripDropDownButton1
            //
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(23, 23);
            // 
            // errorProvider
            // 
            this.errorProvider.ContainerControl = this;
            // 
            // openFileDialog
            // 
            this.openFileDialog.DefaultExt = "oxy";
            this.openFileDialog.FileName = "*.oxy";
            this.openFileDialog.Filter = "Файлы WinOxy|*.oxy";
            // 
            // saveFileDialog
            // 
            this.saveFileDialog.DefaultExt = "oxy";
            this.saveFileDialog.Filter = "Файлы WinOxy|*.oxy";

            // 
            // OxyMainFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(792, 564);
            this.Controls.Add(this.toolStripContainer);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuBar;
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "OxyMainFrm";
            this.Text = "WinOxy";
            this.Load += new System.EventHandler(this.MainFrm_Load);
            this.Shown += new System.EventHandler(this.OxyMainFrm_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.MainFrm_FormClosing);
            this.Resize += new System.EventHandler(this.OxyMainFrm_Resize);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OxyMainFrm_KeyDown);
            this.toolStripContainer.BottomToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.BottomToolStripPanel.PerformLayout();
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.ResumeLayout(false);
            this.toolStripContainer.TopToolStripPanel.PerformLayout();
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.statusBar.ResumeLayout(false);
            this.statusBar.PerformLayout();
            this.menuBar.ResumeLayout(false);
            this.menuBar.PerformLayout();
            this.toolBarStandard.ResumeLayout(false);
            this.toolBarStandard.PerformLayout();
            this.toolBarInput.ResumeLayout(false);
            this.toolBarInput.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        #region declarations
        private System.Windows.Forms.ToolStripContainer toolStripContainer;
        private System.Windows.Forms.MenuStrip menuBar;
        private System.Windows.Forms.ToolStripMenuItem menuFile;
        private System.Windows.Forms.ToolStripMenuItem exitMenuItem;
        private System.Windows.Forms.ToolStripMenuItem menuEdit;
        private System.Windows.Forms.ToolStripMenuItem menuView;
        private System.Windows.Forms.ToolStripMenuItem menuInput;
        private System.Windows.Forms.ToolStripMenuItem menuSetup;
        private System.Windows.Forms.ToolStripMenuItem menuHelp;
        private System.Windows.Forms.StatusStrip statusBar;
        private System.Windows.Forms.ToolStripMenuItem newMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem databaseMenuItem;
        private System.Windows.Forms.ToolStripMenuItem openMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem saveMenuItem;
        private System.Windows.Forms.ToolStripMenuItem exportDataMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator6;
        private System.Windows.Forms.ToolStripMenuItem toolBarsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem toolBarStandardMenuItem;
        private System.Windows.Forms.ToolStripMenuItem copyMenuItem;
        private System.Windows.Forms.ToolStripMenuItem statusBarMenuItem;
        private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator9;
        private System.Windows.Forms.ToolStripMenuItem aboutMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStrip toolBarStandard;
        private System.Windows.Forms.ToolStripButton newToolButton;
        private System.Windows.Forms.ToolStripButton openToolButton;
        private System.Windows.Forms.ToolStripButton saveToolButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator10;
        private System.Windows.Forms.ToolStripButton copyToolButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator12;
        private System.Windows.Forms.ToolStripButton helpToolButton;
        private System.Windows.Forms.ErrorProvider errorProvider;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator13;
        private System.Windows.Forms.ToolStripMenuItem editPatientMenuItem;
        private System.Windows.Forms.ToolStripMenuItem optionsMenuItem;
        private System.Windows.Forms.ToolStrip toolBarInput;
        private System.Windows.Forms.ToolStripButton monitorToolButton;
        private System.Windows.Forms.ToolStripMenuItem toolBarInputMenuItem;
        private System.Windows.Forms.ToolStripMenuItem monitorMenuItem;
        private System.Windows.Forms.ToolStripMenuItem recordMenuItem;
        private System.Windows.Forms.ToolStripMenuItem stopMenuItem;
        private System.Windows.Forms.ToolStripButton stopToolButton;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelTips;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelDevice;

        private System.Windows.Forms.ToolStripSeparator toolStripSeparator16;
        private System.Windows.Forms.ToolStripMenuItem loadTrendsMenuItem;
        private System.Windows.Forms.ToolStripMenuItem syncTimeMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator17;
        private System.Windows.Forms.ToolStripMenuItem soundMenuItem;
        private System.Windows.Forms.ToolStripMenuItem restartMenuItem;
        private System.Windows.Forms.ToolStripMenuItem powerOffMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator18;
        private System.Windows.Forms.ToolStripMenuItem deviceInfoMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator14;
        private System.Windows.Forms.ToolStripMenuItem viewKConstMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewIKConstMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewKVarMenuItem;
        private System.Windows.Forms.ToolStripMenuItem viewIKVarMenuItem;
        private System.Windows.Forms.ToolStripMenuItem inputDeviceMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator7;
        private System.Windows.Forms.ToolStripMenuItem viewWindowsConfigMenuItem;
        private System.Windows.Forms.ToolStripButton recordToolButton;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        private System.Windows.Forms.ToolStripStatusLabel statusLabelTime;
        private System.Windows.Forms.SaveFileDialog saveFileDialog;
        private System.Windows.Forms.ToolStripButton patientToolButton;
        private BeginActionList beginActionList;
        private WinOxy.MessageDlg messageDlg;
        private System.Windows.Forms.ToolStripMenuItem paramPanelMenuItem;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.ToolStripMenuItem viewPlotColorsMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.ToolStripMenuItem closeMenuItem;
        private System.Windows.Forms.ToolStripMenuItem closeAllMenuItem;
        private System.Windows.Forms.ToolStripMenuItem заключениеToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem conclusionOpenMenuItem;
        private System.Windows.Forms.ToolStripMenuItem conclusionTemplateMenuItem;
        private System.Windows.Forms.ToolStripMenuItem conclusionNewMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
        private System.Windows.Forms.ToolStripMenuItem conclusionAddPatientMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator8;
        private System.Windows.Forms.ToolStripMenuItem viewOverlayMenuItem;
        private System.Windows.Forms.ToolStripMenuItem paramPerfusionMenuItem;
        private System.Windows.Forms.ToolStripMenuItem clearTrendsMenuItem;
        private System.Windows.Forms.ToolStripButton databaseToolButton;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        #endregion
    }
}
