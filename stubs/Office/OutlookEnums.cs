// Stands in for the enumerations of Outlook's object model (Microsoft.Office.Interop.Outlook),
// with Outlook's values; only the names the add-in and the in-memory Outlook use.
using System;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlObjectClass
    {
        olApplication = 0, olNamespace = 1, olFolder = 2, olRecipient = 4, olAttachment = 5,
        olAppointment = 26, olExplorer = 34, olInspector = 35, olMail = 43, olMeetingRequest = 53,
        olStore = 161
    }

    /// <summary>
    /// Only mail and appointment of Outlook's item types exist here. Contact, task, note, post and
    /// the other kinds have no value, so CreateItem can't be asked for them.
    /// </summary>
    public enum OlItemType { olMailItem = 0, olAppointmentItem = 1 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9,
        olFolderDrafts = 16
    }

    public enum OlMailRecipientType { olOriginator = 0, olTo = 1, olCC = 2, olBCC = 3 }

    public enum OlMeetingRecipientType { olOrganizer = 0, olRequired = 1, olOptional = 2, olResource = 3 }

    public enum OlBodyFormat { olFormatUnspecified = 0, olFormatPlain = 1, olFormatHTML = 2, olFormatRichText = 3 }

    public enum OlCategoryColor
    {
        olCategoryColorNone = -1, olCategoryColorRed = 1, olCategoryColorOrange = 2,
        olCategoryColorPeach = 3, olCategoryColorYellow = 4, olCategoryColorGreen = 5,
        olCategoryColorTeal = 6, olCategoryColorOlive = 7, olCategoryColorBlue = 8,
        olCategoryColorPurple = 9, olCategoryColorMaroon = 10, olCategoryColorSteel = 11,
        olCategoryColorDarkSteel = 12, olCategoryColorGray = 13, olCategoryColorDarkGray = 14,
        olCategoryColorBlack = 15, olCategoryColorDarkRed = 16, olCategoryColorDarkOrange = 17,
        olCategoryColorDarkPeach = 18, olCategoryColorDarkYellow = 19, olCategoryColorDarkGreen = 20,
        olCategoryColorDarkTeal = 21, olCategoryColorDarkOlive = 22, olCategoryColorDarkBlue = 23,
        olCategoryColorDarkPurple = 24, olCategoryColorDarkMaroon = 25
    }

    public enum OlUserPropertyType { olText = 1, olNumber = 3, olDateTime = 5, olYesNo = 6, olInteger = 20 }

    public enum OlSaveAsType { olTXT = 0, olMSG = 3, olHTML = 5, olMSGUnicode = 9 }

    public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }

    public enum OlRecurrenceType
    {
        olRecursDaily = 0, olRecursWeekly = 1, olRecursMonthly = 2, olRecursMonthNth = 3,
        olRecursYearly = 5, olRecursYearNth = 6
    }

    public enum OlRecurrenceState { olApptNotRecurring = 0, olApptMaster = 1, olApptOccurrence = 2, olApptException = 3 }

    public enum OlMeetingStatus
    {
        olNonMeeting = 0, olMeeting = 1, olMeetingReceived = 3, olMeetingCanceled = 5,
        olMeetingReceivedAndCanceled = 7
    }

    public enum OlBusyStatus { olFree = 0, olTentative = 1, olBusy = 2, olOutOfOffice = 3, olWorkingElsewhere = 4 }

    public enum OlResponseStatus
    {
        olResponseNone = 0, olResponseOrganized = 1, olResponseTentative = 2, olResponseAccepted = 3,
        olResponseDeclined = 4, olResponseNotResponded = 5
    }

    [Flags]
    public enum OlDaysOfWeek
    {
        olSunday = 1, olMonday = 2, olTuesday = 4, olWednesday = 8, olThursday = 16, olFriday = 32,
        olSaturday = 64
    }

    /// <summary>
    /// Only by-value attachments exist here. Outlook also has by-reference, embedded-item and OLE
    /// attachment types.
    /// </summary>
    public enum OlAttachmentType { olByValue = 1 }

    public enum OlExchangeStoreType
    {
        olPrimaryExchangeMailbox = 0, olExchangeMailbox = 1, olExchangePublicFolder = 2,
        olNotExchange = 3, olAdditionalExchangeMailbox = 4
    }

    public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
}
