namespace LandaTro.helpers
{
    public partial class InspectorWrapper
    {
        public ThisAddIn ParentObj;

        /// <summary>
        /// The inspector's task pane, null until EnsureTaskPane and after InspectorWrapperClose.
        /// </summary>
        public Microsoft.Office.Tools.CustomTaskPane taskPane;
    }
}
