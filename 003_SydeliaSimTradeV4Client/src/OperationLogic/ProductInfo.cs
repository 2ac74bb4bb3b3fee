/*
 * Gives static access to one product at a time: Prepare loads the product's DataSet through
 * PublicFunction.GetProductInfo and the two-argument overload also stores an XML node whose M08xx
 * child elements hold quantities and packing figures. Simple properties read columns of the first
 * row of the first table, while the sales quantity, sales unit and packing totals read the stored
 * node, so they need the two-argument Prepare first. All state is static and replaced by each
 * Prepare, so every reader sees the product prepared last. 包装信息类 is a plain holder for the four
 * packing figures.
 */
using System;
using System.Data;
using System.Globalization;
using Sydelia.SimTradeV4.Common.Utility;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Xml;
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    public class 包装信息类
    {
        private double m_体积;

        public double 体积
        {
            get { return m_体积; }
            set { m_体积 = value; }
        }
        private double m_毛重;

        public double 毛重
        {
            get { return m_毛重; }
            set { m_毛重 = value; }
        }
        private double m_净重;

        public double 净重
        {
            get { return m_净重; }
            set { m_净重 = value; }
        }
        private double m_包装单位数;

        public double 包装单位数
        {
            get { return m_包装单位数; }
            set { m_包装单位数 = value; }
        }
    }
    public class ProductInfo
    {
        private static string m_productNo = string.Empty;
        private static DataSet m_dsProduct = null;
        private static XmlNode m_m08Node = null;
        /// <summary>
        /// Only a null DataSet or one with no tables is rejected, with an ArgumentNullException
        /// whose message uses the product number just stored; the one-argument overload leaves
        /// m_m08Node as it was.
        /// </summary>
        public static void Prepare(string productNo)
        {
            m_productNo = productNo;
            PublicFunction pf = new PublicFunction();
            m_dsProduct = pf.GetProductInfo(productNo);
            if (m_dsProduct == null || m_dsProduct.Tables.Count == 0)
                throw new ArgumentNullException("m_dsProduct",string.Format("编号为{0}的商品不存在。",商品编号));
            
        }
        /// <summary>
        /// The node is stored after the lookup, so if the lookup throws, the previous node stays in
        /// place.
        /// </summary>
        public static void Prepare(string productNo, XmlNode node)
        {
            Prepare(productNo);
            m_m08Node = node;
        }
        public static string 商品编号
        {
            get { return m_productNo; }
        }
        public static string 海关代码
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0402"].ToString(); }
        }
        public static string 中文名称
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0406"].ToString(); }
        }
        public static string 英文名称
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0407"].ToString(); }
        }
        public static string 中文描述
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0408"].ToString(); }
        }
        public static string 英文描述
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0409"].ToString(); }
        }

        /// <summary>
        /// Picks column B0410S when the sales quantity from the node is above 1, otherwise B0410; a
        /// quantity of 1 or 0.5 gives B0410, 2 gives B0410S.
        /// </summary>
        public static string 销售单位
        {
            get
            {
                if (获得产品销售数量 > 1)
                    return m_dsProduct.Tables[0].Rows[0]["B0410S"].ToString();
                else
                    return m_dsProduct.Tables[0].Rows[0]["B0410"].ToString();
            }
        }

        /// <summary>
        /// Parsed with the invariant culture, so "2.5" reads as 2.5 whatever the machine's locale;
        /// an empty or non-numeric value throws FormatException.
        /// </summary>
        public static float 单位换算
        {
            get
            {
                return float.Parse(m_dsProduct.Tables[0].Rows[0]["B0411"].ToString(), CultureInfo.InvariantCulture);
            }
        }

        /// <summary>
        /// Same singular/plural column choice as the sales unit, but driven by the count passed in:
        /// 1 gives B0412, 3 gives B0412S.
        /// </summary>
        public static string 外包装单位(int productCount)
        {
            if (productCount > 1)
                return m_dsProduct.Tables[0].Rows[0]["B0412S"].ToString();
            else
                return m_dsProduct.Tables[0].Rows[0]["B0412"].ToString();
        }
        public static float 外包装毛重
        {
            get
            {
               return float.Parse(m_dsProduct.Tables[0].Rows[0]["B0413"].ToString(), CultureInfo.InvariantCulture);
            }
        }
        public static float 外包装净重
        {
            get
            {
                return float.Parse(m_dsProduct.Tables[0].Rows[0]["B0415"].ToString(), CultureInfo.InvariantCulture);
            }
        }
        public static string 报检单相关
        {
            get { return m_dsProduct.Tables[0].Rows[0]["B0418"].ToString(); }
        }

        /// <summary>
        /// The package count is truncated by the int cast, so 12.9 becomes 12.
        /// </summary>
        public static int 获得外包装总数量(int productCount)
        {
            return (int)(GetProductsPackingInfo(商品编号, productCount).包装单位数);
        }
        public static float 获得外包装毛重总重量(int productCount)
        {
            return (float)(GetProductsPackingInfo(商品编号, productCount).毛重);
        }

        /// <summary>
        /// Reads M0811 to M0814 from the stored node, one invariant-culture parse each; a missing
        /// element fails at InnerText.
        /// </summary>
        private static 包装信息类 GetProductsPackingInfo(String productNo, int productCount)
        {
            包装信息类 tPackingInfo = new 包装信息类(); 
            tPackingInfo.体积 = double.Parse(m_m08Node.SelectSingleNode("M0811").InnerText, CultureInfo.InvariantCulture);
            tPackingInfo.毛重 = double.Parse(m_m08Node.SelectSingleNode("M0812").InnerText, CultureInfo.InvariantCulture);
            tPackingInfo.净重 = double.Parse(m_m08Node.SelectSingleNode("M0813").InnerText, CultureInfo.InvariantCulture);
            tPackingInfo.包装单位数 = double.Parse(m_m08Node.SelectSingleNode("M0814").InnerText, CultureInfo.InvariantCulture);
            return tPackingInfo;
        }

        /// <summary>
        /// Read afresh from M0805 on every access, so it always follows the most recently stored
        /// node.
        /// </summary>
        public static double  获得产品销售数量
        {
            get { return double.Parse(m_m08Node.SelectSingleNode("M0805").InnerText, CultureInfo.InvariantCulture); }
        }

    }
}
