/*
 * Mutable holder implementing IOperationData for the base operation fields M0101, M0107, M0131 and
 * M0108, plus the company number and operation number. The properties only read and write their
 * backing fields without checks, so strings start as null and numbers as 0.
 */
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
	/// <summary>
	/// OperationDataByDirect 的摘要说明。
	/// </summary>
	public class OperationDataByDirect :IOperationData
	{		
		//所有业务
		private string m0101;		    	
		private int m0107;			//业务方式(0、订货业务 1、一般供应业务 2、业务销售业务 5、自采供应业务 3、经营配送业务)
		private string m0131;       //第n批
		private string m0108;
		
		 

		
		public int M0107
		{
			get{ return m0107; }
			set{ m0107 = value; }
		}
		public string M0131
		{
			get{ return m0131; }
			set{ m0131 = value; }
		}
		public string M0108
		{
			get{ return m0108; }
			set{ m0108 = value; }
		}
		public string M0101
		{
			get{ return m0101; }
			set{ m0101 = value; }
		}
		
		private string companyNo;
		public string CompanyNo
		{
			get{ return companyNo; }
			set{ companyNo = value; }
		}

		private int operationNo;
		public int OperationNo
		{
			get{ return operationNo; }
			set{ operationNo = value; }
		}


	}
}
