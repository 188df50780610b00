// Stand-in for the Internet Explorer document interop (mshtml): a loaded document with a body.
// There is no DOM, so no element events are raised and a window's event stays null.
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
		public IHTMLEventObj @event
		{
			get { return null; }
		}
	}

	public class HTMLBody : IHTMLElement
	{
		public string id
		{
			get { return ""; }
		}

		public string tagName
		{
			get { return "BODY"; }
		}
	}

	/// <summary>
	/// The document of a loaded page: its text, a body and a window.
	/// </summary>
	public class HTMLDocument : IHTMLDocument2
	{
		private string m_strText;
		private IHTMLElement m_body = new HTMLBody();
		private HTMLWindow2 m_window = new HTMLWindow2();

		public HTMLDocument(string strText)
		{
			m_strText = strText;
		}

		public IHTMLElement body
		{
			get { return m_body; }
		}

		public object parentWindow
		{
			get { return m_window; }
		}

		public object onclick { get; set; }
		public object onmouseover { get; set; }
		public object onmouseout { get; set; }
	}
}
