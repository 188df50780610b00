/*
 * Presents the options dialog for the backup scheduler. A left task pane with three entries
 * switches between overlapping General, Mail and Feedback panels, and the controls on those panels
 * are copied to and from a shared OptionsData object. The caller must assign OptionsData before
 * the form loads. On load the General panel is shown, UpdateData(false) fills the controls, and
 * EnableWindows decides which SMTP fields are usable. OK, Send Test Mail and Send Feedback Email
 * each run UpdateData(true) before they act. The form may also extract a theme library next to the
 * executable and deletes that copy when it is disposed.
 */
using System;
using System.Drawing;
using System.Diagnostics;
using System.Windows.Forms;
using System.ComponentModel;
using System.Management;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Text;

namespace BackupScheduler
{
	public class OptionsForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Each value is stored in a task item's Tag by InitializeTaskPane and read back by
		/// TaskItem_Click to pick the panel that ShowPanel makes visible.
		/// </summary>
		public enum		PanelType
		{
			eGeneral	= 0,
			eMail		= 1,
			eFeedback	= 2,
		}

		private System.Windows.Forms.Button m_btnOK;
		private System.Windows.Forms.Button m_btnCancel;
		private XPExplorerBar.TaskPane		m_taskPane;
		private XPExplorerBar.Expando		m_expandoGeneral;
		private XPExplorerBar.Expando		m_expandoMail;
		private XPExplorerBar.Expando		m_expandoFeedback;
		private System.Windows.Forms.Panel	m_panelLeftBar;
		private System.Windows.Forms.Panel	m_panelGeneral;
		private GradientLabel	m_labelTitleGeneral;
		private GradientLabel	m_labelTitleFeedback;
		private System.Windows.Forms.Panel	m_panelMail;
		private System.Windows.Forms.Panel	m_panelFeedback;
		private GradientLabel				m_labelTitleMail;
		private System.Windows.Forms.Label			m_labelTimerFrequency;
		private System.Windows.Forms.NumericUpDown	m_spinTimerFrequency;
		private System.Windows.Forms.Label			m_labelTimerFrequencyUnits;
		private System.Windows.Forms.Label	m_labelSenderMailAddress;
		private System.Windows.Forms.TextBox m_editSenderMailAddress;
		private System.Windows.Forms.GroupBox m_groupUseSMTPServer;
		private System.Windows.Forms.CheckBox m_checkUseSMTPServer;
		private System.Windows.Forms.Label m_labelSMTPServer;
		private System.Windows.Forms.GroupBox m_groupSMTPRequireAuthentication;
		private System.Windows.Forms.CheckBox m_checkSMTPRequireAuthentication;
		private System.Windows.Forms.Label m_labelLogOn;
		private System.Windows.Forms.Label m_labelSMTPUserName;
		private System.Windows.Forms.Label m_labelSMTPPassword;
		private System.Windows.Forms.TextBox m_editSMTPUserName;
		private System.Windows.Forms.TextBox m_editSMTPPassword;
		private System.Windows.Forms.TextBox m_editSMTPServer;
		private System.Windows.Forms.Button m_btnSendTestMail;
		private System.Windows.Forms.CheckBox			m_checkAutoStart;
		private System.Windows.Forms.Label				m_labelFeedbackInfo;
		private System.Windows.Forms.Label				m_labelFeedbackInfo2;
		private System.Windows.Forms.Label				m_labelFeedbackMessage;
		private System.Windows.Forms.TextBox			m_editFeedbackMessage;
		private System.Windows.Forms.PictureBox			m_feedbackHR;
		private System.Windows.Forms.Button				m_btnFeedbackSend;

		/// <summary>
		/// Holds the full path of the theme library only when this form extracted it. An empty
		/// string means there is nothing for Dispose to delete.
		/// </summary>
		protected string							m_strDeployedTheme = "";
		/// <summary>
		/// Shared settings object that the controls read from and write to. It must be set through
		/// the OptionsData property before the form loads, or UpdateData only traces an error and
		/// leaves the controls at their designer defaults.
		/// </summary>
		protected OptionsData						m_optionsData = null;
		public OptionsData OptionsData
		{
			get {return m_optionsData;}
			set {m_optionsData = value;}
		}

		private System.ComponentModel.Container components = null;

		public OptionsForm()
		{
			InitializeComponent();
			InitializeTaskPane();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// If the theme file had to be deployed, then it must be
				// cleaned up.

				if (m_strDeployedTheme.Length > 0)
				{
					// The existence check means DeleteFile is only called for a theme file that is
					// still there.
					if (System.IO.File.Exists(m_strDeployedTheme))
					{
						Utils.DeleteFile(m_strDeployedTheme);
					}
				}

				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// The three content panels share the same location (151, 0) and size (327 x 374), so they
		/// sit on top of each other. ShowPanel decides which one is seen by toggling Visible. The
		/// timer spin box accepts values from 1 to 1000, and its units label reads "secs".
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(OptionsForm));
			this.m_taskPane = new XPExplorerBar.TaskPane();
			this.m_expandoGeneral = new XPExplorerBar.Expando();
			this.m_expandoMail = new XPExplorerBar.Expando();
			this.m_expandoFeedback = new XPExplorerBar.Expando();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.m_btnCancel = new System.Windows.Forms.Button();
			this.m_panelLeftBar = new System.Windows.Forms.Panel();
			this.m_panelGeneral = new System.Windows.Forms.Panel();
			this.m_checkAutoStart = new System.Windows.Forms.CheckBox();
			this.m_labelTimerFrequencyUnits = new System.Windows.Forms.Label();
			this.m_spinTimerFrequency = new System.Windows.Forms.NumericUpDown();
			this.m_labelTimerFrequency = new System.Windows.Forms.Label();
			this.m_labelTitleGeneral = new BackupScheduler.GradientLabel();
			this.m_panelFeedback = new System.Windows.Forms.Panel();
			this.m_labelTitleFeedback = new BackupScheduler.GradientLabel();
			this.m_panelMail = new System.Windows.Forms.Panel();
			this.m_btnSendTestMail = new System.Windows.Forms.Button();
			this.m_groupUseSMTPServer = new System.Windows.Forms.GroupBox();
			this.m_groupSMTPRequireAuthentication = new System.Windows.Forms.GroupBox();
			this.m_editSMTPPassword = new System.Windows.Forms.TextBox();
			this.m_editSMTPUserName = new System.Windows.Forms.TextBox();
			this.m_labelSMTPPassword = new System.Windows.Forms.Label();
			this.m_labelSMTPUserName = new System.Windows.Forms.Label();
			this.m_labelLogOn = new System.Windows.Forms.Label();
			this.m_checkSMTPRequireAuthentication = new System.Windows.Forms.CheckBox();
			this.m_editSMTPServer = new System.Windows.Forms.TextBox();
			this.m_labelSMTPServer = new System.Windows.Forms.Label();
			this.m_checkUseSMTPServer = new System.Windows.Forms.CheckBox();
			this.m_editSenderMailAddress = new System.Windows.Forms.TextBox();
			this.m_labelSenderMailAddress = new System.Windows.Forms.Label();
			this.m_labelTitleMail = new BackupScheduler.GradientLabel();
			this.m_labelFeedbackInfo = new System.Windows.Forms.Label();
			this.m_labelFeedbackInfo2 = new System.Windows.Forms.Label();
			this.m_labelFeedbackMessage = new System.Windows.Forms.Label();
			this.m_editFeedbackMessage = new System.Windows.Forms.TextBox();
			this.m_feedbackHR = new System.Windows.Forms.PictureBox();
			this.m_btnFeedbackSend = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.m_taskPane)).BeginInit();
			this.m_taskPane.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_expandoGeneral)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_expandoMail)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.m_expandoFeedback)).BeginInit();
			this.m_panelLeftBar.SuspendLayout();
			this.m_panelGeneral.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.m_spinTimerFrequency)).BeginInit();
			this.m_panelFeedback.SuspendLayout();
			this.m_panelMail.SuspendLayout();
			this.m_groupUseSMTPServer.SuspendLayout();
			this.m_groupSMTPRequireAuthentication.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_taskPane
			// 
			this.m_taskPane.AutoScroll = true;
			this.m_taskPane.AutoScrollMargin = new System.Drawing.Size(12, 12);
			this.m_taskPane.Dock = System.Windows.Forms.DockStyle.Left;
			this.m_taskPane.Expandos.AddRange(new XPExplorerBar.Expando[] {
                                                                              this.m_expandoGeneral,
                                                                              this.m_expandoMail,
                                                                              this.m_expandoFeedback});
			this.m_taskPane.Location = new System.Drawing.Point(0, 0);
			this.m_taskPane.Name = "m_taskPane";
			this.m_taskPane.Size = new System.Drawing.Size(150, 374);
			this.m_taskPane.TabIndex = 0;
			// 
			// m_expandoGeneral
			// 
			this.m_expandoGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_expandoGeneral.Animate = true;
			this.m_expandoGeneral.AutoLayout = true;
			this.m_expandoGeneral.ExpandedHeight = 44;
			this.m_expandoGeneral.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_expandoGeneral.Location = new System.Drawing.Point(12, 12);
			this.m_expandoGeneral.Name = "m_expandoGeneral";
			this.m_expandoGeneral.Size = new System.Drawing.Size(126, 44);
			this.m_expandoGeneral.TabIndex = 0;
			this.m_expandoGeneral.Text = "General";
			// 
			// m_expandoMail
			// 
			this.m_expandoMail.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_expandoMail.Animate = true;
			this.m_expandoMail.AutoLayout = true;
			this.m_expandoMail.ExpandedHeight = 44;
			this.m_expandoMail.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_expandoMail.Location = new System.Drawing.Point(12, 68);
			this.m_expandoMail.Name = "m_expandoMail";
			this.m_expandoMail.Size = new System.Drawing.Size(126, 44);
			this.m_expandoMail.TabIndex = 1;
			this.m_expandoMail.Text = "Mail";
			// 
			// m_expandoFeedback
			// 
			this.m_expandoFeedback.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_expandoFeedback.Animate = true;
			this.m_expandoFeedback.AutoLayout = true;
			this.m_expandoFeedback.ExpandedHeight = 44;
			this.m_expandoFeedback.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_expandoFeedback.Location = new System.Drawing.Point(12, 124);
			this.m_expandoFeedback.Name = "m_expandoFeedback";
			this.m_expandoFeedback.Size = new System.Drawing.Size(126, 44);
			this.m_expandoFeedback.TabIndex = 2;
			this.m_expandoFeedback.Text = "Feedback";
			// 
			// m_btnOK
			// 
			this.m_btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOK.Location = new System.Drawing.Point(352, 344);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(56, 23);
			this.m_btnOK.TabIndex = 2;
			this.m_btnOK.Text = "OK";
			this.m_btnOK.Click += new System.EventHandler(this.m_btnOK_Click);
			// 
			// m_btnCancel
			// 
			this.m_btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnCancel.Location = new System.Drawing.Point(416, 344);
			this.m_btnCancel.Name = "m_btnCancel";
			this.m_btnCancel.Size = new System.Drawing.Size(56, 23);
			this.m_btnCancel.TabIndex = 3;
			this.m_btnCancel.Text = "Cancel";
			// 
			// m_panelLeftBar
			// 
			this.m_panelLeftBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left));
			this.m_panelLeftBar.Controls.Add(this.m_taskPane);
			this.m_panelLeftBar.Location = new System.Drawing.Point(0, 0);
			this.m_panelLeftBar.Name = "m_panelLeftBar";
			this.m_panelLeftBar.Size = new System.Drawing.Size(150, 374);
			this.m_panelLeftBar.TabIndex = 4;
			// 
			// m_panelGeneral
			// 
			this.m_panelGeneral.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_panelGeneral.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_panelGeneral.Controls.Add(this.m_checkAutoStart);
			this.m_panelGeneral.Controls.Add(this.m_labelTimerFrequencyUnits);
			this.m_panelGeneral.Controls.Add(this.m_spinTimerFrequency);
			this.m_panelGeneral.Controls.Add(this.m_labelTimerFrequency);
			this.m_panelGeneral.Controls.Add(this.m_labelTitleGeneral);
			this.m_panelGeneral.Location = new System.Drawing.Point(151, 0);
			this.m_panelGeneral.Name = "m_panelGeneral";
			this.m_panelGeneral.Size = new System.Drawing.Size(327, 374);
			this.m_panelGeneral.TabIndex = 5;
			// 
			// m_checkAutoStart
			// 
			this.m_checkAutoStart.Location = new System.Drawing.Point(8, 64);
			this.m_checkAutoStart.Name = "m_checkAutoStart";
			this.m_checkAutoStart.Size = new System.Drawing.Size(272, 24);
			this.m_checkAutoStart.TabIndex = 4;
			this.m_checkAutoStart.Text = "Start Backup Scheduler when Windows starts up";
			// 
			// m_labelTimerFrequencyUnits
			// 
			this.m_labelTimerFrequencyUnits.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelTimerFrequencyUnits.Location = new System.Drawing.Point(226, 38);
			this.m_labelTimerFrequencyUnits.Name = "m_labelTimerFrequencyUnits";
			this.m_labelTimerFrequencyUnits.Size = new System.Drawing.Size(33, 16);
			this.m_labelTimerFrequencyUnits.TabIndex = 3;
			this.m_labelTimerFrequencyUnits.Text = "secs";
			// 
			// m_spinTimerFrequency
			// 
			this.m_spinTimerFrequency.Location = new System.Drawing.Point(174, 35);
			this.m_spinTimerFrequency.Maximum = new System.Decimal(new int[] {
                                                                                 1000,
                                                                                 0,
                                                                                 0,
                                                                                 0});
			this.m_spinTimerFrequency.Minimum = new System.Decimal(new int[] {
                                                                                 1,
                                                                                 0,
                                                                                 0,
                                                                                 0});
			this.m_spinTimerFrequency.Name = "m_spinTimerFrequency";
			this.m_spinTimerFrequency.Size = new System.Drawing.Size(48, 20);
			this.m_spinTimerFrequency.TabIndex = 1;
			this.m_spinTimerFrequency.Value = new System.Decimal(new int[] {
                                                                               1,
                                                                               0,
                                                                               0,
                                                                               0});
			// 
			// m_labelTimerFrequency
			// 
			this.m_labelTimerFrequency.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelTimerFrequency.Location = new System.Drawing.Point(11, 38);
			this.m_labelTimerFrequency.Name = "m_labelTimerFrequency";
			this.m_labelTimerFrequency.Size = new System.Drawing.Size(168, 16);
			this.m_labelTimerFrequency.TabIndex = 2;
			this.m_labelTimerFrequency.Text = "Backup due check frequency:";
			// 
			// m_labelTitleGeneral
			// 
			this.m_labelTitleGeneral.BeginColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_labelTitleGeneral.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_labelTitleGeneral.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(243)), ((System.Byte)(255)));
			this.m_labelTitleGeneral.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelTitleGeneral.Location = new System.Drawing.Point(0, 0);
			this.m_labelTitleGeneral.Name = "m_labelTitleGeneral";
			this.m_labelTitleGeneral.Size = new System.Drawing.Size(327, 23);
			this.m_labelTitleGeneral.TabIndex = 0;
			this.m_labelTitleGeneral.Text = "General";
			// 
			// m_panelFeedback
			// 
			this.m_panelFeedback.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_panelFeedback.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_panelFeedback.Controls.Add(this.m_btnFeedbackSend);
			this.m_panelFeedback.Controls.Add(this.m_feedbackHR);
			this.m_panelFeedback.Controls.Add(this.m_editFeedbackMessage);
			this.m_panelFeedback.Controls.Add(this.m_labelFeedbackMessage);
			this.m_panelFeedback.Controls.Add(this.m_labelFeedbackInfo2);
			this.m_panelFeedback.Controls.Add(this.m_labelFeedbackInfo);
			this.m_panelFeedback.Controls.Add(this.m_labelTitleFeedback);
			this.m_panelFeedback.Location = new System.Drawing.Point(151, 0);
			this.m_panelFeedback.Name = "m_panelFeedback";
			this.m_panelFeedback.Size = new System.Drawing.Size(327, 374);
			this.m_panelFeedback.TabIndex = 5;
			// 
			// m_labelTitleFeedback
			// 
			this.m_labelTitleFeedback.BeginColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_labelTitleFeedback.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_labelTitleFeedback.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(243)), ((System.Byte)(255)));
			this.m_labelTitleFeedback.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelTitleFeedback.Location = new System.Drawing.Point(0, 0);
			this.m_labelTitleFeedback.Name = "m_labelTitleFeedback";
			this.m_labelTitleFeedback.Size = new System.Drawing.Size(327, 23);
			this.m_labelTitleFeedback.TabIndex = 0;
			this.m_labelTitleFeedback.Text = "Feedback";
			// 
			// m_panelMail
			// 
			this.m_panelMail.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_panelMail.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_panelMail.Controls.Add(this.m_btnSendTestMail);
			this.m_panelMail.Controls.Add(this.m_groupUseSMTPServer);
			this.m_panelMail.Controls.Add(this.m_editSenderMailAddress);
			this.m_panelMail.Controls.Add(this.m_labelSenderMailAddress);
			this.m_panelMail.Controls.Add(this.m_labelTitleMail);
			this.m_panelMail.Location = new System.Drawing.Point(151, 0);
			this.m_panelMail.Name = "m_panelMail";
			this.m_panelMail.Size = new System.Drawing.Size(327, 374);
			this.m_panelMail.TabIndex = 6;
			// 
			// m_btnSendTestMail
			// 
			this.m_btnSendTestMail.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnSendTestMail.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnSendTestMail.Location = new System.Drawing.Point(224, 280);
			this.m_btnSendTestMail.Name = "m_btnSendTestMail";
			this.m_btnSendTestMail.Size = new System.Drawing.Size(88, 23);
			this.m_btnSendTestMail.TabIndex = 6;
			this.m_btnSendTestMail.Text = "Send Test Mail";
			this.m_btnSendTestMail.Click += new System.EventHandler(this.m_btnSendTestMail_Click);
			// 
			// m_groupUseSMTPServer
			// 
			this.m_groupUseSMTPServer.Controls.Add(this.m_groupSMTPRequireAuthentication);
			this.m_groupUseSMTPServer.Controls.Add(this.m_editSMTPServer);
			this.m_groupUseSMTPServer.Controls.Add(this.m_labelSMTPServer);
			this.m_groupUseSMTPServer.Controls.Add(this.m_checkUseSMTPServer);
			this.m_groupUseSMTPServer.Location = new System.Drawing.Point(11, 88);
			this.m_groupUseSMTPServer.Name = "m_groupUseSMTPServer";
			this.m_groupUseSMTPServer.Size = new System.Drawing.Size(301, 184);
			this.m_groupUseSMTPServer.TabIndex = 5;
			this.m_groupUseSMTPServer.TabStop = false;
			// 
			// m_groupSMTPRequireAuthentication
			// 
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_editSMTPPassword);
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_editSMTPUserName);
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_labelSMTPPassword);
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_labelSMTPUserName);
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_labelLogOn);
			this.m_groupSMTPRequireAuthentication.Controls.Add(this.m_checkSMTPRequireAuthentication);
			this.m_groupSMTPRequireAuthentication.Location = new System.Drawing.Point(11, 72);
			this.m_groupSMTPRequireAuthentication.Name = "m_groupSMTPRequireAuthentication";
			this.m_groupSMTPRequireAuthentication.Size = new System.Drawing.Size(277, 100);
			this.m_groupSMTPRequireAuthentication.TabIndex = 6;
			this.m_groupSMTPRequireAuthentication.TabStop = false;
			// 
			// m_editSMTPPassword
			// 
			this.m_editSMTPPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_editSMTPPassword.Location = new System.Drawing.Point(72, 71);
			this.m_editSMTPPassword.Name = "m_editSMTPPassword";
			this.m_editSMTPPassword.PasswordChar = '*';
			this.m_editSMTPPassword.Size = new System.Drawing.Size(192, 20);
			this.m_editSMTPPassword.TabIndex = 8;
			this.m_editSMTPPassword.Text = "";
			// 
			// m_editSMTPUserName
			// 
			this.m_editSMTPUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_editSMTPUserName.Location = new System.Drawing.Point(72, 45);
			this.m_editSMTPUserName.Name = "m_editSMTPUserName";
			this.m_editSMTPUserName.Size = new System.Drawing.Size(192, 20);
			this.m_editSMTPUserName.TabIndex = 7;
			this.m_editSMTPUserName.Text = "";
			// 
			// m_labelSMTPPassword
			// 
			this.m_labelSMTPPassword.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelSMTPPassword.Location = new System.Drawing.Point(9, 74);
			this.m_labelSMTPPassword.Name = "m_labelSMTPPassword";
			this.m_labelSMTPPassword.Size = new System.Drawing.Size(71, 16);
			this.m_labelSMTPPassword.TabIndex = 6;
			this.m_labelSMTPPassword.Text = "Password:";
			// 
			// m_labelSMTPUserName
			// 
			this.m_labelSMTPUserName.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelSMTPUserName.Location = new System.Drawing.Point(9, 48);
			this.m_labelSMTPUserName.Name = "m_labelSMTPUserName";
			this.m_labelSMTPUserName.Size = new System.Drawing.Size(71, 16);
			this.m_labelSMTPUserName.TabIndex = 5;
			this.m_labelSMTPUserName.Text = "User name:";
			// 
			// m_labelLogOn
			// 
			this.m_labelLogOn.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelLogOn.Location = new System.Drawing.Point(9, 24);
			this.m_labelLogOn.Name = "m_labelLogOn";
			this.m_labelLogOn.Size = new System.Drawing.Size(71, 16);
			this.m_labelLogOn.TabIndex = 4;
			this.m_labelLogOn.Text = "Log on using:";
			// 
			// m_checkSMTPRequireAuthentication
			// 
			this.m_checkSMTPRequireAuthentication.Location = new System.Drawing.Point(9, -3);
			this.m_checkSMTPRequireAuthentication.Name = "m_checkSMTPRequireAuthentication";
			this.m_checkSMTPRequireAuthentication.Size = new System.Drawing.Size(232, 20);
			this.m_checkSMTPRequireAuthentication.TabIndex = 1;
			this.m_checkSMTPRequireAuthentication.Text = "My SMTP server requires authentication";
			this.m_checkSMTPRequireAuthentication.CheckedChanged += new System.EventHandler(this.m_checkSMTPRequireAuthentication_CheckedChanged);
			// 
			// m_editSMTPServer
			// 
			this.m_editSMTPServer.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_editSMTPServer.Location = new System.Drawing.Point(11, 40);
			this.m_editSMTPServer.Name = "m_editSMTPServer";
			this.m_editSMTPServer.Size = new System.Drawing.Size(277, 20);
			this.m_editSMTPServer.TabIndex = 5;
			this.m_editSMTPServer.Text = "";
			// 
			// m_labelSMTPServer
			// 
			this.m_labelSMTPServer.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelSMTPServer.Location = new System.Drawing.Point(11, 24);
			this.m_labelSMTPServer.Name = "m_labelSMTPServer";
			this.m_labelSMTPServer.Size = new System.Drawing.Size(144, 16);
			this.m_labelSMTPServer.TabIndex = 4;
			this.m_labelSMTPServer.Text = "Outgoing mail server (SMTP):";
			// 
			// m_checkUseSMTPServer
			// 
			this.m_checkUseSMTPServer.Location = new System.Drawing.Point(8, -3);
			this.m_checkUseSMTPServer.Name = "m_checkUseSMTPServer";
			this.m_checkUseSMTPServer.Size = new System.Drawing.Size(247, 20);
			this.m_checkUseSMTPServer.TabIndex = 0;
			this.m_checkUseSMTPServer.Text = "Use built-in Backup Scheduler SMTP server";
			this.m_checkUseSMTPServer.CheckedChanged += new System.EventHandler(this.m_checkUseSMTPServer_CheckedChanged);
			// 
			// m_editSenderMailAddress
			// 
			this.m_editSenderMailAddress.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.m_editSenderMailAddress.Location = new System.Drawing.Point(11, 56);
			this.m_editSenderMailAddress.Name = "m_editSenderMailAddress";
			this.m_editSenderMailAddress.Size = new System.Drawing.Size(301, 20);
			this.m_editSenderMailAddress.TabIndex = 4;
			this.m_editSenderMailAddress.Text = "";
			// 
			// m_labelSenderMailAddress
			// 
			this.m_labelSenderMailAddress.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelSenderMailAddress.Location = new System.Drawing.Point(11, 38);
			this.m_labelSenderMailAddress.Name = "m_labelSenderMailAddress";
			this.m_labelSenderMailAddress.Size = new System.Drawing.Size(109, 16);
			this.m_labelSenderMailAddress.TabIndex = 3;
			this.m_labelSenderMailAddress.Text = "Sender mail address:";
			// 
			// m_labelTitleMail
			// 
			this.m_labelTitleMail.BeginColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.m_labelTitleMail.Dock = System.Windows.Forms.DockStyle.Top;
			this.m_labelTitleMail.EndColor = System.Drawing.Color.FromArgb(((System.Byte)(247)), ((System.Byte)(243)), ((System.Byte)(255)));
			this.m_labelTitleMail.Font = new System.Drawing.Font("Gill Sans MT", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelTitleMail.Location = new System.Drawing.Point(0, 0);
			this.m_labelTitleMail.Name = "m_labelTitleMail";
			this.m_labelTitleMail.Size = new System.Drawing.Size(327, 23);
			this.m_labelTitleMail.TabIndex = 0;
			this.m_labelTitleMail.Text = "Mail";
			// 
			// m_labelFeedbackInfo
			// 
			this.m_labelFeedbackInfo.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelFeedbackInfo.Location = new System.Drawing.Point(11, 38);
			this.m_labelFeedbackInfo.Name = "m_labelFeedbackInfo";
			this.m_labelFeedbackInfo.Size = new System.Drawing.Size(301, 58);
			this.m_labelFeedbackInfo.TabIndex = 8;
			this.m_labelFeedbackInfo.Text = "If you wish to give Brightpath Software any feedback regarding Backup Scheduler ple" +
				"ase use this form to contact us.  Just enter a message below and click the send " +
				"feedback email button.  You can use this to send suggestions or bug reports.";
			// 
			// m_labelFeedbackInfo2
			// 
			this.m_labelFeedbackInfo2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelFeedbackInfo2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelFeedbackInfo2.Location = new System.Drawing.Point(11, 104);
			this.m_labelFeedbackInfo2.Name = "m_labelFeedbackInfo2";
			this.m_labelFeedbackInfo2.Size = new System.Drawing.Size(296, 48);
			this.m_labelFeedbackInfo2.TabIndex = 9;
			this.m_labelFeedbackInfo2.Text = "Please note, it is essential that you have filled in your email address on the m" +
				"ail page for the email to send.";
			// 
			// m_labelFeedbackMessage
			// 
			this.m_labelFeedbackMessage.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_labelFeedbackMessage.Location = new System.Drawing.Point(11, 160);
			this.m_labelFeedbackMessage.Name = "m_labelFeedbackMessage";
			this.m_labelFeedbackMessage.Size = new System.Drawing.Size(168, 16);
			this.m_labelFeedbackMessage.TabIndex = 10;
			this.m_labelFeedbackMessage.Text = "Feedback &Message:";
			// 
			// m_editFeedbackMessage
			// 
			this.m_editFeedbackMessage.AcceptsReturn = true;
			this.m_editFeedbackMessage.Location = new System.Drawing.Point(11, 176);
			this.m_editFeedbackMessage.Multiline = true;
			this.m_editFeedbackMessage.Name = "m_editFeedbackMessage";
			this.m_editFeedbackMessage.Size = new System.Drawing.Size(309, 120);
			this.m_editFeedbackMessage.TabIndex = 11;
			this.m_editFeedbackMessage.Text = "";
			// 
			// m_feedbackHR
			// 
			this.m_feedbackHR.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.m_feedbackHR.Location = new System.Drawing.Point(11, 331);
			this.m_feedbackHR.Name = "m_feedbackHR";
			this.m_feedbackHR.Size = new System.Drawing.Size(308, 4);
			this.m_feedbackHR.TabIndex = 12;
			this.m_feedbackHR.TabStop = false;
			// 
			// m_btnFeedbackSend
			// 
			this.m_btnFeedbackSend.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.m_btnFeedbackSend.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnFeedbackSend.Location = new System.Drawing.Point(176, 304);
			this.m_btnFeedbackSend.Name = "m_btnFeedbackSend";
			this.m_btnFeedbackSend.Size = new System.Drawing.Size(144, 23);
			this.m_btnFeedbackSend.TabIndex = 13;
			this.m_btnFeedbackSend.Text = "&Send Feedback Email";
			this.m_btnFeedbackSend.Click += new System.EventHandler(this.m_btnFeedbackSend_Click);
			// 
			// OptionsForm
			// 
			this.AcceptButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.m_btnCancel;
			this.ClientSize = new System.Drawing.Size(480, 374);
			this.Controls.Add(this.m_panelLeftBar);
			this.Controls.Add(this.m_btnCancel);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_panelFeedback);
			this.Controls.Add(this.m_panelGeneral);
			this.Controls.Add(this.m_panelMail);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Backup Scheduler - Options";
			this.Load += new System.EventHandler(this.OptionsForm_Load);
			this.HelpRequested += new System.Windows.Forms.HelpEventHandler(this.OptionsForm_HelpRequested);
			((System.ComponentModel.ISupportInitialize)(this.m_taskPane)).EndInit();
			this.m_taskPane.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_expandoGeneral)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_expandoMail)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.m_expandoFeedback)).EndInit();
			this.m_panelLeftBar.ResumeLayout(false);
			this.m_panelGeneral.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.m_spinTimerFrequency)).EndInit();
			this.m_panelFeedback.ResumeLayout(false);
			this.m_panelMail.ResumeLayout(false);
			this.m_groupUseSMTPServer.ResumeLayout(false);
			this.m_groupSMTPRequireAuthentication.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The order matters. UpdateData(false) must set the check boxes before EnableWindows reads
		/// them to enable or disable the SMTP fields.
		/// </summary>
		private void OptionsForm_Load(object sender, System.EventArgs e)
		{
			// Decide which pane to display at start-up

			ShowPanel(PanelType.eGeneral);

			// Initialize data-bound windows

			UpdateData(false);

			// Decide which controls are enabled and which are disabled

			EnableWindows();
		}

		protected void InitializeTaskPane()
		{
			System.Drawing.Icon				icon = null;
			string							strResource = "";
			string							strDestResource = "";
			XPExplorerBar.TaskItem			taskItem = null;

			try
			{
				// Set task pane theme to BW for black and white look.  We need to
				// write the theme out to the app's directory because attempts to
				// find the theme using a relative path make the thing crash!

				strResource	= "bw.dll";
				// The theme path is the executable's directory joined to the resource name with a
				// backslash, so the library always lands beside the program.
				strDestResource = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + strResource;

				// Extraction happens only when the file is missing, and only then is the path
				// recorded for deletion. A copy that already exists is used and left in place when
				// the form closes.
				if (File.Exists(strDestResource) == false)
				{
					// Deploy the theme dll to the app's directory

					Utils.ExtractEmbeddedResourceToFile(
						"BackupScheduler.XPExplorerBar.Themes." + strResource, 
						strDestResource);

					// Remember to delete the theme dll when shutting down

					m_strDeployedTheme = strDestResource;
				}

				m_taskPane.UseCustomTheme(strDestResource);

				// Set expando images - their small icons are 24x24 versions of the
				// large icons

				icon = (System.Drawing.Icon)MainForm.GetResourceManager().GetObject("ExpandoGeneralLarge.ico");
				if (icon != null)
				{
					m_expandoGeneral.TitleImage = icon.ToBitmap();
				}

				icon = (System.Drawing.Icon)MainForm.GetResourceManager().GetObject("ExpandoMailLarge.ico");
				if (icon != null)
				{
					m_expandoMail.TitleImage = icon.ToBitmap();
				}

				icon = (System.Drawing.Icon)MainForm.GetResourceManager().GetObject("ExpandoFeedbackLarge.ico");
				if (icon != null)
				{
					m_expandoFeedback.TitleImage = icon.ToBitmap();
				}

				// General expando

				taskItem = new XPExplorerBar.TaskItem();
				taskItem.Text = "General";
				taskItem.Click += new EventHandler(this.TaskItem_Click);
				// The Tag carries the PanelType that TaskItem_Click later casts back, so each
				// item's Tag must stay a PanelType value.
				taskItem.Tag = PanelType.eGeneral;
				AssociateImageWithTaskItem(taskItem, "ExpandoGeneralSmall.ico");
				m_expandoGeneral.Items.Add(taskItem);

				// Mail expando

				taskItem = new XPExplorerBar.TaskItem();
				taskItem.Text = "Mail";
				taskItem.Click += new EventHandler(this.TaskItem_Click);
				taskItem.Tag = PanelType.eMail;
				AssociateImageWithTaskItem(taskItem, "ExpandoMailSmall.ico");
				m_expandoMail.Items.Add(taskItem);

				// Feedback expando

				taskItem = new XPExplorerBar.TaskItem();
				taskItem.Text = "Feedback";
				taskItem.Click += new EventHandler(this.TaskItem_Click);
				taskItem.Tag = PanelType.eFeedback;
				AssociateImageWithTaskItem(taskItem, "ExpandoFeedbackSmall.ico");
				m_expandoFeedback.Items.Add(taskItem);
			}
			catch (Exception exception)
			{
				// Any failure while setting up the pane is only traced. The remaining steps are
				// skipped and the form still opens, possibly with fewer task items.
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
			}
		}

		/// <summary>
		/// Picks how to load the image from the resource name. Names ending in "ico" are loaded as
		/// icons and converted to bitmaps, while any other name is cast directly to an Image.
		/// </summary>
		protected void AssociateImageWithTaskItem(XPExplorerBar.TaskItem taskItem, string strResource)
		{
			System.Drawing.Icon			icon = null;

			// If it is an icon then get it from the resource manager

			if (strResource.EndsWith("ico"))
			{
				icon = (System.Drawing.Icon)MainForm.GetResourceManager().GetObject(strResource);
				if (icon != null)
				{
					// The icon is 32x32.  As it appears in an expando scaled down.  But the
					// task pane appears to want a 16x16 image size

					taskItem.Image = icon.ToBitmap();
				}
			}
			else
			{
				taskItem.Image = (System.Drawing.Image)MainForm.GetResourceManager().GetObject(strResource);
			}
		}

		/// <summary>
		/// Exactly one panel ends up visible, and keyboard focus moves to that panel's first input.
		/// Any value other than General or Mail is treated as Feedback, so the feedback message box
		/// gets focus.
		/// </summary>
		protected void ShowPanel(PanelType panelType)
		{
			m_panelGeneral.Visible	= (panelType == PanelType.eGeneral);
			m_panelMail.Visible		= (panelType == PanelType.eMail);
			m_panelFeedback.Visible = (panelType == PanelType.eFeedback);

			if (panelType == PanelType.eGeneral)
			{
				m_spinTimerFrequency.Focus();
			}
			else
				if (panelType == PanelType.eMail)
				{
					m_editSenderMailAddress.Focus();
				}
				else
				{
					m_editFeedbackMessage.Focus();
				}
		}

		public void TaskItem_Click(object sender, System.EventArgs e)
		{
			// The sender is cast to a task item without a check, so this handler only fits task
			// items whose Tag holds a PanelType.
			XPExplorerBar.TaskItem taskItem = (XPExplorerBar.TaskItem) sender;

			try
			{
				ShowPanel((PanelType)taskItem.Tag);
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
			}
		}

		private void m_checkUseSMTPServer_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		private void m_checkSMTPRequireAuthentication_CheckedChanged(object sender, System.EventArgs e)
		{
			EnableWindows();
		}

		/// <summary>
		/// The server fields follow the built-in SMTP check box, while the credential fields need
		/// both check boxes ticked. For example, with SMTP on and authentication off, the server
		/// box is enabled but the user name and password boxes are disabled.
		/// </summary>
		protected void EnableWindows()
		{
			try
			{
				m_labelSMTPServer.Enabled		= m_checkUseSMTPServer.Checked;
				m_editSMTPServer.Enabled		= m_checkUseSMTPServer.Checked;

				m_groupSMTPRequireAuthentication.Enabled
												= m_checkUseSMTPServer.Checked;
				m_checkSMTPRequireAuthentication.Enabled
												= m_checkUseSMTPServer.Checked;
				m_labelLogOn.Enabled			= (m_checkUseSMTPServer.Checked && m_checkSMTPRequireAuthentication.Checked);
				m_labelSMTPUserName.Enabled		= (m_checkUseSMTPServer.Checked && m_checkSMTPRequireAuthentication.Checked);
				m_labelSMTPPassword.Enabled		= (m_checkUseSMTPServer.Checked && m_checkSMTPRequireAuthentication.Checked);
				m_editSMTPUserName.Enabled		= (m_checkUseSMTPServer.Checked && m_checkSMTPRequireAuthentication.Checked);
				m_editSMTPPassword.Enabled		= (m_checkUseSMTPServer.Checked && m_checkSMTPRequireAuthentication.Checked);
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
			}
		}

		// bDlgToVars indicates "false = variables to dialog" or
		// "true = dialog to variables"

		public void UpdateData(bool bDlgToVars)
		{
			try
			{
				// The exception thrown here is caught at the bottom of this method, so neither the
				// data nor the controls change and the problem is only traced.
				if (m_optionsData == null)
				{
					throw new Exception("OptionsForm requires an OptionsData reference to work with.");
				}

				if (bDlgToVars == true)
				{
					// The spin box value is a decimal limited to 1 to 1000, so it converts to int
					// without loss. The start-up choice is written through RegistryAccess at once
					// rather than being kept in OptionsData.
					m_optionsData.TimerInterval	= (int)m_spinTimerFrequency.Value;
					RegistryAccess.SetToRunAtStartUp(m_checkAutoStart.Checked);

					m_optionsData.SenderEMail = m_editSenderMailAddress.Text;
					// The check box means "use SMTP", so it is stored inverted as UseMAPI. Ticked
					// means UseMAPI is false.
					m_optionsData.UseMAPI = !m_checkUseSMTPServer.Checked;
					m_optionsData.SMTPServer = m_editSMTPServer.Text;
					m_optionsData.SMTPRequireAuthorization = m_checkSMTPRequireAuthentication.Checked;
					m_optionsData.SMTPAuthUserName = m_editSMTPUserName.Text;
					m_optionsData.SMTPAuthPassword = m_editSMTPPassword.Text;
				}
				else
				{
					// NumericUpDown throws when given a value outside 1 to 1000. A stored interval
					// such as 0 would therefore stop the load here, and the remaining mail
					// controls would keep their defaults.
					m_spinTimerFrequency.Value	= m_optionsData.TimerInterval;
					m_checkAutoStart.Checked = RegistryAccess.GetIsSetToRunOnStartUp();

					m_editSenderMailAddress.Text = m_optionsData.SenderEMail;
					m_checkUseSMTPServer.Checked = !m_optionsData.UseMAPI;
					m_editSMTPServer.Text = m_optionsData.SMTPServer;
					m_checkSMTPRequireAuthentication.Checked = m_optionsData.SMTPRequireAuthorization;
					m_editSMTPUserName.Text = m_optionsData.SMTPAuthUserName;
					m_editSMTPPassword.Text = m_optionsData.SMTPAuthPassword;
				}
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
			}
		}

		private void m_btnOK_Click(object sender, System.EventArgs e)
		{
			// The OK button has no DialogResult of its own. This flag decides whether the form's
			// DialogResult becomes OK, which closes the modal dialog, or None, which keeps it
			// open.
			bool				bAllowDialogToClose = true;

			try
			{
				// Transfer data entered on the dialog in the variables underlying
				// it

				UpdateData(true);

				// Check for invalid settings

				if (m_optionsData.UseMAPI == false)
				{
					// No MAPI support so we need a valid SMTP server

					if (m_optionsData.SMTPServer.Trim().Length == 0)
					{
						// The checks run in order: server, then user name, then password. Only the
						// first missing value is reported and focused, and credentials are checked
						// only when SMTP is used and authentication is required.
						MessageBox.Show("Please provide details of the SMTP server.", Application.ProductName);
						m_editSMTPServer.Focus();
						bAllowDialogToClose = false;
					}
					else
						if (m_optionsData.SMTPRequireAuthorization == true)
						{
							// SMTP server requires authentication

							if (m_optionsData.SMTPAuthUserName.Trim().Length == 0)
							{
								MessageBox.Show("Please provide a user name for SMTP authentication.", Application.ProductName);
								m_editSMTPUserName.Focus();
								bAllowDialogToClose = false;
							}
							else
								if (m_optionsData.SMTPAuthPassword.Trim().Length == 0)
								{
									MessageBox.Show("Please provide a password for SMTP authentication.", Application.ProductName);
									m_editSMTPPassword.Focus();
									bAllowDialogToClose = false;
								}
						}
				}

				// If validation passed then close dialog, otherwise don't

				if (bAllowDialogToClose == true)
				{
					this.DialogResult = DialogResult.OK;
				}
				else
				{
					// Values already copied into OptionsData by UpdateData(true) remain there even
					// when validation keeps the dialog open.
					this.DialogResult = DialogResult.None;
				}
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
			}
		}

		/// <summary>
		/// The test message goes to the sender address entered on the Mail panel, with an empty
		/// attachment list. Because UpdateData(true) runs first, unsaved edits are used, and they
		/// stay in OptionsData and the registry even if the dialog is later cancelled.
		/// </summary>
		private void m_btnSendTestMail_Click(object sender, System.EventArgs e)
		{
			StringArrayList					files = new StringArrayList();

			try
			{
				// Transfer data entered on the dialog in the variables underlying
				// it

				UpdateData(true);

				// Send a test email

				if (Mail.SendMail(m_optionsData, m_optionsData.SenderEMail, "Backup Scheduler Test Message", "Test message received from the Backup Scheduler application.", files) == false)
				{
					// A false return from SendMail becomes an exception so that the shared catch
					// below shows its message to the user.
					throw new Exception("Failed to send mail");
				}

				// Inform the user

				MessageBox.Show("Please check your email client to determine if you have received the test email.", Application.ProductName);
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
				MessageBox.Show(exception.Message, Application.ProductName);
			}
		}

		/// <summary>
		/// Builds a feedback mail with a diagnostic header, the user's message, and a zip of the
		/// files from the non-versioned application data folder. It then sends the mail and always
		/// tries to close and delete the temporary zip.
		/// </summary>
		private void m_btnFeedbackSend_Click(object sender, System.EventArgs e)
		{
			StringBuilder					feedbackMail = new StringBuilder();
			StringArrayList					files = new StringArrayList();
			StringArrayList					attachments = new StringArrayList();
			Archive.ArchiveWriter			archiveWriter = null;
			string							backupSchedulerDataZip = "";
			int								SPNumber = 0;
			long							bytesAvailable = 0;

			try
			{
				// Transfer data entered on the dialog in the variables underlying
				// it

				UpdateData(true);

				// Check for invalid settings

				if (m_optionsData.SenderEMail.Trim().Length == 0)
				{
					// Both checks throw, so the user sees the text through the catch below and
					// nothing is zipped or sent.
					throw new Exception("Backup Scheduler cannot send a feedback email without knowing your email address.  Please click on the Mail button in the navigation panel and enter your email address prior to sending the feedback message.");
				}

				if (m_editFeedbackMessage.Text.Trim().Length == 0)
				{
					m_editFeedbackMessage.Focus();
					throw new Exception("Please enter a feedback message!");
				}

				// Get list of files in the app directory - these are used to build up a Zip file that is
				// sent to the support team.

				files = FileUtils.GetListOfFilesInDirectory(Utils.GetNonVersionedAppDataPath());

				// Create temp file using path obtained from the Windows API for temporary file directory

				backupSchedulerDataZip = FileUtils.CreateTempFileWithExtension(".zip");

				// Fill this file with the files from the application directory

				archiveWriter = new Archive.ArchiveWriter();

				if (archiveWriter != null)
				{
					// Open the archive for writing

					archiveWriter.Open(backupSchedulerDataZip, Archive.ArchiveWriter.clMaxCompression);

					// Write the files out, excluding the log file

					foreach(string filename in files)
					{
						// Do not return the log file

						if (Path.GetFileName(filename) == "BackupScheduler.log")
						{
							// The file name comparison is exact, so only a file named precisely
							// BackupScheduler.log is left out of the zip.
							continue;
						}

						// Compress the file into the archive
						
						if (archiveWriter.Add(filename) == false)
						{
							// A single file that cannot be added aborts the whole send. The
							// finally block still removes the partial zip.
							throw new Exception("Failed to add the file '" + filename + "' to the feedback zip file!");
						}
					}

					// Close the archive; one that could not be finished is not sent

					if (archiveWriter.Close() == false)
					{
						throw new Exception("Failed to finish the feedback zip file!");
					}
				}

				// Add the temp file to the list of attachments

				attachments.Add(backupSchedulerDataZip);
				
				// Add diagnostic information to the message

				feedbackMail.Append("Backup Scheduler Version = ");
				// The header lines are separated with "\n" and padded so that their "=" signs line
				// up.
				feedbackMail.Append(Assembly.GetExecutingAssembly().GetName().Version.ToString());

				feedbackMail.Append("\nLicense Details          = ");
				feedbackMail.Append(MainForm.License.ToString());

				feedbackMail.Append("\n.NET Framework Version   = ");
				feedbackMail.Append(Environment.Version.ToString());
				// The service pack number is appended only when RegistryAccess reports that it
				// found one.
				if (RegistryAccess.GetFrameworkServicePackNumber(ref SPNumber) == true)
				{
					feedbackMail.Append(" Service Pack ");
					feedbackMail.Append(SPNumber.ToString());
				}

				feedbackMail.Append("\nOperating System Version = ");
				feedbackMail.Append(System.Environment.OSVersion.ToString());
				
				// Disk checks are best effort. Any exception is swallowed, so a drive that is
				// missing or unreadable only drops its line and the mail is still sent.
				try
				{				
					// The same bytesAvailable variable is reused for each drive, and a drive's
					// line is written only when its call returns true.
					if (Utils.GetDiskSpaceFree("C:\\", ref bytesAvailable) == true)
					{
						feedbackMail.Append("\nDisk space free on C:\\   = ");
						feedbackMail.Append(bytesAvailable.ToString());
						feedbackMail.Append("MB");
					}

					if (Utils.GetDiskSpaceFree("D:\\", ref bytesAvailable) == true)
					{
						feedbackMail.Append("\nDisk space free on D:\\   = ");
						feedbackMail.Append(bytesAvailable.ToString());
						feedbackMail.Append("MB");
					}
	
					if (Utils.GetDiskSpaceFree("E:\\", ref bytesAvailable) == true)
					{
						feedbackMail.Append("\nDisk space free on E:\\   = ");
						feedbackMail.Append(bytesAvailable.ToString());
						feedbackMail.Append("MB");
					}

					if (Utils.GetDiskSpaceFree("F:\\", ref bytesAvailable) == true)
					{
						feedbackMail.Append("\nDisk space free on F:\\   = ");
						feedbackMail.Append(bytesAvailable.ToString());
						feedbackMail.Append("MB");
					}
				}
				catch (Exception)
				{
				}
				
				// Add the user's feedback message

				feedbackMail.Append("\n\nUser Message\n============\n");
				feedbackMail.Append(m_editFeedbackMessage.Text);

				// Send it off to the support team

				if (Mail.SendMail(m_optionsData, "support@brightpath.example", "Backup Scheduler Feedback Message", feedbackMail.ToString(), attachments) == false)
				{
					// The message shown to the user comes from this exception, through the catch
					// below.
					throw new Exception("The attempt to send the feedback email failed!");
				}

				// Confirm
				
				MessageBox.Show("Feedback message has been sent.", Application.ProductName);
			}
			catch(Exception exception)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(exception.Message + exception.StackTrace);
				}
				MessageBox.Show(exception.Message, Application.ProductName);
			}
			finally
			{
				// Clean up, whether or not the mail went out

				if (archiveWriter != null)
				{
					// The finally block runs on success and failure alike, so the temporary zip is
					// deleted even when an earlier step threw before the mail was sent.
					archiveWriter.Close();
				}
				Utils.DeleteFile(backupSchedulerDataZip);
			}
		}

		/// <summary>
		/// The help topic follows whichever panel is visible. Since ShowPanel keeps exactly one
		/// panel visible, one of the three branches is normally taken.
		/// </summary>
		private void OptionsForm_HelpRequested(object sender, System.Windows.Forms.HelpEventArgs hlpevent)
		{
			if (m_panelGeneral.Visible == true)
			{
				Help.ShowHelp(this, MainForm.HelpURL, HelpNavigator.Topic, @"html/optionsgeneral.htm");
			}
			else
				if (m_panelMail.Visible == true)
				{
					Help.ShowHelp(this, MainForm.HelpURL, HelpNavigator.Topic, @"html/optionsmail.htm");
				}
				else
					if (m_panelFeedback.Visible == true)
					{
						Help.ShowHelp(this, MainForm.HelpURL, HelpNavigator.Topic, @"html/optionsfeedback.htm");
					}
		}
	}
}
