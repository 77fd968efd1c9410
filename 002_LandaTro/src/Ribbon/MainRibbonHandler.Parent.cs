namespace LandaTro.Ribbon
{
    public partial class MainRibbonHandler
    {
        /// <summary>
        /// The add-in that created this handler; ribbon callbacks forward to it.
        /// </summary>
        public ThisAddIn ParentObj;
    }
}
