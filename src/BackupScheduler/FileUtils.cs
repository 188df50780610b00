#region Using Directives

using System;
using System.IO;
using System.Diagnostics;

#endregion

namespace BackupScheduler
{
	/// <summary>
	/// File and folder helpers. Paths built here start with the folder text the caller passed in.
	/// </summary>
	public class FileUtils
	{
		#region Methods

		/// <summary>
		/// Deletes the file if it exists; errors are traced, never thrown.
		/// </summary>
		public static void DeleteFile(string strFile)
		{
			try
			{
				if(File.Exists(strFile))
				{
					File.Delete(strFile);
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
		/// Reads the whole file, even while another writer holds it open.
		/// </summary>
		public static bool GetFileContentsAsString(string strFile, ref string strContents)
		{
			bool bResult = false;

			try
			{
				using(StreamReader reader = new StreamReader(new FileStream(strFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					strContents = reader.ReadToEnd();
				}
				bResult = true;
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

		/// <summary>
		/// Creates a new empty file with the extension (".zip") in the temporary folder and returns
		/// its path.
		/// </summary>
		public static string CreateTempFileWithExtension(string strExt)
		{
			string strFile = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + strExt);

			File.Create(strFile).Close();

			return strFile;
		}

		/// <summary>
		/// The folder itself followed by every folder below it.
		/// </summary>
		public static void GetDirectoryStructure(string strDir, out StringArrayList strDirs)
		{
			strDirs = new StringArrayList();
			AddDirectoryTree(strDir, strDirs);
		}

		private static void AddDirectoryTree(string strDir, StringArrayList strDirs)
		{
			strDirs.Add(strDir);

			try
			{
				foreach(string strSubDir in Directory.GetDirectories(strDir))
				{
					AddDirectoryTree(AddTrailingSlash(strDir) + Path.GetFileName(strSubDir), strDirs);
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
		/// Adds the files directly in each listed folder to strFiles.
		/// </summary>
		public static void GetListOfFilesInDirectories(StringArrayList strDirs, StringArrayList strFiles)
		{
			foreach(string strDir in strDirs)
			{
				strFiles.Append(GetListOfFilesInDirectory(strDir));
			}
		}

		/// <summary>
		/// As above, adding each file's root folder and DirectoryInformation to strFileRoots and
		/// fileInfos, so the three lists stay in step.
		/// </summary>
		public static void GetListOfFilesInDirectories(StringArrayList strDirs, StringArrayList strRoots, DirectoryInformationArrayList dirInfos, StringArrayList strFiles, ref StringArrayList strFileRoots, ref DirectoryInformationArrayList fileInfos)
		{
			for(int i = 0; i < strDirs.Count; i++)
			{
				foreach(string strFile in GetListOfFilesInDirectory(strDirs[i]))
				{
					strFiles.Add(strFile);
					strFileRoots.Add(strRoots[i]);
					fileInfos.Add(dirInfos[i]);
				}
			}
		}

		public static StringArrayList GetListOfFilesInDirectory(string strDir)
		{
			StringArrayList strFiles = new StringArrayList();

			try
			{
				foreach(string strFile in Directory.GetFiles(strDir))
				{
					strFiles.Add(AddTrailingSlash(strDir) + Path.GetFileName(strFile));
				}
			}
			catch(Exception e)
			{
				if(MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}

			return strFiles;
		}

		public static void RemoveReadOnlyFlag(string strFile)
		{
			try
			{
				if(File.Exists(strFile))
				{
					File.SetAttributes(strFile, File.GetAttributes(strFile) & ~FileAttributes.ReadOnly);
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
		/// Drops one trailing '\' or '/', except from a lone root separator.
		/// </summary>
		public static string RemoveTrailingSlash(string str)
		{
			if(str.Length > 1 && (str.EndsWith("\\") || str.EndsWith("/")))
			{
				str = str.Substring(0, str.Length - 1);
			}

			return str;
		}

		/// <summary>
		/// Adds a separator unless the text is empty or already ends with '\' or '/'.
		/// </summary>
		public static string AddTrailingSlash(string str)
		{
			if(str.Length > 0 && !str.EndsWith("\\") && !str.EndsWith("/"))
			{
				str += Path.DirectorySeparatorChar;
			}

			return str;
		}

		#endregion
	}
}
