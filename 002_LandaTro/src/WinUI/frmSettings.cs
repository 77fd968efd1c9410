/*
 * Shows a settings dialog that loads values from AppSettings into its controls and writes them
 * back as the user changes them. The constructor reads every setting once and then hides controls
 * according to the accelerator type. Each checkbox and radio handler writes one setting straight
 * away, so there is no separate save step. A user-agent editor is built in code and stored on
 * focus loss. Manual queue processing is split between the click handler, which starts the email
 * upload, and a repeating timer, which starts the attachment upload, then re-enables the button
 * and refreshes the queue label on the UI thread.
 */
using log4net;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SharedModule;

namespace LandaTro.WinUI
{
    public partial class frmSettings : DpiAwareWindowsForm
    {
        /// <summary>
        /// Static and lazy, so one logger is created on first use and shared by every instance of
        /// the form.
        /// </summary>
        private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        public static ILog logger => _logger.Value;
        /// <summary>
        /// Fires every 6000 ms (6 seconds) on a thread-pool thread and keeps firing until stopped;
        /// it polls the upload flags after a manual queue run.
        /// </summary>
        System.Timers.Timer timerQueueUpdate = new System.Timers.Timer() { Interval = 6000 };
        private Label lblUserAgent;
        private System.Windows.Forms.TextBox txtUserAgent;
        private System.Windows.Forms.Button btnSetDefaultUA;
        /// <summary>
        /// Guards against subscribing the Elapsed handler more than once when the queue is
        /// processed several times in one form's lifetime.
        /// </summary>
        private bool timerQueueUpdateHandlerAttached;

        public frmSettings(ThisAddIn thisAddIn)
        {
            // Assigned before the rest of the constructor runs because the Outlook version label
            // below reads ParentObj.Application.
            ParentObj = thisAddIn;
            InitializeComponent();
            this.Text = LandaTro.helpers.Utils.GetTitle();

            tabpreferences.Text = Properties.strings.Preferences;
            taboptions.Text = Properties.strings.Options;
            SetUrlLabel.Text = Properties.strings.CRMURL;
            btnSetURL.Text = Properties.strings.SETURL;
            txtUrl.Text = helpers.AppSettings.CoreURL;

            cblinkoutlooksend.Text = Properties.strings.LinkOutlookSend;
            cblinkopentaskpane.Text = Properties.strings.LinkOpenTaskPaneOnOutlookStarts;
            cblinknewversion.Text = Properties.strings.CheckNewVersionOfAddin;
            cblinkenablecalendarlink.Text = Properties.strings.EnableCalendarLink;
            cblinkenablephonenumberparse.Text = Properties.strings.EnablePhoneNumberParse;
            gbtagarea.Text = Properties.strings.TagArea;

            btnCancel.Text = Properties.strings.Close;

            btnlogs.Text = Properties.strings.Logs;
            btnhelp.Text = Properties.strings.Help;
            btnopenqueue.Text = Properties.strings.OpenQueue;
            btnclearqueue.Text = Properties.strings.ClearQueue;
            btnprocessqueue.Text = Properties.strings.ProcessQueue;
            btncheckforupdate.Text = Properties.strings.CheckForUpdates;
            cbdebugmode.Text = Properties.strings.cbdebugmode;
            cblogging.Text = Properties.strings.EnableLogging;
            cbdiagnostics.Text = Properties.strings.EnableDiagnostics;
            btnReset.Text = Properties.strings.Reset;
            gbstores.Text = Properties.strings.Stores;

            lblversion.Text = Properties.strings.Version + ": " + LandaTro.helpers.Utils.CurrentVersion.ToString();
            lblWebViewVersion.Text = Properties.strings.WebView2RuntimeVersion + ": " + LandaTro.helpers.AppConstants.WebView2RuntimeVersion;
            lblEdgeVersion.Text = Properties.strings.EdgeVersion + ": " + LandaTro.helpers.AppConstants.MicrosoftEdgeVersion;
            lblInstallLocation.Text = Properties.strings.InstallLocation + ": " + LandaTro.helpers.AppSettings.AppInstalledFolder(LandaTro.helpers.AppConstants.AccType);
            lblOutlookVersion.Text = Properties.strings.OutlookVersion + ": " + ParentObj.Application.Version;
            lblWindowsVersion.Text = Properties.strings.WindowsVersion + ": " + LandaTro.helpers.SystemInfo.OperatingSystemVersionString;
            lblGraphicCards.Text = Properties.strings.GraphicCards + ": " + LandaTro.helpers.SystemInfo.GraphicCards;

            // Setting Checked here does not raise the Click handlers used by these three boxes,
            // because Click only follows a user click, so nothing is written back.
            cbdebugmode.Checked = helpers.AppSettings.DebugMode;
            cblogging.Checked = helpers.AppSettings.LoggingMode;
            cbdiagnostics.Checked = helpers.AppSettings.DiagnosticsMode;

            // The boxes below that use CheckedChanged raise it whenever the loaded value differs
            // from the designer default, which writes the value just read straight back into
            // AppSettings.
            cblinkoutlooksend.Checked = helpers.AppSettings.LinkOutlookSend;
            cblinkopentaskpane.Checked = helpers.AppSettings.LinkOpenTaskPaneOnOutlookStarts;
            cblinknewversion.Checked = helpers.AppSettings.CheckNewVersionOfAddin;
            cblinkenablecalendarlink.Checked = helpers.AppSettings.EnableCalendarLink;
            cbhidesendandsave.Checked = helpers.AppSettings.HideSendAndSaveButton;
            cblinkenablephonenumberparse.Checked = helpers.AppSettings.EnablePhoneNumberParse;
            // Setting rbSubject raises rbSubject_CheckedChanged when it changes state, which
            // stores the same TagAreaIsSubject value back; in the else branch rbSubject stays
            // false and raises nothing.
            if (helpers.AppSettings.TagAreaIsSubject)
            {
                rbSubject.Checked = true;
                rbBody.Checked = false;
            }
            else
            {
                rbSubject.Checked = false;
                rbBody.Checked = true;
            }

            lblStoreInfo.Text = thisAddIn.storeDisplayText;
            InitializeUserAgentUi();

            // Lite returns early, so the queue label is never filled and btnReset stays visible;
            // Plus only hides the calendar option and then falls through to the shared code below.
            if (LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite)
            {
                lblsentqueue.Visible = false;
                cblinkoutlooksend.Visible = false;
                cblinkenablecalendarlink.Visible = false;
                gbtagarea.Visible = false;
                return;
            }
            else if (LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Plus)
            {
                cblinkenablecalendarlink.Visible = false;
            }

            lblsentqueue.Text = LandaTro.helpers.Utils.GetCombinedQueueStats();
            // Reached only for non-Lite types, where the reset button is hidden.
            btnReset.Visible = false;

        }

        private void InitializeUserAgentUi()
        {
            // Created programmatically to avoid WinForms Designer edits to the .Designer.cs.
            lblUserAgent = new Label();
            // Placed on the preferences tab below the queue buttons, which end at about y 313, so
            // these controls begin at y 320.
            lblUserAgent.AutoSize = true;
            lblUserAgent.Font = new System.Drawing.Font("Segoe UI", 10F);
            lblUserAgent.Location = new System.Drawing.Point(20, 320);
            lblUserAgent.Name = "lblUserAgent";
            lblUserAgent.Text = "User Agent (advanced — leave blank for default):";

            txtUserAgent = new TextBox();
            txtUserAgent.Font = new System.Drawing.Font("Segoe UI", 10F);
            txtUserAgent.Location = new System.Drawing.Point(20, 346);
            txtUserAgent.MaxLength = 2000;
            txtUserAgent.Name = "txtUserAgent";
            txtUserAgent.Size = new System.Drawing.Size(590, 25);
            // Saving on Leave means the value is stored when focus moves off the box, not on each
            // keystroke.
            txtUserAgent.Leave += new EventHandler(this.txtUserAgent_Leave);

            btnSetDefaultUA = new Button();
            btnSetDefaultUA.AutoSize = true;
            btnSetDefaultUA.Font = new System.Drawing.Font("Segoe UI", 10F);
            btnSetDefaultUA.Location = new System.Drawing.Point(618, 344);
            btnSetDefaultUA.Name = "btnSetDefaultUA";
            btnSetDefaultUA.Text = "Set Default";
            btnSetDefaultUA.UseVisualStyleBackColor = true;
            btnSetDefaultUA.Click += new EventHandler(this.btnSetDefaultUA_Click);

            this.tabpreferences.Controls.Add(this.lblUserAgent);
            this.tabpreferences.Controls.Add(this.txtUserAgent);
            this.tabpreferences.Controls.Add(this.btnSetDefaultUA);

            // An empty stored value means "use the default", so the box shows the WebView2 default
            // string rather than a blank field.
            string stored = helpers.AppSettings.UserAgent;
            txtUserAgent.Text = string.IsNullOrEmpty(stored)
                ? WebView.WebView2.DefaultUserAgent
                : stored;
        }

        private void txtUserAgent_Leave(object sender, EventArgs e)
        {
            SaveUserAgent(txtUserAgent.Text);
        }

        private void btnSetDefaultUA_Click(object sender, EventArgs e)
        {
            // 'Set Default' means we reset to the built-in default: store an empty value
            // so future launches use the packaged default.
            helpers.AppSettings.UserAgent = helpers.AppConstants.Empty;
            // Only the display shows the default string; the stored value stays empty, so later
            // changes to the default string still take effect.
            txtUserAgent.Text = WebView.WebView2.DefaultUserAgent;
            logInfo("User Agent reset to default", true);
        }

        private void SaveUserAgent(string value)
        {
            // Null becomes empty and other input is trimmed before comparing, so "  X/1.0 " is
            // stored as "X/1.0".
            string userAgentValue = value == null ? helpers.AppConstants.Empty : value.Trim();
            // A value that matches the default exactly after trimming (ordinal, case-sensitive) is
            // stored as empty, so typing the default back in behaves the same as clearing the box.
            if (string.IsNullOrEmpty(userAgentValue) ||
                string.Equals(userAgentValue, WebView.WebView2.DefaultUserAgent, StringComparison.Ordinal))
            {
                // Store as empty value so AppSettings.UserAgent falls back to the packaged default.
                helpers.AppSettings.UserAgent = helpers.AppConstants.Empty;
            }
            else
            {
                helpers.AppSettings.UserAgent = userAgentValue;
            }
        }
        private void btnSetURL_Click(object sender, EventArgs e)
        {
            // Local storage is cleared before the URL is checked, so storage is cleared whether or
            // not the new URL is accepted.
            try
            {
                //Reset Local Storage
                logInfo("clear the local storage - START",false);

                ParentObj.ClearLocalStorage();

                logInfo("clear the local storage - END",false);
            }
            catch (Exception ex)
            {
                // A failure to clear storage is logged and ignored, and the URL is still saved.
                logError("ERROR:SetUrl: " + ex.Message);
            }

            string setUrl = txtUrl.Text.Trim();
            //check whether it is Restricted to use old url pattern 
            if (LandaTro.helpers.Utils.IsRestrictedUrlPattern(setUrl))
            {
                MessageBox.Show(Properties.strings.ClientUrlValidationMsg);
                return;
            }

            helpers.AppSettings.CoreURL = setUrl;
            // Saving a URL by hand marks first run as done.
            helpers.AppSettings.FirstRun = false;

            // The new URL is only stored here; the message tells the user a restart is needed
            // before it takes effect.
            MessageBox.Show(Properties.strings.restartoutlook);
        }

        private void btnlogs_Click(object sender, EventArgs e)
        {
            // When the folder does not exist, only an info line is logged, and only if logging is
            // enabled.
            var rootLogFolder = helpers.Utils.GetLogFolder(true);
            if (!Directory.Exists(rootLogFolder))
            {
                logInfo("Log folder not available: " + rootLogFolder);
                return;
            }
            
            // The shell opens the directory that Path.GetDirectoryName returns for the log path.
            Process.Start(Path.GetDirectoryName(rootLogFolder));
        }

        private void cbdebugmode_Click(object sender, EventArgs e)
        {
            // Click is raised after the box has toggled, so Checked already holds the new state.
            helpers.AppSettings.DebugMode = (sender as CheckBox).Checked;
        }

        private void btnReset_Click(object sender, EventArgs e)
        {
            // Turns debug mode off and restores the default URL together; like Set URL, it only
            // takes effect after a restart.
            cbdebugmode.Checked = false;
            helpers.AppSettings.DebugMode = cbdebugmode.Checked;

            txtUrl.Text = LandaTro.helpers.Utils.GetDefaultUrl();
            helpers.AppSettings.CoreURL = txtUrl.Text;

            MessageBox.Show(Properties.strings.restartoutlook);
        }

        private void cblogging_Click(object sender, EventArgs e)
        {
            helpers.AppSettings.LoggingMode = cblogging.Checked;
        }

        private void cbdiagnostics_Click(object sender, EventArgs e)
        {
            helpers.AppSettings.DiagnosticsMode = cbdiagnostics.Checked;
        }

        private Boolean enableDebugging() { return helpers.AppSettings.LoggingMode; }

        /// <summary>
        /// The single | evaluates both operands, so the LoggingMode setting is read even when
        /// isForce is true; a forced message is logged whatever that setting is.
        /// </summary>
        public void logInfo(string val, bool isForce = false)
        {
            if (enableDebugging() | isForce)
            {
                logger.Info(val);
            }
        }

        /// <summary>
        /// Always logs, with no LoggingMode check, and prefixes the client and WebView2 runtime
        /// versions to every error.
        /// </summary>
        public static void logError(string val)
        {
            logger.Error("Client version: " + LandaTro.helpers.Utils.CurrentVersion.ToString() +", WebView2RuntimeVersion: " + LandaTro.helpers.AppConstants.WebView2RuntimeVersion + " - " + val);
        }

        private void cblinkoutlooksend_Click(object sender, EventArgs e)
        {
            helpers.AppSettings.LinkOutlookSend = cblinkoutlooksend.Checked;
        }

        private void cblinkopentaskpane_Click(object sender, EventArgs e)
        {
            helpers.AppSettings.LinkOpenTaskPaneOnOutlookStarts = cblinkopentaskpane.Checked;
        }

        /// <summary>
        /// The checkbox is hidden in the designer, yet its stored value is still loaded and written
        /// back.
        /// </summary>
        private void cblinknewversion_CheckedChanged(object sender, EventArgs e)
        {
            helpers.AppSettings.CheckNewVersionOfAddin = cblinknewversion.Checked;
        }

        private void cblinkenablecalendarlink_CheckedChanged(object sender, EventArgs e)
        {
            helpers.AppSettings.EnableCalendarLink = cblinkenablecalendarlink.Checked;
        }
        private void cbhidesendandsave_CheckedChanged(object sender, EventArgs e)
        {
            helpers.AppSettings.HideSendAndSaveButton = cbhidesendandsave.Checked;
        }

        private void cblinkenablephonenumberparse_CheckedChanged(object sender, EventArgs e)
        {
            helpers.AppSettings.EnablePhoneNumberParse = cblinkenablephonenumberparse.Checked;
        }

        /// <summary>
        /// Only the Subject button has a handler; selecting Body unchecks Subject, which raises
        /// this handler and stores false.
        /// </summary>
        private void rbSubject_CheckedChanged(object sender, EventArgs e)
        {
            helpers.AppSettings.TagAreaIsSubject = rbSubject.Checked;
        }

        private void btnhelp_Click(object sender, EventArgs e)
        {
            // The help address comes from application settings and is opened by the shell.
            Process.Start(Properties.Settings.Default.HelpURL);
        }
        private void btnopenqueue_Click(object sender, EventArgs e)
        {
            Process.Start(LandaTro.helpers.Utils.getLocalAppFolder(""));
        }

        private void btnclearqueue_Click(object sender, EventArgs e)
        {
            logInfo("Clearing queue...");

            var fileEmailFolderPath = helpers.Utils.get_sentqueue_path();
            // Only *.json files in the sent queue are moved; every other file type stays where it
            // is.
            foreach (var dataFilePath in Directory.EnumerateFiles(fileEmailFolderPath, "*.json"))
            {
                helpers.Utils.MoveItemToFailedFolder(dataFilePath);
            }

            // Temporary folders named _temp_* in the local app folder are moved as well, so no
            // partial uploads are left behind.
            var tempFolders = Directory.EnumerateDirectories(helpers.Utils.getLocalAppFolder(""), "_temp_*");
            foreach (var tempFolder in tempFolders)
            {
                helpers.Utils.MoveDirectoryToFailedFolder(tempFolder);
            }

            // Refreshes the stats after the moves so the label shows the emptied queue.
            lblsentqueue.Text = LandaTro.helpers.Utils.GetCombinedQueueStats();
        }

        private void btnprocessqueue_Click(object sender, EventArgs e)
        {
            try
            {
                // Disabled for the whole run and re-enabled only by the timer once both uploads
                // finish, or by the catch block below.
                btnprocessqueue.Enabled = false;

                // Both completion flags are cleared first so the timer can detect this run's
                // completion instead of an earlier one.
                helpers.AppConstants.EmailUpload = false;
                helpers.AppConstants.EmailAttachmentUpload = false;

                logInfo("Manual Process queue START: (" + LandaTro.helpers.Utils.GetCombinedQueueStats(false) + ")", true);

                // Starts the email upload; the attachment upload is started by the timer below
                // once the email upload has completed.
                helpers.UploadManager.Execute();

                // Subscribe the UI-update handler once (before Start) so Stop/Start cycles don't accumulate handlers.
                // Timer fires on a thread pool thread — marshal UI control updates to WinForms UI thread via Invoke.
                if (!timerQueueUpdateHandlerAttached)
                {
                    timerQueueUpdate.Elapsed += new System.Timers.ElapsedEventHandler(TimerUiUpdate_Elapsed);
                    timerQueueUpdateHandlerAttached = true;
                }
                // Starting a timer that is already running has no further effect, so repeated
                // clicks do not add extra timers.
                timerQueueUpdate.Start();

                logInfo("Manual Process queue - fileemail worker started, waiting for completion via timer.", true);
            }
            catch (Exception ex)
            {
                logError("Manual Process queue click ERROR: " + ex.Message + " StackTrace : " + helpers.Utils.ExcludeFilePath(ex.StackTrace));
                logger.Error("Manual Process queue click ERROR: " + ex.Message + " StackTrace : " + helpers.Utils.ExcludeFilePath(ex.StackTrace));
                // On failure the button is re-enabled so the user can retry; the timer may not
                // have been started.
                btnprocessqueue.Enabled = true;
            }
        }

        /// <summary>
        /// Example: after the first tick both flags are false, so nothing happens; once EmailUpload
        /// is true the attachment upload starts; when both are true the timer stops and the UI
        /// refreshes.
        /// </summary>
        private void TimerUiUpdate_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                logInfo("Manual Process queue - timer queue update: (EmailUpload: " + helpers.AppConstants.EmailUpload + ", EmailAttachmentUpload: " + helpers.AppConstants.EmailAttachmentUpload + ")", true);

                // Email upload done: start the attachment upload.
                if (helpers.AppConstants.EmailUpload && !helpers.AppConstants.EmailAttachmentUpload)
                {
                    helpers.UploadManager.ExecuteEmailAttachment();
                }

                // Both done → stop timer, update UI.
                if (helpers.AppConstants.EmailUpload && helpers.AppConstants.EmailAttachmentUpload)
                {
                    // Stopped before the UI work, so later ticks cannot repeat the completion
                    // step.
                    timerQueueUpdate.Stop();
                    logInfo("Manual Process queue END: (" + LandaTro.helpers.Utils.GetCombinedQueueStats(false) + ")", true);
                    // Timer fires on a thread pool thread; marshal UI control updates to WinForms UI thread.
                    if (!this.IsDisposed && this.IsHandleCreated)
                    {
                        // Skipped when the form has been closed or has no handle, because Invoke
                        // needs a live window handle.
                        this.Invoke((System.Windows.Forms.MethodInvoker)(() =>
                        {
                            btnprocessqueue.Enabled = true;
                            lblsentqueue.Text = LandaTro.helpers.Utils.GetCombinedQueueStats();
                        }));
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed because an exception in a System.Timers handler
                // would otherwise be lost; the timer keeps its current state.
                logger.Error("Manual Process queue timer ERROR: " + ex.Message + " StackTrace : " + helpers.Utils.ExcludeFilePath(ex.StackTrace));
            }
        }

        private void btncheckforupdate_Click(object sender, EventArgs e)
        {
            logInfo("Current Version : " + LandaTro.helpers.Utils.CurrentVersion.ToString());
            logInfo("New Version Checking START : " + LandaTro.helpers.Utils.NewVersionCheckUrl);
            // The version check runs when this property is read; the download only begins if the
            // user answers Yes.
            bool isNewVersion = LandaTro.helpers.Utils.IsNewVersionAvailable;
            logInfo("New Version Available : " + isNewVersion.ToString() + " (" + LandaTro.helpers.Utils.NewVersion.ToString() + ")");

            if (isNewVersion)
            {
                if (MessageBox.Show(Properties.strings.DownloadNewUpdates, Properties.strings.ZalnoFen, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                {
                    //Begin Download process
                    logInfo("New Version Downloading START");

                    frmDownload ofrmDownload = new frmDownload();
                    DialogResult res = ofrmDownload.ShowDialog();

                    logInfo("New Version Downloading END");

                    // The installer runs only when the download dialog returns OK and the file
                    // exists at the update path.
                    if (res == DialogResult.OK)
                    {
                        if (File.Exists(LandaTro.helpers.Utils.UpdateDownloadPath))
                        {
                            Process.Start(LandaTro.helpers.Utils.UpdateDownloadPath);
                            // Clicking Close sets DialogResult to Cancel and closes the settings
                            // form once the installer has been launched.
                            btnCancel.PerformClick();
                        }
                    }
                }
            }
            else
            {
                // Shown whenever no newer version is reported.
                MessageBox.Show(Properties.strings.UptoDateMsg, Properties.strings.ZalnoFen, MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            logInfo("New Version Checking END");

        }
    }
}
