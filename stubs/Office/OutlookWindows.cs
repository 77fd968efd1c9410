// Stands in for Outlook's windows (Explorer and Inspector of Microsoft.Office.Interop.Outlook) in
// the in-memory Outlook: explorers showing a folder with a selection (SelectionChange), and
// inspectors showing one item each, opened (NewInspector, the item's Open) and closed (the item's
// Close, then the inspector's Close).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    public class ExplorersImpl : OutlookObject, Explorers
    {
        private readonly List<Explorer> list = new List<Explorer>();

        static ExplorersImpl() { RegisterComStandIn(); }
        internal ExplorersImpl(OutlookSession session) : base(session) { }

        public int Count { get { return list.Count; } }
        public Explorer this[object Index] { get { return At(list, Index, e => e.Caption); } }
        public IEnumerator GetEnumerator() { lock (S.Sync) return list.ToArray().GetEnumerator(); }

        /// <summary>Opens an explorer on the folder and activates it.</summary>
        internal static Explorer Open(OutlookSession session, MAPIFolder folder)
        {
            var explorer = New(new ExplorerImpl(session, folder));
            ((ExplorersImpl)session.Explorers).Added(explorer);
            explorer.Activate();
            return explorer;
        }

        internal void Added(Explorer explorer)
        {
            lock (S.Sync) list.Add(explorer);
        }

        internal void Closed(Explorer explorer)
        {
            lock (S.Sync) list.Remove(explorer);
            if (S.ActiveExplorer != null && S.ActiveExplorer.Equals(explorer)) S.ActiveExplorer = list.LastOrDefault();
        }
    }

    public class ExplorerImpl : OutlookObject, Explorer
    {
        private MAPIFolder folder;
        private object[] selection = new object[0];
        private ExplorerEvents_10_ActivateEventHandler activate;
        private ExplorerEvents_10_SelectionChangeEventHandler selectionChange;
        private ExplorerEvents_10_CloseEventHandler close;

        static ExplorerImpl() { RegisterComStandIn(); }
        internal ExplorerImpl(OutlookSession session, MAPIFolder folder) : base(session) { this.folder = folder; }

        public OlObjectClass Class { get { return OlObjectClass.olExplorer; } }
        public object Parent { get { return S.Application; } }
        /// <summary>As Outlook shows it: "Inbox - user@example.com - Outlook".</summary>
        public string Caption { get { return folder.Name + " - " + folder.Store.DisplayName + " - Outlook"; } }

        /// <summary>Showing another folder empties the selection (SelectionChange).</summary>
        public MAPIFolder CurrentFolder
        {
            get { return folder; }
            set { folder = value; SetSelection(); }
        }

        public Selection Selection { get { return New(new SelectionImpl(S, Self, selection)); } }

        /// <summary>Replaces the selection with these items; raises SelectionChange.</summary>
        public void SetSelection(params object[] items)
        {
            selection = items ?? new object[0];
            selectionChange?.Invoke();
        }

        public void Activate()
        {
            S.ActiveExplorer = (Explorer)Self;
            activate?.Invoke();
        }

        /// <summary>
        /// Display here only makes this the active explorer and raises Activate, and no window is
        /// created or shown, whereas Outlook's Explorer.Display shows the explorer window.
        /// </summary>
        public void Display() { Activate(); }

        public void Close()
        {
            close?.Invoke();
            ((ExplorersImpl)S.Explorers).Closed((Explorer)Self);
        }

        event ExplorerEvents_10_ActivateEventHandler ExplorerEvents_10_Event.Activate { add { activate += value; } remove { activate -= value; } }
        event ExplorerEvents_10_SelectionChangeEventHandler ExplorerEvents_10_Event.SelectionChange { add { selectionChange += value; } remove { selectionChange -= value; } }
        event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { close += value; } remove { close -= value; } }
    }

    public class SelectionImpl : OutlookObject, Selection
    {
        private readonly object parent;
        private readonly object[] items;

        static SelectionImpl() { RegisterComStandIn(); }

        internal SelectionImpl(OutlookSession session, object parent, object[] items) : base(session)
        {
            this.parent = parent;
            this.items = items;
        }

        public object Parent { get { return parent; } }
        public int Count { get { return items.Length; } }
        public object this[object Index] { get { return At(items, Index, i => ((_OutlookItemCommon)i).Subject); } }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }

    public class InspectorsImpl : OutlookObject, Inspectors
    {
        private readonly List<Inspector> list = new List<Inspector>();
        private InspectorsEvents_NewInspectorEventHandler newInspector;

        static InspectorsImpl() { RegisterComStandIn(); }
        internal InspectorsImpl(OutlookSession session) : base(session) { }

        public int Count { get { return list.Count; } }
        public Inspector this[object Index] { get { return At(list, Index, i => i.Caption); } }
        public IEnumerator GetEnumerator() { lock (S.Sync) return list.ToArray().GetEnumerator(); }

        public event InspectorsEvents_NewInspectorEventHandler NewInspector { add { newInspector += value; } remove { newInspector -= value; } }

        internal bool IsOpen(Inspector inspector) { lock (S.Sync) return list.Contains(inspector); }

        /// <summary>
        /// Shows the item in its inspector: an open one is activated; otherwise NewInspector, then
        /// the item's Open (which may cancel), then the inspector is activated.
        /// </summary>
        internal void Open(object item)
        {
            var common = (_OutlookItemCommon)item;
            Inspector inspector = common.GetInspector;
            if (!IsOpen(inspector))
            {
                lock (S.Sync) list.Add(inspector);
                newInspector?.Invoke(inspector);
                if (((ItemBase)item).RaiseOpen())
                {
                    Closed(inspector);
                    return;
                }
            }
            inspector.Activate();
        }

        internal void Closed(Inspector inspector)
        {
            lock (S.Sync) list.Remove(inspector);
            ((ItemBase)inspector.CurrentItem).InspectorClosed();
            if (S.ActiveInspector != null && S.ActiveInspector.Equals(inspector)) S.ActiveInspector = list.LastOrDefault();
        }
    }

    public class InspectorImpl : OutlookObject, Inspector
    {
        private readonly object item;
        private readonly string kind;
        private InspectorEvents_10_ActivateEventHandler activate;
        private InspectorEvents_10_CloseEventHandler close;

        static InspectorImpl() { RegisterComStandIn(); }

        internal InspectorImpl(OutlookSession session, object item, string kind) : base(session)
        {
            this.item = item;
            this.kind = kind;
        }

        public OlObjectClass Class { get { return OlObjectClass.olInspector; } }
        public object Parent { get { return S.Application; } }
        public object CurrentItem { get { return item; } }

        /// <summary>As Outlook shows it: "Subject - Message", "Untitled - Appointment".</summary>
        public string Caption
        {
            get
            {
                string subject = ((_OutlookItemCommon)item).Subject;
                return (string.IsNullOrEmpty(subject) ? "Untitled" : subject) + " - " + kind;
            }
        }

        /// <summary>
        /// Modal is ignored in this stub and nothing appears on screen, whereas in Outlook
        /// Display(true) opens the inspector window as a modal window.
        /// </summary>
        public void Display(object Modal = null) { ((InspectorsImpl)S.Inspectors).Open(item); }

        public void Activate()
        {
            S.ActiveInspector = (Inspector)Self;
            activate?.Invoke();
        }

        /// <summary>Saves if asked, raises the item's Close (which may cancel), then the inspector's Close.</summary>
        public void Close(OlInspectorClose SaveMode)
        {
            // Only olSave does anything before closing, so olPromptForSave closes like olDiscard
            // with no prompt, whereas Outlook asks the user whether to save unsaved changes.
            if (SaveMode == OlInspectorClose.olSave) ((_OutlookItemCommon)item).Save();
            if (((ItemBase)item).RaiseClose()) return;
            close?.Invoke();
            ((InspectorsImpl)S.Inspectors).Closed((Inspector)Self);
        }

        event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { activate += value; } remove { activate -= value; } }
        event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { close += value; } remove { close -= value; } }
    }
}
