/*
 * Groups tests for removing a profile, mailing feedback, reading zip archives with ArchiveReader,
 * and the WebBrowser control's temporary files and click events. The archive tests build their
 * zips with ArchiveWriter or with the ZipOutputStream of SharpZipLib, then compare the text and
 * write times of what is extracted. Tests that raise message boxes catch them with a
 * DialogAnswerer and keep their text for checking.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Archive;
using ICSharpCode.SharpZipLib.Zip;
using Xunit;

namespace BackupScheduler.Tests
{
	public class ProfileRemovalTests
	{
		[Fact]
		public void RemovedProfileAndItsLogStayGoneAfterReload()
		{
			TestMainForm form = TestMainForm.Fresh(
				Test.Profile("Kept", Test.TempDir(), false, Test.TempDir()),
				Test.Profile("Removed", Test.TempDir(), false, Test.TempDir()));
			// Both profiles are saved first, so the reload after the removal can only lose the
			// removed one if the removal itself was saved.
			Assert.True(form.SaveDocument(form.Document, form.Document.FileName));
			ConfigurationItem removed = form.Document.ConfigurationData.GetConfiguration(1);
			// A log file is written at the removed profile's log path, so the test can check that
			// removal deletes it.
			string strLog = Test.Write(removed.LogFileName, "log");
			Assert.NotEqual(IntPtr.Zero, form.List.Handle);
			Assert.True(form.List.SelectRowByTag(removed));

			string strAsked = null;
			// The confirmation is answered with Yes, and its text is kept for the check below.
			using (new DialogAnswerer(delegate(Form box) { strAsked = Test.MessageText(box); box.DialogResult = DialogResult.Yes; return true; }))
			{
				Test.Click(form, "m_btnRemove");
			}
			Assert.Single(form.List.Items);
			Assert.Equal("Are you sure that you want to remove the 'Removed' profile ?", strAsked);
			// After a reload, only Kept remains and the log file is gone.
			form.Reload();

			Assert.Equal(1, form.Document.ConfigurationData.Count);
			Assert.Equal("Kept", form.Document.ConfigurationData.GetConfiguration(0).Name);
			Assert.False(File.Exists(strLog));
		}
	}

	public class FeedbackMailTests
	{
		[Fact]
		public void FeedbackMailAttachesAppDataZipWithoutProgramLog()
		{
			TestMainForm main = TestMainForm.Fresh(Test.Profile("Feedback", Test.TempDir(), false, Test.TempDir()));
			Assert.True(main.SaveDocument(main.Document, main.Document.FileName));
			// The program log is created only when it is absent, and bMadeLog makes sure that only
			// a file made here is deleted afterwards.
			string strProgramLog = Utils.GetNonVersionedAppDataPath() + "BackupScheduler.log";
			bool bMadeLog = !File.Exists(strProgramLog);
			if (bMadeLog)
			{
				Test.Write(strProgramLog, "program log");
			}

			// The outbox is disposed in the finally block, after its mails and the attached zip
			// have been read.
			Outbox outbox = new Outbox();
			OptionsData options = new OptionsData();
			options.SenderEMail = "user@example.com";
			options.UseMAPI = true;
			OptionsForm dlg = new OptionsForm();
			dlg.OptionsData = options;
			string strMail = null, strZip = null, strSent = null;
			string[] entries = null;
			try
			{
				// The form is shown before it switches panels, and the feedback panel is opened
				// through its private ShowPanel method.
				dlg.Show();
				Test.Call(dlg, "ShowPanel", OptionsForm.PanelType.eFeedback);
				((TextBox)Test.Field(dlg, "m_editFeedbackMessage")).Text = "It works well.";
				using (new DialogAnswerer(delegate(Form box)
				{
					strSent = Test.MessageText(box);
					box.Close();
					return true;
				}))
				{
					Test.Click(dlg, "m_btnFeedbackSend");
				}
				// The mail keeps its copy of the zip that OptionsForm has deleted
				strMail = string.Join("", outbox.Mails());
				// Exactly one line carries the attachment prefix; the path after the 12-character
				// "Attachment: " prefix is the copy of the zip in the outbox.
				strZip = strMail.Split('\n').Where(line => line.StartsWith("Attachment: ")).Select(line => line.Substring(12)).Single();
				entries = ZipEntryNames(strZip);
			}
			finally
			{
				dlg.Close();
				if (bMadeLog)
				{
					File.Delete(strProgramLog);
				}
				outbox.Dispose();
			}

			Assert.Equal("Feedback message has been sent.", strSent);
			Assert.Contains("To: support@brightpath.example", strMail);
			Assert.Contains("Subject: Backup Scheduler Feedback Message", strMail);
			Assert.Contains("User Message\n============\nIt works well.", strMail);
			// The zip must hold Data.bsc from the app-data folder but not the program log.
			Assert.Contains(entries, name => name.EndsWith("Data.bsc"));
			Assert.DoesNotContain(entries, name => name.EndsWith("BackupScheduler.log"));
			// The mailed zip is the outbox copy, and no file with its name is left in the system
			// temp folder.
			Assert.StartsWith(outbox.Dir, strZip);
			Assert.False(File.Exists(Path.Combine(Path.GetTempPath(), Path.GetFileName(strZip))));
		}

		/// <summary>
		/// Lists the names of all entries in the zip.
		/// </summary>
		private static string[] ZipEntryNames(string strZip)
		{
			using (ZipFile zip = new ZipFile(strZip))
			{
				return zip.Cast<ZipEntry>().Select(entry => entry.Name).ToArray();
			}
		}
	}

	public class ArchiveReaderTests
	{
		/// <summary>
		/// A fixed write time set on every source file, so the extracted files' times can be
		/// compared exactly.
		/// </summary>
		private static readonly DateTime s_written = new DateTime(2001, 2, 3, 4, 5, 6);

		/// <summary>
		/// Arguments alternate between an entry name and its text. For example, ("a.txt", "alpha",
		/// "sub/b.txt", "beta") writes files src0 and src2 and adds them under those two names.
		/// </summary>
		private static string MakeZip(params string[] namesAndTexts)
		{
			string strDir = Test.TempDir();
			string strZip = Path.Combine(strDir, "test.zip");
			ArchiveWriter writer = new ArchiveWriter();
			writer.Open(strZip, ArchiveWriter.clMaxCompression);
			for (int i = 0; i < namesAndTexts.Length; i += 2)
			{
				string strFile = Test.Write(Path.Combine(strDir, "src" + i), namesAndTexts[i + 1]);
				File.SetLastWriteTime(strFile, s_written);
				Assert.True(writer.Add(strFile, namesAndTexts[i]));
			}
			writer.Close();
			return strZip;
		}

		[Fact]
		public void ExtractsOneEntryToFileWithItsTimeAndToMemory()
		{
			ArchiveReader reader = new ArchiveReader();
			reader.Open(MakeZip("a.txt", "alpha", "sub/b.txt", "beta"));
			string strTarget = Path.Combine(Test.TempDir(), "out", "b.txt");
			MemoryStream memory = new MemoryStream();
			try
			{
				// The out folder does not exist yet; extracting must create it and give the file
				// the entry's write time.
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract("sub/b.txt", strTarget));
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract("a.txt", memory));
			}
			finally
			{
				reader.Close();
			}

			Assert.Equal("beta", File.ReadAllText(strTarget));
			Assert.Equal(s_written, File.GetLastWriteTime(strTarget));
			Assert.Equal("alpha", System.Text.Encoding.UTF8.GetString(memory.ToArray()));
		}

		[Fact]
		public void ExtractToExistingFileNeedsOverwriteAllAndMissingEntryIsReported()
		{
			ArchiveReader reader = new ArchiveReader();
			reader.Open(MakeZip("a.txt", "alpha"));
			string strTarget = Test.Write(Path.Combine(Test.TempDir(), "a.txt"), "mine");
			try
			{
				// An existing target is reported as m_cnExtractFileExists and left unchanged until
				// OverwriteAll is set.
				Assert.Equal(ArchiveReader.m_cnExtractFileExists, reader.Extract("a.txt", strTarget));
				Assert.Equal("mine", File.ReadAllText(strTarget));

				reader.OverwriteAll = true;
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract("a.txt", strTarget));
				Assert.Equal("alpha", File.ReadAllText(strTarget));

				string strError = null;
				using (new DialogAnswerer(delegate(Form box) { strError = Test.MessageText(box); box.Close(); return true; }))
				{
					// A missing entry returns m_cnExtractFileNotFound, shows a message and creates
					// no file.
					Assert.Equal(ArchiveReader.m_cnExtractFileNotFound, reader.Extract("none.txt", strTarget + "2"));
				}
				Assert.Equal("none.txt not found in archive", strError);
			}
			finally
			{
				reader.Close();
			}
			Assert.False(File.Exists(strTarget + "2"));
		}

		[Fact]
		public void ExtractAllStaysBelowFolderAndKeepsExistingFilesUnlessOverwriteAll()
		{
			string strParent = Test.TempDir();
			string strBase = Path.Combine(strParent, "a", "base");
			ArchiveReader reader = new ArchiveReader();
			// strBase lies two levels below strParent, so the ../../ and ..\..\ entries would land
			// in strParent if they were followed.
			reader.Open(MakeZip("one.txt", "one", "sub/two.txt", "two", "../../evil.txt", "evil", "..\\..\\evil2.txt", "evil"));
			string strOne = Test.Write(Path.Combine(strBase, "one.txt"), "mine");
			try
			{
				// Without OverwriteAll, extracting everything keeps the existing one.txt and
				// writes the rest.
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract(strBase));
				Assert.Equal("mine", File.ReadAllText(strOne));
				Assert.Equal("two", File.ReadAllText(Path.Combine(strBase, "sub", "two.txt")));
				Assert.Equal(s_written, File.GetLastWriteTime(Path.Combine(strBase, "sub", "two.txt")));

				reader.OverwriteAll = true;
				Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract(strBase));
				Assert.Equal("one", File.ReadAllText(strOne));
			}
			finally
			{
				reader.Close();
			}
			// Nothing appears beside a or base, which shows that neither parent-path entry was
			// written outside strBase.
			Assert.Equal(new[] { Path.Combine(strParent, "a") }, Directory.GetFileSystemEntries(strParent));
			Assert.Equal(new[] { strBase }, Directory.GetFileSystemEntries(Path.Combine(strParent, "a")));
		}

		/// <summary>Written where the zip cannot go back, so each entry's size follows its data.</summary>
		private class OneWayStream : MemoryStream
		{
			public override bool CanSeek { get { return false; } }
		}

		[Fact]
		public void EntriesWhoseSizeFollowsTheirDataAreExtracted()
		{
			OneWayStream stream = new OneWayStream();
			// Written to a stream that cannot seek, each entry's sizes follow its data, and
			// ArchiveReader must still read them.
			using (ZipOutputStream zip = new ZipOutputStream(stream))
			{
				zip.PutNextEntry(new ZipEntry("a.txt"));
				byte[] text = System.Text.Encoding.UTF8.GetBytes("streamed");
				zip.Write(text, 0, text.Length);
			}
			string strDir = Test.TempDir();
			string strZip = Path.Combine(strDir, "streamed.zip");
			File.WriteAllBytes(strZip, stream.ToArray());
			ArchiveReader reader = new ArchiveReader();
			reader.Open(strZip);
			MemoryStream memory = new MemoryStream();
			try
			{
				using (new DialogAnswerer())
				{
					// Extraction to a file, to memory and of the whole archive is each checked on
					// this streamed entry.
					Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract("a.txt", Path.Combine(strDir, "one.txt")));
					Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract("a.txt", memory));
					Assert.Equal(ArchiveReader.m_cnExtractSuccess, reader.Extract(Path.Combine(strDir, "all")));
				}
			}
			finally
			{
				reader.Close();
			}

			Assert.Equal("streamed", File.ReadAllText(Path.Combine(strDir, "one.txt")));
			Assert.Equal("streamed", System.Text.Encoding.UTF8.GetString(memory.ToArray()));
			Assert.Equal("streamed", File.ReadAllText(Path.Combine(strDir, "all", "a.txt")));
		}
	}

	public class WebBrowserTests
	{
		[Fact]
		public void OpenHTMLShowsTheMarkupAndReplacesItsTempFile()
		{
			BackupScheduler.WebBrowser browser = new BackupScheduler.WebBrowser();
			browser.OpenHTML("<html><body>first</body></html>");
			// The private path of the temporary .htm file that OpenHTML writes the markup to.
			string strFirst = (string)Test.Field(browser, "m_strHTMLPath");
			Assert.EndsWith(".htm", strFirst);
			Assert.Equal("<html><body>first</body></html>", File.ReadAllText(strFirst));
			Assert.Equal("<html><body>first</body></html>", Test.Field(browser, "m_strHTML"));
			Assert.NotNull(((mshtml.IHTMLDocument2)Test.Field(browser, "m_docBrowser")).body);

			// A second OpenHTML deletes the first temporary file, and Dispose deletes the second.
			browser.OpenHTML("<html><body>second</body></html>");
			string strSecond = (string)Test.Field(browser, "m_strHTMLPath");
			Assert.False(File.Exists(strFirst));
			Assert.Equal("<html><body>second</body></html>", Test.Field(browser, "m_strHTML"));

			browser.Dispose();
			Assert.False(File.Exists(strSecond));
		}

		[Fact]
		public void ClickOnAnElementRaisesCustomClickEventWithItsIdAndTag()
		{
			BackupScheduler.WebBrowser browser = new BackupScheduler.WebBrowser();
			WebBrowserEventArgs clicked = null;
			browser.CustomClickEvent += delegate(object sender, WebBrowserEventArgs e) { clicked = e; };
			browser.Navigate(Test.Write(Path.Combine(Test.TempDir(), "page.htm"), "<html><body><a id=\"save\">Save</a></body></html>"));
			mshtml.HTMLDocument document = (mshtml.HTMLDocument)Test.Field(browser, "m_docBrowser");

			// A mouseover does not raise CustomClickEvent; only the click does, carrying the
			// element's id and tag.
			document.DeliverEvent("mouseover", "save", "A");
			Assert.Null(clicked);
			document.DeliverEvent("click", "save", "A");

			Assert.Equal("save", clicked.ElementID);
			Assert.Equal("A", clicked.ElementTag);
			// After the click has been handled, the window's event property reads null.
			Assert.Null(((mshtml.HTMLWindow2)document.parentWindow).@event);
		}
	}
}
