using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace BackupScheduler
{
	/// <summary>
	/// Runs the main form only in the first instance. The instance holds a lock on a file in the
	/// app data folder for its lifetime; a later instance fails to get it and exits.
	/// </summary>
	public class SingleInstanceApp
	{
		/// <summary>
		/// Kept open while the process runs. It sits in a folder of its own: the lock is a POSIX
		/// record lock, which the process loses when it closes any handle on the file, as the
		/// feedback zip of the app data files would.
		/// </summary>
		private static FileStream s_lockFile = null;

		public static void Run(Form form)
		{
			try
			{
				string strDir = Utils.GetNonVersionedAppDataPath() + "Instance";
				Directory.CreateDirectory(strDir);
				s_lockFile = new FileStream(Path.Combine(strDir, "BackupScheduler.lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				s_lockFile.Lock(0, 1);
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine("Another instance is running. " + e.Message + e.StackTrace);
				}
				return;
			}
			Application.Run(form);
		}
	}
}
