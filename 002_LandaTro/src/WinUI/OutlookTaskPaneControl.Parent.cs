namespace LandaTro.WinUI
{
    public partial class OutlookTaskPaneControl
    {
        /// <summary>
        /// The add-in that owns this task pane; the page's calls are forwarded to it.
        /// </summary>
        public ThisAddIn ParentObj;
    }
}
