/*
 * Extension methods for the WebView2 control. They build and run a JavaScript function call from a
 * function name and JSON-serialized arguments, read the browser version once the core is
 * initialized, and strip double quotes from strings.
 */
using log4net;
using log4net.Repository.Hierarchy;
using Microsoft.Office.Tools.Common;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Microsoft.Web.WebView2.WinForms;
using Newtonsoft.Json;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using LandaTro;
using LandaTro.helpers;

namespace LandaTro.WebView
{
    public static class Extension
    {
        /// <summary>
        /// This method exposed to call java script functions and get the data .. There are two arguments
        /// 1) Name of the java script function
        /// 2) Params if any. This can be null.
        /// </summary>
        /// <param name="webView"></param>
        /// <param name="functionName">Function Name</param>
        /// <param name="parameters">Params</param>
        /// <returns>json string</returns>
        public static async Task<string> ExecuteScriptFunctionAsync(this WebView2 webView,string functionName, params object[] parameters)
        {
            // The function name is inserted as written, so it can be any expression that evaluates
            // to a callable, such as a dotted path.
            string script = functionName + "(";
            for (int i = 0; i < parameters.Length; i++)
            {
                // Each argument is JSON-serialized, so strings arrive quoted and escaped as
                // JavaScript literals. For example, ("show", "a", 2) builds show("a", 2); and no
                // parameters builds show();
                script += JsonConvert.SerializeObject(parameters[i]);
                if (i < parameters.Length - 1)
                {
                    script += ", ";
                }
            }
            script += ");";
            // ExecuteScriptAsync returns the script's result JSON-encoded, so a string result
            // comes back wrapped in quotes.
            return await webView.ExecuteScriptAsync(script);
        }
        /// <summary>
        /// Get the current WebView version
        /// </summary>
        /// <param name="webView"></param>
        /// <returns>string version</returns>
        public static string GetVersion(this WebView2 webView)
        {
            // Before CoreWebView2 is initialized there is no environment to ask, so
            // AppConstants.Empty is returned instead of throwing.
            return webView.CoreWebView2 != null ? webView.CoreWebView2.Environment.BrowserVersionString : AppConstants.Empty;
        }

        /// <summary>
        /// Extension method to remove quotes from the string.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string RemoveQuotes(this string data)
        {
            // Null and empty input is returned unchanged. Every double quote is removed, not only
            // the surrounding pair, so "a\"b" becomes ab.
            if(!string.IsNullOrEmpty(data))
                return data.Replace("\"","");
            return data;
        }
    }
}
