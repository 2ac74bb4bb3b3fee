/*
 * Opens the inherited application window at step "3" for an insurer. The insurer is the A0401 of
 * the first A04 building row whose A0402 is 4, or null when no building list or row exists.
 */
using System.Data;

namespace Sydelia.SimTradeV4.Client.Insurance
{
	/// <summary>
	/// 投保窗口（由 InsuranceMainForm 以模态打开）：即保险公司的投保业务，shenqingkaizhengWebForm 的
	/// 投保步骤（flag 3），向城市地图上的保险公司（A0402 为 4）投保。
	/// </summary>
	public class InsureForm : Bank.shenqingkaizhengWebForm
	{
		public InsureForm() : base(GetInsurer(), "3")
		{
		}

		private static string GetInsurer()
		{
			DataSet buildings = ApplicationManager.Instance.Account.A04BuildingList;
			if (buildings == null || buildings.Tables.Count == 0)
			{
				return null;
			}
			DataRow[] rows = buildings.Tables[0].Select("A0402 = 4");
			return rows.Length > 0 ? rows[0]["A0401"] as string : null;
		}
	}
}
