/*
 * Shows one goods record from table B04 in a hosted browser as a buy or a sell page, and forwards
 * the user's action to the owning MarketingPlaceForm. The constructor loads one of two HTML pages
 * depending on IsPublicVersion. OnPageLoad then queries B04 by goodsId and renders the row through
 * the matching XSLT, with parameters for the image path, the page action and toolbar hiding. Buy
 * and Sell call the parent form and always run the page's named callback afterwards, even after a
 * failure. help opens the help topic chosen in OnPageLoad.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

using mshtml;
using SHDocVw;
using Microsoft.Win32;

using Sydelia.Logger;



using Sydelia.SimTradeV4.Client.Common; 
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.SimMessage;

using Sydelia.SimTradeV4.Client.UI;


namespace Sydelia.SimTradeV4.Client.Marketing
{
	/// <summary>
	/// ShangPinZiLiao 的摘要说明。
	/// </summary>
	public class ShangPinZiLiaoForm :  Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		#region 窗体控件

        /// <summary>
        /// Hosts the HTML page whose content OnPageLoad fills.
        /// </summary>
        private AxSHDocVw.AxWebBrowser mainWebBrowser;
		#endregion
        
		/// <summary>
		/// Key into B04; it is also passed to the parent form's Buy and Sell.
		/// </summary>
		string goodsId;
		/// <summary>
		/// Chooses the buy() or sell() page action and the help topic.
		/// </summary>
		bool m_bBuy;
		/// <summary>
		/// May be null; Buy and Sell depend on it, and when it is null the toolbar is hidden.
		/// </summary>
		MarketingPlaceForm marketingPlaceForm;
		
		/// <summary>
		/// Passed to the XSLT as the hidetoolbar parameter.
		/// </summary>
		int m_HideToolBar = 0;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Help topic set by OnPageLoad; it stays empty until that runs.
		/// </summary>
		private string Help_url = "";
		
		public ShangPinZiLiaoForm(string goodsId, bool bBuy, MarketingPlaceForm par)
		{
			InitializeComponent();

			this.goodsId = goodsId;
			this.m_bBuy = bBuy;
			this.marketingPlaceForm = par;

			// For example, opening the form with par null gives 1, which asks the page to hide its
			// toolbar; a real parent gives 0.
			m_HideToolBar = (this.marketingPlaceForm==null)?1:0;

			// Value 0 selects the base page; any other value selects the "-1" page. OnPageLoad
			// makes the same split for the XSLT, so page and stylesheet stay paired.
			int IsPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
			if (IsPublicVersion == 0)
			{
				InitializeWebControl(this,mainWebBrowser, "html-marketing-shangpinziliao.html");
			}
			else
			{
				InitializeWebControl(this,mainWebBrowser, "html-marketing-shangpinziliao-1.html");
			}


		}

        public void OnPageLoad()
        {
            DataSet theDatas = new DataSet();
            try
            {
                using (OleDbConnection thiscon = DBObject.GetConnection())
                {
                    thiscon.Open();
                    OleDbCommand thiscmd = new OleDbCommand("SELECT * FROM B04 WHERE B0401 = ?", thiscon);
                    // A null goodsId is queried as an empty string.
                    thiscmd.Parameters.AddWithValue("@B0401", goodsId ?? string.Empty);
                    OleDbDataAdapter thisda = new OleDbDataAdapter(thiscmd);
                    thisda.Fill(theDatas, "B04");
                    // With no matching goods the form shows a message, closes itself and returns
                    // before anything is rendered.
                    if (theDatas.Tables.Count == 0 || theDatas.Tables[0].Rows.Count == 0)
                    {
                        MessageBox.Show("没有此种商品");
                        this.Close();
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and rendering below continues with whatever theDatas
                // holds, possibly no tables at all.
                LogManager.Instance.Write(LogLevel.ERROR, e);
            }

            // Relies on the page having an element with id "content".
            IHTMLElement divElement = WebPageProcessor.GetHTMLElement(this.mainWebBrowser, "content");
            if (!this.m_bBuy)
            {
                // Help topic used by help() for the sell page.
                this.Help_url = "售出商品常见问题";
                int IsPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
                if (IsPublicVersion == 0)
                {
                    // Each parameter is a "name,value" string. On this path images come from
                    // PIPAPath plus "/files/Products", and the page's action button calls sell().
                    divElement.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(theDatas.GetXml(), "html-marketing-shangpinziliao.xslt", new string[]{
					string.Format("imgpath,{0}",ApplicationManager.Instance.CommonSettings.PIPAPath+"/files/Products"),
					string.Format("method,{0}","sell()"),
					string.Format("methodimg,{0}","b_092_") ,
					string.Format("hidetoolbar,{0}",this.m_HideToolBar)
				});
                }
                else
                {
                    // The public-version stylesheet takes images from CompanyUrl plus
                    // "/14/images/b04".
                    divElement.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(theDatas.GetXml(), "html-marketing-shangpinziliao-1.xslt", new string[]{
					string.Format("imgpath,{0}",ApplicationManager.Instance.CommonSettings.CompanyUrl+"/14/images/b04"),
					string.Format("method,{0}","sell()"),
					string.Format("methodimg,{0}","b_092_") ,
					string.Format("hidetoolbar,{0}",this.m_HideToolBar)
				});
                }
            }
            else
            {
                // Help topic used for the buy page.
                this.Help_url = "购买商品常见问题";

                int IsPublicVersion = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
                if (IsPublicVersion == 0)
                {
                    divElement.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(theDatas.GetXml(), "html-marketing-shangpinziliao.xslt", new string[]{
					string.Format("imgpath,{0}",ApplicationManager.Instance.CommonSettings.PIPAPath+"/files/Products"),
					string.Format("method,{0}","buy()"),
					string.Format("methodimg,{0}","b_082_") ,
					string.Format("hidetoolbar,{0}",this.m_HideToolBar)
				});
                }
                else
                {
                    divElement.innerHTML = Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(theDatas.GetXml(), "html-marketing-shangpinziliao-1.xslt", new string[]{
					string.Format("imgpath,{0}",ApplicationManager.Instance.CommonSettings.CompanyUrl+"/14/images/b04"),
					string.Format("method,{0}","buy()"),
					string.Format("methodimg,{0}","b_082_") ,
					string.Format("hidetoolbar,{0}",this.m_HideToolBar)
				});
                }
            }
        }

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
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
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager Resources = new System.Resources.ResourceManager(typeof(ShangPinZiLiaoForm));
            this.mainWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // mainWebBrowser
            // 
            this.mainWebBrowser.Enabled = true;
            this.mainWebBrowser.Location = new System.Drawing.Point(80, 80);
            this.mainWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(Resources.GetObject("mainWebBrowser.OcxState")));
            this.mainWebBrowser.Size = new System.Drawing.Size(440, 272);
            this.mainWebBrowser.TabIndex = 0;
            // 
            // ShangPinZiLiaoForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(920, 676);
            this.Controls.Add(this.mainWebBrowser);
            this.MaximizeBox = false;
            this.Name = "ShangPinZiLiaoForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string language = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (language == "Default")
            {
                this.Text = "商品基本资料";
            }
            else
            {
                this.Text = "Commodity information";
            }
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 买
		/// </summary>
		public void Buy(string goodsCount,string description, string xiaoshoudanwei, string buycallback)
		{
            try
            {
                // If the form was opened without a parent this call throws. The exception still
                // propagates, but only after the finally block has run the callback.
                this.marketingPlaceForm.Buy(this.goodsId, goodsCount, description, xiaoshoudanwei);
            }
            catch
            {
                throw;
            }
            finally
            {
                // Runs the page function whose name the page supplied; for example, "onBought" is
                // run as "onBought()".
                WebPageProcessor.ExecScript(this.mainWebBrowser, string.Format("{0}()", buycallback));
            }
		}

		/// <summary>
		/// 卖
		/// </summary>
		public void Sell(string goodsCount,string sellcallback)
		{
            try
            {
                // Same pattern as Buy: a failure here propagates, but the callback below runs
                // first.
                this.marketingPlaceForm.Sell(this.goodsId, goodsCount);
            }
            catch
            {
                throw;
            }
            finally
            {
                WebPageProcessor.ExecScript(this.mainWebBrowser, string.Format("{0}()", sellcallback));
            }
		}

		/// <summary>
		/// 信息显示
		/// </summary>
		public void ShowMsg(string content)
		{
            // Shows the text in the shared message window with level 1.
            Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(content, 1);
		}

		/// <summary>
		/// 商品常见问题
		/// </summary>
		public void help()
		{
			string Help_Url = ApplicationManager.Instance.CommonSettings.HelpUrl;
			// Opens the topic chosen in OnPageLoad; before that runs, the topic is an empty
			// string.
			ApplicationManager.Instance.OpenBaike(this.Help_url);
		}

	}
}
