/*
 * Scores an entry-goods transfer notice (XML) against the company record, the contract XML and
 * product data, and returns a pass flag, an XML feedback string and a percentage score. CheckDocX
 * loads the reference data through PublicFunction and takes the notice from the argument or, when
 * that is empty, from the stored M0018 column. It then checks 16 fields in a fixed order,
 * subtracting from ScoresDst and appending one feedback node for each field that fails. Finally it
 * compares ScoresDst/ScoresAll*100 with the pass rate for document type "28". ScoresDst is set
 * when the instance is created, not inside CheckDocX, so each call subtracts from whatever earlier
 * calls left.
 */
using System;
using System.Text;
using System.Data;
using System.Xml;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 验证入境货物调离通知单
    /// </summary>
    public class CheckDocM28
    {
        private DataSet ds;                     //调离通知单通知单数据
        private string sM0001 = "";				//企业内部编号
        private string sM0002 = "0";				//报关编号
        /// <summary>
        /// Default pass threshold in percent; CheckDocX replaces it with the configured rate before
        /// scoring.
        /// </summary>
        private double Degree = 50;				//数据完整度
        /// <summary>
        /// Equals the number of fields checked (16); the payment-method checks count as one field
        /// because at most one of their branches can match.
        /// </summary>
        double ScoresAll = 16;					//满分数
        /// <summary>
        /// Starts at full marks and is reduced by each failed check; fuzzy text checks subtract a
        /// fraction instead of a whole point.
        /// </summary>
        double ScoresDst = 16;					//实际分数
        double Scores = 0;						//实测分数
        private PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Holds the parsed notice after CheckDocX has run; the field checks read it through
        /// PF.GetXmlNode.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Holds the contract XML found through the business number; it supplies the contract
        /// number, value, payment method, dates, quantity and product code.
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();

        /// <summary>
        /// 无参的构造器
        /// </summary>
        public CheckDocM28(){}

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="M0001">企业内部编号</param>
        /// <param name="M0002">报关编号</param>
        public CheckDocM28(string M0001, string M0002)
        {
            // These two keys drive every lookup; the parameterless constructor leaves them as ""
            // and "0".
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 验证入境货物调离通知单
        /// </summary>
        /// <param name="AnXML">要验证的入境货物调离通知单的Xml字符串</param>
        /// <returns>
        /// 验证占比；
        /// 验证结果;
        /// 实际分数/满分*100；
        /// </returns>
        public string[] CheckDocX(string AnXML)
        {
            double dblCompare = 1;						//公有存储变量
            string strMsg = "";                     //返回对比结果的文字说明
            string M2801 = "";						//入境货物调离通知单的xml字符串
            string strText = "";                    // 存储节点文本内容
            PublicFunction PF = new PublicFunction();

            // These lookups run before the try block, so their exceptions reach the caller instead
            // of being logged and turned into a fail result.
            DataSet dsCompanyInfo = PF.GetCompanyInfo(sM0001);//查询企业信息
            Degree = PF.GetDocPassRate("28");					//提取调离通知单占比信息

            string BusinessNo = PF.GetBusinessNo(sM0001, sM0002);	//提取内部编号
            // With no resolver, external resources referenced by the contract XML are not fetched
            // while it loads.
            docM07.XmlResolver = null;
            docM07.LoadXml(PF.GetContractInfo(sM0001, BusinessNo));	//提取合同信息

            //输出流 （效率高，可重复使用）
            StringBuilder strResult = new StringBuilder();
            strResult.Append("<r>");

            // Slot 0 is the flag ("0" pass, "1" fail), slot 1 the feedback XML and slot 2 the
            // score; these defaults are what an early exception leaves in slots 0 and 2.
            string[] StrResover = new string[3];
            StrResover[0] = "0";
            StrResover[1] = "";
            StrResover[2] = "0";

            try
            {
                //STEP 1,提取入境货物调离通知单的xml字符串+++++++++++++++++++++++++
                if (AnXML == "")
                {
                    //读取数据库的入境货物调离通知单的xml字符串
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    // Only the first row is read; if M0018 is an empty string, M2801 stays "" and
                    // LoadXml throws, so the catch returns a fail with score "0".
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")//数据库报检委托书表中M0018字段的值不为空的时候的操作是：
                    {
                        // The column holds binary data, which is decoded as UTF-8 to get the XML
                        // text.
                        byte[] DataBuffer = (byte[])ds.Tables[0].Rows[0]["M0018"];//转换成二进制
                        M2801 = System.Text.Encoding.UTF8.GetString(DataBuffer); //返回结果为双字节结果，需要转换成字符串
                    }
                }
                else
                {
                    //直接使用传进来的xml
                    M2801 = AnXML;
                }
                doc.XmlResolver = null;
                // Any parse failure here jumps to the catch, so no field checks run.
                doc.LoadXml(M2801);//为XML文件提供load方法，在当前的XML文档导入数据、元素、文本流、文件，此时加载的是M18字段的数据

                //STEP 2,验证入境货物调离通知单的xml字符串+++++++++++++++++++++++++

                //验证  商品描述
                string strM2807 = PF.GetXmlNode(doc, "M2807");
                // The company field A0407 is the reference for three fuzzy checks (M2807, M2817,
                // M2828); a match ratio of 0.75 from StringAnalyser subtracts 0.25.
                string strAll = dsCompanyInfo.Tables[0].Rows[0]["A0407"].ToString();
                strText = strAll;
                dblCompare = JudgeFunction.StringAnalyser(strText, strM2807);
                if (dblCompare < 1)
                {
                    ScoresDst -= (1 - dblCompare);
                    strMsg = PF.GetMsgStr("M28", "1");
                    // Each failure appends a node holding the message looked up by document "M28"
                    // and check number, plus the expected text.
                    strResult.Append(PF.SetXmlNode("M2807", strMsg, strText));
                }
                //验证被监装运口岸
                string strM2808 = PF.GetXmlNode(doc, "M2808");
                // A0403 is the expected value for the port and place fields M2808, M2818 and
                // M2829.
                string strA0403 = dsCompanyInfo.Tables[0].Rows[0]["A0403"].ToString();
                strText = strA0403;
                if (!JudgeFunction.StrEquals(strM2808, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "2");
                    strResult.Append(PF.SetXmlNode("M2808", strMsg, strText));
                }
                //验证合同/订单号
                string strM2809 = PF.GetXmlNode(doc, "M2809");
                // The contract number M0717 is also the expected value for the transfer batch
                // number M2830.
                string strM0717 = PF.GetXmlNode(docM07, "M0717");
                strText = strM0717;
                if (!JudgeFunction.StrEquals(strM2809, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "3");
                    strResult.Append(PF.SetXmlNode("M2809", strMsg, strText));
                }
                //验证合同总值
                string strM2810 = PF.GetXmlNode(doc, "M2810");
                // The contract value M0718 is also the expected value for the transfer weight
                // M2839.
                string strM0718 = PF.GetXmlNode(docM07, "M0718");
                strText = strM0718;
                // A non-numeric value loses the point without comparison; a numeric one must equal
                // the contract value exactly as a double.
                if (JudgeFunction.StrIsDouble(strM2810))//如果是数字
                {
                    double dCompare = 0;
                    double dCorrect = 1;
                    dCompare = JudgeFunction.StrToDouble(strM2810);
                    dCorrect = JudgeFunction.StrToDouble(strText);
                    if (dCompare != dCorrect)
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "4");
                        strResult.Append(PF.SetXmlNode("M2810", strMsg, strText));
                    }
                }
                else
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "4");
                    strResult.Append(PF.SetXmlNode("M2810", strMsg, strText));
                }
                //验证付款方式
                string strM2811 = PF.GetXmlNode(doc, "M2811");
                // The contract payment code selects which answers are accepted: 1 letter of
                // credit, 2 D/A, 3 D/P, 4 T/T, each as the Chinese name, the abbreviation or a
                // digit code.
                string strM0720 = PF.GetXmlNode(docM07, "M0720");  //支付方式
                // Each branch applies to one code only, so at most one point is lost here, and any
                // other code skips the check; strText is set only on failure so that the feedback
                // lists the accepted forms.
                if (strM0720.Equals("1") && !strM2811.Trim().Equals("信用证") &&
                    !JudgeFunction.StrEquals(strM2811, "L/C") && !strM2811.Trim().Equals("6"))
                {
                    // For example, code "1" with the answer "L/C" passes, while "T/T" fails and
                    // shows these three accepted forms.
                    strText = "信用证，L/C或6";
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "5");
                    strResult.Append(PF.SetXmlNode("M2811", strMsg, strText));
                }
                if (strM0720.Equals("3") && !strM2811.Trim().Equals("付款交单") &&
                    !JudgeFunction.StrEquals(strM2811, "D/P") && !strM2811.Trim().Equals("4"))
                {
                    strText = "付款交单，D/P或4";
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "5");
                    strResult.Append(PF.SetXmlNode("M2811", strMsg, strText));
                }
                if (strM0720.Equals("2") && !strM2811.Trim().Equals("承兑交单") &&
                    !JudgeFunction.StrEquals(strM2811, "D/A") && !strM2811.Trim().Equals("5"))
                {
                    strText = "承兑交单，D/A或5";
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "5");
                    strResult.Append(PF.SetXmlNode("M2811", strMsg, strText));
                }
                if (strM0720.Equals("4") && !strM2811.Trim().Equals("电汇") &&
                    !JudgeFunction.StrEquals(strM2811, "T/T") && !strM2811.Trim().Equals("1"))
                {
                    strText = "电汇，T/T或1";
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "5");
                    strResult.Append(PF.SetXmlNode("M2811", strMsg, strText));
                }
                //验证签约日期
                string strM2812 = PF.GetXmlNode(doc, "M2812");
                string strM0711 = PF.GetXmlNode(docM07, "M0711");
                // An unparsable date gives message 6; a valid date strictly earlier than the
                // contract date M0711 gives message 7, so the same day passes.
                if (JudgeFunction.StrIsDate(strM2812))
                {
                    DateTime dtM0711 = JudgeFunction.StrToDateTime(strM0711);
                    DateTime dtM2812 = JudgeFunction.StrToDateTime(strM2812);
                    if (dtM2812 < dtM0711)
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "7");
                        strResult.Append(PF.SetXmlNode("M2812", strMsg, ""));
                    }
                }
                else
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "6");
                    strResult.Append(PF.SetXmlNode("M2812", strMsg, ""));
                }
                //验证出单日期
                string strM2813 = PF.GetXmlNode(doc, "M2813");
                // The issue date is checked against the same contract date M0711 read for the
                // signing-date check.
                if (JudgeFunction.StrIsDate(strM2813))
                {
                    DateTime dtM0711 = JudgeFunction.StrToDateTime(strM0711);
                    DateTime dtM2813 = JudgeFunction.StrToDateTime(strM2813);
                    if (dtM2813 < dtM0711)
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "9");
                        strResult.Append(PF.SetXmlNode("M2813", strMsg, ""));
                    }
                }
                else
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "8");
                    strResult.Append(PF.SetXmlNode("M2813", strMsg, ""));
                }

                //验证商品名称及规格
                string strM2817 = PF.GetXmlNode(doc, "M2817");
                // strText is reassigned before each check because the same variable carries the
                // expected value into the feedback node.
                strText = strAll;
                dblCompare = JudgeFunction.StringAnalyser(strText, strM2817);
                if (dblCompare < 1)
                {
                    ScoresDst -= (1 - dblCompare);
                    strMsg = PF.GetMsgStr("M28", "10");
                    strResult.Append(PF.SetXmlNode("M2817", strMsg, strText));
                }
                //验证启运口岸
                string strM2818 = PF.GetXmlNode(doc, "M2818");
                strText = strA0403;
                if (!JudgeFunction.StrEquals(strM2818, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "11");
                    strResult.Append(PF.SetXmlNode("M2818", strMsg, strText));
                }
                //验证运输工具名称
                string strM2828 = PF.GetXmlNode(doc, "M2828");
                strText = strAll;
                dblCompare = JudgeFunction.StringAnalyser(strText, strM2828);
                if (dblCompare < 1)
                {
                    ScoresDst -= (1 - dblCompare);
                    strMsg = PF.GetMsgStr("M28", "12");
                    strResult.Append(PF.SetXmlNode("M2828", strMsg, strText));
                }
                //验证调入地点
                string strM2829 = PF.GetXmlNode(doc, "M2829");
                strText = strA0403;
                if (!JudgeFunction.StrEquals(strM2829, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "13");
                    strResult.Append(PF.SetXmlNode("M2829", strMsg, strText));
                }
                //验证调离批次号
                string strM2830 = PF.GetXmlNode(doc, "M2830");
                strText = strM0717;
                if (!JudgeFunction.StrEquals(strM2830, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "14");
                    strResult.Append(PF.SetXmlNode("M2830", strMsg, strText));
                }
                //验证调离重量
                string strM2839 = PF.GetXmlNode(doc, "M2839");
                strText = strM0718;
                if (JudgeFunction.StrIsDouble(strM2839))
                {
                    double dCompare = 0;
                    double dCorrect = 1;
                    dCompare = JudgeFunction.StrToDouble(strM2839);
                    dCorrect = JudgeFunction.StrToDouble(strText);
                    if (dCompare != dCorrect)
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "15");
                        strResult.Append(PF.SetXmlNode("M2839", strMsg, strText));
                    }
                }
                else
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "15");
                    strResult.Append(PF.SetXmlNode("M2839", strMsg, strText));
                }
                //验证货物名称
                XmlNode xml = docM07.DocumentElement;
                // "//M0803" matches at any depth, and only the first match is used as the product
                // code.
                XmlNodeList xnList = xml.SelectNodes("//M0803");
                string strM2840 = PF.GetXmlNode(doc, "M2840");
                if (xnList.Count > 0)
                {
                    XmlElement xe = (XmlElement)xnList[0]; //读取节点
                    string strProductCode = xe.InnerText.Trim();
                    DataSet dsProductInfo = PF.GetProductInfo(strProductCode);
                    // If the product lookup returns no rows, indexing Rows[0] throws and the outer
                    // catch fails the whole document.
                    string B0403 = dsProductInfo.Tables[0].Rows[0]["B0403"].ToString();
                    strText = B0403;
                    if (!JudgeFunction.StrEquals(strM2840, strText))
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "16");
                        strResult.Append(PF.SetXmlNode("M2840", strMsg, strText));
                    }
                }
                else
                {
                    // A contract without an M0803 node loses this point, and the feedback has no
                    // expected text.
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "16");
                    strResult.Append(PF.SetXmlNode("M2840", strMsg, ""));
                }
                //验证数量
                string strM2841 = PF.GetXmlNode(doc, "M2841");
                string strM0714 = PF.GetXmlNode(docM07, "M0714");
                strText = strM0714;
                // StrIsDouble decides only whether a comparison is made; int.Parse then needs
                // whole numbers, and a parse failure leaves the defaults 0 and 1 in place.
                if (JudgeFunction.StrIsDouble(strM2841))
                {
                    int Compare = 0;
                    int Correct = 1;
                    try
                    {
                        // For example, "5" against a contract quantity of "5" matches, while "5.5"
                        // fails to parse, leaves Compare at 0, and loses the point against 5.
                        Compare = int.Parse(strM2841);
                    }
                    catch { }
                    try
                    {
                        Correct = int.Parse(strText);
                    }
                    catch { }

                    if (Compare != Correct)
                    {
                        ScoresDst--;
                        strMsg = PF.GetMsgStr("M28", "17");
                        strResult.Append(PF.SetXmlNode("M2841", strMsg, strText));
                    }
                }
                else
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "17");
                    strResult.Append(PF.SetXmlNode("M2841", strMsg, strText));
                }
                //验证 检验检疫单号
                string strM2842 = PF.GetXmlNode(doc, "M2842");
                string strM0747 = PF.GetXmlNode(docM07, "M0747");
                strText = strM0747;
                if (!JudgeFunction.StrEquals(strM2842, strText))
                {
                    ScoresDst--;
                    strMsg = PF.GetMsgStr("M28", "18");
                    strResult.Append(PF.SetXmlNode("M2842", strMsg, strText));
                }

                //输出比例
                Scores = ScoresDst / ScoresAll * 100;
                if (Scores < Degree)
                {
                    StrResover[0] = "1";//表示不正确
                }
                else
                {
                    StrResover[0] = "0";//表示正确
                }
                // Slot 2 is written only when every check completes; an exception before this
                // point leaves it at "0".
                StrResover[2] = Scores.ToString();//获取最终的验证占比
            }
            catch (Exception ex)
            {
                //异常处理
                StrResover[0] = "1";
                LogManager.Instance.Write(LogLevel.Error, ex);
            }

            // The overall verdict item is always appended last, after any field nodes; it uses id
            // "pass" in both cases.
            if (StrResover[0] == "0")
            {
                strResult.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                strResult.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }

            strResult.Append("</r>");
            // Slot 1 holds the complete <r> document, including the field nodes and the verdict
            // item.
            StrResover[1] = strResult.ToString();
            return StrResover;
        }
    }
}
