/*
 * Extends OperationDataBase with four more unchecked fields: strings M0139 and M0152, float M0140
 * and int M0127. Each starts at its type's default.
 */
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
	/// <summary>
	/// OperationDataByTiHuo 的摘要说明。
	/// </summary>
	public class OperationDataByTiHuo : OperationDataBase
	{
		private string m0139;
		private string m0152;
		private float m0140;
		private int m0127;

		public string M0139
		{
			get{ return m0139; }
			set{ m0139 = value; }
		}

		public string M0152
		{
			get{ return m0152; }
			set{ m0152 = value; }
		}

		public float M0140
		{
			get{ return m0140; }
			set{ m0140 = value; }
		}

		public int M0127
		{
			get{ return m0127; }
			set{ m0127 = value; }
		}
	}
}
