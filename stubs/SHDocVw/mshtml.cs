// Stand-in for the Internet Explorer document interop (mshtml): a loaded document with a body.
// There is no DOM and nothing is rendered; the host delivers a user's action on an element
// through HTMLDocument.DeliverEvent.
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace mshtml
{
	public interface IHTMLElement
	{
		string id { get; }
		string tagName { get; }
	}

	public interface IHTMLEventObj
	{
		string type { get; }
		IHTMLElement srcElement { get; }
	}

	public interface IHTMLDocument2
	{
		IHTMLElement body { get; }
		object parentWindow { get; }
		object onclick { get; set; }
		object onmouseover { get; set; }
		object onmouseout { get; set; }
	}

	public class HTMLWindow2
	{
		private IHTMLEventObj m_event = null;

		/// <summary>
		/// The event being delivered; null between events.
		/// </summary>
		public IHTMLEventObj @event
		{
			get { return m_event; }
			set { m_event = value; }
		}
	}

	public class HTMLElement : IHTMLElement
	{
		private string m_strID;
		private string m_strTagName;

		public HTMLElement(string strID, string strTagName)
		{
			m_strID = strID;
			m_strTagName = strTagName;
		}

		public string id
		{
			get { return m_strID; }
		}

		public string tagName
		{
			get { return m_strTagName; }
		}
	}

	public class HTMLEventObj : IHTMLEventObj
	{
		private string m_strType;
		private IHTMLElement m_srcElement;

		public HTMLEventObj(string strType, IHTMLElement srcElement)
		{
			m_strType = strType;
			m_srcElement = srcElement;
		}

		public string type
		{
			get { return m_strType; }
		}

		public IHTMLElement srcElement
		{
			get { return m_srcElement; }
		}
	}

	/// <summary>
	/// The document of a loaded page: a body, a window and the handlers assigned to its events.
	/// </summary>
	public class HTMLDocument : IHTMLDocument2
	{
		private IHTMLElement m_body = new HTMLElement("", "BODY");
		private HTMLWindow2 m_window = new HTMLWindow2();
		private object m_onclick = null;
		private object m_onmouseover = null;
		private object m_onmouseout = null;

		public IHTMLElement body
		{
			get { return m_body; }
		}

		public object parentWindow
		{
			get { return m_window; }
		}

		public object onclick
		{
			get { return m_onclick; }
			set { m_onclick = value; }
		}

		public object onmouseover
		{
			get { return m_onmouseover; }
			set { m_onmouseover = value; }
		}

		public object onmouseout
		{
			get { return m_onmouseout; }
			set { m_onmouseout = value; }
		}

		/// <summary>
		/// What the browser does when the user acts on an element: the handler assigned for the
		/// event type ("click", "mouseover" or "mouseout") is called through its DispId(0)
		/// member, with the window's event holding the type and the element while it runs.
		/// </summary>
		public void DeliverEvent(string strType, string strElementID, string strElementTag)
		{
			object handler = strType == "click" ? m_onclick : strType == "mouseover" ? m_onmouseover : strType == "mouseout" ? m_onmouseout : null;

			if (handler != null)
			{
				foreach (MethodInfo method in handler.GetType().GetMethods())
				{
					DispIdAttribute dispID = (DispIdAttribute)Attribute.GetCustomAttribute(method, typeof(DispIdAttribute));
					if (dispID != null && dispID.Value == 0)
					{
						m_window.@event = new HTMLEventObj(strType, new HTMLElement(strElementID, strElementTag));
						try
						{
							method.Invoke(handler, null);
						}
						finally
						{
							m_window.@event = null;
						}
						break;
					}
				}
			}
		}
	}
}
