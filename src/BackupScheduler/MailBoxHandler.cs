/*
 * Plain data holders: MailEnvelop carries one message's header fields and attachment count, and
 * MailAttach carries one attachment's position, path and name.
 */
using System;
using System.Net.Sockets;

namespace BackupScheduler
{
	public class MailEnvelop
	{   
		public string id;
		public DateTime date;
		public string from;
		public string subject;
		public bool unread;
        public int atts; 
        
	}

	public class MailAttach
	{
		public int position;
		public string path;
		public string name;		
	}
}
