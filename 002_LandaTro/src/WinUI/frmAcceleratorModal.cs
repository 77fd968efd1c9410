using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using LandaTro.helpers;
using LandaTro.WebView;
using Microsoft.Office.Interop.Outlook;

namespace LandaTro.WinUI
{
    /// <summary>
    /// The modal web dialog (ThisAddIn.acm) a CRM page opens with TS.popupCenter. It is reused:
    /// each opening calls init, sets MailItemToUse, OpenURL, then ShowDialog; after it closes the
    /// task pane processes the page's message queue.
    /// </summary>
    public class frmAcceleratorModal : Form
    {
        private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        public static ILog logger => _logger.Value;

        private LandaTro.WebView.WebView2 webView;
        private bool _webViewHostConfigured = false;
        private string _datastring = "";

        /// <summary>The mail item selected when the dialog was opened (may be null).</summary>
        public MailItem MailItemToUse;

        /// <summary>
        /// Host object "TS" of the dialog's page.
        /// </summary>
        [ClassInterface(ClassInterfaceType.AutoDual)]
        [ComVisible(true)]
        public class ScriptManager : BaseScriptManager
        {
            private frmAcceleratorModal mForm;

            public ScriptManager(frmAcceleratorModal _form, ILog plogger) : base(_form, plogger)
            {
                mForm = _form;
            }

            public override void consolelog(string msg)
            {
                frmAcceleratorModal.logInfo("MODAL WEB UI:" + msg);
            }

            /// <summary>The data string the opener passed (popupCenter's _datastring).</summary>
            public string getData()
            {
                return mForm._datastring;
            }

            /// <summary>Re-applies the filed category on the dialog's mail item.</summary>
            public bool showCategory(string sender, string expectedItemId)
            {
                frmAcceleratorModal.logInfo("Modal showCategory:" + sender);
                return InvokeOnOutlookThread(() => TryApplyFiledCategory(mForm.MailItemToUse, expectedItemId));
            }

            public void closeModal()
            {
                InvokeOnOutlookThread(() => { mForm.Close(); return true; });
            }
        }

        public frmAcceleratorModal()
        {
            webView = new LandaTro.WebView.WebView2();
            webView.Dock = DockStyle.Fill;
            webView.Name = "webView";
            Controls.Add(webView);
            ClientSize = new System.Drawing.Size(1000, 700);
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = Utils.GetTitle();
        }

        /// <summary>
        /// Starts a new opening: keeps the page data and makes sure the browser and its host
        /// object are ready.
        /// </summary>
        public void init(string _datastring)
        {
            this._datastring = _datastring ?? AppConstants.Empty;
            MailItemToUse = null;
            if (_webViewHostConfigured)
            {
                return;
            }
            if (!webView.TryEnsureCoreWebView2("Modal init", WebViewSurface.Modal))
            {
                logError("Modal WebView2 unavailable: " + WebViewHealth.LastReason);
                return;
            }
            webView.CoreWebView2.AddHostObjectToScript("TS", new ScriptManager(this, logger));
            _webViewHostConfigured = true;
        }

        /// <summary>
        /// Shows the page at url; urlname and _params are only logged.
        /// </summary>
        public void OpenURL(string urlname, string url, string _datastring, string _params)
        {
            logInfo("Modal OpenURL: " + urlname + " " + url + " params: " + _params);
            if (webView.CoreWebView2 == null)
            {
                logError("Modal OpenURL: WebView2 not initialized: " + url);
                return;
            }
            webView.CoreWebView2.Navigate(url);
        }

        public static void logInfo(string val, bool isForce = false)
        {
            if (AppSettings.LoggingMode || isForce)
            {
                logger.Info(val);
            }
        }

        public static void logError(string val)
        {
            logger.Error("Client version: " + Utils.CurrentVersion.ToString() + ", WebView2RuntimeVersion: " + AppConstants.WebView2RuntimeVersion + " - " + val);
        }
    }
}
