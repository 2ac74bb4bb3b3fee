/*
 * Plain data holder, derived from OperationDataBase, that carries three values in read-write
 * properties with no checks: the integers M0105 and M0127 and the string M0139.
 */
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Bank;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
	public class OperationDataByBaoJian : OperationDataBase
	{
		private int m0105;
		private string m0139;
		private int m0127;

		public int M0105
		{
			get
			{
				return this.m0105;
			}
			set
			{
				this.m0105 = value;
			}
		}
		public string M0139
		{
			get
			{
				return this.m0139;
			}
			set
			{
				this.m0139 = value;
			}
		}
		public int M0127
		{
			get
			{
				return this.m0127;
			}
			set
			{
				this.m0127 = value;
			}
		}
		
	}
}
