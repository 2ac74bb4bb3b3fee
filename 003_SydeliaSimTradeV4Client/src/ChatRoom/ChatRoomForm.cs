/*
 * Shows a chat room in a hosted web browser and drives the chat page by running JavaScript
 * functions inside it. Calls from the IChatUI methods and from ChatRoomManager events are queued
 * onto the form's UI thread with BeginInvoke. The queued handlers then run page scripts such as
 * insertChatInfo or showErrorUI, passing escaped string arguments, and show a message box when the
 * script cannot be run. OnLoad subscribes to four ChatRoomManager events, and the Closing handler
 * removes the same four. Outgoing text is wrapped in an XML envelope. It is displayed locally
 * through the same parser used for incoming messages, and then handed to ChatRoomManager to send.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Runtime.InteropServices;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.ChatRoom
{
	/// <summary>
	/// SimTrade 聊天室界面。
	/// </summary>
	public class ChatRoomForm : WebContainerForm, IChatUI
	{
        #region Native API
        /// <summary>
        /// Imported from user32. It is called with the current process's main window handle after
        /// each chat message is inserted into the page.
        /// </summary>
        [DllImport("user32.dll")]
        static extern bool FlashWindow(IntPtr hwnd, bool bInvert);
        #endregion

		#region Auto Generated Code

		/// <summary>
		/// Context menu attached to the browser; each item's Index property below sets its position
		/// in the menu.
		/// </summary>
		private System.Windows.Forms.ContextMenu SimTrade4_Web_ContextMenu;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Copy;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Save;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Scroll;
		private System.Windows.Forms.MenuItem Web_ContextMenu_BackColor;
		/// <summary>
		/// Hosts the chat HTML page; all DOM access and script execution in this class go through
		/// its Document property.
		/// </summary>
		private AxSHDocVw.AxWebBrowser ChatInfoWebBrowser;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem Web_ContextMenu_HideChat;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Add;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Filter;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Filter_Teacher;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Filter_Student;
		private System.Windows.Forms.MenuItem Web_ContextMenu_Filter_None;
		private System.Windows.Forms.ColorDialog SimTrade4_ColorDialog;

		#endregion

        #region 公共事件
        /// <summary>
        /// 当用户销毁UI时激发。
        /// </summary>
        public event DisposeUIEventHandler DisposeUI;

        /// <summary>
        /// 引发DisposeUI事件。
        /// </summary>
        public void OnDisposeUI()
        {
            // Raising an event that has no subscribers would throw, so the null check comes first.
            if (DisposeUI != null)
                DisposeUI();
        }

        /// <summary>
        /// 当WEB窗口加载完成后激发。
        /// </summary>
        public event LoadCompletedEventHandler LoadCompleted;

        /// <summary>
        /// 引发LoadCompleted事件。
        /// </summary>
        public void OnLoadCompleted()
        {
            if (LoadCompleted != null)
                LoadCompleted();
        }
        #endregion

		/// <summary>
		/// Colour sent with outgoing messages. It is empty until SetFontColor is called;
		/// ShowColorDialog stores it in the form "#RRGGBB".
		/// </summary>
		private string curFontColor = string.Empty;

		/// <summary>
        /// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// 构造函数。
		/// </summary>
		public ChatRoomForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
        /// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ChatRoomForm));
			this.ChatInfoWebBrowser = new AxSHDocVw.AxWebBrowser();
			this.SimTrade4_Web_ContextMenu = new System.Windows.Forms.ContextMenu();
			this.Web_ContextMenu_Copy = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Save = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Scroll = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_BackColor = new System.Windows.Forms.MenuItem();
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_HideChat = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Add = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Filter = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Filter_Teacher = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Filter_Student = new System.Windows.Forms.MenuItem();
			this.Web_ContextMenu_Filter_None = new System.Windows.Forms.MenuItem();
			this.SimTrade4_ColorDialog = new System.Windows.Forms.ColorDialog();
			((System.ComponentModel.ISupportInitialize)(this.ChatInfoWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// ChatInfoWebBrowser
			// 
			this.ChatInfoWebBrowser.ContextMenu = this.SimTrade4_Web_ContextMenu;
			this.ChatInfoWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ChatInfoWebBrowser.Enabled = true;
			this.ChatInfoWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.ChatInfoWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ChatInfoWebBrowser.OcxState")));
			this.ChatInfoWebBrowser.Size = new System.Drawing.Size(664, 378);
			this.ChatInfoWebBrowser.TabIndex = 0;
			// 
			// SimTrade4_Web_ContextMenu
			// 
			this.SimTrade4_Web_ContextMenu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									   this.Web_ContextMenu_Copy,
																									   this.Web_ContextMenu_Save,
																									   this.menuItem3,
																									   this.Web_ContextMenu_Scroll,
																									   this.Web_ContextMenu_BackColor,
																									   this.menuItem1,
																									   this.Web_ContextMenu_HideChat,
																									   this.Web_ContextMenu_Add,
																									   this.menuItem2,
																									   this.Web_ContextMenu_Filter});
			// 
			// Web_ContextMenu_Copy
			// 
			this.Web_ContextMenu_Copy.Enabled = false;
			this.Web_ContextMenu_Copy.Index = 0;
			this.Web_ContextMenu_Copy.Text = "复制";
			this.Web_ContextMenu_Copy.Click += new System.EventHandler(this.Web_ContextMenu_Copy_Click);
			// 
			// Web_ContextMenu_Save
			// 
			this.Web_ContextMenu_Save.Enabled = false;
			this.Web_ContextMenu_Save.Index = 1;
			this.Web_ContextMenu_Save.Text = "保存聊天记录";
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 2;
			this.menuItem3.Text = "-";
			// 
			// Web_ContextMenu_Scroll
			// 
			this.Web_ContextMenu_Scroll.Checked = true;
			this.Web_ContextMenu_Scroll.Index = 3;
			this.Web_ContextMenu_Scroll.Text = "允许聊天记录自动滚动";
			this.Web_ContextMenu_Scroll.Click += new System.EventHandler(this.Web_ContextMenu_Scroll_Click);
			// 
			// Web_ContextMenu_BackColor
			// 
			this.Web_ContextMenu_BackColor.Index = 4;
			this.Web_ContextMenu_BackColor.Text = "设置背景颜色";
			this.Web_ContextMenu_BackColor.Click += new System.EventHandler(this.Web_ContextMenu_BackColor_Click);
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 5;
			this.menuItem1.Text = "-";
			// 
			// Web_ContextMenu_HideChat
			// 
			this.Web_ContextMenu_HideChat.Enabled = false;
			this.Web_ContextMenu_HideChat.Index = 6;
			this.Web_ContextMenu_HideChat.Text = "屏蔽此人发言";
			this.Web_ContextMenu_HideChat.Click += new System.EventHandler(this.Web_ContextMenu_HideChat_Click);
			// 
			// Web_ContextMenu_Add
			// 
			this.Web_ContextMenu_Add.Enabled = false;
			this.Web_ContextMenu_Add.Index = 7;
			this.Web_ContextMenu_Add.Text = "添加为联系人(TODO)";
			this.Web_ContextMenu_Add.Click += new System.EventHandler(this.Web_ContextMenu_Add_Click);
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 8;
			this.menuItem2.Text = "-";
			// 
			// Web_ContextMenu_Filter
			// 
			this.Web_ContextMenu_Filter.Index = 9;
			this.Web_ContextMenu_Filter.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																									this.Web_ContextMenu_Filter_Teacher,
																									this.Web_ContextMenu_Filter_Student,
																									this.Web_ContextMenu_Filter_None});
			this.Web_ContextMenu_Filter.Text = "按身份过滤(TODO)";
			// 
			// Web_ContextMenu_Filter_Teacher
			// 
			this.Web_ContextMenu_Filter_Teacher.Index = 0;
			this.Web_ContextMenu_Filter_Teacher.Text = "老师";
			// 
			// Web_ContextMenu_Filter_Student
			// 
			this.Web_ContextMenu_Filter_Student.Index = 1;
			this.Web_ContextMenu_Filter_Student.Text = "学生";
			// 
			// Web_ContextMenu_Filter_None
			// 
			this.Web_ContextMenu_Filter_None.Index = 2;
			this.Web_ContextMenu_Filter_None.Text = "显示所有人员";
			// 
			// ChatRoomForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(664, 378);
			this.Controls.Add(this.ChatInfoWebBrowser);
			this.Name = "ChatRoomForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "聊天室";
			this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
			this.Closing += new System.ComponentModel.CancelEventHandler(this.ChatRoomForm_Closing);
			this.Load += new System.EventHandler(this.ChatRoomForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.ChatInfoWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region IChatUI 成员

		/// <summary>
		/// （公共函数）显示连接服务器的UI。
		/// </summary>
		public void ShowConnectingServerUI()
		{
			// InvokeWebUI queues the handler with BeginInvoke, so this can be called from any
			// thread and returns before the script runs.
			InvokeWebUI(new LoadWebUIDelegate(ShowConnectingUIHandler));		
		}

		/// <summary>
		/// （公共函数）显示聊天室UI。
		/// </summary>
		public void ShowUI()
		{
			// An already visible window is restored to Normal and brought to the front. This also
			// undoes the Maximized state set at design time.
			if (this.Visible)
			{
				this.WindowState = FormWindowState.Normal;
				this.Activate();
			}
			else
				this.Show();
		}

		/// <summary>
		/// （公共函数）显示错误提示UI。
		/// </summary>
		public void ShowErrorUI(string errorInfo)
		{
			// The argument array must match LoadErrorUIDelegate's single string parameter, or the
			// queued call fails when it runs.
			InvokeWebUI(new LoadErrorUIDelegate(ShowErrorUIHandler), new object[] { errorInfo });
		}

		/// <summary>
		/// （公共函数）聊天室满员。
		/// </summary>
		public void ChatRoomFull()
		{
			ShowErrorUI("聊天室已满员，请稍后再试。");
		}

		/// <summary>
		/// （公共函数）服务器通知客户端断开连接。
		/// </summary>
		public void LeaveChatRoom()
		{
			ShowErrorUI("退出聊天室。");
		}

		/// <summary>
		/// （公共函数）更新在线列表。
		/// </summary>
		/// <param name="type">0表示增加一个，1表示删除一个</param>
		public void UpdateOnlineList(string onlineList, int type)
		{
			// Type 0 adds one entry and 1 removes one. It reaches the page script as a quoted
			// string, e.g. '0'.
			InvokeWebUI(new UpdateOnlineListDelegate(UpdateOnlineListHandler), new object[] {onlineList, type});
		} 

		/// <summary>
		/// （公共函数）通知显示聊天信息。
		/// </summary>
		public void DisplayChatInfo(ChatInfo chatInfo)
		{
			InvokeWebUI(new DisplayChatInfoDelegate(DisplayChatInfoHandler), new object[] {chatInfo});
		}
		#endregion
	
		#region 事件处理函数


		/// <summary>
		/// Web 右邊菜單 背景顏色設定
		/// </summary>
		private void Web_ContextMenu_BackColor_Click(object sender, System.EventArgs e)
		{
			// The document is null until the page has loaded, in which case the click does
			// nothing.
			mshtml.HTMLDocument dispContent = (mshtml.HTMLDocument)ChatInfoWebBrowser.Document;
			if(dispContent == null)
				return;
			if(this.SimTrade4_ColorDialog.ShowDialog() != DialogResult.OK)
				return;

			Color colorSelected = SimTrade4_ColorDialog.Color;
			// For a known colour, Name is a name such as "Red". Otherwise it is the ARGB value in
			// hex, e.g. "ff3366cc", and removing the first two characters leaves "3366cc".
			string color = colorSelected.Name;

			if(!colorSelected.IsNamedColor)
				color = color.Remove(0, 2);

			dispContent.bgColor = color;			
		}

		/// <summary>
		/// Web 右邊菜單 拷貝
		/// </summary>
		private void Web_ContextMenu_Copy_Click(object sender, System.EventArgs e)
		{
			mshtml.HTMLDocument dispContent = (mshtml.HTMLDocument)ChatInfoWebBrowser.Document;
			if(dispContent == null)
				return;
			// Runs the browser's Copy command on the current selection in the chat page.
			dispContent.execCommand("Copy", true, null);
		}

		/// <summary>
		/// Web 右邊菜單 滾動
		/// </summary>
		private void Web_ContextMenu_Scroll_Click(object sender, System.EventArgs e)
		{
			// Only flips the check mark; the new state is stored in the menu item itself.
			Web_ContextMenu_Scroll.Checked = !Web_ContextMenu_Scroll.Checked;
		}


		/// <summary>
		/// Web 右邊菜單 屏蔽此人發言
		/// </summary>
		private void Web_ContextMenu_HideChat_Click(object sender, System.EventArgs e)
		{
		}
		
		/// <summary>
		/// Web 右邊菜單 加入聯系人
		/// </summary>
		private void Web_ContextMenu_Add_Click(object sender, System.EventArgs e)
		{
		}

		#endregion

		#region 函数定义
		/// <summary>
		/// 代理。加载WEB类型的UI。
		/// </summary>
		private delegate void LoadWebUIDelegate();

		/// <summary>
		/// （私有函数）执行InvokeWebUI。
		/// </summary>
		private void InvokeWebUI(Delegate func)
		{
			// Used for the parameterless LoadWebUIDelegate; a null argument array is passed
			// through to BeginInvoke.
			InvokeWebUI(func, null);
		}

		/// <summary>
		/// （私有函数）执行InvokeWebUI。
		/// </summary>
		private void InvokeWebUI(Delegate func, object[] args)
		{
			// BeginInvoke needs a window handle. Without one, a message box is shown instead of
			// queuing the call.
			if (this.Handle == IntPtr.Zero)
			{
				ShowInfoUI("ChatRoomForm::InvokeWebUI() - 窗口句柄不存在。");
				return;
			}

			// Asynchronous: func runs later on the UI thread, and any failure or result is not
			// reported back to the caller.
			this.BeginInvoke(func, args);
		}

		/// <summary>
		/// （私有函数）执行脚本函数。
		/// </summary>
		private bool ExecScript(string func)
		{
			// Returns false when the page or its window is not available. True only means the
			// script was submitted, not that the page function exists or succeeded.
			mshtml.HTMLDocument	htmlDocument = (mshtml.HTMLDocument)this.ChatInfoWebBrowser.Document;
			if(htmlDocument != null)
			{
				mshtml.IHTMLWindow2 win = htmlDocument.parentWindow;
				if(win != null)
				{
					win.execScript(func, "javascript");
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// （私有函数）转义脚本字符串参数。
		/// </summary>
		private static string EscapeScriptString(string value)
		{
			// Escapes text for a single-quoted JavaScript literal. Backslashes go first so the
			// ones added by later steps are not doubled again. For example, it's becomes it\'s,
			// and a line break becomes \n.
			return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
		}

		/// <summary>
		/// （私有函数）显示消息提示。
		/// </summary>
		private void ShowInfoUI(string info)
		{
			MessageBox.Show(info, "SimTrade4-提示");
		}

		/// <summary>
		/// （私有函数）显示连接服务器中的UI。
		/// </summary>
		private void ShowConnectingUIHandler()
		{
			if (!ExecScript("showConnectingUI()"))
				ShowInfoUI("ChatRoomForm::ShowConnectingUIHandler() - 执行脚本showConnectingUI失败。");
		}

		/// <summary> 
		/// （私有函数）显示聊天室UI。
		/// </summary>
		private void ShowChatRoomUIHandler()
		{
			if (!ExecScript("showChatRoomUI()"))
				ShowInfoUI("ChatRoomForm::ShowChatRoomUIHandler() - 执行脚本showConnectingUI失败。");
		}

		/// <summary>
		/// 代理。加载错误提示UI。
		/// </summary>
		private delegate void LoadErrorUIDelegate(string info);

		/// <summary>
		/// （私有函数）显示错误提示UI。
		/// </summary>
		private void ShowErrorUIHandler(string errorInfo)
		{
			// For example, the text "a'b" is turned into the script call showErrorUI('a\'b').
			if (!ExecScript(string.Format("showErrorUI('{0}')", EscapeScriptString(errorInfo))))
				ShowInfoUI("ChatRoomForm::ShowErrorUIHandler() - 执行脚本showErrorUI失败。");
		}

		/// <summary>
		/// 代理。更新在线列表。
		/// </summary>
		private delegate void UpdateOnlineListDelegate(string list, int type);

		/// <summary>
		/// （私有函数）更新在线列表。
		/// </summary>
		private void UpdateOnlineListHandler(string list, int type)
		{
			// An empty list is ignored, so no script runs.
			if (list == string.Empty)
				return;
			// For example, list "userA" and type 1 produce insertChater('userA','1').
			if (!ExecScript(string.Format("insertChater('{0}','{1}')", EscapeScriptString(list), type)))
				ShowInfoUI("ChatRoomForm::UpdateOnlineListHandler() - 执行脚本insertChater失败。");
		}

		/// <summary>
		/// 代理。显示聊天信息。
		/// </summary>
		private delegate void DisplayChatInfoDelegate(ChatInfo chatInfo);

		/// <summary>
		/// （私有函数）显示收到的聊天信息。
		/// </summary>
		private void DisplayChatInfoHandler(ChatInfo chatInfo)
		{
			XmlDocument xml = new XmlDocument();
			string account = string.Empty;
			string msg = string.Empty;
			// This local shadows the field, so the colour of an incoming message is used only for
			// its own display and never changes curFontColor.
			string curFontColor = string.Empty;
            
			// Malformed XML, or a missing Account, Color or Message node (SelectSingleNode returns
			// null), drops the message without any notice.
			try
			{
				xml.LoadXml(chatInfo.message);
				account = xml.SelectSingleNode("/Root/Account").InnerText;
				curFontColor = xml.SelectSingleNode("/Root/Color").InnerText;
				msg = xml.SelectSingleNode("/Root/Message").InnerText;
			}
			catch(Exception)
			{
				return;
			}
			
			// & must be replaced first, or the &lt; and &gt; added next would become &amp;lt; and
			// &amp;gt;. For example, "a<b" becomes "a&lt;b".
			msg = msg.Replace("&", "&amp;");
			msg = msg.Replace("<", "&lt;");
			msg = msg.Replace(">", "&gt;");
	
			mshtml.HTMLDocument htmlDocument = (mshtml.HTMLDocument)this.ChatInfoWebBrowser.Document;

			if (htmlDocument != null)
			{
				// The message body goes into the hidden element temptextmessage, wrapped in pre so
				// whitespace is kept. Only the account, time and colour are passed as script
				// arguments. Nothing happens if the element or the document is missing.
				mshtml.IHTMLElement textMsg = htmlDocument.getElementById("temptextmessage");
				if(textMsg != null)
				{
					textMsg.innerHTML = "<pre>" + msg + "</pre>";
					textMsg.style.display = "none";

					if (!ExecScript(string.Format("insertChatInfo('{0}','{1}','{2}')", EscapeScriptString(account), EscapeScriptString(chatInfo.time), EscapeScriptString(curFontColor))))
						ShowInfoUI("ChatRoomForm::DisplayChatInfoHandler() - 执行insertChatInfo脚本失败。");
				
					// Runs for every displayed message, including the user's own ones shown by
					// SendChatInfo.
					FlashWindow(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle, false);
				}
			}
		}

		/// <summary>
		/// Subscriptions made here must match the removals in ChatRoomForm_Closing. The -=
		/// operations there succeed because delegates built from the same method and target compare
		/// equal.
		/// </summary>
		public void OnLoad()
		{
			ShowChatRoomUIHandler();

			ChatRoomManager.Instance.UpdateOnlineList += new RequestedOnlineListEventHandler(UpdateOnlineList);
			ChatRoomManager.Instance.ChatInfoArrived += new ChatInfoArrivedEventHandler(DisplayChatInfo);
			ChatRoomManager.Instance.Closed += new ClosedEventHandler(LeaveChatRoom);
			ChatRoomManager.Instance.ChaterLeave += new ChaterLeaveEventHandler(ChatRoomManager_ChaterLeave);

			// LoadCompleted is raised only after the event handlers are attached, so listeners can
			// rely on messages reaching the form.
			OnLoadCompleted();
		}

		public void SendChatInfo(string chatinfo)
		{
			// Null text is ignored, but an empty string is still sent.
			if(chatinfo == null) 
				return;

			ChatInfo newChatInfo = new ChatInfo();
			// Each "]]>" in the text is split across two CDATA sections so it cannot end the
			// section early. For example, "a]]>b" becomes <![CDATA[a]]]]><![CDATA[>b]]>, which
			// reads back as "a]]>b". The role is always "student".
			newChatInfo.message = string.Format(@"<Root><Account>{0}</Account><Role>{1}</Role><Message><![CDATA[{2}]]></Message><Color>{3}</Color></Root>", 
				ApplicationManager.Instance.Account.A0438, "student", chatinfo.Replace("]]>", "]]]]><![CDATA[>"), curFontColor);
   
			// Local time formatted with the current culture.
			newChatInfo.time = DateTime.Now.ToString();
			// The message is shown locally before it is sent, using the same parse path as
			// incoming messages.
			DisplayChatInfoHandler(newChatInfo);

			ChatRoomManager.Instance.SendChatInfo(newChatInfo);
		}

		public void ShowColorDialog()
		{
			ColorDialog objColorDialog = new ColorDialog();

			if(objColorDialog.ShowDialog() == DialogResult.OK) 
			{
				Color colorSelected = objColorDialog.Color;		
				
				// Masking with 0x00FFFFFF drops the alpha byte, and X6 pads to six digits. For
				// example, RGB(0,128,255) gives 0x0080FF, which becomes "#0080FF".
				this.SetFontColor(string.Format("#{0}",(colorSelected.ToArgb()&0x00FFFFFF).ToString("X6")));
			} 
		

		}

		public void SetFontColor(string color)
		{
			// No check is made on the value; it is inserted as-is into the Color element of later
			// outgoing messages.
			curFontColor = color;
		}

		#endregion

		private void ChatRoomForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// DisposeUI is raised first, then the four subscriptions made in OnLoad are removed.
			// The close itself is never cancelled here.
			OnDisposeUI();
			ChatRoomManager.Instance.UpdateOnlineList -= new RequestedOnlineListEventHandler(UpdateOnlineList);
			ChatRoomManager.Instance.ChatInfoArrived -= new ChatInfoArrivedEventHandler(DisplayChatInfo);
			ChatRoomManager.Instance.Closed -= new ClosedEventHandler(LeaveChatRoom);
			ChatRoomManager.Instance.ChaterLeave -= new ChaterLeaveEventHandler(ChatRoomManager_ChaterLeave);
		}



		private void ChatRoomForm_Load(object sender, System.EventArgs e)
		{
			// Loads the chat page into the browser; the page must define the script functions
			// called by this class.
			InitializeWebControl(this, this.ChatInfoWebBrowser, "html-chatroom-index.html");
		}

		/// <summary>
		/// （私有函数）处理ChaterLeave事件。
		/// </summary>
		private void ChatRoomManager_ChaterLeave(string account)
		{
			// Raised by ChatRoomManager and marshalled to the UI thread like the other events.
			InvokeWebUI(new ChaterLeaveEventHandler(ChatRoomManager_ChaterLeaveHandler), new object[] { account });
		}

		/// <summary>
		/// （私有函数）处理ChaterLeave事件。
		/// </summary>
		private void ChatRoomManager_ChaterLeaveHandler(string account)
		{
			// For example, account "userA" produces deleteChater('userA').
			if (!ExecScript(string.Format("deleteChater('{0}')", EscapeScriptString(account))))
				ShowInfoUI("ChatRoomForm::ChatRoomManager_ChaterLeaveHandler() - 执行脚本deleteChater失败。");
		}
	}
}
