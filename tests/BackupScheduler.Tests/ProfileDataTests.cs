using System;
using System.IO;
using Xunit;

namespace BackupScheduler.Tests
{
	public class ProfileDataTests
	{
		[Fact]
		public void ProfileWithFoldersAndFiltersIsSavedAndLoadedBack()
		{
			string strSource = Test.TempDir();
			ConfigurationItem item = Test.Profile("Saved", Test.TempDir(), false, strSource);
			item.DirInfoArrayList[0].ExcludeExtensionsMap = DirectoryInformation.GetExtensionsMap("tmp; log");
			item.SourceFileArray.Add(Path.Combine(strSource, "one.txt"));
			TestMainForm form = TestMainForm.Fresh(item);

			Assert.True(form.SaveDocument(form.Document, form.Document.FileName));
			Assert.EndsWith("Data.bsc", form.Document.FileName);
			form.Reload();

			ConfigurationItem loaded = form.Document.ConfigurationData.GetConfiguration(0);
			Assert.Equal("Saved", loaded.Name);
			Assert.Equal(strSource, loaded.DirInfoArrayList[0].Directory);
			Assert.True(loaded.DirInfoArrayList[0].Recursive);
			Assert.Equal("log;tmp", DirectoryInformation.GetExtensionsString(loaded.DirInfoArrayList[0].ExcludeExtensionsMap));
			Assert.Equal(Path.Combine(strSource, "one.txt"), loaded.SourceFileArray[0]);
			Assert.True(loaded.IsActiveDay(DayOfWeek.Monday));
		}
	}
}
