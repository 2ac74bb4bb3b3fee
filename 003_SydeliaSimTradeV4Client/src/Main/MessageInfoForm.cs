/*
 * Shows one message, picked by its ID, in an embedded web browser. On load the form gives the
 * browser a local HTML page. OnLoad then asks DocClass for the message's type code for the current
 * username and ID. It fetches survey data or plain message data as a DataSet, turns it into XML,
 * and renders that through an XSLT into the page element whose id is "content". StartSurvey opens
 * the survey site with an id value built by Encode, which encrypts a timestamp, the message ID,
 * the login ID from the three-argument constructor and two settings.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Web;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Mail.Logic.Manager;
using Sydelia.SimTradeV4.Client.OperationLogic;
namespace Sydelia.SimTradeV4.Client.Main
{
    public class MessageInfoForm : Sydelia.SimTradeV4.Client.UI.WebContainerForm
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private System.ComponentModel.Container components = null;
        DocClass docclass = new DocClass();
        /// <summary>
        /// Read once when the form is built, because field initializers run before any constructor
        /// body; a later account change is not seen by this form.
        /// </summary>
        string C0201 = ApplicationManager.Instance.Account.Username;
        /// <summary>
        /// 信息ID
        /// </summary>
        private string C0202 = "";
        /// <summary>
        /// Stays empty unless the three-argument constructor is used, and Encode then carries an
        /// empty segment in its place.
        /// </summary>
        string LoginID = "";
        public MessageInfoForm()
        {
            //
            // Windows Form 设计器支持所必需的
            //
            InitializeComponent();
        }
        public MessageInfoForm(string sC0202)
        {
            //
            // Windows Form 设计器支持所必需的
            //
            C0202 = sC0202;
            InitializeComponent();
        }
        /// <summary>
        /// 商业中心通过消息ID跳转到此页
        /// </summary>
        /// <param name="sC0202">消息id</param>
        /// <param name="loginid">当前登陆用户ID</param>
        public MessageInfoForm(string sC0202, string loginid)
        {
            //
            // Windows Form 设计器支持所必需的
            //
            C0202 = sC0202;
            LoginID = loginid;
            InitializeComponent();
        }

        #region WinForm 设计器生成的代码


        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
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

        /// <summary>
        /// Besides setting up the docked browser, this picks the window title from the UI language:
        /// exactly "Default" gives the Chinese title and any other value gives "Message". It also
        /// hooks up the Load handler, which loads the HTML page.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MessageInfoForm));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(908, 511);
            this.axWebBrowser1.TabIndex = 5;
            // 
            // MessageInfoForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(908, 511);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MessageInfoForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string uiLang = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (uiLang == "Default")
            {
                this.Text = "看消息";
            }
            else
            {
                this.Text = "Message";
            }
            this.Load += new System.EventHandler(this.MessageInfoForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        private void MessageInfoForm_Load(object sender, EventArgs e)
        {
            // The "content" element that OnLoad fills comes from this page, so OnLoad can only
            // render once the page is in the document.
            InitializeWebControl(this, this.axWebBrowser1, "html-main-MessageInfo.html");
        }

        /// <summary>
        /// 在浏览器控件上刷新指定ID的元素的html；
        /// </summary>
        /// <param name="axwebbrowser">操作对象</param>
        /// <param name="elementid">元素ID</param>
        /// <param name="xsltName">转换所用的xslt文件名</param>
        /// <param name="xmlstr">需转换的xml字符</param>
        private void RefHtmlUI(AxSHDocVw.AxWebBrowser axwebbrowser, string elementid, string xsltName, string xmlstr)
        {
            // The element with the given id must exist, because getElementById returns null
            // otherwise and setting innerHTML on it would throw.
            mshtml.HTMLDocument doc = (mshtml.HTMLDocument)axwebbrowser.Document;
            mshtml.IHTMLElement ele = doc.getElementById(elementid);
            ele.innerHTML = XsltReader.Transform(xmlstr, xsltName);
        }

        // 系统信息 调查
        public void OnLoad()
        {
            String xsltName = "";
            String xmlStr = "";
            // The type code 100 selects the survey layout. Any other value selects the plain
            // message layout and is also passed as text to the mail text conversion.
            int infotypevalue = docclass.GetC0216(C0201, C0202);
            if (infotypevalue == 100)
            {
                DataSet ds = docclass.MessageInfoOfSurvey(C0201, C0202);
                xmlStr = ds.GetXml();
                xsltName = "html-main-MessageInfoOfSurvey.xslt";
            }
            else
            {
                DataSet ds = docclass.MessageInfo(C0201, C0202);
                xmlStr = ds.GetXml();
                //取出C0213字段的值，转换为消息文本后写回
                if(ApplicationManager.Instance.CommonSettings.IsMatch == 1)
                {
                    // The first C0213 node under NewDataSet/C02 is read, converted by MailManager
                    // and written back, so the XSLT renders the converted text; the node must
                    // exist or the InnerText access throws.
                    XmlDocument ddd = new XmlDocument();
                    ddd.LoadXml(xmlStr);
                    string xt = ddd.DocumentElement.SelectSingleNode(@"//NewDataSet/C02/C0213").InnerText;
                    ddd.DocumentElement.SelectSingleNode(@"//NewDataSet/C02/C0213").InnerText = MailManager.Instance.MailTextXMLToStr(xt, infotypevalue.ToString());
                    xmlStr = ddd.InnerXml;
                }
                
                xsltName = "html-main-MessageInfo.xslt";
            }
            RefHtmlUI(axWebBrowser1, "content", xsltName, xmlStr);
        }
        public void StartSurvey(string id)
        {
            // The URL is AskSiteUrl, then /Survey.aspx?id=, then the output of Encode, which is
            // already URL-encoded and can sit in the query string as is.
            ApplicationManager.Instance.OpenLink(string.Format("{0}/Survey.aspx?id={1}",
                ApplicationManager.Instance.CommonSettings.AskSiteUrl,
                Encode(
                id, LoginID, OperationHelper.DataBaseName, ApplicationManager.Instance.CommonSettings.SiteUrl
                )));
        }

        /// <summary>
        /// 简单加密
        /// </summary>
        /// <param name="texts">明文数据</param>
        /// <returns>密文</returns>
        public string Encode(params string[] texts)
        {
            //构造明文
            string temp = string.Format("{0}\r{1}", DateTime.Now.ToString("fffss"), string.Join("\r", texts));

            // The plaintext starts with milliseconds then seconds as five digits (at 12:34:56.789
            // it is "78956"), then a carriage return, then the arguments joined by carriage
            // returns. For example, id "7" with an empty LoginID gives "78956\r7\r\r" followed by
            // the database name, "\r" and the site URL. Its UTF-8 bytes are what gets encrypted.
            byte[] byTemp = UTF8Encoding.UTF8.GetBytes(temp);
            // The same 8-byte array serves as both the DES key and the IV, so decrypting needs
            // this same array.
            byte[] key = { 17, 88, 29, 81, 114, 119, 118, 70 };

            DESCryptoServiceProvider desCrypto = new DESCryptoServiceProvider();
            desCrypto.Key = key;
            desCrypto.IV = key;

            MemoryStream memStream = new MemoryStream();
            CryptoStream cryStream = new CryptoStream(memStream, desCrypto.CreateEncryptor(), CryptoStreamMode.Write);
            cryStream.Write(byTemp, 0, byTemp.Length);
            // FlushFinalBlock writes the padded last block; without it the end of the plaintext
            // would be missing from memStream.
            cryStream.FlushFinalBlock();
            cryStream.Close();

            // Base64 output can contain '+', '/' and '=', and UrlEncode escapes them so the value
            // survives as a query parameter.
            return HttpUtility.UrlEncode(Convert.ToBase64String(memStream.ToArray()));
        }
    }
}
