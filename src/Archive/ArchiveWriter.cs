/*
 * Builds a new zip file: Open creates the file and a compressing zip stream, each Add writes one
 * entry, and Close finishes and releases the archive. Entries from disk are read whole into memory
 * so their size and CRC-32 can be set before the entry header is written, and they carry an
 * ArchiveExtra block with the file's times and attributes. Entries from a memory stream get the
 * current time and no block. One Crc32 instance is reset and reused for every entry, and errors
 * are shown in a message box and reported as false.
 */
using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Checksums;
using ICSharpCode.SharpZipLib.Checksum;

namespace Archive
{
	public class ArchiveWriter
	{
		#region Variables
		private FileStream			m_zipFileStream		= null;
		private ZipOutputStream		m_zipStream			= null;
		private Crc32				m_CRC				= new Crc32();
		#endregion
		#region Constants
		/// <summary>
		/// Range passed to SetLevel in Open; 0 means no compression.
		/// </summary>
		public const int	clMinCompression			= 0;
		public const int	clMaxCompression			= 9;
		public const int	clNoCompression				= 0;
		#endregion
		#region Constructors
		public ArchiveWriter()
		{
		}
		~ArchiveWriter()
		{
			// Finishes an archive the caller never closed; Close nulls its fields, so after an
			// explicit Close this does nothing.
			Close();
		}
		#endregion
		#region Methods
		public void Open(string strPathToZip, int nCompression)
		{
			// File.Create replaces any existing file at the path.
			m_zipFileStream					= File.Create(strPathToZip);
			m_zipStream						= new ZipOutputStream(m_zipFileStream);
			m_zipStream.SetLevel			(nCompression);
		}
		/// <summary>
		/// Returns false when the archive could not be finished; the file is closed either way.
		/// </summary>
		public bool Close()
		{
			bool	bRetVal					= false;
			try
			{
				if (m_zipStream != null) 
				{
					// Finish writes the archive's central directory; without it the file is not a
					// complete zip.
					m_zipStream.Finish		();
					m_zipStream.Close		();
					m_zipStream				= null;
				}
				if (m_zipFileStream != null) 
				{
					m_zipFileStream.Close	();
					m_zipFileStream			= null;
				}
				bRetVal						= true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName);
			}
			finally
			{
				// After a failed Finish the file is still released, and a second Close does nothing.
				m_zipStream					= null;
				if (m_zipFileStream != null)
				{
					try { m_zipFileStream.Close(); } catch (Exception) {}
					m_zipFileStream			= null;
				}
			}
			return bRetVal;
		}
		public bool Add(string strPathToFile, string strName)
		{
			bool	bRetVal					= false;
			FileStream fileStream			= null;
			try
			{
				fileStream					= File.OpenRead(strPathToFile);
				long fileSize				= fileStream.Length;
				// The whole file is held in memory, and its length sets the buffer, the entry size
				// and the CRC input.
				byte[] buffer				= new byte[fileSize];
				fileStream.Read				(buffer, 0, buffer.Length);
				fileStream.Close			();

				ZipEntry entry				= new ZipEntry(strName);
				entry.DateTime				= File.GetLastWriteTime(strPathToFile);
				ArchiveExtra archExtra		= new ArchiveExtra();
				// If the metadata cannot be read or packed, the entry is still written, only
				// without an extra block.
				if (archExtra.GetFileData(strPathToFile))
				{
					if (archExtra.CreateBlock())
					{
						entry.ExtraData		= archExtra.Data;
					}
				}

				// Size and CRC are set before PutNextEntry so the entry header carries them.
				entry.Size					= fileSize;
				m_CRC.Reset					();
				m_CRC.Update				(buffer);
				entry.Crc					= m_CRC.Value;

				m_zipStream.PutNextEntry	(entry);
				m_zipStream.Write			(buffer, 0, buffer.Length);
				bRetVal						= true;
			}
			catch (Exception ex)
			{
				// A read that fails part way still releases the source file.
				if (fileStream != null) fileStream.Close();
				MessageBox.Show(ex.Message, Application.ProductName);
			}
			return bRetVal;
		}
		public bool Add(string strPathToFile)
		{
			// The full source path doubles as the entry name, so the reader's all-entries Extract
			// strips any drive root and leading separators when it extracts such an entry.
			return Add(strPathToFile, strPathToFile);
		}
		public bool Add(MemoryStream memStream, string strName)
		{
			bool	bRetVal					= false;
			try
			{
				// Thrown into the catch below, so a null stream shows a message and returns false.
				if (memStream == null) throw new ArgumentNullException();

				// ToArray copies the whole content regardless of the stream's Position.
				byte[] buffer				= memStream.ToArray();

				ZipEntry entry				= new ZipEntry(strName);
				entry.DateTime				= DateTime.Now;
				entry.Size					= buffer.Length;
				m_CRC.Reset					();
				m_CRC.Update				(buffer);
				entry.Crc					= m_CRC.Value;

				// Like the file overload, this needs Open to have run first; otherwise the null
				// zip stream throws and Add returns false.
				m_zipStream.PutNextEntry(entry);
				m_zipStream.Write(buffer, 0, buffer.Length);
				bRetVal						= true;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Application.ProductName);
			}
			return bRetVal;
		}
		#endregion
	}
}
