/*
 * Hooks a CoreWebView2's navigation, external-scheme and new-window events so that links leaving
 * the embedded page go to the Windows shell. File URIs and mailto:/msteams: navigations are
 * canceled and opened through the shell, new-window http(s) requests open in the default browser,
 * and other schemes are left to WebView2. _ignoreNextNavigationFailure records a deliberate cancel
 * so that ShouldIgnoreNavigationFailure can excuse the resulting failed completion. _launchedUri
 * keeps the last URI sent to the shell so the scheme-launch event does not open it a second time.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Web.WebView2.Core;
using log4net;

namespace LandaTro.WebView
{
    /// <summary>
    /// Shared wiring for WebView2 external-link / external-URI scheme handling.
    /// Attach once per <see cref="CoreWebView2"/>.
    ///
    /// Navigations to mailto: and msteams: and to local files are canceled in the
    /// embedded host and handed to the shell instead; WebView2 asks the user before
    /// it opens any other external scheme.
    /// </summary>
    internal sealed class WebViewExternalUriHandler
    {
        /// <summary>
        /// URIs longer than this are never handed to the shell.
        /// </summary>
        private const int MaxUriLength = 32768;
        /// <summary>
        /// Array.IndexOf is case-sensitive, but Uri.Scheme is always lowercase, so MAILTO: still
        /// matches.
        /// </summary>
        private static readonly string[] DirectLaunchSchemes = { "mailto", "msteams" };

        /// <summary>
        /// Either logger may be null, so every call uses ?.Invoke.
        /// </summary>
        private readonly Action<string> _logInfo;
        private readonly Action<string> _logError;

        public WebViewExternalUriHandler(Action<string> logInfo, Action<string> logError)
        {
            _logInfo = logInfo;
            _logError = logError;
        }

        public void Attach(CoreWebView2 core)
        {
            if (core == null) return;

            // Removing before adding means repeated Attach calls on the same core leave exactly
            // one subscription per event.
            core.NavigationStarting -= OnNavigationStarting;
            core.NavigationStarting += OnNavigationStarting;

            core.LaunchingExternalUriScheme -= OnLaunchingExternalUriScheme;
            core.LaunchingExternalUriScheme += OnLaunchingExternalUriScheme;

            core.NewWindowRequested -= OnNewWindowRequested;
            core.NewWindowRequested += OnNewWindowRequested;
        }

        /// <summary>
        /// Set by every handler that cancels or hands off a navigation, and consumed once by
        /// ShouldIgnoreNavigationFailure.
        /// </summary>
        private bool _ignoreNextNavigationFailure;
        private string _launchedUri;

        /// <summary>
        /// After external URI launch, WebView2 may report the original navigation
        /// as aborted or canceled even though we canceled navigation ourselves.
        /// The navigation has ended, so the URI launched for it is forgotten.
        /// </summary>
        public bool ShouldIgnoreNavigationFailure(CoreWebView2NavigationCompletedEventArgs e)
        {
            _launchedUri = null;
            // For example, a mailto click sets the flag, and its canceled navigation then
            // completes as a failure and is ignored once. A later unrelated failure such as
            // HostNameNotResolved returns false, while ConnectionAborted or OperationCanceled are
            // always ignored.
            if (e == null || e.IsSuccess)
            {
                _ignoreNextNavigationFailure = false;
                return true;
            }

            if (_ignoreNextNavigationFailure)
            {
                _ignoreNextNavigationFailure = false;
                return true;
            }

            return e.WebErrorStatus == CoreWebView2WebErrorStatus.ConnectionAborted
                || e.WebErrorStatus == CoreWebView2WebErrorStatus.OperationCanceled;
        }

        private void OnNavigationStarting(object sender, CoreWebView2NavigationStartingEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.Uri)) return;

            // The file check runs first because TryLaunch would reject file: URIs, since they are
            // not a direct-launch scheme.
            if (IsFileScheme(e.Uri))
            {
                _ignoreNextNavigationFailure = true;
                e.Cancel = true;
                _logInfo?.Invoke("Opening local file instead of in-page navigation: " + e.Uri);
                TryOpenWithShell(e.Uri);
                return;
            }

            // http(s) and every other scheme continue as normal in-page navigation.
            if (!IsDirectLaunchScheme(e.Uri)) return;

            _ignoreNextNavigationFailure = true;
            e.Cancel = true;
            _logInfo?.Invoke("Cancelling in-page navigation to external URI: " + e.Uri);
            TryLaunch(e.Uri);
        }

        private void OnLaunchingExternalUriScheme(object sender, CoreWebView2LaunchingExternalUriSchemeEventArgs e)
        {
            if (e == null) return;

            // The flag is set for every scheme, including those WebView2 will prompt for.
            _ignoreNextNavigationFailure = true;
            _logInfo?.Invoke("Launching external URI scheme: " + e.Uri);
            if (!IsDirectLaunchScheme(e.Uri)) return; // WebView2's own prompt asks the user

            // If this exact URI (compared case-insensitively) was the last one sent to the shell,
            // it is not opened again. Cancel then stops WebView2's own launch either way.
            if (string.IsNullOrEmpty(_launchedUri) || !string.Equals(_launchedUri, e.Uri, StringComparison.OrdinalIgnoreCase))
            {
                TryLaunch(e.Uri);
            }

            e.Cancel = true;
            // Clearing it lets a later click on the same link launch again.
            _launchedUri = null;
        }

        private void OnNewWindowRequested(object sender, CoreWebView2NewWindowRequestedEventArgs e)
        {
            if (e == null || string.IsNullOrEmpty(e.Uri)) return;

            // New windows are not supported in the embedded host. http(s)
            // targets open in the user's browser, files, mailto: and msteams:
            // go to the shell; anything else is left to WebView2.
            if (IsHttpOrHttps(e.Uri))
            {
                // Marking the request handled stops WebView2 from opening a window of its own.
                e.Handled = true;
                _logInfo?.Invoke("Opening new-window http(s) URL in default browser: " + e.Uri);
                TryOpenWithShell(e.Uri);
                return;
            }

            if (IsFileScheme(e.Uri))
            {
                e.Handled = true;
                _logInfo?.Invoke("Opening downloaded file: " + e.Uri);
                TryOpenWithShell(e.Uri);
                return;
            }

            if (IsDirectLaunchScheme(e.Uri))
            {
                e.Handled = true;
                _logInfo?.Invoke("New window requested for external URI: " + e.Uri);
                TryLaunch(e.Uri);
            }
        }

        private bool TryLaunch(string uriString)
        {
            // Only mailto: and msteams: reach the shell through this path.
            if (!IsDirectLaunchScheme(uriString)) return false;
            return TryOpenWithShell(uriString);
        }

        private bool TryOpenWithShell(string uriString)
        {
            // Empty, whitespace-only and overlong strings are rejected before parsing.
            if (string.IsNullOrWhiteSpace(uriString) || uriString.Length > MaxUriLength) return false;

            if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri)) return false;

            string startPath = uriString;
            if (string.Equals(uri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase))
            {
                startPath = uri.LocalPath;
                if (string.IsNullOrEmpty(startPath)) return false;
                if (IsExecutableFileType(startPath))
                {
                    _logInfo?.Invoke("Not opening local file of an executable type: " + uriString);
                    return false;
                }
            }
            else if (!IsHttpOrHttps(uri) && !IsExternalScheme(uriString))
            {
                return false;
            }

            try
            {
                // With shell execution, Windows resolves the file or URI association instead of
                // treating the string as a program to run.
                var psi = new ProcessStartInfo
                {
                    FileName = startPath,
                    UseShellExecute = true
                };
                Process.Start(psi);
                // Recorded only after a successful start, which is what the duplicate check in
                // OnLaunchingExternalUriScheme compares against.
                _launchedUri = uriString;
                return true;
            }
            catch (Exception ex)
            {
                _logError?.Invoke("Failed to launch URI '" + uriString + "': " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Shell API reporting whether a file type is classed as dangerous to open, such as
        /// executables and scripts.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Unicode)]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool AssocIsDangerous(string pszAssoc);

        private static bool IsExecutableFileType(string path)
        {
            string extension;
            try
            {
                // Trailing dots and spaces are trimmed because Windows ignores them, so "run.exe.
                // " is checked as .exe. An invalid path is treated as executable.
                extension = Path.GetExtension(path.TrimEnd('.', ' '));
            }
            catch (ArgumentException)
            {
                return true;
            }

            // A file with no extension is not treated as executable.
            return !string.IsNullOrEmpty(extension) && AssocIsDangerous(extension);
        }

        private static bool IsHttpOrHttps(string uriString)
        {
            return Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri) && IsHttpOrHttps(uri);
        }

        private static bool IsHttpOrHttps(Uri uri)
        {
            return string.Equals(uri.Scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || string.Equals(uri.Scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsFileScheme(string uriString)
        {
            return Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri)
                && string.Equals(uri.Scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase);
        }

        private static bool IsDirectLaunchScheme(string uriString)
        {
            return Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri)
                && Array.IndexOf(DirectLaunchSchemes, uri.Scheme) >= 0;
        }

        internal static bool IsExternalScheme(string uriString)
        {
            if (string.IsNullOrEmpty(uriString)) return false;
            if (!Uri.TryCreate(uriString, UriKind.Absolute, out Uri uri)) return false;

            string scheme = uri.Scheme;
            if (string.Equals(scheme, Uri.UriSchemeHttp, StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, Uri.UriSchemeHttps, StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, Uri.UriSchemeFile, StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "about", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "blob", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "data", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "javascript", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "vbscript", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "ws", StringComparison.OrdinalIgnoreCase)
                || string.Equals(scheme, "wss", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            return true;
        }
    }
}
