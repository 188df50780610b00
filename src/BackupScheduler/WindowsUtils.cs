using System;
using System.IO;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Tar;
using System.Drawing;
using Microsoft.Win32;
using ICSharpCode.SharpZipLib.Checksums;

namespace BackupScheduler
{
	public class WindowsUtils
	{
		public WindowsUtils()
		{
		}

		#region interface
		/// <summary>
		/// True only when exactly eKey's modifiers are down. With Ctrl+Shift held,
		/// IsKeyOn(Keys.Control) is false.
		/// </summary>
		public static bool IsKeyOn(Keys eKey)
		{		
			return Control.ModifierKeys == eKey;
		}
		/// <summary>
		/// True when the path starts with two backslashes, as in \\server\share. Shorter strings
		/// never match.
		/// </summary>
		public static bool IsUNCPath(string strPath)
		{
			return System.String.Compare(strPath, 0, UNCSLASHES, 0, 2) == 0;
		}

		/// <summary>
		/// True only for a rooted drive path whose WMI DriveType is remote. Relative paths, UNC
		/// paths without a logical disk, and WMI errors all give false.
		/// </summary>
		public static bool IsNetworkDrive(string strPath)
		{
			bool bIsNetworkDrive = false;

			if (Path.IsPathRooted(strPath))
			{
				string strPathRoot = Path.GetPathRoot(strPath);
				// "C:\" becomes "C:", the form that Win32_LogicalDisk DeviceID uses.
				strPathRoot = strPathRoot.TrimEnd("\\/".ToCharArray());
				string strProperty = string.Format("win32_logicaldisk.deviceid=\"{0}\"", strPathRoot);

				try
				{
					System.Management.ManagementObject mo = new System.Management.ManagementObject(strProperty);

					int nType = Convert.ToInt32(mo["DriveType"]);

					// Network drive
					switch(nType)
					{
						case DRIVE_REMOTE:
							bIsNetworkDrive = true;
							break;
					}
					
				}
				catch
				{
				}
			}

			return bIsNetworkDrive;
		}

		public static void FormatForWinXP(Control control)
		{
			if (XPOrGreater())
			{
				// Modify the FlatStyle for specific controls used within the Control tree
				// that would be hard to change in the Visual Studio .NET designer
				foreach (Control ctrl in control.Controls)
				{			
					// Only types that derive directly from ButtonBase, such as Button, CheckBox
					// and RadioButton, match; deeper subclasses keep their style.
					if (ctrl.GetType().BaseType == typeof(System.Windows.Forms.ButtonBase))
					{
						((ButtonBase)ctrl).FlatStyle = System.Windows.Forms.FlatStyle.System;
					}

					if (ctrl.Controls.Count > 0)
					{
						FormatForWinXP(ctrl);
					}
				}
			}

		}

		public static bool XPOrGreater()
		{
			OperatingSystem osInfo = System.Environment.OSVersion;
			if (osInfo.Platform == PlatformID.Win32NT)
			{
				if (osInfo.Version.Major == 5 && osInfo.Version.Minor >= 1 ||	// XP only
					osInfo.Version.Major > 5)	// Vista or greater
				{
					return true;
				}
			}
			return false;
		}
		#endregion

		#region helper functions
		/// <summary>
		/// Tries strName relative to the current directory first, then beside the executable. On
		/// failure, strFullPath holds the path tried beside the executable.
		/// </summary>
		public static bool FindFile(string strName, out string strFullPath)
		{
			strFullPath = strName;

			if (File.Exists(strName))
			{
				strFullPath = Path.GetFullPath(strName);
				return true;
			}

			// try other paths
			strFullPath = Path.GetDirectoryName(Application.ExecutablePath);
			strFullPath += Path.DirectorySeparatorChar;
			strFullPath += strName;
			
			if (File.Exists(strFullPath))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Returns false for an out-of-range index. Otherwise it scrolls TopIndex up to the row, or
		/// down one row at a time until the row's rectangle meets the client area.
		/// </summary>
		public static bool EnsureVisible(ListBox listBox, int nShowIndex)
		{
			// make sure index valid
			if ((nShowIndex >= 0) &&
				(nShowIndex < listBox.Items.Count))
			{
				// check to make sure requested row has at least one bit
				// in the client area of the list box
				int nTopIndex = listBox.TopIndex;

				// quick check, if currently top index is greater than requested
				// index, then move up
				if (nTopIndex > nShowIndex)
				{
					listBox.TopIndex = nShowIndex;
					return true;
				}

				Rectangle rcClient = listBox.ClientRectangle;

				// scroll down until the requested row reaches the client area
				while (nTopIndex < nShowIndex)
				{
					Rectangle rcItem = listBox.GetItemRectangle(nShowIndex);

					// verify rectangle, if rectangle empty
					// then not a valid item
					if (rcItem.IsEmpty)
					{
						return false;
					}

					if (!Rectangle.Intersect(rcClient, rcItem).IsEmpty)
					{
						// A row already wholly inside the client area stays where it is.
						if (!rcClient.Contains(rcItem))
						{
							listBox.TopIndex = ++nTopIndex;
						}
						return true;
					}

					// scroll to next visible row
					listBox.TopIndex = ++nTopIndex;
				}
			}

			return false;
		}

		private const int DRIVE_REMOTE = 4;
		private const string UNCSLASHES = "\\\\";
		#endregion

	}
}
