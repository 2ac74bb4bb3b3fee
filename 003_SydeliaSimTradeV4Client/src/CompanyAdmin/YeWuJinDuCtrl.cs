/*
 * A progress page for one business. GetJinDu reads the business through CompanyLogic, then reads
 * the A15 steps for its M0105 and M0106 ordered by A1505, and then its R01 records. OnLoad renders
 * the resulting dataset through an XSLT into the page. When no M01 row exists, the dataset is
 * rendered without the A15 and R01 tables. Activate redraws only after OnLoad has run once.
 */
using System.Data;
using System.Data.OleDb;

using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Utility;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 业务进度（BusinessManagerWeb 的第 5 页）：按业务的结算方式和贸易术语（M0105、M0106）列出 A15 的各步骤，
	/// 步骤是否完成看 M0108 在 A1505 位上的标志，当前阶段为 M0109；以及该业务的记录（R01）。
	/// </summary>
	public class YeWuJinDuCtrl : WebContainerControl, ISwitchableControl
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private string selM0101 = "";
		private string selM0102 = "";
		private bool bLoad = false;

		public YeWuJinDuCtrl(string tM0101, string tM0102)
		{
			selM0101 = tM0101;
			selM0102 = tM0102;
			InitializeComponent();
			InitializeWebControl(this, axWebBrowser1, "html-company-YeWuJinDu.html");
		}

		private void InitializeComponent()
		{
			this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
			this.SuspendLayout();
			// 
			// axWebBrowser1
			// 
			this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.axWebBrowser1.Enabled = true;
			this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
			this.axWebBrowser1.Size = new System.Drawing.Size(560, 392);
			this.axWebBrowser1.TabIndex = 0;
			// 
			// YeWuJinDuCtrl
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "YeWuJinDuCtrl";
			this.Size = new System.Drawing.Size(560, 392);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}

		public void OnLoad()
		{
			bLoad = true;
			DataSet ds = GetJinDu();
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLElement content = doc.getElementById("content");
			content.innerHTML = XsltReader.Transform(ds.GetXml(), "html-company-YeWuJinDu.xslt");
		}

		//业务（M01）、其步骤（A15）和记录（R01）
		private DataSet GetJinDu()
		{
			DataSet ds = new CompanyLogic().GetM01ByM0102(selM0101.Trim(), selM0102);
			// Without a business row there is no M0105 or M0106 to look up, so A15 and R01 are not
			// read.
			if (ds.Tables["M01"].Rows.Count == 0)
			{
				return ds;
			}
			using (OleDbConnection conn = DBObject.GetConnection())
			{
				string strSql = "select A1503,A1504,A1505 from A15 where A1501=@A1501 and A1502=@A1502 order by A1505";
				OleDbDataAdapter da = new OleDbDataAdapter(strSql, conn);
				da.SelectCommand.Parameters.Add(new OleDbParameter("@A1501", OleDbType.Integer));
				// The values are taken from the first M01 row; OleDb binds them by position, so
				// A1501 must be added before A1502.
				da.SelectCommand.Parameters["@A1501"].Value = ds.Tables["M01"].Rows[0]["M0105"];
				da.SelectCommand.Parameters.Add(new OleDbParameter("@A1502", OleDbType.Integer));
				da.SelectCommand.Parameters["@A1502"].Value = ds.Tables["M01"].Rows[0]["M0106"];
				da.Fill(ds, "A15");

				// R0110 is formatted in the query as a date and time to the second.
				strSql = "select R0102,format(R0110,'yyyy-MM-dd HH:mm:ss') as R0110 from R01 where R0101=@R0101 and R0102=@R0102";
				da = new OleDbDataAdapter(strSql, conn);
				da.SelectCommand.Parameters.Add(new OleDbParameter("@R0101", OleDbType.VarChar));
				da.SelectCommand.Parameters["@R0101"].Value = selM0101.Trim();
				da.SelectCommand.Parameters.Add(new OleDbParameter("@R0102", OleDbType.Integer));
				// int.Parse throws if selM0102 is not an integer.
				da.SelectCommand.Parameters["@R0102"].Value = int.Parse(selM0102);
				da.Fill(ds, "R01");
				da.Dispose();
			}
			return ds;
		}

		#region ISwitchableControl 成员

		//切换回本页时重新显示业务的当前进度
		public void Activate()
		{
			if (bLoad)
			{
				OnLoad();
			}
		}

		public void Deactivate()
		{
		}

		#endregion
	}
}
