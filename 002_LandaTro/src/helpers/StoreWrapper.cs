/*
 * Watches one Outlook store for sent mail and, when calendar linking is on, for calendar events,
 * and passes what it finds to the owning ThisAddIn object. The constructor stores the store and
 * wires the handlers through setupEventLinks. Sent messages are matched against
 * ParentObj.ToFileQueue, saved as .msg files and followed by an upload run. Appointments whose
 * body holds ParentObj.CRMFlag become Appointment entries on ParentObj.AppointmentList, and a push
 * runs while that list is non-empty. Appointments moved to Deleted Items are remembered in
 * deletedEntrieIds, which changes how a later change event for them is handled.
 */
using System;
using System.Collections.Generic;
using LandaTro.helpers;

namespace LandaTro.helpers {
    using Microsoft.Office.Interop.Outlook;

    public partial class StoreWrapper {
        Microsoft.Office.Interop.Outlook.Store _Store;
        Microsoft.Office.Interop.Outlook.MAPIFolder SentItemsFolder;
        Microsoft.Office.Interop.Outlook.MAPIFolder _CalendarFolder;
        Microsoft.Office.Interop.Outlook.Items sentitems;
        Microsoft.Office.Interop.Outlook.Items _CalendarItems;
        /// <summary>
        /// Keys are subject, then location, then StartUTC.ToString(), joined with no separator.
        /// BeforeItemMove adds them and _CalendarItems_ItemChange reads them, so both must build
        /// the key the same way.
        /// </summary>
        public List<string> deletedEntrieIds = new List<string>();
        public string storeText="";
        public string storeTextcal="";
        /// <summary>
        /// The logger is named after the declaring type, found by reflection, and is created only
        /// on first use; calendarLogger below is the separate logger named "calendar".
        /// </summary>
        private static readonly Lazy<log4net.ILog> _logger = new Lazy<log4net.ILog>(() => log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType));
        public static log4net.ILog logger { get { return _logger.Value; } }
        private static readonly Lazy<log4net.ILog> _calendarLogger = new Lazy<log4net.ILog>(() => log4net.LogManager.GetLogger("calendar"));
        public static log4net.ILog calendarLogger { get { return _calendarLogger.Value; } }

        /// <summary>
        /// Returns false for null or empty paths and for paths that start with "000000" and hold no
        /// backslash, for example "000000AB"; "000000\Inbox" and "\\Mailbox\Inbox" return true.
        /// </summary>
        private static bool IsDisplayableFolderPath(string folderPath)
        {
            if (string.IsNullOrEmpty(folderPath)) return false;

            // If folderPath starts with 000000 and has no slashes, it's an ugly one.
            return folderPath.IndexOf("000000") != 0 || folderPath.IndexOf('\\') >= 0;
        }

        /// <summary>
        /// Store arrives as object and is cast, so a non-Store argument throws here. ParentObj must
        /// be set before setupEventLinks, because the handlers read it. Forced logging makes these
        /// steps appear even when LoggingMode is off.
        /// </summary>
        public StoreWrapper(ThisAddIn Obj, object Store)
        {
            logInfo("StoreWrapper constructor #1", true);
            this.ParentObj = Obj; //ThisAddIn
            logInfo("StoreWrapper constructor #2", true);
            this._Store = (Microsoft.Office.Interop.Outlook.Store)Store;
            logInfo("StoreWrapper constructor #3", true);
            setupEventLinks();
            logInfo("StoreWrapper constructor finished", true);
        }

        /// <summary>
        /// The sent-items hook is always set up; calendar events are hooked only when
        /// AppSettings.EnableCalendarLink and the argument are both true.
        /// </summary>
        public void setupEventLinks(bool isCalendarEventsRequired = true)
        {
            logInfo("StoreWrapper setupEventLinks #1", true);
            assignEvent_Sentitems_ItemAdd();
            if (AppSettings.EnableCalendarLink & isCalendarEventsRequired)
            {
                logInfo("StoreWrapper setupEventLinks #2", true);
                assignCalendarEvents();
            }
        }

        private bool enableDebugging()
        {
            return AppSettings.LoggingMode;
        }
        /// <summary>
        /// Writes when LoggingMode is on or isForce is true; callogInfo below has no force flag and
        /// writes only when LoggingMode is on.
        /// </summary>
        public void logInfo(string val, bool isForce = false)
        {
            if (enableDebugging() | isForce)
            {
                StoreWrapper.logger.Info(val);
            }
        }
        public void callogInfo(string val)
        {
            if (enableDebugging())
            {
                StoreWrapper.calendarLogger.Info(val);
            }
        }

        /// <summary>
        /// Only mail items with a non-empty subject are processed; anything else just logs entry
        /// and exit.
        /// </summary>
        void Sentitems_ItemAdd(object Item)
        {
            this.logInfo("Sentitems_ItemAdd");
            if ((Item is Microsoft.Office.Interop.Outlook.MailItem) == true)
            {
                var MItem = (Item as Microsoft.Office.Interop.Outlook.MailItem);

                if (MItem.Subject == null || MItem.Subject == "" )
                {
                    return;
                }

                logInfo("Sentitems_ItemAdd Subject:" + MItem.Subject);
                logInfo("Sentitems_ItemAdd email EntryID:" + MItem.EntryID);
                logInfo("Sentitems_ItemAdd email ConversationID:" + MItem.ConversationID);
                logInfo("Sentitems_ItemAdd ToFileQueue:" + this.ParentObj.ToFileQueue.Count.ToString());

                // The first entry whose subjectflag matches this sent message is filed with it;
                // the others go back to the queue, in their order, for their own message. toflag
                // is only logged, as Outlook may resolve the recipients while sending.
                bool filed = false;
                // The count is taken once, so each entry queued at the start is dequeued exactly
                // once and re-enqueued entries are not seen again in this pass. Example: queue [A
                // "x", B "y", C "x"] and subject "x": A is filed, B and C are re-enqueued, leaving
                // [B, C].
                for (int pending = this.ParentObj.ToFileQueue.Count; pending > 0; pending--)
                {
                    var queueValue = this.ParentObj.ToFileQueue.Dequeue();

                    logInfo("Sentitems_ItemAdd ?:" + queueValue.subjectflag + "=" + MItem.Subject);
                    logInfo("Sentitems_ItemAdd ??:" + queueValue.toflag + "=" + MItem.To);
                    if (filed || queueValue.subjectflag != MItem.Subject)
                    {
                        this.ParentObj.ToFileQueue.Enqueue(queueValue);
                        continue;
                    }
                    filed = true;

                    logInfo("Sentitems_ItemAdd SendAndFile:" + MItem.Subject);
                    queueValue.outlookentryid = MItem.EntryID;
                    queueValue.outlookconversationid = MItem.ConversationID;
                    queueValue.emaildata = ParentObj.getMailObject(MItem, false);
                    queueValue.emaildata.sentItem = true;
                    if (queueValue.emaildata != null)
                    {
                        queueValue.outlookconversationmailbox = queueValue.emaildata.conversationMailbox;
                    }
                    // The saved file is named after the message's EntryID inside the sent-queue
                    // directory.
                    string outfile = Utils.get_sentqueue_path(true) + "\\" + queueValue.outlookentryid + ".msg";
                    this.logInfo("Sentitems_ItemAdd saving email start...", true);
                    MItem.SaveAs(outfile, Microsoft.Office.Interop.Outlook.OlSaveAsType.olMSG);
                    this.logInfo("Sentitems_ItemAdd saving email end...", true);
                    this.logInfo("Sentitems_ItemAdd queueValue.outlookentryid - " + queueValue.outlookentryid, true);
                    // The .msg file and the queue record are both written before
                    // UploadManager.Execute runs.
                    this.ParentObj.queueEmailToTextFile(queueValue);
                    this.logInfo("Sentitems_ItemAdd UploadManager start:", true);
                    UploadManager.Execute();
                    this.logInfo("Sentitems_ItemAdd UploadManager ready:", true);
                }
            }
            logInfo("Sentitems_ItemAdd exit");
        }

        /// <summary>
        /// Only appointments whose body contains CRMFlag are turned into entries. If the
        /// appointment's key was not recorded by a delete, the entry first goes through
        /// getFromApptList and removeIfInApptList, then is added; if it was recorded, it is added
        /// directly.
        /// </summary>
        void _CalendarItems_ItemChange(object Item)
        {
            callogInfo("_CalendarItems_ItemChange");
            var appt = Item as Microsoft.Office.Interop.Outlook.AppointmentItem;
            if (appt.Body != null && appt.Body != "" && appt.Body.IndexOf(ParentObj.CRMFlag) >= 0)
            {
                Appointment ourAppt = ParentObj.buildOurAppt(appt);
                callogInfo("_CalendarItems_ItemChange:");
                string apptKey = "";

                if (appt.Subject != null) apptKey += appt.Subject;
                if (appt.Location != null) apptKey += appt.Location;
                apptKey += appt.StartUTC.ToString();
                if (!deletedEntrieIds.Contains(apptKey))
                {
                    ParentObj.getFromApptList(ourAppt);
                    ParentObj.removeIfInApptList(ourAppt);
                    ParentObj.AppointmentList.Add(ourAppt);
                }
                else
                {
                    ParentObj.AppointmentList.Add(ourAppt);
                }
            }
            // The push runs whenever the list is non-empty and AccType is Current, even when this
            // item was not flagged, since earlier entries may still be waiting.
            if (ParentObj.AppointmentList.Count > 0 && AppConstants.AccType == AcceleratorType.Current)
            {
                ParentObj.doCalendarPushOne();
            }
        }

        /// <summary>
        /// A new flagged appointment is appended without any check against entries already in the
        /// list.
        /// </summary>
        void _CalendarItems_ItemAdd(object Item)
        {
            callogInfo("_CalendarItems_ItemAdd #1");
            var appt = Item as Microsoft.Office.Interop.Outlook.AppointmentItem;
            if (appt.Body != null && appt.Body != "" && appt.Body.IndexOf(ParentObj.CRMFlag) >= 0)
            {
                Appointment ourAppt = ParentObj.buildOurAppt(appt);
                callogInfo("_CalendarItems_ItemAdd #2");
                ParentObj.AppointmentList.Add(ourAppt);
            }
            if (ParentObj.AppointmentList.Count > 0 && AppConstants.AccType == AcceleratorType.Current)
            {
                ParentObj.doCalendarPushOne();
            }
        }

        /// <summary>
        /// Only moves into a folder named exactly "Deleted Items" are handled. The flagged
        /// appointment is marked deleted, its key is recorded, and any existing entry is replaced
        /// by it. Cancel is never set, so the move always goes ahead.
        /// </summary>
        void OCalendarEvents_BeforeItemMove(object Item, MAPIFolder MoveTo, ref bool Cancel)
        {
            callogInfo("OCalendarEvents_BeforeItemMove #1:" + MoveTo.Name);
            if (MoveTo.Name == "Deleted Items")
            {
                var appt = Item as Microsoft.Office.Interop.Outlook.AppointmentItem;
                if (appt.Body != null && appt.Body != "" && appt.Body.IndexOf(ParentObj.CRMFlag) >= 0)
                {
                    Appointment ourAppt = ParentObj.buildOurAppt(appt);
                    ourAppt.deleted = true;
                    string apptKey = "";

                    if (appt.Subject != null) apptKey += appt.Subject;
                    if (appt.Location != null) apptKey += appt.Location;
                    apptKey += appt.StartUTC.ToString();
                    deletedEntrieIds.Add(apptKey);
                    callogInfo("OCalendarEvents_BeforeItemMove:");
                    ParentObj.removeIfInApptList(ourAppt);
                    ParentObj.AppointmentList.Add(ourAppt);
                }
                // Unlike the add and change handlers, the push here runs only for moves into
                // Deleted Items.
                if (ParentObj.AppointmentList.Count > 0 && AppConstants.AccType == AcceleratorType.Current)
                {
                    ParentObj.doCalendarPushOne();
                }
            }
        }

    }
}
