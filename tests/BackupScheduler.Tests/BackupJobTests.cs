/*
 * xUnit tests that run backup profiles through the main form against temporary folders, then check
 * the copied files, zip archives, log text, profile dates and list rows. Each test builds profiles
 * with Test.Profile, gets a form holding them from TestMainForm.Fresh, and drives it through
 * RunDue, CheckIfBackupsDue or button clicks. Setting ForceBackup makes a profile that has just
 * run go again. Tests that change shared state undo it in a finally block: the revolve dates in
 * the registry, the mail options and the MainFormVisible value.
 */
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Archive;
using Microsoft.Win32;
using Xunit;

namespace BackupScheduler.Tests
{
	public class BackupJobTests
	{
		[Fact]
		public void FolderBackupCopiesNewAndChangedFilesSkipsUnchangedAndLogsCounts()
		{
			string strSource = Test.TempDir();
			string strA = Test.Write(Path.Combine(strSource, "a.txt"), "one");
			string strB = Test.Write(Path.Combine(strSource, "sub", "b.txt"), "two");
			string strDest = Path.Combine(Test.TempDir(), "out");
			// The folder backup copies the source folder itself, under its last name, into the
			// destination, so the files land in out/<source name>/.
			string strCopied = Path.Combine(strDest, Path.GetFileName(strSource));
			ConfigurationItem item = Test.Profile("ToFolder", strDest, false, strSource);
			TestMainForm form = TestMainForm.Fresh(item);

			Assert.True(form.RunDue());
			Assert.Equal("one", File.ReadAllText(Path.Combine(strCopied, "a.txt")));
			Assert.Equal("two", File.ReadAllText(Path.Combine(strCopied, "sub", "b.txt")));
			Assert.Contains("Num.Files Copied = 2", File.ReadAllText(item.LogFileName));

			File.WriteAllText(strA, "changed");
			// Dated five minutes back, the changed a.txt is older than the first run's copy, so it
			// must be recopied for differing, not for being newer. b.txt is untouched and must be
			// logged as unchanged.
			File.SetLastWriteTime(strA, DateTime.Now.AddMinutes(-5));
			item.ForceBackup = true;
			form.CheckIfBackupsDue();

			string strLog = File.ReadAllText(item.LogFileName);
			Assert.Equal("changed", File.ReadAllText(Path.Combine(strCopied, "a.txt")));
			Assert.Equal(File.GetLastWriteTime(strA), File.GetLastWriteTime(Path.Combine(strCopied, "a.txt")));
			Assert.Contains(string.Format("Copied '{0}' to '", strA), strLog);
			Assert.Contains(string.Format("'{0}' file unchanged from '", strB), strLog);
			Assert.Contains("Num.Files Copied = 1", strLog);
			Assert.Contains("Num.Errors = 0", strLog);
			Assert.Equal(0, item.NumErrors);
			Assert.True((DateTime.Now - item.LastBackedUpTime).TotalMinutes < 1);
			ListViewItem row = form.List.Items[0];
			// Column 2 shows the last backup to the minute, with the seconds written as 00, so a
			// run at 14:07:42 shows 14:07:00. Column 5 is the error count.
			Assert.Equal(item.LastBackedUpTime.ToString("ddd d MMM yyyy HH:mm:00"), row.SubItems[2].Text);
			Assert.Equal("0", row.SubItems[5].Text);
		}

		[Fact]
		public void ZipBackupsWithFullAndRelativePathsKeepFileTimesAndMakeNewFolders()
		{
			string strSource = Test.TempDir();
			string strFile = Test.Write(Path.Combine(strSource, "sub", "a.txt"), "zipped");
			DateTime dtWritten = new DateTime(2020, 1, 2, 3, 4, 5);
			File.SetLastWriteTime(strFile, dtWritten);
			string strDest = Path.Combine(Test.TempDir(), "new", "deeper");
			ConfigurationItem full = Test.Profile("ZipFull", Path.Combine(strDest, "full.zip"), true, strSource);
			ConfigurationItem relative = Test.Profile("ZipRelative", Path.Combine(strDest, "relative.zip"), true, strSource);
			relative.ZipPathTypeProperty = ConfigurationItem.ZipPathType.eRelative;
			relative.ZipBaseDir = FileUtils.AddTrailingSlash(strSource);
			TestMainForm form = TestMainForm.Fresh(full, relative);

			Assert.True(form.RunDue());

			Assert.Equal(0, full.NumErrors);
			Assert.Equal(0, relative.NumErrors);
			// A full-path entry is the file's path without its first character, so
			// /tmp/x/sub/a.txt is stored as tmp/x/sub/a.txt. The relative entry starts below
			// ZipBaseDir. Both must give back the fixed write time set above, and the destination
			// folders did not exist beforehand.
			AssertExtracts(full.DestZip, strFile.Substring(1), dtWritten);
			AssertExtracts(relative.DestZip, "sub/a.txt", dtWritten);
		}

		[Fact]
		public void ZipBackupWithNoMatchingFileKeepsThePreviousArchive()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.log"), "not wanted");
			string strZip = Test.Write(Path.Combine(Test.TempDir(), "kept.zip"), "previous archive");
			ConfigurationItem item = Test.Profile("ZipNothing", strZip, true, strSource);
			// Only .txt files are taken, and the source holds just a.log, so the backup finds
			// nothing.
			item.DirInfoArrayList[0].IncludeExtensionsMap = DirectoryInformation.GetExtensionsMap("txt");
			TestMainForm form = TestMainForm.Fresh(item);
			int nTempZips = Directory.GetFiles(Path.GetTempPath(), "*.zip").Length;

			Assert.True(form.RunDue());

			Assert.Equal("previous archive", File.ReadAllText(strZip));
			Assert.True(DateTimeUtils.IsNull(item.LastBackedUpTime));
			Assert.Contains("There are no files matching your requirements to backup!", File.ReadAllText(item.LogFileName));
			// The temp folder holds as many zip files as before, so the run left no zip of its own
			// there.
			Assert.Equal(nTempZips, Directory.GetFiles(Path.GetTempPath(), "*.zip").Length);
		}

		[Fact]
		public void RelativePathsBelowAOneLetterTopFolderOrADriveStayBelowTheBase()
		{
			BackupManager manager = TestMainForm.Fresh().Manager;
			// As the asserts show, the result keeps the base folder's last name as its first part
			// and uses backslashes: /a/src/x.txt against /a/src gives src\x.txt.
			Assert.Equal("src\\x.txt", Relative(manager, "/a/src", "/a/src/x.txt"));
			Assert.Equal("src\\y.txt", Relative(manager, "C:\\src", "C:\\src\\y.txt"));
		}

		/// <summary>
		/// Wraps one path in a list, converts it in place through the ref argument and returns the
		/// single entry.
		/// </summary>
		private static string Relative(BackupManager manager, string strBaseDir, string strFile)
		{
			StringArrayList files = new StringArrayList();
			files.Add(strFile);
			Assert.True(manager.ConvertFileListToRelativePaths(strBaseDir, ref files));
			return files[0];
		}

		/// <summary>
		/// Extracts strEntry into a fresh temp folder, then checks its text and that the archive
		/// restored the original write time.
		/// </summary>
		private static void AssertExtracts(string strZip, string strEntry, DateTime dtWritten)
		{
			string strOut = Path.Combine(Test.TempDir(), "a.txt");
			ArchiveReader reader = new ArchiveReader();
			reader.Open(strZip);
			using (new DialogAnswerer())
			{
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract(strEntry, strOut));
			}
			reader.Close();
			Assert.Equal("zipped", File.ReadAllText(strOut));
			Assert.Equal(dtWritten, File.GetLastWriteTime(strOut));
		}

		[Fact]
		public void RevolvingBackupWritesTodaysZipAndRotatesWeeklyAndMonthlyCopies()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.txt"), "rev");
			string strDest = Test.TempDir();
			ConfigurationItem item = Revolving("Rev", strDest, strSource);
			// The weekly day is today, and month day 1 is never after today, so the first run
			// revolves both ways at once. It writes week 1 and month 1 beside today's zip, which
			// is named with the invariant three-letter day, such as Rev Prev Mon.zip.
			item.RevolvingWeekDay = DateTime.Now.DayOfWeek;
			item.RevolvingMonthDay = 1;
			TestMainForm form = TestMainForm.Fresh(item);
			try
			{
				Assert.True(form.RunDue());
				string strToday = Path.Combine(strDest, "Rev Prev " + DateTime.Now.ToString("ddd", CultureInfo.InvariantCulture) + ".zip");
				Assert.True(File.Exists(strToday));
				Assert.False(File.Exists(item.DestZip));
				Assert.True(File.Exists(Path.Combine(strDest, "Rev PrevWeek 1.zip")));
				Assert.True(File.Exists(Path.Combine(strDest, "Rev PrevMonth 1.zip")));
				Assert.Equal(DateTime.Today, item.LastWeeklyRevolveDone.Date);
				Assert.Equal(DateTime.Today, item.LastMonthlyRevolveDone.Date);

				// A monthly revolve dated a month back makes the forced run revolve monthly again,
				// shifting the copies to months 1 and 2. The weekly revolve was already done
				// today, so it is not repeated and no week 2 appears.
				item.LastMonthlyRevolveDone = DateTime.Now.AddMonths(-1);
				item.ForceBackup = true;
				Assert.True(form.RunDue());

				Assert.True(File.Exists(Path.Combine(strDest, "Rev PrevMonth 1.zip")));
				Assert.True(File.Exists(Path.Combine(strDest, "Rev PrevMonth 2.zip")));
				Assert.False(File.Exists(Path.Combine(strDest, "Rev PrevWeek 2.zip")));
			}
			finally
			{
				ForgetRevolves(item);
			}
		}

		[Fact]
		public void MonthlyRevolveWaitsForItsMonthDayAndWorksWithOneKeptMonth()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.txt"), "rev");
			string strDest = Test.TempDir();
			string strMonth1 = Path.Combine(strDest, "Monthly PrevMonth 1.zip");
			ConfigurationItem item = Revolving("Monthly", strDest, strSource);
			// Tomorrow's weekday keeps the weekly revolve from happening, which the last assert
			// checks.
			item.RevolvingWeekDay = DateTime.Now.AddDays(1).DayOfWeek;
			item.RevolvingKeepNumPrevMonths = 1;
			TestMainForm form = TestMainForm.Fresh(item);
			DateTime dtToday = DateTime.Today;
			try
			{
				// A month day of tomorrow must not revolve yet. This step is skipped on a month's
				// last day, such as 30 April, because tomorrow's day number is then not in the
				// month.
				if (dtToday.Day < DateTime.DaysInMonth(dtToday.Year, dtToday.Month))
				{
					item.RevolvingMonthDay = dtToday.Day + 1;
					Assert.True(form.RunDue());
					Assert.False(File.Exists(strMonth1));
					Assert.True(DateTimeUtils.IsNull(item.LastMonthlyRevolveDone));
					item.ForceBackup = true;
				}
				item.RevolvingMonthDay = dtToday.Day;
				Assert.True(form.RunDue());

				Assert.True(File.Exists(strMonth1));
				Assert.False(File.Exists(Path.Combine(strDest, "Monthly PrevMonth 2.zip")));
				Assert.Equal(dtToday, item.LastMonthlyRevolveDone.Date);
				Assert.True(DateTimeUtils.IsNull(item.LastWeeklyRevolveDone));
			}
			finally
			{
				ForgetRevolves(item);
			}
		}

		private static ConfigurationItem Revolving(string strName, string strDest, string strSource)
		{
			ConfigurationItem item = Test.Profile(strName, Path.Combine(strDest, strName + ".zip"), true, strSource);
			item.IsRevolvingBackup = true;
			return item;
		}

		/// <summary>
		/// Reads the private m_key of MainForm.LocalUserRegistry by reflection and deletes both
		/// revolve date values. The false argument means no error when a value is missing. Deleting
		/// them keeps the dates from carrying over into later runs.
		/// </summary>
		private static void ForgetRevolves(ConfigurationItem item)
		{
			RegistryKey key = (RegistryKey)Test.Field(MainForm.LocalUserRegistry, "m_key");
			key.DeleteValue(item.GetLastWeeklyRevolveKey(), false);
			key.DeleteValue(item.GetLastMonthlyRevolveKey(), false);
		}

		[Fact]
		public void ForceBackupRunsANotDueProfileAndClearResetsItsDates()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.txt"), "forced");
			string strDest = Test.TempDir();
			ConfigurationItem item = Test.Profile("Forced", strDest, false, strSource);
			item.ForceBackup = false;
			item.ScheduledTime = DateTime.Now;
			item.LastBackedUpTime = DateTime.Now.AddHours(-1);
			TestMainForm form = TestMainForm.Fresh(item);
			// The profile is neither due nor forced, so this run does nothing. Reading Handle
			// makes the list's window exist before a row is selected.
			Assert.False(form.RunDue());
			Assert.NotEqual(IntPtr.Zero, form.List.Handle);
			Assert.True(form.List.SelectRowByTag(item));

			Test.Click(form, "m_btnForceBackup");

			Assert.True(File.Exists(Path.Combine(strDest, Path.GetFileName(strSource), "a.txt")));
			Assert.True((DateTime.Now - item.LastBackedUpTime).TotalMinutes < 1);

			Test.Click(form, "m_btnClearLastBackedUp");

			Assert.True(DateTimeUtils.IsNull(item.LastBackedUpTime));
			// Clearing sets the next run to today at the scheduled hour and minute, so a 09:30
			// schedule gives 09:30 today. Reload then shows that the cleared date was saved.
			Assert.Equal(DateTime.Today.AddHours(item.ScheduledTime.Hour).AddMinutes(item.ScheduledTime.Minute), item.NextScheduledTime);
			form.Reload();
			Assert.True(DateTimeUtils.IsNull(form.Document.ConfigurationData.GetConfiguration(0).LastBackedUpTime));
		}

		[Fact]
		public void FailedReportMailDoesNotStopLaterBackups()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.txt"), "mail");
			ConfigurationItem reported = Test.Profile("Reported", Path.Combine(Test.TempDir(), "reported.zip"), true, strSource);
			reported.EmailSuccessReports = true;
			reported.EmailAddress = "user@example.com";
			ConfigurationItem later = Test.Profile("Later", Path.Combine(Test.TempDir(), "later.zip"), true, strSource);
			TestMainForm form = TestMainForm.Fresh(reported);
			OptionsData options = form.Document.OptionsData;
			bool bUseMAPI = options.UseMAPI;
			string strServer = options.SMTPServer;
			try
			{
				options.UseMAPI = false;
				options.SMTPServer = "";
				// With no SMTP server the send fails, and SendMail returns false rather than
				// throwing. The profile's success report below meets this same failure.
				Assert.False(Mail.SendMail(options, reported.EmailAddress, "probe", "probe", new StringArrayList()));

				Assert.True(form.RunDue());
				Assert.True(File.Exists(reported.DestZip));
				// Both manager flags are clear again after the failed report, and a profile added
				// afterwards still gets backed up.
				Assert.False(form.Manager.Running);
				Assert.False(form.Manager.CheckingSchedules);

				form.Document.ConfigurationData.AddConfiguration(later);
				form.CheckIfBackupsDue();
				Assert.True(File.Exists(later.DestZip));
			}
			finally
			{
				options.UseMAPI = bUseMAPI;
				options.SMTPServer = strServer;
			}
		}

		[Fact]
		public void PointerEnteringTheWindowNeitherHidesItNorRunsADueBackup()
		{
			string strSource = Test.TempDir(), strDest = Test.TempDir();
			Test.Write(Path.Combine(strSource, "a.txt"), "due");
			TestMainForm form = TestMainForm.Fresh(Test.Profile("Due", strDest, false, strSource));
			object oldVisible = MainForm.LocalUserRegistry.GetValue("MainFormVisible", 1);
			MainForm.LocalUserRegistry.SetValue("MainFormVisible", 0);
			try
			{
				// Shown as after the start, whose work TestMainForm has done already
				form.Load -= (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, typeof(MainForm).GetMethod("MainForm_Load", BindingFlags.Instance | BindingFlags.NonPublic));
				form.Show();
				Message enter = Message.Create(form.Handle, 0x0401, IntPtr.Zero, IntPtr.Zero);	// Mono's mouse-enter
				// The message goes straight to WndProc. The form must stay visible and the
				// destination must stay empty. RunDue still finding the backup due shows that the
				// message started none.
				Test.Call(form, "WndProc", enter);

				Assert.True(form.Visible);
				Assert.Empty(Directory.GetFileSystemEntries(strDest));
				Assert.True(form.RunDue());
			}
			finally
			{
				form.Close();
				MainForm.LocalUserRegistry.SetValue("MainFormVisible", oldVisible);
			}
		}
	}
}
