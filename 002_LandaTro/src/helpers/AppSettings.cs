/*
 * Exposes the add-in's per-variant settings as static properties backed by the Windows registry.
 * Each setting property switches on AppConstants.AccType to pick the value name for the Plus, Lite
 * or Sage300 variant, or a shared unsuffixed name for any other type. It then reads through
 * RegistryHelper.GetValue with a built-in default, or writes through
 * RegistryHelper.SetRegistryValueToSystem. Setting reads go to the registry on every access, so a
 * write is seen by the next read; only the WebView2 and Edge version lookups keep their result in
 * static fields. AppInstalledFolder finds the add-in's folder from a Manifest value under the
 * Office add-ins path rather than from the settings key.
 */
using System;
using static LandaTro.Interop.Enums.REGISTRY;

namespace LandaTro.helpers
{
    /// <summary>
    /// Keeps no state of its own besides the two version caches. Each setting property reads or
    /// writes the registry on every call, so settings persist between runs and need no refresh
    /// after a write.
    /// </summary>
    public static class AppSettings
    {
        /// <summary>
        /// Holds the WebView2 runtime version after its first lookup; null means not looked up yet.
        /// Convert.ToString turns a missing value into an empty string, so an empty result is
        /// cached too, and a runtime that appears later is not seen in this process.
        /// </summary>
        private static string _cachedWebView2Version;
        /// <summary>
        /// Holds the Edge version once a lookup yields a non-null string; while it stays null,
        /// every read of EdgeVersion looks again.
        /// </summary>
        private static string _cachedEdgeVersion;

        #region The app settings from the registry

        /// <summary>
        /// Should try and link the send action to put a simulated response into the Add-in?
        /// </summary>
        public static bool LinkOutlookSend
        {
            // Reads the running variant's value name on every access; nothing stored, or an empty
            // string, gives false. Stored text that is not a boolean word makes Convert.ToBoolean
            // in RegistryHelper throw, and this getter does not catch it.
            get
            {
                // The case is chosen from AppConstants.AccType at call time; any type besides
                // Plus, Lite and Sage300 shares the unsuffixed value name, so all such types read
                // and write the same setting.
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        // Each variant reads a value name of its own, so the four copies of this
                        // flag never overwrite each other.
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOutlookSendPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOutlookSendLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOutlookSend300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOutlookSend);
                }
            }
            // Stores bool.ToString(), which is "True" or "False", the text the getter parses back.
            // The write's success flag is discarded; a failure is only logged by RegistryHelper,
            // and the getter keeps returning the old value or the default.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOutlookSendPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOutlookSendLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOutlookSend300, value.ToString());
                        break;
                    default:
                        // Must use the same value name as the getter's default branch, or a write
                        // here would not be read back.
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOutlookSend, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the task pane gets opened when Outlook starts
        /// </summary>
        public static bool LinkOpenTaskPaneOnOutlookStarts
        {
            // A missing value reads as false for all four value names, so the behaviour is off
            // until "True" is written for the running variant.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStartsPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStartsLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStarts300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStarts);
                }
            }
            set
            {
                // Each variant keeps its own copy: writing while AccType is Lite leaves the Plus,
                // Sage300 and shared values unchanged.
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStartsPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStartsLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStarts300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.LinkOpenTaskPaneOnOutlookStarts, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the addon checks for new version of the addon
        /// </summary>
        public static bool CheckNewVersionOfAddin
        {
            // Defaults to true for all four names, so a fresh setup reads true; only a stored
            // "False" makes the getter return false.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.CheckNewVersionOfAddinPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.CheckNewVersionOfAddinLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.CheckNewVersionOfAddin300);
                    default:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.CheckNewVersionOfAddin);
                }
            }
            // Writing false stores "False", the only stored text that turns this setting off,
            // since a missing value reads as true.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CheckNewVersionOfAddinPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CheckNewVersionOfAddinLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CheckNewVersionOfAddin300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CheckNewVersionOfAddin, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the calendar syncing enabled or not 
        /// </summary>
        public static bool EnableCalendarLink
        {
            // Defaults are not uniform: with nothing stored, Plus reads false while Lite, Sage300
            // and the shared name read true. Changing a default here means checking which variant
            // it belongs to.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        // The only false default among this property's cases.
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.EnableCalendarLinkPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.EnableCalendarLinkLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.EnableCalendarLink300);
                    default:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.EnableCalendarLink);
                }
            }
            // Mirrors the getter's value names case for case; both switches must stay in step when
            // a variant is added.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnableCalendarLinkPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnableCalendarLinkLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnableCalendarLink300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnableCalendarLink, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the "Send and Save" button is hidden
        /// </summary>
        public static bool HideSendAndSaveButton
        {
            // False by default for every variant and read fresh on each call, so a change written
            // elsewhere shows up on the next read without a restart.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.HideSendAndSaveButtonPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.HideSendAndSaveButtonLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.HideSendAndSaveButton300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.HideSendAndSaveButton);
                }
            }
            // Writes only the running variant's value; the other three copies keep whatever they
            // held.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.HideSendAndSaveButtonPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.HideSendAndSaveButtonLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.HideSendAndSaveButton300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.HideSendAndSaveButton, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the Phone numbers in the Subject and Body area should be parsed for contacts checking
        /// </summary>
        public static bool EnablePhoneNumberParse
        {
            // Defaults to false for each variant, so parsing stays off until "True" is stored for
            // the variant that is running.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.EnablePhoneNumberParsePlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.EnablePhoneNumberParseLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.EnablePhoneNumberParse300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.EnablePhoneNumberParse);
                }
            }
            // bool.ToString gives capitalised "True" or "False"; Convert.ToBoolean matches either
            // case, so lower-case values edited by hand also read correctly.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnablePhoneNumberParsePlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnablePhoneNumberParseLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnablePhoneNumberParse300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.EnablePhoneNumberParse, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Determines wether the TAG should check the subject or the body area for checking TAG
        /// </summary>
        public static bool TagAreaIsSubject
        {
            // A missing value gives false for all four names; only a stored "True" switches the
            // getter to true.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.TagAreaIsSubjectPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.TagAreaIsSubjectLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.TagAreaIsSubject300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.TagAreaIsSubject);
                }
            }
            // Writes go to the current variant's name only; after AccType changes, the getter
            // returns that variant's own stored value, or false.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.TagAreaIsSubjectPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.TagAreaIsSubjectLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.TagAreaIsSubject300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.TagAreaIsSubject, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// A variable to store in the storage that this is the first time that the app is executed (after it there value should be set to false)
        /// </summary>
        public static bool FirstRun
        {
            // A missing value reads false, so this reports true only after something has stored
            // "True" for the running variant; nothing in this class writes it.
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.FirstRunPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.FirstRunLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.FirstRun300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.FirstRun);
                }
            }
            // Writing false stores "False", which reads back the same as having no value at all.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.FirstRunPlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.FirstRunLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.FirstRun300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.FirstRun, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Same read and write pattern as the flags above, keyed by value names that start in lower
        /// case; a missing value gives false.
        /// </summary>
        public static bool DebugMode
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.debugModePlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.debugModeLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.debugMode300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.debugMode);
                }
            }
            // Persists immediately through RegistryHelper; there is no in-memory copy to refresh
            // after writing.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.debugModePlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.debugModeLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.debugMode300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.debugMode, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Defaults to false for all four names. Each read queries the registry, so every check of
        /// this flag opens the settings key once.
        /// </summary>
        public static bool LoggingMode
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.loggingModePlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.loggingModeLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.loggingMode300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.loggingMode);
                }
            }
            // Same setter shape as the other flags; a failed write is logged, and the previous
            // stored state remains.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.loggingModePlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.loggingModeLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.loggingMode300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.loggingMode, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Defaults to false. As with the other flags, stored text that cannot be parsed throws
        /// from Convert.ToBoolean instead of falling back to the default.
        /// </summary>
        public static bool DiagnosticsMode
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.diagnosticsModePlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.diagnosticsModeLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.diagnosticsMode300);
                    default:
                        return RegistryHelper.GetValue(false, RegistryManagerKeys.diagnosticsMode);
                }
            }
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.diagnosticsModePlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.diagnosticsModeLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.diagnosticsMode300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.diagnosticsMode, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Defaults to true for every variant, so nothing stored means true; only an explicit
        /// "False" gives false.
        /// </summary>
        public static bool UiVisible
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.UiVisiblePlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.UiVisibleLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.UiVisible300);
                    default:
                        return RegistryHelper.GetValue(true, RegistryManagerKeys.UiVisible);
                }
            }
            // Writing false stores "False", the only stored text that makes this getter return
            // false.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.UiVisiblePlus, value.ToString());
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.UiVisibleLite, value.ToString());
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.UiVisible300, value.ToString());
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.UiVisible, value.ToString());
                        break;
                }
            }
        }

        /// <summary>
        /// Plus, Lite and Sage300 each have their own built-in address, which is returned when
        /// nothing is stored; a non-empty stored string takes its place.
        /// </summary>
        public static string CoreURL
        {
            get
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        return RegistryHelper.GetValue("https://plus.service.example/#/", RegistryManagerKeys.CoreURLPlus);
                    case AcceleratorType.Lite:
                        return RegistryHelper.GetValue("https://lite.service.example/#/", RegistryManagerKeys.CoreURLLite);
                    case AcceleratorType.Sage300:
                        return RegistryHelper.GetValue("https://sage300.service.example/#/", RegistryManagerKeys.CoreURL300);
                    default:
                        return RegistryHelper.GetValue("", RegistryManagerKeys.CoreURL);

                }
            }
            // Writes the string as given. Writing an empty string makes the getter fall back to
            // the built-in address again, because RegistryHelper.GetValue ignores empty values. A
            // null value makes RegistryKey.SetValue throw, which RegistryHelper catches and logs,
            // leaving the old value in place.
            set
            {
                switch (AppConstants.AccType)
                {
                    case AcceleratorType.Plus:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CoreURLPlus, value);
                        break;
                    case AcceleratorType.Lite:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CoreURLLite, value);
                        break;
                    case AcceleratorType.Sage300:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CoreURL300, value);
                        break;
                    default:
                        RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.CoreURL, value);
                        break;
                }
            }
        }

        /// <summary>
        /// userAgent get or set
        /// </summary>
        public static string UserAgent
        {
            // One value name for all variants, unlike the settings above; nothing stored gives
            // AppConstants.Empty.
            get => RegistryHelper.GetValue(AppConstants.Empty, RegistryManagerKeys.userAgent);
            // Null is swapped for AppConstants.Empty, so the registry write receives a string
            // rather than null.
            set => RegistryHelper.SetRegistryValueToSystem(RegistryManagerKeys.userAgent, value ?? AppConstants.Empty);
        }

        /// <summary>
        /// Returns the folder the add-in is installed in
        /// </summary>
        /// <returns></returns>
        public static string AppInstalledFolder(AcceleratorType AccType)
        {
            // Works from the AccType argument, not AppConstants.AccType, so a caller can find any
            // variant's folder. Each case reads the Manifest value of that variant's registration
            // under the Office add-ins path.
            string appInstalledFolder = string.Empty;
            switch (AccType)
            {
                case AcceleratorType.Plus:
                    // The current-user hive is tried first. GetRegistryValue returns the ""
                    // default when the key or value is missing, and Convert.ToString yields an
                    // empty string for null, so the IsNullOrEmpty test covers both.
                    appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                        DiRegistries.CurrentUser,
                        AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus,
                        "Manifest", ""));
                    if (string.IsNullOrEmpty(appInstalledFolder))
                    {
                        // Falls back to the machine-wide registration only when no per-user value
                        // was found.
                        appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                            DiRegistries.LocalMachine,
                            AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerPlus,
                            "Manifest", ""));
                    }
                    break;
                case AcceleratorType.Lite:
                    appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                        DiRegistries.CurrentUser,
                        AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite,
                        "Manifest", ""));
                    if (string.IsNullOrEmpty(appInstalledFolder))
                    {
                        appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                            DiRegistries.LocalMachine,
                            AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerLite,
                            "Manifest", ""));
                    }
                    break;
                case AcceleratorType.Sage300:
                    appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                        DiRegistries.CurrentUser,
                        AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300,
                        "Manifest", ""));
                    if (string.IsNullOrEmpty(appInstalledFolder))
                    {
                        appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                            DiRegistries.LocalMachine,
                            AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAppContainerSage300,
                            "Manifest", ""));
                    }
                    break;
                default:
                    // Any other type uses the ZalnoFenOutlookAddOnNew registration name instead of
                    // a variant container name.
                    appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                        DiRegistries.CurrentUser,
                        AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew,
                        "Manifest", ""));
                    if (string.IsNullOrEmpty(appInstalledFolder))
                    {
                        appInstalledFolder = Convert.ToString(RegistryHelper.GetRegistryValue(
                            DiRegistries.LocalMachine,
                            AppConstants.SoftwareMicrosoftOffice + AppConstants.OutlookAddins + "\\" + AppConstants.ZalnoFenOutlookAddOnNew,
                            "Manifest", ""));
                    }
                    break;
            }

            if (!string.IsNullOrEmpty(appInstalledFolder))
            {
                // Drops the |vstolocal marker so only a path remains; GetDirectoryName then
                // removes the file name, e.g. C:\Addins\AddIn.vsto|vstolocal becomes C:\Addins.
                appInstalledFolder = appInstalledFolder.Replace("|vstolocal", "");
                return System.IO.Path.GetDirectoryName(appInstalledFolder);
            }

            // Returns an empty string when neither hive held a Manifest value.
            return "";
        }

        public static string WebView2Version
        {
            get
            {
                // Null marks "not yet looked up". After the first call this field is non-null, so
                // the registry is read once per process.
                if (_cachedWebView2Version == null)
                {
                    // Reads the runtime's pv value from the current-user key, then from the
                    // machine-wide WOW6432Node key when the first read gives nothing.
                    string version = Convert.ToString(RegistryHelper.GetRegistryValue(
                                                DiRegistries.CurrentUser,
                                                AppConstants.WebView2Runtime,
                                                "pv", ""));
                    if (string.IsNullOrEmpty(version))
                    {
                        version = Convert.ToString(RegistryHelper.GetRegistryValue(
                                                DiRegistries.LocalMachine,
                                                AppConstants.WebView2RuntimeWow6432Node,
                                                "pv", ""));
                    }
                    _cachedWebView2Version = version;
                }
                return _cachedWebView2Version;
            }
        }

        public static string EdgeVersion
        {
            get
            {
                if (_cachedEdgeVersion == null)
                {
                    // Reads the version value under AppConstants.EdgeVersion in the current-user
                    // hive; only when that is missing or empty does it ask
                    // Utils.GetEdgeVersionByFile.
                    string version = Convert.ToString(RegistryHelper.GetRegistryValue(DiRegistries.CurrentUser, AppConstants.EdgeVersion, "version", ""));
                    if (string.IsNullOrEmpty(version))
                    {
                        // If this helper returns null, the cache stays unset and the next read
                        // repeats both lookups.
                        version = Utils.GetEdgeVersionByFile();
                    }
                    _cachedEdgeVersion = version;
                }
                return _cachedEdgeVersion;
            }
        }
        #endregion
    }
}
