/*
 * Serves HTTP for add-in tests on a loopback port chosen just before the listener starts. A
 * background thread answers each request with the current Status and the text Body returns for the
 * request path, which subclasses override. Dispose closes the listener, which ends the serving
 * loop, then asserts the thread stops within ten seconds.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>
    /// An HTTP server on a free 127.0.0.1 port that answers every request with Status and the path's Body.
    /// Its thread ends when it is disposed.
    /// </summary>
    public class LocalServer : IDisposable
    {
        public readonly string Url;
        public int Status = 200;
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;

        public LocalServer()
        {
            // HttpListener prefixes must end with a slash.
            Url = "http://127.0.0.1:" + FreePort() + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        public static int FreePort()
        {
            // Port 0 lets Windows pick an unused port; stopping the probe releases it for the
            // listener.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        protected virtual string Body(string path)
        {
            return "";
        }

        void Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try
                {
                    c = listener.GetContext();
                }
                catch (Exception)
                {
                    // GetContext throws once Dispose closes the listener, so this return ends the
                    // thread.
                    return; // closed
                }
                try
                {
                    // Status is read per request, so a test may change it between requests.
                    c.Response.StatusCode = Status;
                    byte[] body = Encoding.UTF8.GetBytes(Body(c.Request.Url.AbsolutePath));
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
                catch (Exception)
                {
                    // the client went away
                }
            }
        }

        public void Dispose()
        {
            listener.Close();
            Assert.True(thread.Join(10000), "server thread still running");
        }
    }
}
