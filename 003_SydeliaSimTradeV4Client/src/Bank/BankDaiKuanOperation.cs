/*
 * Runs a bank loan request for the bank page shown in a BankOperationForm. OnPageLoad passes a
 * value read from table A04 to the page's setBiBie script, and RequestOperation checks the amount,
 * date and note, builds the loan XML and an ExtractOperationRequest, then starts a session. After
 * a LogonTimeout reply with Int0 0, the held request is sent. A zero ExtractOperationResponse then
 * sends the XML as a BankAdjustRequest, and a zero BankAdjustResponse syncs tables A10 and R01.
 * hasPendingOperation is true while a reply is awaited, so Session_Closed can report a lost
 * connection.
 */
namespace Sydelia.SimTradeV4.Client.Bank
{
	using System;
	using System.Text.RegularExpressions;
	using System.Windows.Forms;
	using System.Web.UI;
	using mshtml;
	using Sydelia.March.Utility;
	using Sydelia.March.Message.Binary;
	using Sydelia.SimTradeV4.Client.Common;
	using Sydelia.SimTradeV4.Client.UI;
	using com.sydelia.msg;
	using System.Data ;

	/// <summary>
	/// BankDaiKuanOperation 的摘要说明。
	/// </summary>
	public class BankDaiKuanOperation : IBankOperation, ISessionUser
	{
		#region Member Attributes

		private BankOperationForm boForm = null;

		/// <summary>
		/// Loan XML built by RequestOperation and sent only after the first reply has Int0 0; it is
		/// cleared once the bank reply is handled.
		/// </summary>
		string daikuanXML = string.Empty;

		/// <summary>
		/// Message waiting to be sent: first the ExtractOperationRequest, then the
		/// BankAdjustRequest that replaces it.
		/// </summary>
		private Sydelia.March.Message.Binary.CommonMessage tempMessage = null;

		/// <summary>
		/// True between a Send and the handling of its reply; it is passed by ref to
		/// ValidateAccount and read in Session_Closed.
		/// </summary>
		private bool hasPendingOperation = false;


		#endregion

		#region Property

		public string BankPageURL
		{
			get
			{
				return "html-bank-daikuan.htm";
			}
		}

		public BankOperationForm BoForm
		{
			set
			{
				this.boForm = value;

				string language = ApplicationManager.Instance.CommonSettings.UILanguage;
				// Tag keeps the Chinese title whatever the language; only Text changes to English
				// when the setting is not Default.
				boForm.Tag = "贷款";

				if (language == "Default")
				{
					boForm.Text = "贷款";
				}
				else
				{
					boForm.Text = "Loan";
				}
			}
		}
		#endregion
		public void OnPageLoad()
		{
			try
			{
				string jc;
				DataTable dt = DBObject.GetDataTable("select A0425 from A04 where A0401='{0}'");
				jc = dt.Rows[0]["A0425"].ToString();
				// Single quotes are escaped because the value sits inside a single-quoted script
				// argument, e.g. a'b becomes setBiBie('a\'b').
				WebPageProcessor.ExecScript(boForm.WBrowser,string.Format("setBiBie('{0}')",jc.Replace("'","\\'")));
			}
			catch(Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}
		public void RequestOperation(string string0, string string1, string string2)
		{
			string xiangmu = string0;
			string riqi = string1;
			string  shuoming= string2;
			if(xiangmu == null || riqi == null || shuoming == null)
			{
				boForm.ShowInfo("X8", "202", 0);
				return;
			}
			else 
			{
				// Only digits pass, so signs, spaces and decimals are rejected here; "0" and "000"
				// pass and are caught by the zero check below.
				if (Regex.IsMatch(xiangmu, @"^\d+$")==false)
				{
					{boForm.ShowInfo("【贷款金额】请输入正整数");return;}
				}
				else
				{
					try
					{
						if(int.Parse(xiangmu)>214748367)
						{
							boForm.ShowInfo("贷款金额不能大于公司的注册资金");
							return;
						}
					}
					catch
					{
						// int.Parse throws on digit strings past the int range, e.g. 99999999999,
						// and that shows the same message as an amount above the limit such as
						// 300000000.
						boForm.ShowInfo("贷款金额不能大于公司的注册资金");
						return;
					}
				}
				if(int.Parse(xiangmu)==0) 
				{boForm.ShowInfo("【贷款金额】请输入大于0的正整数。");return;}
				if(shuoming.Length>200)
				{boForm.ShowInfo("【贷款说明】超出说明的最大支持数，最大支持200个字符，即100个汉字。");return;}

				// The note goes into A1004, the amount into A1006 and the date into A1007; the
				// note and date are XML-escaped, and the amount needs no escaping because it is
				// digits only.
				this.daikuanXML = string.Format("<A10><A1001>{0}</A1001><A1003>{1}</A1003><A1004>{2}</A1004><A1006>{3}</A1006><A1007>{4}</A1007></A10>",
					ApplicationManager.Instance.Account.Username,
					this.boForm.bankNumber,
					System.Security.SecurityElement.Escape(shuoming),
					xiangmu,
					System.Security.SecurityElement.Escape(riqi));

				this.tempMessage = new Sydelia.March.Message.Binary.CommonMessage(SubscriptionId.ExtractOperationRequest);
				this.tempMessage.String0 = ApplicationManager.Instance.Account.Username;
				this.tempMessage.String1 = RemoveAllWhiteSpace(xiangmu);

				SessionHelper.Start(this);
			}
		}

		public void Session_Started(object sender, Sydelia.March.SessionEventArgs e)
		{
			SessionHelper.ValidateAccount(e.Session, ref hasPendingOperation, tempMessage.Id);
		}

		public void Session_MessageReceived(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				SessionMessageReceivedDelegate sessionMessageReceivedHandler = new SessionMessageReceivedDelegate(
					this.SessionMessageReceivedHandler);
					// BeginInvoke queues the handler on the form's thread without blocking the
					// session callback.
					this.boForm.BeginInvoke(sessionMessageReceivedHandler, new object[]{e});
			}
			catch (Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}
		
		private void SessionMessageReceivedHandler(Sydelia.March.SessionEventArgs e)
		{
			try
			{
				CommonMessage message = e.Message as CommonMessage;

				switch (message.Id)
				{
					case SubscriptionId.ExtractOperationResponse:
						hasPendingOperation = false;
						// Int0 -1 means the server rejected the data, 0 lets the loan go ahead,
						// and any other value is shown as an amount above the registered capital.
						if (message.Int0 == -1)
						{
							//数据在服务器不合法
							boForm.ShowInfo("数据在服务器验证失败，请联系管理员。");
							SessionHelper.Stop(e.Session);
						}
						else if(message.Int0 == 0)
						{
							//没有发生异常
							tempMessage = new CommonMessage(SubscriptionId.BankAdjustRequest);
							tempMessage.String0 = this.daikuanXML;
							// Set before Send so that a disconnect while the bank reply is
							// outstanding is reported by Session_Closed.
							hasPendingOperation = true;
							SessionHelper.Send(e.Session, tempMessage);
						}
						else
						{
							boForm.ShowInfo("贷款金额不能大于公司的注册资金");
							SessionHelper.Stop(e.Session);
						}
						break;
					case SubscriptionId.BankAdjustResponse:
						hasPendingOperation = false;
						if (message.Int0 == 0)
						{
							SyncTablesHelper helper = new SyncTablesHelper();

							// The result message is queued through BeginInvoke, using the
							// three-argument ShowInfo on success and the one-argument ShowInfo on
							// sync failure.
							if (helper.Sync("A10", "R01"))
							{
								boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate2(boForm.ShowInfo), 
									new object[]{"X8", "203", 99});
							}
							else
							{
								boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate1(boForm.ShowInfo), 
									new object[]{"同步失败。"});
							}
						}
						else
						{
							boForm.ShowInfo("申请失败。");
						}

						daikuanXML = string.Empty;
						SessionHelper.Stop(e.Session);
						break;
					case MessageID.LogonTimeout:
						// Int0 0 sends whichever request is held; the flag is set first so that a
						// drop before the reply is caught.
						if (message.Int0 == 0)
						{
							hasPendingOperation = true;
							SessionHelper.Send(e.Session, tempMessage);
						}
						break;
				}
			}
			catch (Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}
		
		public void Session_Closed(object sender, Sydelia.March.SessionEventArgs e)
		{
			try
			{
				SessionHelper.UnLoadEvent(e.Session, this);

				// A close is reported as a server disconnect, and the form closed, only while a
				// reply is still awaited.
				if (hasPendingOperation)
				{
					boForm.ShowInfo("服务器断掉了连接，点确定后关闭窗口。");
					boForm.Exit();
				}
			}
			catch (Exception ex)
			{
				SessionHelper.ProcessException(ex);
			}
		}
		
		public void Session_ExceptionCaught(object sender, Sydelia.March.ExceptionEventArgs e)
		{
			SessionHelper.ProcessException(e.Cause);
		}
		/// <summary>
		/// 去掉字符串中所有空白字符，
		/// </summary>
		/// <param name="str">要处理的字符串</param>
		/// <returns></returns>
		/// 
		private string RemoveAllWhiteSpace(string str)
		{
			return str.Replace(" ","");
		}
	}
}
