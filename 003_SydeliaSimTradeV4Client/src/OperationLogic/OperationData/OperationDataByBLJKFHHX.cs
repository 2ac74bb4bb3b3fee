/*
 * Plain data holder for this operation type that adds an int M0127 and a short A0444, as get/set
 * properties, to OperationDataBase.
 */
using System.Data.OleDb;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
    public class OperationDataByBLJKFHHX : OperationDataBase
    {
        //以下是业务专用变量

        //M0127	用汇方式
	    private int m0127;	   
		
        public int M0127
        {
           get { return m0127; }
           set { m0127 = value; }
        }
        
        

        //以下是系统公用变量
        //币种
        private short a0444;
        
        public short A0444
        {
            get { return a0444; }
            set { a0444 = value; }
        }        

    }
}
