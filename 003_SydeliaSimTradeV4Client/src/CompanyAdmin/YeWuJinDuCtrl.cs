using System.Windows.Forms;

using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 业务进度（BusinessManagerWeb 的第 5 页）。For now an empty page: only what
	/// BusinessManagerWeb needs to switch to it.
	/// </summary>
	public class YeWuJinDuCtrl : UserControl, ISwitchableControl
	{
		public YeWuJinDuCtrl(string tM0101, string tM0102)
		{
			this.Name = "YeWuJinDuCtrl";
		}

		public void Activate()
		{
		}

		public void Deactivate()
		{
		}
	}
}
