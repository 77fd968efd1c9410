/*
 * Static helpers for an Outlook add-in: log4net logging, per-edition branding (titles, default
 * URLs, button images, log folder and version-check file names), update checks, sorting Outlook
 * attachments into inline and regular, and housekeeping of a local temp and send-queue folder
 * tree. Most edition switches read AppConstants.AccType, and GetAcceleratorType maps the
 * assembly's GuidAttribute to an edition. NewVersion downloads the edition's JSON file, fills
 * NewVersionInfo and caches the parsed version in AppConstants. UpdateDownloadUrl,
 * UpdateDownloadPath and the critical flag in ShouldShowUpdateNotification therefore rely on
 * NewVersion having been read first. The queue helpers share one root from getLocalAppFolder:
 * sentqueue holds *.json items and a failed subfolder, and a _temp_* folder counts as pending
 * while it holds link.txt.
 */
using Microsoft.Office.Interop.Outlook;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Security.Policy;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using LandaTro.Properties;
using System.Drawing;

namespace LandaTro.helpers
{
    public static class Utils
    {
        #region Class or enum
		/// <summary>
		/// Shape of the JSON file fetched by NewVersion. version is parsed into a System.Version,
		/// filename is joined onto BaseVersionUrl or the temp folder for the download, and critical
		/// lets a notification through an active snooze.
		/// </summary>
		public class VersionInfo
        {
            public string version { get; set; }
            public string filename { get; set; }
            public bool critical { get; set; }
        }
		#endregion Class or enum

		#region Fields & Properties
		public const string NewReleasesUrl = @"https://accelerator.addin-vendor.example/index.php?title=New_Releases";
		/// <summary>
		/// The logger is created on first use and named after the declaring type of the current
		/// method, which is Utils.
		/// </summary>
		private static readonly Lazy<ILog> _logger = new Lazy<ILog>(() => LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType));
		public static ILog logger => _logger.Value;
		/// <summary>
		/// One shared instance for the whole process, reachable wherever Utils is.
		/// </summary>
		public static ActiveContext ActiveContext { get; set; } = new ActiveContext();
		
        /// <summary>
        /// Each read calls Directory.CreateDirectory, which creates the folder when it is missing
        /// and otherwise returns the existing one, so callers always get a full path to a folder
        /// that exists.
        /// </summary>
        public static string AppDataLandaTro => Directory.CreateDirectory($@"{Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)}\LandaTro").FullName;        
        /// <summary>
        /// Each read makes a fresh request to AppConstants.GoogleUrl, with no caching. Opening the
        /// response stream counts as online, and any exception at all (DNS, timeout, HTTP error)
        /// counts as offline.
        /// </summary>
        public static bool IsInternetAvailable
        {
            get
            {
                try
                {
                    using (var client = new WebClient())
                    using (client.OpenRead(AppConstants.GoogleUrl))
                        return true;
                }
                catch
                {
                    return false;
                }
            }
        }

		public static VersionInfo NewVersionInfo { get; set; }
        /// <summary>
        /// The assembly version is cached in AppConstants.CurrentVersion on the first read. Later
        /// reads return the cached value, so a value set there earlier takes precedence over the
        /// assembly's.
        /// </summary>
        public static Version CurrentVersion
        {
            get
            {
                if (AppConstants.CurrentVersion != null)
                {
                    return AppConstants.CurrentVersion;
                }

                var ver_info = Assembly.GetExecutingAssembly().GetName().Version;
                AppConstants.CurrentVersion = ver_info;

                return ver_info;
            }
        }
        /// <summary>
        /// Returns the newest published version, or an empty Version (0.0) when it cannot be found.
        /// IsNewVersionAvailable compares against that, so 0.0 simply means no update.
        /// </summary>
        public static Version NewVersion
        {
            get
            {
                WebClient wc = null;
                try
                {
                    // A cached result, including the 0.0 stored after a failed parse, ends the
                    // lookup with no network access.
                    if (AppConstants.NewVersion != null)
                    {
                        return AppConstants.NewVersion;
                    }

                    // The offline case returns 0.0 without caching it, so the next read tries
                    // again.
                    if (!IsInternetAvailable)
                    {
                        Utils.logError("Please check that you have an active internet connection.");
                        return new Version();
                    }

                    wc = new WebClient();
                    // Switches the process to TLS 1.2 before the HTTPS download.
                    Utils.SelfSigned();
                    VersionInfo latest_version = JsonConvert.DeserializeObject<VersionInfo>(wc.DownloadString(NewVersionCheckUrl));
                    if (latest_version != null)
                    {
                        // NewVersionInfo is set even if version turns out to be null, so filename
                        // and critical stay reachable for the update properties.
                        NewVersionInfo = latest_version;
                        if (latest_version.version != null)
                        {
                            // new Version throws on text such as "1.2.x" or a single number like
                            // "3". The catch below then caches 0.0, and later reads do not retry.
                            AppConstants.NewVersion = new Version(latest_version.version);

                            return AppConstants.NewVersion;
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Utils.logError("NewVersion ERROR:" + ex.Message + @" (Url - " + NewVersionCheckUrl + ")");
                    // A failed download or parse is remembered as 0.0 for the rest of the process.
                    AppConstants.NewVersion = new Version();
                }
                finally
                {
                    if (wc != null) wc.Dispose();
                }

                // Reached when the JSON was null or lacked a version, and this case is not cached.
                return new Version();
            }
        }
        #endregion Fields & Properties

        #region Methods
        /// <summary>
        /// The pattern replaces each run of invalid file-name characters with one underscore. It
        /// also replaces a trailing run of dots, with any invalid characters just before it, by one
        /// underscore. Trace: "a:b." becomes "a_b_", and "x??.txt" becomes "x_.txt". Regex.Escape
        /// keeps characters such as '\' literal inside the character class.
        /// </summary>
        public static string MakeValidFileName(string name)
        {
            string invalidChars = Regex.Escape(new string(Path.GetInvalidFileNameChars()));
            string invalidRegStr = string.Format(@"([{0}]*\.+$)|([{0}]+)", invalidChars);

            return Regex.Replace(name, invalidRegStr, "_");
        }

        /// <summary>
        /// Returns the sentqueue folder or its msg subfolder under the getLocalAppFolder root. Both
        /// exist once this returns.
        /// </summary>
        public static string get_sentqueue_path(bool isMsgPath = false)
        {
            string path =  isMsgPath ? Utils.getLocalAppFolder("\\sentqueue\\msg") : Utils.getLocalAppFolder("\\sentqueue");
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        /// <summary>
        /// Counts only *.json files directly in sentqueue. Files in the msg and failed subfolders
        /// are not counted.
        /// </summary>
        public static int GetSentQueueCount()
        {
            string path = Utils.get_sentqueue_path();
            if (Directory.Exists(path))
            {
                return Directory.EnumerateFiles(path, "*.json", SearchOption.TopDirectoryOnly).Count();
            }

            return 0;
        }

        /// <summary>
        /// Builds the sent-queue label and count, then the save-file label and the number of
        /// pending _temp_* folders, joined by a newline or by ", ". Both counts hit the file system
        /// on every call.
        /// </summary>
        public static string GetCombinedQueueStats(bool isNewLineRequired = false)
        {
            if (isNewLineRequired)
            {
                return Properties.strings.SentQueue + Utils.GetSentQueueCount() + Environment.NewLine + Properties.strings.SaveFileQueue + Utils.GetFileEmailPendingFolders().Count;
            }
            else
            {
                return Properties.strings.SentQueue + Utils.GetSentQueueCount() + ", " + Properties.strings.SaveFileQueue + Utils.GetFileEmailPendingFolders().Count;

            }
        }

        /// <summary>
        /// appendPath is joined by plain concatenation, so it must begin with a backslash, e.g.
        /// "\\sentqueue" gives "&lt;LocalAppData&gt;\&lt;sub&gt;\sentqueue". An empty string
        /// returns the root itself. CreateDirectory also builds intermediate folders, so
        /// "\\sentqueue\\msg" works in one step.
        /// </summary>
        public static string getLocalAppFolder(string appendPath)
        {
            string tempFolder = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            tempFolder = tempFolder + "\\crmtogethertemp";
            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            if (appendPath != "")
            {
                tempFolder = tempFolder + appendPath;
            }

            if (!Directory.Exists(tempFolder))
            {
                Directory.CreateDirectory(tempFolder);
            }

            return tempFolder;
        }

        /// <summary>
        /// Decides whether an Outlook attachment is embedded in the body rather than a real
        /// attachment. The checks run in order: attachment flags, then the hidden property, then
        /// the content-id test (only when onehundredpercent is true), then a leading
        /// AppConstants.Tilde in the name. Any exception, including a failed read of the content-id
        /// or either integer property, returns false.
        /// </summary>
        public static bool IsEmbeddedAttachment(Attachment attachment, bool onehundredpercent = false)
        {
            try
            {
                var filename = Utils.GetFileName(attachment);
                Utils.logInfo("IsEmbeddedAttachment:" + filename);

				Utils.logInfo("IsEmbeddedAttachment type:" + attachment.Type.ToString());

				// The content id is read without its own try, so an attachment where the read
				// throws goes straight to the catch and is reported as not embedded.
				string strATTACH_CONTENT_ID = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E").ToString();
				if(strATTACH_CONTENT_ID != null && strATTACH_CONTENT_ID != "")
                {
                    Utils.logInfo("IsEmbeddedAttachment strATTACH_CONTENT_ID:" + strATTACH_CONTENT_ID);                    
                }

				// Inline images seldom carry a content location, so a missing one reads as empty.
				string strATTACH_CONTENT_LOCATION = "";
				try { strATTACH_CONTENT_LOCATION = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3713001E").ToString(); } catch { }
				if (strATTACH_CONTENT_LOCATION != null && strATTACH_CONTENT_LOCATION != "")
				{
					Utils.logInfo("IsEmbeddedAttachment strATTACH_CONTENT_LOCATION:" + strATTACH_CONTENT_LOCATION);
				}

				// The cast needs the property to come back as an int. Any exception here goes to
				// the catch, and the later checks never run.
				int intPR_ATTACHMENT_FLAGS = (int)attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37050003");
                if (intPR_ATTACHMENT_FLAGS == 6)
                {
					Utils.logInfo("IsEmbeddedAttachment GetProperty #6");
					return true;
                }

				int intPR_ATTACHMENT_HIDDEN = (int)attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x37140003");
				if (intPR_ATTACHMENT_HIDDEN == 4)
				{
					Utils.logInfo("IsEmbeddedAttachment GetProperty #4");
					return true;
				}

				// Only in strict mode, for an image whose content id contains
				// AppConstants.Ampersat after its first character: the attachment is embedded
				// exactly when the content id starts with the file name. Otherwise this branch
				// returns false right away and skips the tilde check.
				if ((strATTACH_CONTENT_ID.IndexOf(AppConstants.Ampersat) > 0) && Utils.IsImageExtension(filename) && onehundredpercent)
                {
					if (strATTACH_CONTENT_ID.IndexOf(filename) == 0)
					{
						Utils.logInfo("IsEmbeddedAttachment #5");
						return true;
                    }
                    else
                    {
                        return false;
                    }
                }
				else if (filename.StartsWith(AppConstants.Tilde))
                {
					Utils.logInfo("IsEmbeddedAttachment start with tild sign");
					return true;
                }

				Utils.logInfo("IsEmbeddedAttachment #6");
				return false;
            }
			catch (System.Exception exc)
			{
				Utils.logError("IsEmbeddedAttachment ERROR:" + exc.Message + " StackTrace : " + exc.StackTrace.ExcludeFilePath());
				return false;
			}

		}

        /// <summary>
        /// Falls back from FileName to DisplayName to "" when the Outlook property reads throw, so
        /// callers get a string even for unreadable attachments.
        /// </summary>
        public static string GetFileName(Attachment attachment)
        {
            try
            {
                Utils.logInfo("Trying to fetch FileName.");
                return attachment.FileName;
            }
            catch
            {
                Utils.logInfo("Having problem to fetch FileName, so trying to fetch DisplayName");

                try
                {
                    return attachment.DisplayName;
                }
                catch
                {
                    Utils.logInfo("Having problem to fetch DisplayName also, so returning empty");
                    return "";
                }
            }            
        }

        /// <summary>
        /// A case-insensitive suffix test against a fixed list of image extensions, so "PHOTO.JPG"
        /// passes and "jpg" without a dot does not.
        /// </summary>
        public static bool IsImageExtension(string fname)
        {
            bool bool_IsImageExtension = false;
            fname = fname.ToLower();
            if (fname.EndsWith(".jpg") || fname.EndsWith(".png") || fname.EndsWith(".bmp") || fname.EndsWith(".gif") ||
                     fname.EndsWith(".svg") || fname.EndsWith(".webp") || fname.EndsWith(".apng") || fname.EndsWith(".avif") ||
                     fname.EndsWith(".jpeg") || fname.EndsWith(".jfif") || fname.EndsWith(".pjpeg") || fname.EndsWith(".pjp"))
            {
                Utils.logInfo("IsImageExtension is true");
                bool_IsImageExtension = true;
            }

            return bool_IsImageExtension;
        }

        /// <summary>
        /// Treats only image files as inline candidates. A strict IsEmbeddedAttachment hit is
        /// inline. Failing that, any non-empty content id still makes it inline, even when the
        /// strict check returned false because the content id did not start with the file name.
        /// </summary>
        public static bool IsInlineAttachment(Attachment attachment)
        {
            try
            {
                string filename = Utils.GetFileName(attachment);
                if (!Utils.IsImageExtension(filename))
                {
                    return false;
                }

                if (Utils.IsEmbeddedAttachment(attachment, true))
                {
                    return true;
                }

                return !string.IsNullOrEmpty(GetAttachmentContentId(attachment));
            }
            catch (System.Exception exc)
            {
                Utils.logError("IsInlineAttachment ERROR:" + exc.Message + " StackTrace : " + exc.StackTrace.ExcludeFilePath());
                return false;
            }
        }

        /// <summary>
        /// A null property value or a failed read both give an empty string, so callers only need
        /// an empty-string test.
        /// </summary>
        private static string GetAttachmentContentId(Attachment attachment)
        {
            try
            {
                object contentId = attachment.PropertyAccessor.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x3712001E");
                return contentId == null ? string.Empty : contentId.ToString();
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Inserts the index before the extension: ("a.png", 2) gives "a(2).png". A null or empty
        /// name, or an index of zero or below, comes back unchanged. The result keeps only the
        /// file-name part, so any directory in fileName is dropped.
        /// </summary>
        public static string GetUniqueAttachmentName(string fileName, int duplicateIndex)
        {
            if (string.IsNullOrEmpty(fileName) || duplicateIndex <= 0)
            {
                return fileName;
            }

            string extension = Path.GetExtension(fileName);
            string baseName = Path.GetFileNameWithoutExtension(fileName);
            return baseName + "(" + duplicateIndex.ToString() + ")" + extension;
        }

        /// <summary>
        /// Reads the whole file and returns a base64 data URL. The MIME subtype is always png,
        /// whatever the file holds. FileShare.ReadWrite lets the read go ahead while another
        /// process has the file open for writing.
        /// </summary>
        public static string GetImageUrl(string imagePath)
        {
            string imageUrl = "";

            using (FileStream fs =
                new FileStream(imagePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                byte[] imageBytes = new byte[fs.Length];
                fs.Position = 0;
                fs.Read(imageBytes, 0, imageBytes.Length);
                string base64String =
                    Convert.ToBase64String(imageBytes, 0, imageBytes.Length);
                string suffix = "png";
                imageUrl = "data:image/" + suffix + ";base64," + base64String;
            }

            return imageUrl;
        }

        /// <summary>
        /// When the path exists, numbers are appended right before the extension with no separator
        /// until a free name is found. Trace: "C:\d\a.txt" and "C:\d\a1.txt" exist, so the result
        /// is "C:\d\a2.txt". A path that does not exist comes back unchanged.
        /// </summary>
        public static string GetUniqueFilename(string FileName)
        {
            int i = 0;
            string Fname = "";
            if (File.Exists(FileName))
            {
                FileInfo fi = new FileInfo(FileName);
                if (!string.IsNullOrEmpty(fi.Extension))
                {
                    Fname = fi.FullName.Substring(0, fi.FullName.LastIndexOf('.'));
                }
                else
                {
                    Fname = fi.FullName;
                }

                while (File.Exists(FileName))
                {
                    i++;
                    FileName = Fname + i.ToString() + fi.Extension;
                }
            }

            return FileName;
        }

        public static bool IsValidEmail(string email)
        {
            if (string.IsNullOrEmpty(email))
            {
                return false;
            }

            var regexString = "^[-!#$%&'*+/0-9=?A-Z^_a-z{|}~](\\.?[-!#$%&'*+/0-9=?A-Z^_a-z{|}~])*@[a-zA-Z](-?[a-zA-Z0-9])*(\\.[a-zA-Z](-?[a-zA-Z0-9])*)+$";
            Regex regex = new Regex(regexString);
            return regex.IsMatch(email);
        }

        /// <summary>
        /// Writes at Info level when AppSettings.LoggingMode is on, or always when isForce is true.
        /// The non-short-circuit | reads LoggingMode even when isForce is set.
        /// </summary>
        public static void logInfo(string val, bool isForce = false)
        {
            if (Utils.enableDebugging() | isForce)
            {
                Utils.logger.Info(val);
            }
        }

        private static bool enableDebugging()
        {
            return AppSettings.LoggingMode;
        }

        /// <summary>
        /// Shortens file paths in a string such as a stack trace. The file-name part of the first
        /// AppConstants.DirectryExtractRegexPattern match replaces every match. Null or empty input
        /// and any exception return the input unchanged.
        /// </summary>
        public static string ExcludeFilePath(this string data)
        {
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    Regex reg = new Regex(AppConstants.DirectryExtractRegexPattern, RegexOptions.IgnoreCase);
                    Match match = reg.Match(data);
                    if (match.Success)
                    {
                        string filename = Path.GetFileName(match.Value);
                        data = reg.Replace(data, filename);
                    }
                }
            }
            catch
            {
            }

            return data;
        }

        /// <summary>
        /// Returns false (allowed) only when the text matches AppConstants.UrlRegexPattern, ends
        /// with "/#/", and, lower-cased and trimmed, contains no "eware.dll" and does not end in
        /// "crm" or "crm/". Null, empty, a non-match or an exception from the regex all return
        /// true.
        /// </summary>
        public static bool IsRestrictedUrlPattern(this string data)
        {
            var isUrl = false;
            try
            {
                if (!string.IsNullOrEmpty(data))
                {
                    Regex reg = new Regex(AppConstants.UrlRegexPattern, RegexOptions.IgnoreCase);
                    isUrl = reg.IsMatch(data);
                    if (isUrl)
                    {
                        isUrl = data.EndsWith("/#/");
                    }

                    if (isUrl)
                    {
                        data = data.ToLower().Trim();
                        isUrl = !data.Contains("eware.dll") && !data.EndsWith("crm") && !data.EndsWith("crm/");
                    }
                }
            }
            catch
            {
            }

            return !isUrl;
        }

        /// <summary>
        /// Upper-cases the assembly's GuidAttribute value and compares it to three fixed GUIDs. Any
        /// other value maps to AcceleratorType.Current. The switches below read
        /// AppConstants.AccType and do not call this method.
        /// </summary>
        internal static AcceleratorType GetAcceleratorType()
        {
            var guid = Assembly.GetExecutingAssembly().GetCustomAttribute<GuidAttribute>().Value.ToUpper();

            if (guid == "5E311F7A-86D7-4592-9F0B-70F13E84B583")
            {
                return AcceleratorType.Plus;
            }
            else if (guid == "6E311F7A-86D7-4592-9F0B-70F13E84B584")
            {
                return AcceleratorType.Lite;
            }
            else if (guid == "7E311F7A-86D7-4592-9F0B-70F13E84B585")
            {
                return AcceleratorType.Sage300;
            }
            else
            {
                return AcceleratorType.Current;
            }
        }

        /// <summary>
        /// Localized product title per edition, with Properties.strings.Accelerator for Current and
        /// any other value.
        /// </summary>
        internal static String GetTitle()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return Properties.strings.Plus;
                    }
                case AcceleratorType.Lite:
                    {
                        return Properties.strings.Lite;
                    }
                case AcceleratorType.Sage300:
                    {
                        return Properties.strings.Sage300;
                    }
                default:
                    {
                        return Properties.strings.Accelerator;
                    }
            }
        }

        /// <summary>
        /// Localized dialog caption per edition, mirroring GetTitle.
        /// </summary>
        internal static String GetDialogTitle()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return Properties.strings.ZalnoFenPlus;
                    }
                case AcceleratorType.Lite:
                    {
                        return Properties.strings.ZalnoFenLite;
                    }
                case AcceleratorType.Sage300:
                    {
                        return Properties.strings.ZalnoFen300;
                    }
                default:
                    {
                        return Properties.strings.ZalnoFen;
                    }
            }
        }

        /// <summary>
        /// Built-in server address per edition. Current and any other value get an empty string, so
        /// callers must handle "" as no default.
        /// </summary>
        internal static string GetDefaultUrl()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return "https://acplus1.addin-vendor.example/#/";
                    }
                case AcceleratorType.Lite:
                    {
                        return "https://aclite1.addin-vendor.example/#/";
                    }
                case AcceleratorType.Sage300:
                    {
                        return "https://ac300.addin-vendor.example/#/";
                    }
                default:
                    {
                        return "";
                    }
            }
        }

        /// <summary>
        /// Each of these image getters returns a new Bitmap built from the edition's resource on
        /// every call. The caller owns it and should dispose it.
        /// </summary>
        internal static Bitmap GetAcceleratorButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.acceleratorplus);
                    }
                case AcceleratorType.Lite:
                    {
                        return new Bitmap(Resources.acceleratorlite);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.accelerator300);
                    }
                default:
                    {
                        return new Bitmap(Resources.accelerator);
                    }
            }
        }

        internal static Bitmap GetSaveEmailButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.saveemailplus);
                    }
                case AcceleratorType.Lite:
                    {
                        return new Bitmap(Resources.saveemaillite);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.saveemail300);
                    }
                default:
                    {
                        return new Bitmap(Resources.saveemail);
                    }
            }
        }

        internal static Bitmap GetSettingsButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.settingsplus);
                    }
                case AcceleratorType.Lite:
                    {
                        return new Bitmap(Resources.settingslite);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.settings300);
                    }
                default:
                    {
                        return new Bitmap(Resources.settings);
                    }
            }
        }

        internal static Bitmap GetSendAndPromptButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.sendandpromptplus);
                    }
                case AcceleratorType.Lite:
                    {
                        return new Bitmap(Resources.sendandpromptlite);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.sendandprompt300);
                    }
                default:
                    {
                        return new Bitmap(Resources.sendandprompt);
                    }
            }
        }

        /// <summary>
        /// There is no Lite case here or in the three getters below, so Lite gets the default
        /// image.
        /// </summary>
        internal static Bitmap GetSendOnlyButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.sendonlyplus);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.sendonly300);
                    }
                default:
                    {
                        return new Bitmap(Resources.sendonly);
                    }
            }
        }

        internal static Bitmap GetAddressBookButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.addressbookplus);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.addressbook300);
                    }
                default:
                    {
                        return new Bitmap(Resources.addressbook);
                    }
            }
        }

        internal static Bitmap GetSharedDocumentsButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.shareddocumentsplus);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.shareddocuments300);
                    }
                default:
                    {
                        return new Bitmap(Resources.shareddocuments);
                    }
            }
        }

        internal static Bitmap GetEmailTemplatesButtonImg()
        {
            switch(AppConstants.AccType)
            {
                case AcceleratorType.Plus:
                    {
                        return new Bitmap(Resources.emailtemplatesplus);
                    }
                case AcceleratorType.Sage300:
                    {
                        return new Bitmap(Resources.emailtemplates300);
                    }
                default:
                    {
                        return new Bitmap(Resources.emailtemplates);
                    }
            }
        }

        /// <summary>
        /// Lists the _temp_* folders directly under the getLocalAppFolder root that hold a link.txt
        /// file. A folder whose file enumeration throws is logged and left out. With
        /// logDiagnostics, each folder's file names and the totals are written as forced Info
        /// lines, whatever the logging mode.
        /// </summary>
        internal static List<string> GetFileEmailPendingFolders(bool logDiagnostics = false)
        {
            List<string> listFiles = new List<string>();

            string tempFolder = Utils.getLocalAppFolder("");
            List<string> tempDirectories = Directory.EnumerateDirectories(tempFolder, "_temp_*").ToList<string>();
            foreach (string directory in tempDirectories)
            {
                string file = null;
                try
                {
                    file = Directory.EnumerateFiles(directory, "link.txt").FirstOrDefault<string>();

                }
                catch (System.Exception ex)
                {
                    Utils.logger.Error("UploadManager GetFileEmailPendingFolders enumerate Error:" + ex.Message + " Dir:" + directory);
                }

                if (logDiagnostics)
                {
                    var directoryFiles = string.Empty;
                    try
                    {
                        directoryFiles = string.Join(", ", Directory.EnumerateFiles(directory).Select(f => Path.GetFileName(f)));
                    }
                    catch
                    {
                    }

                    Utils.logInfo("UploadManager pending folder scan: " + directory + " hasLink=" + (!string.IsNullOrEmpty(file)).ToString() + " files=[" + directoryFiles + "]", true);
                }

                if (!string.IsNullOrEmpty(file))
                {
                    listFiles.Add(directory);
                }
            }

            if (logDiagnostics)
            {
                Utils.logInfo("UploadManager pending folder scan root: " + tempFolder + " _temp_* dirs=" + tempDirectories.Count.ToString() + " pending=" + listFiles.Count.ToString(), true);
            }

            return listFiles;
        }

        /// <summary>
        /// Changes process-wide ServicePointManager settings: it enables Expect100Continue and
        /// limits the protocol to TLS 1.2. This affects every later WebClient or HttpWebRequest in
        /// the process, not only the next call.
        /// </summary>
        public static void SelfSigned()
        {
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Returns the edition's log folder name, or with isFullPath the full path under roaming
        /// application data, ending in "\logs\".
        /// </summary>
        internal static string GetLogFolder(bool isFullPath = false)
        {
            string folder = String.Empty;
            if (AppConstants.AccType == AcceleratorType.Plus)
            {
                folder = "LandaTroPlus";
            }
            else if (AppConstants.AccType == AcceleratorType.Lite)
            {
                folder = "LandaTroLite";
            }
            else if (AppConstants.AccType == AcceleratorType.Sage300)
            {
                folder = "LandaTroSage300";
            }
            else
            {
                folder = "LandaTro";
            }

            if (isFullPath)
            {
                folder = $@"{Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)}\CRM Together\{folder}\logs\";
            }

            return folder;
        }

        internal static string GetCurrentFolder()
        {
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            string path = Uri.UnescapeDataString(uri.Path + uri.Fragment);
            return Path.GetDirectoryName(path);
        }

        /// <summary>
        /// Only moves files older than two days: a file created 3 days ago goes to a "failed"
        /// folder beside it, and one created 1.5 days ago stays. A failure such as a target name
        /// that already exists is caught and logged, and the file stays where it is.
        /// </summary>
        internal static void MoveItemToFailedFolder(string file, bool deletedFile = false)
        {
            if (deletedFile)
            {
                return;
            }

            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return;
            }

            try
            {
                string fn = Path.GetFileName(file);
                string NewPath = Path.Combine(Path.GetDirectoryName(file), "failed");
                DateTime createTime = File.GetCreationTime(file);
                TimeSpan diff = DateTime.Now - createTime;

                if (diff.TotalDays <= 2)
                {
                    return;
                }

                if (!Directory.Exists(NewPath))
                {
                    Directory.CreateDirectory(NewPath);
                }

                logger.Error("UploadManager fileemail ERROR Move:");
                File.Move(file, Path.Combine(NewPath, fn));
                logger.Error("UploadManager fileemail ERROR Move Complete:" + Path.Combine(NewPath, fn));
            }
            catch (System.Exception ex)
            {
                logger.Error("UploadManager MoveItemToFailedFolder Error:" + ex.Message + " File:" + (file ?? "(null)") + " StackTrace:" + (ex.StackTrace ?? string.Empty).ExcludeFilePath());
            }
        }

        internal static void MoveDirectoryToFailedFolder(string directory)
        {
            string newPath = null;
            try
            {
                if (string.IsNullOrEmpty(directory) || !Directory.Exists(directory))
                {
                    return;
                }

                // The target is a sibling tree of the folder. Trace: "...\root\_temp_abc\" is
                // trimmed to "...\root\_temp_abc" and moved to
                // "...\root\sentqueue\failed\_temp_abc". For a folder directly under the
                // getLocalAppFolder root, this is the same sentqueue folder that
                // get_sentqueue_path returns.
                newPath = Path.Combine(Path.GetDirectoryName(directory.TrimEnd('\\')), "sentqueue", "failed", new DirectoryInfo(directory).Name);
                string failedParentPath = Path.GetDirectoryName(newPath);
                if (!Directory.Exists(failedParentPath))
                {
                    Directory.CreateDirectory(failedParentPath);
                }

                // A name clash gets a local-time suffix, e.g. "_temp_abc_20240101120000", so an
                // earlier failed copy is not overwritten.
                if (Directory.Exists(newPath))
                {
                    newPath = newPath + "_" + DateTime.Now.ToString("yyyyMMddHHmmss");
                }

                Utils.logInfo("UploadManager MoveDirectoryToFailedFolder Move: " + directory + " => " + newPath, true);
                Directory.Move(directory, newPath);
                Utils.logInfo("UploadManager MoveDirectoryToFailedFolder Move Complete: " + directory + " => " + newPath, true);
            }
            catch (System.Exception ex)
            {
                logger.Error("UploadManager MoveDirectoryToFailedFolder Error:" + ex.Message + " Source:" + (directory ?? "(null)") + " Target:" + (newPath ?? "(unknown)") + " StackTrace:" + (ex.StackTrace ?? string.Empty).ExcludeFilePath());
            }
        }

        /// <summary>
        /// Deletes the folder and everything in it only when it has no link.txt. Folders that still
        /// hold one are the pending items that GetFileEmailPendingFolders reports, and they are
        /// kept. Errors are logged and not thrown.
        /// </summary>
        internal static void CleanupTempFolder(string pathname)
        {
            try
            {
                if (string.IsNullOrEmpty(pathname) || !Directory.Exists(pathname))
                {
                    return;
                }

                string link = Path.Combine(pathname, "link.txt");
                if (!File.Exists(link))
                {
                    //link.txt is not exists so delete it
                    Directory.Delete(pathname, true);
                }
            }
            catch (System.Exception ex)
            {
                logger.Error("UploadManager CleanupTempFolder Error:" + ex.Message);
            }
        }

        /// <summary>
        /// Reading this may trigger the network lookup in NewVersion. A failed lookup yields 0.0,
        /// which is never greater than the current version, so the result is false.
        /// </summary>
        public static bool IsNewVersionAvailable
        {
            get
            {
                if (Utils.CurrentVersion < Utils.NewVersion)
                {
                    return true;
                }

                return false;
            }
        }

		public static bool IsUpdateNotificationTestMode
		{
			get { return IsTruthyEnvironmentFlag("LANNORIX_TEST_UPDATE_NOTIFICATION"); }
		}

		public static bool IsUpdateNotificationAllowInstallTestMode
		{
			get { return IsTruthyEnvironmentFlag("LANNORIX_TEST_UPDATE_ALLOW_INSTALL"); }
		}

		/// <summary>
		/// A variable that is unset, or set to anything other than "1", "true" or "yes" in any
		/// letter case, reads as false.
		/// </summary>
		private static bool IsTruthyEnvironmentFlag(string variableName)
		{
			string value = Environment.GetEnvironmentVariable(variableName);
			return string.Equals(value, "1", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(value, "true", StringComparison.OrdinalIgnoreCase)
				|| string.Equals(value, "yes", StringComparison.OrdinalIgnoreCase);
		}

		public static bool ShouldShowUpdateNotification
        {
            get
            {
                if (IsUpdateNotificationTestMode)
                {
                    return true;
                }

				DateTime snoozeUntil;
                if (DateTime.TryParse(RegistryHelper.GetRegistryValueFromSystem(AppConstants.UpdateNotificationSnoozeUntil, false), null, System.Globalization.DateTimeStyles.RoundtripKind, out snoozeUntil) && snoozeUntil > DateTime.UtcNow)
                {
                    // NewVersionInfo is filled only by a NewVersion read, and this getter reads
                    // NewVersion after this check. So the critical flag counts only if NewVersion
                    // was read earlier.
                    if (NewVersionInfo == null || !NewVersionInfo.critical)
                    {
                        return false;
                    }
                }

                string latestVersion = NewVersion.ToString();
                return !string.Equals(RegistryHelper.GetRegistryValueFromSystem(AppConstants.UpdateNotificationLastVersion, false), latestVersion, StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Stores UTC now plus the duration in round-trip "o" format, which
        /// ShouldShowUpdateNotification parses with RoundtripKind and compares against
        /// DateTime.UtcNow.
        /// </summary>
        public static void SnoozeUpdateNotification(TimeSpan duration)
        {
            RegistryHelper.SetRegistryValueToSystem(AppConstants.UpdateNotificationSnoozeUntil, DateTime.UtcNow.Add(duration).ToString("o"));
        }

        public static string BaseVersionUrl
        {
            get
            {
                // A value under the add-in's key (AppConstants.BaseVersionUrl) replaces the
                // built-in address; it should end with '/' like the built-in one.
                return RegistryHelper.GetValue("https://update.addin-vendor.example/", AppConstants.BaseVersionUrl);
            }
        }

        /// <summary>
        /// Version-check file names, one per edition. NewVersionCheckUrl picks one and appends it
        /// to BaseVersionUrl.
        /// </summary>
        public static string VersionCheckFile
        {
            get 
            {
                return "index.json";
            }
        }

        public static string VersionCheckFilePlus
        {
            get 
            {
                return "indexPlus.json";
            }
        }

        public static string VersionCheckFileLite
        {
            get 
            {
                return "indexLite.json";
            }
        }

        public static string VersionCheckFile300
        {
            get 
            {
                return "index300.json";
            }
        }

        /// <summary>
        /// Path.Combine adds no backslash when the base already ends with '/', so a base such as
        /// ".../" plus "indexPlus.json" stays a valid URL.
        /// </summary>
        public static string NewVersionCheckUrl
        {
            get 
            {
                if (AppConstants.AccType == AcceleratorType.Plus)
                {
                    return Path.Combine(BaseVersionUrl, VersionCheckFilePlus);
                }
                else if (AppConstants.AccType == AcceleratorType.Lite)
                {
                    return Path.Combine(BaseVersionUrl, VersionCheckFileLite);
                }
                else if (AppConstants.AccType == AcceleratorType.Sage300)
                {
                    return Path.Combine(BaseVersionUrl, VersionCheckFile300);
                }
                else
                {
                    return Path.Combine(BaseVersionUrl, VersionCheckFile);
                }
            }
        }

        /// <summary>
        /// Needs NewVersion to have loaded NewVersionInfo first. While it is null, this and
        /// UpdateDownloadPath throw NullReferenceException.
        /// </summary>
        public static string UpdateDownloadUrl
        {
            get 
            {
                return Path.Combine(BaseVersionUrl, NewVersionInfo.filename);
            }
        }

        public static string UpdateDownloadPath
        {
            get
            {
                return Path.Combine(Path.GetTempPath(), NewVersionInfo.filename);
            }
        }

        /// <summary>
        /// Tries AppConstants.ImgSrcCidMatchPattern first and falls back to
        /// ImgSrcCidWithoutCloseMatchPattern. The returned Match may be unsuccessful, so callers
        /// should check Success.
        /// </summary>
        public static Match RegexMatch(string text)
        {
            Match match = Regex.Match(text, AppConstants.ImgSrcCidMatchPattern, RegexOptions.IgnoreCase);
            if (!match.Success)
            {
                match = Regex.Match(text, AppConstants.ImgSrcCidWithoutCloseMatchPattern, RegexOptions.IgnoreCase);
            }

            return match;
        }

        /// <summary>
        /// Same two patterns, returning capture group 1. A failed match has an empty group value,
        /// which triggers the fallback, and "" comes back when neither pattern matches.
        /// </summary>
        public static string RegexMatchString(string text)
        {
            string strMatch = Regex.Match(text, AppConstants.ImgSrcCidMatchPattern, RegexOptions.IgnoreCase).Groups[1].Value;
            if (string.IsNullOrEmpty(strMatch))
            {
                strMatch = Regex.Match(text, AppConstants.ImgSrcCidWithoutCloseMatchPattern, RegexOptions.IgnoreCase).Groups[1].Value;
            }

            return strMatch;
        }

		/// <summary>
		/// Reads the file version of the binary at AppConstants.EdgeFilePath. A missing file or any
		/// other failure returns AppConstants.Empty.
		/// </summary>
		internal static string GetEdgeVersionByFile()
        {
			try
			{
				return FileVersionInfo.GetVersionInfo(AppConstants.EdgeFilePath).FileVersion;
			}
			catch
			{
			}

			return AppConstants.Empty;
		}

		#endregion Methods

		#region Exceptions
		/// <summary>
		/// Always logs at Error level, whatever the logging mode, and prefixes each message with
		/// the client, WebView2 runtime and Edge versions. Calling it reads CurrentVersion, which
		/// caches the assembly version.
		/// </summary>
		public static void logError(string val)
		{
            Utils.logger.Error("Client version: " + Utils.CurrentVersion.ToString() + ", WebView2RuntimeVersion: " + AppConstants.WebView2RuntimeVersion + ", MicrosoftEdgeVersion: " + AppConstants.MicrosoftEdgeVersion + " - " + val);
		}
		#endregion Exceptions
	}
}
