// Stands in for the Visual Studio Tools for Office runtime (Microsoft.Office.Tools, .Outlook,
// .Ribbon, .Common): the add-in base class the runtime starts, its factory, custom task panes and
// their collection, the ribbon and form region collection bases. A host plays the runtime through
// OutlookAddInBase.RuntimeStart/RuntimeShutdown/RuntimeRequestService and shows the panes that
// TaskPaneHost lists.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Microsoft.Office.Tools.Common;

namespace Microsoft.Office.Tools
{
    public interface CustomTaskPane : IDisposable
    {
        UserControl Control { get; }
        string Title { get; }
        /// <summary>The Explorer or Inspector the pane belongs to.</summary>
        object Window { get; }
        bool Visible { get; set; }
        int Width { get; set; }
        int Height { get; set; }
        MsoCTPDockPosition DockPosition { get; set; }
        MsoCTPDockPositionRestrict DockPositionRestrict { get; set; }
        event EventHandler VisibleChanged;
        event EventHandler DockPositionChanged;
    }

    public interface CustomTaskPaneCollection : IEnumerable<CustomTaskPane>, IDisposable
    {
        CustomTaskPane Add(UserControl control, string title);
        CustomTaskPane Add(UserControl control, string title, object window);
        bool Remove(CustomTaskPane customTaskPane);
        void RemoveAt(int index);
        int Count { get; }
        CustomTaskPane this[int index] { get; }
    }

    /// <summary>
    /// Every task pane of every add-in, as the host window shows them. Changed is raised when a
    /// pane is added or removed and when its Visible, size or dock position changes.
    /// </summary>
    public static class TaskPaneHost
    {
        private static readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();
        public static event Action<CustomTaskPane, TaskPaneChange> Changed;

        public static CustomTaskPane[] Panes
        {
            get { lock (panes) return panes.ToArray(); }
        }

        internal static void Add(CustomTaskPane pane)
        {
            lock (panes) panes.Add(pane);
            Raise(pane, TaskPaneChange.Added);
        }

        internal static void Remove(CustomTaskPane pane)
        {
            lock (panes) panes.Remove(pane);
            Raise(pane, TaskPaneChange.Removed);
        }

        internal static void Raise(CustomTaskPane pane, TaskPaneChange change)
        {
            Changed?.Invoke(pane, change);
        }
    }

    /// <summary>One pane: a user control shown beside an Outlook window.</summary>
    public class TaskPane : CustomTaskPane
    {
        private bool visible;
        private int width = 300, height = 300;
        private MsoCTPDockPosition dockPosition = MsoCTPDockPosition.msoCTPDockPositionRight;
        private MsoCTPDockPositionRestrict dockPositionRestrict;

        internal TaskPane(UserControl control, string title, object window)
        {
            Control = control;
            Title = title;
            Window = window;
        }

        public UserControl Control { get; }
        public string Title { get; }
        public object Window { get; }
        public bool IsDisposed { get; private set; }
        public event EventHandler VisibleChanged;
        public event EventHandler DockPositionChanged;

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value) return;
                visible = value;
                VisibleChanged?.Invoke(this, EventArgs.Empty);
                TaskPaneHost.Raise(this, TaskPaneChange.VisibleChanged);
            }
        }

        public int Width
        {
            get { return width; }
            set { width = value; TaskPaneHost.Raise(this, TaskPaneChange.Resized); }
        }

        public int Height
        {
            get { return height; }
            set { height = value; TaskPaneHost.Raise(this, TaskPaneChange.Resized); }
        }

        public MsoCTPDockPosition DockPosition
        {
            get { return dockPosition; }
            set
            {
                if (dockPositionRestrict == MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange && value != dockPosition)
                    throw new InvalidOperationException("The dock position of this task pane cannot be changed.");
                dockPosition = value;
                DockPositionChanged?.Invoke(this, EventArgs.Empty);
                TaskPaneHost.Raise(this, TaskPaneChange.DockPositionChanged);
            }
        }

        public MsoCTPDockPositionRestrict DockPositionRestrict
        {
            get { return dockPositionRestrict; }
            set { dockPositionRestrict = value; }
        }

        public void Dispose()
        {
            IsDisposed = true;
        }
    }

    /// <summary>An add-in's task panes; each added pane also goes to TaskPaneHost.</summary>
    public class CustomTaskPaneCollectionImpl : CustomTaskPaneCollection
    {
        private readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public CustomTaskPane Add(UserControl control, string title)
        {
            return Add(control, title, OutlookSession.Current.Application.ActiveExplorer());
        }

        public CustomTaskPane Add(UserControl control, string title, object window)
        {
            if (control == null) throw new ArgumentNullException(nameof(control));
            var pane = new TaskPane(control, title, window);
            panes.Add(pane);
            TaskPaneHost.Add(pane);
            return pane;
        }

        public bool Remove(CustomTaskPane customTaskPane)
        {
            if (!panes.Remove(customTaskPane)) return false;
            TaskPaneHost.Remove(customTaskPane);
            customTaskPane.Dispose();
            return true;
        }

        public void RemoveAt(int index)
        {
            Remove(panes[index]);
        }

        public int Count { get { return panes.Count; } }
        public CustomTaskPane this[int index] { get { return panes[index]; } }
        public IEnumerator<CustomTaskPane> GetEnumerator() { return panes.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public void Dispose()
        {
            while (panes.Count > 0) RemoveAt(panes.Count - 1);
        }
    }
}

namespace Microsoft.Office.Tools.Common
{
    /// <summary>What happened to a task pane, as TaskPaneHost.Changed reports it.</summary>
    public enum TaskPaneChange { Added, Removed, VisibleChanged, Resized, DockPositionChanged }
}

namespace Microsoft.Office.Tools.Ribbon
{
    public interface RibbonFactory { }

    public class RibbonFactoryImpl : RibbonFactory { }

    public abstract class RibbonCollectionBase
    {
        protected RibbonCollectionBase(RibbonFactory factory)
        {
            Factory = factory;
        }

        protected RibbonFactory Factory { get; }
    }
}

namespace Microsoft.Office.Tools.Outlook
{
    using Microsoft.Office.Tools.Ribbon;

    public interface IFormRegion { }

    public class FormRegionCollectionBase : IEnumerable<IFormRegion>
    {
        private readonly IList<IFormRegion> list;

        public FormRegionCollectionBase(IList<IFormRegion> list)
        {
            this.list = list ?? new List<IFormRegion>();
        }

        public int Count { get { return list.Count; } }
        public IFormRegion this[int index] { get { return list[index]; } }
        public IEnumerator<IFormRegion> GetEnumerator() { return list.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public interface Factory
    {
        RibbonFactory GetRibbonFactory();
        CustomTaskPaneCollection CreateCustomTaskPaneCollection();
    }

    /// <summary>The factory the host hands to the add-in's constructor.</summary>
    public class OutlookFactory : Factory
    {
        private readonly RibbonFactory ribbonFactory = new RibbonFactoryImpl();

        public RibbonFactory GetRibbonFactory() { return ribbonFactory; }
        public CustomTaskPaneCollection CreateCustomTaskPaneCollection() { return new CustomTaskPaneCollectionImpl(); }
    }

    /// <summary>
    /// Base of an Outlook add-in's ThisAddIn. The runtime creates the add-in, calls RuntimeStart
    /// (Initialize, FinishInitialization, OnStartup), asks RuntimeRequestService for the ribbon
    /// object and calls RuntimeShutdown when Outlook closes.
    /// </summary>
    public abstract class OutlookAddInBase : IDisposable
    {
        protected OutlookAddInBase(Factory factory, IServiceProvider serviceProvider, string primaryCookie, string identifier)
        {
            Factory = factory;
            ServiceProvider = serviceProvider;
            PrimaryCookie = primaryCookie;
            Identifier = identifier;
        }

        public Factory Factory { get; }
        protected IServiceProvider ServiceProvider { get; }
        protected string PrimaryCookie { get; }
        protected string Identifier { get; }

        public event EventHandler Startup;
        public event EventHandler Shutdown;

        protected virtual void Initialize() { }
        protected virtual void FinishInitialization() { }
        protected virtual void OnStartup() { Startup?.Invoke(this, EventArgs.Empty); }
        protected virtual void OnShutdown() { Shutdown?.Invoke(this, EventArgs.Empty); }

        protected virtual object RequestService(Guid serviceGuid)
        {
            if (serviceGuid == typeof(IRibbonExtensibility).GUID)
                return CreateRibbonExtensibilityObject();
            return null;
        }

        protected virtual IRibbonExtensibility CreateRibbonExtensibilityObject() { return null; }

        /// <summary>The host item the runtime hands over: the running Outlook's Application.</summary>
        protected T GetHostItem<T>(Type type, string cookie)
        {
            // The type and cookie arguments are ignored here: the current session's Application is
            // returned when it is a T, else default(T), whereas the VSTO runtime looks up the host
            // item through the given type and cookie.
            object app = OutlookSession.Current.Application;
            return app is T ? (T)app : default(T);
        }

        public void RuntimeStart()
        {
            Initialize();
            FinishInitialization();
            OnStartup();
        }

        public void RuntimeShutdown() { OnShutdown(); }
        public object RuntimeRequestService(Guid serviceGuid) { return RequestService(serviceGuid); }

        public virtual void Dispose() { }
    }
}
