// Stand-in for the maker's CRM server: the filing address (fileemail_url), the attachment upload links
// it answers with, the appointment webhook (apptwebhook_url) and the CRM web app the task pane loads
// (CoreURL). A small HttpListener on 127.0.0.1 that keeps what it receives in a folder:
//   POST /fileemail          form entity, entityid, emaildata -> <dir>/emails/<n>.json; answers
//                            {"data":{"attachmentlinks":[...],"customproperties":[...]}} made from the post
//   POST /upload/<n>/<i>     multipart file as WebClient.UploadFile sends it -> <dir>/attachments/<n>/<file>
//   POST /apptwebhook        form field data (JSON array of appointments) -> <dir>/appointments/<n>.json
//   GET  anything            a plain HTML page, so the task pane's navigation succeeds
//   any  /fail/...           HTTP 500, for the add-in's error paths
using System;
using System.Collections.Specialized;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CrmServer
{
    internal static class Program
    {
        private static string dir = Path.Combine(".out", "crm");

        private static int Main(string[] args)
        {
            int port = 8790;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length)
                    port = int.Parse(args[++i]);
                else if (args[i] == "--dir" && i + 1 < args.Length)
                    dir = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: CrmServer.exe [--port 8790] [--dir ./.out/crm]");
                    return 2;
                }
            }
            dir = Directory.CreateDirectory(dir).FullName;
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            Console.WriteLine("CRM stand-in on http://127.0.0.1:" + port + "/ storing in " + dir);
            while (true)
            {
                HttpListenerContext ctx = listener.GetContext();
                try
                {
                    Handle(ctx);
                }
                catch (Exception ex)
                {
                    try
                    {
                        Reply(ctx, 500, "text/plain", ex.Message, "error: " + ex.Message);
                    }
                    catch (Exception)
                    {
                        // the client has gone; keep serving
                    }
                }
            }
        }

        private static void Handle(HttpListenerContext ctx)
        {
            HttpListenerRequest req = ctx.Request;
            string path = req.Url.AbsolutePath;
            if (path == "/fail" || path.StartsWith("/fail/"))
            {
                Reply(ctx, 500, "text/plain", "failed on purpose", "nothing stored");
                return;
            }
            if (req.HttpMethod == "GET")
            {
                Reply(ctx, 200, "text/html", "<!DOCTYPE html><html><head><title>CRM stand-in</title></head><body><p>CRM stand-in: "
                    + WebUtility.HtmlEncode(path) + "</p></body></html>", "page");
                return;
            }
            byte[] body;
            using (MemoryStream ms = new MemoryStream())
            {
                req.InputStream.CopyTo(ms);
                body = ms.ToArray();
            }
            string[] parts = path.Trim('/').Split('/');
            if (req.HttpMethod != "POST")
                Reply(ctx, 405, "text/plain", "method not allowed", "nothing stored");
            else if (path == "/fileemail")
                FileEmail(ctx, Form(body));
            else if (parts.Length == 3 && parts[0] == "upload")
                Upload(ctx, parts[1], parts[2], body);
            else if (path == "/apptwebhook")
                ApptWebhook(ctx, Form(body));
            else
                Reply(ctx, 404, "text/plain", "not found", "nothing stored");
        }

        /// <summary>
        /// Keeps the posted fields and answers one upload link per non-inline attachment (with its name
        /// and attIndex, as UploadManager.fileUpload matches them) and a "CRM Status" naming the entity.
        /// </summary>
        private static void FileEmail(HttpListenerContext ctx, NameValueCollection form)
        {
            string entity = form["entity"] ?? "";
            string entityid = form["entityid"] ?? "";
            JToken emaildata = ParseOrString(form["emaildata"] ?? "");
            string n = Store("emails", new JObject { ["entity"] = entity, ["entityid"] = entityid, ["emaildata"] = emaildata });

            string baseUrl = ctx.Request.Url.GetLeftPart(UriPartial.Authority);
            JArray links = new JArray();
            JArray emails = emaildata.Type == JTokenType.Object ? emaildata["EmailList"] as JArray : null;
            foreach (JToken email in emails ?? new JArray())
            {
                foreach (JToken att in email["attachments"] as JArray ?? new JArray())
                {
                    if ((bool?)att["isInline"] == true)
                        continue;
                    string attIndex = (string)att["attIndex"] ?? links.Count.ToString();
                    links.Add(new JObject
                    {
                        ["link"] = baseUrl + "/upload/" + n + "/" + attIndex,
                        ["id"] = n + "_" + attIndex,
                        ["name"] = (string)att["name"],
                        ["senderid"] = (string)email["entryid"],
                        ["attIndex"] = attIndex
                    });
                }
            }
            JArray props = new JArray
            {
                new JObject { ["name"] = "CRM Status", ["value"] = entity },
                new JObject { ["name"] = "CRM Id", ["value"] = entityid }
            };
            JObject answer = new JObject { ["data"] = new JObject { ["attachmentlinks"] = links, ["customproperties"] = props } };
            Reply(ctx, 200, "application/json", answer.ToString(Formatting.None),
                "emails/" + n + ".json (" + entity + " " + entityid + ", " + links.Count + " attachment links)");
        }

        /// <summary>
        /// Stores the one file of a multipart/form-data body under the file name it was sent with.
        /// </summary>
        private static void Upload(HttpListenerContext ctx, string emailId, string attIndex, byte[] body)
        {
            Encoding latin1 = Encoding.GetEncoding(28591);
            string text = latin1.GetString(body);
            Match boundary = Regex.Match(ctx.Request.ContentType ?? "", "boundary=\"?([^\";]+)");
            int head = boundary.Success ? text.IndexOf("--" + boundary.Groups[1].Value, StringComparison.Ordinal) : -1;
            int start = head < 0 ? -1 : text.IndexOf("\r\n\r\n", head, StringComparison.Ordinal);
            int end = start < 0 ? -1 : text.IndexOf("\r\n--" + boundary.Groups[1].Value, start + 4, StringComparison.Ordinal);
            if (end < 0)
            {
                Reply(ctx, 400, "text/plain", "expected a multipart/form-data file", "nothing stored");
                return;
            }
            string name = Regex.Match(text.Substring(head, start - head), "filename=\"([^\"]*)\"").Groups[1].Value;
            name = Encoding.UTF8.GetString(latin1.GetBytes(name));
            name = name.Substring(name.LastIndexOfAny(new[] { '/', '\\' }) + 1);
            if (name == "")
                name = "attachment" + attIndex;
            string folder = Directory.CreateDirectory(Path.Combine(dir, "attachments", emailId)).FullName;
            byte[] file = new byte[end - start - 4];
            Array.Copy(body, start + 4, file, 0, file.Length);
            File.WriteAllBytes(Path.Combine(folder, name), file);
            JObject answer = new JObject { ["data"] = new JObject { ["name"] = name, ["size"] = file.Length } };
            Reply(ctx, 200, "application/json", answer.ToString(Formatting.None),
                "attachments/" + emailId + "/" + name + " (" + file.Length + " bytes)");
        }

        private static void ApptWebhook(HttpListenerContext ctx, NameValueCollection form)
        {
            JToken data = ParseOrString(form["data"] ?? "");
            string n = Store("appointments", data);
            int count = data is JArray list ? list.Count : 0;
            JObject answer = new JObject { ["data"] = new JObject { ["received"] = count } };
            Reply(ctx, 200, "application/json", answer.ToString(Formatting.None),
                "appointments/" + n + ".json (" + count + " appointments)");
        }

        private static NameValueCollection Form(byte[] body)
        {
            return HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
        }

        private static JToken ParseOrString(string s)
        {
            try
            {
                return JToken.Parse(s);
            }
            catch (JsonReaderException)
            {
                return new JValue(s);
            }
        }

        /// <summary>Writes <dir>/<kind>/<n>.json with the next free number and returns n.</summary>
        private static string Store(string kind, JToken content)
        {
            string folder = Directory.CreateDirectory(Path.Combine(dir, kind)).FullName;
            int n = Directory.GetFiles(folder, "*.json").Length + 1;
            File.WriteAllText(Path.Combine(folder, n + ".json"), content.ToString(Formatting.Indented));
            return n.ToString();
        }

        private static void Reply(HttpListenerContext ctx, int status, string contentType, string text, string stored)
        {
            Console.WriteLine(ctx.Request.HttpMethod + " " + ctx.Request.Url.PathAndQuery + " -> " + status + " " + stored);
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType + "; charset=utf-8";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
