// Stand-in for the WebView2 runtime environment (Microsoft.Web.WebView2.Core: CoreWebView2Environment,
// CoreWebView2EnvironmentOptions, CoreWebView2Settings). There is no browser process here: the environment
// only hands out the stand-in engine's version, and the settings are read by the stand-in's HTTP loads.
using System;
using System.Threading.Tasks;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2EnvironmentOptions
    {
        public CoreWebView2EnvironmentOptions(string additionalBrowserArguments = null)
        {
            AdditionalBrowserArguments = additionalBrowserArguments;
        }

        /// <summary>Kept only; there is no browser process to pass them to.</summary>
        public string AdditionalBrowserArguments { get; set; }
    }

    public class CoreWebView2Environment
    {
        private CoreWebView2Environment() { }

        /// <summary>Version of the stand-in renderer (there is no installed Edge runtime behind it).</summary>
        public string BrowserVersionString => "1.0-stand-in";

        public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder = null,
            string userDataFolder = null, CoreWebView2EnvironmentOptions options = null)
        {
            return Task.FromResult(new CoreWebView2Environment());
        }
    }

    public class CoreWebView2Settings
    {
        public bool IsGeneralAutofillEnabled { get; set; } = true;

        /// <summary>Sent as the User-Agent header of every page load.</summary>
        public string UserAgent { get; set; } =
            "Mozilla/5.0 (" + System.Environment.OSVersion.VersionString + ") WebView2-stand-in/1.0";
    }
}
