/*
 * Shows the current user's A11 records as an HTML page inside an embedded browser, and reloads the
 * page when a database sync of table A11 succeeds. The constructor uses WebContainerControl to
 * load a local HTML page into the browser. OnLoad then fills that page and subscribes to
 * SyncDatabase's SyncResult event. ReloadPageContent pulls the data set, trims each A1109 value at
 * its first comma, runs the XML through an XSLT and writes the result into the page's "content"
 * element. Sync notifications are queued onto the UI thread and end in OnLoad again; the
 * subscription is removed when the control's handle is destroyed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using mshtml;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
    public class KuCunCenterWebCtrl : Sydelia.SimTradeV4.Client.UI.WebContainerControl, Sydelia.SimTradeV4.Client.UI.ISwitchableControl
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private CompanyLogic companyLogic = new CompanyLogic();
        /// <summary>
        /// Read once when the control is constructed, so a later change of the logged-in account
        /// does not reach an existing instance.
        /// </summary>
        private string userid = ApplicationManager.Instance.Account.Username;

        public KuCunCenterWebCtrl()
        {
            InitializeComponent();
            //对AxWebBrowser的初始化均用WebContainerControl父类的方法
            this.InitializeWebControl(this, axWebBrowser1, "html-company-KuCunCenter.html");
        }

        #region 控件初始化方法

        private System.ComponentModel.Container components = null;
        /// <param name="disposing"></param>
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
        /// 窗体初始化
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(KuCunCenterWebCtrl));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(256, 184);
            this.axWebBrowser1.TabIndex = 1;
            this.Controls.Add(this.axWebBrowser1);
            // 
            // KuCunCenterWebCtrl
            // 
            this.Name = "KuCunCenterWebCtrl";
            this.Load += new System.EventHandler(this.KuCunCenterWebCtrl_Load);
            this.HandleDestroyed += new System.EventHandler(this.KuCunCenterWebCtrl_HandleDestroyed);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        public void OnLoad()
        {
            LoadData();

            // Removing before adding leaves one subscription from this control, because OnLoad
            // runs again after every successful A11 sync and would otherwise add another handler
            // each time.
            Common.SyncDatabase.Instance.SyncResult -= this.SyncDataEvent;
            Common.SyncDatabase.Instance.SyncResult += this.SyncDataEvent;
        }

        private void LoadData()
        {
            //查询商品字典
            //商品字典
            this.ReloadPageContent("1");
        }

        public void ReloadPageContent(string pageNo)
        {
            DataSet ds = companyLogic.GetA11OfUser(userid);

            mshtml.HTMLDocument doc = (HTMLDocument)this.axWebBrowser1.Document;

            // Line breaks are stripped before parsing; the XPath queries below expect the rows as
            // A11 elements under NewDataSet.
            string xmlfile = ds.GetXml().Replace("\r\n", "");
            XmlDocument xmldoc = new XmlDocument();
            xmldoc.LoadXml(xmlfile);

            if (xmldoc.SelectNodes("//NewDataSet/A11").Count > 0)
            {
                for (int i = 0; i < xmldoc.SelectNodes("//NewDataSet/A11").Count; i++)
                {
                    // Item(i) indexes the list of all A1109 nodes in the document, not a child of
                    // row i; it returns null once i runs past that list, and the check below skips
                    // it.
                    XmlNode xmlNode = xmldoc.SelectNodes("//NewDataSet/A11/A1109").Item(i);

                    if (xmlNode != null)
                    {
                        string S = xmlNode.InnerText;
                        // Keeps only the text before the first comma, so "abc,def" becomes "abc";
                        // a value without a comma is left unchanged.
                        int Index = S.IndexOf(",");

                        if (Index >= 0)
                        {
                            xmlNode.InnerText = S.Substring(0, Index);
                        }
                    }
                }
            }

            xmlfile = xmldoc.InnerXml;
            string xslFile = "html-company-KuCunCenter.xslt";
            mshtml.IHTMLElement divpv = (IHTMLElement)((DispHTMLDocument)doc).getElementById("content");
            // The page number reaches the stylesheet as one "name,value" string, for example
            // "PageNo,1" from LoadData, and the output replaces everything inside the element.
            divpv.innerHTML = Utility.XsltReader.TransformWithPage(xmlfile, xslFile, new string[] { "PageNo," + pageNo });
        }

        public void MenuItemSelect(string menuItemName)
        {
            ((MainForm)this.ParentForm).MenuItemSelect(menuItemName);
        }

        public void Activate()
        {
        }

        public void Deactivate()
        {
        } 
        #region WebControl

        private void KuCunCenterWebCtrl_Load(object sender, EventArgs e)
        {
        }

        private void KuCunCenterWebCtrl_HandleDestroyed(object sender, EventArgs e)
        {
            // Detaches from the SyncDatabase singleton so it no longer holds this control or calls
            // into it after the window handle is gone.
            Common.SyncDatabase.Instance.SyncResult -= this.SyncDataEvent;
        }

        private void SyncDataEvent(object sender, Common.SyncDatabaseEventArgs args)
        {
            try
            {
                SyncDataEventDelegate d = new SyncDataEventDelegate(this.SyncDataEvent_Process);
                // Queues the work onto the thread that owns the control's handle and returns at
                // once; BeginInvoke throws if no handle exists yet, which ends in the catch and
                // shows a warning.
                this.BeginInvoke(d, new object[] { sender, args });
            }
            catch (Exception e)
            {
                SimMessage.SimMessageWeb.ShowSimMessageWebForm(e.Message, SimMessage.SimMessageIconType.Warning);
            }
        }

        private delegate void SyncDataEventDelegate(object sender, Common.SyncDatabaseEventArgs args);

        private void SyncDataEvent_Process(object sender, Common.SyncDatabaseEventArgs args)
        {
            try
            {
                // Only a successful sync of table A11 reloads the page; other tables and failed
                // syncs are ignored.
                if (args.TableName == "A11" && args.SyncState == Common.SyncState.Success)
                {
                    this.OnLoad();
                }
            }
            catch (Exception e)
            {
                Logger.LogManager.Instance.Write(Logger.LogLevel.Error, e);
            }
        }

        public void ShowGoods(string goodsId)
        {
            // Opens the product details for the given id as a modeless window.
            Marketing.ShangPinZiLiaoForm f = new Marketing.ShangPinZiLiaoForm(goodsId, true, null);
            f.Show();
        }

        #endregion
    }
}
