/*
 * Hosts local HTML pages in a browser control and backs them with public methods that fill page
 * elements from database lookups or read them back. Load reads the user's A04 fields and the M01
 * record list chosen by JFlag, and creates a session without starting it. The list methods write
 * rows into the td-M01List cell. pageload4 fills the registration form and stores C0103, M0131 and
 * M0140, and SaveClick checks the form against those values, so pageload4 must run first.
 * SaveClick then starts the session: its Started handler logs in, the login reply sends the insert
 * request, and the insert reply syncs tables, closes the session and closes the form.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// AsonWebCtrl 的摘要说明。
	/// </summary>
	public class ASoneWebCtrl : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		#region 成员变量
		/// <summary>
		/// Data access used for the A04 user lookup, the M01 lists, the single M01 fetch and the
		/// GetA0408 text.
		/// </summary>
		private CompanyLogic CmpLog = new CompanyLogic();
		public AxSHDocVw.AxWebBrowser axWebBrowser1;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// User fields filled in Load from the first GetA04User row; they stay empty when no row
		/// comes back, and the page methods copy them into inputs.
		/// </summary>
		private string A0403 = "";
		private string A0401 = "";
		private string A0113 = "";
		private string A0438 = "";
		private string A0411= "";
		private string A0407 ="";
		private string A0422="";
		private string A0413 ="";
		private string A0404 = "";
		/// <summary>
		/// Set by pageload4 and checked by SaveClick, so a save only compares correctly after
		/// pageload4 has run for the same record.
		/// </summary>
		private string M0131 = "";
		private string M0140 = "";
		/// <summary>
		/// C0101 comes from the constructor and leads the '&amp;' string of the insert request;
		/// C0103 is set by pageload4 and parsed to int for that request.
		/// </summary>
		private string C0101 = "";
		private string C0103 = "";
		/// <summary>
		/// Replaced by Load and again on each pageload3 and pageloadj3 call; only table 0 is read.
		/// </summary>
		private DataSet dsM01List = new DataSet();

		/// <summary>
		/// 0 makes every M01 query use "2" and links divC on the welcome page; any other value uses
		/// "1" and links divJ.
		/// </summary>
		private int JFlag;
		/// <summary>
		/// Starts true. SaveClick sets it false before starting the session, and only the insert
		/// reply sets it back to true, so a close seen in between ends the application.
		/// </summary>
		private bool sessionState = true;
		/// <summary>
		/// Created and wired in Load but not started until SaveClick.
		/// </summary>
		private Sydelia.March.ISession session = null;
		#endregion

		/// <summary>
		/// Same shape as SessionMessageReceivedHandler so the session event can be handed to the
		/// form's thread.
		/// </summary>
		private delegate void SessionMessageReceivedDelegate(Sydelia.March.SessionEventArgs e);

		#region 构造函数
		public ASoneWebCtrl(int Jflag,string buildingId)
		{
			// Both values are only stored here; data loading and session setup wait for the Load
			// event.
			this.JFlag = Jflag ;
			this.C0101 = buildingId ;
			InitializeComponent();
		}
		#endregion

		#region 析构函数
		/// <summary> 
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// components is only disposed on an explicit Dispose call, not on the finalizer path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#region 使用的资源
		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ASoneWebCtrl));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(1084, 620);
			this.axWebBrowser1.TabIndex = 6;
			// 
			// ASoneWebCtrl
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(1084, 620);
			this.Controls.Add(this.axWebBrowser1);
			this.MaximizeBox = false;
			this.MaximumSize = new System.Drawing.Size(1100, 658);
			this.MinimumSize = new System.Drawing.Size(1100, 658);
			this.Name = "ASoneWebCtrl";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "国家外汇管理局应用服务平台";
			this.Load += new System.EventHandler(this.ASoneWebCtrl_Load);
			this.Closed += new System.EventHandler(this.ASoneWebCtrl_Closed);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region 核销的方法
		#region 企业客户端Session的相关事件
		/// <summary>
		/// Raised after SaveClick calls session.Start; it sends the login request with the current
		/// account's name and password, and any send error ends the application.
		/// </summary>
		private void Session_Started_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				//用户登录                
				CommonMessage cl = new CommonMessage((int)HilanoMessageID.CA_UserLogin);
				cl.String0 = ApplicationManager.Instance.Account.Username;
				cl.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(cl);
			}
			catch (System.Exception ex)
			{
				ApplicationManager.Instance.Exit(ex);
			}

		}
		/// <summary>
		/// A close while sessionState is false means the session ended before the insert reply, so
		/// the application exits with a connection failure; the normal path sets sessionState true
		/// just before closing.
		/// </summary>
		private void Session_Closed_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				if (sessionState==false   )
				{
					System.Exception ex;
					ex = new System.Exception("连接失败8!");
					ApplicationManager.Instance.Exit(ex);

				}
			}
			catch (System.Exception ex) //Session Thread
			{
				ApplicationManager.Instance.Exit(ex);
			}


		}
		/// <summary>
		/// Session events arrive off the UI thread; BeginInvoke queues the handler on the form's
		/// thread and returns at once, so the handler may run after this method has ended.
		/// </summary>
		private void Session_MessageReceived_Async(object sender, Sydelia.March.SessionEventArgs e)
		{
			SessionMessageReceivedDelegate dMessageReceived = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
			object[] p = { e };
			this.BeginInvoke(dMessageReceived, p);
		}
		/// <summary>
		/// Sends the same login as Session_Started_Async, but on failure it closes the session and
		/// shows the error instead of exiting.
		/// </summary>
		private void SessionMessageStartedHandler(Sydelia.March.SessionEventArgs e)
		{
			try
			{
				CommonMessage cl = new CommonMessage((int)HilanoMessageID.CA_UserLogin);
				cl.String0 = ApplicationManager.Instance.Account.Username;
				cl.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(cl);
			}
			catch (Exception ex)
			{
				e.Session.Close();
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(ex.Message,0);
				
			}
		}
		/// <summary>
		/// 运行在Session线程中: Session接收到Event的处理逻辑
		/// </summary>
		/// <param name="e"></param>
		private void SessionMessageReceivedHandler(Sydelia.March.SessionEventArgs e)
		{
			try
			{
				// A message that is not a CommonMessage leaves message null, so message.Id throws
				// and the catch ends the application.
				CommonMessage  message = e.Message as CommonMessage;
				CommonMessage cm;
				// Each reply ID is its request ID plus one; any other message is ignored.
				switch (message.Id)
				{
						// 企业用户登录
					case (int)HilanoMessageID.CA_UserLogin + 1:			
						// Only a zero Int0 on the login reply sends the insert request; any other
						// value sends nothing and leaves the session open.
						if(message.Int0==0)
						{
							cm = new CommonMessage((int)HilanoMessageID.CA_InsertM01);
							// Seven '&'-joined fields: C0101, a fixed text, the username A0401, a
							// second fixed text and three empty ones. With C0101 "B7" and A0401
							// "u01" the string is "B7&办理出口核销&u01&办理出口收汇核销&&&".
							cm.String0 =String.Format("{0}&{1}&{2}&{3}&{4}&{5}&{6}",C0101,"办理出口核销",this.A0401,"办理出口收汇核销","","","");
							// C0103 holds the M0102 value that pageload4 read; an empty or
							// non-numeric value throws here and the catch ends the application.
							cm.Int0 =int.Parse(C0103);
							cm.Int1 = 32;  
							this.session.Send(cm);
						}
						break;
					case (int)HilanoMessageID.CA_InsertM01 + 1:
						if(message.Int0 == 0)
						{
							//查询					
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syncHelper = new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							// Pulls M00, M01 and R01 again; the success message appears only when
							// Sync returns true.
							if (syncHelper.Sync(new string[] { "M00", "M01", "R01"}) )
							{
								SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X5","204",99);
							}
						}
						else
						{
							// A non-zero reply shows the server's String0 text; the form still
							// closes below.
							SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(message.String0,0);
						}
						// sessionState must be true before Close, or Session_Closed_Async would
						// take this normal close as a failure and exit.
						sessionState = true;
						session.Close();
						//停止使控件不可用
						this.ControlWebBrowser(this.axWebBrowser1,true) ;
						// Closing the form runs ASoneWebCtrl_Closed.
						this.Close();
						break;					
					default:
						break;
				}
			}
			catch (System.Exception ex)
			{
				// Any failure while handling a reply ends the application, then re-enables the
				// browser that SaveClick disabled.
				ApplicationManager.Instance.Exit(ex);
				this.ControlWebBrowser(this.axWebBrowser1,true) ;
			}
		}
		/// <summary>
		/// Every session exception ends the application with that exception as the cause.
		/// </summary>
		private void Session_ExceptionCaught_Async(object sender, Sydelia.March.ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}
		#endregion
		#region 窗体事件
		private void ASoneWebCtrl_Load(object sender, System.EventArgs e)
		{
			// Loads the log page into the browser before the session and data setup below.
			InitializeWebControl (this,this.axWebBrowser1,"html-safesvc-Log.html");

			// Handlers are attached here, but Start is only called in SaveClick, so no login is
			// sent while the form only shows lists.
			this.session =  SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			this.session.Closed +=new SessionEventHandler(Session_Closed_Async);
			this.session.ExceptionCaught +=new ExceptionEventHandler(Session_ExceptionCaught_Async);
			this.session.MessageReceived +=new SessionEventHandler(Session_MessageReceived_Async);
			this.session.Started += new SessionEventHandler(Session_Started_Async);
			//A04_User查找
			this.A0401 = ApplicationManager.Instance.Account.Username ;;
            // A0438 is the name in the greeting and in the name column of each list row.
            this.A0438 = ApplicationManager.Instance.Account.A0438 ;
			DataSet ds1 = new DataSet();
			// Only the first row is used; with no row every A04 field keeps its empty value.
			ds1 = this.CmpLog.GetA04User(A0401);
			if(ds1.Tables[0].Rows.Count>0)
			{
				this.A0403 = ds1.Tables[0].Rows[0]["A0403"].ToString();
				// A0113 takes column A0418, not A0113; pageload copies it into the UID input.
				this.A0113 = ds1.Tables[0].Rows[0]["A0418"].ToString();
				this.A0411 = ds1.Tables[0].Rows[0]["A0411"].ToString(); 
				this.A0407 =ds1.Tables[0].Rows[0]["A0407"].ToString();
				this.A0422=ds1.Tables[0].Rows[0]["A0422"].ToString();
				this.A0413 =ds1.Tables[0].Rows[0]["A0413"].ToString();
				this.A0404 = ds1.Tables[0].Rows[0]["A0404"].ToString();
			}
			// Same JFlag choice as pageload3 and pageloadj3, which reload the list themselves.
			if(this.JFlag ==0)//出口
			{
				this.dsM01List =	this.CmpLog.GetM01(A0401,"2");			}
			else
			{//进口
				this.dsM01List =	this.CmpLog.GetM01(A0401,"1");
			}
			
		}
		#endregion
		#region 页面加载事件
		/// <summary>
		/// Copies A0403, A0113 and JFlag into the JID, UID and JFlag inputs; any failure, such as a
		/// missing element, is swallowed and the page stays as it was.
		/// </summary>
		public void pageload()
		{
			try
			{

				mshtml.HTMLDocument doc;
				doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;

				//业务类型
				mshtml.HTMLInputElement jid;
				jid =(mshtml.HTMLInputElement)doc.getElementById("JID");
				jid.value = this.A0403 ;

				//user id
				mshtml.HTMLInputElement uid;
				uid =(mshtml.HTMLInputElement)doc.getElementById("UID");
				uid.value = this.A0113 ;

				//JFlag
				mshtml.HTMLInputElement jflag;
				jflag =(mshtml.HTMLInputElement)doc.getElementById("JFlag");
				jflag.value = this.JFlag.ToString();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Writes the dated greeting and makes one of the two system names a link, chosen by JFlag;
		/// errors are swallowed.
		/// </summary>
		public void pageload2()
		{
			try
			{
				mshtml.HTMLDocument doc;
				doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
				//欢迎信息
				mshtml.HTMLDivElement hy;					
				hy=(mshtml.HTMLDivElement)doc.getElementById("div-huanyin");
				// Uses the local clock, written as year, month and day with Chinese unit
				// characters.
				string s =System.DateTime.Now.ToString("yyyy年MM月dd日");

				hy.innerText = this.A0438 + ",您好。今天是" + s;

				//首页
				mshtml.HTMLDivElement divC;
				mshtml.HTMLDivElement divJ;
				divC =(mshtml.HTMLDivElement)doc.getElementById("divC");
				divJ =(mshtml.HTMLDivElement)doc.getElementById("divJ");
				// JFlag 0 links divC to the c-1 page and leaves divJ plain; any other value does
				// the reverse.
				if(this.JFlag ==0)
				{
					divC.innerHTML = "<a href='html-safesvc-c-1.html'>国际收支网上申报系统(企业版)</a>";
					divJ.innerHTML = "货物贸易外汇检测系统(企业版)";
				}
				else
				{
					divC.innerHTML = "国际收支网上申报系统(企业版)";
					divJ.innerHTML = "<a href='html-safesvc-j-1.html'>货物贸易外汇检测系统(企业版)</a>";
				}
			}
			catch
			{
			}
		}
		#endregion
		#region 主页面方法

		/// <summary>
		/// Rebuilds the registration list: reloads the M01 rows for the JFlag side, writes the
		/// greeting, then replaces the td-M01List cell with a table of one or two rows per shown
		/// record, padded to 15. Any parse or lookup error shows its message and leaves the cell
		/// unchanged.
		/// </summary>
		public void pageload3()
		{
			try
			{
				if(this.JFlag ==0)//出口
				{
					this.dsM01List =	this.CmpLog.GetM01(this.A0401,"2");			}
				else
				{//进口
					this.dsM01List =	this.CmpLog.GetM01(this.A0401,"1");
				}
				mshtml.HTMLDocument doc;
				doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
				//欢迎信息
				mshtml.HTMLDivElement hy;					
				hy=(mshtml.HTMLDivElement)doc.getElementById("div-huanyin");
				string s =System.DateTime.Now.ToString("yyyy年MM月dd日");
				// The greeting div is optional here, unlike in pageload2; a missing td-M01List
				// cell makes the final innerHTML assignment throw into the catch.
				if (hy != null)
				{
					hy.innerText =this.A0438+",您好。今天是"+s;
				}

				string str = "";

						
				mshtml.HTMLTableCell tb_term;
				tb_term=(mshtml.HTMLTableCell)doc.getElementById("td-M01List");

				// j counts shown records and l numbers them; both start at zero and go up together
				// in this method.
				int iLength = this.dsM01List.Tables[0].Rows.Count;
				int j =0;
				int l =0;
				// Escaped once because the same name goes into every row.
				string a0438 = HtmlText(this.A0438);
				
				if (this.dsM01List.Tables[0].Rows.Count >0)
				{
					// k carries over from record to record, so after one split every later key
					// shifts by one: records i=0 (split) and i=1 get suffixes 0, 1 and then 2.
					int k =0;
					for (int i =0; i<iLength ; i++)
					{
						string m0102 = this.dsM01List.Tables[0].Rows[i]["M0102"].ToString();
						string m0110 = HtmlText(this.dsM01List.Tables[0].Rows[i]["M0110"].ToString());
						string m0137 = HtmlText(this.dsM01List.Tables[0].Rows[i]["M0137"].ToString());
						// double.Parse and DateTime.Parse follow the current culture and throw on
						// empty text, which DBNull also gives, and that aborts the whole list.
						string m0140 = double.Parse(this.dsM01List.Tables[0].Rows[i]["M0140"].ToString()).ToString("0.00");
						string m0105 = this.dsM01List.Tables[0].Rows[i]["M0105"].ToString();
						string m0107 = this.dsM01List.Tables[0].Rows[i]["M0107"].ToString();
						string m0108 = this.dsM01List.Tables[0].Rows[i]["M0108"].ToString();
						string m0109 = this.dsM01List.Tables[0].Rows[i]["M0109"].ToString();
						string m0111 = DateTime.Parse(this.dsM01List.Tables[0].Rows[i]["M0111"].ToString()).ToString("yyMMdd");
						string m0163 = double.Parse(this.dsM01List.Tables[0].Rows[i]["M0163"].ToString()).ToString("0.00");
						string m0168 = this.dsM01List.Tables[0].Rows[i]["M0168"].ToString();

						bool bLog =true;					
						bool bLog1 = true;
						bool bLog2 = true;
						string string102103 = "";
						string string102103cc = "";

						// A record is shown only when ReadString gives "Y" for code 30 and not "Y"
						// for code 32.
						if(!OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),30).Equals("Y"))//已经办理
							bLog =false;

						if(OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),32).Equals("Y")) //删除
							bLog =false;

						// A type "7" record splits into an M0163 part and a remainder part; bLog1
						// keeps the remainder row only when code 20 reads "Y", and bLog2 drops the
						// M0163 row when M0168 is "1".
						if(m0105 =="7")
						{
							if(!OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),30).Equals("Y"))//已经办理
								bLog =false;
							if(!OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),20).Equals("Y")) //删除
								bLog1 =false;
							if(m0168 =="1")
								bLog2 =false;

							string102103 = m0163;
							// Example: M0140 1000.00 and M0163 300.00 give rows of 300.00 and
							// 700.00.
							string102103cc = (double.Parse(m0140)-double.Parse(m0163)).ToString("0.00");

						}

						if(bLog)//未退货
						{
						// j counts records, not HTML rows, so a split record counts once, and a
						// type 7 record with both rows dropped still counts.
						j ++;
							l ++;
							// Row key: first 6 chars of A0404, "00", its last 2 chars, "01", the
							// yyMMdd date, "N00" and the row index plus k. Example: A0404 "1234567890"
							// with date 240315 and index 3 gives "12345600900124031 5N003" without
							// the space. A0404 must hold at least 6 chars, or Substring throws and
							// the catch shows the error text in place of the list.
							string strLocalKey1 = this.A0404.Substring(0,6) + "00" + this.A0404.Substring(this.A0404.Length-2,2) + "01"+m0111+ "N00" + (i + k);
							string dpA048 ="";
							dpA048 = this.CmpLog.GetA0408(this.A0401, m0102,m0107);
							// Text longer than 20 chars is cut to 20 plus "...", so a 25-char
							// value shows its first 20 chars and then "...". Escaping comes after
							// the cut, so an entity is never split.
							if(dpA048.Length>20)
								dpA048 = dpA048.Substring(0,20)+"...";
							dpA048 = HtmlText(dpA048);
							if(m0105 !="7")
							{
								// m0102, the key and the amount go unescaped into the isUrl call
								// of the label's onclick; the text cells are escaped with
								// HtmlText.
								str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'>" + l + "</td><td align='center' class='td-right-bottom' width='149'><label style='cursor:hand;color:blue' onclick='isUrl(\""+m0102+"\",\""+strLocalKey1+"\",\""+m0140+"\");'>"+strLocalKey1+"</label></td><td align='center' class='td-right-bottom' width='116'>"+m0110+"</td><td align='center' class='td-right-bottom' width='106'>"+a0438+"</td><td align='center' class='td-right-bottom' width='208'>"+dpA048+"</td><td align='center' class='td-right-bottom' width='83'>"+m0137+"</td><td align='center' class='td-right-bottom' width='108'>"+m0140+"</td><td width='17'>&nbsp;　</td></tr>";
							}
							if(m0105 =="7")
							{
								if(bLog2)
								{
									// Same row layout, but the amount cell and the isUrl argument
									// carry the M0163 part.
									str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'>" + l + "</td><td align='center' class='td-right-bottom' width='149'><label style='cursor:hand;color:blue' onclick='isUrl(\""+m0102+"\",\""+strLocalKey1+"\",\""+string102103+"\");'>"+strLocalKey1+"</label></td><td align='center' class='td-right-bottom' width='116'>"+m0110+"</td><td align='center' class='td-right-bottom' width='106'>"+a0438+"</td><td align='center' class='td-right-bottom' width='208'>"+dpA048+"</td><td align='center' class='td-right-bottom' width='83'>"+m0137+"</td><td align='center' class='td-right-bottom' width='108'>"+string102103+"</td><td width='17'>&nbsp;　</td></tr>";
								}
								if(bLog1)
								{
									// Bumping the key offset here gives the second split row its
									// own key suffix without skipping the next DataSet row.
									k ++;
									strLocalKey1 = this.A0404.Substring(0,6) + "00" + this.A0404.Substring(this.A0404.Length-2,2) + "01"+m0111+ "N00" + (i + k);
									// Same number l as the first part; the amount is the
									// remainder.
									str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'>" + l + "</td><td align='center' class='td-right-bottom' width='149'><label style='cursor:hand;color:blue' onclick='isUrl(\""+m0102+"\",\""+strLocalKey1+"\",\""+string102103cc+"\");'>"+strLocalKey1+"</label></td><td align='center' class='td-right-bottom' width='116'>"+m0110+"</td><td align='center' class='td-right-bottom' width='106'>"+a0438+"</td><td align='center' class='td-right-bottom' width='208'>"+dpA048+"</td><td align='center' class='td-right-bottom' width='83'>"+m0137+"</td><td align='center' class='td-right-bottom' width='108'>"+string102103cc+"</td><td width='17'>&nbsp;　</td></tr>";
								}

							}
						}
					}
				}

				// Pads with 15 minus j empty rows, so 4 shown records add 11 blanks and 15 or more
				// add none.
				if(j<15)
				{
					for(int i1=0;i1<15-j;i1++)
					{
						str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'>&nbsp; </td><td align='center' class='td-right-bottom' width='149'>&nbsp; </td><td align='center' class='td-right-bottom' width='116'>&nbsp; </td><td align='center' class='td-right-bottom' width='106'>&nbsp; </td><td align='center' class='td-right-bottom' width='208'>&nbsp; </td><td align='center' class='td-right-bottom' width='83'>&nbsp; </td><td align='center' class='td-right-bottom' width='108'>&nbsp; </td><td width='17'>&nbsp;　</td></tr>";
					}
				}

				// Wraps the rows and replaces the cell in one assignment, so an earlier failure
				// leaves the previous table in place.
				str = "<table border='0' width='100%' cellspacing='0' cellpadding='0' height='100%' id='tb-M01List'>" + str+"</table>";
				tb_term.innerHTML =str;
			}
			catch (System.Exception e)
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(e.Message,0);
			}
		}
		#endregion
		#region 核销登记页面
		/// <summary>
		/// Fills the registration form from the chosen record and stores C0103, M0131 and M0140 for
		/// SaveClick. It has no try/catch, so a missing element or a short ShenbaoNo throws to the
		/// caller.
		/// </summary>
		public void pageload4()
		{
			mshtml.HTMLDocument doc;
			doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
			//M0102获取
			mshtml.HTMLInputElement i45;
			i45 =(mshtml.HTMLInputElement)doc.getElementById("M0102");
			string m0102 = i45.value ;
			// C0103 is later parsed to int for the insert request, so the M0102 input must hold a
			// number.
			this.C0103 = m0102 ;
			mshtml.HTMLInputElement i451;
			i451 =(mshtml.HTMLInputElement)doc.getElementById("ShenbaoNo");
			string ShenbaoNo  = i451.value ;
			mshtml.HTMLInputElement i452;
			i452 =(mshtml.HTMLInputElement)doc.getElementById("Money");
			string Money  = i452.value ;
			// 银行信息
			mshtml.HTMLInputElement i1;
			i1 =(mshtml.HTMLInputElement)doc.getElementById("SN01");
			// ShenbaoNo is cut at 0-6, 6-10, 10-12, 12-18 and 18-22 and needs at least 22 chars. A
			// key built as in pageload3 with a one-digit index is exactly 22 chars and splits into
			// A0404's first 6, "00" plus its last 2, "01", the yyMMdd date, and "N00" plus the
			// index.
			i1.value = ShenbaoNo.Substring(0,6);
			mshtml.HTMLInputElement i2;
			i2 =(mshtml.HTMLInputElement)doc.getElementById("SN02");
			i2.value = ShenbaoNo.Substring(6,4);
			mshtml.HTMLInputElement i3;
			i3 =(mshtml.HTMLInputElement)doc.getElementById("SN03");
			i3.value = ShenbaoNo.Substring(10,2);
			mshtml.HTMLInputElement i4;
			i4  =(mshtml.HTMLInputElement)doc.getElementById("SN04");
			i4.value = ShenbaoNo.Substring(12,6);
			mshtml.HTMLInputElement i5;
			i5 =(mshtml.HTMLInputElement)doc.getElementById("SN05");
			i5.value = ShenbaoNo.Substring(18,4);
			
			mshtml.HTMLInputElement i02;
			i02 =(mshtml.HTMLInputElement)doc.getElementById("txt-A0411");
			i02.value = this.A0411;
			mshtml.HTMLInputElement i03;
			i03 =(mshtml.HTMLInputElement)doc.getElementById("txt-A0403");
			i03.value = this.A0403;
			mshtml.HTMLInputElement i04;
			i04 =(mshtml.HTMLInputElement)doc.getElementById("txt-A0407");
			i04.value = this.A0407;

			DataSet ds1 = new DataSet();
			ds1 = this.CmpLog.GetM01ByM0102(this.A0401,m0102);
			// With no matching row, none of the fields below are set, nor M0131 and M0140, and
			// SaveClick then works with their earlier values.
			if(ds1.Tables[0].Rows.Count > 0)
			{
				
				mshtml.HTMLInputElement rd1;
				mshtml.HTMLInputElement rd2;
				mshtml.HTMLInputElement rd3;
				rd1 =(mshtml.HTMLInputElement)doc.getElementById("rd-LC");
				rd2 =(mshtml.HTMLInputElement)doc.getElementById("rd-DP/DA");
				rd3 =(mshtml.HTMLInputElement)doc.getElementById("rd-TT");
				string ShenqingNo = ds1.Tables[0].Rows[0]["M0107"].ToString();
				string bianma=ds1.Tables[0].Rows[0]["M0105"].ToString();
				string ShenqingNo1 = ds1.Tables[0].Rows[0]["M0168"].ToString();
				string Money1 = ds1.Tables[0].Rows[0]["M0163"].ToString();
				string Money2  = ds1.Tables[0].Rows[0]["M0140"].ToString();
				string M0135  = ds1.Tables[0].Rows[0]["M0135"].ToString();
				// M0105 picks one radio: "1" LC, "2" or "3" DP/DA, "4" or "7" TT; any other value
				// checks none.
				if (bianma =="1")
				{						
					rd1.@checked=true;
				}
				if (bianma =="2" || bianma =="3" )
				{
					rd2.@checked=true;
				}
				if (bianma =="4"  || bianma =="7")
				{
					rd3.@checked=true;
				}
				this.M0131 = ds1.Tables[0].Rows[0]["M0131"].ToString();
				string bak  = ds1.Tables[0].Rows[0]["M0137"].ToString();
					
				mshtml.HTMLInputElement txtM0137;
				txtM0137=(mshtml.HTMLInputElement)doc.getElementById("txt-M0137");
				txtM0137.value = bak;
				// M0140 comes from the page's Money input, not from the record, and must parse as
				// a double or the lines below throw.
				this.M0140  = Money ;
				mshtml.HTMLInputElement txtM0140;
				txtM0140=(mshtml.HTMLInputElement)doc.getElementById("txt-M0140");
				txtM0140.value = double.Parse(this.M0140).ToString("0.00");
            
            			mshtml.HTMLInputElement txtM0140t;
				txtM0140t=(mshtml.HTMLInputElement)doc.getElementById("txt-M0140-1");
				txtM0140t.value = double.Parse(this.M0140).ToString("0.00");

				mshtml.HTMLInputElement a0422;
				a0422=(mshtml.HTMLInputElement)doc.getElementById("txt-A0422");
				a0422.value =  this.A0422 ;
				string k = ds1.Tables[0].Rows[0]["M0104"].ToString();
				mshtml.HTMLInputElement txtM0104;
				txtM0104=(mshtml.HTMLInputElement)doc.getElementById("txt-M0104");
				// The M0104 box gets the GetA0408 text for the record's M0107 value, the same
				// lookup the list column uses.
				txtM0104.value = this.CmpLog.GetA0408(this.A0401,m0102,ShenqingNo) ;
				mshtml.HTMLInputElement txtM0137t;
				txtM0137t=(mshtml.HTMLInputElement)doc.getElementById("txt-M0137-1");
				txtM0137t.value = bak;
				mshtml.HTMLInputElement txt008;
				txt008=(mshtml.HTMLInputElement)doc.getElementById("txt-A0438");
				txt008.value = this.A0438;
				mshtml.HTMLInputElement txt007;
				txt007=(mshtml.HTMLInputElement)doc.getElementById("txt-A0413");
				txt007.value = this.A0413;

				// Hidden copies of M0105, M0168, M0163, the record's own M0140 and M0135, which
				// SaveClick reads back for its first check.
				mshtml.HTMLInputElement txtM0105;
				txtM0105=(mshtml.HTMLInputElement)doc.getElementById("txtM0105");
				txtM0105.value = bianma;
				mshtml.HTMLInputElement txtM0168;
				txtM0168=(mshtml.HTMLInputElement)doc.getElementById("txtM0168");
				txtM0168.value = ShenqingNo1;

				mshtml.HTMLInputElement txtM0163;
				txtM0163=(mshtml.HTMLInputElement)doc.getElementById("txtM0163");
				txtM0163.value = Money1;
				mshtml.HTMLInputElement txtM0140v;
				txtM0140v=(mshtml.HTMLInputElement)doc.getElementById("txtM0140");
				txtM0140v.value = Money2;

				mshtml.HTMLInputElement txtM0135;
				txtM0135=(mshtml.HTMLInputElement)doc.getElementById("txtM0135");
				txtM0135.value = M0135;
			}
		}
		#endregion
		#region 核销保存
		/// <summary>
		/// Checks the form field by field, showing a message and returning at the first mismatch;
		/// only when every check passes does it disable the browser and start the session, whose
		/// Started and MessageReceived handlers finish the save.
		/// </summary>
		public void SaveClick()
		{
			mshtml.HTMLDocument doc;
			doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
			//M0105
			mshtml.HTMLInputElement i45;
			i45 =(mshtml.HTMLInputElement)doc.getElementById("txtM0105");
			string m0105 = i45.value;			
			mshtml.HTMLInputElement i451;
			i451 =(mshtml.HTMLInputElement)doc.getElementById("txtM0168");
			string shenqingNo  = i451.value ;
			mshtml.HTMLInputElement i452;
			i452 =(mshtml.HTMLInputElement)doc.getElementById("txtM0163");
			string m0163 =  i452.value;
			mshtml.HTMLInputElement i453;
			i453 =(mshtml.HTMLInputElement)doc.getElementById("txtM0140");
			string m0140 =  i453.value;
			mshtml.HTMLInputElement i454;
			i454 =(mshtml.HTMLInputElement)doc.getElementById("txtM0135");
			string m0135 =  i454.value;
			// Applies only to type 7 records whose M0168 is neither "1" nor "2" and whose M0135 is
			// "2". For them M0163 must equal M0140 at two decimals: M0163 300 and M0140 1000
			// compare "300.00" to "1000.00" and block the save.
			if(m0105 == "7" && shenqingNo != "1" &&shenqingNo != "2" && m0135 =="2")
			{
				// Not inside a try, so an unparsable M0163 or M0140 throws to the caller.
				if(double.Parse(m0163).ToString("0.00") != double.Parse(this.M0140).ToString("0.00"))
				{
					SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("请先完成该笔合同定金的国际收支申报工作！",0);
					return;

				}

			}
			/// 付款人常住国家(地区)名称和代码
			mshtml.HTMLSelectElement i5;
			i5 =(mshtml.HTMLSelectElement)doc.getElementById("sel-M0131");
			// Compared trimmed and upper-cased, so " ab" and "AB" match.
			if(i5.value.Trim().ToUpper() != this.M0131.Trim().ToUpper())
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("付款人常驻国家(地区)代码及名称选择错误！",0);
				return;
			}
			/// 本笔款项是否为保税货物项下收入
			mshtml.HTMLInputElement rd1;
			rd1 =(mshtml.HTMLInputElement)doc.getElementById("radio1");
			if(rd1.@checked == false)
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("本笔款项是否为保税货物项下收入选择错误！",0);
				return;
			}
			/// 交易编码
			mshtml.HTMLSelectElement i3;
			i3 =(mshtml.HTMLSelectElement)doc.getElementById("sel-bianma");
			string txtbianma = i3.value;
			// Only the exact value "101010" is accepted.
			if(txtbianma != "101010")
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易编码选择错误！",0);
				return;
			}
			mshtml.HTMLInputElement   t1;
			t1 =(mshtml.HTMLInputElement)doc.getElementById("txtM0140t");
			if(t1.value == null)
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易金额输入错误！",0);
				return;
			}
			else
			{
				try
				{
					// Both sides are rounded to two decimals as text, so 1000 and 1000.004 both
					// become "1000.00" and pass; a parse failure on either side lands in the catch
					// as a format error.
					if( double.Parse(((mshtml.DispHTMLInputElement)t1).value.Trim()).ToString("0.00") != double.Parse(this.M0140).ToString("0.00"))
					{
						SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易金额输入错误！",0);
						return;
					}
				}
				catch
				{
					SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易金额输入格式错误！",0);
					return;
				}
			}
			mshtml.HTMLInputElement fuyan;
			fuyan =(mshtml.HTMLInputElement)doc.getElementById("txtfuyan");
			if(fuyan.value == null)
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易附言输入错误！",0);
				return;
			}
			// The remark must equal the fixed text after trimming.
			if(fuyan.value.Trim() != "一般贸易收入")
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("交易附言输入错误！",0);
				return;
			}
			// Set before Start so that a close before the insert reply counts as a failure.
			sessionState = false;
			//停止使控件不可用
			this.ControlWebBrowser(this.axWebBrowser1,false) ;					
			// Start leads to Session_Started_Async, which sends the login.
			this.session.Start();
		}
		#endregion
		#region 申报页面
		/// <summary>
		/// Builds the declaration list as pageload3 does, but with a radio in the first cell
		/// instead of a row number, different ReadString codes and the M0158 column.
		/// </summary>
		public void pageloadj3()
		{
			try
			{
				if(this.JFlag ==0)//出口
				{
					this.dsM01List =	this.CmpLog.GetM01(A0401,"2");			}
				else
				{//进口
					this.dsM01List =	this.CmpLog.GetM01(A0401,"1");
				}
				mshtml.HTMLDocument doc;
				doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
				//欢迎信息
				mshtml.HTMLDivElement hy;					
				hy=(mshtml.HTMLDivElement)doc.getElementById("div-huanyin");
				string s =System.DateTime.Now.ToString("yyyy年MM月dd日");
				if (hy != null)
				{
					hy.innerText =this.A0438+",您好。今天是"+s;
				}

				string str = "";

						
				mshtml.HTMLTableCell tb_term;
				tb_term=(mshtml.HTMLTableCell)doc.getElementById("td-M01List");

				int iLength = this.dsM01List.Tables[0].Rows.Count;
				int j =0;
				
				if (this.dsM01List.Tables[0].Rows.Count >0)
				{
					int k =0;
					for (int i =0; i<iLength ; i++)
					{
						string m0108 = this.dsM01List.Tables[0].Rows[i]["M0108"].ToString();
						string m0102 = this.dsM01List.Tables[0].Rows[i]["M0102"].ToString();
						string m0109 = this.dsM01List.Tables[0].Rows[i]["M0109"].ToString();
						string m0105 = this.dsM01List.Tables[0].Rows[i]["M0105"].ToString();
						string m0111 = DateTime.Parse(this.dsM01List.Tables[0].Rows[i]["M0111"].ToString()).ToString("yyMMdd");
						string m0168 = this.dsM01List.Tables[0].Rows[i]["M0168"].ToString();
						string m0163 = double.Parse(this.dsM01List.Tables[0].Rows[i]["M0163"].ToString()).ToString("0.00");
						string m0110 = HtmlText(this.dsM01List.Tables[0].Rows[i]["M0110"].ToString());
						string m0137 = HtmlText(this.dsM01List.Tables[0].Rows[i]["M0137"].ToString());
						string m0140 = double.Parse(this.dsM01List.Tables[0].Rows[i]["M0140"].ToString()).ToString("0.00");
						string m0158 = HtmlText(this.dsM01List.Tables[0].Rows[i]["M0158"].ToString());
						bool bLog =true;					
						bool bLog1 = true;
						bool bLog2 = true;
						string string102103 = "";
						string string102103cc = "";

						// Shown when code 36 reads "Y" and code 48 does not.
						if(!OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),36).Equals("Y"))//已经办理
							bLog =false;
						if(OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),48).Equals("Y")) //删除
							bLog =false;
						if(m0105 == "7" && !OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),36).Equals("Y")) //删除
							bLog =false;
						// Code 6 decides the remainder row of a type 7 record.
						if(!OperationLogic.OperationHelper.ReadString(this.A0401,m0102,m0108.Trim(),6).Equals("Y")) //删除
							bLog1 =false;
						if(m0168 =="1")
							bLog2 =false;

						// Both parts are computed for every record but used only for type 7.
						string102103 = m0163;
						string102103cc = (double.Parse(m0140)-double.Parse(m0163)).ToString("0.00");

						if(bLog)//未退货
						{
							j ++;
							string strLocalKey1 = this.A0404.Substring(0,6) + "00" + this.A0404.Substring(this.A0404.Length-2,2) + "01"+m0111+ "N00" + (i + k);

							if(m0105 !="7")
							{
								// The radio id joins M0102, the key and the amount with '&' and is
								// passed to AddIput on click.
								str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'><input type='radio' name ='rd' id='"+m0102+"&"+strLocalKey1+"&"+m0140+"' onclick='AddIput(this.id)'></td><td align='center' class='td-right-bottom' width='179'>"+strLocalKey1+"</td><td align='center' class='td-right-bottom' width='114'>"+m0110+"</td><td align='center' class='td-right-bottom' width='82'>是</td><td align='center' class='td-right-bottom' width='65'>"+m0137+"</td><td align='center' class='td-right-bottom' width='155'>"+m0140+"</td><td align='center' class='td-right-bottom' width='82'>"+m0158+"</td><td align='center' class='td-right-bottom' width='73'>否</td><td width='17'>&nbsp;　</td></tr>";
							}
							if(m0105 =="7")
							{
								if(bLog2)
								{
									str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'><input type='radio' name ='rd' id='"+m0102+"&"+strLocalKey1+"&"+string102103+"' onclick='AddIput(this.id)'></td><td align='center' class='td-right-bottom' width='179'>"+strLocalKey1+"</td><td align='center' class='td-right-bottom' width='114'>"+m0110+"</td><td align='center' class='td-right-bottom' width='82'>是</td><td align='center' class='td-right-bottom' width='65'>"+m0137+"</td><td align='center' class='td-right-bottom' width='155'>"+string102103+"</td><td align='center' class='td-right-bottom' width='82'>"+m0158+"</td><td align='center' class='td-right-bottom' width='73'>否</td><td width='17'>&nbsp;　</td></tr>";
								}
								if(bLog1)
								{
									// Same key offset bump as the registration list. The second split
									// row gets the next key suffix.
									k ++;
									strLocalKey1 = this.A0404.Substring(0,6) + "00" + this.A0404.Substring(this.A0404.Length-2,2) + "01"+m0111+ "N00" + (i + k);
									str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'><input type='radio' name ='rd' id='"+m0102+"&"+strLocalKey1+"&"+string102103cc+"' onclick='AddIput(this.id)'></td><td align='center' class='td-right-bottom' width='179'>"+strLocalKey1+"</td><td align='center' class='td-right-bottom' width='114'>"+m0110+"</td><td align='center' class='td-right-bottom' width='82'>是</td><td align='center' class='td-right-bottom' width='65'>"+m0137+"</td><td align='center' class='td-right-bottom' width='155'>"+string102103cc+"</td><td align='center' class='td-right-bottom' width='82'>"+m0158+"</td><td align='center' class='td-right-bottom' width='73'>否</td><td width='17'>&nbsp;　</td></tr>";
								}
							}
						}
					}
				}

				// Pads to 15 records in the same way as pageload3, with this table's column
				// widths.
				if(j<15)
				{
					for(int i1=0;i1<15-j;i1++)
					{
						str = str + "<tr><td align='center' class='td-left-right-bottom' width='40'>&nbsp; </td><td align='center' class='td-right-bottom' width='179'>&nbsp; </td><td align='center' class='td-right-bottom' width='114'>&nbsp; </td><td align='center' class='td-right-bottom' width='82'>&nbsp; </td><td align='center' class='td-right-bottom' width='65'>&nbsp; </td><td align='center' class='td-right-bottom' width='155'>&nbsp; </td><td align='center' class='td-right-bottom' width='82'>&nbsp; </td><td align='center' class='td-right-bottom' width='73'>&nbsp; </td><td width='17'>&nbsp;　</td></tr>";
					}
				}

				str = "<table border='0' width='100%' cellspacing='0' cellpadding='0' height='100%' id='tb-M01List'>" + str+"</table>";
				tb_term.innerHTML =str;
			}
			catch (System.Exception e)
			{
				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(e.Message,0);
			}
		}
		#endregion
		#region 增加
		/// <summary>
		/// Reads the selection held in HM0102, HShenbaoNo and Money. With no M0102 it asks for a
		/// record; otherwise it opens AsoneJinKouWebCtrl modally and rebuilds the list once that
		/// dialog closes.
		/// </summary>
		public void addClick()
		{
			mshtml.HTMLDocument doc;
			doc =(mshtml.HTMLDocument)this.axWebBrowser1.Document;
			//M0102获取
			mshtml.HTMLInputElement i45;
			i45 =(mshtml.HTMLInputElement)doc.getElementById("HM0102");
			string m0102 = i45.value ;
			mshtml.HTMLInputElement i451;
			i451 =(mshtml.HTMLInputElement)doc.getElementById("HShenbaoNo");
			string ShenbaoNo  = i451.value ;
			mshtml.HTMLInputElement i452;
			i452 =(mshtml.HTMLInputElement)doc.getElementById("Money");
			string Money  = i452.value ;
			if (m0102 == "" || m0102 == null )
			{

				SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("请选择一条记录！",0);
				return;
			}
			else
			{
				AsoneJinKouWebCtrl jinKouForm = new AsoneJinKouWebCtrl(m0102,ShenbaoNo,this.C0101,Money) ;
				jinKouForm.ShowDialog();
				// Runs only after ShowDialog returns, so the list is reloaded from GetM01 after
				// the dialog.
				this.pageloadj3();
			}
		}
		#endregion

		#endregion

		/// <summary>
		/// Resets the static CityMapControl.ff to null after this form closes.
		/// </summary>
		private void ASoneWebCtrl_Closed(object sender, System.EventArgs e)
		{
			Sydelia.SimTradeV4.Client.Main.CityMapControl.ff = null;
		}

        /// <summary>
        /// Returns the help URL for DocName from the common settings.
        /// </summary>
        public string CHelp(string DocName)
        {
            return ApplicationManager.Instance.CommonSettings.DocUrlHelp(DocName);
        }

        /// <summary>
        /// Escapes text for HTML content and quoted attributes; null gives an empty string.
        /// </summary>
        internal static string HtmlText(string value)
        {
            if (value == null)
                return "";
            // & is replaced first; done last, it would turn the &lt; made for < into &amp;lt;.
            // Example: A&B<C> becomes A&amp;B&lt;C&gt;.
            return value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;").Replace("'", "&#39;");
        }
	}
}
