/*
 * Two bank screens that render database rows into embedded browser pages through XSLT and drive
 * those pages by calling page script functions. BankFinance is a switchable tab that shows an
 * account list, a paged ledger or a paged loan list, chosen by m_curOperation. Page actions and
 * sort clicks enter through LoadOperation and Sort, and the left summary panel is rebuilt before
 * each load. It also listens for SyncDatabase results, moves them onto the control's thread and
 * reloads only the view whose table changed. BankHuanDaiOperation fills a repayment page; on a
 * request it opens a session that validates the account, sends the repayment message and resyncs
 * tables once the server accepts.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Web.SessionState;
using System.Runtime.InteropServices;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.Logger;

using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Bank
{
	public class   BankFinance: WebContainerControl,   ISwitchableControl
	{
	
		private AxSHDocVw.AxWebBrowser financeWebBrowser;

	
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Selects which view LoadOperationByDirect, Sort and the sync handler act on; it starts on
		/// the ledger view to match OnLoad.
		/// </summary>
		private CurrentOperation m_curOperation = CurrentOperation.CWLS;
		/// <summary>
		/// Each pagination is created on the first load of its view and kept afterwards, so the
		/// current page and sort survive reloads; null means that view has never been shown.
		/// </summary>
		private PaginationHelper m_CWLSPagination = null;
		private PaginationHelper m_DKPagination = null;
		
		/// <summary>
		/// These column names are passed to the page's addsortbutton script to mark the active sort
		/// column; Sort overwrites them only after IsSafeColumnName accepts the name.
		/// </summary>
		private string m_daikuanColumnName = "A1006";
		private string m_caiwuliushuiColumnName = "A0902";

		public BankFinance()
		{
			InitializeComponent();

			InitializeWebControl(this,financeWebBrowser,"html-bank-finance.html");
		}

	
		protected override void Dispose( bool disposing )
		{
			// Unhooks the handler from the shared SyncDatabase.Instance so later sync results are
			// not sent to a disposed control; removing a handler that was never added does
			// nothing.
			SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(SyncDatabase_SyncResult);
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Sydelia.SimTradeV4.Client.Bank.BankFinance));
			this.financeWebBrowser = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.financeWebBrowser)).BeginInit();
			this.SuspendLayout();
			// 
			// financeWebBrowser
			// 
			this.financeWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.financeWebBrowser.Enabled = true;
			this.financeWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.financeWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("financeWebBrowser.OcxState")));
			this.financeWebBrowser.Size = new System.Drawing.Size(150, 150);
			this.financeWebBrowser.TabIndex = 0;
			// 
			// BankFinance
			// 
			this.Controls.Add(this.financeWebBrowser);
			this.Name = "BankFinance";
			((System.ComponentModel.ISupportInitialize)(this.financeWebBrowser)).EndInit();
			this.ResumeLayout(false);

		}


		
		public void OnLoad()
		{
			// Opens on the ledger with action 1; until the ledger pagination exists an empty sort
			// string is passed, and LoadCaiwuliushui does not use it on its first call.
			LoadCaiwuliushui("1",m_CWLSPagination == null ? "" : m_CWLSPagination.DoubleSortSQL );
			
			// Removing before adding keeps exactly one subscription when OnLoad runs more than
			// once, so each sync result causes one reload, not one per call.
			SyncDatabase.Instance.SyncResult -= new SyncResultEventHandler(SyncDatabase_SyncResult);
			SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(SyncDatabase_SyncResult);
		}

		
		#region ISwitchableControl 成员
		public string GetUIPath()
		{
			return PathManager.UIPath;
		}
		
		public  void LoadAccountTabPage()
		{
			ConfigLeftInfo();

			// Subtracting 0.005 before rounding to two places drops the third decimal of a
			// positive amount instead of rounding it: 12.349 becomes 12.344 and then 12.34.
			string xmlData = GetXMLDataFromTable("select A0802,A0803,round(A0804-0.005, 2) as A08041  from A08 where A0801='{0}'");
			LoadTable("content",xmlData,"html-bank-account.xslt");

			// The account list is not paged, so the paging toolbar is hidden.
			WebPageProcessor.ExecScript(financeWebBrowser,"hiddentoolbar()");
		}

		public void LoadOperation(string curOperation,string action)
		{
			// The string is parsed as the enum's number (0 account list, 1 ledger, 2 loans, 3 no
			// action); non-numeric text makes int.Parse throw, and an out-of-range number reaches
			// the default case and loads nothing.
			m_curOperation =(CurrentOperation)int.Parse(curOperation);
			LoadOperationByDirect(action);
		}

		public void LoadOperationByDirect(string action)
		{
			switch(m_curOperation)
			{
				case CurrentOperation.ZHLB:
				{
					LoadAccountTabPage();
					
					break;
				}
				case CurrentOperation.CWLS:
				{
					// Each paged view passes its stored double-sort SQL back in, so paging keeps
					// the order chosen by the last Sort call.
					LoadCaiwuliushui(action,m_CWLSPagination == null ? "" : m_CWLSPagination.DoubleSortSQL );

					break;
				}
				case CurrentOperation.DK:
				{
					LoadDaiKuan(action,m_DKPagination == null ? "" : m_DKPagination.DoubleSortSQL );

					break;
				}
				case CurrentOperation.SW:
				{

					break;
				}

				default:
				{
					break;
				}
			}
		}

		public void ConfigLeftInfo()
		{
			string username = ApplicationManager.Instance.Account.Username;
			
			string jytsInfo;
			string zjkyshInfo ;
			string zjkyInfo;
			try
			{
				DataSet ds = OperationHelper.GetA04(username);
				// Only the first row of the account's A04 data set is read; an empty table or a
				// missing column throws and is caught below.
				string currency = ds.Tables[0].Rows[0]["A0425"].ToString();
				jytsInfo = ds.Tables[0].Rows[0]["A0421"].ToString();
				
				zjkyshInfo =currency +" " +  double.Parse(ds.Tables[0].Rows[0]["A0430"].ToString()).ToString("#0.00");
				zjkyInfo = currency + " " + double.Parse(ds.Tables[0].Rows[0]["A0431"].ToString()).ToString(""); 
				// Builds a form of A0431 that is cut, not rounded, to two decimals: 1234.5 becomes
				// 1234.500 and yields 1234.50, 1234 becomes 1234.00, and 1234.567 becomes
				// 1234.56700 and yields 1234.56.
				string xiaoshu=ds.Tables[0].Rows[0]["A0431"].ToString();
				if (xiaoshu.IndexOf('.')!=-1)
				{
					xiaoshu = xiaoshu.ToString() + "00";
				}
				else
				{
					xiaoshu = xiaoshu.ToString() + ".00";
				}
				zjkyInfo = currency + " " + (xiaoshu.Substring(0,xiaoshu.IndexOf('.'))) + (xiaoshu.Substring(xiaoshu.IndexOf('.'),3)); 

			}
			catch
			{
				// Any failure in reading or formatting blanks all three values, so the panel is
				// still updated, with empty text.
				jytsInfo = zjkyshInfo = zjkyInfo = string.Empty;
			}

			// Single quotes are escaped so each value stays inside its quoted argument of the
			// setLeftInfo script call.
			WebPageProcessor.ExecScript(financeWebBrowser,string.Format("setLeftInfo('{0}','{1}','{2}')",jytsInfo.Replace("'","\\'"),zjkyshInfo.Replace("'","\\'"),zjkyInfo.Replace("'","\\'")));
		}

		public void LoadCaiwuliushui(string action,string sortSql)
		{
			try
			{
				ConfigLeftInfo();

				// The first call builds the pagination over the current user's A09 rows, 16 per
				// page, with a default descending sort on A0902, and does not use sortSql; later
				// calls let sortSql replace the double sort.
				if(m_CWLSPagination == null)
				{
					// The username is quote-escaped because it is placed inside a quoted SQL
					// literal.
					m_CWLSPagination = new PaginationHelper("A09",string.Format("WHERE A0901='{0}'",EscapeSqlLiteral(ApplicationManager.Instance.Account.Username)),"Order by A0915",16);
					m_CWLSPagination.DoubleSortSQL = "ORDER BY A0902 DESC";
				}
				else
				{
					m_CWLSPagination.DoubleSortSQL = sortSql;
				}

				// action is parsed as a PageAction number, which moves the pagination before the
				// page's XML is fetched; non-numeric text throws and is reported through the catch
				// below.
				string xmlData = m_CWLSPagination.GetContent((PageAction)int.Parse(action));

				// The XSLT receives the rows left on this page and the current sort column as
				// parameters, each written as a name,value pair.
				WebPageProcessor.GetHTMLElement(financeWebBrowser,"content").innerHTML = XsltReader.TransformWithPage(xmlData,"html-bank-caiwuliushui.xslt",
					new string[2] {string.Format("LeftCountPerPage,{0}",m_CWLSPagination.LeftCount.ToString()),string.Format("CurSortColumn,{0}",m_caiwuliushuiColumnName)});
				
				// With a single page the paging toolbar is hidden; otherwise it is shown and given
				// the current page number and the total.
				if(m_CWLSPagination.Total == 1)
				{
					WebPageProcessor.ExecScript(financeWebBrowser,"hiddentoolbar()");
				}
				else
				{
					WebPageProcessor.ExecScript(financeWebBrowser,"displaytoolbar()");
					WebPageProcessor.ExecScript(financeWebBrowser,string.Format("setPageToolbar('{0}','{1}')",m_CWLSPagination.CurrentPageNubmer,m_CWLSPagination.Total));
				}

				// The sort marker is removed and added again so that after each reload only the
				// current column shows it.
				WebPageProcessor.ExecScript(financeWebBrowser,"delsortbutton()");
				WebPageProcessor.ExecScript(financeWebBrowser,string.Format("addsortbutton('{0}')",m_caiwuliushuiColumnName.Replace("'","\\'")));
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
		}

		public  void LoadDaiKuan(string action,string sortSql)
		{
			// Loads the loan list like LoadCaiwuliushui but over table A10. There is no local
			// catch, so exceptions reach the caller, and on first creation sortSql is appended
			// directly after Order by A1017.
			ConfigLeftInfo();

			if(m_DKPagination == null)
			{
				m_DKPagination = new PaginationHelper("A10",string.Format("WHERE A1001='{0}'",
					EscapeSqlLiteral(ApplicationManager.Instance.Account.Username)),string.Format("Order by A1017{0}",sortSql),16);
				m_DKPagination.DoubleSortSQL = "ORDER BY A1006 DESC";
			}
			else
			{
				m_DKPagination.DoubleSortSQL = sortSql;
			}

			string xmlData = m_DKPagination.GetContent((PageAction)int.Parse(action));

			WebPageProcessor.GetHTMLElement(financeWebBrowser,"content").innerHTML = XsltReader.TransformWithPage(xmlData,"html-bank-daikuan.xslt",
				new string[2] {string.Format("LeftCountPerPage,{0}",m_DKPagination.LeftCount.ToString()),string.Format("CurSortColumn,{0}",m_daikuanColumnName)});
				
			if(m_DKPagination.Total == 1)
			{
				WebPageProcessor.ExecScript(financeWebBrowser,"hiddentoolbar()");
			}
			else
			{
				WebPageProcessor.ExecScript(financeWebBrowser,"displaytoolbar()");
				WebPageProcessor.ExecScript(financeWebBrowser,string.Format("setPageToolbar('{0}','{1}')",m_DKPagination.CurrentPageNubmer,m_DKPagination.Total));
			}

			WebPageProcessor.ExecScript(financeWebBrowser,"delsortbutton()");
			WebPageProcessor.ExecScript(financeWebBrowser,string.Format("addsortbutton('{0}')",m_daikuanColumnName.Replace("'","\\'")));
		}
		
	
		
		public  void Sort(string columnName, string sortType)
		{
			if(!IsSafeColumnName(columnName))
				return;
			// Only DESC, in any case and with surrounding spaces trimmed, gives a descending sort;
			// null or any other text gives ASC, so " desc" yields DESC and "down" yields ASC.
			string direction = (sortType != null && string.Compare(sortType.Trim(),"DESC",true) == 0) ? "DESC" : "ASC";
			// columnName can go into the SQL unquoted only because IsSafeColumnName has limited it
			// to letters, digits and underscores.
			string sortSQL = string.Format("ORDER BY {0} {1}",columnName,direction);

			switch(m_curOperation)
			{
				case CurrentOperation.CWLS:
				{
					// The column is stored before the reload so the reloaded page marks it with
					// the sort button; the view is reloaded with action 1.
					m_caiwuliushuiColumnName = columnName;
					LoadCaiwuliushui("1",sortSQL);
					break;
				}
				case CurrentOperation.DK:
				{
					m_daikuanColumnName = columnName;
					LoadDaiKuan("1",sortSQL);
					break;
				}
				case CurrentOperation.SW:
				{
					break;
				}
				default:
				{
					break;
				}
			}
		}

		
		public  void LoadShuiDanTabPage()
		{
			
		}

		#endregion

		#region LoadTable



		private string GetXMLDataFromTable(string sql)
		{
			try
			{
				// If the query fails, the error is reported and null is returned, which the caller
				// passes on unchanged.
				return DBObject.GetDataSet(sql).GetXml();
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
			return null;
		}

		private void LoadTable(string container,string xmlData,string xslPath)
		{
			try
			{
				mshtml.IHTMLElement variableHTMLElement = WebPageProcessor.GetHTMLElement(financeWebBrowser,container);
				variableHTMLElement.innerHTML = XsltReader.Transform(xmlData,xslPath);
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
		}

		/// <summary>
		/// Doubles each single quote so the value can sit inside a quoted SQL literal: O'Neil
		/// becomes O''Neil, and null stays null.
		/// </summary>
		private static string EscapeSqlLiteral(string value)
		{
			return value == null ? null : value.Replace("'","''");
		}

		/// <summary>
		/// Accepts only non-empty names made of letters, digits or underscores, so A0902 passes
		/// while "A0902 DESC" is rejected; char.IsLetterOrDigit also accepts non-ASCII letters.
		/// </summary>
		private static bool IsSafeColumnName(string columnName)
		{
			if(columnName == null || columnName.Length == 0)
				return false;
			foreach(char c in columnName)
			{
				if(!char.IsLetterOrDigit(c) && c != '_')
					return false;
			}
			return true;
		}

		#endregion

		#region MenuItemSelect

		public void MenuItemSelect(string menuItemName)
		{
			((MainForm)(ParentForm)).MenuItemSelect(menuItemName);
		}
		
		#endregion

		#region Activate & Deactivate
		public void Activate()
		{
			
		}


		public void Deactivate()
		{
			
		}
		#endregion

		#region SyncDatabase_SyncResult
		/// <summary>
		/// Runs on the control's thread through SyncDatabase_SyncResult. An A04 change refreshes
		/// only the left panel, and an A08, A09 or A10 change reloads the matching view only if
		/// that view is on screen, using action 1. Errors are logged, not shown.
		/// </summary>
		private void SyncDatabase_SyncResultHandler(object sender,SyncDatabaseEventArgs args)
		{
			try
			{
				switch(args.TableName)
				{
					case "A04":
					{
						ConfigLeftInfo();
						break;
					}
					case "A08":
					{
						if(m_curOperation == CurrentOperation.ZHLB)
							LoadOperation("0","1");
						break;
					}
					case "A09":
					{
						if(m_curOperation == CurrentOperation.CWLS)
							LoadOperation("1","1");
						break;
					}
					case "A10":
					{
						if(m_curOperation == CurrentOperation.DK)
							LoadOperation("2","1");
						break;
					}
				}

				
			}
			catch(Exception exp)
			{
				LogManager.Instance.Write(LogLevel.ERROR,exp);
			}
		}
		/// <summary>
		/// The real handler is queued with BeginInvoke so the browser is touched only from the
		/// thread that owns the control.
		/// </summary>
		private void SyncDatabase_SyncResult(object sender,SyncDatabaseEventArgs args)
		{
			SyncResultEventHandler d = new SyncResultEventHandler(SyncDatabase_SyncResultHandler);
			this.BeginInvoke(d, new object[2] {sender, args });
		}
		#endregion

		/// <summary>
		/// The numeric values matter, because LoadOperation and the sync handler name views by
		/// these numbers written as strings.
		/// </summary>
		private enum CurrentOperation
		{
			ZHLB = 0,
			CWLS = 1,
			DK = 2,
			SW = 3
		}
	}
	
	public class BankHuanDaiOperation : IBankOperation, ISessionUser
	{
		#region IBankOperation Members
		/// <summary>
		/// tempMessage holds the repayment request between RequestOperation and the server's
		/// password check; hasPendingOperation is true only while that request has been sent and no
		/// 32818 reply has arrived.
		/// </summary>
		private BankOperationForm boForm = null;
		private CommonMessage tempMessage = null;
		private bool hasPendingOperation = false;

		public string BankPageURL
		{
			get
			{
				return @"html-bank-huandai.htm";
			}
		}

		public BankOperationForm BoForm
		{
			set
			{
				// Tag always gets the Chinese title, while the visible caption is Chinese only
				// when the UI language is Default.
				boForm = value;
				string UILanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
				boForm.Tag = "还贷";
				if (UILanguage == "Default")
			        boForm.Text = "还贷";		         
				else
				    boForm.Text = "Repay the Loan";
			}
		}

		

		public void OnPageLoad()
		{
			string sql = "SELECT * FROM A10 WHERE A1001='{0}' AND A1011='B'";			
			try
			{
				mshtml.IHTMLElement variableHTMLElement = WebPageProcessor.GetHTMLElement(boForm.WBrowser,"huandai");			
				variableHTMLElement.innerHTML = XsltReader.Transform(DBObject.GetDataSet(sql).GetXml(), "html-bank-huandai.xslt");			
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
		}

		public void RequestOperation(string string0,string string1,string string2)
		{
			// string0 and string1 must both be given, and string1 must be integer text or
			// int.Parse throws; string2 is not used.
			if(string0==null||string1==null)
			{
				boForm.ShowInfo("请选择需要还贷的数据。");
				return;
			}
			
			// The request is only stored here; it is sent after Session_Started validates the
			// account and the server answers with message 34310.
			tempMessage = new CommonMessage(32817);
			tempMessage.Int0 = int.Parse(string1);
			tempMessage.String0 = string0;
			
			SessionHelper.Start(this);
		}

		#endregion

		#region ISessionEvents Member

		public void Session_Started(object sender, SessionEventArgs e)
		{
			SessionHelper.ValidateAccount(e.Session,ref hasPendingOperation,tempMessage.Id);
		}
		
		public void Session_MessageReceived(object sender, SessionEventArgs e)
		{
			try
			{
				// Replies are handled on the form's thread through BeginInvoke because the handler
				// reloads the page and shows messages.
				boForm.BeginInvoke(
					new SessionMessageReceivedDelegate(SessionMessageReceivedHandler),
					new object[] { e });
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}			
		}

		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			try
			{
				CommonMessage  message = e.Message as CommonMessage;
 
				SyncTablesHelper sth;
				switch(message.Id)
				{
					case 32818:		//从服务器返回请求
						// The pending flag is cleared first so that the close caused by
						// SessionHelper.Stop below is not reported as a dropped connection.
						hasPendingOperation = false;
						if(message.Int0==0)
						{
							sth = new SyncTablesHelper();
							// After a successful repayment the listed tables are synced before the
							// page reloads; if the sync fails, an error is shown instead.
							if( sth.Sync("A04","A08","A09","A10","M02","R01") )
							{
								OnPageLoad();
								boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate2(boForm.ShowInfo),"X8","211",99);
							}else
								boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate1(boForm.ShowInfo),"同步失败。");
						}
						else
							boForm.BeginInvoke(new BankOperationForm.ShowInfoDelegate2(boForm.ShowInfo),"X8","210",0);
						SessionHelper.Stop(e.Session);
						break;	
					case 34310:						//口令校验通过
						// Only a passed check sends the stored request and marks it pending; a
						// failed check leaves nothing pending.
						if(message.Int0 == 0)
						{
							hasPendingOperation = true;
							SessionHelper.Send(e.Session,tempMessage);
						}
						break;
					default:
						break;
				}
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
		}

		public void Session_Closed(object sender, SessionEventArgs e)
		{
			try
			{
				SessionHelper.UnLoadEvent(e.Session,this);

				// A close while the request is still pending means no 32818 reply arrived, so the
				// user is told and the form is closed.
				if(hasPendingOperation)
				{
					boForm.ShowInfo("服务器断掉了连接，点确定后关闭窗口。");
					boForm.Exit();
				}
			}
			catch(Exception exp)
			{
				SessionHelper.ProcessException(exp);
			}
		}

		public void Session_ExceptionCaught(object sender,ExceptionEventArgs e)
		{
			SessionHelper.ProcessException(e.Cause);
		}
		#endregion
	}
}
