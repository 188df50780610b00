/*
 * Checks outgoing mail by two routes: a test mail sent over SMTP to a local server process, and
 * mails sent through MAPI that an Outbox collects as text. The backup tests run a profile with
 * TestMainForm.RunDue, then check the error count, the mails collected and the files written to
 * the destination.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BackupScheduler.Tests
{
	public class MailTests
	{
		[Fact]
		public void TestMailFromOptionsArrivesAtTheSmtpServer()
		{
			string strMaildir = Path.Combine(Test.TempDir(), "maildir");
			ProcessStartInfo info = new ProcessStartInfo("/usr/bin/python3", "-m aiosmtpd -n -l 127.0.0.1:25 -c aiosmtpd.handlers.Mailbox " + strMaildir);
			info.UseShellExecute = false;
			Process server = Process.Start(info);
			try
			{
				Stopwatch watch = Stopwatch.StartNew();
				bool bListening = false;
				// Tries to connect until it succeeds, the server exits or 30 s pass; a refused
				// connection throws SocketException, and the loop waits 200 ms before trying
				// again.
				while (!bListening && !server.HasExited && watch.Elapsed.TotalSeconds < 30)
				{
					try
					{
						using (new TcpClient("127.0.0.1", 25))
						{
							bListening = true;
						}
					}
					catch (SocketException)
					{
						Thread.Sleep(200);
					}
				}
				Assert.True(bListening);
				Assert.False(server.HasExited);

				TestMainForm.Fresh();
				string strMessage = "";
				using (OptionsForm dlg = new OptionsForm())
				using (new DialogAnswerer(delegate(Form box) { strMessage += Test.MessageText(box); box.Close(); return true; }))
				{
					dlg.OptionsData = new OptionsData();
					// Turning off MAPI sends the test mail over SMTP to localhost, which the
					// server above receives.
					dlg.OptionsData.UseMAPI = false;
					dlg.OptionsData.SMTPServer = "localhost";
					dlg.OptionsData.SenderEMail = "tester@example.com";
					dlg.UpdateData(false);
					// Calls the send-test-mail click handler directly; its confirmation box is
					// caught by the answerer.
					Test.Call(dlg, "m_btnSendTestMail_Click", dlg, EventArgs.Empty);
				}
				Assert.Contains("check your email client", strMessage);

				// A maildir stores each newly delivered message as one file in its new folder, so
				// exactly one file there means one mail arrived.
				string[] mails = Directory.GetFiles(Path.Combine(strMaildir, "new"));
				Assert.Single(mails);
				string strMail = File.ReadAllText(mails[0]);
				Assert.Contains("Subject: Backup Scheduler Test Message", strMail);
				Assert.Contains("To: tester@example.com", strMail);
				Assert.Contains("Test message received from the Backup Scheduler application.", strMail);
			}
			finally
			{
				if (!server.HasExited)
				{
					server.Kill();
					server.WaitForExit(10000);
				}
			}
		}

		[Fact]
		public void MapiMailCarriesRecipientsSubjectBodyAndAttachment()
		{
			TestMainForm.Fresh();
			string strAttachment = Test.Write(Path.Combine(Test.TempDir(), "report.txt"), "attached");
			StringArrayList attachments = new StringArrayList();
			attachments.Add(strAttachment);
			using (Outbox outbox = new Outbox())
			{
				// A default OptionsData uses MAPI, so these mails go to the outbox.
				Assert.True(new OptionsData().UseMAPI);
				Assert.True(Mail.SendMail(new OptionsData(), "one@example.com; two@example.com", "The subject", "The body\nsecond line", attachments));

				string strMail = Assert.Single(outbox.Mails());
				// The fourth line of the collected text is the attachment line, and Substring(12)
				// drops the 12 characters of the "Attachment: " prefix to leave the path.
				string strCopy = strMail.Split('\n')[3].Substring(12);
				Assert.Equal("To: one@example.com\nTo: two@example.com\nSubject: The subject\nAttachment: " + strCopy + "\n\nThe body\nsecond line", strMail);
				// The attached path points to a copy inside the outbox folder, not to the original
				// file.
				Assert.StartsWith(outbox.Dir, strCopy);
				Assert.Equal("attached", File.ReadAllText(strCopy));

				// With the source attachment deleted, SendMail returns false and the outbox still
				// holds only the first mail.
				File.Delete(strAttachment);
				Assert.False(Mail.SendMail(new OptionsData(), "one@example.com", "Gone", "", attachments));
				Assert.Single(outbox.Mails());
			}
		}

		[Fact]
		public void ErrorReportIsMailedAfterBackupWithFailuresAndNoSuccessReport()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "good.txt"), "good");
			Test.Write(Path.Combine(strSource, "blocked.txt"), "blocked");
			string strDest = Test.TempDir();
			// Mono's File.Copy copies into a folder at the target path, so the folder inside it is the one that blocks
			Directory.CreateDirectory(Path.Combine(strDest, Path.GetFileName(strSource), "blocked.txt", "blocked.txt"));
			// One source folder with two files, one of which cannot be copied, gives one copied
			// file and one error.
			ConfigurationItem item = Test.Profile("Failing", strDest, false, strSource);
			item.EmailAddress = "admin@example.com";
			item.EmailErrorReports = true;
			item.EmailSuccessReports = true;
			TestMainForm form = TestMainForm.Fresh(item);

			using (Outbox outbox = new Outbox())
			{
				Assert.True(form.RunDue());
				Assert.Equal(1, item.NumErrors);
				// Only one mail arrives although success reports are also on, because with errors
				// the error report is sent and no success report.
				string strMail = Assert.Single(outbox.Mails());
				Assert.Contains("To: admin@example.com", strMail);
				Assert.Contains("Subject: Backup Scheduler Error Report for profile 'Failing'", strMail);
				Assert.Contains("Num.Files Copied = 1", strMail);
				Assert.Contains("Num.Errors = 1", strMail);

				// With error reports off, a forced rerun meets the same blocked file. NumErrors
				// stays 1 instead of rising to 2, and no mail of either kind is added.
				item.EmailErrorReports = false;
				item.ForceBackup = true;
				Assert.True(form.RunDue());
				Assert.Equal(1, item.NumErrors);
				Assert.Single(outbox.Mails());
			}
		}

		[Fact]
		public void BackupToFolderKeepsNestedFoldersBelowTheRootName()
		{
			string strSource = Test.TempDir();
			Test.Write(Path.Combine(strSource, "top.txt"), "top");
			Test.Write(Path.Combine(strSource, "sub", "deeper", "x.txt"), "deep");
			Directory.CreateDirectory(Path.Combine(strSource, "sub", "empty"));
			// The destination does not exist yet and is two levels deep, so the backup has to
			// create it.
			string strDest = Path.Combine(Test.TempDir(), "new", "dest");
			TestMainForm form = TestMainForm.Fresh(Test.Profile("Nested", strDest, false, strSource));

			Assert.True(form.RunDue());

			// Copied files go under a folder named after the source folder, keeping the subfolders
			// below it.
			string strRoot = Path.Combine(strDest, Path.GetFileName(strSource));
			Assert.Equal("top", File.ReadAllText(Path.Combine(strRoot, "top.txt")));
			Assert.Equal("deep", File.ReadAllText(Path.Combine(strRoot, "sub", "deeper", "x.txt")));
			Assert.True(Directory.Exists(Path.Combine(strRoot, "sub", "empty")));
			// Only that root folder sits directly in the destination, and the two files are all
			// there is anywhere below it, while the empty subfolder is still created.
			Assert.Equal(new string[] { strRoot }, Directory.GetDirectories(strDest));
			Assert.Equal(2, Directory.GetFiles(strDest, "*", SearchOption.AllDirectories).Length);
		}
	}
}
