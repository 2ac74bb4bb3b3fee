/*
 * Shows a modal contract picker inside an embedded browser page. The current user's contracts are
 * fetched, rendered by an XSLT transform for one page number into the page's content element, and
 * a filter dropdown is filled by running page script. A filter change goes through LoadData, which
 * stores the criteria and redraws page 1; ReloadPageContent reuses the stored criteria for any
 * page. An accepted pick sets M0101 and M0102 and closes with OK, while cancel closes without
 * touching them.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.Utility;
using mshtml;

namespace Sydelia.SimTradeV4.Client.Bank
{
	/// <summary>
	/// SelectDanJu 的摘要说明。
	/// </summary>
	public class SelectHeTong :  Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
        private System.ComponentModel.Container components = null;
        private BankLogic bankLogic = new BankLogic();
		private CompanyAdmin.CompanyLogic companyLogic = new SimTradeV4.Client.CompanyAdmin.CompanyLogic();
        /// <summary>
        /// Public results for the caller to read after the dialog returns OK; they stay empty
        /// unless btnSelect_Click accepts a row.
        /// </summary>
        public string M0101="";
        public string M0102="";
        /// <summary>
        /// Filter criteria kept between calls so that paging re-queries with the same filter;
        /// OnLoad starts with type "0" and an empty value.
        /// </summary>
        private string searchType = "";
        private string searchValue = "";
	
        public SelectHeTong()
		{
            InitializeComponent();
            // Has to follow InitializeComponent, because axWebBrowser1 only exists once that
            // method has created it.
            InitializeWebControl(this, axWebBrowser1, "html-bank-SelectHeTong.html");
		}

	    /// <summary> 清理所有正在使用的资源。 </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
                if(components != null)
				{
					components.Dispose();
				}
            }
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary> 设计器支持所需的方法 - 不要使用代码编辑器 
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SelectHeTong));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.axWebBrowser1.BeginInit();
            this.SuspendLayout();

            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.Size = new System.Drawing.Size(910, 513);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.TabIndex = 0;
            this.axWebBrowser1.Dock = DockStyle.Fill;
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(910, 513);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelectHeTong";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            string lan = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (lan == "Default")
            {
                this.Text = "选择合同";
            }
            else
            {
                this.Text = "Select contract";
            }
            this.axWebBrowser1.EndInit();
            this.ResumeLayout(false);
		}
		#endregion

        /// <summary> 装载数据 </summary>
        public void OnLoad()
        {
            this.LoadData("0", "");
        }

        public void LoadData(string type, string svalue)
        {
            this.searchType = type;
            this.searchValue = svalue;
            // A new filter always starts again from page 1.
            this.ReloadPageContent("1");

        }
        
        public void ReloadPageContent(String pageNo)
        {
            string userName = ApplicationManager.Instance.Account.Username;
            DataSet ds = this.companyLogic.GetM01OfUser_01(userName, "3", this.searchType, this.searchValue);

            HTMLDocument doc = (HTMLDocument)this.axWebBrowser1.Document;
            String xml = ds.GetXml().Replace("\r\n", " ");
            string xsltFile = "html-bank-SelectHeTong.xslt";
            // The transform output replaces the whole content element, and the page number reaches
            // the XSLT as the PageNo parameter.
            string pagecontent = ((IHTMLElement)((DispHTMLDocument)doc).getElementById("content")).innerHTML 
                = XsltReader.TransformWithPage(xml, xsltFile, "PageNo," + pageNo);

            DataSet fields = this.companyLogic.GetM01OfUser_02(userName, "3");

            // Values are escaped for backslash and single quote (business names also for line
            // breaks) before being placed inside single-quoted JavaScript strings.
            for (int i = 0; i < fields.Tables[0].Rows.Count; i++)
            {
                ((DispHTMLDocument)doc).parentWindow.execScript(
                    "addSelect('" + fields.Tables[0].Rows[i]["M0104"].ToString().Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n") + "');", "javascript");
            }
            ((DispHTMLDocument)doc).parentWindow.execScript("for(var i=0;i<jumpMenu.options.length;i++)" +
                "{if(jumpMenu.options[i].value=='" + this.searchType.Replace("\\", "\\\\").Replace("'", "\\'") + "'){" +
                "jumpMenu.options[i].selected='selected';}}"
                + "try{replaceAllSelectControls();}catch(ex){};", "javascript");
        }

        /// <summary>
        /// A row whose second value is "0" is refused with a message and the dialog stays open; any
        /// other value is accepted.
        /// </summary>
        public void btnSelect_Click(string tM0101, string tM0102)
        {
            if (!tM0102.Equals("0"))
            {
                M0101 = tM0101;
                M0102 = tM0102;
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                SimMessageWeb.ShowSimMessageWebForm("X1", "111", 50);
            }
        }

        public void btnCancel_Click()
        {
            // Cancel leaves M0101 and M0102 as they were.
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }
	}
}
