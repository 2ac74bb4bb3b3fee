/*
 * Shows a modal list of items fetched for M0101 and M0102 inside a hosted web browser, and writes
 * the user's picks back into a document the caller owns. OnLoad turns each row from
 * BankLogic.GetDanJuOfUser into a danju element of doc, marks it selected when its M0002 is listed
 * in M0002Tmp, and renders doc through an XSLT into the page's content element. btnSel_Click then
 * replaces the danju nodes of docForm with copies of the chosen entries from doc, so OnLoad must
 * have run first; btnCancel_Click closes with Cancel and leaves docForm as it was.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;
using mshtml;

namespace Sydelia.SimTradeV4.Client.Bank
{
    public class SelectDanJu : WebContainerForm
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        /// <summary>
        /// The caller's document; btnSel_Click edits it in place, so the caller sees the selection
        /// through its own reference.
        /// </summary>
        public XmlDocument docForm;
        private System.ComponentModel.Container components = null;
        private string M0101 = "";
        private string M0102 = "";
        /// <summary>
        /// Semicolon-separated list of pre-selected M0002 values, read only by SIndex during
        /// OnLoad.
        /// </summary>
        private string M0002Tmp = "";
        BankLogic bankLogic = new BankLogic();
        /// <summary>
        /// Each OnLoad call rebuilds this document, since LoadXml replaces its content;
        /// btnSel_Click copies its entries from here.
        /// </summary>
        public XmlDocument doc = new XmlDocument();

        /// <summary>
        /// The fields are set before the page loads, and InitializeComponent must run first because
        /// it creates axWebBrowser1, which InitializeWebControl then uses.
        /// </summary>
        public SelectDanJu(XmlDocument d, string m0101, string m0102, string m0002tmp)
        {
            docForm = d;
            M0101 = m0101;
            M0102 = m0102;
            M0002Tmp = m0002tmp;
            InitializeComponent();
            InitializeWebControl(this, axWebBrowser1, "html-bank-SelectDanJu.html");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectDanJu));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(910, 513);
            this.axWebBrowser1.TabIndex = 0;
            // 
            // SelectDanJu
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(910, 513);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectDanJu";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            string language = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (language == "Default")
            {
                this.Text = "选择单据";
            }
            else 
            {
                this.Text = "Select Documents";
            }
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);
        }

        public void OnLoad()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<Root>");
            sb.Append("</Root>");
            doc.LoadXml(sb.ToString());
            XmlNode root = doc.DocumentElement;
            DataSet ds = bankLogic.GetDanJuOfUser(M0101, M0102);
            // With no rows the root stays empty, and the transform below still runs on
            // <Root></Root>.
            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    string strInnerXml = "";
                    strInnerXml += "<M0001><![CDATA[" + ds.Tables[0].Rows[i]["M0001"].ToString() + "]]></M0001>";
                    strInnerXml += "<M0002><![CDATA[" + ds.Tables[0].Rows[i]["M0002"].ToString() + "]]></M0002>";
                    // The image name is built from M0005, so M0005 "3" gives images-danju-3.jpg.
                    strInnerXml += "<picName><![CDATA[images-danju-" + ds.Tables[0].Rows[i]["M0005"].ToString() + ".jpg]]></picName>";
                    strInnerXml += "<danjuName><![CDATA[" + ds.Tables[0].Rows[i]["M0007"].ToString() + "]]></danjuName>";
                    strInnerXml += "<danjuNo><![CDATA[" + ds.Tables[0].Rows[i]["M0004"].ToString() + "]]></danjuNo>";
                    strInnerXml += "<M0010><![CDATA[" + ds.Tables[0].Rows[i]["M0010"].ToString() + "]]></M0010>";
                    strInnerXml += "<M0011><![CDATA[" + ds.Tables[0].Rows[i]["M0011"].ToString() + "]]></M0011>";
                    strInnerXml += "<M0006><![CDATA[" + ds.Tables[0].Rows[i]["M0006"].ToString() + "]]></M0006>";
                    strInnerXml += "<M0004><![CDATA[" + ds.Tables[0].Rows[i]["M0004"].ToString() + "]]></M0004>";
                    
                    
                    // IsSelect is "1" or "0", and it also decides whether backpicName gets the
                    // sel_ok image or stays empty.
                    string isSelect = SIndex(M0002Tmp, ds.Tables[0].Rows[i]["M0002"].ToString());
                    strInnerXml += "<IsSelect><![CDATA[" + isSelect + "]]></IsSelect>";
                    if (isSelect == "0")
                    {
                        strInnerXml += "<backpicName></backpicName>";
                    }
                    else
                    {
                        strInnerXml += "<backpicName><![CDATA[images-business-doc-sel_ok.gif]]></backpicName>";
                    }
                    // id, M0005, M0004 and M0014 are kept as attributes so btnSel_Click can copy
                    // them into docForm together with the inner XML.
                    XmlElement nEle = doc.CreateElement("danju");
                    nEle.SetAttribute("id", ds.Tables[0].Rows[i]["M0002"].ToString());
                    nEle.SetAttribute("M0005", ds.Tables[0].Rows[i]["M0005"].ToString());
                    nEle.SetAttribute("M0004", ds.Tables[0].Rows[i]["M0004"].ToString());
                    nEle.SetAttribute("M0014", ds.Tables[0].Rows[i]["M0014"].ToString());
                    nEle.InnerXml = strInnerXml;
                    root.AppendChild(nEle);
                }
            }
            string xmlFile = "html-bank-SelectDanJu.xslt";
            mshtml.HTMLDocument doc2 = (mshtml.HTMLDocument)axWebBrowser1.Document;
            mshtml.HTMLWindow2 window = (mshtml.HTMLWindow2)doc2.parentWindow;
            mshtml.IHTMLElement ihe = (mshtml.IHTMLElement)doc2.getElementById("content");
            ihe.innerHTML = XsltReader.Transform(doc.InnerXml, xmlFile);
        }

        public void btnSel_Click(string str)
        {
            // Null and empty input are treated alike: a message is shown and the form stays open
            // with docForm unchanged.
            string s = (str == null) ? "" : str;
            if (s.Equals(""))
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "110", 50);
                return;
            }

            XmlNode root = doc.DocumentElement;

            string[] arrM0002 = s.Split(',');
            XmlNode root2 = docForm.DocumentElement;
            // Removes the first //danju match until none is left, so docForm holds no danju nodes
            // before the new ones are added.
            while (root2.SelectNodes("//danju").Item(0) != null)//根据不同文件id 存放 预审文件的文件id 更新M01
            {
                root2.RemoveChild(root2.SelectNodes("//danju").Item(0));
            }

            for (int i = 0; i < arrM0002.Length; i++)
            {
                // Skips an id already added in this loop, so a duplicate such as "12,12" yields
                // one node.
                if (root2.SelectSingleNode("//danju[@id='" + arrM0002[i] + "']") == null)
                {
                    XmlElement nEle2 = (XmlElement)root.SelectSingleNode("danju[@id='" + arrM0002[i] + "']");
                    XmlElement nEle = docForm.CreateElement("danju");
                    nEle.SetAttribute("id", arrM0002[i]);
                    nEle.SetAttribute("M0005", nEle2.GetAttribute("M0005"));
                    nEle.SetAttribute("M0004", nEle2.GetAttribute("M0004"));
                    nEle.SetAttribute("M0014", nEle2.GetAttribute("M0014"));
                    nEle.InnerXml = nEle2.InnerXml;
                    root2.AppendChild(nEle);
                }
            }
            this.DialogResult = DialogResult.OK;
            Close();
        }

        public void btnCancel_Click()
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Returns "1" when s is one entry of the semicolon list l, e.g. l "12;34;" and s "34"
        /// search ";12;34;" for ";34;"; without the trailing ";", as in "12;34", the last entry
        /// does not match and "0" comes back.
        /// </summary>
        private string SIndex(string l, string s)
        {
            string out1 = "0";
            l = string.Format(";{0}", l);
            s = string.Format(";{0};", s);
            if (l.IndexOf(s) >= 0)
            {
                out1 = "1";
            }
            return out1;
        }
    }
}
