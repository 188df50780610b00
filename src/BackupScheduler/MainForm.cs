/*
 * Runs a system-tray backup scheduler whose borderless main window lists backup profiles and shows
 * the log of the selected one. The constructor first sets up a rotating trace log, then loads
 * settings, registry accessors, the license and the controls. The Load handler checks the license,
 * reads the saved profile document, creates the BackupManager and starts a timer. Each timer tick
 * calls CheckIfBackupsDue. Profile edits from the buttons update the shared Document, recalculate
 * schedules, refresh the list and save the document at once. Static accessors expose the single
 * form, trace switch, resources, registry and license to the rest of the program.
 */
using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using Microsoft.Win32;
using System.Diagnostics;
using System.Management;
using System.Resources;
using System.Reflection;
using System.Threading;
// Disable warnings about missing XML comments.
#pragma warning disable CS1591
// Disable CS0168: The variable 'ex' is declared but never used
#pragma warning disable CS0168

namespace BackupScheduler
{
	/// <summary>
	/// Main window of the application, also owning the system tray icon.
	/// </summary>
	public partial class MainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ContextMenu	m_systemTrayMenu;
		private System.Windows.Forms.MenuItem		m_miOpenBackupManager;
		private System.Windows.Forms.MenuItem		m_miAbout;
		private System.Windows.Forms.MenuItem		m_miHelp;
		private System.Windows.Forms.MenuItem		m_miSeparator;
		private System.Windows.Forms.MenuItem		m_miSeparator2;
		private System.Windows.Forms.MenuItem		m_miEnableDisable;
		private System.Windows.Forms.MenuItem		m_miExit;
		private System.Windows.Forms.NotifyIcon		m_systemTray;
		private System.Windows.Forms.Timer			m_timer;
		private CustomListView						m_listConfig;
		private System.Windows.Forms.Button			m_btnAdd;
		private System.Windows.Forms.Button			m_btnRemove;
		private System.Windows.Forms.Button			m_btnEdit;
		private System.Windows.Forms.TextBox		m_editLogFile;
		private System.Windows.Forms.Button			m_btnClearLastBackedUp;
		private System.Windows.Forms.Button			m_btnForceBackup;
		private System.Windows.Forms.Label			m_labelLogFile;
		private System.Windows.Forms.Button			m_btnOptions;
		private System.Windows.Forms.Label			m_labelEvaluation;
		private System.Windows.Forms.Button			m_btnPurchase;
		private System.Windows.Forms.Label			m_labelProfiles;
		private System.Windows.Forms.Button			m_btnHelp;
		private System.ComponentModel.IContainer	components;

		/// <summary>
		/// The profile document shared by every handler; it is loaded in MainForm_Load, edited in
		/// place by the profile buttons and written back with SaveDocument after each change.
		/// </summary>
		protected Document				m_document   				=  null;
		public    bool					m_bFirstRun					= false;
		/// <summary>
		/// Set while an About or Options dialog is open, so a second copy is not opened and the
		/// tray menu items are disabled until it closes.
		/// </summary>
		private   bool					m_bModalDialogDisplayed		= false;
		protected BackupManager			m_backupManager				=  null;
		/// <summary>
		/// Drag state for moving the borderless window: the offset is the window location minus the
		/// mouse screen position at mouse-down, and m_ptClickDown lets MouseUp require both press
		/// and release inside the same close or minimize area.
		/// </summary>
		protected      bool				m_bDragging	 				= false;
		protected      Point			m_ptDragStartOffset;
		protected	   Point			m_ptClickDown;
		/// <summary>
		/// Dispose saves the document only when this is true; MainForm_Load sets it before loading,
		/// and LoadDocument clears it when a saved file exists but cannot be read.
		/// </summary>
		protected	   bool				m_bSaveDocumentOnShutdown   = false;
		private const int				IDC_ABOUT                   = 0x0010;	// IDs for system menu items
		/// <summary>
		/// Client-area hot spots for the close and minimize glyphs of the borderless form, set in
		/// MainForm_Load from the client width.
		/// </summary>
		protected      Rectangle		m_rectCloseButton;
		protected      Rectangle		m_rectMinimizeButton;
		private        PrintDocument	m_printDocument             = new PrintDocument();
		protected      Margins			m_printingMargin            = new Margins(10, 40, 10, 40);

		/// <summary>
		/// The single MainForm instance, set as the first statement of the constructor so other
		/// code can reach it during startup.
		/// </summary>
		public	static MainForm Form							
		{
			get
			{
				return( s_MainForm );
			}
		}

		public Document Document
		{
			get
			{
				return( m_document );
			}
		}

		public static System.Resources.ResourceManager GetResourceManager()
		{
			return( s_ResManager );
		}

		public static ApplicationSettings GetApplicationSettings()
		{
			return( s_appSettings );
		}

		public bool FirstRun
		{
			get
			{
				return( m_bFirstRun );
			}
		}

		public static RegistryAccess LocalUserRegistry
		{
			get
			{
				return( s_LocalUserRegistry );
			}
		}

		public static RegistryAccess AllUsersRegistry
		{
			get
			{
				return( s_AllUsersRegistry );
			}
		}

		public static License License
		{
			get
			{
				return( s_License );
			}
		}

		public static TraceSwitch GetTraceSwitch()
		{
			return( s_TraceLevelSwitch );
		}

		/// <summary>
		/// Write-only; the value goes straight to the tray icon text, and nothing is set when the
		/// icon does not exist yet.
		/// </summary>
		public string ToolTip
		{
			set
			{
				SetSystemTrayToolTip( value );
			}
		}

		public PrintDocument PrintDocument
		{
			get
			{
				return( m_printDocument );
			}
		}

		public	static string HelpURL
		{
			get
			{
				// The help file is located once and cached in s_strHelpURL; the lookup repeats on
				// each read while the cached value is still empty.
				string strHelpFile = "BackupScheduler.chm";

				if ( s_strHelpURL.Length == 0 )
				{
					WindowsUtils.FindFile( strHelpFile, out s_strHelpURL );
				}
				return( s_strHelpURL );
			}
		}

			
		static private MainForm s_MainForm					= null;
		static private TraceSwitch s_TraceLevelSwitch		= null;
		static private System.Resources.ResourceManager s_ResManager		= null;
		public  static RegistryAccess s_LocalUserRegistry	= null;
		public  static RegistryAccess s_AllUsersRegistry	= null;
		static private string s_strHelpURL					= "";
		protected static License s_License				    = null;
		static private ApplicationSettings s_appSettings;

		public MainForm()
		{
			// Assigned before anything else so static accessors work for code the constructor
			// calls later.
			s_MainForm = this;

			try
			{
				// Define a trace level switch.
				s_TraceLevelSwitch = new TraceSwitch("TraceLevelSwitch","Trace Level Switch for use by the whole application.");

				// Add listeners for logging
				RotateLogFiles();
				// Index 0 gives the unnumbered current log; RotateLogFiles has just moved any old
				// one to index 1, so this opens a file that should not exist yet.
				string strLogFile = MainForm.GetLogFilePath( 0 );
				// FileMode.CreateNew throws if the file is already there; the exception is
				// swallowed below, and the program then runs without this file listener.
				FileStream fs = new FileStream( strLogFile, FileMode.CreateNew );
				fs.Seek(0, System.IO.SeekOrigin.End );
				TextWriterTraceListener textlistener = new TextWriterTraceListener( fs );
				Trace.Listeners.Add( textlistener );
				// AutoFlush writes each trace line to the file at once instead of holding it in
				// the writer buffer.
				Trace.AutoFlush = true;
			}
			catch ( Exception ex )
			{
			}

			MainForm.WriteLogInfoMessage( "Backup Scheduler opened" );

			s_appSettings = new ApplicationSettings();
			GetApplicationSettings().LoadAppSettings();
	
			CreateRegistryAccessors();

			// A missing FirstRun value defaults to 1, so a fresh install counts as a first run.
			m_bFirstRun				= 1 == (int)( s_LocalUserRegistry.GetValue( "FirstRun", 1 ) );

			if ( m_bFirstRun == true )
			{
				// For first run, clear the FirstRun key, so that future runs are not 'FirstRuns'
				s_LocalUserRegistry.SetValue( "FirstRun", 0 );
				// Registers the program to start with Windows, only on that first run.
				RegistryAccess.SetToRunAtStartUp( true );
			}

			// Created before InitializeComponent and the Load handler, which reads Valid and Type
			// from it.
			s_License = new License();

			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_listConfig.ID = CustomListView.ListViewIDs.eConfigurationList;

			// Load resources once
			s_ResManager	= new ResourceManager( "BackupScheduler.Resources", Assembly.GetExecutingAssembly() );
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// Saving here covers every way the form closes, including the tray Exit item, so
				// unsaved edits are written once more on shutdown.
				if ( m_bSaveDocumentOnShutdown == true )
				{
					SaveDocument( m_document, m_document.FileName );
				}
				// Disposed by hand so the tray icon leaves the notification area when the form
				// goes away.
				m_systemTray.Dispose();
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.m_systemTray = new System.Windows.Forms.NotifyIcon(this.components);
			this.m_systemTrayMenu = new System.Windows.Forms.ContextMenu();
			this.m_miOpenBackupManager = new System.Windows.Forms.MenuItem();
			this.m_miHelp = new System.Windows.Forms.MenuItem();
			this.m_miAbout = new System.Windows.Forms.MenuItem();
			this.m_miSeparator = new System.Windows.Forms.MenuItem();
			this.m_miEnableDisable = new System.Windows.Forms.MenuItem();
			this.m_miSeparator2 = new System.Windows.Forms.MenuItem();
			this.m_miExit = new System.Windows.Forms.MenuItem();
			this.m_timer = new System.Windows.Forms.Timer(this.components);
			this.m_listConfig = new CustomListView();
			this.m_btnAdd = new System.Windows.Forms.Button();
			this.m_btnEdit = new System.Windows.Forms.Button();
			this.m_btnRemove = new System.Windows.Forms.Button();
			this.m_btnForceBackup = new System.Windows.Forms.Button();
			this.m_editLogFile = new System.Windows.Forms.TextBox();
			this.m_labelLogFile = new System.Windows.Forms.Label();
			this.m_btnClearLastBackedUp = new System.Windows.Forms.Button();
			this.m_btnOptions = new System.Windows.Forms.Button();
			this.m_labelEvaluation = new System.Windows.Forms.Label();
			this.m_btnPurchase = new System.Windows.Forms.Button();
			this.m_labelProfiles = new System.Windows.Forms.Label();
			this.m_btnHelp = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.m_systemTray.ContextMenu = this.m_systemTrayMenu;
			this.m_systemTray.Text = "";
			this.m_systemTray.Visible = true;
			this.m_systemTray.DoubleClick += new System.EventHandler(this.m_systemTray_DoubleClick);

			this.m_systemTrayMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
				this.m_miOpenBackupManager,
				this.m_miHelp,
				this.m_miAbout,
				this.m_miSeparator,
				this.m_miEnableDisable,
				this.m_miSeparator2,
				this.m_miExit});
			this.m_systemTrayMenu.Popup += new System.EventHandler(this.m_systemTrayMenu_Popup);

			this.m_miOpenBackupManager.DefaultItem = true;
			this.m_miOpenBackupManager.Index = 0;
			this.m_miOpenBackupManager.Text = "&Open Backup Scheduler...";
			this.m_miOpenBackupManager.Click += new System.EventHandler(this.m_miOpenBackupManager_Click);

			this.m_miHelp.Index = 1;
			this.m_miHelp.Text = "&Show Help File...";
			this.m_miHelp.Click += new System.EventHandler(this.m_miHelp_Click);

			this.m_miAbout.Index = 2;
			this.m_miAbout.Text = "&About Backup Scheduler...";
			this.m_miAbout.Click += new System.EventHandler(this.m_miAbout_Click);

			this.m_miSeparator.Index = 3;
			this.m_miSeparator.Text = "-";

			this.m_miEnableDisable.Index = 4;
			this.m_miEnableDisable.Text = "&Enable Backup Scheduler...";
			this.m_miEnableDisable.Click += new System.EventHandler(this.m_miEnableDisable_Click);

			this.m_miSeparator2.Index = 5;
			this.m_miSeparator2.Text = "-";

			this.m_miExit.Index = 6;
			this.m_miExit.Text = "E&xit";
			this.m_miExit.Click += new System.EventHandler(this.m_miExit_Click);

			this.m_timer.Tick += new System.EventHandler(this.m_timer_Tick);

			this.m_listConfig.AllowColumnReorder = true;
			this.m_listConfig.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(226)), ((System.Byte)(236)));
			this.m_listConfig.FullRowSelect = true;
			this.m_listConfig.GridLines = true;
			this.m_listConfig.HideSelection = false;
			this.m_listConfig.ID = CustomListView.ListViewIDs.eConfigurationList;
			this.m_listConfig.Location = new System.Drawing.Point(39, 90);
			this.m_listConfig.MaintainSelectionOnFill = false;
			this.m_listConfig.MultiSelect = false;
			this.m_listConfig.Name = "m_listConfig";
			this.m_listConfig.Size = new System.Drawing.Size(760, 134);
			this.m_listConfig.TabIndex = 0;
			this.m_listConfig.Target = null;
			this.m_listConfig.View = System.Windows.Forms.View.Details;
			this.m_listConfig.DoubleClick += new System.EventHandler(this.m_listConfig_DoubleClick);
			this.m_listConfig.SelectedIndexChanged += new System.EventHandler(this.m_listConfig_SelectedIndexChanged);

			this.m_btnAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnAdd.Location = new System.Drawing.Point(424, 240);
			this.m_btnAdd.Name = "m_btnAdd";
			this.m_btnAdd.Size = new System.Drawing.Size(120, 23);
			this.m_btnAdd.TabIndex = 3;
			this.m_btnAdd.Text = "&Add Profile";
			this.m_btnAdd.Click += new System.EventHandler(this.m_btnAdd_Click);

			this.m_btnEdit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnEdit.Location = new System.Drawing.Point(552, 240);
			this.m_btnEdit.Name = "m_btnEdit";
			this.m_btnEdit.Size = new System.Drawing.Size(120, 23);
			this.m_btnEdit.TabIndex = 4;
			this.m_btnEdit.Text = "&Edit Profile";
			this.m_btnEdit.Click += new System.EventHandler(this.m_btnEdit_Click);

			this.m_btnRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnRemove.Location = new System.Drawing.Point(680, 240);
			this.m_btnRemove.Name = "m_btnRemove";
			this.m_btnRemove.Size = new System.Drawing.Size(120, 23);
			this.m_btnRemove.TabIndex = 5;
			this.m_btnRemove.Text = "&Remove Profile";
			this.m_btnRemove.Click += new System.EventHandler(this.m_btnRemove_Click);

			this.m_btnForceBackup.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnForceBackup.Location = new System.Drawing.Point(39, 240);
			this.m_btnForceBackup.Name = "m_btnForceBackup";
			this.m_btnForceBackup.Size = new System.Drawing.Size(120, 23);
			this.m_btnForceBackup.TabIndex = 1;
			this.m_btnForceBackup.Text = "&Force Backup";
			this.m_btnForceBackup.Click += new System.EventHandler(this.m_btnForceBackup_Click);

			this.m_editLogFile.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(226)), ((System.Byte)(236)));
			this.m_editLogFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editLogFile.Location = new System.Drawing.Point(39, 299);
			this.m_editLogFile.MaxLength = 9932767;
			this.m_editLogFile.Multiline = true;
			this.m_editLogFile.Name = "m_editLogFile";
			this.m_editLogFile.ReadOnly = true;
			this.m_editLogFile.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.m_editLogFile.Size = new System.Drawing.Size(760, 261);
			this.m_editLogFile.TabIndex = 6;
			this.m_editLogFile.Text = "";

			this.m_labelLogFile.BackColor = System.Drawing.Color.Transparent;
			this.m_labelLogFile.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelLogFile.Location = new System.Drawing.Point(35, 272);
			this.m_labelLogFile.Name = "m_labelLogFile";
			this.m_labelLogFile.Size = new System.Drawing.Size(204, 24);
			this.m_labelLogFile.TabIndex = 6;
			this.m_labelLogFile.Text = "Log File:";

			this.m_btnClearLastBackedUp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnClearLastBackedUp.Location = new System.Drawing.Point(168, 240);
			this.m_btnClearLastBackedUp.Name = "m_btnClearLastBackedUp";
			this.m_btnClearLastBackedUp.Size = new System.Drawing.Size(144, 23);
			this.m_btnClearLastBackedUp.TabIndex = 2;
			this.m_btnClearLastBackedUp.Text = "Clear Last Backed Up Date";
			this.m_btnClearLastBackedUp.Click += new System.EventHandler(this.m_btnClearLastBackedUp_Click);

			this.m_btnOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOptions.Location = new System.Drawing.Point(743, 43);
			this.m_btnOptions.Name = "m_btnOptions";
			this.m_btnOptions.Size = new System.Drawing.Size(56, 20);
			this.m_btnOptions.TabIndex = 9;
			this.m_btnOptions.Text = "&Options";
			this.m_btnOptions.Click += new System.EventHandler(this.m_btnOptions_Click);

			this.m_labelEvaluation.BackColor = System.Drawing.Color.Transparent;
			this.m_labelEvaluation.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelEvaluation.ForeColor = System.Drawing.Color.Tomato;
			this.m_labelEvaluation.Location = new System.Drawing.Point(33, 571);
			this.m_labelEvaluation.Name = "m_labelEvaluation";
			this.m_labelEvaluation.Size = new System.Drawing.Size(576, 24);
			this.m_labelEvaluation.TabIndex = 8;
			this.m_labelEvaluation.Text = "EVALUATION COPY - There are 20 days remaining of your evaluation.";

			this.m_btnPurchase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnPurchase.Location = new System.Drawing.Point(622, 572);
			this.m_btnPurchase.Name = "m_btnPurchase";
			this.m_btnPurchase.Size = new System.Drawing.Size(176, 23);
			this.m_btnPurchase.TabIndex = 7;
			this.m_btnPurchase.Text = "&Purchase Backup Scheduler";
			this.m_btnPurchase.Click += new System.EventHandler(this.m_btnPurchase_Click);

			this.m_labelProfiles.BackColor = System.Drawing.Color.Transparent;
			this.m_labelProfiles.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelProfiles.Location = new System.Drawing.Point(35, 55);
			this.m_labelProfiles.Name = "m_labelProfiles";
			this.m_labelProfiles.Size = new System.Drawing.Size(204, 24);
			this.m_labelProfiles.TabIndex = 10;
			this.m_labelProfiles.Text = "Defined Profiles:";

			this.m_btnHelp.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnHelp.Location = new System.Drawing.Point(680, 43);
			this.m_btnHelp.Name = "m_btnHelp";
			this.m_btnHelp.Size = new System.Drawing.Size(56, 20);
			this.m_btnHelp.TabIndex = 8;
			this.m_btnHelp.Text = "&Help";
			this.m_btnHelp.Click += new System.EventHandler(this.m_btnHelp_Click);

			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(854, 604);
			this.Controls.Add(this.m_btnHelp);
			this.Controls.Add(this.m_labelProfiles);
			this.Controls.Add(this.m_btnPurchase);
			this.Controls.Add(this.m_labelEvaluation);
			this.Controls.Add(this.m_btnOptions);
			this.Controls.Add(this.m_btnClearLastBackedUp);
			this.Controls.Add(this.m_labelLogFile);
			this.Controls.Add(this.m_editLogFile);
			this.Controls.Add(this.m_listConfig);
			this.Controls.Add(this.m_btnForceBackup);
			this.Controls.Add(this.m_btnRemove);
			this.Controls.Add(this.m_btnEdit);
			this.Controls.Add(this.m_btnAdd);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "MainForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Backup Scheduler";
			this.TransparencyKey = System.Drawing.Color.Red;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseDown);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.MainForm_MouseMove);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.MainForm_HelpRequested);
			this.ResumeLayout(false);
		}
		
		/// <summary>
		/// Main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			// Each argument is upper-cased and a leading slash or dash is stripped; the loop keeps
			// no result.
			if ( args.Length > 0 )
			{
				string strNextArg;
				foreach ( string strCurrArg in args )
				{
					strNextArg = strCurrArg.ToUpper();
					if ( strNextArg.Length > 0 )
					{
						if ( strNextArg[0] == '/' || strNextArg[0] == '-' )
						{
							strNextArg = strNextArg.Substring( 1 );
						}
					}
				}
			}

			// Visual styles must be enabled before the first control is created, which happens
			// inside the MainForm constructor on the next line.
			Application.EnableVisualStyles();
			Application.DoEvents();
			// The form is constructed here, so logging, settings, registry and license setup all
			// run before SingleInstanceApp.Run receives it.
			SingleInstanceApp.Run( new MainForm() );
		}

		#endregion

		#region WndProc

		protected override void WndProc( ref Message msg )
		{
			// True means this override handled the message and the base WndProc is skipped.
			bool bDefaultWndProc = false;
			switch ( msg.Msg )
			{
				case (int)Win32.SystemMessages.WM_SYSCOMMAND:
					// IDC_ABOUT is the command id that PrepareSystemMenu gives the About entry it
					// appends to the window system menu, so choosing that entry arrives here.
					if( (int)msg.WParam == IDC_ABOUT )
					{
						DisplayAboutBox();
						bDefaultWndProc = true;
					}
					break;

			}

			if ( false == bDefaultWndProc )
			{
				base.WndProc( ref msg );
			}
		}

		#endregion

		protected void RotateLogFiles()
		{
			// Keeps 20 older logs: files 1 to 20 plus the current unnumbered one.
			int    nNumLogFiles = 20;
			string strSource    = "";
			string strTarget    = "";

			try
			{
				// Delete the last file
				strTarget = MainForm.GetLogFilePath( nNumLogFiles );
				// The oldest file is deleted first so that the move of file 19 into slot 20 has a
				// free target.
				Utils.DeleteFile( strTarget );
								
				// Go through files renaming them adding 1
				for ( int j = nNumLogFiles-1; j >= 0; j-- )
				{
					// Get the source filename
					strSource = MainForm.GetLogFilePath( j );

					// Rename source to target if source exists
					if ( File.Exists( strSource ) == true )
					{
						// Each file shifts up one number, working from the highest down so that no
						// move overwrites a file not yet moved; index 0 is the unnumbered current
						// log, which becomes log 1.
						File.Move( strSource, strTarget );
					}

					// Move along
					strTarget = strSource;
				}
			}
			catch ( System.Exception ex )
			{
				// Reaching this catch needs the trace switch, which is why the constructor creates
				// it before calling this method.
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		public static string GetLogFilePath( int nNumber )
		{
			// Get the pathname
			string strFullPathName = "";
			// The executable base name is appended to the data folder with no separator added
			// here, for example BackupScheduler.exe gives BackupScheduler.log, or
			// BackupScheduler3.log for nNumber 3.
			strFullPathName        = Utils.GetNonVersionedAppDataPath() + Path.GetFileNameWithoutExtension( Application.ExecutablePath );

			// Add a number for older log files
			if ( nNumber > 0 )
			{
				strFullPathName += nNumber.ToString();
			}
					
			// And the extension
			strFullPathName += ".log";


			return( strFullPathName );
		}

		public static void WriteLogInfoMessage( string strInfo )
		{
			string strMessage = "";
			if ( MainForm.GetTraceSwitch().TraceInfo == true )
			{
				// Formats as weekday name, two-digit day, full month name, four-digit year and
				// 24-hour time, then the message after a dash.
				strMessage = string.Format( "{0} - {1}", DateTime.Now.ToString( "dddd dd MMMM yyyy HH:mm:ss" ), strInfo );
				Trace.WriteLine( strMessage );
			}
		}

		public ConfigurationData GetConfigurationData()
		{
			ConfigurationData configData = null;
			// Returns null before MainForm_Load has loaded or created the document.
			if ( m_document != null )
			{
				configData = m_document.ConfigurationData;
			}
			return( configData );
		}

		#region Window display

		protected void DisplayFormAccordingToSaveRegistrySettings()
		{
			bool bShowForm = true;

			if( s_LocalUserRegistry.HaveValidKey == true )
			{
				// Defaults to shown when no value was saved; MainForm_Closing writes this value,
				// so the window reopens in the state it was closed in.
				bShowForm = (int)( s_LocalUserRegistry.GetValue( "MainFormVisible", 1 ) ) == 1;
			}

			Visible = bShowForm;
			if ( bShowForm == true )
			{
				// Invalidate, Update and Activate force an immediate repaint and bring the window
				// forward rather than waiting for queued paint messages.
				Invalidate();
				Update();
				Activate();
			}
		}

		protected void DisplayFormThenCheckSchedule()
		{
			DisplayFormAccordingToSaveRegistrySettings();
			// Runs the first schedule check only after the window state is restored, so a backup
			// that is due at startup runs with the form already displayed or hidden.
			CheckIfBackupsDue();
		}

		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if( s_LocalUserRegistry.HaveValidKey == true )
			{
				// Stores 1 or 0 for the current visibility;
				// DisplayFormAccordingToSaveRegistrySettings reads it back on the next start.
				s_LocalUserRegistry.SetValue( "MainFormVisible", Visible == true ? 1 : 0 );
			}
		}

		protected void ApplicationClose()
		{
			MainForm.WriteLogInfoMessage( "Backup Scheduler shutting down" );
			// Closing then records visibility and Dispose saves the document.
			Close();
		}

		#endregion

		protected void CreateRegistryAccessors()
		{
			try
			{
				// The per-user accessor is required: the FirstRun check in the constructor
				// dereferences it right after this call.
				s_LocalUserRegistry   = new RegistryAccess( false, Application.CompanyName, Application.ProductName, true );
				try
				{
					// The all-users key is first opened with the last argument true; if that
					// throws, it is retried with false, and if both fail s_AllUsersRegistry stays
					// null.
					s_AllUsersRegistry = new RegistryAccess( true, Application.CompanyName, Application.ProductName, true );
				}
				catch ( Exception ) 
				{
					try
					{
						s_AllUsersRegistry = new RegistryAccess( true, Application.CompanyName, Application.ProductName, false );
					}
					catch ( Exception ) 
					{
						if ( MainForm.GetTraceSwitch().TraceError == true )
						{
							Trace.WriteLine( "MainForm.CreateRegistryAccessors(). Failed to Create the common (all users) application settings registry key.  Also failed to open it.  It probably doesn't exist and we are likely running under a Limited User account that has no privileges to create it." );
						}
					}
				}
			}
			catch( Exception ex ) 
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( "Exception occurred in MainForm.CreateRegistryAccessors() - " + ex.Message );
				}
			}
		}

		protected void UpdateSystemTrayIcon()
		{
			string strIcon = "";
			
			try
			{
				// The resource name follows the manager state, for example disabled gives
				// traydisabled.ico.
				strIcon = m_backupManager.Enabled ? "trayenabled.ico" : "traydisabled.ico";
				m_systemTray.Icon = (Icon)s_ResManager.GetObject( strIcon );
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		public void DisplayAboutBox()
		{
			// The dialog is only shown when no other modal dialog from this form is open.
			AboutBoxDlg dlgAboutBox = new AboutBoxDlg();
			if ( m_bModalDialogDisplayed == false )
			{
				m_bModalDialogDisplayed = true;
				dlgAboutBox.ShowDialog();
				dlgAboutBox.Dispose();
				m_bModalDialogDisplayed = false;
			}
		}

		protected void DisplayMainForm()
		{
			Visible = true;
			Activate();
		}

		protected void HideMainForm()
		{
			Visible = false;
		}

		private void m_systemTray_DoubleClick(object sender, System.EventArgs e)
		{
			DisplayMainForm();
		}

		private void SetSystemTrayToolTip( string strToolTip )
		{
			if ( m_systemTray != null )
			{
				m_systemTray.Text = strToolTip;
			}
		}

		public void CheckIfBackupsDue()
		{
			ConfigurationItem item = null;
			// The checks run left to right and stop early: nothing happens while a check is
			// already in progress or the manager is disabled, and the view is refreshed only when
			// CheckSchedules returns true.
			if ( m_backupManager.CheckingSchedules == false && m_backupManager.Enabled == true && m_backupManager.CheckSchedules( this ) == true )
			{
				// The selection is read before OnUpdate refills the list, which does not keep
				// selection on fill, and reselected afterwards.
				item = GetSelectedConfiguration();
				OnUpdate();
				if ( item != null )
				{
					m_listConfig.SelectRowByTag( item );
				}
			}
		}

		private void m_timer_Tick(object sender, System.EventArgs e)
		{
			CheckIfBackupsDue();
		}

		/// <summary>
		/// Order matters: the license gate can close the form before anything loads, and the
		/// document must exist before the BackupManager, timer interval and first schedule check
		/// use it.
		/// </summary>
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			License license = null;

			try
			{
				// An expired evaluation asks for a key; without a valid one the program closes
				if ( s_License.Valid == false )
				{
					// Any of a cancelled purchase, a null license or an invalid one closes the
					// program.
					if ( BackupScheduler.License.PurchaseBackupScheduler( out license ) == false || license == null || license.Valid == false )
					{
						MainForm.WriteLogInfoMessage( "No valid license, Backup Scheduler closing" );
						Close();
						return;
					}
					s_License = license;
				}

				// LoadDocument clears this (and exits) when the saved profiles cannot be read
				m_bSaveDocumentOnShutdown = true;
				LoadDocument();
				// False here means the stored profiles could not be read and an application exit
				// has been requested, so the rest of startup is skipped.
				if ( m_bSaveDocumentOnShutdown == false )
				{
					return;
				}

				m_backupManager = new BackupManager( this );
				UpdateSystemTrayIcon();
				ToolTip = Application.ProductName;
				ShowHideEvaluationLabel();
				PrepareSystemMenu();

				// Close and minimize areas at the top right of the borderless form
				m_rectCloseButton    = new Rectangle( ClientSize.Width - 36, 8, 24, 24 );
				// With the 854-pixel client width, close covers x 818 to 842 and minimize x 790 to
				// 814, both 24 pixels square at y 8.
				m_rectMinimizeButton = new Rectangle( ClientSize.Width - 64, 8, 24, 24 );

				SplashForm.ShowSplashScreen( this );
				SplashForm.WaitForClose();

				// TimerInterval is in seconds and the timer wants milliseconds, for example 60
				// gives 60000.
				m_timer.Interval = m_document.OptionsData.TimerInterval * 1000;
				m_timer.Start();

				// Once the window is up (0x0401 is Mono's own mouse-enter message, so no message is used)
				BeginInvoke( new MethodInvoker( DisplayFormThenCheckSchedule ) );
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		private void MainForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_ptClickDown = new Point( e.X, e.Y );
			m_bDragging = true;
			// For example, a window at (100,100) with the mouse at (150,120) stores the offset
			// (-50,-20).
			m_ptDragStartOffset = new Point( Location.X - Control.MousePosition.X, Location.Y - Control.MousePosition.Y );
		}

		private void MainForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if ( e.Button == MouseButtons.Left && m_bDragging == true )
			{
				Point NewLocation = Control.MousePosition;
				// Adding the stored offset back keeps the grab point under the cursor: with the
				// offset (-50,-20) and the mouse at (200,170), the window moves to (150,150).
				NewLocation.Offset( m_ptDragStartOffset.X, m_ptDragStartOffset.Y );
				Location = NewLocation;
			}
		}

		private void MainForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point ptPos = new Point( e.X, e.Y );
			// A click counts only if both press and release fall inside the area, so dragging
			// across it does nothing; both the close and the minimize area hide the window to the
			// tray instead of ending the program.
			if ( m_rectCloseButton.Contains( ptPos ) == true && m_rectCloseButton.Contains( m_ptClickDown ) == true )
			{
				HideMainForm();
			}
			else if ( m_rectMinimizeButton.Contains( ptPos ) == true && m_rectMinimizeButton.Contains( m_ptClickDown ) == true )
			{
				HideMainForm();
			}
			m_bDragging = false;
		}


		public void OnUpdate()
		{
			// The list is rebound to the document profiles before refilling, so it always shows
			// the current collection.
			this.m_listConfig.Target = this.m_document.ConfigurationData;
			this.m_listConfig.OnUpdate();

			// The log view and button states are refreshed after the list, since both depend on
			// the selection that the refill may have cleared.
			RefreshLogFileView();

			EnableWindows();
		}

		protected void RefreshLogFileView()
		{
			ConfigurationItem item = null;
			string            strLogFileText = "";

			item = GetSelectedConfiguration();

			if ( item != null )
			{
				// The text box is left empty when nothing is selected or the log file cannot be
				// read.
				if ( FileUtils.GetFileContentsAsString( item.LogFileName, ref strLogFileText ) == false )
				{
					strLogFileText = "";
				}
			}
			this.m_editLogFile.Text = strLogFileText;

		}

		private void m_listConfig_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableWindows();
			RefreshLogFileView();
		}

		public void EnableWindows()
		{
			bool bEnable = false;
			// Edit, Remove, Force Backup and Clear Last Backed Up all act on one selected profile,
			// so they are enabled only when a row is selected.
			bEnable = m_listConfig.SelectedItems.Count > 0;
			m_btnEdit.Enabled = bEnable;
			m_btnRemove.Enabled = bEnable;
			m_btnForceBackup.Enabled = bEnable;
			m_btnClearLastBackedUp.Enabled = bEnable;
		}

		public ConfigurationItem GetSelectedConfiguration()
		{
			ConfigurationItem item = null;
			try
			{
				// A failed cast or lookup is logged and turns into a null result, which every
				// caller treats as no selection.
				item= (ConfigurationItem)m_listConfig.GetSelectedTag();
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
			return( item );
		}


		#region Configuration methods

		protected void OnEditConfiguration()
		{
			ConfigurationForm dlgConfig = null;
			ConfigurationItem item = null;
			try
			{
				item = GetSelectedConfiguration();
				if ( item != null )
				{
					// The main window is hidden while the profile dialog is open and shown again
					// afterwards, whatever the dialog result.
					Visible = false;
					dlgConfig = new ConfigurationForm();
					dlgConfig.Configuration = item;
					if ( dlgConfig.ShowDialog() == DialogResult.OK )
					{
						// Next run times are recalculated before the refresh so the list shows the
						// edited schedule, and the document is saved right away.
						m_document.ConfigurationData.CalculateNextScheduledTimes();
						OnUpdate();
						m_listConfig.SelectRowByTag( item );
						SaveDocument( m_document, m_document.FileName );
					}
					dlgConfig.Close();
					dlgConfig.Dispose();
					Visible = true;
					// Runs a schedule check at once, since the edit may have made a backup due.
					CheckIfBackupsDue();
				}
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		private void m_listConfig_DoubleClick(object sender, System.EventArgs e)
		{
			OnEditConfiguration();
		}

		private void m_btnClearLastBackedUp_Click(object sender, System.EventArgs e)
		{
			ConfigurationItem item = null;
			string strMessage = "";

			try
			{
				item = GetSelectedConfiguration();
				if( item != null )
				{
					// Log the clearing of the last backed up date with date and time.
					strMessage = string.Format( "Clear Last Backup Up Date clicked for profile '{0}'.", item.Name );
					MainForm.WriteLogInfoMessage( strMessage );

					// clear last backed up date
					item.ClearLastBackedUpTime();
					m_document.ConfigurationData.CalculateNextScheduledTimes();
					OnUpdate();
					m_listConfig.SelectRowByTag( item );
					SaveDocument( m_document, m_document.FileName );
				}
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		private void m_btnAdd_Click(object sender, System.EventArgs e)
		{
			ConfigurationForm dlgConfig = null;
			ConfigurationItem item = null;

			try
			{
				item = new ConfigurationItem();
				Visible = false;
				dlgConfig = new ConfigurationForm();
				dlgConfig.Configuration = item;
				if ( dlgConfig.ShowDialog() == DialogResult.OK )
				{
					// The new profile is added to the document only when the dialog returns OK; on
					// cancel it is dropped.
					m_document.ConfigurationData.AddConfiguration( item );
					m_document.ConfigurationData.CalculateNextScheduledTimes();
					OnUpdate();
					m_listConfig.SelectRowByTag( item );
					SaveDocument( m_document, m_document.FileName );
				}
				else
				{
					item = null;
				}
				dlgConfig.Close();
				dlgConfig.Dispose();
				Visible = true;
				CheckIfBackupsDue();
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		private void m_btnEdit_Click(object sender, System.EventArgs e)
		{
			OnEditConfiguration();
		}

		private void m_btnRemove_Click(object sender, System.EventArgs e)
		{
			ConfigurationItem item = null;
			string strMessage;

			try
			{
				item = GetSelectedConfiguration();
				if ( item != null )
				{
					strMessage = "Are you sure that you want to remove the '" + item.Name + "' profile ?";
					if ( MessageBox.Show( strMessage, "Profile Removal", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ) == DialogResult.Yes )
					{
						// There is no reselect after the refresh, since the removed profile no
						// longer has a row.
						m_document.ConfigurationData.RemoveConfiguration( item );
						OnUpdate();
						SaveDocument( m_document, m_document.FileName );
					}
				}
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		#endregion


		private void m_btnForceBackup_Click(object sender, System.EventArgs e)
		{
			ConfigurationItem item = null;
			string strMessage = "";

			try
			{
				item = GetSelectedConfiguration();
				if( item != null )
				{
					// Log the forcing of the backup with date and time.
					strMessage = string.Format( "Force Backup clicked for profile '{0}'.", item.Name );
					MainForm.WriteLogInfoMessage( strMessage );

					// Do the backup
					item.ForceBackup = true;
					CheckIfBackupsDue();
					m_document.ConfigurationData.CalculateNextScheduledTimes();
					OnUpdate();
					m_listConfig.SelectRowByTag( item );
					SaveDocument( m_document, m_document.FileName );
				}
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		private void m_btnOptions_Click(object sender, System.EventArgs e)
		{
			if ( m_bModalDialogDisplayed == false )
			{
				m_bModalDialogDisplayed = true;
				OptionsForm dlgOptions = new OptionsForm();
				dlgOptions.OptionsData = m_document.OptionsData;
				if (dlgOptions.ShowDialog( this ) == DialogResult.OK )
				{
					// The options are saved first, then the timer is restarted so a changed
					// TimerInterval takes effect at once.
					SaveDocument( m_document, m_document.FileName );
					m_timer.Stop();
					m_timer.Interval = m_document.OptionsData.TimerInterval * 1000;
					m_timer.Start();
				}
				dlgOptions.Dispose();
				m_bModalDialogDisplayed = false;
			}
		}

		private void m_btnHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp( this, HelpURL, HelpNavigator.TableOfContents );
		}

		private void MainForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			Help.ShowHelp( this, HelpURL, HelpNavigator.TableOfContents);
		}

		private void m_btnPurchase_Click(object sender, System.EventArgs e)
		{
			License license = null;

			try
			{
				// On success the new license replaces the static one and the evaluation banner is
				// updated; on cancel nothing changes.
				if ( BackupScheduler.License.PurchaseBackupScheduler( out license ) ) 
				{
					// License has been bought. Save the license data back to local user registry
					s_License = license;
					
					// Hide or show the evaluation label and related controls, depending on whether it is still eval.
					ShowHideEvaluationLabel();
				}
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		protected void ShowHideEvaluationLabel()
		{
			int nEvalDaysRemaining = 0;

			// Set text and visibility of the evaluation warning label, its purchase button and the adjacent log file text box
			if ( s_License.Type == BackupScheduler.License.LicenseType.eEvaluation ) 
			{
				nEvalDaysRemaining = s_License.EvaluationDaysRemaining;
				// One day gets the singular wording; any other count, including zero, uses the
				// plural format.
				if ( nEvalDaysRemaining == 1 )
				{
					m_labelEvaluation.Text = "EVALUATION COPY - There is 1 day remaining of your evaluation.";
				}
				else
				{
					m_labelEvaluation.Text = string.Format( "EVALUATION COPY - There are {0} days remaining of your evaluation.", nEvalDaysRemaining.ToString() );
				}
			} 
			else 
			{
				m_labelEvaluation.Visible = false;
				m_btnPurchase.Visible = false;
				// With the banner hidden, the log box grows down to the label bottom: 571 + 24 =
				// 595, minus its top at 299, gives a height of 296 instead of 261.
				m_editLogFile.Size = new System.Drawing.Size( m_editLogFile.Width, m_labelEvaluation.Bottom - m_editLogFile.Top );
			}
		}

		#region Serialisation methods

		protected void LoadDocument()
		{
			string strConfigurationFile = "";

			try
			{
				// Profiles live in Data.bsc in the non-versioned application data folder; when the
				// file is absent a new empty Document is used.
				strConfigurationFile = Utils.GetNonVersionedAppDataPath() + "Data.bsc";
				if ( File.Exists( strConfigurationFile ) == true )
				{
					m_document = LoadDocument( strConfigurationFile );
					if ( m_document == null )
					{
						// An unreadable file stops the shutdown save so the empty document created
						// below does not overwrite it, and the program is asked to exit.
						m_bSaveDocumentOnShutdown = false;
						Application.Exit();
					}
				}
				if ( m_document == null )
				{
					m_document = new Document();
				}
				// The file name is set in every case, so later SaveDocument calls write to the
				// same path.
				m_document.FileName = strConfigurationFile;
				this.OnUpdate();
			}
			catch ( System.Exception ex )
			{
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
		}

		public Document LoadDocument( string strFileName )
		{
			Document doc = null;
			Stream stream = null;
			try
			{
				// Get stream
				FileStream fs = File.Open( strFileName, FileMode.Open, FileAccess.Read, FileShare.Read );
				stream = fs;
				

				// If the stream was created successfully then create the deserializer
				if ( fs != null )
				{
					// Deserialize
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
					// Reads the whole Document object graph back with the binary formatter; the
					// cast throws if the file holds another type.
					doc = (Document)formatter.Deserialize( stream );
					stream.Close();
					// Setting the stream to null after closing it tells the finally block that
					// nothing is left to close.
					stream = null;

					// Next run times are recalculated on load rather than taken from the file, so
					// they reflect the current time.
					doc.ConfigurationData.CalculateNextScheduledTimes();
				}
			}
			catch ( System.Exception ex )
			{
				// On any failure the user sees a generic notice and then the exception text, and
				// the method returns null.
				MessageBox.Show( "An error occurred whilst loading the profile",  Application.ProductName );
				MessageBox.Show( ex.Message );
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
			finally
			{
				if ( stream != null )
				{
					stream.Close();
				}
			}

			return( doc );
		}

		public bool SaveDocument( Document doc, string strFileName )
		{
			bool bSaved = false;
			Stream stream = null;
			try
			{
				// Get stream
				FileStream fs = File.Open( strFileName, FileMode.Create, FileAccess.Write, FileShare.None );
				stream = fs;

				if ( fs != null )
				{
					// Create serializer
					// Serialize
					System.Runtime.Serialization.Formatters.Binary.BinaryFormatter formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();

					formatter.Serialize( stream, doc );
					stream.Close();
					stream = null;
					// True only after the document was fully written and closed; the callers in
					// this form ignore the result.
					bSaved = true;
				}
			}
			catch ( System.Exception ex )
			{
				MessageBox.Show( "An error occurred whilst saving the profile",  Application.ProductName );
				if ( MainForm.GetTraceSwitch().TraceError == true )
				{
					Trace.WriteLine( ex.Message + ex.StackTrace );
				}
			}
			finally
			{
				if ( stream != null )
				{
					stream.Close();
				}
			}

			return( bSaved );
		}

		#endregion

		
		private void m_systemTrayMenu_Popup(object sender, System.EventArgs e)
		{
			// Open, About, Enable/Disable and Exit are greyed out while a modal dialog is open or
			// a backup is running; Help stays enabled.
			m_miOpenBackupManager.Enabled = ( ( m_bModalDialogDisplayed == false ) && ( m_backupManager.Running == false ) );
			m_miAbout.Enabled			  = ( ( m_bModalDialogDisplayed == false ) && ( m_backupManager.Running == false ) );
			m_miEnableDisable.Enabled	  = ( ( m_bModalDialogDisplayed == false ) && ( m_backupManager.Running == false ) );
			m_miExit.Enabled			  = ( ( m_bModalDialogDisplayed == false ) && ( m_backupManager.Running == false ) )
;
			// The label names the action the click will take, which is the opposite of the current
			// state.
			m_miEnableDisable.Text		  = m_backupManager.Enabled == true ? "&Disable Backup Scheduler..." : "&Enable Backup Scheduler...";
		}

		private void m_miOpenBackupManager_Click(object sender, System.EventArgs e)
		{
			DisplayMainForm();
		}

		private void m_miHelp_Click(object sender, System.EventArgs e)
		{
			Help.ShowHelp( this, HelpURL, HelpNavigator.TableOfContents );
		}

		private void m_miAbout_Click(object sender, System.EventArgs e)
		{
			DisplayAboutBox();
		}

		private void m_miEnableDisable_Click(object sender, System.EventArgs e)
		{
			// Toggles the manager, updates the tray icon to match, and when backups were just
			// turned back on runs a check at once instead of waiting for the next tick.
			m_backupManager.Enabled = !m_backupManager.Enabled;
			UpdateSystemTrayIcon();
			if ( m_backupManager.Enabled == true )
			{
				CheckIfBackupsDue();
			}
		}

		private void m_miExit_Click(object sender, System.EventArgs e)
		{
			ApplicationClose();
		}

		#region About box

	    protected void PrepareSystemMenu()
		{
			IntPtr hMenu = Win32.GetSystemMenu( Handle, 0 );

			// Appends a separator and then the About entry with the id IDC_ABOUT, which WndProc
			// matches when that entry is chosen.
			Win32.AppendMenu( hMenu, Win32.MenuFlags.MF_SEPARATOR, 0, null   );
			Win32.AppendMenu( hMenu, Win32.MenuFlags.MF_INSERT, IDC_ABOUT, "About Backup Scheduler" );
		}

		#endregion

		#region Trace logging

		public static void WriteLogMessage( string strMessage )
		{
			DateTime date = DateTime.Now;

			// Uses the short date and time formats joined by an equals sign, unlike the longer
			// format of WriteLogInfoMessage.
			Trace.WriteLine( date.ToShortDateString() + " " + date.ToShortTimeString() + "="  + strMessage );
		}

		public static void WriteLogBreak()
		{
			Trace.WriteLine( "" );
		}

		#endregion

		public bool TestZip()
		{
			bool bLoaded;
			Archive.ArchiveWriter archiveWriter;
			// Zips three listed files into one archive at maximum compression, deleting any
			// earlier archive first.
			string strArchive = "c:\\database\\Test.zip";
			StringArrayList files = new StringArrayList();
			files.Add( "C:\\Database\\Website\\autorun.exe" );
			files.Add( "C:\\Database\\Website\\general.js" );
			files.Add( "C:\\Database\\Website\\standard\\newpaint.htm" );

			if ( File.Exists( strArchive ) == true)
			{
				File.Delete( strArchive );
			}

			archiveWriter = new Archive.ArchiveWriter();
			bLoaded = false;
			if ( archiveWriter != null )
			{
				archiveWriter.Open( strArchive, Archive.ArchiveWriter.clMaxCompression );
				bLoaded = true;

				bLoaded = true;
				foreach ( string strNextFile in files )
				{
					string strPath = ".";
					// Substring(11) drops the drive and first folder but keeps the backslash, so
					// C:\Database\Website\general.js is stored as .\Website\general.js.
					strPath += strNextFile.Substring( 11 );
					if ( archiveWriter.Add( strNextFile, strPath ) == false )
					{
						// A failed Add makes the result false, but the remaining files are still
						// added and the archive is closed.
						bLoaded = false;
					}
				}
				archiveWriter.Close();
			}

			return( bLoaded );
		}
	}
}
