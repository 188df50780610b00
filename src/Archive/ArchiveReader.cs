/*
 * Extracts entries from a zip file opened by Open: either one named entry, to a file path or into
 * a memory stream, or every entry under a base folder. Open only opens the file; each Extract
 * wraps it in a fresh ZipInputStream and scans entries forward from the start, reopening the file
 * first when an earlier scan left a zip stream behind. Extracted files get their saved times and
 * attributes back through ArchiveExtra when an entry carries a block that parses. Failures are
 * logged to the console, shown in a message box and reported through the returned code instead of
 * being thrown.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;

namespace Archive
{
	public class ArchiveReader
	{
		#region Variables
		private string				m_strPathToZip					= "";
		private FileStream			m_zipFileStream					= null;
		private ZipInputStream		m_zipStream						= null;
		/// <summary>
		/// When true, extraction replaces existing files; when false, the single-file Extract
		/// returns m_cnExtractFileExists and the all-entries Extract skips files that already
		/// exist.
		/// </summary>
		private bool				m_bOverwriteAll					= false;
		#endregion
		#region Constants
		/// <summary>
		/// Return codes of Extract; m_cnExtractFileNotFound is also what a call returns when an
		/// exception is caught before success is recorded.
		/// </summary>
		public const int			m_cnExtractSuccess				= 0;
		public const int			m_cnExtractFileExists			= 1;
		public const int			m_cnExtractFileNotFound			= 2;
		#endregion
		#region Constructors
		public ArchiveReader()
		{
		}
		#endregion
		#region Properties
		public bool OverwriteAll
		{
			get	{ return m_bOverwriteAll; }	
			set	{ m_bOverwriteAll = value; }
		}
		#endregion
		#region Methods
		public void Open(string strPathToZip)
		{
			m_strPathToZip				= strPathToZip;
			m_zipFileStream				= File.OpenRead(m_strPathToZip);
		}
		public void Close()
		{
			try
			{
				// The zip stream is closed before the file stream it reads from, and both fields
				// are nulled so Close can be called again.
				if (m_zipStream != null) {m_zipStream.Close();m_zipStream = null;}
				if (m_zipFileStream != null) {m_zipFileStream.Close();m_zipFileStream = null;}
	    	}
			catch (Exception e)
			{
				Console.WriteLine("ArchiveReader: Exception: {0}", e.ToString());
			}
		}
		public int Extract(string strZipFileName, string strExtractPathName)
		{
			// Starts as not found, so an exception or a name that never matches returns this code.
			int nError = m_cnExtractFileNotFound;
			ZipEntry entry = null;
			try
			{
				// A previous Extract has consumed the stream, so the archive is reopened to scan
				// again from its first entry.
				if (m_zipStream != null)
				{
					m_zipStream.Close();
					m_zipFileStream = File.OpenRead(m_strPathToZip);
				}
				m_zipStream = new ZipInputStream(m_zipFileStream);
				// Checked before any scanning, so an existing target is reported even when the
				// archive has no such entry.
				if (!OverwriteAll && File.Exists(strExtractPathName))
				{
					return m_cnExtractFileExists;
				}
				while ((entry = m_zipStream.GetNextEntry()) != null)
				{
					// Exact, case-sensitive match against the full entry name, including any
					// folders in it.
					bool bFound = (entry.Name == strZipFileName);
					if (bFound)
					{
						string pathToFile = Path.GetDirectoryName(strExtractPathName);
						string fileName = Path.GetFileName(strExtractPathName);
						// A target path ending in a separator has no file name; nothing is
						// written, nError stays not found and the call reports the entry as
						// missing.
						if (fileName != String.Empty)
						{
							// first make directory to write to
							Directory.CreateDirectory(pathToFile);
							// then create stream to write to
							using (FileStream fileStream = File.Create(strExtractPathName))
							{
								long extractSize = 4096;
								// The buffer is no larger than the entry, e.g. a 100-byte entry
								// gets a 100-byte buffer and a 1 MB entry a 4096-byte one. An
								// entry whose size follows its data (-1 here) gets 4096 bytes.
								long blockSize = (entry.Size < 0) ? extractSize : Math.Min(extractSize, entry.Size);

								int nTotalSize = 0;
								int nSize = 0;
								byte[] buffer = new byte[blockSize];
								while ((nSize = m_zipStream.Read(buffer, 0, buffer.Length)) > 0)
								{
									fileStream.Write(buffer, 0, nSize);
									nTotalSize += nSize;
								}
								fileStream.Flush();
								fileStream.Close();
							}
							// Entries without a block, or with one that fails to parse, keep the
							// times the file system gave the new file.
							if (entry.ExtraData != null && entry.ExtraData.Length > 0)
							{
								ArchiveExtra archExtra = new ArchiveExtra();
								if (archExtra.ExtractFromBlock(entry.ExtraData))
								{
									archExtra.SetFileData(strExtractPathName);
								}
							}
							nError = m_cnExtractSuccess;
						}
					}
					// Cleared after CloseEntry, so the finally block only closes an entry that an
					// exception interrupted.
					entry = null;
					m_zipStream.CloseEntry();
					if (bFound) {break;}
				}
				if (m_cnExtractFileNotFound == nError)
				{
					// Routed through the catch below so the missing name is logged and shown to
					// the user.
					throw new ApplicationException(strZipFileName + " not found in archive");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("ArchiveReader: Failed to extract the file {0}", strZipFileName);
				Console.WriteLine("ArchiveReader: Exception: {0}", e.ToString());
				MessageBox.Show(e.Message, "Could not extract file", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				if (null != entry) m_zipStream.CloseEntry();
				Console.WriteLine();
				Console.WriteLine("ArchiveReader: Processing of the file {0} complete.", strZipFileName);
			}
			return nError;
		}
		/// <summary>
		/// Scans like the file overload, but the data are appended to memStream at its current
		/// position, there is no overwrite check and no saved metadata is applied.
		/// </summary>
		public int Extract(string strZipFileName, MemoryStream memStream)
		{
			int nError = m_cnExtractFileNotFound;
			try
			{
				if (m_zipStream != null)
				{
					m_zipStream.Close();
					m_zipFileStream = File.OpenRead(m_strPathToZip);
				}
				m_zipStream = new ZipInputStream(m_zipFileStream);

				ZipEntry entry = null;
				while ((entry = m_zipStream.GetNextEntry()) != null)
				{
					bool bFound = (entry.Name == strZipFileName);
					if (bFound)
					{
						long extractSize = 4096;
						long blockSize = (entry.Size < 0) ? extractSize : Math.Min(extractSize, entry.Size);

						int nTotalSize = 0;
						int nSize = 0;
						byte[] buffer = new byte[blockSize];
						while ((nSize = m_zipStream.Read(buffer, 0, buffer.Length)) > 0)
						{
							memStream.Write(buffer, 0, nSize);
							nTotalSize += nSize;
						}
						nError = m_cnExtractSuccess;
					}
					m_zipStream.CloseEntry();
					if (bFound) {break;}
				}
				if (m_cnExtractFileNotFound == nError)
				{
					throw new ApplicationException(strZipFileName + " not found in archive");
				}
			}
			catch(Exception e)
			{
				Console.WriteLine("ArchiveReader: Failed to extract the file {0}", strZipFileName);
				Console.WriteLine("ArchiveReader: Exception: {0}", e.ToString());
				MessageBox.Show(e.Message, "Could not extract file", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				if (m_zipStream != null) m_zipStream.CloseEntry();
				Console.WriteLine();
				Console.WriteLine("ArchiveReader: Processing of the file {0} complete.", strZipFileName);
			}
			return nError;
		}

		/// <summary>
		/// Extract all files in archive to the supplied base path
		/// </summary>
		/// <param name="strBasePath"></param>
		/// <returns></returns>
		public int Extract(
			string  strBasePath)
		{
			int nError = m_cnExtractFileNotFound;
			// Updated to the path being processed so the catch can report which entry failed.
			string strZipFileName = m_strPathToZip;

			ZipEntry entry = null;
			try
			{
				if (m_zipStream != null)
				{
					m_zipStream.Close();
					m_zipFileStream = File.OpenRead(m_strPathToZip);
				}
				m_zipStream = new ZipInputStream(m_zipFileStream);
				// A null or empty base means the current directory; the trailing separator makes
				// the prefix test in GetExtractPath stop at a folder boundary, so C:\out\ does not
				// accept C:\outer\x.
				string strBaseFullPath = Path.GetFullPath(String.IsNullOrEmpty(strBasePath) ? "." : strBasePath);
				if (!strBaseFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
				{
					strBaseFullPath += Path.DirectorySeparatorChar;
				}
				while ((entry = m_zipStream.GetNextEntry()) != null)
				{
					// Entries that would land outside the base, e.g. "..\x.txt", are skipped and
					// the loop carries on with the rest.
					strZipFileName = GetExtractPath(strBaseFullPath, entry.Name);
					if (strZipFileName == null)
					{
						strZipFileName = entry.Name;
						Console.WriteLine("ArchiveReader: Skipping the file {0}, it lies outside {1}", entry.Name, strBaseFullPath);
						continue;
					}
					// Existing files are skipped silently unless OverwriteAll is set.
					if (OverwriteAll || !File.Exists(strZipFileName))
					{
						string pathToFile = Path.GetDirectoryName(strZipFileName);
						string fileName = Path.GetFileName(strZipFileName);
						// Directory entries have no file name and are passed over; their folders
						// appear only when a file inside them is written.
						if (fileName != String.Empty)
						{
							// first make directory to write to
							Directory.CreateDirectory(pathToFile);
							// then create stream to write to
							using (FileStream fileStream = File.Create(strZipFileName))
							{
								long extractSize = 4096;
								long blockSize = (entry.Size < 0) ? extractSize : Math.Min(extractSize, entry.Size);

								int nTotalSize = 0;
								int nSize = 0;
								byte[] buffer = new byte[blockSize];
								while ((nSize = m_zipStream.Read(buffer, 0, buffer.Length)) > 0)
								{
									fileStream.Write(buffer, 0, nSize);
									nTotalSize += nSize;
								}
								fileStream.Flush();
								fileStream.Close();
							}

							if (entry.ExtraData != null && entry.ExtraData.Length > 0)
							{
								ArchiveExtra archExtra = new ArchiveExtra();
								if (archExtra.ExtractFromBlock(entry.ExtraData))
								{
									archExtra.SetFileData(strZipFileName);
								}
							}
						}
					}
				}
				// Reached after the last entry even when some were skipped, so success does not
				// mean every entry was written.
				nError = m_cnExtractSuccess;
			}
			catch(Exception e)
			{
				Console.WriteLine("ArchiveReader: Failed to extract the file {0}", strZipFileName);
				Console.WriteLine("ArchiveReader: Exception: {0}", e.ToString());
				MessageBox.Show(e.Message, "Could not extract file", MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			finally
			{
				if (null != entry) m_zipStream.CloseEntry();
				Console.WriteLine();
				Console.WriteLine("ArchiveReader: Processing of the file {0} complete.", m_strPathToZip);
			}
			return nError;
		}

		/// <summary>
		/// Maps an entry name to a full path below the given base path, or null if it lies outside
		/// </summary>
		private static string GetExtractPath(string strBaseFullPath, string strEntryName)
		{
			// Worked example with base C:\out\: "a/b.txt" gives C:\out\a\b.txt; rooted
			// "C:\a\b.txt" loses its three-character root "C:\" and also gives C:\out\a\b.txt;
			// "../x.txt" normalizes to C:\x.txt, fails the prefix test and yields null.
			string strRelative = strEntryName;
			if (Path.IsPathRooted(strRelative))
			{
				strRelative = strRelative.Substring(Path.GetPathRoot(strRelative).Length);
			}
			// Leading separators are removed because Path.Combine returns a rooted second path on
			// its own and would discard the base.
			strRelative = strRelative.TrimStart('\\', '/');
			string strFullPath = Path.GetFullPath(Path.Combine(strBaseFullPath, strRelative));
			return strFullPath.StartsWith(strBaseFullPath, StringComparison.OrdinalIgnoreCase) ? strFullPath : null;
		}
		#endregion
	}
}
