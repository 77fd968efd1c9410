/*
 * Detects, installs and diagnoses the runtime that Office add-ins built with Visual Studio Tools
 * for Office need, and inspects how an Outlook add-in is registered and deployed. The runtime
 * probes read one registry key and feed the install flow: InstallVSTORuntime downloads and runs
 * the installer, then uses IsVSTORuntimeInstalled for its verdict. The dialog methods only show
 * choices and results and leave acting on them to the caller. Each diagnostic method builds a
 * plain-text report in a StringBuilder, catches its own exceptions and appends them as report
 * lines, so it returns text instead of throwing. CheckAndFixVSTOManifest walks Office versions and
 * registry hives, embeds the location and certificate reports for each registration it finds, and
 * may rewrite that registration's Manifest value. The class keeps no state between calls.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Microsoft.Win32;

namespace AcceleratorOutlookBot.Helper
{
    /// <summary>
    /// All members are static and share nothing between calls. Every public method except the two
    /// dialog methods catches its own failures, so callers get false, an empty string or an error
    /// line in a report instead of an exception; the dialog methods let MessageBox exceptions
    /// through.
    /// </summary>
    public static class VSTORuntimeHelper
    {
        /// <summary>
        /// Checks if VSTO Runtime is installed on the system using timeout-protected checks
        /// </summary>
        /// <returns>True if VSTO Runtime is installed, false otherwise</returns>
        public static bool IsVSTORuntimeInstalled()
        {
            // The outer try guards Task.Run and Wait themselves. Registry errors inside the task
            // never reach it, because the inner catch already turns them into false.
            try
            {
                // Use a shorter timeout to prevent Outlook from hanging
                var task = System.Threading.Tasks.Task.Run(() =>
                {
                    try
                    {
                        string registryKey = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4";
                        // A 32-bit process on 64-bit Windows reads the Wow6432Node path. A 64-bit
                        // process, or any process on 32-bit Windows, reads the plain path.
                        if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                        {
                            registryKey = @"SOFTWARE\Wow6432Node\Microsoft\VSTO Runtime Setup\v4";
                        }

                        // OpenSubKey returns null when the key is absent, which falls through to
                        // the false at the end of the lambda.
                        using (var key = Registry.LocalMachine.OpenSubKey(registryKey))
                        {
                            if (key != null)
                            {
                                // The value must be a string. A value of another registry type
                                // fails the as-cast and counts as not installed, and so does an
                                // empty string.
                                string version = key.GetValue("Version") as string;
                                return !string.IsNullOrEmpty(version);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // If registry access fails, don't block the add-in
                        return false;
                    }
                    // Reached when the key does not exist, so an absent key and an unreadable key
                    // give the same answer.
                    return false;
                });
                
                // Wait for a maximum of 5 seconds
                if (task.Wait(5000))
                {
                    // Reached only when the task finished within 5000 ms, so Result cannot block
                    // here. Because the lambda catches its own exceptions, Result holds a plain
                    // true or false.
                    return task.Result;
                }
                else
                {
                    // If registry check takes too long, assume VSTO is not installed
                    return false;
                }
            }
            catch (Exception)
            {
                // If anything fails, don't block the add-in
                return false;
            }
        }

        /// <summary>
        /// Gets the current VSTO Runtime version
        /// </summary>
        /// <returns>VSTO Runtime version string, or empty string if not installed</returns>
        public static string GetVSTORuntimeVersion()
        {
            // Uses the same key selection as IsVSTORuntimeInstalled but reads the key on the
            // calling thread with no timeout. A slow registry therefore blocks the caller here.
            try
            {
                string registryKey = @"SOFTWARE\Microsoft\VSTO Runtime Setup\v4";
                
                // Check 32-bit registry on 64-bit systems
                if (Environment.Is64BitOperatingSystem && !Environment.Is64BitProcess)
                {
                    registryKey = @"SOFTWARE\Wow6432Node\Microsoft\VSTO Runtime Setup\v4";
                }

                using (var key = Registry.LocalMachine.OpenSubKey(registryKey))
                {
                    if (key != null)
                    {
                        // A missing value, or one whose type is not string, yields an empty
                        // string, so callers can test for emptiness instead of null.
                        return key.GetValue("Version") as string ?? string.Empty;
                    }
                }
            }
            catch (Exception)
            {
                // Registry access failed, return empty string
            }
            
            // Reached when the key is absent or reading it threw. Both cases look the same to the
            // caller.
            return string.Empty;
        }

        /// <summary>
        /// Checks if VSTO Runtime version is sufficient
        /// </summary>
        /// <param name="minimumVersion">Minimum required version</param>
        /// <returns>True if version is sufficient, false otherwise</returns>
        public static bool IsVSTORuntimeVersionSufficient(string minimumVersion = "4.0.0.0")
        {
            try
            {
                string currentVersion = GetVSTORuntimeVersion();
                // Empty means not installed or unreadable. That counts as insufficient before any
                // parsing happens.
                if (string.IsNullOrEmpty(currentVersion))
                {
                    return false;
                }

                Version current = new Version(currentVersion);
                Version minimum = new Version(minimumVersion);
                
                return current >= minimum;
            }
            catch (Exception)
            {
                // Also covers a null or malformed minimumVersion argument, because the Version
                // constructor throws on either.
                return false;
            }
        }

        /// <summary>
        /// Attempts to install VSTO Runtime automatically
        /// </summary>
        /// <returns>True if installation was successful, false otherwise</returns>
        public static bool InstallVSTORuntime()
        {
            try
            {
                // Microsoft's official VSTO Runtime download URL
                string downloadUrl = "https://aka.ms/VSTORuntimeDownload";
                // Each call downloads into a fresh, randomly named folder under the temp path.
                // Repeated or overlapping runs therefore never fight over the same installer file.
                string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                Directory.CreateDirectory(tempDir);
                string tempPath = Path.Combine(tempDir, "vstor_redist.exe");

                // Download the installer
                using (WebClient client = new WebClient())
                {
                    // DownloadFile blocks until the whole installer is written. Any network or
                    // HTTP failure throws into the outer catch, which returns false.
                    client.DownloadFile(downloadUrl, tempPath);
                }

                // Install silently (/q), no restart (/norestart)
                ProcessStartInfo startInfo = new ProcessStartInfo
                {
                    FileName = tempPath,
                    Arguments = "/q /norestart",
                    UseShellExecute = true,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                // The switches ask for a quiet install with no reboot. The installer's exit code
                // is never read; success is judged only by the registry check at the end.
                using (Process process = new Process())
                {
                    process.StartInfo = startInfo;
                    // With UseShellExecute set, the start goes through the Windows shell, which
                    // lets the installer raise an elevation prompt if its own manifest asks for
                    // one.
                    process.Start();
                    
                    // Wait for installation to complete (max 5 minutes)
                    if (!process.WaitForExit(300000))
                    {
                        try 
                        { 
                            // Reached after 300000 ms, five minutes. An exception from Kill, for
                            // instance because the process exited in the meantime, is ignored.
                            process.Kill(); 
                        } 
                        catch 
                        { 
                            // Ignore kill errors 
                        }
                        // Returns false straight away, so the registry verification and the temp
                        // cleanup below do not run on this path.
                        return false;
                    }
                }

                // Clean up temporary file
                try 
                { 
                    // The file and folder deletes share one try. If the file delete throws, the
                    // folder delete is skipped, but the returned result never changes.
                    if (File.Exists(tempPath))
                        File.Delete(tempPath); 
                    if (Directory.Exists(tempDir))
                        Directory.Delete(tempDir, true);
                } 
                catch 
                { 
                    // Ignore cleanup errors 
                }

                // Verify installation
                return IsVSTORuntimeInstalled();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the VSTO Runtime download page in the default browser
        /// </summary>
        public static void OpenVSTORuntimeDownloadPage()
        {
            try
            {
                // Handing a URL to Process.Start opens it through the shell's default handler,
                // normally the browser. If that fails nothing is shown, so the caller gets no
                // signal.
                Process.Start("https://aka.ms/VSTORuntimeDownload");
            }
            catch (Exception)
            {
                // If we can't open the browser, at least the user knows what to do
            }
        }

        /// <summary>
        /// Shows a message box informing the user about VSTO Runtime requirements
        /// </summary>
        /// <param name="parentForm">Parent form for the message box</param>
        /// <returns>User's choice (Yes = download, No = open browser, Cancel = do nothing)</returns>
        public static DialogResult ShowVSTORuntimeRequiredDialog(Form parentForm = null)
        {
            // The text offers three outcomes, but this method only returns the button pressed.
            // Acting on Yes or No, for instance by calling InstallVSTORuntime or
            // OpenVSTORuntimeDownloadPage, is left to the caller.
            const string message = 
                "The Visual Studio Tools for Office (VSTO) Runtime is required for the " +
                "Accelerator Outlook Add-In to function properly.\n\n" +
                "Choose an option:\n" +
                "• Yes - Download and install automatically\n" +
                "• No - Open download page in browser\n" +
                "• Cancel - Do nothing\n\n" +
                "Note: No administrator privileges required for user-level installation.";

            const string title = "VSTO Runtime Required";
            const MessageBoxButtons buttons = MessageBoxButtons.YesNoCancel;
            const MessageBoxIcon icon = MessageBoxIcon.Warning;

            // With a parent form, the box is owned by that form and stays above it. Without one,
            // Windows Forms makes the currently active window the owner.
            if (parentForm != null)
            {
                return MessageBox.Show(parentForm, message, title, buttons, icon);
            }
            else
            {
                return MessageBox.Show(message, title, buttons, icon);
            }
        }

        /// <summary>
        /// Shows a message box informing the user about the installation result
        /// </summary>
        /// <param name="success">Whether installation was successful</param>
        /// <param name="parentForm">Parent form for the message box</param>
        public static void ShowVSTORuntimeInstallationResult(bool success, Form parentForm = null)
        {
            string message;
            string title;
            MessageBoxIcon icon;

            // Only the flag decides which text is shown. When the caller passes
            // InstallVSTORuntime's return value, true already means the registry check passed
            // after installing.
            if (success)
            {
                message = "VSTO Runtime has been installed successfully.\n\n" +
                         "Please restart Outlook for the changes to take effect.";
                title = "Installation Complete";
                icon = MessageBoxIcon.Information;
            }
            else
            {
                message = "VSTO Runtime installation failed.\n\n" +
                         "Please download and install it manually from the Microsoft website.";
                title = "Installation Failed";
                icon = MessageBoxIcon.Error;
            }

            // Same ownership rule as in ShowVSTORuntimeRequiredDialog. The box offers only OK, so
            // there is nothing to return.
            if (parentForm != null)
            {
                MessageBox.Show(parentForm, message, title, MessageBoxButtons.OK, icon);
            }
            else
            {
                MessageBox.Show(message, title, MessageBoxButtons.OK, icon);
            }
        }

        /// <summary>
        /// Checks and validates VSTO manifest registration for the add-in
        /// </summary>
        /// <param name="addinName">Name of the add-in to check</param>
        /// <returns>Diagnostic information about manifest registration</returns>
        public static string CheckAndFixVSTOManifest(string addinName)
        {
            // One StringBuilder collects the whole report. CheckManifestForVersion appends to it
            // directly, so its lines, including the nested location and certificate reports,
            // appear in call order.
            var result = new System.Text.StringBuilder();
            
            try
            {
                result.AppendLine("=== VSTO Manifest Check and Fix ===");
                result.AppendLine($"Checking add-in: {addinName}");
                result.AppendLine();
                
                // Check common Office versions
                string[] officeVersions = { "16.0", "15.0", "14.0", "12.0" };
                
                // Versions are tried newest first, and all four are tried even after a hit.
                // foundAddin only decides whether the closing 'none found' line is written.
                bool foundAddin = false;
                foreach (string version in officeVersions)
                {
                    try
                    {
                        result.AppendLine($"Checking Office version: {version}");
                        // One candidate path inside CheckManifestForVersion does not contain the
                        // version number. A registration there is therefore found, reported and
                        // possibly rewritten on each of the four passes.
                        if (CheckManifestForVersion(addinName, version, result))
                        {
                            foundAddin = true;
                        }
                    }
                    catch (Exception versionEx)
                    {
                        // A failure in one version is logged, and the loop moves on to the next
                        // version.
                        result.AppendLine($"ERROR checking Office version {version}: {versionEx.Message}");
                    }
                }
                
                if (!foundAddin)
                {
                    // Written only when no hive and no path held a key for any version.
                    result.AppendLine("No registry entries found for any Office version.");
                }
            }
            catch (Exception ex)
            {
                // Reached only if something outside the per-version try throws, such as the header
                // lines. The stack trace goes into the report text.
                result.AppendLine($"ERROR: Exception during manifest check: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            // The closing banner is appended on every path, including after an exception, so the
            // report is always bracketed.
            result.AppendLine("\n=== End VSTO Manifest Check ===");
            return result.ToString();
        }
        
        /// <summary>
        /// Checks manifest registration for a specific Office version
        /// </summary>
        private static bool CheckManifestForVersion(string addinName, string officeVersion, System.Text.StringBuilder result)
        {
            // Returns true when at least one hive holds a key for the add-in under this version.
            // Every finding, warning and repair is written into result as it happens.
            bool foundAddin = false;
            
            try
            {
                // Check both HKLM and HKCU registrations
                var registryLocations = new[] { "CurrentUser", "LocalMachine" };
                
                // The user hive is checked before the machine hive. Each hive has its own try, so
                // a failure in the machine hive keeps the user findings already written.
                foreach (var location in registryLocations)
                {
                    try
                    {
                        result.AppendLine($"\n--- Checking {location} Registry for Office {officeVersion} ---");
                        
                        // The string only selects a hive object; both hives use the same three
                        // candidate paths.
                        var hive = location == "CurrentUser" ? Registry.CurrentUser : Registry.LocalMachine;
                        
                        // Check both 32-bit and 64-bit registry paths
                        var registryPaths = new[]
                        {
                            $@"SOFTWARE\Microsoft\Office\Outlook\Addins\{addinName}",
                            $@"SOFTWARE\Microsoft\Office\{officeVersion}\Outlook\Addins\{addinName}",
                            $@"SOFTWARE\Wow6432Node\Microsoft\Office\{officeVersion}\Outlook\Addins\{addinName}"
                        };
                        
                        // Candidates are tried in order: the version-free Outlook path, then the
                        // versioned path, then the versioned path under Wow6432Node. The break
                        // below stops at the first one that exists, so later paths in the same
                        // hive are never reported.
                        foreach (var registryPath in registryPaths)
                        {
                            // Opened read-only. Repairs reopen the key with write access, so a
                            // missing permission only fails the repair and not the reading.
                            using (var key = hive.OpenSubKey(registryPath, false))
                        {
                            if (key != null)
                            {
                                // Any existing key counts as found, even if it holds no Manifest
                                // value.
                                foundAddin = true;
                                result.AppendLine($"Found add-in registry key: {registryPath}");
                                
                                // Check Manifest value
                                var manifestValue = key.GetValue("Manifest");
                                if (manifestValue != null)
                                {
                                    // ToString also accepts a value stored as another registry
                                    // type. The checks below then work on its text form.
                                    string manifestPath = manifestValue.ToString();
                                    // The location and certificate reports just below both analyse
                                    // this value as read. They describe the path before any repair
                                    // made in this pass.
                                    result.AppendLine($"Current Manifest: {manifestPath}");
                                    
                                    // Check manifest location security
                                    result.AppendLine(CheckManifestLocation(manifestPath));
                                    
                                    // Check publisher certificate
                                    result.AppendLine(CheckPublisherCertificate(manifestPath));
                                    
                                    // Check if manifest path is valid
                                    bool isManifestValid = IsManifestPathValid(manifestPath);
                                    // Validity follows IsManifestPathValid: a well-formed web URL,
                                    // or an existing local file once the suffix and any file URL
                                    // prefix are stripped.
                                    result.AppendLine($"Manifest Valid: {isManifestValid}");
                                    if (!isManifestValid)
                                    {
                                        // Only an invalid path triggers the search for a relocated
                                        // copy. A valid path keeps its value and goes straight to
                                        // the suffix check.
                                        result.AppendLine("WARNING: Manifest path appears to be invalid");
                                        
                                        // Try to fix common path issues
                                        string fixedPath = FixManifestPath(manifestPath);
                                        // FixManifestPath returns the original text when it finds
                                        // nothing. The inequality test is what tells a real find
                                        // apart from no result.
                                        if (!string.IsNullOrEmpty(fixedPath) && fixedPath != manifestPath)
                                        {
                                            try
                                            {
                                                // Writing needs write access to the key. Under the
                                                // machine hive that normally needs elevation, and a
                                                // denial is logged instead of thrown.
                                                using (var writeKey = hive.OpenSubKey(registryPath, true))
                                                {
                                                    if (writeKey != null)
                                                    {
                                                        writeKey.SetValue("Manifest", fixedPath, RegistryValueKind.String);
                                                        result.AppendLine($"FIXED: Updated Manifest to: {fixedPath}");
                                                        // Carrying the repaired value forward matters.
                                                        // FixManifestPath always appends |vstolocal, so the
                                                        // suffix check below then passes and writes nothing
                                                        // more.
                                                        manifestPath = fixedPath;
                                                    }
                                                }
                                            }
                                            catch (Exception fixEx)
                                            {
                                                // A failed path write still lets the suffix check
                                                // run on the old value.
                                                result.AppendLine($"ERROR: Could not update Manifest: {fixEx.Message}");
                                            }
                                        }
                                    }
                                    
                                    // Check if manifest ends with |vstolocal
                                    if (!manifestPath.EndsWith("|vstolocal"))
                                    {
                                        // Reached for any value not ending in the suffix,
                                        // including a web URL. The suffix is then added to it as
                                        // well.
                                        result.AppendLine("WARNING: Manifest does not end with |vstolocal");
                                        
                                        // Fix by adding the suffix
                                        try
                                        {
                                            // A trailing bar gets only the word: 'C:\x\a.vsto|'
                                            // becomes 'C:\x\a.vsto|vstolocal' instead of gaining a
                                            // second bar. Any other value gets the full suffix.
                                            string fixedManifestPath = manifestPath.EndsWith("|") ? 
                                                manifestPath + "vstolocal" : 
                                                manifestPath + "|vstolocal";
                                            
                                            // This write reopens the key on its own, so it does
                                            // not depend on whether the path repair above
                                            // succeeded.
                                            using (var writeKey = hive.OpenSubKey(registryPath, true))
                                            {
                                                if (writeKey != null)
                                                {
                                                    writeKey.SetValue("Manifest", fixedManifestPath, RegistryValueKind.String);
                                                    result.AppendLine($"FIXED: Added |vstolocal suffix: {fixedManifestPath}");
                                                }
                                            }
                                        }
                                        catch (Exception fixEx)
                                        {
                                            result.AppendLine($"ERROR: Could not add |vstolocal suffix: {fixEx.Message}");
                                        }
                                    }
                                    else
                                    {
                                        // Written when the value already ends with the suffix,
                                        // either from the registry or after the path repair above.
                                        result.AppendLine("✓ Manifest correctly ends with |vstolocal");
                                    }
                                }
                                else
                                {
                                    // Without a Manifest value the path checks are skipped, but
                                    // LoadBehavior and Warmup are still read.
                                    result.AppendLine("WARNING: No Manifest value found");
                                }
                                
                                // Check LoadBehavior
                                var loadBehavior = key.GetValue("LoadBehavior");
                                if (loadBehavior != null)
                                {
                                    // Convert.ToInt32 accepts a DWORD or numeric text. Anything
                                    // else throws into the hive's catch below, which skips Warmup
                                    // and any later path in this hive.
                                    int behavior = Convert.ToInt32(loadBehavior);
                                    result.AppendLine($"LoadBehavior: {behavior} ({GetLoadBehaviorDescription(behavior)})");
                                    
                                    // Only 1 and 3 pass without the disabled warning.
                                    if (behavior != 1 && behavior != 3)
                                    {
                                        result.AppendLine("WARNING: LoadBehavior indicates add-in is disabled");
                                    }
                                }
                                
                                // Check Warmup
                                var warmup = key.GetValue("Warmup");
                                // Warmup is only echoed, never judged.
                                if (warmup != null)
                                {
                                    result.AppendLine($"Warmup: {warmup}");
                                }
                                
                                // Stops after the first matching path in this hive. The next hive
                                // is still checked, so a registration present in both hives is
                                // reported twice.
                                break;
                            }
                        }
                        }
                    }
                    catch (Exception locEx)
                    {
                        // Logs the failure and moves on to the next hive; findings already written
                        // for this hive stay in the report.
                        result.AppendLine($"ERROR: Exception checking {location} registry: {locEx.Message}");
                    }
                }
            }
            catch (Exception methodEx)
            {
                result.AppendLine($"ERROR: Exception in CheckManifestForVersion: {methodEx.Message}");
            }
            
            // Stays true if a key was found before a later exception, because the flag is set as
            // soon as a key opens.
            return foundAddin;
        }
        
        /// <summary>
        /// Gets the Office version being used
        /// </summary>
        private static string GetOfficeVersion()
        {
            // Returns the newest of the four versions whose Outlook key exists in the machine
            // hive, checking the plain path and then, on 64-bit Windows, the Wow6432Node path
            // before trying an older version. An empty string means none was found.
            try
            {
                // Try to detect Office version from registry
                var versions = new[] { "16.0", "15.0", "14.0", "12.0" };
                
                foreach (var version in versions)
                {
                    // Each probe has its own try, so one unreadable key does not stop the search.
                    try
                    {
                        using (var key = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Microsoft\Office\{version}\Outlook"))
                        {
                            if (key != null)
                            {
                                return version;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // Continue checking other versions
                    }
                    
                    // Also check 32-bit registry on 64-bit systems
                    if (Environment.Is64BitOperatingSystem)
                    {
                        // The Wow6432Node probe runs only when the plain path for this version was
                        // missing or threw.
                        try
                        {
                            using (var key = Registry.LocalMachine.OpenSubKey($@"SOFTWARE\Wow6432Node\Microsoft\Office\{version}\Outlook"))
                            {
                                if (key != null)
                                {
                                    return version;
                                }
                            }
                        }
                        catch (Exception)
                        {
                            // Continue checking other versions
                        }
                    }
                }
            }
            catch (Exception)
            {
                // If we can't detect, return empty string
            }
            
            // Empty means no version matched. Callers must treat it as unknown, not as a version
            // string.
            return string.Empty;
        }
        
        /// <summary>
        /// Checks if a manifest path appears to be valid
        /// </summary>
        private static bool IsManifestPathValid(string manifestPath)
        {
            // Null or empty counts as invalid before any parsing.
            if (string.IsNullOrEmpty(manifestPath))
                return false;
                
            try
            {
                // Every |vstolocal occurrence is removed, not only a trailing one, before the path
                // is judged.
                var cleanPath = manifestPath.Replace("|vstolocal", "");
                
                // Check if it's a URL
                if (cleanPath.StartsWith("http://") || cleanPath.StartsWith("https://"))
                {
                    // For URLs, we can't easily validate without making a web request
                    // Just check if it looks like a valid URL format
                    return Uri.TryCreate(cleanPath, UriKind.Absolute, out _);
                }
                
                // Check if it's a file:// URL
                if (cleanPath.StartsWith("file://"))
                {
                    cleanPath = new Uri(cleanPath).LocalPath; // Remove "file://" prefix and escapes
                }
                
                // Check if it's a valid file path
                return File.Exists(cleanPath);
            }
            catch
            {
                // A malformed file URL makes the Uri constructor throw, and File.Exists errors
                // land here too, so anything that cannot be parsed counts as invalid.
                return false;
            }
        }
        
        /// <summary>
        /// Attempts to fix common manifest path issues
        /// </summary>
        private static string FixManifestPath(string manifestPath)
        {
            // Null or empty is returned unchanged. The caller's IsNullOrEmpty test then treats it
            // as no repair.
            if (string.IsNullOrEmpty(manifestPath))
                return manifestPath;
                
            try
            {
                var cleanPath = manifestPath.Replace("|vstolocal", "");
                
                // If it's a URL, don't try to fix it
                if (cleanPath.StartsWith("http://") || cleanPath.StartsWith("https://"))
                {
                    // Web-hosted manifests are returned untouched, because there is no local file
                    // to search for.
                    return manifestPath;
                }
                
                // Remove file:// prefix if present
                if (cleanPath.StartsWith("file://"))
                {
                    // After this line, cleanPath is a plain Windows path, so its file name can be
                    // taken below.
                    cleanPath = new Uri(cleanPath).LocalPath;
                }
                
                // If the file doesn't exist, try to find it in common locations
                if (!File.Exists(cleanPath))
                {
                    // Only the file name is kept, so a file of that name anywhere below the search
                    // folders matches. For 'C:\old\a.vsto', any 'a.vsto' in them counts.
                    var filename = Path.GetFileName(cleanPath);
                    var commonLocations = new[]
                    {
                        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\AddIns",
                        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\AddIns",
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "ZalnoFen"),
                        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ZalnoFen")
                    };
                    
                    // Folders are searched in the order listed, skipping any that are missing.
                    // Within one folder, the first file the recursive listing returns wins.
                    foreach (var location in commonLocations)
                    {
                        if (Directory.Exists(location))
                        {
                            var foundFile = Directory.GetFiles(location, filename, SearchOption.AllDirectories).FirstOrDefault();
                            if (!string.IsNullOrEmpty(foundFile))
                            {
                                // The found file comes back as a plain path with |vstolocal
                                // appended, not as a file URL, whatever form the original took.
                                return foundFile + "|vstolocal";
                            }
                        }
                    }
                }
                
                // Reached when the file already exists or no copy was found. Returning the
                // original lets the caller's inequality test see that nothing changed.
                return manifestPath;
            }
            catch
            {
                // A search that hits an unreadable folder throws. That abandons the remaining
                // folders and returns the original value.
                return manifestPath; // Return original if we can't fix it
            }
        }
        
        /// <summary>
        /// Gets a human-readable description of LoadBehavior values
        /// </summary>
        private static string GetLoadBehaviorDescription(int loadBehavior)
        {
            // Values outside the eight listed map to Unknown. The text is for display only; the
            // disabled warning in CheckManifestForVersion tests the raw number.
            switch (loadBehavior)
            {
                case 0:
                    return "Disabled";
                case 1:
                    return "Enabled";
                case 2:
                    return "Disabled (Load on Demand)";
                case 3:
                    return "Enabled (Load on Demand)";
                case 8:
                    return "Disabled (Load on Demand - User)";
                case 9:
                    return "Enabled (Load on Demand - User)";
                case 16:
                    return "Disabled (Load on Demand - Machine)";
                case 17:
                    return "Enabled (Load on Demand - Machine)";
                default:
                    return "Unknown";
            }
        }

        /// <summary>
        /// Checks the security and accessibility of the manifest location
        /// </summary>
        /// <param name="manifestPath">Path to the manifest file</param>
        /// <returns>Diagnostic information about manifest location security</returns>
        public static string CheckManifestLocation(string manifestPath)
        {
            // Each kind of path ends its own way. Web URLs and UNC paths return early, rooted
            // local paths get existence and drive checks, and only local or unrooted paths reach
            // the folder-name checks at the end.
            var result = new System.Text.StringBuilder();
            
            try
            {
                result.AppendLine("=== Manifest Location Analysis ===");
                result.AppendLine($"Manifest Path: {manifestPath}");
                result.AppendLine();
                
                if (string.IsNullOrEmpty(manifestPath))
                {
                    result.AppendLine("ERROR: Manifest path is empty");
                    // The early return still lacks the closing banner that the normal path
                    // appends.
                    return result.ToString();
                }
                
                // Remove |vstolocal suffix for path checking
                string cleanPath = manifestPath.Replace("|vstolocal", "");
                
                // Check if it's an Internet URL
                if (cleanPath.StartsWith("http://") || cleanPath.StartsWith("https://"))
                {
                    // The prefix test runs on the text after removing the suffix, so a web
                    // manifest never reaches the file checks.
                    result.AppendLine("⚠️  WARNING: Manifest is hosted on the Internet");
                    result.AppendLine($"URL: {cleanPath}");
                    result.AppendLine("This may cause security issues and be blocked by Windows.");
                    result.AppendLine("Recommendation: Host the manifest on a local network share or local machine.");
                    return result.ToString();
                }
                
                // Check if it's a file:// URL
                if (cleanPath.StartsWith("file://"))
                {
                    cleanPath = new Uri(cleanPath).LocalPath;
                    result.AppendLine("Manifest uses file:// protocol");
                }
                
                // Check if it's a network share (UNC path)
                if (cleanPath.StartsWith(@"\\"))
                {
                    // UNC paths return from this branch, so they never get the cloud or temp
                    // folder checks below.
                    result.AppendLine("⚠️  WARNING: Manifest is on a network share (UNC path)");
                    result.AppendLine($"Network Path: {cleanPath}");
                    
                    // Try to check network accessibility
                    try
                    {
                        // On a share only the containing folder is tested, not the file itself.
                        if (Directory.Exists(Path.GetDirectoryName(cleanPath)))
                        {
                            result.AppendLine("✓ Network path is accessible");
                        }
                        else
                        {
                            result.AppendLine("❌ Network path is NOT accessible");
                            result.AppendLine("This will cause the add-in to fail to load.");
                        }
                    }
                    catch (Exception networkEx)
                    {
                        result.AppendLine($"❌ Error checking network path: {networkEx.Message}");
                    }
                    
                    result.AppendLine("Recommendation: Ensure network connectivity and proper permissions.");
                    return result.ToString();
                }
                
                // Check if it's a local drive
                if (Path.IsPathRooted(cleanPath))
                {
                    // IsPathRooted is also true for a path such as '\dir\a.vsto' that has no drive
                    // letter, and that still takes this branch.
                    result.AppendLine("✓ Manifest is on a local drive");
                    result.AppendLine($"Local Path: {cleanPath}");
                    
                    // Check if the path exists
                    try
                    {
                        if (File.Exists(cleanPath))
                        {
                            result.AppendLine("✓ Manifest file exists");
                        }
                        else
                        {
                            result.AppendLine("❌ Manifest file does NOT exist");
                            result.AppendLine("This will cause the add-in to fail to load.");
                        }
                    }
                    catch (Exception pathEx)
                    {
                        result.AppendLine($"❌ Error checking local path: {pathEx.Message}");
                    }
                    
                    // Check if it's on a network drive
                    try
                    {
                        // GetPathRoot gives the drive root, for example 'D:\' for 'D:\x\a.vsto'.
                        // DriveInfo then reports whether Windows sees that drive as fixed,
                        // network, removable and so on.
                        string drivePath = Path.GetPathRoot(cleanPath);
                        if (!string.IsNullOrEmpty(drivePath))
                        {
                            var driveInfo = new DriveInfo(drivePath);
                            result.AppendLine($"Drive Type: {driveInfo.DriveType}");
                            
                            if (driveInfo.DriveType == DriveType.Network)
                            {
                                result.AppendLine("⚠️  WARNING: Drive is mapped to a network location");
                                result.AppendLine("This may cause security issues and be blocked by Windows.");
                            }
                            else if (driveInfo.DriveType == DriveType.Removable)
                            {
                                result.AppendLine("⚠️  WARNING: Drive is removable (USB, etc.)");
                                result.AppendLine("This may cause issues if the drive is not always available.");
                            }
                        }
                    }
                    catch (Exception driveEx)
                    {
                        result.AppendLine($"Error checking drive type: {driveEx.Message}");
                    }
                }
                else
                {
                    // Relative paths land here. They still go through the folder-name checks
                    // below.
                    result.AppendLine("❌ ERROR: Manifest path is not a valid absolute path");
                    result.AppendLine("This will cause the add-in to fail to load.");
                }
                
                // Additional security checks
                string lowerPath = cleanPath.ToLower();
                
                // Check for suspicious locations
                if (lowerPath.Contains("onedrive") || lowerPath.Contains("dropbox") || lowerPath.Contains("google drive"))
                {
                    // The folder-name tests match substrings of the lower-cased path, so these
                    // words anywhere in the path trigger the warning.
                    result.AppendLine("⚠️  WARNING: Manifest appears to be in a cloud storage folder");
                    result.AppendLine("Cloud storage folders may cause security issues and be blocked by Windows.");
                    result.AppendLine("Recommendation: Move the manifest to a local folder.");
                }
                
                // Same substring rule. Both warnings can appear for one path.
                if (lowerPath.Contains("temp") || lowerPath.Contains("tmp"))
                {
                    result.AppendLine("⚠️  WARNING: Manifest appears to be in a temporary folder");
                    result.AppendLine("Temporary folders may be cleaned up, causing the add-in to fail.");
                    result.AppendLine("Recommendation: Move the manifest to a permanent location.");
                }
            }
            catch (Exception ex)
            {
                // The stack trace goes into the report so the caller sees where the analysis
                // stopped.
                result.AppendLine($"ERROR: Exception during location analysis: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            result.AppendLine("\n=== End Manifest Location Analysis ===");
            return result.ToString();
        }

        /// <summary>
        /// Checks if a file or directory path is accessible and has proper permissions
        /// </summary>
        /// <param name="path">Path to check</param>
        /// <returns>Accessibility analysis results</returns>
        public static string CheckPathAccessibility(string path)
        {
            // Runs the existence, readability and share checks in that order. A missing path stops
            // after the existence step, but a read failure still lets the share check run.
            var result = new System.Text.StringBuilder();
            
            try
            {
                result.AppendLine("=== Path Accessibility Analysis ===");
                result.AppendLine($"Path: {path}");
                result.AppendLine();
                
                if (string.IsNullOrEmpty(path))
                {
                    result.AppendLine("ERROR: Path is empty");
                    return result.ToString();
                }
                
                // Check if path exists
                try
                {
                    // Files are tested before directories. A file reports its size and read-only
                    // flag, while a directory reports only its time and attributes.
                    if (File.Exists(path))
                    {
                        result.AppendLine("✓ File exists");
                        var fileInfo = new FileInfo(path);
                        result.AppendLine($"File Size: {fileInfo.Length} bytes");
                        result.AppendLine($"Last Modified: {fileInfo.LastWriteTime}");
                        result.AppendLine($"Attributes: {fileInfo.Attributes}");
                        
                        // Check if file is read-only
                        if (fileInfo.IsReadOnly)
                        {
                            result.AppendLine("⚠️  WARNING: File is read-only");
                        }
                    }
                    else if (Directory.Exists(path))
                    {
                        result.AppendLine("✓ Directory exists");
                        var dirInfo = new DirectoryInfo(path);
                        result.AppendLine($"Last Modified: {dirInfo.LastWriteTime}");
                        result.AppendLine($"Attributes: {dirInfo.Attributes}");
                    }
                    else
                    {
                        // Returns early, so no read or share check runs for a path that does not
                        // exist.
                        result.AppendLine("❌ Path does not exist");
                        return result.ToString();
                    }
                }
                catch (Exception existsEx)
                {
                    // A failure while probing existence also ends the analysis, because the later
                    // checks would fail the same way.
                    result.AppendLine($"❌ Error checking path existence: {existsEx.Message}");
                    return result.ToString();
                }
                
                // Check read permissions
                try
                {
                    // Opening a read stream and closing it straight away is the readability test;
                    // no bytes are read.
                    using (var fileStream = File.OpenRead(path))
                    {
                        result.AppendLine("✓ File is readable");
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // Access denial is reported apart from other read errors, which carry their
                    // own message.
                    result.AppendLine("❌ ERROR: Access denied - insufficient permissions");
                }
                catch (Exception readEx)
                {
                    result.AppendLine($"❌ ERROR: Cannot read file - {readEx.Message}");
                }
                
                // Check if it's on a network share
                try
                {
                    // GetFullPath resolves a relative path against the current directory first, so
                    // the share test sees the absolute form.
                    if (Path.GetFullPath(path).StartsWith(@"\\"))
                    {
                        result.AppendLine("⚠️  WARNING: Path is on a network share");
                        result.AppendLine("Network paths may cause security issues and be blocked by Windows.");
                    }
                }
                catch (Exception networkEx)
                {
                    result.AppendLine($"Error checking network status: {networkEx.Message}");
                }
            }
            catch (Exception ex)
            {
                result.AppendLine($"ERROR: Exception during accessibility analysis: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            result.AppendLine("\n=== End Path Accessibility Analysis ===");
            return result.ToString();
        }

        /// <summary>
        /// Checks if the publisher certificate is valid and trusted
        /// </summary>
        /// <param name="manifestPath">Path to the manifest file</param>
        /// <returns>Certificate validation results</returns>
        public static string CheckPublisherCertificate(string manifestPath)
        {
            // Strips the suffix and any file URL, refuses web and missing files, then reads the
            // signer certificate. It reports the certificate's dates and whether either Trusted
            // Publishers store holds it.
            var result = new System.Text.StringBuilder();
            
            try
            {
                result.AppendLine("=== Publisher Certificate Analysis ===");
                result.AppendLine($"Manifest Path: {manifestPath}");
                result.AppendLine();
                
                if (string.IsNullOrEmpty(manifestPath))
                {
                    result.AppendLine("ERROR: Manifest path is empty");
                    return result.ToString();
                }
                
                // Remove |vstolocal suffix and file:// prefix
                string cleanPath = manifestPath.Replace("|vstolocal", "");
                if (cleanPath.StartsWith("file://"))
                {
                    cleanPath = new Uri(cleanPath).LocalPath;
                }
                
                // Check if it's an Internet URL
                if (cleanPath.StartsWith("http://") || cleanPath.StartsWith("https://"))
                {
                    result.AppendLine("⚠️  WARNING: Cannot check certificate for Internet-hosted manifests");
                    result.AppendLine("Certificate validation for Internet manifests requires additional tools.");
                    result.AppendLine("Recommendation: Download and check the manifest locally.");
                    return result.ToString();
                }
                
                // A missing file ends the report here, since there is nothing to read a signature
                // from.
                if (!File.Exists(cleanPath))
                {
                    result.AppendLine("❌ ERROR: Manifest file does not exist");
                    result.AppendLine("Cannot check certificate for non-existent file.");
                    return result.ToString();
                }
                
                // Check certificate using X509 certificate validation
                try
                {
                    result.AppendLine("Checking Authenticode signature...");
                    
                    // Try to get certificate from the file
                    var certificate = GetCertificateFromFile(cleanPath);
                    
                    // A null certificate covers both an unsigned file and any failure to read one,
                    // because GetCertificateFromFile swallows its errors.
                    if (certificate != null)
                    {
                        result.AppendLine("✓ File is digitally signed");
                        result.AppendLine($"Certificate Subject: {certificate.Subject}");
                        result.AppendLine($"Certificate Issuer: {certificate.Issuer}");
                        result.AppendLine($"Certificate Serial Number: {certificate.SerialNumber}");
                        result.AppendLine($"Certificate Thumbprint: {certificate.Thumbprint}");
                        result.AppendLine($"Valid From: {certificate.NotBefore}");
                        result.AppendLine($"Valid To: {certificate.NotAfter}");
                        
                        // Check certificate validity
                        var now = DateTime.Now;
                        // DateTime.Now is compared with NotBefore and NotAfter, which the
                        // certificate class reports in local time, so the window is judged on the
                        // machine's clock.
                        if (now < certificate.NotBefore)
                        {
                            result.AppendLine("⚠️  WARNING: Certificate is not yet valid");
                            result.AppendLine($"Certificate becomes valid on: {certificate.NotBefore}");
                        }
                        else if (now > certificate.NotAfter)
                        {
                            result.AppendLine("❌ ERROR: Certificate has EXPIRED");
                            result.AppendLine($"Certificate expired on: {certificate.NotAfter}");
                            result.AppendLine("This will cause the add-in to fail to load.");
                        }
                        else
                        {
                            result.AppendLine("✓ Certificate is valid and not expired");
                            
                            // Check if certificate is close to expiration
                            var daysUntilExpiry = (certificate.NotAfter - now).TotalDays;
                            // The day count is fractional and the message truncates it: 12.7 days
                            // left shows as 12 days. Anything under 30 days warns.
                            if (daysUntilExpiry < 30)
                            {
                                result.AppendLine($"⚠️  WARNING: Certificate expires in {(int)daysUntilExpiry} days");
                                result.AppendLine("Consider renewing the certificate soon.");
                            }
                        }
                        
                        // Check if certificate is in trusted publishers store
                        result.AppendLine("\n--- Trusted Publishers Check ---");
                        // Trust is judged only by a thumbprint match in the stores. No chain
                        // building or revocation check happens here.
                        bool isTrusted = IsCertificateInTrustedPublishers(certificate);
                        
                        if (isTrusted)
                        {
                            result.AppendLine("✓ Certificate is in Trusted Publishers store");
                        }
                        else
                        {
                            result.AppendLine("⚠️  WARNING: Certificate is NOT in Trusted Publishers store");
                            result.AppendLine("This may cause the add-in to be blocked by Windows.");
                            result.AppendLine("Recommendation: Add the certificate to Trusted Publishers or use a trusted CA certificate.");
                        }
                    }
                    else
                    {
                        // Reached whenever no certificate could be read, which includes signed
                        // files whose signature could not be parsed.
                        result.AppendLine("❌ ERROR: File is NOT digitally signed");
                        result.AppendLine("Unsigned VSTO add-ins will be blocked by Windows.");
                        result.AppendLine("Recommendation: Sign the add-in with a valid certificate.");
                    }
                }
                catch (Exception certEx)
                {
                    // Only the certificate step failed. The closing banner is still appended by
                    // the outer code.
                    result.AppendLine($"❌ ERROR: Failed to check certificate: {certEx.Message}");
                    result.AppendLine($"Stack Trace: {certEx.StackTrace}");
                }
            }
            catch (Exception ex)
            {
                result.AppendLine($"ERROR: Exception during certificate analysis: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            result.AppendLine("\n=== End Publisher Certificate Analysis ===");
            return result.ToString();
        }

        /// <summary>
        /// Clears the ClickOnce application cache by deleting all cached versions
        /// </summary>
        /// <returns>Results of the cache clearing operation</returns>
        public static string ClearClickOnceCache()
        {
            var result = new System.Text.StringBuilder();
            
            // Measures the cache, deletes its contents, then measures again. Counts and sizes are
            // taken before deletion so the report can show what was freed.
            try
            {
                result.AppendLine("=== ClickOnce Cache Clearing ===");
                result.AppendLine();
                
                // Get the ClickOnce cache directory path
                string cachePath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "Apps", "2.0");
                
                // The path is the per-user ClickOnce store, Apps\2.0 under local application data,
                // so other users' caches are untouched.
                result.AppendLine($"ClickOnce Cache Path: {cachePath}");
                result.AppendLine();
                
                if (!Directory.Exists(cachePath))
                {
                    // An absent store counts as already clear and returns before any measuring.
                    result.AppendLine("✓ ClickOnce cache directory does not exist");
                    result.AppendLine("No cache to clear.");
                    return result.ToString();
                }
                
                // Get cache size before deletion
                long cacheSizeBefore = GetDirectorySize(cachePath);
                // GetDirectorySize returns 0 when listing fails, so a 0 here can also mean the
                // tree could not be read.
                result.AppendLine($"Cache size before clearing: {FormatBytes(cacheSizeBefore)}");
                result.AppendLine();
                
                // Count files and directories
                int fileCount = Directory.GetFiles(cachePath, "*", SearchOption.AllDirectories).Length;
                // Listing the whole tree can throw on an unreadable subfolder. That lands in the
                // outer catch before anything is deleted.
                int dirCount = Directory.GetDirectories(cachePath, "*", SearchOption.AllDirectories).Length;
                
                result.AppendLine($"Files before clearing: {fileCount}");
                result.AppendLine($"Directories before clearing: {dirCount}");
                result.AppendLine();
                
                // Clear the cache
                result.AppendLine("Clearing ClickOnce cache...");
                
                // DeleteDirectoryContents leaves the root folder in place and returns false if any
                // single item failed. A partial clear therefore reports as failure even if most
                // files are gone.
                bool success = DeleteDirectoryContents(cachePath, result);
                
                if (success)
                {
                    result.AppendLine("✓ ClickOnce cache cleared successfully");
                    
                    // Verify cache is cleared
                    if (Directory.Exists(cachePath))
                    {
                        // The root normally survives, so this is the usual branch. Freed space is
                        // before minus after: 250 MB before and 10 MB left reports 240 MB.
                        int remainingFiles = Directory.GetFiles(cachePath, "*", SearchOption.AllDirectories).Length;
                        int remainingDirs = Directory.GetDirectories(cachePath, "*", SearchOption.AllDirectories).Length;
                        long cacheSizeAfter = GetDirectorySize(cachePath);
                        
                        result.AppendLine($"Files after clearing: {remainingFiles}");
                        result.AppendLine($"Directories after clearing: {remainingDirs}");
                        result.AppendLine($"Cache size after clearing: {FormatBytes(cacheSizeAfter)}");
                        result.AppendLine($"Space freed: {FormatBytes(cacheSizeBefore - cacheSizeAfter)}");
                    }
                    else
                    {
                        // Reached only if something else removed the root folder in the meantime,
                        // since the deletion step never removes it.
                        result.AppendLine("✓ Cache directory completely removed");
                        result.AppendLine($"Space freed: {FormatBytes(cacheSizeBefore)}");
                    }
                    
                    result.AppendLine();
                    result.AppendLine("IMPORTANT: You may need to restart Outlook for changes to take effect.");
                    result.AppendLine("The next time you start Outlook, ClickOnce will rebuild the cache as needed.");
                }
                else
                {
                    result.AppendLine("❌ ERROR: Failed to clear ClickOnce cache completely");
                    result.AppendLine("Some files may be in use or locked by running applications.");
                    result.AppendLine("Try closing Outlook and other Office applications, then run this again.");
                }
            }
            catch (Exception ex)
            {
                // The stack trace goes into the report, and the banner below is still appended.
                result.AppendLine($"❌ ERROR: Exception during cache clearing: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            result.AppendLine("\n=== End ClickOnce Cache Clearing ===");
            return result.ToString();
        }

        /// <summary>
        /// Checks installed .NET Framework and .NET Core/.NET 5+ versions
        /// </summary>
        /// <returns>Diagnostic information about installed .NET versions</returns>
        public static string CheckDotNetVersions()
        {
            var result = new System.Text.StringBuilder();
            
            // Three sections are written in a fixed order. Each helper catches its own errors, so
            // one failing section leaves the others in the report.
            try
            {
                result.AppendLine("=== .NET Framework and .NET Core/.NET 5+ Version Check ===");
                result.AppendLine();
                
                // Check .NET Framework versions
                result.AppendLine("--- .NET Framework Versions ---");
                CheckDotNetFrameworkVersions(result);
                
                result.AppendLine();
                
                // Check .NET Core/.NET 5+ versions
                result.AppendLine("--- .NET Core/.NET 5+ Versions ---");
                CheckDotNetCoreVersions(result);
                
                result.AppendLine();
                
                // Check add-in specific .NET requirements
                result.AppendLine("--- Add-in .NET Requirements ---");
                CheckAddinDotNetRequirements(result);
            }
            catch (Exception ex)
            {
                result.AppendLine($"❌ ERROR: Exception during .NET version check: {ex.Message}");
                result.AppendLine($"Stack Trace: {ex.StackTrace}");
            }
            
            result.AppendLine("\n=== End .NET Version Check ===");
            return result.ToString();
        }

        /// <summary>
        /// Checks .NET Framework versions installed on the system
        /// </summary>
        private static void CheckDotNetFrameworkVersions(System.Text.StringBuilder result)
        {
            try
            {
                // Check .NET Framework 4.x versions
                try
                {
                    // The Release value under v4\Full identifies the installed 4.x build. A key
                    // that exists but has no Release is reported as not installed.
                    using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full\"))
                    {
                        if (key != null)
                        {
                            var release = key.GetValue("Release");
                            if (release != null)
                            {
                                int releaseKey = Convert.ToInt32(release);
                                // The number goes through the threshold table in
                                // GetDotNetFrameworkVersionFromRelease. For example, a Release of
                                // 528049 maps to 4.8.
                                string version = GetDotNetFrameworkVersionFromRelease(releaseKey);
                                result.AppendLine($"✓ .NET Framework {version} - INSTALLED (Release: {releaseKey})");
                                
                                // Check for .NET 4.8 specifically
                                if (version == "4.8")
                                {
                                    // Only an exact '4.8' adds this line; 4.8.1 and 'Unknown' get
                                    // just the line above.
                                    result.AppendLine("✓ .NET Framework 4.8 - INSTALLED");
                                }
                            }
                            else
                            {
                                result.AppendLine("❌ .NET Framework 4.x - NOT INSTALLED");
                            }
                        }
                        else
                        {
                            result.AppendLine("❌ .NET Framework 4.x - NOT INSTALLED");
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.AppendLine($"Error checking .NET Framework 4.x: {ex.Message}");
                }
                
                // Check other .NET Framework versions (3.5, 3.0, 2.0, 1.x)
                string[] legacyVersions = { "1.0", "1.1", "2.0", "3.0", "3.5" };
                
                foreach (var version in legacyVersions)
                {
                    // Older versions are judged only by whether an NDP key named after the version
                    // exists in the machine hive.
                    if (IsDotNetFrameworkInstalled(version))
                    {
                        result.AppendLine($"✓ .NET Framework {version} - INSTALLED");
                    }
                    else
                    {
                        result.AppendLine($"❌ .NET Framework {version} - NOT INSTALLED");
                    }
                }
            }
            catch (Exception ex)
            {
                result.AppendLine($"Error checking .NET Framework versions: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks .NET Core/.NET 5+ versions installed on the system
        /// </summary>
        private static void CheckDotNetCoreVersions(System.Text.StringBuilder result)
        {
            try
            {
                // Check common .NET Core/.NET 5+ installation paths
                string[] dotnetPaths = {
                    @"C:\Program Files\dotnet\shared\Microsoft.NETCore.App",
                    @"C:\Program Files (x86)\dotnet\shared\Microsoft.NETCore.App"
                };
                
                bool foundAnyDotNetCore = false;
                
                // Only the two fixed install folders on drive C are scanned. Each subfolder name
                // under Microsoft.NETCore.App is listed as a version, sorted as text.
                foreach (string dotnetPath in dotnetPaths)
                {
                    if (Directory.Exists(dotnetPath))
                    {
                        string[] versions = Directory.GetDirectories(dotnetPath)
                            .Select(d => Path.GetFileName(d))
                            .OrderBy(v => v)
                            .ToArray();
                        
                        if (versions.Length > 0)
                        {
                            // Set only when a folder holds at least one subfolder; an existing but
                            // empty folder counts as nothing found.
                            foundAnyDotNetCore = true;
                            result.AppendLine($"✓ .NET Core/.NET 5+ versions found in {dotnetPath}:");
                            foreach (var version in versions)
                            {
                                result.AppendLine($"  - {version}");
                            }
                        }
                    }
                }
                
                if (!foundAnyDotNetCore)
                {
                    result.AppendLine("❌ No .NET Core/.NET 5+ versions found");
                }
                
                // Also check for dotnet CLI
                try
                {
                    // Runs the dotnet CLI found on the PATH. If it is not found, Start throws, and
                    // the catch reports that without touching the folder listing above.
                    using (var process = new System.Diagnostics.Process
                    {
                        StartInfo = new System.Diagnostics.ProcessStartInfo
                        {
                            FileName = "dotnet",
                            Arguments = "--list-runtimes",
                            UseShellExecute = false,
                            RedirectStandardOutput = true,
                            CreateNoWindow = true
                        }
                    })
                    {
                        process.Start();
                        // Output is read to the end before WaitForExit, so a full redirected pipe
                        // cannot stall the child while this thread waits for it to exit.
                        string output = process.StandardOutput.ReadToEnd();
                        process.WaitForExit();
                    
                        // Only a zero exit code with some output is reported. A nonzero exit adds
                        // nothing to the report.
                        if (process.ExitCode == 0 && !string.IsNullOrEmpty(output))
                        {
                            result.AppendLine();
                            result.AppendLine("--- .NET Runtimes (via dotnet --list-runtimes) ---");
                            result.AppendLine(output);
                        }
                    }
                }
                catch (Exception ex)
                {
                    result.AppendLine($"Could not run 'dotnet --list-runtimes': {ex.Message}");
                }
            }
            catch (Exception ex)
            {
                result.AppendLine($"Error checking .NET Core versions: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks .NET requirements for the add-in
        /// </summary>
        private static void CheckAddinDotNetRequirements(System.Text.StringBuilder result)
        {
            // Looks for assemblies of the add-in under four folders beneath the roaming and local
            // application data roots, and reports the target framework each one declares.
            try
            {
                // Check if we can find the add-in files to determine .NET requirements
                string[] searchPaths = {
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Microsoft\AddIns",
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Microsoft\AddIns",
                    Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CRM Together",
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\CRM Together"
                };
                
                bool foundAddin = false;
                
                foreach (string searchPath in searchPaths)
                {
                    if (Directory.Exists(searchPath))
                    {
                        // The filter is a case-sensitive substring test on the full path. A DLL
                        // counts when ZalnoFen or LannoRix appears in its file name or in any
                        // folder name.
                        var dllFiles = Directory.GetFiles(searchPath, "*.dll", SearchOption.AllDirectories)
                            .Where(f => f.Contains("ZalnoFen") || f.Contains("LannoRix"))
                            .ToArray();
                        
                        foreach (var dllFile in dllFiles)
                        {
                            foundAddin = true;
                            result.AppendLine($"Found add-in file: {dllFile}");
                            
                            try
                            {
                                // Get assembly information
                                var assembly = System.Reflection.Assembly.ReflectionOnlyLoadFrom(dllFile);
                                // ReflectionOnlyLoadFrom loads the file for inspection without
                                // running it. Attribute data is read without creating attribute
                                // instances, and the type is matched by its short name only.
                                var targetFramework = assembly.GetCustomAttributesData()
                                    .FirstOrDefault(a => a.AttributeType.Name == "TargetFrameworkAttribute");
                                
                                if (targetFramework != null)
                                {
                                    // The first constructor argument of TargetFrameworkAttribute
                                    // is the framework name string the assembly was built against.
                                    result.AppendLine($"  Target Framework: {targetFramework.ConstructorArguments[0].Value}");
                                }
                                else
                                {
                                    result.AppendLine($"  Target Framework: Could not determine");
                                }
                            }
                            catch (Exception ex)
                            {
                                // A file that is not a managed assembly, or that cannot be loaded
                                // for another reason, is reported per file, and the loop goes on.
                                result.AppendLine($"  Error reading assembly: {ex.Message}");
                            }
                        }
                    }
                }
                
                if (!foundAddin)
                {
                    // Written when no folder held a matching DLL, including when none of the
                    // folders exist.
                    result.AppendLine("No add-in files found to check .NET requirements");
                }
            }
            catch (Exception ex)
            {
                result.AppendLine($"Error checking add-in .NET requirements: {ex.Message}");
            }
        }

        /// <summary>
        /// Checks if a specific .NET Framework version is installed
        /// </summary>
        private static bool IsDotNetFrameworkInstalled(string version)
        {
            try
            {
                // Builds the key name from the version text; for '3.5' that is NDP\v3.5. Only the
                // key's existence is tested, not any value inside it.
                string registryPath = $@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v{version}";
                using (var key = Registry.LocalMachine.OpenSubKey(registryPath))
                {
                    return key != null;
                }
            }
            catch
            {
                // A registry error counts as not installed.
                return false;
            }
        }

        /// <summary>
        /// Gets .NET Framework version from release number
        /// </summary>
        private static string GetDotNetFrameworkVersionFromRelease(int release)
        {
            // Based on known .NET Framework release numbers
            if (release >= 533320)
            {
                // Thresholds are tested from highest down, and the first one reached wins, so the
                // order must stay descending. For example, 461814 fails both 4.8 tests and maps to
                // 4.7.2.
                return "4.8.1"; // .NET Framework 4.8.1
            }
            else if (release >= 528040)
            {
                return "4.8"; // .NET Framework 4.8
            }
            else if (release >= 461808)
            {
                return "4.7.2"; // .NET Framework 4.7.2
            }
            else if (release >= 461308)
            {
                return "4.7.1"; // .NET Framework 4.7.1
            }
            else if (release >= 460798)
            {
                return "4.7"; // .NET Framework 4.7
            }
            else if (release >= 394802)
            {
                return "4.6.2"; // .NET Framework 4.6.2
            }
            else if (release >= 394254)
            {
                return "4.6.1"; // .NET Framework 4.6.1
            }
            else if (release >= 393295)
            {
                return "4.6"; // .NET Framework 4.6
            }
            else if (release >= 379893)
            {
                return "4.5.2"; // .NET Framework 4.5.2
            }
            else if (release >= 378675)
            {
                return "4.5.1"; // .NET Framework 4.5.1
            }
            else if (release >= 378389)
            {
                return "4.5"; // .NET Framework 4.5
            }
            else
            {
                // Values below the lowest threshold, including zero and negative numbers, map to
                // Unknown.
                return "Unknown";
            }
        }

        /// <summary>
        /// Safely gets the total size of a directory
        /// </summary>
        /// <param name="directoryPath">Path to the directory</param>
        /// <returns>Size in bytes</returns>
        private static long GetDirectorySize(string directoryPath)
        {
            try
            {
                // A missing folder counts as zero bytes.
                if (!Directory.Exists(directoryPath))
                    return 0;
                
                long size = 0;
                // The whole tree is listed up front, so one inaccessible subfolder makes GetFiles
                // throw and the total becomes 0. A single unreadable file is simply left out of
                // the sum.
                var files = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
                
                foreach (var file in files)
                {
                    try
                    {
                        var fileInfo = new FileInfo(file);
                        size += fileInfo.Length;
                    }
                    catch
                    {
                        // Ignore access denied errors for individual files
                    }
                }
                
                return size;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Formats bytes into human-readable format
        /// </summary>
        /// <param name="bytes">Number of bytes</param>
        /// <returns>Formatted string (e.g., "1.5 MB")</returns>
        private static string FormatBytes(long bytes)
        {
            string[] sizes = { "B", "KB", "MB", "GB", "TB" };
            int order = 0;
            decimal size = bytes;
            
            // Divides by 1024 while the next unit would round to at least 1: 600 bytes becomes
            // '0.6 KB' and 1536 becomes '1.5 KB'. Math.Round on a decimal rounds halves to even,
            // so 512 stays '512.0 B'.
            while (Math.Round(size / 1024) >= 1)
            {
                size = size / 1024;
                order++;
            }
            
            // The n1 format follows the current culture, adding group separators and one decimal
            // place.
            return $"{size:n1} {sizes[order]}";
        }

        /// <summary>
        /// Safely deletes all contents of a directory
        /// </summary>
        /// <param name="directoryPath">Path to the directory</param>
        /// <param name="result">String builder to append results to</param>
        /// <returns>True if successful, false otherwise</returns>
        private static bool DeleteDirectoryContents(string directoryPath, System.Text.StringBuilder result)
        {
            try
            {
                // A missing folder means nothing to delete and counts as success. The root folder
                // is never deleted, only what is inside it.
                if (!Directory.Exists(directoryPath))
                    return true;
                
                bool success = true;
                int deletedFiles = 0;
                int deletedDirs = 0;
                int failedFiles = 0;
                int failedDirs = 0;
                
                // First, try to delete all files
                var files = Directory.GetFiles(directoryPath, "*", SearchOption.AllDirectories);
                // Files go first so that the folders are empty when their turn comes. Each failure
                // is logged, counted and clears success, but the loop continues.
                foreach (var file in files)
                {
                    try
                    {
                        File.Delete(file);
                        deletedFiles++;
                    }
                    catch (Exception ex)
                    {
                        result.AppendLine($"Warning: Could not delete file {file}: {ex.Message}");
                        failedFiles++;
                        success = false;
                    }
                }
                
                // Then, try to delete all directories (from deepest to shallowest)
                var directories = Directory.GetDirectories(directoryPath, "*", SearchOption.AllDirectories)
                    .OrderByDescending(d => d.Length) // Sort by length to delete deepest first
                    .ToArray();
                
                // Sorting by descending path length puts every child before its parent, because a
                // child's path extends its parent's. Directory.Delete without recursion fails on a
                // folder that still holds a file that could not be removed.
                foreach (var dir in directories)
                {
                    try
                    {
                        Directory.Delete(dir);
                        deletedDirs++;
                    }
                    catch (Exception ex)
                    {
                        result.AppendLine($"Warning: Could not delete directory {dir}: {ex.Message}");
                        failedDirs++;
                        success = false;
                    }
                }
                
                // The totals are written whether or not anything failed. The failure line is added
                // only when a count is nonzero.
                result.AppendLine($"Deleted {deletedFiles} files and {deletedDirs} directories");
                if (failedFiles > 0 || failedDirs > 0)
                {
                    result.AppendLine($"Failed to delete {failedFiles} files and {failedDirs} directories");
                }
                
                return success;
            }
            catch (Exception ex)
            {
                result.AppendLine($"Error deleting directory contents: {ex.Message}");
                // Reached when listing the tree itself fails, before any deletion, so nothing has
                // been removed.
                return false;
            }
        }

        /// <summary>
        /// Gets certificate information from a file
        /// </summary>
        /// <param name="filePath">Path to the file</param>
        /// <returns>X509Certificate2 object or null if no certificate found</returns>
        private static System.Security.Cryptography.X509Certificates.X509Certificate2 GetCertificateFromFile(string filePath)
        {
            try
            {
                // A deployment manifest is signed inside its XML: the certificate is in the signature's KeyInfo
                if (filePath.EndsWith(".vsto", StringComparison.OrdinalIgnoreCase) || filePath.EndsWith(".manifest", StringComparison.OrdinalIgnoreCase))
                {
                    // Takes the first X509Certificate element in the XML-DSig namespace anywhere
                    // in the document. If there is none, the file is treated as unsigned and null
                    // is returned.
                    var manifest = new System.Xml.XmlDocument();
                    manifest.Load(filePath);
                    var certificateNode = manifest.GetElementsByTagName("X509Certificate", "http://www.w3.org/2000/09/xmldsig#")[0];
                    // The element text is base64 certificate data. Bad base64 or bad certificate
                    // bytes throw and end in the null return.
                    return certificateNode == null ? null : new System.Security.Cryptography.X509Certificates.X509Certificate2(Convert.FromBase64String(certificateNode.InnerText));
                }

                // Try to load certificate from file (if it's a signed executable/DLL)
                var certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(filePath);
                // For other files, this constructor reads the signer certificate of a signed
                // binary, or parses the file as a certificate. Anything else throws, which gives
                // null.
                return certificate;
            }
            catch (Exception)
            {
                // File is not signed or doesn't contain a valid certificate
                return null;
            }
        }

        /// <summary>
        /// Checks if a certificate is in the Trusted Publishers store
        /// </summary>
        /// <param name="certificate">Certificate to check</param>
        /// <returns>True if certificate is trusted, false otherwise</returns>
        private static bool IsCertificateInTrustedPublishers(System.Security.Cryptography.X509Certificates.X509Certificate2 certificate)
        {
            try
            {
                // Check in CurrentUser Trusted Publishers store
                using (var store = new System.Security.Cryptography.X509Certificates.X509Store(
                    System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher,
                    System.Security.Cryptography.X509Certificates.StoreLocation.CurrentUser))
                {
                    // Opened read-only. The user store is checked before the machine store, and
                    // the first hit returns true.
                    store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                    // The final false argument matches certificates whether or not they currently
                    // validate. An expired certificate, or one with an untrusted chain, still
                    // counts when its thumbprint is present.
                    if (store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, 
                        certificate.Thumbprint, false).Count > 0)
                    {
                        return true;
                    }
                }
                
                // Check in LocalMachine Trusted Publishers store
                using (var store = new System.Security.Cryptography.X509Certificates.X509Store(
                    System.Security.Cryptography.X509Certificates.StoreName.TrustedPublisher,
                    System.Security.Cryptography.X509Certificates.StoreLocation.LocalMachine))
                {
                    // Reached only when the user store held no match.
                    store.Open(System.Security.Cryptography.X509Certificates.OpenFlags.ReadOnly);
                    if (store.Certificates.Find(System.Security.Cryptography.X509Certificates.X509FindType.FindByThumbprint, 
                        certificate.Thumbprint, false).Count > 0)
                    {
                        return true;
                    }
                }
                
                return false;
            }
            catch (Exception)
            {
                // An exception from either store ends the search with false, even if the machine
                // store was not checked yet.
                return false;
            }
        }
    }
}
