/*
 * Sends a message to one or more addresses, with files attached by path, either through Simple
 * MAPI, which hands it to the default mail client, or through the SMTP server named in the
 * options. SendMail splits the addresses and picks the route by OptionsData.UseMAPI. Both routes
 * return true or throw, and SendMail traces any exception and returns false.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Mail;
using System.Runtime.InteropServices;

namespace BackupScheduler
{
	/// <summary>
	/// Sends mail through the default mail client (Simple MAPI) or an SMTP server, as the
	/// options say.
	/// </summary>
	public class Mail
	{
		#region Simple MAPI
		/// <summary>
		/// These descriptors are classes with sequential layout, so passing one to MAPISendMail
		/// hands it a pointer to the native struct. Fields must keep this order and these types,
		/// and strings go across as ANSI copies.
		/// </summary>
		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private class MapiMessage
		{
			public int ulReserved;
			public string lpszSubject;
			public string lpszNoteText;
			public string lpszMessageType;
			public string lpszDateReceived;
			public string lpszConversationID;
			public int flFlags;
			public IntPtr lpOriginator;
			public int nRecipCount;
			public IntPtr lpRecips;
			public int nFileCount;
			public IntPtr lpFiles;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private class MapiRecipDesc
		{
			public int ulReserved;
			public int ulRecipClass;
			public string lpszName;
			public string lpszAddress;
			public int ulEIDSize;
			public IntPtr lpEntryID;
		}

		[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Ansi)]
		private class MapiFileDesc
		{
			public int ulReserved;
			public int flFlags;
			public int nPosition;
			public string lpszPathName;
			public string lpszFileName;
			public IntPtr lpFileType;
		}

		private const int MAPI_TO = 1;
		private const int MAPI_LOGON_UI = 0x1;

		[DllImport("MAPI32.DLL", CharSet=CharSet.Ansi)]
		private static extern int MAPISendMail(IntPtr lhSession, IntPtr ulUIParam, MapiMessage lpMessage, int flFlags, int ulReserved);
		#endregion

		/// <summary>
		/// strTo may hold several addresses separated by ';' or ','. Errors are traced and give
		/// false.
		/// </summary>
		public static bool SendMail(OptionsData options, string strTo, string strSubject, string strBody, StringArrayList attachments)
		{
			try
			{
				string[] strRecipients = strTo.Split(new char[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries);
				return options.UseMAPI ? SendMAPIMail(strRecipients, strSubject, strBody, attachments) : SendSMTPMail(options, strRecipients, strSubject, strBody, attachments);
			}
			catch(Exception e)
			{
				if (MainForm.GetTraceSwitch().TraceError)
				{
					Trace.WriteLine(e.Message + e.StackTrace);
				}
			}
			return false;
		}

		private static bool SendSMTPMail(OptionsData options, string[] strRecipients, string strSubject, string strBody, StringArrayList attachments)
		{
			SmtpClient client = new SmtpClient(options.SMTPServer);

			if (options.SMTPRequireAuthorization)
			{
				// Without this no credentials are sent, so the server must accept mail without a
				// login.
				client.Credentials = new NetworkCredential(options.SMTPAuthUserName, options.SMTPAuthPassword);
			}
			using (MailMessage message = new MailMessage())
			{
				message.From = new MailAddress(options.SenderEMail);
				foreach (string strRecipient in strRecipients)
				{
					message.To.Add(strRecipient.Trim());
				}
				message.Subject = strSubject;
				message.Body = strBody;
				foreach (string strFile in attachments)
				{
					message.Attachments.Add(new Attachment(strFile));
				}
				client.Send(message);
			}
			return true;
		}

		private static bool SendMAPIMail(string[] strRecipients, string strSubject, string strBody, StringArrayList attachments)
		{
			MapiMessage message = new MapiMessage();
			int nRecipSize = Marshal.SizeOf(typeof(MapiRecipDesc));
			int nFileSize = Marshal.SizeOf(typeof(MapiFileDesc));
			int nResult;

			message.lpszSubject = strSubject;
			message.lpszNoteText = strBody;
			message.nRecipCount = strRecipients.Length;
			// Math.Max keeps each block at least one descriptor long, so an empty list still gets
			// a real allocation, while nRecipCount still tells MAPI there are none.
			message.lpRecips = Marshal.AllocHGlobal(nRecipSize * Math.Max(1, strRecipients.Length));
			message.nFileCount = attachments.Count;
			message.lpFiles = Marshal.AllocHGlobal(nFileSize * Math.Max(1, attachments.Count));
			try
			{
				for (int i = 0; i < strRecipients.Length; i++)
				{
					MapiRecipDesc recip = new MapiRecipDesc();
					recip.ulRecipClass = MAPI_TO;
					recip.lpszName = strRecipients[i].Trim();
					recip.lpszAddress = "SMTP:" + recip.lpszName;
					// Descriptor i sits at base + i * nRecipSize, so the third recipient starts at
					// lpRecips + 2 * nRecipSize. fDeleteOld is false because the fresh block holds
					// nothing to free.
					Marshal.StructureToPtr(recip, (IntPtr)((long)message.lpRecips + i * nRecipSize), false);
				}
				for (int i = 0; i < attachments.Count; i++)
				{
					MapiFileDesc file = new MapiFileDesc();
					file.nPosition = -1;
					file.lpszPathName = attachments[i];
					file.lpszFileName = Path.GetFileName(attachments[i]);
					Marshal.StructureToPtr(file, (IntPtr)((long)message.lpFiles + i * nFileSize), false);
				}

				// No session and no parent window: Simple MAPI logs on by itself, and
				// MAPI_LOGON_UI lets it show a logon dialog if it needs one. Any result but 0,
				// success, becomes an exception that SendMail turns into false.
				nResult = MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MAPI_LOGON_UI, 0);
				if (nResult != 0)
				{
					throw new Exception("MAPISendMail failed with error " + nResult.ToString());
				}
			}
			finally
			{
				// Frees the ANSI string copies that StructureToPtr made for each descriptor, and
				// only then the two blocks, on success and on failure alike.
				for (int i = 0; i < strRecipients.Length; i++)
				{
					Marshal.DestroyStructure((IntPtr)((long)message.lpRecips + i * nRecipSize), typeof(MapiRecipDesc));
				}
				for (int i = 0; i < attachments.Count; i++)
				{
					Marshal.DestroyStructure((IntPtr)((long)message.lpFiles + i * nFileSize), typeof(MapiFileDesc));
				}
				Marshal.FreeHGlobal(message.lpRecips);
				Marshal.FreeHGlobal(message.lpFiles);
			}
			return true;
		}
	}
}
