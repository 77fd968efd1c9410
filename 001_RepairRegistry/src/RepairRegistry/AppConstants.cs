/*
 * Gathers fixed strings shared across the program: display titles, the five add-in names, registry
 * path fragments, setting names and edition GUIDs. Fragments that begin with a backslash are
 * appended after SoftwareMicrosoftOffice plus a Major.Minor version string, and each per-edition
 * setting name comes in four forms. AccType and the plain static fields near the end can be
 * reassigned at run time, while the rest are constants or getters that return literals.
 */
using System;
using System.Reflection;

namespace RepairRegistry
{
    public static class AppConstants
    {
        public static string AppTitle { get { return "CRM Together Support Bot"; } }
        public static string AppTitlePlus { get { return "CRM Together Support Bot - Plus"; } }
        public static string AppTitleLite { get { return "CRM Together Support Bot - Lite"; } }
        public static string AppTitleSage300 { get { return "CRM Together Support Bot - Sage 300"; } }
        public static string LinkUrl { get { return "https://zalnofen.com/products/accelerator/?utm_source=acbot&utm_medium=acbot&utm_campaign=acbot&utm_id=acbot"; } }
        /// <summary>
        /// These five names serve as registry value names in Extension and as subkey names under an
        /// Addins path in Utils, so renaming one changes which registry entries the program
        /// touches.
        /// </summary>
        public static string ZalnoFenOutlookAddOnNew { get { return "CRM Together Outlook App Container"; } }
        public static string ZalnoFenOutlookAddOnOld { get { return "CRM Together Outlook Add On"; } }
        public static string ZalnoFenOutlookAppContainerPlus { get { return "CRM Together Outlook App Container - Plus"; } }
        public static string ZalnoFenOutlookAppContainerLite { get { return "CRM Together Outlook App Container - Lite"; } }
        public static string ZalnoFenOutlookAppContainerSage300 { get { return "CRM Together Outlook App Container - Sage 300"; } }
        /// <summary>
        /// Ends in a backslash so a version can follow directly, e.g. SoftwareMicrosoftOffice +
        /// "1.2" + OutlookOptions gives Software\Microsoft\Office\1.2\Outlook\Options.
        /// </summary>
        public static string SoftwareMicrosoftOffice { get { return @"Software\Microsoft\Office\"; } }
        /// <summary>
        /// Key under HKEY_CURRENT_USER from which Utils.OfficeVersion reads the OutlookVersion
        /// value.
        /// </summary>
        public static string HKCU_LandaTroConfig  { get { return @"Software\LandaTro"; } }
        public static string OutlookResiliencyDoNotDisableAddinList { get { return "\\Outlook\\Resiliency\\DoNotDisableAddinList"; } }
        public static string OutlookResiliencyAddinList { get { return "\\Outlook\\Resiliency\\AddinList"; } }
        public static string OutlookResiliencyDisabledItems { get { return "\\Outlook\\Resiliency\\DisabledItems"; } }
        public static string OutlookOptions { get { return "\\Outlook\\Options"; } }
        /// <summary>
        /// Unlike the other fragments this one also ends in a backslash, so an add-in name can be
        /// appended after it.
        /// </summary>
        public static string OutlookAddins { get { return "\\Outlook\\Addins\\"; } }
        public static string Outlook { get { return "\\Outlook"; } }
        public static string WebView2Runtime { get { return @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"; } } //HKEY_CURRENT_USER
        public static string WebView2RuntimeWow6432Node { get { return @"Software\Wow6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}"; } } //HKEY_LOCAL_MACHINE
        public static string MicrosoftEdgeBrowser { get { return @"Software\Microsoft\Edge\BLBeacon"; } } //HKEY_CURRENT_USER
        public static string OutlookResiliencyNotificationReminderAddinData { get { return "\\Outlook\\Resiliency\\NotificationReminderAddinData"; } }
        public static string OutlookResiliencyCrashingAddinList { get { return "\\Outlook\\Resiliency\\CrashingAddinList"; } }
        /// <summary>
        /// Full paths starting at a hive root, not fragments, so they are used without the
        /// SoftwareMicrosoftOffice prefix.
        /// </summary>
        public static string SOFTWAREWOW6432NodeMicrosoftOffice { get { return @"SOFTWARE\WOW6432Node\Microsoft\Office"; } }
        public static string SOFTWAREMicrosoftWindowsCurrentVersionRun { get { return @"SOFTWARE\Microsoft\Windows\CurrentVersion\Run"; } }
        /// <summary>
        /// Message text for the case where log files are held open by another process.
        /// </summary>
        public static string LogsUsedByAnotherProcess { get { return "Seems like logs are being used by another process, so please close Outlook and close log file if it's opened."; } }
        /// <summary>
        /// Utils.GetAcceleratorType upper-cases the assembly GUID before comparing with these, so
        /// they must stay in upper case to match.
        /// </summary>
        public const string GuidPlus = "5E311F7A-86D7-4592-9F0B-70F13E84B583";   //Addin Plus
        public const string GuidLite = "6E311F7A-86D7-4592-9F0B-70F13E84B584";   //Addin Lite
        public const string Guid300 = "7E311F7A-86D7-4592-9F0B-70F13E84B585";    //Addin 300


        /// <summary>
        /// Each setting name below has a bare form plus Plus, Lite and 300 forms, mirroring the
        /// four-way edition switches in Utils, so adding a setting means adding all four.
        /// </summary>
        public const string AutoStart = "AutoStart";
        public const string AutoStartPlus = "AutoStartPlus";
        public const string AutoStartLite = "AutoStartLite";
        public const string AutoStart300 = "AutoStart300";


        public const string AutoFix = "AutoFix";
        public const string AutoFixPlus = "AutoFixPlus";
        public const string AutoFixLite = "AutoFixLite";
        public const string AutoFix300 = "AutoFix300";


        public const string DiagnosticsLastRun = "DiagnosticsLastRun";
        public const string DiagnosticsLastRunPlus = "DiagnosticsLastRunPlus";
        public const string DiagnosticsLastRunLite = "DiagnosticsLastRunLite";
        public const string DiagnosticsLastRun300 = "DiagnosticsLastRun300";

        public const string LoggingMode = "loggingMode";
        public const string LoggingModePlus = "loggingModePlus";
        public const string LoggingModeLite = "loggingModeLite";
        public const string LoggingMode300 = "loggingMode300";

        public const string AutoFixTriggeredDate = "AutoFixTriggeredDate";
        public const string AutoFixTriggeredDatePlus = "AutoFixTriggeredDatePlus";
        public const string AutoFixTriggeredDateLite = "AutoFixTriggeredDateLite";
        public const string AutoFixTriggeredDate300 = "AutoFixTriggeredDate300";

        public const string AutoFixTriggeredRetryCount = "AutoFixTriggeredRetryCount";
        public const string AutoFixTriggeredRetryCountPlus = "AutoFixTriggeredRetryCountPlus";
        public const string AutoFixTriggeredRetryCountLite = "AutoFixTriggeredRetryCountLite";
        public const string AutoFixTriggeredRetryCount300 = "AutoFixTriggeredRetryCount300";

        /// <summary>
        /// Registry value names; Utils.IsAppInstalledWithAdmin reads a value called Manifest but
        /// spells it as a literal.
        /// </summary>
        public const string LoadBehavior = "LoadBehavior";
        public const string Manifest = "Manifest";
        /// <summary>
        /// Command-line style switch text, leading slash included.
        /// </summary>
        public const string StartMinimized = "/StartMinimized";

        /// <summary>
        /// Display names matched exactly, case included, by Utils.GetAcceleratorTypeByText;
        /// AcceleratorPro has no branch there and falls through to AcceleratorType.Current like any
        /// other text.
        /// </summary>
        public static string AcceleratorPlus { get { return "Accelerator Plus"; } }
        public static string AcceleratorLite { get { return "Accelerator Lite"; } }
        public static string Accelerator300 { get { return "Accelerator 300"; } }
        public static string AcceleratorPro { get { return "Accelerator Pro"; } }

        /// <summary>
        /// Read from the executing assembly on every access rather than cached.
        /// </summary>
        public static Version CurrentVersion { get { return Assembly.GetExecutingAssembly().GetName().Version; } }
        /// <summary>
        /// Settable at run time; it starts at default(AcceleratorType).
        /// </summary>
        public static AcceleratorType AccType { get; set; }


        /// <summary>
        /// App Paths keys under HKEY_LOCAL_MACHINE whose unnamed default value
        /// Utils.GetOutlookVersion reads as the executable path, trying RegOutlook32Bit first.
        /// </summary>
        public static string RegOutlook32Bit = "SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.EXE";
        public static string RegOutlook64Bit = "SOFTWARE\\WOW6432Node\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.EXE";


        /// <summary>
        /// Version strings in the same Major.Minor form that Utils.OfficeVersion produces.
        /// </summary>
        public static string[] OfficeVersionsList =
        {
            "15.0","16.0","17.0","18.0"
        };
    }
}
