// Stand-in for the WebView2 WinForms control (Microsoft.Web.WebView2.WinForms.WebView2). It hosts the
// stand-in CoreWebView2 and renders plainly: the page title (or first text), the URL and the load status.
using System;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : Control
    {
        public WebView2()
        {
            BackColor = Color.White;
            SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
        }

        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>
        /// Read-only here, unlike the library control, whose Source can also be set to start a
        /// navigation; it is null until EnsureCoreWebView2Async has created the core.
        /// </summary>
        public Uri Source => CoreWebView2 == null ? null : new Uri(CoreWebView2.Source);

        public async Task EnsureCoreWebView2Async(CoreWebView2Environment environment = null)
        {
            if (CoreWebView2 != null) return;
            CoreWebView2Environment env = environment ?? await CoreWebView2Environment.CreateAsync();
            CoreWebView2 = new CoreWebView2(this, env);
            CoreWebView2.NavigationCompleted += (sender, e) =>
            {
                Invalidate();
                NavigationCompleted?.Invoke(this, e);
            };
        }

        public Task<string> ExecuteScriptAsync(string script)
        {
            if (CoreWebView2 == null)
                throw new InvalidOperationException("The instance of CoreWebView2 is uninitialized and unable to complete this operation.");
            return CoreWebView2.ExecuteScriptAsync(script);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            string text = "WebView2 stand-in: not initialized";
            if (CoreWebView2 != null)
            {
                CoreWebView2NavigationCompletedEventArgs last = CoreWebView2.LastNavigation;
                string http = last != null && last.HttpStatusCode > 0 ? "HTTP " + last.HttpStatusCode : "";
                string status = last == null ? "not loaded"
                    : last.IsSuccess ? (http == "" ? "loaded" : http) : "failed: " + last.WebErrorStatus + " " + http;
                text = CoreWebView2.DocumentTitle + Environment.NewLine + CoreWebView2.Source + Environment.NewLine + status;
            }
            TextRenderer.DrawText(e.Graphics, text, Font, ClientRectangle, ForeColor, TextFormatFlags.WordBreak | TextFormatFlags.NoPrefix | TextFormatFlags.Left | TextFormatFlags.Top);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && CoreWebView2 != null) CoreWebView2.Close();
            base.Dispose(disposing);
        }
    }
}
