using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// About box: product name, version and copyright.
	/// </summary>
	public class AboutBoxDlg : Form
	{
		private Label	m_labelProduct;
		private Label	m_labelVersion;
		private Label	m_labelCopyright;
		private Button	m_btnOK;

		public AboutBoxDlg()
		{
			// Must run first, because it creates the labels that the following lines write to.
			InitializeComponent();

			Assembly assem = Assembly.GetExecutingAssembly();
			AssemblyCopyrightAttribute attrib = (AssemblyCopyrightAttribute)Attribute.GetCustomAttribute( assem, typeof(AssemblyCopyrightAttribute) );

			Text					= "About " + Application.ProductName;
			m_labelProduct.Text		= Application.ProductName;
			m_labelVersion.Text		= string.Format( MainForm.GetResourceManager().GetString( "IDS_VER_LABEL" ), assem.GetName().Version.ToString() );
			m_labelCopyright.Text	= ( attrib != null ) ? attrib.Copyright : "";
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			this.m_labelProduct = new System.Windows.Forms.Label();
			this.m_labelVersion = new System.Windows.Forms.Label();
			this.m_labelCopyright = new System.Windows.Forms.Label();
			this.m_btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();

			this.m_labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.m_labelProduct.Location = new System.Drawing.Point(16, 16);
			this.m_labelProduct.Name = "m_labelProduct";
			this.m_labelProduct.Size = new System.Drawing.Size(296, 24);
			this.m_labelProduct.TabIndex = 1;

			this.m_labelVersion.Location = new System.Drawing.Point(16, 48);
			this.m_labelVersion.Name = "m_labelVersion";
			this.m_labelVersion.Size = new System.Drawing.Size(296, 20);
			this.m_labelVersion.TabIndex = 2;

			this.m_labelCopyright.Location = new System.Drawing.Point(16, 72);
			this.m_labelCopyright.Name = "m_labelCopyright";
			this.m_labelCopyright.Size = new System.Drawing.Size(296, 20);
			this.m_labelCopyright.TabIndex = 3;

			this.m_btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.m_btnOK.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.m_btnOK.Location = new System.Drawing.Point(232, 104);
			this.m_btnOK.Name = "m_btnOK";
			this.m_btnOK.Size = new System.Drawing.Size(80, 23);
			this.m_btnOK.TabIndex = 0;
			this.m_btnOK.Text = "OK";

			this.AcceptButton = this.m_btnOK;
			this.CancelButton = this.m_btnOK;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(328, 140);
			this.Controls.Add(this.m_btnOK);
			this.Controls.Add(this.m_labelCopyright);
			this.Controls.Add(this.m_labelVersion);
			this.Controls.Add(this.m_labelProduct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBoxDlg";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.ResumeLayout(false);
		}

		#endregion
	}
}
