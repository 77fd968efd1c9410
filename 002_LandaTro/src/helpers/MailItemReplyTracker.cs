/*
 * Tracks mail items so that, when one is replied to, the add-in can record which item the reply
 * came from. TryAttach creates at most one tracker per EntryID and holds it in a static list. The
 * reply handlers pass the new reply and its kind to the add-in.
 */
using Microsoft.Office.Interop.Outlook;
using System;
using System.Collections.Generic;
using InterOp = Microsoft.Office.Interop.Outlook;
namespace LandaTro.helpers
{
    internal sealed partial class MailItemReplyTracker
    {
        /// <summary>
        /// The item being watched, which becomes the parent of any reply.
        /// </summary>
        private readonly InterOp.MailItem _item;

        // Keep strong references to trackers or their Reply handlers will be GC'd.
        private static readonly HashSet<string> WiredEntryIds =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        private static readonly List<MailItemReplyTracker> ActiveTrackers =
            new List<MailItemReplyTracker>();

        public static void TryAttach(ThisAddIn addIn, InterOp.MailItem item)
        {
            if (addIn == null || item == null) return;

            string entryId = item.EntryID;
            // An item with no EntryID cannot be deduplicated, so it is skipped.
            if (string.IsNullOrEmpty(entryId)) return;

            // The set is case-insensitive, so an item attached twice still gets only one tracker.
            lock (WiredEntryIds)
            {
                if (WiredEntryIds.Contains(entryId)) return; // already wired this read
                WiredEntryIds.Add(entryId);
            }

            ActiveTrackers.Add(new MailItemReplyTracker(addIn, item));

        }

        private void OnReply(object Response, ref bool Cancel)
        {
            Handle(Response, "Reply");
        }

        private void OnReplyAll(object Response, ref bool Cancel)
        {
            Handle(Response, "ReplyAll");
        }

        /// <summary>
        /// Both handlers share this method and leave Cancel untouched, so the reply still opens.
        /// </summary>
        private void Handle(object Response, string kind)
        {
            var replyItem = Response as InterOp.MailItem;
            if (replyItem == null) return; // e.g. a Meeting/ReportItem

            // Pairs the original item with its reply, tagged "Reply" or "ReplyAll".
            _addIn.StashReplyParentContext(_item, replyItem, kind);
        }
    }
}
