/*
 * Grades one submitted document against the business and contract data for a user and item, and
 * returns pass or fail, an XML list of findings and a percentage score. CheckDocX fetches company,
 * business, contract and M30 data through PublicFunction. It loads the document from the AnXML
 * argument or from the stored M0018 bytes, then compares each M42 field with its expected value.
 * Each mismatch appends a node built by SetXmlNode and usually deducts from ScoresDst, and
 * failures on key fields also clear ImportantField. The document passes only when the score
 * reaches the configured pass rate and ImportantField is still true. Any exception fails it.
 */
using System;
using System.Text;
using System.Data;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    public class CheckDocM42
    {

        DataSet ds;

        //首先定义两个M0001 M0002
        //M0001 用户id
        //M0002 品种id

        string sM0001 = "";
        string sM0002 = "0";
        

        //这几个字段用于确定通过线。
        double Degree = 50;
        /// <summary>
        /// ScoresAll is the divisor and ScoresDst holds the points left after deductions, and
        /// CheckDocX turns them into Scores as a percentage. Degree, 50 here and replaced in
        /// CheckDocX by GetDocPassRate("42"), is the pass line. These fields and ImportantField are
        /// set only at construction, so a second CheckDocX call on the same instance starts from
        /// whatever the first call left.
        /// </summary>
        double ScoresAll = 11;
        double ScoresDst = 11;
        double Scores = 0;

        Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();

        //xml 操作
        public System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
        /// <summary>
        /// Contract data loaded from GetContractInfo; the M07 values that the M42 fields are
        /// compared against are read from here.
        /// </summary>
        public System.Xml.XmlDocument docM07 = new System.Xml.XmlDocument();
        /// <summary>
        /// Starts true and is only ever cleared. Once cleared, the document fails whatever its
        /// score.
        /// </summary>
        public bool ImportantField = true;

        public CheckDocM42()
        { }

        /// <summary>
        /// M0001 identifies the user and M0002 the item; both select the business number and the
        /// stored document.
        /// </summary>
        public CheckDocM42(string M0001, string M0002)
        {
            this.sM0001 = M0001;
            this.sM0002 = M0002;
        }

        //验证案例函数
        public string[] CheckDocX(string AnXML)
        {
            // Factor from StringAnalyser for the M4216 check; starts at 1, so no deduction is made
            // unless that check lowers it.
            double LA = 1;
            string ErrorMsg = "";
            string DocXml = "";
            string strTMPval = "";

            PublicFunction MyPF = new PublicFunction();
            // Company of the user (M0001); its A0408 name is the expected value in the M4211 else
            // branch and in M4217.
            DataSet DS_ReDocCom = MyPF.GetCompanyInfo(this.sM0001);
            Degree = MyPF.GetDocPassRate("42");
            string BusinessNo = MyPF.GetBusinessNo(this.sM0001, this.sM0002);
            DataSet DS_M15 = MyPF.GetBusinessData(this.sM0001, BusinessNo);
            
            System.Xml.XmlDocument docM30 = new System.Xml.XmlDocument();
            // With XmlResolver null, loading these documents does not fetch external resources
            // such as DTDs; doc and docM07 are set the same way before loading.
            docM30.XmlResolver = null;
            string strM30 = MyPF.GetM30(this.sM0001, BusinessNo);

            StringBuilder MyRe = new StringBuilder();
            MyRe.Append("<r>");
            // result[0] is "0" for pass and "1" for fail, result[1] is the findings XML, and
            // result[2] is the score text, which stays "0" if an exception stops the check.
            string[] result = new string[] { "0", "", "0" };
            try
            {
                // M0132 and M0133 give the seller and buyer company ids. An empty business result
                // throws here, and the catch records a fail.
                DataSet DS_CompanyInfoS = MyPF.GetCompanyInfo(DS_M15.Tables[0].Rows[0]["M0132"].ToString());
                DataSet DS_CompanyInfoB = MyPF.GetCompanyInfo(DS_M15.Tables[0].Rows[0]["M0133"].ToString());

                docM07.XmlResolver = null;
                docM07.LoadXml(MyPF.GetContractInfo(this.sM0001, BusinessNo));

                // An empty AnXML means the stored document is graded. If its M0018 value is empty,
                // DocXml stays "" and LoadXml throws, so the catch fails the document.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(this.sM0001, this.sM0002);
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] xmls = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        DocXml = System.Text.Encoding.UTF8.GetString(xmls);
                    }
                }
                else
                {
                    DocXml = AnXML;
                }
                doc.XmlResolver = null;
                doc.LoadXml(DocXml);
                
                //*************验证4207
                string M4207 = MyPF.GetXmlNode(doc, "M4207");
                // M4207 must be a date no earlier than M0711. If M0711 is not a date, the
                // comparison is skipped, and if M4207 is not a date, it fails with message 1.
                if (JudgeFunction.StrIsDate(M4207))
                {
                    DateTime M4207Date = JudgeFunction.StrToDateTime(M4207);
                    string M0711 = MyPF.GetXmlNode(docM07, "M0711");
                    if (JudgeFunction.StrIsDate(M0711))
                    {
                        DateTime M0711Date = JudgeFunction.StrToDateTime(M0711);
                        if (M4207Date < M0711Date)
                        {
                            this.ScoresDst--;
                            ErrorMsg = MyPF.GetMsgStr("M42", "2");
                            MyRe.Append(MyPF.SetXmlNode("M4207", ErrorMsg, ""));
                        }
                    }
                }
                else
                {
                    this.ScoresDst--;
                    ErrorMsg = MyPF.GetMsgStr("M42", "1");
                    MyRe.Append(MyPF.SetXmlNode("M4207", ErrorMsg, ""));
                }

                //*************验证4208
                string M4208 = MyPF.GetXmlNode(doc, "M4208");
                string M0717 = MyPF.GetXmlNode(docM07, "M0717");
                string M0704Str = M0717;
                // M4208 must equal the contract's M0717; this is a key field.
                if (!JudgeFunction.StrEquals(M4208, M0704Str))
                {
                    this.ImportantField = false;
                    this.ScoresDst--;
                    ErrorMsg = MyPF.GetMsgStr("M42", "3");
                    MyRe.Append(MyPF.SetXmlNode("M4208", ErrorMsg, M0704Str));
                }

                //*************验证4209
                string M4209 = MyPF.GetXmlNode(doc, "M4209");
                string M0718 = MyPF.GetXmlNode(docM07, "M0718");
                string M0710Str = M0718;
                // M4209 must parse as a number and equal M0718 under DoubleEquals. An unparsable
                // M4209 fails the same way, and M0718 is shown as the expected answer. The
                // infinity start values are overwritten before use.
                if (JudgeFunction.StrIsDouble(M4209))
                {
                    double xDouble1 = Double.NegativeInfinity;
                    double xDouble2 = Double.PositiveInfinity;
                    xDouble1 = JudgeFunction.StrToDouble(M4209);
                    xDouble2 = JudgeFunction.StrToDouble(M0710Str);
                    if (!JudgeFunction.DoubleEquals(xDouble2, xDouble1))
                    {
                        this.ImportantField = false;
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "4");
                        MyRe.Append(MyPF.SetXmlNode("M4209", ErrorMsg, M0710Str));
                    }
                }
                else
                {
                    this.ImportantField = false;
                    this.ScoresDst--;
                    ErrorMsg = MyPF.GetMsgStr("M42", "4");
                    MyRe.Append(MyPF.SetXmlNode("M4209", ErrorMsg, M0710Str));
                }

                string M0720 = MyPF.GetXmlNode(docM07, "M0720");
                string M07201 = MyPF.GetXmlNode(docM07, "M07201");
                string M4210 = MyPF.GetXmlNode(doc, "M4210");
                // An empty or "0" M4210 fails with message 15. Otherwise M0720 decides which
                // M07201 values M4210 must repeat exactly: "1" and "4" check 1 to 5, "2" checks 2
                // to 5, "3" checks only 1, and any other M0720 checks nothing. For example, M0720
                // "3" with M07201 "2" accepts any M4210. These failures clear ImportantField but
                // deduct nothing.
                if ((M4210 == "") || (M4210 == "0"))
                {
                    this.ImportantField = false;
                    ErrorMsg = MyPF.GetMsgStr("M42", "15");
                    MyRe.Append(MyPF.SetXmlNode("M4210", ErrorMsg, ""));
                }
                else
                    if (M0720.Equals("1"))
                    {
                        if (
                            (M07201 == "1" && M4210 != "1")
                            || (M07201 == "2" && M4210 != "2")
                            || (M07201 == "3" && M4210 != "3")
                            || (M07201 == "4" && M4210 != "4")
                            || (M07201 == "5" && M4210 != "5")
                           )
                        {
                            this.ImportantField = false;
                            ErrorMsg = MyPF.GetMsgStr("M42", "16");
                            MyRe.Append(MyPF.SetXmlNode("M4210", ErrorMsg, ""));
                        }
                    }
                    else
                        if (M0720.Equals("2"))
                        {
                            if (
                               (M07201 == "2" && M4210 != "2")
                               || (M07201 == "3" && M4210 != "3")
                               || (M07201 == "4" && M4210 != "4")
                               || (M07201 == "5" && M4210 != "5")
                              )
                            {
                                this.ImportantField = false;
                                ErrorMsg = MyPF.GetMsgStr("M42", "16");
                                MyRe.Append(MyPF.SetXmlNode("M4210", ErrorMsg, ""));
                            }
                        }
                        else
                            if (M0720.Equals("3"))
                            {
                                if (M07201 == "1" && M4210 != "1")
                                {
                                    this.ImportantField = false;
                                    ErrorMsg = MyPF.GetMsgStr("M42", "16");
                                    MyRe.Append(MyPF.SetXmlNode("M4210", ErrorMsg, ""));
                                }
                            }
                            else
                                if (M0720.Equals("4"))
                                {
                                    if (
                                        (M07201 == "1" && M4210 != "1")
                                        || (M07201 == "2" && M4210 != "2")
                                        || (M07201 == "3" && M4210 != "3")
                                        || (M07201 == "4" && M4210 != "4")
                                        || (M07201 == "5" && M4210 != "5")
                                       )
                                    {
                                        this.ImportantField = false;
                                        ErrorMsg = MyPF.GetMsgStr("M42", "16");
                                        MyRe.Append(MyPF.SetXmlNode("M4210", ErrorMsg, ""));
                                    }
                                }

                //*************验证4211
                string M4211 = MyPF.GetXmlNode(doc, "M4211");
                // Under M0720 "1", M4211 is compared with the A0408 name of the company looked up
                // from M0132; otherwise it is compared with the user's own company name.
                if (M0720.Equals("1"))
                {
                    string strCompanyNameS = DS_CompanyInfoS.Tables[0].Rows[0]["A0408"].ToString();
                    strTMPval = strCompanyNameS;
                    if (!JudgeFunction.StrEquals(M4211, strTMPval))
                    {
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "6");
                        MyRe.Append(MyPF.SetXmlNode("M4211", ErrorMsg, strTMPval));
                    }
                }
                else
                {
                    string strCompanyNameB = DS_ReDocCom.Tables[0].Rows[0]["A0408"].ToString();
                    strTMPval = strCompanyNameB;
                    if (!JudgeFunction.StrEquals(M4211, strTMPval))
                    {
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "6");
                        MyRe.Append(MyPF.SetXmlNode("M4211", ErrorMsg, strTMPval));
                    }
                }

                //*************验证4212
                string strM4212 = MyPF.GetXmlNode(doc, "M4212").Trim();
                string M0719 = MyPF.GetXmlNode(docM07, "M0719");
                string BillCode = M0719;
                // M4212 is trimmed before the comparison with the contract's M0719.
                if (!JudgeFunction.StrEquals(strM4212, BillCode))
                {
                    this.ScoresDst--;
                    ErrorMsg = MyPF.GetMsgStr("M42", "7");
                    MyRe.Append(MyPF.SetXmlNode("M4212", ErrorMsg, BillCode));
                }

                //*************验证4213
                string M4213 = MyPF.GetXmlNode(doc, "M4213");
                // With no M30 record this check does nothing and ScoresAll is kept. With M0720
                // "1", M4213 must equal M3009; with any other M0720 it must be blank.
                if (strM30 != "")
                {
                    if (M0720.Equals("1"))
                    {
                        docM30.LoadXml(strM30);
                        string strM3009 = MyPF.GetXmlNode(docM30, "M3009");
                        strTMPval = strM3009;
                        if (!JudgeFunction.StrEquals(M4213, strTMPval))
                        {
                            this.ImportantField = false;
                            this.ScoresDst--;
                            ErrorMsg = MyPF.GetMsgStr("M42", "8");
                            MyRe.Append(MyPF.SetXmlNode("M4213", ErrorMsg, strTMPval));
                        }
                    }
                    else
                    {
                        if (M4213.Trim() != "")
                        {
                            this.ScoresDst--;
                            ErrorMsg = MyPF.GetMsgStr("M42", "8");
                            MyRe.Append(MyPF.SetXmlNode("M4213", ErrorMsg, ""));
                        }
                    }
                }
 

                //*************验证4214
                string M4214;
                string M3010;
                // Runs only under M0720 "1" with an M30 record, comparing M4214 with M3010 as
                // date-times.
                if ((M0720.Equals("1")) && (strM30 != ""))
                {
                    docM30.LoadXml(strM30);
                    M4214 = MyPF.GetXmlNode(doc, "M4214");
                    M3010 = MyPF.GetXmlNode(docM30, "M3010");
                    strTMPval = M3010;
                    if (!JudgeFunction.DateTimeEquals(M4214, strTMPval))
                    {
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "9");
                        MyRe.Append(MyPF.SetXmlNode("M4214", ErrorMsg, strTMPval));
                    }
                }
                else
                {
                    // A skipped M4214 check removes one point from both ScoresAll and ScoresDst,
                    // so the percentage is taken over one point fewer.
                    this.ScoresAll--;
                    this.ScoresDst--;
                }
                

                //*************验证4215
                string M4215 = MyPF.GetXmlNode(doc, "M4215");
                // Under M0720 "1", M4215 must match the A0408 name of the company looked up from
                // M0133; otherwise it must match the contract's M0709.
                if (M0720.Equals("1"))
                {
                    string strCompanyNameB = DS_CompanyInfoB.Tables[0].Rows[0]["A0408"].ToString();
                    strTMPval = strCompanyNameB;
                    if (!JudgeFunction.StrEquals(M4215, strTMPval))
                    {
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "10");
                        MyRe.Append(MyPF.SetXmlNode("M4215", ErrorMsg, strTMPval));
                    }
                }
                else
                {
                    string M0709 = MyPF.GetXmlNode(docM07, "M0709");
                    strTMPval = M0709;
                    if (!JudgeFunction.StrEquals(M4215, strTMPval))
                    {
                        this.ScoresDst--;
                        ErrorMsg = MyPF.GetMsgStr("M42", "10");
                        MyRe.Append(MyPF.SetXmlNode("M4215", ErrorMsg, strTMPval));
                    }
                }
                

                //*************验证4216
                string M4216 = MyPF.GetXmlNode(doc, "M4216");
                if (M0720.Equals("1"))
                {
                    string strCompanyNameS = DS_CompanyInfoB.Tables[0].Rows[0]["A0408"].ToString();
                    string strCompanyAddrS = DS_CompanyInfoB.Tables[0].Rows[0]["A0410"].ToString();
                    strTMPval = string.Format("{0} {1}", strCompanyNameS, strCompanyAddrS);
                    // The expected text is a name and an address joined by one space: A0408 and
                    // A0410 of the M0133 company, or M0709 and M0739 from the contract.
                    LA = JudgeFunction.StringAnalyser(strTMPval, M4216);
                    if (LA < 1)
                    {
                        // Only the part of the factor below 1 is deducted, so a factor of 0.75
                        // removes 0.25 from ScoresDst instead of a whole point.
                        this.ScoresDst -= 1 - LA;
                        ErrorMsg = MyPF.GetMsgStr("M42", "11");
                        MyRe.Append(MyPF.SetXmlNode("M4216", ErrorMsg, strTMPval));
                    }
                }
                else
                {
                    string M0709 = MyPF.GetXmlNode(docM07, "M0709");
                    string M0739 = MyPF.GetXmlNode(docM07, "M0739");
                    strTMPval = string.Format("{0} {1}", M0709, M0739);
                    LA = JudgeFunction.StringAnalyser(strTMPval, M4216);
                    if (LA < 1)
                    {
                        this.ScoresDst -= 1 - LA;
                        ErrorMsg = MyPF.GetMsgStr("M42", "11");
                        MyRe.Append(MyPF.SetXmlNode("M4216", ErrorMsg, strTMPval));
                    }
                }
                

                //*************验证4217
                string M4217 = MyPF.GetXmlNode(doc, "M4217");
                // M4217 is always compared with the user's own company name, whatever M0720 is.
                string strCompanyNameX = DS_ReDocCom.Tables[0].Rows[0]["A0408"].ToString();
                strTMPval = strCompanyNameX;
                if (!JudgeFunction.StrEquals(M4217, strTMPval))
                {
                    this.ScoresDst--;
                    ErrorMsg = MyPF.GetMsgStr("M42", "12");
                    MyRe.Append(MyPF.SetXmlNode("M4217", ErrorMsg, strTMPval));
                }


                // With no deductions, Scores is 11/11*100 = 100, and two failures give 9/11*100 ≈
                // 81.8. When M4214 is skipped and one other check fails, the result is 9/10*100 =
                // 90.
                this.Scores = this.ScoresDst / this.ScoresAll * 100;

                // A score equal to Degree passes; a cleared ImportantField fails even at 100.
                if (Scores < Degree || !ImportantField)
                {
                    result[0] = "1";
                }
                else
                {
                    result[0] = "0";
                }
                result[2] = Scores.ToString();


            }
            catch (System.Exception E)
            {
                // Findings collected before the exception are kept and returned with the nopass
                // entry.
                result[0] = "1";
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Debug, E);
            }

            // The closing entry is the same for every document and reflects only result[0].
            if (result[0] == "0")
            {
                MyRe.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                MyRe.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            MyRe.Append("</r>");
            result[1] = MyRe.ToString();
            return result;
        }


    }
}
