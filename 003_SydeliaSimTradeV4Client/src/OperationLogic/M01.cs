/*
 * Holds one M01 record as plain properties, each backed by a private field. No values are checked
 * or converted, so null strings and any numbers are stored exactly as given.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    public class M01
    {
        /// <summary>
        /// M0131 has no description. The 申请证明 behavior copies it into the operation data together
        /// with M0101, M0107 and M0108.
        /// </summary>
        private string m0131;

        public string M0131
        {
            get { return m0131; }
            set { m0131 = value; }
        }

        private string m0101;

        /// <summary>
        /// 企业标识
        /// </summary>
        public string M0101
        {
            get { return m0101; }
            set { m0101 = value; }
        }

        /// <summary>
        /// M0102 is an int and serves as OperationNo in the 申请证明 operation data.
        /// </summary>
        private int m0102;

        /// <summary>
        /// 申报类别编号
        /// </summary>
        public int M0102
        {
            get { return m0102; }
            set { m0102 = value; }
        }

        private string m0103;

        /// <summary>
        /// 申报类别
        /// </summary>
        public string M0103
        {
            get { return m0103; }
            set { m0103 = value; }
        }

        private string m0104;

        /// <summary>
        /// 表头编号
        /// </summary>
        public string M0104
        {
            get { return m0104; }
            set { m0104 = value; }
        }

        private int m0105;

        /// <summary>
        /// 限制类型
        /// </summary>
        public int M0105
        {
            get { return m0105; }
            set { m0105 = value; }
        }

        private int m0106;

        /// <summary>
        /// 报关总次数
        /// </summary>
        public int M0106
        {
            get { return m0106; }
            set { m0106 = value; }
        }

        /// <summary>
        /// The column of the same name in table M01 decides which A14 rows DocClass.NeedAddDoc
        /// returns besides those with A1404=0.
        /// </summary>
        private int m0107;

        /// <summary>
        /// 预约申报次数
        /// </summary>
        public int M0107
        {
            get { return m0107; }
            set { m0107 = value; }
        }

        private string m0108;

        /// <summary>
        /// 经营范围
        /// </summary>
        public string M0108
        {
            get { return m0108; }
            set { m0108 = value; }
        }

        /// <summary>
        /// Stored as a plain int. No rule about document type changes is enforced in this class.
        /// </summary>
        private int m0109;

        /// <summary>
        /// 允许变更。说明允许用户在<i> 同一大类下面 </i> 变更单据类型，不允许跨大类
        /// </summary>
        public int M0109
        {
            get { return m0109; }
            set { m0109 = value; }
        }

        private string m0139;

        /// <summary>
        /// 归类小类标识
        /// </summary>
        public string M0139
        {
            set { m0139 = value; }
            get { return m0139; }
        }

        /// <summary>
        /// M0140 is a float while the related M0139 is a string, so the two values are compared and
        /// stored with different types.
        /// </summary>
        private float m0140;

        /// <summary>
        /// 归类大类标识
        /// </summary>
        public float M0140
        {
            set { m0140 = value; }
            get { return m0140; }
        }

        private string m0152;//从界面操作页面=》基本页面=》操作设置所得

        /// <summary>
        /// 上报保税物流企业内部仓库总表状况
        /// </summary>
        public string M0152
        {
            set { m0152 = value; }
            get { return m0152; }
        }

        private string m0159;//从界面操作页面=》基本页面=》操作设置所得

        /// <summary>
        /// 用于判断是否实行以下规则"‘申报入仓’需要申报单件，如需放弃申报，可有多种方式（具体请参照网上申报规定）；‘报销不申报出仓’、‘转厂不申报出仓’都需要申报单件；‘非报关加工的不申报出仓’不需要申报单件；‘不申报入仓的不申报出仓’不需要申报单件；‘放弃申报的不申报出仓’可以选择跟正常单件一样申报，也可以选择不需要申报单件。"
        /// </summary>
        public string M0159
        {
            set { m0159 = value; }
            get { return m0159; }
        }

        /// <summary>
        /// Stored as a plain int with no range check, so zero or negative values are kept as given.
        /// </summary>
        private int m0127;//从界面操作页面=》基本页面=》操作设置所得

        /// <summary>
        /// 用于判断备案账册数量
        /// </summary>
        public int M0127
        {
            set { m0127 = value; }
            get { return m0127; }
        }
    }
}
