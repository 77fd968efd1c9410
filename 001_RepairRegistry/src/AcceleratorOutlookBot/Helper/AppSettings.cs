/*
 * Stores and reads per-edition settings of the application in the Windows registry, picking a
 * value name or key path for whichever accelerator type applies. Most members read or write under
 * the current user's configuration key. Add-in status and install folder look first under the
 * current user's add-in key and fall back to the local machine's. Properties take the edition from
 * AppConstants.AccType at each access, while the methods take it as an argument, so they can
 * inspect an edition other than the running one. Every value this code writes is a registry
 * string, and reads convert it back with the Convert class.
 */
using RepairRegistry;
using System;
using System.IO;
using System.Windows.Forms;
using Microsoft.Win32;
using AcceleratorOutlookBot.Properties;

namespace AcceleratorOutlookBot.Helper
{
    /// <summary>
    /// Most members branch on the same four cases. Plus, Lite and Sage300 append Plus, Lite or 300
    /// to a base value name, and any other type, including undeclared enum values, uses the bare
    /// name. Each edition's settings therefore sit under distinct value names within the same keys.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Get and set work on different things. The getter returns the result of
        /// RegistryHelper.CheckRegistryKeyExist for the edition's name, passed through
        /// Convert.ToString. The setter writes the given string under that name.
        /// </summary>
        public static string AutoStart
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return Convert.ToString(RegistryHelper.CheckRegistryKeyExist(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartPlus"));
                    case AcceleratorType.Lite:
                        return Convert.ToString(RegistryHelper.CheckRegistryKeyExist(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartLite"));
                    case AcceleratorType.Sage300:
                        return Convert.ToString(RegistryHelper.CheckRegistryKeyExist(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart300"));
                    default:
                        return Convert.ToString(RegistryHelper.CheckRegistryKeyExist(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart"));
                }
            }
            // Each branch writes with RegistryValueKind.String under the same key and name that
            // AutoStartDelete removes for that edition.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        // Plus replaces a null value with an empty string before writing; the
                        // other branches pass value on as given.
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartPlus", value ?? "", RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartLite", value, RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart300", value, RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart", value, RegistryValueKind.String);
                        break;
                }
            }
        }
        /// <summary>
        /// The getter returns display text, not the stored value: the stored string is parsed to a
        /// date and inserted into the localized strings.DiagnosticsLastRun template. The setter
        /// stores whatever string it is given, so that string must be one Convert.ToDateTime can
        /// parse under the current culture, or the next read throws FormatException.
        /// </summary>
        public static string DiagnosticsLastRun
        {
            get
            {
                // This initial value is replaced in every branch. DateTime.Now is also the default
                // argument of each lookup, so an edition with no stored value reports the current
                // time.
                var dt = DateTime.Now;
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        dt = Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRunPlus", DateTime.Now));
                        break;
                    case AcceleratorType.Lite:
                        dt = Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRunLite", DateTime.Now));
                        break;
                    case AcceleratorType.Sage300:
                        dt = Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRun300", DateTime.Now));
                        break;
                    default:
                        dt = Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRun", DateTime.Now));
                        break;
                }
                // The format uses "HH", a 24-hour clock, as it carries no AM/PM marker.
                return string.Format(strings.DiagnosticsLastRun, dt.ToString("dd MMM yyyy HH:mm"));
            }
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRunPlus", value, RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRunLite", value, RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRun300", value, RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "DiagnosticsLastRun", value, RegistryValueKind.String);
                        break;
                }
            }
        }
        /// <summary>
        /// Returns the LoadBehavior number from the edition's add-in key, built from
        /// SoftwareMicrosoftOffice, OutlookAddins and the edition's container name. It looks first
        /// under the current user's hive and then under the local machine hive. Zero is both the
        /// default argument and the trigger for the fallback, so a current-user value of 0 is
        /// treated like a missing one. A result of 0 means neither hive gave a non-zero value.
        /// </summary>
        public static int AddInStatus(AcceleratorType AccType)
        {
            int Status = 0;
            switch (AccType)
            {
                case AcceleratorType.Plus:
                    // Example: if the current user's key holds 3, it is returned without touching
                    // the machine hive; if it holds 0, the machine hive's value, say 2, is
                    // returned instead.
                    Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus, "LoadBehavior", 0));
                    if (Status == 0)
                    {
                        Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus, "LoadBehavior", 0));
                    }
                    return Status;
                case AcceleratorType.Lite:
                    Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite, "LoadBehavior", 0));
                    if (Status == 0)
                    {
                        Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite, "LoadBehavior", 0));
                    }
                    return Status;
                case AcceleratorType.Sage300:
                    Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300, "LoadBehavior", 0));
                    if (Status == 0)
                    {
                        Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300, "LoadBehavior", 0));
                    }
                    return Status;
                // Any type other than the three named ones uses the ZalnoFenOutlookAddOnNew entry,
                // with the same two-hive lookup.
                default:
                    Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew, "LoadBehavior", 0));
                    if (Status == 0)
                    {
                        Status = Convert.ToInt32(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew, "LoadBehavior", 0));
                    }
                    return Status;
            }
        }

        /// <summary>
        /// Reports logging for the given edition as one of two localized strings rather than a
        /// bool. Convert.ToBoolean reads the strings True and False in any letter case, and treats
        /// any non-zero number as true. Any other string, such as 1 or yes, throws FormatException.
        /// </summary>
        public static string AddInLoggingStatus(AcceleratorType AccType)
        {
            bool Status = false;
            switch (AccType)
            {
                case AcceleratorType.Plus:
                    Status = Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "loggingModePlus", false));
                    break;
                case AcceleratorType.Lite:
                    Status = Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "loggingModeLite", false));
                    break;
                case AcceleratorType.Sage300:
                    Status = Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "loggingMode300", false));
                    break;
                default:
                    Status = Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "loggingMode", false));
                    break;
            }
            if (Status)
                return strings.AddinLoggingOn;
            else
                return strings.AddinLoggingOff;
        }

        /// <summary>
        /// Reads the AutoFix flag for the current edition, with false as the default argument. The
        /// setter stores bool.ToString(), that is True or False, which Convert.ToBoolean parses
        /// back on the next read.
        /// </summary>
        public static bool IsAutoFixEnable
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixPlus", false));
                    case AcceleratorType.Lite:
                        return Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixLite", false));
                    case AcceleratorType.Sage300:
                        return Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFix300", false));
                    default:
                        return Convert.ToBoolean(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFix", false));
                }
            }
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixPlus", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixLite", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFix300", value.ToString(), RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFix", value.ToString(), RegistryValueKind.String);
                        break;
                }
            }
        }

        /// <summary>
        /// The default argument is midnight one year before today, passed as a string in the
        /// current culture's format. Getter and setter both format and parse with the current
        /// culture, so a stored date reads back correctly only while that culture's date format
        /// stays the same.
        /// </summary>
        public static DateTime AutoFixTriggeredDate
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        // Calling ToString() on the default gives the same string shape the setter
                        // writes, so Convert.ToDateTime sees one format whether or not a value was
                        // stored.
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDatePlus", DateTime.Now.Date.AddYears(-1).ToString()));
                    case AcceleratorType.Lite:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDateLite", DateTime.Now.Date.AddYears(-1).ToString()));
                    case AcceleratorType.Sage300:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDate300", DateTime.Now.Date.AddYears(-1).ToString()));
                    default:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDate", DateTime.Now.Date.AddYears(-1).ToString()));
                }
            }
            // value.ToString() keeps the time of day as well as the date, so the getter returns
            // the full moment that was written.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDatePlus", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDateLite", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDate300", value.ToString(), RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredDate", value.ToString(), RegistryValueKind.String);
                        break;
                }
            }
        }

        /// <summary>
        /// The stored string is converted with Convert.ToInt16 and widened to int, so the getter
        /// accepts only -32768 to 32767. A stored 40000, for example, throws OverflowException.
        /// With no stored value, the default argument 0 is returned.
        /// </summary>
        public static int AutoFixTriggeredRetryCount
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return Convert.ToInt16(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCountPlus", 0));
                    case AcceleratorType.Lite:
                        return Convert.ToInt16(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCountLite", 0));
                    case AcceleratorType.Sage300:
                        return Convert.ToInt16(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCount300", 0));
                    default:
                        return Convert.ToInt16(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCount", 0));
                }
            }
            // Stored as the decimal string of value, so 3 becomes "3", which Convert.ToInt16
            // parses back on the next read.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCountPlus", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCountLite", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCount300", value.ToString(), RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "AutoFixTriggeredRetryCount", value.ToString(), RegistryValueKind.String);
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes only the current edition's value name under the key the AutoStart setter writes,
        /// leaving the other editions' entries in place.
        /// </summary>
        public static void AutoStartDelete()
        {
            switch (AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    RegistryHelper.DeleteRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartPlus");
                    break;
                case AcceleratorType.Lite:
                    RegistryHelper.DeleteRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStartLite");
                    break;
                case AcceleratorType.Sage300:
                    RegistryHelper.DeleteRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart300");
                    break;
                default:
                    RegistryHelper.DeleteRegistryValue(DiRegistries.CurrentUser, AppConstants.SOFTWAREMicrosoftWindowsCurrentVersionRun, "AutoStart");
                    break;
            }
        }

        /// <summary>
        /// Finds the folder holding the edition's add-in manifest. The Manifest value is read from
        /// the current user's add-in key, then from the local machine's when the first is null or
        /// empty, and the directory part of that path is returned. If neither hive has a value, the
        /// result is an empty string.
        /// </summary>
        public static string AppInstalledFolder(AcceleratorType AccType)
        {
            // try to find out from registry
            string manifestPath = string.Empty;
            switch (AccType)
            {
                case AcceleratorType.Plus:
                    manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus, "Manifest", ""));
                    // IsNullOrEmpty covers a missing value as well as an empty one, because
                    // Convert.ToString turns null into an empty string.
                    if (string.IsNullOrEmpty(manifestPath))
                    {
                        manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus, "Manifest", ""));
                    }
                    break;
                case AcceleratorType.Lite:
                    manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite, "Manifest", ""));
                    if (string.IsNullOrEmpty(manifestPath))
                    {
                        manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite, "Manifest", ""));
                    }
                    break;
                case AcceleratorType.Sage300:
                    manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300, "Manifest", ""));
                    if (string.IsNullOrEmpty(manifestPath))
                    {
                        manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300, "Manifest", ""));
                    }
                    break;
                default:
                    manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew, "Manifest", ""));
                    if (string.IsNullOrEmpty(manifestPath))
                    {
                        manifestPath = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.LocalMachine, AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew, "Manifest", ""));
                    }
                    break;
            }
            if (!string.IsNullOrEmpty(manifestPath))
            {
                // Manifest values can carry a "|vstolocal" suffix after the file path; it must be
                // stripped before Path.GetDirectoryName, or the suffix is treated as part of the
                // path. Only this literal, in this case, is removed. A file URL gives its local path.
                manifestPath = manifestPath.Replace("|vstolocal", "");
                if (manifestPath.StartsWith("file://")) manifestPath = new Uri(manifestPath).LocalPath;
                // Continuing the example, this returns C:\Addins\Edition. Path.GetDirectoryName
                // returns null for a root path such as C:\, so callers can receive null as well as
                // an empty string.
                return Path.GetDirectoryName(manifestPath);
            }
            return "";
        }
        /// <summary>
        /// Title for the current edition, chosen from AppConstants fields; unlike the other
        /// properties, it reads nothing from the registry.
        /// </summary>
        public static string AppTitle
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return AppConstants.AppTitlePlus;
                    case AcceleratorType.Lite:
                        return AppConstants.AppTitleLite;
                    case AcceleratorType.Sage300:
                        return AppConstants.AppTitleSage300;
                    default:
                        return AppConstants.AppTitle;
                }
            }
        }
        /// <summary>
        /// Per-user log path under the roaming ApplicationData folder, with a trailing backslash,
        /// for example ...\CRM Together\LandaTroLite\logs\ for Lite. The folder is not
        /// created here.
        /// </summary>
        public static string LogFolder(AcceleratorType AccType)
        {
            // The {0} placeholder takes the edition's folder name. Sage300 uses LandaTroSage300
            // here, not the 300 suffix of the registry value names, and any other type uses plain
            // LandaTro.
            string LogDataFilepath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\CRM Together\{0}\logs\";
            switch (AccType)
            {
                case AcceleratorType.Plus:
                    return string.Format(LogDataFilepath, "LandaTroPlus");
                case AcceleratorType.Lite:
                    return string.Format(LogDataFilepath, "LandaTroLite");
                case AcceleratorType.Sage300:
                    return string.Format(LogDataFilepath, "LandaTroSage300");
                default:
                    return string.Format(LogDataFilepath, "LandaTro");
            }
        }

        /// <summary>
        /// Read and written like AutoFixTriggeredDate, with the same culture-bound string format.
        /// The default argument is midnight yesterday rather than one year back, so an edition with
        /// no stored value reads as a date earlier than today.
        /// </summary>
        public static DateTime VSTORuntimeCheckDate
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDatePlus", DateTime.Now.Date.AddDays(-1).ToString()));
                    case AcceleratorType.Lite:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDateLite", DateTime.Now.Date.AddDays(-1).ToString()));
                    case AcceleratorType.Sage300:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDate300", DateTime.Now.Date.AddDays(-1).ToString()));
                    default:
                        return Convert.ToDateTime(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDate", DateTime.Now.Date.AddDays(-1).ToString()));
                }
            }
            // Stores value.ToString() under the current edition's name; the getter parses it back
            // with Convert.ToDateTime under the current culture.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDatePlus", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDateLite", value.ToString(), RegistryValueKind.String);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDate300", value.ToString(), RegistryValueKind.String);
                        break;
                    default:
                        RegistryHelper.SetRegistryValue(DiRegistries.CurrentUser, AppConstants.HKCU_LandaTroConfig, "VSTORuntimeCheckDate", value.ToString(), RegistryValueKind.String);
                        break;
                }
            }
        }
    }
}
