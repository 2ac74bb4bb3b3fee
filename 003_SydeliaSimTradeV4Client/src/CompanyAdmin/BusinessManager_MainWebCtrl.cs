using System.Windows.Forms;

using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 业务管理的首页（BusinessManagerWeb 的第 0 页）。For now an empty page: only what
	/// BusinessManagerWeb needs to switch to it.
	/// </summary>
	public class BusinessManager_MainWebCtrl : UserControl, ISwitchableControl
	{
		public BusinessManager_MainWebCtrl(string tM0101, string tM0102, string tM0108, string tM0107, BusinessManagerWeb f)
		{
			this.Name = "BusinessManager_MainWebCtrl";
		}

		public void Activate()
		{
		}

		public void Deactivate()
		{
		}
	}
}
