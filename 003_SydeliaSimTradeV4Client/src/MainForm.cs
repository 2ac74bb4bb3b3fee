/*
 * Main window of the client: a top toolbar and a main panel that shows one embedded control at a
 * time. MenuItemSelect maps a menu name to a control and creates it on first use. It caches the
 * control under that name, then swaps it in with panel redraw suspended, deactivating the previous
 * control and activating the new one. Some names instead close the window or open an external
 * link. On load the form centers itself, sets its title, starts the simulation clock and starts a
 * background thread that keeps sending keep-alive messages to the server.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using Sydelia.SimTradeV4.Client.Main;
namespace Sydelia.SimTradeV4.Client
{
	public class MainForm : System.Windows.Forms.Form
	{
		#region Fields

		private System.Windows.Forms.Panel mainPanel;
		private System.Windows.Forms.Panel topPanel;

		private Sydelia.SimTradeV4.Client.Main.TopToolBarControl topToolBarControl;
        private AxSHDocVw.AxWebBrowser axWebBrowser1;        

		/// <summary>
		/// 存放主操作界面内嵌的控件的缓存
		/// </summary>
		private Hashtable mainPanelControls = new Hashtable();

		/// <summary>
		/// 上一个主内嵌控件
		/// </summary>
		private System.Windows.Forms.UserControl lastMainControl;

		System.ComponentModel.Container components = null;
	
		#endregion Fields


		#region SendMessage标签


        /// <summary>
        /// Used only to send WM_SETREDRAW to the main panel, turning its painting off and back on
        /// around a control swap.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", EntryPoint = "SendMessage", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        
        static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, IntPtr lParam);

        const int WM_SETREDRAW = 0x000B;

		#endregion //SendMessage标签

        #region 新增与商业中心链接
        public string BusinessCenterPageNo = "1";//新增商业中心
        /// <summary>
        /// Holds the encoded database name, recomputed on each switch_trade selection and used in
        /// the public-version link.
        /// </summary>
        private string Z0204 = "";//新增商业中心
        #endregion

		#region Constructor, Destruct
		public MainForm()
		{
			InitializeComponent();

			// Overrides the designer's 792x746 client size. MinimumSize then takes the resulting
			// outer window size in place of the designer's 800x600, so the window cannot shrink
			// below where it starts.
			this.ClientSize = new System.Drawing.Size(1014, 674);
			this.MinimumSize = this.Size;

		}

		#endregion Constructor, Destruct



		#region Methods

		private void MainForm_Load(object sender, System.EventArgs e)
		{
			CenterToScreen();

			// The product name comes first, then the external user id: ProductName "P" and id "42"
			// give "P - 42".
			this.Text = string.Format("{1} - {0}", ApplicationManager.Instance.Account.ExternalUserId, ApplicationManager.Instance.CommonSettings.ProductName);

			// 模拟时钟从登录应答的开始时间起走（首页每秒显示它的时间）。
			Sydelia.SimTradeV4.Client.Utility.SimClock.Instance.Start(ApplicationManager.Instance.CommonSettings.StartTime);

			Thread kaThread = new Thread(new ThreadStart(this.KeepAliveThreadMain));
			// A background thread does not keep the process alive, so closing the main window ends
			// the loop without any join.
			kaThread.IsBackground = true;
			kaThread.Start();            

		}
        //该线程是通过客户端定时向服务器发消息，告诉服务器当前客户端是正常的。
		private void KeepAliveThreadMain()
		{
            try
            {
                while (true)
                {                                
                    try
                    {
                        // A new CommonMessage with a fixed code is built on each pass. A failed
                        // send is swallowed here so the loop keeps running.
                        Sydelia.March.Message.Binary.CommonMessage message = new Sydelia.March.Message.Binary.CommonMessage(34448);
                        ApplicationManager.Instance.Send(message);
                    }
                    catch (Exception)
                    {
                    }                
                    
                    // 30000 ms, so one message every 30 seconds, with the first sent as soon as
                    // the thread starts.
                    Thread.Sleep(30000);
                }
            }
            catch (Exception) {} //关闭窗口时kill线程，会抛出异常ThreadAbortException。
		}	
        	
        void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			DialogResult dlr = MessageBox.Show("确认关闭客户端吗？一旦关闭客户端，所有窗口均将关闭，请注意保存。", "提示", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
			// Any answer other than Yes cancels the close. This also covers the "exit" menu item,
			// because Close raises this event.
			if (dlr != DialogResult.Yes)
			{
				e.Cancel = true;
			}
			else
			{
				return;
			}
		}
		// 功能跳转
		public void MenuItemSelect(string menuItemName)
		{
			System.Windows.Forms.UserControl userControl;
			// Cached controls are reused, so each menu name's control keeps its state between
			// switches. The names exit, switch_trade and unknown names return before caching and
			// never reach the swap.
			if (mainPanelControls.Contains(menuItemName))
			{
				userControl = mainPanelControls[menuItemName] as System.Windows.Forms.UserControl;
			}
			else
			{
				
				switch (menuItemName)
				{
					case "exit":
						this.Close();
						return;

					case "switch_home"://企业首页
						userControl = new Sydelia.SimTradeV4.Client.Main.HomeControl();
						break;
					case "switch_worldmap"://城镇管理
						userControl = new Sydelia.SimTradeV4.Client.Main.WorldMapControl();
						break;
					case "switch_citymap"://商业中心 
						userControl = new Sydelia.SimTradeV4.Client.Main.CityMapControl();
						break;
					case "switch_business":                         //商业中心新版
						userControl = new Sydelia.SimTradeV4.Client.CompanyAdmin.BusinessCenterWebCtrl(this);
						break;
					case "switch_finance":                         //银行金融
						userControl = new Sydelia.SimTradeV4.Client.Bank.BankFinance();
						break;
					case "switch_stock":
						userControl = new Sydelia.SimTradeV4.Client.CompanyAdmin.KuCunCenterWebCtrl();
						break;

					case "switch_trade":
						string mId = "YOUR_ENCODE_KEY";
                        // Recomputed every time from DataBaseName and mId through
                        // OperationHelper.Encode.
                        Z0204 = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.DataBaseName, mId);
						
						//开启新窗口


						if(ApplicationManager.Instance.CommonSettings.IsPublicVersion == 0)
						{
							// When IsPublicVersion is 0, PIPAPath + "/SignIn/" + the encoded
							// username is opened; for any other value, CompanyUrl/14/index.aspx is
							// opened with Z0204 as databasename. No control is shown either way.
							string Pid = ApplicationManager.Instance.Account.Username;
                            Pid = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.Encode(Pid, mId);
                            ApplicationManager.Instance.OpenLink(string.Format(ApplicationManager.Instance.CommonSettings.PIPAPath + "/SignIn/" + Pid));	
						}
						else
						{
							ApplicationManager.Instance.OpenLink(String.Format("{0}/{1}/index.aspx?databasename={2}", ApplicationManager.Instance.CommonSettings.CompanyUrl, 14, Z0204));

						}

						return ;
					default:
						return;

				}
                (userControl as Control).Dock = DockStyle.Fill;
                // Cached under the menu name only after Dock is set, so a later hit returns a
                // control that is ready to show.
                mainPanelControls[menuItemName] = userControl;
			}
			if (userControl != null)
			{
                // Redraw stays off while the old control is hidden and the new one is added and
                // shown, so the intermediate states are not painted.
                SendMessage(this.mainPanel.Handle, WM_SETREDRAW, 0, System.IntPtr.Zero);  
				if (lastMainControl != null)
				{
					(lastMainControl as Sydelia.SimTradeV4.Client.UI.ISwitchableControl).Deactivate();
					lastMainControl.Visible = false;
				}


				lastMainControl = userControl;
				// Controls.Add runs only the first time a control is shown; after that it is just
				// made visible again.
				if (!mainPanel.Controls.Contains(userControl))
				{
                    mainPanel.Controls.Add(userControl);               
				}
				(userControl as Sydelia.SimTradeV4.Client.UI.ISwitchableControl).Activate();
				userControl.Visible = true;
                SendMessage(this.mainPanel.Handle, WM_SETREDRAW, 1, IntPtr.Zero);

                // WM_SETREDRAW does not repaint by itself, so Invalidate(true) forces the control
                // and its children to be redrawn.
                userControl.Invalidate(true);
			}
		}

		#endregion //Methods
		
		#region System generated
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.topPanel = new System.Windows.Forms.Panel();
            this.topToolBarControl = new Sydelia.SimTradeV4.Client.Main.TopToolBarControl();
            this.mainPanel = new System.Windows.Forms.Panel();
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            this.topPanel.SuspendLayout();
            this.mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // topPanel
            // 
            this.topPanel.Controls.Add(this.topToolBarControl);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(792, 71);
            this.topPanel.TabIndex = 8;
            // 
            // topToolBarControl
            // 
            this.topToolBarControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topToolBarControl.Location = new System.Drawing.Point(0, 0);
            this.topToolBarControl.Name = "topToolBarControl";
            this.topToolBarControl.Size = new System.Drawing.Size(792, 71);
            this.topToolBarControl.TabIndex = 0;
            // 
            // mainPanel
            // 
            this.mainPanel.BackColor = System.Drawing.SystemColors.Window;
            this.mainPanel.Controls.Add(this.axWebBrowser1);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Location = new System.Drawing.Point(0, 71);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(792, 675);
            this.mainPanel.TabIndex = 10;
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.ContainingControl = this;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(5, 8);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(300, 150);
            this.axWebBrowser1.TabIndex = 11;
            this.axWebBrowser1.Visible = false;
            // 
            // MainForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(792, 746);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.topPanel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(800, 600);
            this.Name = "MainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "POCIB";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.topPanel.ResumeLayout(false);
            this.mainPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion
		#endregion //System generated

	}
}
