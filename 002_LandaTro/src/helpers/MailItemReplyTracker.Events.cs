using InterOp = Microsoft.Office.Interop.Outlook;

namespace LandaTro.helpers
{
    internal sealed partial class MailItemReplyTracker
    {
        private readonly ThisAddIn _addIn;

        /// <summary>
        /// Hooks the read item's Reply and ReplyAll so the reply can carry the parent's CRM context.
        /// </summary>
        private MailItemReplyTracker(ThisAddIn addIn, InterOp.MailItem item)
        {
            _addIn = addIn;
            _item = item;
            ((InterOp.ItemEvents_10_Event)item).Reply += OnReply;
            ((InterOp.ItemEvents_10_Event)item).ReplyAll += OnReplyAll;
        }
    }
}
