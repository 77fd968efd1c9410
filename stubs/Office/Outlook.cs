// Stands in for Outlook's object model (Microsoft.Office.Interop.Outlook, the Outlook primary
// interop assembly): the interfaces, their event interfaces and event delegates, in Outlook's
// shapes (an item interface such as MailItem joins _MailItem and ItemEvents_10_Event), with the
// members the add-in calls. The in-memory Outlook behind them is in OutlookModel.cs,
// OutlookItems.cs and OutlookWindows.cs.
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
    using Microsoft.Office.Interop.Outlook.InMemory;

    // ---- event delegates ----
    public delegate void ApplicationEvents_11_ItemSendEventHandler(object Item, ref bool Cancel);
    public delegate void StoresEvents_12_StoreAddEventHandler(Store Store);
    public delegate void MAPIFolderEvents_12_BeforeItemMoveEventHandler(object Item, MAPIFolder MoveTo, ref bool Cancel);
    public delegate void ItemsEvents_ItemAddEventHandler(object Item);
    public delegate void ItemsEvents_ItemChangeEventHandler(object Item);
    public delegate void ItemsEvents_ItemRemoveEventHandler();
    public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
    public delegate void ExplorerEvents_10_ActivateEventHandler();
    public delegate void ExplorerEvents_10_CloseEventHandler();
    public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
    public delegate void InspectorEvents_10_ActivateEventHandler();
    public delegate void InspectorEvents_10_CloseEventHandler();
    public delegate void ItemEvents_10_OpenEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_CloseEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_SendEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_WriteEventHandler(ref bool Cancel);
    public delegate void ItemEvents_10_ReplyEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ReplyAllEventHandler(object Response, ref bool Cancel);
    public delegate void ItemEvents_10_ForwardEventHandler(object Forward, ref bool Cancel);

    // ---- application and session ----
    public interface _Application
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Name { get; }
        string Version { get; }
        Explorers Explorers { get; }
        Inspectors Inspectors { get; }
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        object CreateItem(OlItemType ItemType);
        NameSpace GetNamespace(string Type);
    }

    public interface ApplicationEvents_11_Event
    {
        event ApplicationEvents_11_ItemSendEventHandler ItemSend;
    }

    /// <summary>`new Application()` gives the running in-memory Outlook.</summary>
    [ComImport, Guid("00063001-0000-0000-C000-000000000046"), CoClass(typeof(ApplicationClass))]
    public interface Application : _Application, ApplicationEvents_11_Event { }

    /// <summary>
    /// Outlook's NameSpace also has Logon and CreateRecipient, which are missing here. A recipient
    /// can only be made through an item's Recipients.Add.
    /// </summary>
    public interface _NameSpace
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Type { get; }
        Recipient CurrentUser { get; }
        Folders Folders { get; }
        Stores Stores { get; }
        Categories Categories { get; }
        Accounts Accounts { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        object GetItemFromID(string EntryIDItem, object EntryIDStore = null);
        MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null);
        object OpenSharedItem(string Path);
    }

    public interface NameSpace : _NameSpace { }

    public interface _Account
    {
        Application Application { get; }
        NameSpace Session { get; }
        string DisplayName { get; }
        string SmtpAddress { get; }
        string UserName { get; }
        Store DeliveryStore { get; }
    }

    public interface Account : _Account { }

    public interface Accounts : IEnumerable
    {
        int Count { get; }
        Account this[object Index] { get; }
    }

    // ---- stores and folders ----
    public interface _Stores : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        int Count { get; }
        Store this[object Index] { get; }
    }

    public interface StoresEvents_12_Event
    {
        event StoresEvents_12_StoreAddEventHandler StoreAdd;
    }

    public interface Stores : _Stores, StoresEvents_12_Event { }

    public interface _Store
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string DisplayName { get; }
        string StoreID { get; }
        string FilePath { get; }
        OlExchangeStoreType ExchangeStoreType { get; }
        MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType);
        MAPIFolder GetRootFolder();
    }

    public interface Store : _Store { }

    /// <summary>
    /// Outlook's folder also has Delete, MoveTo and CopyTo. None of them exist here, so folders
    /// can't be removed or moved through this interface.
    /// </summary>
    public interface MAPIFolder
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Name { get; set; }
        string EntryID { get; }
        string StoreID { get; }
        Store Store { get; }
        Items Items { get; }
        Folders Folders { get; }
        OlItemType DefaultItemType { get; }
        string FolderPath { get; }
    }

    public interface MAPIFolderEvents_12_Event
    {
        event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove;
    }

    public interface Folder : MAPIFolder, MAPIFolderEvents_12_Event { }

    public interface _Folders : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        MAPIFolder this[object Index] { get; }
        MAPIFolder Add(string Name, object Type = null);
    }

    public interface Folders : _Folders { }

    /// <summary>
    /// Outlook's Items also has Find, Restrict, Sort, GetFirst and GetNext, which do not exist
    /// here. Items can only be counted, indexed, enumerated and added to.
    /// </summary>
    public interface _Items : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        object this[object Index] { get; }
        object Add(object Type = null);
    }

    public interface ItemsEvents_Event
    {
        event ItemsEvents_ItemAddEventHandler ItemAdd;
        event ItemsEvents_ItemChangeEventHandler ItemChange;
        event ItemsEvents_ItemRemoveEventHandler ItemRemove;
    }

    public interface Items : _Items, ItemsEvents_Event { }

    // ---- windows ----
    public interface _Explorers : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        int Count { get; }
        Explorer this[object Index] { get; }
    }

    public interface Explorers : _Explorers { }

    public interface _Explorer
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Caption { get; }
        MAPIFolder CurrentFolder { get; set; }
        Selection Selection { get; }
        void Activate();
        void Close();
        void Display();
    }

    public interface ExplorerEvents_10_Event
    {
        event ExplorerEvents_10_ActivateEventHandler Activate;
        event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
        event ExplorerEvents_10_CloseEventHandler Close;
    }

    public interface Explorer : _Explorer, ExplorerEvents_10_Event { }

    public interface Selection : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        object this[object Index] { get; }
    }

    public interface _Inspectors : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        int Count { get; }
        Inspector this[object Index] { get; }
    }

    public interface InspectorsEvents_Event
    {
        event InspectorsEvents_NewInspectorEventHandler NewInspector;
    }

    public interface Inspectors : _Inspectors, InspectorsEvents_Event { }

    public interface _Inspector
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Caption { get; }
        object CurrentItem { get; }
        void Activate();
        void Close(OlInspectorClose SaveMode);
        void Display(object Modal = null);
    }

    public interface InspectorEvents_10_Event
    {
        event InspectorEvents_10_ActivateEventHandler Activate;
        event InspectorEvents_10_CloseEventHandler Close;
    }

    public interface Inspector : _Inspector, InspectorEvents_10_Event { }

    // ---- items ----
    public interface ItemEvents_10_Event
    {
        event ItemEvents_10_OpenEventHandler Open;
        event ItemEvents_10_CloseEventHandler Close;
        event ItemEvents_10_SendEventHandler Send;
        event ItemEvents_10_WriteEventHandler Write;
        event ItemEvents_10_ReplyEventHandler Reply;
        event ItemEvents_10_ReplyAllEventHandler ReplyAll;
        event ItemEvents_10_ForwardEventHandler Forward;
    }

    /// <summary>What mail, meeting and appointment items have in common.</summary>
    public interface _OutlookItemCommon
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string EntryID { get; }
        string MessageClass { get; set; }
        string Subject { get; set; }
        string Body { get; set; }
        string Categories { get; set; }
        DateTime CreationTime { get; }
        OlImportance Importance { get; set; }
        bool Saved { get; }
        string ConversationID { get; }
        string ConversationIndex { get; }
        string ConversationTopic { get; }
        Recipients Recipients { get; }
        Attachments Attachments { get; }
        UserProperties UserProperties { get; }
        PropertyAccessor PropertyAccessor { get; }
        Inspector GetInspector { get; }
        void Save();
        void SaveAs(string Path, object Type = null);
        void Display(object Modal = null);
        void Close(OlInspectorClose SaveMode);
        object Move(MAPIFolder DestFldr);
        void Delete();
    }

    public interface _MailItem : _OutlookItemCommon
    {
        string HTMLBody { get; set; }
        OlBodyFormat BodyFormat { get; set; }
        string To { get; set; }
        string CC { get; set; }
        string BCC { get; set; }
        string SenderName { get; }
        string SenderEmailAddress { get; }
        AddressEntry Sender { get; set; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        bool Sent { get; }
        Account SendUsingAccount { get; set; }
        MailItem Reply();
        MailItem ReplyAll();
        MailItem Forward();
        void Send();
    }

    public interface MailItem : _MailItem, ItemEvents_10_Event { }

    public interface _AppointmentItem : _OutlookItemCommon
    {
        DateTime Start { get; set; }
        DateTime End { get; set; }
        DateTime StartUTC { get; set; }
        DateTime EndUTC { get; set; }
        int Duration { get; set; }
        string Location { get; set; }
        string Organizer { get; }
        bool AllDayEvent { get; set; }
        bool IsRecurring { get; }
        OlRecurrenceState RecurrenceState { get; }
        string GlobalAppointmentID { get; }
        OlMeetingStatus MeetingStatus { get; set; }
        OlBusyStatus BusyStatus { get; set; }
        bool ReminderSet { get; set; }
        int ReminderMinutesBeforeStart { get; set; }
        string RequiredAttendees { get; set; }
        string OptionalAttendees { get; set; }
        RecurrencePattern GetRecurrencePattern();
        void Send();
    }

    public interface AppointmentItem : _AppointmentItem, ItemEvents_10_Event { }

    public interface _MeetingItem : _OutlookItemCommon
    {
        string SenderName { get; }
        string SenderEmailAddress { get; }
        DateTime SentOn { get; }
        DateTime ReceivedTime { get; }
        AppointmentItem GetAssociatedAppointment(bool AddToCalendar);
        MailItem Reply();
        MailItem ReplyAll();
        MeetingItem Forward();
        void Send();
    }

    public interface MeetingItem : _MeetingItem, ItemEvents_10_Event { }

    public interface RecurrencePattern
    {
        OlRecurrenceType RecurrenceType { get; set; }
        int Interval { get; set; }
        int Duration { get; set; }
        int DayOfMonth { get; set; }
        int MonthOfYear { get; set; }
        int Instance { get; set; }
        OlDaysOfWeek DayOfWeekMask { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTime PatternStartDate { get; set; }
        DateTime PatternEndDate { get; set; }
        bool NoEndDate { get; set; }
        int Occurrences { get; set; }
    }

    // ---- recipients, address entries ----
    public interface Recipients : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        Recipient this[object Index] { get; }
        Recipient Add(string Name);
        void Remove(int Index);
        bool ResolveAll();
    }

    public interface Recipient
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Name { get; }
        string Address { get; }
        AddressEntry AddressEntry { get; }
        int Index { get; }
        int Type { get; set; }
        bool Resolved { get; }
        OlResponseStatus MeetingResponseStatus { get; }
        PropertyAccessor PropertyAccessor { get; }
        bool Resolve();
        void Delete();
    }

    public interface AddressEntry
    {
        Application Application { get; }
        NameSpace Session { get; }
        string Name { get; }
        string Address { get; }
        string Type { get; }
        ExchangeUser GetExchangeUser();
    }

    public interface _ExchangeUser : AddressEntry
    {
        string PrimarySmtpAddress { get; }
    }

    public interface ExchangeUser : _ExchangeUser { }

    // ---- attachments, properties, categories ----
    public interface Attachments : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        Attachment this[object Index] { get; }
        Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null);
        void Remove(int Index);
    }

    public interface Attachment
    {
        Application Application { get; }
        OlObjectClass Class { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string DisplayName { get; set; }
        string FileName { get; }
        int Index { get; }
        int Size { get; }
        OlAttachmentType Type { get; }
        PropertyAccessor PropertyAccessor { get; }
        void SaveAsFile(string Path);
        void Delete();
    }

    public interface PropertyAccessor
    {
        object GetProperty(string SchemaName);
        void SetProperty(string SchemaName, object Value);
    }

    public interface UserProperties : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        UserProperty this[object Index] { get; }
        UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null);
        UserProperty Find(string Name, object Custom = null);
        void Remove(int Index);
    }

    public interface UserProperty
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Name { get; }
        OlUserPropertyType Type { get; }
        object Value { get; set; }
        void Delete();
    }

    public interface _Categories : IEnumerable
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        int Count { get; }
        Category this[object Index] { get; }
        Category Add(string Name, object Color = null, object ShortcutKey = null);
        void Remove(object Index);
    }

    public interface Categories : _Categories { }

    public interface _Category
    {
        Application Application { get; }
        NameSpace Session { get; }
        object Parent { get; }
        string Name { get; set; }
        OlCategoryColor Color { get; set; }
        string CategoryID { get; }
    }

    public interface Category : _Category { }
}
