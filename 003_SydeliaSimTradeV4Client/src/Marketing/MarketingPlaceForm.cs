/*
 * Runs a goods window whose page lives in an embedded browser; bBuy picks buy or sell mode.
 * OnPageLoad opens a listing session that logs in, requests the goods list, keeps the reply in
 * goodsListDataSet, renders it through XSLT and closes. Buy and Sell check the count against that
 * list, build buyMessage and open a new sessionBuy. That session logs in, sends the message and
 * handles the reply, calling SyncTablesHelper on success. Both sessions share hasPendingOperation,
 * which blocks new Buy or Sell calls while a reply is awaited.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using System.Globalization;
using System.Data.SqlClient;
using System.Data.OleDb;

using mshtml;
using SHDocVw;

using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.UI;


namespace Sydelia.SimTradeV4.Client.Marketing
{
	public class MarketingPlaceForm : WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser mainWebBrowser;
		/// <summary>
		/// Listing session opened by OnPageLoad. It carries the login and the goods-list request,
		/// then closes after the list reply.
		/// </summary>
		private ISession session;
		/// <summary>
		/// Session for one Buy or Sell. Each call creates a new one and overwrites this field.
		/// </summary>
		private ISession sessionBuy;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set while a sent request awaits its reply, and cleared by every reply or session close.
		/// Buy and Sell refuse to start while it is set.
		/// </summary>
		private bool hasPendingOperation = false;
	
		/// <summary>
		/// Goods list from the last list reply. Buy and Sell look rows up in its first table by
		/// B0702. It is null until a list arrives, and again after a failed parse.
		/// </summary>
		private System.Data.DataSet goodsListDataSet;
		/// <summary>
		/// Built by Buy or Sell and sent only after the buy session's login succeeds. It is kept in
		/// a field so that a confirmed repeat can resend it.
		/// </summary>
		private CommonMessage buyMessage;
		private string countryId;
		private string marketId;

		/// <summary>
		/// Name and unit from the last Buy call, used only in the confirmation text for a code 6
		/// reply.
		/// </summary>
		private string m_goodsName;
		private string m_goodsXSDW;
		private bool m_bBuy;
		public MarketingPlaceForm(string countryId,string marketId,bool bBuy)
		{
			InitializeComponent();
			// InitializeComponent has already set Text. The title set here replaces it, chosen by
			// mode and by whether UILanguage is "Default".
			m_bBuy = bBuy;
			if(m_bBuy)
			{
                String uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
                if (uiLanguage == "Default")
                {
                    this.Text = "国内工厂";
                }
                else
                {
                    this.Text = "Factory";
                }
			}
			else
			{
                String uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
                if (uiLanguage == "Default")
                {
                    this.Text = "国内市场";
                }
                else
                {
                    this.Text = "Market";
                }
			}
			this.countryId = countryId;
			this.marketId = marketId;
		}

		public void OnPageLoad()
		{
			// Handlers are attached before Start, so every event the session raises reaches this
			// form.
			session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			session.Closed += new SessionEventHandler(SessionClosed);
			session.ExceptionCaught += new ExceptionEventHandler(SessionExceptionCaught);
			session.MessageReceived += new SessionEventHandler(SessionMessageReceived);
			session.Started += new SessionEventHandler(SessionStarted);
			session.Start();
		}

		public void ShowGoods(string goodsId)
		{
			(new ShangPinZiLiaoForm(goodsId,m_bBuy,this)).Show();
		}

		public void Buy(string goodsId,string goodsCount,string goodsName,string xiaoshoudanwei)
		{
			// One request at a time: while a reply is awaited, the click is answered with a
			// message and ignored.
			if(hasPendingOperation)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "120", 50);
				return;
			}
			this.m_goodsName = goodsName;
			this.m_goodsXSDW = xiaoshoudanwei;
			float goodsCountNum;

			try
			{
				// The count parses as a long and widens to float, so "abc" or "1.5" fails here and
				// shows X14/100.
				goodsCountNum = long.Parse(goodsCount);
			}
			catch(Exception)
			{
				SimMessageWeb.ShowSimMessageWebForm("X14", "100", 0);
				return;
			}

			if(goodsCountNum<=0)
			{
				SimMessageWeb.ShowSimMessageWebForm("X14", "100", 0);
				return;
			}

            // Counts whose float value exceeds 2147483647, such as 3000000000, are rejected.
            if (goodsCountNum > 2147483647)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14","103",0);
				return;
			}
            float price;
			if(this.goodsListDataSet!=null && this.goodsListDataSet.Tables.Count>0)
			{
				// Single quotes in goodsId are doubled for the DataTable filter, so a'b becomes
				// B0702 = 'a''b'.
				DataRow[] rows = this.goodsListDataSet.Tables[0].Select("B0702 = '"+(goodsId ?? "").Replace("'", "''")+"'");
				if(rows.Length==0)
				{
					SimMessageWeb.ShowSimMessageWebForm("X14", "121", 50);
					return;
				}
				// Column B0704 caps the count. With B0704 = 50, a count of 60 is refused with
				// X14/103.
				if(float.Parse(rows[0]["B0704"].ToString())<goodsCountNum)
				{
                    SimMessageWeb.ShowSimMessageWebForm("X14", "103", 0);
					return;
				}
				// The price is parsed with the invariant culture, so a dot is the decimal
				// separator.
				price = float.Parse(rows[0]["B0708"].ToString(),CultureInfo.InvariantCulture);
			}
			else
			{
				SimMessageWeb.ShowSimMessageWebForm("X14", "122", 50);
				return;
			}


			try
			{
				string sMoneyType = OperationHelper.GetMoneyType(ApplicationManager.Instance.Account.Username);

				using(OleDbConnection connection = DBObject.GetConnection())
				{
					connection.Open();

					//检查余额是否大于等于金额
					DataSet dataset = new System.Data.DataSet();
					// OleDb binds ? placeholders by position, so the three AddWithValue calls must
					// stay in this order. The parameter names play no part in binding.
					OleDbCommand command = new OleDbCommand(
						"SELECT * FROM A08 WHERE A0801 = ? and A0803 = ? and A0804 >= ?",connection);
					command.Parameters.AddWithValue("@A0801",ApplicationManager.Instance.Account.Username);
					command.Parameters.AddWithValue("@A0803",sMoneyType);
					// A row must show a balance of at least count × price for the current user and
					// money type. For example, 10 × 2.5 needs A0804 >= 25.
					command.Parameters.AddWithValue("@A0804",goodsCountNum*price);
					(new OleDbDataAdapter(command)).Fill(dataset,"A08");
					if(dataset.Tables.Count==0 || dataset.Tables[0].Rows.Count==0)
					{
                        SimMessageWeb.ShowSimMessageWebForm("X14", "101", 0);
						return;
					}
				}
			}
			catch(Exception exp)
			{
				LogManager.Instance.Write(LogLevel.Error,exp);
			}
			// The browser control is passed false while the request runs, and the buy-session
			// handlers pass true when the exchange ends.
			this.ControlWebBrowser(mainWebBrowser,false);

			buyMessage = new CommonMessage(MessageID.OPERATION_REQUEST_BuyGoods);
			// Int0 starts at 1. If a code 6 reply is confirmed by the user, this message is resent
			// with Int0 set to 0.
			buyMessage.Int0 = 1;
			buyMessage.String0 = this.marketId;
			buyMessage.String1 = ApplicationManager.Instance.Account.Username;
			// String2 is id,count,price, and the count is re-parsed. Id G1 with count "010" and
			// price 2.5 gives "G1,10,2.5" where the culture uses a dot.
			buyMessage.String2 = string.Format("{0},{1},{2}",
				goodsId,long.Parse(goodsCount),price);

			sessionBuy = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			sessionBuy.Closed += new SessionEventHandler(SessionClosedBuy);
			sessionBuy.ExceptionCaught += new ExceptionEventHandler(SessionExceptionCaughtBuy);
			sessionBuy.MessageReceived += new SessionEventHandler(SessionMessageReceivedBuy);
			sessionBuy.Started += new SessionEventHandler(SessionStartedBuy);
			sessionBuy.Start();
		}

		public void Sell(string goodsId,string goodsCount)
		{
			if(hasPendingOperation)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "123", 50);
				return;
			}
			float goodsCountNum;

			try
			{
				goodsCountNum = long.Parse(goodsCount);
			}
			catch(Exception)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "100", 0);
				return;
			}

			if(goodsCountNum<=0)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "100", 0);
				return;
			}

			if (goodsCountNum > 2147483647)
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "103", 0);
				return;
			}

            // When OperationHelper.CheckPruduct returns false, the sale stops with a message that
            // includes goodsId.
            if (!OperationHelper.CheckPruduct(ApplicationManager.Instance.Account.Username, goodsId, int.Parse(goodsCount)))
            {
                SimMessageWeb.ShowSimMessageWebForm(string.Format("由于从国外进口编号为{0}的商品库存不足，无法卖出。",goodsId), 0);
                return;
            }
            float price;
			if(this.goodsListDataSet!=null && this.goodsListDataSet.Tables.Count>0)
			{
				DataRow[] rows = this.goodsListDataSet.Tables[0].Select("B0702 = '"+(goodsId ?? "").Replace("'", "''")+"'");
				if(rows.Length==0)
				{
					SimMessageWeb.ShowSimMessageWebForm("X14", "125", 50);
					return;
				}
				// Column B0710 caps the sell count and B0714 supplies the price, mirroring B0704
				// and B0708 in Buy.
				if(float.Parse(rows[0]["B0710"].ToString())<goodsCountNum)
				{
                    SimMessageWeb.ShowSimMessageWebForm("X14", "105", 0);
					return;
				}
                price = float.Parse(rows[0]["B0714"].ToString(), CultureInfo.InvariantCulture);
			}
			else
			{
                SimMessageWeb.ShowSimMessageWebForm("X14", "126", 50);
				return;
			}


			this.ControlWebBrowser(mainWebBrowser,false);

			// Sell reuses the buyMessage field and the buy-session handlers, which route the reply
			// by its message id.
			buyMessage = new CommonMessage(MessageID.OPERATION_REQUEST_SellGoods);
			buyMessage.String0 = this.marketId;
			buyMessage.String1 = ApplicationManager.Instance.Account.Username;
			buyMessage.String2 = string.Format("{0},{1},{2}",
				goodsId,long.Parse(goodsCount),price);

			sessionBuy = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			sessionBuy.Closed += new SessionEventHandler(SessionClosedBuy);
			sessionBuy.ExceptionCaught += new ExceptionEventHandler(SessionExceptionCaughtBuy);
			sessionBuy.MessageReceived += new SessionEventHandler(SessionMessageReceivedBuy);
			sessionBuy.Started += new SessionEventHandler(SessionStartedBuy);
			sessionBuy.Start();
		}

		public void ShowMsg(string content)
		{
            SimMessageWeb.ShowSimMessageWebForm(content, 1);
		}

		#region Session1

		private void SessionStarted(object sender, SessionEventArgs e)
		{
			try
			{
				CommonMessage countryLoginMessage = new CommonMessage(MessageID.OPERATION_REQUEST_CountryLogin);
				countryLoginMessage.String0 = ApplicationManager.Instance.Account.Username;
				countryLoginMessage.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(countryLoginMessage);
				hasPendingOperation = true;
			}
			catch(Exception exp)
			{
                SimMessageWeb.ShowSimMessageWebForm(exp.Message, 0);
			}
		}

		/// <summary>
		/// Any close clears the flag, so a dropped connection does not leave Buy and Sell blocked.
		/// </summary>
		private void SessionClosed(object sender, SessionEventArgs e)
		{
			if (hasPendingOperation)
			{
				hasPendingOperation = false;
			}
		}

		/// <summary>
		/// An error on the listing session hands its cause to ApplicationManager.Exit. The buy
		/// session instead logs the error and carries on.
		/// </summary>
		private void SessionExceptionCaught(object sender, ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}


		private void SessionMessageReceived(object sender, SessionEventArgs e)
		{
			// BeginInvoke queues the handler on the form's UI thread and returns at once. The
			// browser HTML and dialogs are therefore touched from the thread that owns them.
			SessionMessageReceivedDelegate action = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandler);
			this.BeginInvoke(action, new object[] { e });
		}

		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);

        /// <summary>
        /// 国家响应处理
        /// </summary>
        /// <param name="e"></param>
		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			// Every reply ends the awaited request, and the flag is set again only when another
			// request is sent.
			hasPendingOperation = false;
			CommonMessage message = e.Message as CommonMessage;
			switch(message.Id)
			{
                case MessageID.OPERATION_REPLY_CountryLogin://国家登陆响应
					try
					{
						// An Int0 of 0 means the login was accepted. Any other value closes the
						// session and shows a failure message.
						if(message.Int0==0)
						{
                            CommonMessage countryGetMarketGoodsListMessage = new CommonMessage(MessageID.OPERATION_REQUEST_CountryGetMarketGoodsList);
							// Sell mode sends String0 = username and Int0 = 0. Buy mode sends
							// String0 = countryId and Int0 = 1.
							if(!m_bBuy)
							{
                                countryGetMarketGoodsListMessage.String0 = ApplicationManager.Instance.Account.Username;
								countryGetMarketGoodsListMessage.Int0=0;
							}
							else
							{
                                countryGetMarketGoodsListMessage.String0 = this.countryId;
								countryGetMarketGoodsListMessage.Int0=1;
							}
							session.Send(countryGetMarketGoodsListMessage);
							hasPendingOperation = true;
						}
						else
						{
							e.Session.Close();
                            SimMessageWeb.ShowSimMessageWebForm("连接服务器失败", 0);
						}
					}
					catch(Exception)
					{
						e.Session.Close();
					}
					break;

                case MessageID.OPERATION_REPLY_CountryGetMarketGoodsList://国家获得市场商品列表响应
					try
					{
						// The reply XML in String0 is read as UTF-8 into a new DataSet, and the
						// same string is rendered into the page element "content".
						this.goodsListDataSet = new DataSet();
                        this.goodsListDataSet.ReadXml(new MemoryStream(Encoding.UTF8.GetBytes(message.String0)));
						IHTMLElement element = WebPageProcessor.GetHTMLElement(this.mainWebBrowser, "content");
						if(!m_bBuy)
						{
                            // Each XSLT parameter is a "name,value" string. Sell mode passes
                            // headimg, method, methodimg and bBuy, while buy mode passes only the
                            // first three.
                            element.innerHTML = XsltReader.TransformWithPage(
                                message.String0,
                                "html-marketing-jiaoyichanpin.xslt",
								string.Format("headimg,{0}","images-map-yewu-t_0161.gif"),
								string.Format("method,{0}","sell()"),
								string.Format("methodimg,{0}","b_09_"),
								string.Format("bBuy,{0}",m_bBuy?1:0)
								);
						}
						else
						{
							element.innerHTML = XsltReader.TransformWithPage(
                                message.String0,
                                "html-marketing-jiaoyichanpin.xslt",
								string.Format("headimg,{0}","images-map-yewu-t_016.gif"),
								string.Format("method,{0}","buy()"),
								string.Format("methodimg,{0}","b_08_")
								);
						}
					}
					catch(Exception)
					{
						// A failed parse or render clears the list, so Buy and Sell refuse with
						// their no-list message.
						this.goodsListDataSet = null;
						System.Windows.Forms.MessageBox.Show("获取商品价格列表失败。");
					}
					finally
					{
						// The listing session is one-shot: it closes after the list reply whether
						// or not the list loaded.
						e.Session.Close();
					}
					break;
			}
		}

		#endregion

		#region Session2

		private void SessionStartedBuy(object sender, SessionEventArgs e)
		{
			try
			{
				CommonMessage countryLoginMessage = new CommonMessage(MessageID.OPERATION_REQUEST_CountryLogin);
				countryLoginMessage.String0 = ApplicationManager.Instance.Account.Username;
				countryLoginMessage.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(countryLoginMessage);
				hasPendingOperation = true;
			}
			catch(Exception exp)
			{
                SimMessageWeb.ShowSimMessageWebForm(exp.Message, 0);
				// A failed login send re-enables the browser here, because no reply will arrive to
				// do it.
				this.ControlWebBrowser(this.mainWebBrowser,true);
			}
		}

		private void SessionClosedBuy(object sender, SessionEventArgs e)
		{
			if (hasPendingOperation)
			{
				hasPendingOperation = false;
			}
		}

		private void SessionExceptionCaughtBuy(object sender, ExceptionEventArgs e)
		{
			// Buy-session errors are logged, and the browser is re-enabled only if a reply was
			// still awaited.
			LogManager.Instance.Write(LogLevel.Warn, e.Cause);
			if (hasPendingOperation)
			{
				this.ControlWebBrowser(this.mainWebBrowser,true);
			}
		}

		private void SessionMessageReceivedBuy(object sender, SessionEventArgs e)
		{
			SessionMessageReceivedDelegate action = new SessionMessageReceivedDelegate(this.SessionMessageReceivedHandlerBuy);
			this.BeginInvoke(action, new object[] { e });
		}

		private void SessionMessageReceivedHandlerBuy(SessionEventArgs e)
		{
			hasPendingOperation = false;
			CommonMessage message = e.Message as CommonMessage;
			switch(message.Id)
			{
                case MessageID.OPERATION_REPLY_CountryLogin://国家登陆响应处理
					try
					{
						if(message.Int0==0)
						{
							// Once the login is accepted, the request built by Buy or Sell is sent
							// over this same session.
							e.Session.Send(buyMessage);
							hasPendingOperation = true;
						}
						else
						{
							e.Session.Close();
                            SimMessageWeb.ShowSimMessageWebForm("X0", "100", 51);
						}
					}
					catch(Exception)
					{
						e.Session.Close();
					}
					break;

                case MessageID.OPERATION_REPLY_BuyGoods://买商品响应
					try
					{
						switch(message.Int0)
						{
                            case 0:// 交易成功

								SyncTablesHelper syncHelper = new SyncTablesHelper();
								if(syncHelper.Sync(new string[4]{"R01","A04","A08","A09"}))
								{
                                    SimMessageWeb.ShowSimMessageWebForm("X14", "102", 99);
								}
								else
								{
                                    SimMessageWeb.ShowSimMessageWebForm("X0", "101", 51);
								}
								break;
                            case 6://该产品目前正在生产，确定要重新购买吗响应
								// String2 splits as id,count,price: "G1,10,2.5" supplies G1 and 10
								// to the question. message.Int1 fills placeholder {1}, and the
								// goods name and unit fill {3} and {4}.
								string[] buyGoodsNumberAndPrice = this.buyMessage.String2.Split(',');
                                int type = message.Int1;

								string showInfo = string.Format("商品：{0}，{3}，您已购买 {1} {4}，工厂正在生产中，确定还要再购买 {2} {4}吗？"
									,buyGoodsNumberAndPrice[0],type,buyGoodsNumberAndPrice[1],m_goodsName,this.m_goodsXSDW);

								if(System.Windows.Forms.MessageBox.Show(showInfo
									,"提示",System.Windows.Forms.MessageBoxButtons.YesNo,System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
								{
									// Confirming resends the same request with Int0 = 0 and keeps
									// the session open. Declining leaves the flag clear, so the
									// finally block closes the session.
									this.buyMessage.Int0 = 0;
									e.Session.Send(this.buyMessage);
									hasPendingOperation = true;
								}
								break;
                            case 7://不能购买本国生产商品响应
                                SimMessageWeb.ShowSimMessageWebForm("X14", "101", 0);
								break;
							default:
								LogManager.Instance.Write(LogLevel.Warn,"BuyGoodsReply 处理发生异常。");

                                SimMessageWeb.ShowSimMessageWebForm("X14", "127", 51);
								break;
						}
					}
					catch(Exception)
					{
					}
					finally
					{
						// The session stays open only when a repeat request was just sent.
						// Otherwise it is closed and the browser re-enabled, even after an
						// exception.
						if(!hasPendingOperation)
						{
							e.Session.Close();
							this.ControlWebBrowser(this.mainWebBrowser,true);
						}
					}
					break;
                case MessageID.OPERATION_REPLY_SellGoods://卖商品响应
					try
					{
						// An Int0 of 0 marks a completed sale and is followed by a sync of three
						// tables. Any other value is logged and reported as failed.
						if(message.Int0==0)
						{
							SyncTablesHelper syncHelper = new SyncTablesHelper();
							if(syncHelper.Sync(new string[3]{"A11","R01","M02"}))
							{
                                SimMessageWeb.ShowSimMessageWebForm("X14", "106", 99);
							}
							else
							{
                                SimMessageWeb.ShowSimMessageWebForm("同步失败。", 0);
							}
						}
						else
						{
							LogManager.Instance.Write(LogLevel.Warn,"SellGoodsReply 处理发生异常。");
                            SimMessageWeb.ShowSimMessageWebForm("交易失败。", 0);
						}
					}
					catch(Exception)
					{
					}
					finally
					{
						// A sell reply always ends the exchange: the session closes and the
						// browser is re-enabled.
						e.Session.Close();
						this.ControlWebBrowser(this.mainWebBrowser,true);
					}
					break;
			}
		}

		#endregion

		#region Form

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarketingPlaceForm));
			this.mainWebBrowser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// mainWebBrowser
			// 
            this.mainWebBrowser.Enabled = true;
			this.mainWebBrowser.Location = new System.Drawing.Point(72, 32);
			this.mainWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mainWebBrowser.OcxState")));
			this.mainWebBrowser.Size = new System.Drawing.Size(536, 416);
			this.mainWebBrowser.TabIndex = 0;
			// 
			// MarketingPlaceForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(924, 618);
			this.Controls.Add(this.mainWebBrowser);
			this.MaximizeBox = false;
			this.Name = "MarketingPlaceForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;

            String uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (uiLanguage == "Default")
            {
                this.Text = "消费市场";
            }
            else
            {
                this.Text = "market";
            }
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MarketingPlaceForm_Closing);
			this.Load += new System.EventHandler(this.MarketingPlaceForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void MarketingPlaceForm_Load(object sender, System.EventArgs e)
		{
			InitializeWebControl(this,this.mainWebBrowser, "html-marketing-jiaoyichanpin.html");
		}

		/// <summary>
		/// Detaches this form's handlers from both sessions so later events do not reach a closing
		/// form. Removing a newly created delegate works because delegates compare by target and
		/// method.
		/// </summary>
		private void MarketingPlaceForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (this.session != null)
			{
				session.Closed -= new SessionEventHandler(this.SessionClosed);
				session.ExceptionCaught -= new ExceptionEventHandler(this.SessionExceptionCaught);
				session.MessageReceived -= new SessionEventHandler(this.SessionMessageReceived);
				session.Started -= new SessionEventHandler(this.SessionStarted);
			}

			if (this.sessionBuy != null)
			{
				sessionBuy.Closed -= new SessionEventHandler(this.SessionClosedBuy);
				sessionBuy.ExceptionCaught -= new ExceptionEventHandler(this.SessionExceptionCaughtBuy);
				sessionBuy.MessageReceived -= new SessionEventHandler(this.SessionMessageReceivedBuy);
				sessionBuy.Started -= new SessionEventHandler(this.SessionStartedBuy);
			}
		}
		#endregion

	}
}
