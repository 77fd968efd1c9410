// Stand-in for the WebView2 event-argument types and enums (Microsoft.Web.WebView2.Core): navigation,
// web-resource response, permission, process-failure, new-window and external-URI events, with the
// members the add-in reads or sets. Enum members keep the engine's numeric values.
using System;
using System.Collections.Generic;

namespace Microsoft.Web.WebView2.Core
{
    /// <summary>
    /// Only some of the library's web error statuses are declared here; the library's enum has
    /// further members in the gaps and beyond 16, which this stub cannot express.
    /// </summary>
    public enum CoreWebView2WebErrorStatus
    {
        Unknown = 0,
        CertificateIsInvalid = 5,
        Timeout = 7,
        ConnectionAborted = 9,
        CannotConnect = 12,
        HostNameNotResolved = 13,
        OperationCanceled = 14,
        UnexpectedError = 16,
    }

    /// <summary>
    /// The library's enum has more kinds than these two, such as an unresponsive render process.
    /// </summary>
    public enum CoreWebView2ProcessFailedKind
    {
        BrowserProcessExited = 0,
        RenderProcessExited = 1,
    }

    /// <summary>
    /// Only two of the library's permission kinds are declared; the library also defines others,
    /// such as camera and geolocation.
    /// </summary>
    public enum CoreWebView2PermissionKind
    {
        UnknownPermission = 0,
        Microphone = 1,
    }

    public enum CoreWebView2PermissionState
    {
        Default = 0,
        Allow = 1,
        Deny = 2,
    }

    public class CoreWebView2NavigationStartingEventArgs : EventArgs
    {
        internal CoreWebView2NavigationStartingEventArgs(string uri) { Uri = uri; }

        public string Uri { get; }
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs
    {
        internal CoreWebView2NavigationCompletedEventArgs(bool isSuccess, int httpStatusCode, CoreWebView2WebErrorStatus webErrorStatus)
        {
            IsSuccess = isSuccess;
            HttpStatusCode = httpStatusCode;
            WebErrorStatus = webErrorStatus;
        }

        public bool IsSuccess { get; }
        /// <summary>Status of the page's HTTP response; 0 when no response arrived.</summary>
        public int HttpStatusCode { get; }
        public CoreWebView2WebErrorStatus WebErrorStatus { get; }
    }

    public class CoreWebView2WebResourceRequest
    {
        internal CoreWebView2WebResourceRequest(string uri) { Uri = uri; }

        public string Uri { get; }
    }

    public class CoreWebView2HttpHeadersCollectionIterator
    {
        private readonly IList<KeyValuePair<string, string>> _headers;
        private int _index;

        internal CoreWebView2HttpHeadersCollectionIterator(IList<KeyValuePair<string, string>> headers) { _headers = headers; }

        public bool HasCurrentHeader => _index < _headers.Count;
        public KeyValuePair<string, string> Current => _headers[_index];

        public bool MoveNext()
        {
            if (HasCurrentHeader) _index++;
            return HasCurrentHeader;
        }
    }

    public class CoreWebView2HttpResponseHeaders
    {
        private readonly IList<KeyValuePair<string, string>> _headers;

        internal CoreWebView2HttpResponseHeaders(IList<KeyValuePair<string, string>> headers) { _headers = headers; }

        public CoreWebView2HttpHeadersCollectionIterator GetIterator() => new CoreWebView2HttpHeadersCollectionIterator(_headers);
    }

    public class CoreWebView2WebResourceResponseView
    {
        internal CoreWebView2WebResourceResponseView(int statusCode, string reasonPhrase, IList<KeyValuePair<string, string>> headers)
        {
            StatusCode = statusCode;
            ReasonPhrase = reasonPhrase;
            Headers = new CoreWebView2HttpResponseHeaders(headers);
        }

        public int StatusCode { get; }
        public string ReasonPhrase { get; }
        public CoreWebView2HttpResponseHeaders Headers { get; }
    }

    public class CoreWebView2WebResourceResponseReceivedEventArgs : EventArgs
    {
        internal CoreWebView2WebResourceResponseReceivedEventArgs(CoreWebView2WebResourceRequest request, CoreWebView2WebResourceResponseView response)
        {
            Request = request;
            Response = response;
        }

        public CoreWebView2WebResourceRequest Request { get; }
        public CoreWebView2WebResourceResponseView Response { get; }
    }

    // The stand-in runs no page scripts and no browser processes, so the events below are never raised;
    // their argument types exist for the handlers the add-in attaches.

    public class CoreWebView2PermissionRequestedEventArgs : EventArgs
    {
        public CoreWebView2PermissionKind PermissionKind { get; internal set; }
        public CoreWebView2PermissionState State { get; set; }
    }

    public class CoreWebView2ProcessFailedEventArgs : EventArgs
    {
        public CoreWebView2ProcessFailedKind ProcessFailedKind { get; internal set; }
    }

    public class CoreWebView2NewWindowRequestedEventArgs : EventArgs
    {
        public string Uri { get; internal set; }
        public bool Handled { get; set; }
    }

    public class CoreWebView2LaunchingExternalUriSchemeEventArgs : EventArgs
    {
        public string Uri { get; internal set; }
        public bool Cancel { get; set; }
    }
}
