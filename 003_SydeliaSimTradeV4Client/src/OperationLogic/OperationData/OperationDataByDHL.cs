namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
    /// <summary>
    /// 操作业务数据结构：货物运输-----代运费
    /// </summary>
    public class OperationDataByDHL : OperationDataBase
    {
        /// <summary>
        /// 是否委托我司运费：0   不委托
        ///                   1   委托
        /// </summary>
        private int m0105;

        /// <summary>
        /// 是否第三方运费：0   不是第三方运费
        ///                 1   是第三方运费
        /// </summary>
        private int m0106;

        /// <summary>
        /// 提单编号
        /// </summary>
        private string m0139;

        /// <summary>
        /// 是否委托我司运费：0   不委托
        ///                   1   委托
        /// </summary>
        public int M0105
        {
            // No range check is made here, so values other than 0 or 1 are stored as given.
            get { return m0105; }
            set { m0105 = value; }
        }

        /// <summary>
        /// 是否第三方运费：0   不是第三方运费
        ///                 1   是第三方运费
        /// </summary>
        public int M0106
        {
            get { return m0106; }
            set { m0106 = value; }
        }

        /// <summary>
        /// 提单编号
        /// </summary>
        public string M0139
        {
            get { return m0139; }
            set { m0139 = value; }
        }
    }
}
