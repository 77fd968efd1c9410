/*
 * Tests the task panes that host WebView2, calling the bridge host object "TS" as the CRM page
 * would and clicking the ribbon's compose buttons. A LocalServer class fixture plays the CRM page.
 * The constructor points CoreURL at it and resets the task pane's WebView health, while Dispose
 * waits for uploads and clears the URL, the "tp" settings and the active context. Until pumps
 * messages while it polls a condition, All walks a control tree, and Web and Ts reach the pane's
 * CoreWebView2. Pane opens an item with its pane, and Modal answers a modal form from a worker
 * thread while the click blocks the test thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;
using LandaTro.helpers;
using LandaTro.WebView;
using LandaTro.WinUI;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Tools;
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>A3-A5, A8-A11: the task panes, the TS bridge as the CRM page calls it, the compose ribbon's CRM buttons.</summary>
    [Collection("AddIn")]
    public class TaskPaneTests : IDisposable, IClassFixture<LocalServer>
    {
        /// <summary>
        /// Entity data as the page sends it: the tag [CRM:ACC-42], the address that becomes To, and
        /// the entity name that becomes the new mail's subject.
        /// </summary>
        const string Data = "{\"entity\":{\"screenMetadata\":{\"entitytag\":\"[CRM:ACC-42]\",\"emailaddress\":\"buyer@acme.example\",\"entityName\":\"Acme\"}}}";
        readonly AddInFixture f;
        readonly LocalServer page; // the CRM page's server
        /// <summary>
        /// Routes are appended straight onto it, as in Url + "fileemail".
        /// </summary>
        readonly string Url;

        public TaskPaneTests(AddInFixture f, LocalServer page)
        {
            this.f = f;
            this.page = page;
            Url = page.Url;
            // xUnit creates a new instance for every test, so each test starts with the pane's
            // WebView health reset and CoreURL on the page server.
            WebViewHealth.ResetForRetry(WebViewSurface.TaskPane);
            AppSettings.CoreURL = Url;
        }

        public void Dispose()
        {
            CrmStandIn.WaitForUpload(); // an item event of the test may have started an upload
            AppSettings.CoreURL = "";
            // Drops the settings that setInstanceSettings stored under the test connection "tp".
            f.AddIn.instanceSettingsList.RemoveAll(s => s.connectionName == "tp");
            Utils.ActiveContext = new ActiveContext();
        }

        static void Until(Func<bool> done)
        {
            // Up to 600 rounds of 25 ms, about 15 s; DoEvents lets WebView and Outlook events run
            // on this thread. The final assert fails if the condition never came true.
            for (int i = 0; i < 600 && !done(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            Assert.True(done());
        }

        static IEnumerable<Control> All(Control root)
        {
            // Depth first with the root first, so First and Single below search the whole nested
            // tree.
            return new[] { root }.Concat(root.Controls.Cast<Control>().SelectMany(All));
        }

        static CoreWebView2 Web(Control pane)
        {
            return All(pane).OfType<Microsoft.Web.WebView2.WinForms.WebView2>().First().CoreWebView2;
        }

        static object Ts(Control pane, string method, params object[] args)
        {
            return Web(pane).InvokeHostObject("TS", method, args);
        }

        static bool Shows(Control pane, string text)
        {
            // Only visible labels count, so a hidden fallback message does not match.
            return All(pane).OfType<Label>().Any(l => l.Visible && l.Text.Contains(text));
        }

        /// <summary>Opens the item in an inspector and shows its task pane with the ribbon's button.</summary>
        Control Pane(object item, out Inspector inspector)
        {
            inspector = f.Session.OpenInspector(item);
            // Presses the ribbon's show button for that inspector, creating its pane in
            // TaskPaneHost.Panes.
            f.Ribbon.btnShowItem_Click(new RibbonControl("btnShowItem", inspector), true);
            // Copied to a local because a lambda cannot capture an out parameter.
            Inspector window = inspector;
            return TaskPaneHost.Panes.Single(p => window.Equals(p.Window)).Control;
        }

        /// <summary>Runs a click that opens a modal window; answer closes it from another thread, as its user would.</summary>
        static T Modal<T>(System.Action click, Func<Form, T> answer)
        {
            // Polls up to 400 times every 25 ms, about 10 s, for a visible modal form with a
            // handle. If answer throws, the form is closed through Invoke so the blocked click can
            // return.
            Task<T> task = Task.Run(() =>
            {
                Form form = null;
                for (int i = 0; i < 400 && form == null; i++, Thread.Sleep(25))
                    form = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Modal && o.Visible && o.IsHandleCreated);
                try { return answer(form); }
                catch { if (form != null) form.Invoke(new System.Action(form.Close)); throw; }
            });
            // click runs the form's modal loop on this thread and returns once answer has closed
            // it; task.Result then gives the answer or rethrows the worker's exception wrapped in
            // an AggregateException.
            click();
            return task.Result;
        }

        [Fact]
        public void InspectorPaneShowsFallbackRetriesAndClosesWithItsWindow()
        {
            // The page server answers HTTP 500, so the pane shows its fallback; DebugMode is on
            // for the console check further down.
            page.Status = 500;
            AppSettings.DebugMode = true;
            try
            {
                AppointmentItem appt = (AppointmentItem)f.Session.CreateItem(OlItemType.olAppointmentItem);
                appt.Subject = "Visit Acme";
                Inspector inspector;
                Control pane = Pane(appt, out inspector);
                Assert.True(f.Ribbon.btnShowItem_isPressed(new RibbonControl("btnShowItem", inspector)));
                CoreWebView2 web = Web(pane);
                Until(() => Shows(pane, "HTTP 500"));
                // An appointment's pane loads the route mytaskpane/outlook/appointment.
                Assert.Equal(Url + "mytaskpane/outlook/appointment", web.Source);

                page.Status = 200;
                LinkLabel retry = All(pane).OfType<LinkLabel>().Single(l => l.Text == "Retry");
                // OnLinkClicked is protected, so the Retry link's first link is clicked through
                // reflection.
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(retry, new object[] { new LinkLabelLinkClickedEventArgs(retry.Links[0]) });
                Until(() => web.LastNavigation.IsSuccess);
                Assert.False(Shows(pane, "HTTP 500"));

                Assert.Equal("Visit Acme", (string)JObject.Parse((string)Ts(pane, "getEmailData", "test"))["subject"]);
                Ts(pane, "addEmailTo", "buyer@acme.example");
                // Outlook's Recipients collection is 1-based.
                Assert.Equal("buyer@acme.example", appt.Recipients[1].Address);
                Ts(pane, "consolelog", "hello from the page");
                Assert.Contains("hello from the page", All(pane).Single(c => c.Name == "tbconsole").Text);

                inspector.Close(OlInspectorClose.olDiscard);
                // Closing the inspector removes its pane from TaskPaneHost.Panes.
                Assert.DoesNotContain(TaskPaneHost.Panes, p => p.Control == pane);
            }
            finally
            {
                page.Status = 200;
                AppSettings.DebugMode = false;
            }
        }

        [Fact]
        public void ExplorerPaneFollowsTheSelection()
        {
            MailItem mail = f.Session.AddReceivedMail("Route me", "Hi", "Ben Cole", "ben.cole@example.org");
            MailItem hidden = f.Session.AddReceivedMail("Route me later", "Hi", "Ben Cole", "ben.cole@example.org");
            AppointmentItem appt = f.Session.AddAppointment("Route review", DateTime.Today.AddDays(3), DateTime.Today.AddDays(3).AddHours(1));
            // Shows the explorer pane, whose page follows the selection through changeRoute
            // scripts.
            f.AddIn.ToggleTaskPane_onExplorer(true);
            CoreWebView2 web = Web(f.AddIn.TaskPaneControl);
            try
            {
                f.Session.Select(mail);
                // Each selection runs a changeRoute script carrying the item type and EntryID as
                // JSON.
                Assert.Contains("window.vueAppInstance.changeRoute('mytaskpane',{\"itemtype\":\"MailItem\",\"entryid\":\"" + mail.EntryID + "\"});", web.ExecutedScripts);
                f.Session.Select(appt);
                Assert.Contains(web.ExecutedScripts, js => js.Contains("{\"itemtype\":\"AppointmentItem\",\"entryid\":\"" + appt.EntryID + "\"}"));

                f.AddIn.ToggleTaskPane_onExplorer(false);
                // While the pane is hidden, a selection change sends no route.
                f.Session.Select(hidden);
                Assert.DoesNotContain(web.ExecutedScripts, js => js.Contains(hidden.EntryID));
                // The page asks for the current selection itself through SelectionChange, which
                // then sends the missed route.
                Ts(f.AddIn.TaskPaneControl, "SelectionChange");
                Assert.Contains(web.ExecutedScripts, js => js.Contains(hidden.EntryID));

                bool? asked = null;
                // asked becomes true when WebView2 lets the launch go ahead, that is, when Cancel
                // is false.
                web.LaunchingExternalUriScheme += (s, e) => asked = !e.Cancel;
                web.Navigate("ms-settings:display"); // another app's scheme: WebView2 asks the user first
                Assert.True(asked);
            }
            finally
            {
                // Selecting nothing empties the selection so the next test starts clean.
                f.Session.Select();
            }
        }

        [Fact]
        public void BridgeGivesTheDataOfMailMeetingAndAppointment()
        {
            MailItem mail = f.Session.AddReceivedMail("Figures", "See https://crm.example/q3", "Anna Berg", "anna.berg@example.org");
            MeetingItem meeting = f.Session.AddMeetingRequest("Kick-off", DateTime.Today.AddDays(2), DateTime.Today.AddDays(2).AddHours(1), "Ben Cole", "ben.cole@example.org");
            AppointmentItem appt = f.Session.AddAppointment("Review", DateTime.Today.AddDays(4), DateTime.Today.AddDays(4).AddHours(1), "Room 2", "Agenda");
            f.AddIn.ToggleTaskPane_onExplorer(true);
            Control pane = f.AddIn.TaskPaneControl;
            try
            {
                f.Session.Select(mail);
                JObject data = JObject.Parse((string)Ts(pane, "getEmailData", "test"));
                Assert.Equal("anna.berg@example.org", (string)data["from"]["emailAddress"]);
                // getEmailData leaves htmlBody null; the links found in the body come only from
                // getEmailDataFull.
                Assert.Equal(JTokenType.Null, data["htmlBody"].Type);
                Assert.Equal("https://crm.example/q3", (string)JObject.Parse((string)Ts(pane, "getEmailDataFull", "test"))["urls"][0]["link"]);
                f.Session.Select(meeting);
                Assert.Equal("Kick-off", (string)JObject.Parse((string)Ts(pane, "getEmailDataFull", "test"))["subject"]);
                f.Session.Select(appt);
                Assert.Equal("Agenda", (string)JObject.Parse((string)Ts(pane, "getEmailData", "test"))["body"]);
                Assert.Equal("OutlookClient", Ts(pane, "getHost"));
                Assert.Equal(Utils.CurrentVersion.ToString(), Ts(pane, "getVersion"));
            }
            finally
            {
                f.Session.Select();
            }
        }

        [Fact]
        public void TagsGoToTheTagAreaAndTheirPatternRemovesThem()
        {
            MailItem html = f.Session.AddReceivedMail("Offer", "Dear Acme", "Anna Berg", "anna.berg@example.org");
            MailItem plain = f.Session.AddReceivedMail("Plain", "Dear Ben", "Ben Cole", "ben.cole@example.org");
            plain.BodyFormat = OlBodyFormat.olFormatPlain;
            f.AddIn.ToggleTaskPane_onExplorer(true);
            Control pane = f.AddIn.TaskPaneControl;
            // The tag style template has a ##tag## placeholder that tagEmail fills with the entity
            // tag.
            Ts(pane, "setInstanceSettings", "tp", "{\"taghtmlstyle\":\"<p class=tag>##tag##</p>\"}");
            try
            {
                f.Session.Select(html);
                // Empty data tags nothing and returns false.
                Assert.False((bool)Ts(pane, "tagEmail", ""));
                Assert.True((bool)Ts(pane, "tagEmail", Data));
                // In an HTML body the styled tag is inserted just before </body>.
                Assert.Contains("<p class=tag>[CRM:ACC-42]</p></body>", html.HTMLBody);
                // The pattern gives the tag's opening and closing text separated by a comma.
                Assert.True((bool)Ts(pane, "removeTag", "[CRM:,]"));
                Assert.DoesNotContain("[CRM:", html.HTMLBody);

                f.Session.Select(plain);
                Ts(pane, "tagEmail", Data);
                // A plain-text body gets a blank line and then the bare tag.
                Assert.EndsWith("Dear Ben\r\n\r\n[CRM:ACC-42]", plain.Body);
                // With this setting the tag goes to the end of the subject after a space.
                AppSettings.TagAreaIsSubject = true;
                Ts(pane, "tagEmail", Data.Replace("ACC-42", "CON-7"));
                Assert.Equal("Plain [CRM:CON-7]", plain.Subject);
                Ts(pane, "removeTag", "[CRM:,]");
                // Removing the tag from the subject leaves the space that came before it.
                Assert.Equal("Plain ", plain.Subject);
                Assert.DoesNotContain("[CRM:", plain.Body);
                // "[CRM:" is followed by the note text and 120 dots before "]", so the span to
                // remove runs past 100 characters.
                plain.Body = "Dear Ben [CRM: see the notes" + new string('.', 120) + "]";
                Ts(pane, "removeTag", "[CRM:,]"); // would remove over 100 characters: the body stays
                Assert.StartsWith("Dear Ben [CRM: see the notes", plain.Body);
            }
            finally
            {
                AppSettings.TagAreaIsSubject = false;
                f.Session.Select();
            }
        }

        [Fact]
        public void BridgeOpensNewItemsAndAddsAddresses()
        {
            MailItem parent = f.Session.AddReceivedMail("Question", "Can we meet?", "Ben Cole", "ben.cole@example.org");
            MailItem compose = (MailItem)f.Session.CreateItem(OlItemType.olMailItem);
            Inspector inspector;
            Control pane = Pane(compose, out inspector);
            IntPtr handle = pane.Handle; // newEmail, newAppt and replyTagEmail display through the pane's window
            string code = f.AddIn.customercode;
            // The customer code is written into the CRMFlag line of new appointments.
            f.AddIn.setValue("customercode", "CUST-9");
            try
            {
                Ts(pane, "addEmailTo", "buyer@acme.example");
                // A null address is ignored, so To keeps only the one address.
                Ts(pane, "addEmailTo", new object[] { null });
                Assert.Equal("buyer@acme.example", compose.To);
                // setContext stores the connection, entity and id in Utils.ActiveContext.
                Ts(pane, "setContext", "tp", "account", "ACC-42");
                Assert.Equal("ACC-42", Utils.ActiveContext.entityid);

                Ts(pane, "newEmail", Data);
                // newEmail opens its inspector through the pane's window, so the test waits until
                // a different item is active.
                Until(() => f.Session.ActiveInspector.CurrentItem != compose);
                MailItem created = (MailItem)f.Session.ActiveInspector.CurrentItem;
                Assert.Equal("Acme buyer@acme.example", created.Subject + " " + created.To);
                Assert.Contains("[CRM:ACC-42]", created.HTMLBody);
                f.Session.ActiveInspector.Close(OlInspectorClose.olDiscard);

                Ts(pane, "newAppt", Data);
                Until(() => f.Session.ActiveInspector.CurrentItem is AppointmentItem);
                Inspector apptWindow = f.Session.ActiveInspector;
                // The body is a newline, "CRMFlag:", a 36-character GUID, six asterisks, the
                // customer code, six asterisks, "Do not Remove", a blank line and then the tag.
                Assert.Matches("^\nCRMFlag:[-0-9a-f]{36}\\*{6}CUST-9\\*{6}Do not Remove\r\n\r\n\\[CRM:ACC-42\\]$", ((AppointmentItem)apptWindow.CurrentItem).Body);
                // A new CRM appointment opens with Add to CRM already pressed.
                Assert.True(f.Ribbon.btnAddToCRM_isPressed(new RibbonControl("btnAddToCRM", apptWindow)));
                apptWindow.Close(OlInspectorClose.olDiscard);

                f.Session.Select(parent);
                Ts(pane, "replyTagEmail", Data);
                Until(() => ((_OutlookItemCommon)f.Session.ActiveInspector.CurrentItem).Subject == "RE: Question");
                Assert.Contains("[CRM:ACC-42]", ((MailItem)f.Session.ActiveInspector.CurrentItem).HTMLBody);
                f.Session.ActiveInspector.Close(OlInspectorClose.olDiscard);
            }
            finally
            {
                f.AddIn.customercode = code;
                // Forgets the appointments the add-in tracked from newAppt.
                f.AddIn.AppointmentList.Clear();
                f.Session.Select();
                inspector.Close(OlInspectorClose.olDiscard);
                pane.Dispose();
            }
        }

        [Fact]
        public void BridgeKeepsSettingsValuesAndOpensOnlyWebAddresses()
        {
            f.AddIn.ToggleTaskPane_onExplorer(true);
            Control pane = f.AddIn.TaskPaneControl;
            MailItem mail = f.Session.AddReceivedMail("Filed", "Hi", "Anna Berg", "anna.berg@example.org");
            mail.UserProperties.Add("CRM Status", OlUserPropertyType.olText).Value = "CRM: Acme";
            mail.Save();
            try
            {
                Ts(pane, "setInstanceSettings", "tp", "{\"taghtmlstyle\":\"a\"}");
                // A second call for the same connection replaces the first rather than adding an
                // entry.
                Ts(pane, "setInstanceSettings", "tp", "{\"taghtmlstyle\":\"b\"}");
                Assert.Equal("b", f.AddIn.getInstanceSetting("taghtmlstyle"));
                Assert.Single(f.AddIn.instanceSettingsList, s => s.connectionName == "tp");
                Ts(pane, "setValue", "fileemail_url", Url + "fileemail");
                Ts(pane, "setValue", "apptwebhook_url", Url + "apptwebhook");
                // setValue for these keys sets the UploadManager endpoints, which the finally
                // block clears again.
                Assert.Equal(Url + "fileemail " + Url + "apptwebhook", UploadManager.fileemail_url + " " + UploadManager.apptwebhook_url);

                f.Session.Select(mail);
                // The first call copies the CRM Status property into Categories and returns true;
                // the second finds it already shown and returns false.
                Assert.True((bool)Ts(pane, "showCategory", "test", mail.EntryID));
                Assert.Equal("CRM: Acme", mail.Categories);
                Assert.False((bool)Ts(pane, "showCategory", "test", mail.EntryID));

                // File addresses are refused and logged; the localhost form is logged without its
                // scheme and host prefix.
                Ts(pane, "OpenExternalURL", "file:///etc/passwd");
                Ts(pane, "OpenExternalURL", "file://localhost/etc/passwd");
                Ts(pane, "errorHandler", "boom", Url, "3", "4", "TypeError");
                string log;
                // GetLogFolder is private and static, so it is reached through reflection;
                // FileShare.ReadWrite lets the file open while the add-in still holds it for
                // writing.
                using (StreamReader reader = new StreamReader(new FileStream(typeof(Utils).GetMethod("GetLogFolder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { true }) + "LannoRixLogFile.log", FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    log = reader.ReadToEnd();
                Assert.Contains("unsupported URL: file:///etc/passwd", log);
                Assert.Contains("unsupported URL: localhost/etc/passwd", log);
                Assert.Contains("Browser Error Message: boom", log);
            }
            finally
            {
                UploadManager.fileemail_url = UploadManager.apptwebhook_url = "";
                f.Session.Select();
            }
        }

        /// <summary>A9: the page answers in the modal; after it closes the compose pane's page takes the answer (addEmailTo).</summary>
        [Fact]
        public void AddressBookAnswerReachesTheComposedMail()
        {
            // Empty settings for "tp", so the modal pages have a connection to use.
            f.AddIn.setInstanceSettings("tp", "{}");
            MailItem mail = (MailItem)f.Session.CreateItem(OlItemType.olMailItem);
            Inspector inspector;
            Control pane = Pane(mail, out inspector);
            try
            {
                string[] opened = Modal(() => f.Ribbon.btnCustomTO_Click(new RibbonControl("btnCustomTO", inspector)), ModalPage);
                Assert.Equal(new[] { Url + "addressbook/outlook/email", "{\"type\":\"email\"}" }, opened);
                // Once the modal closes, the compose pane's page is told to process its queued
                // messages, where the chosen address waits.
                Assert.Contains("window.vueAppInstance.processMessageQ();", Web(pane).ExecutedScripts);
                Ts(pane, "addEmailTo", "buyer@acme.example");
                Assert.Equal("buyer@acme.example", mail.To);
            }
            finally
            {
                inspector.Close(OlInspectorClose.olDiscard);
            }
        }

        /// <summary>A10, A11: the compose ribbon's page buttons open their CRM page with the active context.</summary>
        [Theory]
        [InlineData("btnCustomGlobalDocs", "documents/outlook", "{}")]
        [InlineData("TemplateMenu", "emailtemplates/outlook", "{\"connection\":\"tp\",\"entity\":\"account\",\"entityid\":\"ACC-42\"}")]
        public void ComposeRibbonOpensItsCrmPage(string button, string route, string data)
        {
            f.AddIn.setInstanceSettings("tp", "{}");
            Inspector inspector;
            Control pane = Pane(f.Session.CreateItem(OlItemType.olMailItem), out inspector);
            // TemplateMenu sends this context as its data, while the documents button sends {}.
            Utils.ActiveContext = new ActiveContext { connection = "tp", entity = "account", entityid = "ACC-42" };
            try
            {
                // Handlers follow the naming rule button name + "_Click".
                MethodInfo click = f.Ribbon.GetType().GetMethod(button + "_Click");
                string[] opened = Modal(() => click.Invoke(f.Ribbon, new object[] { new RibbonControl(button, inspector) }), ModalPage);
                Assert.Equal(new[] { Url + route, data }, opened);
                Assert.Contains("window.vueAppInstance.processMessageQ();", Web(pane).ExecutedScripts);
            }
            finally
            {
                inspector.Close(OlInspectorClose.olDiscard);
            }
        }

        /// <summary>The modal web dialog's page: its address and its data; then it closes itself.</summary>
        static string[] ModalPage(Form form)
        {
            // Runs on Modal's worker thread; closeModal ends the dialog, so the click that opened
            // it returns.
            CoreWebView2 web = Web(form);
            string[] page = { web.Source, (string)web.InvokeHostObject("TS", "getData") };
            web.InvokeHostObject("TS", "closeModal");
            return page;
        }

        [Fact]
        public void PromptAndSendAsksBeforeSending()
        {
            MailItem mail = (MailItem)f.Session.CreateItem(OlItemType.olMailItem);
            mail.To = "buyer@acme.example";
            mail.Subject = "Prompted " + Guid.NewGuid().ToString("N");
            Inspector inspector = f.Session.OpenInspector(mail);
            RibbonControl button = new RibbonControl("btnPromptandSend", inspector);
            // Queue count before sending; a mail sent with No must not add a filing job.
            int queued = f.AddIn.ToFileQueue.Count;
            // Cancel leaves the mail unsent.
            Modal(() => f.Ribbon.btnPromptandSend_Click(button), form => form.Invoke(new System.Action(() => form.DialogResult = DialogResult.Cancel)));
            Assert.False(mail.Sent);
            // No sends the mail without adding it to the filing queue.
            Modal(() => f.Ribbon.btnPromptandSend_Click(button), form => form.Invoke(new System.Action(() => form.DialogResult = DialogResult.No)));
            Assert.True(mail.Sent);
            Assert.Equal(queued, f.AddIn.ToFileQueue.Count);
            MAPIFolder sent = f.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
            // The GUID in the subject singles out this mail among earlier test runs in Sent Items.
            Assert.Contains(sent.Items.Cast<object>(), i => ((_OutlookItemCommon)i).Subject == mail.Subject);
        }
    }
}
