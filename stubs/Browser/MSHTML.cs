// Stand-in for mshtml (Microsoft.mshtml, the interop of the Internet Explorer DOM): the interfaces
// the client names, and one document, window, element and style class behind them. There is no
// renderer: a document keeps its elements by id, each made when first asked for, and records the
// scripts run in its window; the browser's page panel shows both (AxSHDocVw.AxWebBrowser). An element
// replaced by an XML data island gives the island's XML (its value) as its attribute "xml".
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace mshtml
{
    public interface IHTMLStyle
    {
        string display { get; set; }
        string filter { get; set; }
        string width { get; set; }
    }

    public interface IHTMLElement
    {
        string innerHTML { get; set; }
        string outerHTML { get; set; }
        string innerText { get; set; }
        IHTMLStyle style { get; }
        object getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1);
    }

    public interface IHTMLInputElement
    {
        string value { get; set; }
    }

    public interface DispHTMLInputElement
    {
        string value { get; set; }
    }

    public interface HTMLInputElement : DispHTMLInputElement, IHTMLElement
    {
        bool @checked { get; set; }
    }

    public interface HTMLDivElement : IHTMLElement
    {
        IHTMLStyle runtimeStyle { get; }
    }

    public interface HTMLSelectElement : IHTMLElement
    {
        string value { get; set; }
    }

    public interface IHTMLSelectElement
    {
        int selectedIndex { get; }
        object item(object name, object index);
    }

    public interface IHTMLOptionElement
    {
        string text { get; }
    }

    public interface HTMLTableCell : IHTMLElement
    {
    }

    public interface IHTMLFrameBase
    {
        string src { get; set; }
    }

    public interface IHTMLFrameBase2
    {
        IHTMLWindow2 contentWindow { get; }
    }

    public interface IHTMLWindow2
    {
        IHTMLDocument2 document { get; }
        object execScript(string code, string language = "JScript");
        void focus();
    }

    public interface HTMLWindow2 : IHTMLWindow2
    {
    }

    public interface IHTMLElementCollection
    {
        object item(object name, object index);
    }

    public interface IHTMLDocument2
    {
        IHTMLWindow2 parentWindow { get; }
    }

    public interface IHTMLDocument3
    {
        IHTMLElement getElementById(string v);
    }

    public interface DispHTMLDocument
    {
        IHTMLWindow2 parentWindow { get; }
        IHTMLElementCollection all { get; }
        object bgColor { get; set; }
        IHTMLElement getElementById(string v);
        bool execCommand(string cmdID, bool showUI = false, object value = null);
    }

    public interface HTMLDocument : DispHTMLDocument
    {
    }

    /// <summary>
    /// A page: its elements by id, its window, and the list of scripts run in it (shared with the
    /// documents of its frames, whose element names and scripts carry the frame's id in front).
    /// </summary>
    public class HTMLDocumentClass : HTMLDocument, IHTMLDocument2, IHTMLDocument3, IHTMLElementCollection
    {
        internal readonly string Prefix;
        internal readonly List<string> Scripts;
        internal readonly Action Changed;
        private readonly List<HTMLElementClass> elements = new List<HTMLElementClass>();
        private readonly HTMLWindow2Class window;

        internal HTMLDocumentClass(string prefix, List<string> scripts, Action changed)
        {
            Prefix = prefix;
            Scripts = scripts;
            Changed = changed;
            window = new HTMLWindow2Class(this);
        }

        public IHTMLWindow2 parentWindow { get { return window; } }
        public IHTMLElementCollection all { get { return this; } }
        public object bgColor { get; set; }

        public IHTMLElement getElementById(string v)
        {
            HTMLElementClass element;
            lock (elements)
            {
                element = elements.Find(e => e.Id == v);
                if (element != null) return element;
                element = new HTMLElementClass(this, v);
                elements.Add(element);
            }
            Changed();
            return element;
        }

        // Elements are kept one per id, so the index (always 0 in the client) picks nothing more.
        object IHTMLElementCollection.item(object name, object index)
        {
            return getElementById(Convert.ToString(name));
        }

        // The command is listed with the scripts; there is no selection to act on.
        public bool execCommand(string cmdID, bool showUI = false, object value = null)
        {
            window.execScript("document.execCommand('" + cmdID + "')");
            return true;
        }

        /// <summary>
        /// Adds the elements of this document and of its frames' documents to the list.
        /// </summary>
        internal void Collect(List<HTMLElementClass> list)
        {
            HTMLElementClass[] own;
            lock (elements) own = elements.ToArray();
            foreach (HTMLElementClass element in own)
            {
                list.Add(element);
                if (element.Frame != null) element.Frame.Collect(list);
            }
        }
    }

    public class HTMLWindow2Class : HTMLWindow2
    {
        private readonly HTMLDocumentClass page;

        internal HTMLWindow2Class(HTMLDocumentClass page)
        {
            this.page = page;
        }

        public IHTMLDocument2 document { get { return page; } }

        public object execScript(string code, string language = "JScript")
        {
            lock (page.Scripts) page.Scripts.Add(page.Prefix + code);
            AxSHDocVw.AxWebBrowser.Trace("script " + page.Prefix + code);
            page.Changed();
            return null;
        }

        // There is no window of its own to bring forward.
        public void focus()
        {
        }
    }

    /// <summary>
    /// Any element: an input, a div, a select (its one option is its value), a table cell, or a
    /// frame, whose page is a document of its own.
    /// </summary>
    public class HTMLElementClass : HTMLInputElement, HTMLDivElement, HTMLSelectElement, HTMLTableCell, IHTMLInputElement,
        IHTMLSelectElement, IHTMLOptionElement, IHTMLFrameBase, IHTMLFrameBase2, DispHTMLDocument
    {
        internal readonly string Id;
        internal readonly HTMLDocumentClass Owner;
        internal HTMLDocumentClass Frame;
        // Set by the page panel without redrawing it.
        internal string Value = "";
        private bool isChecked, isIsland;
        private string html = "";
        private readonly Dictionary<string, object> attributes = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        private readonly HTMLStyleClass inlineStyle, currentStyle;

        internal HTMLElementClass(HTMLDocumentClass owner, string id)
        {
            Owner = owner;
            Id = id;
            inlineStyle = new HTMLStyleClass(owner);
            currentStyle = new HTMLStyleClass(owner);
        }

        internal string Name { get { return Owner.Prefix + Id; } }

        public string value { get { return Value; } set { Value = value ?? ""; Owner.Changed(); } }
        public bool @checked { get { return isChecked; } set { isChecked = value; Owner.Changed(); } }
        public string innerHTML { get { return html; } set { html = value ?? ""; Owner.Changed(); } }
        // The new markup takes the element's place; it is kept as the element's content. Markup that
        // is an XML data island (<xml id=...>...</xml>) makes the element that island: its XML, which
        // IE gives as the attribute "xml" and the page's bound fields edit, is the element's value.
        public string outerHTML
        {
            get { return html; }
            set
            {
                Match island = Regex.Match(value ?? "", @"^\s*<xml\b[^>]*>(.*)</xml>\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                isIsland = island.Success;
                if (isIsland) Value = island.Groups[1].Value;
                innerHTML = value;
            }
        }
        public string innerText
        {
            get { return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")); }
            set { innerHTML = WebUtility.HtmlEncode(value ?? ""); }
        }
        public IHTMLStyle style { get { return inlineStyle; } }
        public IHTMLStyle runtimeStyle { get { return currentStyle; } }

        public object getAttribute(string strAttributeName, int lFlags = 0)
        {
            if (isIsland && string.Equals(strAttributeName, "xml", StringComparison.OrdinalIgnoreCase)) return Value;
            object attribute;
            lock (attributes) return attributes.TryGetValue(strAttributeName, out attribute) ? attribute : null;
        }

        public void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 1)
        {
            lock (attributes) attributes[strAttributeName] = AttributeValue;
            Owner.Changed();
        }

        public int selectedIndex { get { return 0; } }
        public object item(object name, object index) { return this; }
        public string text { get { return Value; } }

        public string src { get { return getAttribute("src") as string; } set { setAttribute("src", value); } }

        public IHTMLWindow2 contentWindow { get { return FramePage().parentWindow; } }

        private HTMLDocumentClass FramePage()
        {
            if (Frame == null) Frame = new HTMLDocumentClass(Name + "/", Owner.Scripts, Owner.Changed);
            return Frame;
        }

        // The client reaches a frame's page by casting the frame element to a document.
        IHTMLWindow2 DispHTMLDocument.parentWindow { get { return FramePage().parentWindow; } }
        IHTMLElementCollection DispHTMLDocument.all { get { return FramePage().all; } }
        object DispHTMLDocument.bgColor { get { return FramePage().bgColor; } set { FramePage().bgColor = value; } }
        IHTMLElement DispHTMLDocument.getElementById(string v) { return FramePage().getElementById(v); }
        bool DispHTMLDocument.execCommand(string cmdID, bool showUI, object value) { return FramePage().execCommand(cmdID, showUI, value); }

        /// <summary>
        /// One line for the page panel: checked state, text, attributes and style.
        /// </summary>
        internal string Describe()
        {
            StringBuilder line = new StringBuilder(isChecked ? "[checked] " : "");
            line.Append(innerText);
            lock (attributes)
                foreach (KeyValuePair<string, object> attribute in attributes) line.Append(" ").Append(attribute.Key).Append("=").Append(attribute.Value);
            line.Append(inlineStyle).Append(currentStyle);
            string shown = Regex.Replace(line.ToString(), @"\s+", " ").Trim();
            return shown.Length > 2000 ? shown.Substring(0, 2000) + "..." : shown;
        }
    }

    public class HTMLStyleClass : IHTMLStyle
    {
        private readonly HTMLDocumentClass owner;
        private string displayValue, filterValue, widthValue;

        internal HTMLStyleClass(HTMLDocumentClass owner)
        {
            this.owner = owner;
        }

        public string display { get { return displayValue; } set { displayValue = value; owner.Changed(); } }
        public string filter { get { return filterValue; } set { filterValue = value; owner.Changed(); } }
        public string width { get { return widthValue; } set { widthValue = value; owner.Changed(); } }

        public override string ToString()
        {
            return (displayValue != null ? " display:" + displayValue : "") + (filterValue != null ? " filter:" + filterValue : "")
                + (widthValue != null ? " width:" + widthValue : "");
        }
    }
}
