/*
 * Checks a filled M77 document against the business, company and contract data behind it, and
 * scores the result. CheckDocX looks up the business number, pass mark, business row, company rows
 * and contract XML. It then loads the document XML from the stored row or from the caller and runs
 * twelve field checks in order. Each failed check takes one point from ScoresDst and appends an
 * error item to the record XML, while a check that does not apply takes one point from both
 * totals. The score is ScoresDst as a percentage of ScoresAll, compared with the pass mark; any
 * exception marks the document as failed.
 */
using System;
using System.Data ;
using System.Xml;
using Sydelia.Logger ;
using Sydelia.SimTradeV4.Client.CheckDocFolder ;
using Sydelia.SimTradeV4.Client.PingZheng ;
namespace Sydelia.SimTradeV4.Client.DocCheck
{
	/// <summary>
	/// 股权登记业务申请表（M-77）验单程序
	/// </summary>
    public class CheckDocM77
    {
        /// <summary>
        /// Filled only when CheckDocX loads the stored document instead of receiving XML.
        /// </summary>
        private System.Data.DataSet ds;// 数据集
        private string sM0001 = "";// 证券业务申报表编号
        private string sM0002 = "0";// 证券业务申报表流水号,默认为最新
        /// <summary>
        /// Replaced by GetDocPassRate("77") on every CheckDocX call; a score equal to it passes.
        /// </summary>
        private double Degree = 50.0;// 单据的通过标准分数默认值
        /// <summary>
        /// Public, so callers can read the contract XML loaded by the last call.
        /// </summary>
        public System.Xml.XmlDocument docM07 = new System.Xml.XmlDocument();// 关联业务合同
        private Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();// 操作单据数据库的类
        /// <summary>
        /// Holds the document XML checked by the last call and can be read afterwards.
        /// </summary>
        public System.Xml.XmlDocument doc = new System.Xml.XmlDocument();// 当前单据
        /// <summary>
        /// Twelve points, one for each check below.
        /// </summary>
        private double ScoresAll = 12.0 ;// 总得分
        private double ScoresDst = 12.0 ;// 实际所得分
        /// <summary>
        /// These totals are instance state that CheckDocX resets to 12 at the start of each call,
        /// so a second call on the same object starts from the full values.
        /// </summary>
        double Scores = 0.0;//计算每份单据得分
		/// <summary>
		/// Leaves sM0001 empty and sM0002 "0", and CheckDocX then runs its lookups with those
		/// values.
		/// </summary>
		public CheckDocM77()
		{
		}

        public CheckDocM77(string M0001, string M0002)
        {
            this.sM0001 = M0001;// 证券业务申报表编号
            this.sM0002 = M0002;// 证券业务申报表流水号
        }
        /// <summary>
        /// 验单过程
        /// </summary>
        /// <param name="AnXML"></param>
        /// <returns></returns>
        public string[] CheckDocX(string AnXML)
        {
            // Result slots: [0] is "0" for pass or "1" for fail, [1] is the record XML and [2] is
            // the score as text; an exception leaves [2] at "0".
            string[] Retn = new string[3];
            Retn[0] = "0";// 0表验证通过,1表验证不通过
            Retn[1] = "";// 验证不通过返回的验单记录xml
            Retn[2] = "0";// 记录该单据实际得分
            this.ScoresAll = 12.0;
            this.ScoresDst = 12.0;

            string docXML = "";// 当前单据XML
            string sNewValue = "";// 输出值
            string sErr = "";// 校验信息
            // 建立一个验单记录xml对象
            System.Text.StringBuilder StrData = new System.Text.StringBuilder();
            // Every path, including the exception path, closes this root and appends a final pass
            // or nopass item.
            StrData.Append("<r>");

            PublicFunction pf = new PublicFunction();
            
            try
            {
                // 获取业务编号
                string sM0003 = pf.GetBusinessNo(sM0001, sM0002);
                // 获取单据的通过标准得分
                this.Degree = pf.GetDocPassRate("77");
                // 获取业务信息
                DataSet dsM01 = pf.GetBusinessData(sM0001, sM0003);
                // 业务类型
                string M0105 = dsM01.Tables[0].Rows[0]["M0105"].ToString().Trim();
                // 单位名称
                DataSet dsOper = pf.GetCompanyInfo(this.sM0001);
                // 获取业务合同xml
                this.docM07.LoadXml(pf.GetContractInfo(this.sM0001, sM0003));
                // 受让方机构 
                DataSet dsj_org_id = pf.GetCompanyInfo(dsM01.Tables[0].Rows[0]["M0132"].ToString());
                // 转让方机构
                DataSet dsz_org_id = pf.GetCompanyInfo(dsM01.Tables[0].Rows[0]["M0133"].ToString());

                // 获取当前单据xml
                if (AnXML == "") 
                {
                    // An empty AnXML means the stored document is used. If the stored M0018 is
                    // empty, docXML stays empty, LoadXml throws and the catch fails the document.
                    this.ds = Pz_ope.LoadDoc(this.sM0001, this.sM0002);
                    if (this.ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        // The column holds the document XML as UTF-8 bytes.
                        byte[] mybyte = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        docXML = System.Text.Encoding.UTF8 .GetString(mybyte);
                        
                    }
                }
                else
                {
                    docXML = AnXML;
                }
                this.doc.LoadXml(docXML);// 把ds中的XML加载进去
                
                #region 验单过程

                #region 1---生效日期

                string M7707=pf.GetXmlNode(this.doc,"M7707");
                // The date must parse and must not be earlier than the contract's M0711, so the
                // same day passes. Unparsable text gets message 1 and an earlier date gets message
                // 2, each costing one point.
                if(JudgeFunction.StrIsDate(M7707))
                {
                    string dtM7707 = pf.GetXmlNode(this.docM07, "M0711");//最后到期日
                    DateTime dt1 = JudgeFunction.StrToDateTime(dtM7707);
                    DateTime dt2 = JudgeFunction.StrToDateTime(M7707);
                    if (dt2 < dt1)
                    {
                        this.ScoresDst = this.ScoresDst - 1.0;
                        sErr = pf.GetMsgStr("M77", "2");// 获取校验错误信息
                        StrData.Append(pf.SetXmlNode("M7707", sErr, ""));
                    }
                }
                else
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "1");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7707", sErr, ""));
                }

                #endregion

                #region 2---转让方机构的TA代码

                string strz_org_id = dsz_org_id.Tables[0].Rows[0]["A0407"].ToString();
                string M7708 = pf.GetXmlNode(this.doc, "M7708");
                sNewValue = strz_org_id;
                // StrEquals decides the match; on a mismatch, the company's value is recorded as
                // the expected answer.
                if (!(JudgeFunction.StrEquals(strz_org_id, M7708)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "3");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7708", sErr, sNewValue));
                }
                #endregion

                #region 3---受让方机构的TA代码
                string strj_org_id = dsj_org_id.Tables[0].Rows[0]["A0407"].ToString();
                string M7709 = pf.GetXmlNode(this.doc, "M7709");
                sNewValue = strj_org_id;
                if (!(JudgeFunction.StrEquals(strj_org_id, M7709)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "4");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7709", sErr, sNewValue));
                }
                #endregion

                #region 4---受让方客户号
                string M7710 = pf.GetXmlNode(this.doc, "M7710");
                // Only M0105 "1" checks the customer number, taken from the first GetM00 row. With
                // no row, or with any other type, the check counts as not applicable.
                if (M0105.Equals("1"))//协议转让
                {
                    // This local ds hides the field of the same name; GetM00 fills it through the
                    // ref parameter.
                    DataSet ds = new DataSet();
                    pf.GetM00(this.sM0001, 30, sM0003, ref ds);// 客户关系里受让方的资料
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        string M7 = ds.Tables[0].Rows[0]["M0004"].ToString();//受让方的客户号
                        sNewValue = M7;
                        if (!(JudgeFunction.StrEquals(sNewValue, M7710)))
                        {
                            this.ScoresDst = this.ScoresDst - 1.0;
                            sErr = pf.GetMsgStr("M77", "5");// 获取校验错误信息
                            StrData.Append(pf.SetXmlNode("M7710", sErr, sNewValue));
                        }
                    }
                    else
                    {
                        this.ScoresAll = this.ScoresAll - 1.0;
                        this.ScoresDst = this.ScoresDst - 1.0;
                    }
                }
                else
                {
                    this.ScoresAll = this.ScoresAll - 1.0;
                    this.ScoresDst = this.ScoresDst - 1.0;
                }
                #endregion

                #region 5---网络投票代理人TA帐号
                string M7711;
                string dsagent_ta_account;
                // Checks 4 and 5 need different M0105 values, so at most one of them counts and
                // ScoresAll ends at 11 or 10.
                if (M0105.Equals("2") || M0105.Equals("3"))//非交易和竞价转让
                {
                    M7711 = pf.GetXmlNode(this.doc, "M7711");
                    dsagent_ta_account = pf.GetM19No(this.sM0001, sM0003);
                    sNewValue = dsagent_ta_account;
                    if (!(JudgeFunction.StrEquals(sNewValue, M7711)))
                    {
                        this.ScoresDst = this.ScoresDst - 1.0;
                        sErr = pf.GetMsgStr("M77", "6");// 获取校验错误信息
                        StrData.Append(pf.SetXmlNode("M7711", sErr, sNewValue));
                    }
                }
                else
                {
                    this.ScoresAll = this.ScoresAll - 1.0;
                    this.ScoresDst = this.ScoresDst - 1.0;
                }
                #endregion

                #region 7---转让方股东账号

                // Checks 7 and 9 both compare their fields with this contract M0717 value.
                string M0717 = pf.GetXmlNode(this.docM07, "M0717").Trim();//转让方股东账户
                string M7712 = pf.GetXmlNode(this.doc, "M7712").Trim();
                sNewValue = M0717;
                if (!(JudgeFunction.StrEquals(sNewValue, M7712)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "7");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7712", sErr, sNewValue));
                }
                #endregion

                #region 8---办理业务股数

                string M0718 = pf.GetXmlNode(this.docM07, "M0718").Trim();//出让股数
                string M7713 = pf.GetXmlNode(this.doc, "M7713").Trim();
                sNewValue = M0718;
                // A non-numeric M7713 fails with the same message as a different number; numeric
                // values are compared after StrToDouble, not as text.
                if (JudgeFunction.StrIsDouble(M7713))
                {
                    if (JudgeFunction.StrToDouble(M7713) != JudgeFunction.StrToDouble(sNewValue))
                    {
                        this.ScoresDst = this.ScoresDst - 1.0;
                        sErr = pf.GetMsgStr("M77", "8");// 获取校验错误信息
                        StrData.Append(pf.SetXmlNode("M7713", sErr, sNewValue));
                    }
                }
                else
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "8");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7713", sErr, sNewValue));
                }

                #endregion

                #region 9---办理登记业务股东账户

                string M7714 = pf.GetXmlNode(this.doc, "M7714").Trim();
                sNewValue = M0717;
                if (!(JudgeFunction.StrEquals(sNewValue, M7714)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "9");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7714", sErr, sNewValue));
                }
                #endregion

                #region 10---办理登记业务股数

                string M7715 = pf.GetXmlNode(this.doc, "M7715").Trim();
                sNewValue = M0718;
                // Here only an excess fails: with M0718 at 1000, an M7715 of 500 or 1000 passes
                // and 1200 fails.
                if (JudgeFunction.StrIsDouble(M7715))
                {
                    if (JudgeFunction.StrToDouble(M7715) > JudgeFunction.StrToDouble(sNewValue))
                    {
                        this.ScoresDst = this.ScoresDst - 1.0;
                        sErr = pf.GetMsgStr("M77", "10");// 获取校验错误信息
                        StrData.Append(pf.SetXmlNode("M7715", sErr, sNewValue));
                    }
                }
                else
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "10");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7715", sErr, sNewValue));
                }
                #endregion

                #region 11---计价货币

                string M7716 = pf.GetXmlNode(this.doc, "M7716").Trim();

                // Empty text gives message 11; otherwise a value above 360 gives message 12, so
                // 360 itself passes.
                if (M7716.Trim() == "")
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "11");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7716", sErr, sNewValue));
                }
                else if (JudgeFunction.StrToDouble(M7716) > 360)
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "12");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7716", sErr, sNewValue));
                }
                #endregion

                #region 12---经办人证件号码

                string M7717 = pf.GetXmlNode(this.doc, "M7717").Trim();
                // Checks 12 and 13 use the first company row for sM0001, reading columns A0407 and
                // A0405.
                string strzjh = dsOper.Tables[0].Rows[0]["A0407"].ToString();
                sNewValue = strzjh;
                if (!(JudgeFunction.StrEquals(M7717, sNewValue)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "13");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7717", sErr, sNewValue));
                }
                #endregion

                #region 13---经办人姓名

                string M7718 = pf.GetXmlNode(this.doc, "M7718").Trim();   
                string strname = dsOper.Tables[0].Rows[0]["A0405"].ToString();
                sNewValue = strname;
                if (!(JudgeFunction.StrEquals(M7718, sNewValue)))
                {
                    this.ScoresDst = this.ScoresDst - 1.0;
                    sErr = pf.GetMsgStr("M77", "14");// 获取校验错误信息
                    StrData.Append(pf.SetXmlNode("M7718", sErr, sNewValue));
                }
                #endregion
                #endregion
                // Score is the share of applicable checks passed. Example: 2 mismatches and 1
                // skipped check give ScoresAll 11 and ScoresDst 9, so the score is 9 / 11 * 100,
                // about 81.8.
                Scores = ScoresDst / ScoresAll * 100;
                // 只有0表验证通过,1表验证不通过
                if (Scores < this.Degree)
                {
                    Retn[0] = "1";// 验证不通过
                }
                else
                {
                    Retn[0] = "0";// 验证通过
                }
                Retn[2]=Scores.ToString();

            }
            catch (Exception ex)
            {
                // The document fails, Retn[2] stays "0", and any error items appended before the
                // exception remain in the record.
                Retn[0] = "1";
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
            // Runs after the try, so the record always ends with a verdict item, even after an
            // exception.
            if(Retn[0]=="0")
            {
                StrData.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                StrData.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }

            // 形成验单记录xml对象
            StrData.Append("</r>");
			Retn[1]=StrData.ToString();
            
            return Retn;
        }
    }
}
