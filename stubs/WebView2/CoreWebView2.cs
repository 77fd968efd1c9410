// Stand-in for the WebView2 browser engine's core object (Microsoft.Web.WebView2.Core.CoreWebView2).
// No HTML engine: Navigate loads the URL with a plain HTTP GET and raises NavigationStarting,
// WebResourceResponseReceived (real status and headers) and NavigationCompleted (LaunchingExternalUriScheme
// for another app's scheme, where no consent dialog is shown and nothing opens); host objects given to
// AddHostObjectToScript are kept so a caller can reach them as the page would (HostObjects,
// InvokeHostObject); scripts given to ExecuteScriptAsync are recorded (ExecutedScripts) and answer "null".
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2
    {
        private const int LoadTimeoutMs = 10000;
        private static readonly string[] PageSchemes = { "http", "https", "about", "file", "data", "blob", "javascript" };
        private static readonly List<CoreWebView2> _instances = new List<CoreWebView2>();

        private readonly Control _owner;
        private readonly SynchronizationContext _uiContext = SynchronizationContext.Current;
        private readonly Dictionary<string, object> _hostObjects = new Dictionary<string, object>();
        private readonly List<string> _executedScripts = new List<string>();
        private int _navigationId;

        internal CoreWebView2(Control owner, CoreWebView2Environment environment)
        {
            _owner = owner;
            Environment = environment;
            HostObjects = new ReadOnlyDictionary<string, object>(_hostObjects);
            lock (_instances) _instances.Add(this);
        }

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2WebResourceResponseReceivedEventArgs> WebResourceResponseReceived;
        /// <summary>
        /// This stub never raises PermissionRequested, ProcessFailed or NewWindowRequested, whereas
        /// WebView2 raises them when a page asks for a permission, a browser process fails, or a
        /// page tries to open a new window.
        /// </summary>
        public event EventHandler<CoreWebView2PermissionRequestedEventArgs> PermissionRequested;
        public event EventHandler<CoreWebView2ProcessFailedEventArgs> ProcessFailed;
        public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
        public event EventHandler<CoreWebView2LaunchingExternalUriSchemeEventArgs> LaunchingExternalUriScheme;

        public CoreWebView2Environment Environment { get; }
        public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
        public string Source { get; private set; } = "about:blank";
        /// <summary>The loaded page's title, else the start of its text.</summary>
        public string DocumentTitle { get; private set; } = "";

        // ---- host-facing members (the host example and tests play the page through these) ----

        /// <summary>Every live engine (one per initialized WebView2 control).</summary>
        public static IReadOnlyList<CoreWebView2> Instances { get { lock (_instances) return _instances.ToArray(); } }

        /// <summary>Objects added with AddHostObjectToScript, by name (chrome.webview.hostObjects.name).</summary>
        public IReadOnlyDictionary<string, object> HostObjects { get; }

        /// <summary>Scripts given to ExecuteScriptAsync, oldest first.</summary>
        public IReadOnlyList<string> ExecutedScripts { get { lock (_executedScripts) return _executedScripts.ToArray(); } }

        /// <summary>Outcome of the latest finished navigation; null before the first one.</summary>
        public CoreWebView2NavigationCompletedEventArgs LastNavigation { get; private set; }

        /// <summary>Calls a method of a host object as the page's script would, on the control's UI thread.</summary>
        public object InvokeHostObject(string name, string method, params object[] args)
        {
            object target = HostObjects[name];
            Func<object> call = () =>
            {
                try
                {
                    return target.GetType().InvokeMember(method, BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance, null, target, args);
                }
                catch (TargetInvocationException ex)
                {
                    ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    throw;
                }
            };
            return _owner.InvokeRequired ? _owner.Invoke(call) : call();
        }

        // ---- engine members ----

        public void AddHostObjectToScript(string name, object rawObject)
        {
            _hostObjects[name] = rawObject;
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            // The script is only recorded and never run, so the answer is always the JSON text
            // null, whereas WebView2 runs the script in the page and returns its result as JSON.
            lock (_executedScripts) _executedScripts.Add(javaScript);
            return Task.FromResult("null");
        }

        public void Navigate(string uri)
        {
            if (!Uri.TryCreate(uri, UriKind.Absolute, out Uri target))
                throw new ArgumentException("Value does not fall within the expected range.", nameof(uri));

            int id = ++_navigationId;
            CoreWebView2NavigationStartingEventArgs starting = new CoreWebView2NavigationStartingEventArgs(target.AbsoluteUri);
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel)
            {
                Post(() => Complete(id, null, null, CoreWebView2WebErrorStatus.OperationCanceled));
                return;
            }

            if (Array.IndexOf(PageSchemes, target.Scheme) < 0)
            {
                LaunchingExternalUriScheme?.Invoke(this, new CoreWebView2LaunchingExternalUriSchemeEventArgs { Uri = target.AbsoluteUri });
                Post(() => Complete(id, null, null, CoreWebView2WebErrorStatus.OperationCanceled));
                return;
            }

            Source = target.AbsoluteUri;
            string userAgent = Settings.UserAgent;
            Task.Run(() => Load(id, target, userAgent));
        }

        /// <summary>GET of the page off the UI thread; the outcome is raised on the UI thread.</summary>
        private void Load(int id, Uri target, string userAgent)
        {
            CoreWebView2WebResourceResponseReceivedEventArgs received = null;
            string body = null;
            CoreWebView2WebErrorStatus error = CoreWebView2WebErrorStatus.Unknown;
            try
            {
                if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
                {
                    // Only http, https and about are fetched here, so file, data, blob and
                    // javascript URIs end with UnexpectedError and an empty DocumentTitle, whereas
                    // WebView2 loads file and data URIs as pages.
                    if (target.Scheme != "about") error = CoreWebView2WebErrorStatus.UnexpectedError;
                }
                else
                {
                    HttpWebRequest request = (HttpWebRequest)WebRequest.Create(target);
                    request.Timeout = request.ReadWriteTimeout = LoadTimeoutMs;
                    request.UserAgent = userAgent;
                    HttpWebResponse response;
                    try
                    {
                        response = (HttpWebResponse)request.GetResponse();
                    }
                    catch (WebException ex) when (ex.Response is HttpWebResponse)
                    {
                        response = (HttpWebResponse)ex.Response;
                    }

                    using (response)
                    {
                        List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
                        foreach (string key in response.Headers.AllKeys)
                            headers.Add(new KeyValuePair<string, string>(key, response.Headers[key]));
                        received = new CoreWebView2WebResourceResponseReceivedEventArgs(
                            new CoreWebView2WebResourceRequest(response.ResponseUri.AbsoluteUri),
                            new CoreWebView2WebResourceResponseView((int)response.StatusCode, response.StatusDescription, headers));
                        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
                            body = reader.ReadToEnd();
                    }
                }
            }
            catch (WebException ex)
            {
                error = ToWebErrorStatus(ex.Status);
            }
            catch (Exception)
            {
                error = CoreWebView2WebErrorStatus.UnexpectedError;
            }
            Post(() => Complete(id, received, body, error));
        }

        private static CoreWebView2WebErrorStatus ToWebErrorStatus(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ProxyNameResolutionFailure: return CoreWebView2WebErrorStatus.HostNameNotResolved;
                case WebExceptionStatus.ConnectFailure: return CoreWebView2WebErrorStatus.CannotConnect;
                case WebExceptionStatus.Timeout: return CoreWebView2WebErrorStatus.Timeout;
                case WebExceptionStatus.TrustFailure:
                case WebExceptionStatus.SecureChannelFailure: return CoreWebView2WebErrorStatus.CertificateIsInvalid;
                case WebExceptionStatus.RequestCanceled: return CoreWebView2WebErrorStatus.OperationCanceled;
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure: return CoreWebView2WebErrorStatus.ConnectionAborted;
                default: return CoreWebView2WebErrorStatus.Unknown;
            }
        }

        private void Complete(int id, CoreWebView2WebResourceResponseReceivedEventArgs received, string body, CoreWebView2WebErrorStatus error)
        {
            if (id != _navigationId)
            {
                // A later Navigate replaced this one before it finished.
                NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs(false, 0, CoreWebView2WebErrorStatus.OperationCanceled));
                return;
            }

            int status = 0;
            if (received != null)
            {
                status = received.Response.StatusCode;
                Source = received.Request.Uri;
                WebResourceResponseReceived?.Invoke(this, received);
            }
            if (error != CoreWebView2WebErrorStatus.OperationCanceled) DocumentTitle = TitleOf(body); // a canceled load keeps the page
            bool success = received != null ? status < 400 : error == CoreWebView2WebErrorStatus.Unknown;
            LastNavigation = new CoreWebView2NavigationCompletedEventArgs(success, status, success ? CoreWebView2WebErrorStatus.Unknown : error);
            NavigationCompleted?.Invoke(this, LastNavigation);
        }

        private static string TitleOf(string html)
        {
            if (string.IsNullOrEmpty(html)) return "";
            Match title = Regex.Match(html, "<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            string text = title.Success ? title.Groups[1].Value
                : Regex.Replace(Regex.Replace(html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.IgnoreCase | RegexOptions.Singleline), "<[^>]*>", " ");
            text = Regex.Replace(WebUtility.HtmlDecode(text), "\\s+", " ").Trim();
            return text.Length > 200 ? text.Substring(0, 200) : text;
        }

        /// <summary>Runs an engine callback on the UI thread, as the engine does: through the control's window, else
        /// through the thread's synchronization context (right here when it has none).</summary>
        private void Post(Action action)
        {
            if (_owner.IsDisposed) return;
            if (!_owner.IsHandleCreated)
            {
                if (_uiContext != null) _uiContext.Post(state => { if (!_owner.IsDisposed) action(); }, null);
                else action();
                return;
            }
            try
            {
                _owner.BeginInvoke(action);
            }
            catch (InvalidOperationException)
            {
                // The window went away meanwhile; nobody is left to tell.
            }
        }

        internal void Close()
        {
            lock (_instances) _instances.Remove(this);
        }
    }
}
