/*
 * Hosts an ActiveX browser control inside a user control and shows HTML strings by writing them to
 * a temp file and navigating to it. It also raises managed events for clicks and mouse moves in
 * the loaded page. Navigate hooks this object as the document's onclick, onmouseover and
 * onmouseout handler, but only for events that already have subscribers at that moment, so
 * subscribe before calling OpenHTML or Navigate. The page then calls DispatchDefault, which reads
 * the window's current event and forwards it through OnClick, OnMouseOver or OnMouseOut as a
 * WebBrowserEventArgs holding the element's id and tag. Win32 gathers P/Invoke declarations,
 * constants and HRESULT-checking wrappers for registering COM objects in the running object table.
 */
using System;
using System.Text;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using System.Runtime.InteropServices;
namespace BackupScheduler
{
	/// <summary>
	/// COM visibility lets the HTML document call back into this control through IDispatch once it
	/// is assigned as an event handler in Navigate.
	/// </summary>
	[System.Runtime.InteropServices.ComVisible(true)]
	public class WebBrowser : System.Windows.Forms.UserControl
	{

		#region object members
		public delegate void WebBrowserEventHandler(object sender, WebBrowserEventArgs e);

		/// <summary>
		/// Navigate checks this for null when it runs, so a handler added after the page is loaded
		/// is not hooked until the next Navigate.
		/// </summary>
		public event WebBrowserEventHandler CustomClickEvent;
		public event WebBrowserEventHandler CustomMouseOverEvent;
		public event WebBrowserEventHandler CustomMouseOutEvent;

		/// <summary>
		/// Passed by ref for each optional COM argument that is left unset in Navigate, Print and
		/// PrintPreview.
		/// </summary>
		protected object valMissing = System.Reflection.Missing.Value;
		private AxSHDocVw.AxWebBrowser m_browser = null;
		/// <summary>
		/// Set by each Navigate and stays null until a document is available; DispatchDefault and
		/// WaitForDocumentToLoad both read it.
		/// </summary>
		protected mshtml.IHTMLDocument2 m_docBrowser = null;

		/// <summary>
		/// Refilled from the navigated file whenever Navigate gets a document, and left empty
		/// otherwise.
		/// </summary>
		protected string m_strHTML = "";
		/// <summary>
		/// Path of the temp file from the last successful OpenHTML; an empty string means there is
		/// no file to delete.
		/// </summary>
		protected string m_strHTMLPath = "";
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		#endregion

		#region constructor
		public WebBrowser()
		{	
			InitializeComponent();
		}
		#endregion

		#region clean up
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// delete temp file
				if (m_strHTMLPath.Length > 0)
				{
					// The temp file is removed only on an explicit dispose, not when a finalizer
					// runs.
					FileUtils.DeleteFile(m_strHTMLPath);
				}

				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(WebBrowser));
			this.m_browser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.m_browser)).BeginInit();
			this.SuspendLayout();
			// 
			// m_browser
			// 
			this.m_browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.m_browser.Enabled = true;
			this.m_browser.Location = new System.Drawing.Point(0, 0);
			this.m_browser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("m_browser.OcxState")));
			this.m_browser.Size = new System.Drawing.Size(344, 344);
			this.m_browser.TabIndex = 1;
			// 
			// WebBrowser
			// 
			this.Controls.Add(this.m_browser);
			this.Name = "WebBrowser";
			this.Size = new System.Drawing.Size(344, 344);
			((System.ComponentModel.ISupportInitialize)(this.m_browser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region helper functions
		/// <summary>
		/// Returns at once if no document has been obtained; otherwise it loops until the document
		/// has a body.
		/// </summary>
		protected void WaitForDocumentToLoad()
		{
			if (m_docBrowser != null)
			{
				while (m_docBrowser.body == null)
				{
					// Pumping messages lets the browser keep loading on this same UI thread; a
					// plain wait would stall the load it is waiting for.
					System.Windows.Forms.Application.DoEvents();
				}
			}
		}

		/// <summary>
		/// If any step throws, the exception is dropped and m_strHTMLPath keeps its previous value.
		/// </summary>
		public void OpenHTML(string strHTML)
		{
			string strHTMLPath = "";

			try
			{
				// A fresh file for each call keeps the old page's file on disk until the new page
				// has been navigated to.
				strHTMLPath = FileUtils.CreateTempFileWithExtension(".htm");

				using (System.IO.StreamWriter outfile = new System.IO.StreamWriter(strHTMLPath,true))
				{
					outfile.Write(strHTML);
				}

				// Navigation comes before the old file is deleted, so the browser is never left
				// pointing at a file that has just been removed.
				Navigate(strHTMLPath);
			
				// delete previous temp file
				if (m_strHTMLPath.Length > 0)
				{
					FileUtils.DeleteFile(m_strHTMLPath);
				}

				// Recorded only after the write and navigation succeed, so Dispose or the next
				// call deletes exactly this file.
				m_strHTMLPath = strHTMLPath;
			}
			catch
			{
			}
		}
		#endregion

		#region interface
		/// <summary>
		/// DispId 0 makes this the default member, which MSHTML invokes when an object set as
		/// onclick, onmouseover or onmouseout fires.
		/// </summary>
		[System.Runtime.InteropServices.DispId(0)]
		public virtual void DispatchDefault()
		{
			mshtml.HTMLWindow2 window = null;

			string strEventType = "";
			string strElementID = "";
			string strElementTag = "";

			// Any COM or null failure while reading the event, such as a missing source element,
			// is swallowed and no event is raised.
			try
			{
				window = (mshtml.HTMLWindow2)m_docBrowser.parentWindow;

				if (window != null)
				{
					// The type is matched exactly against "click", "mouseover" and "mouseout"; any
					// other type raises nothing.
					strEventType = window.@event.type;

					strElementID = window.@event.srcElement.id;	
					strElementTag = window.@event.srcElement.tagName;

					// Only the first matching branch runs, and an event type without a subscriber
					// is ignored even though its handler was hooked earlier.
					if (strEventType.Equals("click") && CustomClickEvent != null)
					{
						OnClick(strElementID, strElementTag);
					}
					else if (strEventType.Equals("mouseover") && CustomMouseOverEvent != null)
					{
						OnMouseOver(strElementID, strElementTag);
					}
					else if ((strEventType.Equals("mouseout") && CustomMouseOutEvent != null))
					{
						OnMouseOut(strElementID, strElementTag);
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Besides navigating, this reloads m_strHTML from the file and rehooks the document
		/// events, so it serves both OpenHTML and callers with their own file.
		/// </summary>
		public void Navigate(string strHTMLPath)
		{
			try
			{
				m_browser.Navigate(strHTMLPath, ref valMissing, ref valMissing, ref valMissing, ref valMissing);
				// The cast yields null when the control has no HTML document, and in that case no
				// event handlers are attached.
				m_docBrowser = m_browser.Document as mshtml.IHTMLDocument2;
				m_strHTML = "";

				if (m_docBrowser != null) 
				{
					// The HTML is read back from disk rather than taken from OpenHTML, so it is
					// also filled when Navigate is called directly with an existing file.
					FileUtils.GetFileContentsAsString(strHTMLPath, ref m_strHTML);

					if (CustomClickEvent != null)
					{
						// The control itself is the handler object; the document calls it through
						// DispatchDefault.
						m_docBrowser.onclick = this;
					}

					if (CustomMouseOverEvent != null)
					{
						m_docBrowser.onmouseover = this;
					}

					if (CustomMouseOutEvent != null)
					{
						m_docBrowser.onmouseout = this;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		public void Print()
		{
			try
			{
				// PROMPTUSER shows the print dialog instead of printing straight away.
				m_browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINT, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref valMissing, ref valMissing);
			}
			catch (Exception)
			{
			}
		}

		public void PrintPreview()
		{
			try
			{
				m_browser.ExecWB(SHDocVw.OLECMDID.OLECMDID_PRINTPREVIEW, SHDocVw.OLECMDEXECOPT.OLECMDEXECOPT_PROMPTUSER, ref valMissing, ref valMissing);
			}
			catch (Exception)
			{
			}
		}

		public void CopyToClipboard()
		{
			try
			{
				// The bitmap matches the control's current size, e.g. 344 by 344 as laid out in
				// InitializeComponent.
				Bitmap bmp = new Bitmap(this.Width, this.Height);

				using (Graphics g = Graphics.FromImage(bmp))
				{
					// The page as it is shown on screen.
					g.CopyFromScreen(PointToScreen(Point.Empty), Point.Empty, this.Size);
				}
			
				// Wrapping the bitmap in a DataObject puts it on the clipboard in bitmap format
				// for pasting as an image.
				DataObject dataObj = new DataObject(System.Windows.Forms.DataFormats.Bitmap, bmp);
				Clipboard.SetDataObject(dataObj);
			}
			catch (Exception)
			{
			}
		}
		#endregion

		#region protected methods
		/// <summary>
		/// Each On method checks its event for null again, so an override can call it without
		/// checking first.
		/// </summary>
		protected virtual void OnClick(string strElementID, string strElementTag)
		{
			if (CustomClickEvent != null)
			{
				CustomClickEvent(this, new WebBrowserEventArgs(strElementID, strElementTag));
			}
		}

		protected virtual void OnMouseOver(string strElementID, string strElementTag)
		{
			if (CustomMouseOverEvent != null)
			{
				CustomMouseOverEvent(this, new WebBrowserEventArgs(strElementID, strElementTag));
			}
		}

		protected virtual void OnMouseOut(string strElementID, string strElementTag)
		{
			if (CustomMouseOutEvent != null)
			{
				CustomMouseOutEvent(this, new WebBrowserEventArgs(strElementID, strElementTag));
			}
		}
		#endregion
	}

	/// <summary>
	/// Carries the id and tag of the element that raised the event; both fields default to empty
	/// strings until the constructor sets them.
	/// </summary>
	public class WebBrowserEventArgs : EventArgs
	{
		public WebBrowserEventArgs(string strElementID, string strElementTag)
		{
			m_strElementID = strElementID;
			m_strElementTag = strElementTag;
		}

		#region object members
		protected string m_strElementID = "";
		protected string m_strElementTag = "";
		#endregion

		#region interface
		public string ElementID
		{
			get
			{
				return m_strElementID;
			}

			set
			{
				m_strElementID = value;
			}
		}

		public string ElementTag
		{
			get
			{
				return m_strElementTag;
			}

			set
			{
				m_strElementTag = value;
			}
		}
		#endregion
	}

	public class Win32 {
		public const int WS_EX_CLIENTEDGE = 0x200;
		public const int WS_BORDER = 0x800000;
		/// <summary>
		/// RegisterActiveObject below passes a literal 0, which equals this strong registration
		/// flag.
		/// </summary>
		public const long ACTIVEOBJECT_STRONG = 0;
		public const long ACTIVEOBJECT_WEAK = 1;

		public const uint FILE_ATTRIBUTE_DIRECTORY = 0x10;
		public const uint FILE_ATTRIBUTE_NORMAL = 0x80;

		public const int MAX_PATH = 256;

		/// <summary>
		/// The CLSID text goes in as a byte array, so callers must supply null-terminated UTF-16
		/// bytes, as the RegisterActiveObject wrapper does.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("ole32.dll")]
		public static extern int CLSIDFromString(byte[] lpszCLSID, out System.Guid pclsid);

		[System.Runtime.InteropServices.DllImport("oleaut32.dll")]
		public static extern int RegisterActiveObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punk, ref System.Guid rclsid, uint dwFlags, out uint pdwRegister);

		[System.Runtime.InteropServices.DllImport("oleaut32.dll")]
		public static extern int RevokeActiveObject(uint pdwRegister, out uint pvReserved);

		[System.Runtime.InteropServices.DllImport("ole32.dll")]
		public static extern int CoDisconnectObject([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object punk, uint vReserved);

		[System.Runtime.InteropServices.DllImport("user32")]
		public static extern int PostMessage(System.IntPtr hWnd, int wMsg, int wParam, int lParam);

		// Send Win32 message
		[System.Runtime.InteropServices.DllImport("User32.dll")]
		private static extern IntPtr SendMessage (IntPtr hWnd, int Msg, IntPtr wParam, int lParam);

		// Send Win32 message
		[System.Runtime.InteropServices.DllImport("User32.dll")]
		public static extern IntPtr SendMessage (IntPtr hWnd, int Msg, int wParam, int lParam);
		
		// Send Win32 message
		[System.Runtime.InteropServices.DllImport("User32.dll")]
		public static extern IntPtr SendMessage (IntPtr hWnd, int Msg, int wParam, IntPtr lParam);

		/// <summary>
		/// The window handle is an int here to match the int hwnd field of MSG.
		/// </summary>
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", SetLastError=true)]
		public static extern bool PeekMessage (ref MSG lpMsg, int hwnd, int wMsgFilterMin, int wMsgFilterMax, PeekMessageOption wRemoveMsg);
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", SetLastError=true)]
		public static extern bool IsDialogMessage (int hwnd, ref MSG lpMsg);
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", SetLastError=true)]
		public static extern bool TranslateMessage (ref MSG lpMsg);
		[System.Runtime.InteropServices.DllImportAttribute("user32.dll", SetLastError=true)]
		public static extern int DispatchMessage (ref MSG lpMsg);

		[System.Runtime.InteropServices.DllImportAttribute("Kernel32", SetLastError=true)]
		public static extern int BeginUpdateResource(string pFileName, bool bDeleteExistingResources);

		[System.Runtime.InteropServices.DllImportAttribute("Kernel32", SetLastError=true)]
		public static extern int EndUpdateResource(System.IntPtr hUpdate, bool fDiscard);

		[System.Runtime.InteropServices.DllImportAttribute("Kernel32", SetLastError=true)]
		public static extern int UpdateResource(System.IntPtr hUpdate, System.Text.StringBuilder lpType, System.Text.StringBuilder lpName, System.UInt16 wLanguage, byte[] lpData, uint cbData);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern IntPtr CreateCompatibleDC(IntPtr hDC);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern Bool DeleteDC(IntPtr hdc);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", ExactSpelling=true)]
		public static extern IntPtr SelectObject(IntPtr hDC, IntPtr hObject);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern Bool DeleteObject(IntPtr hObject);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern IntPtr CreateCompatibleBitmap(IntPtr hObject, int width, int height);

		[System.Runtime.InteropServices.DllImportAttribute("GDI32.dll", SetLastError=true, ExactSpelling=true)]
		public static extern Bool BitBlt(IntPtr hObject, int nXDest, int nYDest, int nWidth, int nHeight, IntPtr hObjSource, int nXSrc, int nYSrc, Win32.TernaryRasterOperations dwRop);

		[System.Runtime.InteropServices.DllImportAttribute("gdi32")]
		public static extern int StretchBlt(IntPtr hDC, int x, int y, int nWidth, int nHeight, IntPtr hSrcDC, int xSrc, int ySrc, int nSrcWidth, int nSrcHeight, Win32.TernaryRasterOperations dwRop);

		// Get system menu
		[System.Runtime.InteropServices.DllImportAttribute("User32.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern IntPtr GetSystemMenu (IntPtr hwnd, int bRevert);

		// Append menu
		[System.Runtime.InteropServices.DllImportAttribute("User32.dll")]
		public static extern bool AppendMenu (IntPtr hMenu, MenuFlags uFlags, uint uIDNewItem, string lpNewItem);

		//Writes a line to an application's private INI file
		[System.Runtime.InteropServices.DllImportAttribute("kernel32", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern long WritePrivateProfileString(string strSection, string strKey, string strVal, string strFilePath);

		//Retrieves the value for a key in an application's private INI file
		[System.Runtime.InteropServices.DllImportAttribute("kernel32")]
		public static extern int GetPrivateProfileString(string strSection, string strKey, string strDefault, System.Text.StringBuilder strValue, int nSize, string strFilePath);

		//Retrieves the value for a key in an application's private INI file as an Integer
		[System.Runtime.InteropServices.DllImportAttribute("KERNEL32.DLL", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern int GetPrivateProfileInt(string strSection, string strKey, int nDefault, string strFilePath);

		// Make sure directory path exists
		[System.Runtime.InteropServices.DllImportAttribute("imagehlp.dll", CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
		public static extern int MakeSureDirectoryPathExists(string strDirPath);

		[System.Runtime.InteropServices.DllImportAttribute("shlwapi.dll")]
		public static extern bool PathRelativePathTo(System.Text.StringBuilder strRelPath, string strFrom, uint dwAttrFrom, string strTo, uint dwAttrTo);

		[System.Runtime.InteropServices.DllImport("kernel32")]
		public static extern int GetDiskFreeSpaceEx(string lpDirectoryName, ref long lpFreeBytesAvailable, ref long lpTotalNumberOfBytes, ref long lpTotalNumberOfFreeBytes);

		/// <summary>
		/// Turns a ProgID or CLSID string into a GUID and then registers objRegister under it; the
		/// returned handle must be kept for RevokeActiveObject.
		/// </summary>
		public static void RegisterActiveObject(string strProgID, Object objRegister, ref uint nRegisterHandle)
		{
			int nResult;
			UnicodeEncoding unicode=new UnicodeEncoding();
			System.Guid guid=new System.Guid();

			// UnicodeEncoding gives UTF-16, the text form the ole32 call reads, ended by a null.
			byte[] progidBytes = unicode.GetBytes(strProgID + "\0");
			nResult= CLSIDFromString(progidBytes, out guid);
			Trace.WriteLineIf(nResult!=0, "CLSIDFromString ErrorCode="+nResult.ToString());
			// Only failure HRESULTs throw; a nonzero success code is traced but registration
			// continues.
			Marshal.ThrowExceptionForHR(nResult);

			// Flags of 0 ask for strong registration, matching ACTIVEOBJECT_STRONG.
			nResult = RegisterActiveObject(objRegister, ref guid, 0, out nRegisterHandle);
			Trace.WriteLineIf(nResult!=0, "RegisterActiveObject ErrorCode="+nResult.ToString());
			Marshal.ThrowExceptionForHR(nResult);

		}

		/// <summary>
		/// Takes the handle filled in by RegisterActiveObject; the reserved out value is ignored.
		/// </summary>
		public static void RevokeActiveObject(uint nRegisterHandle)
		{
			int nResult;
			uint pvReserved;

			nResult = RevokeActiveObject(nRegisterHandle, out pvReserved);
			Marshal.ThrowExceptionForHR(nResult);
		}

		/// <summary>
		/// The reserved argument must be 0; a failure HRESULT is raised as an exception.
		/// </summary>
		public static void CoDisconnectObject(Object objRegister)
		{
			int nResult;
			uint pvReserved=0;

			nResult = CoDisconnectObject(objRegister, pvReserved);
			Marshal.ThrowExceptionForHR(nResult);
		}

		/// <summary>
		/// These are bit flags and combine with OR, e.g. PRF_CLIENT | PRF_CHILDREN gives 0x14.
		/// </summary>
		public enum DrawingOptions : int
		{
			PRF_CLIENT              = 0x00000004, /* Draw the client area of the window.*/
			PRF_CHILDREN            = 0x00000010, /* Draw all visible children windows.*/
			PRF_NON_CLIENT          = 0x00000002, /* Draw the non-client area of the window.*/
		}

		/// <summary>
		/// True takes the value 1 by counting on from False, but a native call may return any
		/// nonzero value for success, so comparing against False is the dependable test.
		/// </summary>
		public enum Bool : int
		{
			False = 0,
			True
		}

		/// <summary>
		/// MF_INSERT and MF_BYCOMMAND are both 0, so neither can be detected in a flag value; each
		/// is simply what applies when no other bit is set.
		/// </summary>
		public enum MenuFlags : int
		{
			MF_INSERT		= 0x00000000,
			MF_CHANGE		= 0x00000080,
			MF_SEPARATOR	= 0x00000800,
			MF_BYCOMMAND    = 0x00000000,
			MF_BYPOSITION   = 0x00000400,
		}

		public enum PeekMessageOption : int
		{
			PM_NOREMOVE = 0x0000,
			PM_REMOVE = 0x0001
		}

		/// <summary>
		/// Field order follows the native message structure, since it is passed by ref to
		/// PeekMessage, TranslateMessage and DispatchMessage.
		/// </summary>
		public struct MSG
		{
			public int hwnd;
			public int message;
			public int wParam;
			public int lParam;
			public int time;
			public POINTAPI pt;
		}

		public struct POINTAPI
		{
			public int x;
			public int y;
		}

		public enum SystemMessages : int
		{
			WM_ACTIVATEAPP = 0x001C,
			WM_NOTIFY = 0x4E,
			WM_COMMAND = 0x0111,
			WM_SYSCOMMAND = 0x0112,
			WM_HSCROLL = 0x0114,
			WM_VSCROLL = 0x0115,
			WM_USER = 0x0400,
			WM_PRINT = 0x0317,			
		}

		/// <summary>
		/// Passed as the dwRop argument of BitBlt and StretchBlt to choose how source and
		/// destination pixels combine.
		/// </summary>
		public enum TernaryRasterOperations : int
		{
			SRCCOPY = 0x00CC0020, /* dest = source                   */
			SRCPAINT = 0x00EE0086, /* dest = source OR dest           */
			SRCAND = 0x008800C6, /* dest = source AND dest          */
			SRCINVERT = 0x00660046, /* dest = source XOR dest          */
			SRCERASE = 0x00440328, /* dest = source AND (NOT dest )   */
			NOTSRCCOPY = 0x00330008, /* dest = (NOT source)             */
			NOTSRCERASE = 0x001100A6, /* dest = (NOT src) AND (NOT dest) */
			MERGECOPY = 0x00C000CA, /* dest = (source AND pattern)     */
			MERGEPAINT = 0x00BB0226, /* dest = (NOT source) OR dest     */
			PATCOPY = 0x00F00021, /* dest = pattern                  */
			PATPAINT = 0x00FB0A09, /* dest = DPSnoo                   */
			PATINVERT = 0x005A0049, /* dest = pattern XOR dest         */
			DSTINVERT = 0x00550009, /* dest = (NOT dest)               */
			BLACKNESS = 0x00000042, /* dest = BLACK                    */
			WHITENESS = 0x00FF0062, /* dest = WHITE                    */
		}
		
	}
}
