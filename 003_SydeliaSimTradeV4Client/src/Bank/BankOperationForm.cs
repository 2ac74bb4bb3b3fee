/*
 * Hosts a bank web page in a docked browser and passes the page's requests to an IBankOperation
 * supplied by the caller. The constructor gives the operation a back-reference to this form before
 * loading its BankPageURL. Each Load method calls OnPageLoad, and each Request method disables the
 * browser and passes up to three strings to RequestOperation. ShowInfo shows a message and enables
 * the browser again. The window title depends on the UI language setting.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.Bank
{
	/// <summary>
	/// BankOperationForm 的摘要说明。
	/// </summary>
	public class BankOperationForm : WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser bankWebBrowser;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
        private IBankOperation bankOperation = null;

		// 银行账号
		public string bankNumber;

		public BankOperationForm(IBankOperation op,string number)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();

			// 银行账号
			bankNumber = number;
            // The operation is assigned before the page is loaded, so the Load and Request methods
            // find it set.
            bankOperation = op;
            bankOperation.BoForm = this;
			// 银行页面
			InitializeWebControl(null, bankWebBrowser, bankOperation.BankPageURL);
		}

        public AxSHDocVw.AxWebBrowser WBrowser
        {
            get
            {
                return this.bankWebBrowser; 
            }
        }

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

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BankOperationForm));
            this.bankWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.bankWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // bankWebBrowser
            // 
            this.bankWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.bankWebBrowser.Enabled = true;
            this.bankWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.bankWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("bankWebBrowser.OcxState")));
            this.bankWebBrowser.Size = new System.Drawing.Size(924, 618);
            this.bankWebBrowser.TabIndex = 0;
            // 
            // BankOperationForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(924, 618);
            this.Controls.Add(this.bankWebBrowser);
            this.MaximizeBox = false;
            this.Name = "BankOperationForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            
            string strLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            switch (strLanguage)
            {
                case "Default":
                    this.Text = "银行业务窗口";
                    break;
                default :
                    this.Text = "Bank";
                    break;
            }
            ((System.ComponentModel.ISupportInitialize)(this.bankWebBrowser)).EndInit();
            this.ResumeLayout(false);
		}

		/// <summary>
		/// These delegate types match the signatures of the two ShowInfo overloads.
		/// </summary>
		public delegate void ShowInfoDelegate1(string info);
		public delegate void ShowInfoDelegate2(string module, string code, int grade);


		#endregion
		 
		#region 银行客户端Web方法

        public void OnOpenAccountLoad()
        {
			bankOperation.OnPageLoad();
		}

        public void RequestOpenAccount(string moneyType)
        {
			this.ControlWebBrowser(bankWebBrowser, false);
            
            // Arguments that this request does not use are passed as empty strings.
            this.bankOperation.RequestOperation(moneyType, string.Empty, string.Empty);
		}
        public void help()
        {
            string url = ApplicationManager.Instance.CommonSettings.HelpUrl;
            // The encyclopedia entry name is the form's Tag followed by a fixed suffix.
            url = this.Tag + "常见问题";
            ApplicationManager.Instance.OpenBaike(url);
                
        }
        public void OnDaiKuanLoad()
        {
			bankOperation.OnPageLoad();
		}

        public void RequestDaiKuan(string money, string capitalization, string explain, string callback)
        {
			try
			{
				this.ControlWebBrowser(bankWebBrowser, false);
                this.bankOperation.RequestOperation(money, capitalization, explain);
			}
			catch
			{
				throw;
			}
			finally
			{
				// The page's callback runs even when RequestOperation throws; a callback of "done"
				// runs done() in the page.
				WebPageProcessor.ExecScript(bankWebBrowser, string.Format("{0}()", callback));
			}
		}

        public void OnHuanDaiLoad()
        {
			bankOperation.OnPageLoad();
		}

        public void RequestHuanDai(string a1001, string a1017)
        {
			this.ControlWebBrowser(bankWebBrowser, false);
            this.bankOperation.RequestOperation(a1001, a1017, string.Empty);
		}

		public void Exit()
		{
            this.Close();
		}

		public void ShowMessage(string msg)
		{
			Alert.Show(msg);
		}

		public void ShowInfo(string info)
		{
			SimMessage.SimMessageWeb.ShowSimMessageWebForm(info, 0);
			// Re-enables the browser that the Request methods disabled.
			this.ControlWebBrowser(bankWebBrowser, true);
		}

		public void ShowInfo(string module, string code, int grade)
		{
			SimMessage.SimMessageWeb.ShowSimMessageWebForm(module, code, grade);
			this.ControlWebBrowser(bankWebBrowser, true);
		}

        #endregion 
		
	}
}
