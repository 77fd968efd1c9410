/*
 * WebClient whose requests use a settable timeout in milliseconds, 300000 (five minutes) by
 * default, applied to each request it creates.
 */
using System;
using System.Net;

namespace LandaTro.helpers
{
    public class TimeoutWebClient : WebClient
    {
        public int TimeoutMs { get; set; }

        public TimeoutWebClient() : this(300000) { }

        public TimeoutWebClient(int timeoutMs)
        {
            TimeoutMs = timeoutMs;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var webRequest = base.GetWebRequest(address);
            if (webRequest != null)
                webRequest.Timeout = TimeoutMs;

            return webRequest;
        }
    }
}
