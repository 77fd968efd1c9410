/*
 * Tests the add-in's ribbon dialogs end to end. Each test calls a ribbon click handler that opens
 * a modal form, and a WinForms timer scripts that form while its modal loop runs. Drive feeds one
 * step to each new top form, and Press raises a control's protected OnClick so the button handlers
 * run as if clicked. The tests change shared state (AppSettings, AppConstants, registry values,
 * files in the queue and app folders) and put it back in finally blocks. UpdateServer serves the
 * update files locally, and ResetUpdateState clears what an update check leaves behind.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using LandaTro.helpers;
using LandaTro.WinUI;
using Microsoft.Office.Core;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>The Errors, Update and Settings dialogs and the UI Visible checkbox, from the add-in's ribbon.</summary>
    [Collection("AddIn")]
    public class DialogTests
    {
        /// <summary>
        /// Shared fixture of the "AddIn" xUnit collection, so these tests run one after another,
        /// never alongside the other tests in that collection.
        /// </summary>
        readonly AddInFixture f;

        public DialogTests(AddInFixture f)
        {
            this.f = f;
        }

        [Fact]
        public void ErrorsDialogShowsTheLoggedTextAndClearHidesTheButtons()
        {
            // Logs both kinds of error so that both ribbon error buttons become visible before the
            // dialog opens.
            f.Ribbon.LogError("test error");
            f.Ribbon.LogErrorWebhook("test webhook error");
            Assert.True(f.Ribbon.btnError_isVisible(null) && f.Ribbon.btnWebhookError_isVisible(null));
            string shown = null;
            // Drive gives one step per form, so this step reads the text box and presses Clear on
            // the same dialog.
            Drive(() => f.Ribbon.btnError_Click(null), d => { shown = d.Controls.Find("txtErrors", true)[0].Text; Press(d, "btnClear"); });
            Assert.Contains("test error", shown);
            Assert.Contains("test webhook error", shown);
            Assert.False(f.Ribbon.btnError_isVisible(null) || f.Ribbon.btnWebhookError_isVisible(null));
            // Clearing asks the ribbon to redraw, and btnError is the last control it invalidates.
            Assert.Equal("btnError", ((RibbonUI)f.Ribbon.AppRibbon).Invalidations.Last());
        }

        [Fact]
        public void UpdateCheckShowsTheButtonRemindMeLaterSnoozesAndDownloadFetchesTheInstaller()
        {
            // Saved so the finally block can restore the probe address after pointing it at the
            // local server.
            string google = AppConstants.GoogleUrl;
            using (UpdateServer server = new UpdateServer())
            {
                string url = server.Url;
                // Points the update check at UpdateServer, which answers /index.json with version
                // 9.0.0.0.
                RegistryHelper.SetRegistryValueToSystem(AppConstants.BaseVersionUrl, url);
                AppConstants.GoogleUrl = url; // the connectivity probe reaches the local server
                // Starts from no known new version, so the visibility check below must take its
                // answer from the server.
                AppConstants.NewVersion = null;
                try
                {
                    Assert.True(f.Ribbon.btnUpdateAvailable_isVisible(null));
                    Drive(() => f.Ribbon.btnUpdateAvailable_Click(null), d => Press(d, "btnRemindLater"));
                    // Remind me later hides the button but leaves the last notified version empty;
                    // the next test shows that closing the notice another way fills it.
                    Assert.False(f.Ribbon.btnUpdateAvailable_isVisible(null));
                    Assert.Equal("", RegistryHelper.GetRegistryValueFromSystem(AppConstants.UpdateNotificationLastVersion, false));

                    DialogResult result = DialogResult.None;
                    // The download form is shown directly; pressing its button fetches
                    // /LandaTroTestSetup.msi, whose body "installer" lands in UpdateDownloadPath.
                    using (frmDownload download = new frmDownload())
                        Drive(() => result = download.ShowDialog(), d => Press(d, "btnDownloadAndInstall"));
                    Assert.Equal(DialogResult.OK, result);
                    Assert.Equal("installer", File.ReadAllText(Utils.UpdateDownloadPath));
                    // Removes the downloaded file so a later run cannot pass on a stale copy.
                    File.Delete(Utils.UpdateDownloadPath);
                }
                finally
                {
                    AppConstants.GoogleUrl = google;
                    ResetUpdateState();
                }
            }
        }

        [Fact]
        public void UpdateNoticeFollowsSnoozeCriticalAndTheLastNotifiedVersion()
        {
            // With the BaseVersionUrl registry value empty, the check URL falls back to the
            // built-in update address.
            Assert.StartsWith("https://update.addin-vendor.example/", Utils.NewVersionCheckUrl); // no BaseVersionUrl value
            AppConstants.NewVersion = new Version(9, 0, 0, 0);
            Utils.NewVersionInfo = new Utils.VersionInfo { version = "9.0.0.0" };
            try
            {
                Assert.True(Utils.ShouldShowUpdateNotification);
                Utils.SnoozeUpdateNotification(TimeSpan.FromDays(7));
                Assert.False(Utils.ShouldShowUpdateNotification);
                Utils.NewVersionInfo.critical = true; // a critical release ignores the snooze
                Assert.True(Utils.ShouldShowUpdateNotification);
                // Closing the notice other than by Remind me later marks its version as notified.
                Drive(() => new frmUpdateAvailable(true, null).ShowDialog(), d => d.Close());
                Assert.Equal("9.0.0.0", RegistryHelper.GetRegistryValueFromSystem(AppConstants.UpdateNotificationLastVersion, false));
                Assert.False(Utils.ShouldShowUpdateNotification);
                AppConstants.NewVersion = new Version(9, 1, 0, 0);
                Assert.True(Utils.ShouldShowUpdateNotification);
            }
            finally
            {
                ResetUpdateState();
            }
        }

        [Fact]
        public void RestrictedUrlPatternAcceptsOnlyHashRouteAddressesOutsideTheOldCrm()
        {
            // An empty address counts as restricted, just like the old CRM addresses below.
            Assert.True("".IsRestrictedUrlPattern());
            Assert.True("https://crm.example/".IsRestrictedUrlPattern());
            Assert.True("https://crm.example/crm".IsRestrictedUrlPattern());
            Assert.True("https://crm.example/eware.dll/#/".IsRestrictedUrlPattern());
            // A local address with a hash route is the only accepted form here.
            Assert.False("http://127.0.0.1:8790/#/".IsRestrictedUrlPattern());
        }

        [Fact]
        public void SettingsSetUrlRejectsTheRestrictedPatternSavesAValidOneAndCheckboxesWrite()
        {
            string url = AppSettings.CoreURL;
            // Both flags are saved because the second Set URL clears FirstRun and the checkbox
            // flips HideSendAndSaveButton.
            bool firstRun = AppSettings.FirstRun, hide = AppSettings.HideSendAndSaveButton;
            try
            {
                // Set URL closes the dialog either way (its DialogResult is OK), after its message.
                Drive(() => f.Ribbon.btnSettings_Click(null), d => { d.Controls.Find("txtUrl", true)[0].Text = "https://crm.example/crm"; Press(d, "btnSetURL"); }, box => box.Close());
                Assert.Equal(url, AppSettings.CoreURL);
                Drive(() => f.Ribbon.btnSettings_Click(null), d =>
                {
                    // Clicking the checkbox writes HideSendAndSaveButton at once, before Set URL
                    // closes the dialog.
                    Press(d, "cbhidesendandsave");
                    d.Controls.Find("txtUrl", true)[0].Text = "http://127.0.0.1:9/#/";
                    Press(d, "btnSetURL");
                }, box => box.Close());
                Assert.Equal("http://127.0.0.1:9/#/", AppSettings.CoreURL);
                Assert.False(AppSettings.FirstRun);
                Assert.Equal(!hide, AppSettings.HideSendAndSaveButton);
                // The send-and-save button is visible only when not hidden, so after one toggle
                // its visibility equals the old hide value.
                Assert.Equal(hide, f.Ribbon.btnCustomFileAndSend_isVisible(null));
            }
            finally
            {
                AppSettings.CoreURL = url;
                AppSettings.FirstRun = firstRun;
                AppSettings.HideSendAndSaveButton = hide;
            }
        }

        [Fact]
        public void SettingsClearQueueMovesOldQueueFilesAndTempFoldersToFailed()
        {
            string queue = Utils.get_sentqueue_path(), failed = Path.Combine(queue, "failed");
            string old = Path.Combine(queue, "dialogtest-old.json"), fresh = Path.Combine(queue, "dialogtest-new.json");
            // A folder named with the "_temp_" prefix in the local app folder, which Clear queue
            // also moves into failed.
            string temp = Path.Combine(Utils.getLocalAppFolder(""), "_temp_dialogtest");
            File.WriteAllText(old, "{}");
            // Three days old, past the two-day limit, while the fresh file written next stays
            // within it.
            File.SetCreationTime(old, DateTime.Now.AddDays(-3));
            File.SetLastWriteTime(old, DateTime.Now.AddDays(-3)); // Mono on Linux reads the creation time from it
            File.WriteAllText(fresh, "{}");
            Directory.CreateDirectory(temp);
            File.WriteAllText(Path.Combine(temp, "link.txt"), "x");
            try
            {
                // No message box is expected, so one step presses Clear queue and closes the
                // dialog itself.
                Drive(() => f.Ribbon.btnSettings_Click(null), d => { Press(d, "btnclearqueue"); d.Close(); });
                Assert.True(File.Exists(Path.Combine(failed, "dialogtest-old.json")));
                Assert.True(File.Exists(fresh)); // queue files stay two days for a retry
                Assert.True(Directory.Exists(Path.Combine(failed, "_temp_dialogtest")));
            }
            finally
            {
                // Removes both queue files and both copies of the temp folder, wherever the run
                // left them.
                File.Delete(fresh);
                File.Delete(Path.Combine(failed, "dialogtest-old.json"));
                if (Directory.Exists(Path.Combine(failed, "_temp_dialogtest"))) Directory.Delete(Path.Combine(failed, "_temp_dialogtest"), true);
                if (Directory.Exists(temp)) Directory.Delete(temp, true);
            }
        }

        [Fact]
        public void UiVisibleCheckboxHidesAndShowsTheAddInGroups()
        {
            // Shows the inbox so that the active explorer exists; both ribbon controls are bound
            // to it.
            f.Session.ShowFolder(f.Session.GetDefaultFolder(Microsoft.Office.Interop.Outlook.OlDefaultFolders.olFolderInbox));
            RibbonControl check = new RibbonControl("chkUiVisible", f.Session.ActiveExplorer), group = new RibbonControl("TSMailGroup", f.Session.ActiveExplorer);
            try
            {
                // Unchecking hides the add-in groups without any dialog, so it is called directly
                // rather than through Drive.
                f.Ribbon.chkUiVisible_Click(check, false);
                Assert.False(f.Ribbon.btnGroup_isVisible(group) || f.Ribbon.groupTS_isVisible(null) || f.Ribbon.chkPressed(check));
                Drive(() => f.Ribbon.chkUiVisible_Click(check, true), box => box.Close()); // asks for a restart
                Assert.True(f.Ribbon.btnGroup_isVisible(group) && f.Ribbon.groupTS_isVisible(null) && f.Ribbon.chkPressed(check));
            }
            finally
            {
                // Restores the visible UI even if an assertion stopped the test with the groups
                // hidden.
                AppSettings.UiVisible = true;
            }
        }

        /// <summary>
        /// Empties the three update registry values and forgets the in-memory version result, so
        /// each update test starts with no URL, snooze or notified version.
        /// </summary>
        static void ResetUpdateState()
        {
            foreach (string name in new[] { AppConstants.BaseVersionUrl, AppConstants.UpdateNotificationSnoozeUntil, AppConstants.UpdateNotificationLastVersion })
                RegistryHelper.SetRegistryValueToSystem(name, "");
            AppConstants.NewVersion = null;
            Utils.NewVersionInfo = null;
        }

        /// <summary>
        /// Runs show (which opens a modal dialog) while each step acts, in turn, on the newest open form
        /// as it appears (a message box included). A step that fails, or a dialog left open 20 s, is closed.
        /// </summary>
        static void Drive(System.Action show, params Action<Form>[] steps)
        {
            // next indexes steps; ticks counts only ticks on which a visible form exists, which
            // sets the 200-tick limit.
            int next = 0, ticks = 0;
            Form last = null;
            Exception failure = null;
            using (System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    // The last visible entry of Application.OpenForms is taken as the newest form,
                    // the one whose modal loop is running.
                    Form top = Application.OpenForms.Cast<Form>().LastOrDefault(o => o.Visible);
                    if (top == null) return;
                    // Past the limit the top form is closed on every tick, which ends its modal
                    // loop so show can return.
                    if (++ticks > 200) top.Close();
                    // Comparing with last gives each form only one step; once steps run out, forms
                    // are left to close themselves or time out.
                    if (top == last || next >= steps.Length) return;
                    last = top;
                    Action<Form> step = steps[next++];
                    // Posted, so that a nested dialog the step opens does not block the timer.
                    top.BeginInvoke(new System.Action(() =>
                    {
                        try { step(top); }
                        catch (Exception ex) { failure = failure ?? ex; top.Close(); }
                    }));
                };
                timer.Start();
                // show blocks in the dialog's modal loop, and the timer ticks inside that loop;
                // once it returns, the using block disposes the timer.
                show();
            }
            // Only the first failure is kept; closing its form let show return, so the error is
            // raised here.
            if (failure != null) throw new Exception("dialog step failed", failure);
            // Fails if fewer forms appeared than there are steps.
            Assert.Equal(steps.Length, next);
        }

        static void Press(Form form, string name)
        {
            // OnClick is protected, so reflection raises Click directly without a visible control
            // or a mouse event. Find searches nested controls, and [0] throws when the name is
            // missing, which Drive reports as a failed step.
            typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form.Controls.Find(name, true)[0], new object[] { EventArgs.Empty });
        }

        /// <summary>The update server's files; any other path (the connectivity probe) answers "ok".</summary>
        class UpdateServer : LocalServer
        {
            protected override string Body(string path)
            {
                return path == "/index.json" ? "{\"version\":\"9.0.0.0\",\"filename\":\"LandaTroTestSetup.msi\",\"critical\":false}"
                    : path == "/LandaTroTestSetup.msi" ? "installer" : "ok";
            }
        }
    }
}
