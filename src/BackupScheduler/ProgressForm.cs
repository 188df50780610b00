/*
 * Shows a borderless, draggable progress window for a backup run: three lines of text painted over
 * a background image, above a ColorProgressBar. Callers push counts and text through the setter
 * methods, and each setter stores the value and repaints at once. An abort request comes from the
 * Abort button or from a click in the top-right close area; both go through a Yes/No confirmation
 * that sets a flag. Callers poll GetIsAborted for that flag. Load computes the text rectangles
 * from the bar's layout, and the first Paint creates the fonts, brushes and formats.
 */
namespace BackupScheduler
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Zusammenfassung für ProgressForm.
    /// </summary>
    public partial class ProgressForm : Form
    {
        private System.Windows.Forms.Button m_btnAbort;
        private ColorProgressBar m_progressBar;

        /// <summary>
        /// Screen offset from the cursor to the form's top-left corner, taken on MouseDown;
        /// MouseMove adds it to the cursor position so the grabbed point stays under the cursor.
        /// Example: form at (100,100), cursor at (130,110) gives (-30,-10); with the cursor at
        /// (200,150) the form moves to (170,140).
        /// </summary>
        protected Point m_ptDragStartOffset;
        /// <summary>
        /// Client coordinates of the press; MouseUp only aborts when both the press and the release
        /// fall inside the close area.
        /// </summary>
        protected Point m_ptClickDown;
        protected Rectangle m_rectCloseButton;
        protected Rectangle m_rectConfig;
        protected Rectangle m_rectProgress;
        protected Rectangle m_rectFileName;
        protected Rectangle m_rectInfo;

        /// <summary>
        /// Erforderliche Designervariable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        protected string m_strCurrentZipItem = "";
        protected bool m_bAborted = false;
        protected int m_nNumFiles = 0;
        protected string m_strProgressText = "";
        protected string m_strConfigText = "";
        protected string m_strFileName = "";
        protected bool m_bDragging = false;
        /// <summary>
        /// The drawing objects below are created on the first Paint and reused by every later
        /// paint.
        /// </summary>
        protected bool m_bFirstPaint = true;

        protected Font m_fontConfig = null;
        protected SolidBrush m_brushConfig = null;
        protected StringFormat m_formatConfig = null;
        protected Font m_fontProgress = null;
        protected SolidBrush m_brushProgress = null;
        protected StringFormat m_formatProgress = null;
        protected Font m_fontFileName = null;
        protected SolidBrush m_brushFileName = null;
        protected StringFormat m_formatFileName = null;

        public ProgressForm()
        {
            //
            // Erforderlich für die Windows Form-Designerunterstützung
            //
            this.InitializeComponent();
        }

        /// <summary>
        /// Die verwendeten Ressourcen bereinigen.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The designer container is released only on an explicit Dispose, not from the
            // finalizer path.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Vom Windows Form-Designer generierter Code
        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung. 
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressForm));
            this.m_btnAbort = new System.Windows.Forms.Button();
            this.m_progressBar = new ColorProgressBar();
            this.SuspendLayout();
            // 
            // m_btnAbort
            // 
            this.m_btnAbort.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.m_btnAbort.Location = new System.Drawing.Point(259, 192);
            this.m_btnAbort.Name = "m_btnAbort";
            this.m_btnAbort.TabIndex = 0;
            this.m_btnAbort.Text = "Abort";
            this.m_btnAbort.Click += new System.EventHandler(this.m_btnAbort_Click);
            // 
            // m_progressBar
            // 
            this.m_progressBar.BarColor = System.Drawing.Color.FromArgb(((System.Byte)(128)), ((System.Byte)(255)), ((System.Byte)(255)));
            this.m_progressBar.BorderColor = System.Drawing.Color.Black;
            this.m_progressBar.FillStyle = ColorProgressBar.FillStyles.Solid;
            this.m_progressBar.Location = new System.Drawing.Point(48, 144);
            this.m_progressBar.Maximum = 100;
            this.m_progressBar.Minimum = 0;
            this.m_progressBar.Name = "m_progressBar";
            this.m_progressBar.ProgressText = "";
            this.m_progressBar.Size = new System.Drawing.Size(496, 32);
            this.m_progressBar.Step = 1;
            this.m_progressBar.TabIndex = 1;
            this.m_progressBar.Value = 0;
            // 
            // ProgressForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(592, 229);
            this.Controls.Add(this.m_progressBar);
            this.Controls.Add(this.m_btnAbort);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ProgressForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BackupScheduler Progress";
            this.TransparencyKey = System.Drawing.Color.Red;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ProgressForm_MouseDown);
            this.Load += new System.EventHandler(this.ProgressForm_Load);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.ProgressForm_MouseUp);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.ProgressForm_Paint);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.ProgressForm_MouseMove);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Calls Utils.MessagePump before reading the flag, so the caller's polling loop is the
        /// point at which the abort request is checked.
        /// </summary>
        public bool GetIsAborted()
        {
            Utils.MessagePump();
            return (m_bAborted);
        }

        public void SetNumFiles(int nNumFiles)
        {
            m_nNumFiles = nNumFiles;

            // With Maximum set to the file count, Value can take the processed count directly; 10
            // of 40 files fills a quarter of the bar.
            m_progressBar.Maximum = m_nNumFiles;
        }

        public void SetNumProcessed(int nNumProcessed)

        {
            m_progressBar.Value = nNumProcessed;

            // Redraw the control
            //
            Invalidate();
            // Invalidate only marks the area as dirty; Update forces the repaint now, so the
            // change shows even while the caller keeps the UI thread busy.
            Update();    
        }

        public void SetProgressText(string strText)
        {
            m_strProgressText = strText;

            // Redraw the control
            //
            Invalidate();
            Update();
        }

        public void SetConfigText(string strText)
        {
            m_strConfigText = strText;

            // Redraw the control
            //
            Invalidate();
            Update();
        }

		public void SetFileName(string strFileName)
		{
			m_strFileName = strFileName;

			// Redraw the control
			//
			Invalidate();
            Update();
		}

		/// <summary>
		/// Sets the bar and two text lines in one call but repaints only m_rectInfo, so the config
		/// line is not redrawn.
		/// </summary>
		public void SetInfoText(int nNumProcessed, string strProgress,
			string strFileName)
		{
			m_progressBar.Value = nNumProcessed;
			m_strProgressText = strProgress;
			m_strFileName     = strFileName;


			// Redraw the control
			//
			Invalidate(m_rectInfo);
            Update();
		}

		public void EnableAbortButton(bool bEnable) 
		{
			// This flag also gates the close-area click in ProgressForm_MouseUp.
			m_btnAbort.Enabled = bEnable;
		}

		protected void OnAbort()
		{
			// The flag is set only on Yes; answering No leaves it as it was, and nothing here
			// clears it again.
			if (DialogResult.Yes == MessageBox.Show(
				"Are you sure that you want to abort the backup ?",
				"Abort Backup", 
				MessageBoxButtons.YesNo, 
				MessageBoxIcon.Warning))
			{
				m_bAborted = true;
			}
		}

		private void ProgressForm_Load(object sender, System.EventArgs e)
		{
			// Text areas above the bar and as wide as it; the close area sits at the top right of the borderless form
			m_rectConfig      = new Rectangle(m_progressBar.Left, 36, m_progressBar.Width, 28);
			m_rectProgress    = new Rectangle(m_progressBar.Left, 76, m_progressBar.Width, 20);
			m_rectFileName    = new Rectangle(m_progressBar.Left, 100, m_progressBar.Width, 36);
			// The union spans from y 76 to y 136, covering the progress and file name lines plus
			// the gap between them.
			m_rectInfo        = Rectangle.Union(m_rectProgress, m_rectFileName);
			// With the designer width of 592, this is x 556 to 580 and y 8 to 32.
			m_rectCloseButton = new Rectangle(ClientSize.Width - 36, 8, 24, 24);
		}

		private void ProgressForm_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			m_ptClickDown = new Point(e.X, e.Y);
			m_bDragging = true;
			// Control.MousePosition is in screen coordinates, unlike e.X and e.Y, which are client
			// coordinates.
			m_ptDragStartOffset = new Point(Location.X - Control.MousePosition.X, Location.Y - Control.MousePosition.Y);
		}

		private void ProgressForm_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			if (m_bFirstPaint)
			{
				m_bFirstPaint = false;
				m_fontConfig = new Font("Microsoft Sans Serif", 12F, FontStyle.Bold);
				m_brushConfig = new SolidBrush(Color.Black);
				m_formatConfig = new StringFormat();
				m_formatConfig.Alignment = StringAlignment.Center;
				m_formatConfig.LineAlignment = StringAlignment.Center;
				m_fontProgress = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
				m_brushProgress = new SolidBrush(Color.Black);
				m_formatProgress = new StringFormat();
				m_formatProgress.Alignment = StringAlignment.Center;
				m_fontFileName = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular);
				m_brushFileName = new SolidBrush(Color.Navy);
				m_formatFileName = new StringFormat();
				m_formatFileName.Alignment = StringAlignment.Center;
				// Long paths are shortened in the middle, so the file name at the end stays
				// visible.
				m_formatFileName.Trimming = StringTrimming.EllipsisPath;
			}

			e.Graphics.DrawString(m_strConfigText, m_fontConfig, m_brushConfig, m_rectConfig, m_formatConfig);
			e.Graphics.DrawString(m_strProgressText, m_fontProgress, m_brushProgress, m_rectProgress, m_formatProgress);
			e.Graphics.DrawString(m_strFileName, m_fontFileName, m_brushFileName, m_rectFileName, m_formatFileName);
		}

    private void m_btnAbort_Click(object sender, System.EventArgs e)
    {
      OnAbort();
    }

    private void ProgressForm_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Move window, if we have the mouse "grabbed"
      //
      if (e.Button == MouseButtons.Left && m_bDragging)
      {
        Point pt = Control.MousePosition;
        pt.Offset(
          m_ptDragStartOffset.X,
          m_ptDragStartOffset.Y );
        this.Location = pt;
      }
    }

    private void ProgressForm_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
    {
      // Checking, wether the click was inside the close-button
      // and wasn't moving!
      //
      Point ptMousePos = new Point(e.X, e.Y);

      // Requiring both points inside the area ignores drags that only start or only end on it, and
      // the click does nothing while the Abort button is disabled.
      if (m_rectCloseButton.Contains(ptMousePos) &&
          m_rectCloseButton.Contains(m_ptClickDown) &&
          m_btnAbort.Enabled)
      {
        OnAbort();
      }
    }

    }
}
