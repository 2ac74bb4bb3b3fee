/*
 * Hosts a company business workspace: a web-browser menu strip docked on top and a content panel
 * below that shows one page control at a time. On load it looks up the user's company row from
 * selM0101 and selM0102, closes if there is none, sets the title and loads the menu HTML page.
 * OnLoad then pushes the user name and face image into that page and opens page "0". ChangePage
 * and AcceptChangePage build each page control once, cache it in uiControls, bring it to the front
 * and tell the menu script which button is selected. Page "3" is guarded on switching and on
 * closing while its document is unsaved.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Common.Utility;
using System.Data;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Mail.UI;
using System.Runtime.InteropServices;


namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// BusinessManagerWeb 的摘要说明。
	/// </summary>
	public class BusinessManagerWeb  : WebContainerForm
	{	   
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;

		/// <summary>
		/// Cache of page controls keyed by page-number string ("0" to "5"), each stored as
		/// ISwitchableControl; a page is built on its first visit and reused afterwards, so its
		/// state survives switching away.
		/// </summary>
		private Hashtable uiControls = new Hashtable();
		private CompanyLogic companyLogic = new CompanyLogic();
		/// <summary>
		/// Identifiers set by the four-argument constructor and handed on to the page controls; the
		/// parameterless constructor leaves them empty.
		/// </summary>
		private string selM0101 = "";
		private string selM0102 = "";
		private string selM0108 = "";
		private string selM0107 = "";
		/// <summary>
		/// Filled by BusinessManagerWeb_Load from columns M0104, MFace and M0110 of the company
		/// row, then read by the title logic and OnLoad.
		/// </summary>
		public string selM0104 = "";
		public string selMFace = "";
		public string selM0110 = "";
		/// <summary>
		/// Number of the page currently shown; empty until the first AcceptChangePage, and compared
		/// with "3" before switching or closing.
		/// </summary>
		private string selPageNum = "";
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public BusinessManagerWeb()
		{
			InitializeComponent();
		}

        public BusinessManagerWeb(string tM0101, string tM0102, string tM0108, string tM0107)
        {
            selM0101 = tM0101;
            selM0102 = tM0102;
            selM0108 = tM0108;
            selM0107 = tM0107;
            InitializeComponent();
        } 

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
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

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(BusinessManagerWeb));
			this.panel1 = new System.Windows.Forms.Panel();
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			this.panel2 = new System.Windows.Forms.Panel();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.axWebBrowser1);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(1094, 52);
			this.panel1.TabIndex = 0;
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.ContainingControl = this;
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
			this.axWebBrowser1.Size = new System.Drawing.Size(1094, 52);
			this.axWebBrowser1.TabIndex = 1;
			// 
			// panel2
			// 
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 52);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(1094, 620);
			this.panel2.TabIndex = 1;
			// 
			// BusinessManagerWeb
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(1094, 672);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "BusinessManagerWeb";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SimTrade";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.BusinessManagerWeb_Closing);
			this.Load += new System.EventHandler(this.BusinessManagerWeb_Load);
			this.panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#region 解决重绘问题。
		/// <summary>
		/// Windows message that turns painting of a window off (wParam 0) or on (wParam 1);
		/// AcceptChangePage wraps each page swap in it.
		/// </summary>
		private const int WM_SETREDRAW = 0x000B;

		[DllImport("user32", EntryPoint = "SendMessage", CharSet = CharSet.Auto)]
		private static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);
		#endregion

	
		private void BusinessManagerWeb_Load(object sender, System.EventArgs e)
		{
			DataSet dsCompany = companyLogic.GetM01OfUser(selM0101,selM0102);
			// With no company row the form closes at once, so no menu page is loaded and OnLoad's
			// data stays empty.
			if(dsCompany.Tables[0].Rows.Count > 0)
			{
				selM0104 = dsCompany.Tables[0].Rows[0]["M0104"].ToString().Trim();
				selMFace = dsCompany.Tables[0].Rows[0]["MFace"].ToString().Trim();
				selM0110 = dsCompany.Tables[0].Rows[0]["M0110"].ToString().Trim();
			}
			else
			{
				this.Close();
				return;
			}

            // An empty M0110 gives the title "Business"; a value such as "A01" gives
            // "Business-A01".
            if (selM0110 == "")
            {
                this.Text = "Business";
            }
            else
            {
                this.Text = "Business-" + selM0110;
            }

			//载入第一个控件
			InitializeWebControl(this,this.axWebBrowser1,"company-BusinessManagerMenu.htm");
		}

		/// <summary>
		/// Backslashes are doubled before quotes are escaped, so the backslash added for a quote is
		/// not doubled again; O'Brien becomes O\'Brien inside the quoted script literal. The menu
		/// is hidden when M0110 is empty or the common settings have IsMatch equal to 1.
		/// </summary>
		public void OnLoad()
		{
			mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLWindow2 window2 = document.parentWindow;
			window2.execScript(String.Format("UserName.innerText='{0}'",selM0104.Replace("\\","\\\\").Replace("'","\\'")),"javascript");
			window2.execScript(String.Format("mface.src='{0}'",selMFace.Replace("\\","\\\\").Replace("'","\\'")),"javascript");
            if (selM0110 == "" || ApplicationManager.Instance.CommonSettings.IsMatch == 1)
            {
                window2.execScript("hideMenu()", "javascript");
            }

			ChangePage("0");
		}

        /// <summary>
        /// Runs the menu page's showMenu script, the counterpart of the hideMenu call in OnLoad.
        /// </summary>
        public void ShowMenu()
        {
            mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
            mshtml.IHTMLWindow2 window2 = document.parentWindow;
            window2.execScript("showMenu()", "javascript");
        }

		/// <summary>
		/// Only page "3" is guarded: when its control reports ReturnFlag false the user must
		/// confirm, and answering No keeps the current page and leaves selPageNum unchanged.
		/// </summary>
		public void ChangePage(string pageNum)
		{
			if(selPageNum == "3")
			{
				HeTongWebCtrl f= (HeTongWebCtrl)(uiControls[selPageNum]);
				if(f.ReturnFlag() == false)
				{
					DialogResult result = MessageBox.Show( "单据尚未保存,确定切换页面吗？", "提 示", MessageBoxButtons.YesNo , MessageBoxIcon.Question  );
					if (result == DialogResult.Yes)
					{
						AcceptChangePage(pageNum);
					}
					return;
				}
			}
			AcceptChangePage(pageNum);

		}

		/// <summary>
		/// Re-reads the company row first and changes nothing if it is gone. Otherwise the
		/// requested page becomes current, and its control is created on first use and docked to
		/// fill the panel.
		/// </summary>
		private void AcceptChangePage(string pageNum)
		{
			DataSet dsM01 = companyLogic.GetM01OfUser(selM0101,selM0102);
			if(dsM01.Tables[0].Rows.Count == 0)
			{
				return;
			}
			selPageNum = pageNum;
			ISwitchableControl targetControl = (ISwitchableControl)uiControls[pageNum];
            System.Windows.Forms.UserControl wfc = null;
			if(targetControl == null)
			{
				switch(pageNum)
				{
					case "0":
						targetControl = new BusinessManager_MainWebCtrl(selM0101,selM0102,selM0108,selM0107,this);
						break;
					case "1":
						targetControl = new MailClientUI(Convert.ToInt32(selM0102));
						break;
					case "2":
						targetControl = new YuSuanWebCrtl(selM0101,Convert.ToInt32(selM0102));
						break;
					case "3":
						targetControl = new HeTongWebCtrl(selM0101,selM0102,selM0107,this);
						break;
					case "4":
						targetControl = new DocListWebCtrl(selM0101,selM0102,"N",this);
						break;
					case "5":
						targetControl = new YeWuJinDuCtrl(selM0101,selM0102);
						break;
					default:
						return;
				}
                wfc = targetControl as System.Windows.Forms.UserControl;
                wfc.Dock = DockStyle.Fill;
                
				uiControls[pageNum] = targetControl;
			}

			// Painting of panel2 is off while the control is added and brought to front, so the
			// swap is not drawn in stages; the Invalidate after painting resumes repaints the
			// whole control tree, since nothing was drawn meanwhile.
			SendMessage(this.panel2.Handle, WM_SETREDRAW, 0, IntPtr.Zero);

            wfc = targetControl as System.Windows.Forms.UserControl;
            // A cached control is already in panel2, so it is added only once.
            if (!this.panel2.Controls.Contains(wfc))
            {
                this.panel2.Controls.Add(wfc);
            }
            wfc.BringToFront();
			targetControl.Activate();
            
			SendMessage(this.panel2.Handle, WM_SETREDRAW, 1, IntPtr.Zero);
            
            wfc.Invalidate(true);
			
			//修改菜单信息
			mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowser1.Document;
			// Marks the selected page's button in the menu page, with the page number
			// quote-escaped for the script literal.
			mshtml.IHTMLWindow2 window2 = document.parentWindow;
            window2.execScript(String.Format("setSelectButtonOfPageNum('{0}')", pageNum.ToString().Replace("'", "\\'")), "javascript");
		}

		/// <summary>
		/// Only page "3" with unsaved data can cancel closing, when the user answers No; other
		/// pages leave e.Cancel untouched.
		/// </summary>
		private void BusinessManagerWeb_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{	
			if(selPageNum == "3")
			{
				HeTongWebCtrl f= (HeTongWebCtrl)(uiControls[selPageNum]);
				if(f.ReturnFlag() == false)
				{
					DialogResult result = MessageBox.Show( "单据尚未保存,确定关闭窗口吗？", "提 示", MessageBoxButtons.YesNo , MessageBoxIcon.Question  );
					if (result == DialogResult.Yes)
					{
						e.Cancel=false;
					}
					else
					{
						e.Cancel=true;
					}
				}
				else
				{
					e.Cancel=false;
				}
			}
		}

		

	}
}
