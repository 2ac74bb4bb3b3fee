/*
 * Grades one submitted document, passed in as XML or loaded from storage when the input is empty,
 * against the contract XML and business records tied to the same business number. CheckDocX runs
 * its field checks in a fixed sequence. Each mismatch lowers the earned total ScoresDst and
 * appends an item to a message XML. Some branches also shrink the possible total ScoresAll, so
 * points that do not apply drop out. The rate ScoresDst / ScoresAll * 100 is then compared with
 * the pass rate, and a pass or nopass item closes the message.
 */
using System;
using System.Text;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using System.Xml;
using System.Data;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 装箱单验证
    /// </summary>
    public class CheckDocM65
    {
        /// <summary>
        /// doc holds the submitted document once CheckDocX parses it, and docM07 holds the contract
        /// XML fetched for the business number. Both are public and keep their content after the
        /// call returns.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();
        /// <summary>
        /// Filled only when CheckDocX receives an empty XML string; the M0018 column of its first
        /// row supplies the stored document bytes.
        /// </summary>
        DataSet ds;

        /// <summary>
        /// The two keys that identify the document for the lookups in CheckDocX; the parameterless
        /// constructor leaves them at "" and "0".
        /// </summary>
        string sM0001 = "";
        string sM0002 = "0";
        /// <summary>
        /// Starts true and is cleared by any failed check in the special-cargo section. Once false,
        /// it costs extra points there and forces a nopass result at the end, even when the rate
        /// clears the pass rate. Like the score fields, it is changed in place, so a second call on
        /// the same object starts from the values the first call left.
        /// </summary>
        bool DegreeTmp = true;

        /// <summary>
        /// Pass threshold in percent; 50 is only a default, because CheckDocX replaces it with the
        /// result of GetDocPassRate("65") before any check runs.
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// Both totals start equal, so a document with no deductions and no adjustments scores 36 /
        /// 36 * 100 = 100. ScoresAll changes only through adjustments to the possible total:
        /// product credit, dropped categories, special-cargo penalties and missing reference
        /// numbers. ScoresDst takes those same adjustments plus every deduction, except that
        /// product credit reaches it only when the line counts match.
        /// </summary>
        double ScoresAll = 36;     //部分页加权重后的得分总和
        double ScoresDst = 36;       //经计算得出的具体得分
        double Scores = 0;               //最后得出的得分率
        /// <summary>
        /// Used once, to load the stored document when the caller passes an empty XML string.
        /// </summary>
        Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();
        /// <summary>
        /// Keeps the first character of the B0405 value for the last product line processed. The
        /// dangerous-goods check compares it with the ticked cargo group, and it keeps its earlier
        /// value when no product line is processed.
        /// </summary>
        string ContainerType = "";

        public CheckDocM65()
        {

        }

        /// <summary>
        /// Stores the two keys used by the lookups in CheckDocX; nothing is loaded until CheckDocX
        /// runs.
        /// </summary>
        public CheckDocM65(string M0001, string M0002)
        {
            this.sM0001 = M0001;
            this.sM0002 = M0002;
        }
        /// <summary>
        /// 进行相关验证
        /// </summary>
        /// <param name="AnXML">单据内容XML</param>
        /// <returns>0：验证结果;1:验证XML;2:得分率</returns>
        public string[] CheckDocX(string AnXML)
        {
            // s2 mostly holds the expected value passed as the third argument of SetXmlNode, s3
            // holds the message text, and Zb holds the similarity result from StringAnalyser.
            double Zb = 0;
            string s1 = "";
            string s2 = "";
            string s3 = "";
            StringBuilder Msg = new StringBuilder();
            // Every item appended later sits inside this r root, which is closed just before the
            // string is stored in ReturnArray[1].
            Msg.Append("<r>");
            string[] ReturnArray = new string[3];
            // Element 0 at "0" means pass and becomes "1" on any failing condition. Element 2
            // stays "0" if an exception stops the checks before the rate is computed.
            ReturnArray[0] = "0";
            ReturnArray[1] = "";
            ReturnArray[2] = "0";

            // These lookups run before the try block, so an exception while fetching the pass
            // rate, business number, business data or contract escapes to the caller instead of
            // producing a nopass result.
            PublicFunction PF = new PublicFunction();
            Degree = PF.GetDocPassRate("65");
            // M15 is the business number derived from the two keys. It selects both the business
            // data set dsM15, read later for M0141 and M0142, and the contract loaded into docM07.
            string M15 = PF.GetBusinessNo(sM0001, sM0002);
            DataSet dsM15 = PF.GetBusinessData(sM0001, M15);
            this.docM07.LoadXml(PF.GetContractInfo(sM0001, M15));

            try
            {
                // An empty input means the stored copy is checked instead. A DBNull in M0018
                // converts to an empty string and is skipped, leaving AnXML empty. LoadXml then
                // throws, which lands in the catch and yields a nopass result with a rate of "0".
                if (AnXML == "")
                {
                    ds = this.Pz_ope.LoadDoc(sM0001, sM0002);
                    if (this.ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        // The column is cast straight to byte[] and decoded as UTF-8, so a
                        // non-empty value of another type throws an InvalidCastException into the
                        // catch.
                        byte[] b = (byte[])this.ds.Tables[0].Rows[0]["M0018"];
                        AnXML = System.Text.Encoding.UTF8.GetString(b);
                    }
                }
                doc.LoadXml(AnXML);

                // M6507 must equal the trimmed M0707, and a mismatch costs 1 point. The contract
                // value is kept in sM07Tel because the M6556 check near the end reuses it.
                string sM07 = PF.GetXmlNode(docM07, "M0707").Trim();
                string sM07Tel = sM07;
                string sDoc = PF.GetXmlNode(doc, "M6507").Trim();
                s2 = sM07;
                if (!(JudgeFunction.StrEquals(s2, sDoc)))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "1");
                    Msg.Append(PF.SetXmlNode("M6507", s3, s2));
                }

                // M6508 is compared with M0708 by similarity rather than equality, and the
                // deduction is the shortfall from 1: a result of 0.75 costs 0.25. sM07Benuo keeps
                // the contract value for the M6556 check.
                sM07 = PF.GetXmlNode(docM07, "M0708").Trim();
                string sM07Benuo = sM07;
                sDoc = PF.GetXmlNode(doc, "M6508").Trim();
                s2 = sM07;
                Zb = JudgeFunction.StringAnalyser(s2, sDoc);
                if (Zb < 1)
                {
                    ScoresDst -= (1 - Zb);
                    s3 = PF.GetMsgStr("M65", "2");
                    Msg.Append(PF.SetXmlNode("M6508", s3, s2));
                }

                // Two outcomes cost 1 point each, with different messages. If M6510 is not a date,
                // message 4 is used. If it is a date earlier than the contract's M0711, message 5
                // is used. A date equal to or after M0711 passes.
                sDoc = PF.GetXmlNode(doc, "M6510");
                if (JudgeFunction.StrIsDate(sDoc))
                {
                    sM07 = PF.GetXmlNode(docM07, "M0711");
                    DateTime dt = JudgeFunction.StrToDateTime(sM07);
                    DateTime dtdoc = JudgeFunction.StrToDateTime(sDoc);
                    if (dtdoc < dt)
                    {
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "5");
                        Msg.Append(PF.SetXmlNode("M6510", s3, ""));
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "4");
                    Msg.Append(PF.SetXmlNode("M6510", s3, ""));
                }

                // When the contract's M0720 is "1", the consignee must contain TO ORDER. Otherwise
                // it must either equal the contract's M0709 or contain TO ORDER. Either failure
                // also sets ReturnArray[0] to "1", so the document fails whatever its rate.
                string SM07T = PF.GetXmlNode(docM07, "M0720");
                s1 = PF.GetXmlNode(docM07, "M0709").Trim();
                sDoc = PF.GetXmlNode(doc, "M6511").Trim();
                string sConsignee = sDoc;
                if (SM07T != "1")
                {
                    s2 = "";
                    if (!JudgeFunction.StrEquals(s1, sDoc) && !JudgeFunction.StrExistsStr(sDoc, "TO ORDER"))
                    {
                        ReturnArray[0] = "1";
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "6");
                        Msg.Append(PF.SetXmlNode("M6511", s3, s2));
                    }
                }
                else
                {
                    s2 = "TO ORDER";
                    if (!JudgeFunction.StrExistsStr(sDoc, s2))
                    {
                        ReturnArray[0] = "1";
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "6");
                        Msg.Append(PF.SetXmlNode("M6511", s3, s2));
                    }
                }
                // For a TO ORDER consignee, M6512 must be blank. A filled value fails the document
                // outright but costs no points.
                sDoc = PF.GetXmlNode(doc, "M6512").Trim();
                if (JudgeFunction.StrExistsStr(sConsignee, "TO ORDER"))
                {
                    s2 = "";
                    if (!JudgeFunction.StrEquals(s2, sDoc.Trim()))
                    {
                        ReturnArray[0] = "1";
                        s3 = PF.GetMsgStr("M65", "52");
                        Msg.Append(PF.SetXmlNode("M6512", s3, s2));
                    }
                }
                /*收货人银行名称、地址*/
                sDoc = PF.GetXmlNode(doc, "M6513").Trim();
                // If the consignee names a party, M6513 is scored by similarity to the contract's
                // M0739. For a TO ORDER consignee it must be blank, and costs a full point
                // otherwise. Both failures also set ReturnArray[0] to "1".
                s1 = PF.GetXmlNode(docM07, "M0739").Trim();
                if (!JudgeFunction.StrExistsStr(sConsignee, "TO ORDER"))
                {
                    s2 = s1;
                    Zb = JudgeFunction.StringAnalyser(s2, sDoc);
                    if (Zb < 1)
                    {
                        ReturnArray[0] = "1";
                        ScoresDst -= (1 - Zb);
                        s3 = PF.GetMsgStr("M65", "8");
                        Msg.Append(PF.SetXmlNode("M6513", s3, s2));
                    }
                }
                else
                {
                    s2 = "";
                    if (!JudgeFunction.StrEquals(s2, sDoc.Trim()))
                    {
                        ReturnArray[0] = "1";
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "53");
                        Msg.Append(PF.SetXmlNode("M6513", s3, s2));
                    }

                }

                /*通知人名称*/
                sDoc = PF.GetXmlNode(doc, "M6514").Trim();
                // M6514 is compared with the same M0709 contract value that the consignee check
                // uses.
                s2 = PF.GetXmlNode(docM07, "M0709").Trim();
                if (!(JudgeFunction.StrEquals(s2, sDoc)))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "9");
                    Msg.Append(PF.SetXmlNode("M6514", s3, s2));
                }
                /*通知人地址*/
                sDoc = PF.GetXmlNode(doc, "M6516").Trim();
                // Scored by similarity against M0739, the same contract value used for M6513.
                // Unlike M6513, this check never fails the document outright.
                s2 = PF.GetXmlNode(docM07, "M0739").Trim();
                Zb = JudgeFunction.StringAnalyser(s2, sDoc);
                if (Zb < 1)
                {
                    ScoresDst -= (1 - Zb);
                    s3 = PF.GetMsgStr("M65", "11");
                    Msg.Append(PF.SetXmlNode("M6516", s3, s2));
                }

                /*收货人国家英文名*/
                s1 = PF.GetXmlNode(docM07, "M0722").Trim();
                sDoc = PF.GetXmlNode(doc, "M6517").Trim();
                // A full-width comma becomes an ASCII comma, and only the first two
                // comma-separated parts are kept, trimmed. For example, "Hamburg ， Germany, DE"
                // becomes "Hamburg,Germany", while a value with no comma is compared as it stands.
                sDoc = sDoc.Replace("，", ",");
                string[] xx = sDoc.Split(',');
                if (xx.Length > 1)
                {
                    sDoc = xx[0].Trim() + "," + xx[1].Trim();
                }
                string js = "";
                // The contract code in M0722 selects the expected "port,country" text, and a code
                // outside "2" to "11" leaves it empty. Both sides go through ToUpper, so
                // "HAMBURG,GERMANY" matches code "5".
                switch (s1)
                {
                    case "2":
                        js = "Capetown,South Africa";
                        break;
                    case "3":
                        js = "Liverpool,UK";
                        break;
                    case "4":
                        js = "Melbourne,Australia";
                        break;
                    case "5":
                        js = "Hamburg,Germany";
                        break;
                    case "6":
                        js = "New York,America";
                        break;
                    case "7":
                        js = "Nagoya,Japan";
                        break;
                    case "8":
                        js = "Rio De Janeiro,Brazil";
                        break;
                    case "9":
                        js = "Santiagos,Cuba";
                        break;
                    case "10":
                        js = "Shanghai,China";
                        break;
                    case "11":
                        js = "St.Petersburg,Russia";
                        break;
                }
                s2 = js;
                if (!(JudgeFunction.StrEquals(s2.ToUpper(), sDoc.ToUpper())))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "12");
                    Msg.Append(PF.SetXmlNode("M6517", s3, s2));
                }

                /*通知人国家英文名*/
                s1 = PF.GetXmlNode(docM07, "M0723").Trim();
                // Goes through the same normalisation and an entry-for-entry copy of the code
                // table above, keyed by the contract's M0723 instead of M0722.
                sDoc = PF.GetXmlNode(doc, "M6518").Trim();
                sDoc = sDoc.Replace("，", ",");
                xx = sDoc.Split(',');
                if (xx.Length > 1)
                {
                    sDoc = xx[0].Trim() + "," + xx[1].Trim();
                }
                js = "";
                switch (s1)
                {
                    case "2":
                        js = "Capetown,South Africa";
                        break;
                    case "3":
                        js = "Liverpool,UK";
                        break;
                    case "4":
                        js = "Melbourne,Australia";
                        break;
                    case "5":
                        js = "Hamburg,Germany";
                        break;
                    case "6":
                        js = "New York,America";
                        break;
                    case "7":
                        js = "Nagoya,Japan";
                        break;
                    case "8":
                        js = "Rio De Janeiro,Brazil";
                        break;
                    case "9":
                        js = "Santiagos,Cuba";
                        break;
                    case "10":
                        js = "Shanghai,China";
                        break;
                    case "11":
                        js = "St.Petersburg,Russia";
                        break;
                }
                s2 = js;
                if (!(JudgeFunction.StrEquals(s2.ToUpper(), sDoc.ToUpper())))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "13");
                    Msg.Append(PF.SetXmlNode("M6518", s3, s2));
                }

                // Each contract M08 node is worth ScoreGood points; three nodes, for example, give
                // ScoreIt = 27. ScoreIt is added to ScoresAll after the loop whatever the outcome.
                XmlNodeList xnl1 = docM07.SelectNodes("//M08");
                XmlNodeList xnl2 = doc.SelectNodes("//M66");
                int ScoreGood = 9;
                int ScoreIt = xnl1.Count * ScoreGood;
                // Only the counts are compared. When they differ, ScoreIt goes into ScoresAll but
                // not ScoresDst, so with 2 contract products and no other change the best rate is
                // 36 / 54 * 100, about 66.7. When they match, the full ScoreIt is credited first
                // and each line's errors are deducted from it.
                if (xnl1.Count == xnl2.Count)
                {
                    ScoresDst += ScoreIt;
                    foreach (XmlNode xn in xnl2)
                    {
                        // Each document line is matched to a contract product by its M6603 number,
                        // not by position, so two lines with the same number both match the same
                        // product. A missing M6603 node, or a missing child node read below,
                        // throws a NullReferenceException that ends all checks through the catch.
                        string sProno = xn.SelectSingleNode("M6603").InnerText;
                        XmlNode xnpro = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.GetProductNode(docM07, sProno);
                        // A number absent from the contract forfeits that line's full 9 points and
                        // skips its field checks.
                        if (xnpro == null)
                        {
                            ScoresDst -= ScoreGood;
                            Msg.Append(PF.SetXmlNode("M6605", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", sProno), ""));
                            continue;
                        }
                        // The first row of the product lookup supplies the container code and two
                        // name texts. An empty result, or a B0405 that is empty after trimming
                        // (Substring(0, 1) throws on it), ends the checks through the catch.
                        DataSet dspro = PF.GetProductInfo(sProno);
                        ContainerType = dspro.Tables[0].Rows[0]["B0405"].ToString().Trim();
                        ContainerType = ContainerType.Substring(0, 1);
                        string sCHouNam = dspro.Tables[0].Rows[0]["B0407"].ToString();
                        string sEHouNam = dspro.Tables[0].Rows[0]["B0409"].ToString();

                        {
                            // A line has nine one-point checks plus the description's similarity
                            // shortfall, so it can lose up to 10 points against the 9 it was
                            // credited.
                            string sBiaoZhi = xn.SelectSingleNode("M6604").InnerText;
                            if (sBiaoZhi.Trim() == "")
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}标志唛头未填写", sProno);
                                Msg.Append(PF.SetXmlNode("M6604", s3, ""));
                            }
                            string sMiaoShu = xn.SelectSingleNode("M6605").InnerText;
                            // The expected description is the product's B0407 and B0409 texts
                            // joined by a space.
                            s2 = string.Format("{0} {1}", sCHouNam, sEHouNam);
                            Zb = JudgeFunction.StringAnalyser(s2, sMiaoShu);
                            if (Zb < 1)
                            {
                                ScoresDst -= (1 - Zb);
                                s3 = string.Format("商品{0}名称及描述填写不准确", sProno);
                                Msg.Append(PF.SetXmlNode("M6605", s3, s2));
                            }
                            s1 = xnpro["M0814"].InnerText;
                            int iM07 = JudgeFunction.StrToInt(s1);
                            string sGeShu = xn.SelectSingleNode("M6606").InnerText.Trim();
                            if (JudgeFunction.StrToInt(sGeShu) != iM07)
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}件数填写错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6606", s3, s1));
                            }

                            string sDanWei = xn.SelectSingleNode("M6607").InnerText.Trim();
                            string sdan = xnpro["M0815"].InnerText;
                            s1 = sdan;
                            // The document's trimmed M6607 is compared with the contract's M0815
                            // text as read, without trimming.
                            if (!JudgeFunction.StrEquals(sDanWei, s1))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}件数单位填写错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6607", s3, s1));
                            }
                            /*总毛重、领单位*/
                            s1 = xnpro["M0812"].InnerText;
                            double iM = JudgeFunction.StrToDouble(s1);
                            string sDocZmz = xn.SelectSingleNode("M6610").InnerText.Trim();
                            double iDoc = JudgeFunction.StrToDouble(sDocZmz);
                            // DoubleEquals decides the weight match; the message shows the
                            // contract text s1 rather than its parsed value.
                            if (!JudgeFunction.DoubleEquals(iM, iDoc))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}总毛重计算错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6610", s3, s1));
                            }

                            string sDocDanWei = xn.SelectSingleNode("M6611").InnerText.Trim();
                            // The unit follows the contract figure, not the document's: more than
                            // 1 requires "KGS", and 1 or less requires "KG". A contract gross
                            // weight of 0.8 therefore expects "KG" even if the document states 2.
                            s1 = iM > 1 ? "KGS" : "KG";
                            if (!JudgeFunction.StrEquals(sDocDanWei, s1))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}毛重单位填写错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6611", s3, s1));
                            }

                            // Net weight uses contract M0813 with the same double comparison and
                            // the same KGS/KG rule, applied to the net figure.
                            s1 = xnpro["M0813"].InnerText;
                            double iM7 = JudgeFunction.StrToDouble(s1);
                            string sDocJz = xn.SelectSingleNode("M6612").InnerText.Trim();
                            double iDoc7 = JudgeFunction.StrToDouble(sDocJz);
                            if (!JudgeFunction.DoubleEquals(iM7, iDoc7))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}总净重计算错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6612", s3, s1));
                            }
                            sDocDanWei = xn.SelectSingleNode("M6615").InnerText.Trim();
                            s1 = iM7 > 1 ? "KGS" : "KG";
                            if (!JudgeFunction.StrEquals(sDocDanWei, s1))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}净重单位填写错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6615", s3, s1));
                            }

                            // Volume uses contract M0811, and its unit must be "CBM" regardless of
                            // the value.
                            s1 = xnpro["M0811"].InnerText;
                            double iM72 = JudgeFunction.StrToDouble(s1);
                            string sDocTiji = xn.SelectSingleNode("M6613").InnerText.Trim();
                            double stTiji = JudgeFunction.StrToDouble(sDocTiji);
                            if (!JudgeFunction.DoubleEquals(iM72, stTiji))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}总体积计算错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6613", s3, s1));
                            }
                            sDocDanWei = xn.SelectSingleNode("M6614").InnerText.Trim();
                            s1 = "CBM";
                            if (!JudgeFunction.StrEquals(sDocDanWei, s1))
                            {
                                ScoresDst -= 1;
                                s3 = string.Format("商品{0}体积单位填写错误", sProno);
                                Msg.Append(PF.SetXmlNode("M6614", s3, s1));
                            }
                        }
                    }
                }
                else
                {
                    // A count mismatch yields one message and no per-line checks, so ContainerType
                    // is not refreshed and ScoresDst gets no product credit.
                    Msg.Append(PF.SetXmlNode("M6605", "商品明细条数与合同不符。", ""));
                }
                // Added in both branches, which is what makes a count mismatch cost every product
                // point.
                ScoresAll += ScoreIt;

                #region 计算器具特殊加重
                /*计算器具特殊加重*/
                string DocJiSuanQi = PF.GetXmlNode(doc, "M6520");
                // M6520 and M0744 are compared as integers; the message shows the trimmed contract
                // text.
                s1 = PF.GetXmlNode(docM07, "M0744").Trim();
                s2 = s1;
                if (JudgeFunction.StrToInt(DocJiSuanQi) != JudgeFunction.StrToInt(s2))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "14");
                    Msg.Append(PF.SetXmlNode("M6520", s3, s2));
                }


                // M6521 is read untrimmed from the document and compared with the trimmed M0745.
                string SIP = PF.GetXmlNode(doc, "M6521");
                s1 = PF.GetXmlNode(docM07, "M0745").Trim();
                s2 = s1;
                if (!JudgeFunction.StrEquals(SIP, s2))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "15");
                    Msg.Append(PF.SetXmlNode("M6521", s3, s2));
                }

                string SSIZW = PF.GetXmlNode(doc, "M6522");
                // Checked against M0142 from the first row of the business data, not the contract
                // XML. Its unit, M6523, then follows the more-than-1 KGS rule based on the
                // business figure.
                s1 = dsM15.Tables[0].Rows[0]["M0142"].ToString();
                s2 = s1;
                double dsiz = JudgeFunction.StrToDouble(s2);
                double dsz = JudgeFunction.StrToDouble(SSIZW);
                if (!JudgeFunction.DoubleEquals(dsiz, dsz))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "16");
                    Msg.Append(PF.SetXmlNode("M6522", s3, s2));
                }

                string SSIZWDW = PF.GetXmlNode(doc, "M6523").Trim();
                s1 = dsiz > 1 ? "KGS" : "KG";
                if (!JudgeFunction.StrEquals(SSIZWDW, s1))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "17");
                    Msg.Append(PF.SetXmlNode("M6523", s3, s1));
                }

                string SSWZW = PF.GetXmlNode(doc, "M6524");
                // M6524 is compared with contract M0743 as a double. M0743 is not trimmed, and the
                // required unit in M6525 depends on that contract figure.
                s1 = PF.GetXmlNode(docM07, "M0743");
                s2 = s1;
                double dwz = JudgeFunction.StrToDouble(s2);
                double dsz1 = JudgeFunction.StrToDouble(SSWZW);
                if (!JudgeFunction.DoubleEquals(dwz, dsz1))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "18");
                    Msg.Append(PF.SetXmlNode("M6524", s3, s2));
                }

                string SSWZWDW = PF.GetXmlNode(doc, "M6525").Trim();
                s1 = dwz > 1 ? "KGS" : "KG";
                if (!JudgeFunction.StrEquals(SSWZWDW, s1))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "19");
                    Msg.Append(PF.SetXmlNode("M6525", s3, s1));
                }

                string SSTJ = PF.GetXmlNode(doc, "M6526");
                // M6526 takes its expected value from the business data column M0141, and its unit
                // M6527 must be "CBM".
                s1 = dsM15.Tables[0].Rows[0]["M0141"].ToString();
                s2 = s1;
                double dst = JudgeFunction.StrToDouble(s2);
                double dDoc = JudgeFunction.StrToDouble(SSTJ);
                if (!JudgeFunction.DoubleEquals(dst, dDoc))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "20");
                    Msg.Append(PF.SetXmlNode("M6526", s3, s2));
                }

                string SSTJDW = PF.GetXmlNode(doc, "M6527").Trim();
                s1 = "CBM";
                if (!JudgeFunction.StrEquals(SSTJDW, s1))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "21");
                    Msg.Append(PF.SetXmlNode("M6527", s3, s1));
                }
                #endregion 

                #region 考虑难度加重
                // These flags are compared with the literal strings "0" and "1", so any other
                // content, including an empty field, matches neither. BXGL to BXGL9 are ten
                // category ticks, each paired with one of the numeric fields M6531 to M6549.
                string SQUSM = PF.GetXmlNode(doc, "M6528").Trim();
                string SHSFFT = PF.GetXmlNode(doc, "M6529").Trim();
                string BXGL = PF.GetXmlNode(doc, "M6530").Trim();
                string BXGL1 = PF.GetXmlNode(doc, "M6532").Trim();
                string BXGL2 = PF.GetXmlNode(doc, "M6534").Trim();
                string BXGL3 = PF.GetXmlNode(doc, "M6536").Trim();
                string BXGL4 = PF.GetXmlNode(doc, "M6538").Trim();
                string BXGL5 = PF.GetXmlNode(doc, "M6540").Trim();
                string BXGL6 = PF.GetXmlNode(doc, "M6542").Trim();
                string BXGL7 = PF.GetXmlNode(doc, "M6544").Trim();
                string BXGL8 = PF.GetXmlNode(doc, "M6546").Trim();
                string BXGL9 = PF.GetXmlNode(doc, "M6548").Trim();
                string M0780 = PF.GetXmlNode(docM07, "M0780").Trim();//是否调味料
                string M0781 = PF.GetXmlNode(docM07, "M0781").Trim();//危险品类型
                string M0738 = PF.GetXmlNode(docM07, "M0738").Trim();
                // When the contract's M0738 is "1", the contract decides which flag must be set:
                // M0780 "1" requires SHSFFT "1", and any other M0780 requires SQUSM "1". These
                // failures clear DegreeTmp without a direct deduction; the cost comes from the
                // DegreeTmp penalty below.
                if (M0738 == "1")
                {
                    if (M0780 == "1")
                    {
                        if (SHSFFT != "1")
                        {
                            DegreeTmp = false;
                            s3 = PF.GetMsgStr("M65", "49");
                            Msg.Append(PF.SetXmlNode("M6529", s3, ""));
                        }
                    }
                    else if (SQUSM != "1")
                    {
                        DegreeTmp = false;
                        s3 = PF.GetMsgStr("M65", "48");
                        Msg.Append(PF.SetXmlNode("M6528", s3, ""));
                    }
                    string js1 = "";
                    string dwbz = "0";
                    // M0780 values "2" to "11" pick the matching tick and its paired field; for
                    // example, "5" picks BXGL3 and M6537. Any other value leaves js1 "" and dwbz
                    // "0".
                    switch (M0780)
                    {
                        case "2"://大米
                            js1 = BXGL;
                            dwbz = PF.GetXmlNode(doc, "M6531").Trim();
                            break;
                        case "3"://食糖
                            js1 = BXGL1;
                            dwbz = PF.GetXmlNode(doc, "M6533").Trim();
                            break;
                        case "4"://面粉
                            js1 = BXGL2;
                            dwbz = PF.GetXmlNode(doc, "M6535").Trim();
                            break;
                        case "5"://干挂纸
                            js1 = BXGL3;
                            dwbz = PF.GetXmlNode(doc, "M6537").Trim();
                            break;
                        case "6"://挂瓷土
                            js1 = BXGL4;
                            dwbz = PF.GetXmlNode(doc, "M6539").Trim();
                            break;
                        case "7"://粘土
                            js1 = BXGL5;
                            dwbz = PF.GetXmlNode(doc, "M6541").Trim();
                            break;
                        case "8"://煤
                            js1 = BXGL6;
                            dwbz = PF.GetXmlNode(doc, "M6543").Trim();
                            break;
                        case "9"://焦炭
                            js1 = BXGL7;
                            dwbz = PF.GetXmlNode(doc, "M6545").Trim();
                            break;
                        case "10"://铁矿石
                            js1 = BXGL8;
                            dwbz = PF.GetXmlNode(doc, "M6547").Trim();
                            break;
                        case "11"://其它
                            js1 = BXGL9;
                            dwbz = PF.GetXmlNode(doc, "M6549").Trim();
                            break;
                    }
                    // For a non-"1" M0780, the picked tick must be "1" (message 50). Its paired
                    // field must then equal the contract's M0781 as an ordinal string (message
                    // 51), so "2" and "02" do not match.
                    if (M0780 != "1")
                    {
                        if (js1 != "1")
                        {
                            DegreeTmp = false;
                            s3 = PF.GetMsgStr("M65", "50");
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                        else if (M0781 != dwbz)
                        {
                            DegreeTmp = false;
                            s3 = PF.GetMsgStr("M65", "51");
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                    }
                }

                // SQUSM and SHSFFT must differ. "1" with "0", or "0" with "1", passes; both "0" or
                // both "1" costs 1 point and clears DegreeTmp. A pair containing any other value,
                // such as an empty field, is not caught here.
                if ((SQUSM == "0" && SHSFFT == "0") || (SQUSM == "1" && SHSFFT == "1"))
                {
                    DegreeTmp = false;
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "22");
                    Msg.Append(PF.SetXmlNode("M6528", s3, ""));
                }
                // Records which of four category groups has at least one tick. It stays all zero
                // unless the SQUSM "1" branch below fills it, and the container check after this
                // section reads it.
                int[] AnBXGL = new int[4];
                // Once any earlier check has cleared DegreeTmp, the per-category checks are
                // skipped and a fixed penalty applies. Here 11 comes off ScoresDst and 10 off
                // ScoresAll, then 2 more off each just below. Starting from 36 and 36, that alone
                // leaves 23 / 24.
                if (DegreeTmp == false)
                {
                    ScoresDst -= 1;
                    ScoresAll -= 10;
                    ScoresDst -= 10;
                }
                else
                {
                    if (SQUSM == "1")
                    {
                        // With SQUSM "1", having no tick at all costs 1 point (message 23). Ticks
                        // that are empty rather than "0" fall through to the count below, where a
                        // total of zero fails with message 25.
                        if (BXGL == "0" && BXGL1 == "0" && BXGL2 == "0" && BXGL3 == "0" && BXGL4 == "0" && BXGL5 == "0" && BXGL6 == "0" && BXGL7 == "0" && BXGL8 == "0" && BXGL9 == "0")
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "23");
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                        else
                        {
                            // Ticks 0 to 2 form group 0, 3 to 5 form group 1, 6 and 7 form group
                            // 2, and 8 and 9 form group 3.
                            if (BXGL == "1" || BXGL1 == "1" || BXGL2 == "1")
                            {
                                AnBXGL[0] = 1;
                            }
                            if (BXGL3 == "1" || BXGL4 == "1" || BXGL5 == "1")
                            {
                                AnBXGL[1] = 1;
                            }
                            if (BXGL6 == "1" || BXGL7 == "1")
                            {
                                AnBXGL[2] = 1;
                            }
                            if (BXGL8 == "1" || BXGL9 == "1")
                            {
                                AnBXGL[3] = 1;
                            }
                            int DanPinLei = AnBXGL[0] + AnBXGL[1] + AnBXGL[2] + AnBXGL[3];
                            int[] AnBXGL1 = new int[10];
                            if (BXGL == "1")
                            {
                                AnBXGL1[0] = 1;
                            }
                            if (BXGL1 == "1")
                            {
                                AnBXGL1[1] = 1;
                            }
                            if (BXGL2 == "1")
                            {
                                AnBXGL1[2] = 1;
                            }
                            if (BXGL3 == "1")
                            {
                                AnBXGL1[3] = 1;
                            }
                            if (BXGL4 == "1")
                            {
                                AnBXGL1[4] = 1;
                            }
                            if (BXGL5 == "1")
                            {
                                AnBXGL1[5] = 1;
                            }
                            if (BXGL6 == "1")
                            {
                                AnBXGL1[6] = 1;
                            }
                            if (BXGL7 == "1")
                            {
                                AnBXGL1[7] = 1;
                            }
                            if (BXGL8 == "1")
                            {
                                AnBXGL1[8] = 1;
                            }
                            if (BXGL9 == "1")
                            {
                                AnBXGL1[9] = 1;
                            }
                            // aaa counts ticks and DanPinLei counts groups, and both must be
                            // exactly 1. BXGL3 and BXGL4 together give aaa 2 and DanPinLei 1,
                            // which fails. BXGL6 alone passes, with group 2 set.
                            int aaa = AnBXGL1[0] + AnBXGL1[1] + AnBXGL1[2] + AnBXGL1[3] + AnBXGL1[4] + AnBXGL1[5] + AnBXGL1[6] + AnBXGL1[7] + AnBXGL1[8] + AnBXGL1[9];
                            if (aaa != 1 || DanPinLei != 1)//DanPinLei判断是否只有一个类型，判断油，食品，还是其它 aaa判断该类型里是否只有一个商品
                            {
                                DegreeTmp = false;
                                ScoresDst -= 1;
                                s3 = PF.GetMsgStr("M65", "25");
                                Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                            }

                        }

                    }
                    else if (BXGL == "1" || BXGL1 == "1" || BXGL2 == "1" || BXGL3 == "1" || BXGL4 == "1" || BXGL5 == "1" || BXGL6 == "1" || BXGL7 == "1" || BXGL8 == "1" || BXGL9 == "1")
                    {
                        DegreeTmp = false;
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "24");
                        Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                    }

                    #region 甲类
                    // A ticked category requires its paired field to parse to at least 1, so 0.5
                    // fails. An unticked category removes 1 from both totals, taking that point
                    // out of the rate rather than counting it as earned. With a single tick, nine
                    // categories drop out, so both totals fall by 9.
                    if (BXGL == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6531").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "26");
                            Msg.Append(PF.SetXmlNode("M6531", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 食糖
                    if (BXGL1 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6533").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "27");
                            Msg.Append(PF.SetXmlNode("M6533", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 面粉
                    if (BXGL2 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6535").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "28");
                            Msg.Append(PF.SetXmlNode("M6535", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 干挂纸
                    if (BXGL3 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6537").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "29");
                            Msg.Append(PF.SetXmlNode("M6537", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 挂瓷土
                    if (BXGL4 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6539").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "30");
                            Msg.Append(PF.SetXmlNode("M6539", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 粘土
                    if (BXGL5 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6541").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "31");
                            Msg.Append(PF.SetXmlNode("M6541", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 煤
                    if (BXGL6 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6543").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "32");
                            Msg.Append(PF.SetXmlNode("M6543", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 焦炭
                    if (BXGL7 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6545").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "33");
                            Msg.Append(PF.SetXmlNode("M6545", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 铁矿石 Or 毒素
                    if (BXGL8 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6547").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "34");
                            Msg.Append(PF.SetXmlNode("M6547", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion

                    #region 其它危险品
                    if (BXGL9 == "1")
                    {
                        string SsizN = PF.GetXmlNode(doc, "M6549").Trim();
                        if (JudgeFunction.StrToDouble(SsizN) < 1)
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "35");
                            Msg.Append(PF.SetXmlNode("M6549", s3, ""));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                    #endregion
                }
                // DegreeTmp here also reflects failures inside the block above, which cost 2 more
                // from both totals. A passing document whose SQUSM is not "1" loses the same 2 in
                // the final else. Only a passing SQUSM "1" document reaches the container checks.
                if (DegreeTmp == false)
                {
                    ScoresAll -= 2;
                    ScoresDst -= 2;
                }
                else if (SQUSM == "1")//危险品单据执行的判断
                {
                    // The first character of the product's B0405 must match the ticked group: "0"
                    // with group 0, "1" with group 1, "2" with group 2, and "3" with group 3. Any
                    // other pairing, such as ContainerType "1" with only BXGL6 ticked, costs 1
                    // point (message 44).
                    if (!((ContainerType == "0") && (AnBXGL[0] == 1)))
                    {
                        if (!((ContainerType == "1") && (AnBXGL[1] == 1)))
                        {
                            if (!((ContainerType == "2") && (AnBXGL[2] == 1)))
                            {
                                if (!((ContainerType == "3") && (AnBXGL[3] == 1)))
                                {
                                    DegreeTmp = false;
                                    ScoresDst -= 1;
                                    s3 = PF.GetMsgStr("M65", "44");
                                    Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                                }
                            }
                        }
                    }
                    double FactValue = 0;
                    double FactValue1 = 0;
                    double ShouRuValue = 0;
                    double ShouRuValue1 = 0;
                    // Taken from M0142 and M0141 of the business data, the same columns checked
                    // against M6522 and M6526 above.
                    ShouRuValue = JudgeFunction.StrToDouble(dsM15.Tables[0].Rows[0]["M0142"].ToString());
                    ShouRuValue1 = JudgeFunction.StrToDouble(dsM15.Tables[0].Rows[0]["M0141"].ToString());
                    // For group 0, each ticked category's integer count is multiplied by fixed
                    // per-unit figures and summed into FactValue and FactValue1. For example, BXGL
                    // ticked with M6531 = 2 gives FactValue 50000 and FactValue1 66.
                    if (AnBXGL[0] == 1)
                    {
                        int StrHuoweiBXGL0 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6531").Trim());
                        int StrHuoweiBXGL1 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6533").Trim());
                        int StrHuoweiBXGL2 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6535").Trim());
                        if (BXGL == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL0 * 25000.00);
                        }
                        if (BXGL1 == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL1 * 29000.00);
                        }
                        if (BXGL2 == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL2 * 29000.00);
                        }
                        if (BXGL == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL0 * 33.00);
                        }
                        if (BXGL1 == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL1 * 67.00);
                        }
                        if (BXGL2 == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL2 * 76.00);
                        }
                        // Only this group rounds ShouRuValue1 to two decimals before comparing;
                        // group 1 compares the raw value.
                        double ss = double.Parse(ShouRuValue1.ToString("0.00"));
                        // Fails if either business figure exceeds its computed total, or if more
                        // than two units were entered and both totals exceed 1.5 times the
                        // business figures. Take a BXGL count of 2 with M0142 30000 and M0141 40:
                        // neither figure exceeds its total and the count is not above 2, so it
                        // passes. A count of 3 gives 75000 > 45000 and 99 > 60, so it fails with
                        // message 36.
                        if ((ShouRuValue > FactValue) || (ss > FactValue1))
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "36");//单品集装箱异常
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                        else if ((StrHuoweiBXGL0 + StrHuoweiBXGL1 + StrHuoweiBXGL2 > 2) && (FactValue > (1.5 * ShouRuValue)) && (FactValue1 > (1.5 * ShouRuValue1)))
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "36");//单品集装箱异常
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }

                    }
                    // Group 1 repeats the same test with its own per-unit figures. DanPinLei had
                    // to be 1 to get here, so at most one of the two groups is active, and groups
                    // 2 and 3 have no capacity test.
                    if (AnBXGL[1] == 1)
                    {
                        int StrHuoweiBXGL3 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6537").Trim());
                        int StrHuoweiBXGL4 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6539").Trim());
                        int StrHuoweiBXGL5 = JudgeFunction.StrToInt(PF.GetXmlNode(doc, "M6541").Trim());
                        if (BXGL3 == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL3 * 21000.00);
                        }
                        if (BXGL4 == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL4 * 26000.00);
                        }
                        if (BXGL5 == "1")
                        {
                            FactValue = FactValue + (StrHuoweiBXGL5 * 26000.00);
                        }
                        if (BXGL3 == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL3 * 27.00);
                        }
                        if (BXGL4 == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL4 * 58.00);
                        }
                        if (BXGL5 == "1")
                        {
                            FactValue1 = FactValue1 + (StrHuoweiBXGL5 * 66.00);
                        }
                        if ((ShouRuValue > FactValue) || (ShouRuValue1 > FactValue1))
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "36");//单品集装箱异常
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                        else if ((StrHuoweiBXGL3 + StrHuoweiBXGL4 + StrHuoweiBXGL5 > 2) && (FactValue > (1.5 * ShouRuValue)) && (FactValue1 > (1.5 * ShouRuValue1)))
                        {
                            DegreeTmp = false;
                            ScoresDst -= 1;
                            s3 = PF.GetMsgStr("M65", "36");//单品集装箱异常
                            Msg.Append(PF.SetXmlNode("M6530", s3, ""));
                        }
                    }
                }
                else
                {
                    ScoresAll -= 2;
                    ScoresDst -= 2;
                }

                #endregion

                #region 提单号,船名航次和订舱单
                string sTradeTerm = PF.GetXmlNode(docM07, "M0712").ToUpper(); //贸易术语 
                string sDocTiDan = PF.GetXmlNode(doc, "M6552").Trim();  //提单号
                string sDocch = PF.GetXmlNode(doc, "M6553").Trim();  //船名

                // Under CIF, CFR, CIP or CPT the M6552 flag must be "1"; under any other term the
                // M6553 flag must be "1". Both failures cost 1 point with message 39. The term is
                // upper-cased but not trimmed, so "CIF " takes the second branch.
                if (sTradeTerm == "CIF" || sTradeTerm == "CFR" || sTradeTerm == "CIP" || sTradeTerm == "CPT")
                {
                    if (sDocTiDan != "1")
                    {
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "39");
                        Msg.Append(PF.SetXmlNode("M6552", s3, ""));
                    }
                }
                else
                {
                    if (sDocch != "1")
                    {
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "39");
                        Msg.Append(PF.SetXmlNode("M6553", s3, ""));
                    }
                }


                string sDocTichDan = PF.GetXmlNode(doc, "M6554");  //提单号
                // The expected number comes from GetDocMNo for the same business number and is
                // compared with the untrimmed M6554. An empty result removes the point from both
                // totals instead of checking.
                string sM15TiDan = PF.GetDocMNo(sM0001, M15, 19);
                if (sM15TiDan != "")
                {
                    s2 = sM15TiDan;
                    if (!JudgeFunction.StrEquals(sDocTichDan, s2))
                    {
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "40");
                        Msg.Append(PF.SetXmlNode("M6554", s3, s2));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }



                string sDocChuanHang = PF.GetXmlNode(doc, "M6555");
                // Same pattern for M6555, using its own GetDocMNo lookup.
                string sM15Chuanming = PF.GetDocMNo(sM0001, M15, 21);
                if (sM15Chuanming != "")
                {
                    s2 = sM15Chuanming;
                    if (!JudgeFunction.StrEquals(sDocChuanHang, s2))
                    {
                        ScoresDst -= 1;
                        s3 = PF.GetMsgStr("M65", "41");
                        Msg.Append(PF.SetXmlNode("M6555", s3, s2));
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }
                #endregion

                #region 订舱单单证号
                sDocch = PF.GetXmlNode(doc, "M6556").Trim();//订舱单单证号
                // The expected text joins the M0707 and M0708 contract values kept from the first
                // two checks, and the shortfall from a similarity of 1 is deducted.
                s2 = string.Format("{0} {1}", sM07Tel, sM07Benuo);
                Zb = JudgeFunction.StringAnalyser(s2, sDocch);
                if (Zb < 1)
                {
                    ScoresDst -= (1 - Zb);
                    s3 = PF.GetMsgStr("M65", "42");
                    Msg.Append(PF.SetXmlNode("M6556", s3, s2));
                }
                #endregion
                #region 发货人签字
                string sFaHuoQianZi = PF.GetXmlNode(doc, "M6557").Trim();
                // M6557 must equal the contract's trimmed M0733.
                string sM7_22 = PF.GetXmlNode(docM07, "M0733").Trim();
                s2 = sM7_22;
                if (!JudgeFunction.StrEquals(sFaHuoQianZi, s2))
                {
                    ScoresDst -= 1;
                    s3 = PF.GetMsgStr("M65", "43");
                    Msg.Append(PF.SetXmlNode("M6557", s3, s2));
                }
                #endregion
                // Example: two products and one tick give ScoresAll 36 + 18 - 9 = 45. With three
                // one-point deductions ScoresDst is 42, and the rate 42 / 45 * 100 ≈ 93.3 passes a
                // Degree of 50. A rate below Degree sets the failure flag.
                Scores = ScoresDst / ScoresAll * 100;
                if (Scores < Degree)
                {
                    ReturnArray[0] = "1";
                }
                ReturnArray[2] = Scores.ToString();
            }
            catch (Exception ex)
            {
                // An exception anywhere inside the try marks a failure and is logged.
                // ReturnArray[2] keeps "0", and messages appended before the exception stay in the
                // XML.
                ReturnArray[0] = "1";
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.ERROR, ex);

            }
            // Checked after the catch, so a special-cargo failure forces nopass even when the rate
            // meets Degree.
            if (!DegreeTmp)
            {
                ReturnArray[0] = "1";
            }
            // The closing item reports pass only if no step set ReturnArray[0]; its id is "pass"
            // in both cases.
            if (ReturnArray[0] == "0")
            {
                Msg.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                Msg.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            Msg.Append("</r>");
            ReturnArray[1] = Msg.ToString();

            // Element 0 is "0" or "1", element 1 is the message XML, and element 2 is the rate as
            // text.
            return ReturnArray;
        }
    }
}
