namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
    //办理进口核销备案
    /// <summary>
    /// Data holder for a business record with the two fields M0105 and M0139.
    /// </summary>
    public class OperationDataByBLJKHXBA : OperationDataBase
    {

        private int m0105;

        private string m0139;




        public int M0105
        {
            get { return m0105; }
            set { m0105 = value; }
        }


        public string M0139
        {
            get { return m0139; }
            set { m0139 = value; }
        }
    }
}
