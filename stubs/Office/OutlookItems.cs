// Stands in for Outlook's items (mail, meeting request and appointment items of
// Microsoft.Office.Interop.Outlook) in the in-memory Outlook: their fields, recipients,
// attachments with their MAPI properties, user properties, Save/SaveAs and the .msg file the
// session opens again, Send, Reply/ReplyAll/Forward, Move and Delete with the events Outlook
// raises for them. The .msg file is this stand-in's own XML, read back by OpenSharedItem.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Microsoft.Office.Interop.Outlook.InMemory
{
    /// <summary>What mail, meeting and appointment items share.</summary>
    public abstract class ItemBase : OutlookObject, _OutlookItemCommon, ItemEvents_10_Event
    {
        private MAPIFolder parent, saveFolder;
        private string entryId;
        private Inspector inspector;
        private RecipientsImpl recipients;
        private AttachmentsImpl attachments;
        private UserPropertiesImpl userProperties;
        private PropertyAccessor propertyAccessor;
        private string subject, body, categories, conversationId, conversationIndex, conversationTopic;
        private ItemEvents_10_OpenEventHandler open;
        private ItemEvents_10_CloseEventHandler close;
        private ItemEvents_10_SendEventHandler send;
        private ItemEvents_10_WriteEventHandler write;
        private ItemEvents_10_ReplyEventHandler reply;
        private ItemEvents_10_ReplyAllEventHandler replyAll;
        private ItemEvents_10_ForwardEventHandler forward;

        protected ItemBase(OutlookSession session, string messageClass) : base(session)
        {
            MessageClass = messageClass;
            CreationTime = DateTime.Now;
            Importance = OlImportance.olImportanceNormal;
            conversationId = Guid.NewGuid().ToString("N").ToUpperInvariant();
            conversationIndex = "01" + DateTime.UtcNow.Ticks.ToString("X10").Substring(0, 10) + Guid.NewGuid().ToString("N").ToUpperInvariant();
        }

        public abstract OlObjectClass Class { get; }
        /// <summary>Where Save puts an item that is in no folder yet.</summary>
        protected abstract OlDefaultFolders SaveFolder { get; }
        protected abstract string Kind { get; }

        public object Parent { get { return parent; } }
        public string EntryID { get { return entryId; } }
        public string MessageClass { get; set; }
        public DateTime CreationTime { get; private set; }
        public OlImportance Importance { get; set; }
        public bool Saved { get; protected set; }
        public string ConversationID { get { return conversationId; } }
        public string ConversationIndex { get { return conversationIndex; } }

        public string ConversationTopic
        {
            get { return conversationTopic ?? Regex.Replace(subject ?? "", "^((RE|FW|FWD):\\s*)+", "", RegexOptions.IgnoreCase); }
        }

        public string Subject { get { return subject; } set { subject = value; Changed(); } }
        public virtual string Body { get { return body; } set { body = value; Changed(); } }
        public string Categories { get { return categories; } set { categories = value; Changed(); } }

        public Recipients Recipients { get { return recipients ?? (recipients = New(new RecipientsImpl(S, Self))); } }
        public Attachments Attachments { get { return attachments ?? (attachments = New(new AttachmentsImpl(S, Self))); } }
        public UserProperties UserProperties { get { return userProperties ?? (userProperties = New(new UserPropertiesImpl(S, Self))); } }
        public PropertyAccessor PropertyAccessor { get { return propertyAccessor ?? (propertyAccessor = New(new PropertyAccessorImpl(S, Self))); } }

        public Inspector GetInspector
        {
            get { return inspector ?? (inspector = New(new InspectorImpl(S, Self, Kind))); }
        }

        internal void Changed() { Saved = false; }
        internal void SetParent(MAPIFolder folder) { parent = folder; if (entryId == null) entryId = S.NewId(); }
        internal void SetSaveFolder(MAPIFolder folder) { saveFolder = folder; }

        internal void SetConversation(string id, string topic, string index)
        {
            conversationId = id;
            conversationTopic = topic;
            conversationIndex = index;
        }

        /// <summary>Raises Write; saves into the item's folder (ItemChange) or its default folder (ItemAdd).</summary>
        public void Save()
        {
            bool cancel = false;
            write?.Invoke(ref cancel);
            if (cancel) return;
            Saved = true;
            if (parent != null)
                ((FolderImpl)parent).ItemChanged(Self);
            else
                ((FolderImpl)(saveFolder ?? StoreOf().GetDefaultFolder(SaveFolder))).AddItem(Self);
        }

        public void SaveAs(string Path, object Type = null)
        {
            var type = Type == null ? OlSaveAsType.olMSG : (OlSaveAsType)Convert.ToInt32(Type);
            if (type == OlSaveAsType.olTXT)
                File.WriteAllText(Path, Subject + Environment.NewLine + Environment.NewLine + Body);
            else if (type == OlSaveAsType.olHTML)
                File.WriteAllText(Path, this is _MailItem ? ((_MailItem)Self).HTMLBody : Body);
            else
                MsgFile.Write(this, Path);
        }

        /// <summary>
        /// Modal is ignored. In Outlook, a true Modal shows the window modally and the call blocks
        /// until the window closes.
        /// </summary>
        public void Display(object Modal = null) { ((InspectorsImpl)S.Inspectors).Open(Self); }

        public void Close(OlInspectorClose SaveMode)
        {
            // Only olSave saves. olPromptForSave closes without asking and without saving, as
            // olDiscard does, where Outlook would ask the user.
            if (SaveMode == OlInspectorClose.olSave) Save();
            if (inspector != null && ((InspectorsImpl)S.Inspectors).IsOpen(inspector)) inspector.Close(OlInspectorClose.olDiscard);
        }

        /// <summary>Raises the source folder's BeforeItemMove; a cancelled move leaves the item where it is.</summary>
        public object Move(MAPIFolder DestFldr)
        {
            var source = (FolderImpl)parent;
            if (source != null)
            {
                if (source.RaiseBeforeItemMove(Self, DestFldr)) return Self;
                source.RemoveItem(Self);
            }
            ((FolderImpl)DestFldr).AddItem(Self);
            // This returns the same object that was moved, and it also does so when a handler
            // cancels the move. In Outlook, callers should use the returned item, which is the
            // moved one.
            return Self;
        }

        /// <summary>Moves the item to Deleted Items; deleting it there removes it for good.</summary>
        public void Delete()
        {
            var source = (FolderImpl)parent;
            if (source == null) return;
            MAPIFolder deleted = source.Store.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
            if (!source.Equals(deleted))
            {
                Move(deleted);
                return;
            }
            if (source.RaiseBeforeItemMove(Self, null)) return;
            source.RemoveItem(Self);
            parent = null;
        }

        internal Store StoreOf() { return parent != null ? parent.Store : S.DefaultStore; }

        internal void InspectorClosed() { inspector = null; }

        internal bool RaiseOpen() { bool cancel = false; open?.Invoke(ref cancel); return cancel; }
        internal bool RaiseClose() { bool cancel = false; close?.Invoke(ref cancel); return cancel; }

        /// <summary>Send's checks and events: recipients resolved, the item's Send, then Application.ItemSend.</summary>
        protected bool BeginSend(object sentItem)
        {
            if (Recipients.Count == 0)
                throw new COMException("There must be at least one name or contact group in the To, Cc, or Bcc box.");
            if (!Recipients.ResolveAll())
                throw new COMException("Outlook does not recognize one or more names.");
            bool cancel = false;
            send?.Invoke(ref cancel);
            return !cancel && !S.RaiseItemSend(sentItem);
        }

        /// <summary>Puts a sent item in Sent Items (raising ItemAdd) and closes its window.</summary>
        protected void FinishSend(object sentItem)
        {
            if (inspector != null && ((InspectorsImpl)S.Inspectors).IsOpen(inspector)) inspector.Close(OlInspectorClose.olDiscard);
            MAPIFolder sentItems = StoreOf().GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            ((ItemBase)sentItem).Move(sentItems);
        }

        /// <summary>A reply (to the sender, or to all) in the same conversation; raises Reply/ReplyAll.</summary>
        protected MailItem MakeReply(bool all, string senderName, string senderAddress, DateTime sentOn)
        {
            var response = (MailItemImpl)S.CreateItem(OlItemType.olMailItem);
            response.Subject = "RE: " + ConversationTopic;
            response.Recipients.Add(senderName + " <" + senderAddress + ">").Type = (int)OlMailRecipientType.olTo;
            if (all)
            {
                foreach (Recipient r in Recipients)
                {
                    if (string.Equals(r.Address, S.UserAddress, StringComparison.OrdinalIgnoreCase) ||
                        string.Equals(r.Address, senderAddress, StringComparison.OrdinalIgnoreCase) ||
                        r.Type == (int)OlMailRecipientType.olBCC) continue;
                    response.Recipients.Add(RecipientsImpl.Display(r)).Type = r.Type == (int)OlMailRecipientType.olCC ? r.Type : (int)OlMailRecipientType.olTo;
                }
            }
            response.Recipients.ResolveAll();
            response.Body = Environment.NewLine + Environment.NewLine + "From: " + senderName + Environment.NewLine +
                "Sent: " + sentOn.ToString("f") + Environment.NewLine + "Subject: " + Subject + Environment.NewLine +
                Environment.NewLine + Body;
            response.SetConversation(conversationId, ConversationTopic, conversationIndex + Guid.NewGuid().ToString("N").Substring(0, 10).ToUpperInvariant());
            bool cancel = false;
            if (all) replyAll?.Invoke(response, ref cancel);
            else reply?.Invoke(response, ref cancel);
            return cancel ? null : (MailItem)response;
        }

        protected T RaiseForward<T>(T copy) where T : class
        {
            bool cancel = false;
            forward?.Invoke(copy, ref cancel);
            return cancel ? null : copy;
        }

        // ---- .msg content ----
        internal virtual XElement ToXml()
        {
            var x = new XElement("Item", new XAttribute("Class", Class),
                Field("MessageClass", MessageClass), Field("Subject", subject), Field("Body", body),
                Field("Categories", categories), Field("Importance", Importance),
                Field("CreationTime", CreationTime), Field("EntryID", entryId),
                Field("ConversationID", conversationId), Field("ConversationIndex", conversationIndex),
                Field("ConversationTopic", conversationTopic));
            x.Add(((RecipientsImpl)Recipients).ToXml(), ((AttachmentsImpl)Attachments).ToXml(),
                ((UserPropertiesImpl)UserProperties).ToXml());
            return x;
        }

        internal virtual void FromXml(XElement x)
        {
            MessageClass = Text(x, "MessageClass");
            subject = Text(x, "Subject");
            body = Text(x, "Body");
            categories = Text(x, "Categories");
            Importance = (OlImportance)Enum.Parse(typeof(OlImportance), Text(x, "Importance"));
            CreationTime = Date(x, "CreationTime");
            entryId = Text(x, "EntryID");
            conversationId = Text(x, "ConversationID");
            conversationIndex = Text(x, "ConversationIndex");
            conversationTopic = Text(x, "ConversationTopic");
            ((RecipientsImpl)Recipients).FromXml(x.Element("Recipients"));
            ((AttachmentsImpl)Attachments).FromXml(x.Element("Attachments"));
            ((UserPropertiesImpl)UserProperties).FromXml(x.Element("UserProperties"));
            Saved = true;
        }

        internal static XElement Field(string name, object value)
        {
            if (value == null) return null;
            return new XElement(name, value is DateTime ? ((DateTime)value).ToString("o") : value.ToString());
        }

        internal static string Text(XElement x, string name) { return (string)x.Element(name); }

        internal static DateTime Date(XElement x, string name)
        {
            string text = Text(x, name);
            return text == null ? default(DateTime) : DateTime.Parse(text, null, System.Globalization.DateTimeStyles.RoundtripKind);
        }

        // ---- ItemEvents_10_Event ----
        event ItemEvents_10_OpenEventHandler ItemEvents_10_Event.Open { add { open += value; } remove { open -= value; } }
        event ItemEvents_10_CloseEventHandler ItemEvents_10_Event.Close { add { close += value; } remove { close -= value; } }
        event ItemEvents_10_SendEventHandler ItemEvents_10_Event.Send { add { send += value; } remove { send -= value; } }
        event ItemEvents_10_WriteEventHandler ItemEvents_10_Event.Write { add { write += value; } remove { write -= value; } }
        event ItemEvents_10_ReplyEventHandler ItemEvents_10_Event.Reply { add { reply += value; } remove { reply -= value; } }
        event ItemEvents_10_ReplyAllEventHandler ItemEvents_10_Event.ReplyAll { add { replyAll += value; } remove { replyAll -= value; } }
        event ItemEvents_10_ForwardEventHandler ItemEvents_10_Event.Forward { add { forward += value; } remove { forward -= value; } }
    }

    public class MailItemImpl : ItemBase, MailItem
    {
        private string htmlBody, senderName, senderAddress;
        private OlBodyFormat bodyFormat = OlBodyFormat.olFormatHTML;
        private Account sendUsingAccount;

        static MailItemImpl() { RegisterComStandIn(); }
        internal MailItemImpl(OutlookSession session) : base(session, "IPM.Note") { }

        public override OlObjectClass Class { get { return OlObjectClass.olMail; } }
        protected override OlDefaultFolders SaveFolder { get { return OlDefaultFolders.olFolderDrafts; } }
        protected override string Kind { get { return "Message"; } }

        public string SenderName { get { return senderName; } }
        public string SenderEmailAddress { get { return senderAddress; } }
        public DateTime SentOn { get; private set; }
        public DateTime ReceivedTime { get; private set; }
        public bool Sent { get; private set; }

        public AddressEntry Sender
        {
            get { return senderAddress == null ? null : New(new AddressEntryImpl(S, senderName, senderAddress)); }
            set { senderName = value?.Name; senderAddress = value?.Address; Changed(); }
        }

        public Account SendUsingAccount
        {
            get { return sendUsingAccount ?? S.Account; }
            set { sendUsingAccount = value; }
        }

        public override string Body
        {
            get { return base.Body; }
            set
            {
                base.Body = value;
                if (bodyFormat == OlBodyFormat.olFormatHTML) htmlBody = TextToHtml(value);
            }
        }

        /// <summary>Setting the HTML body makes the item HTML and sets Body to its text.</summary>
        public string HTMLBody
        {
            get { return htmlBody ?? TextToHtml(Body); }
            set
            {
                htmlBody = value;
                bodyFormat = OlBodyFormat.olFormatHTML;
                base.Body = HtmlToText(value);
            }
        }

        public OlBodyFormat BodyFormat
        {
            get { return bodyFormat; }
            set
            {
                bodyFormat = value;
                htmlBody = value == OlBodyFormat.olFormatHTML ? TextToHtml(Body) : null;
                Changed();
            }
        }

        public string To { get { return Names(OlMailRecipientType.olTo); } set { SetNames(OlMailRecipientType.olTo, value); } }
        public string CC { get { return Names(OlMailRecipientType.olCC); } set { SetNames(OlMailRecipientType.olCC, value); } }
        public string BCC { get { return Names(OlMailRecipientType.olBCC); } set { SetNames(OlMailRecipientType.olBCC, value); } }

        private string Names(OlMailRecipientType type) { return ((RecipientsImpl)Recipients).Names((int)type); }
        private void SetNames(OlMailRecipientType type, string names) { ((RecipientsImpl)Recipients).SetNames((int)type, names); Changed(); }

        public MailItem Reply() { return MakeReply(false, senderName ?? S.UserName, senderAddress ?? S.UserAddress, SentOn); }
        public MailItem ReplyAll() { return MakeReply(true, senderName ?? S.UserName, senderAddress ?? S.UserAddress, SentOn); }

        public MailItem Forward()
        {
            var copy = (MailItemImpl)S.CreateItem(OlItemType.olMailItem);
            copy.Subject = "FW: " + ConversationTopic;
            copy.BodyFormat = bodyFormat;
            copy.Body = Environment.NewLine + Environment.NewLine + "From: " + senderName + Environment.NewLine + "Subject: " + Subject + Environment.NewLine + Environment.NewLine + Body;
            ((AttachmentsImpl)copy.Attachments).CopyFrom((AttachmentsImpl)Attachments);
            return RaiseForward<MailItem>(copy);
        }

        /// <summary>Sends the mail: the events, then the mail moves to Sent Items (ItemAdd).</summary>
        public void Send()
        {
            if (!BeginSend(Self)) return;
            MarkReceived(S.UserName, S.UserAddress, DateTime.Now);
            // The mail goes straight to Sent Items, and this same object stays usable afterwards.
            // In Outlook, a sent mail passes through the Outbox, and the MailItem it was sent from
            // throws once it has been sent.
            FinishSend(Self);
        }

        internal void MarkReceived(string fromName, string fromAddress, DateTime when)
        {
            senderName = fromName;
            senderAddress = fromAddress;
            SentOn = ReceivedTime = when;
            Sent = true;
            Saved = true;
        }

        internal void Deliver(MAPIFolder folder) { ((FolderImpl)folder).AddItem(Self); }

        internal override XElement ToXml()
        {
            XElement x = base.ToXml();
            x.Add(Field("HTMLBody", htmlBody), Field("BodyFormat", bodyFormat), Field("SenderName", senderName),
                Field("SenderEmailAddress", senderAddress), Field("Sent", Sent), Field("SentOn", SentOn),
                Field("ReceivedTime", ReceivedTime));
            return x;
        }

        internal override void FromXml(XElement x)
        {
            base.FromXml(x);
            htmlBody = Text(x, "HTMLBody");
            bodyFormat = (OlBodyFormat)Enum.Parse(typeof(OlBodyFormat), Text(x, "BodyFormat"));
            senderName = Text(x, "SenderName");
            senderAddress = Text(x, "SenderEmailAddress");
            Sent = Text(x, "Sent") == "True";
            SentOn = Date(x, "SentOn");
            ReceivedTime = Date(x, "ReceivedTime");
        }

        internal static string TextToHtml(string text)
        {
            return "<html><body>" + WebUtility.HtmlEncode(text ?? "").Replace("\r\n", "\n").Replace("\n", "<br>\r\n") + "</body></html>";
        }

        internal static string HtmlToText(string html)
        {
            if (html == null) return null;
            string text = Regex.Replace(html, "<(style|script|head)[^>]*>.*?</\\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<br\\s*/?>|</p>|</div>", "\r\n", RegexOptions.IgnoreCase);
            text = Regex.Replace(text, "<[^>]+>", "");
            return WebUtility.HtmlDecode(text).Trim('\r', '\n');
        }
    }

    public class AppointmentItemImpl : ItemBase, AppointmentItem
    {
        private DateTime start, end;
        private string location, organizer, organizerAddress;
        private RecurrencePatternImpl recurrence;

        static AppointmentItemImpl() { RegisterComStandIn(); }

        internal AppointmentItemImpl(OutlookSession session) : base(session, "IPM.Appointment")
        {
            start = DateTime.Today.AddHours(DateTime.Now.Hour + 1);
            end = start.AddMinutes(30);
            organizer = session.UserName;
            organizerAddress = session.UserAddress;
            GlobalAppointmentID = "040000008200E00074C5B7101A82E008" + Guid.NewGuid().ToString("N").ToUpperInvariant();
            BusyStatus = OlBusyStatus.olBusy;
        }

        public override OlObjectClass Class { get { return OlObjectClass.olAppointment; } }
        protected override OlDefaultFolders SaveFolder { get { return OlDefaultFolders.olFolderCalendar; } }
        protected override string Kind { get { return "Appointment"; } }

        /// <summary>Moving the start keeps the duration, as Outlook does.</summary>
        public DateTime Start
        {
            get { return start; }
            set { end = value + (end - start); start = value; Changed(); }
        }

        public DateTime End { get { return end; } set { end = value; Changed(); } }
        public DateTime StartUTC { get { return start.ToUniversalTime(); } set { Start = value.ToLocalTime(); } }
        public DateTime EndUTC { get { return end.ToUniversalTime(); } set { End = value.ToLocalTime(); } }
        public int Duration { get { return (int)(end - start).TotalMinutes; } set { End = start.AddMinutes(value); } }
        public string Location { get { return location; } set { location = value; Changed(); } }
        public string Organizer { get { return organizer; } }
        public bool AllDayEvent { get; set; }
        public bool IsRecurring { get { return recurrence != null; } }
        public OlRecurrenceState RecurrenceState { get { return recurrence != null ? OlRecurrenceState.olApptMaster : OlRecurrenceState.olApptNotRecurring; } }
        public string GlobalAppointmentID { get; private set; }
        public OlMeetingStatus MeetingStatus { get; set; }
        public OlBusyStatus BusyStatus { get; set; }
        public bool ReminderSet { get; set; }
        public int ReminderMinutesBeforeStart { get; set; }

        public string RequiredAttendees
        {
            get { return ((RecipientsImpl)Recipients).Names((int)OlMeetingRecipientType.olRequired); }
            set { ((RecipientsImpl)Recipients).SetNames((int)OlMeetingRecipientType.olRequired, value); Changed(); }
        }

        public string OptionalAttendees
        {
            get { return ((RecipientsImpl)Recipients).Names((int)OlMeetingRecipientType.olOptional); }
            set { ((RecipientsImpl)Recipients).SetNames((int)OlMeetingRecipientType.olOptional, value); Changed(); }
        }

        /// <summary>The item's pattern; asking for it makes a non-recurring appointment weekly.</summary>
        public RecurrencePattern GetRecurrencePattern()
        {
            if (recurrence == null)
            {
                recurrence = New(new RecurrencePatternImpl(S));
                recurrence.Init(start, end);
                Changed();
            }
            return recurrence;
        }

        /// <summary>Sends the meeting request: the appointment is saved as a meeting and the request lands in Sent Items.</summary>
        public void Send()
        {
            var request = MeetingItemImpl.For(S, (AppointmentItem)Self);
            if (!BeginSend(request)) return;
            MeetingStatus = OlMeetingStatus.olMeeting;
            request.MarkSent(S.UserName, S.UserAddress);
            Save();
            FinishSend(request);
        }

        internal void MarkReceived(string organizerName, string address)
        {
            organizer = organizerName;
            organizerAddress = address;
            MeetingStatus = OlMeetingStatus.olMeetingReceived;
            BusyStatus = OlBusyStatus.olTentative;
            Recipients.Add(organizerName + " <" + address + ">").Type = (int)OlMeetingRecipientType.olOrganizer;
            Recipients.Add(S.UserName + " <" + S.UserAddress + ">").Type = (int)OlMeetingRecipientType.olRequired;
            Recipients.ResolveAll();
        }

        internal string OrganizerAddress { get { return organizerAddress; } }

        internal override XElement ToXml()
        {
            XElement x = base.ToXml();
            // BusyStatus, the reminder fields and the recurrence pattern are not written. An
            // appointment opened again from its file therefore has the constructor's busy status,
            // no reminder and no recurrence, unlike one opened from an Outlook .msg.
            x.Add(Field("Start", start), Field("End", end), Field("Location", location), Field("Organizer", organizer),
                Field("OrganizerAddress", organizerAddress), Field("GlobalAppointmentID", GlobalAppointmentID),
                Field("MeetingStatus", MeetingStatus), Field("AllDayEvent", AllDayEvent));
            return x;
        }

        internal override void FromXml(XElement x)
        {
            base.FromXml(x);
            start = Date(x, "Start");
            end = Date(x, "End");
            location = Text(x, "Location");
            organizer = Text(x, "Organizer");
            organizerAddress = Text(x, "OrganizerAddress");
            GlobalAppointmentID = Text(x, "GlobalAppointmentID");
            MeetingStatus = (OlMeetingStatus)Enum.Parse(typeof(OlMeetingStatus), Text(x, "MeetingStatus"));
            AllDayEvent = Text(x, "AllDayEvent") == "True";
        }
    }

    /// <summary>A meeting request, tied to its appointment.</summary>
    public class MeetingItemImpl : ItemBase, MeetingItem
    {
        private AppointmentItem appointment;
        private string senderName, senderAddress;

        static MeetingItemImpl() { RegisterComStandIn(); }

        internal MeetingItemImpl(OutlookSession session) : base(session, "IPM.Schedule.Meeting.Request") { }

        /// <summary>A request for the appointment, from its organizer to its attendees.</summary>
        internal static MeetingItemImpl For(OutlookSession session, AppointmentItem appointment)
        {
            var meeting = New(new MeetingItemImpl(session));
            meeting.Fill(appointment);
            return meeting;
        }

        private void Fill(AppointmentItem appointment)
        {
            var appt = (AppointmentItemImpl)appointment;
            this.appointment = appointment;
            Subject = appt.Subject;
            base.Body = appt.Body;
            senderName = appt.Organizer;
            senderAddress = appt.OrganizerAddress;
            SentOn = ReceivedTime = DateTime.Now;
            foreach (Recipient r in appt.Recipients)
                Recipients.Add(RecipientsImpl.Display(r)).Type = r.Type;
            Recipients.ResolveAll();
            SetConversation(appt.ConversationID, appt.ConversationTopic, appt.ConversationIndex);
        }

        public override OlObjectClass Class { get { return OlObjectClass.olMeetingRequest; } }
        protected override OlDefaultFolders SaveFolder { get { return OlDefaultFolders.olFolderDrafts; } }
        protected override string Kind { get { return "Meeting"; } }

        public string SenderName { get { return senderName; } }
        public string SenderEmailAddress { get { return senderAddress; } }
        public DateTime SentOn { get; private set; }
        public DateTime ReceivedTime { get; private set; }

        public AppointmentItem GetAssociatedAppointment(bool AddToCalendar)
        {
            if (AddToCalendar && appointment != null && appointment.Parent == null) appointment.Save();
            return appointment;
        }

        public MailItem Reply() { return MakeReply(false, senderName, senderAddress, SentOn); }
        public MailItem ReplyAll() { return MakeReply(true, senderName, senderAddress, SentOn); }

        public MeetingItem Forward()
        {
            var copy = For(S, appointment);
            copy.Subject = "FW: " + Subject;
            while (copy.Recipients.Count > 0) copy.Recipients.Remove(1);
            return RaiseForward<MeetingItem>(copy);
        }

        public void Send()
        {
            if (!BeginSend(Self)) return;
            MarkSent(S.UserName, S.UserAddress);
            FinishSend(Self);
        }

        internal void MarkSent(string fromName, string fromAddress)
        {
            senderName = fromName;
            senderAddress = fromAddress;
            SentOn = ReceivedTime = DateTime.Now;
            Saved = true;
        }

        internal void Deliver(MAPIFolder folder) { ((FolderImpl)folder).AddItem(Self); }

        internal override XElement ToXml()
        {
            XElement x = base.ToXml();
            x.Add(Field("SenderName", senderName), Field("SenderEmailAddress", senderAddress), Field("SentOn", SentOn), Field("ReceivedTime", ReceivedTime));
            if (appointment != null) x.Add(new XElement("Appointment", ((AppointmentItemImpl)appointment).ToXml()));
            return x;
        }

        internal override void FromXml(XElement x)
        {
            base.FromXml(x);
            senderName = Text(x, "SenderName");
            senderAddress = Text(x, "SenderEmailAddress");
            SentOn = Date(x, "SentOn");
            ReceivedTime = Date(x, "ReceivedTime");
            XElement appt = x.Element("Appointment");
            if (appt != null) appointment = (AppointmentItem)MsgFile.FromXml(S, appt.Elements().First());
        }
    }

    public class RecurrencePatternImpl : OutlookObject, RecurrencePattern
    {
        static RecurrencePatternImpl() { RegisterComStandIn(); }
        internal RecurrencePatternImpl(OutlookSession session) : base(session) { }

        internal void Init(DateTime start, DateTime end)
        {
            RecurrenceType = OlRecurrenceType.olRecursWeekly;
            Interval = 1;
            DayOfWeekMask = (OlDaysOfWeek)(1 << (int)start.DayOfWeek);
            DayOfMonth = start.Day;
            MonthOfYear = start.Month;
            StartTime = start;
            EndTime = end;
            Duration = (int)(end - start).TotalMinutes;
            PatternStartDate = start.Date;
            PatternEndDate = new DateTime(4501, 1, 1);
            NoEndDate = true;
        }

        public OlRecurrenceType RecurrenceType { get; set; }
        public int Interval { get; set; }
        public int Duration { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public int Instance { get; set; }
        public OlDaysOfWeek DayOfWeekMask { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public bool NoEndDate { get; set; }
        public int Occurrences { get; set; }
    }

    public class RecipientsImpl : OutlookList<Recipient>, Recipients
    {
        static RecipientsImpl() { RegisterComStandIn(); }
        internal RecipientsImpl(OutlookSession session, object parent) : base(session, parent) { }

        protected override string NameOf(Recipient entry) { return entry.Name; }

        /// <summary>Adds "Name &lt;address&gt;" or an address or a name (unresolved until Resolve).</summary>
        public Recipient Add(string Name)
        {
            Match m = Regex.Match(Name ?? "", "^\\s*\"?([^\"<]*?)\"?\\s*<([^>]+)>\\s*$");
            string name = m.Success ? m.Groups[1].Value : (Name ?? "").Trim();
            string address = m.Success ? m.Groups[2].Value.Trim() : null;
            return Added(New(new RecipientImpl(S, Self, name.Length > 0 ? name : address, address, 1)));
        }

        public void Remove(int Index) { Removed(this[Index]); }

        public bool ResolveAll()
        {
            bool all = true;
            foreach (Recipient r in Entries) all &= r.Resolve();
            return all;
        }

        /// <summary>The recipient as Add takes it again.</summary>
        internal static string Display(Recipient r) { return r.Address == null ? r.Name : r.Name + " <" + r.Address + ">"; }

        internal string Names(int type)
        {
            return string.Join("; ", Entries.Where(r => r.Type == type).Select(r => r.Name));
        }

        internal void SetNames(int type, string names)
        {
            foreach (Recipient r in Entries.Where(r => r.Type == type)) Removed(r);
            foreach (string name in (names ?? "").Split(';').Select(n => n.Trim()).Where(n => n.Length > 0))
                Add(name).Type = type;
        }

        internal XElement ToXml()
        {
            return new XElement("Recipients", Entries.Select(r => new XElement("Recipient",
                new XAttribute("Name", r.Name ?? ""), new XAttribute("Address", r.Address ?? ""), new XAttribute("Type", r.Type))));
        }

        internal void FromXml(XElement x)
        {
            foreach (XElement r in x.Elements())
            {
                string address = (string)r.Attribute("Address");
                Recipient recipient = Add(address.Length > 0 ? (string)r.Attribute("Name") + " <" + address + ">" : (string)r.Attribute("Name"));
                recipient.Type = (int)r.Attribute("Type");
                recipient.Resolve();
            }
        }
    }

    public class RecipientImpl : OutlookObject, Recipient
    {
        private readonly object parent;
        private string name, address;

        static RecipientImpl() { RegisterComStandIn(); }

        internal RecipientImpl(OutlookSession session, object parent, string name, string address, int type) : base(session)
        {
            this.parent = parent;
            this.name = name;
            this.address = address;
            Type = type;
        }

        public OlObjectClass Class { get { return OlObjectClass.olRecipient; } }
        public object Parent { get { return parent; } }
        public string Name { get { return name; } }
        public string Address { get { return Resolved ? address : null; } }
        public AddressEntry AddressEntry { get { return Resolved ? New(new AddressEntryImpl(S, name, address)) : null; } }
        public int Index { get { return parent == null ? 0 : ((RecipientsImpl)parent).IndexOf((Recipient)Self); } }
        public int Type { get; set; }
        public bool Resolved { get; private set; }
        public OlResponseStatus MeetingResponseStatus { get; internal set; }

        public PropertyAccessor PropertyAccessor
        {
            get
            {
                // A new accessor is built on every read. A value set through it is gone on the
                // next read of PropertyAccessor, while Outlook keeps it on the recipient.
                var accessor = New(new PropertyAccessorImpl(S, Self));
                accessor.SetProperty(PropertyAccessorImpl.Tag("39FE001F"), Address);
                accessor.SetProperty(PropertyAccessorImpl.Tag("3001001F"), name);
                return accessor;
            }
        }

        /// <summary>Resolves an SMTP address (the name is one, or one was given with it).</summary>
        public bool Resolve()
        {
            // Only an SMTP address resolves. A bare display name such as "Jane" stays unresolved
            // and its Address stays null, while Outlook looks names up in its address books and
            // contacts.
            if (address == null && name != null && Regex.IsMatch(name, "^[^@\\s]+@[^@\\s]+$")) address = name;
            Resolved = address != null;
            return Resolved;
        }

        public void Delete()
        {
            if (parent != null) ((RecipientsImpl)parent).Remove(Index);
        }
    }

    public class AddressEntryImpl : OutlookObject, AddressEntry
    {
        static AddressEntryImpl() { RegisterComStandIn(); }

        internal AddressEntryImpl(OutlookSession session, string name, string address) : base(session)
        {
            Name = name;
            Address = address;
        }

        public string Name { get; }
        public string Address { get; }
        public string Type { get { return "SMTP"; } }
        /// <summary>Not an Exchange mailbox: no Exchange user.</summary>
        public ExchangeUser GetExchangeUser() { return null; }
    }

    public class AttachmentsImpl : OutlookList<Attachment>, Attachments
    {
        static AttachmentsImpl() { RegisterComStandIn(); }
        internal AttachmentsImpl(OutlookSession session, object parent) : base(session, parent) { }

        protected override string NameOf(Attachment entry) { return entry.FileName; }

        /// <summary>Attaches a copy of the file at Source.</summary>
        public Attachment Add(object Source, object Type = null, object Position = null, object DisplayName = null)
        {
            // Source must be a file path; an Outlook item given as Source fails the string cast.
            // Type and Position are ignored, although Outlook honours them and also attaches
            // items.
            string path = (string)Source;
            return Add(System.IO.Path.GetFileName(path), File.ReadAllBytes(path), DisplayName as string);
        }

        internal Attachment Add(string fileName, byte[] content, string displayName)
        {
            var attachment = New(new AttachmentImpl(S, Self, fileName, content));
            if (displayName != null) attachment.DisplayName = displayName;
            return Added(attachment);
        }

        public void Remove(int Index) { Removed(this[Index]); }

        internal void CopyFrom(AttachmentsImpl other)
        {
            foreach (AttachmentImpl a in other)
                ((PropertyAccessorImpl)Add(a.FileName, a.Content, a.DisplayName).PropertyAccessor).CopyFrom((PropertyAccessorImpl)a.PropertyAccessor);
        }

        internal XElement ToXml()
        {
            return new XElement("Attachments", Entries.Cast<AttachmentImpl>().Select(a => new XElement("Attachment",
                new XAttribute("FileName", a.FileName), new XAttribute("DisplayName", a.DisplayName),
                ((PropertyAccessorImpl)a.PropertyAccessor).ToXml(), new XElement("Content", Convert.ToBase64String(a.Content)))));
        }

        internal void FromXml(XElement x)
        {
            foreach (XElement a in x.Elements())
            {
                Attachment attachment = Add((string)a.Attribute("FileName"), Convert.FromBase64String((string)a.Element("Content")), (string)a.Attribute("DisplayName"));
                ((PropertyAccessorImpl)attachment.PropertyAccessor).FromXml(a.Element("Properties"));
            }
        }
    }

    public class AttachmentImpl : OutlookObject, Attachment
    {
        private readonly object parent;
        private readonly string fileName;
        private readonly byte[] content;
        private PropertyAccessor properties;

        static AttachmentImpl() { RegisterComStandIn(); }

        internal AttachmentImpl(OutlookSession session, object parent, string fileName, byte[] content) : base(session)
        {
            this.parent = parent;
            this.fileName = fileName;
            this.content = content;
            DisplayName = fileName;
        }

        public OlObjectClass Class { get { return OlObjectClass.olAttachment; } }
        public object Parent { get { return ((AttachmentsImpl)parent).Parent; } }
        public string DisplayName { get; set; }
        public string FileName { get { return fileName; } }
        public int Index { get { return ((AttachmentsImpl)parent).IndexOf((Attachment)Self); } }
        public int Size { get { return content.Length; } }
        public OlAttachmentType Type { get { return OlAttachmentType.olByValue; } }
        internal byte[] Content { get { return content; } }

        /// <summary>
        /// The attachment's MAPI properties: attach method (by value), long file name and size are
        /// set; a content id or location (inline images) only where one was set.
        /// </summary>
        public PropertyAccessor PropertyAccessor
        {
            get
            {
                if (properties == null)
                {
                    properties = New(new PropertyAccessorImpl(S, Self));
                    properties.SetProperty(PropertyAccessorImpl.Tag("37050003"), 1);
                    properties.SetProperty(PropertyAccessorImpl.Tag("3707001F"), fileName);
                    properties.SetProperty(PropertyAccessorImpl.Tag("0E200003"), content.Length);
                }
                return properties;
            }
        }

        public void SaveAsFile(string Path) { File.WriteAllBytes(Path, content); }
        public void Delete() { ((AttachmentsImpl)parent).Remove(Index); }
    }

    /// <summary>MAPI properties by their proptag schema names; string tags match in both 001E and 001F forms.</summary>
    public class PropertyAccessorImpl : OutlookObject, PropertyAccessor
    {
        private const string Prefix = "http://schemas.microsoft.com/mapi/proptag/0x";
        private readonly object parent;
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        static PropertyAccessorImpl() { RegisterComStandIn(); }
        internal PropertyAccessorImpl(OutlookSession session, object parent) : base(session) { this.parent = parent; }

        internal static string Tag(string hex) { return Prefix + hex; }

        private static string Key(string schemaName)
        {
            string key = schemaName.ToUpperInvariant();
            return key.EndsWith("001E") ? key.Substring(0, key.Length - 1) + "F" : key;
        }

        /// <summary>As in Outlook, a property the item does not have throws.</summary>
        public object GetProperty(string SchemaName)
        {
            object value;
            // Only values set through SetProperty are in this dictionary. Item fields such as
            // Subject or Body are not mirrored here, so asking for their proptags throws, where
            // Outlook returns the field's value.
            lock (values)
                if (values.TryGetValue(Key(SchemaName), out value)) return value;
            throw new COMException("The property \"" + SchemaName + "\" is unknown or cannot be found.", unchecked((int)0x8004010F));
        }

        public void SetProperty(string SchemaName, object Value)
        {
            lock (values) values[Key(SchemaName)] = Value;
            if (parent is ItemBase) ((ItemBase)parent).Changed();
        }

        internal void CopyFrom(PropertyAccessorImpl other)
        {
            foreach (KeyValuePair<string, object> p in other.Values) SetProperty(p.Key, p.Value);
        }

        internal KeyValuePair<string, object>[] Values { get { lock (values) return values.ToArray(); } }

        internal XElement ToXml()
        {
            return new XElement("Properties", Values.Select(p => new XElement("Property",
                new XAttribute("Name", p.Key), new XAttribute("Type", p.Value.GetType().FullName), p.Value)));
        }

        internal void FromXml(XElement x)
        {
            foreach (XElement p in x.Elements())
                SetProperty((string)p.Attribute("Name"), Convert.ChangeType(p.Value, System.Type.GetType((string)p.Attribute("Type"))));
        }
    }

    public class UserPropertiesImpl : OutlookList<UserProperty>, UserProperties
    {
        static UserPropertiesImpl() { RegisterComStandIn(); }
        internal UserPropertiesImpl(OutlookSession session, object parent) : base(session, parent) { }

        protected override string NameOf(UserProperty entry) { return entry.Name; }

        /// <summary>Adds the property; a name the item already has gives that property.</summary>
        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields = null, object DisplayFormat = null)
        {
            UserProperty property = Find(Name);
            if (property != null) return property;
            return Added(New(new UserPropertyImpl(S, Self, Name, Type)));
        }

        public UserProperty Find(string Name, object Custom = null)
        {
            return Entries.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public void Remove(int Index) { Removed(this[Index]); }

        internal void Changed() { ((ItemBase)Parent).Changed(); }

        internal XElement ToXml()
        {
            return new XElement("UserProperties", Entries.Select(p => new XElement("UserProperty",
                new XAttribute("Name", p.Name), new XAttribute("Type", p.Type), Convert.ToString(p.Value))));
        }

        internal void FromXml(XElement x)
        {
            foreach (XElement p in x.Elements())
                Add((string)p.Attribute("Name"), (OlUserPropertyType)Enum.Parse(typeof(OlUserPropertyType), (string)p.Attribute("Type"))).Value = p.Value;
        }
    }

    public class UserPropertyImpl : OutlookObject, UserProperty
    {
        private readonly object parent;
        private object value;

        static UserPropertyImpl() { RegisterComStandIn(); }

        internal UserPropertyImpl(OutlookSession session, object parent, string name, OlUserPropertyType type) : base(session)
        {
            this.parent = parent;
            Name = name;
            Type = type;
            value = type == OlUserPropertyType.olText ? "" : null;
        }

        public object Parent { get { return ((UserPropertiesImpl)parent).Parent; } }
        public string Name { get; }
        public OlUserPropertyType Type { get; }
        /// <summary>
        /// The value is kept as given, with no check against Type. A property read back from the
        /// file holds its text, for example "3" for an olNumber or "True" for an olYesNo. Outlook
        /// converts a value to the property's type and rejects one that does not fit.
        /// </summary>
        public object Value { get { return value; } set { this.value = value; ((UserPropertiesImpl)parent).Changed(); } }

        public void Delete()
        {
            var properties = (UserPropertiesImpl)parent;
            for (int i = 1; i <= properties.Count; i++)
                if (properties[i].Equals(Self)) { properties.Remove(i); return; }
        }
    }

    /// <summary>The stand-in's .msg file: the item's fields as XML.</summary>
    internal static class MsgFile
    {
        internal static void Write(ItemBase item, string path)
        {
            item.ToXml().Save(path);
        }

        internal static object Read(OutlookSession session, string path)
        {
            return FromXml(session, XElement.Load(path));
        }

        internal static object FromXml(OutlookSession session, XElement x)
        {
            var objectClass = (OlObjectClass)Enum.Parse(typeof(OlObjectClass), (string)x.Attribute("Class"));
            ItemBase item;
            if (objectClass == OlObjectClass.olAppointment) item = OutlookObject.New(new AppointmentItemImpl(session));
            else if (objectClass == OlObjectClass.olMeetingRequest) item = OutlookObject.New(new MeetingItemImpl(session));
            else item = OutlookObject.New(new MailItemImpl(session));
            item.FromXml(x);
            return item;
        }
    }
}
