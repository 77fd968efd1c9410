/*
 * Tests build an installed add-in in the current user's registry and local app data, open the
 * support bot's main form, click its buttons or tick its checkboxes, and then check the registry
 * values, files and output text that result. xUnit makes a new instance for each test, so the
 * constructor's setup runs before every test and Dispose runs after it. The constructor first
 * calls Dispose to clear anything left by an earlier run. The helpers all use the one form field:
 * Click opens the form on first use, Open replaces it, and Find searches its whole control tree.
 * Expected text is read from the tool's own resource strings, so the assertions follow its
 * wording.
 */
using AcceleratorOutlookBot;
using AcceleratorOutlookBot.Helper;
using Microsoft.Win32;
using RepairRegistry;
using System;
using System.IO;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using Xunit;

namespace LandaTro.Tests.SupportBot
{
    /// <summary>
    /// Drives the support bot's main form on registry keys and files made as the add-in's
    /// installer and the add-in make them (registry and home of the test run, see run.sh).
    /// </summary>
    public class SupportBotTests : IDisposable
    {
        /// <summary>
        /// Dispose deletes this whole tree under both hives, which also removes the Addins key and
        /// the Resiliency list that Repair writes.
        /// </summary>
        const string Office = @"Software\Microsoft\Office";
        /// <summary>
        /// The tests create this key only in the VSTO runtime test, so diagnostics otherwise report
        /// the runtime as not installed.
        /// </summary>
        const string VstoKey = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4";
        static readonly string AddinKey = Office + @"\Outlook\Addins\" + AppConstants.ZalnoFenOutlookAddOnNew;
        static readonly string LocalData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
        static readonly string RoamingData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Diagnostics are expected to report this folder as the add-in's install location.
        /// </summary>
        readonly string installFolder = Path.Combine(LocalData, "CRM Together", "LandaTro");
        readonly string vsto;
        /// <summary>
        /// Reads the form assembly's string table, so assertions compare against the same text the
        /// tool shows.
        /// </summary>
        readonly ResourceManager texts = new ResourceManager("AcceleratorOutlookBot.Properties.strings", typeof(frmMain).Assembly);
        /// <summary>
        /// Open replaces it and Dispose disposes it; it is null until a test opens or clicks
        /// something.
        /// </summary>
        frmMain form;

        public SupportBotTests()
        {
            // This works on a new instance because form is still null and every delete here
            // tolerates missing keys and folders.
            Dispose();
            // AccType is static and shared by all tests, so it is reset here before LogFolder and
            // the form read it.
            AppConstants.AccType = AcceleratorType.Current;
            vsto = Path.Combine(installFolder, "LandaTro.vsto");
            Directory.CreateDirectory(installFolder);
            // Most checks only need the file to exist; the signed-manifest test overwrites it with
            // a real manifest.
            File.WriteAllText(vsto, "<assembly/>");
            // Places an executable named unins000.exe in the install folder, copied from the
            // tool's assembly.
            File.Copy(typeof(frmMain).Assembly.Location, Path.Combine(installFolder, "unins000.exe"));
            // The suffix is present as the installer writes it; the manifest tests remove it to
            // see whether the tool restores it.
            SetAddinValue("Manifest", vsto + "|vstolocal");
            // LoadBehavior 3 means loaded at startup; tests write 2 to make the add-in look
            // disabled.
            SetAddinValue("LoadBehavior", 3);
            // The Repair test expects the do-not-disable list under 16.0, which matches this
            // version's major number.
            RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "OutlookVersion", "16.0.5000.1000");
            Directory.CreateDirectory(AppSettings.LogFolder(AcceleratorType.Current));
            // Gives Clear Logs a file to delete in the Current edition's folder.
            File.WriteAllText(AppSettings.LogFolder(AcceleratorType.Current) + "LannoRixLogFile.log", "log");
        }

        public void Dispose()
        {
            // The form is disposed before the registry keys and folders it reads are removed.
            form?.Dispose();
            Registry.CurrentUser.DeleteSubKeyTree(Office, false);
            Registry.LocalMachine.DeleteSubKeyTree(Office, false);
            Registry.LocalMachine.DeleteSubKeyTree(VstoKey, false);
            // These values live on the tool's config key outside Office, so they are deleted one
            // by one; clearing them keeps AutoFix off in other tests and the retry count starting
            // fresh.
            foreach (string name in new[] { "OutlookVersion", "AutoFix", "AutoFixTriggeredDate", "AutoFixTriggeredRetryCount", "DiagnosticsLastRun" })
                RegistryHelper.DeleteRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, name);
            // Removes the Run entry that the AutoStart test writes.
            AppSettings.AutoStartDelete();
            // Apps holds the ClickOnce cache test files and ZalnoFen the relocated manifest; each
            // is deleted recursively.
            foreach (string folder in new[] { Path.Combine(LocalData, "CRM Together"), Path.Combine(LocalData, "Apps"), Path.Combine(RoamingData, "CRM Together"), Path.Combine(RoamingData, "ZalnoFen") })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
        }

        // Keys are closed at once: Mono's registry caches an open key per spelling of its path, and
        // the tool's code spells the Addins path with doubled separators.
        static void SetAddinValue(string name, object value)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(AddinKey))
                key.SetValue(name, value);
        }

        /// <summary>
        /// Returns null when the value is missing, but throws if the Addins key itself is gone.
        /// </summary>
        static object AddinValue(string name)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(AddinKey))
                return key.GetValue(name);
        }
        string Text(string name) => texts.GetString(name);
        /// <summary>
        /// Searches nested controls too; indexing [0] throws if no control has that name.
        /// </summary>
        Control Find(string name) => form.Controls.Find(name, true)[0];
        string Output => Find("txtOutput").Text;

        /// <summary>
        /// Building and showing the form runs its load logic, such as auto-fix and the VSTO label,
        /// so tests that change state first call Open afterwards.
        /// </summary>
        void Open()
        {
            form?.Dispose();
            form = new frmMain();
            form.Show();
        }

        /// <summary>
        /// Opens the form lazily, so a button test works on a form built after the constructor's
        /// setup.
        /// </summary>
        void Click(string name)
        {
            if (form == null)
                Open();
            ((Button)Find(name)).PerformClick();
        }

        [Fact]
        public void Start_SetsEditionAndOpensMainFormWithTitle()
        {
            // Set to Plus so the assertion can see the entry point switch it back to Current.
            AppConstants.AccType = AcceleratorType.Plus;
            string title = null;
            // The entry point blocks in the message loop, so a WinForms timer on this thread fires
            // inside that loop after 100 ms, reads the newest main form's title and closes the
            // form to end the run.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => { timer.Stop(); Form main = Application.OpenForms.OfType<frmMain>().Last(); title = main.Text; main.Close(); };
            timer.Start();
            // Passes the start-minimized argument, as the autostart Run entry does.
            typeof(frmMain).Assembly.EntryPoint.Invoke(null, new object[] { new[] { AppConstants.StartMinimized } });
            Assert.Equal(AcceleratorType.Current, AppConstants.AccType);
            Assert.Equal(AppConstants.AppTitle, title);
        }

        [Fact]
        public void RunDiagnostics_ShowsAddInState_AndStoresLastRun()
        {
            Click("btnRunDiagnostics");
            Assert.Contains(Text("AddinInstalledYes") + " " + installFolder, Output);
            Assert.Contains(Text("AddinVersion") + " 1.0.0.0", Output);
            Assert.Contains(Text("AddinStatusEnabled"), Output);
            Assert.Contains(Text("InDoNotDisableListYes"), Output);
            Assert.Contains(Text("VSTORuntimeInstalledNo"), Output);
            Assert.NotNull(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRun", null));
            Assert.Equal(AppSettings.DiagnosticsLastRun, Find("lblLastRun").Text);
        }

        [Fact]
        public void Repair_ReEnablesDisabledAddIn_AndKeepsItEnabled()
        {
            // Value 2 makes the add-in look disabled to the tool.
            SetAddinValue("LoadBehavior", 2);
            Click("btnRepair");
            // The registry returns a DWORD as int, so it is compared with the int 3.
            Assert.Equal(3, AddinValue("LoadBehavior"));
            // Repair also puts the add-in on Outlook's do-not-disable list with value 1.
            Assert.Equal(1, Registry.CurrentUser.OpenSubKey(Office + @"\16.0\Outlook\Resiliency\DoNotDisableAddinList").GetValue(AppConstants.ZalnoFenOutlookAddOnNew));
            Assert.Equal(Text("RestartOutlook"), Output);
        }

        [Fact]
        public void ClearLogs_EmptiesEachEditionsLogFolder()
        {
            // A second edition's folder shows that Clear Logs empties every edition's logs, not
            // only the current one.
            string plusLogs = AppSettings.LogFolder(AcceleratorType.Plus);
            Directory.CreateDirectory(plusLogs);
            File.WriteAllText(plusLogs + "LannoRixLogFile.log", "log");
            Click("btnClearLogs");
            Assert.Empty(Directory.GetFiles(AppSettings.LogFolder(AcceleratorType.Current)));
            Assert.Empty(Directory.GetFiles(plusLogs));
            Assert.DoesNotContain(Text("LogsUsedAnotherProcess"), Output);
        }

        [Fact]
        public void ViewLogs_OpensTheEditionsLogFolder()
        {
            Click("btnViewLogs");
            Assert.StartsWith(Text("OpeningLogFolder") + " " + AppSettings.LogFolder(AcceleratorType.Current), Output);
        }

        [Fact]
        public void AutoStart_WritesRunEntryWithStartMinimized_AndRemovesIt()
        {
            Open();
            CheckBox box = (CheckBox)Find("chkAutoStart");
            box.Checked = true;
            // The Run value is the quoted executable path followed by the flag.
            Assert.Equal($"\"{Application.ExecutablePath}\" /StartMinimized", Registry.CurrentUser.OpenSubKey(AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun).GetValue(AppConstants.AutoStart));
            box.Checked = false;
            Assert.Null(Registry.CurrentUser.OpenSubKey(AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun).GetValue(AppConstants.AutoStart));
        }

        [Fact]
        public void AutoFix_RepairsDisabledAddInWhenToolStarts()
        {
            // Ticking the box stores the AutoFix setting; the second Open then finds the disabled
            // add-in at load.
            Open();
            ((CheckBox)Find("chkAutoFix")).Checked = true;
            SetAddinValue("LoadBehavior", 2);
            Open();
            Assert.Equal(3, AddinValue("LoadBehavior"));
            // Retry count 1 holds because Dispose cleared any earlier count.
            Assert.Equal(DateTime.Today, AppSettings.AutoFixTriggeredDate.Date);
            Assert.Equal(1, AppSettings.AutoFixTriggeredRetryCount);
            Assert.Equal(Text("RestartOutlook"), Output);
        }

        [Fact]
        public void VSTORuntime_ShowsInstalledVersion()
        {
            // The form reads this key at load, so Open comes after the write.
            Registry.LocalMachine.CreateSubKey(VstoKey).SetValue("Version", "10.0.60910");
            Open();
            // The label joins the two texts with three spaces.
            Assert.Equal(Text("VSTORuntimeInstalledYes") + "   " + Text("VSTORuntimeVersion") + " 10.0.60910", Find("lblVSTO").Text);
        }

        [Fact]
        public void CheckManifest_AddsMissingVstolocal()
        {
            SetAddinValue("Manifest", vsto);
            Click("btnCheckManifest");
            Assert.Equal(vsto + "|vstolocal", AddinValue("Manifest"));
            Assert.Contains("FIXED: Added |vstolocal suffix", Output);
        }

        [Fact]
        public void CheckManifest_PointsAtRelocatedManifest_AndKeepsIt()
        {
            string relocated = Path.Combine(RoamingData, "ZalnoFen", "LandaTro.vsto");
            Directory.CreateDirectory(Path.GetDirectoryName(relocated));
            File.Move(vsto, relocated);
            SetAddinValue("Manifest", vsto);
            Click("btnCheckManifest");
            Assert.Equal(relocated + "|vstolocal", AddinValue("Manifest"));
            // The tool must not write back the old path with the suffix.
            Assert.DoesNotContain(vsto + "|vstolocal", Output);
        }

        // The installer's usual form: a file URL, with the space of "CRM Together" escaped, to a
        // manifest signed inside its XML.
        [Fact]
        public void CheckManifest_ReportsSignedManifestRegisteredAsFileUrl()
        {
            // The signed fixture is copied from beside the test assembly over the plain manifest.
            File.Copy(Path.Combine(Path.GetDirectoryName(typeof(SupportBotTests).Assembly.Location), "RepairRegistry", "SignedManifest.vsto"), vsto, true);
            string manifest = new Uri(vsto).AbsoluteUri + "|vstolocal";
            SetAddinValue("Manifest", manifest);
            Click("btnCheckManifest");
            Assert.Contains("✓ Manifest file exists", Output);
            Assert.Contains("Certificate Subject: CN=LandaTro Test Publisher", Output);
            Assert.Contains("Manifest Valid: True", Output);
            // The registered value is left exactly as written.
            Assert.Equal(manifest, AddinValue("Manifest"));
            // Diagnostics must resolve the file URL back to the install folder.
            Click("btnRunDiagnostics");
            Assert.Contains(Text("AddinInstalledYes") + " " + installFolder, Output);
        }

        [Fact]
        public void ClearClickOnceCache_DeletesCachedApps()
        {
            string cache = Path.Combine(LocalData, "Apps", "2.0");
            Directory.CreateDirectory(Path.Combine(cache, "X1"));
            File.WriteAllText(Path.Combine(cache, "X1", "LandaTro.dll"), "dll");
            Click("btnClearClickOnce");
            // The 2.0 folder itself remains; only its contents are removed.
            Assert.Empty(Directory.GetFileSystemEntries(cache));
            Assert.Contains("ClickOnce cache cleared successfully", Output);
        }

        [Fact]
        public void DotNetVersions_ShowsReport()
        {
            Click("btnDotNetVersions");
            Assert.Contains("--- .NET Framework Versions ---", Output);
        }

        [Fact]
        public void Close_ClosesTheForm()
        {
            Click("btnClose");
            // A form shown with Show is disposed when it closes, so IsDisposed shows that Close
            // ran.
            Assert.True(form.IsDisposed);
        }
    }
}
