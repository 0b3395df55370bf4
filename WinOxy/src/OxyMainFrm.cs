/*
 * Runs the main window of a pulse-oximetry acquisition and review program: each open study is a
 * Document in docList, shown on its own tab through a View (RecordView while acquiring, OpenView
 * when reviewing). Menu and toolbar items go through a CommandManager whose update handlers set
 * Enabled and Checked from Config.Status, the active view and io. Monitor, Record, Pause and Stop
 * drive io, whose posted window messages WndProc parses into sample words, register values, status
 * codes and pockets that feed the views, the parameter panel and modal device dialogs. Stop
 * reopens the recorded file for review; options persist in a per-version registry key.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Drawing;
using System.Threading;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Win32;

using CommandManagement;

namespace WinOxy
{ 
	public partial class OxyMainFrm : Form
	{	    
		#region Declarations
        /// <summary>
        /// Every Document opened or created in this session, in creation order. GetDocument finds
        /// entries by DocID, closeTabAndView removes one, ItemCommandCloseAll clears it, and
        /// FormClosing closes whatever is left.
        /// </summary>
        private ArrayList docList = new ArrayList();
        /// <summary>
        /// Incremented before each new Document, so IDs run 1, 2, 3 and are not reused after a tab
        /// closes; it also advances when OpenInvestigation fails, which leaves a gap in the
        /// numbering.
        /// </summary>
        private Int32 docCounter = 0;
        /// <summary>
        /// The device link, null while no device is open. It is created on demand as IODeviceUSB
        /// when Config.CurrentPort is "USB" and as IODeviceCom otherwise; the one-shot commands
        /// (time sync, trends, device info) stop it and set it back to null only when they were the
        /// ones that opened it.
        /// </summary>
        internal IODevice io = null;
        /// <summary>
        /// Built at the end of the constructor, so it exists before MainFrm_Load sets its Owner and
        /// before any command runs.
        /// </summary>
        internal ParamPanel paramPanel = null;
        /// <summary>
        /// Start-up mode read by selectMode, whose summary lists the values. MainFrm_Load also
        /// checks it for 4 when deciding the panel, and the atom message handler rewrites it before
        /// calling selectMode again.
        /// </summary>
        private int runStatus = -10;
        /// <summary>
        /// Study path that selectMode opens for modes 2 and 4; the atom message handler replaces it
        /// with the lower-cased text it received.
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// The device-info, find and trend-loading dialogs live as long as the form, because
        /// WndProc and decodePocket push device replies into them while they are shown modally.
        /// </summary>
        private DeviceInfoDlg deviceInfoDlg = new DeviceInfoDlg();
        private FindDlg findDlg = new FindDlg();
        private LoadTrendsDlg loadTrendsDlg = new LoadTrendsDlg();
        /// <summary>
        /// Owns every named Command; built once in InitializeCommandManager.
        /// </summary>
        private CommandManager cmdMgr;
        /// <summary>
        /// Steps counted since the last trend tick. When it reaches the document's SamplingRate,
        /// WndProc pushes lastPulse, lastSatur and lastPI to the plots and panel and sets it back
        /// to zero.
        /// </summary>
        private Int32 counterForTrends = 0;
        /// <summary>
        /// Number of times Record has started since the last Stop. Any value above zero means at
        /// least one fragment exists: it gates trend storage, fragmentEnd, the Stop confirmation
        /// and the panel choice after Stop.
        /// </summary>
        private Int32 counterFragment = 0;
        /// <summary>
        /// Steps received since the document's first Record, counted in Monitor and Record alike;
        /// ItemCommandRecord copies it into fragmentStart.
        /// </summary>
        private Int32 counterOxyData = 0;
        /// <summary>
        /// Steps received only while a fragment is being recorded; ItemCommandRecord copies it into
        /// fragmentOffset. Unlike the other counters it is cleared only when monitoring starts, not
        /// by Stop.
        /// </summary>
        private Int32 counterOffset = 0;
        /// <summary>
        /// Passed by reference to RecordView.Draw. decodeDeviceRegistry adds 1 for each pulse
        /// register word, 2 for saturation and 4 for perfusion index; a Monitor start and Stop
        /// reset it to zero.
        /// </summary>
        private Int16 serviceChannel = 0;

        /// <summary>
        /// fragmentStart, fragmentOffset and fragmentSize describe the fragment being recorded: the
        /// first two are captured in ItemCommandRecord, the size grows in WndProc, and fragmentEnd
        /// hands all three to AddFragment.
        /// </summary>
        private Int32 fragmentStart = 0;
        private Int32 fragmentOffset = 0;
        private Int32 fragmentSize = 0;

        /// <summary>
        /// Latest pulse, saturation and perfusion-index values taken from register words. They are
        /// sampled once per trend tick, and the no-sensor and no-patient messages set lastPI to
        /// zero.
        /// </summary>
        private Int16 lastPulse = 0;
        private Int16 lastSatur = 0;
        private Int16 lastPI = 0;

        /// <summary>
        /// Pocket reassembly state: PocketBytes holds the payload, PocketLength its expected size
        /// without the two CRC bytes, PocketCounter the bytes filled so far. PocketFlag is 0 for
        /// sample words, 1 when the next two bytes are a length and 2 while payload bytes are
        /// collected; WndProc clears PocketFlag at the start of every received batch while the
        /// other three carry over.
        /// </summary>
        private byte[] PocketBytes = null;
        private Int32 PocketLength = 0;
        private Int32 PocketCounter = 0;
        private Int32 PocketFlag = 0;

        /// <summary>
        /// The one view bound to the device, set when monitoring starts and cleared by Stop, Close
        /// All or a failed start. Several update handlers compare the active view with it to keep
        /// Save, Export and Copy off during acquisition.
        /// </summary>
        private RecordView recordView = null;
        /// <summary>
        /// Set on the first timeout message so later timeouts neither repeat the status text nor
        /// reopen messageDlg; the next data batch clears it and decodes status word 0xCF00, which
        /// decodeDeviceStatus shows as the OK state. SetMessageDlgFlag lets other classes change
        /// it.
        /// </summary>
        private bool bShowTimeoutDlg = false;
        /// <summary>
        /// Cached result of firstUpdateDatabaseItem; UpdateDatabaseItem copies it into the database
        /// command's Enabled state.
        /// </summary>
        internal bool IsDatabaseItemEnabled = false;
		#endregion

        #region Initialize
        /// <summary>
        /// Runs the main constructor with mode -10 and no file, so selectMode does nothing at
        /// start-up.
        /// </summary>
        public OxyMainFrm() : this(-10, "")
        {
        }

        /// <summary>
        /// The order matters: designer controls must exist before InitializeCommandManager binds
        /// them to commands, and options are loaded before firstUpdateDatabaseItem runs and
        /// ParamPanel is created.
        /// </summary>
        public OxyMainFrm(int runStatus, string fileName)
        {
            this.runStatus = runStatus;
            this.fileName = fileName;

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Mono gives this panel the height of one row of its strips whenever the window is
            // resized; its own layout of the rows sets its height.
            toolStripContainer.TopToolStripPanel.AutoSize = false;
            InitializeCommandManager();
            this.Name = "OxyMainFrm";

            // Any exception from LoadSettings or loadOptions is shown and swallowed, so a failure
            // in LoadSettings skips loadOptions and Config keeps whatever values it already held.
            try
            {
                // Restores the tool strip positions that FormClosing stores with
                // ToolStripManager.SaveSettings.
                ToolStripManager.LoadSettings(this);
                loadOptions();
            }
            catch (Exception e)
            {
                MessageBox.Show(this + " Exception: " + e.Message);
            }

            // Looks for the database program once, here; the menu item's state comes from this
            // result for the rest of the session.
            firstUpdateDatabaseItem();

            paramPanel = new ParamPanel(this);
        }

        /// <summary>
        /// Every Command pairs a name with an execute handler and an update handler, and
        /// CommandInstances lists the menu items and buttons it drives, so a toolbar button and its
        /// menu twin share one handler and one Enabled state. Commands registered with a null
        /// execute handler only refresh Checked or Enabled; their items keep the Click handlers
        /// wired in the designer. The lookups by name further down must match the names registered
        /// here.
        /// </summary>
        private void InitializeCommandManager()
        {
            this.cmdMgr = new CommandManager();

            this.cmdMgr.Commands.Add(new Command("Database", new Command.ExecuteHandler(ItemCommandDatabase), new Command.UpdateHandler(UpdateDatabaseItem)));
            this.cmdMgr.Commands.Add(new Command("Save", new Command.ExecuteHandler(ItemCommandSave), new Command.UpdateHandler(UpdateSaveItem)));
            this.cmdMgr.Commands.Add(new Command("Export", new Command.ExecuteHandler(ItemCommandExport), new Command.UpdateHandler(UpdateExportItem)));
            this.cmdMgr.Commands.Add(new Command("Close", new Command.ExecuteHandler(ItemCommandClose), new Command.UpdateHandler(UpdateCloseItem)));
            this.cmdMgr.Commands.Add(new Command("CloseAll", new Command.ExecuteHandler(ItemCommandCloseAll), new Command.UpdateHandler(UpdateCloseAllItem)));

            this.cmdMgr.Commands.Add(new Command("Monitor", new Command.ExecuteHandler(ItemCommandMonitor), new Command.UpdateHandler(UpdateMonitorItem)));
            this.cmdMgr.Commands.Add(new Command("Record", new Command.ExecuteHandler(ItemCommandRecord), new Command.UpdateHandler(UpdateRecordItem)));
            this.cmdMgr.Commands.Add(new Command("Stop", new Command.ExecuteHandler(ItemCommandStop), new Command.UpdateHandler(UpdateStopItem)));

            this.cmdMgr.Commands.Add(new Command("SyncTime", new Command.ExecuteHandler(ItemCommandSyncTime), new Command.UpdateHandler(UpdateSyncTimeItem)));
            // Loading and clearing trends share UpdateTrendsItem, so both are available only while
            // nothing is being acquired.
            this.cmdMgr.Commands.Add(new Command("LoadTrends", new Command.ExecuteHandler(ItemCommandLoadTrends), new Command.UpdateHandler(UpdateTrendsItem)));
            this.cmdMgr.Commands.Add(new Command("ClearTrends", new Command.ExecuteHandler(ItemCommandClearTrends), new Command.UpdateHandler(UpdateTrendsItem)));
            
            // toolbar & menu commands
            this.cmdMgr.Commands.Add(new Command("Copy", new Command.ExecuteHandler(ItemCommandCopy), new Command.UpdateHandler(UpdateCopyItem)));
           
            // Update-only commands: clicks on their items go to designer handlers such as
            // statusBarMenuItem_Click, and the update handler reads the real visibility back into
            // Checked.
            this.cmdMgr.Commands.Add(new Command("statusBar", null, new Command.UpdateHandler(UpdateStatusBar)));
            this.cmdMgr.Commands.Add(new Command("paramPanel", null, new Command.UpdateHandler(UpdateParamPanel)));
            this.cmdMgr.Commands.Add(new Command("perfusionPanel", null, new Command.UpdateHandler(UpdatePerfusionPanel)));
            this.cmdMgr.Commands.Add(new Command("toolBarStandard", null, new Command.UpdateHandler(UpdateToolBarStandard)));
            this.cmdMgr.Commands.Add(new Command("toolBarInput", null, new Command.UpdateHandler(UpdateToolBarInput)));
            this.cmdMgr.Commands.Add(new Command("InputItems", null, new Command.UpdateHandler(UpdateInputItems)));
            this.cmdMgr.Commands.Add(new Command("ViewItems", null, new Command.UpdateHandler(UpdateViewItems)));
            

            // A params list ties several items to one command, here the Save toolbar button and
            // the Save As menu item.
            this.cmdMgr.Commands["Save"].CommandInstances.Add(this.saveToolButton, this.saveMenuItem);
            this.cmdMgr.Commands["Export"].CommandInstances.Add(this.exportDataMenuItem);

            this.cmdMgr.Commands["Database"].CommandInstances.Add(this.databaseToolButton, this.databaseMenuItem);
            this.cmdMgr.Commands["Close"].CommandInstances.Add(this.closeMenuItem);
            this.cmdMgr.Commands["CloseAll"].CommandInstances.Add(this.closeAllMenuItem);

            this.cmdMgr.Commands["Monitor"].CommandInstances.Add(this.monitorToolButton, this.monitorMenuItem);
            this.cmdMgr.Commands["Record"].CommandInstances.Add(this.recordToolButton, this.recordMenuItem);
            this.cmdMgr.Commands["Stop"].CommandInstances.Add(this.stopToolButton, this.stopMenuItem);

            this.cmdMgr.Commands["SyncTime"].CommandInstances.Add(this.syncTimeMenuItem);
            this.cmdMgr.Commands["LoadTrends"].CommandInstances.Add(this.loadTrendsMenuItem);
            this.cmdMgr.Commands["ClearTrends"].CommandInstances.Add(this.clearTrendsMenuItem);

          
            this.cmdMgr.Commands["Copy"].CommandInstances.Add(this.copyMenuItem, this.copyToolButton); 

            this.cmdMgr.Commands["statusBar"].CommandInstances.Add(this.statusBarMenuItem);
            this.cmdMgr.Commands["paramPanel"].CommandInstances.Add(this.paramPanelMenuItem);
            this.cmdMgr.Commands["perfusionPanel"].CommandInstances.Add(this.paramPerfusionMenuItem);
            this.cmdMgr.Commands["toolBarStandard"].CommandInstances.Add(this.toolBarStandardMenuItem);
            this.cmdMgr.Commands["toolBarInput"].CommandInstances.Add(this.toolBarInputMenuItem);

            // The sound, restart and power-off click handlers call io directly; this command keeps
            // them disabled until both io and recordView exist.
            this.cmdMgr.Commands["InputItems"].CommandInstances.Add(this.soundMenuItem, this.restartMenuItem, this.powerOffMenuItem);
            // These items all need a current document; UpdateViewItems enables them together
            // whenever a tab holds a View.
            this.cmdMgr.Commands["ViewItems"].CommandInstances.Add(
                this.patientToolButton,  
                this.editPatientMenuItem,
                this.conclusionNewMenuItem,
                this.conclusionOpenMenuItem,
                this.conclusionAddPatientMenuItem,
                this.viewKVarMenuItem,
                this.viewKConstMenuItem,
                this.viewIKConstMenuItem,
                this.viewIKVarMenuItem,
                this.viewOverlayMenuItem,
                this.viewWindowsConfigMenuItem,
                this.viewPlotColorsMenuItem);
        }
		#endregion

        #region commands
        /// <summary>
        /// Restores the geometry saved in FormClosing, picks the tool strip rendering, decides the
        /// parameter panel and start screen, and only then runs selectMode, so a study opened at
        /// start-up lands in a fully set-up window.
        /// </summary>
        private void MainFrm_Load(object sender, System.EventArgs e)
        {
            this.Size = Properties.Settings.Default.MainFrmSize;
            this.Location = Properties.Settings.Default.MainFrmLocation;
            this.WindowState = Properties.Settings.Default.MainFrmWindowState;
			// Both branches turn visual styles on; only the render mode differs, professional when
			// Config.XPStyle is set and system otherwise. optionsMenuItem_Click repeats the same
			// choice after the options dialog.
			if( Config.XPStyle )
			{
				System.Windows.Forms.ToolStripManager.VisualStylesEnabled = true;
                System.Windows.Forms.ToolStripManager.RenderMode = System.Windows.Forms.ToolStripManagerRenderMode.Professional;
			}
			else
			{
				System.Windows.Forms.ToolStripManager.VisualStylesEnabled = true;
				System.Windows.Forms.ToolStripManager.RenderMode = System.Windows.Forms.ToolStripManagerRenderMode.System;
			}

			showStatusText("Не найден", SystemIcons.Question);

            paramPanel.Owner = this;
            bool bRunPanel = false;
            // ParamPanelShow 0 always starts with the panel shown; 2 shows it only when the
            // program was started with mode 4.
            if (Config.ParamPanelShow == 0 || (Config.ParamPanelShow == 2 && runStatus == 4)) 
            {
                bRunPanel = true;
            }
            // With ParamPanelShow 1 or 2 and no acquisition running, checkParamPanelVisible makes
            // the panel's visibility equal bRunPanel.
            checkParamPanelVisible(false, bRunPanel);

            if (Config.MasterWindows)
            {
                beginActionList.Show();
            }
            else
            {
                beginActionList.Hide();
            }

            // tabControlCheck shows either the tabs or the start list; with no tabs yet it also
            // puts Config.Status into Suppression.
            tabControlCheck();
            showTimeInfo();
            selectMode();
		}

        private void OxyMainFrm_Shown(object sender, EventArgs e)
        {
            // Runs after the window is visible, so a configuration dialog opened by checkDevice
            // appears over the main window.
            checkDevice();
        }

        /// <summary>
        /// Check for input device in system.
        /// If tool can't find device, run configurator.
        /// </summary>
        private void checkDevice()
        {
            // A "USB" setting skips the serial port check entirely.
            if (Config.CurrentPort == "USB")
            {
                return;
            }

            // A saved serial port that is still present ends the check. Otherwise, for example a
            // saved "COM3" when only COM1 and COM4 exist, or an empty setting, the port is cleared
            // and the configuration dialog opens modally.
            string[] PortList = SerialPort.GetPortNames();
            foreach (string currentPort in PortList)
            {
                if (Config.CurrentPort == currentPort)
                {
                    return;
                }
            }

            // device is not found
            Config.CurrentPort = "";
            InputDeviceSettings devDlg = new InputDeviceSettings();
            devDlg.mainFrm = this;
            devDlg.ShowDialog();
        }

		/// <summary>
		/// Asks before closing when studies are open, stops a running acquisition, closes every
		/// document, then saves options, window geometry and tool strip layout. Exceptions while
		/// saving are shown and do not stop the close.
		/// </summary>
		private void MainFrm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
		{
            // Lets pending window messages, such as queued device data, run before the closing
            // checks.
            Application.DoEvents();
            // The exit dialog appears only when documents are open, and Cancel keeps the form
            // open. Its isCheckSaveAll choice is passed to every CloseDocument call below.
            if (docList.Count > 0)
			{
                ExitDlg dlg = new ExitDlg();
                if( recordView == null )
                    dlg.SetText("Закончить работу с программой?");
                else
                    dlg.SetText("Внимание! Идёт съём данных с прибора.\nОстановить запись и закончить работу с программой?");
				DialogResult dr = dlg.ShowDialog();
				if( dr == DialogResult.Cancel)
				{
					e.Cancel = true;
					return;
				}		
                this.Cursor = Cursors.WaitCursor;
                // A running acquisition is stopped, and a fragment being recorded is stored.
                if (recordView != null)
                {
                    // The fragment is stored while Status still reads Record, which this test
                    // depends on; the status change and io.Stop come after it.
                    if (Config.Status == Config.RecordStatus.Record && counterFragment > 0)
                    {
                        fragmentEnd();
                    }
                    Config.Status = Config.RecordStatus.Stop;
                    if(io != null)
                        io.Stop();
                    io = null;
                    paramPanel.Stop();
                }
                this.Cursor = Cursors.Default;
				// Closes every document, including the one bound to the device, with the save
				// choice made in the exit dialog.
				foreach (Document doc in docList)
				{
					doc.CloseDocument(dlg.isCheckSaveAll);
				}				
			}
            // Runs whether or not documents were open: options go to the registry, then window
            // state and geometry to the application settings.
            try
            {
                this.Cursor = Cursors.WaitCursor;
                saveOptions();
                Properties.Settings.Default.Save();
                Properties.Settings.Default.MainFrmWindowState = this.WindowState;
 
                // A maximized or minimized window stores RestoreBounds, so the next start gets the
                // normal-state size and position while WindowState restores the maximized or
                // minimized state.
                if (this.WindowState == FormWindowState.Normal)
                {
                    Properties.Settings.Default.MainFrmSize = this.Size;
                    Properties.Settings.Default.MainFrmLocation = this.Location;
                }
                else
                { 
                    Properties.Settings.Default.MainFrmSize = this.RestoreBounds.Size;
                    Properties.Settings.Default.MainFrmLocation = this.RestoreBounds.Location;
                }
                // This second Save writes the geometry set just above; the first Save ran before
                // those values changed.
                Properties.Settings.Default.Save();
                ToolStripManager.SaveSettings(this);
                this.Cursor = Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this + " Exception: " + ex.Message);
            }
        }
        
        /// <summary>
        /// Posting WM_CLOSE lets the menu click return first; the close then runs through
        /// MainFrm_FormClosing like any other close request.
        /// </summary>
        private void menuFileExit_Click(object sender, EventArgs e)
        {
            Win32.PostMessage(this.Handle, Win32.WM_CLOSE, 0, 0);
        }

		/// <summary>
		/// Walks the control tree depth first and sets RenderMode on every control that has a
		/// property of that name, found through TypeDescriptor so no cast to a tool strip type is
		/// needed.
		/// </summary>
		private void SetRenderer(Control ctl, ToolStripRenderMode renderMode)
		{
			foreach (Control c in ctl.Controls)
			{
				PropertyDescriptor pd = TypeDescriptor.GetProperties(c)["RenderMode"];
				if (null != pd)
					pd.SetValue(c, renderMode);
				if (ctl.Controls.Count > 0)
				{
					SetRenderer(c,renderMode);
				}
			}
		}

		
		/// <summary>
		/// Start selected working mode.
		/// runStatus = 1 - reading patient data file (PatData.dat) and create new document.
		/// runStatus = 2 - open investigation.
		/// runStatus = 3 - create new document from patient dialog.
		/// runStatus = 4 - open investigation from database (-mdbs).
		/// runStatus = -10 - default (no run)
		/// </summary>
		private void selectMode()
		{
			// Modes 2 and 4 both open fileName; they differ only in MainFrm_Load, where mode 4 can
			// show the parameter panel. Modes 0, -10 and any value not listed do nothing.
			switch(this.runStatus)
			{
				case -10:
					break;
				case 0:
					break;
				case 1:
					createDocFromPatDataFile();
					break;
				case 2:
					OpenInvestigation(fileName);
					break;
				case 3:
					createDocFromPatienDlg();
					break;
				case 4:
					OpenInvestigation(fileName);
					break;
			}
		}

        /// <summary>
        /// Reads PatData.dat from the program folder as windows-1251 text with one field per line
        /// in a fixed order: the study path first, then the patient and study fields. The path is
        /// returned for NewInvestigation, and "" when the file is missing, which makes the caller
        /// create nothing.
        /// </summary>
        private string loadPatData(ref OxyInvInfo inv)
        {
            string patDataPath = Application.StartupPath + "\\PatData.dat";
            if (File.Exists(patDataPath) )
            {
                StreamReader sr = new StreamReader(patDataPath, Encoding.GetEncoding("windows-1251"));
                string invPath = sr.ReadLine();
                string readLine = "";
                // name 
                readLine = sr.ReadLine( );
                // String.CopyTo writes into the existing char array of inv, so each line must fit
                // the array it targets and every expected line must be present; a shorter file or
                // a longer line throws from these calls.
                readLine.CopyTo(0, inv.PatName, 0, readLine.Length);

                // birthday
                readLine = sr.ReadLine( );
                // An empty birthday line leaves PatBorn at the value OxyInvInfo gave it; a
                // non-empty one is parsed with the current culture.
                if (!readLine.Equals(""))
                {
                    // ToBinary followed by FromBinary yields the same DateTime, Kind included.
                    long binDate = Convert.ToDateTime(readLine).ToBinary();
                    inv.PatBorn = DateTime.FromBinary(binDate);		
                }
                // gender
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatGender, 0, readLine.Length);
					
                // policy serial
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatSertif, 0, readLine.Length);
					
                // adress
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatAddress, 0, readLine.Length);
					
                // phone
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatPhone, 0, readLine.Length);
					
                // work place
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatJob, 0, readLine.Length);

                // passport
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatPassport, 0, readLine.Length);

                // assignment
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.InvAssignment, 0, readLine.Length);

                // desease doc
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.DiseaseDoc, 0, readLine.Length);

                // profession
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatProfession, 0, readLine.Length);

                // home region
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.PatArea, 0, readLine.Length);

                // investigation name
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.InvName, 0, readLine.Length);

                // skip invDateTime 
                readLine = sr.ReadLine( );
                // skip invDateTime 
                readLine = sr.ReadLine( );

                // age
                readLine = sr.ReadLine( );
                // The two lines before this read are taken and discarded, so the age comes from
                // the seventeenth line of the file and the doctor from the twentieth, the last
                // line read.
                readLine.CopyTo(0, inv.InvPatAge, 0, readLine.Length);

                // desease diagnoz
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.Disease, 0, readLine.Length);

                // comments
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.Comments, 0, readLine.Length);

                // doctor
                readLine = sr.ReadLine( );
                readLine.CopyTo(0, inv.Doctor, 0, readLine.Length);
                sr.Close();
                return invPath;
            }
            return "";
        }

		/// <summary>
		/// Creates a study from PatData.dat and shows its action list; a missing file does nothing.
		/// </summary>
		internal void createDocFromPatDataFile()
		{
            OxyInvInfo inv = new OxyInvInfo("");
            string invPath = loadPatData(ref inv);
            if (!invPath.Equals(""))
            {
                NewInvestigation(inv, invPath, true);
            }         
		}	

		/// <summary>
		/// The new study shows its action list only when Config.MasterWindows is set.
		/// </summary>
		internal void createDocFromPatienDlg()
		{
            PatientEditDlg patDlg = new PatientEditDlg();
            if (patDlg.ShowDialog() == DialogResult.OK)
			{
                NewInvestigation(patDlg.Investigation, "", Config.MasterWindows);
			}
		}

        /// <summary>
        /// Builds a study in record mode: a Document set up with CreateDocument(inv, false), a
        /// RecordView on a new selected tab, and its OxyPlot plus saturation and pulse TrendPlots.
        /// The view is not yet bound to the device; ItemCommandMonitor takes it from the active
        /// tab. Returns the new Document.
        /// </summary>
        internal Document NewInvestigation(OxyInvInfo inv, string invPath, bool isShowActionList)
        {
            docCounter++;
            // Without a path a unique one is made in Program.OxyFilesPath. Path.GetTempFileName
            // creates an empty temp file and returns a name such as tmpA1B2.tmp; the extension and
            // the "tmp" prefix are removed, giving a path ending in invA1B2.oxy. The name is
            // appended to FullName with no separator added, so the folder path is expected to end
            // with one.
            if (invPath == "") // No oxy path
            {
                DirectoryInfo di = new DirectoryInfo(Program.OxyFilesPath);
                if (!di.Exists)
                {
                    di.Create();
                }
                string path = Path.GetFileNameWithoutExtension(Path.GetTempFileName());
                int indTmp = path.IndexOf("tmp");
                path = path.Remove(indTmp, 3);
                invPath = String.Format(di.FullName + "inv" + path + ".oxy");
            }
            Document doc = new Document(docCounter, invPath);
            doc.CreateDocument(inv, false);
	
            docList.Add(doc);
            // Here the button panel is hidden only for PerfusionPanelShow 2; NewOpenInvestigation
            // shows it for 0 or 1 and OpenInvestigation only for 1.
            bool buttonsPanelVisible = true;
            if (Config.PerfusionPanelShow == 2)
            {
                buttonsPanelVisible = false;
            }
            // Create Tab with Record view
            TabPage tp = new TabPage();
            // This local RecordView hides the recordView field, which stays unchanged.
            RecordView recordView = new RecordView(doc, false, buttonsPanelVisible);
            recordView.Dock = DockStyle.Fill;

            tp.Controls.Add(recordView);

            // plotOxy is only attached to the view here; SplitConfiguration decides which split
            // panel holds it, together with splitContainerVert, which carries the two trend plots.
            OxyPlot plotOxy = new OxyPlot(doc, false);
            plotOxy.Dock = DockStyle.Fill;
            recordView.plotOxy = plotOxy;

            TrendPlot plotSatur = new TrendPlot(doc, false, Config.TrendType.Satur);
            plotSatur.Dock = DockStyle.Fill;
            recordView.splitContainerVert.Panel1.Controls.Add(plotSatur);
            recordView.plotSatur = plotSatur;

            TrendPlot plotPulse = new TrendPlot(doc, false, Config.TrendType.Pulse);
            plotPulse.Dock = DockStyle.Fill;
            recordView.splitContainerVert.Panel2.Controls.Add(plotPulse);
            recordView.plotPulse = plotPulse;

            tp.Text = doc.GetPatientName() + " [" + Properties.Resources.stringNew + "]";
			tabControl.TabPages.Add(tp);
			tabControl.SelectedTab = tp;

            // Leaves Suppression, the no-tab state, for Stop only when no device view exists; a
            // running acquisition keeps its state.
            if (this.recordView == null)
            {
                Config.Status = Config.RecordStatus.Stop;
            }
			// Runs after the tab is added and selected, so the view already has its docked size
			// when the splitter distances are computed from it.
			SplitConfiguration(recordView, doc.Montage.ViewMode, buttonsPanelVisible);
            tabSelected();
			tabControlCheck();
			paramPanel.Clear(true);
            paramPanel.SetTexts(Properties.Resources.stringDocCreated, true, Color.Blue, false, Properties.Resources.stringStop);
			showTimeInfo();

            // ShowActionList is called on the local view, the one just created.
            if( isShowActionList )
                recordView.ShowActionList(true);
            
            return doc;
        }

	    private void newMenuItem_Click(object sender, System.EventArgs e)
		{
			createDocFromPatienDlg();
		}

        /// <summary>
        /// Same construction as NewInvestigation but in review form: CreateDocument(inv, true), the
        /// view mode set before layout, and an OpenView. ItemCommandLoadTrends uses it to show
        /// trends read from the device. The tab gets the review suffix and the parameter panel is
        /// not touched.
        /// </summary>
        internal Document NewOpenInvestigation(OxyInvInfo inv, string invPath, int viewMode)
        {
            docCounter++;
            if (invPath == "") // No oxy path
            {
                DirectoryInfo di = new DirectoryInfo(Program.OxyFilesPath);
                if (!di.Exists)
                {
                    di.Create();
                }
                string path = Path.GetFileNameWithoutExtension(Path.GetTempFileName());
                int indTmp = path.IndexOf("tmp");
                path = path.Remove(indTmp, 3);
                invPath = String.Format(di.FullName + "inv" + path + ".oxy");
            }
            Document doc = new Document(docCounter, invPath);
            doc.CreateDocument(inv, true);
			
            docList.Add(doc);
            // ViewMode is set before SplitConfiguration reads it below.
            doc.Montage.ViewMode = viewMode;
            bool buttonsPanelVisible = false;
            if (Config.PerfusionPanelShow == 0 || Config.PerfusionPanelShow == 1)
            {
                buttonsPanelVisible = true;
            }
            // Create Tab with View
            TabPage tp = new TabPage();
            OpenView openView = new OpenView(doc, true, buttonsPanelVisible);
            openView.Dock = DockStyle.Fill;
            tp.Controls.Add(openView);

            OxyPlot plotOxy = new OxyPlot(doc, true);
            plotOxy.Dock = DockStyle.Fill;
            openView.plotOxy  = plotOxy;

            TrendPlot plotSatur = new TrendPlot(doc, true, Config.TrendType.Satur);
            plotSatur.Dock = DockStyle.Fill;
            openView.splitContainerVert.Panel1.Controls.Add(plotSatur);
            openView.plotSatur = plotSatur;

            TrendPlot plotPulse = new TrendPlot(doc, true, Config.TrendType.Pulse);
            plotPulse.Dock = DockStyle.Fill;
            openView.splitContainerVert.Panel2.Controls.Add(plotPulse);
            openView.plotPulse = plotPulse;

            tp.Text = doc.GetPatientName() + " [" + Properties.Resources.stringReview + "]";
			tabControl.TabPages.Add(tp);
			tabControl.SelectedTab = tp;
			SplitConfiguration(openView, doc.Montage.ViewMode, buttonsPanelVisible);
            tabSelected();
			tabControlCheck();
            return doc;
        }

        /// <summary>
        /// Opens an existing .oxy file on a new review tab. Returns false for an empty path or when
        /// OpenDocument fails, in which case nothing is added to docList or the tabs, though
        /// docCounter has already advanced. ItemCommandStop relies on the return value to fall back
        /// to the start screen.
        /// </summary>
        internal bool OpenInvestigation(string invPath)
        {
            if (invPath == "") // No oxy path
            {
                return false;
            }
            docCounter++;
            Document doc = new Document(docCounter, invPath);

            bool b = doc.OpenDocument();
            if (!b)
            {
                return false;
            }
            docList.Add(doc);
            bool buttonsPanelVisible = false;
            if (Config.PerfusionPanelShow == 1)
            {
                buttonsPanelVisible = true;
            }
            // Create Tab with View
            TabPage tp = new TabPage();
            OpenView openView = new OpenView(doc, true, buttonsPanelVisible);
            openView.Dock = DockStyle.Fill;
            tp.Controls.Add(openView);

            OxyPlot plotOxy = new OxyPlot(doc, true);
            plotOxy.Dock = DockStyle.Fill;
            openView.plotOxy = plotOxy;

            TrendPlot plotSatur = new TrendPlot(doc, true, Config.TrendType.Satur);
            plotSatur.Dock = DockStyle.Fill;
            openView.splitContainerVert.Panel1.Controls.Add(plotSatur);
            openView.plotSatur = plotSatur;

            TrendPlot plotPulse = new TrendPlot(doc, true, Config.TrendType.Pulse);
            plotPulse.Dock = DockStyle.Fill;
            openView.splitContainerVert.Panel2.Controls.Add(plotPulse);
            openView.plotPulse = plotPulse;

            tp.Text = doc.GetPatientName() + " [" + Properties.Resources.stringReview + "]";
            tabControl.TabPages.Add(tp);
            tabControl.SelectedTab = tp;
			SplitConfiguration(openView, doc.Montage.ViewMode, buttonsPanelVisible);
            tabSelected();
            tabControlCheck();
            return true;
        }

        /// <summary>
        /// The dialog starts in Program.OxyFilesPath; with ParamPanelShow 2 the panel is shown
        /// after OK even if the file could not be opened.
        /// </summary>
        internal void openMenuItem_Click(object sender, EventArgs e)
        {
            openFileDialog.InitialDirectory = Program.OxyFilesPath;
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                OpenInvestigation(openFileDialog.FileName);
                if (Config.ParamPanelShow == 2)
                {
                    paramPanel.Show();
                }
            }
        }

        /// <summary>
        /// Handler of the change of active tab
        /// </summary>
        private void tabSelected()
        {
            // Runs after every tab change and after creating, opening or editing a study. While
            // acquisition is idle (Stop or Suppression) it refills the parameter panel from the
            // selected document and puts its path in the window title; during Monitor, Record or
            // Pause the panel keeps its live values.
            View view = GetActiveView();
            
            if (view != null)
            {  
                view.SetFocus();
            }

            if (Config.Status == Config.RecordStatus.Stop || Config.Status == Config.RecordStatus.Suppression)
            {
                paramPanel.Clear(true);
                Document doc = GetCurrentDocument();
                if (doc == null)
                {
                    return;
                }
                paramPanel.AnalizAll(doc);
                string docName = doc.GetPatientName();
                DateTime docTime = new DateTime();
                // Record length is trend count times trend interval in seconds, shown as a time of
                // day: 120 trends at an interval of 1 give 00:02:00; a day or more wraps around
                // because only the time part is shown.
                docTime = docTime.AddSeconds(doc.Trends.Count * doc.Header.TrendsInterval);
                string docText = "Начало записи: " + doc.Investigation.InvDateTime.ToString() +
                    "\nРазмер записи: " + docTime.ToLongTimeString();
                paramPanel.SetTexts(docName, false, Color.Green, true, docText);
                // Set Text in MainFrm
                string text = Properties.Resources.stringWinOxy;
                text += @" - [";
                text += doc.DocPath;
                text += "]";
                this.Text = text;
            }
            showTimeInfo();
        }

        /// <summary>
        /// Removes the view's document from docList and closes it with CloseDocument(true), then
        /// removes the tab whose first control is that view. Pages built by this class always hold
        /// their view as the first control.
        /// </summary>
        private void closeTabAndView(View view)
        {
            Document closeDocument = view.document;
            if (closeDocument != null)
            {
                docList.Remove(closeDocument);
                closeDocument.CloseDocument(true);
            }
            if (tabControl.TabPages.Count > 0)
            {
                foreach (TabPage tp in tabControl.TabPages)
                {
                    View curView = tp.Controls[0] as View;
                    if (curView != null && curView == view)
                    {
                        // The focus leaves the page first: Mono moves it to the tab control
                        // before the selected index follows the removal.
                        ActiveControl = tabControl;
                        tabControl.TabPages.Remove(tp);
                    }
                }
            }
        }

        /// <summary>
        /// The active view is the first control on the selected page; null when no tab is selected,
        /// the page is empty or its first control is not a View.
        /// </summary>
        internal View GetActiveView()
        {
            TabPage tp = tabControl.SelectedTab;
            if (tp == null)
            {
                return null;
            }
            if (tp.Controls.Count > 0)
            {
                View activeView = tp.Controls[0] as View;
                return activeView;
            }
            return null;
        }

        /// <summary>
        /// Linear search of docList; null for an empty list, a negative ID or an ID that is no
        /// longer present.
        /// </summary>
        private Document GetDocument(int docID)
        {
            if (docList.Count <= 0 || docID < 0)
            {
                return null;
            }
            foreach (Document doc in docList)
            {
                if (doc.DocID == docID)
                {
                    return doc;
                }
            }
            return null;
        }

        /// <summary>
        /// Goes from the active view's document ID back to docList, so a view whose document was
        /// removed from the list yields null even though the view still holds it.
        /// </summary>
        internal Document GetCurrentDocument()
        {
            View curView = GetActiveView(); 
            if (curView != null)
            {
                Int32 docID = curView.document.DocID;
                Document curDoc = GetDocument(docID);
                if (curDoc != null)
                {
                    return curDoc;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Keeps the tab area and the start screen exclusive. With no tabs it also resets the panel
        /// texts and window title, hides messageDlg and sets Status to Suppression, which disables
        /// Record and Stop and enables the trend commands.
        /// </summary>
        private void tabControlCheck()
        {
            if (tabControl.TabPages.Count > 0)
            {
                tabControl.Show();
                beginActionList.Hide();
            }
            else
            {
                paramPanel.SetTexts(Properties.Resources.stringBeginWork, true, Color.Blue, true, Properties.Resources.stringNoDocument);
                paramPanel.Clear(true);
                if (Config.MasterWindows)
                {
                    beginActionList.Show();
                }                     
                tabControl.Hide();
                messageDlg.Hide();
                this.Text = Properties.Resources.stringWinOxy;
                Config.Status = Config.RecordStatus.Suppression; 
            }
        }

        private void toolBarStandardMenuItem_Click(object sender, EventArgs e)
        {
            // With CheckOnClick the item's Checked value has already flipped when Click runs, so
            // the strip follows the new state; the Update handler copies the strip's actual
            // visibility back, so the mark follows the strip even if it is hidden some other way.
            toolBarStandard.Visible = toolBarStandardMenuItem.Checked;
        }

        internal void UpdateToolBarStandard(Command cmd)
        {
            cmd.Checked = toolBarStandard.Visible;
        }

        private void toolBarInputMenuItem_Click(object sender, EventArgs e)
        {
            toolBarInput.Visible = toolBarInputMenuItem.Checked;
        }

        internal void UpdateToolBarInput(Command cmd)
        {
            cmd.Checked = toolBarInput.Visible;
        }

        private void statusBarMenuItem_Click(object sender, EventArgs e)
        {
            statusBar.Visible = statusBarMenuItem.Checked;
        }

        internal void UpdateStatusBar(Command cmd)
        {
            cmd.Checked = statusBar.Visible;
        }

        private void panelPulseMenuItem_Click(object sender, System.EventArgs e)
        {
            // The panel item's new check state goes to checkParamPanelVisible as the requested
            // visibility.
            checkParamPanelVisible(true, paramPanelMenuItem.Checked);
        }

        private void paramPerfusionMenuItem_Click(object sender, System.EventArgs e)
        {
            // Acts only with an active view and document. Refresh runs before the widths are
            // copied so the toolbar has its new layout; SplitConfiguration then subtracts the
            // toolbar height when it is visible.
            View view = GetActiveView();
            Document doc = GetCurrentDocument();
            if (view != null && doc != null)
            {
                view.toolBarPI.Visible = paramPerfusionMenuItem.Checked;
                view.Refresh();
                view.toolBarPI.Width = this.Width;
                view.plotPerfusion.Width = view.toolBarPI.Width;
                SplitConfiguration(view, doc.Montage.ViewMode, view.toolBarPI.Visible);
            }
        }

        internal void UpdateParamPanel(Command cmd)
        {
            cmd.Checked = paramPanel.Visible;
        }

        /// <summary>
        /// Disabled and unchecked with no view; otherwise the check mark mirrors the active view's
        /// perfusion toolbar.
        /// </summary>
        internal void UpdatePerfusionPanel(Command cmd)
        {
            View view = GetActiveView();
            if (view == null)
            {
                cmd.Checked = false;
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
                cmd.Checked = view.toolBarPI.Visible;
            }
        }

        private void aboutMenuItem_Click(object sender, EventArgs e)
        {
            AboutDlg about = new AboutDlg();
            about.ShowDialog();
        }

        /// <summary>
        /// With no document it offers to create a patient instead. After the dialog's OK the
        /// Investigation is replaced on the document with the same DocID, the tab caption is
        /// rebuilt and tabSelected refreshes the title and panel.
        /// </summary>
        internal void EditCurrentPatient()
        {
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                DialogResult dr = MessageBox.Show("Открытые документы отсутствуют. Создать нового пациента?", Properties.Resources.stringWinOxy,
                    MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    createDocFromPatienDlg();
                }
                return;
            }
            PatientEditDlg patDlg = new PatientEditDlg();
            patDlg.EditPatient(doc.Investigation);
            if (patDlg.ShowDialog() == DialogResult.OK)
            {
                foreach (Document curDoc in docList)
                {
                    if (doc.DocID == curDoc.DocID)
                    {
                        curDoc.Investigation = patDlg.Investigation;
                    }
                }
               
                // Change tab header
                string newTabText = "";
                // -1 never matches a real document, since IDs start at 1.
                Int32 recordDocID = -1;
                if (recordView != null)
                {
                    recordDocID = recordView.document.DocID;
                }
                // The device tab gets a suffix for Monitor, Record or Pause; in any other state
                // newTabText stays empty and its caption is left as it was. Other tabs get the
                // review or new suffix from IsOpenMode.
                if (doc.DocID == recordDocID)
                {
                    if (Config.Status == Config.RecordStatus.Monitor)
                    {
                        newTabText = doc.GetPatientName() + " [" + Properties.Resources.stringMonitor + "]";
                    }
                    if (Config.Status == Config.RecordStatus.Record)
                    {
                        newTabText = doc.GetPatientName() + " [" + Properties.Resources.stringRecord + "]";
                    }
                    if (Config.Status == Config.RecordStatus.Pause)
                    {
                        newTabText = doc.GetPatientName() + " [" + Properties.Resources.stringPause + "]";
                    }
                }
                else
                {
                    if (doc.IsOpenMode)
                    {
                        newTabText = doc.GetPatientName() + " [" + Properties.Resources.stringReview + "]";
                    }
                    else
                    {
                        newTabText = doc.GetPatientName() + " [" + Properties.Resources.stringNew + "]";
                    }
                }
                TabPage curTabPage = getTabPageFromDocument(doc);
                if (curTabPage != null && !newTabText.Equals(""))
                {
                    curTabPage.Text = newTabText;
                }
                tabSelected();
            }
        }

        private void editPatientMenuItem_Click(object sender, System.EventArgs e)
        {
            EditCurrentPatient();
        }

        /// <summary>
        /// Shared rule for Close, Close All and the view items: enabled exactly when a tab holds a
        /// View.
        /// </summary>
        private void checkItemForActiveView(ref Command cmd)
        {
            View view = GetActiveView();
            if (view == null)
            {
                cmd.Enabled = false;
                return;
            }
            else
            {
                cmd.Enabled = true;
            }
        }


        #region database commands
        /// <summary>
        /// Reads the "DataBase" value under the program's current-user Path key and starts mdb.exe
        /// from it. The file name is appended with no separator, so the stored folder must end with
        /// one. A missing key or empty value shows a message; a path that names no existing file
        /// does nothing.
        /// </summary>
        internal void ItemCommandDatabase(Command cmd)
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Ralvidor\Path", true);
            string patDataPath;
            if (rk != null)
            {
                patDataPath = rk.GetValue("DataBase", "").ToString();
                rk.Close();
            }
            else
            {
                MessageBox.Show("База данных пациентов и обследований не установлена.", Properties.Resources.stringWinOxy,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            if (!patDataPath.Equals(""))
            {
                patDataPath += @"mdb.exe";
                if (File.Exists(patDataPath))
                {
                    Process.Start(patDataPath);
                }
            }
            else
            {
                MessageBox.Show("База данных пациентов и обследований не установлена.", Properties.Resources.stringWinOxy,
                    MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        internal void UpdateDatabaseItem(Command cmd)
        {   
            if (this.IsDatabaseItemEnabled)
            {
                cmd.Enabled = true;
            }
            else
            {
                cmd.Enabled = false;
            }
        }

        /// <summary>
        /// The same lookup as ItemCommandDatabase without starting anything: the flag is true only
        /// when the key, a non-empty value and the mdb.exe file all exist.
        /// </summary>
        internal void firstUpdateDatabaseItem()
        {
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Ralvidor\Path", true);
            string patDataPath;
            if (rk != null)
            {
                patDataPath = rk.GetValue("DataBase", "").ToString();
                rk.Close();
            }
            else
            {
                this.IsDatabaseItemEnabled = false;
                return;
            }
            if (!patDataPath.Equals(""))
            {
                patDataPath += @"mdb.exe";
                if (File.Exists(patDataPath))
                {
                    this.IsDatabaseItemEnabled = true;
                    return;
                }               
            }
            this.IsDatabaseItemEnabled = false;
        }
        #endregion

        #region save command
        /// <summary>
        /// Only review-mode documents are copied: the study file goes to the chosen name,
        /// overwriting any file there. A missing or read-only source is skipped without a message,
        /// and record-mode documents do nothing.
        /// </summary>
        internal void ItemCommandSave(Command cmd)
        {
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            if (doc.IsOpenMode)
            {
                saveFileDialog.InitialDirectory = Program.OxyFilesPath;
                // The suggested name is the study file name without its extension, for example
                // invA1B2 for invA1B2.oxy.
                saveFileDialog.FileName =  Path.GetFileNameWithoutExtension(doc.DocPath);
                if (saveFileDialog.ShowDialog() == DialogResult.OK)
                {
                    FileInfo newFI = new FileInfo(doc.DocPath);
                    if (newFI.Exists && !newFI.IsReadOnly)
                    {
                        newFI.CopyTo(saveFileDialog.FileName, true);
                    }
                }
            }
        }

        /// <summary>
        /// Disabled while no tab is active or the active tab is the device view.
        /// </summary>
        internal void UpdateSaveItem(Command cmd)
        {
            View view = GetActiveView();
            if (view == null || view == recordView)
            {
                cmd.Enabled = false;
                return;
            }
            else
            {
                cmd.Enabled = true;
            }
        }
        #endregion
        
        #region export command
        /// <summary>
        /// Writes review-mode data to a text file, one row per line. iDataType 0 writes raw
        /// samples, 1 saturation, 2 pulse and 3 perfusion index; iSeparator 1 picks a comma instead
        /// of a tab, and iShowTime 1 adds a millisecond column. Any existing file of that name is
        /// deleted first.
        /// </summary>
        internal void ItemCommandExport(Command cmd)
        {
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            if (!doc.IsOpenMode)
            {
                return;
            }
           
            ExportDlg exportDlg = new ExportDlg();
            exportDlg.IsEnableExportTime = !doc.Header.IsOnlyTrends;
            if (exportDlg.ShowDialog() == DialogResult.OK)
            {
                Cursor.Current = Cursors.WaitCursor;
                
                // Raw export needs stored samples and trend exports need trends; without them a
                // message is shown and nothing is written.
                if (exportDlg.iDataType == 0)
                {
                    if (doc.Header.IsOnlyTrends || doc.Header.SampleNmb == 0)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show("Экспорт невозможен. Отсутствует выбранный тип данных.",
                            Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                if (exportDlg.iDataType == 1 || exportDlg.iDataType == 2 || exportDlg.iDataType == 3)
                {
                    if (doc.Header.TrendNmb == 0)
                    {
                        Cursor.Current = Cursors.Default;
                        MessageBox.Show("Экспорт невозможен. Отсутствует выбранный тип данных.",
                            Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                char separator = '\t';
                if (exportDlg.iSeparator == 1)
                {
                    separator = ',';
                }
                bool showTime = false;
                if (exportDlg.iShowTime == 1)
                {
                    showTime = true;
                }
                if (File.Exists(exportDlg.strFileName))
                {
                    File.Delete(exportDlg.strFileName);
                }
                StreamWriter sw = new StreamWriter(exportDlg.strFileName);

                string strLine; 
                Int32 rowsNmb = 0;
                // With raw data or the time column the file is built fragment by fragment from the
                // sample store; trend output without time takes the else branch and reads
                // doc.Trends directly.
                if (exportDlg.iDataType == 0 || showTime) // export RAW DATA or show time
                {
                    int fragNmb = 0;
                    foreach (OxyFragment frag in doc.Fragments)
                    {
                        // A "Fragment N" header line is written only when the study has more than
                        // one fragment.
                        if (doc.Header.FragNmb > 1)
                        {
                            fragNmb++;
                            sw.WriteLine("Fragment " + fragNmb.ToString());
                        }
                        Int16[,] dataBuf = null;
                        rowsNmb = frag.Size;
                        dataBuf = new Int16[frag.Size, doc.Header.ChanNmb];
                        // rowsNmb goes in as the fragment size and comes back as the number of
                        // rows ReadSamples filled; only those rows are written.
                        doc.ReadSamples(frag.OffsetTime, ref rowsNmb, ref dataBuf);

                        if (exportDlg.iDataType == 0)
                        {
                            for (int n = 0; n < rowsNmb; n++)
                            {
                                strLine = "";
                                if (showTime)
                                {
                                    // Milliseconds from the study start use integer division: at
                                    // 100 samples per second each sample is 10 ms, so sample 250
                                    // gives 2500. Rates that do not divide 1000 evenly are
                                    // truncated, so 300 per second gives 3 ms per sample.
                                    strLine += ((frag.StartTime + n) * (1000 / doc.Header.SamplingRate)).ToString();
                                    strLine += separator;
                                }
                                // Only the first four channels are exported, as the device sent
                                // them (0-4095).
                                for (int j = 0; j < 4; j++)
                                {
                                    strLine += dataBuf[n, j].ToString();
                                    if (j < 3)
                                    {
                                        strLine += separator;
                                    }
                                }
                                sw.WriteLine(strLine);
                            }
                        }
                        if (exportDlg.iDataType >= 1 && exportDlg.iDataType <= 3)
                        {
                            // Timed trend export needs a fifth channel; idx turns the sample
                            // position into a trend index, so sample 250 at 100 per second reads
                            // trend 2.
                            if (showTime && doc.Header.ChanNmb == 5)
                            {
                                OxyTrend trend = new OxyTrend("");
                                for (int n = 0; n < rowsNmb; n++)
                                {
                                    int idx = (frag.StartTime + n) / doc.Header.SamplingRate;
                                    trend = (OxyTrend)doc.Trends[idx];
                                    // A row is written only when the fifth channel holds 1, 3 or
                                    // 5, giving one line for each such sample.
                                    if (dataBuf[n, 4] == 1 || dataBuf[n, 4] == 3 || dataBuf[n, 4] == 5)
                                    {
                                        strLine = "";
                                        strLine += ((frag.StartTime + n) * (1000 / doc.Header.SamplingRate)).ToString();
                                        strLine += separator;
                                        if (exportDlg.iDataType == 1)
                                        {
                                            strLine += trend.SaturValue.ToString();
                                        }
                                        if (exportDlg.iDataType == 2)
                                        {
                                            strLine += trend.PulseValue.ToString();
                                        }
                                        if (exportDlg.iDataType == 3)
                                        {
                                            // PIValue is stored in tenths: 37 is written as 3.7 in
                                            // the current culture's number format.
                                            strLine += ((float)trend.PIValue * 0.1).ToString("N1");
                                        }
                                        sw.WriteLine(strLine);            
                                    }                                    
                                }
                            }
                        } 
                    }
                }
                else if (exportDlg.iDataType >= 1 && exportDlg.iDataType <= 3)
                {
                    OxyTrend trend = new OxyTrend("");
                    // One line per trend, values only, for the first TrendNmb entries of
                    // doc.Trends.
                    for (int n = 0; n < doc.Header.TrendNmb; n++)
                    {
                        strLine = "";
                        trend = (OxyTrend)doc.Trends[n];
                        if (exportDlg.iDataType == 1)
                        {
                            strLine += trend.SaturValue.ToString();
                        }
                        if (exportDlg.iDataType == 2)
                        {
                            strLine += trend.PulseValue.ToString();
                        }
                        if (exportDlg.iDataType == 3)
                        {
                            strLine += ((float)trend.PIValue*0.1).ToString("N1");
                        }

                        sw.WriteLine(strLine);
                    }
                }
                sw.Close();
                Cursor.Current = Cursors.Default;
            }
        }

        internal void UpdateExportItem(Command cmd)
        {
            View view = GetActiveView();
            if (view == null || view == recordView)
            {
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
            }

            // The document checks set the final state: disabled with no document or with neither
            // samples nor trends, enabled otherwise.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                cmd.Enabled = false;
                return;
            }
            cmd.Enabled = true;
            if (doc.Header.SampleNmb == 0 && doc.Header.TrendNmb == 0)
            {
                cmd.Enabled = false;
                return;
            }
            cmd.Enabled = true;
        }
        #endregion

        #region close commands
        /// <summary>
        /// For the device tab, Close only stops acquisition after confirmation in Monitor or
        /// Record, and Stop then replaces that tab with a review tab of the same file; in Pause
        /// nothing happens. Other tabs close at once. With no view and no device view both sides
        /// are null, so the first branch runs and does nothing.
        /// </summary>
        internal void ItemCommandClose(Command cmd)
        {
            if (GetActiveView() == recordView)
            {
                if (Config.Status == Config.RecordStatus.Monitor)
                {
                    DialogResult dr = MessageBox.Show("Идёт мониторирование данных. Вы уверены что хотите закончить работу с прибором?",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        ItemCommandStop(null);
                    }
                }
                // After a Yes above, Stop has already set the Stop status, so this second question
                // is not asked.
                if (Config.Status == Config.RecordStatus.Record)
                {
                    DialogResult dr = MessageBox.Show("Идёт регистрация данных. Вы уверены что хотите закончить работу с прибором?",
                        Properties.Resources.stringWinOxy, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                    if (dr == DialogResult.Yes)
                    {
                        ItemCommandStop(null);
                    }
                }
            }
            else
            {
                closeTabAndView(GetActiveView());
                tabControlCheck();
            }
        }

        internal void UpdateCloseItem(Command cmd)
        {
            checkItemForActiveView(ref cmd);
		}

        /// <summary>
        /// Closes every tab and document. During Monitor or Record it asks first and stops
        /// acquisition on Yes, while No leaves everything open. A review tab that Stop opens is
        /// closed too, because the tab list is copied afterwards.
        /// </summary>
        internal void ItemCommandCloseAll(Command cmd)
        {
            bool closeAll = true;
            if (Config.Status == Config.RecordStatus.Monitor)
            {
                closeAll = false;
                DialogResult dr = MessageBox.Show("Идёт мониторирование данных. Вы уверены что хотите закончить работу с прибором?",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    closeAll = true;
                    ItemCommandStop(null);
                }
            }
            if (Config.Status == Config.RecordStatus.Record)
            {
                closeAll = false;
                DialogResult dr = MessageBox.Show("Идёт регистрация данных. Вы уверены что хотите закончить работу с прибором?",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr == DialogResult.Yes)
                {
                    closeAll = true;
                    ItemCommandStop(null);
                }
            }

            if( closeAll )
            {
                // The pages are copied into an ArrayList so removing them does not change the
                // collection being enumerated; focus moves to tabControl before each removal, as
                // in closeTabAndView.
                foreach (TabPage tp in new ArrayList(tabControl.TabPages))
                {
                    ActiveControl = tabControl;
                    tabControl.TabPages.Remove(tp);
                }
                foreach (Document doc in docList)
                {
                    doc.CloseDocument(true);
                }
                // The documents were closed above, so the list is emptied and the device view
                // cleared to match.
                docList.Clear();
                recordView = null;
                tabControlCheck();
            }            
        }

        internal void UpdateCloseAllItem(Command cmd)
        {
            checkItemForActiveView(ref cmd);
        }
        #endregion

        #region copy commands
        /// <summary>
        /// Copies a bitmap of the active view's window to the clipboard; the copy argument true
        /// keeps it there after the program exits. UpdateCopyItem keeps this off for the device
        /// view.
        /// </summary>
        internal void ItemCommandCopy(Command cmd)
        {
            View view = GetActiveView();
            if (view == null)
            {
                return;
            }
            this.Cursor = Cursors.WaitCursor;

            Image imgClip = Win32.GetImageFromHwnd(view.Handle, true);
            IDataObject dt = new DataObject();
            // SetData with autoConvert true lets clipboard readers request formats the bitmap can
            // be converted to.
            dt.SetData(DataFormats.Bitmap, true, imgClip);
            Clipboard.SetDataObject(dt, true);

            this.Cursor = Cursors.Default;
        }

        internal void UpdateCopyItem(Command cmd)
        {
            View view = GetActiveView();
            if (view == null || view == recordView)
            {
                cmd.Enabled = false;
                return;
            }
            else
            {
                cmd.Enabled = true;
            }
        }
        #endregion

        #region monitor command
        /// <summary>
        /// Switches to Monitor. From Record or Pause it stores an open fragment, changes state and
        /// resumes io. From Stop or Suppression it binds the active RecordView to the device,
        /// creating a new study first when the active tab is missing or is a review tab, opens io
        /// with this window's handle and resets every stream counter.
        /// </summary>
        internal void ItemCommandMonitor(Command cmd)
        {
            if (Config.Status == Config.RecordStatus.Monitor)
            {
                return;
            }
            if (Config.CurrentPort.Equals("") || Config.CurrentPort.Equals("No"))
            {
                MessageBox.Show("Внимание! Не выбран порт подключения прибора к компьютеру." +
                    "\nВоспользуйтесь командой \"Настройка - Конфигурация оборудования...\"",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            if (Config.Status == Config.RecordStatus.Pause || Config.Status == Config.RecordStatus.Record)
            {
                if (Config.Status == Config.RecordStatus.Record && counterFragment > 0)
                {
                    fragmentEnd();     
                }
                Config.Status = Config.RecordStatus.Monitor;
                if (recordView != null)
                {
                    string tabTitle = recordView.document.GetPatientName() + " [" + Properties.Resources.stringMonitor + "]";
                    setTextInCurrentTab(tabTitle, true);
                }
                if (io != null)
                    io.Pause(false);
                return;
            }

            // With a device view already set and the state neither Monitor, Record nor Pause,
            // nothing is done.
            if (recordView != null)
            {
                return;
            }

            View curView = GetActiveView();
            recordView = curView as RecordView;
            // When the active tab is missing or not a RecordView, a new study stamped with the
            // current time is created and this method calls itself once; the new tab is a
            // RecordView, so the second call goes on to open the device.
            if (curView == null || recordView == null)
            {             
                OxyInvInfo inv = new OxyInvInfo("");
                inv.InvDateTime = System.DateTime.Now;
                NewInvestigation(inv, "", false);
                ItemCommandMonitor(null);
                return;
            }
            if (io == null)
            {
                if (Config.CurrentPort == "USB")
                {
                    io = new IODeviceUSB();
                }
                else
                {
                    io = new IODeviceCom();
                }
            }
            // Run gets this form's handle, so the device's data, timeout and status notices arrive
            // as messages in WndProc. On failure the active tab is closed and recordView cleared,
            // while io keeps its object for the next attempt.
            if (io.Run(this.Handle))
            {
                // The study time is stamped here and again at the first Record.
                recordView.document.Investigation.InvDateTime = System.DateTime.Now;
                recordView.UpdateTrends(null);

                recordView.patientActionList.Visible = false; 
                lastPulse = 0;
                lastSatur = 0;
                lastPI = 0;
                counterForTrends = 0;
                counterFragment = 0;
                counterOxyData = 0;
                counterOffset = 0;
                serviceChannel = 0;
                Config.Status = Config.RecordStatus.Monitor;
                showStatusText("Ожидание ввода", SystemIcons.Question);

                string tabTitle = recordView.document.GetPatientName() + " [" + Properties.Resources.stringMonitor + "]";
                setTextInCurrentTab(tabTitle, true);

                // During acquisition the panel is shown when ParamPanelShow is 1 or 2 or it is
                // already visible.
                bool boolVisiblePanel = false;
                if (Config.ParamPanelShow == 1 || Config.ParamPanelShow == 2)
                {
                    boolVisiblePanel = true;
                }
                if (paramPanel.Visible)
                {
                    boolVisiblePanel = true;
                }
                checkParamPanelVisible(true, boolVisiblePanel);

                checkAlarms();
                paramPanel.Run();
                paramPanel.SetTexts(Properties.Resources.stringMonitoring, true, Color.Green, false, Properties.Resources.stringMonitoring2);
            }
            else
            {
                Config.Status = Config.RecordStatus.Stop;
                showStatusText("Не найден", SystemIcons.Error);
                MessageBox.Show("Внимание! Прибор не подключен к компьютеру или выключен.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                closeTabAndView(GetActiveView());
                recordView = null;
                tabControlCheck();
            }
        }

        internal void UpdateMonitorItem(Command cmd)
        {
            // Always enabled; checked only in Monitor.
            cmd.Enabled = true;
            if (Config.Status == Config.RecordStatus.Monitor)
            {
                cmd.Checked = true;
            }
            else
            {
                cmd.Checked = false;
            }
        }

        /// <summary>
        /// Sends the two-byte command only when a device object exists and Config.SyncAlarms is
        /// set; whatever the device sends back arrives through WndProc.
        /// </summary>
        private void checkAlarms()
        {
            if (io != null && Config.SyncAlarms)
            {
                byte[] buf;
                buf = new byte[] 
                { 0xEF, 0x03 };
                io.SendCommand(buf);
            } 
        }
        #endregion

        #region record command
        /// <summary>
        /// Allowed only from Monitor or Pause. The first Record of a document sets IsRecordRunned
        /// and stamps the study time; from then on WndProc counts counterOxyData. Each Record opens
        /// a fragment. Example: record 300 steps, switch to Monitor for 200, record again: fragment
        /// 2 starts at counterOxyData 500 with fragmentOffset 300, since counterOffset only grows
        /// while recording.
        /// </summary>
        internal void ItemCommandRecord(Command cmd)
        {
            if ((Config.Status == Config.RecordStatus.Record) || (Config.Status == Config.RecordStatus.Stop) ||
                (Config.Status == Config.RecordStatus.Suppression))
            {
                return;
            }

            if (recordView != null && !recordView.document.IsRecordRunned )
            {
                recordView.document.IsRecordRunned = true;
                recordView.document.Investigation.InvDateTime = System.DateTime.Now;
                recordView.UpdateTrends(null);
            }
            fragmentSize = 0;
            fragmentStart = counterOxyData;
            fragmentOffset = counterOffset;
            counterFragment++;
            // From Pause the device stream is resumed.
            if (Config.Status == Config.RecordStatus.Pause)
            {
                io.Pause(false);
            }
            if (recordView != null)
            {
                string tabTitle = recordView.document.GetPatientName() + " [" + Properties.Resources.stringRecord + "]";
                setTextInCurrentTab(tabTitle, true);
            }
            Config.Status = Config.RecordStatus.Record;
        }

        /// <summary>
        /// Disabled in Stop and Suppression; checked only in Record.
        /// </summary>
        internal void UpdateRecordItem(Command cmd)
        {
            if ((Config.Status == Config.RecordStatus.Stop) || (Config.Status == Config.RecordStatus.Suppression))
            {
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
            }
            if (Config.Status == Config.RecordStatus.Record)
            {
                cmd.Checked = true;
            }
            else
            {
                cmd.Checked = false;
            }
        }

        #endregion

        #region pause command
        /// <summary>
        /// Stores an open fragment before the state becomes Pause, then pauses io, which must
        /// already exist here.
        /// </summary>
        internal void ItemCommandPause(Command cmd)
        {
            if (Config.Status == Config.RecordStatus.Pause)
            {
                return;
            }
            if (Config.Status == Config.RecordStatus.Record && counterFragment > 0)
            {
                fragmentEnd();             
            }
            Config.Status = Config.RecordStatus.Pause;
            if (recordView != null)
            {
                string tabTitle = recordView.document.GetPatientName() + " [" + Properties.Resources.stringPause + "]";
                setTextInCurrentTab(tabTitle, true);
            }
            io.Pause(true);
        }

        /// <summary>
        /// Same enable rule as UpdateRecordItem; checked only in Pause.
        /// </summary>
        internal void UpdatePauseItem(Command cmd)
        {
            if (Config.Status == Config.RecordStatus.Suppression ||
                Config.Status == Config.RecordStatus.Stop)
            {
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
            }
            if (Config.Status == Config.RecordStatus.Pause)
            {
                cmd.Checked = true;
            }
            else
            {
                cmd.Checked = false;
            }
        }
        #endregion

        #region stop command
        /// <summary>
        /// Ends acquisition and turns the device tab into a review tab. With fragments recorded the
        /// user confirms first. Only when io.Stop succeeds does it store the last trend and
        /// fragment, close the device tab, reset the counters and reopen the file with
        /// OpenInvestigation; if io.Stop fails only the status text changes.
        /// </summary>
        internal void ItemCommandStop(Command cmd)
        {
            if ((Config.Status == Config.RecordStatus.Stop || (Config.Status == Config.RecordStatus.Suppression)))
            {
                return;
            }
            // Without any fragment there is no question, so Escape during pure monitoring stops at
            // once.
            if (counterFragment > 0 )
            {
                DialogResult dr = MessageBox.Show("Завершить обследование и перейти в режим просмотра накопленных данных?",
                   Properties.Resources.stringWinOxy, MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (dr != DialogResult.Yes)
                {
                    return;
                }
            }

            if (io != null && io.Stop())
            {
                paramPanel.Stop();
                // The last, unfinished second gets its trend point too, so that every recorded
                // sample has one (Export looks them up by sample).
                if (counterFragment > 0 && counterForTrends > 0)
                {
                    recordView.document.AddTrend(lastPulse, lastSatur, lastPI);
                }
                // fragmentEnd runs while Status still reads Record.
                if (Config.Status == Config.RecordStatus.Record && counterFragment > 0)
                {
                    fragmentEnd();
                }
                showStatusText("Отключен", SystemIcons.Information);
                Config.Status = Config.RecordStatus.Stop;
				// The path is read before closeTabAndView closes the document.
				string invPath = recordView.document.DocPath;
                recordView.ShowActionList(false);
				paramPanel.Clear(true);
                // With fragments recorded the panel keeps its visibility; after pure monitoring it
                // is hidden.
                if (counterFragment > 0)                                            
                {
                    checkParamPanelVisible(true, paramPanel.Visible);
                }
                else
                {
                    checkParamPanelVisible(true, false);
                }
                closeTabAndView(recordView);
                bShowTimeoutDlg = false;
                messageDlg.Hide();

                // counterOffset and the last values are reset when the next Monitor starts
                // instead.
                fragmentStart = 0;
                fragmentOffset = 0;
                counterFragment = 0;
                fragmentSize = 0;
                counterOxyData = 0;
                counterForTrends = 0;
                serviceChannel = 0;
                recordView = null;
                // Document OPEN mode
                if (!OpenInvestigation(invPath))
                {
                    // When the file cannot be reopened, tabControlCheck returns to the start
                    // screen if no tabs remain.
                    tabControlCheck();
                }
            }
            else
            {
                showStatusText("Не найден", SystemIcons.Warning);
            }
        }

        /// <summary>
        /// Enabled in Monitor, Record and Pause.
        /// </summary>
        internal void UpdateStopItem(Command cmd)
        {
            if ((Config.Status == Config.RecordStatus.Stop) ||
                (Config.Status == Config.RecordStatus.Suppression))
            {
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
            }
        }
        #endregion
        #region Time Correction
        /// <summary>
        /// Sends the PC clock to the device as whole seconds since the zero point parsed here.
        /// Ticks are 100 ns, so dividing by 10,000,000 gives seconds: one day and one second past
        /// the zero point gives 86401.
        /// </summary>
        internal void ItemCommandSyncTime(Command cmd)
        {
            DateTime dateZeroPoint = System.Convert.ToDateTime("01.01.2000 00:00:00");
            DateTime dateTmp = System.DateTime.Now;
            TimeSpan seconds = TimeSpan.FromTicks(dateTmp.Ticks - dateZeroPoint.Ticks);

            Int32 datetime = (Int32)(seconds.Ticks / 10000000);

            if (Config.CurrentPort.Equals("") || Config.CurrentPort.Equals("No"))
            {
                MessageBox.Show("Внимание! Не выбран порт подключения прибора к компьютеру." +
                    "\nВоспользуйтесь командой \"Настройка - Конфигурация оборудования...\"",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            bool bRun = false;
            // When io is not open, a temporary link without a reader thread is opened and, after
            // sending, stopped and set back to null; an open link is reused and left open.
            if (io == null || !io.IsOpen())
            {
                bRun = true;
            }

            if (bRun)
            {
                if (io == null)
                {
                    if (Config.CurrentPort == "USB")
                    {
                        io = new IODeviceUSB();
                    }
                    else
                    {
                        io = new IODeviceCom();
                    }
                }
                if (!io.RunWithoutThread())
                {
                    Config.Status = Config.RecordStatus.Stop;
                    MessageBox.Show("Внимание! Прибор не подключен к компьютеру или выключен. Синхронизация времени невозможна.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                // A 100 ms pause after opening comes before the first command is sent; the trend
                // and device-info commands use the same delay.
                Thread.Sleep(100);    
            }

            byte[] arrayBytes;
            // BitConverter gives the low byte first on little-endian machines, so the array is
            // read backwards: 86401 (0x00015181) is sent as D0 00 01 51 81.
            arrayBytes = BitConverter.GetBytes(datetime);
            
            byte[] buf;
            buf = new byte[] 
            { 0xD0, arrayBytes[3], arrayBytes[2], arrayBytes[1], arrayBytes[0] };
            
            io.SendCommand(buf);

            if (bRun)
            {
                if(io != null)
                    io.Stop();
                io = null;
            }
        }

        /// <summary>
        /// Always enabled.
        /// </summary>
        internal void UpdateSyncTimeItem(Command cmd)
        {
            cmd.Enabled = true;
        }
        #endregion

        #region Trends commands
        /// <summary>
        /// Reads stored trends from the device. It opens io with its reader thread if needed,
        /// because replies must reach WndProc, sends the request and shows loadTrendsDlg modally. A
        /// link opened here is closed afterwards. When the dialog reports success, each checked
        /// pocket becomes trends of a review document shown in view mode 4.
        /// </summary>
        internal void ItemCommandLoadTrends(Command cmd)
        {
            if (Config.CurrentPort.Equals("") || Config.CurrentPort.Equals("No"))
            {
                MessageBox.Show("Внимание! Не выбран порт подключения прибора к компьютеру." +
                    "\nВоспользуйтесь командой \"Настройка - Конфигурация оборудования...\"",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            bool bRun = false;
            if (io == null || !io.IsOpen())
            {
                bRun = true;
            }

            if (bRun)
            {
                if (io == null)
                {
                    if (Config.CurrentPort == "USB")
                    {
                        io = new IODeviceUSB();
                    }
                    else
                    {
                        io = new IODeviceCom();
                    }
                }
                if (!io.Run(this.Handle))
                {
                    Config.Status = Config.RecordStatus.Stop;
                    MessageBox.Show("Внимание! Прибор не подключен к компьютеру или выключен.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                Thread.Sleep(100);
            }

            byte[] buf;
            buf = new byte[] 
            { 0xEF, 0x01 };
            io.SendCommand(buf);

            // ShowDialog blocks here while the message loop keeps running, so pockets arriving
            // during the dialog pass through WndProc and decodePocket into loadTrendsDlg.
            loadTrendsDlg.ShowDialog();

            if (bRun)
            {
                Config.Status = Config.RecordStatus.Stop;
                if (io != null)
                {
                    io.Stop();
                }
                io = null;
            }
            if (loadTrendsDlg.bResult)
            {
                Document doc = GetCurrentDocument();
                OxyInvInfo inv = new OxyInvInfo("");
                // A new review document is made when there is none or the current one is already a
                // review; a record-mode document is closed and rebuilt as a review with its own
                // path and patient data.
                bool createNewView = false;
                if (doc == null)
                {
                    createNewView = true;
                }
                else
                {
                    if (doc.IsOpenMode)
                    {
                        createNewView = true;
                    }
                }
                if (createNewView)
                {
                    // Create new view with empty trends
                    doc = NewOpenInvestigation(inv, "", 4);
                }
                else
                {
                    // Activate current view and add trends to it
                    string invPath = doc.DocPath;
                    inv = doc.Investigation;
                    closeTabAndView(GetActiveView());
                    tabControlCheck();
                    doc = NewOpenInvestigation(inv, invPath, 4);
                }

                // The active view is the tab NewOpenInvestigation has just selected.
                View view = GetActiveView();
                if (view == null)
                {
                    return;
                }
                
                // Only the first checked pocket sets the study time and trend interval.
                Int32 runOnce = 0;
                foreach (int pocketNmb in loadTrendsDlg.checkedListBox.CheckedIndices)
                {
                    byte[] trendsPocket = (byte[])loadTrendsDlg.trendsList[pocketNmb];
                    if (runOnce == 0)
                    {
                        // Get DateTime from first pocket
                        byte[] arrTime = new byte[4];
                        // Bytes 2-5 hold the start as seconds since 2000-01-01, read with
                        // BitConverter (low byte first). Byte 7 is the trend interval.
                        arrTime[0] = trendsPocket[2];
                        arrTime[1] = trendsPocket[3];
                        arrTime[2] = trendsPocket[4];
                        arrTime[3] = trendsPocket[5];
                        int datetime = BitConverter.ToInt32(arrTime, 0);
                        // The zero point is year 1 plus 1999 years, the same point
                        // ItemCommandSyncTime sends from.
                        System.DateTime dateZeroPoint = new System.DateTime();
                        dateZeroPoint = dateZeroPoint.AddYears(1999);
                        dateZeroPoint = dateZeroPoint.AddSeconds(datetime);
                        doc.Investigation.InvDateTime = dateZeroPoint;

                        // Get interval
                        doc.Header.TrendsInterval = trendsPocket[7];

                        runOnce = 1;
                    }
                    // Add Trend
                    for (int i = 8; i < trendsPocket.Length; i += 4)
                    {
                        // Each trend is four bytes from offset 8: saturation, pulse, one byte not
                        // read, perfusion index. A 16-byte pocket gives two trends; the bytes
                        // after offset 8 must come in whole groups of four.
                        OxyTrend curTrend = new OxyTrend("");       
                        curTrend.SaturValue = trendsPocket[i];
                        curTrend.PulseValue = trendsPocket[i + 1];
                        curTrend.PIValue = trendsPocket[i + 3];
                        doc.Trends.Add(curTrend);
                    }
                }
                // Marks the document as trends only and in review mode, then saves the headers so
                // these flags and the interval reach the file.
                doc.Header.IsOnlyTrends = true;
                doc.IsOpenMode = true;
                // Mode 4 in SplitConfiguration hides the panel that holds plotOxy and stacks the
                // two trend plots.
                doc.Montage.ViewMode = 4;
                doc.SaveHeaders(true);
                tabSelected();
                bool boolVisiblePanel = false;
                if (Config.ParamPanelShow == 1 || Config.ParamPanelShow == 2)
                {
                    boolVisiblePanel = true;
                }
                if (paramPanel.Visible)
                {
                    boolVisiblePanel = true;
                }
                checkParamPanelVisible(true, boolVisiblePanel);
                view.UpdateTrends(doc);
            }
        }

        /// <summary>
        /// Sends the clear-trends command, opening and closing a temporary link as
        /// ItemCommandLoadTrends does. The success message follows the send directly; no reply is
        /// awaited.
        /// </summary>
        internal void ItemCommandClearTrends(Command cmd)
        {
            if (Config.CurrentPort.Equals("") || Config.CurrentPort.Equals("No"))
            {
                MessageBox.Show("Внимание! Не выбран порт подключения прибора к компьютеру." +
                    "\nВоспользуйтесь командой \"Настройка - Конфигурация оборудования...\"",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            bool bRun = false;
            if (io == null || !io.IsOpen())
            {
                bRun = true;
            }

            if (bRun)
            {
                if (io == null)
                {
                    if (Config.CurrentPort == "USB")
                    {
                        io = new IODeviceUSB();
                    }
                    else
                    {
                        io = new IODeviceCom();
                    }
                }
                if (!io.Run(this.Handle))
                {
                    Config.Status = Config.RecordStatus.Stop;
                    MessageBox.Show("Внимание! Прибор не подключен к компьютеру или выключен.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                Thread.Sleep(100);
            }

            byte[] buf;
            buf = new byte[] 
            { 0xEF, 0x02 };
            io.SendCommand(buf);
            

            MessageBox.Show("Тренды были удалены из памяти прибора.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

            if (bRun)
            {
                Config.Status = Config.RecordStatus.Stop;
                if (io != null)
                {
                    io.Stop();
                }
                io = null;
            }          
        }

        /// <summary>
        /// Enabled only when acquisition is idle, Stop or Suppression.
        /// </summary>
        internal void UpdateTrendsItem(Command cmd)
        {
            if ((Config.Status == Config.RecordStatus.Suppression) ||
                Config.Status == Config.RecordStatus.Stop)
            {
                cmd.Enabled = true;
            }
            else
            {
                cmd.Enabled = false;
            }
        }
        #endregion


        /// <summary>
        /// Usable only while both a device link and a device view exist.
        /// </summary>
        internal void UpdateInputItems(Command cmd)
        {
            if (io == null || recordView == null)
            {
                cmd.Enabled = false;
            }
            else
            {
                cmd.Enabled = true;
            }
        }

        internal void UpdateViewItems(Command cmd)
        {
            checkItemForActiveView(ref cmd);
        }
        #endregion

        /// <summary>
        /// Stores the current fragment in the device view's document, named from a resource string
        /// followed by the fragment number, so the second fragment ends in 2. Counters are left for
        /// the caller to reset.
        /// </summary>
        private void fragmentEnd()
        {
            if (recordView != null)
            {
                string strFragment = Properties.Resources.stringFragment + counterFragment.ToString();
                recordView.document.AddFragment(strFragment, fragmentStart, fragmentOffset, fragmentSize);
            }
        }

		/// <summary>
		/// Получение сообщений от тулбокса.
		/// </summary>
		/// <param name="m"></param>
        protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// j counts bytes still to skip after a 0xD0 marker, and i counts sample words stored
			// in sampleBuf.
			Int16[] sampleBuf = null;
			Int32 bytesToRead = 0;
			Int32 i = 0;
            Int32 j = 0;
            byte bLow = 0;
            byte bHight = 0;
            byte lowByte = 0;
            bool bBreak = false;
            
            try
            {
                // A data notice carries in WParam how many bytes io has ready, and they are read
                // one at a time with io.ReadSample. A 0xD0 byte starts a five-byte block that is
                // skipped, 0xDC or 0xDD starts a pocket, and any other byte begins a two-byte
                // sample word. Sample words go to RecordView.Draw and drive the trend tick.
                if (m.Msg == Win32.WM_USER_RECEIVED)
                {
                    // During AutoFindDevice any data means the port answered: findDlg.OK closes
                    // the find dialog and the bytes are left unread.
                    if (Config.IsFindingDevices)
                    {
                        findDlg.OK();
                        return;
                    }
                    // The first batch after a timeout clears the flag and decodes status word
                    // 0xCF00, which decodeDeviceStatus shows as the OK state while hiding
                    // messageDlg.
                    if (bShowTimeoutDlg)
                    {
                        bShowTimeoutDlg = false;
                        Int32 b = 0xCF00; //52992; //-12544;
                        Int16 a = (Int16)b;
                        decodeDeviceStatus(a);
                    }
                    if (io == null)
                    {
                        return;
                    }
                    // The sample buffer is sized for two bytes per sample. Marker and pocket bytes
                    // make the real count i smaller; the unused tail is cut before Draw.
                    bytesToRead = (Int32)m.WParam;
                    sampleBuf = new Int16[bytesToRead / 2];
                    // A pocket still missing bytes from an earlier batch is resumed only by the
                    // next 0xDC or 0xDD marker, which sees a non-zero PocketLength and goes
                    // straight to collecting payload.
                    PocketFlag = 0;
                    while (bytesToRead > 0)
                    { 
                        io.ReadSample(out bLow);
                        bytesToRead--;
                        if (PocketFlag == 2)
                        {
                            // In payload state with no expected length but bytes already counted,
                            // the transfer is treated as broken: the user is warned, pocket state
                            // is reset and the rest of the batch is dropped.
                            if (PocketCounter != 0 & PocketLength == 0)
                            {
                                MessageBox.Show("Ошибка в передаче пакета. Тренды могут быть загружены некорректно.", 
                                    Properties.Resources.stringWinOxy,MessageBoxButtons.OK, MessageBoxIcon.Hand);
                                bytesToRead = 0;
                                PocketLength = 0;
                                PocketCounter = 0;
                                PocketFlag = 0;
                                break;
                            }
                            PocketBytes[PocketCounter] = bLow;
                            PocketCounter++;
                            // Once the expected count is reached decodePocket acts on the payload;
                            // the known commands set PocketLength back to 0.
                            if (PocketCounter >= PocketLength)
                            {
                                decodePocket();
                            }
                            continue;
                        }

                        if (j > 0)
                        {
                            j--;
                            continue;
                        }
                        // 0xD0 makes the next four bytes be skipped through j.
                        if ((bLow & 0xFF) == 0xD0)
                        {
                            j = 4;
                            continue;
                        }
                        // A marker with no pending pocket means the next two bytes give the
                        // length; with a pocket pending it resumes collecting.
                        if (((bLow & 0xFF) == 0xDC) || ((bLow & 0xFF) == 0xDD))
                        {
                            if (PocketLength == 0)
                            {
                                PocketLength = 0;
                                PocketCounter = 0;
                                PocketFlag = 1;
                            }
                            else
                            {
                                PocketFlag = 2;
                            }
                            continue;
                        }

                        lowByte = bLow;
                        io.ReadSample(out bHight);
                        bytesToRead--;
                        if (PocketFlag == 0)
                        {
                            // Sample words arrive high byte first: 0x0F then 0xA0 gives 0x0FA0,
                            // which is 4000.
                            sampleBuf[i] = (Int16)(bHight + lowByte * 256);
                        }
                        else
                        {
                            // The pocket length arrives low byte first, the opposite of sample
                            // words: 0x12 then 0x00 gives 18, so PocketBytes is sized 16.
                            PocketLength = (Int16)(lowByte + bHight * 256);
                            PocketLength -= 2; // exclude CRC bytes
                            PocketBytes = new byte[PocketLength];
                            PocketCounter = 0;
                            PocketFlag = 2;
                            continue;
                        }
                        
                        // Register words (top four bits 0xE) and status words (high byte 0xCF) are
                        // decoded here and also stay in sampleBuf, so Draw receives them too.
                        if ((sampleBuf[i] & 0xF000) == 0xE000)
                        {
                            decodeDeviceRegistry(sampleBuf[i]);
                        }
                        if ((sampleBuf[i] & 0xFF00) == 0xCF00) // 52992
                        {
                            decodeDeviceStatus(sampleBuf[i]);
                        }
                        i++;                        
                    }
                    
                    if (recordView != null && !bBreak)
                    {  
                        // Draw receives the i words read, without the zero tail, and
                        // serviceChannel by reference. res is the divisor Draw returns for turning
                        // the sample count into counter steps.
                        Array.Resize(ref sampleBuf, i);
                        Int32 res = recordView.Draw(sampleBuf, ref serviceChannel);
                        if (res > 0 )
                        {
                            // Words read are divided by Draw's result into steps: 20 words with a
                            // result of 4 add 5 steps. Steps always count toward trends, toward
                            // counterOxyData once recording has begun, and toward counterOffset
                            // and fragmentSize only while a fragment is being recorded.
                            Int16 a = (Int16)(i / res);
                            counterForTrends += a;
                            if( recordView.document.IsRecordRunned )
                            {
                                counterOxyData += a;
                                if ((counterFragment > 0) && (Config.Status == Config.RecordStatus.Record))
                                {
                                    counterOffset += a;
                                    fragmentSize += a;
                                }
                            }
                            if( recordView.document.IsRecordRunned )
                                showTimeInfo();
                        }

                        // A trend tick happens once counterForTrends reaches SamplingRate; steps
                        // past it are not carried over, so 98 plus 5 restarts at 0. The trend is
                        // stored only after the first Record, while plots and panel update in any
                        // case.
                        if (counterForTrends >= recordView.document.Header.SamplingRate)
                        {
                            if (counterFragment > 0)
                            {
                                recordView.document.AddTrend(lastPulse, lastSatur, lastPI);
                            }
                            recordView.plotPulse.AddNewValue(lastPulse);
                            paramPanel.ShowCurrentPulse(lastPulse);
                            recordView.plotSatur.AddNewValue(lastSatur);
                            paramPanel.ShowCurrentSatur(lastSatur);
                            recordView.plotPerfusion.AddNewValue(lastPI);
                            paramPanel.ShowCurrentPerfusion(lastPI);
                            counterForTrends = 0;
                        }
                    }
                }
                // Only the first timeout acts: it shows a no-data state in the status bar and
                // panel and, during Monitor or Record, in messageDlg. Later timeouts are ignored
                // until data arrives again. During a device search findDlg.FAIL is called on every
                // timeout.
                if (m.Msg == Win32.WM_USER_TIMEOUT)
                {
                    if (Config.IsFindingDevices)
                    {
                        findDlg.FAIL();                       
                    }

                    if (!bShowTimeoutDlg)
                    {
                        bShowTimeoutDlg = true;
                        showStatusText("Нет данных", SystemIcons.Warning);
                        paramPanel.SetTexts("Нет данных", true, Color.Red, false, Properties.Resources.stringNoData);
                        if (Config.Status == Config.RecordStatus.Monitor ||
                                            Config.Status == Config.RecordStatus.Record)
                        {
                            messageDlg.Show("Нет данных. Проверьте подключение кабеля к компьютеру,"+
                            " порт подключения или включите питание прибора.", SystemIcons.Warning, MessageBoxButtons.OKCancel);
                        }
                    }
                }
                // Posted by decodeDeviceStatus for a missing or faulty sensor. The dialog shows
                // only during acquisition, while lastPI is zeroed either way so the next trend
                // tick records 0.
                if (m.Msg == Win32.WM_USER_NOSENSOR)
                {
                    if (Config.Status == Config.RecordStatus.Monitor ||
                        Config.Status == Config.RecordStatus.Record)
                    {
                        messageDlg.Show("Отсутствует или неисправен датчик. " + 
                            "Проверьте подключение датчика к корпусу прибора.", SystemIcons.Error, MessageBoxButtons.OK);
                    }
                    lastPI = 0;
                }
                // Same handling as the sensor case, for the no-patient status.
                if (m.Msg == Win32.WM_USER_NOPATIENT)
                {
                    if (Config.Status == Config.RecordStatus.Monitor ||
                        Config.Status == Config.RecordStatus.Record)
                    {
                        messageDlg.Show("Пациент отсутствует. Проверьте положение датчика на пальце пациента.", 
                            SystemIcons.Warning, MessageBoxButtons.OK);
                    }
                    lastPI = 0;
                }
                // Both battery messages come from decodeDeviceStatus and show messageDlg whatever
                // the acquisition state.
                if (m.Msg == Win32.WM_USER_BATTERY10)
                {
                    messageDlg.Show("Внимание! Низкий заряд батареи. Замените батарею в ближайшее время.",
                        SystemIcons.Warning, MessageBoxButtons.OK);
                }
                if (m.Msg == Win32.WM_USER_BATTERY2)
                {
                    messageDlg.Show("Батарея полностью разряжена. Замените батарею для продолжения работы.", 
                        SystemIcons.Error, MessageBoxButtons.OK);
                }
                // Carries a start-up request through a global atom. WParam 0 means read
                // PatData.dat. Otherwise the atom's text is read, the atom deleted and the
                // lower-cased text picks the mode: "-new" runs mode 1, "-mdbs" mode -10, and any
                // other text is opened as a study path. The window is then brought to the front by
                // toggling TopMost.
                if (m.Msg == Win32.WM_USER_ATOM)
                {
                    Int32 atom = (Int32)m.WParam;
                    if (atom == 0)
                    {
                        createDocFromPatDataFile();
                    }
                    else
                    {
                        StringBuilder strName = new StringBuilder(255);
                        // The buffer takes up to 255 characters of the atom name.
                        Win32.GlobalGetAtomName(atom, strName, strName.Capacity);
                        Win32.GlobalDeleteAtom(atom);
                        if (strName.Length > 0)
                        {
                            string strTmp = strName.ToString().ToLower();
                            if (strTmp == "-new")
                            {
                                this.runStatus = 1;
                                this.selectMode();
                            }
                            else if (strTmp == "-mdbs")
                            {
                                this.runStatus = -10;
                                this.selectMode();
                            }
                            else if (!strTmp.Equals(""))
                            {
                                this.fileName = strTmp;
                                this.runStatus = 2;
                                this.selectMode();
                            }
                        }
                        this.TopMost = true;
                        this.Show();
                        this.TopMost = false;
                    }                    
                }

                // Returning before base.WndProc with Result 0 swallows requests to start the
                // screen saver or power down the monitor.
                if (m.Msg == Win32.WM_SYSCOMMAND)
                {
                    if (((Int32)m.WParam == Win32.SC_MONITORPOWER) ||
                        ((Int32)m.WParam == Win32.SC_SCREENSAVE))
                    {
				        m.Result   = (System.IntPtr)0;
				        return;
                    }
                }
                // Answering the suspend query with BROADCAST_QUERY_DENY asks the system not to
                // suspend.
                if (m.Msg == Win32.WM_POWERBROADCAST)
                {
                    if ((Int32)m.WParam == Win32.PBT_APMQUERYSUSPEND)
                    {
				        m.Result   = Win32.BROADCAST_QUERY_DENY;
				        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception drops pocket state so the next batch starts clean and is shown in
                // a message; the message still goes on to base.WndProc.
                PocketFlag = 0;
                PocketLength = 0;
                PocketCounter = 0;
                MessageBox.Show(this + " WndProc() Exception: " + e.Message);
            }
            // Reached by every message except the early returns above: data during a device
            // search, data with io null, and the refused power requests.
            base.WndProc( ref m );
        }

        /// <summary>
        /// Splits a register word into its high byte, which selects the register, and its low byte,
        /// the value. The word is an Int16, so these high bytes are negative and the case labels
        /// use unchecked casts. Example: 0xE162 sets lastSatur to 98 and adds 2 to serviceChannel.
        /// </summary>
        private void decodeDeviceRegistry(Int16 sample)
        {
            Int16 high = (Int16)(sample & 0xFF00);
            // Masking after the Int16 widens to int keeps only the low eight bits, so low is 0 to
            // 255 and never negative.
            Int16 low = (Int16)(sample & 0xFF);
            switch (high)
            {
                case unchecked((Int16)0xE000):
                    lastPulse = low;
                    paramPanel.ShowCurrentPulse(low);
                    serviceChannel++;
                    break;
                case unchecked((Int16)0xE100):
                    lastSatur = low;
                    paramPanel.ShowCurrentSatur(low);
                    serviceChannel += 2 ;
                    break;
                case unchecked((Int16)0xEE00):
                    lastPI = low;
                    paramPanel.ShowCurrentPerfusion(low);
                    serviceChannel += 4;
                    break;
                case unchecked((Int16)0xEC00):
                    deviceKeyPressed(low);
                    break;
                // Low value 1 resets pocket state before the dialog is told loading has begun; 2
                // tells it loading has finished. Other values do nothing.
                case unchecked((Int16)0xEF00):
                    if (low == 1)
                    {
                        // First trends byte = 0x01 
                        PocketFlag = 0;
                        PocketLength = 0;
                        PocketCounter = 0;
                        loadTrendsDlg.TrendsLoading();
                    }
                    if (low == 2)
                    {
                        // First trends byte = 0x02 
                        loadTrendsDlg.TrendsLoaded();
                    } 
                    break;
            }
            return;
        }

        /// <summary>
        /// Maps a status word to status-bar text and icon. Several cases beep unless
        /// Config.NoSoundError is set, clear the panel, and post a follow-up message that WndProc
        /// handles after the current batch. Words not listed leave strStatus empty, so
        /// showStatusText changes nothing. The result is always true.
        /// </summary>
        private bool decodeDeviceStatus(Int16 value)
        {
            String strStatus = "";
            Icon icon = null;
            
            switch (value)
            {
                // Both 0xCF00 and 0xCF03 count as OK and hide messageDlg.
                case unchecked((Int16)0xCF00):
                case unchecked((Int16)0xCF03):
                    strStatus = "Ок";
                    icon = System.Drawing.SystemIcons.Information;
                    messageDlg.Hide();
                    break;
                case unchecked((Int16)0xCF01):
                    strStatus = "Нет датчика";
                    icon = System.Drawing.SystemIcons.Error;
                    if (!Config.NoSoundError)
                    {
                        paramPanel.alarms.Beep(750, 1000);
                    }
                    paramPanel.Clear(false);
                    Win32.PostMessage(this.Handle, Win32.WM_USER_NOSENSOR, 0, 0);
                    break;
                case unchecked((Int16)0xCF02):
                    strStatus = "Нет пациента";
                    icon = System.Drawing.SystemIcons.Warning;
                    if (!Config.NoSoundError)
                    {
                        paramPanel.alarms.Beep(750, 1000);
                    }
                    paramPanel.Clear(false);
                    Win32.PostMessage(this.Handle, Win32.WM_USER_NOPATIENT, 0, 0);
                    break;
                case unchecked((Int16)0xCF04):
                    strStatus = "Неисправен датчик";
                    icon = System.Drawing.SystemIcons.Error;
                    if (!Config.NoSoundError)
                    {
                        paramPanel.alarms.Beep(1000, 1000);
                    }
                    paramPanel.Clear(false);
                    Win32.PostMessage(this.Handle, Win32.WM_USER_NOSENSOR, 0, 0);
                    break;
                case unchecked((Int16)0xCF05):
                    strStatus = "Неизвестная ошибка";
                    paramPanel.Clear(false);
                    icon = System.Drawing.SystemIcons.Error;
                    break;
                case unchecked((Int16)0xCF06):
                    strStatus = "Ошибка передачи команды";
                    icon = System.Drawing.SystemIcons.Error;
                    break;
                case unchecked((Int16)0xCF07):
                    strStatus = "Заряд батареи 20% и меньше";
                    icon = System.Drawing.SystemIcons.Warning;
                    break;
                case unchecked((Int16)0xCF08):
                    strStatus = "Заряд батареи 10% и меньше";
                    icon = System.Drawing.SystemIcons.Warning;
                    if (!Config.NoSoundError)
                    {
                        paramPanel.alarms.Beep(500, 1000);
                    }
                    Win32.PostMessage(this.Handle, Win32.WM_USER_BATTERY10, 0, 0);
                    break;
                case unchecked((Int16)0xCF09):
                    strStatus = "Заряд батареи 2% и меньше";
                    icon = System.Drawing.SystemIcons.Error;
                    if (!Config.NoSoundError)
                    {
                        paramPanel.alarms.Beep(1200, 1000);
                    }
                    Win32.PostMessage(this.Handle, Win32.WM_USER_BATTERY2, 0, 0);
                    break;
                case unchecked((Int16)0xCFFF):
                    strStatus = "Рестарт";
                    paramPanel.Clear(false);
                    icon = System.Drawing.SystemIcons.Warning;
                    break;
            }
            showStatusText(strStatus, icon);
            return true;
        }

        /// <summary>
        /// Acts on a complete pocket by its first byte. Command 1 is dropped, 2 goes whole to
        /// loadTrendsDlg, 3 copies alarm limits into Config, and 4 and 5 fill deviceInfoDlg.
        /// Setting PocketLength to 0 marks the pocket consumed. A pocket shorter than a command's
        /// fields throws, and the catch shows the exception.
        /// </summary>
        private void decodePocket()
        {
            try
            {
                // PocketBytes[0] = command id
                byte command = PocketBytes[0];
                if (command == 1)
                {
                    PocketLength = 0;
                }
                if (command == 2)
                {
                    loadTrendsDlg.AddTrend(PocketBytes);
                    PocketLength = 0;
                }
                // Bytes 3 to 6 are the lower and upper saturation limits and the lower and upper
                // pulse limits; the panel reloads from Config, and saveOptions writes them on the
                // next save.
                if (command == 3 &&
                                    PocketBytes.GetLength(0) > 6)
                {
                    // Update alarms value from device
                    Config.SaturDownAlarm = PocketBytes[3];
                    Config.SaturUpAlarm = PocketBytes[4];
                    Config.PulseDownAlarm = PocketBytes[5];
                    Config.PulseUpAlarm = PocketBytes[6];
                    paramPanel.SetSettingsFromConfig();
                    PocketLength = 0;
                }
                if (command == 4)
                {
                    // Get device program version
                    Int16 dev_progVersion = (Int16)(PocketBytes[4] + PocketBytes[5] * 256);
                    // The version number is bytes 4 and 5, low byte first; bytes 2 and 3 are
                    // passed as they are.
                    deviceInfoDlg.SetDeviceProgramVersion(PocketBytes[2], PocketBytes[3], dev_progVersion);

                    // Get processor type
                    char[] procType = new char[8];
                    // Bytes 6 to 13 become the eight-character processor type and bytes 14 to 25
                    // the twelve-character build date, so this command needs at least 26 payload
                    // bytes.
                    for (int i = 0; i < 8; i++)
                    {
                        procType[i] = Convert.ToChar(PocketBytes[6+i]);
                    }
                    deviceInfoDlg.SetDeviceProcessorType(procType);

                    // Get date of compiling device's program
                    char[] progDate = new char[12];
                    for (int i = 0; i < 12; i++)
                    {
                        progDate[i] = Convert.ToChar(PocketBytes[14 + i]);
                    }
                    deviceInfoDlg.SetDeviceProgramCreateDate(progDate);
                    PocketLength = 0;
                }
                if (command == 5)
                {
                    // Get device number
                    Int16 dev_Num = (Int16)(PocketBytes[18] + PocketBytes[19] * 256);
                    // On USB the serial reported by io replaces the number read from bytes 18 and
                    // 19.
                    if (io != null && Config.CurrentPort == "USB")
                    {
                        deviceInfoDlg.SetDeviceNumber(Win32.CharArrayToString(io.USBSerial, true));
                    }
                    else
                    {
                        deviceInfoDlg.SetDeviceNumber(dev_Num.ToString());
                    }
                    
                    // Get device work time after start
                    Int32 dev_WorkTime = BitConverter.ToInt32(PocketBytes, 2);
                    // Both times are four-byte integers at offsets 2 and 6, read by BitConverter
                    // in the machine's byte order, low byte first on little-endian machines.
                    deviceInfoDlg.SetDeviceWorkTime(dev_WorkTime);

                    // Get device work time with patient after start
                    Int32 dev_WorkTimeWithPatient = BitConverter.ToInt32(PocketBytes, 6);
                    deviceInfoDlg.SetDeviceWorkTimeWithPatient(dev_WorkTimeWithPatient);
                    PocketLength = 0;
                    // Get device rest time before restart
                    if (io != null || io.IsOpen())
                    {
                        // After a 100 ms pause a second two-byte request is sent; its reply comes
                        // back through WndProc like any other pocket.
                        Thread.Sleep(100);
                        byte[] buf2;
                        buf2 = new byte[] 
                            { 0xEF, 0x04 };
                        io.SendCommand(buf2);
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show(this + " decodePocket() Exception: " + e.Message);
            }
        }

        /// <summary>
        /// Empty text leaves the label unchanged; every caller that passes text also passes an
        /// icon, which is drawn as a bitmap.
        /// </summary>
        private void showStatusText(string message, Icon icon)
        {
            if (message.Equals(""))
            {
                return;
            }
            statusLabelDevice.Text = " Статус прибора: " + message;
            statusLabelDevice.Image = icon.ToBitmap();
        }

        /// <summary>
        /// Updates the record length and fragment count in the status bar, but only when the
        /// current document has samples; otherwise the previous text stays. A review document
        /// reports its stored fragment count, a record document the live counterFragment. WndProc
        /// calls it after each batch once recording has begun.
        /// </summary>
        private void showTimeInfo()
        {
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            if (doc.Header.SampleNmb > 0)
            {
                int fragCount = counterFragment;
                if (doc.IsOpenMode)
                {
                    fragCount = doc.Header.FragNmb;
                }
                DateTime recDateTime = new DateTime();
                recDateTime = recDateTime.AddSeconds(doc.Trends.Count * doc.Header.TrendsInterval);
                string infoString = "Размер записи: " + recDateTime.ToLongTimeString() + "; всего фрагментов - " + fragCount.ToString();
                statusLabelTime.Text = infoString;
            }
        }

        /// <summary>
        /// Обработка собитий полученных от прибора в пакете
        /// </summary>
        /// <param name="value"></param>
        private void deviceKeyPressed(Int16 value)
        {
            // Key value 0x80 from the device is handled like Escape and then shows the power-off
            // status; other values are ignored.
            if (value == 0x80)
            {
                ItemCommandStop(null);
                showStatusText("Питание выключено", SystemIcons.Information);
            }
        }

        private void soundMenuItem_Click(object sender, EventArgs e)
        {
            // These three handlers call io without a null check; the InputItems command keeps
            // their items disabled while io or recordView is missing.
            io.SoundOnOff();
        }

        private void restartMenuItem_Click(object sender, EventArgs e)
        {
            io.Restart();
        }

        private void powerOffMenuItem_Click(object sender, EventArgs e)
        {
            // Powers off the device first, then runs Stop, which may still ask whether to end the
            // study.
            io.PowerOff();
            ItemCommandStop(null);
            showStatusText("Питание выключено", SystemIcons.Information);
        }

        internal void SetMessageDlgFlag(bool flag)
        {
            // Lets other classes set or clear the timeout flag that WndProc reads.
            bShowTimeoutDlg = flag;
        }       

        #region declarations
        private void MenuSelect(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
        }

        private void menuBar_MenuDeactivate(object sender, EventArgs e)
        {
            // Restores the ready text in the tip label when the menu closes.
            statusLabelTips.Text = "Готов";
        }

        private void splitContainerMain_DoubleClick(object sender, EventArgs e)
        {
        }

        private void splitContainerRight_DoubleClick(object sender, EventArgs e)
        {
        }

        private void channelsMenuItem_Click(object sender, EventArgs e)
        {
            // Shared by all four channel items and reads every check mark each time:
            // viewKConstMenuItem drives channel 0, viewIKConstMenuItem 1, viewKVarMenuItem 2 and
            // viewIKVarMenuItem 3, the same mapping menuView_DropDownOpening reads back.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            doc.Channels[0].IsShowChannel = viewKConstMenuItem.Checked;
            doc.Channels[1].IsShowChannel = viewIKConstMenuItem.Checked;
            doc.Channels[2].IsShowChannel = viewKVarMenuItem.Checked;
            doc.Channels[3].IsShowChannel = viewIKVarMenuItem.Checked;
            View curView = GetActiveView();
            if (curView != null)
            {
                curView.plotOxy.ChannelChanged();
            }
        }

        private void viewOverlayMenuItem_Click(object sender, EventArgs e)
        {
            // Stores the overlay choice in the document's montage and asks the active plot to
            // redraw.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            doc.Montage.IsOverlayPlots = viewOverlayMenuItem.Checked;
            View curView = GetActiveView();
            if (curView != null)
            {               
                curView.plotOxy.OverlayChanged();
            }
        }

        private void optionsMenuItem_Click(object sender, EventArgs e)
        {
            // After OK everything the dialog may have changed is re-applied, and the options are
            // saved at once rather than at exit.
            OptionsDlg od = new OptionsDlg(this);
            od.ShowDialog();
            if(od.DialogResult == DialogResult.OK)
			{
				if( Config.XPStyle )
				{
					System.Windows.Forms.ToolStripManager.VisualStylesEnabled = true;
                    System.Windows.Forms.ToolStripManager.RenderMode = System.Windows.Forms.ToolStripManagerRenderMode.Professional;
				}
				else
				{
					System.Windows.Forms.ToolStripManager.VisualStylesEnabled = true;
					System.Windows.Forms.ToolStripManager.RenderMode = System.Windows.Forms.ToolStripManagerRenderMode.System;
				}

                // DragAndDrop controls grips and item reordering on both toolbars and the menu bar
                // together.
                if (Config.DragAndDrop)
                {
                    toolBarStandard.GripStyle = ToolStripGripStyle.Visible;
                    toolBarStandard.AllowItemReorder = true;
                    toolBarInput.GripStyle = ToolStripGripStyle.Visible;
                    toolBarInput.AllowItemReorder = true;
                    menuBar.GripStyle = ToolStripGripStyle.Visible;
                    menuBar.AllowItemReorder = true;
                }
                else
                {
                    toolBarStandard.GripStyle = ToolStripGripStyle.Hidden;
                    toolBarStandard.AllowItemReorder = false;
                    toolBarInput.GripStyle = ToolStripGripStyle.Hidden;
                    toolBarInput.AllowItemReorder = false;
                    menuBar.GripStyle = ToolStripGripStyle.Hidden;
                    menuBar.AllowItemReorder = false;
                }
                if (Config.MasterWindows)
                {
                    beginActionList.Show();
                }
                else
                {
                    beginActionList.Hide();
                }
                checkParamPanelVisible(true, paramPanel.Visible);

                View view = GetActiveView();
                if (view != null)
                {
                    view.SetFocus();
                    // Only a plot in review mode is redrawn here.
                    if (view.plotOxy.IsOpenMode)
                    {
                        view.plotOxy.Draw();
                    }
                }
                paramPanel.SetSettingsFromConfig();
                saveOptions();
            }
        }

        private void inputDeviceMenuItem_Click(object sender, EventArgs e)
        {
            // The same configuration dialog that checkDevice opens when the saved port is gone.
            InputDeviceSettings devDlg = new InputDeviceSettings();
            devDlg.mainFrm = this;
            devDlg.ShowDialog();
        }

        internal void SplitConfiguration(View view, int viewMode, bool showPI)
        {
            // Lays out a view for a view mode: plotOxy and splitContainerVert, which holds the
            // saturation and pulse plots, are placed in the two panels of splitContainerHorz, then
            // orientation, splitter distance and minimum panel sizes are set from the view size.
            // Mode 2 is the only one that puts the trend plots in Panel1 and plotOxy in Panel2.
            // Modes outside 1 to 6 place the controls but change no splitter settings.
            if (view == null)
            { 
                return;
            }

            int curWidth = 100;
            int curHeight = 100;

            Size s = new Size();
            s = view.Size;
            curWidth = s.Width;       
            curHeight = view.Size.Height;
            // With the perfusion toolbar shown its height is taken off the usable height; a zero
            // or negative size stops before anything is moved.
            if (showPI)
            {
                curHeight = curHeight - view.toolBarPI.Height;
            }
            if (curWidth <= 0 || curHeight <= 0)
            {
                return;
            }
            // Removing from both panels first makes the placement below independent of where the
            // controls were.
            view.splitContainerHorz.Panel1.Controls.Remove(view.plotOxy);
            view.splitContainerHorz.Panel2.Controls.Remove(view.plotOxy);
            view.splitContainerHorz.Panel1.Controls.Remove(view.splitContainerVert);
            view.splitContainerHorz.Panel2.Controls.Remove(view.splitContainerVert);
            if (viewMode == 2)
            {
                view.splitContainerHorz.Panel2.Controls.Add(view.plotOxy);
                view.splitContainerHorz.Panel1.Controls.Add(view.splitContainerVert);
            }
            else
            {
                view.splitContainerHorz.Panel1.Controls.Add(view.plotOxy);
                view.splitContainerHorz.Panel2.Controls.Add(view.splitContainerVert);
            }

            switch (viewMode)
            {
                case 1: // PULSE on TOP
                    view.splitContainerHorz.Panel1.Show();
                    view.splitContainerHorz.Panel2.Show();
                    view.splitContainerHorz.Orientation = Orientation.Horizontal;
                    // Worked example for an 800 by 600 view with a 25-pixel perfusion toolbar:
                    // height 575, horizontal splitter at 2*575/3-32 = 351, panel minimums of 143,
                    // vertical splitter at 400 with minimums of 200.
                    view.splitContainerHorz.SplitterDistance = (int)(2 * curHeight / 3 - 32);
                    view.splitContainerHorz.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.Orientation = Orientation.Vertical;
                    view.splitContainerVert.SplitterDistance = (int)(curWidth / 2);
                    view.splitContainerVert.Panel1MinSize = (int)(curWidth / 4);
                    view.splitContainerVert.Panel2MinSize = (int)(curWidth / 4);
                    view.splitContainerHorz.IsSplitterFixed = false;
                    break;
                case 2: // OXY on TOP
                    view.splitContainerHorz.Panel1.Show();
                    view.splitContainerHorz.Panel2.Show();
                    view.splitContainerHorz.Orientation = Orientation.Horizontal;
                    view.splitContainerHorz.SplitterDistance = (int)(2 * curHeight / 3 - 32);
                    view.splitContainerHorz.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.Orientation = Orientation.Vertical;
                    view.splitContainerVert.SplitterDistance = (int)(curWidth / 2);
                    view.splitContainerVert.Panel1MinSize = (int)(curWidth / 4);
                    view.splitContainerVert.Panel2MinSize = (int)(curWidth / 4);
                    view.splitContainerHorz.IsSplitterFixed = false;
                    break;
                case 3: // OXY + PULSE + SATUR
                    view.splitContainerHorz.Panel1.Show();
                    view.splitContainerHorz.Panel2.Show();
                    view.splitContainerHorz.Orientation = Orientation.Horizontal;
                    view.splitContainerHorz.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.SplitterDistance = (int)(curHeight / 3);
                    view.splitContainerVert.Orientation = Orientation.Horizontal;
                    view.splitContainerVert.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.SplitterDistance = (int)(curHeight / 3);
                    view.splitContainerHorz.IsSplitterFixed = false;
                    break;
                case 4: // PULSE on TOP / SATUR on BOTTOM
                    view.splitContainerHorz.Orientation = Orientation.Horizontal;
                    // Mode 4 hides Panel1, which holds plotOxy here, and fixes the splitter, so
                    // only the stacked trend plots show.
                    view.splitContainerHorz.Panel1MinSize = 0;
                    view.splitContainerHorz.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.SplitterDistance = 0;             
                    view.splitContainerHorz.Panel1.Hide();
                    view.splitContainerHorz.Panel2.Show();                    
                    view.splitContainerVert.Orientation = Orientation.Horizontal;
                    view.splitContainerVert.SplitterDistance = (int)(curHeight / 2);
                    view.splitContainerVert.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.IsSplitterFixed = true;
                    break;
                case 5: // ONLY OXY
                    // Mode 5 hides Panel2 with the trend plots and puts the splitter at the full
                    // height, so only plotOxy shows.
                    view.splitContainerHorz.Panel1.Show();
                    view.splitContainerHorz.Orientation = Orientation.Horizontal;
                    view.splitContainerHorz.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.Panel2MinSize = 0;
                    view.splitContainerHorz.SplitterDistance = (int)(curHeight);
                    view.splitContainerHorz.Panel2.Hide();
                    view.splitContainerHorz.IsSplitterFixed = true;
                    break;
                case 6: // SATUR on RIGHT
                    view.splitContainerHorz.Panel1.Show();
                    view.splitContainerHorz.Panel2.Show();
                    // Mode 6 splits left and right: plotOxy takes two thirds of the width, 533 of
                    // 800, and the trend plots are stacked on the right.
                    view.splitContainerHorz.Orientation = Orientation.Vertical;                    
                    view.splitContainerHorz.SplitterDistance = (int)(2 * curWidth / 3);
                    view.splitContainerHorz.Panel1MinSize = (int)(curWidth / 4);
                    view.splitContainerHorz.Panel2MinSize = (int)(curWidth / 4);                    
                    view.splitContainerVert.Orientation = Orientation.Horizontal;
                    view.splitContainerVert.SplitterDistance = (int)(curHeight / 2);
                    view.splitContainerVert.Panel1MinSize = (int)(curHeight / 4);
                    view.splitContainerVert.Panel2MinSize = (int)(curHeight / 4);
                    view.splitContainerHorz.IsSplitterFixed = false;
                    break;
            }
        }

        private void tabControl_Selected(object sender, TabControlEventArgs e)
        {
            tabSelected();
        }

		private void helpToolButton_Click(object sender, System.EventArgs e)
		{
			// The help toolbar button opens the about box.
			this.aboutMenuItem_Click(this, EventArgs.Empty);
		}

        private void saveOptions()
        {
            string strVersion = Application.ProductVersion;
            int first = strVersion.LastIndexOf('.');
            strVersion = strVersion.Remove(first, strVersion.Length - first); // remove 4th 
            first = strVersion.LastIndexOf('.');
            strVersion = strVersion.Remove(first, strVersion.Length - first); // remove build
            // CreateSubKey opens the key, or creates it when the installer has not.
            RegistryKey rk = Registry.CurrentUser.CreateSubKey(@"Software\Ralvidor\WinOxy\" + strVersion);
            rk.SetValue("SamplingRate", Config.SamplingRate);
            rk.SetValue("CurrentPort", Config.CurrentPort);
            rk.SetValue("MonitorSize", Config.MonitorSize);
            rk.SetValue("Santimetr", Config.Santimetr);
            rk.SetValue("ViewMode", Config.ViewMode);
            rk.SetValue("AntiAlyasing", Config.AntiAlyasing);
            rk.SetValue("XPStyle", Config.XPStyle);
            rk.SetValue("DragAndDrop", Config.DragAndDrop);
            rk.SetValue("MasterWindows", Config.MasterWindows);
            rk.SetValue("ParamPanelShow", Config.ParamPanelShow);
            rk.SetValue("PerfusionPanelShow", Config.PerfusionPanelShow);
            rk.SetValue("OpacityParamPanel", Config.OpacityParamPanel);
            rk.SetValue("SaveTrends", Config.SaveTrends);
            rk.SetValue("SaveOxyData", Config.SaveOxyData);
            rk.SetValue("IsolineCorrection", Config.IsolineCorrection);
            rk.SetValue("IsolineCorrectionInterval", Config.IsolineCorrectionInterval);
            rk.SetValue("ShowKConstCnannel", Config.ShowKConstCnannel);
            rk.SetValue("ShowIKConstCnannel", Config.ShowIKConstCnannel);
            rk.SetValue("ShowKVarCnannel", Config.ShowKVarCnannel);
            rk.SetValue("ShowIKVarCnannel", Config.ShowIKVarCnannel);
            rk.SetValue("KConstCnannelColor", Config.KConstCnannelColor);
            rk.SetValue("IKConstCnannelColor", Config.IKConstCnannelColor);
            rk.SetValue("KVarCnannelColor", Config.KVarCnannelColor);
            rk.SetValue("IKVarCnannelColor", Config.IKVarCnannelColor);
            rk.SetValue("PulseColor", Config.PulseColor);
            rk.SetValue("PulseViewType", Config.PulseViewType);
            rk.SetValue("SaturColor", Config.SaturColor);
            rk.SetValue("SaturViewType", Config.SaturViewType);
            rk.SetValue("OverlayPlots", Config.OverlayPlots);
            rk.SetValue("ClippingPlots", Config.ClippingPlots);
            rk.SetValue("ShowTrendsLabel", Config.ShowTrendsLabel);
            rk.SetValue("GainCode", Config.GainCode);
            rk.SetValue("SpeedCode", Config.SpeedCode);
            rk.SetValue("SyncAlarms", Config.SyncAlarms);
            rk.SetValue("SaturAlarm", Config.SaturAlarm);
            rk.SetValue("SaturUpAlarm", Config.SaturUpAlarm);
            rk.SetValue("SaturDownAlarm", Config.SaturDownAlarm);
            rk.SetValue("PulseAlarm", Config.PulseAlarm);
            rk.SetValue("PulseUpAlarm", Config.PulseUpAlarm);
            rk.SetValue("PulseDownAlarm", Config.PulseDownAlarm);
            rk.SetValue("NoSoundError", Config.NoSoundError);
            rk.Close();
        }

        private void loadOptions()
        {
            // Reads the key saveOptions writes; defaults apply only to missing values. OpenSubKey
            // returns null when the key does not exist, and the first GetValue then throws, which
            // the constructor catches, so Config keeps its earlier values. An integer option
            // stored as another type makes its cast throw the same way.
            string strVersion = Application.ProductVersion;
            int first = strVersion.LastIndexOf('.');
            strVersion = strVersion.Remove(first, strVersion.Length - first); // remove 4th 
            first = strVersion.LastIndexOf('.');
            strVersion = strVersion.Remove(first, strVersion.Length - first); // remove build
            RegistryKey rk = Registry.CurrentUser.OpenSubKey(@"Software\Ralvidor\WinOxy\" + strVersion, true);
            Config.SamplingRate = (int)rk.GetValue("SamplingRate", 100);
            Config.CurrentPort = (string)rk.GetValue("CurrentPort", "");
            Config.MonitorSize = (int)rk.GetValue("MonitorSize", 3);
            Config.Santimetr = (int)rk.GetValue("Santimetr", 30);
            Config.ViewMode = (int)rk.GetValue("ViewMode", 2);
            Config.AntiAlyasing = getBoolValue(rk,"AntiAlyasing", true);
            Config.XPStyle = getBoolValue(rk,"XPStyle", true);
            Config.DragAndDrop = getBoolValue(rk,"DragAndDrop", true);
            Config.MasterWindows = getBoolValue(rk,"MasterWindows", true);
            Config.ParamPanelShow = (int)rk.GetValue("ParamPanelShow", 2);
            Config.PerfusionPanelShow = (int)rk.GetValue("PerfusionPanelShow", 2);
            Config.OpacityParamPanel = (int)rk.GetValue("OpacityParamPanel", 90);
            Config.SaveTrends = getBoolValue(rk,"SaveTrends", true);
            Config.SaveOxyData = getBoolValue(rk,"SaveOxyData", true);
            Config.IsolineCorrection = getBoolValue(rk,"IsolineCorrection", true);
            Config.IsolineCorrectionInterval = (int)rk.GetValue("IsolineCorrectionInterval", 250);
            Config.ShowKConstCnannel = getBoolValue(rk,"ShowKConstCnannel", false);
            Config.ShowIKConstCnannel = getBoolValue(rk,"ShowIKConstCnannel", false);
            Config.ShowKVarCnannel = getBoolValue(rk,"ShowKVarCnannel", false);
            Config.ShowIKVarCnannel = getBoolValue(rk,"ShowIKVarCnannel", true);
            Config.KConstCnannelColor = (int)rk.GetValue("KConstCnannelColor", Color.Purple.ToArgb());
            Config.IKConstCnannelColor = (int)rk.GetValue("IKConstCnannelColor", Color.Blue.ToArgb());
            Config.KVarCnannelColor = (int)rk.GetValue("KVarCnannelColor", Color.Green.ToArgb());
            Config.IKVarCnannelColor = (int)rk.GetValue("IKVarCnannelColor", Color.Red.ToArgb());
            Config.PulseColor = (int)rk.GetValue("PulseColor", Color.Blue.ToArgb());
            Config.PulseViewType = (int)rk.GetValue("PulseViewType", 0);
            Config.SaturColor = (int)rk.GetValue("SaturColor", Color.Blue.ToArgb());
            Config.SaturViewType = (int)rk.GetValue("SaturViewType", 0);
            Config.OverlayPlots = getBoolValue(rk,"OverlayPlots", false);
            Config.ClippingPlots = getBoolValue(rk, "ClippingPlots", false);
            Config.ShowTrendsLabel = getBoolValue(rk,"ShowTrendsLabel", false);
            Config.GainCode = (int)rk.GetValue("GainCode", 5);
            Config.SpeedCode = (int)rk.GetValue("SpeedCode", 1);
            Config.SyncAlarms = getBoolValue(rk,"SyncAlarms", true);
            Config.SaturAlarm = getBoolValue(rk,"SaturAlarm", true);
            Config.SaturUpAlarm = (int)rk.GetValue("SaturUpAlarm", 99);
            Config.SaturDownAlarm = (int)rk.GetValue("SaturDownAlarm", 85);
            Config.PulseAlarm = getBoolValue(rk,"PulseAlarm", true);
            Config.PulseUpAlarm = (int)rk.GetValue("PulseUpAlarm", 110);
            Config.PulseDownAlarm = (int)rk.GetValue("PulseDownAlarm", 55);
            Config.NoSoundError = getBoolValue(rk,"NoSoundError", false);
            rk.Close();
        }

        private bool getBoolValue(RegistryKey rk, string name, bool defaultValue)
        {
            // Accepts "True", "true", "False" or "false" and returns the default for any other
            // text, such as "TRUE". A value stored as a number makes the string cast throw.
            string sValue = (string)rk.GetValue(name, defaultValue.ToString());
            if (sValue.Equals("True") || sValue.Equals("true"))
            {
                return true;
            }
            else if (sValue.Equals("False") || sValue.Equals("false"))
            {
                return false;
            }
            else
            { 
                return defaultValue;
            }
        }
     
        internal void WindowsConfig()
        {
            // Entry point for other classes; the handler does not use its sender or event
            // arguments.
            viewWindowsConfigMenuItem_Click(null, null);
        }

        private void viewWindowsConfigMenuItem_Click(object sender, EventArgs e)
        {
            // Passes the current mode and the trends-only flag to the dialog, stores the chosen
            // mode on the document, then lays out the active view with its current perfusion
            // toolbar state.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            WindowsConfigDlg wcd = new WindowsConfigDlg(doc.Montage.ViewMode, doc.Header.IsOnlyTrends);
            if (wcd.ShowDialog() == DialogResult.OK)
            {
                doc.Montage.ViewMode = wcd.SelectedItem;
                View curView = GetActiveView();
                if (curView == null)
                {
                    return;
                }
                SplitConfiguration(curView, wcd.SelectedItem, curView.toolBarPI.Visible);                
            }
        }

        internal void PlotColorsConfig()
        {
            // Entry point for other classes, like WindowsConfig.
            viewPlotColorsMenuItem_Click(null, null);
        }

        private void viewPlotColorsMenuItem_Click(object sender, EventArgs e)
        {
            // Redraws only the plots whose colors the dialog reports as changed.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            PlotColorsDlg pcd = new PlotColorsDlg(doc);
            if (pcd.ShowDialog() == DialogResult.OK)
            {
                View curView = GetActiveView();    
                if (curView == null)
                {
                    return;
                }

                if (pcd.ChangeOxyColor)
                {
                    curView.plotOxy.UpdatePlot(doc);
                }
                if (pcd.ChangePulseColor)
                {
                    curView.plotPulse.UpdatePlot(doc, false);
                }
                if (pcd.ChangeSaturColor)
                {
                    curView.plotSatur.UpdatePlot(doc, false);                
                }
            }
        }

        private void menuView_DropDownOpening(object sender, EventArgs e)
        {
            // Before the View menu opens, channel and overlay check marks are copied from the
            // current document, using the same channel indexes as channelsMenuItem_Click; with no
            // document they keep their previous state.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            viewKConstMenuItem.Checked = doc.Channels[0].IsShowChannel;
            viewIKConstMenuItem.Checked = doc.Channels[1].IsShowChannel;
            viewKVarMenuItem.Checked = doc.Channels[2].IsShowChannel;
            viewIKVarMenuItem.Checked = doc.Channels[3].IsShowChannel;
            viewOverlayMenuItem.Checked = doc.Montage.IsOverlayPlots;
        }

        #region conclusion declarations
        private void conclusionNewMenuItem_Click(object sender, EventArgs e)
        {
            conclusionCreateNew(true);
        }

        private void conclusionOpenMenuItem_Click(object sender, EventArgs e)
        {
            // Opens an existing conclusion with its associated program or offers to create one.
            // Example: a study at invA1B2.oxy looks for invA1B2.doc in the same folder.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            string conclusionPath = doc.DocPath;
            // The conclusion path is the study path with .doc in place of its extension.
            conclusionPath = Path.ChangeExtension(conclusionPath, @".doc");
            if (File.Exists(conclusionPath))
            {
                Process.Start(conclusionPath);
            }
            else
            {
                conclusionCreateNew(true);
            }
        }

        private bool conclusionCreateNew(bool isRun)
        {
            // Copies Template.doc from the program folder to the study's .doc path, overwriting
            // it, and opens the copy when isRun is set. Returns false only with no document or no
            // template; answering No returns true. A failed copy is reported and the open is still
            // attempted.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return false;
            }
            DialogResult dr = MessageBox.Show("Создать новый файл заключения?", Properties.Resources.stringWinOxy,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question);
            if (dr == DialogResult.Yes)
            {
                // The @ before Application is a verbatim-identifier prefix and does not change the
                // expression.
                string conclusionPath = @Application.StartupPath + @"\Template.doc";
                FileInfo newFile = new FileInfo(conclusionPath);
                if (newFile.Exists)
                {
                    string destPath = doc.DocPath;
                    destPath = Path.ChangeExtension(destPath, @".doc");
                    try
                    {
                        newFile.CopyTo(destPath, true);
                    }
                    catch (IOException)
                    { 
                        MessageBox.Show("Ошибка создания нового заключения. " +
                            "Возможно заключение уже открыто для редактирования.",
                            Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    }
                    if (isRun)
                    {
                        Process.Start(destPath);
                    }
                }
                else
                {
                    MessageBox.Show("Шаблон заключения врача отсутствует. Создайте шаблон при помощи команды " +
                        "\"Заключение - Шаблон заключения...\"", Properties.Resources.stringWinOxy,
                        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            return true;
        }

        private void conclusionAddPatientMenuItem_Click(object sender, EventArgs e)
        {    
            // Appends the patient card to the study's conclusion, creating it from the template
            // first when it is missing. A running Word instance is reused or a new one started;
            // the document is opened, the text appended and the window shown, but nothing is saved
            // here.
            Document doc = GetCurrentDocument();
            if (doc == null)
            {
                return;
            }
            string conclusionPath = doc.DocPath;
            conclusionPath = Path.ChangeExtension(conclusionPath, @".doc");
            if (!File.Exists(conclusionPath))
            {
                if (!conclusionCreateNew(false))
                {
                    return;
                }
            }

            // Save the current culture and change it to en-US culture.
            System.Globalization.CultureInfo ci = Thread.CurrentThread.CurrentCulture;
            // Restored in finally, so the thread returns to its own culture even when a Word call
            // throws.
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("en-US");

            try
            {
                object doNotSaveChanges = false;
                object missing = Missing.Value;
                object patient = conclusionPath;
                object iTrue = true;
                object start = Microsoft.Office.Interop.Word.WdCollapseDirection.wdCollapseStart;

                Microsoft.Office.Interop.Word.Application wordApp = getActiveWord();
                if (wordApp == null)
                {
                    wordApp = new Microsoft.Office.Interop.Word.ApplicationClass();
                }
                // In Documents.Open the third argument is ReadOnly, passed false, and the twelfth
                // is Visible, passed true; the others keep Word's defaults through Missing.Value.
                Microsoft.Office.Interop.Word.Document wordDoc = wordApp.Documents.Open(
                    ref patient, ref missing, ref doNotSaveChanges,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref iTrue,
                    ref missing, ref missing, ref missing, ref missing);

                wordDoc.Content.Collapse(ref start);
                // Each Content call gives the range of the whole document, so InsertParagraphAfter
                // and InsertAfter add at its end: two empty paragraphs, then one line per field.
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertAfter("ФИО: " + Win32.CharArrayToString(doc.Investigation.PatName, false));
                wordDoc.Content.InsertParagraphAfter();
                // Dates use the fixed pattern dd.MM.yyyy; only the study time written below
                // follows the en-US short time format set above.
                wordDoc.Content.InsertAfter("Дата рождения: " + doc.Investigation.PatBorn.ToString("dd.MM.yyyy"));
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertAfter("Пол: " + Win32.CharArrayToString(doc.Investigation.PatGender, false));
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertAfter("Адрес: " + Win32.CharArrayToString(doc.Investigation.PatAddress, false));
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertAfter("Телефон: " + Win32.CharArrayToString(doc.Investigation.PatPhone, false));
                wordDoc.Content.InsertParagraphAfter();
                wordDoc.Content.InsertAfter("Дата обследования: " + doc.Investigation.InvDateTime.ToString("dd.MM.yyyy ") +
                    doc.Investigation.InvDateTime.ToShortTimeString());
                wordDoc.Content.InsertParagraphAfter();

                wordApp.Visible = true;
                wordDoc.Activate();
            }
            catch (Exception ex)
            {
                MessageBox.Show(this + " Exception: " + ex.Message);
            }
            finally
            {
                // Restore the original culture   
                Thread.CurrentThread.CurrentCulture = ci;
            }
        }

        private void conclusionTemplateMenuItem_Click(object sender, EventArgs e)
        {
            conclusionTemplateEdit();
        }

        private void conclusionTemplateEdit()
        {
            // Opens Template.doc when it exists; otherwise Word creates a blank document from
            // normal.dot, saves it as Template.doc in Word document format and shows it for
            // editing.
            string conclusionPath = @Application.StartupPath + @"\Template.doc";

            if (File.Exists(conclusionPath))
            {
                Process.Start(conclusionPath);
            }
            else
            {
                object patient = conclusionPath;
                object addToRecentFiles = true;
                object templateName = "normal.dot";
                object isMetaDocument = false;
                object documentType = Microsoft.Office.Interop.Word.WdNewDocumentType.wdNewBlankDocument; 
                object pFormat = Microsoft.Office.Interop.Word.WdSaveFormat.wdFormatDocument;
                object missing = Missing.Value;
                Microsoft.Office.Interop.Word.Application wordApp = new Microsoft.Office.Interop.Word.ApplicationClass();
                // Documents.Add takes the template, NewTemplate, the document type and Visible, so
                // the object named addToRecentFiles is passed as the Visible flag.
                Microsoft.Office.Interop.Word.Document wordDoc1 = wordApp.Documents.Add(
                    ref templateName, ref isMetaDocument, ref documentType, ref addToRecentFiles);

                wordDoc1.SaveAs(ref patient, ref pFormat,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing, ref missing,
                    ref missing, ref missing);
                
                wordApp.Visible = true;
                wordDoc1.Activate();
            }
        }

        private Microsoft.Office.Interop.Word.Application getActiveWord()
        {
            // Returns the running Word instance or null; callers start a new instance on null.
            Microsoft.Office.Interop.Word.Application a = null;
            try
            {
                // GetActiveObject throws when no Word instance is registered (COMException on
                // Windows, NotImplementedException under Mono); that case returns null.
                object wordInTable = Marshal.GetActiveObject("Word.Application");
                a = wordInTable as Microsoft.Office.Interop.Word.Application;
                if (a != null)
                {
                    return a;
                }
            }
            catch (Exception)
            {
                a = null;
            }
            return null;
        }

        #endregion
        #endregion

        internal int GetFragmentSize()
        {
            // Live size of the fragment being recorded, in the steps WndProc counts.
            return fragmentSize;
        }

        internal Int32 GetFragmentCounter()
        {
            // Live number of Record starts since the last Stop.
            return counterFragment;
        }

        private void checkParamPanelVisible(bool alwaysCreate, bool prioritet)
        {
            // Sets the parameter panel's visibility from Config.ParamPanelShow. For 0 and 3 it
            // follows prioritet. For 1 and 2 it follows prioritet in Monitor, Record, Pause, Stop
            // and Suppression alike and is forced visible in any other state. Other ParamPanelShow
            // values leave it unchanged.
            switch (Config.ParamPanelShow)
            {
                case 0:
                    paramPanel.Visible = prioritet;
                    break;
                case 1:
                case 2:
                    if (Config.Status == Config.RecordStatus.Monitor || 
                        Config.Status == Config.RecordStatus.Record || 
                        Config.Status == Config.RecordStatus.Pause)
                    {
                        paramPanel.Visible = prioritet;
                    }
                    else if (Config.Status == Config.RecordStatus.Stop || 
                        Config.Status == Config.RecordStatus.Suppression)
                    {
                        if (!prioritet)
                        {
                            paramPanel.Visible = false;
                        }
                        else
                        {
                            paramPanel.Visible = true;
                        }
                    }
                    else
                    {
                        paramPanel.Visible = true;
                    }
                    break;
                case 3:
                    paramPanel.Visible = prioritet;
                    break;
            }
        }

        private TabPage getTabPageFromDocument(Document doc)
        {            
            // Finds the tab whose view shows the document with the same DocID; null when none
            // does.
            foreach(TabPage tp in tabControl.TabPages)
            {
                if (tp.Controls.Count > 0)
                {
                    View curView = tp.Controls[0] as View;
                    if (curView != null && curView.document.DocID == doc.DocID)
                    {
                        return tp;
                    }
                }
            }
            return null;
        }

        private void setTextInCurrentTab(string text, bool recordTab)
        {
            // recordTab false renames the selected tab, which must exist; true renames the device
            // view's tab wherever it sits, and does nothing without a device view.
            if (!recordTab)
            {
                tabControl.SelectedTab.Text = text;
                return;
            }
            if (recordView != null)
            {
                TabPage curTabPage = getTabPageFromDocument(recordView.document);
                if (curTabPage != null)
                {
                    curTabPage.Text = text;
                }
            } 
        }

        internal void SetTrendValueInTexts(string strSatur, string strPulse, string strPI)
        {
            // Passes the three value strings through to the parameter panel.
            paramPanel.SetValueInTexts(strSatur, strPulse, strPI);
        }

        internal void SetOxyViewTime(int sample)
        {
            // Moves the oxygram of a review tab to a sample position; the device tab is ignored.
            View view = GetActiveView();
            if (view == null)
            {
                return;
            }
            OpenView openView = view as OpenView;
            if (openView != null)
            {
                openView.plotOxy.SetViewTime(sample);
            }     
        }

        private void OxyMainFrm_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is on, so the form sees keys before the focused control: Space starts
            // Monitor, Enter Record and Escape Stop, each command checking its own state. Every
            // key is marked handled, so focused controls get no KeyDown for any key.
            if (e.KeyCode == Keys.Space)
            {
                ItemCommandMonitor(null);
            }
            if (e.KeyCode == Keys.Return)
            {
                ItemCommandRecord(null);
            }
            if (e.KeyCode == Keys.Escape)
            {
                ItemCommandStop(null);
            }
            e.Handled = true;
        }

        private void deviceInfoMenuItem_Click(object sender, EventArgs e)
        {
            // Asks the device for its details: opens io if needed, sends the request and shows
            // deviceInfoDlg modally while decodePocket fills it from the replies; a link opened
            // here is closed afterwards.
            if (Config.CurrentPort.Equals("") || Config.CurrentPort.Equals("No"))
            {
                MessageBox.Show("Внимание! Не выбран порт подключения прибора к компьютеру." +
                    "\nВоспользуйтесь командой \"Настройка - Конфигурация оборудования...\"",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            bool bRun = false;
            if (io == null || !io.IsOpen())
            {
                bRun = true;
            }

            if (bRun)
            {
                if (io == null)
                {
                    if (Config.CurrentPort == "USB")
                    {
                        io = new IODeviceUSB();
                    }
                    else
                    {
                        io = new IODeviceCom();
                    }
                }
                if (!io.Run(this.Handle))
                {
                    Config.Status = Config.RecordStatus.Stop;
                    MessageBox.Show("Внимание! Прибор не подключен к компьютеру или выключен.",
                    Properties.Resources.stringWinOxy, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }
                Thread.Sleep(100);
            }

            byte[] buf;
            buf = new byte[] 
            { 0xEF, 0x05 };
            io.SendCommand(buf);

            deviceInfoDlg.ShowDialog();

            if (bRun)
            {
                Config.Status = Config.RecordStatus.Stop;
                if (io != null)
                {
                    io.Stop();
                }
                io = null;
            }

        }
        
        internal string AutoFindDevice()
        {
            // Searches for the device. A USB link that opens counts as found at once, and "USB" is
            // returned after a one-second pause. Otherwise each serial port is opened in turn and
            // findDlg waits modally while WndProc calls findDlg.OK on data and FAIL on a timeout.
            // The first port confirmed with OK is returned; when none is, CurrentPort is cleared
            // and "" returned.
            string[] PortList = SerialPort.GetPortNames();
            string currentPort = Config.CurrentPort;
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            Config.CurrentPort = "USB";
            Config.IsFindingDevices = true;
            io = null;
            io = new IODeviceUSB();
            if (io.Run(this.Handle))
            {
                Config.Status = Config.RecordStatus.Stop;
                if (io != null)
                    io.Stop();
                io = null;

                Thread.Sleep(1000);
                System.Windows.Forms.Cursor.Current = Cursors.Default;
                Config.IsFindingDevices = false;
                return Config.CurrentPort;
            }
            Config.Status = Config.RecordStatus.Stop;

            for(int i = 0; i < PortList.Length; i++)
            {
                io = null;
                Config.CurrentPort = PortList[i];
                Config.IsFindingDevices = true;
                io = new IODeviceCom();     
                if (!io.Run(this.Handle))
                {
                    Config.Status = Config.RecordStatus.Stop;
                    continue;
                }
                Thread.Sleep(100);
                DialogResult dr = findDlg.ShowDialog();
                if (dr == DialogResult.OK)
                {
                    Config.Status = Config.RecordStatus.Stop;
                    if (io != null)
                        io.Stop();
                    io = null;
                    System.Windows.Forms.Cursor.Current = Cursors.Default;
                    Config.IsFindingDevices = false;
                    return Config.CurrentPort;
                }
                else
                {
                    Config.Status = Config.RecordStatus.Stop;
                    if (io != null)
                        io.Stop();
                    io = null;
                    Config.IsFindingDevices = false;
                }
            }
            System.Windows.Forms.Cursor.Current = Cursors.Default;
            Config.CurrentPort = "";
            return "";
        }

        private void OxyMainFrm_Resize(object sender, System.EventArgs e)
        {
            // Keeps the active view laid out as the window changes size: the perfusion plot takes
            // the toolbar's width, SplitConfiguration recomputes the splitters, and the perfusion
            // plot redraws in its own mode.
            View view = GetActiveView();
            Document doc = GetCurrentDocument();
            if (view != null && doc != null)
            {
                view.plotPerfusion.Width = view.toolBarPI.Width;
                SplitConfiguration(view, doc.Montage.ViewMode, view.toolBarPI.Visible);

                if (view.plotPerfusion.IsOpenMode)
                {
                    view.plotPerfusion.UpdatePlot(null, true);
                }
                else
                {
                    view.plotPerfusion.UpdatePlot(null, false);
                }
            }
        }

    }
}
