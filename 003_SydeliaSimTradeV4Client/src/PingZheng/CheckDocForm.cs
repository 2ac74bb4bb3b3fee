/*
 * Shows a voucher page in an embedded web browser and pushes values into it. The caller sets the
 * public string fields and then shows the form; on Load the title becomes A1403, and the page
 * "{A1402}.html" is loaded from the PingZheng path. pageload then writes M0011, DocXml and ErrXml
 * into named elements of the loaded document, and for some A1402 values also a page-specific
 * field. It must therefore run only after the page has finished loading.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using mshtml;
using System.Runtime;
using System.Runtime.InteropServices;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.PingZheng
{
	/// <summary>
	/// CheckDoc 的摘要说明。
	/// </summary>
    [ComVisible(true)]
    public class CheckDocForm : WebContainerForm
	{
        public AxSHDocVw.AxWebBrowser axWebBrowser1;
        public string M0004 = "";
        public string M0011 = "";
        public string DocXml = "";
        public string ErrXml = "";
        /// <summary>
        /// A1402 picks both the page file and the branch taken in pageload; A1403 is used only as
        /// the window title.
        /// </summary>
        public string A1402 = "";
        public string A1403 = "";

        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;


        public CheckDocForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CheckDocForm));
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
            this.axWebBrowser1.Size = new System.Drawing.Size(928, 590);
            this.axWebBrowser1.TabIndex = 6;
            // 
            // CheckDocForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(928, 590);
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "CheckDocForm";
            this.Text = "CheckDocForm";
            this.Load += new System.EventHandler(this.CheckDocForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion ========== Windows 窗体设计器生成的代码 ==========


        #region ========== 事件 ==========
        private void CheckDocForm_Load(object sender, EventArgs e)
        {
            this.Text = this.A1403;

            // The page name comes from A1402, so the fields must already be set when Show raises
            // Load.
            InitializeWebControlWithFullURL(this, this.axWebBrowser1,
                PathManager.GetPingZhengFullPath(string.Format("{0}.html", this.A1402)));
        }
        #endregion ========== 事件 ==========



        /// <summary>
        /// 数据加载总控
        /// </summary>
        public void pageload()
        {
            try
            {
                // Any failure in this method, such as a document that has not loaded or an element
                // that is missing, is caught and shown in a message box rather than thrown.
                HTMLDocument htmldoc = (HTMLDocument)this.axWebBrowser1.Document;
                switch (A1402)
                {
                    case "M58":
                        HTMLInputElement elem = (HTMLInputElement)htmldoc.all.item("txtM5807", 0);
                        elem.value = M0004;        // 结汇状态
                        break;
                    case "M31":
                        HTMLInputElement elem2 = (HTMLInputElement)htmldoc.all.item("txtM3189", 0);
                        // For "M31" the field is cleared; any other A1402 value leaves the
                        // page-specific fields untouched.
                        elem2.value = "";        //开证申请日期
                        break;

                }

                HTMLInputElement elem3 = htmldoc.getElementById("isreadonly") as HTMLInputElement;
                elem3.value = M0011;

                IHTMLElement elem4;
                elem4 = htmldoc.getElementById("source");
                // Replacing outerHTML swaps the whole element for an XML data island that keeps
                // the id "source"; DocXml is inserted as raw markup, not escaped.
                elem4.outerHTML = "<xml id='source'>" + DocXml + "</xml>";

                HTMLInputElement elem5 = htmldoc.getElementById("Errsource") as HTMLInputElement;
                elem5.value = ErrXml;

            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }
    }
}
