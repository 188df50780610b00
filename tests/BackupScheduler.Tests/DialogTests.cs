/*
 * Drives the main window, the profile dialog and the options dialog through their controls,
 * reaching private fields and handlers through the Test reflection helpers, and checks what the
 * list view and the saved document show. Dialog-driven tests wrap a button click in a
 * DialogAnswerer whose delegate handles each form it is handed and returns true. The counters and
 * flags that delegate updates are checked only after the using block ends. Tests that save call
 * Reload so that later assertions see what was written to disk rather than what is held in memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace BackupScheduler.Tests
{
	public class DialogTests
	{
		[Fact]
		public void MainListShowsProfilesSortsByADateColumnAndKeepsTheSelectionAfterAnEdit()
		{
			// The three profiles cover the display cases: Alpha has a backup time and two errors,
			// Beta was never backed up, and Gamma has an older time and is disabled.
			ConfigurationItem alpha = Test.Profile("Alpha", Test.TempDir(), false);
			alpha.LastBackedUpTime = DateTime.Now.AddDays(-2);
			alpha.NumErrors = 2;
			ConfigurationItem beta = Test.Profile("Beta", Test.TempDir(), false);
			ConfigurationItem gamma = Test.Profile("Gamma", Test.TempDir(), false);
			gamma.LastBackedUpTime = DateTime.Now.AddDays(-5);
			gamma.Enabled = false;
			TestMainForm form = TestMainForm.Fresh(alpha, beta, gamma);
			CustomListView list = form.List;
			// Mono's ListView sorts only once its window exists, as it does on screen
			Assert.NotEqual(IntPtr.Zero, list.Handle);

			// Before any column click, rows appear in the order the profiles were given.
			Assert.Equal(new[] { "Alpha", "Beta", "Gamma" }, Column(list, 0));
			Assert.Equal(new[] { "Yes", "Yes", "No" }, Column(list, 1));
			// Times are shown with the seconds forced to :00, so the expected text is built with
			// the same format rather than compared as DateTime values.
			Assert.Equal(new[] { alpha.LastBackedUpTime.ToString("ddd d MMM yyyy HH:mm:00"), "Never", gamma.LastBackedUpTime.ToString("ddd d MMM yyyy HH:mm:00") }, Column(list, 2));
			Assert.Equal(new[] { "2", "n/a", "n/a" }, Column(list, 5));
			Assert.Equal("Never", list.Items[2].SubItems[6].Text);

			// Clicking the last-backed-up column sorts by date with Never first: Beta (Never),
			// then Gamma (5 days ago), then Alpha (2 days ago).
			Test.Call(list, "OnColumnClick", new ColumnClickEventArgs(2));
			Assert.Equal(new[] { "Beta", "Gamma", "Alpha" }, Column(list, 0));

			// Clearing Alpha's time turns its row into Never, so the list sorts again and its row
			// moves.
			list.SelectRowByTag(alpha);
			Test.Click(form, "m_btnClearLastBackedUp");

			// The selection must follow the Alpha object to its new row, not stay on the row index
			// it had before the edit.
			Assert.Same(alpha, form.GetSelectedConfiguration());
			Assert.Equal("Never", list.SelectedItems[0].SubItems[2].Text);
			// With Beta and Alpha both Never, the re-sorted list puts Gamma last; had there been
			// no re-sort, Alpha would still be last.
			Assert.Equal("Gamma", list.Items[2].Text);
		}

		[Fact]
		public void AddProfileKeepsBothDialogsOpenAfterAFailedCheckAndSavesTheCorrectedProfile()
		{
			string strSource = Test.TempDir(), strDest = Test.TempDir();
			TestMainForm form = TestMainForm.Fresh();
			// Indexes steps, buttons and dialogs together, and moves forward only when a dialog of
			// the expected type arrives.
			int nStep = 0;
			// Each step acts once on the dialog it expects; message boxes are closed. Clicks are
			// posted so that they run in the dialog's own loop, where the next tick answers them.
			Action<Form>[] steps =
			{
				delegate(Form dlg) { },
				delegate(Form dlg)
				{
					// The zip destination filled in here is replaced by a directory destination in
					// the next step, and the saved profile must end up as eDirectory.
					Control(dlg, "m_editName").Text = "Weekly";
					((RadioButton)Control(dlg, "m_radioDestinationZipFile")).Checked = true;
					Control(dlg, "m_editDestZip").Text = Path.Combine(strDest, "out.zip");
					((RadioButton)Control(dlg, "m_radioPathRelative")).Checked = true;
					Control(dlg, "m_editZipPathBaseDir").Text = strSource;
				},
				delegate(Form dlg)
				{
					((RadioButton)Control(dlg, "m_radioDestinationDirectory")).Checked = true;
					// The trailing slash is given so the saved DestDir can be checked equal to
					// strDest without it.
					Control(dlg, "m_editDestDir").Text = strDest + "/";
					((CheckBox)Control(dlg, "m_checkMonday")).Checked = true;
					((CheckBox)Control(dlg, "m_checkFriday")).Checked = true;
				},
				delegate(Form dir)
				{
					Control(dir, "m_editDirectory").Text = strSource;
					((CheckBox)Control(dir, "m_checkRecursively")).Checked = true;
					((RadioButton)Control(dir, "m_radioExcludeExtensions")).Checked = true;
					// The bare * wildcard is refused on OK, which leaves the directory dialog open
					// for the next step.
					Control(dir, "m_editExcludeExtensions").Text = "*";
				},
				delegate(Form dir) { Control(dir, "m_editExcludeExtensions").Text = "log"; },
				delegate(Form dlg) { },
			};
			// The entries line up with steps by index. The first OK is refused for the missing
			// name, and the second because there is no source. The third button opens the
			// directory dialog, whose first OK is refused for the * wildcard. The last OK on the
			// profile dialog saves it.
			string[] buttons = { "m_btnOK", "m_btnOK", "m_btnAddSourceDir", "m_btnOK", "m_btnOK", "m_btnOK" };
			Type[] dialogs = { typeof(ConfigurationForm), typeof(ConfigurationForm), typeof(ConfigurationForm), typeof(DirectoryInformationForm), typeof(DirectoryInformationForm), typeof(ConfigurationForm) };
			System.Collections.Generic.List<string> messages = new System.Collections.Generic.List<string>();
			using (new DialogAnswerer(delegate(Form dlg)
			{
				// Any other form is treated as a message box: its text is kept and it is closed,
				// so each refusal adds one entry to messages.
				if (!(dlg is ConfigurationForm || dlg is DirectoryInformationForm))
				{
					messages.Add(Test.MessageText(dlg));
					dlg.Close();
				}
				else if (nStep < steps.Length && dialogs[nStep].IsInstanceOfType(dlg))
				{
					// A dialog of another type, or one that arrives after the last step, is left
					// alone.
					steps[nStep](dlg);
					// The button name is read into a local before nStep advances, so the posted
					// click uses this step's button.
					string strButton = buttons[nStep++];
					dlg.BeginInvoke(new MethodInvoker(delegate { Test.Click(dlg, strButton); }));
				}
				return true;
			}))
			{
				Test.Click(form, "m_btnAdd");
			}
			// All six steps must have run, which shows that each expected dialog appeared once in
			// order.
			Assert.Equal(steps.Length, nStep);
			Assert.Equal(3, messages.Count);
			Assert.Equal("Please provide a Profile name!", messages[0]);
			Assert.Equal("You have not specified any files or directories to backup!", messages[1]);
			Assert.StartsWith("You cannot use the wildcard *", messages[2]);

			// Reads the document back from disk, so the checks below see the saved profile.
			form.Reload();
			ConfigurationItem item = form.Document.ConfigurationData.GetConfiguration(0);
			Assert.Equal("Weekly", item.Name);
			Assert.Equal(ConfigurationItem.DestinationType.eDirectory, item.DestinationTypeProperty);
			Assert.Equal(strDest, item.DestDir);
			Assert.Equal(1, item.DirInfoArrayList.Count);
			Assert.Equal(strSource, item.DirInfoArrayList[0].Directory);
			Assert.True(item.DirInfoArrayList[0].Recursive);
			// Only the second extension list is kept; the refused * leaves no trace.
			Assert.Equal("log", DirectoryInformation.GetExtensionsString(item.DirInfoArrayList[0].ExcludeExtensionsMap));
			Assert.Equal(2, item.ActiveDayCount());
			Assert.True(item.IsActiveDay(DayOfWeek.Monday) && item.IsActiveDay(DayOfWeek.Friday));
		}

		[Fact]
		public void OptionsDialogShowsTheMailPanelAndKeepsANewCheckFrequency()
		{
			TestMainForm form = TestMainForm.Fresh();
			OptionsData options = form.Document.OptionsData;
			int nOld = options.TimerInterval;
			// bGeneralShown starts as true so its assertion fails if the delegate never runs, and
			// bDone makes the delegate act on the first dialog only.
			bool bMailShown = false, bGeneralShown = true, bDone = false;
			using (new DialogAnswerer(delegate(Form dlg)
			{
				if (!bDone)
				{
					bDone = true;
					// Clicking the mail item of the mail expando must show the mail panel and hide
					// the general one.
					Test.Call(((XPExplorerBar.Expando)Test.Field(dlg, "m_expandoMail")).Items[0], "OnClick", EventArgs.Empty);
					bMailShown = Control(dlg, "m_panelMail").Visible;
					bGeneralShown = Control(dlg, "m_panelGeneral").Visible;
					((NumericUpDown)Control(dlg, "m_spinTimerFrequency")).Value = nOld + 7;
					Control(dlg, "m_editSMTPPassword").Text = "pass phrase 42";
					Test.Click(dlg, "m_btnOK");
				}
				return true;
			}))
			{
				Test.Click(form, "m_btnOptions");
			}
			// The main timer is stopped so that it does not tick while the remaining checks and
			// saves run.
			Timer timer = (Timer)form.Get("m_timer");
			timer.Stop();

			Assert.True(bMailShown);
			Assert.False(bGeneralShown);
			Assert.Equal(nOld + 7, options.TimerInterval);
			// TimerInterval holds seconds and the timer holds milliseconds, so an old value of 60
			// would become 67 and 67000.
			Assert.Equal((nOld + 7) * 1000, timer.Interval);
			// The password is kept, but not as readable text in Data.bsc
			Assert.DoesNotContain("pass phrase 42", System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(form.Document.FileName)));
			// After a reload the password reads back as the text that was typed, although the raw
			// file checked above does not contain it.
			form.Reload();
			Assert.Equal("pass phrase 42", form.Document.OptionsData.SMTPAuthPassword);
			// The old interval is put back and saved, so the next test that opens the document
			// starts from it.
			options = form.Document.OptionsData;
			options.TimerInterval = nOld;
			form.SaveDocument(form.Document, form.Document.FileName);
		}

		/// <summary>
		/// Reads a private control field of the form by name.
		/// </summary>
		private static Control Control(Form form, string strField)
		{
			return (Control)Test.Field(form, strField);
		}

		/// <summary>
		/// Collects one column's text from every row in the current display order, which after a
		/// sort is the sorted order.
		/// </summary>
		private static string[] Column(ListView list, int nCol)
		{
			return list.Items.Cast<ListViewItem>().Select(row => row.SubItems[nCol].Text).ToArray();
		}
	}
}
