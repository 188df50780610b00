/*
 * Edits one backup profile (a ConfigurationItem) in a borderless dialog. On Load the form clones
 * the profile's source file and directory lists into local fields, binds the two custom list views
 * to them, and copies the profile's fields into the controls with UpdateData(false). Edits go only
 * to the controls and the local lists. OK runs a chain of checks, and only when they all pass does
 * it call UpdateData(true), which writes the controls and the local lists back to the profile.
 * EnableWindows recomputes which controls are visible and enabled after every radio click,
 * selection change and list edit. Configuration must be set before the form loads, because Load
 * and UpdateData read it.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace BackupScheduler
{
	/// <summary>
	/// Editor for a single backup profile.
	/// </summary>
	public partial class ConfigurationForm : System.Windows.Forms.Form, IListViewTarget
	{
		/// <summary>
		/// Designer-created controls; InitializeComponent creates them, sets their layout, ranges
		/// and items, and wires their events.
		/// </summary>
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Label m_labelName;
		private System.Windows.Forms.TextBox m_editName;
		private System.Windows.Forms.Panel m_panelType;
		private System.Windows.Forms.Label m_labelType;
		private System.Windows.Forms.RadioButton m_radioTypeStandard;
		private System.Windows.Forms.RadioButton m_radioTypeRevolving;
		private System.Windows.Forms.Panel m_panelDestination;
		private System.Windows.Forms.RadioButton m_radioDestinationDirectory;
		private System.Windows.Forms.RadioButton m_radioDestinationZipFile;
		private System.Windows.Forms.Label m_labelDestination;
		private System.Windows.Forms.TextBox m_editDestDir;
		private System.Windows.Forms.Label m_labelDestDir;
		private System.Windows.Forms.Label m_labelDestZip;
		private System.Windows.Forms.Button m_btnDestDir;
		private System.Windows.Forms.Button m_btnDestZip;
		private System.Windows.Forms.Label m_labelSourceFiles;
		private System.Windows.Forms.GroupBox m_groupRevolving;
		private System.Windows.Forms.GroupBox m_groupZipPathInfo;
		private System.Windows.Forms.GroupBox m_groupEmail;
		private System.Windows.Forms.GroupBox m_groupActiveDays;
		private System.Windows.Forms.Label m_labelTime;
		private System.Windows.Forms.DateTimePicker m_dtStartupTimePicker;
		private System.Windows.Forms.Label m_labelFrequency;
		private System.Windows.Forms.ComboBox m_comboFrequencyUnits;
		private System.Windows.Forms.CheckBox m_checkEnabled;
		private System.Windows.Forms.Panel m_panelZipPathInfo;
		private System.Windows.Forms.RadioButton m_radioPathRelative;
		private System.Windows.Forms.RadioButton m_radioPathFull;
		private System.Windows.Forms.TextBox m_editZipPathBaseDir;
		private System.Windows.Forms.Button m_btnZipPathBaseDir;
		private System.Windows.Forms.Label m_labelZipPathBaseDir;
		private System.Windows.Forms.ComboBox m_comboRevolvingWeekday;
		private System.Windows.Forms.Label m_labelRevolvingWeekday;
		private System.Windows.Forms.NumericUpDown m_editRevolvingMonthDay;
		private System.Windows.Forms.Label m_labelRevolvingMonthDay;
		private System.Windows.Forms.NumericUpDown m_editRevolvingNumMonths;
		private System.Windows.Forms.Label m_labelRevolvingNumMonths;
		private System.Windows.Forms.CheckBox m_checkSunday;
		private System.Windows.Forms.CheckBox m_checkSaturday;
		private System.Windows.Forms.CheckBox m_checkFriday;
		private System.Windows.Forms.CheckBox m_checkThursday;
		private System.Windows.Forms.CheckBox m_checkWednesday;
		private System.Windows.Forms.CheckBox m_checkTuesday;
		private System.Windows.Forms.CheckBox m_checkMonday;
		private System.Windows.Forms.Button m_btnRemoveSourceFile;
		private System.Windows.Forms.Button m_btnAddSourceFile;
		private CustomListView m_listSourceFiles;
		private System.Windows.Forms.Button m_btnRemoveSourceDir;
		private System.Windows.Forms.Button m_btnAddSourceDir;
		private CustomListView m_listSourceDirectories;
		private System.Windows.Forms.TextBox m_editDestZip;
		private System.Windows.Forms.Label m_labelSourceDirectories;
		private System.Windows.Forms.CheckBox m_checkEmailSuccessReports;
		private System.Windows.Forms.CheckBox m_checkEmailErrorReports;
		private System.Windows.Forms.TextBox m_editEmail;
		private System.Windows.Forms.Label m_labelEmail;
		private System.Windows.Forms.NumericUpDown m_editFrequency;
		private System.Windows.Forms.Button m_btnEditSourceDir;
		private System.Windows.Forms.CheckBox m_checkDisplayProgressBar;

		// references
		private ConfigurationItem m_configuration = null;
		/// <summary>
		/// The profile being edited. Load reads its lists at once, so a null value throws there. It
		/// is written to only when OK passes validation.
		/// </summary>
		public ConfigurationItem Configuration { get { return m_configuration; } set { m_configuration = value; } }
		protected StringArrayList m_strLocalSourceFileArray = new StringArrayList(); // local source file list: no references
		/// <summary>
		/// Local copy of the profile's directory entries. Load replaces it with a clone and gives
		/// it to the directory list view as that view's row source.
		/// </summary>
		protected DirectoryInformationArrayList m_dirLocalInfoArrayList = new DirectoryInformationArrayList();
		/// <summary>
		/// Drag state for moving the borderless form: the flag is set on mouse down and cleared on
		/// mouse up. The offset is the form's position relative to the cursor.
		/// </summary>
		protected bool m_bDragging = false;
		protected Point m_ptDragStartOffset = new Point();

		public ConfigurationForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// The OK button has no DialogResult, so the dialog closes only when m_btnOK_Click sets
		/// one; Cancel closes with Cancel. The weekday combo lists Sunday to Saturday, so each
		/// item's index equals its DayOfWeek value, and UpdateData casts between them directly. The
		/// frequency unit items are cast by index to ConfigurationItem.FrequencyUnits, so their
		/// order must follow that enum. Both lists start with ID eConfigurationList and a null
		/// Target, and Load reassigns both.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ConfigurationForm));
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_labelName = new System.Windows.Forms.Label();
			this.m_editName = new System.Windows.Forms.TextBox();
			this.m_panelType = new System.Windows.Forms.Panel();
			this.m_radioTypeRevolving = new System.Windows.Forms.RadioButton();
			this.m_radioTypeStandard = new System.Windows.Forms.RadioButton();
			this.m_labelType = new System.Windows.Forms.Label();
			this.m_panelDestination = new System.Windows.Forms.Panel();
			this.m_radioDestinationDirectory = new System.Windows.Forms.RadioButton();
			this.m_radioDestinationZipFile = new System.Windows.Forms.RadioButton();
			this.m_labelDestination = new System.Windows.Forms.Label();
			this.m_editDestDir = new System.Windows.Forms.TextBox();
			this.m_labelDestDir = new System.Windows.Forms.Label();
			this.m_editDestZip = new System.Windows.Forms.TextBox();
			this.m_labelDestZip = new System.Windows.Forms.Label();
			this.m_btnDestDir = new System.Windows.Forms.Button();
			this.m_btnDestZip = new System.Windows.Forms.Button();
			this.m_labelSourceFiles = new System.Windows.Forms.Label();
			this.m_btnRemoveSourceFile = new System.Windows.Forms.Button();
			this.m_btnAddSourceFile = new System.Windows.Forms.Button();
			this.m_listSourceFiles = new CustomListView();
			this.m_btnRemoveSourceDir = new System.Windows.Forms.Button();
			this.m_btnEditSourceDir = new System.Windows.Forms.Button();
			this.m_btnAddSourceDir = new System.Windows.Forms.Button();
			this.m_listSourceDirectories = new CustomListView();
			this.m_labelSourceDirectories = new System.Windows.Forms.Label();
			this.m_groupRevolving = new System.Windows.Forms.GroupBox();
			this.m_editRevolvingNumMonths = new System.Windows.Forms.NumericUpDown();
			this.m_labelRevolvingNumMonths = new System.Windows.Forms.Label();
			this.m_editRevolvingMonthDay = new System.Windows.Forms.NumericUpDown();
			this.m_labelRevolvingMonthDay = new System.Windows.Forms.Label();
			this.m_comboRevolvingWeekday = new System.Windows.Forms.ComboBox();
			this.m_labelRevolvingWeekday = new System.Windows.Forms.Label();
			this.m_groupZipPathInfo = new System.Windows.Forms.GroupBox();
			this.m_editZipPathBaseDir = new System.Windows.Forms.TextBox();
			this.m_labelZipPathBaseDir = new System.Windows.Forms.Label();
			this.m_btnZipPathBaseDir = new System.Windows.Forms.Button();
			this.m_panelZipPathInfo = new System.Windows.Forms.Panel();
			this.m_radioPathRelative = new System.Windows.Forms.RadioButton();
			this.m_radioPathFull = new System.Windows.Forms.RadioButton();
			this.m_groupEmail = new System.Windows.Forms.GroupBox();
			this.m_checkEmailSuccessReports = new System.Windows.Forms.CheckBox();
			this.m_checkEmailErrorReports = new System.Windows.Forms.CheckBox();
			this.m_editEmail = new System.Windows.Forms.TextBox();
			this.m_labelEmail = new System.Windows.Forms.Label();
			this.m_groupActiveDays = new System.Windows.Forms.GroupBox();
			this.m_comboFrequencyUnits = new System.Windows.Forms.ComboBox();
			this.m_editFrequency = new System.Windows.Forms.NumericUpDown();
			this.m_labelFrequency = new System.Windows.Forms.Label();
			this.m_dtStartupTimePicker = new System.Windows.Forms.DateTimePicker();
			this.m_labelTime = new System.Windows.Forms.Label();
			this.m_checkSunday = new System.Windows.Forms.CheckBox();
			this.m_checkSaturday = new System.Windows.Forms.CheckBox();
			this.m_checkFriday = new System.Windows.Forms.CheckBox();
			this.m_checkThursday = new System.Windows.Forms.CheckBox();
			this.m_checkWednesday = new System.Windows.Forms.CheckBox();
			this.m_checkTuesday = new System.Windows.Forms.CheckBox();
			this.m_checkMonday = new System.Windows.Forms.CheckBox();
			this.m_checkEnabled = new System.Windows.Forms.CheckBox();
			this.m_checkDisplayProgressBar = new System.Windows.Forms.CheckBox();
			this.m_panelType.SuspendLayout();
			this.m_panelDestination.SuspendLayout();
			this.m_groupRevolving.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_editRevolvingNumMonths)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_editRevolvingMonthDay)).BeginInit();
			this.m_groupZipPathInfo.SuspendLayout();
			this.m_panelZipPathInfo.SuspendLayout();
			this.m_groupEmail.SuspendLayout();
			this.m_groupActiveDays.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_editFrequency)).BeginInit();
			this.SuspendLayout();
			// 
			// m_btnOK
			// 
			this.m_btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOK.Location = new System.Drawing.Point(704, 576);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(64, 19);
			this.m_btnOK.TabIndex = 37;
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnCancel.Location = new System.Drawing.Point(776, 576);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(65, 19);
			this.m_btnCancel.TabIndex = 38;
			this.m_btnCancel.Text = "Cancel";
			// 
			// m_labelName
			// 
			this.m_labelName.BackColor = System.Drawing.Color.Transparent;
			this.m_labelName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelName.Location = new System.Drawing.Point(21, 41);
			this.m_labelName.Name = "m_labelName";
			this.m_labelName.Size = new System.Drawing.Size(83, 16);
			this.m_labelName.TabIndex = 2;
			this.m_labelName.Text = "Profile Name:";
			// 
			// m_editName
			// 
			this.m_editName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editName.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editName.Location = new System.Drawing.Point(110, 39);
			this.m_editName.Name = "m_editName";
			this.m_editName.Size = new System.Drawing.Size(266, 20);
			this.m_editName.TabIndex = 0;
			this.m_editName.Text = "";
			// 
			// m_panelType
			// 
			this.m_panelType.BackColor = System.Drawing.Color.Transparent;
			this.m_panelType.Controls.Add(this.m_radioTypeRevolving);
			this.m_panelType.Controls.Add(this.m_radioTypeStandard);
			this.m_panelType.Controls.Add(this.m_labelType);
			this.m_panelType.Location = new System.Drawing.Point(600, 38);
			this.m_panelType.Name = "m_panelType";
			this.m_panelType.Size = new System.Drawing.Size(240, 23);
			this.m_panelType.TabIndex = 4;
			// 
			// m_radioTypeRevolving
			// 
			this.m_radioTypeRevolving.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioTypeRevolving.Location = new System.Drawing.Point(161, 1);
			this.m_radioTypeRevolving.Name = "m_radioTypeRevolving";
			this.m_radioTypeRevolving.Size = new System.Drawing.Size(78, 19);
			this.m_radioTypeRevolving.TabIndex = 3;
			this.m_radioTypeRevolving.Text = "&Revolving";
			this.m_radioTypeRevolving.Click += new System.EventHandler(this.m_radioTypeRevolving_Click);
			// 
			// m_radioTypeStandard
			// 
			this.m_radioTypeStandard.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioTypeStandard.Location = new System.Drawing.Point(92, 1);
			this.m_radioTypeStandard.Name = "m_radioTypeStandard";
			this.m_radioTypeStandard.Size = new System.Drawing.Size(69, 19);
			this.m_radioTypeStandard.TabIndex = 2;
			this.m_radioTypeStandard.Text = "&Standard";
			this.m_radioTypeStandard.Click += new System.EventHandler(this.m_radioTypeStandard_Click);
			// 
			// m_labelType
			// 
			this.m_labelType.BackColor = System.Drawing.Color.Transparent;
			this.m_labelType.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelType.Location = new System.Drawing.Point(7, 3);
			this.m_labelType.Name = "m_labelType";
			this.m_labelType.Size = new System.Drawing.Size(81, 13);
			this.m_labelType.TabIndex = 2;
			this.m_labelType.Text = "&Backup Type:";
			// 
			// m_panelDestination
			// 
			this.m_panelDestination.BackColor = System.Drawing.Color.Transparent;
			this.m_panelDestination.Controls.Add(this.m_radioDestinationDirectory);
			this.m_panelDestination.Controls.Add(this.m_radioDestinationZipFile);
			this.m_panelDestination.Controls.Add(this.m_labelDestination);
			this.m_panelDestination.Location = new System.Drawing.Point(21, 67);
			this.m_panelDestination.Name = "m_panelDestination";
			this.m_panelDestination.Size = new System.Drawing.Size(205, 23);
			this.m_panelDestination.TabIndex = 6;
			// 
			// m_radioDestinationDirectory
			// 
			this.m_radioDestinationDirectory.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioDestinationDirectory.Location = new System.Drawing.Point(144, 2);
			this.m_radioDestinationDirectory.Name = "m_radioDestinationDirectory";
			this.m_radioDestinationDirectory.Size = new System.Drawing.Size(78, 20);
			this.m_radioDestinationDirectory.TabIndex = 5;
			this.m_radioDestinationDirectory.Text = "&Directory";
			this.m_radioDestinationDirectory.Click += new System.EventHandler(this.m_radioDestinationDirectory_Click);
			// 
			// m_radioDestinationZipFile
			// 
			this.m_radioDestinationZipFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioDestinationZipFile.Location = new System.Drawing.Point(89, 2);
			this.m_radioDestinationZipFile.Name = "m_radioDestinationZipFile";
			this.m_radioDestinationZipFile.Size = new System.Drawing.Size(69, 20);
			this.m_radioDestinationZipFile.TabIndex = 4;
			this.m_radioDestinationZipFile.Text = "&Zip File";
			this.m_radioDestinationZipFile.Click += new System.EventHandler(this.m_radioDestinationZipFile_Click);
			// 
			// m_labelDestination
			// 
			this.m_labelDestination.BackColor = System.Drawing.Color.Transparent;
			this.m_labelDestination.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelDestination.Location = new System.Drawing.Point(0, 4);
			this.m_labelDestination.Name = "m_labelDestination";
			this.m_labelDestination.Size = new System.Drawing.Size(75, 13);
			this.m_labelDestination.TabIndex = 2;
			this.m_labelDestination.Text = "&Destination:";
			// 
			// m_editDestDir
			// 
			this.m_editDestDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editDestDir.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editDestDir.Location = new System.Drawing.Point(309, 69);
			this.m_editDestDir.Name = "m_editDestDir";
			this.m_editDestDir.Size = new System.Drawing.Size(499, 20);
			this.m_editDestDir.TabIndex = 7;
			this.m_editDestDir.Text = "";
			// 
			// m_labelDestDir
			// 
			this.m_labelDestDir.BackColor = System.Drawing.Color.Transparent;
			this.m_labelDestDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelDestDir.Location = new System.Drawing.Point(233, 63);
			this.m_labelDestDir.Name = "m_labelDestDir";
			this.m_labelDestDir.Size = new System.Drawing.Size(82, 26);
			this.m_labelDestDir.TabIndex = 8;
			this.m_labelDestDir.Text = "Destination Di&rectory:";
			// 
			// m_editDestZip
			// 
			this.m_editDestZip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editDestZip.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editDestZip.Location = new System.Drawing.Point(309, 69);
			this.m_editDestZip.Name = "m_editDestZip";
			this.m_editDestZip.Size = new System.Drawing.Size(499, 20);
			this.m_editDestZip.TabIndex = 6;
			this.m_editDestZip.Text = "";
			// 
			// m_labelDestZip
			// 
			this.m_labelDestZip.BackColor = System.Drawing.Color.Transparent;
			this.m_labelDestZip.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelDestZip.Location = new System.Drawing.Point(233, 63);
			this.m_labelDestZip.Name = "m_labelDestZip";
			this.m_labelDestZip.Size = new System.Drawing.Size(69, 26);
			this.m_labelDestZip.TabIndex = 10;
			this.m_labelDestZip.Text = "Destination Zip &Path:";
			// 
			// m_btnDestDir
			// 
			this.m_btnDestDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnDestDir.Location = new System.Drawing.Point(817, 69);
			this.m_btnDestDir.Name = "m_btnDestDir";
			this.m_btnDestDir.Size = new System.Drawing.Size(21, 19);
			this.m_btnDestDir.TabIndex = 9;
			this.m_btnDestDir.Text = "...";
			this.m_btnDestDir.Click += new System.EventHandler(this.m_btnDestDir_Click);
			// 
			// m_btnDestZip
			// 
			this.m_btnDestZip.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnDestZip.Location = new System.Drawing.Point(817, 69);
			this.m_btnDestZip.Name = "m_btnDestZip";
			this.m_btnDestZip.Size = new System.Drawing.Size(21, 19);
			this.m_btnDestZip.TabIndex = 8;
			this.m_btnDestZip.Text = "...";
			this.m_btnDestZip.Click += new System.EventHandler(this.m_btnDestZip_Click);
			// 
			// m_labelSourceFiles
			// 
			this.m_labelSourceFiles.BackColor = System.Drawing.Color.Transparent;
			this.m_labelSourceFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelSourceFiles.Location = new System.Drawing.Point(21, 142);
			this.m_labelSourceFiles.Name = "m_labelSourceFiles";
			this.m_labelSourceFiles.Size = new System.Drawing.Size(75, 13);
			this.m_labelSourceFiles.TabIndex = 13;
			this.m_labelSourceFiles.Text = "&Source Files:";
			// 
			// m_btnRemoveSourceFile
			// 
			this.m_btnRemoveSourceFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnRemoveSourceFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnRemoveSourceFile.Location = new System.Drawing.Point(785, 260);
			this.m_btnRemoveSourceFile.Name = "m_btnRemoveSourceFile";
			this.m_btnRemoveSourceFile.Size = new System.Drawing.Size(55, 19);
			this.m_btnRemoveSourceFile.TabIndex = 22;
			this.m_btnRemoveSourceFile.Text = "&Remove";
			this.m_btnRemoveSourceFile.Click += new System.EventHandler(this.m_btnRemoveSourceFile_Click);
			// 
			// m_btnAddSourceFile
			// 
			this.m_btnAddSourceFile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnAddSourceFile.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnAddSourceFile.Location = new System.Drawing.Point(725, 260);
			this.m_btnAddSourceFile.Name = "m_btnAddSourceFile";
			this.m_btnAddSourceFile.Size = new System.Drawing.Size(54, 19);
			this.m_btnAddSourceFile.TabIndex = 21;
			this.m_btnAddSourceFile.Text = "&Add";
			this.m_btnAddSourceFile.Click += new System.EventHandler(this.m_btnAddSourceFile_Click);
			// 
			// m_listSourceFiles
			// 
			this.m_listSourceFiles.AllowColumnReorder = true;
			this.m_listSourceFiles.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(226)), ((System.Byte)(236)));
			this.m_listSourceFiles.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_listSourceFiles.FullRowSelect = true;
			this.m_listSourceFiles.GridLines = true;
			this.m_listSourceFiles.HideSelection = false;
			this.m_listSourceFiles.ID = CustomListView.ListViewIDs.eConfigurationList;
			this.m_listSourceFiles.Location = new System.Drawing.Point(21, 162);
			this.m_listSourceFiles.MaintainSelectionOnFill = true;
			this.m_listSourceFiles.MultiSelect = false;
			this.m_listSourceFiles.Name = "m_listSourceFiles";
			this.m_listSourceFiles.Size = new System.Drawing.Size(819, 91);
			this.m_listSourceFiles.TabIndex = 20;
			this.m_listSourceFiles.Target = null;
			this.m_listSourceFiles.View = System.Windows.Forms.View.Details;
			this.m_listSourceFiles.SelectedIndexChanged += new System.EventHandler(this.m_listSourceFiles_SelectedIndexChanged);
			// 
			// m_btnRemoveSourceDir
			// 
			this.m_btnRemoveSourceDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnRemoveSourceDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnRemoveSourceDir.Location = new System.Drawing.Point(784, 395);
			this.m_btnRemoveSourceDir.Name = "m_btnRemoveSourceDir";
			this.m_btnRemoveSourceDir.Size = new System.Drawing.Size(55, 19);
			this.m_btnRemoveSourceDir.TabIndex = 26;
			this.m_btnRemoveSourceDir.Text = "&Remove";
			this.m_btnRemoveSourceDir.Click += new System.EventHandler(this.m_btnRemoveSourceDir_Click);
			// 
			// m_btnEditSourceDir
			// 
			this.m_btnEditSourceDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnEditSourceDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnEditSourceDir.Location = new System.Drawing.Point(720, 395);
			this.m_btnEditSourceDir.Name = "m_btnEditSourceDir";
			this.m_btnEditSourceDir.Size = new System.Drawing.Size(55, 19);
			this.m_btnEditSourceDir.TabIndex = 25;
			this.m_btnEditSourceDir.Text = "&Edit";
			this.m_btnEditSourceDir.Click += new System.EventHandler(this.m_btnEditSourceDir_Click);
			// 
			// m_btnAddSourceDir
			// 
			this.m_btnAddSourceDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnAddSourceDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnAddSourceDir.Location = new System.Drawing.Point(656, 395);
			this.m_btnAddSourceDir.Name = "m_btnAddSourceDir";
			this.m_btnAddSourceDir.Size = new System.Drawing.Size(55, 19);
			this.m_btnAddSourceDir.TabIndex = 24;
			this.m_btnAddSourceDir.Text = "&Add";
			this.m_btnAddSourceDir.Click += new System.EventHandler(this.m_btnAddSourceDir_Click);
			// 
			// m_listSourceDirectories
			// 
			this.m_listSourceDirectories.AllowColumnReorder = true;
			this.m_listSourceDirectories.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(226)), ((System.Byte)(226)), ((System.Byte)(236)));
			this.m_listSourceDirectories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_listSourceDirectories.FullRowSelect = true;
			this.m_listSourceDirectories.GridLines = true;
			this.m_listSourceDirectories.HideSelection = false;
			this.m_listSourceDirectories.ID = CustomListView.ListViewIDs.eConfigurationList;
			this.m_listSourceDirectories.Location = new System.Drawing.Point(20, 283);
			this.m_listSourceDirectories.MaintainSelectionOnFill = true;
			this.m_listSourceDirectories.MultiSelect = false;
			this.m_listSourceDirectories.Name = "m_listSourceDirectories";
			this.m_listSourceDirectories.Size = new System.Drawing.Size(820, 104);
			this.m_listSourceDirectories.TabIndex = 23;
			this.m_listSourceDirectories.Target = null;
			this.m_listSourceDirectories.View = System.Windows.Forms.View.Details;
			this.m_listSourceDirectories.DoubleClick += new System.EventHandler(this.m_listSourceDirectories_DoubleClick);
			this.m_listSourceDirectories.SelectedIndexChanged += new System.EventHandler(this.m_listSourceDirectories_SelectedIndexChanged);
			// 
			// m_labelSourceDirectories
			// 
			this.m_labelSourceDirectories.BackColor = System.Drawing.Color.Transparent;
			this.m_labelSourceDirectories.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelSourceDirectories.Location = new System.Drawing.Point(20, 265);
			this.m_labelSourceDirectories.Name = "m_labelSourceDirectories";
			this.m_labelSourceDirectories.Size = new System.Drawing.Size(117, 13);
			this.m_labelSourceDirectories.TabIndex = 18;
			this.m_labelSourceDirectories.Text = "&Source Directories:";
			// 
			// m_groupRevolving
			// 
			this.m_groupRevolving.BackColor = System.Drawing.Color.Transparent;
			this.m_groupRevolving.Controls.Add(this.m_editRevolvingNumMonths);
			this.m_groupRevolving.Controls.Add(this.m_labelRevolvingNumMonths);
			this.m_groupRevolving.Controls.Add(this.m_editRevolvingMonthDay);
			this.m_groupRevolving.Controls.Add(this.m_labelRevolvingMonthDay);
			this.m_groupRevolving.Controls.Add(this.m_comboRevolvingWeekday);
			this.m_groupRevolving.Controls.Add(this.m_labelRevolvingWeekday);
			this.m_groupRevolving.Location = new System.Drawing.Point(21, 416);
			this.m_groupRevolving.Name = "m_groupRevolving";
			this.m_groupRevolving.Size = new System.Drawing.Size(254, 96);
			this.m_groupRevolving.TabIndex = 23;
			this.m_groupRevolving.TabStop = false;
			this.m_groupRevolving.Text = "Revolving Backup Information";
			// 
			// m_editRevolvingNumMonths
			// 
			this.m_editRevolvingNumMonths.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editRevolvingNumMonths.Location = new System.Drawing.Point(148, 64);
			this.m_editRevolvingNumMonths.Maximum = new System.Decimal(new int[] {
																					 1000,
																					 0,
																					 0,
																					 0});
			this.m_editRevolvingNumMonths.Minimum = new System.Decimal(new int[] {
																					 1,
																					 0,
																					 0,
																					 0});
			this.m_editRevolvingNumMonths.Name = "m_editRevolvingNumMonths";
			this.m_editRevolvingNumMonths.ReadOnly = true;
			this.m_editRevolvingNumMonths.Size = new System.Drawing.Size(51, 20);
			this.m_editRevolvingNumMonths.TabIndex = 29;
			this.m_editRevolvingNumMonths.Value = new System.Decimal(new int[] {
																				   6,
																				   0,
																				   0,
																				   0});
			// 
			// m_labelRevolvingNumMonths
			// 
			this.m_labelRevolvingNumMonths.BackColor = System.Drawing.Color.Transparent;
			this.m_labelRevolvingNumMonths.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelRevolvingNumMonths.Location = new System.Drawing.Point(7, 67);
			this.m_labelRevolvingNumMonths.Name = "m_labelRevolvingNumMonths";
			this.m_labelRevolvingNumMonths.Size = new System.Drawing.Size(137, 13);
			this.m_labelRevolvingNumMonths.TabIndex = 29;
			this.m_labelRevolvingNumMonths.Text = "Num Months To Retain:";
			// 
			// m_editRevolvingMonthDay
			// 
			this.m_editRevolvingMonthDay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editRevolvingMonthDay.Location = new System.Drawing.Point(148, 40);
			this.m_editRevolvingMonthDay.Maximum = new System.Decimal(new int[] {
																					28,
																					0,
																					0,
																					0});
			this.m_editRevolvingMonthDay.Minimum = new System.Decimal(new int[] {
																					1,
																					0,
																					0,
																					0});
			this.m_editRevolvingMonthDay.Name = "m_editRevolvingMonthDay";
			this.m_editRevolvingMonthDay.ReadOnly = true;
			this.m_editRevolvingMonthDay.Size = new System.Drawing.Size(35, 20);
			this.m_editRevolvingMonthDay.TabIndex = 28;
			this.m_editRevolvingMonthDay.Value = new System.Decimal(new int[] {
																				  28,
																				  0,
																				  0,
																				  0});
			// 
			// m_labelRevolvingMonthDay
			// 
			this.m_labelRevolvingMonthDay.BackColor = System.Drawing.Color.Transparent;
			this.m_labelRevolvingMonthDay.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelRevolvingMonthDay.Location = new System.Drawing.Point(7, 44);
			this.m_labelRevolvingMonthDay.Name = "m_labelRevolvingMonthDay";
			this.m_labelRevolvingMonthDay.Size = new System.Drawing.Size(130, 13);
			this.m_labelRevolvingMonthDay.TabIndex = 27;
			this.m_labelRevolvingMonthDay.Text = "Revolving Month Day:";
			// 
			// m_comboRevolvingWeekday
			// 
			this.m_comboRevolvingWeekday.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_comboRevolvingWeekday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_comboRevolvingWeekday.Items.AddRange(new object[] {
																		 "Sunday",
																		 "Monday",
																		 "Tuesday",
																		 "Wednesday",
																		 "Thursday",
																		 "Friday",
																		 "Saturday"});
			this.m_comboRevolvingWeekday.Location = new System.Drawing.Point(148, 16);
			this.m_comboRevolvingWeekday.Name = "m_comboRevolvingWeekday";
			this.m_comboRevolvingWeekday.Size = new System.Drawing.Size(96, 21);
			this.m_comboRevolvingWeekday.TabIndex = 27;
			// 
			// m_labelRevolvingWeekday
			// 
			this.m_labelRevolvingWeekday.BackColor = System.Drawing.Color.Transparent;
			this.m_labelRevolvingWeekday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelRevolvingWeekday.Location = new System.Drawing.Point(7, 21);
			this.m_labelRevolvingWeekday.Name = "m_labelRevolvingWeekday";
			this.m_labelRevolvingWeekday.Size = new System.Drawing.Size(130, 13);
			this.m_labelRevolvingWeekday.TabIndex = 25;
			this.m_labelRevolvingWeekday.Text = "Revolving Week Day:";
			// 
			// m_groupZipPathInfo
			// 
			this.m_groupZipPathInfo.BackColor = System.Drawing.Color.Transparent;
			this.m_groupZipPathInfo.Controls.Add(this.m_editZipPathBaseDir);
			this.m_groupZipPathInfo.Controls.Add(this.m_labelZipPathBaseDir);
			this.m_groupZipPathInfo.Controls.Add(this.m_btnZipPathBaseDir);
			this.m_groupZipPathInfo.Controls.Add(this.m_panelZipPathInfo);
			this.m_groupZipPathInfo.Location = new System.Drawing.Point(288, 416);
			this.m_groupZipPathInfo.Name = "m_groupZipPathInfo";
			this.m_groupZipPathInfo.Size = new System.Drawing.Size(552, 96);
			this.m_groupZipPathInfo.TabIndex = 24;
			this.m_groupZipPathInfo.TabStop = false;
			this.m_groupZipPathInfo.Text = "Zip File Path Information";
			// 
			// m_editZipPathBaseDir
			// 
			this.m_editZipPathBaseDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editZipPathBaseDir.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editZipPathBaseDir.Location = new System.Drawing.Point(69, 50);
			this.m_editZipPathBaseDir.Name = "m_editZipPathBaseDir";
			this.m_editZipPathBaseDir.Size = new System.Drawing.Size(450, 20);
			this.m_editZipPathBaseDir.TabIndex = 32;
			this.m_editZipPathBaseDir.Text = "";
			// 
			// m_labelZipPathBaseDir
			// 
			this.m_labelZipPathBaseDir.BackColor = System.Drawing.Color.Transparent;
			this.m_labelZipPathBaseDir.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelZipPathBaseDir.Location = new System.Drawing.Point(7, 46);
			this.m_labelZipPathBaseDir.Name = "m_labelZipPathBaseDir";
			this.m_labelZipPathBaseDir.Size = new System.Drawing.Size(62, 26);
			this.m_labelZipPathBaseDir.TabIndex = 22;
			this.m_labelZipPathBaseDir.Text = "Base Directory:";
			// 
			// m_btnZipPathBaseDir
			// 
			this.m_btnZipPathBaseDir.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnZipPathBaseDir.Location = new System.Drawing.Point(524, 51);
			this.m_btnZipPathBaseDir.Name = "m_btnZipPathBaseDir";
			this.m_btnZipPathBaseDir.Size = new System.Drawing.Size(20, 19);
			this.m_btnZipPathBaseDir.TabIndex = 33;
			this.m_btnZipPathBaseDir.Text = "...";
			this.m_btnZipPathBaseDir.Click += new System.EventHandler(this.m_btnZipPathBaseDir_Click);
			// 
			// m_panelZipPathInfo
			// 
			this.m_panelZipPathInfo.BackColor = System.Drawing.Color.Transparent;
			this.m_panelZipPathInfo.Controls.Add(this.m_radioPathRelative);
			this.m_panelZipPathInfo.Controls.Add(this.m_radioPathFull);
			this.m_panelZipPathInfo.Location = new System.Drawing.Point(7, 17);
			this.m_panelZipPathInfo.Name = "m_panelZipPathInfo";
			this.m_panelZipPathInfo.Size = new System.Drawing.Size(116, 24);
			this.m_panelZipPathInfo.TabIndex = 5;
			// 
			// m_radioPathRelative
			// 
			this.m_radioPathRelative.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioPathRelative.Location = new System.Drawing.Point(55, 2);
			this.m_radioPathRelative.Name = "m_radioPathRelative";
			this.m_radioPathRelative.Size = new System.Drawing.Size(78, 19);
			this.m_radioPathRelative.TabIndex = 31;
			this.m_radioPathRelative.Text = "Relative";
			this.m_radioPathRelative.Click += new System.EventHandler(this.m_radioPathRelative_Click);
			// 
			// m_radioPathFull
			// 
			this.m_radioPathFull.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioPathFull.Location = new System.Drawing.Point(7, 2);
			this.m_radioPathFull.Name = "m_radioPathFull";
			this.m_radioPathFull.Size = new System.Drawing.Size(68, 19);
			this.m_radioPathFull.TabIndex = 30;
			this.m_radioPathFull.Text = "&Full";
			this.m_radioPathFull.Click += new System.EventHandler(this.m_radioPathFull_Click);
			// 
			// m_groupEmail
			// 
			this.m_groupEmail.BackColor = System.Drawing.Color.Transparent;
			this.m_groupEmail.Controls.Add(this.m_checkEmailSuccessReports);
			this.m_groupEmail.Controls.Add(this.m_checkEmailErrorReports);
			this.m_groupEmail.Controls.Add(this.m_editEmail);
			this.m_groupEmail.Controls.Add(this.m_labelEmail);
			this.m_groupEmail.Location = new System.Drawing.Point(21, 520);
			this.m_groupEmail.Name = "m_groupEmail";
			this.m_groupEmail.Size = new System.Drawing.Size(819, 49);
			this.m_groupEmail.TabIndex = 25;
			this.m_groupEmail.TabStop = false;
			this.m_groupEmail.Text = "E-Mail Notifications";
			// 
			// m_checkEmailSuccessReports
			// 
			this.m_checkEmailSuccessReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkEmailSuccessReports.Location = new System.Drawing.Point(704, 16);
			this.m_checkEmailSuccessReports.Name = "m_checkEmailSuccessReports";
			this.m_checkEmailSuccessReports.Size = new System.Drawing.Size(112, 20);
			this.m_checkEmailSuccessReports.TabIndex = 36;
			this.m_checkEmailSuccessReports.Text = "Success Reports";
			// 
			// m_checkEmailErrorReports
			// 
			this.m_checkEmailErrorReports.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkEmailErrorReports.Location = new System.Drawing.Point(600, 16);
			this.m_checkEmailErrorReports.Name = "m_checkEmailErrorReports";
			this.m_checkEmailErrorReports.Size = new System.Drawing.Size(96, 20);
			this.m_checkEmailErrorReports.TabIndex = 35;
			this.m_checkEmailErrorReports.Text = "Error Reports";
			// 
			// m_editEmail
			// 
			this.m_editEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editEmail.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editEmail.Location = new System.Drawing.Point(102, 16);
			this.m_editEmail.Name = "m_editEmail";
			this.m_editEmail.Size = new System.Drawing.Size(490, 20);
			this.m_editEmail.TabIndex = 34;
			this.m_editEmail.Text = "";
			// 
			// m_labelEmail
			// 
			this.m_labelEmail.BackColor = System.Drawing.Color.Transparent;
			this.m_labelEmail.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelEmail.Location = new System.Drawing.Point(7, 22);
			this.m_labelEmail.Name = "m_labelEmail";
			this.m_labelEmail.Size = new System.Drawing.Size(96, 13);
			this.m_labelEmail.TabIndex = 3;
			this.m_labelEmail.Text = "E-Mail Address:";
			// 
			// m_groupActiveDays
			// 
			this.m_groupActiveDays.BackColor = System.Drawing.Color.Transparent;
			this.m_groupActiveDays.Controls.Add(this.m_comboFrequencyUnits);
			this.m_groupActiveDays.Controls.Add(this.m_editFrequency);
			this.m_groupActiveDays.Controls.Add(this.m_labelFrequency);
			this.m_groupActiveDays.Controls.Add(this.m_dtStartupTimePicker);
			this.m_groupActiveDays.Controls.Add(this.m_labelTime);
			this.m_groupActiveDays.Controls.Add(this.m_checkSunday);
			this.m_groupActiveDays.Controls.Add(this.m_checkSaturday);
			this.m_groupActiveDays.Controls.Add(this.m_checkFriday);
			this.m_groupActiveDays.Controls.Add(this.m_checkThursday);
			this.m_groupActiveDays.Controls.Add(this.m_checkWednesday);
			this.m_groupActiveDays.Controls.Add(this.m_checkTuesday);
			this.m_groupActiveDays.Controls.Add(this.m_checkMonday);
			this.m_groupActiveDays.Location = new System.Drawing.Point(21, 99);
			this.m_groupActiveDays.Name = "m_groupActiveDays";
			this.m_groupActiveDays.Size = new System.Drawing.Size(819, 43);
			this.m_groupActiveDays.TabIndex = 26;
			this.m_groupActiveDays.TabStop = false;
			this.m_groupActiveDays.Text = "Active Days";
			// 
			// m_comboFrequencyUnits
			// 
			this.m_comboFrequencyUnits.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.m_comboFrequencyUnits.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_comboFrequencyUnits.Items.AddRange(new object[] {
																	   "hours",
																	   "days",
																	   "weeks"});
			this.m_comboFrequencyUnits.Location = new System.Drawing.Point(752, 15);
			this.m_comboFrequencyUnits.Name = "m_comboFrequencyUnits";
			this.m_comboFrequencyUnits.Size = new System.Drawing.Size(56, 21);
			this.m_comboFrequencyUnits.TabIndex = 19;
			// 
			// m_editFrequency
			// 
			this.m_editFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editFrequency.Location = new System.Drawing.Point(716, 16);
			this.m_editFrequency.Minimum = new System.Decimal(new int[] {
																			1,
																			0,
																			0,
																			0});
			this.m_editFrequency.Name = "m_editFrequency";
			this.m_editFrequency.ReadOnly = true;
			this.m_editFrequency.Size = new System.Drawing.Size(35, 20);
			this.m_editFrequency.TabIndex = 18;
			this.m_editFrequency.Value = new System.Decimal(new int[] {
																		  1,
																		  0,
																		  0,
																		  0});
			// 
			// m_labelFrequency
			// 
			this.m_labelFrequency.BackColor = System.Drawing.Color.Transparent;
			this.m_labelFrequency.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelFrequency.Location = new System.Drawing.Point(646, 17);
			this.m_labelFrequency.Name = "m_labelFrequency";
			this.m_labelFrequency.Size = new System.Drawing.Size(70, 13);
			this.m_labelFrequency.TabIndex = 21;
			this.m_labelFrequency.Text = "&Frequency:";
			// 
			// m_dtStartupTimePicker
			// 
			this.m_dtStartupTimePicker.CustomFormat = "hh:mm tt";
			this.m_dtStartupTimePicker.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_dtStartupTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
			this.m_dtStartupTimePicker.Location = new System.Drawing.Point(569, 15);
			this.m_dtStartupTimePicker.Name = "m_dtStartupTimePicker";
			this.m_dtStartupTimePicker.ShowUpDown = true;
			this.m_dtStartupTimePicker.Size = new System.Drawing.Size(70, 20);
			this.m_dtStartupTimePicker.TabIndex = 17;
			// 
			// m_labelTime
			// 
			this.m_labelTime.BackColor = System.Drawing.Color.Transparent;
			this.m_labelTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelTime.Location = new System.Drawing.Point(528, 17);
			this.m_labelTime.Name = "m_labelTime";
			this.m_labelTime.Size = new System.Drawing.Size(39, 13);
			this.m_labelTime.TabIndex = 19;
			this.m_labelTime.Text = "&Time:";
			// 
			// m_checkSunday
			// 
			this.m_checkSunday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkSunday.Location = new System.Drawing.Point(459, 15);
			this.m_checkSunday.Name = "m_checkSunday";
			this.m_checkSunday.Size = new System.Drawing.Size(69, 19);
			this.m_checkSunday.TabIndex = 16;
			this.m_checkSunday.Text = "Sunday";
			// 
			// m_checkSaturday
			// 
			this.m_checkSaturday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkSaturday.Location = new System.Drawing.Point(385, 15);
			this.m_checkSaturday.Name = "m_checkSaturday";
			this.m_checkSaturday.Size = new System.Drawing.Size(71, 19);
			this.m_checkSaturday.TabIndex = 15;
			this.m_checkSaturday.Text = "Saturday";
			// 
			// m_checkFriday
			// 
			this.m_checkFriday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkFriday.Location = new System.Drawing.Point(323, 15);
			this.m_checkFriday.Name = "m_checkFriday";
			this.m_checkFriday.Size = new System.Drawing.Size(69, 19);
			this.m_checkFriday.TabIndex = 14;
			this.m_checkFriday.Text = "Friday";
			// 
			// m_checkThursday
			// 
			this.m_checkThursday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkThursday.Location = new System.Drawing.Point(244, 15);
			this.m_checkThursday.Name = "m_checkThursday";
			this.m_checkThursday.Size = new System.Drawing.Size(84, 19);
			this.m_checkThursday.TabIndex = 13;
			this.m_checkThursday.Text = "Thursday";
			// 
			// m_checkWednesday
			// 
			this.m_checkWednesday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkWednesday.Location = new System.Drawing.Point(155, 15);
			this.m_checkWednesday.Name = "m_checkWednesday";
			this.m_checkWednesday.Size = new System.Drawing.Size(85, 19);
			this.m_checkWednesday.TabIndex = 12;
			this.m_checkWednesday.Text = "Wednesday";
			// 
			// m_checkTuesday
			// 
			this.m_checkTuesday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkTuesday.Location = new System.Drawing.Point(81, 15);
			this.m_checkTuesday.Name = "m_checkTuesday";
			this.m_checkTuesday.Size = new System.Drawing.Size(71, 19);
			this.m_checkTuesday.TabIndex = 11;
			this.m_checkTuesday.Text = "Tuesday";
			// 
			// m_checkMonday
			// 
			this.m_checkMonday.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkMonday.Location = new System.Drawing.Point(7, 15);
			this.m_checkMonday.Name = "m_checkMonday";
			this.m_checkMonday.Size = new System.Drawing.Size(65, 19);
			this.m_checkMonday.TabIndex = 10;
			this.m_checkMonday.Text = "Monday";
			// 
			// m_checkEnabled
			// 
			this.m_checkEnabled.BackColor = System.Drawing.Color.Transparent;
			this.m_checkEnabled.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkEnabled.Location = new System.Drawing.Point(389, 39);
			this.m_checkEnabled.Name = "m_checkEnabled";
			this.m_checkEnabled.Size = new System.Drawing.Size(64, 19);
			this.m_checkEnabled.TabIndex = 1;
			this.m_checkEnabled.Text = "&Enabled";
			// 
			// m_checkDisplayProgressBar
			// 
			this.m_checkDisplayProgressBar.BackColor = System.Drawing.Color.Transparent;
			this.m_checkDisplayProgressBar.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkDisplayProgressBar.Location = new System.Drawing.Point(461, 34);
			this.m_checkDisplayProgressBar.Name = "m_checkDisplayProgressBar";
			this.m_checkDisplayProgressBar.Size = new System.Drawing.Size(144, 29);
			this.m_checkDisplayProgressBar.TabIndex = 39;
			this.m_checkDisplayProgressBar.Text = "Display &Progress Bar";
			// 
			// ConfigurationForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(854, 604);
			this.Controls.Add(this.m_checkDisplayProgressBar);
			this.Controls.Add(this.m_checkEnabled);
			this.Controls.Add(this.m_groupActiveDays);
			this.Controls.Add(this.m_groupEmail);
			this.Controls.Add(this.m_groupZipPathInfo);
			this.Controls.Add(this.m_groupRevolving);
			this.Controls.Add(this.m_btnRemoveSourceDir);
			this.Controls.Add(this.m_btnEditSourceDir);
			this.Controls.Add(this.m_btnAddSourceDir);
			this.Controls.Add(this.m_listSourceDirectories);
			this.Controls.Add(this.m_listSourceFiles);
			this.Controls.Add(this.m_editName);
			this.Controls.Add(this.m_editDestDir);
			this.Controls.Add(this.m_editDestZip);
			this.Controls.Add(this.m_labelSourceDirectories);
			this.Controls.Add(this.m_btnRemoveSourceFile);
			this.Controls.Add(this.m_btnAddSourceFile);
			this.Controls.Add(this.m_labelSourceFiles);
			this.Controls.Add(this.m_btnDestDir);
			this.Controls.Add(this.m_labelDestZip);
			this.Controls.Add(this.m_labelDestDir);
			this.Controls.Add(this.m_panelDestination);
			this.Controls.Add(this.m_panelType);
			this.Controls.Add(this.m_labelName);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_btnDestZip);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ConfigurationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Profile Editor";
			this.TransparencyKey = System.Drawing.Color.Red;
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ConfigurationForm_MouseDown);
			this.Load += new System.EventHandler(this.ConfigurationForm_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ConfigurationForm_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ConfigurationForm_MouseMove);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.ConfigurationForm_HelpRequested);
			this.m_panelType.ResumeLayout(false);
			this.m_panelDestination.ResumeLayout(false);
			this.m_groupRevolving.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_editRevolvingNumMonths)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_editRevolvingMonthDay)).EndInit();
			this.m_groupZipPathInfo.ResumeLayout(false);
			this.m_panelZipPathInfo.ResumeLayout(false);
			this.m_groupEmail.ResumeLayout(false);
			this.m_groupActiveDays.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_editFrequency)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Works on clones of the profile's lists, so the profile's own lists are replaced only
		/// when OK writes the local copies back.
		/// </summary>
		private void ConfigurationForm_Load(object sender, System.EventArgs e)
		{
			// install local copies (to work with)
			m_strLocalSourceFileArray = m_configuration.SourceFileArray.Clone();
			m_dirLocalInfoArrayList = m_configuration.DirInfoArrayList.Clone();

			// initialize our lists
			m_listSourceFiles.Target = this;
			// The file list draws its rows from this form through IListViewTarget, and the
			// directory list draws them from the local directory list.
			m_listSourceFiles.ID = CustomListView.ListViewIDs.eSourceFiles;
			m_listSourceDirectories.Target = m_dirLocalInfoArrayList;
			m_listSourceDirectories.ID = CustomListView.ListViewIDs.eSourceDirs;
			// Fills both views from their targets before anything is selected in them.
			m_listSourceFiles.OnUpdate();
			m_listSourceDirectories.OnUpdate();

			// The controls must hold the profile's values before EnableWindows runs, because
			// EnableWindows reads the radio buttons that this call sets.
			UpdateData(false);

			// enable any controls
			EnableWindows();

			// Selects the first row of each list that has rows, so Edit and Remove start with a
			// selection. An empty list gets no selection.
			if(m_strLocalSourceFileArray.Count > 0)
			{
				m_listSourceFiles.SelectRowByIndex(0);
			}

			if(m_dirLocalInfoArrayList.Count > 0)
			{
				m_listSourceDirectories.SelectRowByIndex(0);
			}
		}

		/// <summary>
		/// Derives every control state from the current radio buttons and list selections, so it is
		/// safe to call after any change.
		/// </summary>
		public void EnableWindows()
		{
			bool bRevolving = false, bDestIsZipFile = false;

			bRevolving = m_radioTypeRevolving.Checked;
			bDestIsZipFile = m_radioDestinationZipFile.Checked;
			// The backup type panel is enabled only for a zip destination, and the revolving group
			// only for a zip destination that is also revolving. For example, with Directory and
			// Revolving both checked, the revolving group is disabled, and UpdateData(true) stores
			// IsRevolvingBackup as false.
			m_panelType.Enabled = bDestIsZipFile;
			m_groupRevolving.Enabled  =	(bDestIsZipFile && bRevolving);
			// The directory and zip editors, labels and browse buttons share one location, so
			// exactly one of the two sets is shown.
			m_editDestDir.Visible = !bDestIsZipFile;
			m_labelDestDir.Visible = !bDestIsZipFile;
			m_btnDestDir.Visible = !bDestIsZipFile;
			m_labelDestZip.Visible = bDestIsZipFile;
			m_editDestZip.Visible = bDestIsZipFile;
			m_btnDestZip.Visible = bDestIsZipFile;

			// The base directory field follows the Relative radio. The whole zip path group is
			// still disabled unless the destination is a zip file.
			m_editZipPathBaseDir.Enabled = m_radioPathRelative.Checked;
			m_btnZipPathBaseDir.Enabled = m_radioPathRelative.Checked;

			m_groupZipPathInfo.Enabled = bDestIsZipFile;

			// Remove and Edit need a selected row. The handlers they call also check the
			// selection.
			m_btnRemoveSourceFile.Enabled = (m_listSourceFiles.SelectedItems.Count > 0);
			m_btnEditSourceDir.Enabled = (m_listSourceDirectories.SelectedItems.Count > 0);
			m_btnRemoveSourceDir.Enabled = (m_listSourceDirectories.SelectedItems.Count > 0);
		}

		private void ConfigurationForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_bDragging = true;
			// Stores the form's position minus the cursor's screen position. For example, form at
			// (100,200) and cursor at (150,230) give an offset of (-50,-30).
			m_ptDragStartOffset = new Point(Location.X - Control.MousePosition.X, Location.Y - Control.MousePosition.Y);
		}

		private void ConfigurationForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left && m_bDragging)
			{
				Point ptCursor = Control.MousePosition;
				// The cursor plus the offset keeps the grab point under the pointer: a cursor at
				// (160,240) moves the form to (110,210).
				ptCursor.Offset(m_ptDragStartOffset.X, m_ptDragStartOffset.Y);

				this.Location = ptCursor;
			}
		}

		private void ConfigurationForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_bDragging = false;
		}

		/// <summary>
		/// Each radio click only recomputes the control states; the chosen values are read later by
		/// UpdateData(true).
		/// </summary>
		private void m_radioTypeStandard_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioTypeRevolving_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioDestinationZipFile_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioDestinationDirectory_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioPathFull_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioPathRelative_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_btnAddSourceFile_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			string strFirst = "";

			// The editor is hidden while the file dialog is open and shown again afterwards,
			// whatever the user chooses.
			Visible = false;
			dlg.Filter = "All Files (*.*)|*.*";
			dlg.Multiselect = true;
			dlg.CheckPathExists = true;

			if(dlg.ShowDialog() == DialogResult.OK)
			{
				// Every chosen file is appended to the local list, and the first one is remembered
				// so it can be selected after the list refreshes.
				foreach(string strFile in dlg.FileNames)
				{
					m_strLocalSourceFileArray.Add(strFile);
					if(strFirst.Length == 0)
					{
						strFirst = strFile;
					}
				}

				m_listSourceFiles.OnUpdate();
				EnableWindows();
				if(strFirst.Length > 0)
				{
					// Rows are tagged with their path string (GetListTag returns the row's text),
					// so the path selects the row.
					m_listSourceFiles.SelectRowByTag(strFirst);
				}
			}
			dlg.Dispose();

			Visible = true;
		}

		private void m_btnRemoveSourceFile_Click(object sender, System.EventArgs e)
		{
			if(m_listSourceFiles.SelectedItems.Count > 0)
			{
				if(MessageBox.Show("Are you sure that you want to remove the source file from the list ?", "Backup Scheduler", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					// The row text is the file path from GetListValue, so the path finds the entry
					// to remove in the local list.
					m_strLocalSourceFileArray.RemoveAt(m_strLocalSourceFileArray.IndexOf(m_listSourceFiles.SelectedItems[0].Text));
					m_listSourceFiles.OnUpdate();
					EnableWindows();
				}
			}
		}

		private void m_btnAddSourceDir_Click(object sender, System.EventArgs e)
		{
			DirectoryInformationForm dlg = null;
			// The new entry is filled in by DirectoryInformationForm, and it is added to the local
			// list only if that dialog returns OK.
			DirectoryInformation dirInfo = new DirectoryInformation();

			try
			{
				Visible = false;

				dlg = new DirectoryInformationForm();
				dlg.Target = dirInfo;

				if(dlg.ShowDialog() == DialogResult.OK)
				{
					m_dirLocalInfoArrayList.Add(dirInfo);
					m_listSourceDirectories.OnUpdate();
					EnableWindows();
					m_listSourceDirectories.SelectRowByTag(dirInfo);
				}
				dlg.Dispose();
				Visible = true;

			}
			catch(Exception ex)
			{
				// Errors are only traced; the user sees no message.
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}
		}

		private void m_btnEditSourceDir_Click(object sender, System.EventArgs e)
		{
			OnEditSourceDirectory();
		}

		private void m_btnRemoveSourceDir_Click(object sender, System.EventArgs e)
		{
			DirectoryInformation dirInfo = null; 

			try
			{
				// Returns null when nothing is selected, so no confirmation is shown.
				dirInfo = GetSelectedDirectoryInformation();
				if(dirInfo != null)
				{
					if(MessageBox.Show("Are you sure that you want to remove the source directory from the list ?", "Backup Scheduler", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						// Removes by reference: the object is looked up again in the local list to
						// find its index.
						m_dirLocalInfoArrayList.RemoveAt(m_dirLocalInfoArrayList.IndexOf(dirInfo));
						m_listSourceDirectories.OnUpdate();
						EnableWindows();
					}
				}
			}
			catch(Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}
		}

		private void m_listSourceFiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_listSourceDirectories_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_listSourceDirectories_DoubleClick(object sender, System.EventArgs e)
		{
			OnEditSourceDirectory();
		}

		protected DirectoryInformation GetSelectedDirectoryInformation()
		{
			DirectoryInformation dirInfo = null; 

			try
			{
				// The selected row's tag is the DirectoryInformation object itself. A failed cast
				// or lookup is traced, and null is returned.
				dirInfo = (DirectoryInformation)m_listSourceDirectories.GetSelectedTag();
			}
			catch(System.Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}

			return dirInfo;
		}

		protected void OnEditSourceDirectory()
		{
			DirectoryInformationForm dlg = null;
			DirectoryInformation dirInfo = null;

			try
			{
				// Hidden even when no row is selected, and shown again once the edit ends.
				Visible = false;

				dirInfo = GetSelectedDirectoryInformation();

				if(dirInfo != null)
				{
					dlg = new DirectoryInformationForm();
					// The dialog works directly on the selected object, and nothing is copied back
					// here. On OK the list is only redrawn from the object the dialog was given.
					dlg.Target = dirInfo;

					if(dlg.ShowDialog() == DialogResult.OK)
					{
						m_listSourceDirectories.OnUpdate();
						EnableWindows();
						m_listSourceDirectories.SelectRowByTag(dirInfo);
					}
					dlg.Dispose();
				}
				Visible = true;

			}
			catch(Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}
		}

		private void m_btnDestZip_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog dlg = new SaveFileDialog();

			Visible = false;

			// CheckFileExists is false so that a new zip file name can be chosen. DefaultExt adds
			// ".zip" when the typed name has no extension. The dialog starts from the current
			// text.
			dlg.Filter = "zip files (*.zip)|*.zip|All files (*.*)|*.*";
			dlg.CheckFileExists = false;
			dlg.CheckPathExists = true;
			dlg.DefaultExt = "zip";
			dlg.FileName = m_editDestZip.Text;

			if(dlg.ShowDialog() == DialogResult.OK)
			{
				m_editDestZip.Text = dlg.FileName;
			}
			dlg.Dispose();

			Visible = true;
		}

		private void m_btnDestDir_Click(object sender, System.EventArgs e)
		{
			FolderBrowser folderBrowser = new FolderBrowser(this);

			Visible = false;

			folderBrowser.Title = "Select a destination directory to backup to.";
			// Starts from the current text and writes the result back only when the browser
			// returns true. Cancelling leaves the field as it was.
			folderBrowser.Selection = m_editDestDir.Text;

			if (folderBrowser.BrowseForFolder())
			{
				m_editDestDir.Text = folderBrowser.Selection;
			} 

			Visible = true;		
		}

		private void m_btnZipPathBaseDir_Click(object sender, System.EventArgs e)
		{
			FolderBrowser folderBrowser = new FolderBrowser(this);

			Visible = false;

			folderBrowser.Title = "Select a base directory that all files in the zip file will have paths stored relative to.";
			// Same pattern as the destination browser, but for the base directory that relative
			// zip paths are taken from.
			folderBrowser.Selection = m_editZipPathBaseDir.Text;

			if (folderBrowser.BrowseForFolder())
			{
				m_editZipPathBaseDir.Text = folderBrowser.Selection;
			} 

			Visible = true;		
		}

		/// <summary>
		/// Returns false at the first file whose root differs from strDirRoot and reports that file
		/// through the ref argument. For example, root "D:\" and file "C:\a\b.txt" (root "C:\")
		/// fail. An empty list returns true.
		/// </summary>
		protected bool EnsureAllSourceFilesHaveDirectoryRoot(string strDirRoot, ref string strFailedFile)
		{
			bool bSuccess = true;

			foreach(string strFile in m_strLocalSourceFileArray)
			{
				// Drive letters match whatever their case, e.g. "c:\" and "C:\".
				if(String.Compare(Directory.GetDirectoryRoot(strFile), strDirRoot, true) != 0)
				{
					strFailedFile = strFile;
					bSuccess = false;
					break;
				}
			}

			return bSuccess;
		}

		/// <summary>
		/// Same check for each source directory entry, using its Directory path.
		/// </summary>
		protected bool EnsureAllSourceDirectoriesHaveDirectoryRoot(string strDirRoot, ref string strFailedDir)
		{
			bool bSuccess = true;

			foreach(DirectoryInformation dirInfo in m_dirLocalInfoArrayList)
			{
				if(String.Compare(Directory.GetDirectoryRoot(dirInfo.Directory), strDirRoot, true) != 0)
				{
					strFailedDir = dirInfo.Directory;
					bSuccess = false;
					break;
				}
			}

			return bSuccess;
		}
	
		/// <summary>
		/// The flag sets the direction: true copies the controls into the profile, false copies the
		/// profile into the controls. A null profile throws inside the try, so the error is traced
		/// and nothing is copied.
		/// </summary>
		public void UpdateData( bool bDlgToVars )
		{
			Hashtable activeDaysMap = new Hashtable();

			try 
			{
				if(m_configuration == null)
				{
					throw new Exception("ConfigurationForm requires a configuration reference to work with.");
				}

				if ( bDlgToVars )
				{
					// dialog to data
					m_configuration.Name = m_editName.Text;
					m_configuration.Enabled = m_checkEnabled.Checked;
					m_configuration.DisplayProgressBar = m_checkDisplayProgressBar.Checked;
					// A revolving setting is stored only together with a zip destination, matching
					// what EnableWindows allows.
					m_configuration.IsRevolvingBackup = (m_radioTypeRevolving.Checked && m_radioDestinationZipFile.Checked);
					m_configuration.DestinationTypeProperty = m_radioDestinationDirectory.Checked ? ConfigurationItem.DestinationType.eDirectory : ConfigurationItem.DestinationType.eZipFile;
					// The destination directory is saved without a trailing slash, and the zip
					// base directory is saved with one.
					m_configuration.DestDir = FileUtils.RemoveTrailingSlash(m_editDestDir.Text);
					m_configuration.DestZip = m_editDestZip.Text;

					// build our active days table
					if(m_checkMonday.Checked) activeDaysMap.Add(DayOfWeek.Monday, 1);
					// Only checked days become keys, each with the value 1, so an unchecked day is
					// simply absent from the table.
					if(m_checkTuesday.Checked) activeDaysMap.Add(DayOfWeek.Tuesday, 1);
					if(m_checkWednesday.Checked) activeDaysMap.Add(DayOfWeek.Wednesday, 1);
					if(m_checkThursday.Checked) activeDaysMap.Add(DayOfWeek.Thursday, 1);
					if(m_checkFriday.Checked) activeDaysMap.Add(DayOfWeek.Friday, 1);
					if(m_checkSaturday.Checked) activeDaysMap.Add(DayOfWeek.Saturday, 1);
					if(m_checkSunday.Checked) activeDaysMap.Add(DayOfWeek.Sunday, 1);
					m_configuration.ActiveDaysMap = activeDaysMap;

					m_configuration.ScheduledTime = m_dtStartupTimePicker.Value;
					m_configuration.Frequency = (int)m_editFrequency.Value;
					// Casts the combo indexes straight to the enums, which depends on the item
					// order set in InitializeComponent.
					m_configuration.FrequencyUnitsProperty = (ConfigurationItem.FrequencyUnits)m_comboFrequencyUnits.SelectedIndex;
					m_configuration.RevolvingWeekDay = (DayOfWeek)m_comboRevolvingWeekday.SelectedIndex;
					m_configuration.RevolvingMonthDay = (int)m_editRevolvingMonthDay.Value;
					m_configuration.RevolvingKeepNumPrevMonths = (int)m_editRevolvingNumMonths.Value;
					m_configuration.ZipPathTypeProperty = m_radioPathFull.Checked ? ConfigurationItem.ZipPathType.eFull : ConfigurationItem.ZipPathType.eRelative;
					m_configuration.ZipBaseDir = FileUtils.AddTrailingSlash(m_editZipPathBaseDir.Text);
					
					m_configuration.EmailAddress = m_editEmail.Text;
					m_configuration.EmailErrorReports = m_checkEmailErrorReports.Checked;
					m_configuration.EmailSuccessReports = m_checkEmailSuccessReports.Checked;
					
					// The profile takes the local lists themselves, so later edits to these lists
					// also reach the profile.
					m_configuration.SourceFileArray = m_strLocalSourceFileArray;
					m_configuration.DirInfoArrayList = m_dirLocalInfoArrayList;
				}
				else
				{
					// data to dialog
					m_editName.Text = m_configuration.Name;
					m_checkEnabled.Checked = m_configuration.Enabled;
					m_checkDisplayProgressBar.Checked = m_configuration.DisplayProgressBar;
					// Both radio buttons of each pair are set explicitly, so a value that matches
					// neither leaves both unchecked.
					m_radioTypeStandard.Checked = !m_configuration.IsRevolvingBackup;
					m_radioTypeRevolving.Checked = m_configuration.IsRevolvingBackup;
					m_radioDestinationDirectory.Checked = (m_configuration.DestinationTypeProperty == ConfigurationItem.DestinationType.eDirectory);
					m_radioDestinationZipFile.Checked = (m_configuration.DestinationTypeProperty == ConfigurationItem.DestinationType.eZipFile);
					m_editDestDir.Text = m_configuration.DestDir;
					m_editDestZip.Text = m_configuration.DestZip;

					// show our active days
					m_checkMonday.Checked = m_configuration.IsActiveDay(DayOfWeek.Monday);
					m_checkTuesday.Checked = m_configuration.IsActiveDay(DayOfWeek.Tuesday);
					m_checkWednesday.Checked = m_configuration.IsActiveDay(DayOfWeek.Wednesday);
					m_checkThursday.Checked = m_configuration.IsActiveDay(DayOfWeek.Thursday);
					m_checkFriday.Checked = m_configuration.IsActiveDay(DayOfWeek.Friday);
					m_checkSaturday.Checked = m_configuration.IsActiveDay(DayOfWeek.Saturday);
					m_checkSunday.Checked = m_configuration.IsActiveDay(DayOfWeek.Sunday);
					m_dtStartupTimePicker.Value = m_configuration.ScheduledTime;
					// These NumericUpDown controls have minimums of 1 and fixed maximums, and a
					// value outside the range makes the Value setter throw. The catch below then
					// skips every field after that one.
					m_editFrequency.Value = m_configuration.Frequency;
					m_comboFrequencyUnits.SelectedIndex = (int)m_configuration.FrequencyUnitsProperty;
					m_comboRevolvingWeekday.SelectedIndex = (int)m_configuration.RevolvingWeekDay;
					m_editRevolvingMonthDay.Value = m_configuration.RevolvingMonthDay;
					m_editRevolvingNumMonths.Value = m_configuration.RevolvingKeepNumPrevMonths;
					m_radioPathFull.Checked = (m_configuration.ZipPathTypeProperty == ConfigurationItem.ZipPathType.eFull);
					m_radioPathRelative.Checked = (m_configuration.ZipPathTypeProperty == ConfigurationItem.ZipPathType.eRelative);
					m_editZipPathBaseDir.Text = m_configuration.ZipBaseDir;

					m_editEmail.Text = m_configuration.EmailAddress;
					m_checkEmailErrorReports.Checked = m_configuration.EmailErrorReports;
					m_checkEmailSuccessReports.Checked = m_configuration.EmailSuccessReports;
				}
			}
			catch(Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}
		}

		/*
		 * We restrict users a little since we will need certain information. We make sure that users provide the necessary information when
		 * they select these types of profiles.
		 */
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			bool bSuccess = true;

			try
			{
				// Only the first failing check is reported: the name and destination checks form one
				// else-if chain, and the source check follows it when all of them passed.
				if(m_editName.Text.Trim().Length == 0)
				{
					MessageBox.Show("Please provide a Profile name!", Application.ProductName);
					m_editName.Focus();
					bSuccess = false;
				}
				else if(m_radioDestinationZipFile.Checked && m_editDestZip.Text.Trim().Length == 0)
				{
					MessageBox.Show("Please provide a Destination Zip Path!", Application.ProductName);
					m_editDestZip.Focus();
					bSuccess = false;
				}
				else if(m_radioDestinationDirectory.Checked && m_editDestDir.Text.Trim().Length == 0)
				{
					MessageBox.Show("Please provide a Destination Directory!", Application.ProductName);
					m_editDestDir.Focus();
					bSuccess = false;
				}
				else if(m_radioPathRelative.Checked && m_radioDestinationZipFile.Checked)
				{
					if(m_editZipPathBaseDir.Text.Trim().Length == 0)
					{
						MessageBox.Show("If you choose to use relative zip file path information then you must supply a Base Directory!", Application.ProductName);
						m_editZipPathBaseDir.Focus();
						bSuccess = false;
					}
					else if(!Directory.Exists(m_editZipPathBaseDir.Text))
					{
						MessageBox.Show("If you choose to use relative zip file path information then the Base Directory you specify must exist. The directory '" + m_editZipPathBaseDir.Text + "' does not exist!", Application.ProductName);
						m_editZipPathBaseDir.Focus();
						bSuccess = false;
					}
					else
					{
						// ensure that all of our items have the same directory root...
						string strErrDirRoot = Directory.GetDirectoryRoot(m_editZipPathBaseDir.Text);
						string strInvalidFile = "", strInvalidDir = "";

						if(!EnsureAllSourceFilesHaveDirectoryRoot(strErrDirRoot, ref strInvalidFile))
						{
							MessageBox.Show("If you choose to use relative zip file path information then all source files you specify must exist on the same drive as the base directory. The file '" + strInvalidFile + "' is not on the drive '" + strErrDirRoot + "'.", Application.ProductName);
							m_editZipPathBaseDir.Focus();
							bSuccess = false;
						}
						else if(!EnsureAllSourceDirectoriesHaveDirectoryRoot(strErrDirRoot, ref strInvalidDir))
						{
							MessageBox.Show("If you choose to use relative zip file path information then all source directories you specify must exist on the same drive as the base directory. The directory '" + strInvalidDir + "' is not on the drive '" + strErrDirRoot + "'.", Application.ProductName);
							m_editZipPathBaseDir.Focus();
							bSuccess = false;
						}
					}
				}

				// The source check runs after the whole chain, so it also follows a passed zip
				// base directory check.
				if(bSuccess && m_listSourceFiles.Items.Count == 0 && m_listSourceDirectories.Items.Count == 0)
				{
					// Counts the list view rows, which mirror the local lists after each OnUpdate
					// call.
					MessageBox.Show("You have not specified any files or directories to backup!", Application.ProductName);
					m_listSourceDirectories.Focus();
					bSuccess = false;
				}

				if(bSuccess)
				{
					// Writes to the profile only after every check has passed. Setting OK then
					// closes the modal dialog.
					UpdateData(true);
					DialogResult = DialogResult.OK;
				}
				else
				{
					// The OK button has no DialogResult of its own, so None keeps the dialog open
					// after a failed check, and the user can correct the field that has focus.
					DialogResult = DialogResult.None;
				}
			}
			catch(Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}
		}

		private void ConfigurationForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			// F1 opens the profile help topic from the help location kept by MainForm.
			Help.ShowHelp(this, MainForm.HelpURL, HelpNavigator.Topic, "html/step1name.htm");
		}

		// -----------------------
		// IListViewTarget interface

		public CustomListViewColumnInfoArrayList GetColumnDetails(int nListWidth, ref bool bAllowSorting)
		{
			// The file list has a single column as wide as the list, and sorting is allowed.
			CustomListViewColumnInfoArrayList columnInfo = new CustomListViewColumnInfoArrayList();

			bAllowSorting = true;
			columnInfo.Add(new CustomListViewColumnInfo("File", nListWidth, HorizontalAlignment.Left, typeof(System.String)));

			return columnInfo;
		}

		public int GetNumRows()
		{
			// The row count of the source file view is the size of the local file list.
			return m_strLocalSourceFileArray.Count;
		}

		public string GetListValue(int nRow, int nCol)
		{
			string strRetVal = "";

			try
			{
				// The column index is ignored because there is only one column. A row outside the
				// list yields an empty string.
				if(nRow >= 0 && nRow < m_strLocalSourceFileArray.Count)
				{
					strRetVal = m_strLocalSourceFileArray[nRow];
				}
			}
			catch(Exception ex)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(ex.Message + ex.StackTrace);
				}
			}

			return strRetVal;
		}

		public object GetListTag(int nRow)
		{
			// Each row's tag is its path string, which is what SelectRowByTag and the removal
			// lookup rely on.
			return GetListValue(nRow, 0);
		}

		public System.Drawing.Font GetListItemFont(int nRow)
		{
			// Every row gets the same regular font, and a new Font object is created on each call.
			return new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 0);
		}
	}
}
