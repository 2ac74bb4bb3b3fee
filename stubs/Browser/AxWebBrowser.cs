// Stand-in for the Internet Explorer WebBrowser control as the client hosts it: AxSHDocVw (its
// ActiveX wrapper) and SHDocVw (its type library). Mono's AxHost cannot host anything, so the
// control is a plain Control with the members the client uses. There is no renderer: a navigation
// records the address, starts a fresh mshtml document and raises BeforeNavigate2 and
// DocumentComplete. A page on a web server (http://) is fetched, and its text shown with the address
// (the trace gets "page <address> <text>"). In place of the page the control shows a page panel: the address, a button
// for each method of the host's window.external object (a box for each argument), the page's
// elements with their values (editable) and the scripts run; so a person can do, from the
// running program, what the page would have done.
// For tests, with BROWSER_STANDIN_TRACE naming a file, each navigation, script and call result is
// written to that file, and each line put into that file + ".in" ("Method<TAB>arg1<TAB>arg2") is
// called on the window.external of a shown browser whose page declares that method, as a click
// on its button would: so not while the form has disabled the browser, and while a dialog is shown
// modally, only by a page of that dialog or of a form opened after it. A line "Method@text<TAB>..." or "@text<TAB>Method<TAB>..."
// is taken only by a browser whose address holds the text (so a dialog's call does not go to the
// window under it); the method is the one with as many parameters as the line gives. A line
// "=<element id><TAB>value" sets an element's value ("[checked]" checks it; "=frame/element" one of a
// frame's page), as typing in its box would; a page named in the line may also call what its form inherits (Close). A fetched page also
// offers the window.external methods that its text calls (inherited ones too, e.g. Close) and its
// links: a button each, and a line naming a link's text follows it.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Interop.MSHTMLHost;
using mshtml;
using SHDocVw;

namespace SHDocVw
{
    public enum tagREADYSTATE
    {
        READYSTATE_UNINITIALIZED = 0,
        READYSTATE_COMPLETE = 4
    }
}

namespace AxSHDocVw
{
    public delegate void DWebBrowserEvents2_BeforeNavigate2EventHandler(object sender, DWebBrowserEvents2_BeforeNavigate2Event e);

    public delegate void DWebBrowserEvents2_DocumentCompleteEventHandler(object sender, DWebBrowserEvents2_DocumentCompleteEvent e);

    public class DWebBrowserEvents2_BeforeNavigate2Event
    {
    }

    public class DWebBrowserEvents2_DocumentCompleteEvent
    {
    }

    public class AxWebBrowser : Control, ISupportInitialize, IOleObject
    {
        private readonly Panel page = new Panel();
        private readonly Panel content = new Panel();
        // Texts of the argument boxes, and the results of the calls, by control name.
        private readonly Dictionary<string, string> kept = new Dictionary<string, string>();
        private readonly Dictionary<string, string> results = new Dictionary<string, string>();
        private HTMLDocumentClass document;
        private string address = "";
        private string pageText = "";
        private IOleClientSite site;
        private bool pending;
        private object shownExternal;
        private HTMLDocumentClass shownDocument;
        private int shownCount;
        private int x, y, right;
        private static readonly string tracePath = Environment.GetEnvironmentVariable("BROWSER_STANDIN_TRACE");
        private static readonly Queue<string> commands = new Queue<string>();
        private static long commandsRead;

        public AxWebBrowser()
        {
            if (tracePath != null)
            {
                Timer timer = new Timer();
                timer.Interval = 100;
                timer.Tick += delegate { TakeCommand(); };
                timer.Start();
                Disposed += delegate { timer.Dispose(); };
            }
            page.Name = "pagePanel";
            page.Dock = DockStyle.Fill;
            page.AutoScroll = true;
            page.BackColor = SystemColors.Window;
            content.Name = "pagePanelContent";
            page.Controls.Add(content);
            Controls.Add(page);
            document = new HTMLDocumentClass("", new List<string>(), Changed);
        }

        public event DWebBrowserEvents2_BeforeNavigate2EventHandler BeforeNavigate2;
        public event DWebBrowserEvents2_DocumentCompleteEventHandler DocumentComplete;

        public AxHost.State OcxState { get; set; }
        public ContainerControl ContainingControl { get; set; }
        public bool RegisterAsBrowser { get; set; }
        public bool RegisterAsDropTarget { get; set; }
        public bool Silent { get; set; }
        public tagREADYSTATE ReadyState { get; private set; }
        public object Document { get { return document; } }

        public object GetOcx()
        {
            return this;
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        void IOleObject.SetClientSite(IOleClientSite pClientSite)
        {
            site = pClientSite;
            Changed();
        }

        public void Navigate(string URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Load(URL);
        }

        public void Navigate2(ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers)
        {
            Load(Convert.ToString(URL));
        }

        public void Refresh2(ref object Level)
        {
            Load(address);
        }

        private void Load(string url)
        {
            if (BeforeNavigate2 != null) BeforeNavigate2(this, new DWebBrowserEvents2_BeforeNavigate2Event());
            address = url;
            pageText = "";
            Trace("navigate " + url);
            document = new HTMLDocumentClass("", new List<string>(), Changed);
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) Fetch(url, document);
            ReadyState = tagREADYSTATE.READYSTATE_COMPLETE;
            Changed();
            if (DocumentComplete != null) DocumentComplete(this, new DWebBrowserEvents2_DocumentCompleteEvent());
        }

        /// <summary>Fetches a web page's text for the page panel, unless another page has been loaded meanwhile.</summary>
        private void Fetch(string url, HTMLDocumentClass loading)
        {
            System.Threading.ThreadPool.QueueUserWorkItem(delegate
            {
                string text;
                try
                {
                    using (WebClient client = new WebClient())
                    {
                        client.Encoding = Encoding.UTF8;
                        text = client.DownloadString(url);
                    }
                }
                catch (WebException e)
                {
                    text = e.Message;
                }
                if (loading != document) return;
                pageText = text;
                shownDocument = null;
                Trace("page " + url + " " + text.Replace("\r", ""));
                Changed();
            });
        }

        /// <summary>
        /// Asks for a redraw of the page panel on the UI thread; calls from any thread before the
        /// redraw runs come to one redraw.
        /// </summary>
        private void Changed()
        {
            if (pending || !IsHandleCreated || IsDisposed) return;
            pending = true;
            BeginInvoke(new MethodInvoker(ShowPage));
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            pending = false;
            Changed();
        }

        private void ShowPage()
        {
            pending = false;
            object external = null;
            IDocHostUIHandler host = site as IDocHostUIHandler;
            if (host != null) host.GetExternal(out external);
            List<HTMLElementClass> elements = new List<HTMLElementClass>();
            document.Collect(elements);
            if (external != shownExternal || document != shownDocument || elements.Count != shownCount) LayOut(external, elements);

            // Values are set in place, so a box being typed in keeps its text and focus.
            foreach (HTMLElementClass element in elements)
            {
                TextBox box = (TextBox)content.Controls["element_" + element.Name];
                if (!box.Focused) box.Text = element.Value;
                SetLabel("element_" + element.Name + "_info", element.Describe());
            }
            foreach (KeyValuePair<string, string> result in results) SetLabel(result.Key, result.Value);
            ListBox scripts = (ListBox)content.Controls["pagePanelScripts"];
            lock (document.Scripts)
                for (int i = scripts.Items.Count; i < document.Scripts.Count; i++) scripts.Items.Add(document.Scripts[i]);
            scripts.Height = scripts.ItemHeight * Math.Max(4, scripts.Items.Count) + 8;
            content.Size = new Size(Math.Max(right, scripts.Right) + 4, scripts.Bottom + 4);
        }

        private void LayOut(object external, List<HTMLElementClass> elements)
        {
            shownExternal = external;
            shownDocument = document;
            shownCount = elements.Count;
            string focused = null;
            foreach (Control control in content.Controls)
                if (control.Focused) focused = control.Name;
            content.SuspendLayout();
            while (content.Controls.Count > 0) content.Controls[0].Dispose();
            x = y = 4;
            right = 0;
            Put(NewLabel("pagePanelAddress", address));
            NextRow();
            if (pageText != "")
            {
                TextBox text = NewBox("pagePanelText", pageText, Math.Max(400, page.ClientSize.Width - 8 - SystemInformation.VerticalScrollBarWidth));
                text.Multiline = true;
                text.ReadOnly = true;
                text.ScrollBars = ScrollBars.Vertical;
                Put(text);
                text.Height = 120;
                y += 97;
                NextRow();
            }

            if (external != null)
            {
                Put(NewLabel(null, "window.external (" + external.GetType().Name + "):"));
                NextRow();
                foreach (MethodInfo method in Methods(external)) PutMethod(external, method);
            }
            foreach (KeyValuePair<string, string> link in Links())
            {
                Button button = new Button();
                button.Text = link.Key;
                button.Width = Measure(link.Key) + 12;
                string url = link.Value;
                button.Click += delegate { Load(url); };
                Put(button);
                NextRow();
            }

            Put(NewLabel(null, "Elements:"));
            NextRow();
            int nameWidth = 0;
            foreach (HTMLElementClass element in elements) nameWidth = Math.Max(nameWidth, Measure(element.Name));
            foreach (HTMLElementClass element in elements) PutElement(element, nameWidth);

            Put(NewLabel(null, "Scripts run:"));
            NextRow();
            ListBox scripts = new ListBox();
            scripts.Name = "pagePanelScripts";
            scripts.HorizontalScrollbar = true;
            scripts.SetBounds(x, y, Math.Max(400, page.ClientSize.Width - 8 - SystemInformation.VerticalScrollBarWidth), 0);
            content.Controls.Add(scripts);
            content.ResumeLayout();

            Control[] again = focused == null ? new Control[0] : content.Controls.Find(focused, false);
            if (again.Length == 0) return;
            again[0].Focus();
            TextBox typing = again[0] as TextBox;
            if (typing != null) typing.Select(typing.TextLength, 0);
        }

        private void PutMethod(object external, MethodInfo method)
        {
            Button button = new Button();
            button.Name = method.Name;
            button.Text = method.Name;
            button.Width = Measure(method.Name) + 12;
            Put(button);
            ParameterInfo[] parameters = method.GetParameters();
            TextBox[] boxes = new TextBox[parameters.Length];
            for (int i = 0; i < parameters.Length; i++)
            {
                Put(NewLabel(null, parameters[i].Name));
                boxes[i] = NewBox(method.Name + "_" + parameters[i].Name, Kept(method.Name + "_" + parameters[i].Name), 120);
                boxes[i].TextChanged += delegate(object sender, EventArgs e) { kept[((TextBox)sender).Name] = ((TextBox)sender).Text; };
                Put(boxes[i]);
            }
            Put(NewLabel(method.Name + "_result", ""));
            button.Click += delegate { Call(external, method, Array.ConvertAll(boxes, box => box.Text)); };
            NextRow();
        }

        /// <summary>
        /// Calls the method as the page would have, with the boxes' texts converted to the
        /// parameter types, and keeps the return value or the exception's message to show.
        /// </summary>
        private void Call(object external, MethodInfo method, string[] texts)
        {
            string result;
            try
            {
                ParameterInfo[] parameters = method.GetParameters();
                object[] arguments = new object[parameters.Length];
                for (int i = 0; i < parameters.Length; i++) arguments[i] = Argument(i < texts.Length ? texts[i] : "", parameters[i].ParameterType);
                object returned = method.Invoke(external, arguments);
                result = method.ReturnType == typeof(void) ? "done" : "= " + (returned ?? "null");
            }
            catch (Exception e)
            {
                Exception cause = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                result = cause.GetType().Name + ": " + cause.Message;
            }
            results[method.Name + "_result"] = result;
            Trace("result " + method.Name + " " + result);
            Changed();
        }

        internal static void Trace(string line)
        {
            if (tracePath == null) return;
            lock (commands) File.AppendAllText(tracePath, line.Replace("\n", " ") + "\n");
        }

        /// <summary>Takes the next test command if this browser is shown and enabled and its page declares the method.</summary>
        private void TakeCommand()
        {
            string commandsPath = tracePath + ".in";
            if (File.Exists(commandsPath) && new FileInfo(commandsPath).Length > commandsRead)
                using (FileStream stream = File.OpenRead(commandsPath))
                {
                    stream.Seek(commandsRead, SeekOrigin.Begin);
                    string text = new StreamReader(stream).ReadToEnd();
                    int end = text.LastIndexOf('\n') + 1;
                    commandsRead += Encoding.UTF8.GetByteCount(text.Substring(0, end));
                    foreach (string line in text.Substring(0, end).Split(new char[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)) commands.Enqueue(line);
                }
            object external = null;
            IDocHostUIHandler host = site as IDocHostUIHandler;
            if (commands.Count == 0 || !Visible || !Enabled || host == null) return;
            // While a dialog is shown modally, only its pages (and those of forms opened after it) take
            // commands, as only they take clicks.
            int modal = -1, mine = -1;
            for (int i = 0; i < Application.OpenForms.Count; i++)
            {
                if (Application.OpenForms[i].Modal && Application.OpenForms[i].Visible) modal = i;
                if (Application.OpenForms[i] == FindForm()) mine = i;
            }
            if (mine < modal) return;
            host.GetExternal(out external);
            string[] parts = commands.Peek().Split('\t');
            // "@text" in front of the line, or after the method, names the page: only a browser whose address holds the text takes it.
            int first = parts[0].StartsWith("@") && parts.Length > 1 ? 1 : 0;
            string[] name = parts[first].Split('@');
            string page = first == 1 ? parts[0].Substring(1) : name.Length > 1 ? name[1] : null;
            if (page != null && address.IndexOf(page, StringComparison.OrdinalIgnoreCase) < 0) return;
            // "=<id>" and a value set that element's value ("[checked]" checks it), as typing in its box does.
            if (name[0].StartsWith("="))
            {
                commands.Dequeue();
                // "=frame/element" is an element of a frame's page.
                string[] path = name[0].Substring(1).Split('/');
                IHTMLElement found = document.getElementById(path[0]);
                for (int i = 1; i < path.Length; i++) found = ((DispHTMLDocument)found).getElementById(path[i]);
                HTMLElementClass element = (HTMLElementClass)found;
                string value = parts.Length > first + 1 ? parts[first + 1] : "";
                if (value == "[checked]") element.@checked = true;
                else element.value = value;
                Trace("result " + name[0] + " done");
                return;
            }
            int count = parts.Length - 1 - first;
            List<MethodInfo> methods = external == null ? new List<MethodInfo>() : Methods(external);
            MethodInfo method = methods.Find(m => m.Name == name[0] && m.GetParameters().Length == count) ?? methods.Find(m => m.Name == name[0]);
            // A page named in the command may also call what its window inherits (its form's Close).
            if (method == null && page != null && external != null)
                method = Array.Find(external.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance), m => m.Name == name[0] && m.GetParameters().Length == count);
            string link;
            if (method == null && Links().TryGetValue(name[0], out link))
            {
                commands.Dequeue();
                Load(link);
                return;
            }
            if (method == null) return;
            commands.Dequeue();
            string[] texts = new string[count];
            Array.Copy(parts, 1 + first, texts, 0, count);
            Call(external, method, texts);
        }

        /// <summary>
        /// The methods the page can call: those the external object's class declares, and those a
        /// fetched page's text calls (window.external.Name(...)), wherever they are declared.
        /// </summary>
        private List<MethodInfo> Methods(object external)
        {
            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (MethodInfo method in external.GetType().GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance))
                if (!method.IsSpecialName) methods.Add(method);
            foreach (Match call in Regex.Matches(pageText, @"window\.external\.(\w+)\s*\("))
                if (!methods.Exists(m => m.Name == call.Groups[1].Value))
                    foreach (MethodInfo method in external.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                        if (method.Name == call.Groups[1].Value && !method.IsSpecialName) methods.Add(method);
            return methods;
        }

        /// <summary>The links of a fetched page: their texts and full addresses.</summary>
        private Dictionary<string, string> Links()
        {
            Dictionary<string, string> links = new Dictionary<string, string>();
            foreach (Match link in Regex.Matches(pageText, "<a\\s[^>]*href=\"([^\"]*)\"[^>]*>(.*?)</a>", RegexOptions.IgnoreCase | RegexOptions.Singleline))
            {
                string text = WebUtility.HtmlDecode(Regex.Replace(link.Groups[2].Value, "<[^>]*>", "")).Trim();
                links[text] = new Uri(new Uri(address), WebUtility.HtmlDecode(link.Groups[1].Value)).ToString();
            }
            return links;
        }

        private static object Argument(string text, Type type)
        {
            if (type.IsByRef) type = type.GetElementType();
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type.IsEnum) return Enum.Parse(type, text);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private void PutElement(HTMLElementClass element, int nameWidth)
        {
            Label name = NewLabel(null, element.Name);
            name.Width = nameWidth;
            Put(name);
            TextBox box = NewBox("element_" + element.Name, "", 160);
            box.TextChanged += delegate { element.Value = box.Text; };
            Put(box);
            Put(NewLabel("element_" + element.Name + "_info", ""));
            NextRow();
        }

        private string Kept(string name)
        {
            string text;
            return kept.TryGetValue(name, out text) ? text : "";
        }

        private Label NewLabel(string name, string text)
        {
            Label label = new Label();
            label.Name = name ?? "";
            label.Text = text;
            label.TextAlign = ContentAlignment.MiddleLeft;
            label.Width = Measure(text);
            return label;
        }

        private void SetLabel(string name, string text)
        {
            Control label = content.Controls[name];
            if (label == null) return;
            label.Text = text;
            label.Width = Measure(text);
            right = Math.Max(right, label.Right + 4);
        }

        private int Measure(string text)
        {
            return TextRenderer.MeasureText(text, Font).Width + 8;
        }

        private static TextBox NewBox(string name, string text, int width)
        {
            TextBox box = new TextBox();
            box.Name = name;
            box.Text = text;
            box.Width = width;
            return box;
        }

        // Lays the control out next in the current row.
        private void Put(Control control)
        {
            control.SetBounds(x, y, control.Width, 23);
            content.Controls.Add(control);
            control.Enter += delegate { ScrollIntoView(control); };
            x += control.Width + 4;
            right = Math.Max(right, x);
        }

        // Mono's ScrollControlIntoView takes only direct children; the rows are in the content panel.
        private void ScrollIntoView(Control control)
        {
            int top = content.Top + control.Top;
            if (top < 0 || top + control.Height > page.ClientSize.Height)
                page.AutoScrollPosition = new Point(-page.AutoScrollPosition.X, Math.Max(0, control.Bottom + 8 - page.ClientSize.Height));
        }

        private void NextRow()
        {
            x = 4;
            y += 27;
        }
    }
}
