/*
 * Shows a borderless splash window on its own STA thread with a message loop, fades it in, and
 * fades it out and closes it. ShowSplashScreen starts the thread, ShowForm builds the form and
 * runs it, and a 50 ms timer drives every opacity step. Once the form is fully opaque, LoadData
 * sets the loaded flag. Only after that can CloseSplashScreen (called by a click or after the
 * display time) flip the opacity step negative. The static fields are shared between the calling
 * thread and the splash thread, and WaitForClose joins that thread until the fade-out ends.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Threading;
using System.ComponentModel;

namespace BackupScheduler
{
    public class SplashForm : Form
    {
        #region Member Variables
        private const int TIMER_INTERVAL = 50;
        /// <summary>
        /// Seconds after construction before the tick handler asks the form to close itself.
        /// </summary>
        private const int m_nNumDisplaySecs = 5;

        private System.Windows.Forms.Timer m_timer;
        private IContainer components;
        /// <summary>
        /// Set in the constructor and compared on every tick against m_nNumDisplaySecs.
        /// </summary>
        protected DateTime m_dtDisplayTime;

        private static SplashForm s_frmSplash = null;
        private static Form s_frmOwner = null;
        private static Thread s_oThread = null;
        private static bool s_bLoginSucceeded = false;

        /// <summary>
        /// Reports the flag that ShowSplashScreen resets to false each time it starts a splash.
        /// </summary>
        public static bool LoggedIn
        {
            get
            {
                return s_bLoginSucceeded;
            }
        }


        private Label m_lblVersion;
        private Label m_lblCopyRight;
        private Label m_lblStatus;
        private string m_strVersion;
        private string m_strCopyright;
        private string m_strCompany;
        /// <summary>
        /// Opacity change per tick: positive while fading in and negative once closing is
        /// requested. At 0.07 it takes 15 ticks (about 0.75 s) to reach 1.
        /// </summary>
        private double m_dblOpacityIncrement = 0.07;
        private double m_dblOpacityDecrement = 0.08;

        /// <summary>
        /// Set by LoadData; CloseSplashScreen ignores requests until it is true, so the fade-out
        /// never starts before the fade-in finishes.
        /// </summary>
        private bool m_bLoaded = false;
        private bool m_bLoading = false;
        private Label m_labelLicense;
        #endregion  // Member Variables

        #region Constructor - Destructor

        /// Constructor
        public SplashForm()
        {
            InitializeComponent();

            WindowsUtils.FormatForWinXP(this);

            // Size the form to match the background image
            ClientSize = BackgroundImage.Size;

            // Starts invisible so the first ticks fade the form in from zero.
            Opacity = 0;
            m_timer.Interval = TIMER_INTERVAL;
            m_timer.Start();

            ClientSize = BackgroundImage.Size;
            // Starts the display-time countdown at construction rather than at load.
            m_dtDisplayTime = DateTime.Now;

            ObtainVersionInfo();
        }
        /// Dispose of resources that have been created.
        protected override void Dispose( bool disposing )
        {
            if (disposing)
            {
                if(components != null)
                {
                    // components owns m_timer, so this also disposes the timer.
                    components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #endregion

        #region Component Designer generated code.
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SplashForm));
            this.m_timer = new System.Windows.Forms.Timer(this.components);
            this.m_lblStatus = new System.Windows.Forms.Label();
            this.m_lblVersion = new System.Windows.Forms.Label();
            this.m_lblCopyRight = new System.Windows.Forms.Label();
            this.m_labelLicense = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // m_timer
            // 
            this.m_timer.Tick += new System.EventHandler(this.m_timer_Tick);
            // 
            // m_lblStatus
            // 
            this.m_lblStatus.BackColor = System.Drawing.Color.White;
            this.m_lblStatus.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblStatus.Location = new System.Drawing.Point(296, 194);
            this.m_lblStatus.Name = "m_lblStatus";
            this.m_lblStatus.Size = new System.Drawing.Size(88, 20);
            this.m_lblStatus.TabIndex = 1;
            this.m_lblStatus.Text = "Loading...";
            this.m_lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.m_lblStatus.Click += new System.EventHandler(this.m_lblStatus_Click);
            // 
            // m_lblVersion
            // 
            this.m_lblVersion.BackColor = System.Drawing.Color.White;
            this.m_lblVersion.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblVersion.Location = new System.Drawing.Point(16, 107);
            this.m_lblVersion.Name = "m_lblVersion";
            this.m_lblVersion.Size = new System.Drawing.Size(352, 24);
            this.m_lblVersion.TabIndex = 4;
            this.m_lblVersion.Text = "Version Text provided at runtime";
            this.m_lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.m_lblVersion.Click += new System.EventHandler(this.m_lblMRiskVersion_Click);
            // 
            // m_lblCopyRight
            // 
            this.m_lblCopyRight.BackColor = System.Drawing.Color.White;
            this.m_lblCopyRight.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_lblCopyRight.Location = new System.Drawing.Point(16, 194);
            this.m_lblCopyRight.Name = "m_lblCopyRight";
            this.m_lblCopyRight.Size = new System.Drawing.Size(272, 24);
            this.m_lblCopyRight.TabIndex = 5;
            this.m_lblCopyRight.Text = "Copyright Text provided at runtime";
            this.m_lblCopyRight.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // m_labelLicense
            // 
            this.m_labelLicense.BackColor = System.Drawing.Color.White;
            this.m_labelLicense.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.m_labelLicense.Location = new System.Drawing.Point(16, 154);
            this.m_labelLicense.Name = "m_labelLicense";
            this.m_labelLicense.Size = new System.Drawing.Size(400, 32);
            this.m_labelLicense.TabIndex = 6;
            this.m_labelLicense.Text = "License Text provided at runtime";
            // 
            // SplashForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = new System.Drawing.Size(425, 225);
            this.Controls.Add(this.m_labelLicense);
            this.Controls.Add(this.m_lblCopyRight);
            this.Controls.Add(this.m_lblVersion);
            this.Controls.Add(this.m_lblStatus);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SplashForm";
            this.Opacity = 0;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SplashForm";
            this.TopMost = true;
            this.Click += new System.EventHandler(this.SplashForm_Click);
            this.Load += new System.EventHandler(this.SplashForm_Load);
            this.DoubleClick += new System.EventHandler(this.SplashForm_DoubleClick);
            this.ResumeLayout(false);

        }

        #endregion

        #region Public Container Access Methods

        /// Launches a splash screen form asynchronously.
        public static void ShowSplashScreen(Form ownerForm)       
        {
            // Only one splash at a time. The guard checks the form field, which ShowForm sets on
            // the new thread.
            if (s_frmSplash == null)
            {
                s_bLoginSucceeded = false;
                s_frmOwner = ownerForm;
                s_oThread = new Thread(new ThreadStart(ShowForm));
                s_oThread.Name = "Splash";
                s_oThread.IsBackground = true;
                // The thread runs a WinForms message loop, which needs a single-threaded
                // apartment.
                s_oThread.ApartmentState = ApartmentState.STA;
                s_oThread.Start();
            }
        }

        /// Determine whether the splash screen is active.
        public static bool IsSplashScreenAlive ()
        {
            if (s_oThread != null && s_oThread.IsAlive)
                return true;
            else
                return false;

        }

        /// Wait for the splash screen to close.
        public static void WaitForClose()
        {
            if (s_oThread != null)
                s_oThread.Join();
        }

        /// Builds the actual form and shows it. Called internally.
        private static void ShowForm()
        {
            s_frmSplash = new SplashForm();
            s_frmSplash.Owner = s_frmOwner;
            // Blocks this thread until the form closes, so the thread's lifetime equals the
            // splash's visible lifetime.
            Application.Run(s_frmSplash);
        }

        /// Closes a splash screen.
        public static void CloseSplashScreen()
        {
            if (s_frmSplash != null)
            {
                if (!s_frmSplash.IsDisposed && 
                     s_frmSplash.m_bLoaded)
                {
                    // Reuses the increment field as the fade direction: -0.08 per tick takes 13
                    // ticks to go from 1 to 0 or below, and the tick after that closes the form.
                    s_frmSplash.m_dblOpacityIncrement = -s_frmSplash.m_dblOpacityDecrement;
                    // Clearing the statics makes later calls no-ops and lets ShowSplashScreen
                    // start a new splash.
                    s_frmSplash = null;
                    s_frmOwner = null;
                    // s_oThread stays, so WaitForClose still waits for the fade-out to end.
                }
            }
        }
        #endregion

        // Event Handlers

        /// Fades the form in, loads the data once fully shown, and fades it out
        /// and closes it once closing has been requested.
        private void m_timer_Tick(object sender, EventArgs e)
        {
            // After the 5 seconds this runs on every tick. Once closing has been requested,
            // s_frmSplash is null and the call does nothing.
            if ( ( DateTime.Now - m_dtDisplayTime).TotalSeconds > m_nNumDisplaySecs )
            {
                SplashForm.CloseSplashScreen();
            }

            if (m_dblOpacityIncrement > 0)
            {
                // Just increase opacity, until you get to 1...then load the data
                if (Opacity < 1)
                {
                    Opacity += m_dblOpacityIncrement;
                    // LoadData runs once: the Opacity < 1 check above stops further increments
                    // after the form reaches full opacity.
                    if (Opacity >= 1)
                    {
                        LoadData();
                    }
                }
            }
            else
            {
                // fade and close
                if (Opacity > 0)
                {
                    Opacity += m_dblOpacityIncrement;
                }
                else
                {
                    // Closing the form ends Application.Run in ShowForm, so the splash thread
                    // exits and any WaitForClose call returns.
                    base.Close();
                    s_frmSplash = null;
                    s_frmOwner = null;
                }
            }
        }

        /// Fills the version, copyright and license labels.
        private void SplashForm_Load(object sender, EventArgs e)
        {
            // The resource string is a format pattern whose {0} receives the assembly version read
            // in the constructor.
            string strVerLabel = MainForm.GetResourceManager().GetString("IDS_VER_LABEL");

            m_lblVersion.Text = string.Format( strVerLabel, m_strVersion );

            m_lblCopyRight.Text = m_strCopyright;

            // Picks the license line by type. For example, an evaluation with 3 days left shows
            // "for 3 more days", while exactly 1 day uses the singular text.
            if (MainForm.License.Type == License.LicenseType.eFull)
            {
                m_labelLicense.Text = string.Format("Licensed to {0}", MainForm.License.RegisteredUser);
            }
            else if (MainForm.License.Type == License.LicenseType.eEvaluation)
            {
                if (MainForm.License.Valid)
                {
                    int nDaysLeft = MainForm.License.EvaluationDaysRemaining;
                    if (nDaysLeft == 1)
                    {
                        m_labelLicense.Text = string.Format("Evaluation copy licensed to {0} for 1 more day.", MainForm.License.RegisteredUser);
                    }
                    else
                    {
                        m_labelLicense.Text = string.Format("Evaluation copy licensed to {0} for {1} more days.", MainForm.License.RegisteredUser, nDaysLeft.ToString());
                    }
                }
                else
                {
                    m_labelLicense.Text = string.Format("Evaluation copy license to {0} has expired.", MainForm.License.RegisteredUser);
                }

            }
            else
            {
                // Reached for any license type other than full or evaluation.
                m_labelLicense.Text = "No registered user";
            }
        }

        /// <summary>
        /// Clicks anywhere on the form or on some labels request an early close, subject to the
        /// loaded check in CloseSplashScreen.
        /// </summary>
        private void SplashForm_Click(object sender, EventArgs e)
        {
            SplashForm.CloseSplashScreen();
        }

        private void SplashForm_DoubleClick(object sender, EventArgs e)
        {
            SplashForm.CloseSplashScreen();
        }

        public void ObtainVersionInfo()
        {
            System.Reflection.Assembly assem = System.Reflection.Assembly.GetExecutingAssembly();
            
            m_strVersion = assem.GetName().Version.ToString();

            // Obtain copyright info

            System.Reflection.AssemblyCopyrightAttribute attrib  = (System.Reflection.AssemblyCopyrightAttribute)Attribute.GetCustomAttribute(assem, typeof(System.Reflection.AssemblyCopyrightAttribute));
            m_strCopyright = attrib.Copyright;

            System.Reflection.AssemblyCompanyAttribute attrib2  = (System.Reflection.AssemblyCompanyAttribute)Attribute.GetCustomAttribute(assem, typeof(System.Reflection.AssemblyCompanyAttribute));
            m_strCompany = attrib2.Company;
        }

        private void m_lblStatus_Click(object sender, EventArgs e)
        {
            SplashForm.CloseSplashScreen();
        }

        private void m_lblCVX2_Click(object sender, EventArgs e)
        {
            SplashForm.CloseSplashScreen();
        }

        private void m_lblMRiskVersion_Click(object sender, EventArgs e)
        {
            SplashForm.CloseSplashScreen();
        }

        private void LoadData()
        {
            // Wraps the status update in the UIBusy object created from this form and disposes it
            // afterwards.
            using (UIBusy busyObject = new UIBusy(this))
            {
                // Guards against re-entry while a load is under way and against loading twice.
                if (!m_bLoading)
                {
                    if (!m_bLoaded)
                    {
                        m_bLoading = true;
                        m_lblStatus.Text = MainForm.GetResourceManager().GetString("IDS_SPLASH_LICENSE");
                        // Repaints the label at once instead of waiting for the message loop.
                        m_lblStatus.Update();

                        // From here on CloseSplashScreen may start the fade-out.
                        m_bLoaded = true;
                        m_bLoading = false;
                    }
                }
            }

        }
    }
}
