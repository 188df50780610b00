#region Using Directives

using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Diagnostics;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// Application wide helpers: data folder, message pump, embedded resources and disk space.
	/// </summary>
	public class Utils
	{
		#region Methods

		/// <summary>
		/// The per-user application data folder of this company and product, without a version
		/// part. It is created if missing and ends with a directory separator.
		/// </summary>
		public static string GetNonVersionedAppDataPath()
		{
			string strPath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), Application.CompanyName), Application.ProductName);

			Directory.CreateDirectory(strPath);

			return strPath + Path.DirectorySeparatorChar;
		}

		public static void DeleteFile(string strFile)
		{
			FileUtils.DeleteFile(strFile);
		}

		public static void MessagePump()
		{
			Application.DoEvents();
		}

		/// <summary>
		/// Writes the manifest resource strResourceName of this assembly to strFilePath.
		/// </summary>
		public static void ExtractEmbeddedResourceToFile(string strResourceName, string strFilePath)
		{
			try
			{
				using(Stream streamIn = Assembly.GetExecutingAssembly().GetManifestResourceStream(strResourceName))
				{
					if(streamIn == null)
					{
						throw new Exception(String.Format("The resource '{0}' is not embedded.", strResourceName));
					}

					using(FileStream streamOut = new FileStream(strFilePath, FileMode.Create, FileAccess.Write))
					{
						streamIn.CopyTo(streamOut);
					}
				}
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
		}

		/// <summary>
		/// Free space available to the user on the drive of strRoot, in MB. False on failure.
		/// </summary>
		public static bool GetDiskSpaceFree(string strRoot, ref long nMBFree)
		{
			bool bResult = false;
			long nAvailable = 0, nTotal = 0, nTotalFree = 0;

			try
			{
				if(Win32.GetDiskFreeSpaceEx(strRoot, ref nAvailable, ref nTotal, ref nTotalFree) != 0)
				{
					nMBFree = nAvailable / (1024 * 1024);
					bResult = true;
				}
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			return bResult;
		}

		#endregion
	}
}
