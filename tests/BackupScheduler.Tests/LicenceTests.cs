/*
 * Checks the evaluation licence, licence-key submission, the single-instance lock and the
 * start-with-session option against state that lives outside the process: the per-user registry
 * values FirstStartDate and LicenseKey, a lock file under HOME, and the start-up setting read
 * through RegistryAccess. Tests that change such a value keep the old one and put it back in a
 * finally block, so later tests are not affected. The instance test starts the program twice as
 * separate mono processes that share one temporary HOME.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace BackupScheduler.Tests
{
	public class LicenceTests
	{
		private const string kFIRSTSTART = "FirstStartDate";

		/// <summary>Stores a first-start date nDays from today; returns the stored value it replaced.</summary>
		private static string SetFirstStart(int nDays)
		{
			string strOld = (string)MainForm.LocalUserRegistry.GetValue(kFIRSTSTART, "");
			// The date is written in invariant yyyy-MM-dd form so it reads back the same under any
			// culture; nDays of -10 stores the date ten days ago.
			MainForm.LocalUserRegistry.SetValue(kFIRSTSTART, DateTime.Today.AddDays(nDays).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
			return strOld;
		}

		[Fact]
		public void EvaluationDaysAreCountedFromTheStoredFirstStart()
		{
			TestMainForm.Fresh();
			string strOld = SetFirstStart(-10);
			try
			{
				TestMainForm form = new TestMainForm();
				Test.Call(form, "ShowHideEvaluationLabel");
				Assert.Equal(License.LicenseType.eEvaluation, MainForm.License.Type);
				// A first start 10 days ago leaves 20 days, which gives a 30-day evaluation; this
				// agrees with the next test, where 31 days ago counts as expired.
				Assert.Equal(20, MainForm.License.EvaluationDaysRemaining);
				Assert.True(MainForm.License.Valid);
				Assert.Contains("20 days remaining", ((Label)form.Get("m_labelEvaluation")).Text);

				SetFirstStart(5);
				// A new License is built so that the changed date is read. A first start 5 days in
				// the future counts as 0 days left and invalid, not as more than 30.
				License future = new License();
				Assert.Equal(0, future.EvaluationDaysRemaining);
				Assert.False(future.Valid);
			}
			finally
			{
				MainForm.LocalUserRegistry.SetValue(kFIRSTSTART, strOld);
			}
		}

		[Fact]
		public void ExpiredEvaluationClosesTheProgramAtStart()
		{
			TestMainForm.Fresh();
			string strOld = SetFirstStart(-31);
			MainForm form = null;
			try
			{
				// The licence is already invalid once the form is constructed, but the expiry
				// dialog appears only after Show and DoEvents.
				form = new MainForm();
				Assert.False(MainForm.License.Valid);
				using (DialogAnswerer answerer = new DialogAnswerer(delegate(Form dlg) { Test.Click(dlg, "m_btnExit"); return true; }))
				{
					form.Show();
					Application.DoEvents();
					// The only dialog seen is the expiry notice. Clicking its exit button must
					// dispose the main form before any Data.bsc is written.
					Assert.Single(answerer.Seen);
					Assert.Contains("expired", answerer.Seen[0]);
				}
				Assert.True(form.IsDisposed);
				Assert.False(File.Exists(Utils.GetNonVersionedAppDataPath() + "Data.bsc"));
			}
			finally
			{
				MainForm.LocalUserRegistry.SetValue(kFIRSTSTART, strOld);
				if (form != null && !form.IsDisposed)
				{
					form.Close();
				}
			}
		}

		[Fact]
		public void SubmittedKeyIsRefused()
		{
			TestMainForm.Fresh();
			int nLicenceForms = 0;
			string strMessage = "";
			License license;
			bool bBought;
			using (new DialogAnswerer(delegate(Form dlg)
			{
				// The test nLicenceForms++ == 0 is true only for the first licence form, which
				// gets a key and Submit; the licence form that opens again afterwards is exited.
				if (dlg is LicenseForm && nLicenceForms++ == 0)
				{
					((TextBox)Test.Field(dlg, "m_editKey")).Text = "ABCD-1234-EFGH-5678";
					Test.Click(dlg, "m_btnSubmit");
				}
				else if (dlg is LicenseForm)
				{
					Test.Click(dlg, "m_btnExit");
				}
				else
				{
					strMessage += Test.MessageText(dlg);
					dlg.Close();
				}
				return true;
			}))
			{
				// After the refused key, PurchaseBackupScheduler returns false, leaves LicenseKey
				// unset and hands back an evaluation licence.
				bBought = License.PurchaseBackupScheduler(out license);
			}
			Assert.False(bBought);
			Assert.Equal(2, nLicenceForms);
			Assert.Contains("not valid", strMessage);
			Assert.Equal("", MainForm.LocalUserRegistry.GetValue("LicenseKey", ""));
			Assert.Equal(License.LicenseType.eEvaluation, license.Type);
		}

		[Fact]
		public void SecondInstanceExitsWhileTheFirstRuns()
		{
			string strHome = Test.TempDir();
			// The program keeps its lock file under HOME, which StartProgram points at strHome.
			string strLock = Path.Combine(strHome, ".config/Backup Scheduler Developers/Backup Scheduler/Instance/BackupScheduler.lock");
			Process first = StartProgram(strHome);
			Process second = null;
			try
			{
				Stopwatch watch = Stopwatch.StartNew();
				// Polls every 200 ms for up to 60 s until the lock file appears, stopping early if
				// the first process exits; the extra 2 s pause follows before the second start.
				while (!File.Exists(strLock) && !first.HasExited && watch.Elapsed.TotalSeconds < 60)
				{
					Thread.Sleep(200);
				}
				Thread.Sleep(2000);
				Assert.True(File.Exists(strLock));
				Assert.False(first.HasExited);

				second = StartProgram(strHome);
				// The second process must exit on its own within 60 s while the first keeps
				// running.
				Assert.True(second.WaitForExit(60000));
				Assert.False(first.HasExited);
			}
			finally
			{
				// Any process still running is killed, so no instance outlives the test.
				foreach (Process process in new Process[] { first, second })
				{
					if (process != null && !process.HasExited)
					{
						process.Kill();
						process.WaitForExit(10000);
					}
				}
			}
		}

		private static Process StartProgram(string strHome)
		{
			// Runs BackupScheduler.exe under mono from the folder of the assembly that holds
			// MainForm, with MONO_IOMAP set to all and HOME set to the test folder.
			string strDir = Path.GetDirectoryName(new Uri(typeof(MainForm).Assembly.CodeBase).LocalPath);
			ProcessStartInfo info = new ProcessStartInfo("mono", "BackupScheduler.exe");
			info.WorkingDirectory = strDir;
			info.UseShellExecute = false;
			info.EnvironmentVariables["MONO_IOMAP"] = "all";
			info.EnvironmentVariables["HOME"] = strHome;
			return Process.Start(info);
		}

		[Fact]
		public void StartWithTheSessionIsSetInOptionsAndReadBack()
		{
			TestMainForm.Fresh();
			bool bWasSet = RegistryAccess.GetIsSetToRunOnStartUp();
			try
			{
				// Writes true and then false through the dialog and reads each value back with a
				// new dialog, so both states are checked on their own.
				foreach (bool bStart in new bool[] { true, false })
				{
					using (OptionsForm dlg = new OptionsForm())
					{
						dlg.OptionsData = new OptionsData();
						dlg.UpdateData(false);
						((CheckBox)Test.Field(dlg, "m_checkAutoStart")).Checked = bStart;
						dlg.UpdateData(true);
					}
					Assert.Equal(bStart, RegistryAccess.GetIsSetToRunOnStartUp());
					using (OptionsForm dlg = new OptionsForm())
					{
						dlg.OptionsData = new OptionsData();
						dlg.UpdateData(false);
						Assert.Equal(bStart, ((CheckBox)Test.Field(dlg, "m_checkAutoStart")).Checked);
					}
				}
			}
			finally
			{
				// Restores the start-up setting that was in place before the test.
				RegistryAccess.SetToRunAtStartUp(bWasSet);
			}
		}
	}
}
