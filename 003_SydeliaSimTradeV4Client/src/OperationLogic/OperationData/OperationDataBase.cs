/*
 * Operation data that adds two free string fields, Reserve1 and DanJuList, to the inherited
 * direct-operation fields; both start as null.
 */
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
	/// <summary>
	/// OperationDataBase 的摘要说明。
	/// </summary>
	public class OperationDataBase  : OperationDataByDirect
	{
		
		private string reserve1;

		public string Reserve1
		{
			get{ return reserve1; }
			set{ reserve1 = value; }
		}

		private string danJuList;

		public string DanJuList
		{
			get{ return danJuList; }
			set{ danJuList = value; }
		}

	}
}
