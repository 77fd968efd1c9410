namespace LandaTro.WinUI
{
    public partial class frmSettings
    {
        /// <summary>
        /// The add-in whose settings, stores and queue the dialog shows.
        /// </summary>
        public ThisAddIn ParentObj;
    }
}
