using System;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;

namespace BackupScheduler
{
	/// <summary>
	/// Reads and writes the values of Software\&lt;company&gt;\&lt;product&gt; under HKLM (all users)
	/// or HKCU (this user).
	/// </summary>
	public class RegistryAccess
	{
		#region Data
		protected const string kRUNKEY = "Software\\Microsoft\\Windows\\CurrentVersion\\Run";
		protected RegistryKey m_key = null;
		#endregion

		#region Construction
		/// <summary>
		/// Creates the key when bCreate is set, else opens it for reading. Throws when that is
		/// not allowed, as for HKLM under a normal user.
		/// </summary>
		public RegistryAccess(bool bAllUsers, string strCompany, string strProduct, bool bCreate)
		{
			RegistryKey root = bAllUsers ? Registry.LocalMachine : Registry.CurrentUser;
			string strPath = "Software\\" + strCompany + "\\" + strProduct;

			m_key = bCreate ? root.CreateSubKey(strPath) : root.OpenSubKey(strPath);
		}
		#endregion

		#region Values
		public bool HaveValidKey
		{
			get { return m_key != null; }
		}

		public object GetValue(string strName, object objDefault)
		{
			return m_key == null ? objDefault : m_key.GetValue(strName, objDefault);
		}

		public void SetValue(string strName, object objValue)
		{
			try
			{
				m_key.SetValue(strName, objValue);
				// Mono writes its registry files lazily; a killed process would lose the value.
				m_key.Flush();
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

		#region Static helpers
		/// <summary>
		/// Adds or removes the program from the current user's Run key, named after the product.
		/// </summary>
		public static void SetToRunAtStartUp(bool bRun)
		{
			try
			{
				using (RegistryKey key = Registry.CurrentUser.CreateSubKey(kRUNKEY))
				{
					if (bRun)
					{
						key.SetValue(Application.ProductName, Application.ExecutablePath);
					}
					else
					{
						key.DeleteValue(Application.ProductName, false);
					}
				}
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}

		public static bool GetIsSetToRunOnStartUp()
		{
			bool bRun = false;

			try
			{
				using (RegistryKey key = Registry.CurrentUser.OpenSubKey(kRUNKEY))
				{
					bRun = key != null && key.GetValue(Application.ProductName) != null;
				}
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
			return bRun;
		}

		/// <summary>
		/// The service pack of the running framework version, from its setup key. False when
		/// the key or its SP value is absent.
		/// </summary>
		public static bool GetFrameworkServicePackNumber(ref int nSPNumber)
		{
			bool bFound = false;
			Version ver = Environment.Version;

			try
			{
				string strKey = string.Format("Software\\Microsoft\\NET Framework Setup\\NDP\\v{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(strKey))
				{
					object objSP = key == null ? null : key.GetValue("SP");
					if (objSP != null)
					{
						nSPNumber = Convert.ToInt32(objSP);
						bFound = true;
					}
				}
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
			return bFound;
		}
		#endregion
	}
}
