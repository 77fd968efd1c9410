/*
 * Keeps a process-wide record, guarded by one lock, of whether WebView2 initialization last
 * succeeded or failed, with the failure reason and context. It also keeps a separate failure latch
 * for the task-pane and modal surfaces. Hosts check CanAttemptInitialization before creating
 * WebView2 and then report MarkReady or MarkUnavailable. ResetForRetry clears one surface's latch
 * and returns the shared state to Unknown, and the parameterless overloads all act on the task
 * pane.
 */
using LandaTro.helpers;

namespace LandaTro.WebView
{
    /// <summary>
    /// Whether WebView2 can be used after initialization has been attempted.
    /// </summary>
    public enum WebViewHealthState
    {
        /// <summary>
        /// Holds before the first report and again after each retry reset.
        /// </summary>
        Unknown,
        Ready,
        Unavailable
    }

    /// <summary>
    /// Shared failure state for taskpane and modal WebView2 hosts.
    /// </summary>
    public static class WebViewHealth
    {
        private static readonly object Sync = new object();
        private static WebViewHealthState _state = WebViewHealthState.Unknown;
        private static string _lastReason = AppConstants.Empty;
        private static string _lastContext = AppConstants.Empty;

        // Task-pane and modal WebView2 hosts each track their own
        // runtime-level init failure separately.
        private static bool _taskPaneFailureLatched;
        private static bool _modalFailureLatched;

        public static WebViewHealthState State
        {
            get { lock (Sync) { return _state; } }
        }

        public static string LastReason
        {
            get { lock (Sync) { return _lastReason; } }
        }

        public static bool IsWebViewUsable
        {
            // True only after a success that no later failure has replaced.
            get { lock (Sync) { return _state == WebViewHealthState.Ready; } }
        }

        /// <summary>
        /// Whether the given surface should be allowed to attempt WebView2
        /// initialization. True until that surface latches a runtime-level
        /// failure via MarkUnavailable.
        /// </summary>
        public static bool CanAttemptInitialization(WebViewSurface surface)
        {
            // Any surface other than TaskPane reads the modal latch.
            lock (Sync) { return surface == WebViewSurface.TaskPane ? !_taskPaneFailureLatched : !_modalFailureLatched; }
        }

        public static void MarkReady(WebViewSurface surface)
        {
            lock (Sync)
            {
                // The state is shared, so the latest report wins. A modal success after a
                // task-pane failure reads as Ready while the task-pane latch stays set.
                _state = WebViewHealthState.Ready;
                if (surface == WebViewSurface.TaskPane) _taskPaneFailureLatched = false;
                else _modalFailureLatched = false;
                _lastReason = AppConstants.Empty;
            }
        }

        public static void MarkReady()
        {
            MarkReady(WebViewSurface.TaskPane);
        }

        public static void MarkUnavailable(string reason, string context, WebViewSurface surface)
        {
            lock (Sync)
            {
                _state = WebViewHealthState.Unavailable;
                if (surface == WebViewSurface.TaskPane) _taskPaneFailureLatched = true;
                else _modalFailureLatched = true;
                // A null reason or context is stored as AppConstants.Empty.
                _lastReason = reason ?? AppConstants.Empty;
                _lastContext = context ?? AppConstants.Empty;
            }

            WebView2.logger.Info($"WebViewHealth: Unavailable ({surface}) — {_lastReason} (context: {_lastContext})");
        }

        public static void MarkUnavailable(string reason, string context)
        {
            MarkUnavailable(reason, context, WebViewSurface.TaskPane);
        }

        /// <summary>
        /// User-initiated retry: clears the latched failure flag for the
        /// given surface and resets the shared health state so the next
        /// WebView2 creation is allowed to attempt initialization again.
        /// </summary>
        public static void ResetForRetry(WebViewSurface surface)
        {
            lock (Sync)
            {
                if (surface == WebViewSurface.TaskPane) _taskPaneFailureLatched = false;
                else _modalFailureLatched = false;

                // The state returns to Unknown even while the other surface's latch is still set.
                _state = WebViewHealthState.Unknown;
                _lastReason = AppConstants.Empty;
                _lastContext = AppConstants.Empty;
            }

            WebView2.logger.Info($"WebViewHealth: reset for user retry ({surface})");
        }

        public static void ResetForRetry()
        {
            ResetForRetry(WebViewSurface.TaskPane);
        }
    }
}
