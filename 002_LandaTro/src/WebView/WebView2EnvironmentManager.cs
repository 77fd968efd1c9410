/*
 * Lazily creates one CoreWebView2Environment, with fixed browser arguments and a user-data folder
 * under Utils.AppDataLandaTro, and hands the same instance to every caller.
 * GetOrCreateEnvironmentAsync works under a lock and returns either the finished environment or
 * the single in-flight creation task, so concurrent callers share one CreateAsync call.
 * ResetEnvironment drops both and bumps a generation counter, so a creation still running cannot
 * publish its result afterward.
 */
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using LandaTro.helpers;
using log4net;

namespace LandaTro.WebView
{
    /// <summary>
    /// Shared WebView2 user-data environment for all embedded surfaces (taskpane + modals).
    /// Keeps browser-process arguments aligned across hosts.
    /// </summary>
    public static class WebView2EnvironmentManager
    {
        private static readonly object Sync = new object();
        private static CoreWebView2Environment _environment;
        private static Task<CoreWebView2Environment> _createTask;
        /// <summary>
        /// Every reset increments this counter. A creation captures it at start and stores its
        /// environment only if the counter is still unchanged.
        /// </summary>
        private static int _generation;

        public static Task<CoreWebView2Environment> GetOrCreateEnvironmentAsync()
        {
            lock (Sync)
            {
                if (_environment != null)
                {
                    return Task.FromResult(_environment);
                }

                // A faulted or canceled task is replaced so that one failure does not stick, while
                // a task still running is reused.
                if (_createTask == null || _createTask.IsFaulted || _createTask.IsCanceled)
                {
                    _createTask = CreateEnvironmentAsync();
                }

                return _createTask;
            }
        }

        private static async Task<CoreWebView2Environment> CreateEnvironmentAsync()
        {
            // The read happens before the first await, so it still runs inside the caller's lock
            // in GetOrCreateEnvironmentAsync.
            int generation = _generation;
            string browserArgs =
                "--allow-insecure-localhost " +
                "--allow-running-insecure-content " +
                "--disable-features=msForceBrowserSignIn,msSpeechRecognitionServiceUseCetoService " +
                "--enable-features=InsecurePrivateNetworkRequestsAllowed";

            CoreWebView2EnvironmentOptions options = new CoreWebView2EnvironmentOptions(
                additionalBrowserArguments: browserArgs);

            // A null browser folder makes WebView2 use the installed runtime.
            CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(
                null,
                Utils.AppDataLandaTro,
                options);

            lock (Sync)
            {
                // A reset while this task ran discards its environment.
                if (generation == _generation) _environment = env;
            }

            WebView2.logger.Info("WebView2EnvironmentManager: shared environment created");
            // Callers awaiting this task still receive the environment even when a reset kept it
            // from being stored.
            return env;
        }

        public static void ResetEnvironment()
        {
            lock (Sync)
            {
                _environment = null;
                _createTask = null;
                _generation++;
            }

            WebView2.logger.Info("WebView2EnvironmentManager: environment reset");
        }

    }

}
