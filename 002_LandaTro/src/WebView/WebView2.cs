/*
 * A WinForms WebView2 control that sets up its browser core, cleans its user agent, and lets
 * synchronous callers wait for that async setup while still pumping UI messages.
 * asyncInitializeWebView gets an environment, ensures the core and applies its settings, and
 * retries once after an invalid-state COM error. TryEnsureCoreWebView2 starts that task and spins
 * the UI thread until the task ends or the timeout passes, reporting each outcome per surface to
 * WebViewHealth. _initInProgress and _initTask are shared between the outer attempt and any
 * reentrant call made while DoEvents is pumping.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using log4net;
using System.Windows.Forms;
using System.Diagnostics;
using LandaTro.helpers;

namespace LandaTro.WebView
{
    public class WebView2 : Microsoft.Web.WebView2.WinForms.WebView2
    {
        /// <summary>
        /// Lazy defers creating the logger until the first message is written.
        /// </summary>
        private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
        private const int DefaultInitializationTimeoutMs = 15000;
        /// <summary>
        /// Static, so all instances share it; it stays empty until some instance initializes with a
        /// non-empty cleaned user agent, and each later success overwrites it.
        /// </summary>
        private static string _defaultUserAgent = "";
        /// <summary>
        /// This is the HRESULT the retry path logs as invalid state; unchecked is needed because
        /// the unsigned value exceeds int.MaxValue.
        /// </summary>
        private const int InvalidStateHResult = unchecked((int)0x8007139F);
        /// <summary>
        /// Two attempts means at most one retry, and only for the invalid-state error.
        /// </summary>
        private const int MaxInitAttempts = 2;
        private const int InvalidStateRetryDelayMs = 500;

        /// <summary>
        /// Set and cleared only by TryEnsureCoreWebView2; a reentrant call reads it while the outer
        /// call is pumping messages on the same UI thread.
        /// </summary>
        private bool _initInProgress;
        private Task _initTask;

        public static string DefaultUserAgent
        {
            get { return _defaultUserAgent; }
        }

        public static ILog logger
        {
            get { return _logger.Value; }
        }

        public WebView2() : base() { }

        public async Task asyncInitializeWebView()
        {
            // Once the core exists, further calls do nothing, so callers may invoke this
            // repeatedly.
            if (CoreWebView2 != null) return;

            logInfo("asyncInitializeWebView start", true);
            Trace.WriteLine("[LannoRix WebView2] asyncInitializeWebView start");

            WebViewCompatRepair.TryRepairLayers();

            Exception lastException = null;

            for (int attempt = 1; attempt <= MaxInitAttempts; attempt++)
            {
                try
                {
                    var env = await WebView2EnvironmentManager.GetOrCreateEnvironmentAsync();
                    await EnsureCoreWebView2Async(env);
                    if (CoreWebView2 != null)
                    {
                        CoreWebView2.Settings.IsGeneralAutofillEnabled = false;

                        string currentUA = CoreWebView2.Settings.UserAgent;
                        string cleaned = currentUA;

                        if (!string.IsNullOrEmpty(currentUA))
                        {
                            // Example: "A Edg/B" is cut at the space before "Edg/", leaving "A";
                            // if the token is absent the agent is kept whole.
                            int edgIdx = currentUA.IndexOf(" Edg/", StringComparison.OrdinalIgnoreCase);
                            if (edgIdx >= 0)
                            {
                                cleaned = currentUA.Substring(0, edgIdx);
                            }
                        }

                        // An empty agent leaves the previous shared default unchanged.
                        if (!string.IsNullOrEmpty(cleaned))
                        {
                            _defaultUserAgent = cleaned;
                        }

                        // A configured agent wins; otherwise the cleaned agent is written back, so
                        // the control reports it without the Edg token.
                        string settingUA = LandaTro.helpers.AppSettings.UserAgent;
                        if (!string.IsNullOrEmpty(settingUA))
                        {
                            CoreWebView2.Settings.UserAgent = settingUA;
                        }
                        else
                        {
                            CoreWebView2.Settings.UserAgent = cleaned;
                        }
                    }

                    // Also reached when CoreWebView2 is still null after the ensure call; settings
                    // are then skipped and TryEnsureCoreWebView2 handles the null case.
                    logInfo("asyncInitializeWebView end", true);
                    Trace.WriteLine("[LannoRix WebView2] asyncInitializeWebView end");
                    return;
                }
                catch (Exception ex)
                {
                    lastException = ex;
                    logInfo($"asyncInitializeWebView failed (attempt {attempt}): {ex.Message}", true);
                    Trace.WriteLine($"[LannoRix WebView2] asyncInitializeWebView failed: {ex}");

                    // Only an invalid-state error on the first attempt leads to a retry; any other
                    // error, or a second failure, is rethrown with its original stack.
                    if (!IsInvalidStateError(ex) || attempt >= MaxInitAttempts)
                    {
                        throw;
                    }

                    logInfo("asyncInitializeWebView: invalid state (0x8007139F), repairing AppCompat Layers and retrying...", true);
                    WebViewCompatRepair.TryRepairLayers();
                    // The environment manager is reset before the next attempt calls
                    // GetOrCreateEnvironmentAsync again, after a short delay.
                    WebView2EnvironmentManager.ResetEnvironment();
                    await Task.Delay(InvalidStateRetryDelayMs);
                }
            }

            if (lastException != null)
            {
                throw lastException;
            }
        }

        private static bool IsInvalidStateError(Exception ex)
        {
            // Walks the InnerException chain so a COM error that has been wrapped by another
            // exception still matches.
            for (Exception current = ex; current != null; current = current.InnerException)
            {
                if (current is COMException comEx && comEx.HResult == InvalidStateHResult)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Starts no initialization itself; it only polls, and pumping messages lets continuations
        /// queued on the UI thread run. The timeout is checked after each sleep, so the real wait
        /// can run slightly past timeoutMs.
        /// </summary>
        public bool WaitForInitialization(int timeoutMs = DefaultInitializationTimeoutMs)
        {
            logInfo("WebView2.CoreWebView2 WaitForInitialization", true);
            Stopwatch sw = Stopwatch.StartNew();
            while (CoreWebView2 == null)
            {
                Thread.Sleep(25);
                Application.DoEvents();

                if (sw.ElapsedMilliseconds > timeoutMs)
                {
                    logInfo(string.Format("WebView2.CoreWebView2 WaitForInitialization timeout after {0} ms", timeoutMs), true);
                    return false;
                }
            }

            CoreWebView2.Settings.IsGeneralAutofillEnabled = false;

            logInfo(string.Format("WebView2.CoreWebView2 is successfully initialized in {0} milliseconds", sw.ElapsedMilliseconds), true);
            return true;
        }

        /// <summary>
        /// Fast path when the core already exists, then the health latch, then joining an attempt
        /// already in progress, and only after that a fresh attempt.
        /// </summary>
        public bool TryEnsureCoreWebView2(string sender, WebViewSurface surface = WebViewSurface.TaskPane)
        {
            if (CoreWebView2 != null)
            {
                WebViewHealth.MarkReady(surface);
                return true;
            }

            if (!WebViewHealth.CanAttemptInitialization(surface))
            {
                logInfo($"TryEnsureCoreWebView2 skipped — WebView latched unavailable ({sender}, {surface})", true);
                return false;
            }

            // DoEvents inside a running attempt can trigger a second call; that call waits on the
            // same task instead of starting another initialization.
            if (_initInProgress)
            {
                return WaitForInitTaskCompletion(sender, DefaultInitializationTimeoutMs, surface);
            }

            logInfo($"TryEnsureCoreWebView2 start:{sender}", true);
            Trace.WriteLine($"[LannoRix WebView2] TryEnsureCoreWebView2 start: {sender}");

            _initInProgress = true;
            try
            {
                // The task is stored so reentrant waiters can watch it finish. Its faults are
                // reported through WaitForTaskOnUiThread, while the catch handles anything thrown
                // while starting the task or waiting on it.
                var initTask = _initTask = asyncInitializeWebView();
                if (!WaitForTaskOnUiThread(initTask, sender, DefaultInitializationTimeoutMs, surface))
                {
                    // After a timeout the task is not canceled, so it may still finish later and
                    // set CoreWebView2.
                    return false;
                }

                if (CoreWebView2 == null)
                {
                    WebViewHealth.MarkUnavailable("CoreWebView2 was null after initialization", sender, surface);
                    return false;
                }

                WebViewHealth.MarkReady(surface);
                logInfo($"TryEnsureCoreWebView2 success:{sender}", true);
                Trace.WriteLine($"[LannoRix WebView2] TryEnsureCoreWebView2 success: {sender}");
                return true;
            }
            catch (Exception ex)
            {
                logInfo($"TryEnsureCoreWebView2 failed: {ex.Message}", true);
                Trace.WriteLine($"[LannoRix WebView2] TryEnsureCoreWebView2 failed: {ex}");
                WebViewHealth.MarkUnavailable(ex.Message, sender, surface);
                return false;
            }
            finally
            {
                // The flag is cleared on every exit path, timeouts included.
                _initInProgress = false;
            }
        }

        /// <summary>
        /// Returns false and marks the surface unavailable if the outer attempt does not finish
        /// within timeoutMs.
        /// </summary>
        private bool WaitForInitTaskCompletion(string sender, int timeoutMs, WebViewSurface surface)
        {
            logInfo($"TryEnsureCoreWebView2 waiting on in-progress init ({sender})", true);
            var sw = Stopwatch.StartNew();

            // The loop stops as soon as the outer attempt clears the flag or its task ends,
            // whether that attempt succeeded or failed. The caller then gets true only if
            // CoreWebView2 exists.
            while (_initInProgress && CoreWebView2 == null && !_initTask.IsCompleted)
            {
                // Messages are pumped before sleeping so the outer attempt's continuations can
                // advance on this thread.
                Application.DoEvents();
                Thread.Sleep(25);

                if (sw.ElapsedMilliseconds > timeoutMs)
                {
                    WebViewHealth.MarkUnavailable("WebView2 initialization timed out (reentrant wait)", sender, surface);
                    return false;
                }
            }

            return CoreWebView2 != null;
        }

        /// <summary>
        /// With the 15000 ms default and 25 ms sleeps, this loops about 600 times before giving up.
        /// </summary>
        private bool WaitForTaskOnUiThread(Task initTask, string sender, int timeoutMs, WebViewSurface surface)
        {
            var sw = Stopwatch.StartNew();

            while (!initTask.IsCompleted)
            {
                Application.DoEvents();
                Thread.Sleep(25);

                if (sw.ElapsedMilliseconds > timeoutMs)
                {
                    logInfo($"TryEnsureCoreWebView2 timeout waiting for init task ({sender})", true);
                    Trace.WriteLine($"[LannoRix WebView2] init task timeout: {sender}");
                    WebViewHealth.MarkUnavailable("WebView2 initialization timed out", sender, surface);
                    return false;
                }
            }

            if (initTask.IsFaulted)
            {
                // GetBaseException unwraps the task's AggregateException down to the innermost
                // error; a generic message is used when no exception is present.
                var ex = initTask.Exception?.GetBaseException();
                string message = ex != null ? ex.Message : "WebView2 initialization failed";
                WebViewHealth.MarkUnavailable(message, sender, surface);
                logInfo($"TryEnsureCoreWebView2 init task faulted: {message}", true);
                return false;
            }

            if (initTask.IsCanceled)
            {
                WebViewHealth.MarkUnavailable("WebView2 initialization was canceled", sender, surface);
                return false;
            }

            // True only means the task ran to completion; the caller still checks CoreWebView2.
            return true;
        }

        /// <summary>
        /// Despite its name, this is synchronous and discards the bool result; a null sender is
        /// replaced with AppConstants.Empty.
        /// </summary>
        public void EnsureCoreWebView2Async(string sender)
        {
            TryEnsureCoreWebView2(sender ?? AppConstants.Empty, WebViewSurface.TaskPane);
        }

        private bool enableDebugging()
        {
            return AppSettings.LoggingMode;
        }

        public void logInfo(string val, bool isForce = false)
        {
            // The non-short-circuit | always evaluates LoggingMode; isForce writes the message
            // even when logging mode is off.
            if (enableDebugging() | isForce)
            {
                logger.Info(val);
            }
        }
    }
}
