/*
 * Ties one Outlook inspector window to a right-docked custom task pane that hosts the add-in's
 * control in compose mode. EnsureTaskPane creates the pane lazily and InspectorWrapperClose
 * removes it. Each time the pane is shown or hidden, the ribbon button is refreshed and the shared
 * active context is reset.
 */
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using LandaTro.Ribbon;
using LandaTro.WinUI;
namespace LandaTro.helpers
{
    public partial class InspectorWrapper
    {
        /// <summary>
        /// Its AppRibbon is invalidated whenever the pane's visibility changes.
        /// </summary>
        private MainRibbonHandler MainRibbonHandler;

        /// <summary>
        /// Null until EnsureTaskPane runs and again after InspectorWrapperClose, so callers must
        /// check it before use.
        /// </summary>
        public OutlookTaskPaneControl TaskPaneControl;

        // Native Inspector (MailItem, AppointmentItem, etc.)
        private Microsoft.Office.Interop.Outlook.Inspector Inspector;

        public InspectorWrapper(ThisAddIn Obj, Microsoft.Office.Interop.Outlook.Inspector inspector,MainRibbonHandler _MainRibbonHandler)
        {
            ParentObj = Obj;
            MainRibbonHandler = _MainRibbonHandler;
            Inspector = inspector;
        }

        /// <summary>
        /// Creates the task pane for this inspector if it has not been created yet.
        /// </summary>
        public void EnsureTaskPane()
        {
            // This guard makes repeated calls harmless and keeps one pane per wrapper.
            if (taskPane != null) return;
            TaskPaneControl = new OutlookTaskPaneControl(ParentObj,Mode.Compose);
            // Passing Inspector binds the pane to this window, not to the main explorer.
            taskPane = Globals.ThisAddIn.CustomTaskPanes.Add(TaskPaneControl, Utils.GetTitle(), Inspector);
            taskPane.DockPosition = Microsoft.Office.Core.MsoCTPDockPosition.msoCTPDockPositionRight;
            taskPane.Width = 500;
            // Locks the pane to the right edge so the user cannot move it.
            taskPane.DockPositionRestrict = Microsoft.Office.Core.MsoCTPDockPositionRestrict.msoCTPDockPositionRestrictNoChange;

            taskPane.VisibleChanged += TaskPane_VisibleChanged;
        }
        public bool IsTaskPaneCreated
        {
            get { return taskPane != null; }
        }
        public void InspectorWrapperClose()
        {
            if (taskPane == null) return;
            // Clearing both references afterwards lets a later EnsureTaskPane call build a fresh
            // pane.
            Globals.ThisAddIn.CustomTaskPanes.Remove(taskPane);
            taskPane = null;
            TaskPaneControl = null;
        }
        private void TaskPane_VisibleChanged(object sender, EventArgs e)
        {
            // Invalidating makes the ribbon re-query btnShowItem's callbacks, so the button
            // follows the pane's state.
            MainRibbonHandler.AppRibbon.InvalidateControl("btnShowItem");
            // A new ActiveContext replaces the shared one on every show or hide.
            Utils.ActiveContext = new ActiveContext();
        }

    }
}
