/*
 * Supplies the Office ribbon callbacks for the Outlook explorer, mail compose and appointment
 * windows. GetCustomUI returns ribbon XML read from embedded resources, and the other callbacks
 * return labels from localized strings, images converted to IPictureDisp, and visibility from
 * AccType and AppSettings flags. Clicks are passed to ParentObj, the add-in object given to the
 * constructor. The IRibbonUI references stored by the two onLoad callbacks are what later
 * InvalidateControl calls use, so Office asks again for the state of buttons whose conditions have
 * changed. LogError and LogErrorWebhook add error text to static AppConstants fields and turn on
 * the matching error buttons.
 */
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static LandaTro.helpers.AppConstants;
using stdole;
using LandaTro.Helpers;
using LandaTro.helpers;
using static LandaTro.helpers.Utils;

namespace LandaTro.Ribbon
{
    [ComVisible(true)]
    public partial class MainRibbonHandler : IRibbonExtensibility
    {
        #region Constructors

        /// <summary>
        /// Keeps the add-in instance so click and state callbacks can pass work to it; Office finds
        /// these public callbacks by name through COM, which is why the class is ComVisible.
        /// </summary>
        public MainRibbonHandler(ThisAddIn thisAddIn)
        {
            ParentObj = thisAddIn;
        }

        #endregion

        #region Member Variables

        /// <summary>
        /// Explorer ribbon, set in OnLoadExplorer and null until Office calls it; LogError checks
        /// for null before invalidating, but btnError_Click and chkUiVisible_Click do not.
        /// </summary>
        public IRibbonUI AppRibbon;
        /// <summary>
        /// Compose ribbon, set in OnLoadInspectorCompose; only InvalidateUpdateAvailable uses it,
        /// with a null-conditional call.
        /// </summary>
        public IRibbonUI InsRibbon;

        #endregion

        #region IRibbonExtensibility Members
        /// <summary>
        /// Ribbon image callbacks return IPictureDisp, so each button bitmap is converted through
        /// PictureDispConverter.
        /// </summary>
        public IPictureDisp btnGroup_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(helpers.Utils.GetAcceleratorButtonImg());
        }

        public string btnGroup_GetLabel(IRibbonControl control)
        {
            return Properties.strings.ZalnoFen;
        }

        public void OnLoadExplorer(IRibbonUI ribbonUI)
        {
            AppRibbon = ribbonUI;
        }

        public void OnLoadInspectorCompose(IRibbonUI ribbonUI)
        {
            InsRibbon = ribbonUI;
        }

        /// <summary>
        /// This method is used to get the status of the button (on/off or true/false) for “Show Accelerator sidebar” control. 
        /// </summary>
        public bool btnShow_isPressed(IRibbonControl control)
        {
            // The toggle's pressed state comes from the real task pane visibility, so the button
            // matches the pane even when the pane was changed some other way.
            return ParentObj.isTaskPaneVisible();
        }

        /// <summary>
        /// Toggles the visibility of the task pane (sidebar) in the active explorer window
        /// </summary>
        /// <param name="control">The UI control that triggered the event</param>
        /// <param name="isPressed">Boolean value indicating whether the sidebar should be shown or hidden</param>
        public void btnShow_Click(IRibbonControl control, bool isPressed)
        {
            // isPressed is the toggle's new state after the click, and ParentObj shows or hides
            // the pane to match it.
            ParentObj.ToggleTaskPane_onExplorer(isPressed);
        }

        public string btnShow_GetLabel(IRibbonControl control)
        {
            return Utils.GetTitle();
        }

        public IPictureDisp btnShow_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetAcceleratorButtonImg());
        }

        public void btnSave_Click(IRibbonControl control)
        {
            ParentObj.SaveEmail();
        }

        public string btnSave_GetLabel(IRibbonControl control)
        {
            return Properties.strings.SaveEmail;
        }

        public IPictureDisp btnSave_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetSaveEmailButtonImg());
        }

        public void btnSettings_Click(IRibbonControl control)
        {
            // The settings form is modal, so this callback does not return until the dialog
            // closes.
            var form = new WinUI.frmSettings(ParentObj);
            form.ShowDialog();
        }

        public string btnSettings_GetLabel(IRibbonControl control)
        {
            return Properties.strings.settings;
        }

        public IPictureDisp btnSettings_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetSettingsButtonImg());
        }

        /// <summary>
        /// Gets the image to be displayed for the group control
        /// </summary>
        /// <param name="control">The ribbon control that the group will be associated with</param>
        /// <returns>The image to be displayed for the group control</returns>
        public IPictureDisp btnGroupEM_GetImage(IRibbonControl control)
        {
            // A new Bitmap is made from the resource on every call, unlike the other images, which
            // come from Utils helpers.
            return PictureDispConverter.ToIPictureDisp(new System.Drawing.Bitmap(Properties.Resources.accelerator));
        }
        /// <summary>
        /// Gets the group label to associate ribbon with label
        /// </summary>
        /// <param name="control">control in main ribbon as button or dropdown</param>
        /// <returns>group label</returns>
        public string btnGroupEM_GetLabel(IRibbonControl control)
        {
            return Properties.strings.ZalnoFen;
        }

        /// <summary>
        /// Returns the label for the btnPromptandSend control
        /// </summary>
        /// <param name="control">The IRibbonControl control</param>
        /// <returns>Prompt And Send</returns>
        public string btnPromptandSend_GetLabel(IRibbonControl control)
        {
            return Properties.strings.PromptandSend;
        }

        public void btnCustomSendAndFile_Click(IRibbonControl control)
        {
            // Any exception in the checks, the queueing or the send is caught and goes to
            // LogError, which makes the Errors button visible.
            try
            {
                // The flag is set before the checks, so it stays true even when one of the checks
                // below ends the click early.
                LandaTro.helpers.AppConstants.SendPerformed = true;
                // Without any store the user gets a message and nothing is queued or sent.
                if (ParentObj.storeCount == 0)
                {
                    MessageBox.Show(Properties.strings.StoreIssue);
                    return;
                }

                // An empty instance settings list means no connection yet, so the mail is neither
                // filed nor sent.
                if (ParentObj.instanceSettingsList.Count == 0)
                {
                    MessageBox.Show(Properties.strings.ConnectFirst);
                    return;
                }
                object Item = null;
                // Only a MailItem in the active inspector is used; with no inspector or another
                // item type, Item stays null and the click does nothing more.
                Inspector inspector = Globals.ThisAddIn.Application.ActiveInspector();
                if (inspector != null && inspector.CurrentItem is MailItem)
                {
                    Item = inspector.CurrentItem;
                }

                if (Item != null)
                {
                    // The mail is sent only when QueueToFile returns true; on false it stays open
                    // and unsent.
                    if (ParentObj.QueueToFile(Item, false, false))
                    {
                        (Item as _MailItem).Send();
                        // After a successful send, both fields of the shared ActiveContext are
                        // reset to empty strings.
                        LandaTro.helpers.Utils.ActiveContext.entity = "";
                        LandaTro.helpers.Utils.ActiveContext.entityid = "";
                    }
                }

            }
            catch (System.Exception ex)
            {
                // The stack trace goes through ExcludeFilePath before it is added to the error
                // text.
                LogError("ERROR:btnCustomSendAndFile_Click: " + ex.Message + " StackTrace : " +
                   Utils.ExcludeFilePath(ex.StackTrace));
            }
        }

        #region Email
        /// <summary>
        /// Unlike send-and-file, this goes on without a connection: it only closes the explorer
        /// task pane first and then always calls PromptandSendClick.
        /// </summary>
        public void btnPromptandSend_Click(IRibbonControl control)
        {
            LandaTro.helpers.AppConstants.SendPerformed = true;
            if (ParentObj.instanceSettingsList.Count == 0)
                ParentObj.ToggleTaskPane_onExplorer(false);
            ParentObj.PromptandSendClick(false);
        }

        /// <summary>
        /// Returns the Send And File button Label
        /// </summary>
        public string btnCustomSendAndFile_GetLabel(IRibbonControl control)
        {
            return Properties.strings.SendAndFile;
        }

        /// <summary>
        /// Gets the image for the Promptand Send email message button
        /// </summary>
        public IPictureDisp btnPromptandSend_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetSendAndPromptButtonImg());
        }

        public IPictureDisp btnCustomSendAndFile_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetSendOnlyButtonImg());
        }

        public void btnCustomTO_Click(IRibbonControl control)
        {
            // Email and appointment windows use the same address book call; only the second
            // argument differs.
            ParentObj.getCRMAddressBook(control, "email");
        }

        public void btnCustomTO_Appt_Click(IRibbonControl control)
        {
            // Same handler as btnCustomTO_Click, with "appointment" in place of "email".
            ParentObj.getCRMAddressBook(control, "appointment");
        }

        public string btnCustomTO_GetLabel(IRibbonControl control)
        {
            return Properties.strings.AddressBook;
        }

        public IPictureDisp btnCustomTO_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetAddressBookButtonImg());
        }

        public void btnCustomGlobalDocs_Click(IRibbonControl control)
        {
            ParentObj.getDocuments(control);
        }

        public string btnCustomGlobalDocs_GetLabel(IRibbonControl control)
        {
            return Properties.strings.SharedDocuments;
        }

        public IPictureDisp btnCustomGlobalDocs_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetSharedDocumentsButtonImg());
        }

        public string Template_group_GetLabel(IRibbonControl control)
        {
            return Properties.strings.EmailTemplates;
        }

        public void TemplateMenu_Click(IRibbonControl control)
        {
            ParentObj.getEmailTemplates(control);
        }

        public string TemplateMenu_GetLabel(IRibbonControl control)
        {
            return Properties.strings.EmailTemplates;
        }

        public string TemplateMenu_GetScreentip(IRibbonControl control)
        {
            return Properties.strings.Accelerator;
        }

        public string TemplateMenu_GetSupertip(IRibbonControl control)
        {
            // The supertip is an empty string, so only the screentip text is shown.
            return "";
        }

        public IPictureDisp TemplateMenu_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetEmailTemplatesButtonImg());
        }

        public IPictureDisp GetTemplateMenuItems_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(Utils.GetEmailTemplatesButtonImg());
        }

        public bool btnShowItem_isPressed(IRibbonControl control)
        {
            // The inspector version passes the control along, while the explorer version takes no
            // argument, so the state is found through the control.
            return ParentObj.isTaskPaneVisible_onInspector(control);
        }

        public void btnShowItem_Click(IRibbonControl control, bool isPressed)
        {
            ParentObj.ToggleTaskPane_onInspector(control, isPressed);
        }

        public bool btnAddToCRM_isPressed(IRibbonControl control)
        {
            return ParentObj.isAddToCRMFlagSet(control);
        }

        public void btnAddToCRM_Click(IRibbonControl control, bool isPressed)
        {
            // isPressed is the toggle's new state and is passed on together with the control that
            // raised it.
            ParentObj.TogglebtnAddToCRM_Click(control, isPressed);
        }

        public IPictureDisp btnAddToCRM_GetImage(IRibbonControl control)
        {
            return PictureDispConverter.ToIPictureDisp(new System.Drawing.Bitmap(Properties.Resources.addtocrm));

        }

        public string btnAddToCRM_GetLabel(IRibbonControl control)
        {
            return Properties.strings.AddtoCRM;
        }

        #endregion

        #region ProjectEmail
        public bool btnAddToCRM_isVisible(IRibbonControl control)
        {
            // Shown only when AccType is neither Sage300 nor Plus and EnableCalendarLink is true;
            // for example Lite with the link enabled is visible, and Plus is always hidden.
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Plus
                || !LandaTro.helpers.AppSettings.EnableCalendarLink);
        }
        #endregion

        public bool btnShowItem_isVisible(IRibbonControl control)
        {
            // Hidden for the Lite and Sage300 types; the same rule is repeated in several
            // visibility callbacks below.
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300);
        }

        public string btnError_GetLabel(IRibbonControl control)
        {
            return Properties.strings.Errors;
        }

        public string btnWebhookError_GetLabel(IRibbonControl control)
        {
            return Properties.strings.WebhookErrors;
        }

        public bool btnError_isVisible(IRibbonControl control)
        {
            // Stays hidden until LogError first sets IsErrorExist.
            return LandaTro.helpers.AppConstants.IsErrorExist;
        }

        public bool groupTS_isVisible(IRibbonControl control)
        {
            return LandaTro.helpers.AppSettings.UiVisible;
        }

        #region Custom buttons visibility controls
        public bool btnCustomFileAndSend_isVisible(IRibbonControl control)
        {
            // Same rule as the other custom buttons, with one more condition: the
            // HideSendAndSaveButton setting also hides it.
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300
                || LandaTro.helpers.AppSettings.HideSendAndSaveButton);
        }

        public bool btnPromptandSendPrompt_isVisible(IRibbonControl control)
        {
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300);
        }

        public bool btnCustomTO_isVisible(IRibbonControl control)
        {
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300);
        }

        public bool btnCustomGlobalDocs_isVisible(IRibbonControl control)
        {
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300);
        }

        public bool TemplateMenu_isVisible(IRibbonControl control)
        {
            return !(LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Lite
                || LandaTro.helpers.AppConstants.AccType == LandaTro.helpers.AcceleratorType.Sage300);
        }

        public bool btnWebhookError_isVisible(IRibbonControl control)
        {
            return LandaTro.helpers.AppConstants.IsWebhookErrorExist;
        }
        #endregion

        public void btnError_Click(IRibbonControl control)
        {
            var form = new WinUI.frmErrors();
            // On OK, invalidating makes Office call btnError_isVisible again, so the button
            // follows whatever IsErrorExist now holds.
            if (form.ShowDialog() == DialogResult.OK)
                AppRibbon.InvalidateControl("btnError");
        }

        public void btnWebhookError_Click(IRibbonControl control)
        {
            // The webhook error button opens the same frmErrors form as the general error button.
            var form = new WinUI.frmErrors();
            if (form.ShowDialog() == DialogResult.OK)
                AppRibbon.InvalidateControl("btnWebhookError");
        }

        public void btnUpdateAvailable_Click(IRibbonControl control)
        {
            ParentObj.UpdateLinkClicked();
        }

        public string btnUpdateAvailable_GetLabel(IRibbonControl control)
        {
            return Properties.strings.UpdateAvailable;
        }

        public bool btnUpdateAvailable_isVisible(IRibbonControl control)
        {
            // With update checks off and test mode off it is hidden at once; for example, test
            // mode on shows it only if ShouldShowUpdateNotification is also true.
            if (!(LandaTro.helpers.AppSettings.CheckNewVersionOfAddin || LandaTro.helpers.Utils.IsUpdateNotificationTestMode))
                return false;

            return (LandaTro.helpers.Utils.IsUpdateNotificationTestMode || LandaTro.helpers.Utils.IsNewVersionAvailable) && LandaTro.helpers.Utils.ShouldShowUpdateNotification;
        }

        /// <summary>
        /// Both ribbons are invalidated, each guarded with ?. because either may not have loaded
        /// yet.
        /// </summary>
        public void InvalidateUpdateAvailable()
        {
            AppRibbon?.InvalidateControl("btnUpdateAvailable");
            InsRibbon?.InvalidateControl("btnUpdateAvailable");
        }

        public bool btnSave_isVisible(IRibbonControl control)
        {
            return LandaTro.helpers.AppConstants.AccType != AcceleratorType.Sage300;
        }

        public bool btnGroup_isVisible(IRibbonControl control)
        {
            // The group is hidden in windows whose caption starts with AppConstants.Calendar, and
            // also whenever UiVisible is false.
            var explorer = control.Context as Explorer;
            return !explorer.Caption.StartsWith(AppConstants.Calendar) && LandaTro.helpers.AppSettings.UiVisible;
        }

        public string chkUiVisible_GetLabel(IRibbonControl control)
        {
            return "UI Visible";
        }

        /// <summary>
        /// The setting is changed first; the group and the tab are then invalidated so their
        /// visibility callbacks read the new value.
        /// </summary>
        public void chkUiVisible_Click(IRibbonControl control, bool isPressed)
        {
            LandaTro.helpers.AppSettings.UiVisible = isPressed;
            AppRibbon.InvalidateControl("TSMailGroup");
            AppRibbon.InvalidateControl("CustomTab");
            // Turning the UI on also shows a message asking the user to restart Outlook.
            if (LandaTro.helpers.AppSettings.UiVisible)
                MessageBox.Show(Properties.strings.RestartOutlookToEnableAddinMsg);
        }

        /// <summary>
        /// The checkbox's pressed state is the current UiVisible setting.
        /// </summary>
        public bool chkPressed(IRibbonControl control)
        {
            return LandaTro.helpers.AppSettings.UiVisible;
        }
        #endregion
        /// <summary>
        /// Office asks for XML once per ribbon ID; any ID not listed gets an empty string.
        /// </summary>
        public string GetCustomUI(string ribbonID)
        {
            switch (ribbonID)
            {
                case "Microsoft.Outlook.Mail.Compose":
                    {
                        return GetResourceText("LandaTro.Ribbon.EmailMessageRibbon.xml");
                    }
                case "Microsoft.Outlook.Explorer":
                    {
                        return GetResourceText("LandaTro.Ribbon.MainRibbon.xml");
                    }
                case "Microsoft.Outlook.Appointment":
                    {
                        return GetResourceText("LandaTro.Ribbon.ApptRibbon.xml");
                    }
                default:
                    {
                        return string.Empty;
                    }
            }
        }
        #region Helpers
        /// <summary>
        /// gets the data from the embedded resource.
        /// </summary>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns></returns>
        private static string GetResourceText(string resourceName)
        {
            // The resource names are scanned with an ordinal, case-insensitive compare, and the
            // text of the first match is returned.
            Assembly asm = Assembly.GetExecutingAssembly();

            var resourceNames = asm.GetManifestResourceNames();
            for (int i = 0; i < resourceNames.Length; ++i)
            {
                if (string.Compare(resourceName, resourceNames[i], StringComparison.OrdinalIgnoreCase) == 0)
                {
                    // The resource name must carry the full namespace path, such as
                    // "LandaTro.Ribbon.MainRibbon.xml", to match.
                    using (StreamReader resourceReader = new StreamReader(asm.GetManifestResourceStream(resourceNames[i])))
                    {
                        if (resourceReader != null)
                        {
                            return resourceReader.ReadToEnd();
                        }
                    }
                }
            }
            // Reached only when no manifest resource name matches.
            return null;
        }

        public void LogError(string error)
        {
            // The first error sets the flag, writes a header with the client, WebView2 and Edge
            // versions, and invalidates btnError so the button appears.
            if (!LandaTro.helpers.AppConstants.IsErrorExist)
            {
                LandaTro.helpers.AppConstants.IsErrorExist = true;
                LandaTro.helpers.AppConstants.ErrorsDetail =
                    "Client version: " + Utils.CurrentVersion.ToString() + Environment.NewLine +
                    "WebView2RuntimeVersion: " + WebView2RuntimeVersion + Environment.NewLine +
                    "MicrosoftEdgeVersion: " + MicrosoftEdgeVersion + Environment.NewLine;
                if (AppRibbon != null)
                {
                    AppRibbon.InvalidateControl("btnError");
                }
            }
            // Each error is added on its own line; for example, two calls give the header followed
            // by both messages, because the flag keeps the header from being written twice.
            LandaTro.helpers.AppConstants.ErrorsDetail += error + Environment.NewLine;
        }

        public void LogErrorWebhook(string error)
        {
            // Works like LogError but writes no version header; the first error only sets the flag
            // and shows the webhook error button.
            if (!LandaTro.helpers.AppConstants.IsWebhookErrorExist)
            {
                LandaTro.helpers.AppConstants.IsWebhookErrorExist = true;
                if (AppRibbon != null)
                {
                    AppRibbon.InvalidateControl("btnWebhookError");
                }
            }
            LandaTro.helpers.AppConstants.WebhookErrorsDetail += error + Environment.NewLine;
        }

        #endregion
    }
}
