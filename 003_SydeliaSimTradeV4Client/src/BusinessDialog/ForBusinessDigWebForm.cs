/*
 * Hosts a web page in a browser control for submitting one kind of trade business, chosen by
 * BusinessType "1" to "9", for a contract. The contract's fields and the chosen danju documents
 * are kept in an XML document, which an XSLT renders into the page. The public methods drive it:
 * btnSelect_Click sets BusinessID, btnAdd_Click and btnRemove_Click change the danju children of
 * doc, and BusinessTreatment runs the matching check method. A check that passes builds C0107,
 * sets sessionState to false, disables the browser and starts the session. Session_Started_Async
 * then sends the credentials, case 34310 sends the business request, and the business reply syncs
 * local tables, shows a result, re-enables the browser, sets sessionState back to true and closes
 * the session.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using AxSHDocVw;
using mshtml;

namespace Sydelia.SimTradeV4.Client.BusinessDialog
{
	/// <summary>
	/// All state lives in instance fields shared by the page-facing methods and the session
	/// handlers. The same session object is started by each successful check method and closed by
	/// each reply case.
	/// </summary>
	public class ForBusinessDigWebForm : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		/// <summary>
		/// Fills the whole form; ControlWebBrowser disables it while a request is in flight, and a
		/// reply case or a failed login enables it again.
		/// </summary>
		private AxSHDocVw.AxWebBrowser axWebBrowser1;

		/// <summary>
		/// Data access used for the contract row (GetBusinessOfUser) and for the extra lookups
		/// GetC02User and IsExistsDoc.
		/// </summary>
		ForBusinessClass forbusinessclass=new ForBusinessClass();
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components=null;

		/// <summary>
		/// Signature used to queue SessionMessageReceivedHandler onto the form's thread through
		/// BeginInvoke.
		/// </summary>
		private delegate void SessionMessageReceivedDelegate(Sydelia.March.SessionEventArgs e);

		/// <summary>
		/// 会话对象。
		/// </summary>
		private Sydelia.March.ISession session=null;

		/// <summary>
		/// 连接成功还是失败
		/// </summary>
		private bool sessionState=true;
		

		/// <summary>
		/// XML文档。
		/// </summary>
		public System.Xml.XmlDocument doc=new System.Xml.XmlDocument();

		/// <summary>
		/// Help topic key passed to OpenBaike by help(). It is set in ForBusinessDigWebForm_Load
		/// and stays null when BusinessType is outside "1" to "9".
		/// </summary>
		private string Help_url;

		/// <summary>
		/// Filled from the logged-in account only by the three-argument constructor; the
		/// parameterless constructor leaves it empty.
		/// </summary>
		public string UsersID="";
		public string AgenciesID="";
		/// <summary>
		/// Empty until btnSelect_Click picks a contract, and every check method stops with a
		/// message while it is empty.
		/// </summary>
		public string BusinessID="";
		/// <summary>
		/// Semicolon-separated list of "doccode,id,seqno" triples, rebuilt from the danju elements
		/// by seven of the nine check methods and sent in the requests for types 1 to 5, 8 and 9.
		/// Example: danju elements with M0005 5, id P1, M0004 1 and then M0005 19, id P2, M0004 2
		/// give "5,P1,1;19,P2,2".
		/// </summary>
		private string C0107="";
		/// <summary>
		/// Filled by ZuChuan just before the session starts and sent as String3 of the type-5
		/// request.
		/// </summary>
		private string ShippingCompaniesStr="";
		/// <summary>
		/// Copy of the contract's M0139 saved by ZuChuan. The 34566 reply shows message 107 when it
		/// is "1" and message 127 otherwise.
		/// </summary>
		private  string cM0139="1";

		/// <summary>
		/// DialogType picks the XSLT file in OnLoad. BusinessType picks the header image, the help
		/// key, the check method and the request message.
		/// </summary>
		private string DialogType="0";
		private string BusinessType="0";
		/// <summary>
		/// Header image name passed to the XSLT as the ImgTopFileName parameter.
		/// </summary>
		private string ImgTopFileName="";

		/// <summary>
		/// Set from fM0127 by QuTiHuoDan. The 34582 reply shows message 120 when it is 0 and
		/// message 121 otherwise. A value that fails int.Parse leaves the previous value in place.
		/// </summary>
		private int iM0127=0;

		/// <summary>
		/// Builds the controls only: no session is created and no XML is loaded into doc.
		/// </summary>
		public ForBusinessDigWebForm()
		{
			InitializeComponent();
		}
		/// <summary>
		/// The session handlers are wired before any Start call. doc gets a Root element with one
		/// empty child per contract field, which OnLoad fills.
		/// </summary>
		public ForBusinessDigWebForm(string agenciesid,string dialogtype,string businesstype)
		{
			// Taken before InitializeComponent, so the account must already be logged in when the
			// form is built.
			UsersID=Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Account.Username;
			AgenciesID=agenciesid;
			DialogType=dialogtype;
			BusinessType=businesstype;
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// One session per form, created from the application's Connectivity settings. It is
			// not started here; the check methods start it.
			session=Sydelia.March.Utility.SessionFactory.CreateSession(Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Connectivity);

			session.Closed+=new Sydelia.March.SessionEventHandler(this.Session_Closed_Async);
			session.ExceptionCaught+=new Sydelia.March.ExceptionEventHandler(this.Session_ExceptionCaught_Async);
			// MessageReceived is the only handler that moves work onto the form's thread. The
			// other handlers only send on the session or call ApplicationManager.Exit.
			session.MessageReceived+=new Sydelia.March.SessionEventHandler(this.Session_MessageReceived_Async);
			session.Started+=new Sydelia.March.SessionEventHandler(this.Session_Started_Async);

			//初始化doc
			string strDoc = String.Format(@"<{0}><{1}/><{2}/><{3}/><{4}/><{5}/><{6}/><{7}/><{8}/><{9}/><{10}/></{0}>","Root","M0101","M0102","M0111","M0103","M0104","M0107","M0109","M0110","M0108","A1504");
			// The resulting shape is <Root><M0101/><M0102/>…<A1504/></Root>. The check methods
			// query only danju elements, read as children of Root, so these field elements never
			// count as documents.
			doc.LoadXml(strDoc);

			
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

		/// <summary>
		/// Builds a fixed 924 by 618 dialog with the browser docked to fill it. The title is
		/// Chinese when UILanguage is "Default" and English for any other value. Load is hooked to
		/// pick the header image and help key.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ForBusinessDigWebForm));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(924, 618);
			this.axWebBrowser1.TabIndex = 1;
			// 
			// ForBusinessDigWebForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(924, 618);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ForBusinessDigWebForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			string dtString=Sydelia.SimTradeV4.Client.ApplicationManager.Instance.CommonSettings.UILanguage;
			if (dtString=="Default")
			{
				this.Text = "业务办理";
			}
			else
			{
				this.Text = "Business Management";
			}
			this.Load += new System.EventHandler(this.ForBusinessDigWebForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#region 接收消息
		/// <summary>
		/// Runs once session.Start succeeds. It sends message 34309 carrying the account username
		/// and password; the login reply is handled by case 34310 in SessionMessageReceivedHandler.
		/// A failing send ends the application through Exit.
		/// </summary>
		private void Session_Started_Async(object sender,Sydelia.March.SessionEventArgs e)
		{
			try
			{
				Sydelia.March.Message.Binary.CommonMessage m=new Sydelia.March.Message.Binary.CommonMessage(34309);
				m.String0=Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Account.Username;
				m.String1=Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Account.Password;
				// Sent on the session that raised Started, taken from the event arguments.
				e.Session.Send(m);
			}
			catch(Exception ex)
			{
				Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(ex);
			}
		}
		//会话关闭事件处理函数。
		private void Session_Closed_Async(object sender,Sydelia.March.SessionEventArgs e)
		{
			try
			{
				// sessionState is false only between a check method starting the session and a
				// reply case setting it back to true. A close in that window, with no reply
				// handled, ends the application with "连接失败5!". Closes made by the reply cases pass
				// silently.
				if(!sessionState)
				{
					Exception ex=new Exception("连接失败5!");
					Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(ex);
				}
			}
			catch(Exception ex)
			{
				Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(ex);
			}
		}
		/// <summary>
		/// Any exception the session reports ends the application with its cause.
		/// </summary>
		private void Session_ExceptionCaught_Async(object sender,Sydelia.March.ExceptionEventArgs e)
		{
			Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(e.Cause);
		}

		/// <summary>
		/// Runs on the form's thread. Case 34310 sends, on success, the request chosen by
		/// BusinessType and built from the form's fields. Each other case handles a business reply:
		/// it syncs local tables on success, shows a message, re-enables the browser, sets
		/// sessionState to true and closes the session.
		/// </summary>
		private void SessionMessageReceivedHandler(Sydelia.March.SessionEventArgs   e)
		{
			try
			{
				Sydelia.March.Message.Binary.CommonMessage m=e.Message as Sydelia.March.Message.Binary.CommonMessage;
				switch(m.Id)
				{
					case 34310:
						// Int0 of 0 means the login succeeded. Otherwise a failure message is shown,
						// the browser is re-enabled and the session is closed.
						if (m.Int0==0)
						{
							// The field order differs by type: types 1 to 4 send UsersID,
							// AgenciesID, C0107 and BusinessID. Types 5 to 9 each use the layout
							// written out below.
							switch (BusinessType)
							{
								case "1":
									Sydelia.March.Message.Binary.CommonMessage A=new Sydelia.March.Message.Binary.CommonMessage(34567);
									A.String0=UsersID;
									A.String1=AgenciesID;
									A.String2=C0107;
									A.String3=BusinessID;
									session.Send(A);
									break;
								case "2":
									Sydelia.March.Message.Binary.CommonMessage B=new Sydelia.March.Message.Binary.CommonMessage(34569);
									B.String0=UsersID;
									B.String1=AgenciesID;
									B.String2=C0107;
									B.String3=BusinessID;
									session.Send(B);
									break;
								case "3":
									Sydelia.March.Message.Binary.CommonMessage M0339=new Sydelia.March.Message.Binary.CommonMessage(34585);
									M0339.String0=UsersID;
									M0339.String1=AgenciesID;
									M0339.String2=C0107;
									M0339.String3=BusinessID;
									session.Send(M0339);
									break;
								case "4":
									Sydelia.March.Message.Binary.CommonMessage C=new Sydelia.March.Message.Binary.CommonMessage(34577);
									C.String0=UsersID;
									C.String1=AgenciesID;
									C.String2=C0107;
									C.String3=BusinessID;
									session.Send(C);
									break;
								case "5":
									Sydelia.March.Message.Binary.CommonMessage D=new Sydelia.March.Message.Binary.CommonMessage(34565);
									D.String0=AgenciesID;
									// BusinessID must parse as an integer for type 5. A
									// FormatException reaches the outer catch and ends the
									// application.
									D.Int0=int.Parse(BusinessID);
									D.String1=C0107;
									D.String2=UsersID;
									D.String3=ShippingCompaniesStr;
									session.Send(D);
									break;
								case "6":
									Sydelia.March.Message.Binary.CommonMessage E=new Sydelia.March.Message.Binary.CommonMessage(34579);
									E.String0=UsersID;
									E.String1=BusinessID;
									session.Send(E);
									break;
								case "7"://取提货单
									Sydelia.March.Message.Binary.CommonMessage CM=new Sydelia.March.Message.Binary.CommonMessage(34581);
									CM.String0=UsersID;
									CM.String1=BusinessID;
									CM.String2=AgenciesID;
									// C0107 is not sent for types 6 and 7, and QuTiDan and
									// QuTiHuoDan do not rebuild it.
									session.Send(CM);									break;
								case "8"://支付运费
									Sydelia.March.Message.Binary.CommonMessage C080403=new Sydelia.March.Message.Binary.CommonMessage(33353);
									C080403.String0=UsersID;
									C080403.String1=AgenciesID;
									C080403.String2=BusinessID;
									C080403.String3=C0107;
									session.Send(C080403);
									break;
								case "9"://索赔
									Sydelia.March.Message.Binary.CommonMessage C080603=new Sydelia.March.Message.Binary.CommonMessage(33363);
									C080603.String0=UsersID;
									C080603.String1=AgenciesID;
									C080603.String2=BusinessID;
									C080603.String3=C0107;
									session.Send(C080603);
									break;
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("登录失败！",0);
							this.ControlWebBrowser(axWebBrowser1,true);
							// Setting sessionState to true before Close keeps Session_Closed_Async
							// from exiting the application on this expected close. The same order
							// is used in every reply case below.
							sessionState=true;
							session.Close();
						}
						break;
					case 34568:
						// When Int0 is 0, tables M01, M00 and R01 are synced, and the browser is
						// re-enabled only when Sync returns true. For any other Int0, String0
						// holds the text that is shown. The session is closed in both branches.
						if(m.Int0==0)
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01", "M00", "R01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","204",99);
								this.ControlWebBrowser(axWebBrowser1,true);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
							this.ControlWebBrowser(axWebBrowser1,true);
						}
						sessionState=true;
						session.Close();
						break;

					case 34592:
						// Same pattern as 34568, syncing M01, A04 and R01.
						if (m.Int0==0)//成功
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","A04","R01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X10","103",99);
								this.ControlWebBrowser(axWebBrowser1,true);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
							this.ControlWebBrowser(axWebBrowser1,true);
						}
						sessionState=true;
						session.Close();

						break;

					case 34576:
						// Same pattern as 34568, with the same three tables and message 210.
						if(m.Int0==0)//成功
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","M00","R01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","210",99);
								this.ControlWebBrowser(axWebBrowser1,true);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
							this.ControlWebBrowser(axWebBrowser1,true);
						}
						sessionState=true;
						session.Close();
						break;
					case 34578:
						// Same pattern as 34568, syncing five tables: M01, A08, A09, R01 and A04.
						if(m.Int0==0)//成功
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","A08","A09","R01","A04"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","215",99);
								this.ControlWebBrowser(axWebBrowser1,true);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
							this.ControlWebBrowser(axWebBrowser1,true);
						}
						sessionState=true;
						session.Close();
						break;
					case 34566://租船
						// From here on, the browser is re-enabled after the branch whatever Sync
						// returns. The success message depends on cM0139, saved by ZuChuan.
						if(m.Int0==0)
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","M00","R01"))
							{
								if(cM0139=="1")
								{
									Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","107",99);
								}
								else
								{
									Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","127",99);
								}
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
						}
						this.ControlWebBrowser(axWebBrowser1,true);
						sessionState=true;
						session.Close();
						break;

						//────────────────────取提单────────────────────────
					case 34580:
						// Same pattern as 34566, with a single success message.
						if(m.Int0==0)
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","M00","R01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","116",99);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
						}
						this.ControlWebBrowser(axWebBrowser1,true);
						sessionState=true;
						session.Close();
						break;
						//─────────取提货单──────────────────
					case 34582://取提货单
						// The success message depends on iM0127, saved by QuTiHuoDan: 0 gives
						// message 120, anything else gives message 121.
						if(m.Int0==0)
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","M00","R01"))
							{
								if(iM0127==0)
								{
									Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","120",99);
								}
								else
								{
									Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","121",99);
								}
							}

						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
						}
						this.ControlWebBrowser(axWebBrowser1,true);
						sessionState=true;
						session.Close();
						break;

						//-────────支付运费───────────
					case 33360:
						// This reply carries its status in String0, not Int0. "0" syncs seven
						// tables, "1" shows message 814, and any other value shows a generic retry
						// text.
						if(m.String0=="0")
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01","M00","A04","A09","A10","A08","R01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","815",99);
							}
						}
						else if (m.String0=="1")
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","814",1);
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("支付运费失败，请重新支付！",1);							
						}
						this.ControlWebBrowser(axWebBrowser1,true);
						sessionState=true;
						session.Close();
						break;
						//索赔
					case 33364:
						// Only table M01 is synced for this reply.
						if(m.Int0==0)
						{
							Sydelia.SimTradeV4.Client.Common.SyncTablesHelper syn=new Sydelia.SimTradeV4.Client.Common.SyncTablesHelper();
							if(syn.Sync("M01"))
							{
								Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X4","204",99);
							}
						}
						else
						{
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(m.String0,1);
						}
						this.ControlWebBrowser(axWebBrowser1,true);
						sessionState=true;
						session.Close();
						break;
				}
			}
			catch(Exception ex)
			{
				Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(ex);
			}

		}
		//消息处理函数。
		private void Session_MessageReceived_Async(object sender,Sydelia.March.SessionEventArgs e)
		{
			try
			{
				// BeginInvoke queues the handler and returns at once. The handler then runs on the
				// form's thread, where it may touch the browser control and open message forms.
				SessionMessageReceivedDelegate d=new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
				this.BeginInvoke(d,new object[]{e});
			}
			catch(Exception ex)
			{
				Sydelia.SimTradeV4.Client.ApplicationManager.Instance.Exit(ex);
			}
		}
		#endregion
		//浏览器初始化事件处理函数。
		private void ForBusinessDigWebForm_Load(object sender, System.EventArgs e)
		{
			// Loads the host page first. The switch below only sets fields, which OnLoad and
			// help() read.
			this.InitializeWebControl(this,axWebBrowser1,"html-ForBusinessDig.html");

			// Types outside "1" to "9" leave ImgTopFileName empty and Help_url null.
			switch (BusinessType)
			{
				case "1":
					ImgTopFileName="images-map-yewu-t_029.gif";
					Help_url="出口报关常见问题";
					break;
				case "2":
					ImgTopFileName="images-map-yewu-t_030.gif";
					Help_url="进口报关常见问题";
					break;
				case "3":
					ImgTopFileName="images-map-yewu-t_037.gif";
					Help_url="申请出口退税常见问题";
					break;
				case "4":
					ImgTopFileName="images-map-yewu-t_031.gif";
					Help_url="进口缴税常见问题";
					break;
				case "5":
					ImgTopFileName="images-map-yewu-t_021.gif";
					Help_url="订舱常见问题";
					break;
				case "6":
					ImgTopFileName="images-map-yewu-t_022.gif";
					Help_url="取提单常见问题";
					break;
				case "7":
					ImgTopFileName="images-map-yewu-t_023.gif";
					Help_url="取提货单常见问题";
					break;
				case "8":
					ImgTopFileName="images-map-yewu-t_012.gif";
					Help_url="支付运费常见问题";
					break;
				case "9":
					ImgTopFileName="images-map-yewu-t_015.gif";
					Help_url="索赔常见问题";
					break;
			}

		}
		//网页加载事件处理函数。
		public void OnLoad()
		{
			//获取对象
			System.Xml.XmlNode root=doc.DocumentElement;
			//静态处理
			root.SelectSingleNode("M0111").InnerText="";
			// Together with the line above, every field except M0101 and M0102 is reset, so a
			// contract with no data row renders blank instead of showing old values.
			root.SelectSingleNode("M0103").InnerText="";
			root.SelectSingleNode("M0104").InnerText="";
			root.SelectSingleNode("M0107").InnerText="";
			root.SelectSingleNode("M0109").InnerText="";
			root.SelectSingleNode("M0110").InnerText="";
			root.SelectSingleNode("M0108").InnerText="";
			root.SelectSingleNode("A1504").InnerText="";

			//获取数据
			string strM0159="";
			// Fields come from the first row of GetBusinessOfUser for the current contract. With
			// no contract or no row they stay empty, and strM0159 stays "" when passed to
			// GetUserImageName.
			if(!BusinessID.Equals(""))
			{
				System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);
				if(ds.Tables[0].Rows.Count>0)
				{
					// Each column name matches an XML element name. M0159 is the exception: it
					// feeds only the user image name.
					root.SelectSingleNode("M0111").InnerText=ds.Tables[0].Rows[0]["M0111"].ToString();
					root.SelectSingleNode("M0103").InnerText=ds.Tables[0].Rows[0]["M0103"].ToString();
					root.SelectSingleNode("M0104").InnerText=ds.Tables[0].Rows[0]["M0104"].ToString();
					root.SelectSingleNode("M0107").InnerText=ds.Tables[0].Rows[0]["M0107"].ToString();
					root.SelectSingleNode("M0109").InnerText=ds.Tables[0].Rows[0]["M0109"].ToString();
					root.SelectSingleNode("M0110").InnerText=ds.Tables[0].Rows[0]["M0110"].ToString();
					root.SelectSingleNode("M0108").InnerText=ds.Tables[0].Rows[0]["M0108"].ToString();
					root.SelectSingleNode("A1504").InnerText=ds.Tables[0].Rows[0]["A1504"].ToString();

					strM0159=ds.Tables[0].Rows[0]["M0159"].ToString();

				}
			}		


			//获取html-object
			mshtml.HTMLDocument htmlDoc=(mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLWindow2 win2=htmlDoc.parentWindow; 

			//填充区域
			mshtml.IHTMLElement item=htmlDoc.getElementById("content");

			// Example: DialogType "0" selects html-ForBusinessDig-0.xslt. The output replaces the
			// inner HTML of the page's content element, and the two parameters are passed as
			// "name,value" strings.
			string xsltName=string.Format(@"html-ForBusinessDig-{0}.xslt" ,DialogType);
			item.innerHTML=Sydelia.SimTradeV4.Client.Utility.XsltReader.TransformWithPage(
				doc.InnerXml, xsltName, 
				new string[] { 
					string.Format("ImgTopFileName,{0}",ImgTopFileName),
					string.Format("ImgUseFileName,{0}",Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.GetUserImageName(strM0159))

				});
		}

		/// <summary>
		/// Opens the contract picker. Choosing a contract other than the current one switches
		/// BusinessID, drops every danju element from doc and reloads the page. Cancelling or
		/// choosing the same contract changes nothing.
		/// </summary>
		public void btnSelect_Click()
		{
			Sydelia.SimTradeV4.Client.Bank.SelectHeTong s=new Sydelia.SimTradeV4.Client.Bank.SelectHeTong();
			DialogResult dr=s.ShowDialog();
			if(dr==DialogResult.OK)
			{
				if(!s.M0102.Equals(BusinessID))
				{
					BusinessID=s.M0102;	
					//清空单据
					System.Xml.XmlNode root=doc.DocumentElement;
					System.Xml.XmlNodeList node=root.SelectNodes("danju");
					// Removal runs from the last danju to the first.
					for(int i=node.Count-1;i>-1;i--)
					{
						root.RemoveChild(node[i]);
					}
					object o=null;
					// Reloads the hosted page after doc has changed.
					axWebBrowser1.Refresh2(ref o);
				}
			}
		}
		/// <summary>
		/// Collects the M0002 child text of each danju, last to first, into a ";"-terminated list.
		/// Example: danju elements with M0002 "A" then "B" give "B;A;". Without a contract, only
		/// message 120 is shown.
		/// </summary>
		public void btnAdd_Click()
		{
			string str="";
			System.Xml.XmlNode root=doc.DocumentElement;
			System.Xml.XmlNodeList node=root.SelectNodes("danju");
			for(int i=node.Count-1;i>-1;i--)
			{
				str=str+((System.Xml.XmlNode)node[i]["M0002"]).InnerText+";";
			}
			if(!BusinessID.Equals(""))
			{
				// doc and the list of numbers already present go to SelectDanJu. The page is
				// reloaded only when the dialog returns OK.
				Sydelia.SimTradeV4.Client.Bank.SelectDanJu s=new Sydelia.SimTradeV4.Client.Bank.SelectDanJu(doc,UsersID,BusinessID,str);
				DialogResult dr=s.ShowDialog();
				if(dr==DialogResult.OK)
				{
					object o=null;
					axWebBrowser1.Refresh2(ref o);
				}
			}
			else
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
			}
		}
		public void btnRemove_Click(string strM0001,string strM0002)
		{
			//单据票号
			string M0002=(!(strM0002==null)) ? strM0002 : "";

			// A null or empty document number shows message 121 and changes nothing.
			if(M0002.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","121",50);
				return;
			}
			//获取对象
			System.Xml.XmlNode root=doc.DocumentElement;
			// The search covers the whole document, but RemoveChild accepts only a direct child of
			// Root, so the matching danju must sit directly under Root. With no match, doc and the
			// page stay as they are.
			if (root.SelectSingleNode("//danju[@id='"+strM0002+"']")!=null)
			{
				//删除node
				root.RemoveChild(root.SelectSingleNode("//danju[@id='"+strM0002+"']"));
				//刷新
				object o=null;
				axWebBrowser1.Refresh2(ref o);
			}
		}
		public void btnMod_Click(string strM0001,string strM0002)
		{
			//取得单据票号
			string M0002=(!(strM0002==null)) ? strM0002 : "";
			//如果为空返回
			if(M0002.Equals(""))
			{
				// Only the empty check happens here. ShowM00 receives both values as passed, and
				// doc is not changed.
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","122",50);
				return;
			}
			Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation pzo=new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();
			pzo.ShowM00(strM0001,strM0002);
		}

		/// <summary>
		/// Dispatches on BusinessType to the check method that may start the session. Types outside
		/// "1" to "9" do nothing.
		/// </summary>
		public void BusinessTreatment(int i)
		{
			switch (BusinessType)
			{
				case "1":
					ExportDeclaration();	
					break;
				case "2":
					ImportDeclaration();
					break;
				case "3":
					ChuKouTuiShui();
					break;
				case "4":
					ImportTax();
					break;
				case "5":
					ZuChuan();
					break;
				case "6":
					QuTiDan();
					break;
				case "7":
					QuTiHuoDan();
					break;
				case "8":
					ZhiFuYunFei();
					break;
				case "9":
					SuoPei();
					break;
			}
		}
		/// <summary>
		/// 出口报关
		/// </summary>
		public void ExportDeclaration()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("请选择合同！",3);
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			// The check methods read Rows[0] directly, so they need GetBusinessOfUser to return a
			// row for the selected contract.
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);
			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();
			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();
			string IsAllDaiLi=ds.Tables[0].Rows[0]["M0106"].ToString().Trim();
			string M0129=ds.Tables[0].Rows[0]["M0129"].ToString().Trim();

			// Tests run in a fixed order: M0107, then the ReadString results for 21 and 22, then,
			// for M0106 "2" or "5", the result for 18. The first failing test decides the message,
			// and nothing is sent.
			if(M0107.Equals("1"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","203",0);
				return;
			}
			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,21).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","201",0);
				return;
			}
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,22).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","202",0);
				return;
			}
			if(IsAllDaiLi.Equals("2") || IsAllDaiLi.Equals("5"))
			{
				if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,18).Equals("Y"))
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","608",0);
					return;
				}
			}

			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;

			Sydelia.SimTradeV4.Client.CheckDocFolder.PublicFunction pf=new Sydelia.SimTradeV4.Client.CheckDocFolder.PublicFunction();
			// needDoc64 is true only when B0418 has more than 10 characters and its eleventh is
			// "Y"; the length test keeps Substring(10,1) in range. Example: "NNNNNNNNNNY" gives
			// true, while any 10-character value gives false.
			string B0418=pf.GetHeTongB0418(UsersID,BusinessID);
			bool needDoc64=false;
			if(B0418.Length>10 && B0418.Substring(10,1).Equals("Y"))
			{
				needDoc64=true;
			}

			// Each branch makes two checks. First, every required code must be present; then no
			// danju may carry a code outside the allowed set. When needDoc64 is false, a 64
			// document is still accepted, because the exclusion list names it.
			if(M0139.Equals("1"))
			{
				if( root.SelectSingleNode("//danju[@M0005='5']")==null  ||//装箱单
					root.SelectSingleNode("//danju[@M0005='19']")==null ||//报检单
					root.SelectSingleNode("//danju[@M0005='21']")==null ||//发票
					needDoc64 && root.SelectSingleNode("//danju[@M0005='64']")==null)

				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","205",1);
					return;
				}
				else{
					if(root.SelectSingleNode("//danju[@M0005!='19' and @M0005!='21' and @M0005!='64' and @M0005!='5'  ]")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","205",1);
						return;
					}
				}

			}
			else//： 代理（报检 报关 报验）
			{
				// When M0139 is not "1", code 69 is also required and is added to the allowed set.
				if( root.SelectSingleNode("//danju[@M0005='5']")==null  ||//装箱单
					root.SelectSingleNode("//danju[@M0005='19']")==null ||//报检单
					root.SelectSingleNode("//danju[@M0005='21']")==null ||//发票
					needDoc64 && root.SelectSingleNode("//danju[@M0005='64']")==null ||
					root.SelectSingleNode("//danju[@M0005='69']")==null)//申请出口许可
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","205",1);
					return;
				}
				else//每个单据都有效性
				{
					if(root.SelectSingleNode("//danju[@M0005!='19' and @M0005!='21' and @M0005!='64' and @M0005!='5'   and @M0005!='69']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","205",1);
						return;
					}

				}
			}
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

			
			string errmsg="";//错误时供提示的字段
			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			C0107="";
			// Walks the danju elements in document order, building C0107 and running CheckDocM on
			// each. Each document whose rec[0] is not "0" adds its danjuName text to errmsg, so
			// all failing names are listed together, comma-separated, before "填写错误！".
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");
				
				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}
				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			// sessionState goes false before Start, so a close before any reply ends the
			// application. The browser stays disabled until a reply case or a failed login
			// re-enables it.
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 进口报关
		/// </summary>
		public void ImportDeclaration()
		{
			// Unlike ExportDeclaration, a missing contract shows only message 120.
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();
			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();
			string fM0127=ds.Tables[0].Rows[0]["fM0127"].ToString().Trim();
			string M0129=ds.Tables[0].Rows[0]["M0129"].ToString().Trim();

			if(M0107.Equals("2"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","206",0);
				return;
			}
			// An M0129 containing "A" adds a check: ReadString 42 must be "Y", and fM0127, read
			// through StrToInt, must not be above 0.
			if(M0129.IndexOf("A")>=0)//代理进口
			{
				if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,42).Equals("Y") || Sydelia.SimTradeV4.Client.CheckDocFolder.JudgeFunction.StrToInt(fM0127)>0)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","207",0);
					return;
				}
			}
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,43).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","208",0);
				return;
			}
			
			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			
			// With M0139 "1", codes 6, 7, 21, 19 and 41 are required and allowed. Otherwise 41 is
			// replaced by 73 and 69. Both the presence check and the extra-code check apply.
			if(M0139.Equals("1"))
			{
				if(root.SelectSingleNode("//danju[@M0005='6']")==null ||//入货物通知书
					root.SelectSingleNode("//danju[@M0005='7']")==null  ||//质化检单
					root.SelectSingleNode("//danju[@M0005='21']")==null ||//发票
					root.SelectSingleNode("//danju[@M0005='19']")==null ||//报检单
					root.SelectSingleNode("//danju[@M0005='41']")==null
					)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","209",1);
					return;
				}
					//每个单据都有效性
				else{
					if(root.SelectSingleNode("//danju[@M0005!='6'  and @M0005!='7' and @M0005!='21' and @M0005!='19' and @M0005!='41']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","209",1);
						return;
					}
				}
				
			}
			else//： 代理（报检 报关 报验）
			{
				//报检报关----------------------------------
				if(root.SelectSingleNode("//danju[@M0005='6']")==null ||//入货物通知书
					root.SelectSingleNode("//danju[@M0005='7']")==null   ||//质化检单
					root.SelectSingleNode("//danju[@M0005='21']")==null  ||//发票
					root.SelectSingleNode("//danju[@M0005='19']")==null  ||//报检单
					root.SelectSingleNode("//danju[@M0005='73']")==null  ||
					root.SelectSingleNode("//danju[@M0005='69']")==null
					
					)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","209",1);
					return;
				}
					//每个单据都有效性
				else{
					if(root.SelectSingleNode("//danju[@M0005!='6'  and @M0005!='7' and @M0005!='21' and @M0005!='19' and @M0005!='73' and @M0005!='69']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","209",1);
						return;
					}
				}
			}
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

		
			string errmsg="";//错误时供提示的字段

			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");
				
				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}
				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			// The same hand-off as ExportDeclaration: sessionState false, browser disabled,
			// session started.
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 出口退税
		/// </summary>
		public void ChuKouTuiShui()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();
			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();


			// The order is: M0107 not "1", ReadString 32 "Y", ReadString 33 not yet "Y", then the
			// GetC02User lookup below.
			if(M0107.Equals("1"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X10","100",0);
				return;
			}

			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,32).Equals("Y"))
			{
				//国际收支网上申报
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("请先办理国际收支网上申报。",3);
				return;
			}
			//已经办理退税，不能重复申请
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,33).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X10","102",0);
				return;
			}
			//国际收支网上申报通过才能办理退税
			System.Data.DataSet dsdoc=forbusinessclass.GetC02User(UsersID,BusinessID,"1808");
			if(dsdoc.Tables[0].Rows.Count==0)
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("您的国际收支网上申报还未通过审核，请审核通过后再办理退税。",3);
				return;
			}

			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;

			// Codes 19 and 81 are both required, and no other code is accepted.
			if(root.SelectSingleNode("//danju[@M0005='19']")==null   ||//报检单
				root.SelectSingleNode("//danju[@M0005='81']")==null)  //国际收支网上申报
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X10","104",1);
				return;
			}
				//每个单据都有效性
			else{
				if(root.SelectSingleNode("//danju[@M0005!='19' and @M0005!='81']")!=null)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X10","104",1);
					return;
				}
			}
			
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

		
			string errmsg="";//错误时供提示的字段

			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");

				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}

				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 进口缴税
		/// </summary>
		public void ImportTax()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();

			// The IsExistsDoc result for 91 decides the required set below. With a row, the set is
			// 82, 83 and 91. Without one, only 82 and 83 are required, and a 91 document is
			// rejected as an extra code.
			System.Data.DataSet DSdoc=forbusinessclass.IsExistsDoc(UsersID,BusinessID,"91");
			
			// M0107 "2" is rejected, ReadString 43 must be "Y" and ReadString 44 must not be.
			if(M0107.Equals("2"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","206",0);
				return;
			}
			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,43).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","211",0);
				return;
			}
			//已经办理进口缴税，不能重复申请
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,44).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","212",0);
				return;
			}
			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			if(DSdoc.Tables[0].Rows.Count>0)
			{
				if(root.SelectSingleNode("//danju[@M0005='82']")==null ||//显示“税款支付书”必须办过。
					root.SelectSingleNode("//danju[@M0005='83']")==null ||//“进口付汇证明”必须办过
					root.SelectSingleNode("//danju[@M0005='91']")==null)//“关（海）税库银电子横幅联系统专用缴税凭证”必须办过
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","213",1);
					return;
				}
					//每个单据都有效性
				else{
					if(root.SelectSingleNode("//danju[@M0005!='82' and @M0005!='83' and @M0005!='91']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","213",1);
						return;
					}
				}
			}
			else
			{
				if(root.SelectSingleNode("//danju[@M0005='82']")==null ||//显示“税款支付书”必须办过。
					root.SelectSingleNode("//danju[@M0005='83']")==null)//“进口付汇证明”必须办过
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","213",1);
					return;
				}
					//每个单据都有效性
				else{
					if(root.SelectSingleNode("//danju[@M0005!='82' and @M0005!='83']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X13","213",1);
						return;
					}
				}
			}
			// This step starts the session without per-document CheckDocM validation.
			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			// C0107 is still rebuilt here, because the type-4 request sends it.
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");

				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}
			}
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 租船
		/// </summary>
		public void ZuChuan()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0105=ds.Tables[0].Rows[0]["M0105"].ToString().Trim();
			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();
			string IsAllDaiLi=ds.Tables[0].Rows[0]["M0106"].ToString().Trim();
			// Saved before any check, so the 34566 reply can choose its message once the session,
			// started only after all checks pass, answers.
			cM0139=M0139;

			

			//是否办理报检
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,5)!="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","104",0);
				return;
			}
			//是否办理进口报关
			if(M0105.Equals("1") && Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,10)!="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","105",0);
				return;
			}
			
			//取得运输公司
			if(IsAllDaiLi.Equals("1") || IsAllDaiLi.Equals("4"))
			{
				System.Data.DataSet dssgs=forbusinessclass.GetC02User(UsersID,BusinessID,"50");
				if(dssgs.Tables[0].Rows.Count==0)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("进口商还未指定运输公司。",3);
					return;
				}
			}
			//用作我方所的 定金通知单 必须已经办理
			if(M0105.Equals("7") && ! Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,30).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("请收到定金后再订舱。",3);
				return;
			}
			//是否已经办理租船
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,11)=="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","106",0);
				return;
			}

			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			// With M0139 "1", codes 19, 21 and 65 are all required. Otherwise only 67 is required,
			// and 19 and 21 are accepted alongside it.
			if(M0139.Equals("1")) 
			{
				if(root.SelectSingleNode("//danju[@M0005='19']")==null  ||//报检单
					root.SelectSingleNode("//danju[@M0005='21']")==null ||//发票
					root.SelectSingleNode("//danju[@M0005='65']")==null)//租船
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","108",0);
					return;
				}
				else{
					if(root.SelectSingleNode("//danju[@M0005!='19' and @M0005!='21' and @M0005!='65']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","108",0);
						return;
					}
				}
			}
			else
			{
				if(  root.SelectSingleNode("//danju[@M0005='67']")==null)//订舱委托书
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","109",0);
					return;
				}
				else{
					if(root.SelectSingleNode("//danju[@M0005!='19' and @M0005!='21' and @M0005!='67']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","109",0);
						return;
					}
				}
			}
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

			
			string errmsg="";//错误时供提示的字段
			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			string UserID=UsersID;
			string M0002="";//定舱委托书编号
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");

				//获取定舱委托书编号
				if(doccode=="65")
				{
					M0002=m00id;
				}
				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}

				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			// Computed only after every document check has passed, just before the session starts.
			ShippingCompaniesStr=Sydelia.SimTradeV4.Client.DocCheck.ShipCompanie.GetShippingCompaniesStr(UserID,M0002);
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 取提单
		/// </summary>
		public void QuTiDan()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();

			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();
			// Needs M0107 "2", ReadString 12 and 24 both "Y", M0139 not "2", and ReadString 25 not
			// yet "Y".
			if(!M0107.Equals("2"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","110",0);
				return;
			}
			//是否已经办理报关
			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,12).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","111",0);
				return;
			}
			//是否完成租船
			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,24).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","112",0);
				return;
			}
			if(M0139.Equals("2"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","113",0);
				return;
			}
			//是否已经办理取提单
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,25)=="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","114",0);
				return;
			}

			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			// Exactly one code, 16, is accepted. No CheckDocM run and no C0107 rebuild take place
			// for this type.
			if(root.SelectSingleNode("//danju[@M0005='16']")==null)//出货通知单
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","115",1);
				return;
			}
			else{
				if(root.SelectSingleNode("//danju[@M0005!='16']")!=null)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","115",1);
					return;
				}
			}
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 取提货单
		/// </summary>
		public void QuTiHuoDan()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);

			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();

			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();

			string fM0127=ds.Tables[0].Rows[0]["fM0127"].ToString().Trim();
			// A non-numeric fM0127 is ignored, and iM0127 keeps its previous value, which is 0 on
			// a fresh form.
			try
			{
				iM0127=int.Parse(fM0127);
			}
			catch
			{
			}
			// Requires M0107 "1", ReadString 38 "Y" and ReadString 39 not yet "Y".
			if(!M0107.Equals("1"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","117",0);
				return;
			}
			//是否已经办理上交放行单
			if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,38).Equals("Y"))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","118",0);
				return;
			}
			//是否已经办理取提货单
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,39)=="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","119",0);
				return;
			}

			//进出口必须要生成的单证
			if (M0139.Equals("1")) 
			{
				System.Xml.XmlNode root=doc.DocumentElement;
				if(root.SelectSingleNode("//danju[@M0005='1']")==null)//提货单
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","115",1);
					return;
				}
					//每个单据都有效性
				else{
					if(root.SelectSingleNode("//danju[@M0005!='1']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X11","115",1);
						return;
					}
				}	
			}
			
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 支付运费
		/// </summary>
		public void ZhiFuYunFei()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);
			string M0106=ds.Tables[0].Rows[0]["M0106"].ToString().Trim();
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();
			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string M0139=ds.Tables[0].Rows[0]["M0139"].ToString().Trim();

			// M0107 "2" rejects M0106 "1" or "4" and needs ReadString 24. M0107 "1" requires M0106
			// "1" or "4" and needs ReadString 38. Other M0107 values skip both pairs of checks.
			if(M0107.Equals("2"))
			{
				if((M0106.Equals("1")) || (M0106.Equals("4")))
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","807",1);
					return;	
				}
			}
			//出口企业不能代理，必须由出口企业支付运费
			if(M0107.Equals("1"))
			{
				if(!M0106.Equals("1") && !M0106.Equals("4"))
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","808",1);
					return;
				}
			}
			//进口企业必须在以办理取提单的情况下才能支付运费
			if (M0107.Equals("2"))
			{
				if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,24).Equals("Y"))
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","809",1);
					return;
				}
			}
			//出口企业必须在以办理上交放行单的情况下才能支付运费
			if (M0107.Equals("1"))
			{
				if(!Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,38).Equals("Y"))
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","810",1);
					return;
				}
			}
		
			//是否已经支付运费
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,31)=="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","811",0);
				return;
			}

			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			// Both branches accept exactly codes 78 and 89, require both, and show the same
			// message 812.
			if(M0139.Equals("1"))
			{
				if(	root.SelectSingleNode("//danju[@M0005='89']")==null ||
					root.SelectSingleNode("//danju[@M0005='78']")==null)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","812",1);
					return;
				}
				else{
					if(root.SelectSingleNode("//danju[@M0005!='89' and @M0005!='78']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","812",1);
						return;
					}
				}
			}
			else
			{
				if(	root.SelectSingleNode("//danju[@M0005='78']")==null ||
					root.SelectSingleNode("//danju[@M0005='89']")==null )
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","812",1);
					return;
				}
				else{
					if(root.SelectSingleNode("//danju[@M0005!='78' and @M0005!='89']")!=null)
					{
						Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X8","812",1);
						return;
					}
				}
			}
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

		
			string errmsg="";//错误时供提示的字段
			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");

				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}
				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}
		/// <summary>
		/// 索赔
		/// </summary>
		public void SuoPei()
		{
			if(BusinessID.Equals(""))
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1","120",50);
				return;
			}
			System.Data.DataSet ds=forbusinessclass.GetBusinessOfUser(UsersID,BusinessID);
			string M0107=ds.Tables[0].Rows[0]["M0107"].ToString().Trim();
			string M0108=ds.Tables[0].Rows[0]["M0108"].ToString().Trim();
			string fM0127=ds.Tables[0].Rows[0]["fM0127"].ToString().Trim();
			//是否已经办理索赔
			if(Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.ReadString(UsersID,BusinessID,M0108,40)=="Y")
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X4","202",0);
				return;
			}
			//进出口必须要生成的单证
			System.Xml.XmlNode root=doc.DocumentElement;
			if(root.SelectSingleNode("//danju[@M0005='92']")==null  ||//商检证
				root.SelectSingleNode("//danju[@M0005='54']")==null ||//商业发票
				root.SelectSingleNode("//danju[@M0005='26']")==null )//索赔清单
			{
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X4","203",0);
				return;
			}
			else{
				if(root.SelectSingleNode("//danju[@M0005!='92' and @M0005!='54' and @M0005!='26']")!=null)
				{
					Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm("X4","203",0);
					return;
				}
			}
			//---------------------------------
			//对单据进行逻辑校验
			Sydelia.SimTradeV4.Client.DocCheck.CheckDoc cud=new Sydelia.SimTradeV4.Client.DocCheck.CheckDoc();

		
			string errmsg="";//错误时供提示的字段
			System.Xml.XmlNodeList danjunodelist=root.SelectNodes("danju");
			C0107="";
			for(int i=0;i<danjunodelist.Count;i++)
			{
				System.Xml.XmlElement danju=(System.Xml.XmlElement)danjunodelist[i];
				string m00id=danju.GetAttribute("id");
				string doccode=danju.GetAttribute("M0005");
				string seqno=danju.GetAttribute("M0004");

				//组合C0107
				if(C0107.Equals(""))
				{
					C0107=doccode+ "," + m00id+ "," + seqno;
				}
				else
				{
					C0107=C0107+ ";" + doccode+ "," + m00id+ "," + seqno;
				}
				string[] rec=cud.CheckDocM(UsersID,m00id,"");
				if(!rec[0].Equals("0"))
				{
					if(errmsg.Equals(""))
					{
						errmsg=((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
					else
					{
						errmsg=errmsg+","+((System.Xml.XmlElement)((System.Xml.XmlNode)danju).SelectSingleNode("danjuName")).InnerText;
					}
				}
			}

			if(!errmsg.Equals(""))
			{
				errmsg+="填写错误！";
				Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(errmsg,3);
				return;
			}
			// The type-9 request sends the C0107 built above.
			sessionState=false;
			this.ControlWebBrowser(axWebBrowser1,false);
			session.Start();

		}

		/// <summary>
		/// Opens the Help_url key chosen during Load. With a BusinessType outside "1" to "9", it
		/// passes null.
		/// </summary>
		public void help()
		{
			string baikeRootPath=Sydelia.SimTradeV4.Client.ApplicationManager.Instance.CommonSettings.HelpUrl;
			string url=Help_url;

			Sydelia.SimTradeV4.Client.ApplicationManager.Instance.OpenBaike(url);
		}
	}
}
