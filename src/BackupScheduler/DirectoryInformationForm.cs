/*
 * Provides a borderless dialog that edits a DirectoryInformation: the caller sets Target before
 * showing it, Load copies Target's directory, recursion flag and extension maps into the controls,
 * and an accepted OK copies them back. The two radio buttons pick include or exclude mode, and
 * EnableWindows keeps only the matching extension box editable. OK rejects an exclude list
 * containing the * wildcard and keeps the dialog open in that case. Because the form has no
 * border, mouse handlers let the user drag it by its background.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Resources;

namespace BackupScheduler
{
	/// <summary>
	/// Dialog for editing the settings of a backup source directory.
	/// </summary>
	public partial class DirectoryInformationForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TextBox m_editDirectory;
		private System.Windows.Forms.Label m_labelDirectory;
		private System.Windows.Forms.Button m_btnDirectory;
		private System.Windows.Forms.CheckBox m_checkRecursively;
		private System.Windows.Forms.Label m_labelInfo;
		private System.Windows.Forms.Button m_btnCancel;
		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Panel m_panelExtensions;
		private System.Windows.Forms.RadioButton m_radioExcludeExtensions;
		private System.Windows.Forms.RadioButton m_radioIncludeExtensions;
		private System.Windows.Forms.TextBox m_editIncludeExtensions;
		private System.Windows.Forms.TextBox m_editExcludeExtensions;
		
		/// <summary>
		/// Object being edited; it must be non-null before Load or OK, because UpdateData refuses
		/// to work without it.
		/// </summary>
		protected DirectoryInformation m_DirectoryInformation = null;
		/// <summary>
		/// Drag state shared by the mouse handlers: set on MouseDown, cleared on MouseUp.
		/// </summary>
		protected bool m_bDragging = false;
		protected System.Drawing.Point m_ptDragStartOffset;
		public DirectoryInformation Target { 
			get { return m_DirectoryInformation; } 
			set { m_DirectoryInformation = value; }
		}

		#region Windows Form Code

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public DirectoryInformationForm()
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
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DirectoryInformationForm));
			this.m_editDirectory = new System.Windows.Forms.TextBox();
			this.m_labelDirectory = new System.Windows.Forms.Label();
			this.m_btnDirectory = new System.Windows.Forms.Button();
			this.m_checkRecursively = new System.Windows.Forms.CheckBox();
			this.m_labelInfo = new System.Windows.Forms.Label();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_panelExtensions = new System.Windows.Forms.Panel();
			this.m_editExcludeExtensions = new System.Windows.Forms.TextBox();
			this.m_editIncludeExtensions = new System.Windows.Forms.TextBox();
			this.m_radioExcludeExtensions = new System.Windows.Forms.RadioButton();
			this.m_radioIncludeExtensions = new System.Windows.Forms.RadioButton();
			this.m_panelExtensions.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_editDirectory
			// 
			this.m_editDirectory.Font = new System.Drawing.Font("Gill Sans MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editDirectory.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editDirectory.Location = new System.Drawing.Point(93, 40);
			this.m_editDirectory.Name = "m_editDirectory";
			this.m_editDirectory.Size = new System.Drawing.Size(443, 23);
			this.m_editDirectory.TabIndex = 0;
			this.m_editDirectory.Text = "";
			// 
			// m_labelDirectory
			// 
			this.m_labelDirectory.BackColor = System.Drawing.Color.Transparent;
			this.m_labelDirectory.Font = new System.Drawing.Font("Gill Sans MT", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelDirectory.Location = new System.Drawing.Point(25, 43);
			this.m_labelDirectory.Name = "m_labelDirectory";
			this.m_labelDirectory.Size = new System.Drawing.Size(64, 16);
			this.m_labelDirectory.TabIndex = 4;
			this.m_labelDirectory.Text = "&Directory:";
			// 
			// m_btnDirectory
			// 
			this.m_btnDirectory.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnDirectory.Location = new System.Drawing.Point(547, 41);
			this.m_btnDirectory.Name = "m_btnDirectory";
			this.m_btnDirectory.Size = new System.Drawing.Size(24, 23);
			this.m_btnDirectory.TabIndex = 1;
			this.m_btnDirectory.Text = "...";
			this.m_btnDirectory.Click += new System.EventHandler(this.m_btnDirectory_Click);
			// 
			// m_checkRecursively
			// 
			this.m_checkRecursively.BackColor = System.Drawing.Color.Transparent;
			this.m_checkRecursively.Font = new System.Drawing.Font("Gill Sans MT", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_checkRecursively.Location = new System.Drawing.Point(96, 64);
			this.m_checkRecursively.Name = "m_checkRecursively";
			this.m_checkRecursively.Size = new System.Drawing.Size(328, 24);
			this.m_checkRecursively.TabIndex = 2;
			this.m_checkRecursively.Text = "&Automatically Include directories below this one";
			// 
			// m_labelInfo
			// 
			this.m_labelInfo.BackColor = System.Drawing.Color.Transparent;
			this.m_labelInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelInfo.Location = new System.Drawing.Point(24, 86);
			this.m_labelInfo.Name = "m_labelInfo";
			this.m_labelInfo.Size = new System.Drawing.Size(552, 48);
			this.m_labelInfo.TabIndex = 11;
			this.m_labelInfo.Text = "Either specify a list of file extensions that will be included in the backup fro" +
				"m below this directory or alternatively specify which file extensions should be" +
				" excluded from the backup (all other file extensions will be included).  File E" +
				"xtensions should be separated by semi-colons (eg. txt;log;exe;doc;xls)";
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnCancel.Font = new System.Drawing.Font("Gill Sans MT", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnCancel.Location = new System.Drawing.Point(506, 202);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.TabIndex = 40;
			this.m_btnCancel.Text = "Cancel";
			// 
			// m_btnOK
			// 
			this.m_btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOK.Font = new System.Drawing.Font("Gill Sans MT", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_btnOK.Location = new System.Drawing.Point(418, 202);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.TabIndex = 39;
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_panelExtensions
			// 
			this.m_panelExtensions.BackColor = System.Drawing.Color.Transparent;
			this.m_panelExtensions.Controls.Add(this.m_editExcludeExtensions);
			this.m_panelExtensions.Controls.Add(this.m_editIncludeExtensions);
			this.m_panelExtensions.Controls.Add(this.m_radioExcludeExtensions);
			this.m_panelExtensions.Controls.Add(this.m_radioIncludeExtensions);
			this.m_panelExtensions.Location = new System.Drawing.Point(24, 136);
			this.m_panelExtensions.Name = "m_panelExtensions";
			this.m_panelExtensions.Size = new System.Drawing.Size(552, 60);
			this.m_panelExtensions.TabIndex = 41;
			// 
			// m_editExcludeExtensions
			// 
			this.m_editExcludeExtensions.Font = new System.Drawing.Font("Gill Sans MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editExcludeExtensions.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editExcludeExtensions.Location = new System.Drawing.Point(128, 34);
			this.m_editExcludeExtensions.Name = "m_editExcludeExtensions";
			this.m_editExcludeExtensions.Size = new System.Drawing.Size(416, 23);
			this.m_editExcludeExtensions.TabIndex = 6;
			this.m_editExcludeExtensions.Text = "";
			// 
			// m_editIncludeExtensions
			// 
			this.m_editIncludeExtensions.Font = new System.Drawing.Font("Gill Sans MT", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_editIncludeExtensions.ForeColor = System.Drawing.Color.SaddleBrown;
			this.m_editIncludeExtensions.Location = new System.Drawing.Point(128, 4);
			this.m_editIncludeExtensions.Name = "m_editIncludeExtensions";
			this.m_editIncludeExtensions.Size = new System.Drawing.Size(416, 23);
			this.m_editIncludeExtensions.TabIndex = 5;
			this.m_editIncludeExtensions.Text = "";
			// 
			// m_radioExcludeExtensions
			// 
			this.m_radioExcludeExtensions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioExcludeExtensions.Location = new System.Drawing.Point(8, 34);
			this.m_radioExcludeExtensions.Name = "m_radioExcludeExtensions";
			this.m_radioExcludeExtensions.Size = new System.Drawing.Size(152, 24);
			this.m_radioExcludeExtensions.TabIndex = 4;
			this.m_radioExcludeExtensions.Text = "&Exclude Extensions:";
			this.m_radioExcludeExtensions.Click += new System.EventHandler(this.m_radioExcludeExtensions_Click);
			// 
			// m_radioIncludeExtensions
			// 
			this.m_radioIncludeExtensions.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_radioIncludeExtensions.Location = new System.Drawing.Point(8, 6);
			this.m_radioIncludeExtensions.Name = "m_radioIncludeExtensions";
			this.m_radioIncludeExtensions.Size = new System.Drawing.Size(160, 22);
			this.m_radioIncludeExtensions.TabIndex = 3;
			this.m_radioIncludeExtensions.Text = "&Include Extensions";
			this.m_radioIncludeExtensions.Click += new System.EventHandler(this.m_radioIncludeExtensions_Click);
			// 
			// DirectoryInformationForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.SystemColors.Control;
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(592, 229);
			this.Controls.Add(this.m_panelExtensions);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_labelInfo);
			this.Controls.Add(this.m_checkRecursively);
			this.Controls.Add(this.m_btnDirectory);
			this.Controls.Add(this.m_editDirectory);
			this.Controls.Add(this.m_labelDirectory);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DirectoryInformationForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Directory Information";
			this.TransparencyKey = System.Drawing.Color.Red;
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.DirectoryInformationForm_HelpRequested);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DirectoryInformationForm_MouseDown);
			this.Load += new System.EventHandler(this.DirectoryInformationForm_Load);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.DirectoryInformationForm_MouseUp);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DirectoryInformationForm_MouseMove);
			this.m_panelExtensions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Fills the controls from Target first so EnableWindows sees the radio state loaded from
		/// the data.
		/// </summary>
		private void DirectoryInformationForm_Load(object sender, System.EventArgs e)
		{
			UpdateData(false);
		
			EnableWindows();
		}

		private void m_btnDirectory_Click(object sender, System.EventArgs e)
		{
			FolderBrowser folderBrowser = new FolderBrowser(this);
			folderBrowser.Title = @"Select a directory to backup.";
			folderBrowser.Selection = m_editDirectory.Text;
			// Selection is preset to the current text, and the box is only overwritten when the
			// browse returns true.
			if(folderBrowser.BrowseForFolder())
			{
				m_editDirectory.Text = folderBrowser.Selection;
			}		
		}

		private void m_radioIncludeExtensions_Click(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_radioExcludeExtensions_Click(object sender, System.EventArgs e)
		{
			EnableWindows();	
		}

		/// <summary>
		/// Only the exclude list is checked, since * there would leave nothing to back up; when the
		/// check fails the dialog stays open.
		/// </summary>
		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			bool bAllow = true;
			StringArrayList extensionList = null;
			bool bInclude = false;
			
			try
			{
				// Check to see that they are not excluding all extensions.
				bInclude = m_radioIncludeExtensions.Checked;
				if(!bInclude)
				{
					extensionList = DirectoryInformation.GetExtensionsList(m_editExcludeExtensions.Text);
					foreach(string extension in extensionList)
					{
						// Each * entry shows the message, so a list holding it twice shows two
						// messages.
						if(String.Compare(extension, "*") == 0)
						{
							MessageBox.Show(@"You cannot use the wildcard * in the exclude extensions text box as this would exclude all files in the directory!", Application.ProductName);
							m_editExcludeExtensions.Focus();
							bAllow = false;
						}
					}
				}
				if(bAllow)
				{
					// Result is set before copying back; any exception from UpdateData is traced
					// inside it and does not cancel the close.
					DialogResult = DialogResult.OK;
					UpdateData(true);
				}
				else
				{
					// The OK button has no DialogResult of its own, so None keeps the dialog open
					// for the user to edit the exclude list.
					DialogResult = DialogResult.None;
				}
			}
			catch (Exception exc)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exc.Message + exc.StackTrace);
				}
			}		
		}

		private void DirectoryInformationForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_bDragging = true;
			// Stores the form's screen position relative to the cursor, e.g. form at (200,150) and
			// mouse at (250,160) gives (-50,-10).
			m_ptDragStartOffset = new System.Drawing.Point(Location.X - MousePosition.X, Location.Y - MousePosition.Y);
		}

		private void DirectoryInformationForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Any button starts dragging, but only a left-button move repositions the form.
			if((e.Button == MouseButtons.Left) && m_bDragging)
			{
				System.Drawing.Point location = MousePosition;
				// Continuing the example, mouse at (300,200) plus (-50,-10) moves the form to
				// (250,190), keeping the grab point under the cursor.
				location.Offset(m_ptDragStartOffset.X, m_ptDragStartOffset.Y);
				Location = location;
			}	
		}

		private void DirectoryInformationForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_bDragging = false;
		}

		public void EnableWindows()
		{
			m_editIncludeExtensions.Enabled = m_radioIncludeExtensions.Checked;
			m_editExcludeExtensions.Enabled = m_radioExcludeExtensions.Checked;
		}
				
		/// <summary>
		/// True copies controls into Target, false copies Target into controls; errors are traced,
		/// never rethrown.
		/// </summary>
		public void UpdateData(bool bDlgToVars)
		{
			try
			{
				// With no Target, the throw is caught below, so controls keep their defaults and
				// nothing is written.
				if(m_DirectoryInformation == null)
				{
					throw new System.Exception("DirectoryInformationForm requires a directory info reference to work with.");
				}
				if(bDlgToVars)
				{
					m_DirectoryInformation.Directory = FileUtils.RemoveTrailingSlash(m_editDirectory.Text);
					m_DirectoryInformation.Recursive = m_checkRecursively.Checked;
					// The unselected mode gets an empty Hashtable, so at most one map carries
					// extensions after OK.
					m_DirectoryInformation.IncludeExtensionsMap =  m_radioIncludeExtensions.Checked ? DirectoryInformation.GetExtensionsMap(m_editIncludeExtensions.Text) : new Hashtable();
					m_DirectoryInformation.ExcludeExtensionsMap =  m_radioExcludeExtensions.Checked ? DirectoryInformation.GetExtensionsMap(m_editExcludeExtensions.Text) : new Hashtable();
				}
				else
				{
					m_editDirectory.Text = m_DirectoryInformation.Directory;
					m_checkRecursively.Checked = m_DirectoryInformation.Recursive;
					// Include mode is chosen only when the include map has entries; two empty maps
					// therefore open in exclude mode.
					m_radioIncludeExtensions.Checked = m_DirectoryInformation.IncludeExtensionsMap.Count > 0;
					m_editIncludeExtensions.Text = DirectoryInformation.GetExtensionsString(m_DirectoryInformation.IncludeExtensionsMap);
					// Keeps exactly one radio checked, since the code sets both rather than
					// relying on grouping.
					m_radioExcludeExtensions.Checked = !m_radioIncludeExtensions.Checked;
					m_editExcludeExtensions.Text = DirectoryInformation.GetExtensionsString(m_DirectoryInformation.ExcludeExtensionsMap);
				}
			}
			catch (Exception exc)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exc.Message + exc.StackTrace);
				}
			}		
		}

		private void DirectoryInformationForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{			 
			// F1 opens this dialog's help topic under MainForm.HelpURL.
			Help.ShowHelp(this, MainForm.HelpURL, HelpNavigator.Topic, @"html/step5backupsource.htm" );
		}
	}
}
