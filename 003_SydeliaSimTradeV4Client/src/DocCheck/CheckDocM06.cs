/*
 * Audits one import customs declaration XML document against the business record, the contract XML
 * and reference tables, and turns the result into a percentage score plus a list of error items.
 * CheckDocX loads the document from its argument or from storage. It then runs a fixed sequence of
 * header field checks, then per-product checks matched by goods number against the contract, and
 * finally weight checks. Each failed check deducts from the earned counter ScoresDst; a check that
 * does not apply deducts from both ScoresDst and the total ScoresAll. The score counters, the
 * parsed documents and ImportantColumn are instance fields that CheckDocX updates and never
 * resets.
 */
using System;
using System.Xml;
using System.Data;
using System.Text;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// Holds the score counters and loaded documents for one check; the two-argument constructor
    /// supplies the identifiers that every PF lookup in CheckDocX uses.
    /// </summary>
    public class CheckDocM06
    {
        /// <summary>
        /// Filled by Pz_ope.LoadDoc only when CheckDocX receives an empty string; the M0018 column
        /// of its first row holds the stored document bytes.
        /// </summary>
        DataSet ds;
        /// <summary>
        /// Passed as the first key to every PF lookup and to LoadDoc; the parameterless constructor
        /// leaves it empty.
        /// </summary>
        string sM0001 = "";
        /// <summary>
        /// Second key, used with sM0001 to find the business number and to load the stored
        /// document; defaults to "0".
        /// </summary>
        string sM0002 = "0";

        /// <summary>
        /// Pass threshold in percent; CheckDocX always overwrites it from PF.GetDocPassRate before
        /// the score is compared with it.
        /// </summary>
        double Degree=50;
        /// <summary>
        /// Denominator of the score: 27 header points, minus one per check that does not apply,
        /// plus ten per contract product line.
        /// </summary>
        double ScoresAll = 27;
        /// <summary>
        /// Numerator: starts equal to ScoresAll and loses one point per failed check, or 1 - b for
        /// similarity checks; a check that does not apply takes one point from both counters, so
        /// that field neither earns nor loses.
        /// </summary>
        double ScoresDst = 27;
        /// <summary>
        /// Final percentage ScoresDst / ScoresAll * 100, also returned as text in the third array
        /// slot.
        /// </summary>
        double Scores = 0;
        /// <summary>
        /// Used only to fetch the stored document when no XML string is passed in.
        /// </summary>
        PZ_Operation Pz_ope = new PZ_Operation();

        /// <summary>
        /// Declaration being checked; LoadXml replaces its content on each call.
        /// </summary>
        public System.Xml.XmlDocument doc=new XmlDocument();//原始单据字符串
        /// <summary>
        /// Contract XML from PF.GetContractInfo; it supplies the foreign shipper, the second-row
        /// text, the product lines (M08) and the weights that the document is compared with.
        /// </summary>
        public System.Xml.XmlDocument docM07 = new XmlDocument();//原始单据字符串
        /// <summary>
        /// Cleared by a product count mismatch or by failures in the product code, name, quantity,
        /// unit, final destination, unit price, total, currency, origin or domestic destination.
        /// When it is false, the final item is nopass even if the score reaches Degree. Only the
        /// field initializer sets it to true.
        /// </summary>
        bool ImportantColumn=true;

        /// <summary>
        /// Constructor this instance.
        /// </summary>
        public CheckDocM06()
        {
        }

        /// <summary>
        /// Initializes a new instance of the 
        /// <see cref="Sydelia.SimTradeV4.Client.DocCheck.CheckDocM06"/> class.
        /// </summary>
        /// <param name="M0001">M0001.</param>
        /// <param name="M0002">M0002.</param>
        public CheckDocM06 (string M0001, string M0002)
        {
            // The parameterless constructor leaves sM0001 empty and sM0002 as "0", so the lookups
            // in CheckDocX then run with those values.
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 单证审核
        /// </summary>
        /// <param name="AnXML">文档字符串</param>
        /// <returns>array</returns>
        public string[] CheckDocX(string AnXML)
        {
            // Returns three strings: [0] is "1" for fail or "0" for pass, [1] is the <r> XML of
            // error items followed by one final pass/nopass item, and [2] is the score as text.
            // The lookups before the try are outside its handler, so a missing row there raises to
            // the caller instead of producing a failed result.
            PublicFunction PF = new PublicFunction();

            // Similarity value from StringAnalyser, reused by each fuzzy comparison.
            double b = 0;
            // s1 holds the expected value written into each error item; several checks reuse the
            // value the previous check left in it.
            string s1 = "";
            // s2 only stages the insurance currency; s3 holds the message text of the current
            // error item.
            string s2 = "";
            string s3 = "";
            // Error items are appended in check order; the root is closed only after the final
            // pass/nopass item.
            StringBuilder lstXML = new StringBuilder();
            lstXML.Append("<r>");
            // The defaults mean pass with score "0"; an exception later sets slot 0 to fail but
            // leaves slot 2 at "0".
            string[] a = new string[3];
            a[0] = "0";
            a[1] = "";
            a[2] = "0";

            //取得公用配置项
            DataSet dsCompanyInfo = PF.GetCompanyInfo(sM0001);

            //取得审核通过率
            Degree = PF.GetDocPassRate("6");

            // The business number links the declaration to its contract, business record and the
            // typed documents fetched below.
            string M0005 = PF.GetBusinessNo(sM0001, sM0002);
            docM07.LoadXml(PF.GetContractInfo(sM0001, M0005));
            DataSet dsInfo = PF.GetBusinessData(sM0001, M0005);
            // Only the first row of the business data is read; M0130 and M0131 are both looked up
            // in the same B02 reference table, giving a port record and a country record.
            string Input_Port = dsInfo.Tables[0].Rows[0]["M0130"].ToString().Trim();
            DataSet Port_Data = PF.GetB02Info(Input_Port);
            string Supply_Country = dsInfo.Tables[0].Rows[0]["M0131"].ToString().Trim();
            DataSet Country_Data = PF.GetB02Info(Supply_Country);
            XmlDocument doc07 = new XmlDocument();
            // The documents of types 41, 69 and 58 feed the transport name, bill number and
            // insurance checks; each one returned replaces the empty XmlDocument created on the
            // line before.
            doc07 = PF.GetM0018ByType(sM0001, M0005, "41");
            XmlDocument doc24 = new XmlDocument();
            doc24 = PF.GetM0018ByType(sM0001, M0005, "69");
            XmlDocument doc22 = new XmlDocument();
            doc22 = PF.GetM0018ByType(sM0001, M0005, "58");
            // The country record supplies the area text used for several location checks and the
            // B0202 text expected as each product's final destination.
            string Machine_Func_Area = Country_Data.Tables[0].Rows[0]["B0222"].ToString().Trim();
            string M0611 = Country_Data.Tables[0].Rows[0]["B0202"].ToString().Trim();
            try
            {
                string s = "";
                byte[] by;
                // An empty argument means the stored copy is checked, and the first row's M0018
                // bytes are decoded as UTF-8. If that column is empty, s stays empty and LoadXml
                // throws, which the catch turns into a failed result.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        by = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        s = System.Text.Encoding.UTF8.GetString(by);//数据库取到的数据
                    }
                }
                else
                {
                    s = AnXML;
                }

                // All later checks read from doc, so a parse failure skips every check and ends in
                // the catch with the fail flag set.
                doc.LoadXml(s);

                //3.1、进境关别
                string s1_1 = PF.GetXmlNode(doc, "M0609").Trim();
                // A check fails when JudgeFunction.StrExistsStr(entered, expected) is false; the
                // expected text is written into the error item next to the message.
                s1 = Machine_Func_Area;
                if (!JudgeFunction.StrExistsStr(s1_1, s1))
                {
                    ScoresDst--;
                    s3 = "进境关别填写不准确";
                    lstXML.Append(PF.SetXmlNode("M0609", s3, s1));
                }

                //3.2、运输工具进境日期小于等于监督管理日期（与通关无纸化报关单M0612）
                string s3_1 = PF.GetXmlNode(doc, "M0611");
                // The reference date M0152 comes from the business record and is not validated;
                // only the entered M0611 must parse as a date.
                string s2_1 = dsInfo.Tables[0].Rows[0]["M0152"].ToString().Trim();
                if (JudgeFunction.StrIsDate(s3_1)) //日期符合性验证
                {
                    DateTime dtS2 = JudgeFunction.StrToDateTime(s2_1);
                    DateTime dtS3 = JudgeFunction.StrToDateTime(s3_1);
                    // After DateTrim, an entered date earlier than the reference date fails; an
                    // equal or later date passes.
                    if (JudgeFunction.DateTrim(dtS3) < JudgeFunction.DateTrim(dtS2))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "3");
                        lstXML.Append(PF.SetXmlNode("M0611", s3, ""));
                    }
                }
                else
                {
                    // An unparseable date costs the same single point as a date that is too early,
                    // but with a different message.
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "2");
                    lstXML.Append(PF.SetXmlNode("M0611", s3, ""));
                }

                //3.3、申报日期

                string s4_2 = PF.GetXmlNode(doc, "M0612");
                // Only the format of M0612 is checked; it is not compared with any other date.
                if (!JudgeFunction.StrIsDate(s4_2)) //日期符合性验证
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "4");
                    lstXML.Append(PF.SetXmlNode("M0612", s3, ""));
                }

                //6、境外发货人（与通关无纸化报关单M0648）
                string s6_22 = PF.GetXmlNode(doc, "M0648");
                // The expected foreign shipper is the contract's M0732, not a value from the
                // business record.
                string s6_23 = PF.GetXmlNode(docM07, "M0732");
                s1 = s6_23;
                if (!JudgeFunction.StrExistsStr(s6_22, s1))
                {
                    ScoresDst--;
                    s3 = "境外发货人填写不准确";
                    lstXML.Append(PF.SetXmlNode("M0648", s3, s1));
                }

                //7、境内收货人（“企业名称 企业海关代码”）
                string s7_1 = dsCompanyInfo.Tables[0].Rows[0]["A0407"].ToString() + " " + dsCompanyInfo.Tables[0].Rows[0]["A0403"].ToString();
                string s7_2 = PF.GetXmlNode(doc, "M0613");
                s1 = s7_1;
                // This is a fuzzy comparison: a result b below 1 costs 1 - b instead of a whole
                // point, so b = 0.6 deducts 0.4 from ScoresDst.
                b = JudgeFunction.StringAnalyser(s1, s7_2);
                if (b < 1)
                {
                    ScoresDst -= (1 - b);
                    s3 = "境内收货人填写不准确";
                    lstXML.Append(PF.SetXmlNode("M0613", s3, s1));
                }

                //5、运输方式(与通关无纸化报关单M0614)
                string s4_2_1_1 = PF.GetXmlNode(doc, "M0614").Trim();
                // An M0139 value of "1" selects the first fixed transport text, and any other
                // value, including empty, selects the second. The same test drives the vessel name
                // and bill number checks below.
                if (dsInfo.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    s1 = "水路运输";
                    if (!JudgeFunction.StrExistsStr(s4_2_1_1, s1))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "7");
                        lstXML.Append(PF.SetXmlNode("M0614", s3, s1));
                    }
                }
                else
                {
                    s1 = "航空运输";
                    if (!JudgeFunction.StrExistsStr(s4_2_1_1, s1))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "7");
                        lstXML.Append(PF.SetXmlNode("M0614", s3, s1));
                    }
                }


                //运输工具名称（与通关无纸化报关单M0615）
                string sM7076 = PF.GetXmlNode(doc, "M0615").Trim();
                // In the M0139 = "1" branch, the expected name is M4110 followed by M4111 from the
                // type-41 document, matched with StrExistsStr. Otherwise it is M6931 from the
                // type-69 document and must pass StrEquals. An empty source value removes the
                // check from both counters.
                if (dsInfo.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    string sM5810 = PF.GetXmlNode(doc07, "M4110");
                    string sM5811 = PF.GetXmlNode(doc07, "M4111");
                    if (sM5810 != "")
                    {
                        s1 = sM5810 + sM5811;
                        if (!JudgeFunction.StrExistsStr(sM7076, s1))
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "8");
                            lstXML.Append(PF.SetXmlNode("M0615", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresAll--;
                        ScoresDst--;
                    }
                }
                else
                {
                    string sM5820 = PF.GetXmlNode(doc24, "M6931");
                    if (sM5820 != "")
                    {
                        s1 = sM5820;
                        if (!JudgeFunction.StrEquals(sM7076, s1))
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "8");
                            lstXML.Append(PF.SetXmlNode("M0615", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresAll--;
                        ScoresDst--;
                    }
                }


                //提运单号（与通关无纸化报关单M0616）
                string sM7077 = PF.GetXmlNode(doc, "M0616").Trim();
                // When M0139 is "1", the bill number is not checked and the point is removed from
                // both counters; otherwise the number must equal the one GetDocMNo returns for
                // document type 69.
                if (dsInfo.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                else
                {
                    s1 = PF.GetDocMNo(sM0001, M0005, 69);
                    if (!JudgeFunction.StrEquals(s1, sM7077))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "9");
                        lstXML.Append(PF.SetXmlNode("M0616", s3, s1));
                    }
                }
                //消费使用单位 M0617 

                string s10_2_1 = PF.GetXmlNode(doc, "M0617").Trim();
                // Set again to the consignee string; the M0625 check below also relies on s1 still
                // holding it.
                s1 = s7_1;
                b = JudgeFunction.StringAnalyser(s1, s10_2_1);
                if (b < 1)
                {
                    ScoresDst -= (1 - b);
                    s3 = "消费使用单位填写不准确";
                    lstXML.Append(PF.SetXmlNode("M0617", s3, s1));
                }
                //申报单位（“企业名称 企业海关代码”） M0625     1..35
                string s26_2 = PF.GetXmlNode(doc, "M0625").Trim();
                b = JudgeFunction.StringAnalyser(s1, s26_2);
                if (b < 1)
                {
                    ScoresDst -= (1 - b);
                    s3 = "申报单位填写不准确!";
                    lstXML.Append(PF.SetXmlNode("M0625", s3, s1));
                }

                //监管方式 M0618
                string s11_2 = PF.GetXmlNode(doc, "M0618").Trim();
                // Fixed expected value; the entered field only has to satisfy StrExistsStr against
                // it.
                s1 = "(0110)一般贸易";
                if (!JudgeFunction.StrExistsStr(s11_2, s1))
                {
                    ScoresDst--;
                    s3 = "监管方式选择错误";
                    lstXML.Append(PF.SetXmlNode("M0618", s3, s1));
                }
                //征免性质 M0619 
                string s12_2 = PF.GetXmlNode(doc, "M0619").Trim();
                s1 = "(101)一般征税";
                if (!JudgeFunction.StrExistsStr(s12_2, s1))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "12");
                    lstXML.Append(PF.SetXmlNode("M0619", s3, s1));
                }

                //启运国(地区)
                string s19_2 = Port_Data.Tables[0].Rows[0]["B0202"].ToString().Trim();
                string s19_3 = PF.GetXmlNode(doc, "M0622").Trim();
                s1 = s19_2;
                if (!JudgeFunction.StrExistsStr(s19_3, s1))
                {
                    ScoresDst--;
                    s3 = "启运国(地区)选择错误";
                    lstXML.Append(PF.SetXmlNode("M0622", s3, s1));
                }

                //贸易国(地区)
                string s19_4 = PF.GetXmlNode(doc, "M0640").Trim();
                if (!JudgeFunction.StrExistsStr(s19_4, s1))
                {
                    ScoresDst--;
                    s3 = "贸易国(地区)选择错误";
                    lstXML.Append(PF.SetXmlNode("M0640", s3, s1));
                }

                //经停港
                string sM7072 = PF.GetXmlNode(doc, "M0623").Trim().ToUpper();
                // The entered port values are upper-cased before the comparison and the expected
                // B0222 text is not; s1 keeps this text for the M0646 check as well.
                string s20_2 = Port_Data.Tables[0].Rows[0]["B0222"].ToString().Trim();
                s1 = s20_2;
                if (!JudgeFunction.StrExistsStr(sM7072, s1))
                {
                    ScoresDst--;
                    s3 = "经停港选择错误";
                    lstXML.Append(PF.SetXmlNode("M0623", s3, s1));
                }

                //启运港
                string sM8015 = PF.GetXmlNode(doc, "M0646").Trim().ToUpper();
                if (!JudgeFunction.StrExistsStr(sM8015, s1))
                {
                    ScoresDst--;
                    s3 = "启运港选择错误";
                    lstXML.Append(PF.SetXmlNode("M0646", s3, s1));
                }

                //入境口岸(内部代码)

                string s20_3 = PF.GetXmlNode(doc, "M0624").Trim().ToUpper();
                // The entry port is compared with the country record's area text, not with the
                // port record's.
                if (!JudgeFunction.StrExistsStr(s20_3, Machine_Func_Area))
                {
                    ScoresDst--;
                    s3 = "入境口岸选择错误";
                    lstXML.Append(PF.SetXmlNode("M0624", s3, Machine_Func_Area));
                }


                // Trade term code from the business record; it selects the expected M0626 text and
                // decides which price-part checks below apply.
                string s21_2 = dsInfo.Tables[0].Rows[0]["M0106"].ToString().Trim();


                // Company default currency, used later as the expected insurance currency.
                string s24_2 = dsCompanyInfo.Tables[0].Rows[0]["A0425"].ToString().Trim();
                bool b24_2 = true;
                //成交方式 M0626 1..9 Y 申报成交价格方式                   。M06字段52位
                string s24_3 = PF.GetXmlNode(doc, "M0626").Trim();
                // Codes 1 and 4 expect "(3)FOB", 2 and 5 expect "(1)CIF", and 3 and 6 expect
                // "(2)C&F", all compared with StrEquals. Any other code leaves b24_2 true, so
                // nothing is deducted and no item is written.
                switch (s21_2)
                {
                    case "1":
                        s1 = "(3)FOB";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    case "2":
                        s1 = "(1)CIF";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    case "3":
                        s1 = "(2)C&F";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    case "4":
                        s1 = "(3)FOB";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    case "5":
                        s1 = "(1)CIF";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    case "6":
                        s1 = "(2)C&F";
                        if (!JudgeFunction.StrEquals(s24_3, s1))
                        {
                            b24_2 = false;
                        }
                        break;
                    default:
                        break;
                }
                // Whichever case failed, the mismatch costs one point and the item carries the
                // expected text chosen in the switch.
                if (!b24_2)
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "15");
                    lstXML.Append(PF.SetXmlNode("M0626", s3, s1));
                }
                //===========M06 价格信息 
                //B、价格成分
                //8.1、成交币制 与通关无纸化报关单M0627 
                string s9_2 = PF.GetXmlNode(doc, "M0627").Trim();
                // The currency must be USD only for terms 1 and 4; for every other term the point
                // is dropped from both counters.
                if (s21_2 == "1" || s21_2 == "4") //成交方式FOB(中外合资时判断)
                {
                    s1 = "USD";
                    if (!JudgeFunction.StrEquals(s9_2, s1))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "16");
                        lstXML.Append(PF.SetXmlNode("M0627", s3, s1));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }


                //8.2、运费 与通关无纸化报关单M0628 
                string sM7069 = PF.GetXmlNode(doc, "M0628").Trim();
                if (s21_2 == "1" || s21_2 == "4") //成交方式FOB(中外合资时判断)
                {
                    // The entered freight and the business record's M0143 are both converted with
                    // StrToDouble and compared with DoubleEquals, not as text.
                    s1 = dsInfo.Tables[0].Rows[0]["M0143"].ToString().Trim();
                    double d2 = JudgeFunction.StrToDouble(sM7069);
                    double d3 = JudgeFunction.StrToDouble(s1);
                    if (!JudgeFunction.DoubleEquals(d3, d2))
                    {
                        ScoresDst--;
                        s3 = PF.GetMsgStr("M06", "17");
                        lstXML.Append(PF.SetXmlNode("M0628", s3, s1));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }

                //8.2.1、运费标记代码 
                string sM8028 = PF.GetXmlNode(doc, "M0661").Trim();
                // The freight mark must be "3" only when the term is 1 or 4 and a freight value
                // was entered; an empty freight field removes the point from both counters instead
                // of failing it.
                if (s21_2 == "1" || s21_2 == "4")
                {
                    if (sM7069 != "")
                    {
                        s1 = "3";
                        if (sM8028 != s1)
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "18");
                            lstXML.Append(PF.SetXmlNode("M0661", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresDst--;
                        ScoresAll--;
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }

                //8.3、保费币制
                string s4_3 = PF.GetXmlNode(doc22, "M5828").Trim();
                // M5828 from the type-58 document drives all three insurance checks: when
                // OtherCharge is not above zero, each of them is removed from both counters.
                double OtherCharge = JudgeFunction.StrToDouble(s4_3);
                string s13_3 = PF.GetXmlNode(doc, "M0629").Trim(); //保费币制
                // The insurance checks are skipped for terms 2 and 5. The insurance flag check
                // further down tests for the same terms.
                if (s21_2 != "2" && s21_2 != "5") //成交方式不等于CIF；不验证
                {
                    if (OtherCharge > 0) //外方私下定价情况下为0
                    {

                        // The expected insurance currency is the company's A0425 value, compared
                        // exactly.
                        s2 = s24_2; //保险费币制
                        s1 = s2;
                        if (!JudgeFunction.StrEquals(s13_3, s1))
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "19");
                            lstXML.Append(PF.SetXmlNode("M0629", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresDst--;
                        ScoresAll--;
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }


                //8.4、保费 与通关无纸化报关单M0614 
                string s5_3 = PF.GetXmlNode(doc, "M0630").Trim();
                if (s21_2 != "2" && s21_2 != "5") //成交方式不等于CIF；不验证
                {
                    if (OtherCharge > 0) //外方私下定价情况下为0
                    {
                        double d13_3 = JudgeFunction.StrToDouble(s5_3);
                        // The insurance amount is compared numerically with OtherCharge, and its
                        // ToString text is what the error item shows.
                        s1 = OtherCharge.ToString();
                        if (!JudgeFunction.DoubleEquals(OtherCharge, d13_3))
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "20");
                            lstXML.Append(PF.SetXmlNode("M0630", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresDst--;
                        ScoresAll--;
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }


                //8.4.1、保费标记 与通关无纸化报关单M0615 
                string s14_3 = PF.GetXmlNode(doc, "M0662").Trim();
                if (s21_2 != "2" && s21_2 != "5") //成交方式不等于CIF
                {
                    if (OtherCharge > 0) //外方私下定价情况下为0
                    {
                        // The expected insurance mark is the literal "3", compared with plain
                        // string inequality after the read is trimmed.
                        s1 = "3";
                        if (s14_3 != s1) //保险费费率
                        {
                            ScoresDst--;
                            s3 = PF.GetMsgStr("M06", "21");
                            lstXML.Append(PF.SetXmlNode("M0662", s3, s1));
                        }
                    }
                    else
                    {
                        ScoresDst--;
                        ScoresAll--;
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }

                //8.5、件数 
                string sM7067 = PF.GetXmlNode(doc, "M0633").Trim();
                // The package count must string-equal M0110 from the business record; unlike most
                // expected values, M0110 is not trimmed.
                s1 = dsInfo.Tables[0].Rows[0]["M0110"].ToString();
                if (!JudgeFunction.StrEquals(s1, sM7067))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "22");
                    lstXML.Append(PF.SetXmlNode("M0633", s3, s1));
                }
                //8.5.1、包装种类代码 与离境箱单只数M0617 
                string sM8007 = PF.GetXmlNode(doc, "M0636").Trim();
                s1 = dsInfo.Tables[0].Rows[0]["M0142"].ToString().Trim();
                // M0636 is compared as a number with M0142 from the business record.
                double d7_3 = JudgeFunction.StrToDouble(s1);
                double d15_3 = JudgeFunction.StrToDouble(sM8007);
                if (!JudgeFunction.DoubleEquals(d7_3, d15_3))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "25");
                    lstXML.Append(PF.SetXmlNode("M0636", s3, s1));
                }

                //7、第二行
                string s7_22 = PF.GetXmlNode(doc, "M0641").Trim();
                string s7_2_1_1 = PF.GetXmlNode(docM07, "M0725").Trim();
                // The contract's M0725 is the expected second-row text, checked by similarity like
                // the company names.
                s1 = s7_2_1_1;
                b = JudgeFunction.StringAnalyser(s1, s7_22);
                if (b < 1)
                {
                    ScoresDst -= (1 - b);
                    s3 = PF.GetMsgStr("M06", "27");
                    lstXML.Append(PF.SetXmlNode("M0641", s3, s1));
                }
                //8、单据中商品明细信息
                XmlNodeList xnDoc07 = docM07.SelectNodes("//M08");
                XmlNodeList xnDoc24 = doc.SelectNodes("//M07");
                int CommonCount = 10;
                int ProductCount = xnDoc07.Count * CommonCount;
                // When the counts match, ProductCount is added to ScoresDst here and to ScoresAll
                // after the branch, and each product loses points per failed field. When they
                // differ, ScoresAll still gains ProductCount while ScoresDst loses only one point.
                // With no other deductions and 3 contract lines, the score is then 26 / 57 * 100,
                // about 45.6.
                if (xnDoc07.Count == xnDoc24.Count)
                {
                    ScoresDst += ProductCount;//如果商品条数通过，将从总分中扣除的检测商品计入到本单据的总分中。
                    //比对商品条数与合同中商品条数是否一致，一致的话进行验证
                    foreach (XmlNode xnDIndex in xnDoc24)
                    {
                        // The document's M0703 goods number locates the matching contract line; a
                        // missing match costs the whole CommonCount for that line and skips its
                        // field checks. If a child read with SelectSingleNode is absent, InnerText
                        // throws and the outer catch fails the whole document.
                        string sGoodsNo = xnDIndex.SelectSingleNode("M0703").InnerText;
                        XmlNode productNode = OperationHelper.GetProductNode(docM07, sGoodsNo);
                        if (productNode == null)
                        {
                            ScoresDst -= CommonCount;
                            lstXML.Append(PF.SetXmlNode("M0702", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", sGoodsNo), ""));
                            continue;
                        }
                        // The product master's B0402, B0406 and B0408 give the expected code, name
                        // and specification; only its first row is read.
                        DataSet goodSet = PF.GetProductInfo(sGoodsNo);
                        string M0712 = goodSet.Tables[0].Rows[0]["B0402"].ToString();//税号
                        string M0713 = goodSet.Tables[0].Rows[0]["B0406"].ToString();//法定名称
                        string M0714 = goodSet.Tables[0].Rows[0]["B0408"].ToString();//规格
                        // The contract quantity is converted with StrToInt, and its ToString text
                        // is compared exactly with the entered M0706.
                        int M0711 = JudgeFunction.StrToInt(productNode["M0805"].InnerText); //成交数量
                        string M0727 = xnDIndex.SelectSingleNode("M0713").InnerText.Trim(); //商品编码
                        s1 = M0712;
                        if (!JudgeFunction.StrEquals(M0727, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}商品编号(海关编码)与商品资料不符", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0713", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0728 = xnDIndex.SelectSingleNode("M0704").InnerText.Trim(); //商品名称
                        s1 = M0713;
                        b = JudgeFunction.StringAnalyser(s1, M0728);
                        if (b < 1)
                        {
                            ScoresDst -= (1 - b);
                            s3 = string.Format("商品{0}名称填写不准确", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0704", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0729 = xnDIndex.SelectSingleNode("M0705").InnerText.Trim(); //规格型号
                        s1 = M0714;
                        b = JudgeFunction.StringAnalyser(s1, M0729);
                        if (b < 1)
                        {
                            ScoresDst -= (1 - b);
                            s3 = string.Format("商品{0}规格型号填写不准确", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0705", s3, s1));
                        }
                        string M0730 = xnDIndex.SelectSingleNode("M0706").InnerText.Trim(); //成交数量
                        s1 = M0711.ToString();
                        if (!JudgeFunction.StrEquals(M0730, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}销售数量与合同不符", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0706", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0731 = xnDIndex.SelectSingleNode("M0707").InnerText.Trim(); //成交单位
                        string M0712_1 = "";
                        // If the contract line has no M0816 element, the indexer returns null and
                        // the exception is swallowed, which leaves an empty expected unit.
                        try
                        {
                            M0712_1 = productNode["M0816"].InnerText.Trim();
                        }
                        catch
                        {
                        }
                        s1 = M0712_1;
                        if (!JudgeFunction.StrEquals(M0731, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}销售单位错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0707", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0732 = xnDIndex.SelectSingleNode("M0708").InnerText.Trim(); //最终目的国
                        // The final destination is checked against the country record's B0202
                        // text, not against the port record.
                        s1 = M0611;
                        if (!JudgeFunction.StrExistsStr(M0732, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}最终目的国选择错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0708", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0717 = xnDIndex.SelectSingleNode("M0709").InnerText.Trim(); //单价
                        string M0717_1 = productNode["M0808"].InnerText.Trim();
                        // If StrToDouble throws on either value, the catch deducts one point with
                        // a "please enter a number" message; that path does not clear
                        // ImportantColumn.
                        try
                        {
                            s1 = M0717_1;
                            double d1 = JudgeFunction.StrToDouble(M0717);
                            double d2 = JudgeFunction.StrToDouble(s1);
                            if (!JudgeFunction.DoubleEquals(d2, d1))
                            {
                                ScoresDst--;
                                s3 = string.Format("商品{0}单价与合同不符", sGoodsNo);
                                lstXML.Append(PF.SetXmlNode("M0709", s3, s1));
                                ImportantColumn = false;

                            }
                        }
                        catch
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}单价请填写数字", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0709", s3, ""));
                        }
                        string M0716 = xnDIndex.SelectSingleNode("M0710").InnerText.Trim(); //总价
                        string M0716_1 = productNode["M0809"].InnerText.Trim();
                        try
                        {
                            s1 = M0716_1;
                            double d1 = JudgeFunction.StrToDouble(M0716);
                            double d2 = JudgeFunction.StrToDouble(s1);
                            if (!JudgeFunction.DoubleEquals(d2, d1))
                            {
                                ScoresDst--;
                                s3 = string.Format("商品{0}总价与合同不符", sGoodsNo);
                                lstXML.Append(PF.SetXmlNode("M0710", s3, s1));
                                ImportantColumn = false;

                            }
                        }
                        catch
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}总价请填写数字", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0710", s3, ""));
                        }

                        string M0719 = xnDIndex.SelectSingleNode("M0711").InnerText.Trim(); //币制
                        string M0718 = productNode["M0807"].InnerText.Trim();
                        // The contract's currency code M0807 is translated through GetB0602 before
                        // the StrExistsStr check.
                        s1 = PF.GetB0602(M0718);
                        if (!JudgeFunction.StrExistsStr(M0719, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}币制选择错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0711", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0720 = xnDIndex.SelectSingleNode("M0712").InnerText.Trim(); //征免方式
                        // Fixed expected text compared exactly; as with the specification check, a
                        // failure here does not clear ImportantColumn.
                        s1 = "（1）照章征税";
                        if (!JudgeFunction.StrEquals(M0720, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}征免方式选择错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0712", s3, s1));
                        }
                        string M0721 = xnDIndex.SelectSingleNode("M0714").InnerText.Trim(); //原产国(地区)
                        // The origin check uses the port record's B0202 text set before the loop.
                        s1 = s19_2;
                        if (!JudgeFunction.StrExistsStr(M0721, s1))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}原产国选择错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0714", s3, s1));
                            ImportantColumn = false;

                        }
                        string M0722 = xnDIndex.SelectSingleNode("M0715").InnerText.Trim(); //目的地代码
                        if (!JudgeFunction.StrExistsStr(M0722, Machine_Func_Area))
                        {
                            ScoresDst--;
                            s3 = string.Format("商品{0}境内目的地选择错误", sGoodsNo);
                            lstXML.Append(PF.SetXmlNode("M0715", s3, Machine_Func_Area));
                            ImportantColumn = false;

                        }
                    } //foreach (XmlNode xnDIndex in xnDoc24) 
                } //if (xnDoc07.Count == xnDoc24.Count)
                else
                {
                    // A count mismatch costs one point and clears ImportantColumn, and no
                    // per-product check runs.
                    ScoresDst--;
                    lstXML.Append(PF.SetXmlNode("M0702", "商品明细条数与合同不符。", ""));
                    ImportantColumn = false;

                }
                // This runs whether or not the counts matched, so the product points stay in the
                // total either way.
                ScoresAll += ProductCount;

                string sM7924 = PF.GetXmlNode(doc, "M0635").Trim();//毛重单位与合同中毛重单位一致

                // The contract unit 件 is replaced by 其他 before the exact comparison; any other
                // unit is used as returned.
                s1 = PF.GetHeTongB0414(sM0001, M0005);
                s1 = s1 == "件" ? "其他" : s1;
                if (!JudgeFunction.StrEquals(sM7924, s1))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "24");
                    lstXML.Append(PF.SetXmlNode("M0635", s3, s1));
                }

                string sM7923 = PF.GetXmlNode(doc, "M0634").Trim();//毛重与合同中毛重一致

                // s19_3 is reused to hold the contract gross weight M0744, and both sides pass
                // through StrToInt, so they are compared as integers.
                s19_3 = PF.GetXmlNode(docM07, "M0744").Trim();
                s1 = s19_3;
                if (JudgeFunction.StrToInt(sM7923) != JudgeFunction.StrToInt(s1))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "23");
                    lstXML.Append(PF.SetXmlNode("M0634", s3, s1));
                }


                string sM7921 = PF.GetXmlNode(doc, "M0637").Trim();//原始单据净重
                string sM1 = PF.GetXmlNode(docM07, "M0743").Trim();//合同净重
                s1 = sM1;
                // Net weights are compared as doubles with DoubleEquals.
                double d17 = JudgeFunction.StrToDouble(sM1);
                double d18 = JudgeFunction.StrToDouble(sM7921);
                if (!JudgeFunction.DoubleEquals(d17, d18))
                {
                    ScoresDst--;
                    s3 = PF.GetMsgStr("M06", "26");
                    lstXML.Append(PF.SetXmlNode("M0637", s3, s1));
                }

                // For example, with 2 matching product lines, two header checks not applying,
                // three header failures and one product failure: ScoresAll = 27 - 2 + 20 = 45 and
                // ScoresDst = 27 - 2 - 3 + 20 - 1 = 41. That gives about 91.1, which passes a
                // Degree of 60.
                Scores = ScoresDst / ScoresAll * 100;
                // A score equal to Degree passes; only a strictly lower score fails.
                if (Scores < Degree)
                {
                    a[0] = "1";
                }
                else
                {
                    a[0] = "0";
                }
                a[2] = Scores.ToString();
            }
            catch (Exception ex)
            {
                // Any exception inside the try fails the document; slot 2 stays "0" because it is
                // set only after scoring.
                a[0] = "1";
                Logger.LogManager.Instance.Write(Logger.LogLevel.WARN, ex);
            }


            // The final item needs both the score test and ImportantColumn, so a high score with
            // one important mismatch ends in nopass while slot 0 can still be "0".
            if (a[0] == "0" && ImportantColumn)
            {
                lstXML.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                lstXML.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            lstXML.Append("</r>");
            // Slot 1 receives the finished XML, including the final item.
            a[1] = lstXML.ToString();
            return a;
        }
    }
}
