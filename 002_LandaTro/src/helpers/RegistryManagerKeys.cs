/*
 * Holds, as constants, the registry value name of each add-in setting, each one taken from the
 * AppConstants member of the same setting so that every name is defined in one place. Most
 * settings come in four forms, one unsuffixed and one each with the Plus, Lite and 300 suffixes,
 * listed in that order. A name here is all a caller needs to read or write the matching registry
 * value.
 */
namespace LandaTro.helpers
{
    /// <summary>
    /// Registry value names of the add-in settings under AppConstants.HKCU_LandaTroConfig, as
    /// AppSettings reads and writes them; each is the AppConstants value of the same setting.
    /// </summary>
    public static class RegistryManagerKeys
    {
        /// <summary>
        /// Being const, each alias compiles only while its AppConstants source is const too, and
        /// its value is copied into every caller at build time, so assemblies that use these names
        /// must be rebuilt after a source value changes.
        /// </summary>
        public const string CoreURL = AppConstants.CoreURL;
        /// <summary>
        /// Changing one of these values changes which registry value AppSettings reads, so a
        /// setting saved under the earlier name is no longer found under the new one.
        /// </summary>
        public const string CoreURLPlus = AppConstants.CoreURLPlus;
        public const string CoreURLLite = AppConstants.CoreURLLite;
        public const string CoreURL300 = AppConstants.CoreURL300;
        /// <summary>
        /// The members from here on with a lower-case first letter take their values from
        /// PascalCase AppConstants members, so callers must spell them as written here, not as in
        /// AppConstants.
        /// </summary>
        public const string debugMode = AppConstants.DebugMode;
        public const string debugModePlus = AppConstants.DebugModePlus;
        public const string debugModeLite = AppConstants.DebugModeLite;
        public const string debugMode300 = AppConstants.DebugMode300;
        /// <summary>
        /// userAgent is the only setting in this class without Plus, Lite and 300 forms.
        /// </summary>
        public const string userAgent = AppConstants.UserAgent;
        public const string loggingMode = AppConstants.LoggingMode;
        public const string loggingModePlus = AppConstants.LoggingModePlus;
        public const string loggingModeLite = AppConstants.LoggingModeLite;
        public const string loggingMode300 = AppConstants.LoggingMode300;
        public const string diagnosticsMode = AppConstants.DiagnosticsMode;
        public const string diagnosticsModePlus = AppConstants.DiagnosticsModePlus;
        public const string diagnosticsModeLite = AppConstants.DiagnosticsModeLite;
        public const string diagnosticsMode300 = AppConstants.DiagnosticsMode300;
        /// <summary>
        /// Each block of four from here on follows the same unsuffixed, Plus, Lite, 300 order, so
        /// the forms of one setting stay next to each other.
        /// </summary>
        public const string FirstRun = AppConstants.FirstRun;
        public const string FirstRunPlus = AppConstants.FirstRunPlus;
        public const string FirstRunLite = AppConstants.FirstRunLite;
        public const string FirstRun300 = AppConstants.FirstRun300;
        public const string UiVisible = AppConstants.UiVisible;
        public const string UiVisiblePlus = AppConstants.UiVisiblePlus;
        public const string UiVisibleLite = AppConstants.UiVisibleLite;
        public const string UiVisible300 = AppConstants.UiVisible300;
        public const string LinkOutlookSend = AppConstants.LinkOutlookSend;
        public const string LinkOutlookSendPlus = AppConstants.LinkOutlookSendPlus;
        public const string LinkOutlookSendLite = AppConstants.LinkOutlookSendLite;
        public const string LinkOutlookSend300 = AppConstants.LinkOutlookSend300;
        public const string LinkOpenTaskPaneOnOutlookStarts = AppConstants.LinkOpenTaskPaneOnOutlookStarts;
        public const string LinkOpenTaskPaneOnOutlookStartsPlus = AppConstants.LinkOpenTaskPaneOnOutlookStartsPlus;
        public const string LinkOpenTaskPaneOnOutlookStartsLite = AppConstants.LinkOpenTaskPaneOnOutlookStartsLite;
        public const string LinkOpenTaskPaneOnOutlookStarts300 = AppConstants.LinkOpenTaskPaneOnOutlookStarts300;
        public const string CheckNewVersionOfAddin = AppConstants.CheckNewVersionOfAddin;
        public const string CheckNewVersionOfAddinPlus = AppConstants.CheckNewVersionOfAddinPlus;
        public const string CheckNewVersionOfAddinLite = AppConstants.CheckNewVersionOfAddinLite;
        public const string CheckNewVersionOfAddin300 = AppConstants.CheckNewVersionOfAddin300;
        public const string EnableCalendarLink = AppConstants.EnableCalendarLink;
        public const string EnableCalendarLinkPlus = AppConstants.EnableCalendarLinkPlus;
        public const string EnableCalendarLinkLite = AppConstants.EnableCalendarLinkLite;
        public const string EnableCalendarLink300 = AppConstants.EnableCalendarLink300;
        public const string HideSendAndSaveButton = AppConstants.HideSendAndSaveButton;
        public const string HideSendAndSaveButtonPlus = AppConstants.HideSendAndSaveButtonPlus;
        public const string HideSendAndSaveButtonLite = AppConstants.HideSendAndSaveButtonLite;
        public const string HideSendAndSaveButton300 = AppConstants.HideSendAndSaveButton300;
        public const string EnablePhoneNumberParse = AppConstants.EnablePhoneNumberParse;
        public const string EnablePhoneNumberParsePlus = AppConstants.EnablePhoneNumberParsePlus;
        public const string EnablePhoneNumberParseLite = AppConstants.EnablePhoneNumberParseLite;
        public const string EnablePhoneNumberParse300 = AppConstants.EnablePhoneNumberParse300;
        public const string TagAreaIsSubject = AppConstants.TagAreaIsSubject;
        public const string TagAreaIsSubjectPlus = AppConstants.TagAreaIsSubjectPlus;
        public const string TagAreaIsSubjectLite = AppConstants.TagAreaIsSubjectLite;
        /// <summary>
        /// A new setting needs its AppConstants constant declared first, since every alias in this
        /// class takes its value from there and will not compile without it.
        /// </summary>
        public const string TagAreaIsSubject300 = AppConstants.TagAreaIsSubject300;
    }
}
