// Stands in for Office core's ribbon and task pane types (Microsoft.Office.Core in office.dll):
// the ribbon callback interfaces the add-in implements and receives, the task pane dock enums
// with Office's values, and a plain ribbon and ribbon control a host can hand to the callbacks.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>The ribbon a custom UI belongs to; handed to the onLoad callback.</summary>
    public interface IRibbonUI
    {
        void Invalidate();
        void InvalidateControl(string ControlID);
    }

    /// <summary>The control a ribbon callback is called for.</summary>
    public interface IRibbonControl
    {
        string Id { get; }
        /// <summary>The window the ribbon belongs to: an Explorer or an Inspector.</summary>
        object Context { get; }
        string Tag { get; }
    }

    /// <summary>Asked by Office for the ribbon XML of each ribbon type it loads.</summary>
    [Guid("000C0396-0000-0000-C000-000000000046")]
    public interface IRibbonExtensibility
    {
        string GetCustomUI(string RibbonID);
    }

    public enum MsoCTPDockPosition
    {
        msoCTPDockPositionLeft = 0,
        msoCTPDockPositionTop = 1,
        msoCTPDockPositionRight = 2,
        msoCTPDockPositionBottom = 3,
        msoCTPDockPositionFloating = 4
    }

    public enum MsoCTPDockPositionRestrict
    {
        msoCTPDockPositionRestrictNone = 0,
        msoCTPDockPositionRestrictNoChange = 1,
        msoCTPDockPositionRestrictNoHorizontal = 2,
        msoCTPDockPositionRestrictNoVertical = 3
    }

    /// <summary>
    /// A ribbon as a host shows it: records each invalidation (null id = the whole ribbon) so the
    /// host knows which controls to query again.
    /// </summary>
    public class RibbonUI : IRibbonUI
    {
        public readonly List<string> Invalidations = new List<string>();
        public event Action<string> Invalidated;

        public void Invalidate() { Record(null); }
        public void InvalidateControl(string ControlID) { Record(ControlID); }

        private void Record(string id)
        {
            lock (Invalidations) Invalidations.Add(id);
            Invalidated?.Invoke(id);
        }
    }

    /// <summary>A ribbon control as a host passes it to a callback.</summary>
    public class RibbonControl : IRibbonControl
    {
        public RibbonControl(string id, object context, string tag = null)
        {
            Id = id;
            Context = context;
            Tag = tag;
        }

        public string Id { get; }
        public object Context { get; }
        public string Tag { get; }
    }
}
