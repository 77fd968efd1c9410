/*
 * Static helpers that turn an exception and a caller-supplied context string into one message,
 * then record it. Each Handle method builds the message and appends a file name or URL when one is
 * given and non-empty. It logs the message, then logs the stack trace after passing it through
 * Utils.ExcludeFilePath. Last, it forwards the same message to the ribbon handler's LogError. The
 * only shared state is the logger, so the methods can be called in any order. SafeReleaseComObject
 * differs: it skips null and reports failures to the logger only.
 */
using System;
using System.Reflection;
using log4net;
using LandaTro.helpers;
using System.Runtime.InteropServices;

namespace LandaTro.WinUI
{
    /// <summary>
    /// Centralized error handling service for the Outlook AddIn
    /// </summary>
    public static class ErrorHandler
    {
        /// <summary>
        /// One logger, created by the static initializer and named after ErrorHandler itself,
        /// serves every method in the class.
        /// </summary>
        private static readonly ILog logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Handles WebView2-related exceptions
        /// </summary>
        public static void HandleWebView2Error(Exception ex, string context)
        {
            string errorMessage = $"WebView2 error in {context}: {ex.Message}";
            logger.Error(errorMessage);
            // StackTrace is null for an exception that was never thrown; the check keeps null away
            // from Utils.ExcludeFilePath, and the interpolation then leaves the tail of the line
            // empty.
            logger.Error($"WebView2 error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            // Update ribbon logging
            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }

        /// <summary>
        /// Handles COM-related exceptions
        /// </summary>
        public static void HandleCOMError(Exception ex, string context)
        {
            string errorMessage = $"COM error in {context}: {ex.Message}";
            logger.Error(errorMessage);
            logger.Error($"COM error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            // The ribbon call comes after both log writes and swallows every exception, so the
            // error is already logged even when the add-in or its ribbon handler is not available,
            // and the caller never sees a second exception.
            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }

        /// <summary>
        /// Handles file operation errors
        /// </summary>
        public static void HandleFileError(Exception ex, string context, string filePath = null)
        {
            string errorMessage = $"File operation error in {context}: {ex.Message}";
            // An empty or null path adds nothing; filePath "a.txt" turns "File operation error in
            // X: msg" into "File operation error in X: msg (File: a.txt)".
            if (!string.IsNullOrEmpty(filePath))
            {
                errorMessage += $" (File: {filePath})";
            }
            logger.Error(errorMessage);
            logger.Error($"File error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }

        /// <summary>
        /// Handles network/HTTP errors
        /// </summary>
        public static void HandleNetworkError(Exception ex, string context, string url = null)
        {
            string errorMessage = $"Network error in {context}: {ex.Message}";
            // Same rule as for file paths: the URL is appended only when it is non-empty.
            if (!string.IsNullOrEmpty(url))
            {
                errorMessage += $" (URL: {url})";
            }
            logger.Error(errorMessage);
            logger.Error($"Network error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }

        /// <summary>
        /// Handles general exceptions
        /// </summary>
        public static void HandleGeneralError(Exception ex, string context)
        {
            string errorMessage = $"General error in {context}: {ex.Message}";
            logger.Error(errorMessage);
            logger.Error($"General error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }
        /// <summary>
        /// Safely releases COM objects with proper exception handling
        /// </summary>
        public static void SafeReleaseComObject(object comObject, string context = null)
        {
            if (comObject != null)
            {
                // Marshal.ReleaseComObject throws for an object that is not a COM wrapper; the
                // catch turns that into a log entry so cleanup code can keep going.
                try
                {
                    Marshal.ReleaseComObject(comObject);
                }
                catch (Exception ex)
                {
                    // A null context is logged as "unknown context". This failure goes only to the
                    // logger, never to the ribbon.
                    string errorMessage = $"Failed to release COM object in {context ?? "unknown context"}: {ex.Message}";
                    logger.Error(errorMessage);
                }
            }
        }

        /// <summary>
        /// Logs a WebView2 navigation error with URL context
        /// </summary>
        public static void HandleNavigationError(Exception ex, string url, string context)
        {
            // Unlike HandleNetworkError, the URL part is always added, so a null url leaves "(URL:
            // )" in the message.
            string errorMessage = $"Navigation error in {context}: {ex.Message} (URL: {url})";
            logger.Error(errorMessage);
            logger.Error($"Navigation error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }

        /// <summary>
        /// Logs an attachment-specific error
        /// </summary>
        public static void HandleAttachmentError(Exception ex, string context, string fileName = null)
        {
            string errorMessage = $"Attachment processing error in {context}: {ex.Message}";
            // The name is appended only when it is non-empty, as in HandleFileError.
            if (!string.IsNullOrEmpty(fileName))
            {
                errorMessage += $" (File: {fileName})";
            }
            logger.Error(errorMessage);
            logger.Error($"Attachment error stack trace: {(ex.StackTrace == null ? null : Utils.ExcludeFilePath(ex.StackTrace))}");

            try { Globals.ThisAddIn.MainRibbonHandler.LogError(errorMessage); } catch { }

        }
    }
}
