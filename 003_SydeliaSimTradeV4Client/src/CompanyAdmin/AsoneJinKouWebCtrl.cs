/*
 * A modal web form that fills an HTML page with one import payment record, lets the user attach
 * and remove documents, and submits the write-off. docForm is the state the steps share:
 * SelectDanJu adds danju elements to it, removeClick deletes them, pageload redraws the document
 * table from it, and SaveClick turns it into the document list sent to the server. The page's
 * delete links call removeClick through window.external. On success the form closes with
 * DialogResult.OK.
 */
using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.Common.DoOperationBehavior;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 外汇网上服务平台的进口付汇核销窗口（由 ASoneWebCtrl 为所选的一笔进口付汇记录以模态打开）：
	/// 显示业务、申报号、金额，附上核销单据后向外汇局（C0101）办理进口付汇核销
	/// （OperationType.办理进口付汇核销）。核销成功后窗口关闭，ASoneWebCtrl 重新列出记录。
	/// </summary>
	public class AsoneJinKouWebCtrl : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		#region 成员变量
		private CompanyLogic CmpLog = new CompanyLogic();
		public AxSHDocVw.AxWebBrowser axWebBrowser1;
		private string M0102 = "";
		private string ShenbaoNo = "";
		private string C0101 = "";
		private string Money = "";
		/// <summary>
		/// Read from the M01 row in pageload and copied into the M01 that SaveClick sends; it stays
		/// 0 when there is no row or the value is not a number.
		/// </summary>
		private int M0127 = 0;
		// 附上的单据，与 SelectDanJu 共用：<Root><danju id M0005 M0004>…</danju></Root>
		private XmlDocument docForm = new XmlDocument();
		#endregion

		#region 构造函数
		public AsoneJinKouWebCtrl(string m0102, string shenbaoNo, string c0101, string money)
		{
			this.M0102 = m0102;
			this.ShenbaoNo = shenbaoNo;
			this.C0101 = c0101;
			this.Money = money;
			// The root element must exist before pageload, addClick or removeClick select its
			// danju children.
			this.docForm.LoadXml("<Root></Root>");
			InitializeComponent();
		}
		#endregion

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AsoneJinKouWebCtrl));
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
			this.axWebBrowser1.TabIndex = 0;
			// 
			// AsoneJinKouWebCtrl
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(924, 618);
			this.Controls.Add(this.axWebBrowser1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AsoneJinKouWebCtrl";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "进口付汇核销";
			this.Load += new System.EventHandler(this.AsoneJinKouWebCtrl_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void AsoneJinKouWebCtrl_Load(object sender, System.EventArgs e)
		{
			InitializeWebControl(this, this.axWebBrowser1, "html-safesvc-j-4.html");
		}

		#region 页面加载事件
		/// <summary>
		/// 填写核销页面：业务、申报号、金额、外汇局，合同的对方与币种，以及已附上的单据。
		/// </summary>
		public void pageload()
		{
			// Runs again after every change to docForm, so it rewrites all the fields and the
			// whole document table each time.
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
			((mshtml.HTMLInputElement)doc.getElementById("txt-M0102")).value = this.M0102;
			((mshtml.HTMLInputElement)doc.getElementById("txt-ShenbaoNo")).value = this.ShenbaoNo;
			((mshtml.HTMLInputElement)doc.getElementById("txt-C0101")).value = this.C0101;
			((mshtml.HTMLInputElement)doc.getElementById("txt-M0140")).value = double.Parse(this.Money).ToString("0.00");

			// With no matching row, the partner, currency and M0127 keep whatever values they had
			// before.
			DataSet ds = this.CmpLog.GetM01ByM0102(ApplicationManager.Instance.Account.Username, this.M0102);
			if (ds.Tables[0].Rows.Count > 0)
			{
				((mshtml.HTMLInputElement)doc.getElementById("txt-M0104")).value = ds.Tables[0].Rows[0]["M0104"].ToString();
				((mshtml.HTMLInputElement)doc.getElementById("txt-M0137")).value = ds.Tables[0].Rows[0]["M0137"].ToString();
				// 用汇方式：0（自筹资金）时还须附进口报关单付汇证明联。
				int.TryParse(ds.Tables[0].Rows[0]["M0127"].ToString(), out this.M0127);
			}

			string str = "";
			// Each danju becomes one row with its name, its M0004, and a delete link that passes
			// its id to removeClick; the name and M0004 go through HtmlText.
			foreach (XmlElement danju in this.docForm.DocumentElement.SelectNodes("danju"))
			{
				string m0002 = danju.GetAttribute("id");
				str = str + "<tr><td>" + ASoneWebCtrl.HtmlText(danju.SelectSingleNode("danjuName").InnerText) + "</td><td>" + ASoneWebCtrl.HtmlText(danju.GetAttribute("M0004"))
					+ "</td><td><label style='cursor:hand;color:blue' onclick='window.external.removeClick(\"" + m0002 + "\");'>删除</label></td></tr>";
			}
			((mshtml.IHTMLElement)doc.getElementById("td-DanJu")).innerHTML = "<table border='0' width='100%' cellspacing='0' cellpadding='0' id='tb-DanJu'>" + str + "</table>";
		}
		#endregion

		#region 单据
		/// <summary>
		/// 选择核销单据（该业务的单据）。
		/// </summary>
		public void addClick()
		{
			// The ids already attached are passed to SelectDanJu, each followed by a semicolon,
			// for example "12;15;".
			string m0002 = "";
			foreach (XmlElement danju in this.docForm.DocumentElement.SelectNodes("danju"))
			{
				m0002 = m0002 + danju.GetAttribute("id") + ";";
			}
			// SelectDanJu receives docForm itself; the page is redrawn only when it returns OK.
			Bank.SelectDanJu selectDanJu = new Bank.SelectDanJu(this.docForm, ApplicationManager.Instance.Account.Username, this.M0102, m0002);
			if (selectDanJu.ShowDialog() == DialogResult.OK)
			{
				this.pageload();
			}
		}

		public void removeClick(string m0002)
		{
			// Removes the first danju with that id; an unknown id changes nothing and skips the
			// redraw.
			XmlNode danju = this.docForm.DocumentElement.SelectSingleNode("danju[@id='" + m0002 + "']");
			if (danju != null)
			{
				this.docForm.DocumentElement.RemoveChild(danju);
				this.pageload();
			}
		}
		#endregion

		#region 核销保存
		/// <summary>
		/// 办理进口付汇核销：附上的单据交 DoOperationBehaviorByBLJKFHHX，结果按 OTResult.SyncData 同步所列的表后提示。
		/// </summary>
		public void SaveClick()
		{
			// Each document becomes "M0005,id,M0004" and entries are joined by semicolons, so two
			// documents give "A,3,x;B,5,y".
			string docList = "";
			foreach (XmlElement danju in this.docForm.DocumentElement.SelectNodes("danju"))
			{
				docList = docList + (docList == "" ? "" : ";") + danju.GetAttribute("M0005") + "," + danju.GetAttribute("id") + "," + danju.GetAttribute("M0004");
			}
			// With no document attached, a message is shown and no request is made.
			if (docList == "")
			{
				SimMessage.SimMessageWeb.ShowSimMessageWebForm("X1", "123", 50);
				return;
			}

			// The browser is disabled while the request runs and enabled again after the result
			// message has been shown.
			this.ControlWebBrowser(this.axWebBrowser1, false);
			OperationResult result;
			try
			{
				// M0102 must be an integer; a parse error is caught below and handled like any
				// other failure.
				M01 m01 = OperationHelper.GetM01(ApplicationManager.Instance.Account.Username, int.Parse(this.M0102));
				m01.M0127 = this.M0127;
				// Each ampersand in the list is replaced with the marker *#amp#* before it is
				// sent.
				result = new DoOperationBehaviorByBLJKFHHX().Execute(m01, docList.Replace("&", "*#amp#*"), this.C0101, CompanyType.无需使用);
			}
			catch (Exception ex)
			{
				// Any exception becomes a Fail result carrying a retry message.
				LogManager.Instance.Write(LogLevel.ERROR, ex);
				result = new OperationResult();
				result.Result = OTResult.Fail;
				result.Cause.Content = "办理业务出错，请重试。";
			}

			// For SyncData, Tag lists the tables as a comma-separated string, and the result
			// becomes Success only when Sync returns true.
			if (result.Result == OTResult.SyncData)
			{
				result.Result = new SyncTablesHelper().Sync(result.Tag.Split(',')) ? OTResult.Success : OTResult.Fail;
				if (result.Result == OTResult.Fail)
				{
					result.Cause.Title = null;
					result.Cause.Content = "同步表失败";
				}
			}
			// A null title shows only the content; otherwise the title, content and grade are
			// shown.
			if (result.Cause.Title == null)
			{
				SimMessage.SimMessageWeb.ShowSimMessageWebForm(result.Cause.Content, 0);
			}
			else
			{
				SimMessage.SimMessageWeb.ShowSimMessageWebForm(result.Cause.Title, result.Cause.Content, result.Cause.Grade);
			}
			this.ControlWebBrowser(this.axWebBrowser1, true);
			// Only Success closes the form with OK; after a failure the form stays open so the
			// user can try again.
			if (result.Result == OTResult.Success)
			{
				this.DialogResult = DialogResult.OK;
				this.Close();
			}
		}
		#endregion
	}
}
