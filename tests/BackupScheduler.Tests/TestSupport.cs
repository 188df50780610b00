using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BackupScheduler.Tests
{
	/// <summary>
	/// The main window as the program builds it: constructed, then joined as MainForm_Load joins it
	/// (document loaded, BackupManager made), without the splash, timer and licence dialog.
	/// </summary>
	public class TestMainForm : MainForm
	{
		public TestMainForm(params ConfigurationItem[] items)
		{
			LoadDocument();
			m_backupManager = new BackupManager(this);
			foreach (ConfigurationItem item in items)
			{
				Document.ConfigurationData.AddConfiguration(item);
			}
			Document.ConfigurationData.CalculateNextScheduledTimes();
			OnUpdate();
		}

		public BackupManager Manager { get { return m_backupManager; } }

		public CustomListView List { get { return (CustomListView)Get("m_listConfig"); } }

		public object Get(string strField)
		{
			return Test.Field(this, strField);
		}

		public void Reload()
		{
			LoadDocument();
		}

		/// <summary>Runs the scheduled check as the timer does.</summary>
		public bool RunDue()
		{
			return Manager.CheckSchedules(this);
		}

		/// <summary>A fresh start: no saved profiles, no profile logs.</summary>
		public static TestMainForm Fresh(params ConfigurationItem[] items)
		{
			string strAppData = Utils.GetNonVersionedAppDataPath();
			foreach (string strFile in Directory.GetFiles(strAppData))
			{
				if (strFile.EndsWith(".bsc") || (strFile.EndsWith(".log") && !Path.GetFileName(strFile).StartsWith("BackupScheduler")))
				{
					File.Delete(strFile);
				}
			}
			return new TestMainForm(items);
		}
	}

	public static class Test
	{
		public static string TempDir()
		{
			string strDir = Path.Combine(Path.GetTempPath(), "bst-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(strDir);
			return strDir;
		}

		public static string Write(string strPath, string strText)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(strPath));
			File.WriteAllText(strPath, strText);
			return strPath;
		}

		public static object Field(object obj, string strField)
		{
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(strField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (field != null)
				{
					return field.GetValue(obj);
				}
			}
			throw new MissingFieldException(obj.GetType().Name, strField);
		}

		public static object Call(object obj, string strMethod, params object[] args)
		{
			MethodInfo method = obj.GetType().GetMethod(strMethod, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
			return method.Invoke(obj, args);
		}

		/// <summary>Raises a button's Click as a click does (Mono's PerformClick does nothing on a window not shown).</summary>
		public static void Click(object form, string strButton)
		{
			Button button = (Button)Field(form, strButton);
			Assert.True(button.Enabled);
			Call(button, "OnClick", EventArgs.Empty);
		}

		/// <summary>The text of a message box: Mono's draws it itself, keeping it in a field, not in a control.</summary>
		public static string MessageText(Form form)
		{
			FieldInfo message = form.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic);
			return message != null ? (string)message.GetValue(form) : DialogAnswerer.Texts(form);
		}

		/// <summary>A profile backing up the given folders (recursive) to a folder or a zip, due now.</summary>
		public static ConfigurationItem Profile(string strName, string strDest, bool bZip, params string[] dirs)
		{
			ConfigurationItem item = new ConfigurationItem();
			item.Name = strName;
			item.DisplayProgressBar = false;
			item.DestinationTypeProperty = bZip ? ConfigurationItem.DestinationType.eZipFile : ConfigurationItem.DestinationType.eDirectory;
			if (bZip)
			{
				item.DestZip = strDest;
			}
			else
			{
				item.DestDir = strDest;
			}
			foreach (string strDir in dirs)
			{
				DirectoryInformation dirInfo = new DirectoryInformation();
				dirInfo.Directory = strDir;
				dirInfo.Recursive = true;
				item.DirInfoArrayList.Add(dirInfo);
			}
			AllDays(item);
			item.ForceBackup = true;
			return item;
		}

		public static void AllDays(ConfigurationItem item)
		{
			item.ActiveDaysMap = new Hashtable();
			foreach (DayOfWeek day in Enum.GetValues(typeof(DayOfWeek)))
			{
				item.ActiveDaysMap[day] = 1;
			}
		}
	}

	/// <summary>
	/// Answers the modal windows a job opens (message boxes, dialogs) from a timer that ticks inside
	/// their message loop, recording each window's text.
	/// </summary>
	public class DialogAnswerer : IDisposable
	{
		private readonly Timer m_timer = new Timer();
		private readonly Func<Form, bool> m_answer;
		public readonly System.Collections.Generic.List<string> Seen = new System.Collections.Generic.List<string>();

		/// <param name="answer">Acts on an open window; returns true when it has dealt with it.</param>
		public DialogAnswerer(Func<Form, bool> answer)
		{
			m_answer = answer;
			m_timer.Interval = 100;
			m_timer.Tick += delegate
			{
				// The topmost modal window: a message box comes after the dialog that shows it
				Form top = null;
				foreach (Form form in Application.OpenForms)
				{
					if (form.Visible && form.Modal && !(form is MainForm))
					{
						top = form;
					}
				}
				if (top != null)
				{
					Seen.Add(top.Text + ": " + Test.MessageText(top));
					m_answer(top);
				}
			};
			m_timer.Start();
		}

		/// <summary>Closes every modal window it sees.</summary>
		public DialogAnswerer() : this(delegate(Form form) { form.Close(); return true; })
		{
		}

		public static string Texts(Control control)
		{
			string strText = "";
			foreach (Control child in control.Controls)
			{
				strText += child.Text + " " + Texts(child);
			}
			return strText;
		}

		public void Dispose()
		{
			m_timer.Stop();
			m_timer.Dispose();
		}
	}

	/// <summary>Points the MAPI stand-in at a fresh outbox for the duration of a test.</summary>
	public sealed class Outbox : IDisposable
	{
		public readonly string Dir = Test.TempDir();
		private readonly string m_strOld = Environment.GetEnvironmentVariable("MAPI_OUTBOX");

		public Outbox()
		{
			Environment.SetEnvironmentVariable("MAPI_OUTBOX", Dir);
		}

		public string[] Mails()
		{
			string[] files = Directory.GetFiles(Dir);
			Array.Sort(files);
			return Array.ConvertAll(files, File.ReadAllText);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("MAPI_OUTBOX", m_strOld);
		}
	}
}
