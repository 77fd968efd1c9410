/*
 * Hosts the add-in inside Outlook. At startup it fixes the edition, sets up log4net and creates
 * the ribbon handler. It then wraps every store and open inspector and hooks the explorer, so
 * Outlook events drive the CRM task panes, reply tracking and filing. A mail is filed in one of
 * two ways. The first files at once: the mail is saved as a .msg beside a JSON record and
 * UploadManager.Execute is called. The second files on send: the CRM target waits in ToFileQueue.
 * Appointments become Appointment objects keyed by their CRMFlag Guid, and UploadManager reads
 * them through the shared AppointmentList. CRM web pages hand back connection settings and
 * endpoint values through setInstanceSettings and setValue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LandaTro.helpers;
using LandaTro.Ribbon;
using LandaTro.WinUI;
using Exception = System.Exception;

namespace LandaTro
{
    public sealed partial class ThisAddIn
    {
        /// <summary>
        /// Both loggers are created on first use. In ThisAddIn_Startup that first use comes after
        /// SetupLogging has attached the appenders.
        /// </summary>
        private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        /// <summary>
        /// The "calendar" logger gets its own file and no additivity in SetupLogging, so its lines
        /// stay out of the main log.
        /// </summary>
        private static readonly Lazy<ILog> _calendarLogger = new Lazy<ILog>(() => LogManager.GetLogger("calendar"));
        public static ILog logger { get { return _logger.Value; } }
        public static ILog calendarLogger { get { return _calendarLogger.Value; } }

        public MainRibbonHandler MainRibbonHandler;
        public OutlookTaskPaneControl TaskPaneControl;
        private CustomTaskPane myCustomTaskPane;
        private Explorer m_explorer;
        private Inspectors m_inspectors;
        /// <summary>
        /// Holds every wrapper made at startup for the add-in's lifetime. storeCount reads it, and
        /// SaveEmail refuses to file when it is empty.
        /// </summary>
        private readonly List<StoreWrapper> storeWrappers = new List<StoreWrapper>();
        /// <summary>
        /// Keyed by the Inspector object. An entry is added in Inspectors_NewInspector and removed
        /// by that inspector's Close handler.
        /// </summary>
        private readonly Dictionary<Inspector, InspectorWrapper> inspectorWrappers = new Dictionary<Inspector, InspectorWrapper>();

        /// <summary>
        /// The modal web dialog that popupCenter and the compose ribbon's CRM buttons open.
        /// </summary>
        public frmAcceleratorModal acm;
        /// <summary>
        /// Holds one entry per connection name, filled by setInstanceSettings. While it is empty,
        /// QueueToFile refuses to file because no CRM connection is known yet.
        /// </summary>
        public List<instancesettings> instanceSettingsList = new List<instancesettings>();
        /// <summary>
        /// Send and File puts the CRM target here; the next message that lands in Sent Items drains it.
        /// </summary>
        public Queue<QueuedItem> ToFileQueue = new Queue<QueuedItem>();
        public List<Appointment> AppointmentList = new List<Appointment>();
        /// <summary>
        /// Marker written into the body of appointments that are linked to the CRM.
        /// </summary>
        public string CRMFlag = "CRMFlag:";
        /// <summary>
        /// Starts from saved settings. setValue("customercode") replaces it for the session, and
        /// the current value goes into every new CRMFlag marker.
        /// </summary>
        public string customercode = Properties.Settings.Default.customercode;
        public string storeDisplayText = "";

        public int storeCount
        {
            get { return storeWrappers.Count; }
        }

        private void InternalStartup()
        {
            this.Startup += new EventHandler(ThisAddIn_Startup);
            this.Shutdown += new EventHandler(ThisAddIn_Shutdown);
        }

        protected override IRibbonExtensibility CreateRibbonExtensibilityObject()
        {
            // Office asks for the ribbon object, and ThisAddIn_Startup calls this too. The null
            // check makes both get the same MainRibbonHandler.
            if (MainRibbonHandler == null)
                MainRibbonHandler = new MainRibbonHandler(this);
            return MainRibbonHandler;
        }

        private void ThisAddIn_Startup(object sender, EventArgs e)
        {
            // The edition is set before SetupLogging because the log folder is chosen per edition.
            AppConstants.AccType = Utils.GetAcceleratorType();
            SetupLogging();
            // isForce writes the startup line even when LoggingMode is off.
            logInfo("ThisAddIn_Startup " + AppConstants.AccType + " " + Utils.CurrentVersion, true);
            try
            {
                AppConstants.WebView2RuntimeVersion = AppSettings.WebView2Version;
                AppConstants.MicrosoftEdgeVersion = AppSettings.EdgeVersion;
                CreateRibbonExtensibilityObject();
                // UploadManager is handed the same list instance, not a copy, so appointments
                // added here are visible to its uploads.
                UploadManager.MainRibbonHandler = MainRibbonHandler;
                UploadManager.AppointmentList = AppointmentList;
                // Created once and reused by every OpenCRMPage call.
                acm = new frmAcceleratorModal();

                foreach (Store store in Application.Session.Stores)
                {
                    // A store without Sent Items or Calendar (e.g. Internet Calendars) is left out.
                    try
                    {
                        StoreWrapper wrapper = new StoreWrapper(this, store);
                        storeWrappers.Add(wrapper);
                        // Each wrapped store adds a line: its own storeText, or the store's
                        // display name when that is empty. A second line is added only when it has
                        // calendar text. For example, empty storeText and storeTextcal "c" give
                        // the display name, a newline, "c" and a newline.
                        storeDisplayText += (wrapper.storeText == "" ? store.DisplayName : wrapper.storeText) + Environment.NewLine
                            + (wrapper.storeTextcal == "" ? "" : wrapper.storeTextcal + Environment.NewLine);
                    }
                    catch (Exception ex)
                    {
                        logger.Error("StoreWrapper ERROR: " + store.DisplayName + " " + ex.Message);
                    }
                }

                // Kept in a field so the object carrying the NewInspector handler stays referenced
                // for the add-in's lifetime.
                m_inspectors = Application.Inspectors;
                m_inspectors.NewInspector += Inspectors_NewInspector;
                // Inspectors that were already open before startup are wrapped the same way as new
                // ones.
                foreach (Inspector inspector in m_inspectors)
                    Inspectors_NewInspector(inspector);

                m_explorer = Application.ActiveExplorer();
                if (m_explorer != null)
                    m_explorer.SelectionChange += () => m_explorer_SelectionChange(false);

                // Read once at startup, so a change to this setting takes effect at the next
                // Outlook start.
                if (AppSettings.LinkOutlookSend)
                    Application.ItemSend += Application_ItemSend;

                if (AppSettings.LinkOpenTaskPaneOnOutlookStarts)
                    ToggleTaskPane_onExplorer(true);

                if (AppSettings.CheckNewVersionOfAddin || Utils.IsUpdateNotificationTestMode)
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        if (Utils.IsUpdateNotificationTestMode || Utils.IsNewVersionAvailable)
                            MainRibbonHandler.InvalidateUpdateAvailable();
                    });
            }
            catch (Exception ex)
            {
                // Any failure skips the remaining setup steps. For example, an exception while
                // wrapping inspectors leaves the explorer and ItemSend unhooked. The ?. covers a
                // failure before the ribbon handler existed.
                logger.Error("ThisAddIn_Startup ERROR: " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
                MainRibbonHandler?.LogError("ERROR:ThisAddIn_Startup: " + ex.Message);
            }
        }

        private void ThisAddIn_Shutdown(object sender, EventArgs e)
        {
            logInfo("ThisAddIn_Shutdown", true);
        }

        /// <summary>
        /// One log file per edition in Utils.GetLogFolder, and a separate file for the "calendar" logger.
        /// </summary>
        private static void SetupLogging()
        {
            Hierarchy hierarchy = (Hierarchy)LogManager.GetRepository(Assembly.GetExecutingAssembly());
            // The Configured flag makes setup happen once per repository, so a second call adds no
            // duplicate appenders.
            if (hierarchy.Configured)
                return;
            string folder = Utils.GetLogFolder(true);
            Directory.CreateDirectory(folder);
            hierarchy.Root.AddAppender(CreateAppender(folder + "LannoRixLogFile.log"));
            // The root accepts every level. Filtering of info lines is done by logInfo's
            // LoggingMode check, not by log4net levels.
            hierarchy.Root.Level = log4net.Core.Level.All;
            Logger calendar = (Logger)hierarchy.GetLogger("calendar");
            // Without this, calendar events would also reach the root appender and appear in both
            // files.
            calendar.Additivity = false;
            calendar.AddAppender(CreateAppender(folder + "calendar.log"));
            hierarchy.Configured = true;
        }

        private static IAppender CreateAppender(string file)
        {
            PatternLayout layout = new PatternLayout("%date [%thread] %-5level %logger - %message%newline");
            layout.ActivateOptions();
            // Rolls by size. When a file passes 5 MB it is shifted to a numbered backup, and up to
            // 5 backups are kept, so each log takes roughly 6 × 5 = 30 MB at most.
            // StaticLogFileName keeps the active file's name fixed.
            RollingFileAppender appender = new RollingFileAppender
            {
                File = file,
                AppendToFile = true,
                RollingStyle = RollingFileAppender.RollingMode.Size,
                MaxSizeRollBackups = 5,
                MaximumFileSize = "5MB",
                StaticLogFileName = true,
                Layout = layout
            };
            // log4net applies the properties set above only when ActivateOptions is called, so
            // this must come after they are set.
            appender.ActivateOptions();
            return appender;
        }

        public static void logInfo(string val, bool isForce = false)
        {
            // Info lines need LoggingMode or isForce. Errors go through logger.Error directly and
            // are always written.
            if (AppSettings.LoggingMode || isForce)
                logger.Info(val);
        }

        #region Explorer task pane

        public bool isTaskPaneVisible()
        {
            return myCustomTaskPane != null && myCustomTaskPane.Visible;
        }

        public void ToggleTaskPane_onExplorer(bool isPressed)
        {
            try
            {
                // The explorer pane is created on the first press. A call with isPressed false
                // before then does nothing.
                if (myCustomTaskPane == null)
                {
                    if (!isPressed)
                        return;
                    TaskPaneControl = new OutlookTaskPaneControl(this, Mode.Explorer);
                    myCustomTaskPane = CustomTaskPanes.Add(TaskPaneControl, Utils.GetTitle());
                    myCustomTaskPane.Width = Properties.Settings.Default.taskpanewidth;
                    // Closing the pane with its own close button changes Visible. Invalidating
                    // "btnShow" makes the ribbon ask isTaskPaneVisible again, so the toggle
                    // follows.
                    myCustomTaskPane.VisibleChanged += (s, e) => MainRibbonHandler.AppRibbon?.InvalidateControl("btnShow");
                }
                myCustomTaskPane.Visible = isPressed;
                if (isPressed)
                    TaskPaneControl.Navigate(GetTaskPaneUrl("explorer"), GetRouteParams());
            }
            catch (Exception ex)
            {
                logger.Error("ToggleTaskPane_onExplorer ERROR: " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
                MainRibbonHandler.LogError("ERROR:ToggleTaskPane_onExplorer: " + ex.Message);
            }
        }

        /// <summary>
        /// The first start goes to the first-run page; afterwards the pane of the given window kind.
        /// </summary>
        private static string GetTaskPaneUrl(string window)
        {
            // While FirstRun is set, every window kind gets the first-run page.
            if (AppSettings.FirstRun)
                return AppSettings.CoreURL + AppConstants.FirstRunUrl;
            return AppSettings.CoreURL + "mytaskpane/outlook/" + window;
        }

        /// <summary>
        /// The route parameters of the selected item, as the page's changeRoute takes them.
        /// </summary>
        private string GetRouteParams()
        {
            if (!IsActiveExplorerWithSelection())
                return "{}";
            // Outlook's Selection is 1-based, so [1] is the first selected item. Item types other
            // than the three listed keep an empty entryid. The result looks like
            // {"itemtype":"MailItem","entryid":"…"}.
            object item = Application.ActiveExplorer().Selection[1];
            string entryId = "";
            if (item is MailItem) entryId = ((MailItem)item).EntryID;
            else if (item is MeetingItem) entryId = ((MeetingItem)item).EntryID;
            else if (item is AppointmentItem) entryId = ((AppointmentItem)item).EntryID;
            return JsonConvert.SerializeObject(new { itemtype = getCurrentItemType(item), entryid = entryId });
        }

        /// <summary>
        /// The pane follows the selected item; force also updates a hidden pane (the page asks for it).
        /// </summary>
        public void m_explorer_SelectionChange(bool force)
        {
            try
            {
                MailItem mail = getCurrentMailItem();
                // Reply tracking is attached before the visibility check, so it also happens while
                // the pane is hidden or not yet created.
                if (mail != null)
                    MailItemReplyTracker.TryAttach(this, mail);
                if (TaskPaneControl == null || (!force && !isTaskPaneVisible()))
                    return;
                // changeRoute switches the route inside the already loaded page instead of
                // navigating again.
                TaskPaneControl.changeRoute("mytaskpane", GetRouteParams());
            }
            catch (Exception ex)
            {
                logger.Error("m_explorer_SelectionChange ERROR: " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
            }
        }

        public void ClearLocalStorage()
        {
            // Only the explorer pane's storage is cleared. Nothing happens if that pane has not
            // been created.
            TaskPaneControl?.insertScript("window.localStorage.clear();");
        }

        #endregion

        #region Inspectors

        private void Inspectors_NewInspector(Inspector inspector)
        {
            InspectorWrapper wrapper = new InspectorWrapper(this, inspector, MainRibbonHandler);
            // The indexer replaces rather than throws, so an inspector seen both in the startup
            // loop and by the event keeps a single wrapper.
            inspectorWrappers[inspector] = wrapper;
            ((InspectorEvents_10_Event)inspector).Close += () =>
            {
                wrapper.InspectorWrapperClose();
                inspectorWrappers.Remove(inspector);
            };
            // A mail opened in its own window gets reply tracking, just as a selected one does in
            // m_explorer_SelectionChange.
            if (inspector.CurrentItem is MailItem)
                MailItemReplyTracker.TryAttach(this, (MailItem)inspector.CurrentItem);
        }

        /// <summary>
        /// The inspector a ribbon control belongs to, or the active one.
        /// </summary>
        private Inspector GetInspector(IRibbonControl control)
        {
            // In an inspector's ribbon, Context is that inspector. Otherwise the active inspector
            // is used, which can be null.
            return control?.Context as Inspector ?? Application.ActiveInspector();
        }

        private InspectorWrapper GetInspectorWrapper(IRibbonControl control)
        {
            Inspector inspector = GetInspector(control);
            InspectorWrapper wrapper;
            // Returns null when there is no inspector or it was never wrapped, so callers can
            // simply skip.
            if (inspector == null || !inspectorWrappers.TryGetValue(inspector, out wrapper))
                return null;
            return wrapper;
        }

        public bool isTaskPaneVisible_onInspector(IRibbonControl control)
        {
            InspectorWrapper wrapper = GetInspectorWrapper(control);
            return wrapper != null && wrapper.IsTaskPaneCreated && wrapper.taskPane.Visible;
        }

        public void ToggleTaskPane_onInspector(IRibbonControl control, bool isPressed)
        {
            InspectorWrapper wrapper = GetInspectorWrapper(control);
            if (wrapper == null)
                return;
            // Creates the pane on first use, so taskPane is set before the next line reads it.
            wrapper.EnsureTaskPane();
            wrapper.taskPane.Visible = isPressed;
            if (isPressed)
            {
                // Only appointments get the appointment page. Every other item, a received mail
                // included, gets the compose page.
                string window = GetInspector(control).CurrentItem is AppointmentItem ? "appointment" : "compose";
                wrapper.TaskPaneControl.Navigate(GetTaskPaneUrl(window), "{}");
            }
        }

        private AppointmentItem GetInspectorAppointment(IRibbonControl control)
        {
            return GetInspector(control)?.CurrentItem as AppointmentItem;
        }

        public bool isAddToCRMFlagSet(IRibbonControl control)
        {
            AppointmentItem appt = GetInspectorAppointment(control);
            // Any occurrence of the CRMFlag text in the body counts as linked.
            return appt != null && appt.Body != null && appt.Body.IndexOf(CRMFlag) >= 0;
        }

        /// <summary>
        /// Adds or removes the CRMFlag marker line, in the form newAppt writes it.
        /// </summary>
        public void TogglebtnAddToCRM_Click(IRibbonControl control, bool isPressed)
        {
            AppointmentItem appt = GetInspectorAppointment(control);
            if (appt == null)
                return;
            if (isPressed && !isAddToCRMFlagSet(control))
                appt.Body += "\n" + CRMFlag + Guid.NewGuid().ToString() + @"******" + customercode + @"******Do not Remove";
            else if (!isPressed && appt.Body != null)
                appt.Body = Regex.Replace(appt.Body, @"\n?" + Regex.Escape(CRMFlag) + @".*?\*{6}.*?\*{6}Do not Remove", "");
        }

        #endregion

        #region Filing

        /// <summary>
        /// Queues the mail for filing to the active CRM context. A mail being sent waits in
        /// ToFileQueue for its copy in Sent Items; isSaveEmail files an existing mail at once.
        /// </summary>
        public bool QueueToFile(object Item, bool isSaveEmail, bool isSilent)
        {
            MailItem mail = Item as MailItem;
            // Items that are not mail, such as meetings or reports, are refused with false and no
            // message.
            if (mail == null)
                return false;
            if (instanceSettingsList.Count == 0)
            {
                if (!isSilent)
                    MessageBox.Show(Properties.strings.ConnectionFirst);
                return false;
            }
            QueuedItem queuedItem = new QueuedItem
            {
                connection = string.IsNullOrEmpty(Utils.ActiveContext.connection) ? instanceSettingsList[0].connectionName : Utils.ActiveContext.connection,
                entity = Utils.ActiveContext.entity ?? "",
                entityid = Utils.ActiveContext.entityid ?? "",
                subjectflag = mail.Subject,
                toflag = mail.To
            };
            logInfo("QueueToFile " + queuedItem.entity + " " + queuedItem.entityid + " isSaveEmail:" + isSaveEmail, true);
            // On this send path only the subject and To line are recorded. outlookentryid and
            // emaildata are filled only when isSaveEmail is set.
            if (!isSaveEmail)
            {
                ToFileQueue.Enqueue(queuedItem);
                return true;
            }
            queuedItem.outlookentryid = mail.EntryID;
            queuedItem.outlookconversationid = mail.ConversationID;
            queuedItem.emaildata = getMailObject(mail, false);
            queuedItem.outlookconversationmailbox = queuedItem.emaildata.conversationMailbox;
            // The .msg and the JSON record share the entry id in their names. The second argument
            // of get_sentqueue_path selects which queue folder each file goes to.
            mail.SaveAs(Utils.get_sentqueue_path(true) + "\\" + mail.EntryID + ".msg", OlSaveAsType.olMSG);
            queueEmailToTextFile(queuedItem);
            // Execute is started right away, so the record written above is picked up without
            // waiting for another trigger.
            UploadManager.Execute();
            return true;
        }

        /// <summary>
        /// Writes the queue record that UploadManager.fileemail posts, named after the entry id.
        /// </summary>
        public void queueEmailToTextFile(QueuedItem queuedItem)
        {
            string file = Utils.get_sentqueue_path(false) + "\\" + Utils.MakeValidFileName(queuedItem.outlookentryid) + ".json";
            File.WriteAllText(file, JsonConvert.SerializeObject(queuedItem));
            logInfo("queueEmailToTextFile " + file, true);
        }

        /// <summary>
        /// Files the email selected in the explorer.
        /// </summary>
        public void SaveEmail()
        {
            // A store count of zero means no store could be wrapped at startup, so there is
            // nowhere to file from.
            if (storeCount == 0)
            {
                MessageBox.Show(Properties.strings.StoreIssue);
                return;
            }
            MailItem mail = getCurrentMailItem();
            if (mail != null && QueueToFile(mail, true, false))
                Utils.ActiveContext = new ActiveContext();
        }

        /// <summary>
        /// Asks whether to file the mail to the CRM and sends it. From Outlook's own send
        /// (isItemSend) Outlook sends the mail itself.
        /// </summary>
        public void PromptandSendClick(bool isItemSend)
        {
            Inspector inspector = Application.ActiveInspector();
            MailItem mail = inspector?.CurrentItem as MailItem;
            if (mail == null)
                return;
            // Yes files and sends, No sends without filing, and Cancel returns here. If queuing
            // fails, the method returns before sending.
            DialogResult answer = MessageBox.Show(Properties.strings.PromptandSend + "?", Utils.GetTitle(), MessageBoxButtons.YesNoCancel);
            if (answer == DialogResult.Cancel)
                return;
            if (answer == DialogResult.Yes && !QueueToFile(mail, false, false))
                return;
            // From ItemSend, Outlook is already sending the mail. The cast to _MailItem picks the
            // Send method rather than the Send event of the same name.
            if (!isItemSend)
                ((_MailItem)mail).Send();
            Utils.ActiveContext = new ActiveContext();
        }

        private void Application_ItemSend(object Item, ref bool Cancel)
        {
            // While AppConstants.SendPerformed is set, the prompt is skipped. It is cleared after
            // every send event, so it affects one send only.
            if (Item is MailItem && !AppConstants.SendPerformed)
                PromptandSendClick(true);
            AppConstants.SendPerformed = false;
        }

        /// <summary>
        /// A reply to a tracked mail (conversation marker) or a filed one (CRM Status property) carries
        /// the parent's conversation marker, by which the CRM files the reply to the same record.
        /// </summary>
        public void StashReplyParentContext(MailItem parent, MailItem reply, string kind)
        {
            // TryExtract returns null when the parent carries no conversation marker.
            OutlookConversationContext context = ConversationIdBodyMarker.TryExtract(parent, Application);
            logInfo("StashReplyParentContext " + kind + " " + parent.EntryID + " conversation:" + (context == null ? "" : context.ConversationId), true);
            UserProperty status = parent.UserProperties.Find(OutlookCategoryHelper.CrmStatusPropertyName, true);
            // A parent with no marker and a blank CRM Status was neither tracked nor filed, so the
            // reply is left untouched.
            if (context == null && string.IsNullOrWhiteSpace(status == null ? null : Convert.ToString(status.Value)))
                return;
            if (context == null)
                context = new OutlookConversationContext { ConversationId = parent.ConversationID, MailboxEmail = ConversationIdBodyMarker.GetMailboxSmtpAddress(Application, parent) };
            ConversationIdBodyMarker.Embed(reply, context.MailboxEmail, context.ConversationId);
        }

        #endregion

        #region Email data

        public MailItem getCurrentMailItem()
        {
            if (!IsActiveExplorerWithSelection())
                return null;
            // The as cast gives null for a selected meeting, appointment or any other item type.
            return Application.ActiveExplorer().Selection[1] as MailItem;
        }

        public bool IsActiveExplorerWithSelection()
        {
            try
            {
                Explorer explorer = Application.ActiveExplorer();
                // A COM failure, for example with no explorer window, counts as no selection.
                return explorer != null && explorer.Selection != null && explorer.Selection.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public string getCurrentItemType(object item)
        {
            if (item is MailItem) return "MailItem";
            if (item is MeetingItem) return "MeetingItem";
            if (item is AppointmentItem) return "AppointmentItem";
            // Other item types report their runtime type name, and null gives an empty string.
            return item == null ? "" : item.GetType().Name;
        }

        private static ACDateTime ToACDateTime(DateTime value)
        {
            // The date parts come from the local value, and only rawutc is converted. For example,
            // 09:30 local time at UTC+2 gives hour 9 and minute 30, with rawutc at 07:30.
            DateTime utc = value.ToUniversalTime();
            return new ACDateTime
            {
                raw = value, rawutc = utc, year = value.Year, month = value.Month, day = value.Day,
                hour = value.Hour, minute = value.Minute, second = value.Second
            };
        }

        private static List<EmailAddressInfo> GetRecipients(Recipients recipients, int type, string typeName)
        {
            List<EmailAddressInfo> list = new List<EmailAddressInfo>();
            foreach (Recipient recipient in recipients)
            {
                // Called three times by NewEmailData, once each for to, cc and bcc, and each call
                // keeps only recipients of its own type.
                if (recipient.Type == type)
                    list.Add(new EmailAddressInfo { displayName = recipient.Name, emailAddress = recipient.Address, type = typeName });
            }
            return list;
        }

        /// <summary>
        /// The parts common to mails, meetings and appointments; isBasic leaves out the HTML body,
        /// links and phone numbers.
        /// </summary>
        private EmailData NewEmailData(string entryId, string subject, string body, string htmlBody, Recipients recipients, Attachments attachments, bool isBasic)
        {
            EmailData data = new EmailData
            {
                entryid = entryId,
                subject = subject,
                body = body,
                htmlBody = isBasic ? null : htmlBody,
                to = GetRecipients(recipients, (int)OlMailRecipientType.olTo, "to"),
                cc = GetRecipients(recipients, (int)OlMailRecipientType.olCC, "cc"),
                bcc = GetRecipients(recipients, (int)OlMailRecipientType.olBCC, "bcc"),
                attachments = GetAttachments(attachments),
                urls = new List<UrlInfo>(),
                phoneNumbers = new List<PhoneNumberInfo>(),
                addresses = new List<object>(),
                companies = ""
            };
            if (!isBasic && !string.IsNullOrEmpty(body))
            {
                foreach (Match match in Regex.Matches(body, @"https?://[^\s<>""]+"))
                    data.urls.Add(new UrlInfo { link = match.Value, type = "url" });
                // Phone numbers are parsed only when the EnablePhoneNumberParse setting is on, and
                // never in basic mode.
                if (AppSettings.EnablePhoneNumberParse)
                    foreach (ParsedPhoneNumber phone in PhoneNumberParser.Parse(body))
                        data.phoneNumbers.Add(new PhoneNumberInfo { number = phone.FullNumber, type = phone.Label });
            }
            return data;
        }

        /// <summary>
        /// Attachments are numbered (attIndex) among the normal ones only and named as
        /// UploadManager.fileUpload matches them.
        /// </summary>
        private static List<EmailAttachment> GetAttachments(Attachments attachments)
        {
            List<EmailAttachment> list = new List<EmailAttachment>();
            // Names are compared case-insensitively, so "a.pdf" and "A.PDF" count as the same
            // file.
            Dictionary<string, int> nameCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            int attIndex = 0;
            foreach (Attachment attachment in attachments)
            {
                bool isInline = Utils.IsInlineAttachment(attachment);
                string fileName = attachment.FileName;
                int occurrence;
                // occurrence is the number of earlier normal attachments with the same name.
                // Inline ones read the count but do not raise it. For example, inline img.png,
                // then a.pdf, then a.pdf give occurrences 0, 0, 1 and attIndex values -1, 0, 1.
                nameCounts.TryGetValue(fileName, out occurrence);
                if (!isInline)
                    nameCounts[fileName] = occurrence + 1;
                list.Add(new EmailAttachment
                {
                    id = attachment.Index.ToString(),
                    name = Utils.GetUniqueAttachmentName(fileName, occurrence),
                    filename = fileName,
                    caption = attachment.DisplayName,
                    size = attachment.Size.ToString(),
                    type = Path.GetExtension(fileName),
                    isInline = isInline,
                    attIndex = isInline ? -1 : attIndex++
                });
            }
            return list;
        }

        public EmailData getMailObject(MailItem mail, bool isBasic)
        {
            EmailData data = NewEmailData(mail.EntryID, mail.Subject, mail.Body, mail.HTMLBody, mail.Recipients, mail.Attachments, isBasic);
            data.from = new EmailAddressInfo { displayName = mail.SenderName, emailAddress = mail.SenderEmailAddress, type = "from" };
            // Replies are addressed to the sender; the mail's own reply-to recipients are not
            // read.
            data.replyto = data.from;
            data.fullName = mail.SenderName;
            data.conversationId = mail.ConversationID;
            data.conversationMailbox = ConversationIdBodyMarker.GetMailboxSmtpAddress(Application, mail);
            data.sentItem = mail.Sent;
            // An unsent mail such as a draft has no meaningful sent or received time, so the
            // current time stands in for both.
            data.sentDateTime = ToACDateTime(mail.Sent ? mail.SentOn : DateTime.Now);
            data.receivedDateTime = ToACDateTime(mail.Sent ? mail.ReceivedTime : DateTime.Now);
            return data;
        }

        public EmailData getMailObjectMeetingItem(MeetingItem meeting, bool isBasic)
        {
            EmailData data = NewEmailData(meeting.EntryID, meeting.Subject, meeting.Body, null, meeting.Recipients, meeting.Attachments, isBasic);
            data.from = new EmailAddressInfo { displayName = meeting.SenderName, emailAddress = meeting.SenderEmailAddress, type = "from" };
            data.fullName = meeting.SenderName;
            data.conversationId = meeting.ConversationID;
            // Meetings take their times directly, without checking whether they were sent.
            data.sentDateTime = ToACDateTime(meeting.SentOn);
            data.receivedDateTime = ToACDateTime(meeting.ReceivedTime);
            return data;
        }

        public EmailData getMailObjectAppt(AppointmentItem appt, bool isBasic)
        {
            EmailData data = NewEmailData(appt.EntryID, appt.Subject, appt.Body, null, appt.Recipients, appt.Attachments, isBasic);
            // Organizer holds a display name, so it fills both the name and the address.
            data.from = new EmailAddressInfo { displayName = appt.Organizer, emailAddress = appt.Organizer, type = "organizer" };
            data.fullName = appt.Organizer;
            data.conversationId = appt.ConversationID;
            // For appointments, the sent time carries the start and the received time carries the
            // end.
            data.sentDateTime = ToACDateTime(appt.Start);
            data.receivedDateTime = ToACDateTime(appt.End);
            return data;
        }

        #endregion

        #region CRM pages

        /// <summary>
        /// Keeps the page's settings per connection; a connection sent again replaces its settings.
        /// </summary>
        public void setInstanceSettings(string ConnectionName, string InstanceData)
        {
            // Keeps one entry per connection name. A replaced entry moves to the end of the list.
            instanceSettingsList.RemoveAll(s => s.connectionName == ConnectionName);
            instanceSettingsList.Add(new instancesettings(ConnectionName, JObject.Parse(InstanceData)));
        }

        public string getInstanceSetting(string name)
        {
            // The first connection that has the key wins. The result is null when none has it.
            foreach (instancesettings settings in instanceSettingsList)
            {
                JToken value = settings.data?[name];
                if (value != null)
                    return value.ToString();
            }
            return null;
        }

        /// <summary>
        /// Values the CRM page hands to the add-in by name: the filing and webhook addresses.
        /// </summary>
        public void setValue(string _name, string _value)
        {
            // Only the name is logged, so values such as the authorization header stay out of the
            // log file.
            logInfo("setValue " + _name, true);
            switch (_name)
            {
                case "fileemail_url": UploadManager.fileemail_url = _value; break;
                case "apptwebhook_url": UploadManager.apptwebhook_url = _value; break;
                case "authorization": UploadManager.authorization = _value; break;
                // Names not listed here are ignored.
                case "customercode": customercode = _value; break;
            }
        }

        /// <summary>
        /// Opens a CRM page in the modal web dialog; the page answers through its host object and
        /// its message queue, which the pane of the window that asked processes (e.g. addEmailTo).
        /// </summary>
        private void OpenCRMPage(IRibbonControl control, string name, string route, string data)
        {
            // ShowDialog blocks until the page closes. Afterwards, the message queue is processed
            // by the calling inspector's pane if it has one, otherwise by the explorer pane, and
            // skipped if neither exists.
            acm.init(data);
            // The mail open in an inspector takes precedence over the explorer selection.
            acm.MailItemToUse = Application.ActiveInspector()?.CurrentItem as MailItem ?? getCurrentMailItem();
            acm.OpenURL(name, AppSettings.CoreURL + route, data, "{}");
            acm.ShowDialog();
            InspectorWrapper wrapper = GetInspectorWrapper(control);
            (wrapper != null && wrapper.IsTaskPaneCreated ? wrapper.TaskPaneControl : TaskPaneControl)?.processMessageQ();
        }

        public void getCRMAddressBook(IRibbonControl control, string type)
        {
            // The address-book type appears both in the route and in the data passed to the page.
            OpenCRMPage(control, "addressbook", "addressbook/outlook/" + type, JsonConvert.SerializeObject(new { type }));
        }

        public void getDocuments(IRibbonControl control, bool useEntity = false)
        {
            OpenCRMPage(control, "documents", "documents/outlook", useEntity ? JsonConvert.SerializeObject(Utils.ActiveContext) : "{}");
        }

        public void getEmailTemplates(IRibbonControl control)
        {
            OpenCRMPage(control, "emailtemplates", "emailtemplates/outlook", JsonConvert.SerializeObject(Utils.ActiveContext));
        }

        #endregion

        #region Calendar

        /// <summary>
        /// The CRM id of a linked appointment is the Guid in its CRMFlag marker.
        /// </summary>
        public Appointment buildOurAppt(AppointmentItem appt)
        {
            string body = appt.Body ?? "";
            // Captures the text between CRMFlag and the first six asterisks. For example,
            // "CRMFlag:abc******C1******Do not Remove" gives the id "abc". Without a marker, the
            // id falls back to GlobalAppointmentID.
            Match marker = Regex.Match(body, Regex.Escape(CRMFlag) + @"(.*?)\*{6}");
            Appointment ourAppt = new Appointment
            {
                id = marker.Success ? marker.Groups[1].Value : appt.GlobalAppointmentID,
                subject = appt.Subject,
                location = appt.Location,
                status = appt.MeetingStatus.ToString(),
                start = ToACDateTime(appt.Start),
                end = ToACDateTime(appt.End),
                body = body,
                organizer = new EmailAddressInfoMeeting { displayName = appt.Organizer, emailAddress = appt.Organizer, type = "organizer" },
                recipients = new List<EmailAddressInfoMeeting>(),
                alldayevent = appt.AllDayEvent,
                recurring = appt.IsRecurring,
                attachments = GetAttachments(appt.Attachments),
                companies = ""
            };
            // rawutc is overwritten with Outlook's own UTC times instead of ToACDateTime's
            // conversion.
            ourAppt.start.rawutc = appt.StartUTC;
            ourAppt.end.rawutc = appt.EndUTC;
            foreach (Recipient recipient in appt.Recipients)
            {
                // Organizer holds only a name; a meeting lists its organizer among the recipients.
                if (recipient.Type == (int)OlMeetingRecipientType.olOrganizer)
                    ourAppt.organizer.emailAddress = recipient.Address;
                ourAppt.recipients.Add(new EmailAddressInfoMeeting
                {
                    displayName = recipient.Name,
                    emailAddress = recipient.Address,
                    type = ((OlMeetingRecipientType)recipient.Type).ToString(),
                    meetingresponsestatus = recipient.MeetingResponseStatus.ToString()
                });
            }
            if (appt.IsRecurring)
            {
                // The pattern is read only for recurring items, and its enums are copied as
                // strings. Non-recurring appointments leave RecurrencePattern unset.
                Microsoft.Office.Interop.Outlook.RecurrencePattern pattern = appt.GetRecurrencePattern();
                ourAppt.RecurrencePattern = new helpers.RecurrencePattern
                {
                    RecurrenceType = pattern.RecurrenceType.ToString(),
                    Duration = pattern.Duration,
                    DayOfMonth = pattern.DayOfMonth,
                    MonthOfYear = pattern.MonthOfYear,
                    DayOfWeekMask = pattern.DayOfWeekMask.ToString(),
                    EndTime = pattern.EndTime,
                    Interval = pattern.Interval,
                    Instance = pattern.Instance,
                    NoEndDate = pattern.NoEndDate,
                    Occurrences = pattern.Occurrences,
                    PatternStartDate = pattern.PatternStartDate,
                    PatternEndDate = pattern.PatternEndDate,
                    StartTime = pattern.StartTime
                };
            }
            return ourAppt;
        }

        public Appointment getFromApptList(Appointment appt)
        {
            // Matches by id and returns the first hit, or null when there is none.
            return AppointmentList.FirstOrDefault(a => a.id == appt.id);
        }

        public void removeIfInApptList(Appointment appt)
        {
            // Entries already marked deleted are kept; only live ones with the same id are
            // removed.
            AppointmentList.RemoveAll(a => a.id == appt.id && !a.deleted);
        }

        public void doCalendarPushOne()
        {
            calendarLogger.Info("doCalendarPushOne " + AppointmentList.Count);
            // ExecuteAppt works on the list handed to UploadManager at startup, which is this
            // AppointmentList.
            UploadManager.ExecuteAppt();
        }

        #endregion

        /// <summary>
        /// Opens the update notice; its Download and Install button is offered unless the
        /// notice only shows in test mode.
        /// </summary>
        public void UpdateLinkClicked()
        {
            // Outside test mode, installing is always offered. In test mode it is offered only
            // when the allow-install flag is also set.
            bool canInstall = !Utils.IsUpdateNotificationTestMode || Utils.IsUpdateNotificationAllowInstallTestMode;
            // The callback lets the form refresh the ribbon's update indicator. The using block
            // disposes the form after the dialog closes.
            using (frmUpdateAvailable form = new frmUpdateAvailable(canInstall, () => MainRibbonHandler.InvalidateUpdateAvailable()))
            {
                form.ShowDialog();
            }
        }
    }
}
