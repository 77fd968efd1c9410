/*
 * Hosts a web page inside an Outlook task pane through a WebView2 control and connects that page
 * to Outlook. The page reaches the add-in through the nested ScriptManager, registered as a host
 * object, and most of its calls forward to this control. The control reads or tags the current
 * mail or appointment, opens new items, dialogs and URLs, and pushes routes and scripts back into
 * the page. WebView2 start-up goes through EnsureWebViewWhenNeeded, which attaches failure
 * handlers and the host object once. A fallback panel with Retry, Settings and help links replaces
 * the web view whenever start-up, the browser process, the main document's server response or a
 * navigation fails. Route parameters reach the page only after Navigate has loaded it, because
 * pending RouteParams are applied when the first navigation completes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using log4net;
using System.Reflection;
using log4net.Config;
using Newtonsoft.Json;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using LandaTro.helpers;
using System.Text.RegularExpressions;
using System.Runtime.InteropServices;
using LandaTro.WebView;
using System.Threading.Tasks;
using System.Drawing;
using System.Management;
using LandaTro.Properties;
using System.ComponentModel.Design.Serialization;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Exception = System.Exception;
using Action = System.Action;

namespace LandaTro.WinUI
{
	public partial class OutlookTaskPaneControl : UserControl
    {
        /// <summary>
        /// Counts Navigate calls that got past its gate, failed ones included. Zero means the first
        /// load has not been attempted yet; in Explorer mode any higher value makes Navigate skip
        /// loading entirely.
        /// </summary>
        private int accesscount = 0;
        /// <summary>
        /// The logger is created on the first read of the logger property and is named after the
        /// declaring type that reflection finds at that moment.
        /// </summary>
        private static readonly Lazy<ILog> _logger =
    new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));

        /// <summary>
        /// Chooses where the item-reading and tagging calls look. Compose uses the active
        /// inspector's item; other modes use the add-in's current or selected explorer item. The
        /// constructor sets it once.
        /// </summary>
        public LandaTro.helpers.Mode Mode;

        /// <summary>
        /// Route parameters to hand to the page's changeRoute after navigation. An empty string
        /// means nothing is pending, and CoreWebView2_NavigationCompleted clears the value after
        /// using it.
        /// </summary>
        public string RouteParams = "";

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Horizontal split: the top panel holds the web content and the bottom panel holds the
        /// debug console, which is shown only in DebugMode.
        /// </summary>
        private System.Windows.Forms.SplitContainer splitContainer1;
        /// <summary>
        /// After InitializeWebViewFallbackUi runs, this control sits inside _panelWebHost rather
        /// than directly in the table.
        /// </summary>
        private LandaTro.WebView.WebView2 webView;
        /// <summary>
        /// Debug console that consolelog appends to when DebugMode is on.
        /// </summary>
        private System.Windows.Forms.TextBox tbconsole;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        /// <summary>
        /// Static accessor, so the nested ScriptManager and the static log helpers share one
        /// logger.
        /// </summary>
        public static ILog logger
        {
            get { return _logger.Value; }
        }

        /// <summary>
        /// CoreURL with "blanko" appended directly. No slash is added, so the result depends on
        /// CoreURL's own trailing character.
        /// </summary>
        public string blanko
        {
            get { return AppSettings.CoreURL + "blanko"; }
        }

        /// <summary>
        /// Registered with the page as the host object "TS"; ComVisible with an AutoDual class
        /// interface is what lets WebView2 expose its public methods to script. Most methods
        /// forward to the owning control, so their thread and failure behaviour is that of the
        /// control methods.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDual)]
        [ComVisible(true)]
        public class ScriptManager : BaseScriptManager
        {
            /// <summary>
            /// Owning control. Every forwarding call goes through it, so one manager is tied to one
            /// task pane instance.
            /// </summary>
            private OutlookTaskPaneControl mUserControl;

            /// <summary>
            /// Passes the control and logger on to BaseScriptManager and keeps its own typed
            /// reference for the control-specific calls.
            /// </summary>
            public ScriptManager(OutlookTaskPaneControl _usercontrol, ILog plogger) : base(_usercontrol, plogger)
            {
                mUserControl = _usercontrol;
            }

            /// <summary>
            /// The page calls this to report script errors. Every argument arrives as a string and
            /// is only logged, never acted on.
            /// </summary>
            public void errorHandler(string message, string url, string lineNumber, string col, string errormsg)
            {
                logger.Error(string.Format("Browser Error Message: {0}, URL: {1}, Line: {2}, col{3}, errormsg:{4}", message, url, lineNumber, col, errormsg));
            }
            /// <summary>
            /// Fixed identifier that tells the page it runs inside the Outlook client; getContainer
            /// returns the same value.
            /// </summary>
            public object getHost()
            {
                return "OutlookClient";
            }
            public object getContainer()
            {
                return "OutlookClient";
            }

            /// <summary>
            /// Adds the address as a recipient of the item open in the active inspector; the
            /// control's addEmailTo handles null input and item types.
            /// </summary>
            public void addEmailTo(string emailaddress)
            {
                mUserControl.addEmailTo(emailaddress);
            }

            /// <summary>
            /// Page messages reach the log file only when LoggingMode is on, and the on-pane
            /// console only when DebugMode is on.
            /// </summary>
            public override void consolelog(string msg)
            {
                OutlookTaskPaneControl.logInfo("TP WEB UI:" + msg);
                mUserControl.consolelog(msg);
            }

            /// <summary>
            /// Hands the connection name and instance data straight to the add-in object, with no
            /// checks.
            /// </summary>
            public void setInstanceSettings(string ConnectionName, string InstanceData)
            {
                mUserControl.setInstanceSettings(ConnectionName, InstanceData);
            }

            /// <summary>
            /// The Task returned by OpenURL is dropped. The page call therefore returns once
            /// OpenURL reaches its first await, and the dialog opens afterwards on the UI thread.
            /// </summary>
            public void popupCenter(string urlname, string url, string _datastring, string _params)
            {
                mUserControl.OpenURL(urlname, url, _datastring, _params);
            }

            /// <summary>
            /// Always true here; screenShot copies the area under the web view to the clipboard.
            /// </summary>
            public bool canTakeScreenShot()
            {
                return true;
            }

            public void screenShot()
            {
                mUserControl.screenShot();
            }

            public void OpenExternalURL(string url)
            {
                mUserControl.OpenExternalURL(url);
            }

            /// <summary>
            /// Calls the add-in's m_explorer_SelectionChange with true, the same handler the
            /// explorer selection path uses.
            /// </summary>
            public void SelectionChange()
            {
                mUserControl.ParentObj.m_explorer_SelectionChange(true);
            }

            /// <summary>
            /// Returns false only when _data is empty. In compose mode true also comes back when no
            /// inspector is open.
            /// </summary>
            public bool tagEmail(string _data)
            {
                return mUserControl.tagEmail(_data);
            }

            /// <summary>
            /// Passes the raw text on; the control's removeTag turns it into a regex before
            /// matching.
            /// </summary>
            public bool removeTag(string _data)
            {
                return mUserControl.removeTag(_data);
            }

            /// <summary>
            /// Re-applies the filed category on the current mail item.
            /// </summary>
            public bool showCategory(string sender, string expectedItemId)
            {
                // Any exception, whether from resolving the item or from applying the category,
                // including one raised through InvokeOnOutlookThread, is logged and ends in false.
                try
                {
                    OutlookTaskPaneControl.logInfo("TaskPane showCategory:" + sender);
                    // The whole check-and-apply runs inside the delegate handed to
                    // InvokeOnOutlookThread, and that delegate's bool is the method's result.
                    return InvokeOnOutlookThread(() =>
                    {
                        MailItem currentMailItem = ResolveCurrentMailItem();
                        if (currentMailItem == null)
                        {
                            OutlookTaskPaneControl.logInfo("TaskPane showCategory: no current item");
                            return false;
                        }

                        // A null or empty expectedItemId skips the check and applies the category
                        // to whatever item is current. Otherwise the item must still be the one
                        // the page asked about.
                        if (!string.IsNullOrEmpty(expectedItemId))
                        {
                            // A null EntryID becomes empty, so an item without an EntryID never
                            // matches a non-empty expectedItemId.
                            string currentEntryId = currentMailItem.EntryID ?? string.Empty;
                            if (currentEntryId != expectedItemId)
                            {
                                OutlookTaskPaneControl.logInfo("TaskPane showCategory: expectedItemId does not match");
                                return false;
                            }
                        }

                        // expectedItemId is passed on unchanged, empty when the page gave none.
                        return TryApplyFiledCategory(currentMailItem, expectedItemId);
                    });
                }
                catch (Exception e)
                {
                    logger.Error("TaskPane showCategory ERROR: " + e.Message + " StackTrace : " + LandaTro.helpers.Utils.ExcludeFilePath(e.StackTrace));
                    return false;
                }
            }

            /// <summary>
            /// In compose mode only the active inspector is read, and the result is null when no
            /// inspector is open or its item is not a MailItem (an appointment, for example). Other
            /// modes defer to the add-in's getCurrentMailItem.
            /// </summary>
            private MailItem ResolveCurrentMailItem()
            {
                if (mUserControl.Mode == LandaTro.helpers.Mode.Compose)
                {
                    Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
                    if (inspector == null || !(inspector.CurrentItem is MailItem))
                    {
                        return null;
                    }
                    return (MailItem)inspector.CurrentItem;
                }

                return mUserControl.ParentObj.getCurrentMailItem();
            }

            /// <summary>
            /// Reply-all to the current explorer mail, with the tag applied to the reply; see
            /// replyAndTagEmail.
            /// </summary>
            public bool replyTagEmail(string _data)
            {
                return mUserControl.replyAndTagEmail(_data);
            }

            /// <summary>
            /// The console lines appear only in DebugMode; newEmail always returns true.
            /// </summary>
            public bool newEmail(string _data)
            {
                consolelog("VSTO: newEmail");
                return mUserControl.newEmail(_data);
            }

            public bool newAppt(string _data)
            {
                consolelog("VSTO: newAppt");
                return mUserControl.newAppt(_data);
            }

            /// <summary>
            /// The control never reads _data, and this path always passes useEntity as true.
            /// </summary>
            public bool getDocuments(string _data)
            {
                return mUserControl.getDocuments(_data, true);
            }

            public void setValue(string _name, string value)
            {
                mUserControl.setValue(_name, value);
            }

            /// <summary>
            /// Get Email Data
            /// </summary>
            /// <param name="sender"></param>
            /// <returns></returns>

            public string getEmailDataFull(string sender)
            {
                // Differs from getEmailData only in passing false, instead of true, as the second
                // argument of every getMailObject* call.
                OutlookTaskPaneControl.logInfo("TaskPane getEmailData:" + sender);
                // Stays a default EmailData when there is no inspector, no explorer selection or
                // an unsupported item type, and is still serialized. The page therefore gets an
                // empty object, not null, in those cases.
                EmailData oMetaData = new EmailData();

                try
                {
                    OutlookTaskPaneControl.logInfo("TaskPane getEmailData start:");
                    if (mUserControl.Mode == LandaTro.helpers.Mode.Compose)
                    {
                        Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
                        if (inspector != null)
                        {
                            object CurrentItem = inspector.CurrentItem;
                            // Anything that is not an AppointmentItem is cast to MailItem. Any
                            // other item type makes the cast throw, and the catch turns that into
                            // a null result.
                            oMetaData = CurrentItem is AppointmentItem ? mUserControl.ParentObj.getMailObjectAppt((AppointmentItem)CurrentItem, false) : mUserControl.ParentObj.getMailObject((MailItem)CurrentItem, false);
                        }
                    }
                    else
                    {
                        // Explorer mode reads only the first selected item. Outlook selections are
                        // 1-based, so Selection[1] is that first item.
                        if (mUserControl.ParentObj.IsActiveExplorerWithSelection())
                        {
                            object ExplorerSelectedItem = Globals.ThisAddIn.Application.ActiveExplorer().Selection[1];
                            // The returned type-name string picks the reader below; only MailItem,
                            // MeetingItem and AppointmentItem are handled.
                            string _ItemType = mUserControl.ParentObj.getCurrentItemType(ExplorerSelectedItem);
                            consolelog("_ItemType is " + _ItemType);

                            if (_ItemType == "MailItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObject((MailItem)ExplorerSelectedItem, false);
                            }
                            else if (_ItemType == "MeetingItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObjectMeetingItem((MeetingItem)ExplorerSelectedItem, false);
                            }
                            else if (_ItemType == "AppointmentItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObjectAppt((AppointmentItem)ExplorerSelectedItem, false);
                            }
                            else
                            {
                                // Forced log, so unsupported selections are recorded even when
                                // LoggingMode is off. The result stays the empty EmailData.
                                OutlookTaskPaneControl.logInfo(string.Format("You selected unsupportable ItemType: {0}.", _ItemType), true);
                            }
                        }
                    }
                    return JsonConvert.SerializeObject(oMetaData);
                }
                catch (Exception e)
                {
                    logger.Error("TaskPane getEmailData ERROR: " + e.Message + " StackTrace : " + LandaTro.helpers.Utils.ExcludeFilePath(e.StackTrace));
                }
                // Reached only after an exception. Null therefore means the read failed, which
                // differs from the empty object returned when nothing was selected.
                return null;
            }

            // To get email data
            public string getEmailData(string sender)
            {
                // Mirrors getEmailDataFull step for step, passing true as the second argument of
                // each getMailObject* call. A change to one method's item handling has to be
                // repeated in the other.
                OutlookTaskPaneControl.logInfo("TaskPane getEmailData:" + sender);
                EmailData oMetaData = new EmailData();

                try
                {
                    OutlookTaskPaneControl.logInfo("TaskPane getEmailData start:");
                    if (mUserControl.Mode == LandaTro.helpers.Mode.Compose)
                    {
                        Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
                        if (inspector != null)
                        {
                            object CurrentItem = inspector.CurrentItem;
                            // As in getEmailDataFull, any item that is not an appointment is
                            // assumed to be a MailItem.
                            oMetaData = CurrentItem is AppointmentItem ? mUserControl.ParentObj.getMailObjectAppt((AppointmentItem)CurrentItem, true) : mUserControl.ParentObj.getMailObject((MailItem)CurrentItem, true);
                        }
                    }
                    else
                    {
                        if (mUserControl.ParentObj.IsActiveExplorerWithSelection())
                        {
                            // Only the first selected item is read, whatever the size of the
                            // selection.
                            object ExplorerSelectedItem = Globals.ThisAddIn.Application.ActiveExplorer().Selection[1];
                            string _ItemType = mUserControl.ParentObj.getCurrentItemType(ExplorerSelectedItem);
                            consolelog("_ItemType is " + _ItemType);

                            if (_ItemType == "MailItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObject((MailItem)ExplorerSelectedItem, true);
                            }
                            else if (_ItemType == "MeetingItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObjectMeetingItem((MeetingItem)ExplorerSelectedItem, true);
                            }
                            else if (_ItemType == "AppointmentItem")
                            {
                                oMetaData = mUserControl.ParentObj.getMailObjectAppt((AppointmentItem)ExplorerSelectedItem, true);
                            }
                            else
                            {
                                OutlookTaskPaneControl.logInfo(string.Format("You selected unsupportable ItemType: {0}.", _ItemType), true);
                            }
                        }
                    }
                    return JsonConvert.SerializeObject(oMetaData);
                }
                catch (Exception e)
                {
                    logger.Error("TaskPane getEmailData ERROR: " + e.Message + " StackTrace : " + LandaTro.helpers.Utils.ExcludeFilePath(e.StackTrace));
                }
                // Null only after a caught exception; every path without an error returns
                // serialized JSON.
                return null;
            }

            /// <summary>
            /// Only compose mode replaces the shared Utils.ActiveContext. In other modes the call
            /// is ignored, and the context keeps whatever a compose pane last set.
            /// </summary>
            public void setContext(string connectionName, string Entity, string EntityId)
            {
                if (mUserControl.Mode == LandaTro.helpers.Mode.Compose)
                {
                    Utils.ActiveContext = new ActiveContext();
                    Utils.ActiveContext.connection = connectionName;
                    Utils.ActiveContext.entity = Entity;
                    Utils.ActiveContext.entityid = EntityId;
                }
            }

            /// <summary>
            /// Version string of the running add-in, the same value logError puts in front of every
            /// error.
            /// </summary>
            public string getVersion()
            {
                return Utils.CurrentVersion.ToString();
            }

        }

        /// <summary>
        /// Builds the layout, wraps the web view in the fallback host and sets console visibility.
        /// WebView2 itself is not started here; that is left to EnsureWebViewWhenNeeded, reached
        /// through Navigate or the Retry link.
        /// </summary>
        public OutlookTaskPaneControl(ThisAddIn thisAddIn, LandaTro.helpers.Mode pMode)
        {
            try
            {
                InitializeComponent();
                // ParentObj and Mode are set before anything that reads them; the catch block also
                // uses ParentObj for its second log.
                ParentObj = thisAddIn;
                Mode = pMode;
                webView.TabIndex = 0;
                // Hides and re-shows the control so it goes through one visibility change. The
                // same pattern follows navigations and script calls below.
                webView.Visible = false;
                webView.Visible = true;
                // Only logged; construction carries on either way.
                if (webView.IsDisposed)
                {
                    logInfo("Error: webView is disposed.", true);
                }
                // Must run after InitializeComponent, because it moves webView out of
                // tableLayoutPanel1 into a new host panel.
                InitializeWebViewFallbackUi();
                // The console panel is enabled and visible only in DebugMode. Otherwise it is
                // collapsed, so the web view takes the full height.
                this.splitContainer1.Panel2.Enabled = AppSettings.DebugMode;
                if (!AppSettings.DebugMode)
                {
                    this.splitContainer1.Panel2Collapsed = true;
                    this.splitContainer1.Panel2.Hide();
                }
                else
                {
                    this.splitContainer1.Panel2Collapsed = false;
                    this.splitContainer1.Panel2.Show();
                }
                // Only reports the version state to the debug console; nothing here prompts the
                // user.
                if (AppSettings.CheckNewVersionOfAddin || Utils.IsUpdateNotificationTestMode)
                {
                    consolelog("Current Version : " + Utils.CurrentVersion.ToString());
                    consolelog("New Version Checking START : " + Utils.NewVersionCheckUrl);
                    bool isTestMode = Utils.IsUpdateNotificationTestMode;
                    // Test mode reports an update as available whatever the real versions are, and
                    // it never reads Utils.NewVersion.
                    bool isNewVersionAvailable = isTestMode || Utils.IsNewVersionAvailable;
                    string newVersion = isTestMode ? "test mode" : Utils.NewVersion.ToString();
                    consolelog("New Version Available : " + isNewVersionAvailable.ToString() + " (" + newVersion + ")");
                    consolelog("New Version Checking END");
                }
                intErrorCount = 0;
            }
            catch (Exception e)
            {
                // Errors go both to this control's log and through the ribbon handler. A failed
                // constructor therefore leaves a partly built control instead of throwing.
                logError("ERROR:OutlookTaskPaneControl Constructor: " + e.Message + " StackTrace : " + Utils.ExcludeFilePath(e.StackTrace));
                ParentObj.MainRibbonHandler.LogError("ERROR:OutlookTaskPaneControl Constructor: " + e.Message + " StackTrace : " + Utils.ExcludeFilePath(e.StackTrace));
            }
        }

        /// <summary>
        /// Same rule as ScriptManager.setContext: only compose mode replaces the shared context.
        /// </summary>
        public void setContext(string connectionName, string Entity, string EntityId)
        {
            if (Mode == LandaTro.helpers.Mode.Compose)
            {
                Utils.ActiveContext = new ActiveContext();
                Utils.ActiveContext.connection = connectionName;
                Utils.ActiveContext.entity = Entity;
                Utils.ActiveContext.entityid = EntityId;
            }
        }

        /// <summary>
        /// Returns the shared context object, which any compose-mode call to setContext may have
        /// replaced.
        /// </summary>
        public LandaTro.helpers.ActiveContext getContext()
        {
            return Utils.ActiveContext;
        }

        public void setInstanceSettings(string ConnectionName, string InstanceData)
        {
            ParentObj.setInstanceSettings(ConnectionName, InstanceData);
        }
        /// <summary>
        /// Loads the add-in's acm dialog with the page's data and the current mail item, then shows
        /// it modally on the UI thread. After the dialog closes, it asks the page to process its
        /// message queue.
        /// </summary>
        public async Task OpenURL(string urlname, string url, string _datastring, string _params)
        {
            consolelog("***OpenURL START:" + url);
            // Reapplies the same DebugMode console rule as the constructor.
            this.splitContainer1.Panel2.Enabled = AppSettings.DebugMode;
            if (!AppSettings.DebugMode)
            {
                this.splitContainer1.Panel2Collapsed = true;
                this.splitContainer1.Panel2.Hide();
            }
            else
            {
                this.splitContainer1.Panel2Collapsed = false;
                this.splitContainer1.Panel2.Show();
            }

            // init runs before MailItemToUse is assigned and before acm.OpenURL. The dialog
            // therefore starts from the new data string and the item that is current at the time
            // of the call.
            ParentObj.acm.init(_datastring);
            ParentObj.acm.MailItemToUse = ParentObj.getCurrentMailItem();


            consolelog("***OpenURL urlname:" + urlname);
            consolelog("***OpenURL url:" + url);
            consolelog("***OpenURL _params:" + _params);
            ParentObj.acm.OpenURL(urlname, url, _datastring, _params);

            // Do this to ensure UI is modal
            await Task.Run(() =>
            {

                // Invoke blocks the pool thread until the UI thread has run the delegate. The
                // awaited task therefore completes only after the dialog has closed and
                // processMessageQ has been called.
                return Invoke(new Action(() =>
                {
                    consolelog("***OpenURL ParentObj.acm.ShowDialog #1:");
                    // Blocks until the user closes the dialog, so the page is told to process its
                    // queue only once the dialog is gone.
                    ParentObj.acm.ShowDialog();

                    consolelog("***OpenURL ParentObj.acm.ShowDialog #2:");
                    processMessageQ();
                }));
            });
        }

        /// <summary>
        /// Writes to the on-pane console only in DebugMode and drops messages otherwise, so it does
        /// not replace logInfo.
        /// </summary>
        public void consolelog(string msg)
        {
            if (AppSettings.DebugMode)
            {
                tbconsole.AppendText(msg);
                tbconsole.AppendText(Environment.NewLine);
            }
        }

        /// <summary>
        /// Opens only absolute http or https addresses through the system's default handler.
        /// Anything else, including empty input and other schemes such as mailto, is logged and
        /// ignored.
        /// </summary>
        public void OpenExternalURL(string url)
        {
            // RemoveFilePrefix runs before validation, so the checks below apply to the stripped
            // address.
            string targetUrl = LandaTro.helpers.Extension.RemoveFilePrefix(url);
            try
            {
                Uri externalUri;
                if (string.IsNullOrEmpty(targetUrl)
                    || !Uri.TryCreate(targetUrl, UriKind.Absolute, out externalUri)
                    || (externalUri.Scheme != Uri.UriSchemeHttp && externalUri.Scheme != Uri.UriSchemeHttps))
                {
                    logError("ERROR:OpenExternalURL: unsupported URL: " + targetUrl);
                    return;
                }
                // Starts the normalized AbsoluteUri that Uri produced, not the raw input.
                Process.Start(externalUri.AbsoluteUri);
            }
            catch (Exception e)
            {
                logError("ERROR:OpenExternalURL: " + e.Message);
            }
        }


        /// <summary>
        /// Copies the screen pixels under the web view, at the control's size, to the clipboard as
        /// an image; nothing is written to disk.
        /// </summary>
        public void screenShot()
        {
            using (Bitmap bitmap = new Bitmap(webView.Width, webView.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.CopyFromScreen(webView.PointToScreen(webView.Location), new Point(0, 0), webView.Size);
                }
                Clipboard.SetImage(bitmap);
            }
        }


        /// <summary>
        /// _data is never read, and ParentObj.getDocuments receives null as its first argument. The
        /// result is true whatever the add-in did.
        /// </summary>
        public bool getDocuments(string _data, bool useEntity)
        {
            ParentObj.getDocuments(null, useEntity);
            return true;
        }

        public void setValue(string _name, string _value)
        {
            ParentObj.setValue(_name, _value);
        }

        /// <summary>
        /// Creates a new appointment, fills it from the page's JSON when data is given, and shows
        /// it; always returns true.
        /// </summary>
        public bool newAppt(string _data)
        {
            Microsoft.Office.Interop.Outlook.AppointmentItem oAppointment = Globals.ThisAddIn.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olAppointmentItem) as Microsoft.Office.Interop.Outlook.AppointmentItem;

            // Create an appointment item, set its properties, and display it.
            if (_data != "")
            {
                // Expects _data shaped as entity.screenMetadata with entitytag, emailaddress and
                // entityName. Parsing and the entitytag read sit outside the try, so malformed
                // JSON or a missing entitytag throws to the caller before the item is shown.
                JObject contextData = JObject.Parse(_data);
                oAppointment.Location = "";
                string _IDstring = contextData["entity"]["screenMetadata"]["entitytag"].ToString();
                // For every accelerator type except Plus, the body gets a marker line:
                // ParentObj.CRMFlag, a fresh GUID and ParentObj.customercode, separated by ******
                // and ending in the Do not Remove text.
                if (AppConstants.AccType != LandaTro.helpers.AcceleratorType.Plus)
                {
                    oAppointment.Body += "\n" + ParentObj.CRMFlag + Guid.NewGuid().ToString() + @"******" + ParentObj.customercode + @"******Do not Remove";
                }
                try
                {
                    // Recipient, subject and tag are set together. A failure in any of them is
                    // swallowed, the fields already set are kept, and the appointment is still
                    // shown.
                    Microsoft.Office.Interop.Outlook.Recipient to = oAppointment.Recipients.Add(contextData["entity"]["screenMetadata"]["emailaddress"].ToString());
                    // Added as a required attendee.
                    to.Type = (int)Microsoft.Office.Interop.Outlook.OlMeetingRecipientType.olRequired;
                    oAppointment.Subject = contextData["entity"]["screenMetadata"]["entityName"].ToString();
                    SetTag(oAppointment, AppSettings.TagAreaIsSubject, _IDstring);
                }
                catch
                {

                }
            }
            // The reminder (15 minutes before the start) and the busy status are applied whether
            // or not _data was given.
            oAppointment.ReminderSet = true;
            oAppointment.ReminderMinutesBeforeStart = 15;
            oAppointment.BusyStatus = OlBusyStatus.olBusy;
            // BeginInvoke defers Display until the UI thread is free, so the script call returns
            // true before the inspector opens.
            BeginInvoke(new Action(() => ((_AppointmentItem)oAppointment).Display(Type.Missing)));
            return true;
        }

        /// <summary>
        /// Creates a new mail and shows it. With page data, the fields are filled after the window
        /// opens, and the method returns true before either step has happened.
        /// </summary>
        public bool newEmail(string _data)
        {
            consolelog("VSTO: newEmail START");
            MailItem oMsg = Globals.ThisAddIn.Application.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem) as Microsoft.Office.Interop.Outlook.MailItem;
            // Create a new mail item, then set the recipient
            // (an email address that you can send mail to).
           
            if (_data != "")
            {
                // The Task is not awaited. A pool thread hands the work back to the UI thread with
                // Invoke, so the JSON is parsed only then, and a parsing error stays inside that
                // task instead of reaching the page.
                Task.Run(delegate
                {
                    return Invoke(new Action(() =>
                    {
                        ((Microsoft.Office.Interop.Outlook._MailItem)oMsg).Display(false);

                        // Display runs first; To, Subject and the tag are then set on the window
                        // that is already open. SetTag saves the item, so the tagged mail is
                        // stored.
                        JObject contextData = JObject.Parse(_data);
                        string _IDstring = contextData["entity"]["screenMetadata"]["entitytag"].ToString();
                        try
                        {
                            oMsg.To = contextData["entity"]["screenMetadata"]["emailaddress"].ToString();
                            oMsg.Subject = contextData["entity"]["screenMetadata"]["entityName"].ToString();
                            SetTag(oMsg, AppSettings.TagAreaIsSubject, _IDstring);
                        }
                        catch
                        {

                        }
                    }));
                });
            }
            else
            {
                // Without data, the empty mail is shown through BeginInvoke, again after the call
                // has returned.
                BeginInvoke(new Action(() => ((Microsoft.Office.Interop.Outlook._MailItem)oMsg).Display(false)));
            }

            consolelog("VSTO: newEmail END");
            return true;
        }

        /// <summary>
        /// Adds one address to the item in the active inspector. With no inspector, or with an item
        /// that is neither an appointment nor a mail, only the console lines run.
        /// </summary>
        public void addEmailTo(string emailaddress)
        {
            if (emailaddress == null)
            {
                consolelog("VSTO: ERROR addEmailTo: emailaddress is null");
                return;
            }

            consolelog("VSTO: addEmailTo:" + emailaddress);
            Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
            if (inspector != null)
            {
                if (inspector.CurrentItem is Microsoft.Office.Interop.Outlook.AppointmentItem)
                {
                    consolelog("VSTO: addEmailTo appt");
                    var appt = ((Microsoft.Office.Interop.Outlook.AppointmentItem)inspector.CurrentItem);
                    Microsoft.Office.Interop.Outlook.Recipient Recipient = appt.Recipients.Add(emailaddress.ToString());
                    // Required attendee. The boolean that Resolve returns is ignored, so an
                    // address that does not resolve still stays on the item.
                    Recipient.Type = (int)Microsoft.Office.Interop.Outlook.OlMeetingRecipientType.olRequired;
                    Recipient.Resolve();
                }
                else if (inspector.CurrentItem is Microsoft.Office.Interop.Outlook.MailItem)
                {
                    consolelog("VSTO: addEmailTo mail");
                    var mymail = ((Microsoft.Office.Interop.Outlook.MailItem)inspector.CurrentItem);
                    Microsoft.Office.Interop.Outlook.Recipient Recipient = mymail.Recipients.Add(emailaddress.ToString());
                    // OlMeetingRecipientType.olRequired and OlMailRecipientType.olTo share the
                    // value 1, so this cast makes the address a To recipient of the mail.
                    Recipient.Type = (int)Microsoft.Office.Interop.Outlook.OlMeetingRecipientType.olRequired;
                    Recipient.Resolve();
                }
            }
            consolelog("VSTO: addEmailTo END:");
        }



        /// <summary>
        /// Reads the entitytag from the page's JSON and adds it to the current item through SetTag,
        /// which saves the item. Returns false only when the data is empty.
        /// </summary>
        public bool tagEmail(string _data)
        {
            consolelog("tagEmail START");
            string _IDstring = String.Empty;
            if (!string.IsNullOrEmpty(_data))
            {
                // Same entity.screenMetadata.entitytag path that newAppt and newEmail read.
                JObject contextData = JObject.Parse(_data);
               _IDstring = contextData["entity"]["screenMetadata"]["entitytag"].ToString();
                consolelog("tagEmail tag:" + _IDstring);
            }
            else
            {
                consolelog("tagEmail EXIT AS NO DATA");
                return false;
            }
            consolelog("tagEmail " + Mode.ToString() + " Mode");

            // Explorer mode tags the add-in's current mail item. Other modes look at the active
            // inspector, handle mail and appointments, and return true even when nothing matched.
            if (Mode == LandaTro.helpers.Mode.Explorer)
            {
                MailItem mailItem = ParentObj.getCurrentMailItem();
                SetTag(mailItem, AppSettings.TagAreaIsSubject, _IDstring);
            }
            else
            {
                Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();

                if (inspector != null)
                {
                    object CurrentItem = inspector.CurrentItem;

                    if (CurrentItem is MailItem)
                    {
                        SetTag((MailItem)CurrentItem, AppSettings.TagAreaIsSubject, _IDstring);
                    }
                    else if (CurrentItem is AppointmentItem)
                    {
                        SetTag((AppointmentItem)CurrentItem, AppSettings.TagAreaIsSubject, _IDstring);
                    }
                }
            }
            consolelog("tagEmail END");

            return true;
        }

        /// <summary>
        /// A flag chooses where the tag goes: the subject, the end of an HTML body, or the end of a
        /// plain body. The item is saved in every case.
        /// </summary>
        private void SetTag(MailItem CurrentMailItem, bool tagAreaIsSubject, string tag)
        {
            if (tagAreaIsSubject)//this via config
            {
                consolelog("tagEmail Subject APPLIED");
                // Example: subject Quote and tag [T1] become Quote [T1]. A second call adds the
                // tag again, because there is no check for an existing tag.
                CurrentMailItem.Subject = CurrentMailItem.Subject + " " + tag;
            }
            else if(CurrentMailItem.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML)
            {
                consolelog("tagEmail HTMLBody APPLIED");

                // The default template is just the placeholder, so without an instance setting the
                // tag is inserted bare.
                string sHtmlTaghtmlstyle = "##tag##";
                if (ParentObj.getInstanceSetting("taghtmlstyle") != null)
                {
                    sHtmlTaghtmlstyle = ParentObj.getInstanceSetting("taghtmlstyle");
                }

                // An empty setting also falls back to the bare tag. A template without ##tag## is
                // inserted as is, without the tag. Example: template <p>##tag##</p> with tag [T1]
                // gives <p>[T1]</p>.
                if (sHtmlTaghtmlstyle != "")
                {
                    sHtmlTaghtmlstyle = sHtmlTaghtmlstyle.Replace("##tag##", tag);
                }
                else
                {
                    sHtmlTaghtmlstyle= tag;
                }
                // Inserts the styled tag before every </body>, ignoring case; Regex.Escape makes
                // the search literal.
                CurrentMailItem.HTMLBody = Regex.Replace(CurrentMailItem.HTMLBody, Regex.Escape("</body>"), sHtmlTaghtmlstyle + "</body>",
                RegexOptions.IgnoreCase);
                //if we do not find body or the replacement failed
                if (CurrentMailItem.HTMLBody.IndexOf(tag) == -1)
                {
                    // Fallback for when the tag text is still absent afterwards, for example when
                    // no </body> exists or the template dropped the placeholder: the raw tag is
                    // appended after two line breaks.
                    CurrentMailItem.HTMLBody = CurrentMailItem.HTMLBody + "\r\n\r\n" + tag;
                }
            }
            else
            {
                consolelog("tagEmail Body APPLIED");
                // Plain and other non-HTML bodies get the tag after a blank line.
                CurrentMailItem.Body = CurrentMailItem.Body + "\r\n\r\n" + tag;
            }
            // Save runs for all three placements, so the change is persisted right away.
            CurrentMailItem.Save();
        }

        /// <summary>
        /// The appointment version has no HTML branch: the tag goes to the subject, or to the body
        /// after a blank line, and the item is then saved.
        /// </summary>
        private void SetTag(AppointmentItem CurrentAppointmentItem, bool tagAreaIsSubject, string tag)
        {
            if (tagAreaIsSubject)//this via config
            {
                consolelog("tagAppointment Subject APPLIED");
                CurrentAppointmentItem.Subject = CurrentAppointmentItem.Subject + " " + tag;
            }
            else
            {
                consolelog("tagAppointment Body APPLIED");
                CurrentAppointmentItem.Body = CurrentAppointmentItem.Body + "\r\n\r\n" + tag;
            }
            CurrentAppointmentItem.Save();
        }

        /// <summary>
        /// Builds a regex from the page's text and strips its matches from the current item's
        /// subject and body.
        /// </summary>
        public bool removeTag(string tagPrefixSuffix)
        {
            consolelog("removeTag START");
            // Escaping runs first, so each character of the input matches literally. The Replace
            // below then works on the escaped text and swaps AppConstants.CommaString for
            // AppConstants.AnyWordRegexPattern.
            tagPrefixSuffix = Regex.Escape(tagPrefixSuffix);
            string _tag = String.Empty;
            // Empty input returns false before any item is touched.
            if (!string.IsNullOrEmpty(tagPrefixSuffix))
            {
                _tag = tagPrefixSuffix.Replace(AppConstants.CommaString, AppConstants.AnyWordRegexPattern);
            }
            else
            {
                return false;
            }
            consolelog("removeTag " + Mode.ToString() + " Mode");

            // Same item lookup as tagEmail. True is returned even when no inspector item was
            // found.
            if (Mode == LandaTro.helpers.Mode.Explorer)
            {
                MailItem mailItem = ParentObj.getCurrentMailItem();
                RemoveTag(mailItem, _tag);
            }
            else
            {
                Microsoft.Office.Interop.Outlook.Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();

                if (inspector != null)
                {
                    object CurrentItem = inspector.CurrentItem;

                    if (CurrentItem is MailItem)
                    {
                        RemoveTag((MailItem)CurrentItem, _tag);
                    }
                    else if (CurrentItem is AppointmentItem)
                    {
                        RemoveTag((AppointmentItem)CurrentItem, _tag);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Removes pattern matches from the subject and from whichever body format the item uses;
        /// body removal is bounded by a size check.
        /// </summary>
        private void RemoveTag(MailItem CurrentMailItem, string tagPattern)
        {
            // Subject matches are always removed, with no size limit.
            bool bIsTagged = Regex.IsMatch(CurrentMailItem.Subject, tagPattern);
            consolelog("removeTag SUBJECT bIsTagged:" + bIsTagged);
            if (bIsTagged)
            {
                CurrentMailItem.Subject = Regex.Replace(CurrentMailItem.Subject, tagPattern, AppConstants.Empty);
            }

            if(CurrentMailItem.BodyFormat == Microsoft.Office.Interop.Outlook.OlBodyFormat.olFormatHTML)
            {
                bool bIsTaggedB = Regex.IsMatch(CurrentMailItem.HTMLBody, tagPattern);
                consolelog("removeTag HTMLBODY bIsTagged:" + bIsTaggedB);
                if (bIsTaggedB)
                {
                    // Body removal is applied only when it shrinks the text by fewer than 100
                    // characters; otherwise the body stays as it was. Example: 5000 characters
                    // falling to 4980 is applied, falling to 4800 is not.
                    int bodysize = CurrentMailItem.HTMLBody.Length;
                    string untagged = Regex.Replace(CurrentMailItem.HTMLBody, tagPattern, AppConstants.Empty);
                    int bodysizeafter = untagged.Length;
                    if (
                        (bodysize - bodysizeafter) < 100
                        )
                    {
                        CurrentMailItem.HTMLBody = untagged;
                        CurrentMailItem.Save();
                    }
                }
            }
            else
            {
                bool bIsTaggedB = Regex.IsMatch(CurrentMailItem.Body, tagPattern);
                consolelog("removeTag BODY bIsTagged:" + bIsTaggedB);
                // Same size rule for plain and other non-HTML bodies.
                if (bIsTaggedB)
                {

                    int bodysize = CurrentMailItem.Body.Length;
                    string untagged = Regex.Replace(CurrentMailItem.Body, tagPattern, AppConstants.Empty);

                    int bodysizeafter = untagged.Length;
                    if (
                        (bodysize - bodysizeafter) < 100
                        )
                    {
                        CurrentMailItem.Body = untagged;
                        CurrentMailItem.Save();
                    }
                }
            }
            // Saved again in every case, so changes that touch only the subject are also
            // persisted.
            CurrentMailItem.Save();
        }

        /// <summary>
        /// The appointment version applies the same subject and body replacement without the
        /// 100-character check and saves once at the end.
        /// </summary>
        private void RemoveTag(AppointmentItem CurrentAppointmentItem, string tagPattern)
        {
            bool bIsTagged = Regex.IsMatch(CurrentAppointmentItem.Subject, tagPattern);
            consolelog("removeTag SUBJECT bIsTagged:" + bIsTagged);
            if (bIsTagged)
            {
                CurrentAppointmentItem.Subject = Regex.Replace(CurrentAppointmentItem.Subject, tagPattern, AppConstants.Empty);
            }
            bool bIsTaggedB = Regex.IsMatch(CurrentAppointmentItem.Body, tagPattern);
            consolelog("removeTag BODY bIsTagged:" + bIsTaggedB);
            if (bIsTaggedB)
            {
                CurrentAppointmentItem.Body = Regex.Replace(CurrentAppointmentItem.Body, tagPattern, AppConstants.Empty);
            }

            CurrentAppointmentItem.Save();

        }

        /// <summary>
        /// Creates a reply-all to the add-in's current mail, tags it when data is given, and shows
        /// it after the call returns; always returns true.
        /// </summary>
        public bool replyAndTagEmail(string _data)
        {
            MailItem mailItem = ParentObj.getCurrentMailItem();
            // ReplyAll is called through _MailItem because MailItem also exposes a ReplyAll event
            // with the same name.
            Microsoft.Office.Interop.Outlook.MailItem oMsg = ((Microsoft.Office.Interop.Outlook._MailItem)mailItem).ReplyAll();

            if (_data != "")
            {                
                JObject contextData = JObject.Parse(_data);
                string _IDstring = contextData["entity"]["screenMetadata"]["entitytag"].ToString();
                // SetTag saves the reply before it is shown.
                SetTag(oMsg, AppSettings.TagAreaIsSubject, _IDstring);
            }
            BeginInvoke(new Action(() => ((Microsoft.Office.Interop.Outlook._MailItem)oMsg).Display(false)));
                
            return true;
        }

        /// <summary>
        /// Last non-empty URL passed to Navigate. Reloads use it as a fallback address, and
        /// IsMainDocumentRequest uses it to decide which response belongs to the page.
        /// </summary>
        private string _lastNavigateUrl = "";

        /// <summary>URL of the document the WebView is loading.</summary>
        private string _currentDocumentUri = "";

        /// <summary>Detail from the last server error.</summary>
        private string _lastServerErrorDetail = "";

        /// <summary>User-friendly message from last server error (e.g. "HTTP 502").</summary>
        private string _lastServerErrorMessage = "";

        /// <summary>
        /// True once the host object and the NavigationCompleted handler are in place.
        /// ProcessFailed and Retry clear it so InitializeWebView2Scripts runs again.
        /// </summary>
        private bool _webViewHostConfigured = false;
        /// <summary>
        /// Guards AttachCoreWebView2FailureHandlers, so ProcessFailed, which is added without a
        /// prior removal, is subscribed only once.
        /// </summary>
        private bool _coreWebView2EventsAttached = false;
        /// <summary>
        /// Receives a forced-info logger and an error logger. It is attached to CoreWebView2
        /// together with the failure handlers and consulted on failed navigations.
        /// </summary>
        private readonly WebViewExternalUriHandler _externalUriHandler = new WebViewExternalUriHandler(msg => logInfo(msg, true), logError);
        /// <summary>
        /// Fills the table cell in webView's place and holds both the web view and the fallback
        /// panel, with only one of them visible at a time.
        /// </summary>
        private Panel _panelWebHost;
        private Panel _pnlWebViewFallback;
        private FlowLayoutPanel _pnlWebViewFallbackLinks;
        private Label _lblWebViewFallback;
        private LinkLabel _lnkWebViewRetry;
        private LinkLabel _lnkWebViewSettings;
        private LinkLabel _lnkWebViewHelp;

        /// <summary>
        /// Moves webView into _panelWebHost and builds the hidden fallback panel with its message
        /// and links; the constructor calls it once.
        /// </summary>
        private void InitializeWebViewFallbackUi()
        {
            _panelWebHost = new Panel();
            _panelWebHost.Dock = DockStyle.Fill;
            // webView is removed first, so cell 0,0 holds only the new host panel.
            this.tableLayoutPanel1.Controls.Remove(this.webView);
            this.tableLayoutPanel1.Controls.Add(_panelWebHost, 0, 0);
            this.webView.Dock = DockStyle.Fill;
            _panelWebHost.Controls.Add(this.webView);

            _pnlWebViewFallback = new Panel();
            _pnlWebViewFallback.Dock = DockStyle.Fill;
            _pnlWebViewFallback.Padding = new Padding(12);
            _pnlWebViewFallback.Visible = false;

            _lblWebViewFallback = new Label();
            _lblWebViewFallback.Dock = DockStyle.Fill;
            _lblWebViewFallback.AutoSize = false;
            // Default text, shown until ShowWebViewFallback replaces the second paragraph with a
            // specific detail.
            _lblWebViewFallback.Text = "The CRM panel is temporarily unavailable. Microsoft Outlook is not affected." + Environment.NewLine + Environment.NewLine +
                "This can happen after a WebView or Edge update. Use Retry below, or open Settings.";

            _pnlWebViewFallbackLinks = new FlowLayoutPanel();
            // Docked to the bottom, so the links sit under the message label, which fills the
            // rest.
            _pnlWebViewFallbackLinks.Dock = DockStyle.Bottom;
            _pnlWebViewFallbackLinks.AutoSize = true;
            _pnlWebViewFallbackLinks.WrapContents = true;
            _pnlWebViewFallbackLinks.FlowDirection = FlowDirection.LeftToRight;
            _pnlWebViewFallbackLinks.Padding = new Padding(0, 8, 0, 0);

            _lnkWebViewRetry = CreateFallbackLink("Retry", WebViewFallbackRetry_LinkClicked);
            _lnkWebViewSettings = CreateFallbackLink("Settings", WebViewFallbackSettings_LinkClicked);
            _lnkWebViewHelp = CreateFallbackLink("Online help", WebViewFallbackHelp_LinkClicked);

            _pnlWebViewFallbackLinks.Controls.Add(_lnkWebViewRetry);
            _pnlWebViewFallbackLinks.Controls.Add(_lnkWebViewSettings);
            _pnlWebViewFallbackLinks.Controls.Add(_lnkWebViewHelp);

            _pnlWebViewFallback.Controls.Add(_lblWebViewFallback);
            _pnlWebViewFallback.Controls.Add(_pnlWebViewFallbackLinks);
            // Shares the host panel with webView; ShowWebViewFallback and ShowWebViewContent swap
            // visibility and z-order between the two.
            _panelWebHost.Controls.Add(_pnlWebViewFallback);
        }

        /// <summary>
        /// A null or empty detail keeps the previous text, which may be an earlier error's detail
        /// rather than the default.
        /// </summary>
        private void ShowWebViewFallback(string detail)
        {
            if (!string.IsNullOrEmpty(detail))
            {
                _lblWebViewFallback.Text = "The CRM panel is temporarily unavailable. Microsoft Outlook is not affected." + Environment.NewLine + Environment.NewLine + detail;
            }
            webView.Visible = false;
            _pnlWebViewFallback.Visible = true;
            _pnlWebViewFallback.BringToFront();
        }

        /// <summary>
        /// Reverse of ShowWebViewFallback. The label text is left unchanged for the next failure.
        /// </summary>
        private void ShowWebViewContent()
        {
            _pnlWebViewFallback.Visible = false;
            webView.Visible = true;
            webView.BringToFront();
        }

        /// <summary>
        /// Repairs layers and resets the health and environment state before clearing the local
        /// flags, so EnsureWebViewWhenNeeded treats the pane as unconfigured and registers handlers
        /// and the host object again.
        /// </summary>
        private void WebViewFallbackRetry_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            WebViewCompatRepair.TryRepairLayers();
            WebViewHealth.ResetForRetry(WebViewSurface.TaskPane);
            WebView2EnvironmentManager.ResetEnvironment();
            _webViewHostConfigured = false;
            _coreWebView2EventsAttached = false;
            // Stale server errors are cleared, so the next failed navigation does not reuse an old
            // message.
            _lastServerErrorMessage = "";
            _lastServerErrorDetail = "";
            // The reload runs only when the web view is usable again; otherwise the fallback stays
            // up with the new reason.
            if (EnsureWebViewWhenNeeded("Task Pane Retry"))
            {
                ShowWebViewContent();
                ReloadTaskPaneWithCacheBypass();
            }
        }

        /// <summary>
        /// Adds a _ts query parameter holding the current UTC ticks, replaces any earlier _ts and
        /// keeps the fragment last. Example: page?a=1&amp;_ts=5#top becomes
        /// page?a=1&amp;_ts=&lt;ticks&gt;#top, and page becomes page?_ts=&lt;ticks&gt;.
        /// </summary>
        private static string AppendCacheBuster(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                // Null or empty input comes back unchanged.
                return url;
            }

            string bust = "_ts=" + DateTime.UtcNow.Ticks.ToString();
            // The fragment is split off first, so the new parameter lands before the # and not
            // inside the fragment.
            int hashIndex = url.IndexOf('#');
            string hash = hashIndex >= 0 ? url.Substring(hashIndex) : "";
            string baseUrl = hashIndex >= 0 ? url.Substring(0, hashIndex) : url;
            int qIndex = baseUrl.IndexOf('?');
            if (qIndex < 0)
            {
                return baseUrl + "?" + bust + hash;
            }

            string path = baseUrl.Substring(0, qIndex);
            string query = baseUrl.Substring(qIndex + 1);
            var parts = new System.Collections.Generic.List<string>();
            foreach (string part in query.Split('&'))
            {
                // Empty pieces, from && or a trailing &, are dropped, and the old _ts is matched
                // ignoring case.
                if (part.Length > 0 && !part.StartsWith("_ts=", StringComparison.OrdinalIgnoreCase))
                {
                    parts.Add(part);
                }
            }
            parts.Add(bust);
            return path + "?" + string.Join("&", parts) + hash;
        }

        /// <summary>
        /// Does nothing until CoreWebView2 exists.
        /// </summary>
        private void ReloadTaskPaneWithCacheBypass()
        {
            if (webView.CoreWebView2 == null)
            {
                return;
            }

            // The current Source is preferred over the last Navigate URL unless it is empty or an
            // about: page. The core explorer page is the last resort.
            string navigateUrl = _lastNavigateUrl;
            if (webView.Source != null)
            {
                string source = webView.Source.ToString();
                if (!string.IsNullOrEmpty(source) && !source.StartsWith("about:", StringComparison.OrdinalIgnoreCase))
                {
                    navigateUrl = source;
                }
            }
            if (string.IsNullOrEmpty(navigateUrl))
            {
                // Built from CoreURL, so like blanko it depends on CoreURL's own trailing
                // character.
                navigateUrl = AppSettings.CoreURL + "mytaskpane/outlook/explorer";
            }

            logInfo("ReloadTaskPaneWithCacheBypass: " + navigateUrl, true);
            webView.CoreWebView2.Navigate(AppendCacheBuster(navigateUrl));
        }

        /// <summary>
        /// The settings dialog is modal and is disposed when it closes; errors are only logged.
        /// </summary>
        private void WebViewFallbackSettings_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                using (frmSettings settings = new frmSettings(ParentObj))
                {
                    settings.ShowDialog();
                }
            }
            catch (Exception ex)
            {
                logError("ERROR:WebViewFallback Settings: " + ex.Message);
            }
        }

        /// <summary>
        /// Opens the fixed help address with the default handler; failures are only logged.
        /// </summary>
        private void WebViewFallbackHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            try
            {
                System.Diagnostics.Process.Start("https://help.example");
            }
            catch (Exception ex)
            {
                logError("ERROR:WebViewFallback Help: " + ex.Message);
            }
        }

        /// <summary>
        /// Reports whether the web view can be used right now and shows either the content or the
        /// fallback. An existing, usable CoreWebView2 takes the fast path. Otherwise WebViewHealth
        /// decides whether another attempt is allowed, and TryEnsureCoreWebView2, handler
        /// attachment and InitializeWebView2Scripts then run in that order, with any failure
        /// showing WebViewHealth.LastReason.
        /// </summary>
        public bool EnsureWebViewWhenNeeded(string context)
        {
            logInfo("EnsureWebViewWhenNeeded enter: " + context, true);
            Trace.WriteLine("[LannoRix TaskPane] EnsureWebViewWhenNeeded: " + context);
            // The fast path also covers a CoreWebView2 that already exists but whose script setup
            // was reset by ProcessFailed or Retry.
            if (WebViewHealth.IsWebViewUsable && webView.CoreWebView2 != null)
            {
                if (!_webViewHostConfigured)
                {
                    InitializeWebView2Scripts();
                }
                ShowWebViewContent();
                return true;
            }

            // WebViewHealth can refuse further attempts for this surface; the fallback then shows
            // the stored reason without touching WebView2.
            if (!WebViewHealth.CanAttemptInitialization(WebViewSurface.TaskPane))
            {
                ShowWebViewFallback(WebViewHealth.LastReason);
                return false;
            }

            logInfo("EnsureWebViewWhenNeeded: " + context, true);
            if (!webView.TryEnsureCoreWebView2(context, WebViewSurface.TaskPane))
            {
                ShowWebViewFallback(WebViewHealth.LastReason);
                return false;
            }

            // Handlers are attached as soon as CoreWebView2 exists, before any navigation;
            // _coreWebView2EventsAttached keeps this to once.
            AttachCoreWebView2FailureHandlers();

            if (!InitializeWebView2Scripts())
            {
                ShowWebViewFallback(WebViewHealth.LastReason);
                return false;
            }

            ShowWebViewContent();
            logInfo("EnsureWebViewWhenNeeded success: " + context, true);
            return true;
        }

        /// <summary>
        /// The right-hand margin and padding separate neighbouring links in the flow panel. The
        /// click handler is wired here and never removed.
        /// </summary>
        private static LinkLabel CreateFallbackLink(string text, LinkLabelLinkClickedEventHandler handler)
        {
            LinkLabel link = new LinkLabel();
            link.Text = text;
            link.AutoSize = true;
            link.Margin = new Padding(0, 2, 16, 2);
            link.Padding = new Padding(0, 0, 8, 2);
            link.UseCompatibleTextRendering = true;
            link.LinkClicked += handler;
            return link;
        }

        /// <summary>
        /// Every subscription except ProcessFailed is removed before it is added, so those would
        /// exist only once even without the flag.
        /// </summary>
        private void AttachCoreWebView2FailureHandlers()
        {
            if (_coreWebView2EventsAttached || webView.CoreWebView2 == null)
            {
                return;
            }

            webView.CoreWebView2.ProcessFailed += CoreWebView2_ProcessFailed;
            webView.CoreWebView2.NavigationStarting -= CoreWebView2_NavigationStarting;
            webView.CoreWebView2.NavigationStarting += CoreWebView2_NavigationStarting;
            webView.CoreWebView2.WebResourceResponseReceived -= CoreWebView2_WebResourceResponseReceived;
            webView.CoreWebView2.WebResourceResponseReceived += CoreWebView2_WebResourceResponseReceived;
            webView.CoreWebView2.PermissionRequested -= CoreWebView2_PermissionRequested;
            webView.CoreWebView2.PermissionRequested += CoreWebView2_PermissionRequested;
            _externalUriHandler.Attach(webView.CoreWebView2);
            _coreWebView2EventsAttached = true;
        }

        /// <summary>
        /// On a browser process failure, marks the pane unavailable, makes the next ensure run
        /// InitializeWebView2Scripts again, and shows the failure kind.
        /// </summary>
        private void CoreWebView2_ProcessFailed(object sender, CoreWebView2ProcessFailedEventArgs e)
        {
            string reason = "WebView process failed: " + e.ProcessFailedKind;
            logError(reason);
            WebViewHealth.MarkUnavailable(reason, "Task Pane ProcessFailed", WebViewSurface.TaskPane);
            _webViewHostConfigured = false;
            ShowWebViewFallback(reason);
        }

        /// <summary>
        /// Tracks the URI being loaded so IsMainDocumentRequest can tell page loads from
        /// sub-resource requests. A null or empty URI keeps the previous value.
        /// </summary>
        private void CoreWebView2_NavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (e != null && !string.IsNullOrEmpty(e.Uri))
            {
                _currentDocumentUri = e.Uri;
            }
        }

        /// <summary>
        /// Only microphone requests are granted; every other permission kind keeps WebView2's
        /// default handling.
        /// </summary>
        private void CoreWebView2_PermissionRequested(object sender, CoreWebView2PermissionRequestedEventArgs e)
        {
            try
            {
                if (e != null && e.PermissionKind == Microsoft.Web.WebView2.Core.CoreWebView2PermissionKind.Microphone)
                {
                    e.State = Microsoft.Web.WebView2.Core.CoreWebView2PermissionState.Allow;
                }
            }
            catch (Exception ex)
            {
                logError("ERROR:CoreWebView2_PermissionRequested: " + ex.Message);
            }
        }

        /// <summary>
        /// Turns server errors on the page document itself into diagnostics. Status codes below 400
        /// are ignored, 4xx on the main document is only logged, and 5xx also shows the fallback
        /// and keeps its message for WebView_NavigationCompleted.
        /// </summary>
        private void CoreWebView2_WebResourceResponseReceived(object sender, CoreWebView2WebResourceResponseReceivedEventArgs e)
        {
            try
            {
                if (e == null || e.Response == null || e.Request == null)
                {
                    return;
                }

                int statusCode = e.Response.StatusCode;
                if (statusCode < 400)
                {
                    return;
                }

                string requestUri = e.Request.Uri ?? AppConstants.Empty;
                // Failed images, scripts or API calls do not count; only a request whose URI
                // equals the current document's, ignoring the query, is handled.
                if (!IsMainDocumentRequest(requestUri))
                {
                    return;
                }

                string reason = e.Response.ReasonPhrase ?? AppConstants.Empty;
                string headers = GetDiagnosticHeaders(e.Response);
                _lastServerErrorDetail = string.Format(
                    "HTTP {0} ({1}) for {2}. Response headers: {3}",
                    statusCode,
                    reason,
                    requestUri,
                    headers);
                logError("CRM server error: " + _lastServerErrorDetail);

                if (statusCode >= 500)
                {
                    // Example: status 502 with reason Bad Gateway gives The CRM server returned
                    // HTTP 502 (Bad Gateway). An empty reason drops the parentheses.
                    _lastServerErrorMessage = "The CRM server returned HTTP " + statusCode +
                        (string.IsNullOrEmpty(reason) ? "" : " (" + reason + ")") + ".";
                    ShowWebViewFallback(_lastServerErrorMessage +
                        Environment.NewLine + Environment.NewLine +
                        "This is usually a temporary issue with the CRM server. Use Retry to try again.");
                }
            }
            catch (Exception ex)
            {
                logError("ERROR:CoreWebView2_WebResourceResponseReceived: " + ex.Message);
            }
        }

        /// <summary>
        /// The document URI is the last NavigationStarting URI, else the web view's Source, else
        /// the last Navigate URL. With none of these, nothing counts as the main document. The
        /// comparison ignores case and everything after the ?.
        /// </summary>
        private bool IsMainDocumentRequest(string requestUri)
        {
            if (string.IsNullOrEmpty(requestUri))
            {
                return false;
            }

            string documentUri = !string.IsNullOrEmpty(_currentDocumentUri)
                ? _currentDocumentUri
                : webView.Source != null ? webView.Source.ToString() : _lastNavigateUrl;

            if (string.IsNullOrEmpty(documentUri))
            {
                return false;
            }

            return StripQuery(requestUri).Equals(StripQuery(documentUri), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Cuts at the first ?, so a # fragment survives only when there is no query; null becomes
        /// AppConstants.Empty. Example: a/b?x=1#f gives a/b.
        /// </summary>
        private static string StripQuery(string uri)
        {
            if (string.IsNullOrEmpty(uri))
            {
                return uri ?? AppConstants.Empty;
            }
            int q = uri.IndexOf('?');
            return q < 0 ? uri : uri.Substring(0, q);
        }

        /// <summary>
        /// Flattens the response headers into name=value pairs. Example: two headers give A=1; B=2,
        /// with the trailing separator trimmed. No headers give none, and any exception gives
        /// headers unavailable.
        /// </summary>
        private string GetDiagnosticHeaders(CoreWebView2WebResourceResponseView response)
        {
            try
            {
                if (response == null || response.Headers == null)
                {
                    return "none";
                }

                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                CoreWebView2HttpHeadersCollectionIterator it = response.Headers.GetIterator();
                while (it.HasCurrentHeader)
                {
                    KeyValuePair<string, string> header = it.Current;
                    sb.Append(header.Key).Append('=').Append(header.Value).Append("; ");
                    it.MoveNext();
                }

                return sb.Length > 0 ? sb.ToString().TrimEnd(' ', ';') : "none";
            }
            catch (Exception)
            {
                return "headers unavailable";
            }
        }

        /// <summary>
        /// Registers the ScriptManager as host object TS, hooks the control's NavigationCompleted,
        /// records the runtime version and marks the pane ready. It does the work once and runs
        /// again only after _webViewHostConfigured has been cleared.
        /// </summary>
        private bool InitializeWebView2Scripts()
        {
            if (_webViewHostConfigured)
            {
                return true;
            }

            if (webView.CoreWebView2 == null)
            {
                WebViewHealth.MarkUnavailable("WebView2 is not initialized", "InitializeWebView2Scripts", WebViewSurface.TaskPane);
                return false;
            }

            try
            {
                // Expose the script manager to the page's JavaScript
                webView.CoreWebView2.AddHostObjectToScript("TS", new ScriptManager(this, logger));

                // Remove-then-add keeps exactly one subscription when this runs again after a
                // reset.
                webView.NavigationCompleted -= WebView_NavigationCompleted;
                webView.NavigationCompleted += WebView_NavigationCompleted;

                // Stored globally so logError can put the runtime version in front of every error.
                LandaTro.helpers.AppConstants.WebView2RuntimeVersion = LandaTro.WebView.Extension.GetVersion(webView);

                _webViewHostConfigured = true;
                WebViewHealth.MarkReady(WebViewSurface.TaskPane);
                return true;
            }
            catch (Exception e)
            {
                // A failure is reported three ways: through the shared WebView2 error handler, in
                // the health state with the message as the reason, and in the ribbon handler's log
                // when that handler exists.
                ErrorHandler.HandleWebView2Error(e, "OutlookTaskPaneControl InitializeWebView2Scripts");
                WebViewHealth.MarkUnavailable(e.Message, "InitializeWebView2Scripts", WebViewSurface.TaskPane);
                if (ParentObj?.MainRibbonHandler != null)
                {
                    ParentObj.MainRibbonHandler.LogError("ERROR:OutlookTaskPaneControl InitializeWebView2Scripts: " + e.Message);
                }
                return false;
            }
        }

        /// <summary>
        /// Handles finished navigations. Failures that _externalUriHandler expects are only logged;
        /// other failures mark the pane unavailable and show either the stored 5xx message or a
        /// generic reason. A successful load clears the stored server errors.
        /// </summary>
        private void WebView_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e != null && !e.IsSuccess)
            {
                if (_externalUriHandler.ShouldIgnoreNavigationFailure(e))
                {
                    logInfo(
                        "Ignoring expected navigation failure (" + e.WebErrorStatus + "): " +
                        (webView.Source?.ToString() ?? AppConstants.Empty),
                        true);
                    return;
                }

                string reason = "Navigation failed: " + (webView.Source?.ToString() ?? AppConstants.Empty);
                logError(reason + " (" + e.WebErrorStatus + ")");
                WebViewHealth.MarkUnavailable(reason, "Task Pane NavigationCompleted", WebViewSurface.TaskPane);
                // A 5xx message recorded by WebResourceResponseReceived takes precedence over the
                // generic text and is cleared once it has been shown.
                if (!string.IsNullOrEmpty(_lastServerErrorMessage))
                {
                    ShowWebViewFallback(_lastServerErrorMessage);
                    _lastServerErrorMessage = "";
                    _lastServerErrorDetail = "";
                }
                else
                {
                    ShowWebViewFallback(reason);
                }
                return;
            }

            _lastServerErrorMessage = "";
            _lastServerErrorDetail = "";
            logInfo("OutlookTaskPaneControl - NavigationCompleted - Url: " + (webView.Source?.ToString()), false);
            webView.Visible = false;
            webView.Visible = true;
        }

        /// <summary>
        /// Loads the task pane page on the first call and, in compose mode, updates the page route
        /// on later calls. In explorer mode only the first call does more than record the URL and
        /// parameters.
        /// </summary>
        public void Navigate(string url, string _params)
        {
            // Recorded before the gate, so a later navigation completion or call still sees the
            // newest parameters.
            RouteParams = _params;
            // An empty url leaves the last URL and the stored errors untouched.
            if (!string.IsNullOrEmpty(url))
            {
                _lastNavigateUrl = url;
                _lastServerErrorMessage = "";
                _lastServerErrorDetail = "";
            }
            if (Mode == LandaTro.helpers.Mode.Compose || accesscount == 0)
            {
                // A failed ensure still counts as an access. In explorer mode later calls then
                // skip the gate, and the page loads only through Retry.
                if (!EnsureWebViewWhenNeeded("Task Pane Navigate"))
                {
                    accesscount++;
                    return;
                }
                webView.Visible = false;
                webView.Visible = true;
                // Only the first pass that gets here navigates; its completion handler then
                // applies RouteParams.
                if (accesscount == 0 && webView.CoreWebView2 != null)
                {
                    webView.CoreWebView2.NavigationCompleted -= CoreWebView2_NavigationCompleted;
                    webView.CoreWebView2.NavigationCompleted += CoreWebView2_NavigationCompleted;
                    webView.CoreWebView2.Navigate(url);
                }
                // Later compose calls keep the loaded page and only change its route. An empty
                // value or {} means no route change.
                if (accesscount > 0 && RouteParams != "" && RouteParams != "{}")//this is for updating the task pane vue route on re-open (e.g. different email)
                {
                    changeRoute("mytaskpane", RouteParams);
                }
                accesscount++;
            }
        }

        /// <summary>
        /// Applies pending route parameters once after a successful load and then clears them. A
        /// failed load returns before clearing, so the parameters wait for a later completion.
        /// </summary>
        private void CoreWebView2_NavigationCompleted(object sender, CoreWebView2NavigationCompletedEventArgs e)
        {
            if (e != null && !e.IsSuccess)
            {
                return;
            }
            if (RouteParams != "")
                changeRoute("mytaskpane", RouteParams);
            RouteParams = "";
            webView.Visible = false;
            webView.Visible = true;
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it and exceptions from the script
        /// call do not reach them. It does nothing until CoreWebView2 exists.
        /// </summary>
        public async void InvokeScript(string MethodName, object[] args)
        {
            if (webView.CoreWebView2 != null)
            {
                logInfo("webBrowser1 InvokeScript MethodName:" + MethodName, false);
                string result = await webView.ExecuteScriptFunctionAsync(MethodName, args);
                LogScriptResult("InvokeScript(" + MethodName + ")", result);
                webView.Visible = false;
                webView.Visible = true;
                webView.Focus();
            }
        }

        private static void LogScriptResult(string context, string result)
        {
            if (string.IsNullOrEmpty(result) || result == "null")
            {
                return;
            }
            string truncated = result.Length > 1000 ? result.Substring(0, 1000) + "..." : result;
            logInfo(context + " result: " + truncated, true);
        }

        /// <summary>
        /// Tells window.vueAppInstance in the page to process its message queue; OpenURL calls it
        /// after the acm dialog closes.
        /// </summary>
        public void processMessageQ()
        {
            consolelog("processMessageQ START");
			logInfo("processMessageQ START", false);

            // insertScript is async void, so the lines below run as soon as the script has been
            // sent, not after it has finished.
            insertScript("window.vueAppInstance.processMessageQ();");

            webView.Visible = false;
            webView.Visible = true;
            webView.Focus();
			logInfo("processMessageQ END", false);
            consolelog("processMessageQ END");
        }

        /// <summary>
        /// Runs the given script in the page when CoreWebView2 exists. Empty code and a missing web
        /// view are skipped without notice.
        /// </summary>
        public  async void insertScript(string code)
        {
            consolelog("insertScript code task pane START:" + code);
            if (code == "")
            {
                return;
            }

            if (webView != null && webView.CoreWebView2 != null)
            {
                LogScriptResult("insertScript", await webView.ExecuteScriptAsync(code));
                consolelog("insertScript code END:");
            }
        }

        /// <summary>
        /// Builds the call to window.vueAppInstance.changeRoute. The name is wrapped in single
        /// quotes, while the params are inserted as raw script and must form a valid JavaScript
        /// expression such as a JSON object. Example: mytaskpane with {"id":1} gives
        /// window.vueAppInstance.changeRoute('mytaskpane',{"id":1});
        /// </summary>
        public void changeRoute(string name, string _params)
        {
            string routejs = "window.vueAppInstance.changeRoute('" + name + "'," + _params + ");";
            logInfo("OpenURL routejs:" + routejs, false);
            insertScript(routejs);
        }

        /// <summary>
        /// Stores the pane width in user settings and in the registry on every size change; a zero
        /// width is not stored.
        /// </summary>
        private void OutlookTaskPaneControl_SizeChanged(object sender, EventArgs e)
        {
            if (this.Size.Width > 0)
            {
                Settings.Default.taskpanewidth = this.Size.Width;
                Settings.Default.Save();
                RegistryHelper.SetRegistryValueToSystem("taskpanewidth", this.Size.Width.ToString());
            }
        }

        private int intErrorCount = 0;

        /// <summary>
        /// Ties logInfo to the LoggingMode setting.
        /// </summary>
        private static bool enableDebugging()
        {
            return AppSettings.LoggingMode;
        }

        /// <summary>
        /// isForce writes the entry regardless of LoggingMode; health, navigation and script-result
        /// events use it so they are always recorded.
        /// </summary>
        public static void logInfo(string val, bool isForce = false)
        {
            if (enableDebugging() || isForce)
            {
                logger.Info(val);
            }
        }

        /// <summary>
        /// Always logged, with the client version and the WebView2 runtime version in front. The
        /// runtime version is whatever AppConstants holds, as recorded by
        /// InitializeWebView2Scripts.
        /// </summary>
        public static void logError(string val)
        {
            logger.Error("Client version: " + Utils.CurrentVersion.ToString() + ", WebView2RuntimeVersion: " + AppConstants.WebView2RuntimeVersion + " - " + val);
        }

        /// <summary>
        /// Disposes the designer container when disposing; the base class disposes the child
        /// controls, the web view included.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: a 616 by 1018 horizontal split with the table and web view on top and
        /// the disabled console below. The constructor later sets console visibility and moves the
        /// web view into its host panel.
        /// </summary>
        private void InitializeComponent()
        {
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.webView = new LandaTro.WebView.WebView2();
            this.tbconsole = new System.Windows.Forms.TextBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.splitContainer1.Panel1.Controls.Add(this.tableLayoutPanel1);
            this.splitContainer1.Panel2.Controls.Add(this.tbconsole);
            this.splitContainer1.Panel2.Enabled = false;
            this.splitContainer1.Size = new System.Drawing.Size(616, 1018);
            this.splitContainer1.SplitterDistance = 775;
            this.splitContainer1.TabIndex = 3;
            // 
            // webView
            // 
            this.webView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webView.Location = new System.Drawing.Point(0, 0);
            this.webView.Margin = new System.Windows.Forms.Padding(0);
            this.webView.MinimumSize = new System.Drawing.Size(20, 20);
            this.webView.Name = "webView";
            this.webView.Size = new System.Drawing.Size(616, 775);
            this.webView.TabIndex = 1;
            // 
            // tbconsole
            // 
            this.tbconsole.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbconsole.Location = new System.Drawing.Point(0, 0);
            this.tbconsole.Multiline = true;
            this.tbconsole.Name = "tbconsole";
            this.tbconsole.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.tbconsole.Size = new System.Drawing.Size(616, 239);
            this.tbconsole.TabIndex = 3;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.webView, 0, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(594, 732);
            this.tableLayoutPanel1.TabIndex = 2;
            // 
            // OutlookTaskPaneControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Name = "OutlookTaskPaneControl";
            this.Size = new System.Drawing.Size(616, 1018);
            this.SizeChanged += new System.EventHandler(this.OutlookTaskPaneControl_SizeChanged);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.Panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
