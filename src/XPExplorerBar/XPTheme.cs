using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;


namespace XPExplorerBar
{
	public delegate void ExpandoEventHandler(object sender, ExpandoEventArgs e);

	/// <summary>
	/// Sequential layout keeps the Win32 field order, so the struct can be passed to native calls
	/// directly.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	[Serializable]
	public struct RECT 
	{
		public int left, top, right, bottom;
	}

	[StructLayout(LayoutKind.Sequential)]
	[Serializable]
	public struct POINT 
	{
		public int x, y;
	}

	[System.Serializable,
	StructLayout(LayoutKind.Sequential)] 
	public struct DLLVERSIONINFO
	{
		/// <summary>
		/// Set this to the struct's size, 20 bytes for five ints, before passing it to
		/// DllGetVersion.
		/// </summary>
		public int cbSize;
		public int dwMajorVersion;
		public int dwMinorVersion;
		public int dwBuildNumber;
		public int dwPlatformID;
	}

	public enum ImageStretchMode
	{
		Normal = 0,
		Transparent = 2,
		Tile = 3,
		Horizontal = 5,
		Stretch = 6,
		ARGBImage = 7,
	}	

	/// <summary>
	/// Flags combine with OR, e.g. PRF_CLIENT | PRF_CHILDREN is 0x14.
	/// </summary>
	public enum WmPrintFlags
	{
		PRF_CHECKVISIBLE = 0x00000001,  /* Draw only if the window is visible */
		PRF_NONCLIENT =    0x00000002,  /* Draw the non-client area of the window */
		PRF_CLIENT =       0x00000004,  /* Draw the client area of the window */
		PRF_ERASEBKGND =   0x00000008,  /* Erase the background before drawing */
		PRF_CHILDREN =     0x00000010,  /* Draw all visible children windows */
		PRF_OWNED =        0x00000020   /* Draw all owned windows */
	};

	public enum WindowMessageFlags
	{
		WM_PRINT =		0x0317,
		WM_PRINTCLIENT = 0x0318,
	}

	public enum SetErrorModeFlags
	{
		SEM_DEFAULT = 0,
		SEM_FAILCRITICALERRORS = 0x0001,
		SEM_NOGPFAULTERRORBOX = 0x0002,
		SEM_NOALIGNMENTFAULTEXCEPT = 0x0004,
		SEM_NOOPENFILEERRORBOX = 0x8000
	}

	public enum LoadLibraryExFlags
	{
		DONT_RESOLVE_DLL_REFERENCES = 0x1,
		LOAD_LIBRARY_AS_DATAFILE = 0x2,
		LOAD_WITH_ALTERED_SEARCH_PATH = 0x8,
		LOAD_IGNORE_CODE_AUTHZ_LEVEL = 0x00000010
	}

	public enum FocusStates
	{
		None = 0, Mouse = 1
	}
 
	/// <summary>
	/// Pack = 2 puts entries at offset 6, right after the three Int16 header fields, as in an .ico
	/// file. Only the first entry is mapped.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Pack = 2)]
	struct ICONFILE
	{
		public Int16 reserved;
		public Int16 resourceType;
		public Int16 iconCount;
		public ICONENTRY entries; // this is just the first entry
	}


	struct ICONENTRY
	{
		public byte width;
		public byte height;
		public byte numColors;
		public byte reserved;
		public Int16 numPlanes;
		public Int16 bitsPerPixel;
		public Int32 dataSize;
		public Int32 dataOffset;
	}

}
