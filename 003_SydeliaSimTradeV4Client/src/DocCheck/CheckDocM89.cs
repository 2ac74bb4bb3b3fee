/*
 * Scores a filled-in document, checked under code "89", against company, bank, business and
 * contract data, and builds an XML list of field errors. CheckDocX first loads the reference data
 * through PublicFunction. It then takes the form either from its argument or from the stored
 * document and runs 24 scored field checks in a fixed order. The points left are turned into a
 * percentage and compared with a pass rate. Each failed check appends an item that names the
 * field, a message and the expected value. The caller gets the pass flag, the XML and the score in
 * a three-element array.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// CheckDocM89 的摘要说明。
    /// </summary>
    public class CheckDocM89
    {
        DataSet ds;
        string sM0001 = "";
        string sM0002 = "0";
        /// <summary>
        /// Pass threshold in percent. CheckDocX replaces it with GetDocPassRate("89"), and a score
        /// below it fails.
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// Number of checks that apply. It starts at the 24 scored fields, each of which deducts at
        /// most one point. A check that does not apply lowers this and ScoresDst together, so it
        /// neither helps nor hurts the score.
        /// </summary>
        double ScoresAll = 24;
        /// <summary>
        /// Points left. Each failed check subtracts one. Neither counter is reset in CheckDocX, so
        /// a second call on the same instance starts from the first call's counts; use a new
        /// instance for each check.
        /// </summary>
        double ScoresDst = 24;
        double Scores = 0;
        PZ_Operation Pz_ope = new PZ_Operation();
        public  XmlDocument doc = new System.Xml.XmlDocument();//pz
        public XmlDocument docM07 = new System.Xml.XmlDocument(); 

        public CheckDocM89()
        {
        }
        /// <summary>
        /// M0001 selects the company and business data, and together with M0002 it picks the
        /// business number and the stored document.
        /// </summary>
        public CheckDocM89(string M0001, string M0002)
        {
            this.sM0001 = M0001;
            this.sM0002 = M0002;
        }
        /// <summary>
        /// Returns [0] "0" for pass or "1" for fail, [1] the result XML, and [2] the score as text.
        /// An empty AnXML means the stored document is checked instead.
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            #region 变量初始化
            double temp;//获取字符串集合匹配匹正确率
            string ErrXML = "";
            string DXML = "";
            string Msgstr = "";
            StringBuilder sb = new StringBuilder();//XML
            sb.Append("<r>");
            // If the try block throws, [0] becomes "1" and [2] keeps this "0".
            string[] reStr = { "0", "", "0" };
            //取得单据数据
            PublicFunction PF = new PublicFunction();
            DataSet dsEnt = PF.GetCompanyInfo(sM0001);
            //合格分数
            Degree = PF.GetDocPassRate("89");
            //商务单号
            string businessNo = PF.GetBusinessNo(sM0001, this.sM0002);
            // 取得商务单据
            DataSet dsbusiness = PF.GetBusinessData(sM0001, businessNo);
            //合同
            this.docM07.LoadXml(PF.GetContractInfo(this.sM0001, businessNo));

            #endregion
            try
            {
                #region 取得单据
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(this.sM0001, this.sM0002);

                    // The M0018 column holds the saved form as UTF-8 bytes. It is only decoded
                    // when it is not empty.
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] nbyt = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        ErrXML = System.Text.Encoding.UTF8.GetString(nbyt);
                    }
                }
                else
                {
                    ErrXML = AnXML;
                }

                doc.LoadXml(ErrXML);
                #endregion

                #region 信用证、托收申请书
                //申请人 及地址
                string A0426 = dsEnt.Tables[0].Rows[0]["A0426"].ToString();
                DataSet dsYH = PF.GetYHInfo(A0426);
                string YHID = dsYH.Tables[0].Rows[0]["A0407"].ToString();

                string Ap8902 = PF.GetXmlNode(doc, "M8907");
                // The expected M8907 value is found by following the company's A0426 to GetYHInfo
                // and reading that row's A0407.
                DXML = YHID;
                if (!JudgeFunction.StrEquals(DXML, Ap8902))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "1");
                    sb.Append(PF.SetXmlNode("M8907", Msgstr, DXML));
                }

                //申请日期
                string Ap8903 = PF.GetXmlNode(doc, "M8908");
                if (!JudgeFunction.StrIsDate(Ap8903))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "2");
                    sb.Append(PF.SetXmlNode("M8908", Msgstr, ""));
                }
                //信用证类型、类别
                string xftype = PF.GetXmlNode(doc, "M8909").Trim();
                string xftype2 = PF.GetXmlNode(doc, "M8910").Trim();
                string xftype3 = PF.GetXmlNode(doc, "M8911").Trim();
                // After trimming, the three fields must be exactly "1", "0" and "0".
                if (!(xftype == "1" && xftype2 == "0" && xftype3 == "0"))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "3");
                    sb.Append(PF.SetXmlNode("M8909", Msgstr, ""));
                }
                //可否分批装运、可否转运  0-否 1-可
                string M0052 = PF.GetXmlNode(doc, "M8912").Trim();
                string M0053 = PF.GetXmlNode(doc, "M8913").Trim();
                // Both "0" and both "1" are each an error, while a mix such as "1","0" passes.
                // Values other than "0" and "1" fall through without an error.
                if (M0052 == "0" && M0053 == "0")
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "4");
                    sb.Append(PF.SetXmlNode("M8912", Msgstr, ""));
                }
                else if (M0052 == "1" && M0053 == "1")
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "5");
                    sb.Append(PF.SetXmlNode("M8912", Msgstr, ""));
                }
                //币制
                string checkMoney = PF.GetXmlNode(doc, "M8915").Trim();
                DXML = "USD";
                if (!JudgeFunction.StrEquals(checkMoney, DXML))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "8");
                    sb.Append(PF.SetXmlNode("M8915", Msgstr, DXML));
                }
                //金额小写
                string M8911 = PF.GetXmlNode(doc, "M8916").Trim();
                string D0302 = dsbusiness.Tables[0].Rows[0]["M0143"].ToString();
                DXML = D0302;

                // The amounts are compared as numbers rather than as text. The entered amount, d2,
                // is reused later as the expected insurance total.
                double d1 = JudgeFunction.StrToDouble(DXML);
                double d2 = JudgeFunction.StrToDouble(M8911);
                if (!JudgeFunction.DoubleEquals(d1, d2))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "11");
                    sb.Append(PF.SetXmlNode("M8916", Msgstr, DXML));
                }

                //有效期
                string D0304 = PF.GetXmlNode(doc, "M8917").Trim();
                if (D0304.Trim() == "")
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "12");
                    sb.Append(PF.SetXmlNode("M8917", Msgstr, ""));
                }
                //支付方式 、币种、金额
                string Ap8911 = PF.GetXmlNode(doc, "M8919").Trim();
                string Ap8912 = PF.GetXmlNode(doc, "M8922").Trim();
                string Ap8914 = PF.GetXmlNode(doc, "M8918").Trim();
                // The payment is split into two amounts, M8919 and M8922. When the first one is
                // blank, its currency check is dropped from both totals.
                if (Ap8911.Trim() != "")
                {
                    DXML = "USD";
                    if (!JudgeFunction.StrEquals(Ap8914, DXML))
                    {
                        this.ScoresDst--;
                        Msgstr = PF.GetMsgStr("M89", "13");
                        sb.Append(PF.SetXmlNode("M8918", Msgstr, DXML));
                    }
                }
                else
                {
                    this.ScoresAll--;
                    this.ScoresDst--;
                }
                string Ap8917 = PF.GetXmlNode(doc, "M8921").Trim();
                // The same rule applies to the second amount and its currency field M8921.
                if (Ap8912.Trim() != "")
                {
                    DXML = "USD";
                    if (!JudgeFunction.StrEquals(Ap8917, DXML))
                    {
                        this.ScoresDst--;
                        Msgstr = PF.GetMsgStr("M89", "26");
                        sb.Append(PF.SetXmlNode("M8921", Msgstr, DXML));
                    }
                }
                else
                {
                    this.ScoresAll--;
                    this.ScoresDst--;
                }
                double d1Ap = JudgeFunction.StrToDouble(Ap8911);
                double d1Ap2 = JudgeFunction.StrToDouble(Ap8912);
                double d2Ap = JudgeFunction.StrToDouble(M8911);
                DXML = M8911;
                // The two parts must add up to the entered amount. For example, 6000 and 4000
                // against 10000 passes, but 6000 and 3000 fails.
                if (!JudgeFunction.DoubleEquals(d2Ap, d1Ap + d1Ap2))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "17");
                    sb.Append(PF.SetXmlNode("M8919", Msgstr, DXML));
                }

                string Ap8915 = PF.GetXmlNode(doc, "M8920").Trim();
                // M8920 is checked only when the first part is filled. Its expected value comes
                // from GetA0802 with "USD".
                if (Ap8911.Trim() != "")
                {
                    DXML = PF.GetA0802(this.sM0001, "USD");
                    if (!JudgeFunction.StrEquals(Ap8915, DXML))
                    {
                        this.ScoresDst--;
                        Msgstr = PF.GetMsgStr("M89", "23");
                        sb.Append(PF.SetXmlNode("M8920", Msgstr, DXML));
                    }
                }
                else
                {
                    this.ScoresAll--;
                    this.ScoresDst--;
                }

     
                string Ap8918 = PF.GetXmlNode(doc, "M8923").Trim();
                // M8923 is checked only when the second part is filled. Its expected value comes
                // from GetA0802 with the company's A0425.
                if (Ap8912.Trim() != "")
                {
                    string KHID = dsEnt.Tables[0].Rows[0]["A0425"].ToString();
                    DXML = PF.GetA0802(this.sM0001, KHID); 
                    if (!JudgeFunction.StrEquals(Ap8918, DXML))
                    {
                        this.ScoresDst--;
                        Msgstr = PF.GetMsgStr("M89", "34");
                        sb.Append(PF.SetXmlNode("M8923", Msgstr, DXML));
                    }
                }
                else
                {
                    this.ScoresAll--;
                    this.ScoresDst--;
                }
                //受益人 及地址电话传真
                string Ap8919 = PF.GetXmlNode(doc, "M8924").Trim();
                string DDF = dsEnt.Tables[0].Rows[0]["A0407"].ToString();
                DXML = DDF;
                // Any StringAnalyser result below 1 counts as an error, unlike the exact StrEquals
                // comparisons used elsewhere.
                temp = JudgeFunction.StringAnalyser(DXML, Ap8919);
                if (temp < 1)
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "36");
                    sb.Append(PF.SetXmlNode("M8924", Msgstr, DXML));
                }

                //组织机构代码
                string Ap8925 = PF.GetXmlNode(doc, "M8925").Trim();
                string OrgCode = dsEnt.Tables[0].Rows[0]["A0403"].ToString();
                // An 18-character code is cut to the 9 characters starting at index 8, which drops
                // the first 8 characters and the last one. Codes of any other length are compared
                // whole.
                if (OrgCode.Length == 18)
                {
                    OrgCode = OrgCode.Substring(8, 9);
                }
                DXML = OrgCode;
                if (!JudgeFunction.StrEquals(DXML, Ap8925))
                {
                    this.ScoresDst--;
                    // This check uses fixed message text instead of GetMsgStr.
                    sb.Append(PF.SetXmlNode("M8925", "组织机构代码填写错误", DXML));
                }

                //付款行
                string KHIDx = dsbusiness.Tables[0].Rows[0]["M0150"].ToString();
                if (KHIDx != "")
                {
                    DataSet dsHank = PF.GetCompanyInfo(KHIDx);
                    string BankID = dsHank.Tables[0].Rows.Count > 0 ? dsHank.Tables[0].Rows[0]["A0429"].ToString() : "";
                    string BankNameX = PF.GetXmlNode(doc, "M8928").Trim();
                    if (BankID != "")
                    {
                        // Exceptions while looking up or comparing the bank are swallowed, so
                        // M8928 then costs no point.
                        try
                        {
                            DataSet dsYHx = PF.GetCompanyInfo(BankID);
                            string checkAddr = dsYHx.Tables[0].Rows[0]["A0407"].ToString();
                            DXML = checkAddr;
                            temp = JudgeFunction.StringAnalyser(DXML, BankNameX);
                            if (temp < 1)
                            {
                                this.ScoresDst--;
                                Msgstr = PF.GetMsgStr("M89", "39");
                                sb.Append(PF.SetXmlNode("M8928", Msgstr, DXML));
                            }
                        }
                        catch
                        {
                        }
                    }
                    else
                    {
                        this.ScoresDst--;
                        this.ScoresAll--;
                    }

                    if (dsHank.Tables[0].Rows.Count > 0)
                    {
                        //代码填写
                        string Ap8923 = PF.GetXmlNode(doc, "M8929").Trim();
                        if (KHIDx != "")
                        {
                            string checkDate = dsHank.Tables[0].Rows[0]["A0422"].ToString();

                            DXML = checkDate;
                            if (!JudgeFunction.StrEquals(DXML, Ap8923))
                            {
                                this.ScoresDst--;
                                Msgstr = PF.GetMsgStr("M89", "40");
                                sb.Append(PF.SetXmlNode("M8929", Msgstr, DXML));
                            }
                        }

                        string Ap8924 = PF.GetXmlNode(doc, "M8930").Trim();
                        string DDFx = dsHank.Tables[0].Rows[0]["A0407"].ToString();
                        DXML = DDFx;
                        temp = JudgeFunction.StringAnalyser(DXML, Ap8924);
                        if (temp < 1)
                        {
                            this.ScoresDst--;
                            Msgstr = PF.GetMsgStr("M89", "42");
                            sb.Append(PF.SetXmlNode("M8930", Msgstr, DXML));
                        }
                    }
                    else
                    {
                        this.ScoresDst -= 2;
                        this.ScoresAll -= 2;
                    }
                }
                else
                {
                    this.ScoresAll -= 2;
                    this.ScoresDst -= 2;
                }


                string M8925 = PF.GetXmlNode(doc, "M8932").Trim();
                string M8926 = PF.GetXmlNode(doc, "M8933").Trim();
                string DTGType = PF.GetXmlNode(doc, "M8934").Trim();
                // Exactly one of the three flags must be "1". All "0" gives error 43, and a sum
                // above 1 gives error 44; for example, 1,1,0 sums to 2. Both errors are written
                // under M8932, and at most one of them fires.
                if (M8925.Trim().Equals("0") && M8926.Trim().Equals("0") && DTGType.Trim().Equals("0"))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "43");
                    sb.Append(PF.SetXmlNode("M8932", Msgstr, ""));
                }

                if (JudgeFunction.StrToInt(M8925) + JudgeFunction.StrToInt(M8926) + JudgeFunction.StrToInt(DTGType) > 1)
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "44");
                    sb.Append(PF.SetXmlNode("M8932", Msgstr, ""));
                }


                string checkData = PF.GetXmlNode(doc, "M8935");
                DataSet dsprint = PF.GetB02Info(A0426);
                string Q8D = dsprint.Tables[0].Rows[0]["B0202"].ToString();
                DXML = Q8D;
                // M8935 is tested with StrExistsStr against the B0202 value found through A0426.
                if (!JudgeFunction.StrExistsStr(checkData, DXML))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "46");
                    sb.Append(PF.SetXmlNode("M8935", Msgstr, DXML));
                }
                #endregion

                #region 保险
                string x0411 = PF.GetXmlNode(doc, "M8942");
                string x0302 = dsbusiness.Tables[0].Rows[0]["M0106"].ToString().Trim();
                string x0365 = dsbusiness.Tables[0].Rows[0]["M0139"].ToString().Trim();
                // The expected code depends on business fields M0139 and M0106. For example, with
                // M0139 "2" and M0106 "4", the expected value is "201023". The comparison is exact
                // and the entered value is not trimmed.
                if (x0365 == "1")
                {
                    if (x0302 == "1" || x0302 == "4")
                    {
                        DXML = "201013";
                        if (x0411 != DXML)
                        {
                            this.ScoresDst--;
                            Msgstr = PF.GetMsgStr("M89", "54");
                            sb.Append(PF.SetXmlNode("M8942", Msgstr, DXML));
                        }
                    }
                    else
                    {
                        DXML = "201012";
                        if (x0411 != DXML)
                        {
                            this.ScoresDst--;
                            Msgstr = PF.GetMsgStr("M89", "54");
                            sb.Append(PF.SetXmlNode("M8942", Msgstr, DXML));
                        }
                    }
                }
                else
                {
                    if (x0302 == "4")
                    {
                        DXML = "201023";
                        if (x0411 != DXML)
                        {
                            this.ScoresDst--;
                            Msgstr = PF.GetMsgStr("M89", "54");
                            sb.Append(PF.SetXmlNode("M8942", Msgstr, DXML));
                        }
                    }
                    else
                    {
                        DXML = "201022";
                        if (x0411 != DXML)
                        {
                            this.ScoresDst--;
                            Msgstr = PF.GetMsgStr("M89", "54");
                            sb.Append(PF.SetXmlNode("M8942", Msgstr, DXML));
                        }
                    }
                }
                //保险币制
                string D0307o = PF.GetXmlNode(doc, "M8943");
                // checkMoney is the value entered in M8915, not "USD". The two currency fields
                // must agree with each other even when M8915 itself is wrong.
                DXML = checkMoney;
                if (!JudgeFunction.StrEquals(D0307o, DXML))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "56");
                    sb.Append(PF.SetXmlNode("M8943", Msgstr, DXML));
                }

                //保险总值
                string D0301d = PF.GetXmlNode(doc, "M8944");
                double d1x = JudgeFunction.StrToDouble(D0301d);
                // The insurance total is compared with the entered M8916 amount, not with the
                // business amount M0143.
                if (!JudgeFunction.DoubleEquals(d2, d1x))
                {
                    DXML = d2.ToString();
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "58");
                    sb.Append(PF.SetXmlNode("M8944", Msgstr, DXML));
                }

                string D0313 = PF.GetXmlNode(doc, "M8955");
                // DDF is the company's A0407, matched exactly here, while the M8924 check uses
                // StringAnalyser.
                DXML = DDF;
                if (!JudgeFunction.StrEquals(D0313, DXML))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "67");
                    sb.Append(PF.SetXmlNode("M8955", Msgstr, DXML));
                }

                string D0314 = PF.GetXmlNode(doc, "M8956");
                string D0314X = dsEnt.Tables[0].Rows[0]["A0413"].ToString();
                DXML = D0314X;
                if (!JudgeFunction.StrEquals(D0314, DXML))
                {
                    this.ScoresDst--;
                    Msgstr = PF.GetMsgStr("M89", "68");
                    sb.Append(PF.SetXmlNode("M8956", Msgstr, DXML));
                }
                #endregion

                // Example: if the first payment part is blank, both totals drop to 22. With 3
                // errors, ScoresDst is 19, and 19 / 22 * 100 ≈ 86.36, which passes a threshold of
                // 50. Both counters are doubles, so the division is not truncated.
                this.Scores = this.ScoresDst / this.ScoresAll * 100;
                if (this.Scores < this.Degree)
                {
                    reStr[0] = "1";
                }
                else
                {
                    reStr[0] = "0";
                }
                reStr[2] = this.Scores.ToString();
            }
            catch (Exception exp)
            {
                // The error items appended before the exception are still returned, followed by
                // the nopass item.
                reStr[0] = "1";
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Error, exp);
            }


            // The pass or nopass item always comes last, after the error items. Its id is "pass"
            // in both cases.
            if (reStr[0] == "0")
            {
                sb.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                sb.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            sb.Append("</r>");
            reStr[1] = sb.ToString();
            return reStr;
        }
    }
}
