using System;
using System.Diagnostics;
using System.Globalization;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// The licence: a 30-day evaluation counted from the first start (kept in the current
	/// user's registry), or a full licence once the licence server accepts a purchased key.
	/// </summary>
	public class License
	{
		public enum LicenseType { eEvaluation, eFull, eNone }

		#region Data
		protected const int kEVALUATIONDAYS = 30;
		protected const string kFIRSTSTARTVALUE = "FirstStartDate";
		protected const string kLICENSEKEYVALUE = "LicenseKey";
		protected LicenseType m_eType = LicenseType.eEvaluation;
		protected string m_strRegisteredUser = Environment.UserName;
		/// <summary>
		/// Stays null (MinValue) when it cannot be read, which counts as expired.
		/// </summary>
		protected DateTime m_dtFirstStart = DateTime.MinValue;
		#endregion

		#region Construction
		/// <summary>
		/// Reads the licence state from MainForm.LocalUserRegistry; the first start stores
		/// today's date.
		/// </summary>
		public License()
		{
			try
			{
				string strKey = (string)MainForm.LocalUserRegistry.GetValue(kLICENSEKEYVALUE, "");
				if (strKey.Length > 0 && LicenseServer.CheckKey(strKey))
				{
					m_eType = LicenseType.eFull;
					return;
				}

				string strFirstStart = (string)MainForm.LocalUserRegistry.GetValue(kFIRSTSTARTVALUE, "");
				if (strFirstStart.Length == 0)
				{
					strFirstStart = DateTime.Today.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
					MainForm.LocalUserRegistry.SetValue(kFIRSTSTARTVALUE, strFirstStart);
				}
				m_dtFirstStart = DateTime.ParseExact(strFirstStart, "yyyy-MM-dd", CultureInfo.InvariantCulture);
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}
		#endregion

		#region Properties
		public LicenseType Type
		{
			get { return m_eType; }
		}

		public bool Valid
		{
			get { return m_eType == LicenseType.eFull || (m_eType == LicenseType.eEvaluation && EvaluationDaysRemaining > 0); }
		}

		/// <summary>
		/// 30 on the first day, 0 once expired. A first start after today (a clock set back)
		/// counts as expired.
		/// </summary>
		public int EvaluationDaysRemaining
		{
			get
			{
				if (DateTimeUtils.IsNull(m_dtFirstStart) || m_dtFirstStart > DateTime.Today)
				{
					return 0;
				}
				return Math.Max(0, kEVALUATIONDAYS - (DateTime.Today - m_dtFirstStart).Days);
			}
		}

		public string RegisteredUser
		{
			get { return m_strRegisteredUser; }
		}
		#endregion

		public override string ToString()
		{
			if (m_eType == LicenseType.eFull)
			{
				return string.Format("Full license, registered to {0}", m_strRegisteredUser);
			}
			if (m_eType == LicenseType.eEvaluation)
			{
				return string.Format("Evaluation license for {0}, first started {1}, {2} days remaining", m_strRegisteredUser, DateTimeUtils.IsNull(m_dtFirstStart) ? "unknown" : m_dtFirstStart.ToString("yyyy-MM-dd"), EvaluationDaysRemaining);
			}
			return "No license";
		}

		#region Purchase
		/// <summary>
		/// Asks for a licence key until the licence server accepts one or the user exits.
		/// Returns true with the new licence only for an accepted key; otherwise license is the
		/// current licence.
		/// </summary>
		public static bool PurchaseBackupScheduler(out License license)
		{
			license = MainForm.License;
			LicenseForm dlg = new LicenseForm();

			if (license != null && license.Valid)
			{
				dlg.DisplayText = string.Format("You are evaluating Backup Scheduler: {0} of the {1} evaluation days remain. To keep using it after that, purchase a license and enter its key below.", license.EvaluationDaysRemaining, kEVALUATIONDAYS);
			}
			else
			{
				dlg.DisplayText = "Your evaluation of Backup Scheduler has expired. To keep using it, purchase a license and enter its key below.";
			}

			try
			{
				while (dlg.ShowDialog() == DialogResult.OK)
				{
					if (LicenseServer.CheckKey(dlg.Key.Trim()))
					{
						MainForm.LocalUserRegistry.SetValue(kLICENSEKEYVALUE, dlg.Key.Trim());
						license = new License();
						return true;
					}
					MessageBox.Show("The license key is not valid. Please check the key and try again, or click Exit.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			finally
			{
				dlg.Dispose();
			}
			return false;
		}
		#endregion
	}
}
