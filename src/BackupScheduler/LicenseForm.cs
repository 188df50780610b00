/*
 * Modal dialog that shows caller-supplied text and collects a license key. The caller sets
 * DisplayText before showing the form, and Load copies it into the label. Submit (or Enter) closes
 * the form with OK, and the caller then reads Key. Exit (or Escape) closes it with Cancel.
 * Purchase opens a web page and leaves the dialog open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Summary description for LicenseForm.
	/// </summary>
	public class LicenseForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label m_labelInfo;
		private System.Windows.Forms.TextBox m_editKey;
		private System.Windows.Forms.Button m_btnSubmit;
		private System.Windows.Forms.Button m_btnExit;
		private System.Windows.Forms.Button m_btnPurchase;
		
		/// <summary>
		/// Copied into the label only on Load, so setting it after the form is shown changes
		/// nothing.
		/// </summary>
		protected string m_strDisplayText = "";
		public string DisplayText
		{
			get { return m_strDisplayText; }
			set { m_strDisplayText = value; }
		}

		public string Key
		{
			// Read untrimmed from the text box; check the dialog result first, since Exit leaves
			// any typed text here.
			get { return m_editKey.Text; }
		}

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;


        public LicenseForm()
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LicenseForm));
			this.m_labelInfo = new System.Windows.Forms.Label();
			this.m_editKey = new System.Windows.Forms.TextBox();
			this.m_btnSubmit = new System.Windows.Forms.Button();
			this.m_btnExit = new System.Windows.Forms.Button();
			this.m_btnPurchase = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.m_labelInfo.Location = new System.Drawing.Point(7, 10);
			this.m_labelInfo.Name = "m_labelInfo";
			this.m_labelInfo.Size = new System.Drawing.Size(576, 54);
			this.m_labelInfo.TabIndex = 0;
			this.m_labelInfo.Text = "Text provided at runtime";
			this.m_editKey.Location = new System.Drawing.Point(8, 64);
			this.m_editKey.Name = "m_editKey";
			this.m_editKey.Size = new System.Drawing.Size(584, 20);
			this.m_editKey.TabIndex = 1;
			this.m_editKey.Text = "";
			this.m_btnSubmit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnSubmit.Location = new System.Drawing.Point(440, 91);
			this.m_btnSubmit.Name = "m_btnSubmit";
			this.m_btnSubmit.TabIndex = 3;
			this.m_btnSubmit.Text = "&Submit Key";
			this.m_btnSubmit.Click += new System.EventHandler(this.m_btnSubmit_Click);
			this.m_btnExit.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.m_btnExit.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnExit.Location = new System.Drawing.Point(517, 91);
			this.m_btnExit.Name = "m_btnExit";
			this.m_btnExit.TabIndex = 4;
			this.m_btnExit.Text = "E&xit";
			this.m_btnPurchase.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnPurchase.Location = new System.Drawing.Point(288, 91);
			this.m_btnPurchase.Name = "m_btnPurchase";
			this.m_btnPurchase.Size = new System.Drawing.Size(144, 23);
			this.m_btnPurchase.TabIndex = 2;
			this.m_btnPurchase.Text = "&Purchase Backup Scheduler";
			this.m_btnPurchase.Click += new System.EventHandler(this.m_btnPurchase_Click);
			this.AcceptButton = this.m_btnSubmit;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(206)), ((System.Byte)(203)), ((System.Byte)(222)));
			this.CancelButton = this.m_btnExit;
			this.ClientSize = new System.Drawing.Size(602, 120);
			this.Controls.Add(this.m_btnPurchase);
			this.Controls.Add(this.m_btnExit);
			this.Controls.Add(this.m_btnSubmit);
			this.Controls.Add(this.m_editKey);
			this.Controls.Add(this.m_labelInfo);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LicenseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Backup Scheduler - License Key Required";
			this.Load += new System.EventHandler(this.LicenseForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers
		private void LicenseForm_Load(object sender, System.EventArgs e)
		{
			m_labelInfo.Text = m_strDisplayText;
			Activate();
		}

		private void m_btnSubmit_Click(object sender, System.EventArgs e)
		{
			// Setting DialogResult already ends a modal dialog; Close still matters when the form
			// is shown modelessly.
			DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_btnPurchase_Click(object sender, System.EventArgs e)
		{
            System.Diagnostics.Process ps = new System.Diagnostics.Process();
            // Relies on shell execution to open this page address in the default browser.
            ps.StartInfo.FileName = "http://www.vendor.example/backupscheduler.aspx";
            ps.StartInfo.WindowStyle = System.Diagnostics.ProcessWindowStyle.Maximized;
            ps.Start();
		}
		#endregion
	}
}
