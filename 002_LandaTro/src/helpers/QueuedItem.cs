/*
 * Data-holder types with public get/set properties and no logic beyond constructors that fill
 * defaults. QueuedItem pairs routing strings (connection, entity, entityid) and Outlook
 * identifiers with an EmailData. FileEmailPackage groups a list of EmailDataSent with a
 * screenMetadata target. EmailDataSent repeats EmailData's fields but wraps subject and htmlBody
 * in small objects that its constructor creates up front. ACDateTime fills itself from the clock
 * when constructed.
 */
using System.Collections.Generic;
using System;

namespace LandaTro.helpers
{
    /// <summary>
    /// Has no members; with no access modifier it is internal to the assembly.
    /// </summary>
    class AppObjects
    {
    }

    public class screenMetadata
    {
        public string entity { get; set; }
        public string entityid { get; set; }
    }

    public class FileEmailPackage
    {
        /// <summary>
        /// The property shares its name with its type, which C# allows. There is no constructor, so
        /// this and EmailList stay null until assigned.
        /// </summary>
        public screenMetadata screenMetadata { get; set; }
        public List<EmailDataSent> EmailList { get; set; }
    }

    public class QueuedItem
    {
        public string outlookentryid { get; set; }
        /// <summary>
        /// These two hold the same parts as OutlookConversationContext: a conversation ID and the
        /// mailbox it belongs to.
        /// </summary>
        public string outlookconversationid { get; set; }
        public string outlookconversationmailbox { get; set; }
        public string subjectflag { get; set; }
        public string toflag { get; set; }
        public string connection { get; set; }
        public string entity { get; set; }
        public string entityid { get; set; }
        public string datastring { get; set; }
        public EmailData emaildata { get; set; }
    }

    public class ActiveContext
    {
        public string connection { get; set; }
        public string entity { get; set; }
        public string entityid { get; set; }
    }

    public class Appointment
    {
        public string id { get; set; }
        public string subject { get; set; }
        public string location { get; set; }
        public string status { get; set; }
        /// <summary>
        /// Null until assigned, because Appointment has no constructor. The current-time default of
        /// ACDateTime applies only when a caller creates one.
        /// </summary>
        public ACDateTime start { get; set; }
        public ACDateTime end { get; set; }
        public string body { get; set; }
        public EmailAddressInfoMeeting organizer { get; set; }
        public List<EmailAddressInfoMeeting> recipients { get; set; }
        public bool alldayevent { get; set; }
        public bool recurring { get; set; }
        public List<EmailAttachment> attachments { get; set; }
        public string companies { get; set; }
        public bool deleted { get; set; }
        /// <summary>
        /// Resolves to the RecurrencePattern class declared below in this namespace, since this
        /// file imports no Outlook namespace.
        /// </summary>
        public RecurrencePattern RecurrencePattern { get; set; }
    }

    public class RecurrencePattern
    {
        public string RecurrenceType { get; set; }
        public int Duration { get; set; }
        public int DayOfMonth { get; set; }
        public int MonthOfYear { get; set; }
        public string DayOfWeekMask { get; set; }
        /// <summary>
        /// DateTime members left unset hold DateTime.MinValue, and int members hold 0.
        /// </summary>
        public DateTime EndTime { get; set; }
        public int Interval { get; set; }
        public int Instance { get; set; }
        public bool NoEndDate { get; set; }
        public int Occurrences { get; set; }
        public DateTime PatternStartDate { get; set; }
        public DateTime PatternEndDate { get; set; }
        public DateTime StartTime { get; set; }
    }

    public class ACDateTime
    {
        public int year { get; set; }
        public int month { get; set; }
        public int day { get; set; }
        public int hour { get; set; }
        public int minute { get; set; }
        public int second { get; set; }
        public DateTime raw { get; set; }
        public DateTime rawutc { get; set; }
        public TimeZone TZ { get; set; }

        public ACDateTime()
        {
            // All six parts come from the one raw snapshot, so they agree with each other. For
            // example, raw at 14:05:09 gives hour 14, minute 5, second 9. rawutc comes from a
            // separate call and may differ by a tick. The parts are local time, not UTC.
            raw = DateTime.Now;
            rawutc = DateTime.UtcNow;
            year = raw.Year;
            month = raw.Month;
            day = raw.Day;
            hour = raw.Hour;
            minute = raw.Minute;
            second = raw.Second;
            TZ = TimeZone.CurrentTimeZone;
        }
    }

    public class PhoneNumberInfo
    {
        public string number { get; set; }
        public string type { get; set; }
    }

    public class UrlInfo
    {
        public string link { get; set; }
        public string type { get; set; }
    }

    public class EmailAddressInfo
    {
        public string displayName { get; set; }
        public string emailAddress { get; set; }
        public string type { get; set; }
    }

    /// <summary>
    /// Adds a meeting response status to the three address fields inherited from EmailAddressInfo.
    /// </summary>
    public class EmailAddressInfoMeeting : EmailAddressInfo
    {
        public string meetingresponsestatus { get; set; }
    }

    public class EmailAttachment
    {
        public string id { get; set; }
        public string name { get; set; }
        public string caption { get; set; }
        /// <summary>
        /// Size is kept as text. When not set, attIndex defaults to 0 and the three bools to false.
        /// </summary>
        public string size { get; set; }
        public string filename { get; set; }
        public string type { get; set; }
        public string base64 { get; set; }
        public string contentId { get; set; }
        public string contentType { get; set; }
        public bool isInline { get; set; }
        public string contentHash { get; set; }
        public bool value { get; set; }
        public int attIndex { get; set; }
        public bool boolInternalMatched { get; set; }
    }

    public class EmailData
    {
        public EmailAddressInfo from { get; set; }
        public EmailAddressInfo replyto { get; set; }
        public string fullName { get; set; }
        public List<PhoneNumberInfo> phoneNumbers { get; set; }
        public List<EmailAddressInfo> to { get; set; }
        public List<EmailAddressInfo> cc { get; set; }
        public List<EmailAddressInfo> bcc { get; set; }
        public string subject { get; set; }
        public string body { get; set; }
        public string htmlBody { get; set; }
        public List<EmailAttachment> attachments { get; set; }
        public string entryid { get; set; }
        public string conversationId { get; set; }
        public string conversationMailbox { get; set; }
        public List<UrlInfo> urls { get; set; }
        /// <summary>
        /// Typed as object, so elements of any shape are accepted.
        /// </summary>
        public List<object> addresses { get; set; }
        public bool sentItem { get; set; }
        public ACDateTime receivedDateTime { get; set; }
        public ACDateTime sentDateTime { get; set; }
        public string companies { get; set; }
    }

    /// <summary>
    /// this class is used when sending email to the CRM. subject needs to be an object
    /// with a value property per API requirements (API generates exception if it if its just text)
    /// </summary>
    public class EmailDataSent
    {
        public EmailAddressInfo from { get; set; }
        public EmailAddressInfo replyto { get; set; }
        public string fullName { get; set; }
        public List<PhoneNumberInfo> phoneNumbers { get; set; }
        public List<EmailAddressInfo> to { get; set; }
        public List<EmailAddressInfo> cc { get; set; }
        public List<EmailAddressInfo> bcc { get; set; }
        public EmailSubject subject { get; set; }
        public string body { get; set; }
        public EmailHTMLBody htmlBody { get; set; }
        public List<EmailAttachment> attachments { get; set; }
        public string entryid { get; set; }
        public string conversationId { get; set; }
        public string conversationMailbox { get; set; }
        public List<UrlInfo> urls { get; set; }
        public List<object> addresses { get; set; }
        public bool sentItem { get; set; }
        public ACDateTime receivedDateTime { get; set; }
        public ACDateTime sentDateTime { get; set; }
        public string companies { get; set; }

        public EmailDataSent()
        {
            // Built up front so callers can assign subject.value and htmlBody.value.html or text
            // at once. EmailHTMLBody's own constructor creates its value object. The lists and
            // other reference members stay null.
            subject = new EmailSubject();
            htmlBody = new EmailHTMLBody();
        }
    }

    public class EmailSubject
    {
        public EmailSubject()
        {
        }

        /// <summary>
        /// Null until set; the explicit empty constructor adds no behavior.
        /// </summary>
        public string value { get; set; }
    }

    public class EmailHTMLBody
    {
        public EmailHTMLBodyValue value { get; set; }

        public EmailHTMLBody()
        {
            value = new EmailHTMLBodyValue();
        }
    }

    public class EmailHTMLBodyValue
    {
        /// <summary>
        /// html and text sit side by side, and nothing here keeps them in step.
        /// </summary>
        public string html { get; set; }
        public string text { get; set; }
    }
}
