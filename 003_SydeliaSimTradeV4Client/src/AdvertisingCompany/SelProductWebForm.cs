/*
 * Shows a product list inside an embedded browser and records which product the user picks. Load
 * points the browser at the selection page and clears b0401. OnLoad renders an empty frame into
 * "content", then fills "ProductList" from MarketClass.GetProductsList, using the code passed to
 * the constructor and sorting by B0401 ascending. btnselProduct_Click stores the chosen value in
 * b0401 and closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using mshtml;
using SHDocVw;
using Sydelia.SimTradeV4.Client;

using Sydelia.SimTradeV4.Client.Common;
using Sydelia.March;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.AdvertisingCompany
{
	public class SelProductWebForm : UI.WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// Holds the picked product after the form closes. It stays empty when the form closes
		/// without a pick, because Load resets it.
		/// </summary>
		public string b0401="";

		private System.ComponentModel.Container components = null;
		MarketClass market = new MarketClass();
		string _c0304;
        public SelProductWebForm(string c0304)
		{
			InitializeComponent();
            _c0304 = c0304;
		}
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelProductWebForm));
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
            this.axWebBrowser1.TabIndex = 6;
            // 
            // SelProductWebForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(908, 511);
            this.Controls.Add(this.axWebBrowser1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SelProductWebForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            String uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;

            if (uiLanguage == "Default")
            {
                this.Text = "选择商品";
            }
            else
            {
                this.Text = "Select Product";
            }
            this.Load += new System.EventHandler(this.SelProductWebForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);
		}
		#endregion

        private void SelProductWebForm_Load(object sender, EventArgs e)
        {
            InitializeWebControl(this,this.axWebBrowser1, "html-Advertising-SelProduct.html");
            this.b0401 = "";
        }

		#region UI
		private void RefHtmlUI(AxSHDocVw.AxWebBrowser axwebbrowser,string elementid, string xsltName, string xmlstr)
		{
			mshtml.HTMLDocument htmldoc = (HTMLDocument)axwebbrowser.Document;
			mshtml.IHTMLElement ihtmlelement = htmldoc.getElementById(elementid) as mshtml.IHTMLElement;			
			// The element with the given id must exist in the loaded page, since its whole inner
			// HTML is replaced by the XSLT output for xmlstr.
			ihtmlelement.innerHTML =  XsltReader.Transform(xmlstr,xsltName);		
		}
		#endregion		

        #region OnLoad

        //页面加载
        public void OnLoad()
        {
            //加载商品数据
            string xsltName = "html-Advertising-SelProduct.xslt";
            string xmlstr = "<Root></Root>";
            this.RefHtmlUI(axWebBrowser1, "content", xsltName, xmlstr);
            refProductsList("B0401", "asc");
        }

        public void refProductsList(string ColName, string OrderType)
        {
            System.Data.DataSet ds = market.GetProductsList(this._c0304, ColName, OrderType);
            // The CRLF pairs are stripped from the GetXml output, and the table rows become the
            // XML input for the list stylesheet.
            string xmlstr = ds.GetXml().Replace("\r\n", "");
            string xsltName = "html-Advertising-SelProductList.xslt";
            this.RefHtmlUI(axWebBrowser1, "ProductList", xsltName, xmlstr);

        }

        #endregion

        #region btn_Click
        //选择商品
        public void btnselProduct_Click(string B0401)
        {
            this.b0401 = B0401;
            this.Close();
        }
        #endregion

    }
}
