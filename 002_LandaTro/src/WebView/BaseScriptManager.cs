using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using LandaTro.helpers;
using Microsoft.Office.Interop.Outlook;

namespace LandaTro.WebView
{
    /// <summary>
    /// Common part of the host objects the CRM pages reach as "TS" (task pane and modal dialog).
    /// Calls may arrive off the UI thread, so Outlook objects are touched through
    /// InvokeOnOutlookThread.
    /// </summary>
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [ComVisible(true)]
    public class BaseScriptManager
    {
        private readonly Control mOwner;
        protected readonly ILog mLogger;

        public BaseScriptManager(Control owner, ILog plogger)
        {
            mOwner = owner;
            mLogger = plogger;
        }

        public virtual void consolelog(string msg)
        {
            mLogger.Info("WEB UI:" + msg);
        }

        /// <summary>
        /// Runs the function on the thread that owns the hosting control (Outlook's UI thread).
        /// </summary>
        protected T InvokeOnOutlookThread<T>(Func<T> func)
        {
            if (mOwner != null && mOwner.InvokeRequired)
            {
                return (T)mOwner.Invoke(func);
            }
            return func();
        }

        /// <summary>
        /// Puts the category named by the item's "CRM Status" property (written when the item was
        /// filed) back on the item and saves it. False when the item is not the expected one, has
        /// no such property or already carries the category.
        /// </summary>
        protected bool TryApplyFiledCategory(MailItem mailItem, string expectedItemId)
        {
            if (mailItem == null)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(expectedItemId) && mailItem.EntryID != expectedItemId)
            {
                return false;
            }

            UserProperty status = mailItem.UserProperties.Find(OutlookCategoryHelper.CrmStatusPropertyName, true);
            string categoryName = status == null ? null : Convert.ToString(status.Value);
            if (string.IsNullOrWhiteSpace(categoryName))
            {
                mLogger.Info("TryApplyFiledCategory: no " + OutlookCategoryHelper.CrmStatusPropertyName + " on item");
                return false;
            }
            return OutlookCategoryHelper.TryApplyCategory(mailItem, categoryName, OlCategoryColor.olCategoryColorGreen, true);
        }
    }
}
