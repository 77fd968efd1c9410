/*
 * Uploads data from Outlook to configured web endpoints on one background thread: queued sent-mail
 * JSON files go to fileemail_url, the pending appointment list goes to apptwebhook_url, and
 * leftover attachment files go to the links stored beside them. The Execute and Start methods
 * share one worker field, so only one of the three jobs runs at a time. For each queued mail,
 * fileemail posts the data and then uses the server's JSON reply twice: fileUpload uploads the
 * named attachments and updateProps writes custom properties onto the Outlook item. A failed
 * attachment upload starts a 60-second timer that runs emailattachment over the pending folders
 * until none remain. A failed web call clears the matching URL, which turns that upload off until
 * the URL is set again.
 */
namespace LandaTro.helpers
{
	using log4net;
	using Microsoft.Office.Interop.Outlook;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.IO;
	using System.Linq;
	using System.Net;
	using System.Net.NetworkInformation;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Text;
	using System.Threading;
	using System.Web;
	using System.Windows.Forms;
	using LandaTro;
	using Exception = System.Exception;

	/// <summary>
	/// All members are static, so the URLs, the appointment list, the worker thread and the retry
	/// timer are process-wide state shared by every caller.
	/// </summary>
	public class UploadManager
	{
		/// <summary>
		/// Loggers are created on first access through the logger and calendarLogger properties;
		/// calendar traffic goes to a separate logger named calendar.
		/// </summary>
		private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
		private static readonly Lazy<ILog> _calendarLogger = new Lazy<ILog>(() => LogManager.GetLogger("calendar"));
		/// <summary>
		/// These values are assigned from outside. An empty or whitespace URL makes the matching
		/// upload return at once, and a failed request resets its URL to empty, so that upload
		/// stays off until the URL is assigned again.
		/// </summary>
		public static string fileemail_url = "";
		public static string apptwebhook_url = "";
		public static string authorization = "";
		/// <summary>
		/// One worker slot is shared by all three Start methods: while any of them has a live
		/// thread, a call to any Start method is dropped rather than queued.
		/// </summary>
		private static Thread worker;
		private static Queue<QueuedItem> EmailQueue = new Queue<QueuedItem>();
		/// <summary>
		/// Holds the appointments waiting to be posted by apptwebhook; the list is cleared only
		/// after a non-null response.
		/// </summary>
		public static List<Appointment> AppointmentList;
		/// <summary>
		/// Retry timer for attachment uploads. StartTimer starts it after a failed upload, and
		/// emailattachment stops it when no pending folders remain; with AutoReset at its default
		/// it fires every 60000 ms, that is 60 s, until stopped.
		/// </summary>
		private static System.Timers.Timer timer = new System.Timers.Timer()
		{
			Interval = 60000,
		};
		/// <summary>
		/// Keeps StartTimer from subscribing Timer_Elapsed more than once when it is called
		/// repeatedly, which would otherwise invoke the handler several times per tick.
		/// </summary>
		private static bool timerHandlerAttached = false;
		/// <summary>
		/// The catch blocks report errors through this handler, so it must be assigned before an
		/// upload fails, or the error path itself throws.
		/// </summary>
		public static Ribbon.MainRibbonHandler MainRibbonHandler;

		public static ILog logger { get { return _logger.Value; } }
		public static ILog calendarLogger { get { return _calendarLogger.Value; } }

        /// <summary>
        /// These entry points only start the matching background job and return before the upload
        /// finishes.
        /// </summary>
        public static void Execute()
        {
            StartUpload();
        }
		public static void ExecuteAppt()        {
            StartUploadAppt();
        }
		public static void ExecuteEmailAttachment()        {
            StartUploadEmailAttachment();
        }
        private static bool enableDebugging()
        {
            return AppSettings.LoggingMode;
        }
		/// <summary>
		/// Calendar messages follow the same LoggingMode switch as logInfo, with no force option.
		/// </summary>
		public static void callogInfo(string val)
		{
			if (enableDebugging())
				UploadManager.calendarLogger.Info(val);
		}
		/// <summary>
		/// Info messages are written only when AppSettings.LoggingMode is on, unless isForce is
		/// true; errors elsewhere go straight to logger.Error and bypass this switch.
		/// </summary>
		public static void logInfo(string val, bool isForce = false)
		{
			if (enableDebugging() || isForce)
				UploadManager.logger.Info(val);
		}
		/// <summary>
		/// Posts the whole AppointmentList as JSON in one form field named data to apptwebhook_url
		/// and clears the list on a response; it runs on the worker thread started by
		/// StartUploadAppt.
		/// </summary>
		public static void apptwebhook()
		{
			UploadManager.callogInfo("UploadManager apptwebhook: " + apptwebhook_url);
			if (String.IsNullOrWhiteSpace(apptwebhook_url))
			{
				UploadManager.callogInfo("UploadManager UploadValues apptwebhook_url is empty!!!!");
				return;
			}
			Uri uri;
			// Only absolute http or https URLs are accepted; anything else is logged and the URL
			// cleared, so later runs stop at the empty check above.
			if (!Uri.TryCreate(apptwebhook_url, UriKind.Absolute, out uri) ||
			    (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				calendarLogger.Error("sendOurAppts ERROR invalid apptwebhook_url: '" + apptwebhook_url + "'");
				apptwebhook_url = "";
				return;
			}
			// Declared outside the try so the WebException handler can log the payload that was
			// being sent.
			string jsonappts = string.Empty;
			try
			{
				WebClient wc = new WebClient();
				wc.Credentials = CredentialCache.DefaultCredentials;
				string method = "POST";
				NameValueCollection values = new NameValueCollection();
				jsonappts = JsonConvert.SerializeObject(AppointmentList);
				values.Add("data", jsonappts);
				UploadManager.callogInfo(jsonappts);
                calendarLogger.Info("sendOurAppts apptwebhook:" + apptwebhook_url);
				// UploadValues sends the collection as a form-encoded POST with the default
				// Windows credentials and blocks until the server answers.
				var response_data = wc.UploadValues(uri, method, values);
				if (response_data != null)
				{
					string responseString = Encoding.UTF8.GetString(response_data);
					UploadManager.callogInfo("sendOurAppts response:" + responseString);
                    // Because the list is cleared only here, a failed post leaves the appointments
                    // in place for the next attempt.
                    AppointmentList.Clear();
                }
				else
				{
					UploadManager.callogInfo("apptwebhook - response_data is null");
				}
				wc.Dispose();
			}
			catch (WebException wex)
			{
				calendarLogger.Error("sendOurAppts ERROR:" + wex.Message + " StackTrace : " + Utils.ExcludeFilePath(wex.StackTrace) + " Url - " + apptwebhook_url);
				logInfo("jsonappts - " + jsonappts);
				UploadManager.MainRibbonHandler.LogErrorWebhook(LandaTro.Properties.strings.sessionexpired);
				apptwebhook_url = "";
			}
			catch (Exception ex)
			{
				calendarLogger.Error("sendOurAppts ERROR:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace) + " Url - " + apptwebhook_url);
				apptwebhook_url = "";
			}
		}
		/// <summary>
		/// Drains the sent-mail queue. Each *.json file describes one sent mail and is posted to
		/// fileemail_url; on a reply, the matching Outlook item gets its attachments uploaded and
		/// its custom properties written before the queue file and its .msg copy are removed.
		/// </summary>
		public static void fileemail()
		{
			bool queueFileDeleted = false;
			UploadManager.logInfo("UploadManager fileemail: " + fileemail_url, true);
			if (String.IsNullOrWhiteSpace(fileemail_url))
			{
				UploadManager.logInfo("UploadManager UploadValues fileemail_url is empty!!!!", true);
				// EmailUpload is set to true on every early return and at the end, whatever the
				// outcome.
				AppConstants.EmailUpload = true;
				return;
			}
			Uri furi;
			if (!Uri.TryCreate(fileemail_url, UriKind.Absolute, out furi) ||
			    (furi.Scheme != Uri.UriSchemeHttp && furi.Scheme != Uri.UriSchemeHttps))
			{
				logger.Error("UploadManager fileemail ERROR invalid fileemail_url (skipping upload): '" + fileemail_url + "'");
				fileemail_url = "";
				AppConstants.EmailUpload = true;
				return;
			}
			UploadManager.logInfo("UploadManager fileemail: Sleep", true);
			// Waits three seconds before enumerating the queue.
			Thread.Sleep(3000);
			UploadManager.logInfo("UploadManager fileemail: Awake", true);
			QueuedItem fi;
			int totalCnt = 0;
			int successCnt = 0;
			int failCnt = 0;
			int emptyCnt = 0;
			int missingItemCnt = 0;
			string[] queueFilesToProcess;
			try
			{
				// ToArray takes a snapshot of the queue, so files added while this loop runs wait
				// for the next run.
				queueFilesToProcess = Directory.EnumerateFiles(Utils.get_sentqueue_path(false), "*.json").ToArray();
			}
			catch (Exception einit)
			{
				logger.Error("UploadManager fileemail ERROR enumerating sentqueue: " + einit.Message + " StackTrace : " + Utils.ExcludeFilePath(einit.StackTrace));
				AppConstants.EmailUpload = true;
				return;
			}
			totalCnt = queueFilesToProcess.Length;
			UploadManager.logInfo("UploadManager fileemail queue files found: " + totalCnt + " (EmailUpload=" + AppConstants.EmailUpload + ")", true);

			foreach (string fileToProcess in queueFilesToProcess)
			{
				// Reset for each file; it tells MoveItemToFailedFolder whether the queue file is
				// already gone.
				queueFileDeleted = false;
				UploadManager.logInfo("UploadManager found file: " + fileToProcess, true);
				string json = null;
				string jsonmsg = string.Empty;
				TimeoutWebClient wc = null;
				try
				{
					// Unreadable or empty files are counted and skipped but left in place, so a
					// later run sees them again.
					json = File.ReadAllText(fileToProcess);
				}
				catch (Exception erd)
				{
					failCnt++;
					logger.Error("UploadManager fileemail ERROR reading json (skipping): " + erd.Message + " File:" + fileToProcess);
					UploadManager.logInfo("UploadManager fileemail read error for file: " + fileToProcess + " - " + erd.Message, true);
					continue;
				}
				if (String.IsNullOrEmpty(json))
				{
					emptyCnt++;
					logger.Error("UploadManager fileemail ERROR JSON file is empty/blank:" + fileToProcess);
					continue;
				}
				try
				{
                    fi = JsonConvert.DeserializeObject<QueuedItem>(json);
                    // The .msg copy sits in the folder returned by get_sentqueue_path(true), named
                    // by the Outlook entry id; GetMailItemFromId opens it when the entry id no
                    // longer resolves.
                    string msgFilePath = Utils.get_sentqueue_path(true) + "\\" + fi.outlookentryid + ".msg";
                    wc = new TimeoutWebClient();
                    // The Authorization header is sent only for the Plus accelerator type; every
                    // request also carries the default Windows credentials.
                    if (AppConstants.AccType == AcceleratorType.Plus)
                    {
                        wc.Headers.Add(System.Net.HttpRequestHeader.Authorization, authorization);
                    }
                    wc.Credentials = CredentialCache.DefaultCredentials;
                    string method = "POST";
                    NameValueCollection values = new NameValueCollection();

                    FileEmailPackage fileEmailPackage = new FileEmailPackage();
                    fileEmailPackage.screenMetadata = new screenMetadata();
                    fileEmailPackage.screenMetadata.entity = fi.entity;
                    fileEmailPackage.screenMetadata.entityid = fi.entityid;

                    // Copies the queued mail data into the shape posted to the server; the body
                    // HTML and the subject go into nested value objects rather than plain fields.
                    EmailDataSent es = new EmailDataSent();

                    es.addresses = fi.emaildata.addresses;
                    es.attachments = fi.emaildata.attachments;
                    es.bcc = fi.emaildata.bcc;
                    es.body = fi.emaildata.body;
                    es.cc = fi.emaildata.cc;
                    es.companies = fi.emaildata.companies;
                    es.entryid = fi.emaildata.entryid;
                    es.conversationId = fi.emaildata.conversationId;
                    es.conversationMailbox = fi.emaildata.conversationMailbox;
                    es.from = fi.emaildata.from;
                    es.fullName = fi.emaildata.fullName;
                    es.htmlBody.value.html = fi.emaildata.htmlBody;
                    es.phoneNumbers = fi.emaildata.phoneNumbers;
                    es.receivedDateTime = fi.emaildata.receivedDateTime;
                    es.replyto = fi.emaildata.replyto;
                    es.sentDateTime = fi.emaildata.sentDateTime;
                    es.sentItem = fi.emaildata.sentItem;
                    es.subject.value = fi.emaildata.subject;
                    es.to = fi.emaildata.to;
                    es.urls = fi.emaildata.urls;

                    // The package always holds exactly one email.
                    fileEmailPackage.EmailList = new List<EmailDataSent>();
                    fileEmailPackage.EmailList.Add(es);



                    values.Add("entity", fi.entity);
                    values.Add("entityid", fi.entityid);
                    jsonmsg = JsonConvert.SerializeObject(fileEmailPackage);
                    // A non-empty datastring replaces the serialized package entirely as the
                    // emaildata field, so the package built above is then not sent.
                    if (!string.IsNullOrEmpty(fi.datastring))
                    {
                        jsonmsg = fi.datastring;
                    }
                    values.Add("emaildata", jsonmsg);

                    UploadManager.logInfo("UploadManager UploadValues #1:", true);
                    UploadManager.logInfo("UploadManager UploadValues fileemail_url:" + fileemail_url, true);
                    UploadManager.logInfo("UploadManager UploadValues entity:" + fi.entity, true);
                    UploadManager.logInfo("UploadManager UploadValues entityid:" + fi.entityid, true);
                    UploadManager.logInfo("UploadManager UploadValues outlookconversationid:" + fi.outlookconversationid + " outlookconversationmailbox:" + fi.outlookconversationmailbox + " emaildata.conversationId:" + (fi.emaildata == null ? "NULL" : fi.emaildata.conversationId) + " emaildata.conversationMailbox:" + (fi.emaildata == null ? "NULL" : fi.emaildata.conversationMailbox) + " usingDatastring:" + (!string.IsNullOrEmpty(fi.datastring)), true);
                    UploadManager.logInfo("UploadManager UploadValues emaildata:", true);
                    UploadManager.logInfo("UploadManager UploadValues datastring:", true);
                    UploadManager.logInfo(fi.datastring);
                    UploadManager.logInfo("UploadManager UploadValues #1b: sending request (timeout=" + wc.TimeoutMs + "ms)", true);
                    byte[] response_data = wc.UploadValues(furi, method, values);
                    UploadManager.logInfo("UploadManager UploadValues #2:", true);

                    // The same reply string drives the next steps: fileUpload reads
                    // data.attachmentlinks from it and updateProps reads data.customproperties.
                    if (response_data != null)
                    {
                        string responseString = Encoding.UTF8.GetString(response_data);
                        UploadManager.logInfo("UploadManager UploadValues #2b: response bytes=" + response_data.Length, true);
                        UploadManager.logInfo("UploadManager UploadValues responseString: " + responseString);
                        UploadManager.logInfo("UploadManager UploadValues #3:", true);
                        MailItem MailItemToUse = GetMailItemFromId(fi.outlookentryid, msgFilePath);
                        // If the item can be found neither by entry id nor by .msg, the queue file
                        // goes to the failed folder; continue still runs the finally block, so the
                        // web client is disposed.
                        if (MailItemToUse == null)
                        {
                            missingItemCnt++;
                            UploadManager.logInfo("UploadManager UploadValues #3: As mi is null, so moving this to failed folder...", true);
                            Utils.MoveItemToFailedFolder(fileToProcess, queueFileDeleted);
                            continue;
                        }
                        UploadManager.logInfo("UploadManager UploadValues #4:", true);
                        UploadManager.fileUpload(responseString, MailItemToUse);
                        UploadManager.logInfo("UploadManager UploadValues #5:", true);
                        // Attachments are uploaded first; after a two-second pause updateProps
                        // writes the properties and saves the item, and only then is the
                        // conversation marker embedded.
                        System.Threading.Thread.Sleep(2000);
                        UploadManager.updateProps(responseString, MailItemToUse);
                        EmbedConversationIdBodyMarker(MailItemToUse, fi);
                        UploadManager.logInfo("UploadManager UploadValues #6:", true);
                        queueFileDeleted = false;
                        // The queue file is deleted only after the item has been processed; an
                        // exception before this point sends it to the failed folder instead.
                        File.Delete(fileToProcess);
                        UploadManager.logInfo("UploadManager UploadValues #7:", true);

                        // Properly release the outlook email item reference
                        if (MailItemToUse != null)
                        {
                            // GetMailItemFromId may have opened the item from the .msg file, so
                            // the COM reference is released before that file is deleted.
                            Marshal.ReleaseComObject(MailItemToUse);
                            MailItemToUse = null;
                        }

                        Extension.DeleteFile(msgFilePath);
                        queueFileDeleted = true;
                        successCnt++;
                        UploadManager.logInfo("UploadManager UploadValues #7: file processed successfully (" + successCnt + "/" + totalCnt + ")", true);
                    }
                    else
                    {
                        // A null reply counts as a failure but leaves the queue file in place for
                        // the next run.
                        failCnt++;
                        UploadManager.logInfo("fileemail - response_data is null (server returned nothing)", true);
                    }
                }
				catch (WebException wex)
				{
					failCnt++;
					// The queue file moves to the failed folder; the status code and the response
					// body, if the server sent one, are read only for the log.
					Utils.MoveItemToFailedFolder(fileToProcess, queueFileDeleted);
					string responseBody = "";
					int? httpStatus = null;
					try
					{
						if (wex.Response != null)
						{
							var httpResponse = wex.Response as HttpWebResponse;
							if (httpResponse != null) httpStatus = (int)httpResponse.StatusCode;
							using (var sr = new StreamReader(wex.Response.GetResponseStream()))
								responseBody = sr.ReadToEnd();
						}
					}
					catch { /* ignore - server may not have provided a body */ }
					logger.Error("UploadManager fileemail ERROR:" + wex.Message + " HTTPStatus:" + (httpStatus.HasValue ? httpStatus.Value.ToString() : "n/a") + " ResponseBody:" + responseBody + " StackTrace : " + Utils.ExcludeFilePath(wex.StackTrace) + " Url - " + fileemail_url);
					logInfo("UploadManager fileemail WebException: status=" + (httpStatus.HasValue ? httpStatus.Value.ToString() : "n/a") + " body=" + responseBody);
					logInfo("contents - "+ json + ", jsonmsg - " + jsonmsg);
					UploadManager.MainRibbonHandler.LogErrorWebhook(LandaTro.Properties.strings.sessionexpired);
					// Clearing fileemail_url does not stop this loop, which keeps posting to the
					// already parsed furi, but the next call of fileemail returns at the empty-URL
					// check.
					fileemail_url = "";
				}
				catch (Exception ex)
				{
					failCnt++;
					Utils.MoveItemToFailedFolder(fileToProcess, queueFileDeleted);
					logger.Error("UploadManager fileemail ERROR:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace) + " Url - " + fileemail_url);
					logInfo("UploadManager fileemail Exception: " + ex.Message, true);
					fileemail_url = "";
				}
				finally
				{
					// Disposes the client on every path, including continue and the caught
					// exceptions.
					if (wc != null) wc.Dispose();
				}
			}
			AppConstants.EmailUpload = true;
			logInfo("UploadManager fileemail SUMMARY: total=" + totalCnt + " success=" + successCnt + " failed=" + failCnt + " empty=" + emptyCnt + " missingMailItem=" + missingItemCnt, true);
		}

		/// <summary>
		/// Uploads files left in pending folders. Each folder holds a link.txt with a target URL
		/// plus the files to send; each file is posted to that URL and deleted on success, and the
		/// folder is removed afterwards. This runs on the worker thread, started by the retry timer
		/// or by ExecuteEmailAttachment.
		/// </summary>
		public static void emailattachment()
		{
			int cntdirs = 0;
			int cntuploaded = 0;
			int cntfailed = 0;
			try
			{
                List<string> directoriesToProcess = Utils.GetFileEmailPendingFolders(true);
				logInfo("UploadManager emailattachment: directoriesToProcess.Count() - " + directoriesToProcess.Count(), true);
				// When nothing is pending the retry timer is stopped, so the 60-second retries end
				// once the folders are empty.
				if (directoriesToProcess.Count() <= 0)
				{
					UploadManager.logInfo("UploadManager UploadValues directoriesToProcess.Count() is 0...", true);
					timer.Stop();
					AppConstants.EmailAttachmentUpload = true;
					return;
				}
				logInfo("UploadManager emailattachment: Sleep", true);
				Thread.Sleep(3000);
				logInfo("UploadManager emailattachment: Awake", true);
				foreach (string dir in directoriesToProcess)
				{
                    cntdirs += 1;
					var linkFilePath = Directory.EnumerateFiles(dir, "link.txt").FirstOrDefault();
					// A folder without link.txt has no target URL, so it is handed to
					// Extension.DeleteDirectory without uploading anything.
					if (string.IsNullOrEmpty(linkFilePath))
					{
						logInfo("UploadManager emailattachment link file not found so skipping this directory...", true);
						Extension.DeleteDirectory(dir);
					}
					else
					{
						string link = File.ReadAllText(linkFilePath);
						logInfo("UploadManager emailattachment link: " + linkFilePath, true);

						foreach (var item in Directory.EnumerateFiles(dir, "*.*"))
						{
							// link.txt itself is never uploaded; the check is a substring match on
							// the full path.
							if (File.Exists(item) && item.Contains("link.txt"))
							{
								logInfo("UploadManager emailattachment link file, so skipping to next...",true);
								continue;
							}
							logInfo("UploadManager emailattachment found file: " + item, true);
							if (File.Exists(item))
							{
								TimeoutWebClient wc = new TimeoutWebClient();
								wc.Credentials = CredentialCache.DefaultCredentials;
								try
								{
									logInfo("UploadManager emailattachment SelfSigned Start", true);
									Utils.SelfSigned();
									logInfo("UploadManager emailattachment SelfSigned End", true);
									// WebClient.UploadFile posts the file to the URL read from
									// link.txt; the reply is decoded as ASCII only for logging.
									var response = wc.UploadFile(link, item);
									var responseString = Encoding.ASCII.GetString(response);
									if (responseString != null)
										logInfo("UploadManager emailattachment Remote Response: " + responseString);
									File.Delete(item);
									cntuploaded++;
								}
								catch (WebException wex)
								{
									// A failed file is counted and logged, and the loop moves on
									// to the next file in the folder.
									cntfailed++;
									string responseBody = "";
									int? httpStatus = null;
									try
									{
										if (wex.Response != null)
										{
											var httpResponse = wex.Response as HttpWebResponse;
											if (httpResponse != null) httpStatus = (int)httpResponse.StatusCode;
											using (var sr = new StreamReader(wex.Response.GetResponseStream()))
												responseBody = sr.ReadToEnd();
										}
									}
									catch { /* ignore */ }
									logInfo("UploadFile (" + item + ") WebException #534: status=" + (httpStatus.HasValue ? httpStatus.Value.ToString() : "n/a") + " body=" + responseBody + " msg=" + wex.Message, true);
									logInfo("UploadFile link (" + link + ")", true);
									logInfo("UploadFile StackTrace:" + Utils.ExcludeFilePath(wex.StackTrace), true);
								}
								catch (Exception ex)
								{
									cntfailed++;
									logInfo("UploadFile (" + item + ") ERROR #534:" + ex.Message, true);
									logInfo("UploadFile link (" + link + ")", true);
									logInfo("UploadFile StackTrace:" + Utils.ExcludeFilePath(ex.StackTrace), true);
								}
								wc.Dispose();
							}
							else
							{
								cntfailed++;
								UploadManager.logInfo("UploadManager emailattachment - WARNING - recently created file is not available - " + item,true);
							}
						}
						// When at most one file remains, which is link.txt once every upload has
						// succeeded, link.txt is deleted first; the folder is passed to
						// Extension.DeleteDirectory in either case.
						if (Directory.GetFiles(dir).Count() <= 1)
						{
							File.Delete(linkFilePath);
						}
						Extension.DeleteDirectory(dir);
					}
				}
				return;
			}
			catch (Exception ex)
			{
				logger.Error("emailattachment Error #584571:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
				UploadManager.logInfo("emailattachment Error #584571:" + ex.Message, true);
				return;
			}
			finally
			{
				// Always re-enable the guard, even if we returned early above.
				AppConstants.EmailAttachmentUpload = true;
				UploadManager.logInfo("UploadManager emailattachment SUMMARY: dirs=" + cntdirs + " uploaded=" + cntuploaded + " failed=" + cntfailed, true);
			}
		}

		/// <summary>
		/// Resolves a MailItem by entry id through the MAPI namespace and, if that throws, by
		/// opening the saved .msg file. Returns null when both fail. fileemail releases the
		/// returned COM object after use.
		/// </summary>
		public static MailItem GetMailItemFromId(string entryId, string msgFilePath)
		{
			UploadManager.logInfo("GetMailItemFromId START:" + entryId);
			try
			{
				Microsoft.Office.Interop.Outlook.Application oApp = new Microsoft.Office.Interop.Outlook.Application();
				UploadManager.logInfo(@"GetMailItemFromId => " + (oApp == null ? " oApp is null"
                                   : " oApp is not null"));
				if (oApp != null)
				{
					try
					{
						// If GetItemFromID succeeds but the item is not a MailItem, the as cast
						// yields null, and that null is returned without trying the .msg fallback.
						return oApp.GetNamespace("MAPI").GetItemFromID(entryId, Type.Missing) as MailItem;
					}
					catch (Exception exGet)
					{
						logger.Error("GetMailItemFromId - to get mailitem by entryid Error #85461:" + exGet.Message);
					}
					if (System.IO.File.Exists(msgFilePath))
					{
						try
						{
							MailItem MailItemToUse = oApp.Session.OpenSharedItem(msgFilePath) as MailItem;
							UploadManager.logInfo(@"GetMailItemFromId => " + (MailItemToUse == null ? " item is null"
											 : " item is not null"));
							return MailItemToUse;
						}
						catch (Exception exGet2)
						{
							logger.Error("GetMailItemFromId - by .msg path Error #85471:" + exGet2.Message);
						}
					}
				}
			}
			catch (Exception ex)
			{
				logger.Error("GetMailItemFromId Error #85476:" + ex.Message);
			}

			return null;
		}

		/// <summary>
		/// Chooses the conversation id in this order: outlookconversationid from the queue item,
		/// then emaildata.conversationId, then the item's own ConversationID; when none is set it
		/// does nothing. The mailbox address is used only in the log line.
		/// </summary>
		private static void EmbedConversationIdBodyMarker(MailItem mailItem, QueuedItem qi)
		{
			if (mailItem == null)
			{
				return;
			}

			string conversationId = null;
			if (qi != null)
			{
				if (!string.IsNullOrEmpty(qi.outlookconversationid))
				{
					conversationId = qi.outlookconversationid;
				}
				else if (qi.emaildata != null && !string.IsNullOrEmpty(qi.emaildata.conversationId))
				{
					conversationId = qi.emaildata.conversationId;
				}
			}

			if (string.IsNullOrEmpty(conversationId))
			{
				conversationId = mailItem.ConversationID;
			}

			if (string.IsNullOrEmpty(conversationId))
			{
				return;
			}

			string mailboxAddress = null;
			if (qi != null)
			{
				if (!string.IsNullOrEmpty(qi.outlookconversationmailbox))
				{
					mailboxAddress = qi.outlookconversationmailbox;
				}
				else if (qi.emaildata != null && !string.IsNullOrEmpty(qi.emaildata.conversationMailbox))
				{
					mailboxAddress = qi.emaildata.conversationMailbox;
				}
			}

			// Embed's result only decides whether a success line is logged; the mailbox falls back
			// to GetMailboxSmtpAddress when the queue item carries none.
			if (ConversationIdBodyMarker.Embed(Globals.ThisAddIn.Application, mailItem, conversationId))
			{
				UploadManager.logInfo(
					"UploadManager embedded ConversationId body marker:" + conversationId +
					" Mailbox:" + (mailboxAddress ?? ConversationIdBodyMarker.GetMailboxSmtpAddress(Globals.ThisAddIn.Application, mailItem)),
					true);
			}
		}

		/// <summary>
		/// Writes each data.customproperties entry of the server reply as a text user property on
		/// the item, applies a category from the CRM Status value, and saves only if something was
		/// added or applied. A reply without data or customproperties throws inside the try and is
		/// reported through the ribbon handler.
		/// </summary>
		public static void updateProps(string senderData, MailItem MailItemToUse)
		{

			UploadManager.logInfo("updateProps :" + senderData);
			UserProperties userProperties = null;
			try
			{
				Folder mailParent = MailItemToUse.Parent as Folder;
				string sentFrom = mailParent.Name;
				if (mailParent.Name != null)
					sentFrom = mailParent.Name;
				JObject o = JObject.Parse(senderData);
				userProperties = MailItemToUse.UserProperties;
				UploadManager.logInfo("updateProps - UserProperties.Count: " + MailItemToUse.UserProperties.Count, true);
				UploadManager.logInfo("updateProps email EntryID:" + MailItemToUse.EntryID, true);
				UploadManager.logInfo("updateProps email Subject:" + MailItemToUse.Subject, true);
				JArray a = (JArray)o["data"]["customproperties"];
				UploadManager.logInfo("updateProps - a.Count: " + a.Count, true);

				for (int i = 0; i < a.Count; i++)
				{
					string name = (string)a[i]["name"];
					string value = (string)a[i]["value"];
					UploadManager.logInfo("updateProps - UserProperty - uName: " + name + ", uValue: " + value, true);
                    // Add is called with AddToFolderFields set to true, so the field is added to
                    // the folder as well; both the type and the display format are text, so every
                    // value is stored as a string.
                    var up = userProperties.Add(name, OlUserPropertyType.olText, true, OlUserPropertyType.olText);
					up.Value = value;
				}

				// Apply category from CRM Status (enabled when mappings are configured)
				bool categoryApplied = OutlookCategoryHelper.TryApplyCrmStatusCategory(MailItemToUse, a, false);
				if (categoryApplied)
				{
					UploadManager.logInfo("updateProps - applied category from CRM Status: " + OutlookCategoryHelper.GetCustomPropertyValue(a, OutlookCategoryHelper.CrmStatusPropertyName), true);
				}

				// Save runs only when at least one property was added or a category applied; a
				// failed save is logged and the method goes on to return normally.
				if (a.Count > 0 || categoryApplied)
				{
					try
					{
						MailItemToUse.Save();
						UploadManager.logInfo("updateProps - UserProperties.Count (after adding/saving): " + MailItemToUse.UserProperties.Count, true);
					}
					catch (Exception exs)
					{
						UploadManager.logInfo("updateProps Error #94682:" + exs.Message);
						UploadManager.logInfo("updateProps stack trace:" + exs.StackTrace);
						logger.Error("updateProps Error #94682:" + exs.Message);
						logger.Error("updateProps stack trace:" + exs.StackTrace);
					}
				}
				return;
			}
			catch (Exception ex)
			{
				UploadManager.logInfo("updateProps Error:" + ex.Message);
				logger.Error("updateProps Error:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace) + " senderData : " + senderData);
				UploadManager.MainRibbonHandler.LogErrorWebhook(@"ERROR:updateProps: " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace) + " senderData : " + senderData);
				return;
			}
			finally
			{
				// The UserProperties collection is a separate COM reference and is released here
				// on every path; the item itself stays with the caller.
				if (userProperties != null)
				{
					System.Runtime.InteropServices.Marshal.ReleaseComObject(userProperties);
				}
			}
		}

		/// <summary>
		/// For each entry in data.attachmentlinks, finds the matching non-inline attachment on the
		/// item, saves it to a temp folder named after the entry id, and uploads it to the entry's
		/// link. Returns true if at least one entry matched an attachment, whether or not its
		/// upload succeeded, and false on any exception outside the per-attachment handling.
		/// </summary>
		public static bool fileUpload(string senderData, MailItem MailItemToUse)
		{
			try
			{
				UploadManager.logInfo("fileUpload start x:" + senderData);
				bool attMatched = false;
				JObject o = JObject.Parse(senderData);
				HashSet<Attachment> AttachmenttoProcess = new HashSet<Attachment>();
                
				foreach (JToken token in o["data"]["attachmentlinks"])
				{
					string link = (string)token["link"];
					string id = (string)token["id"];
					string name = (string)token["name"];
					string senderid = (string)token["senderid"];
                    // attIndex is optional. When it parses as an integer, the attachment must also
                    // sit at that position among the non-inline attachments; otherwise the first
                    // name match wins.
                    string attIndexToken = (string)token["attIndex"];
                    int attIndex = 0;
                    bool hasAttIndex = false;
                    int parsedIndex;
                    if (int.TryParse(attIndexToken, out parsedIndex)) { hasAttIndex = true; attIndex = parsedIndex; }

					// Each link gets its own temp folder, suffixed with the link id, holding the
					// saved file and a link.txt with the target URL.
					string folderpath = Utils.getLocalAppFolder(@"\_temp_" + id);

					Attachment _Attachment = null;
                    string _AttToUse = null;

					UploadManager.logInfo("MailItemToUse.Attachments COUNT:" + MailItemToUse.Attachments.Count);
                    // Count how many times each file name occurs among the eligible attachments.
                    Dictionary<string, int> nameCounts = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
					// attachmentIndex counts the non-inline attachments passed before a match;
					// inline ones are skipped before it advances, and the name counts restart for
					// every link.
					int attachmentIndex = 0;
					foreach (Attachment _Attachmentx in MailItemToUse.Attachments)
					{
						// Only match NORMAL attachments, not inline/embedded images.
						if (Utils.IsInlineAttachment(_Attachmentx))
						{
							continue;
						}
                        string fname = _Attachmentx.FileName;
                        int occurrence = 0;
                        int existingOcc;
                        if (nameCounts.TryGetValue(fname, out existingOcc))
                        {
                            occurrence = existingOcc;
                        }
                        nameCounts[fname] = occurrence + 1;
						// Example: two attachments named a.pdf get occurrence 0 and then 1, so
						// GetUniqueAttachmentName can tell them apart; an entry matches on either
						// that unique name or the raw file name.
						string filenm = Utils.GetUniqueAttachmentName(fname, occurrence);

                        bool matches = (filenm == name) || (fname == name);

						// Trace with attIndex "1" and two non-inline attachments both named a.pdf:
						// the first matches by raw name but sits at index 0, so it is passed over
						// and the index becomes 1; the second matches at index 1 and is chosen.
						// Without attIndex the first would be taken.
						if ((!hasAttIndex && matches) || (hasAttIndex && matches && attIndex == attachmentIndex))
						{
							UploadManager.logInfo("attachment found:" + filenm + " count:" + attachmentIndex);
							_Attachment = _Attachmentx;
                            _AttToUse = filenm;
							break;
						}
						UploadManager.logInfo("attachment already found:" + filenm + " count:" + attachmentIndex);
						attachmentIndex++;
					}
					if (_Attachment != null)
					{
						AttachmenttoProcess.Add(_Attachment);
						int retryCount = 0;
						do
						{
							try
							{
								// The file is saved under the matched name _AttToUse, falling back
								// to the attachment's FileName only if that is empty.
								string saveasfile = folderpath + "\\" + (String.IsNullOrEmpty(_AttToUse) ? _Attachment.FileName : _AttToUse);
								string linkfilepath = folderpath + "\\" + "link.txt";

								UploadManager.logInfo("fileUpload saving file:" + saveasfile);
								_Attachment.SaveAsFile(saveasfile);
								File.WriteAllText(linkfilepath, link);

								// Verify the file exists before attempting upload, with retries
								int checkCount = 0;
								// Waits for the saved file with up to five checks two seconds
								// apart, so about ten seconds at most; after that the upload is
								// skipped with a warning.
								while (!File.Exists(saveasfile))
								{
									checkCount += 1;
									Thread.Sleep(2000);
									if (checkCount > 4)
										break;
								}


								if (File.Exists(saveasfile))
								{
									UploadManager.logInfo("File exists:" + saveasfile);
									TimeoutWebClient wc = new TimeoutWebClient();
									wc.Credentials = CredentialCache.DefaultCredentials;
									try
									{
										UploadManager.logInfo("UploadFile SelfSigned Start");
										Utils.SelfSigned();
										UploadManager.logInfo("UploadFile SelfSigned End");
										UploadManager.logInfo("link:" + link);
										UploadManager.logInfo("saveasfile:" + saveasfile);
										var response = wc.UploadFile(link, saveasfile);
										var responseString = Encoding.ASCII.GetString(response);
										if (responseString != null)
											UploadManager.logInfo("Remote Response: " + responseString);
										File.Delete(saveasfile);
										File.Delete(linkfilepath);
									}
									catch (Exception ex)
									{
										UploadManager.logInfo("UploadFile (" + saveasfile + ") ERROR #532:" + ex.Message);
										UploadManager.logInfo("UploadFile link (" + link + ")");
										UploadManager.logInfo("UploadFile StackTrace:" + Utils.ExcludeFilePath(ex.StackTrace));
										// When the upload fails and no internet is available, the
										// attempt is retried up to three times, two seconds apart.
										// Continue jumps to the loop condition, so the attachment
										// is saved again before each retry. In any other case the
										// retry timer is started, so emailattachment runs every
										// minute.
										if (!Utils.IsInternetAvailable && retryCount < 3)
										{
											retryCount += 1;
											UploadManager.logInfo("Seems like there is no active internet connection. (Retry: " + retryCount + ")");
											Thread.Sleep(2000);
											UploadManager.logInfo("retrying...");
											continue;
										}
										retryCount = 0;
										UploadManager.logInfo("fileUpload #533 - starting StartTimer thread...");
										UploadManager.StartTimer();
									}
									finally
									{
										wc.Dispose();
									}
								}
								else
								{
									UploadManager.logInfo("fileUpload - WARNING - recently created file is not available - " + saveasfile);
								}

								// After the attempt the temp folder is handed to
								// Extension.DeleteDirectory, and break ends the loop; only the
								// continue above repeats it.
								Extension.DeleteDirectory(folderpath);
								break;
							}
							catch (Exception ex)
							{
								UploadManager.logInfo("fileUpload ERROR:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
								UploadManager.MainRibbonHandler.LogErrorWebhook("ERROR:fileUpload - inner : " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
								Utils.CleanupTempFolder(folderpath);
							}

							break;
						} while (true);
						attMatched = true;
					}
					else
					{
						UploadManager.logInfo("No available attachment found matching '" + name + "' that hasn't been used.");
						Utils.CleanupTempFolder(folderpath);
					}

				}
				return attMatched;
			}
			catch (Exception ex)
			{
				UploadManager.logInfo("fileUpload ERROR:" + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
				UploadManager.MainRibbonHandler.LogErrorWebhook("ERROR:fileUpload: " + ex.Message + " StackTrace : " + Utils.ExcludeFilePath(ex.StackTrace));
				return false;
			}
		}

		/// <summary>
		/// Subscribes the handler only on the first call, then starts the timer.
		/// </summary>
		public static void StartTimer()
		{
			if (!timerHandlerAttached)
			{
				timer.Elapsed += Timer_Elapsed;
				timerHandlerAttached = true;
			}
			timer.Start();
		}

		/// <summary>
		/// Runs on a thread-pool thread at each tick. It only asks for the worker, so a tick that
		/// arrives while another job's thread is alive does nothing.
		/// </summary>
		private static void Timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
		{
			UploadManager.ExecuteEmailAttachment();
		}

		/// <summary>
		/// Starts fileemail on a new thread only if no job from any Start method is running;
		/// otherwise the request is dropped, not queued.
		/// </summary>
		public static void StartUpload()
		{
			if (worker == null || !worker.IsAlive)
			{
				worker = new Thread(UploadManager.fileemail);
				worker.Start();
			}
		}

		/// <summary>
		/// Applies the same single-worker rule to the appointment post.
		/// </summary>
		public static void StartUploadAppt()
		{
			if (worker == null || !worker.IsAlive)
			{
				worker = new Thread(UploadManager.apptwebhook);
				worker.Start();
			}
		}

		/// <summary>
		/// Applies the same single-worker rule to the pending-attachment upload; timer ticks also
		/// arrive here.
		/// </summary>
		public static void StartUploadEmailAttachment()
		{
			if (worker == null || !worker.IsAlive)
			{
				worker = new Thread(UploadManager.emailattachment);
				worker.Start();
			}
		}
	}
}
