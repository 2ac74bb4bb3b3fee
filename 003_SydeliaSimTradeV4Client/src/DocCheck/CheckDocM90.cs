/*
 * Validates the two payment-option ticks M9016 and M9017 of a document against the business data
 * of one case and scores the result against a pass threshold. CheckDocX loads company info and the
 * threshold for type "90" through PublicFunction. It takes the document XML from the argument or,
 * when that is empty, from the stored document via PZ_Operation.LoadDoc, then compares the ticks
 * with the business fields M0105 and M0154. Each failed rule lowers ScoresDst and appends a
 * message node, and the resulting percentage decides between the pass and no-pass item that closes
 * the result XML.
 */
using System;
using System.Data;
using System.Text;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>	
    /// CheckDocM90 单据验证
    /// </summary>
    public class CheckDocM90
    {
        private DataSet ds;
        private string sM0001 = "";//企业备案号
        private string sM0002 = "0";//单证类型（10-进口；90-出口）

        /// <summary>
        /// Pass threshold in percent; the default 50 is replaced by GetDocPassRate("90") at the
        /// start of every CheckDocX call.
        /// </summary>
        private double Degree = 50; //单据验证起点
        private double ScoresAll = 1;
        /// <summary>
        /// Starts at 1 and drops by 1 per failed rule while ScoresAll stays 1, so the score is 100
        /// with no failures, 0 with one and negative with more. It is not reset inside CheckDocX,
        /// so a second call on the same instance starts from the lowered value.
        /// </summary>
        private double ScoresDst = 1;
        private double Scores = 0;


        //实例化操作类
        private PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();

        /// <summary>
        /// 定义XML
        /// </summary>
        public System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        public System.Xml.XmlDocument docM07 = new System.Xml.XmlDocument();

        /// <summary>
        /// 无参数初始化
        /// </summary>
        public CheckDocM90() { }

        /// <summary>
        /// 有参数初始化
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0002"></param>
        public CheckDocM90(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 箱单验证
        /// </summary>
        /// <param name="AnXML">单据xml(如果为空，则取单据数据库中的)</param>
        /// <returns>string[0]验证结果（0-验证通过；1-单据有误）;string[1]验证不通过问题XML</returns>
        public string[] CheckDocX(string AnXML)
        {
            PublicFunction myFunction = new PublicFunction();
            myFunction.GetCompanyInfo(sM0001);
            Degree = myFunction.GetDocPassRate("90");//returnvalue 数组单据验证起点

            //生成Xml
            StringBuilder bld = new StringBuilder();
            bld.Append("<r>");

            //返回值数组初始化
            string[] sReturnValue = new string[3];
            sReturnValue[0] = "0";
            sReturnValue[1] = "";
            sReturnValue[2] = "0";

            //检查单据
            try
            {
                // An empty argument means the stored document is used, with M0018 holding UTF-8
                // bytes; if that column is empty, AnXML stays empty and LoadXml throws, which
                // yields a no-pass result.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] ss = (byte[])(ds.Tables[0].Rows[0]["M0018"]);
                        AnXML = System.Text.Encoding.UTF8.GetString(ss);
                    }
                }
                doc.LoadXml(AnXML);
                string B0001 = myFunction.GetBusinessNo(sM0001,sM0002);
                DataSet dsBusiness = myFunction.GetBusinessData(sM0001,B0001);

                string M9016 = myFunction.GetXmlNode(doc, "M9016");
                string M9017 = myFunction.GetXmlNode(doc, "M9017");
                // Missing ticks count as unselected, so the rules below compare against "0".
                if (M9016 == "")
                {
                    M9016 = "0";
                }
                if (M9017 == "")
                {
                    M9017 = "0";
                }

                string M0105 = dsBusiness.Tables[0].Rows[0]["M0105"].ToString();
                string M0154 = dsBusiness.Tables[0].Rows[0]["M0154"].ToString();

                // When M0105 is 3, M9016 must be ticked and not together with M9017.
                if (M0105 == "3")
                {
                    if (M9016 == "0")
                    {
                        ScoresDst--;
                        myFunction.GetMsgStr("M90", "1");
                        bld.Append(myFunction.SetXmlNode("M9016", "应选择同意即期付款", ""));
                    }
                    if (M9016.Trim().Equals("1") && M9017.Trim().Equals("1"))
                    {
                        ScoresDst--;
                        myFunction.GetMsgStr("M90", "2");
                        bld.Append(myFunction.SetXmlNode("M9016", "只能选择一项", ""));
                    }
                }

                // When M0105 is 2 or M0154 is 2 or 5, M9017 must be ticked; if both branches
                // apply, ticking both fields is penalised twice.
                if (M0105 == "2" || M0154 == "2" || M0154 == "5")
                {
                    if (M9017 == "0")
                    {
                        ScoresDst--;
                        myFunction.GetMsgStr("M90", "1");
                        bld.Append(myFunction.SetXmlNode("M9017", "应选择同意承兑并到期付款", ""));
                    }
                    if (M9016.Trim().Equals("1") && M9017.Trim().Equals("1"))
                    {
                        ScoresDst--;
                        myFunction.GetMsgStr("M90", "2");
                        bld.Append(myFunction.SetXmlNode("M9016", "只能选择一项", ""));
                    }
                }

                Scores = ScoresDst / ScoresAll * 100;
                // sReturnValue[0] is still "0" here, so the threshold alone decides: with Degree
                // 60, one failure gives 0 < 60 and a no-pass.
                if (sReturnValue[0] == "0")
                {
                    if (Scores < Degree)
                    {
                        sReturnValue[0] = "1";
                    }
                    else
                    {
                        sReturnValue[0] = "0";
                    }
                }

                sReturnValue[2] = Scores.ToString();
            }
            catch (Exception e)
            {
                // An exception gives no-pass while index 2 keeps its initial score of "0".
                sReturnValue[0] = "1";
                LogManager.Instance.Write(LogLevel.ERROR, e);
            }

            // Index 1 always ends with exactly one pass or no-pass item after any rule messages,
            // inside the <r> root.
            if (sReturnValue[0] == "0")
            {
                bld.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                bld.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            bld.Append("</r>");
            sReturnValue[1] = bld.ToString();
            return sReturnValue;
        }
    }
}
