/*
 * Collects static helpers that inspect and adjust the Outlook add-in environment: file checks on
 * install and log folders, registry lookups for the Office, Outlook, WebView2 and Edge versions,
 * and per-edition registry work. Most registry access goes through RegistryHelper with paths built
 * from AppConstants. The edition helpers switch on AcceleratorType, mapping Plus, Lite and Sage300
 * to their own add-in names and every other value to ZalnoFenOutlookAddOnNew. Several paths embed
 * OfficeVersion, which is read from the registry on each access, and IsRunAsAdmin picks
 * LocalMachine or CurrentUser.
 */
using Microsoft.Office.Core;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace RepairRegistry
{
    public static class Utils
    {
        /// <summary>
        /// Sets one value under each of the five add-in subkeys found at prefixKeyName plus the
        /// add-in name; subkeys that do not exist are skipped, not created. writable must be true
        /// for the writes to succeed.
        /// </summary>
        public static void OpenKeyAndSetValue(RegistryKey registryKey, string prefixKeyName, bool writable, string name, object value, RegistryValueKind kind)
        {
            // prefixKeyName is joined to each name with no separator, so it must end in a
            // backslash, as a path ending in AppConstants.OutlookAddins does; each key is closed
            // right after its write.
            RegistryKey key = registryKey.OpenSubKey(prefixKeyName + AppConstants.ZalnoFenOutlookAddOnOld, writable);
            if (key != null)
            {
                key.SetValue(name, value, kind);
                key.Close();
            }
            RegistryKey key1 = registryKey.OpenSubKey(prefixKeyName + AppConstants.ZalnoFenOutlookAddOnNew, writable);
            if (key1 != null)
            {
                key1.SetValue(name, value, kind);
                key1.Close();
            }
            RegistryKey key2 = registryKey.OpenSubKey(prefixKeyName + AppConstants.ZalnoFenOutlookAppContainerPlus, writable);
            if (key2 != null)
            {
                key2.SetValue(name, value, kind);
                key2.Close();
            }
            RegistryKey key3 = registryKey.OpenSubKey(prefixKeyName + AppConstants.ZalnoFenOutlookAppContainerLite, writable);
            if (key3 != null)
            {
                key3.SetValue(name, value, kind);
                key3.Close();
            }
            RegistryKey key4 = registryKey.OpenSubKey(prefixKeyName + AppConstants.ZalnoFenOutlookAppContainerSage300, writable);
            if (key4 != null)
            {
                key4.SetValue(name, value, kind);
                key4.Close();
            }
        }

        /// <summary>
        /// Returns the directory of the executing assembly by turning its CodeBase file URI into a
        /// local path.
        /// </summary>
        internal static string GetCurrentFolder()
        {
            Uri u = new Uri(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(u.LocalPath);
        }

        /// <summary>
        /// Returns true if application is runing as administrator
        /// </summary>
        /// <returns>Returns true if application is runing as administrator</returns>
        public static bool IsRunAsAdmin
        {
            // Evaluated afresh on each read, so GetInDoNotDisableAddinList queries the current
            // Windows identity once per registry call it makes.
            get { return new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent()).IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator); }
        }

        /// <summary>
        /// The version is the ProductVersion of unins000.exe in the given folder; a missing folder
        /// or file yields an empty string.
        /// </summary>
        internal static string GetAddInVersion(string installedFolder)
        {
            string version = string.Empty;
            if (Directory.Exists(installedFolder))
            {
                string exePath = installedFolder + "\\unins000.exe";
                if (File.Exists(exePath))
                {
                    version = FileVersionInfo.GetVersionInfo(exePath).ProductVersion;
                }
            }
            return version;
        }

        /// <summary>
        /// Reports the last-write date of LannoRixLogFile.log in the folder as two-digit day,
        /// abbreviated month name and four-digit year in the current culture; a missing folder or
        /// file falls back to today's date, so the result is never empty.
        /// </summary>
        internal static string GetAddInLastLogging(string logfolder)
        {
            DateTime lastRunDate = DateTime.Now;
            if (Directory.Exists(logfolder))
            {
                string logpath = logfolder + "\\LannoRixLogFile.log";
                if (File.Exists(logpath))
                {
                    FileInfo fileInfo = new FileInfo(logpath);
                    lastRunDate = fileInfo.LastWriteTime;
                }
            }


            return lastRunDate.ToString("dd MMM yyyy");
        }

        /// <summary>
        /// Makes sure the edition's add-in name is marked 1 under the Resiliency
        /// DoNotDisableAddinList key and returns what the registry then holds. Plus, Lite and
        /// Sage300 use their own names and any other edition uses ZalnoFenOutlookAddOnNew; the hive
        /// is LocalMachine when running as admin, else CurrentUser.
        /// </summary>
        internal static string GetInDoNotDisableAddinList(AcceleratorType AccType)
        {
            string addin = string.Empty;

            switch (AccType)
            {
                case AcceleratorType.Plus:
                    addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ? DiRegistries.LocalMachine : DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList, AppConstants.ZalnoFenOutlookAppContainerPlus, ""));
                    break;

                case AcceleratorType.Lite:
                    addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ? DiRegistries.LocalMachine : DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList, AppConstants.ZalnoFenOutlookAppContainerLite, ""));
                    break;

                case AcceleratorType.Sage300:
                    addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ? DiRegistries.LocalMachine : DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList, AppConstants.ZalnoFenOutlookAppContainerSage300, ""));
                    break;

                default:
                    addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ? DiRegistries.LocalMachine : DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList, AppConstants.ZalnoFenOutlookAddOnNew, ""));
                    break;
            }

            // Anything other than "1", the empty string for an absent value included, leads to a
            // write and a re-read; e.g. absent gives "", the write stores 1 and the re-read
            // returns "1". If the write returns false, the re-read yields the earlier text.
            if (addin != "1")
            {
                switch (AccType)
                {
                    case AcceleratorType.Plus:
                        // Passing DWord makes SetRegistryValue store the string "1" as the number
                        // 1.
                        RegistryHelper.SetRegistryValue(IsRunAsAdmin ?
                         DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                         AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                         AppConstants.ZalnoFenOutlookAppContainerPlus, "1",
                         RegistryValueKind.DWord);
                        break;

                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(IsRunAsAdmin ?
                            DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                            AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                            AppConstants.ZalnoFenOutlookAppContainerLite, "1",
                            RegistryValueKind.DWord);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(IsRunAsAdmin ?
                            DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                            AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                            AppConstants.ZalnoFenOutlookAppContainerSage300, "1",
                            RegistryValueKind.DWord);
                        break;

                    default:
                        RegistryHelper.SetRegistryValue(IsRunAsAdmin ?
                            DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                            AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                            AppConstants.ZalnoFenOutlookAddOnNew, "1",
                            RegistryValueKind.DWord);
                        break;
                }

                // Reading again reports the registry's actual state instead of assuming the write
                // took effect; Convert.ToString turns the stored int 1 into "1".
                switch (AccType)
                {
                    case AcceleratorType.Plus:
                        addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ?
                           DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                           AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                           AppConstants.ZalnoFenOutlookAppContainerPlus, ""));
                        break;

                    case AcceleratorType.Lite:
                        addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ?
                           DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                           AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                           AppConstants.ZalnoFenOutlookAppContainerLite, ""));
                        break;

                    case AcceleratorType.Sage300:
                        addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ?
                           DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                           AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                           AppConstants.ZalnoFenOutlookAppContainerSage300, ""));
                        break;

                    default:
                        addin = Convert.ToString(RegistryHelper.GetRegistryValue(IsRunAsAdmin ?
                           DiRegistries.LocalMachine : DiRegistries.CurrentUser,
                           AppConstants.SoftwareMicrosoftOffice + Utils.OfficeVersion + AppConstants.OutlookResiliencyDoNotDisableAddinList,
                           AppConstants.ZalnoFenOutlookAddOnNew, ""));
                        break;
                }
            }

            return addin;
        }

        internal static string OfficeVersion
        {
            get
            {
                string val = string.Empty;
                try
                {
                    var outlookversion = new Version(Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "OutlookVersion", "")));
                    val = $"{outlookversion.Major}.{outlookversion.Minor}";
                }
                catch { }
                return val;
            }
        }

        /// <summary>
        /// Checks the per-user client key first, then the machine-wide WOW6432Node key, returning
        /// the pv value or an empty string when neither has one.
        /// </summary>
        internal static string WebView2Version
        {
            get
            {
                string val = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.WebView2Runtime, "pv", ""));
                if (string.IsNullOrEmpty(val))
                {
                    val = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.WebView2RuntimeWow6432Node, "pv", ""));
                }
                return val;
            }
        }

        /// <summary>
        /// True when a version value exists under the per-user Edge BLBeacon key, whatever it
        /// holds.
        /// </summary>
        internal static bool EdgeBrowserInstalled {
            get
            {
                return RegistryHelper.CheckRegistryKeyExist(DiRegistries.CurrentUser, AppConstants.MicrosoftEdgeBrowser, "version");
            }
        }

        /// <summary>
        /// Deletes only the folder's top-level files and leaves subfolders; the first failure stops
        /// the loop and returns its message, files already deleted stay gone, and an empty string
        /// means success. A missing folder also comes back as a message, since GetFiles throws.
        /// </summary>
        internal static string ClearFolder(string FolderName)
        {
            DirectoryInfo dir = new DirectoryInfo(FolderName);

            try
            {
                foreach (FileInfo fi in dir.GetFiles())
                {
                    fi.Delete();
                }
            }
            catch (Exception e)
            {
                return e.Message;
            }
            return "";
        }

        internal static string GetOutlookVersion()
        {
            bool is64Bit = false;
            // The unnamed default value of the App Paths key holds the executable path; the ?.
            // operators turn a missing key into null instead of an exception.
            string path = Registry.LocalMachine.OpenSubKey(AppConstants.RegOutlook32Bit)?.GetValue("", "")?.ToString();
            if (string.IsNullOrEmpty(path))
            {
                is64Bit = true;
                // The second key is tried only when the first gives no path, and the result is
                // then labelled 64-bit.
                path = Registry.LocalMachine.OpenSubKey(AppConstants.RegOutlook64Bit)?.GetValue("", "")?.ToString();
            }
            if (!string.IsNullOrEmpty(path) && System.IO.File.Exists(path))
            {
                FileVersionInfo fVersion = FileVersionInfo.GetVersionInfo(path);

                // Yields product name, file version in parentheses and the bitness label; a path
                // whose file does not exist returns an empty string.
                return fVersion.ProductName + " (" + FileVersionInfo.GetVersionInfo(path).FileVersion + ")" + (is64Bit ? " 64-bit" : " 32-bit");
            }

            return "";
        }

        /// <summary>
        /// Picks the edition from the executing assembly's GuidAttribute, upper-cased to match the
        /// AppConstants GUIDs; an unmatched GUID gives AcceleratorType.Current.
        /// </summary>
        internal static AcceleratorType GetAcceleratorType()
        {
            var attr = Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>();
            var guid = attr.Value.ToUpper();
            if (guid == AppConstants.GuidPlus)
                return AcceleratorType.Plus;
            else if (guid == AppConstants.GuidLite)
                return AcceleratorType.Lite;
            else if (guid == AppConstants.Guid300)
                return AcceleratorType.Sage300;
            else
                return AcceleratorType.Current;
        }

        /// <summary>
        /// Same role check as IsRunAsAdmin.
        /// </summary>
        internal static bool IsUserAdmin()
        {
            var principal = new System.Security.Principal.WindowsPrincipal(System.Security.Principal.WindowsIdentity.GetCurrent());
            return principal.IsInRole(System.Security.Principal.WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// Returns true when the edition's per-user Addins key has no non-empty Manifest value, a
        /// missing key included; only a per-user Manifest makes the result false.
        /// </summary>
        internal static bool IsAppInstalledWithAdmin(AcceleratorType AccType)
        {
            bool result = false;

            switch (AccType)
            {
                case AcceleratorType.Plus:
                    if (string.IsNullOrEmpty(Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus, "Manifest", ""))))
                    {
                        result = true;
                    }
                    break;

                case AcceleratorType.Lite:
                    if (string.IsNullOrEmpty(Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite, "Manifest", ""))))
                    {
                        result = true;
                    }
                    break;
                case AcceleratorType.Sage300:
                    if (string.IsNullOrEmpty(Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300, "Manifest", ""))))
                    {
                        result = true;
                    }
                    break;

                default:
                    if (string.IsNullOrEmpty(Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew, "Manifest", ""))))
                    {
                        result = true;
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Maps display text to an edition by exact, case-sensitive comparison; AcceleratorPro, an
        /// empty string and null all fall through to AcceleratorType.Current.
        /// </summary>
        internal static AcceleratorType GetAcceleratorTypeByText(string selectedText)
        {
            if (selectedText == AppConstants.AcceleratorPlus)
            {
                return AcceleratorType.Plus;
            }
            else if (selectedText == AppConstants.AcceleratorLite)
            {
                return AcceleratorType.Lite;
            }
            else if (selectedText == AppConstants.Accelerator300)
            {
                return AcceleratorType.Sage300;
            }
            else
            {
                return AcceleratorType.Current;
            }
        }
    }
}
