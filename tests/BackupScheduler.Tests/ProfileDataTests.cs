/*
 * These xUnit tests check how backup profiles are saved and reloaded through the main form's
 * document, how the profile's list types grow and drop duplicates, which files a profile picks for
 * backup, how the next due time is worked out, and how profiles round-trip through an INI file.
 * Scheduled builds items fixed at 09:30 with chosen days, and Calculate puts them in a fresh
 * ConfigurationData and computes due times; the asserts then read NextScheduledTime from the same
 * item objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace BackupScheduler.Tests
{
	public class ProfileDataTests
	{
		/// <summary>
		/// Only the time of day is used: every expected due time adds this 09:30 to a date taken
		/// from the current clock.
		/// </summary>
		private static readonly DateTime s_dtAt = new DateTime(2000, 1, 1, 9, 30, 0);

		[Fact]
		public void ProfileWithFoldersAndFiltersIsSavedAndLoadedBack()
		{
			string strSource = Test.TempDir();
			ConfigurationItem item = Test.Profile("Saved", Test.TempDir(), false, strSource);
			// The filter is given unsorted and with a space, and the assert after reloading
			// expects the sorted, trimmed form "log;tmp".
			item.DirInfoArrayList[0].ExcludeExtensionsMap = DirectoryInformation.GetExtensionsMap("tmp; log");
			item.SourceFileArray.Add(Path.Combine(strSource, "one.txt"));
			// Fresh deletes saved .bsc files first, so the profile added here is the only one and
			// sits at index 0.
			TestMainForm form = TestMainForm.Fresh(item);

			Assert.True(form.SaveDocument(form.Document, form.Document.FileName));
			Assert.EndsWith("Data.bsc", form.Document.FileName);
			// LoadDocument reads the saved file again, so the checks below test what was written
			// to disk.
			form.Reload();

			ConfigurationItem loaded = form.Document.ConfigurationData.GetConfiguration(0);
			Assert.Equal("Saved", loaded.Name);
			Assert.Equal(strSource, loaded.DirInfoArrayList[0].Directory);
			Assert.True(loaded.DirInfoArrayList[0].Recursive);
			Assert.Equal("log;tmp", DirectoryInformation.GetExtensionsString(loaded.DirInfoArrayList[0].ExcludeExtensionsMap));
			Assert.Equal(Path.Combine(strSource, "one.txt"), loaded.SourceFileArray[0]);
			// Monday is active only because Test.Profile marks all seven days.
			Assert.True(loaded.IsActiveDay(DayOfWeek.Monday));
		}

		[Fact]
		public void ListsTrimmedToNoCapacityGrowAgainAndRemoveDuplicatesKeepsOneNull()
		{
			FloatArrayList floats = new FloatArrayList();
			// Each list is brought down to no capacity, so each Add below has to grow the storage
			// from zero.
			floats.TrimToSize();
			floats.Add(1.5f);
			IntArrayList ints = new IntArrayList();
			ints.Capacity = 0;
			ints.Add(7);
			StringArrayList strings = new StringArrayList();
			strings.TrimToSize();
			foreach (string str in new[] { "a", null, "a", null, "b" })
			{
				strings.Add(str);
			}
			// The expected result keeps the first of each value in order, and two nulls count as
			// one duplicate: "a", null, "b".
			strings.RemoveDuplicates();

			Assert.Equal(1.5f, floats[0]);
			Assert.Equal(7, ints[0]);
			Assert.Equal(new[] { "a", null, "b" }, strings.Cast<string>().ToArray());
		}

		[Fact]
		public void FilesToBackUpFollowRecursionExtensionsAndSingleFiles()
		{
			string strRoot = Test.TempDir();
			string strSrc = Path.Combine(strRoot, "src"), strFlat = Path.Combine(strRoot, "flat"), strAll = Path.Combine(strRoot, "all");
			// Expected picks: b.LOG is dropped by the "log" filter despite its case, and d.tmp by
			// "tmp"; only e.txt is kept from the non-recursive "txt" folder; "*" keeps both h.bin
			// and the extensionless noext.
			foreach (string strFile in new[] { "src/a.txt", "src/b.LOG", "src/sub/c.txt", "src/sub/d.tmp", "flat/e.txt", "flat/f.dat",
				"flat/deep/g.txt", "all/h.bin", "all/x/noext", "lone/z.dat" })
			{
				Test.Write(Path.Combine(strRoot, strFile), strFile);
			}
			ConfigurationItem item = Test.Profile("Select", Test.TempDir(), false, strSrc, strFlat, strAll);
			item.DirInfoArrayList[0].ExcludeExtensionsMap = DirectoryInformation.GetExtensionsMap("log;tmp");
			item.DirInfoArrayList[1].Recursive = false;
			item.DirInfoArrayList[1].IncludeExtensionsMap = DirectoryInformation.GetExtensionsMap("txt");
			item.DirInfoArrayList[2].IncludeExtensionsMap = DirectoryInformation.GetExtensionsMap("*");
			// c.txt is also reached through its recursive folder, yet the expected list holds it
			// once, with the folder as its root.
			item.SourceFileArray.Add(Path.Combine(strSrc, "sub", "c.txt"));
			// A single file outside all folders is expected with an empty root.
			item.SourceFileArray.Add(Path.Combine(strRoot, "lone", "z.dat"));

			StringArrayList files = new StringArrayList(), roots = new StringArrayList();
			Assert.True(item.PrepareListOfFilesToBackup(ref files, ref roots));

			List<string> selected = new List<string>();
			for (int i = 0; i < files.Count; i++)
			{
				// Cuts the temp root and the separator after it to leave a relative path, and tags
				// it with the root reported at the same index.
				selected.Add(files[i].Substring(strRoot.Length + 1) + " <" + roots[i] + ">");
			}
			// Sorted because the asserts ignore the order in which files are listed.
			selected.Sort(StringComparer.Ordinal);
			Assert.Equal(new[]
			{
				"all/h.bin <" + strAll + ">", "all/x/noext <" + strAll + ">", "flat/e.txt <" + strFlat + ">",
				"lone/z.dat <>", "src/a.txt <" + strSrc + ">", "src/sub/c.txt <" + strSrc + ">"
			}, selected);
		}

		[Fact]
		public void NextDueTimeFollowsTheFrequencyAndSkipsInactiveDaysAndMissedSlots()
		{
			// Read once so that the last-backup times and the expected values share the same
			// ticks; the asserts compare exactly.
			DateTime dtNow = DateTime.Now;
			ConfigurationItem hours = Scheduled(3, ConfigurationItem.FrequencyUnits.eHours, dtNow.AddHours(-1));
			ConfigurationItem days = Scheduled(2, ConfigurationItem.FrequencyUnits.eDays, dtNow.AddDays(-1));
			ConfigurationItem weeks = Scheduled(1, ConfigurationItem.FrequencyUnits.eWeeks, dtNow.AddDays(-1));
			ConfigurationItem inactive = Scheduled(3, ConfigurationItem.FrequencyUnits.eHours, dtNow, dtNow.AddDays(2).DayOfWeek);
			// Every 4 hours from 10 hours ago gives slots at -6 h, -2 h and +2 h, so the two slots
			// already missed are skipped and the next due time is 2 hours from now.
			ConfigurationItem missed = Scheduled(4, ConfigurationItem.FrequencyUnits.eHours, dtNow.AddHours(-10));

			Calculate(hours, days, weeks, inactive, missed);

			Assert.Equal(dtNow.AddHours(2), hours.NextScheduledTime);
			Assert.Equal(dtNow.Date.AddDays(1) + s_dtAt.TimeOfDay, days.NextScheduledTime);
			// A weekly item last run yesterday is due 7 days after that run, which is 6 days from
			// today.
			Assert.Equal(dtNow.Date.AddDays(6) + s_dtAt.TimeOfDay, weeks.NextScheduledTime);
			// Active only on the day two days ahead, so the next due time moves to that day at
			// 09:30.
			Assert.Equal(dtNow.Date.AddDays(2) + s_dtAt.TimeOfDay, inactive.NextScheduledTime);
			Assert.Equal(dtNow.AddHours(2), missed.NextScheduledTime);
		}

		[Fact]
		public void NextDueTimeIsTodayWhenNeverBackedUpAndNeverWhenDisabledOrWithoutActiveDays()
		{
			// Waits while the clock is in the last five seconds of the day, so the expected date
			// cannot change before the item is calculated.
			while (DateTime.Now.TimeOfDay > new TimeSpan(23, 59, 55))
			{
				Thread.Sleep(1000);
			}
			DateTime dtNow = DateTime.Now;
			ConfigurationItem never = Scheduled(1, ConfigurationItem.FrequencyUnits.eDays, DateTime.MinValue);
			never.ScheduledTime = dtNow.AddMinutes(-30);
			ConfigurationItem disabled = Scheduled(1, ConfigurationItem.FrequencyUnits.eDays, dtNow.AddDays(-3));
			disabled.Enabled = false;
			ConfigurationItem noDays = Scheduled(1, ConfigurationItem.FrequencyUnits.eDays, dtNow.AddDays(-3));
			noDays.ActiveDaysMap.Clear();

			Calculate(never, disabled, noDays);

			// With no earlier backup, the item is due today at its hour and minute, with seconds
			// dropped, even though that time is already past.
			Assert.Equal(dtNow.Date + new TimeSpan(never.ScheduledTime.Hour, never.ScheduledTime.Minute, 0), never.NextScheduledTime);
			Assert.Equal(DateTime.MinValue, disabled.NextScheduledTime);
			Assert.Equal(DateTime.MinValue, noDays.NextScheduledTime);
		}

		[Fact]
		public void ProfilesWrittenToAnIniFileAreReadBack()
		{
			TestMainForm.Fresh();
			string strIni = Path.Combine(Test.TempDir(), "Profiles.ini");
			string strDir = "Ini Dir " + Guid.NewGuid().ToString("N"), strZip = "Ini Zip " + Guid.NewGuid().ToString("N");
			// A non-zero return means the write worked; the General section gives the profile
			// count and the names, and each name gets a GUID so it is new every run.
			Assert.NotEqual(0, Win32.WritePrivateProfileString("General", "BackupSets", "2", strIni));
			Win32.WritePrivateProfileString("General", "BackupSet1", strDir, strIni);
			Win32.WritePrivateProfileString("General", "BackupSet2", strZip, strIni);

			ConfigurationItem toDir = Test.Profile(strDir, Test.TempDir(), false);
			toDir.ActiveDaysMap = new Hashtable { { DayOfWeek.Monday, 1 }, { DayOfWeek.Saturday, 1 } };
			toDir.ScheduledTime = new DateTime(2000, 1, 1, 7, 45, 0);
			toDir.Frequency = 3;
			// The exclude map is set on the private field through reflection.
			typeof(ConfigurationItem).GetField("m_ExcludeExtMap", BindingFlags.Instance | BindingFlags.NonPublic)
				.SetValue(toDir, DirectoryInformation.GetExtensionsMap("tmp;bak"));
			ConfigurationItem toZip = Test.Profile(strZip, Path.Combine(Test.TempDir(), "out.zip"), true);
			Assert.True(toDir.WriteDataToINIFile(strIni));
			Assert.True(toZip.WriteDataToINIFile(strIni));

			ConfigurationData data = new ConfigurationData();
			Assert.True(data.InitializeDataFromINIFile(strIni));

			Assert.Equal(2, data.Count);
			ConfigurationItem loaded = data.GetConfiguration(0);
			Assert.Equal(strDir, loaded.Name);
			Assert.Equal(2, loaded.ActiveDayCount());
			Assert.True(loaded.IsActiveDay(DayOfWeek.Monday) && loaded.IsActiveDay(DayOfWeek.Saturday));
			Assert.Equal("07:45", loaded.ScheduledTime.ToString("HH:mm"));
			Assert.Equal(ConfigurationItem.DestinationType.eDirectory, loaded.DestinationTypeProperty);
			Assert.Equal(toDir.DestDir, loaded.DestDir);
			StringArrayList exts = new StringArrayList();
			loaded.GetExcludeExtensions(ref exts);
			// Sorted before comparing because the order of the read-back extensions is not
			// asserted.
			Assert.Equal(new[] { "bak", "tmp" }, exts.Cast<string>().OrderBy(s => s));
			Assert.Equal(3, loaded.Frequency);
			ConfigurationItem zip = data.GetConfiguration(1);
			Assert.Equal(ConfigurationItem.DestinationType.eZipFile, zip.DestinationTypeProperty);
			Assert.Equal(toZip.DestZip, zip.DestZip);
			// The zip profile kept the seven days that Test.Profile set.
			Assert.Equal(7, zip.ActiveDayCount());
		}

		/// <summary>
		/// Starts with all days active; if days are passed in, only those days stay active.
		/// </summary>
		private static ConfigurationItem Scheduled(int nFrequency, ConfigurationItem.FrequencyUnits units, DateTime dtLast, params DayOfWeek[] days)
		{
			ConfigurationItem item = new ConfigurationItem();
			item.Frequency = nFrequency;
			item.FrequencyUnitsProperty = units;
			item.ScheduledTime = s_dtAt;
			item.LastBackedUpTime = dtLast;
			Test.AllDays(item);
			if (days.Length > 0)
			{
				item.ActiveDaysMap.Clear();
				foreach (DayOfWeek day in days)
				{
					item.ActiveDaysMap[day] = 1;
				}
			}
			return item;
		}

		/// <summary>
		/// The items are added to a fresh ConfigurationData, and the due times are written back
		/// onto the same objects the caller holds.
		/// </summary>
		private static void Calculate(params ConfigurationItem[] items)
		{
			ConfigurationData data = new ConfigurationData();
			foreach (ConfigurationItem item in items)
			{
				data.AddConfiguration(item);
			}
			data.CalculateNextScheduledTimes();
		}
	}
}
