using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 外汇网上服务平台的进口核销窗口（由 ASoneWebCtrl 以模态打开）。For now an empty dialog: only
	/// what ASoneWebCtrl needs to open it.
	/// </summary>
	public class AsoneJinKouWebCtrl : Form
	{
		public AsoneJinKouWebCtrl(string m0102, string shenbaoNo, string c0101, string money)
		{
			this.Name = "AsoneJinKouWebCtrl";
			this.Text = "进口付汇核销";
			this.StartPosition = FormStartPosition.CenterParent;
		}
	}
}
