// Stand-in for the XPExplorerBar library (not on NuGet): the event args XPTheme.cs's delegate names.
using System;

namespace XPExplorerBar
{
	public class ExpandoEventArgs : EventArgs
	{
	}
}
