/*
 * Central store of fixed strings and process-wide static state. Most string constants are setting
 * names that come in families: an unsuffixed form plus Plus, Lite and 300 forms. The rest are
 * registry key paths, regex patterns, GUID strings and default base addresses. The mutable members
 * are static, so whatever one caller assigns, every other caller reads until it is reassigned.
 * These include the error flags and details, the upload and send flags, the detected runtime
 * versions, the access type and the current and new versions.
 */
using System.Diagnostics.CodeAnalysis;
using System;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;

namespace LandaTro.helpers
{
    [SuppressMessage("ReSharper", "MemberHidesStaticFromOuterClass")]
    public static class AppConstants
    {
        public const string SystemCannotFindFile = "The system cannot find the file specified";
        /// <summary>
        /// A subkey path written without a leading backslash. The hive is not part of the string,
        /// so the caller has to choose it.
        /// </summary>
        public const string HKCU_LandaTroConfig = @"SOFTWARE\LandaTro";
        /// <summary>
        /// Each family has an unsuffixed name plus Plus, Lite and 300 forms. A new family follows
        /// the same pattern with all four constants.
        /// </summary>
        public const string CoreURL = "CoreURL";
        public const string CoreURLPlus = "CoreURLPlus";
        public const string CoreURLLite = "CoreURLLite";
        public const string CoreURL300 = "CoreURL300";
        public const string DebugMode = "debugMode";
        public const string DebugModePlus = "debugModePlus";
        public const string DebugModeLite = "debugModeLite";
        public const string DebugMode300 = "debugMode300";
        public const string UserAgent = "userAgent";
        public const string CustomerCode = "customercode";
        public const string TaskpaneWidth = "taskpanewidth";
        public const string LoggingMode = "loggingMode";
        public const string LoggingModePlus = "loggingModePlus";
        public const string LoggingModeLite = "loggingModeLite";
        public const string LoggingMode300 = "loggingMode300";
        public const string DiagnosticsMode = "diagnosticsMode";
        public const string DiagnosticsModePlus = "diagnosticsModePlus";
        public const string DiagnosticsModeLite = "diagnosticsModeLite";
        public const string DiagnosticsMode300 = "diagnosticsMode300";
        public const string FirstRun = "FirstRun";
        public const string FirstRunPlus = "FirstRunPlus";
        public const string FirstRunLite = "FirstRunLite";
        public const string FirstRun300 = "FirstRun300";
        public const string UiVisible = "UiVisible";
        public const string UiVisiblePlus = "UiVisiblePlus";
        public const string UiVisibleLite = "UiVisibleLite";
        public const string UiVisible300 = "UiVisible300";
        public const string LinkOutlookSend = "LinkOutlookSend";
        public const string LinkOutlookSendPlus = "LinkOutlookSendPlus";
        public const string LinkOutlookSendLite = "LinkOutlookSendLite";
        public const string LinkOutlookSend300 = "LinkOutlookSend300";
        public const string LinkOpenTaskPaneOnOutlookStarts = "LinkOpenTaskPaneOnOutlookStarts";
        public const string LinkOpenTaskPaneOnOutlookStartsPlus = "LinkOpenTaskPaneOnOutlookStartsPlus";
        public const string LinkOpenTaskPaneOnOutlookStartsLite = "LinkOpenTaskPaneOnOutlookStartsLite";
        public const string LinkOpenTaskPaneOnOutlookStarts300 = "LinkOpenTaskPaneOnOutlookStarts300";
        public const string CheckNewVersionOfAddin = "CheckNewVersionOfAddin";
        public const string CheckNewVersionOfAddinPlus = "CheckNewVersionOfAddinPlus";
        public const string CheckNewVersionOfAddinLite = "CheckNewVersionOfAddinLite";
        public const string CheckNewVersionOfAddin300 = "CheckNewVersionOfAddin300";
        public const string UpdateNotificationLastVersion = "UpdateNotificationLastVersion";
        public const string UpdateNotificationSnoozeUntil = "UpdateNotificationSnoozeUntil";
        /// <summary>
        /// Optional; when set, the update check and download use this address instead of the
        /// built-in one (Utils.BaseVersionUrl).
        /// </summary>
        public const string BaseVersionUrl = "BaseVersionUrl";
        public const string EnableCalendarLink = "EnableCalendarLink";
        public const string EnableCalendarLinkPlus = "EnableCalendarLinkPlus";
        public const string EnableCalendarLinkLite = "EnableCalendarLinkLite";
        public const string EnableCalendarLink300 = "EnableCalendarLink300";
        public const string HideSendAndSaveButton = "HideSendAndSaveButton";
        public const string HideSendAndSaveButtonPlus = "HideSendAndSaveButtonPlus";
        public const string HideSendAndSaveButtonLite = "HideSendAndSaveButtonLite";
        public const string HideSendAndSaveButton300 = "HideSendAndSaveButton300";
        public const string EnablePhoneNumberParse = "EnablePhoneNumberParse";
        public const string EnablePhoneNumberParsePlus = "EnablePhoneNumberParsePlus";
        public const string EnablePhoneNumberParseLite = "EnablePhoneNumberParseLite";
        public const string EnablePhoneNumberParse300 = "EnablePhoneNumberParse300";
        public const string TagAreaIsSubject = "TagAreaIsSubject";
        public const string TagAreaIsSubjectPlus = "TagAreaIsSubjectPlus";
        public const string TagAreaIsSubjectLite = "TagAreaIsSubjectLite";
        public const string TagAreaIsSubject300 = "TagAreaIsSubject300";
        public const string HelpURL = "HelpURL";
        public const string UiVisibleCaption = "UI Visible";
        public const string OutlookVersion = "OutlookVersion";
        /// <summary>
        /// Three GUID strings, one for each suffixed variant, written without braces. The
        /// unsuffixed variant has none here.
        /// </summary>
        public const string GuidPlus = "5E311F7A-86D7-4592-9F0B-70F13E84B583";
        public const string GuidLite = "6E311F7A-86D7-4592-9F0B-70F13E84B584";
        public const string Guid300 = "7E311F7A-86D7-4592-9F0B-70F13E84B585";
        public const string Manifest = "Manifest";
        /// <summary>
        /// Each read of these expression-bodied members returns the same literal. The slashes at
        /// the joins let paths be built by concatenation: SoftwareMicrosoftOffice + X +
        /// OutlookAddins + Y gives Software\Microsoft\Office\X\Outlook\Addins\Y.
        /// </summary>
        public static string SoftwareMicrosoftOffice => @"Software\Microsoft\Office\";
        public static string OutlookAddins => @"\Outlook\Addins\";
        /// <summary>
        /// Same key under two roots. 64-bit Windows shows registry entries written by 32-bit
        /// installers under Wow6432Node, so a lookup may need both.
        /// </summary>
        public static string WebView2Runtime => @"Software\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        public static string WebView2RuntimeWow6432Node => @"Software\Wow6432Node\Microsoft\EdgeUpdate\Clients\{F3017226-FE2A-4295-8BDF-00C3A9A7E4C5}";
        public static string EdgeVersion => @"Software\Microsoft\Edge\BLBeacon";
        public static string EdgeFilePath => @"C:\Program Files (x86)\Microsoft\Edge\Application\msedge.exe";
        public static string ZalnoFenOutlookAddOnNew => "ZalnoFen Outlook App Container";
        public static string ZalnoFenOutlookAppContainerPlus => "ZalnoFen Outlook App Container - Plus";
        public static string ZalnoFenOutlookAppContainerLite => "ZalnoFen Outlook App Container - Lite";
        public static string ZalnoFenOutlookAppContainerSage300 => "ZalnoFen Outlook App Container - Sage 300";
        public const string AcceleratorPlusDefaultUrl = "https://acplus1.accelerator.example/#/";
        public const string AcceleratorLiteDefaultUrl = "https://aclite1.accelerator.example/#/";
        public const string Accelerator300DefaultUrl = "https://ac300.accelerator.example/#/";
        public const string AcceleratorDefaultUrl = "https://aclive1.accelerator.example/#/";

        /// <summary>
        /// These static auto-properties start as false or null. Each detail string is separate from
        /// its flag, so setting one does not set the other.
        /// </summary>
        public static bool IsErrorExist { get; set; }
        public static bool IsWebhookErrorExist { get; set; }
        public static bool EmailUpload { get; set; }
        public static bool EmailAttachmentUpload { get; set; }
        public static string ErrorsDetail { get; set; }
        public static string WebhookErrorsDetail { get; set; }

        /// <summary>
        /// These are public static fields, not const or readonly, so any code can reassign them.
        /// The char Comma fits String.Split(char[]), while CommaString fits concatenation and
        /// String.Join.
        /// </summary>
        public static char Comma = ',';
        public static string Dot = ".";
        public static string CommaString = ",";
        public static string Tilde = "~";
        public static string Ampersat = "@";
        public static string Empty = "";
        /// <summary>
        /// Has no leading slash, so joined to a base that ends in '/', such as the defaults above,
        /// it gives a single separator.
        /// </summary>
        public static string FirstRunUrl => "firstrun/outlookaddin";
        public static string ActiveTabName = "activeTabName";
        public static string ScreenMetadata = "screenMetadata";
        public static string TagPrefixSuffix = "tagPrefixSuffix";
        public static string taghtmlstyle = "taghtmlstyle";
        /// <summary>
        /// Anchored only at the start. It matches an http or https scheme, one run of word
        /// characters or hyphens, and one further character of any kind, and ignores whatever
        /// follows.
        /// </summary>
        public static string UrlRegexPattern = "^http(s)?://([\\w-]+.)";
        /// <summary>
        /// Anchored at both ends. After the scheme come one or more segments, each a
        /// word-and-hyphen run plus any one character. The path must then end in eware.dll,
        /// eware.dll/, eware.dll/ followed by more text, crm or crm/.
        /// </summary>
        public static string RestrictedUrlRegexPattern = "^http(s)?://([\\w-]+.)+(eware.dll/(.+?)|eware.dll|eware.dll/|crm|crm/)$";
        public static string AnyWordRegexPattern = "(.+?)";
        /// <summary>
        /// Captures a drive letter and a colon, then every following character except angle
        /// brackets, colon, double quote, pipe, question mark and asterisk. Spaces and commas are
        /// allowed, so in 'C:\a b.txt, next' the match runs to the end.
        /// </summary>
        public static string DirectryExtractRegexPattern = @"([A-Z]:[^\<\>\:\""\|\?\*]+)";
        /// <summary>
        /// Captures the text between 'cid' and the closing quote of an img src, so src="cid:part1"
        /// yields ':part1' with the colon kept. This form needs a '&gt;' after it; the next pattern
        /// does not.
        /// </summary>
        public static string ImgSrcCidMatchPattern = "<img.+?src=[\"']cid(.+?)[\"'].*?>";
        public static string ImgSrcCidWithoutCloseMatchPattern = "<img.+?src=[\"']cid(.+?)[\"'].*?";
        public static string InternetCalendars = "Internet Calendars";
        public static string PublicFolder = "Public Folder";
        public static string OnlineArchive = "Online Archive";
        public static string LocalHost = "localhost";
        public static string FileWithSlashes = "file://";
        public static string Calendar = "Calendar";
        public static string GoogleUrl = "http://www.google.com";
        public static bool SendPerformed { get; set; }
        /// <summary>
        /// The regex engine takes the first alternative that matches at a position, not the
        /// longest, so the order of the four alternatives decides the result. The last one accepts
        /// a bare run of 5 to 10 digits with an optional trailing hyphen.
        /// </summary>
        public static string PhoneNumbersRegexPattern = "\\(?\\d{1,4}\\)?[-\\+]? *\\d{4}[-]? *[-]?\\d{0,4}|\\d{1,3}[-\\.+]\\d{1,3}[-\\.+]\\d{1,4}[-\\.+]?\\d{1,4}|\\(?[\\+]?\\d{2,5}\\)?[-+]? \\(?\\d{0,3}\\)?[-\\+]? *\\d{1,4}[-]? *[-]?\\d{1,4} *[-]?\\d{1,4} *[-]?\\d{1,4} *[-]?\\d{1,4}|\\d{5,10}[-]?";
        
        /// <summary>
        /// No need to extend the following RegExes, as they are only/major used by regex match:
        /// </summary>        
        public static string DateRegexPattern = @"^(\d{1,4})[-.\/](\d{1,2})[-.\/](\d{1,4})$";
        ///This will preserve the basic phone numbers.
        
        public static int MinPhoneNumberLength = 5;
        /// <summary>
        /// Null until assigned at runtime, and held as text rather than as Version.
        /// </summary>
        public static string WebView2RuntimeVersion { set; get; }
        public static string MicrosoftEdgeVersion { set; get; }


        /// <summary>
        /// Gets or sets the user's access type - Lite, Plus or 300
        /// </summary>
        public static AcceleratorType AccType { get; set; }

        /// <summary>
        /// Gets or sets the current version of the Add-in
        /// </summary>
        public static Version CurrentVersion { get; set; }

        /// <summary>
        /// Gets or sets the new version of the Add-in
        /// </summary>
        public static Version NewVersion { get; set; }
    }
}
