/*
 * A business manager page that shows one business and its documents. GetBusiness reads the M01 row
 * joined to its stage name in A15, and the M00 documents flagged Y joined to their names in A14.
 * OnLoad then renders the dataset's XML through an XSLT into the page's content element. bLoad
 * records that OnLoad has run, so Activate redraws only a page that has already been loaded, and
 * ChangePage forwards a page number to the owning BusinessManagerWeb.
 */
using System.Data;
using System.Data.OleDb;

using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.Utility;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 业务管理的首页（BusinessManagerWeb 的第 0 页）：业务的对方、类型、阶段和说明（M01，阶段名取自 A15），
	/// 以及该业务的单据（M00，单据名取自 A14）。
	/// </summary>
	public class BusinessManager_MainWebCtrl : WebContainerControl, ISwitchableControl
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private BusinessManagerWeb paraForm;
		private string selM0101 = "";
		private string selM0102 = "";
		/// <summary>
		/// Set by the first OnLoad; until then Activate does nothing.
		/// </summary>
		private bool bLoad = false;

		public BusinessManager_MainWebCtrl(string tM0101, string tM0102, string tM0108, string tM0107, BusinessManagerWeb f)
		{
			paraForm = f;
			selM0101 = tM0101;
			selM0102 = tM0102;
			InitializeComponent();
			InitializeWebControl(this, axWebBrowser1, "html-company-BusinessManager_Main.html");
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
			// BusinessManager_MainWebCtrl
			// 
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "BusinessManager_MainWebCtrl";
			this.Size = new System.Drawing.Size(560, 392);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}

		public void OnLoad()
		{
			bLoad = true;
			DataSet ds = GetBusiness();
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLElement content = doc.getElementById("content");
			// ds.GetXml writes each row as an element named after its table, M01 or M00, and the
			// XSLT transforms that XML.
			content.innerHTML = XsltReader.Transform(ds.GetXml(), "html-company-BusinessManager_Main.xslt");
		}

		public void ChangePage(string pageNum)
		{
			paraForm.ChangePage(pageNum);
		}

		//业务（M01，阶段名 A1504）及其单据（M00，单据名 A1403）
		private DataSet GetBusiness()
		{
			DataSet ds = new DataSet();
			using (OleDbConnection conn = DBObject.GetConnection())
			{
				// The left outer join keeps the business even when no A15 step matches its M0105,
				// M0106 and M0109, in which case A1504 is empty; M0111 is formatted as yyyy-MM-dd
				// in the query.
				string strSql = "select M0101,M0102,M0103,M0104,M0107,M0109,M0110,format(M0111,'yyyy-MM-dd') as M0111,M0113,A1504 from M01 left outer join A15 on M01.M0105=A15.A1501 and M01.M0106=A15.A1502 and M01.M0109=A15.A1505 where M0101=@M0101 and M0102=@M0102";
				OleDbDataAdapter da = new OleDbDataAdapter(strSql, conn);
				da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", OleDbType.VarChar));
				da.SelectCommand.Parameters["@M0101"].Value = selM0101.Trim();
				da.SelectCommand.Parameters.Add(new OleDbParameter("@M0102", OleDbType.Integer));
				// selM0102 must be an integer string, or int.Parse throws before the query runs.
				da.SelectCommand.Parameters["@M0102"].Value = int.Parse(selM0102);
				da.Fill(ds, "M01");

				// Lists only documents with M0021 = 'Y', earliest M0008 first, where M0001 and
				// M0022 match the business's M0101 and M0102.
				strSql = "select M0002,M0004,M0005,A1403,M0011,format(M0008,'yyyy-MM-dd') as M0008 from M00 left outer join A14 on M00.M0005=A14.A1401 where M0001=@M0001 and M0022=@M0022 and M0021='Y' order by M0008";
				da = new OleDbDataAdapter(strSql, conn);
				// OleDb binds parameters by position, not by name, so they are added in the order
				// they appear in the SQL.
				da.SelectCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarChar));
				da.SelectCommand.Parameters["@M0001"].Value = selM0101.Trim();
				da.SelectCommand.Parameters.Add(new OleDbParameter("@M0022", OleDbType.Integer));
				da.SelectCommand.Parameters["@M0022"].Value = int.Parse(selM0102);
				da.Fill(ds, "M00");
				da.Dispose();
			}
			return ds;
		}

		#region ISwitchableControl 成员

		//切换回本页时重新显示业务的当前状态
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
