/*
 * Everything here works on the single edition held in AppConstants.AccType; only log clearing
 * walks all editions. Each button handler gathers its result from AppSettings, Utils or
 * VSTORuntimeHelper and writes it as text into txtOutput, mostly replacing what an earlier job
 * showed. Load shows the stored auto-start and auto-fix choices and only then hooks their change
 * handlers, which write straight back to AppSettings. When auto fix is on, Load may run the same
 * Repair as the button before the window appears, and it keeps a per-day count of those automatic
 * runs.
 */
using AcceleratorOutlookBot.Helper;
using AcceleratorOutlookBot.Properties;
using Microsoft.Win32;
using RepairRegistry;
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace AcceleratorOutlookBot
{
    /// <summary>
    /// Main window of the support bot: diagnoses and repairs the add-in of the edition in
    /// AppConstants.AccType and shows what each job reports in the output box.
    /// </summary>
    public partial class frmMain : Form
    {
        public frmMain(bool startMinimized = false)
        {
            InitializeComponent();
            this.Text = AppSettings.AppTitle;
            if (startMinimized)
                this.WindowState = FormWindowState.Minimized;
        }

        private void frmMain_Load(object sender, EventArgs e)
        {
            chkAutoStart.Checked = Convert.ToBoolean(AppSettings.AutoStart);
            chkAutoFix.Checked = AppSettings.IsAutoFixEnable;
            // Hooked after the stored state is shown, so showing it writes nothing.
            chkAutoStart.CheckedChanged += chkAutoStart_CheckedChanged;
            chkAutoFix.CheckedChanged += chkAutoFix_CheckedChanged;
            // The timestamp comes from settings, so the last Run Diagnostics time still shows
            // after a restart.
            lblLastRun.Text = AppSettings.DiagnosticsLastRun;
            lblVSTO.Text = VSTORuntimeStatus();

            // Auto fix: an installed add-in that Outlook no longer loads at start gets the repair.
            if (AppSettings.IsAutoFixEnable && !string.IsNullOrEmpty(AppSettings.AppInstalledFolder(AppConstants.AccType)) && AppSettings.AddInStatus(AppConstants.AccType) != 3)
            {
                // Counts automatic repairs per calendar day. If the stored trigger date is today,
                // one is added; otherwise the count restarts at 1. For example, a stored date of
                // today with a count of 2 gives 3, and a stored date of yesterday gives 1. The
                // date is written only after this line, so the comparison sees the previous
                // trigger.
                AppSettings.AutoFixTriggeredRetryCount = AppSettings.AutoFixTriggeredDate.Date == DateTime.Today ? AppSettings.AutoFixTriggeredRetryCount + 1 : 1;
                AppSettings.AutoFixTriggeredDate = DateTime.Now;
                // Repair runs during Load, so its restart message is what txtOutput shows when the
                // window opens.
                Repair();
            }
        }

        private void btnRunDiagnostics_Click(object sender, EventArgs e)
        {
            AcceleratorType accType = AppConstants.AccType;
            string installedFolder = AppSettings.AppInstalledFolder(accType);
            StringBuilder text = new StringBuilder();
            text.AppendLine($"{AppSettings.AppTitle} ({accType}) {strings.Version} {AppConstants.CurrentVersion}");
            // An empty folder means the add-in is not installed. The same folder, empty or not, is
            // still passed to GetAddInVersion on the next line.
            text.AppendLine(string.IsNullOrEmpty(installedFolder) ? strings.AddinInstalledNo : strings.AddinInstalledYes + " " + installedFolder);
            text.AppendLine(strings.AddinVersion + " " + Utils.GetAddInVersion(installedFolder));
            // Only status 3 counts as enabled. This is the same test auto fix applies in
            // frmMain_Load.
            text.AppendLine(AppSettings.AddInStatus(accType) == 3 ? strings.AddinStatusEnabled : strings.AddinStatusDisabled);
            text.AppendLine(AppSettings.AddInLoggingStatus(accType));
            text.AppendLine(strings.LastLogUpdates + " " + Utils.GetAddInLastLogging(AppSettings.LogFolder(accType)));
            // The list entry comes back as text, and only "1" counts as listed, which matches the
            // value 1 that Repair writes.
            text.AppendLine(Utils.GetInDoNotDisableAddinList(accType) == "1" ? strings.InDoNotDisableListYes : strings.InDoNotDisableListNo);
            text.AppendLine(strings.OutlookVersion + " " + Utils.GetOutlookVersion());
            text.AppendLine(strings.WebView2RuntimeVersion + " " + Utils.WebView2Version);
            text.AppendLine(Utils.EdgeBrowserInstalled ? strings.EdgeBrowserInstalledYes : strings.EdgeBrowserInstalledNo);
            text.AppendLine(VSTORuntimeStatus());

            // DateTime.Now.ToString() uses the current culture's format. The string is stored as
            // is and shown verbatim on lblLastRun and in the report.
            AppSettings.DiagnosticsLastRun = DateTime.Now.ToString();
            lblLastRun.Text = AppSettings.DiagnosticsLastRun;
            text.AppendLine(lblLastRun.Text);
            txtOutput.Text = text.ToString();
        }

        private void btnRepair_Click(object sender, EventArgs e)
        {
            Repair();
        }

        /// <summary>
        /// Sets LoadBehavior 3 (load at start) on every add-in key the installer made and puts the
        /// add-ins in Outlook's do-not-disable list.
        /// </summary>
        private void Repair()
        {
            string addinsKey = AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins;
            // The add-ins key under the current user is always written. The machine-wide copy is
            // written only when elevated, because the machine hive needs administrator rights.
            Utils.OpenKeyAndSetValue(Registry.CurrentUser, addinsKey, true, AppConstants.LoadBehavior, 3, RegistryValueKind.DWord);
            if (Utils.IsRunAsAdmin)
                Utils.OpenKeyAndSetValue(Registry.LocalMachine, addinsKey, true, AppConstants.LoadBehavior, 3, RegistryValueKind.DWord);
            // The do-not-disable list sits under the Office version key, so Utils.OfficeVersion is
            // placed between the Office root and the resiliency path. CreateSubKey opens the key,
            // or creates it if it does not exist yet.
            Registry.CurrentUser.CreateSubKey(AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList)
                .SetValueForAll(AppConstants.ZalnoFenOutlookAddOnOld, 1, RegistryValueKind.DWord);
            // This replaces any earlier output. Outlook reads LoadBehavior when it starts, so
            // nothing changes until it restarts.
            txtOutput.Text = strings.RestartOutlook;
        }

        private void btnClearLogs_Click(object sender, EventArgs e)
        {
            txtOutput.Text = strings.ClearingLogFiles + Environment.NewLine;
            bool used = false;
            // Walks every edition, not only the current one. Editions whose log folder does not
            // exist are skipped without any output line.
            foreach (AcceleratorType accType in Enum.GetValues(typeof(AcceleratorType)))
            {
                AddInTypeWithLogFolder addIn = new AddInTypeWithLogFolder { Type = accType.ToString(), LogFolder = AppSettings.LogFolder(accType) };
                if (!Directory.Exists(addIn.LogFolder))
                    continue;
                // An empty string means the folder was cleared. Any other text is reported as
                // files still held open by another process.
                string error = Utils.ClearFolder(addIn.LogFolder);
                txtOutput.AppendText($"{addIn.Type}: {addIn.LogFolder} {(error == "" ? "" : strings.LogsUsedAnotherProcess)}{Environment.NewLine}");
                // Once any folder fails, used stays true, so the follow-up hint is appended a
                // single time at the end however many folders failed.
                used |= error != "";
            }
            if (used)
                txtOutput.AppendText(strings.LogsUsedAnotherProcessMsg);
        }

        private void btnViewLogs_Click(object sender, EventArgs e)
        {
            string logFolder = AppSettings.LogFolder(AppConstants.AccType);
            txtOutput.Text = strings.OpeningLogFolder + " " + logFolder;
            try
            {
                // Passing a folder path lets the shell open it in a file window. A missing folder
                // or a shell failure lands in the catch, and its message goes below the path line.
                Process.Start(logFolder);
            }
            catch (Exception ex)
            {
                txtOutput.AppendText(Environment.NewLine + ex.Message);
            }
        }

        private void chkAutoStart_CheckedChanged(object sender, EventArgs e)
        {
            // The executable path is quoted so that a path with spaces stays one argument, and the
            // StartMinimized switch follows it. Unchecking deletes the entry rather than storing
            // an empty command.
            if (chkAutoStart.Checked)
                AppSettings.AutoStart = $"\"{Application.ExecutablePath}\" {AppConstants.StartMinimized}";
            else
                AppSettings.AutoStartDelete();
        }

        private void chkAutoFix_CheckedChanged(object sender, EventArgs e)
        {
            AppSettings.IsAutoFixEnable = chkAutoFix.Checked;
        }

        private static string VSTORuntimeStatus()
        {
            if (VSTORuntimeHelper.IsVSTORuntimeInstalled())
                return strings.VSTORuntimeInstalledYes + "   " + strings.VSTORuntimeVersion + " " + VSTORuntimeHelper.GetVSTORuntimeVersion();
            return strings.VSTORuntimeInstalledNo;
        }

        private void btnInstallVSTO_Click(object sender, EventArgs e)
        {
            DialogResult choice = VSTORuntimeHelper.ShowVSTORuntimeRequiredDialog(this);
            // Yes installs the runtime in place, No opens the download page, and any other answer
            // does nothing. lblVSTO is refreshed in every case, so it reflects an install that has
            // just run.
            if (choice == DialogResult.Yes)
            {
                bool success = VSTORuntimeHelper.InstallVSTORuntime();
                VSTORuntimeHelper.ShowVSTORuntimeInstallationResult(success, this);
                txtOutput.Text = success ? strings.VSTORuntimeInstallSuccess : strings.VSTORuntimeInstallFailed;
            }
            else if (choice == DialogResult.No)
            {
                VSTORuntimeHelper.OpenVSTORuntimeDownloadPage();
            }
            lblVSTO.Text = VSTORuntimeStatus();
        }

        private void btnDownloadVSTO_Click(object sender, EventArgs e)
        {
            VSTORuntimeHelper.OpenVSTORuntimeDownloadPage();
        }

        private void btnCheckManifest_Click(object sender, EventArgs e)
        {
            string addinName;
            // Each edition checks its own add-in name. Any edition not listed falls back to the
            // AddOnNew name.
            switch (AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    addinName = AppConstants.ZalnoFenOutlookAppContainerPlus;
                    break;
                case AcceleratorType.Lite:
                    addinName = AppConstants.ZalnoFenOutlookAppContainerLite;
                    break;
                case AcceleratorType.Sage300:
                    addinName = AppConstants.ZalnoFenOutlookAppContainerSage300;
                    break;
                default:
                    addinName = AppConstants.ZalnoFenOutlookAddOnNew;
                    break;
            }
            txtOutput.Text = VSTORuntimeHelper.CheckAndFixVSTOManifest(addinName);
        }

        private void btnClearClickOnce_Click(object sender, EventArgs e)
        {
            // Each of these helpers returns a finished report string, which replaces the output
            // box contents.
            txtOutput.Text = VSTORuntimeHelper.ClearClickOnceCache();
        }

        private void btnDotNetVersions_Click(object sender, EventArgs e)
        {
            txtOutput.Text = VSTORuntimeHelper.CheckDotNetVersions();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
