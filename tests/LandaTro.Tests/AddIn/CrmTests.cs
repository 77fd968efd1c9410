/*
 * Drives the add-in's mail filing and calendar sync against a separate CRM server process, and
 * checks both what the add-in leaves in Outlook and what the server wrote to disk. CrmStandIn
 * starts that process once per test class through IClassFixture and reads back the files it
 * stored. WaitForUpload blocks until UploadManager's background worker has finished, so the
 * assertions see completed posts. Each test points a webhook setting at the server, triggers a
 * ribbon handler or an item save, waits, and then restores in finally blocks the shared static
 * settings it changed; CrmTests.Dispose waits once more after every test.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using LandaTro.helpers;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Newtonsoft.Json.Linq;
using Xunit;

namespace LandaTro.Tests.AddIn
{
    /// <summary>The CRM server stand-in (stubs/CrmServer) on a free port, keeping what it receives in a temp folder.</summary>
    public sealed class CrmStandIn : IDisposable
    {
        /// <summary>
        /// Each instance gets a fresh GUID folder under the temp path, so every test class's server
        /// starts with an empty store.
        /// </summary>
        public readonly string Url, Dir = Path.Combine(Path.GetTempPath(), "crm-" + Guid.NewGuid().ToString("N"));
        readonly Process process;

        public CrmStandIn()
        {
            int port = LocalServer.FreePort();
            Url = "http://127.0.0.1:" + port + "/";
            // The executable is looked up five folders above the test assembly's folder, so the
            // stubs tree must sit there with CrmServer already built in Debug.
            string exe = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(typeof(CrmStandIn).Assembly.Location), "../../../../../stubs/CrmServer/bin/Debug/net48/CrmServer.exe"));
            // The server is started through mono; the quoted paths survive spaces, and stdout is
            // redirected so the server's output can be watched.
            process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\" --port " + port + " --dir \"" + Dir + "\"") { UseShellExecute = false, RedirectStandardOutput = true });
            ManualResetEvent listening = new ManualResetEvent(false);
            // Any output line counts as the sign that the server is ready; without one within 20
            // seconds the fixture fails.
            process.OutputDataReceived += (s, e) => listening.Set();
            process.BeginOutputReadLine();
            Assert.True(listening.WaitOne(20000), "CRM stand-in did not start");
        }

        /// <summary>What the server stored under emails/, attachments/&lt;n&gt;/ or appointments/, in order.</summary>
        public string[] Files(string kind)
        {
            string folder = Path.Combine(Dir, kind);
            // Sorting by length and then by text puts unpadded numeric names in number order, e.g.
            // 9.json before 10.json, and notes.txt before notes(1).txt; a missing folder gives an
            // empty array.
            return Directory.Exists(folder) ? Directory.GetFiles(folder).OrderBy(f => f.Length).ThenBy(f => f).ToArray() : new string[0];
        }

        public void Dispose()
        {
            // The process is killed and awaited before its folder is deleted; an IOException from
            // the delete is swallowed.
            process.Kill();
            process.WaitForExit();
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }

        /// <summary>UploadManager's posts run on its worker thread: waits (bounded) until it has finished.</summary>
        public static void WaitForUpload()
        {
            // UploadManager keeps its worker in a private static field named worker; null means no
            // upload was ever started, and Join on a finished thread returns true at once.
            Thread worker = (Thread)typeof(UploadManager).GetField("worker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.True(worker == null || worker.Join(60000), "upload still running");
        }
    }

    /// <summary>Add-in tests that file to the CRM stand-in; none leaves an upload running for the next test.</summary>
    public abstract class CrmTests : IClassFixture<CrmStandIn>, IDisposable
    {
        protected readonly AddInFixture f;
        protected readonly CrmStandIn crm;

        protected CrmTests(AddInFixture f, CrmStandIn crm)
        {
            this.f = f;
            this.crm = crm;
        }

        /// <summary>The upload worker reads the webhook address again: the next test's must not reach it.</summary>
        public void Dispose()
        {
            CrmStandIn.WaitForUpload();
        }
    }

    /// <summary>A6, A7, A16, A17: filing mails to the CRM stand-in through the ribbon.</summary>
    [Collection("AddIn")]
    public class FilingTests : CrmTests
    {
        public FilingTests(AddInFixture f, CrmStandIn crm) : base(f, crm) { }

        /// <summary>
        /// The false variant holds the .json entries of mails waiting to be filed; the
        /// failing-server cleanup uses the true variant for .msg copies.
        /// </summary>
        static string QueueFolder { get { return Utils.get_sentqueue_path(false); } }

        void Connected(string fileemailPath, System.Action run)
        {
            f.AddIn.setInstanceSettings("crm-test", "{}");
            f.AddIn.setValue("fileemail_url", crm.Url + fileemailPath);
            try
            {
                run();
            }
            finally
            {
                f.AddIn.instanceSettingsList.RemoveAll(s => s.connectionName == "crm-test");
                UploadManager.fileemail_url = "";
                Utils.ActiveContext = new ActiveContext();
                f.Session.Select();
            }
        }

        [Fact]
        public void SendAndFileFilesTheSentMailWithBothAttachments()
        {
            string subject = "Offer " + Guid.NewGuid().ToString("N");
            string dir = Path.Combine(Path.GetTempPath(), subject);
            MailItem mail = (MailItem)f.Session.CreateItem(OlItemType.olMailItem);
            mail.To = "carl.dahl@example.org";
            mail.Subject = subject;
            mail.Body = "Dear Carl, here is the offer.";
            foreach (string part in new[] { "a", "b" }) // two attachments of the same name
            {
                // Each copy of notes.txt needs its own subfolder, since one folder cannot hold two
                // files of the same name.
                Directory.CreateDirectory(Path.Combine(dir, part));
                File.WriteAllText(Path.Combine(dir, part, "notes.txt"), "notes " + part);
                mail.Attachments.Add(Path.Combine(dir, part, "notes.txt"));
            }
            Inspector inspector = f.Session.OpenInspector(mail);
            Connected("fileemail", () =>
            {
                Utils.ActiveContext = new ActiveContext { connection = "crm-test", entity = "account", entityid = "A-100" }; // as the compose page's setContext
                f.Ribbon.btnCustomSendAndFile_Click(new RibbonControl("btnCustomSendAndFile", inspector));
                CrmStandIn.WaitForUpload();
            });
            Directory.Delete(dir, true);

            MailItem sent = f.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Cast<MailItem>().Single(m => m.Subject == subject);
            // The sent copy is stamped with the context: its category is the entity and its CRM Id
            // property is the entity id.
            Assert.Equal("account", sent.Categories);
            Assert.Equal("A-100", sent.UserProperties.Find("CRM Id").Value);
            Assert.Contains("<<CTCONV:test.user@example.com|" + sent.ConversationID + ">>", sent.Body); // the HTML as read, not parsed away as a tag
            // Neither the queue in memory nor the queue folder keeps an entry for the filed mail.
            Assert.Empty(f.AddIn.ToFileQueue);
            Assert.Empty(Directory.GetFiles(QueueFolder, "*.json"));
            Assert.Empty(Directory.GetDirectories(Utils.getLocalAppFolder(""), "_temp_*")); // no attachment left to retry
            // The stored email's file name, without extension, also names its attachments folder;
            // the unique subject picks the right file.
            string n = Path.GetFileNameWithoutExtension(crm.Files("emails").Single(p => File.ReadAllText(p).Contains(subject)));
            Assert.Equal(new[] { "notes a", "notes b" }, crm.Files("attachments/" + n).Select(File.ReadAllText).ToArray());
            // The contents keep their order, and the second notes.txt is stored as notes(1).txt,
            // which the length-first sort lists second.
            Assert.Equal(new[] { "notes.txt", "notes(1).txt" }, crm.Files("attachments/" + n).Select(Path.GetFileName).ToArray());
        }

        [Fact]
        public void EachSentMailIsFiledWithItsOwnQueueEntry()
        {
            MailItem waiting = f.Session.AddReceivedMail("Still sending " + Guid.NewGuid().ToString("N"), "text", "Ben Cole", "ben.cole@example.org");
            MailItem mail = (MailItem)f.Session.CreateItem(OlItemType.olMailItem);
            mail.To = "carl.dahl@example.org";
            mail.Subject = "Order " + Guid.NewGuid().ToString("N");
            Inspector inspector = f.Session.OpenInspector(mail);
            Connected("fileemail", () =>
            {
                Utils.ActiveContext = new ActiveContext { connection = "crm-test", entity = "contact", entityid = "C-7" };
                f.AddIn.QueueToFile(waiting, false, true); // queued, its Sent Items copy not there yet
                Utils.ActiveContext = new ActiveContext { connection = "crm-test", entity = "account", entityid = "A-100" };
                // The mail being sent is filed under the second context while the first entry
                // still waits in the queue.
                f.Ribbon.btnCustomSendAndFile_Click(new RibbonControl("btnCustomSendAndFile", inspector));
                CrmStandIn.WaitForUpload();
            });
            // Dequeue checks the untouched entry, which still has its own subject and entity id,
            // and also removes it so the queue is empty afterwards.
            QueuedItem left = f.AddIn.ToFileQueue.Dequeue();
            Assert.Equal(waiting.Subject + " C-7", left.subjectflag + " " + left.entityid);
            Assert.Empty(f.AddIn.ToFileQueue);
            // The server got the sent mail with the second context's entity id, not the queued
            // entry's.
            Assert.Equal("A-100", (string)crm.Files("emails").Select(p => JObject.Parse(File.ReadAllText(p))).Single(j => j.ToString().Contains(mail.Subject))["entityid"]);
        }

        [Fact]
        public void SaveEmailFilesTheSelectedMailWithItsPhoneNumbers()
        {
            string subject = "Call back " + Guid.NewGuid().ToString("N");
            MailItem mail = f.Session.AddReceivedMail(subject, "Please call Tel: +44 20 7946 0000 or 555 1234, see https://example.org/offer", "Anna Berg", "anna.berg@example.org");
            // This is a static switch, turned back off in finally so that other tests file without
            // parsing.
            AppSettings.EnablePhoneNumberParse = true;
            try
            {
                Connected("fileemail", () =>
                {
                    f.Session.Select(mail);
                    f.Ribbon.btnSave_Click(new RibbonControl("btnSave", f.Session.ActiveExplorer));
                    CrmStandIn.WaitForUpload();
                });
            }
            finally
            {
                AppSettings.EnablePhoneNumberParse = false;
            }

            JObject email = crm.Files("emails").Select(p => JObject.Parse(File.ReadAllText(p))).Single(j => j.ToString().Contains(subject));
            JToken data = email["emaildata"]["EmailList"][0];
            Assert.Equal("anna.berg@example.org", (string)data["from"]["emailAddress"]);
            // The international number comes back with its area code in parentheses and the local
            // one as written; the link in the body is listed under urls.
            Assert.Equal(new[] { "+44 (20) 7946 0000", "555 1234" }, data["phoneNumbers"].Select(p => (string)p["number"]).ToArray());
            Assert.Equal("https://example.org/offer", (string)data["urls"][0]["link"]);
            Assert.NotNull(mail.UserProperties.Find("CRM Status"));
            Assert.Empty(Directory.GetFiles(QueueFolder, "*.json"));
        }

        [Fact]
        public void ReplyToATrackedMailCarriesItsConversationMarker()
        {
            MailItem tracked = f.Session.AddReceivedMail("Tracked", "text", "Ben Cole", "ben.cole@example.org");
            ConversationIdBodyMarker.Embed(tracked, "test.user@example.com", "CONV-1");
            MailItem plain = f.Session.AddReceivedMail("Plain", "text", "Ben Cole", "ben.cole@example.org");
            f.Session.Select(tracked);
            f.Session.Select(plain);
            f.Session.Select();

            MailItem reply = ((_MailItem)tracked).Reply();
            // The reply to the marked mail carries its conversation id back out through
            // TryExtract; a reply to the unmarked mail yields null.
            Assert.Equal("CONV-1", ConversationIdBodyMarker.TryExtract(reply, f.Session.Application).ConversationId);
            Assert.Null(ConversationIdBodyMarker.TryExtract(((_MailItem)plain).Reply(), f.Session.Application));
        }

        [Fact]
        public void FailingServerKeepsTheMailQueuedAndOldOnesMoveToFailed()
        {
            MailItem mail = f.Session.AddReceivedMail("Refused " + Guid.NewGuid().ToString("N"), "text", "Ben Cole", "ben.cole@example.org");
            string json = null;
            try
            {
                // Posting under fail/ produces the failed post this test relies on.
                Connected("fail/fileemail", () =>
                {
                    f.Session.Select(mail);
                    f.Ribbon.btnSave_Click(new RibbonControl("btnSave", f.Session.ActiveExplorer));
                    CrmStandIn.WaitForUpload();
                });
                // The failed post leaves exactly one .json entry in the queue folder, or Single
                // throws.
                json = Directory.GetFiles(QueueFolder, "*.json").Single();
                Assert.True(f.Ribbon.btnWebhookError_isVisible(null));
                Assert.Equal("", UploadManager.fileemail_url);

                File.SetLastWriteTime(json, DateTime.Now.AddDays(-3)); // Mono gives the earliest time as creation time
                // Connected cleared the webhook address in its finally block, so it is set again
                // before the retry.
                f.AddIn.setValue("fileemail_url", crm.Url + "fail/fileemail");
                // Running the queue again, with the entry now dated three days back, moves it to
                // the failed subfolder instead of keeping it queued.
                UploadManager.Execute();
                CrmStandIn.WaitForUpload();
                Assert.False(File.Exists(json));
                Assert.True(File.Exists(Path.Combine(QueueFolder, "failed", Path.GetFileName(json))));
            }
            finally
            {
                // Cleanup removes the entry from both queue folders and the saved .msg copy, and
                // resets the static webhook error state.
                if (json != null)
                {
                    json.DeleteFile();
                    Path.Combine(QueueFolder, "failed", Path.GetFileName(json)).DeleteFile();
                }
                Path.Combine(Utils.get_sentqueue_path(true), mail.EntryID + ".msg").DeleteFile();
                AppConstants.IsWebhookErrorExist = false;
                AppConstants.WebhookErrorsDetail = "";
            }
        }
    }

    /// <summary>A12: the Add to CRM toggle and the calendar sync to the appointment webhook.</summary>
    [Collection("AddIn")]
    public class CalendarTests : CrmTests
    {
        public CalendarTests(AddInFixture f, CrmStandIn crm) : base(f, crm) { }

        /// <summary>A new appointment in its window, marked with Add to CRM or not, saved.</summary>
        AppointmentItem Saved(string subject, bool addToCrm, int day)
        {
            AppointmentItem appt = (AppointmentItem)f.Session.CreateItem(OlItemType.olAppointmentItem);
            appt.Subject = subject;
            appt.Location = "Room 2";
            // Each call takes its own day at 9:00 for one hour, so the saved items never overlap.
            appt.Start = new DateTime(2030, 5, day, 9, 0, 0);
            appt.End = appt.Start.AddHours(1);
            Inspector inspector = f.Session.OpenInspector(appt);
            RibbonControl toggle = new RibbonControl("btnAddToCRM", inspector);
            Assert.True(f.Ribbon.btnAddToCRM_isVisible(toggle));
            // Every appointment is switched on first, so the unmarked case goes through the
            // toggle's off path.
            f.Ribbon.btnAddToCRM_Click(toggle, true);
            f.Ribbon.btnAddToCRM_Click(toggle, addToCrm); // off takes the marker out again
            Assert.Equal(addToCrm, f.Ribbon.btnAddToCRM_isPressed(toggle));
            appt.Save();
            inspector.Close(OlInspectorClose.olDiscard);
            // Waiting after each save keeps the posts in the order the appointments were saved.
            CrmStandIn.WaitForUpload();
            return appt;
        }

        [Fact]
        public void MarkedAppointmentsAreSentOnAddChangeAndDelete()
        {
            string id = Guid.NewGuid().ToString("N");
            f.AddIn.setValue("apptwebhook_url", crm.Url + "apptwebhook");
            try
            {
                AppointmentItem visit = Saved("Visit " + id, true, 2);
                AppointmentItem call = Saved("Call " + id, true, 3);
                Saved("Lunch " + id, false, 4);
                visit.Location = "Room 9";
                visit.Save();
                CrmStandIn.WaitForUpload();
                call.Delete();
                CrmStandIn.WaitForUpload();
            }
            finally
            {
                UploadManager.apptwebhook_url = "";
            }

            // Every stored appointments file is a JSON array; the arrays are flattened in Files
            // order, and only items whose subject ends with this test's id are kept.
            JObject[] sent = crm.Files("appointments").SelectMany(p => JArray.Parse(File.ReadAllText(p))).Cast<JObject>()
                .Where(a => ((string)a["subject"]).EndsWith(id)).ToArray();
            // Expected posts are both marked items on save, then the visit again after its move,
            // then the call flagged deleted; the unmarked lunch never appears. For example, the
            // moved visit reads Visit Room 9 False: first word, location and deleted flag.
            Assert.Equal(new[] { "Visit Room 2 False", "Call Room 2 False", "Visit Room 9 False", "Call Room 2 True" },
                sent.Select(a => a["subject"].ToString().Split(' ')[0] + " " + a["location"] + " " + a["deleted"]).ToArray());
            // The visit's update is posted under the id it was first sent with.
            Assert.Equal(sent[0]["id"], sent[2]["id"]);
            Assert.Equal(9, (int)sent[0]["start"]["hour"]);
            // Entries that were posted leave AppointmentList, so none stay pending.
            Assert.Empty(f.AddIn.AppointmentList);
        }

        [Fact]
        public void PendingAppointmentsKeepOneEntryAndEndWithTheirDeletion()
        {
            f.AddIn.setValue("apptwebhook_url", ""); // nothing is posted: the list keeps what is pending
            try
            {
                AppointmentItem appt = Saved("Review", true, 5);
                Saved("Private", false, 6);
                appt.Subject = "Review v2";
                appt.Save();
                appt.Save();
                // There is one pending entry per marked appointment, carrying its latest subject
                // even after a second unchanged save; the unmarked appointment never enters the
                // list.
                Assert.Equal("Review v2", f.AddIn.AppointmentList.Single().subject);
                appt.Delete();
                // Deleting keeps that same entry, flagged as deleted, rather than dropping it.
                Assert.True(f.AddIn.AppointmentList.Single().deleted);
            }
            finally
            {
                // The list is cleared so that later tests expecting an empty list start from one.
                f.AddIn.AppointmentList.Clear();
            }
        }

        [Fact]
        public void CalendarLinkOffWiresNoCalendarAndHidesTheToggle()
        {
            AppSettings.EnableCalendarLink = false;
            try
            {
                Store store = f.Session.AddStore("Other " + Guid.NewGuid().ToString("N"));
                new StoreWrapper(f.AddIn, store);
                AppointmentItem appt = (AppointmentItem)store.GetDefaultFolder(OlDefaultFolders.olFolderCalendar).Items.Add(OlItemType.olAppointmentItem);
                appt.Subject = "Unlinked";
                // The body holds the add-in's CRMFlag text, so the empty list shows that the save
                // was not picked up, not merely left unmarked.
                appt.Body = "\n" + f.AddIn.CRMFlag + Guid.NewGuid() + "******" + "******Do not Remove";
                appt.Save();
                Assert.Empty(f.AddIn.AppointmentList);
                Assert.False(f.Ribbon.btnAddToCRM_isVisible(null));
            }
            finally
            {
                // Restored because the Saved helper asserts that the Add to CRM toggle is visible.
                AppSettings.EnableCalendarLink = true;
            }
        }
    }
}
