// The host example: stands in for Outlook to run the LandaTro add-in here. It starts the in-memory
// Outlook (stubs/Office) with sample items, creates ThisAddIn as the Office tools runtime does and
// runs its startup, asks GetCustomUI for each ribbon and calls the callbacks named in that XML by
// reflection (as Office does), shows the custom task panes in its window, and runs the commands
// typed on standard input (`help` lists them), printing what happens.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using LandaTro;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Office.Interop.Outlook.InMemory;
using Microsoft.Office.Tools;
using Microsoft.Office.Tools.Common;
using Microsoft.Office.Tools.Outlook;
using Microsoft.Web.WebView2.Core;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Exception = System.Exception;
using WinApp = System.Windows.Forms.Application;

namespace Host
{
    /// <summary>
    /// Drives the add-in from a console. A background thread reads standard input and hands each
    /// command to Run, which executes it on the window's UI thread through BeginInvoke and buffers
    /// its output. That output is printed in one piece under printLock, so lines from slow
    /// commands, pane events and ribbon invalidations do not interleave. Start must run first, from
    /// the window's Load, because it fills ribbonXml and the ribbon field that every click, toggle
    /// and ribbon listing reads; the reader thread starts after it even if it throws. Panes are
    /// kept in paneHolders as docked panels, and Quit closes leftover modal forms, shuts the add-in
    /// down and closes the window, after which Main deletes the sample folder and exits.
    /// </summary>
    internal static class Program
    {
        private const string Help = @"commands (folders: inbox sent calendar deleted drafts; items and forms are numbered as listed):
  ribbon explorer|compose|appointment      list the ribbon's controls: id, label, visible, pressed
  click <ribbon> <id>                      press a button (onAction)
  toggle <ribbon> <id> on|off              set a toggleButton or checkBox (onAction)
  items <folder>                           list a folder: index, class, subject, categories, user properties
  select <folder> <index>                  show the folder and select the item (SelectionChange)
  open <folder> <index>                    open the item in an inspector;  close: close the active inspector
  reply <folder> <index>                   reply to a mail in a new inspector;  delete <folder> <index>
  compose mail|appt                        a new mail or appointment in an inspector
  set <field> <value>                      on the active inspector's item: to cc subject body htmlbody
                                           location start end, attach <path>
  show | send | save                       the active inspector's item: print its fields, send it, save it
  ts[@explorer|@inspector] <method> [args] call the task pane's host object TS as the CRM page would
                                           (args are JSON values; a bare word is a string); default pane:
                                           the active inspector's, else the explorer's
  modal <method> [args]                    the same for the modal web dialog's host object
  scripts[@explorer|@inspector]            scripts run in the pane's web view and its last navigation
  panes                                    task panes: title, visible, window, page, text shown
  forms                                    open forms: index, type, title
  press <form#|pane> <button text or name> click a button or link;  closeform <form#>
  type <form#> <control name> <text>       set a control's text;  read <form#> <control name>: print it
  check <form#> <name> on|off              tick or clear a checkbox
  setting <name> [value]                   read or write HKCU\SOFTWARE\LandaTro\<name>
  screenshot <path.png>                    save the host window as a picture
  wait <ms> | help | quit                  (end of input quits too)";

        private static readonly string[] RibbonIds = { "explorer", "Microsoft.Outlook.Explorer", "compose", "Microsoft.Outlook.Mail.Compose", "appointment", "Microsoft.Outlook.Appointment" };
        private static readonly Dictionary<string, XDocument> ribbonXml = new Dictionary<string, XDocument>();
        private static readonly Dictionary<CustomTaskPane, Panel> paneHolders = new Dictionary<CustomTaskPane, Panel>();
        private static readonly object printLock = new object();
        private static OutlookSession session;
        private static ThisAddIn addIn;
        private static IRibbonExtensibility ribbon;
        private static Form window;
        private static TextBox transcript;
        private static string sampleFolder;

        [STAThread]
        private static void Main()
        {
            WinApp.EnableVisualStyles();
            session = OutlookSession.Start("Outlook User", "user@example.com");
            AddSamples();
            window = new Form { Text = "Outlook (host example)", Size = new Size(1200, 800) };
            transcript = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 8) };
            window.Controls.Add(transcript);
            TaskPaneHost.Changed += PaneChanged;
            window.Load += (s, e) =>
            {
                Run("start", o =>
                {
                    try { Start(o); }
                    finally { new Thread(ReadCommands) { IsBackground = true }.Start(); }
                });
            };
            WinApp.Run(window);
            try { Directory.Delete(sampleFolder, true); } catch (IOException) { }
            Environment.Exit(0);
        }

        /// <summary>Two received mails (one with two small attachments) and an appointment.</summary>
        private static void AddSamples()
        {
            sampleFolder = Path.Combine(Path.GetTempPath(), "landatro-host-" + System.Diagnostics.Process.GetCurrentProcess().Id);
            Directory.CreateDirectory(sampleFolder);
            MailItem mail = session.AddReceivedMail("Quarterly figures", "Hello,\r\nthe figures for the quarter are attached.\r\nAnna", "Anna Berg", "anna.berg@example.org");
            foreach (string name in new[] { "figures.csv", "notes.txt" })
            {
                string path = Path.Combine(sampleFolder, name);
                File.WriteAllText(path, name == "notes.txt" ? "Notes for the quarterly review.\r\n" : "month,sales\r\nJanuary,120\r\nFebruary,135\r\n");
                mail.Attachments.Add(path);
            }
            mail.Save();
            session.AddReceivedMail("Meeting next week", "Hi,\r\ncan we meet on Tuesday at 10?\r\nBen", "Ben Cole", "ben.cole@example.org", cc: "anna.berg@example.org");
            DateTime day = DateTime.Today.AddDays(1);
            session.AddAppointment("Project review", day.AddHours(10), day.AddHours(11), "Room 2", "Agenda: status, next steps");
        }

        /// <summary>As the Office tools runtime loads the add-in, then as Outlook loads its ribbons.</summary>
        private static void Start(TextWriter o)
        {
            addIn = new ThisAddIn(new OutlookFactory(), null);
            addIn.RuntimeStart();
            ribbon = (IRibbonExtensibility)addIn.RuntimeRequestService(typeof(IRibbonExtensibility).GUID);
            // Only these three ribbon IDs are ever requested, and all of them once at start.
            // Outlook asks for other ribbon types too, such as the read-mail one, and asks for an
            // inspector ribbon only when a window of that kind first opens. An add-in whose
            // GetCustomUI depends on which windows already exist can therefore behave differently
            // here.
            for (int i = 0; i < RibbonIds.Length; i += 2)
            {
                string name = RibbonIds[i], xml = ribbon.GetCustomUI(RibbonIds[i + 1]);
                if (string.IsNullOrEmpty(xml))
                {
                    o.WriteLine("GetCustomUI(" + RibbonIds[i + 1] + ") gave no XML");
                    continue;
                }
                XDocument doc = XDocument.Parse(xml);
                ribbonXml[name] = doc;
                o.WriteLine("ribbon " + name + ": " + Controls(doc).Count() + " controls");
                string onLoad = (string)doc.Root.Attribute("onLoad");
                if (onLoad == null) continue;
                RibbonUI ui = new RibbonUI();
                ui.Invalidated += id => Print("[ribbon " + name + "] invalidated " + (id ?? "(all)"));
                Call(onLoad, ui);
            }
            o.WriteLine("add-in started; " + session.ActiveExplorer.Caption + "; type help for the commands");
        }

        // ---- commands ----

        private static void ReadCommands()
        {
            string line;
            while ((line = Console.In.ReadLine()) != null)
            {
                line = line.Trim();
                if (line == "" || line.StartsWith("#")) continue;
                Print("> " + line);
                if (line == "quit") break;
                if (line.StartsWith("wait "))
                {
                    int ms;
                    Thread.Sleep(int.TryParse(line.Substring(5), out ms) ? ms : 0);
                    continue;
                }
                Run(line, o => Execute(line, o));
            }
            Quit();
        }

        /// <summary>
        /// Runs a command on the UI thread. When it does not return soon (a modal dialog is open)
        /// reading goes on, and its output is printed when it returns.
        /// </summary>
        private static void Run(string line, Action<TextWriter> command)
        {
            ManualResetEvent done = new ManualResetEvent(false);
            bool late = false;
            window.BeginInvoke(new System.Action(() =>
            {
                StringWriter o = new StringWriter();
                try { command(o); }
                catch (IndexOutOfRangeException) { o.WriteLine("error: missing arguments; type help"); }
                catch (Exception ex) { o.WriteLine("error: " + ex.GetType().Name + ": " + ex.Message); }
                lock (printLock)
                {
                    if (late) Print("(returned: " + line + ")");
                    if (o.ToString() != "") Print(o.ToString().TrimEnd());
                    done.Set();
                }
            }));
            if (window.InvokeRequired && !done.WaitOne(2000))
                lock (printLock)
                    if (!done.WaitOne(0))
                    {
                        late = true;
                        Print("(still running: " + line + ")");
                    }
        }

        private static void Execute(string line, TextWriter o)
        {
            string[] w = Words(line, 3), w4 = Words(line, 4);
            string cmd = w[0].Split('@')[0], pane = w[0].Contains("@") ? w[0].Split('@')[1] : null;
            object item;
            switch (cmd)
            {
                case "help": o.WriteLine(Help); break;
                case "ribbon": ListRibbon(w[1], o); break;
                case "click":
                case "toggle": RunAction(cmd, w4, o); break;
                case "items": ListItems(w[1], o); break;
                case "select":
                    session.ShowFolder(Folder(w[1]));
                    session.Select(Item(w[1], w[2]));
                    o.WriteLine("selected in " + session.ActiveExplorer.Caption);
                    break;
                case "open": o.WriteLine("inspector: " + session.OpenInspector(Item(w[1], w[2])).Caption); break;
                case "reply":
                    item = Item(w[1], w[2]);
                    o.WriteLine("inspector: " + session.OpenInspector(item is MeetingItem ? ((_MeetingItem)item).Reply() : ((_MailItem)item).Reply()).Caption);
                    break;
                case "delete": ((_OutlookItemCommon)Item(w[1], w[2])).Delete(); o.WriteLine("deleted"); break;
                case "compose":
                    item = session.CreateItem(w[1] == "mail" ? OlItemType.olMailItem : w[1] == "appt" ? OlItemType.olAppointmentItem : Fail<OlItemType>("compose mail|appt"));
                    o.WriteLine("inspector: " + session.OpenInspector(item).Caption);
                    break;
                case "close": ActiveInspector().Close(OlInspectorClose.olDiscard); o.WriteLine("closed"); break;
                case "set": SetField(w, o); break;
                case "show": ShowItem(ActiveInspector().CurrentItem, o); break;
                case "send":
                    item = ActiveInspector().CurrentItem;
                    if (item is AppointmentItem) ((_AppointmentItem)item).Send();
                    else ((_MailItem)item).Send();
                    o.WriteLine("sent");
                    break;
                case "save": ((_OutlookItemCommon)ActiveInspector().CurrentItem).Save(); o.WriteLine("saved"); break;
                case "ts":
                case "modal":
                    CoreWebView2 web = cmd == "ts" ? WebViewOf(ActivePane(pane)) : ModalWebView();
                    o.WriteLine("= " + Show(web.InvokeHostObject("TS", w[1], w.Length > 2 ? JsonArgs(w[2]) : new object[0])));
                    break;
                case "scripts": ListScripts(ActivePane(pane), o); break;
                case "panes": ListPanes(o); break;
                case "forms":
                    for (int i = 0; i < WinApp.OpenForms.Count; i++)
                    {
                        Form open = WinApp.OpenForms[i];
                        // Mono's message box draws its text itself; it keeps it in a field.
                        object message = open.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(open);
                        o.WriteLine(i + " " + open.GetType().Name + " \"" + open.Text + "\"" + (open.Visible ? "" : " (hidden)") + (message != null ? " says: " + message : ""));
                    }
                    break;
                case "press": Press(Find(Root(w[1]), w[2]), o); break;
                case "type": Find(Root(w4[1]), w4[2]).Text = w4.Length > 3 ? w4[3] : ""; o.WriteLine("typed"); break;
                case "read": o.WriteLine(Find(Root(w[1]), w[2]).Text); break;
                case "check":
                    CheckBox box = Find(Root(w4[1]), w4[2]) as CheckBox ?? Fail<CheckBox>(w4[2] + " is no checkbox");
                    if (box.Checked != (w4[3] == "on")) Press(box, o); // as a user's click: Click and CheckedChanged both run
                    o.WriteLine(box.Name + " checked=" + box.Checked);
                    break;
                case "closeform": ((Form)Root(w[1])).Close(); o.WriteLine("closed"); break;
                case "setting": Setting(w, o); break;
                case "screenshot":
                    window.Refresh();
                    using (Bitmap picture = new Bitmap(window.Width, window.Height))
                    {
                        using (Graphics g = Graphics.FromImage(picture))
                            g.CopyFromScreen(window.Location, Point.Empty, window.Size);
                        picture.Save(w[1], System.Drawing.Imaging.ImageFormat.Png);
                    }
                    o.WriteLine("saved " + w[1]);
                    break;
                default: o.WriteLine("unknown command; type help"); break;
            }
        }

        /// <summary>Closes the dialogs still open, shuts the add-in down as Outlook does at exit, then ends.</summary>
        private static void Quit()
        {
            Func<bool> modal = () => (bool)window.Invoke(new Func<bool>(() => WinApp.OpenForms.Cast<Form>().Any(f => f != window && f.Modal)));
            for (int i = 0; i < 50 && modal(); i++)
            {
                window.BeginInvoke(new System.Action(() => WinApp.OpenForms.Cast<Form>().Where(f => f != window && f.Modal).LastOrDefault()?.Close()));
                Thread.Sleep(100);
            }
            Run("quit", o =>
            {
                // This host always calls RuntimeShutdown when input ends or quit is typed. Outlook
                // by default exits without running add-ins' shutdown code, so cleanup that works
                // here may never run under Outlook.
                addIn.RuntimeShutdown();
                o.WriteLine("add-in shut down");
            });
            // Dialogs the add-in showed and never disposed: Mono's finalizer would lay them out after the window is gone.
            window.BeginInvoke(new System.Action(() =>
            {
                foreach (Form owned in window.OwnedForms) owned.Dispose();
                window.Close();
            }));
        }

        // ---- ribbons: the XML's callbacks, called as Office calls them ----

        private static IEnumerable<XElement> Controls(XDocument doc)
        {
            return doc.Descendants().Where(e => e.Attribute("id") != null || e.Attribute("idMso") != null);
        }

        private static XDocument Ribbon(string name, out object context)
        {
            XDocument doc;
            if (!ribbonXml.TryGetValue(name, out doc)) Fail<XDocument>("no ribbon " + name + " (explorer, compose, appointment)");
            if (name == "explorer")
            {
                context = session.ActiveExplorer;
                return doc;
            }
            Inspector inspector = ActiveInspector();
            object item = inspector.CurrentItem;
            if (name == "compose" && !(item is MailItem && !((_MailItem)item).Sent))
                Fail<XDocument>("the active inspector shows no mail being composed (" + inspector.Caption + ")");
            if (name == "appointment" && !(item is AppointmentItem))
                Fail<XDocument>("the active inspector shows no appointment (" + inspector.Caption + ")");
            context = inspector;
            return doc;
        }

        private static void ListRibbon(string name, TextWriter o)
        {
            object context;
            foreach (XElement e in Controls(Ribbon(name, out context)))
            {
                IRibbonControl control = ControlOf(e, context);
                int depth = e.Ancestors().Count(a => a.Attribute("id") != null || a.Attribute("idMso") != null);
                string text = new string(' ', 2 * depth) + e.Name.LocalName + " " + (control?.Id ?? (string)e.Attribute("idMso"));
                text += " \"" + Prop(e, "label", control, (string)e.Attribute("idMso") ?? "") + "\"";
                string own = Prop(e, "visible", control, true), visible = IsVisible(e, context).ToString();
                text += " visible=" + visible + (own != visible ? " (own " + own + ")" : "");
                if (e.Attribute("getPressed") != null) text += " pressed=" + Prop(e, "pressed", control, false);
                if (e.Attribute("getEnabled") != null || e.Attribute("enabled") != null) text += " enabled=" + Prop(e, "enabled", control, true);
                if (e.Attribute("getScreentip") != null || e.Attribute("screentip") != null) text += " screentip=\"" + Prop(e, "screentip", control, "") + "\"";
                if (e.Attribute("getImage") != null) text += " image=" + Prop(e, "image", control, null);
                o.WriteLine(text);
            }
        }

        /// <summary>A control's property: the get* callback if named, else the attribute, else the default.</summary>
        private static object Get(XElement e, string property, IRibbonControl control, object otherwise)
        {
            string callback = (string)e.Attribute("get" + char.ToUpper(property[0]) + property.Substring(1));
            if (callback != null && control != null)
                return Call(callback, control);
            string value = (string)e.Attribute(property);
            return value == null || otherwise == null ? value ?? otherwise : Convert.ChangeType(value, otherwise.GetType(), CultureInfo.InvariantCulture);
        }

        /// <summary>The property as text; a callback that throws is reported in its place.</summary>
        private static string Prop(XElement e, string property, IRibbonControl control, object otherwise)
        {
            try
            {
                object value = Get(e, property, control, otherwise);
                return property == "image" ? value?.GetType().Name ?? "null" : Convert.ToString(value, CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                string message = ex.GetType().Name + ": " + ex.Message;
                return "(threw " + (message.Length > 90 ? message.Substring(0, 90) + "..." : message) + ")";
            }
        }

        /// <summary>Office shows a control only when it, its group and its tab are visible (a failing getVisible: visible).</summary>
        private static bool IsVisible(XElement e, object context)
        {
            return e.AncestorsAndSelf().Where(a => a.Attribute("id") != null).All(a => Prop(a, "visible", ControlOf(a, context), true) != "False");
        }

        private static IRibbonControl ControlOf(XElement e, object context)
        {
            string id = (string)e.Attribute("id");
            return id == null ? null : new RibbonControl(id, context, (string)e.Attribute("tag"));
        }

        private static void RunAction(string cmd, string[] w, TextWriter o)
        {
            object context;
            XElement e = Controls(Ribbon(w[1], out context)).FirstOrDefault(c => (string)c.Attribute("id") == w[2]) ?? Fail<XElement>("no control " + w[2]);
            bool toggle = e.Name.LocalName == "toggleButton" || e.Name.LocalName == "checkBox";
            if (toggle != (cmd == "toggle")) Fail<bool>(w[2] + " is a " + e.Name.LocalName + ": use " + (toggle ? "toggle" : "click"));
            string onAction = (string)e.Attribute("onAction") ?? Fail<string>(w[2] + " has no onAction");
            // Unlike Office, where a hidden control cannot be clicked, this host still calls
            // onAction for it and only prints this note.
            if (!IsVisible(e, context)) o.WriteLine("note: " + w[2] + " is hidden; Office would not offer it");
            IRibbonControl control = ControlOf(e, context);
            if (toggle) Call(onAction, control, w.Length > 3 && w[3] == "on");
            else Call(onAction, control);
            o.WriteLine(onAction + " returned");
        }

        private static object Call(string callback, params object[] args)
        {
            MethodInfo method = ribbon.GetType().GetMethod(callback, BindingFlags.Public | BindingFlags.Instance) ?? throw new MissingMethodException(ribbon.GetType().Name, callback);
            object[] all = new object[method.GetParameters().Length];
            for (int i = 0; i < all.Length; i++) all[i] = i < args.Length ? args[i] : Type.Missing;
            try
            {
                return method.Invoke(ribbon, all);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        // ---- items and inspectors ----

        private static MAPIFolder Folder(string name)
        {
            switch (name)
            {
                case "inbox": return session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
                case "sent": return session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail);
                case "calendar": return session.GetDefaultFolder(OlDefaultFolders.olFolderCalendar);
                case "deleted": return session.GetDefaultFolder(OlDefaultFolders.olFolderDeletedItems);
                case "drafts": return session.GetDefaultFolder(OlDefaultFolders.olFolderDrafts);
                default: return Fail<MAPIFolder>("no folder " + name + " (inbox, sent, calendar, deleted, drafts)");
            }
        }

        private static object Item(string folder, string index)
        {
            return Folder(folder).Items[int.Parse(index)];
        }

        private static Inspector ActiveInspector()
        {
            return session.ActiveInspector ?? Fail<Inspector>("no inspector is open");
        }

        private static void ListItems(string folder, TextWriter o)
        {
            Items items = Folder(folder).Items;
            for (int i = 1; i <= items.Count; i++)
            {
                _OutlookItemCommon item = (_OutlookItemCommon)items[i];
                o.WriteLine(i + " " + item.Class + " \"" + item.Subject + "\" categories=\"" + item.Categories + "\" props={" + Properties(item) + "}"
                    + (item.Attachments.Count > 0 ? " attachments=" + item.Attachments.Count : ""));
            }
            if (items.Count == 0) o.WriteLine("(empty)");
        }

        private static string Properties(_OutlookItemCommon item)
        {
            List<string> list = new List<string>();
            foreach (UserProperty property in item.UserProperties) list.Add(property.Name + "=" + property.Value);
            return string.Join(", ", list);
        }

        private static void ShowItem(object item, TextWriter o)
        {
            _OutlookItemCommon common = (_OutlookItemCommon)item;
            o.WriteLine("class: " + common.Class + (common.Saved ? "" : " (unsaved)") + "\nsubject: " + common.Subject);
            if (item is MailItem)
            {
                _MailItem mail = (_MailItem)item;
                o.WriteLine("from: " + mail.SenderName + " <" + mail.SenderEmailAddress + ">\nto: " + mail.To + "\ncc: " + mail.CC + "\nsent: " + mail.Sent
                    + "\nhtmlbody: " + (mail.HTMLBody ?? "").Length + " chars");
            }
            else if (item is AppointmentItem)
            {
                _AppointmentItem appt = (_AppointmentItem)item;
                List<string> names = new List<string>();
                foreach (Recipient recipient in appt.Recipients) names.Add(recipient.Address);
                o.WriteLine("start: " + appt.Start + "\nend: " + appt.End + "\nlocation: " + appt.Location + "\norganizer: " + appt.Organizer + "\nattendees: " + string.Join("; ", names));
            }
            List<string> files = new List<string>();
            foreach (Attachment attachment in common.Attachments) files.Add(attachment.FileName);
            o.WriteLine("attachments: " + string.Join(", ", files) + "\ncategories: " + common.Categories + "\nproperties: " + Properties(common)
                + "\nbody: " + (common.Body ?? "").Replace("\r", "").Replace("\n", "\\n"));
        }

        private static void SetField(string[] w, TextWriter o)
        {
            object item = ActiveInspector().CurrentItem;
            string value = w.Length > 2 ? w[2] : "";
            _MailItem mail = item as MailItem;
            _AppointmentItem appt = item as AppointmentItem;
            switch (w[1])
            {
                case "subject": ((_OutlookItemCommon)item).Subject = value; break;
                case "body": ((_OutlookItemCommon)item).Body = value.Replace("\\n", "\r\n"); break;
                case "attach": ((_OutlookItemCommon)item).Attachments.Add(value); break;
                case "to" when mail != null: mail.To = value; break;
                case "cc" when mail != null: mail.CC = value; break;
                case "htmlbody" when mail != null: mail.HTMLBody = value; break;
                case "to" when appt != null: appt.Recipients.Add(value).Resolve(); break;
                case "location" when appt != null: appt.Location = value; break;
                case "start" when appt != null: appt.Start = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                case "end" when appt != null: appt.End = DateTime.Parse(value, CultureInfo.InvariantCulture); break;
                default: Fail<bool>("cannot set " + w[1] + " on this item"); break;
            }
            o.WriteLine(w[1] + " set");
        }

        // ---- task panes and their web views ----

        /// <summary>Shows each visible pane docked in the window, with its title on top.</summary>
        private static void PaneChanged(CustomTaskPane pane, TaskPaneChange change)
        {
            if (window.InvokeRequired)
            {
                window.BeginInvoke(new System.Action(() => PaneChanged(pane, change)));
                return;
            }
            Panel holder;
            paneHolders.TryGetValue(pane, out holder);
            if (change == TaskPaneChange.Removed)
            {
                if (holder == null) return;
                holder.Controls.Remove(pane.Control);
                window.Controls.Remove(holder);
                paneHolders.Remove(pane);
                holder.Dispose();
                Print("[pane] removed: " + pane.Title);
                return;
            }
            if (holder == null)
            {
                holder = new Panel { BorderStyle = BorderStyle.FixedSingle };
                pane.Control.Dock = DockStyle.Fill;
                holder.Controls.Add(pane.Control);
                holder.Controls.Add(new Label { Dock = DockStyle.Top, Height = 22, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText, TextAlign = ContentAlignment.MiddleLeft });
                paneHolders[pane] = holder;
                window.Controls.Add(holder);
            }
            holder.Controls[1].Text = pane.Title + " - " + Caption(pane.Window);
            holder.Width = pane.Width;
            holder.Height = pane.Height;
            switch (pane.DockPosition)
            {
                case MsoCTPDockPosition.msoCTPDockPositionLeft: holder.Dock = DockStyle.Left; break;
                case MsoCTPDockPosition.msoCTPDockPositionTop: holder.Dock = DockStyle.Top; break;
                case MsoCTPDockPosition.msoCTPDockPositionBottom: holder.Dock = DockStyle.Bottom; break;
                default: holder.Dock = DockStyle.Right; break;
            }
            if (holder.Visible != pane.Visible || change == TaskPaneChange.Added)
                Print("[pane] " + (change == TaskPaneChange.Added ? "added" : pane.Visible ? "shown" : "hidden") + ": " + pane.Title + " in " + Caption(pane.Window));
            holder.Visible = pane.Visible;
        }

        private static string Caption(object owner)
        {
            return owner is Inspector ? ((_Inspector)owner).Caption : owner is Explorer ? ((_Explorer)owner).Caption : "?";
        }

        /// <summary>The active inspector's pane if it has one, else the explorer's; or the one asked for.</summary>
        private static CustomTaskPane ActivePane(string which)
        {
            CustomTaskPane[] panes = TaskPaneHost.Panes;
            Inspector inspector = session.ActiveInspector;
            CustomTaskPane own = inspector == null ? null : panes.FirstOrDefault(p => inspector.Equals(p.Window));
            CustomTaskPane explorer = panes.FirstOrDefault(p => p.Window is Explorer);
            CustomTaskPane pane = which == "explorer" ? explorer : which == "inspector" ? own : own ?? explorer;
            return pane ?? Fail<CustomTaskPane>("no task pane " + (which ?? "is open"));
        }

        private static CoreWebView2 WebViewOf(CustomTaskPane pane)
        {
            Microsoft.Web.WebView2.WinForms.WebView2 view = All(pane.Control).OfType<Microsoft.Web.WebView2.WinForms.WebView2>().FirstOrDefault();
            return view?.CoreWebView2 ?? Fail<CoreWebView2>("the pane's web view is not initialized");
        }

        /// <summary>The modal web dialog's: the newest web view that is no task pane's.</summary>
        private static CoreWebView2 ModalWebView()
        {
            HashSet<CoreWebView2> panes = new HashSet<CoreWebView2>(TaskPaneHost.Panes.SelectMany(p => All(p.Control)).OfType<Microsoft.Web.WebView2.WinForms.WebView2>().Select(v => v.CoreWebView2));
            return CoreWebView2.Instances.LastOrDefault(v => !panes.Contains(v) && v.HostObjects.ContainsKey("TS")) ?? Fail<CoreWebView2>("no modal web view");
        }

        private static IEnumerable<Control> All(Control root)
        {
            yield return root;
            foreach (Control child in root.Controls)
                foreach (Control control in All(child))
                    yield return control;
        }

        private static bool Shown(Control control)
        {
            for (; control != null; control = control.Parent)
                if (!control.Visible) return false;
            return true;
        }

        private static void ListPanes(TextWriter o)
        {
            CustomTaskPane[] panes = TaskPaneHost.Panes;
            for (int i = 0; i < panes.Length; i++)
            {
                CustomTaskPane pane = panes[i];
                Microsoft.Web.WebView2.WinForms.WebView2 view = All(pane.Control).OfType<Microsoft.Web.WebView2.WinForms.WebView2>().FirstOrDefault();
                o.WriteLine(i + " \"" + pane.Title + "\" visible=" + pane.Visible + " window=\"" + Caption(pane.Window) + "\" width=" + pane.Width
                    + " page=" + (view?.CoreWebView2 == null ? "(no web view)" : view.CoreWebView2.Source + " " + Navigation(view.CoreWebView2)));
                foreach (Label label in All(pane.Control).OfType<Label>().Where(l => Shown(l) && l.Text != ""))
                    o.WriteLine("   shows: " + label.Text.Replace("\r", "").Replace("\n", " "));
            }
            if (panes.Length == 0) o.WriteLine("(no task panes)");
        }

        private static string Navigation(CoreWebView2 web)
        {
            CoreWebView2NavigationCompletedEventArgs last = web.LastNavigation;
            return last == null ? "(not loaded)" : "(success=" + last.IsSuccess + " status=" + last.HttpStatusCode + " error=" + last.WebErrorStatus + ")";
        }

        private static void ListScripts(CustomTaskPane pane, TextWriter o)
        {
            CoreWebView2 web = WebViewOf(pane);
            o.WriteLine("page: " + web.Source + " " + Navigation(web));
            IReadOnlyList<string> scripts = web.ExecutedScripts;
            for (int i = 0; i < scripts.Count; i++)
                o.WriteLine((i + 1) + ": " + (scripts[i].Length > 300 ? scripts[i].Substring(0, 300) + "..." : scripts[i]));
        }

        // ---- forms ----

        /// <summary>An open form by its number in `forms`, or "pane" for the active task pane.</summary>
        private static Control Root(string which)
        {
            if (which == "pane") return ActivePane(null).Control;
            int index = int.Parse(which);
            return index < WinApp.OpenForms.Count ? WinApp.OpenForms[index] : Fail<Control>("no form " + which);
        }

        private static Control Find(Control root, string nameOrText)
        {
            return All(root).FirstOrDefault(c => string.Equals(c.Name, nameOrText, StringComparison.OrdinalIgnoreCase))
                ?? All(root).FirstOrDefault(c => (c is ButtonBase || c is LinkLabel) && string.Equals(c.Text.Replace("&", ""), nameOrText, StringComparison.OrdinalIgnoreCase))
                ?? Fail<Control>("no control " + nameOrText);
        }

        private static void Press(Control control, TextWriter o)
        {
            if (!control.Enabled) Fail<bool>(control.Name + " is disabled");
            LinkLabel link = control as LinkLabel;
            if (link != null)
                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
            else
                typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
            o.WriteLine("pressed " + (control.Name != "" ? control.Name : control.Text));
        }

        // ---- helpers ----

        private static void Setting(string[] w, TextWriter o)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"SOFTWARE\LandaTro"))
            {
                if (w.Length > 2) key.SetValue(w[1], w[2]);
                o.WriteLine(w[1] + " = " + key.GetValue(w[1]));
            }
        }

        /// <summary>Arguments as the page passes them: JSON values (objects as JSON text), else words.</summary>
        private static object[] JsonArgs(string text)
        {
            List<object> args = new List<object>();
            try
            {
                JsonTextReader reader = new JsonTextReader(new StringReader(text)) { SupportMultipleContent = true, DateParseHandling = DateParseHandling.None };
                while (reader.Read())
                {
                    JToken token = JToken.ReadFrom(reader);
                    JValue value = token as JValue;
                    if (value == null) args.Add(token.ToString(Formatting.None));
                    else if (value.Type == JTokenType.Integer) args.Add(Convert.ToInt32(value.Value));
                    else args.Add(value.Value);
                }
            }
            catch (JsonReaderException)
            {
                return text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            }
            return args.ToArray();
        }

        private static string Show(object value)
        {
            return value == null ? "null" : value is string ? (string)value : value is bool ? value.ToString().ToLowerInvariant() : JsonConvert.SerializeObject(value);
        }

        private static string[] Words(string line, int count)
        {
            return line.Split(new[] { ' ' }, count, StringSplitOptions.RemoveEmptyEntries);
        }

        private static T Fail<T>(string message)
        {
            throw new InvalidOperationException(message);
        }

        private static void Print(string text)
        {
            lock (printLock)
            {
                Console.Out.WriteLine(text);
                Console.Out.Flush();
            }
            try
            {
                System.Action append = () => transcript.AppendText(text.Replace("\n", "\r\n").Replace("\r\r", "\r") + "\r\n");
                if (!transcript.InvokeRequired) append();
                else if (transcript.IsHandleCreated) transcript.BeginInvoke(append);
            }
            catch (InvalidOperationException)
            {
                // The window is closing.
            }
        }
    }
}
