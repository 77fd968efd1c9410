// Stands in for a running Outlook (the Outlook application behind Microsoft.Office.Interop.Outlook):
// an in-memory session with its stores, folders, folder items and their events, the master
// category list and the account. OutlookSession is what a host uses to start it and fill it;
// `new Application()` and the add-in's host item reach the same session.
//
// Under Mono there is no COM, and Marshal.ReleaseComObject throws for plain managed objects.
// Every object here therefore derives from a [ComImport] class and registers an object-creation
// callback (ExtensibleClassFactory) that hands Mono a small IUnknown of its own: Mono then treats
// the object as a COM object (Marshal.IsComObject is true, ReleaseComObject returns a count)
// while its members run as plain managed code. Callers hold a proxy to each object, so these
// classes reach other objects only through members (never fields) and hand out Self, not this.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    /// <summary>The [ComImport] root that makes Mono treat the stand-in objects as COM objects.</summary>
    [ComImport, Guid("5B1E2C3D-8F41-4A6B-9C0D-7E2F3A4B5C6D")]
    public class ComStandIn { }

    /// <summary>A minimal IUnknown per object: Mono asks for one when it creates a COM object.</summary>
    internal static class ComIdentity
    {
        private delegate int QueryInterfaceFn(IntPtr self, ref Guid iid, out IntPtr ppv);
        private delegate int RefCountFn(IntPtr self);

        private static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");
        private static readonly QueryInterfaceFn queryInterface = QueryInterface;
        /// <summary>
        /// addRef and release always return 1 and free nothing, unlike a COM IUnknown, which counts
        /// references and frees the object when the count reaches zero; the memory that Create
        /// allocates for each object is not released anywhere here.
        /// </summary>
        private static readonly RefCountFn addRef = self => 1;
        private static readonly RefCountFn release = self => 1;
        private static IntPtr vtable;

        private static int QueryInterface(IntPtr self, ref Guid iid, out IntPtr ppv)
        {
            // Only IUnknown is answered; a query for any other interface gives E_NOINTERFACE with
            // a null pointer.
            ppv = iid == IID_IUnknown ? self : IntPtr.Zero;
            return ppv == IntPtr.Zero ? unchecked((int)0x80004002) : 0; // E_NOINTERFACE : S_OK
        }

        private delegate void ConstructorFn(IntPtr self);
        private static readonly ConstructorFn constructor = self => { };
        private static bool constructorRegistered;

        [DllImport("__Internal")]
        private static extern void mono_add_internal_call(string name, IntPtr method);

        /// <summary>
        /// ComStandIn's constructor is an internal call that Mono looks up (and, not finding it,
        /// prints a warning on standard output) before it runs its COM path instead; registering
        /// it keeps the output clean.
        /// </summary>
        internal static void RegisterConstructor()
        {
            lock (constructor)
            {
                if (constructorRegistered || Type.GetType("Mono.Runtime") == null) return;
                constructorRegistered = true;
                try { mono_add_internal_call(typeof(ComStandIn).FullName + "::.ctor", Marshal.GetFunctionPointerForDelegate(constructor)); }
                catch (EntryPointNotFoundException) { }
                catch (DllNotFoundException) { }
            }
        }

        /// <summary>Each object needs its own pointer: Mono keeps one proxy per IUnknown.</summary>
        internal static IntPtr Create(IntPtr outer)
        {
            lock (queryInterface)
            {
                if (vtable == IntPtr.Zero)
                {
                    vtable = Marshal.AllocHGlobal(3 * IntPtr.Size);
                    Marshal.WriteIntPtr(vtable, 0, Marshal.GetFunctionPointerForDelegate(queryInterface));
                    Marshal.WriteIntPtr(vtable, IntPtr.Size, Marshal.GetFunctionPointerForDelegate(addRef));
                    Marshal.WriteIntPtr(vtable, 2 * IntPtr.Size, Marshal.GetFunctionPointerForDelegate(release));
                }
            }
            IntPtr unknown = Marshal.AllocHGlobal(IntPtr.Size);
            Marshal.WriteIntPtr(unknown, vtable);
            return unknown;
        }
    }

    /// <summary>Base of every in-memory Outlook object.</summary>
    public abstract class OutlookObject : ComStandIn
    {
        private object self;

        protected OutlookObject(OutlookSession session)
        {
            S = session;
        }

        internal OutlookSession S { get; }

        /// <summary>This object as its callers hold it.</summary>
        protected object Self { get { return self ?? this; } }

        internal void Bind(object proxy) { self = proxy; }

        internal static T New<T>(T created) where T : OutlookObject
        {
            created.Bind(created);
            return created;
        }

        /// <summary>Called from each concrete class's static constructor.</summary>
        protected static void RegisterComStandIn()
        {
            ComIdentity.RegisterConstructor();
            ExtensibleClassFactory.RegisterObjectCreationCallback(ComIdentity.Create);
        }

        public Application Application { get { return S.Application; } }
        public NameSpace Session { get { return S.NameSpace; } }

        public override bool Equals(object obj) { return ReferenceEquals(obj, this) || (obj != null && ReferenceEquals(obj, self)); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        /// <summary>1-based index or name lookup as Outlook's collections do it.</summary>
        internal static T At<T>(IList<T> list, object index, Func<T, string> name)
        {
            if (index is string)
            {
                foreach (T entry in list)
                    if (string.Equals(name(entry), (string)index, StringComparison.OrdinalIgnoreCase)) return entry;
            }
            else
            {
                int i = Convert.ToInt32(index);
                if (i >= 1 && i <= list.Count) return list[i - 1];
            }
            throw new COMException("Array index out of bounds.", unchecked((int)0x8002000B));
        }

        internal static COMException NotFound()
        {
            return new COMException("The operation failed. An object could not be found.", unchecked((int)0x8004010F));
        }
    }

    /// <summary>An Outlook collection: Count, a 1-based or by-name indexer, foreach.</summary>
    public abstract class OutlookList<T> : OutlookObject where T : class
    {
        private readonly object parent;
        private readonly List<T> list = new List<T>();

        protected OutlookList(OutlookSession session, object parent) : base(session) { this.parent = parent; }

        protected abstract string NameOf(T entry);

        public object Parent { get { return parent; } }
        public int Count { get { return list.Count; } }
        public T this[object Index] { get { return At(list, Index, NameOf); } }
        public IEnumerator GetEnumerator() { return Entries.GetEnumerator(); }

        internal T[] Entries { get { lock (S.Sync) return list.ToArray(); } }
        internal int IndexOf(T entry) { return list.IndexOf(entry) + 1; }

        /// <summary>Adds or removes an entry; an item owning the collection becomes unsaved.</summary>
        protected T Added(T entry)
        {
            lock (S.Sync) list.Add(entry);
            if (parent is ItemBase) ((ItemBase)parent).Changed();
            return entry;
        }

        protected void Removed(T entry)
        {
            lock (S.Sync) list.Remove(entry);
            if (parent is ItemBase) ((ItemBase)parent).Changed();
        }
    }

    /// <summary>
    /// The running in-memory Outlook: one user, one account, a default store with Inbox, Sent
    /// Items, Calendar, Deleted Items and Drafts, one explorer on the Inbox.
    /// </summary>
    public class OutlookSession
    {
        private static OutlookSession current;
        private readonly List<Store> stores = new List<Store>();
        private int lastId;

        internal readonly object Sync = new object();
        internal event ApplicationEvents_11_ItemSendEventHandler ItemSend;
        internal event StoresEvents_12_StoreAddEventHandler StoreAdd;

        /// <summary>The running Outlook; started with the default user when nothing started it.</summary>
        public static OutlookSession Current
        {
            get
            {
                if (current == null) Start();
                return current;
            }
        }

        /// <summary>Starts a new in-memory Outlook, which becomes Current.</summary>
        public static OutlookSession Start(string userName = "Outlook User", string userAddress = "user@example.com")
        {
            current = new OutlookSession(userName, userAddress);
            current.Open();
            return current;
        }

        private OutlookSession(string userName, string userAddress)
        {
            UserName = userName;
            UserAddress = userAddress;
        }

        private void Open()
        {
            Application = OutlookObject.New(new ApplicationClass(this));
            NameSpace = OutlookObject.New(new NameSpaceImpl(this));
            Stores = OutlookObject.New(new StoresImpl(this, stores));
            Categories = OutlookObject.New(new CategoriesImpl(this, NameSpace));
            foreach (string color in new[] { "Red", "Orange", "Yellow", "Green", "Blue", "Purple" })
                Categories.Add(color + " Category", Enum.Parse(typeof(OlCategoryColor), "olCategoryColor" + color));
            CurrentUser = OutlookObject.New(new RecipientImpl(this, null, UserName, UserAddress, (int)OlMailRecipientType.olOriginator));
            CurrentUser.Resolve();
            Store store = AddStore(UserAddress);
            Account = OutlookObject.New(new AccountImpl(this, store));
            Explorers = OutlookObject.New(new ExplorersImpl(this));
            ExplorersImpl.Open(this, store.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            Inspectors = OutlookObject.New(new InspectorsImpl(this));
        }

        public string UserName { get; }
        public string UserAddress { get; }
        public Application Application { get; private set; }
        public NameSpace NameSpace { get; private set; }
        public Stores Stores { get; private set; }
        public Categories Categories { get; private set; }
        public Recipient CurrentUser { get; private set; }
        public Account Account { get; private set; }
        public Explorers Explorers { get; private set; }
        public Inspectors Inspectors { get; private set; }
        public Store DefaultStore { get { return stores[0]; } }

        /// <summary>The explorer last activated (the one on the screen).</summary>
        public Explorer ActiveExplorer { get; internal set; }
        /// <summary>The open inspector last activated, or null when none is open.</summary>
        public Inspector ActiveInspector { get; internal set; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
        {
            return DefaultStore.GetDefaultFolder(folder);
        }

        /// <summary>Adds a store with the default folders; raises Stores.StoreAdd.</summary>
        public Store AddStore(string displayName)
        {
            var store = OutlookObject.New(new StoreImpl(this, displayName, NewId()));
            store.CreateFolders();
            lock (Sync) stores.Add(store);
            StoreAdd?.Invoke(store);
            return store;
        }

        /// <summary>A new unsaved item, as Application.CreateItem makes it.</summary>
        public object CreateItem(OlItemType type)
        {
            // Every type other than olAppointmentItem yields a mail item here, whereas Outlook's
            // CreateItem makes a contact, task, note and so on for the matching OlItemType.
            if (type == OlItemType.olAppointmentItem)
                return OutlookObject.New(new AppointmentItemImpl(this));
            return OutlookObject.New(new MailItemImpl(this));
        }

        /// <summary>Delivers a received mail into the folder (Inbox by default); raises ItemAdd.</summary>
        public MailItem AddReceivedMail(string subject, string body, string senderName, string senderAddress,
            string to = null, string cc = null, MAPIFolder folder = null)
        {
            var mail = (MailItemImpl)CreateItem(OlItemType.olMailItem);
            mail.Subject = subject;
            mail.Body = body;
            mail.To = to ?? UserAddress;
            if (cc != null) mail.CC = cc;
            mail.Recipients.ResolveAll();
            mail.MarkReceived(senderName, senderAddress, DateTime.Now);
            mail.Deliver(folder ?? GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            return mail;
        }

        /// <summary>Saves an appointment of the user's into the Calendar; raises ItemAdd.</summary>
        public AppointmentItem AddAppointment(string subject, DateTime start, DateTime end, string location = null, string body = null)
        {
            AppointmentItem appt = NewAppointment(subject, start, end, location, body);
            appt.Save();
            return appt;
        }

        private AppointmentItemImpl NewAppointment(string subject, DateTime start, DateTime end, string location, string body)
        {
            var appt = (AppointmentItemImpl)CreateItem(OlItemType.olAppointmentItem);
            appt.Subject = subject;
            appt.Start = start;
            appt.End = end;
            appt.Location = location;
            appt.Body = body;
            return appt;
        }

        /// <summary>
        /// Delivers a meeting request from someone else into the Inbox, with its tentative
        /// appointment in the Calendar.
        /// </summary>
        public MeetingItem AddMeetingRequest(string subject, DateTime start, DateTime end, string organizerName,
            string organizerAddress, string location = null, string body = null)
        {
            AppointmentItemImpl appt = NewAppointment(subject, start, end, location, body);
            appt.MarkReceived(organizerName, organizerAddress);
            appt.Save();
            var meeting = MeetingItemImpl.For(this, appt);
            meeting.Deliver(GetDefaultFolder(OlDefaultFolders.olFolderInbox));
            return meeting;
        }

        /// <summary>Replaces the active explorer's selection; raises SelectionChange.</summary>
        public void Select(params object[] items)
        {
            ((ExplorerImpl)ActiveExplorer).SetSelection(items);
        }

        /// <summary>Shows the folder in the active explorer (its caption follows).</summary>
        public void ShowFolder(MAPIFolder folder)
        {
            ActiveExplorer.CurrentFolder = folder;
        }

        /// <summary>Opens the item in an inspector window (raising NewInspector) and returns it.</summary>
        public Inspector OpenInspector(object item)
        {
            ((_OutlookItemCommon)item).Display();
            return ((_OutlookItemCommon)item).GetInspector;
        }

        internal string NewId()
        {
            lock (Sync) return "00000000" + (++lastId).ToString("X8") + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        internal object FindItem(string entryId)
        {
            foreach (Store store in Stores)
            {
                object found = FindItem((FolderImpl)store.GetRootFolder(), entryId);
                if (found != null) return found;
            }
            return null;
        }

        private static object FindItem(FolderImpl folder, string entryId)
        {
            foreach (object item in folder.ItemList)
                if (((_OutlookItemCommon)item).EntryID == entryId) return item;
            foreach (FolderImpl child in folder.Folders)
            {
                object found = FindItem(child, entryId);
                if (found != null) return found;
            }
            return null;
        }

        internal MAPIFolder FindFolder(MAPIFolder folder, string entryId)
        {
            if (folder.EntryID == entryId) return folder;
            foreach (MAPIFolder child in folder.Folders)
            {
                MAPIFolder found = FindFolder(child, entryId);
                if (found != null) return found;
            }
            return null;
        }

        internal bool RaiseItemSend(object item)
        {
            bool cancel = false;
            ItemSend?.Invoke(item, ref cancel);
            return cancel;
        }
    }
}

namespace Microsoft.Office.Interop.Outlook
{
    using Microsoft.Office.Interop.Outlook.InMemory;

    /// <summary>Outlook's application; every instance is the running in-memory Outlook.</summary>
    public class ApplicationClass : OutlookObject, Application
    {
        static ApplicationClass() { RegisterComStandIn(); }

        public ApplicationClass() : base(OutlookSession.Current) { }
        internal ApplicationClass(OutlookSession session) : base(session) { }

        public OlObjectClass Class { get { return OlObjectClass.olApplication; } }
        public object Parent { get { return null; } }
        public string Name { get { return "Outlook"; } }
        /// <summary>
        /// Version is a fixed string, whereas Outlook reports the build that is installed.
        /// </summary>
        public string Version { get { return "16.0.0.0"; } }
        public Explorers Explorers { get { return S.Explorers; } }
        public Inspectors Inspectors { get { return S.Inspectors; } }
        public Explorer ActiveExplorer() { return S.ActiveExplorer; }
        public Inspector ActiveInspector() { return S.ActiveInspector; }
        public object CreateItem(OlItemType ItemType) { return S.CreateItem(ItemType); }

        public NameSpace GetNamespace(string Type)
        {
            if (!string.Equals(Type, "MAPI", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("Only the MAPI namespace exists.", nameof(Type));
            return S.NameSpace;
        }

        public event ApplicationEvents_11_ItemSendEventHandler ItemSend
        {
            add { S.ItemSend += value; }
            remove { S.ItemSend -= value; }
        }
    }
}

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class NameSpaceImpl : OutlookObject, NameSpace
    {
        static NameSpaceImpl() { RegisterComStandIn(); }
        internal NameSpaceImpl(OutlookSession session) : base(session) { }

        public OlObjectClass Class { get { return OlObjectClass.olNamespace; } }
        public object Parent { get { return S.Application; } }
        public string Type { get { return "MAPI"; } }
        public Recipient CurrentUser { get { return S.CurrentUser; } }
        public Stores Stores { get { return S.Stores; } }
        public Categories Categories { get { return S.Categories; } }
        public Accounts Accounts { get { return New(new AccountsImpl(S)); } }
        public Folders Folders { get { return New(new FoldersImpl(S, Self, S.Stores.Cast<Store>().Select(s => s.GetRootFolder()).ToList())); } }
        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return S.GetDefaultFolder(FolderType); }

        public object GetItemFromID(string EntryIDItem, object EntryIDStore = null)
        {
            // EntryIDStore is ignored: every store is searched in order and the first item with
            // that ID is returned, whereas Outlook uses the store ID, when given, to open the item
            // in that store.
            return S.FindItem(EntryIDItem) ?? throw NotFound();
        }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore = null)
        {
            // As in GetItemFromID, EntryIDStore is ignored and every store is searched, whereas
            // Outlook uses it to pick the store that holds the folder.
            foreach (Store store in S.Stores)
            {
                MAPIFolder found = S.FindFolder(store.GetRootFolder(), EntryIDFolder);
                if (found != null) return found;
            }
            throw NotFound();
        }

        /// <summary>Opens an item saved with SaveAs; the item is in no folder.</summary>
        public object OpenSharedItem(string Path) { return MsgFile.Read(S, Path); }
    }

    public class AccountImpl : OutlookObject, Account
    {
        private readonly Store store;
        static AccountImpl() { RegisterComStandIn(); }
        internal AccountImpl(OutlookSession session, Store store) : base(session) { this.store = store; }

        public string DisplayName { get { return S.UserAddress; } }
        public string SmtpAddress { get { return S.UserAddress; } }
        public string UserName { get { return S.UserName; } }
        public Store DeliveryStore { get { return store; } }
    }

    public class AccountsImpl : OutlookObject, Accounts
    {
        static AccountsImpl() { RegisterComStandIn(); }
        internal AccountsImpl(OutlookSession session) : base(session) { }

        /// <summary>
        /// Count is fixed at 1, and the indexer and enumerator see only the session's single
        /// account, whereas Outlook lists every account configured in the profile.
        /// </summary>
        public int Count { get { return 1; } }
        public Account this[object Index] { get { return At(new[] { S.Account }, Index, a => a.DisplayName); } }
        public IEnumerator GetEnumerator() { yield return S.Account; }
    }

    public class StoresImpl : OutlookObject, Stores
    {
        private readonly List<Store> stores;
        static StoresImpl() { RegisterComStandIn(); }
        internal StoresImpl(OutlookSession session, List<Store> stores) : base(session) { this.stores = stores; }

        public int Count { get { return stores.Count; } }
        public Store this[object Index] { get { return At(stores, Index, s => s.DisplayName); } }
        public IEnumerator GetEnumerator() { lock (S.Sync) return stores.ToArray().GetEnumerator(); }

        public event StoresEvents_12_StoreAddEventHandler StoreAdd
        {
            add { S.StoreAdd += value; }
            remove { S.StoreAdd -= value; }
        }
    }

    public class StoreImpl : OutlookObject, Store
    {
        private readonly string displayName, storeId;
        private MAPIFolder root;
        private readonly Dictionary<OlDefaultFolders, MAPIFolder> defaults = new Dictionary<OlDefaultFolders, MAPIFolder>();

        static StoreImpl() { RegisterComStandIn(); }

        internal StoreImpl(OutlookSession session, string displayName, string storeId) : base(session)
        {
            this.displayName = displayName;
            this.storeId = storeId;
        }

        internal void CreateFolders()
        {
            var rootFolder = New(new FolderImpl(S, (Store)Self, S.NameSpace, displayName, OlItemType.olMailItem));
            root = rootFolder;
            defaults[OlDefaultFolders.olFolderInbox] = rootFolder.AddFolder("Inbox", OlItemType.olMailItem);
            defaults[OlDefaultFolders.olFolderSentMail] = rootFolder.AddFolder("Sent Items", OlItemType.olMailItem);
            defaults[OlDefaultFolders.olFolderCalendar] = rootFolder.AddFolder("Calendar", OlItemType.olAppointmentItem);
            defaults[OlDefaultFolders.olFolderDeletedItems] = rootFolder.AddFolder("Deleted Items", OlItemType.olMailItem);
            defaults[OlDefaultFolders.olFolderDrafts] = rootFolder.AddFolder("Drafts", OlItemType.olMailItem);
        }

        public OlObjectClass Class { get { return OlObjectClass.olStore; } }
        public object Parent { get { return S.NameSpace; } }
        public string DisplayName { get { return displayName; } }
        public string StoreID { get { return storeId; } }
        /// <summary>
        /// FilePath is always empty and ExchangeStoreType is always olPrimaryExchangeMailbox, for
        /// every store including those that AddStore makes, whereas Outlook reports the store's
        /// data file path and its actual store type.
        /// </summary>
        public string FilePath { get { return ""; } }
        public OlExchangeStoreType ExchangeStoreType { get { return OlExchangeStoreType.olPrimaryExchangeMailbox; } }
        public MAPIFolder GetRootFolder() { return root; }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
        {
            MAPIFolder folder;
            // Only the five folders made in CreateFolders are registered, so asking for any other
            // default folder (Contacts, Tasks or Outbox, for example) throws the not-found
            // COMException, whereas Outlook's default store has those folders.
            if (!defaults.TryGetValue(FolderType, out folder)) throw NotFound();
            return folder;
        }
    }

    public class FolderImpl : OutlookObject, Folder
    {
        private readonly Store store;
        private readonly object parent;
        private readonly OlItemType defaultItemType;
        private readonly string entryId;
        private readonly List<object> items = new List<object>();
        private readonly List<MAPIFolder> children = new List<MAPIFolder>();
        private ItemsImpl itemsView;
        private string name;
        private MAPIFolderEvents_12_BeforeItemMoveEventHandler beforeItemMove;

        static FolderImpl() { RegisterComStandIn(); }

        internal FolderImpl(OutlookSession session, Store store, object parent, string name, OlItemType defaultItemType) : base(session)
        {
            this.store = store;
            this.parent = parent;
            this.name = name;
            this.defaultItemType = defaultItemType;
            entryId = session.NewId();
        }

        public OlObjectClass Class { get { return OlObjectClass.olFolder; } }
        public object Parent { get { return parent; } }
        public string Name { get { return name; } set { name = value; } }
        public string EntryID { get { return entryId; } }
        public string StoreID { get { return store.StoreID; } }
        public Store Store { get { return store; } }
        public OlItemType DefaultItemType { get { return defaultItemType; } }
        public Items Items { get { return itemsView ?? (itemsView = New(new ItemsImpl(S, (MAPIFolder)Self))); } }
        public Folders Folders { get { return New(new FoldersImpl(S, Self, children)); } }

        public string FolderPath
        {
            get
            {
                var parentFolder = parent as MAPIFolder;
                return (parentFolder == null ? "\\\\" : parentFolder.FolderPath + "\\") + name;
            }
        }

        public event MAPIFolderEvents_12_BeforeItemMoveEventHandler BeforeItemMove
        {
            add { beforeItemMove += value; }
            remove { beforeItemMove -= value; }
        }

        internal object[] ItemList { get { lock (S.Sync) return items.ToArray(); } }

        internal MAPIFolder AddFolder(string folderName, OlItemType itemType)
        {
            var folder = New(new FolderImpl(S, store, Self, folderName, itemType));
            lock (S.Sync) children.Add(folder);
            return folder;
        }

        /// <summary>Puts the item in this folder and raises Items.ItemAdd.</summary>
        internal void AddItem(object item)
        {
            ((ItemBase)item).SetParent((MAPIFolder)Self);
            lock (S.Sync) items.Add(item);
            ((ItemsImpl)Items).RaiseItemAdd(item);
        }

        internal void RemoveItem(object item)
        {
            bool removed;
            lock (S.Sync) removed = items.Remove(item);
            if (removed) ((ItemsImpl)Items).RaiseItemRemove();
        }

        internal void ItemChanged(object item) { ((ItemsImpl)Items).RaiseItemChange(item); }

        /// <summary>Raises BeforeItemMove; true when a handler cancelled the move.</summary>
        internal bool RaiseBeforeItemMove(object item, MAPIFolder moveTo)
        {
            bool cancel = false;
            beforeItemMove?.Invoke(item, moveTo, ref cancel);
            return cancel;
        }
    }

    public class FoldersImpl : OutlookObject, Folders
    {
        private readonly object parent;
        private readonly IList<MAPIFolder> folders;
        static FoldersImpl() { RegisterComStandIn(); }

        internal FoldersImpl(OutlookSession session, object parent, IList<MAPIFolder> folders) : base(session)
        {
            this.parent = parent;
            this.folders = folders;
        }

        public object Parent { get { return parent; } }
        public int Count { get { return folders.Count; } }
        public MAPIFolder this[object Index] { get { return At(folders, Index, f => f.Name); } }
        public IEnumerator GetEnumerator() { lock (S.Sync) return folders.ToArray().GetEnumerator(); }

        public MAPIFolder Add(string Name, object Type = null)
        {
            var folder = parent as FolderImpl;
            if (folder == null) throw new COMException("Folders cannot be added here.");
            return folder.AddFolder(Name, Type == null ? folder.DefaultItemType : (OlItemType)Convert.ToInt32(Type));
        }
    }

    /// <summary>A folder's items and their ItemAdd/ItemChange/ItemRemove events.</summary>
    public class ItemsImpl : OutlookObject, Items
    {
        private readonly MAPIFolder folder;
        private ItemsEvents_ItemAddEventHandler itemAdd;
        private ItemsEvents_ItemChangeEventHandler itemChange;
        private ItemsEvents_ItemRemoveEventHandler itemRemove;

        static ItemsImpl() { RegisterComStandIn(); }
        internal ItemsImpl(OutlookSession session, MAPIFolder folder) : base(session) { this.folder = folder; }

        private object[] List { get { return ((FolderImpl)folder).ItemList; } }

        public object Parent { get { return folder; } }
        public int Count { get { return List.Length; } }
        public object this[object Index] { get { return At(List, Index, i => ((_OutlookItemCommon)i).Subject); } }
        public IEnumerator GetEnumerator() { return List.GetEnumerator(); }

        /// <summary>A new unsaved item of the folder's kind; Save puts it in this folder.</summary>
        public object Add(object Type = null)
        {
            // Type is only converted to an int, whereas Outlook's Items.Add also accepts a message
            // class string such as "IPM.Note"; here such a string makes Convert.ToInt32 throw a
            // FormatException.
            var type = Type == null ? folder.DefaultItemType : (OlItemType)Convert.ToInt32(Type);
            var item = (ItemBase)S.CreateItem(type);
            item.SetSaveFolder(folder);
            return item;
        }

        public event ItemsEvents_ItemAddEventHandler ItemAdd { add { itemAdd += value; } remove { itemAdd -= value; } }
        public event ItemsEvents_ItemChangeEventHandler ItemChange { add { itemChange += value; } remove { itemChange -= value; } }
        public event ItemsEvents_ItemRemoveEventHandler ItemRemove { add { itemRemove += value; } remove { itemRemove -= value; } }

        internal void RaiseItemAdd(object item) { itemAdd?.Invoke(item); }
        internal void RaiseItemChange(object item) { itemChange?.Invoke(item); }
        internal void RaiseItemRemove() { itemRemove?.Invoke(); }
    }

    /// <summary>The session's master category list.</summary>
    public class CategoriesImpl : OutlookList<Category>, Categories
    {
        static CategoriesImpl() { RegisterComStandIn(); }
        internal CategoriesImpl(OutlookSession session, object parent) : base(session, parent) { }

        protected override string NameOf(Category entry) { return entry.Name; }

        /// <summary>Adds the category to the master list; a name already there gives that category.</summary>
        public Category Add(string Name, object Color = null, object ShortcutKey = null)
        {
            Category existing = Entries.FirstOrDefault(c => string.Equals(c.Name, Name, StringComparison.OrdinalIgnoreCase));
            if (existing != null) return existing;
            return Added(New(new CategoryImpl(S, Name, Color == null ? OlCategoryColor.olCategoryColorNone : (OlCategoryColor)Convert.ToInt32(Color))));
        }

        public void Remove(object Index) { Removed(this[Index]); }
    }

    public class CategoryImpl : OutlookObject, Category
    {
        private readonly string id = "{" + Guid.NewGuid().ToString().ToUpperInvariant() + "}";
        static CategoryImpl() { RegisterComStandIn(); }

        internal CategoryImpl(OutlookSession session, string name, OlCategoryColor color) : base(session)
        {
            Name = name;
            Color = color;
        }

        public object Parent { get { return S.Categories; } }
        public string Name { get; set; }
        public OlCategoryColor Color { get; set; }
        public string CategoryID { get { return id; } }
    }
}
