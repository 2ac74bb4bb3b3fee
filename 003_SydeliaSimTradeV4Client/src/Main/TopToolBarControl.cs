/*
 * Hosts the main window's top toolbar as a web page in a docked browser filling the 792×71
 * control. Chat room, message centre and arbitration selections are served here; every other item
 * name goes to the parent MainForm.
 */
using System;

using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Main
{
	/// <summary>
	/// 主窗体顶部的工具栏：承载工具栏页面，页面选中的菜单项交给 MainForm.MenuItemSelect。
	/// </summary>
	public class TopToolBarControl : WebContainerControl
	{
		private AxSHDocVw.AxWebBrowser webBrowserMain;

		public TopToolBarControl()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.webBrowserMain = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).BeginInit();
			this.SuspendLayout();
			// 
			// webBrowserMain
			// 
			this.webBrowserMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.webBrowserMain.Enabled = true;
			this.webBrowserMain.Location = new System.Drawing.Point(0, 0);
			this.webBrowserMain.Size = new System.Drawing.Size(792, 71);
			this.webBrowserMain.TabIndex = 0;
			// 
			// TopToolBarControl
			// 
			this.Controls.Add(this.webBrowserMain);
			this.Name = "TopToolBarControl";
			this.Size = new System.Drawing.Size(792, 71);
			this.Load += new System.EventHandler(this.TopToolBarControl_Load);
			((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).EndInit();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// The page is attached on Load, after InitializeComponent has created the browser control.
		/// </summary>
		private void TopToolBarControl_Load(object sender, EventArgs e)
		{
			InitializeWebControl(this, webBrowserMain, "html-toptoolbar.html");
		}

		/// <summary>
		/// page→MenuItemSelect：打开聊天室（"chatroom"）、信息中心（"message"）、仲裁申请（"arbitration"）；
		/// 其余切换主窗体的功能页（"switch_home"、"switch_business"、"exit" 等）。
		/// </summary>
		public void MenuItemSelect(string menuItemName)
		{
			// Each of the three handled names returns early, so only the remaining names reach
			// MainForm. The message and arbitration dialogs are modal to ParentForm and disposed
			// when they close.
			switch (menuItemName)
			{
				case "chatroom":
					ChatRoom.ChatRoomManager.Instance.ShowUI();
					return;
				case "message":
					using (MessageListForm messageListForm = new MessageListForm())
					{
						messageListForm.ShowDialog(this.ParentForm);
					}
					return;
				case "arbitration":
					using (Arbitration arbitration = new Arbitration())
					{
						arbitration.ShowDialog(this.ParentForm);
					}
					return;
			}
			(this.ParentForm as MainForm).MenuItemSelect(menuItemName);
		}
	}
}
