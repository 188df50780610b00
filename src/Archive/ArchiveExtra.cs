/*
 * Captures a file's creation, last-access and last-write times and its attributes, packs them into
 * a byte block for a zip entry's extra data, and later restores them from such a block onto an
 * extracted file. On the write side GetFileData must succeed before CreateBlock, because
 * CreateBlock yields an empty block unless the captured data are valid. On the read side
 * ExtractFromBlock must succeed before SetFileData, which otherwise returns false without touching
 * the file. The m_bValid flag gates both sequences, and Data exposes the last block built or
 * received.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;

namespace Archive
{
	public class ArchiveExtra
	{
		#region Constants
		/// <summary>
		/// Written and read back as decimal text, not as a binary number; a block whose first
		/// string differs is rejected by ExtractFromBlock.
		/// </summary>
		const long  m_lMagic	= 0x19754377;	//427115383
		const long  m_lVersion	= 0x01;
		const string m_strTimeFormat = "u";		// Universal sortable Datetime pattern
		#endregion
		#region Member Variables
		#endregion
		#region Constructors
		public ArchiveExtra()
		{
		}
		#endregion
		#region Properties
		public bool IsValid
		{
			get	{ return m_bValid; }
		}
		public byte[] Data
		{
			get	{ return m_extraDataBytes; }
		} 
		#endregion
		#region Methods
		//
		// GetFileData
		// 
		public bool GetFileData(string strPathToFile)
		{
			// Cleared first so a failed read leaves the object invalid, which makes a following
			// CreateBlock produce an empty block.
			m_bValid = false;
			try
			{
				m_dtCreationTime	= File.GetCreationTime(strPathToFile);
				m_dtLastAccessTime	= File.GetLastAccessTime(strPathToFile);
				m_dtLastWriteTime	= File.GetLastWriteTime(strPathToFile);
				m_faAttributes		= File.GetAttributes(strPathToFile);

				m_bValid			= true;

			}
			catch(Exception e)
			{
				Console.WriteLine("ArchiveExtra: GetFileData({0}", strPathToFile );
				Console.WriteLine("Exception: {0}", e.ToString());
			}
			return m_bValid;
		}
		//
		// SetFileData
		// 
		public bool SetFileData(string strPathToFile)
		{
			if (IsValid)
			{
				try
				{
					File.SetCreationTime(strPathToFile, m_dtCreationTime);
					File.SetLastAccessTime(strPathToFile, m_dtLastAccessTime);
					File.SetLastWriteTime(strPathToFile, m_dtLastWriteTime);
					File.SetAttributes(strPathToFile, m_faAttributes);
					return true;
				}
				catch(Exception e)
				{
					Console.WriteLine("ArchiveExtra: SetFileData({0})", strPathToFile );
					Console.WriteLine("Exception: {0}", e.ToString());
				}
			}
			return false;
		}
		// CreateBlock - called on writes
		public bool CreateBlock()
		{
			m_extraDataBytes = new byte[0];
			if (IsValid)
			{
				try
				{
					MemoryStream extraDataStream	= new MemoryStream();
					BinaryWriter writer				= new BinaryWriter(extraDataStream);
					// Each Write(string) emits a length-prefixed string, so the block is six such
					// strings in fixed order: magic, version, the three times in the "u" pattern,
					// and the attribute names, e.g. "ReadOnly, Archive".
					writer.Write(m_lMagic.ToString());
					writer.Write(m_lVersion.ToString());
					writer.Write(m_dtCreationTime.ToString(m_strTimeFormat));
					writer.Write(m_dtLastAccessTime.ToString(m_strTimeFormat));
					writer.Write(m_dtLastWriteTime.ToString(m_strTimeFormat));
					writer.Write(m_faAttributes.ToString());
					writer.Flush();

					// get my buffer
					int len					=	(int) writer.BaseStream.Position;
					// The stream position after Flush is the block length; the stream is rewound
					// and copied into an array of exactly that size.
					m_extraDataBytes		=	new byte[len];
					writer.Seek(0, SeekOrigin.Begin);
					writer.BaseStream.Read(m_extraDataBytes, 0, len);
				}
				catch(Exception e)
				{
					Console.WriteLine("ArchiveExtra: CreateBlock()");
					Console.WriteLine("Exception: {0}", e.ToString());
				}
			}
			return (m_extraDataBytes.Length > 0);
		}
		// ExtractFromBlock call on reads
		public bool ExtractFromBlock(byte[] memBlock)
		{
			// The caller's array becomes Data even when parsing below fails.
			m_extraDataBytes	= memBlock;
			m_bValid			= false;
			if (m_extraDataBytes == null || m_extraDataBytes.Length == 0) return false;

			try
			{
				MemoryStream extraDataStream= new MemoryStream(memBlock);
				BinaryReader reader			= new BinaryReader(extraDataStream);
				long lMagic	=	Convert.ToInt64(reader.ReadString());
				if (lMagic != m_lMagic) throw new ApplicationException("Magic Number Invalid");

				long lVersion =	Convert.ToInt64(reader.ReadString());
				if (lVersion != m_lVersion) throw new ApplicationException("Version Number Invalid");

				string sTemp			= reader.ReadString();
				// ParseExact must see the same pattern CreateBlock wrote; any other text throws,
				// and the object stays invalid.
				m_dtCreationTime		= DateTime.ParseExact(sTemp, m_strTimeFormat, null);

				sTemp					= reader.ReadString();
				m_dtLastAccessTime		= DateTime.ParseExact(sTemp, m_strTimeFormat, null);
				
				sTemp					= reader.ReadString();
				m_dtLastWriteTime		= DateTime.ParseExact(sTemp, m_strTimeFormat, null);

				sTemp					= reader.ReadString();
				// Enum.Parse accepts the comma-separated flag names that FileAttributes.ToString
				// produced when the block was built.
				m_faAttributes			= (FileAttributes)Enum.Parse(m_faAttributes.GetType(), sTemp);

				reader.Close();
				m_bValid = true;
			}
			catch(Exception e)
			{
				Console.WriteLine("ArchiveExtra: ExtractFromBlock()");
				Console.WriteLine("Exception: {0}", e.ToString());
			}
			return m_bValid;
		}
		#endregion
		#region Member Variables Internal
		private DateTime		m_dtCreationTime;
		private DateTime		m_dtLastAccessTime;
		private DateTime		m_dtLastWriteTime;
		private FileAttributes	m_faAttributes			= 0;	
		private bool			m_bValid				= false;

		private byte[]			m_extraDataBytes		= null;
		#endregion
	}
}
