namespace AcceleratorOutlookBot.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class strings {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal strings() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if ((resourceMan == null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("AcceleratorOutlookBot.Properties.strings", typeof(strings).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddinInstalledNo { get { return ResourceManager.GetString("AddinInstalledNo", resourceCulture); } }
        internal static string AddinInstalledYes { get { return ResourceManager.GetString("AddinInstalledYes", resourceCulture); } }
        internal static string AddinLoggingOff { get { return ResourceManager.GetString("AddinLoggingOff", resourceCulture); } }
        internal static string AddinLoggingOn { get { return ResourceManager.GetString("AddinLoggingOn", resourceCulture); } }
        internal static string AddinStatusDisabled { get { return ResourceManager.GetString("AddinStatusDisabled", resourceCulture); } }
        internal static string AddinStatusEnabled { get { return ResourceManager.GetString("AddinStatusEnabled", resourceCulture); } }
        internal static string AddinVersion { get { return ResourceManager.GetString("AddinVersion", resourceCulture); } }
        internal static string AutoFix { get { return ResourceManager.GetString("AutoFix", resourceCulture); } }
        internal static string AutoStart { get { return ResourceManager.GetString("AutoStart", resourceCulture); } }
        internal static string Clear { get { return ResourceManager.GetString("Clear", resourceCulture); } }
        internal static string ClearingLogFiles { get { return ResourceManager.GetString("ClearingLogFiles", resourceCulture); } }
        internal static string ClearLogs { get { return ResourceManager.GetString("ClearLogs", resourceCulture); } }
        internal static string Close { get { return ResourceManager.GetString("Close", resourceCulture); } }
        internal static string ComposingEmailDetail { get { return ResourceManager.GetString("ComposingEmailDetail", resourceCulture); } }
        internal static string Diagnostics { get { return ResourceManager.GetString("Diagnostics", resourceCulture); } }
        internal static string DiagnosticsLastRun { get { return ResourceManager.GetString("DiagnosticsLastRun", resourceCulture); } }
        internal static string EdgeBrowserInstalledNo { get { return ResourceManager.GetString("EdgeBrowserInstalledNo", resourceCulture); } }
        internal static string EdgeBrowserInstalledYes { get { return ResourceManager.GetString("EdgeBrowserInstalledYes", resourceCulture); } }
        internal static string EmailLogs { get { return ResourceManager.GetString("EmailLogs", resourceCulture); } }
        internal static string InDoNotDisableListNo { get { return ResourceManager.GetString("InDoNotDisableListNo", resourceCulture); } }
        internal static string InDoNotDisableListYes { get { return ResourceManager.GetString("InDoNotDisableListYes", resourceCulture); } }
        internal static string LastLogUpdates { get { return ResourceManager.GetString("LastLogUpdates", resourceCulture); } }
        internal static string LogsUsedAnotherProcess { get { return ResourceManager.GetString("LogsUsedAnotherProcess", resourceCulture); } }
        internal static string LogsUsedAnotherProcessMsg { get { return ResourceManager.GetString("LogsUsedAnotherProcessMsg", resourceCulture); } }
        internal static string OpeningLogFolder { get { return ResourceManager.GetString("OpeningLogFolder", resourceCulture); } }
        internal static string OutlookVersion { get { return ResourceManager.GetString("OutlookVersion", resourceCulture); } }
        internal static string Quit { get { return ResourceManager.GetString("Quit", resourceCulture); } }
        internal static string ReEnableBodyMsg { get { return ResourceManager.GetString("ReEnableBodyMsg", resourceCulture); } }
        internal static string ReEnableTitleMsg { get { return ResourceManager.GetString("ReEnableTitleMsg", resourceCulture); } }
        internal static string Repair { get { return ResourceManager.GetString("Repair", resourceCulture); } }
        internal static string RestartOutlook { get { return ResourceManager.GetString("RestartOutlook", resourceCulture); } }
        internal static string RunDiagnostics { get { return ResourceManager.GetString("RunDiagnostics", resourceCulture); } }
        internal static string RunOutlookWithAcceleratorMsg { get { return ResourceManager.GetString("RunOutlookWithAcceleratorMsg", resourceCulture); } }
        internal static string Version { get { return ResourceManager.GetString("Version", resourceCulture); } }
        internal static string ViewLogs { get { return ResourceManager.GetString("ViewLogs", resourceCulture); } }
        internal static string WebView2RuntimeVersion { get { return ResourceManager.GetString("WebView2RuntimeVersion", resourceCulture); } }

        internal static string VSTORuntimeInstalledYes { get { return ResourceManager.GetString("VSTORuntimeInstalledYes", resourceCulture); } }
        internal static string VSTORuntimeInstalledNo { get { return ResourceManager.GetString("VSTORuntimeInstalledNo", resourceCulture); } }
        internal static string VSTORuntimeVersion { get { return ResourceManager.GetString("VSTORuntimeVersion", resourceCulture); } }
        internal static string VSTORuntimeRequired { get { return ResourceManager.GetString("VSTORuntimeRequired", resourceCulture); } }
        internal static string VSTORuntimeRequiredMsg { get { return ResourceManager.GetString("VSTORuntimeRequiredMsg", resourceCulture); } }
        internal static string VSTORuntimeInstallSuccess { get { return ResourceManager.GetString("VSTORuntimeInstallSuccess", resourceCulture); } }
        internal static string VSTORuntimeInstallFailed { get { return ResourceManager.GetString("VSTORuntimeInstallFailed", resourceCulture); } }
        internal static string InstallVSTORuntime { get { return ResourceManager.GetString("InstallVSTORuntime", resourceCulture); } }
        internal static string DownloadVSTORuntime { get { return ResourceManager.GetString("DownloadVSTORuntime", resourceCulture); } }
    }
}
