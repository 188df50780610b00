/*
 * Holds the scheduler's timer interval and mail delivery settings (MAPI or SMTP, sender, server,
 * optional SMTP credentials) and controls how they are saved through .NET custom serialization.
 * GetObjectData writes every field under a fixed name, together with the current schema version.
 * The deserialization constructor passes the SerializationInfo to SetObjectData. SetObjectData
 * rejects data from a newer schema and reads the password as plain text or as a protected blob,
 * depending on the stored version. The deserialization callback does nothing.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

namespace BackupScheduler
{
	[Serializable]
	public class OptionsData : ISerializable, IDeserializationCallback
	{
		#region	Data
        /// <summary>
        /// This is the version GetObjectData writes; SetObjectData rejects any stored version above
        /// it and treats stored versions below 2 as holding a plain-text password.
        /// </summary>
        protected const int m_nSchemaVersion = 2;
		protected int m_nTimerInterval = 15;
		
		protected bool m_bUseMAPI = true;

		protected string m_strSenderEMail = "";
		protected string m_strSMTPServer = "";
		
		protected bool m_bSMTPRequireAuthorization = false;
		protected string m_strSMTPAuthUserName = "";
		protected string m_strSMTPAuthPassword = "";
      
		#endregion
		
		#region Properties				
		public int TimerInterval { get { return m_nTimerInterval; }  set {  m_nTimerInterval = value; } }		
				
		public bool UseMAPI { get { return m_bUseMAPI; }  set {  m_bUseMAPI = value; } }
				
		public string SenderEMail { get { return m_strSenderEMail; }  set {  m_strSenderEMail = value; }  }
				
		public string SMTPServer { get { return m_strSMTPServer; }  set {  m_strSMTPServer = value; }  }
		
		public bool SMTPRequireAuthorization { get { return m_bSMTPRequireAuthorization; }  set {  m_bSMTPRequireAuthorization = value; } }
		
		public string SMTPAuthUserName { get { return m_strSMTPAuthUserName; }  set {  m_strSMTPAuthUserName = value; } }
		
		public string SMTPAuthPassword { get { return m_strSMTPAuthPassword; }  set {  m_strSMTPAuthPassword = value; } }
		
		#endregion
		
		#region SerializeSupport
		public OptionsData()
		{				
		}

		/// <summary>
		/// This is the constructor that ISerializable deserialization calls; all the reading
		/// happens in SetObjectData.
		/// </summary>
		public OptionsData(SerializationInfo info, StreamingContext ctxt)
		{
			SetObjectData(info, ctxt);					
		}

		public void SetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
		  int nSchemaVersion = 0;         
         // The version is read first because the version check and the password branch below
         // depend on it; GetValue throws if the entry is missing.
         nSchemaVersion = (int)info.GetValue("SchemaVersion",typeof(int));
         // Equal or older data passes: with the current version at 2, a stored 1 or 2 continues,
         // while a stored 3 goes to the schema exception.
         if(nSchemaVersion > m_nSchemaVersion)
            CustomExceptions.ThrowSchemaException(this.GetType(), nSchemaVersion, m_nSchemaVersion);

		  m_nTimerInterval = (int)info.GetValue("TimerInterval",typeof(int));		  

		  m_bUseMAPI = (bool)info.GetValue("UseMAPI",typeof(bool));		  

		  m_strSenderEMail = (string)info.GetValue("SenderEMail",typeof(string));
		  m_strSMTPServer = (string)info.GetValue("SMTPServer",typeof(string));
		  m_bSMTPRequireAuthorization = (bool)info.GetValue("SMTPRequireAuthorization",typeof(bool));
		  m_strSMTPAuthUserName = (string)info.GetValue("SMTPAuthUserName",typeof(string));
		  // Schema 1 kept the password as entered; from schema 2 it is protected for the user.
		  if(nSchemaVersion < 2)
		    m_strSMTPAuthPassword = (string)info.GetValue("SMTPAuthPassword",typeof(string));
		  else
		    m_strSMTPAuthPassword = Encoding.UTF8.GetString(ProtectedData.Unprotect((byte[])info.GetValue("SMTPAuthPassword",typeof(byte[])), null, DataProtectionScope.CurrentUser));
		  
		}

		public void GetObjectData(SerializationInfo info, StreamingContext ctxt)
		{
		  // The current version is written, not the version that was read, so data loaded from
		  // schema 1 is saved as schema 2 with a protected password.
		  info.AddValue("SchemaVersion",m_nSchemaVersion);
		  
		  info.AddValue("TimerInterval",m_nTimerInterval);
		  
		  info.AddValue("UseMAPI",m_bUseMAPI);
		  
		  info.AddValue("SenderEMail",m_strSenderEMail);
		  info.AddValue("SMTPServer",m_strSMTPServer);
		  info.AddValue("SMTPRequireAuthorization",m_bSMTPRequireAuthorization);
		  info.AddValue("SMTPAuthUserName",m_strSMTPAuthUserName);
		  // The password is stored protected for the current user, readable by no one else.
		  info.AddValue("SMTPAuthPassword",ProtectedData.Protect(Encoding.UTF8.GetBytes(m_strSMTPAuthPassword), null, DataProtectionScope.CurrentUser));
		  
		}
		#endregion
		
		#region IDeserializationCallback Support
		void IDeserializationCallback.OnDeserialization(Object sender)
		{
		}								
		#endregion
				
		
	}
}
