// Stand-in for the Internet Explorer ActiveX control wrapper (AxSHDocVw.AxWebBrowser).
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace AxSHDocVw
{
	/// <summary>
	/// Navigate opens the file at once and makes a document (none when the file cannot be
	/// read); nothing is rendered. ExecWB does nothing: there is no printer here.
	/// </summary>
	public class AxWebBrowser : Control, ISupportInitialize
	{
		#region object members
		private AxHost.State m_ocxState = null;
		private object m_document = null;
		#endregion

		#region properties
		public AxHost.State OcxState
		{
			get { return m_ocxState; }
			set { m_ocxState = value; }
		}

		public object Document
		{
			get { return m_document; }
		}
		#endregion

		#region interface
		public void BeginInit()
		{
		}

		public void EndInit()
		{
		}

		public void Navigate(string strURL, ref object flags, ref object targetFrameName, ref object postData, ref object headers)
		{
			m_document = null;
			File.OpenRead(strURL).Close();
			m_document = new mshtml.HTMLDocument();
		}

		public void ExecWB(SHDocVw.OLECMDID cmdID, SHDocVw.OLECMDEXECOPT cmdexecopt, ref object pvaIn, ref object pvaOut)
		{
		}
		#endregion
	}
}
