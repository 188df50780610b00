/*
 * Keeps the config file's appSettings collection for later lookups once LoadAppSettings runs; if
 * reading it throws, the error is traced and m_settings stays null.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Diagnostics;

namespace BackupScheduler
{
	/// <summary>
	/// The appSettings of the application's config file.
	/// </summary>
	public class ApplicationSettings
	{
		protected NameValueCollection m_settings = null;

		public void LoadAppSettings()
		{
			try
			{
				m_settings = ConfigurationManager.AppSettings;
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}
	}
}
