/*
 * Grades a submitted document against its contract. CheckDocX loads the submitted XML, either from
 * its argument or from the stored M0018 bytes, and loads the contract XML. It then runs a fixed
 * sequence of field checks; each failed check lowers ScoresDst and appends a message built by
 * pf.SetXmlNode to the result XML. The header checks start at 13 points, and each contract item
 * adds 7 more. The final percentage ScoresDst / ScoresAll × 100 is compared with a pass rate
 * fetched for "19", but any mismatch in a field marked important fails the document whatever its
 * score.
 */
using System;
using System.Xml;
using System.Data;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    public class CheckDocM19
    {
        DataSet ds;
        string sM0001 = "";
        string sM0002 = "0";

        /// <summary>
        /// Pass mark as a percentage of ScoresAll; CheckDocX overwrites the default 50 with
        /// pf.GetDocPassRate("19") before any check runs.
        /// </summary>
        private double Degree = 50; //通过点
        /// <summary>
        /// Denominator of the score: 13 header points, minus 1 when the credit-number check does
        /// not apply, plus 7 for each contract item.
        /// </summary>
        private double ScoresAll = 13;
        /// <summary>
        /// Points earned: starts equal to the header points and loses one point, or only a fraction
        /// for the fuzzy text matches, for each failed check.
        /// </summary>
        private double ScoresDst = 13; //标题分
        /// <summary>
        /// Set near the end of CheckDocX as ScoresDst / ScoresAll × 100 and returned as text in the
        /// third result slot.
        /// </summary>
        private double Scores = 0; //本文分

        Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new PZ_Operation();
        /// <summary>
        /// doc receives the submitted document and docM07 the contract XML; CheckDocX fills both
        /// and reads every expected value from docM07.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        public XmlDocument docM07 = new XmlDocument();

        /// <summary>
        /// Cleared by a mismatch in payment terms, ports, item quantity, unit, currency, unit
        /// price, item total or any remark field; while it is false the document fails even when
        /// the score reaches the pass mark.
        /// </summary>
        private bool ImportantColumn = true;

        public CheckDocM19()
        {
        }

        /// <summary>
        /// 检查单据
        /// </summary>
        /// <param name="M0001">合同编号</param>
        /// <param name="M0002">序号</param>
        public CheckDocM19(string M0001, string M0002)
        {
            // The two keys that every lookup in CheckDocX uses; the parameterless constructor
            // leaves them at "" and "0".
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 检查单据
        /// </summary>
        public string[] CheckDocX(string AnXML)
        {
            double dTemp = 0;
            string sTemp = "";
            string sTemp2 = "";
            string sTemp3 = "";

            System.Text.StringBuilder doc1 = new System.Text.StringBuilder();
            doc1.Append(@"<r>");

            // Result layout: [0] is "0" for pass or "1" for fail, [1] holds the message XML and
            // [2] the score text. [2] stays "0" if an exception stops the checks before the score
            // is computed.
            string[] sReslt = { "0", "", "0" };

            PublicFunction pf = new PublicFunction();
            Degree = pf.GetDocPassRate("19");

            // Business number used to fetch the contract text and, for payment code "1", the
            // credit record.
            string M0007 = pf.GetBusinessNo(sM0001, sM0002);

            //获得合同范本
            docM07.LoadXml(pf.GetContractInfo(sM0001, M0007));

            // The contract load above sits outside this try, so a failure there reaches the
            // caller. From here on, any exception turns the result into a fail.
            try
            {
                //载入申报单
                byte[] byTemp;
                // An empty AnXML means the stored document is used: the first row's M0018 column
                // holds the XML as UTF-8 bytes. If that column is empty, sTemp stays empty for the
                // load below.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);

                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byTemp = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        sTemp = System.Text.Encoding.UTF8.GetString(byTemp);
                    }
                 }
                else
                {
                    sTemp = AnXML;
                }
               
                doc.LoadXml(sTemp);

                //(1)出口单位
                sTemp = pf.GetXmlNode(docM07, "M0707");
                sTemp2 = pf.GetXmlNode(docM07, "M0708");
                sTemp3 = pf.GetXmlNode(doc, "M1907");
                sTemp = string.Format("{0} {1}", sTemp, sTemp2);
                // A StringAnalyser result below 1 costs only the shortfall. For example, 0.75
                // deducts 0.25 and appends message 1 with the expected text "M0707 M0708".
                dTemp = JudgeFunction.StringAnalyser(sTemp, sTemp3);
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    sTemp3 = pf.GetMsgStr("M19", "1");
                    doc1.Append(pf.SetXmlNode("M1907", sTemp3, sTemp));
                }

                //(2)货物总金额、币别
                sTemp = pf.GetXmlNode(docM07, "M0709");
                sTemp2 = pf.GetXmlNode(docM07, "M0739");
                sTemp3 = pf.GetXmlNode(doc, "M1908");
                sTemp = string.Format("{0} {1}", sTemp, sTemp2);
                dTemp = JudgeFunction.StringAnalyser(sTemp, sTemp3);
                if (dTemp < 1)
                {
                    ScoresDst -= (1 - dTemp);
                    sTemp3 = pf.GetMsgStr("M19", "2");
                    doc1.Append(pf.SetXmlNode("M1908", sTemp3, sTemp));
                }

                //(3)申请日期
                sTemp3 = pf.GetXmlNode(doc, "M1909");
                // A value that is not a date costs a point with message 3. A valid date earlier
                // than the contract date M0711 costs a point with message 4. At most one of the
                // two applies.
                if (JudgeFunction.StrIsDate(sTemp3))
                {
                    sTemp2 = pf.GetXmlNode(docM07, "M0711");
                    DateTime dTime1 = JudgeFunction.StrToDateTime(sTemp2);
                    DateTime dTime2 = JudgeFunction.StrToDateTime(sTemp3);
                    if (dTime2 < dTime1)
                    {
                        ScoresDst -= 1;
                        sTemp3 = pf.GetMsgStr("M19", "4");
                        doc1.Append(pf.SetXmlNode("M1909", sTemp3, ""));
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "3");
                    doc1.Append(pf.SetXmlNode("M1909", sTemp3, ""));
                }

                //(4)合同编号
                sTemp2 = pf.GetXmlNode(doc, "M1910");
                sTemp = pf.GetXmlNode(docM07, "M0701");
                if (!(JudgeFunction.StrEquals(sTemp2, sTemp)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "5");
                    doc1.Append(pf.SetXmlNode("M1910", sTemp3, sTemp));
                }

                //(5)信用证号
                string sPayment = pf.GetXmlNode(docM07, "M0720");
                sTemp2 = pf.GetXmlNode(doc, "M1911");
                // The credit number is checked only for payment code "1". When the payment is
                // another code, or no credit record exists, the point is removed from both totals,
                // so the check neither adds nor costs. For example, a document with no items and
                // no errors scores 12/12 = 100.
                if (sPayment == "1")
                {
                    DataSet dsCredit = new DataSet();
                    pf.GetM00(sM0001, 30, M0007, ref dsCredit);

                    if (dsCredit.Tables[0].Rows.Count > 0)
                    {
                        sTemp = dsCredit.Tables[0].Rows[0]["M0004"].ToString();
                        if (!(JudgeFunction.StrEquals(sTemp, sTemp2)))
                        {
                            ScoresDst -= 1;
                            sTemp3 = pf.GetMsgStr("M19", "6");
                            doc1.Append(pf.SetXmlNode("M1911", sTemp3, sTemp));
                        }
                    }
                    else
                    {
                        ScoresAll -= 1;
                        ScoresDst -= 1;
                    }
                }
                else
                {
                    ScoresAll -= 1;
                    ScoresDst -= 1;
                }

                //(6)支付方式
                string sPaymentType = "";
                // Codes outside 1 to 4 leave the type empty.
                switch (sPayment.Trim())
                {
                    case "1":
                        sPaymentType = "L/C";
                        break;
                    case "2":
                        sPaymentType = "D/A";
                        break;
                    case "3":
                        sPaymentType = "D/P";
                        break;
                    case "4":
                        sPaymentType = "T/T";
                        break;
                }

                sTemp2 = pf.GetXmlNode(docM07, "M07201");
                string sPaymentTerm = "";
                // Payment code "4" uses the advance-payment term table and every other code uses
                // the sight table. An unmatched term code leaves the term empty, so the expected
                // text ends in a space.
                if (sPayment != "4")
                {
                    switch (sTemp2.Trim())
                    {
                        case "1":
                            sPaymentTerm = "AT SIGHT";
                            break;
                        case "2":
                            sPaymentTerm = "AT 30 DAYS AFTER SIGHT";
                            break;
                        case "3":
                            sPaymentTerm = "AT 45 DAYS AFTER SIGHT";
                            break;
                        case "4":
                            sPaymentTerm = "AT 60 DAYS AFTER SIGHT";
                            break;
                        case "5":
                            sPaymentTerm = "AT 90 DAYS AFTER SIGHT";
                            break;
                    }
                }
                else
                {
                    switch (sTemp2.Trim())
                    {
                        case "1":
                            sPaymentTerm = "100% IN ADVANCE";
                            break;
                        case "2":
                            sPaymentTerm = "10% IN ADVANCE AND 90% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "3":
                            sPaymentTerm = "20% IN ADVANCE AND 80% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "4":
                            sPaymentTerm = "30% IN ADVANCE AND 70% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "5":
                            sPaymentTerm = "40% IN ADVANCE AND 60% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "6":
                            sPaymentTerm = "50% IN ADVANCE AND 50% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "7":
                            sPaymentTerm = "60% IN ADVANCE AND 40% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "8":
                            sPaymentTerm = "70% IN ADVANCE AND 30% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "9":
                            sPaymentTerm = "80% IN ADVANCE AND 20% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "10":
                            sPaymentTerm = "90% IN ADVANCE AND 10% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                        case "11":
                            sPaymentTerm = "100% WITHIN 30 DAYS AFTER SHIPMENT DATE";
                            break;
                    }
                }

                sTemp2 = pf.GetXmlNode(doc, "M1912");
                sTemp = sPaymentType + " " + sPaymentTerm;
                // Removing the space before DAYS on both sides lets "AT 30 DAYS" and "AT 30DAYS"
                // compare equal; ToUpper below also makes the comparison case-insensitive.
                sTemp2 = sTemp2.Replace(" DAYS", "DAYS");
                sTemp = sTemp.Replace(" DAYS", "DAYS");
                if (!(JudgeFunction.StrEquals(sTemp2.ToUpper(), sTemp.ToUpper())))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "7");
                    doc1.Append(pf.SetXmlNode("M1912", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                //(7)内陆口岸
                sTemp = pf.GetXmlNode(doc, "M1913").ToUpper();
                sTemp2 = pf.GetXmlNode(docM07, "M0722").ToUpper();
                sTemp3 = pf.GetXmlNode(docM07, "M0723").ToUpper();

                // The submitted text is tested with StrExistsStr against both upper-cased contract
                // values M0722 and M0723; failing either test costs one point.
                if ((!JudgeFunction.StrExistsStr(sTemp, sTemp2)) || (!JudgeFunction.StrExistsStr(sTemp, sTemp3)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "8");
                    doc1.Append(pf.SetXmlNode("M1913", sTemp3, ""));
                }

                //(8)装运口岸+目的口岸
                sTemp = pf.GetXmlNode(docM07, "M0712").ToUpper(); //出口口岸
                sTemp2 = pf.GetXmlNode(docM07, "M0713"); //目的口岸
                sTemp3 = pf.GetXmlNode(doc, "M1914").ToUpper();

                // Full-width commas become ASCII commas. Only the first two comma-separated parts
                // are kept, trimmed and rejoined; any further parts are dropped.
                sTemp3 = sTemp3.Replace("，", ",");
                string[] sPorts = sTemp3.Split(',');
                if (sPorts.Length > 1)
                {
                    sTemp3 = sPorts[0].Trim() + "," + sPorts[1].Trim();
                }

                string sTemp4 = "";

                // This switch is case-sensitive on the raw M0713 value. An unlisted destination
                // leaves sTemp4 empty, so the expected text ends in a space.
                switch (sTemp2)
                {
                    case "Capetown":
                        sTemp4 = "Capetown,South Africa";
                        break;
                    case "Liverpool":
                        sTemp4 = "Liverpool,UK";
                        break;
                    case "Melbourne":
                        sTemp4 = "Melbourne,Australia";
                        break;
                    case "Hamburg":
                        sTemp4 = "Hamburg,Germany";
                        break;
                    case "New York":
                        sTemp4 = "New York,America";
                        break;
                    case "Nagoya":
                        sTemp4 = "Nagoya,Japan";
                        break;
                    case "Rio De Janeiro":
                        sTemp4 = "Rio De Janeiro,Brazil";
                        break;
                    case "Santiagos":
                        sTemp4 = "Santiagos,Cuba";
                        break;
                    case "Shanghai":
                        sTemp4 = "Shanghai,China";
                        break;
                    case "St.Petersburg":
                        sTemp4 = "St.Petersburg,Russia";
                        break;
                }

                // Example: M0712 "QINGDAO" and M0713 "Hamburg" expect "QINGDAO HAMBURG,GERMANY". A
                // submission of "Qingdao Hamburg, Germany" is upper-cased, split at the comma,
                // trimmed and rejoined into that same string.
                sTemp = string.Format("{0} {1}", sTemp, sTemp4.ToUpper());
                if (!(JudgeFunction.StrEquals(sTemp3, sTemp)))
                {
                    ScoresDst -= 1;
                    sTemp2 = pf.GetMsgStr("M19", "9");
                    doc1.Append(pf.SetXmlNode("M1914", sTemp2, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                #region 商品明细
                XmlNodeList xmlListM08 = docM07.SelectNodes("//M08"); //获取商品明细项数
                XmlNodeList xmlListM20 = doc.SelectNodes("//M20");
                // Each item carries seven checks worth one point each: mark, name, quantity, unit,
                // currency, unit price and total.
                int iEachItemScore = 7;//申报单每组商品的分值
                int iDetailCounts = xmlListM08.Count * iEachItemScore;
                // Item points always enter ScoresAll but enter ScoresDst only when the item counts
                // match, so a count mismatch forfeits all of them. Example: 2 contract items and
                // only 1 submitted item, with the header points intact and the credit check
                // applying, give 13/27, about 48.1.
                ScoresAll += iDetailCounts;

                if (xmlListM08.Count == xmlListM20.Count)
                {
                    ScoresDst += iDetailCounts;
                    foreach (XmlNode mt in xmlListM20)
                    {
                        // M2003 links a submitted item to a contract item by its guid. A guid with
                        // no contract item forfeits all seven points for that item.
                        string itemInformationGuid = mt.SelectSingleNode("M2003").InnerText; //找到其对应的明细guid
                        XmlNode itemInformation = OperationHelper.GetProductNode(docM07, itemInformationGuid); //找到其对应的明细节点

                        if (itemInformation == null)
                        {
                            ScoresDst -= iEachItemScore;
                            doc1.Append(pf.SetXmlNode("M2004", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", itemInformationGuid), ""));
                            continue;
                        }
                        // Product master data: the first row's B0407 and B0409 form the expected
                        // name "B0407 B0409", which is compared with the same fuzzy deduction as
                        // the header fields.
                        DataSet ds2 = pf.GetProductInfo(itemInformationGuid);
                        string sProductNo = ds2.Tables[0].Rows[0]["B0407"].ToString(); //得到编号
                        string sMarkDetail = ds2.Tables[0].Rows[0]["B0409"].ToString();

                        //检查标志唛头
                        sTemp2 = mt.SelectSingleNode("M2004").InnerText;
                        // The mark is only checked for being filled in; it is not compared with
                        // the contract.
                        if (sTemp2.Trim() == "")
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}标志唛头未填写", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2004", sTemp3, ""));
                        }

                        //检查品名
                        sTemp2 = mt.SelectSingleNode("M2005").InnerText;
                        sTemp = string.Format("{0} {1}", sProductNo, sMarkDetail);
                        dTemp = JudgeFunction.StringAnalyser(sTemp, sTemp2);
                        if (dTemp < 1)
                        {
                            ScoresDst -= (1 - dTemp);
                            sTemp3 = string.Format("商品{0}货名规格填写不准确", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2005", sTemp3, sTemp));
                        }

                        //检查销售数量
                        sTemp2 = mt.SelectSingleNode("M2006").InnerText;
                        // itemInformation["M0805"] is the first child element of that name in the
                        // contract item. A submitted value that is not numeric counts the same as
                        // a wrong number.
                        sTemp = itemInformation["M0805"].InnerText;
                        if (JudgeFunction.StrIsDouble(sTemp2))
                        {
                            if (JudgeFunction.StrToDouble(sTemp2) != JudgeFunction.StrToDouble(sTemp))
                            {
                                ScoresDst -= 1;
                                sTemp3 = string.Format("商品{0}销售数量与合同不符", itemInformationGuid);
                                doc1.Append(pf.SetXmlNode("M2006", sTemp3, sTemp));
                                ImportantColumn = false;//重要项标识
                            }
                        }
                        else
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}销售数量与合同不符", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2006", sTemp3, sTemp));
                            ImportantColumn = false;//重要项标识
                        }

                        //检查销售单位
                        sTemp2 = mt.SelectSingleNode("M2007").InnerText.Trim();
                        sTemp = itemInformation["M0806"].InnerText.Trim();
                        if (!(JudgeFunction.StrEquals(sTemp2, sTemp)))
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}销售单位错误", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2007", sTemp3, sTemp));
                            ImportantColumn = false;//重要项标识
                        }

                        //检查币别
                        sTemp2 = mt.SelectSingleNode("M2008").InnerText.Trim();
                        sTemp = itemInformation["M0807"].InnerText.Trim();
                        if (!(JudgeFunction.StrEquals(sTemp2, sTemp)))
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}币别错误", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2008", sTemp3, sTemp));
                            ImportantColumn = false;//重要项标识
                        }

                        //检查单价
                        sTemp2 = mt.SelectSingleNode("M2009").InnerText.Trim();
                        sTemp = itemInformation["M0808"].InnerText.Trim();
                        if (JudgeFunction.StrIsDouble(sTemp2))
                        {
                            if (JudgeFunction.StrToDouble(sTemp2) != JudgeFunction.StrToDouble(sTemp))
                            {
                                ScoresDst -= 1;
                                sTemp3 = string.Format("商品{0}单价与合同不符", itemInformationGuid);
                                doc1.Append(pf.SetXmlNode("M2009", sTemp3, sTemp));
                                ImportantColumn = false;//重要项标识
                            }
                        }
                        else
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}单价与合同不符", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2009", sTemp3, sTemp));
                            ImportantColumn = false;//重要项标识
                        }

                        //检查商品总价
                        sTemp2 = mt.SelectSingleNode("M2010").InnerText.Trim();
                        sTemp = itemInformation["M0809"].InnerText.Trim();
                        if (JudgeFunction.StrIsDouble(sTemp2))
                        {
                            if (JudgeFunction.StrToDouble(sTemp2) != JudgeFunction.StrToDouble(sTemp))
                            {
                                ScoresDst -= 1;
                                sTemp3 = string.Format("商品{0}总价与合同不符", itemInformationGuid);
                                doc1.Append(pf.SetXmlNode("M2010", sTemp3, sTemp));
                                ImportantColumn = false;//重要项标识
                            }
                        }
                        else
                        {
                            ScoresDst -= 1;
                            sTemp3 = string.Format("商品{0}总价与合同不符", itemInformationGuid);
                            doc1.Append(pf.SetXmlNode("M2010", sTemp3, sTemp));
                            ImportantColumn = false;//重要项标识
                        }
                    }
                }
                else
                {
                    // No deduction is made here because the item points were never added to
                    // ScoresDst; this message only explains the loss.
                    doc1.Append(pf.SetXmlNode("M2004", "商品明细条数与合同不符。", ""));
                }
                #endregion

                #region 增加备注的检测                                
                //(10)佣金
                sTemp = pf.GetXmlNode(docM07, "M0714").Trim();
                // Commission, discount and packing are compared as trimmed text with the contract
                // values. Each mismatch costs a point and clears ImportantColumn.
                sTemp2 = pf.GetXmlNode(doc, "M1915").Trim();
                sTemp3 = sTemp;
                if (!(JudgeFunction.StrEquals(sTemp3, sTemp2)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "10");
                    doc1.Append(pf.SetXmlNode("M1915", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                //(11)折扣
                sTemp = pf.GetXmlNode(docM07, "M0715").Trim();
                sTemp2 = pf.GetXmlNode(doc, "M1916").Trim();
                sTemp3 = sTemp;
                if (!(JudgeFunction.StrEquals(sTemp3, sTemp2)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "11");
                    doc1.Append(pf.SetXmlNode("M1916", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                //(12)包装情况
                sTemp = pf.GetXmlNode(docM07, "M0717").Trim();
                sTemp2 = pf.GetXmlNode(doc, "M1917").Trim();
                sTemp3 = sTemp;
                if (!(JudgeFunction.StrEquals(sTemp2, sTemp3)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "12");
                    doc1.Append(pf.SetXmlNode("M1917", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                //(13)毛重+净重
                sTemp = pf.GetXmlNode(docM07, "M0718").Trim();
                sTemp2 = pf.GetXmlNode(doc, "M1918").Trim();
                sTemp3 = sTemp;
                // Weight is compared as a number, so "100" and "100.0" match; text that is not
                // numeric fails outright.
                if (JudgeFunction.StrIsDouble(sTemp2))
                {
                    if (JudgeFunction.StrToDouble(sTemp2) != JudgeFunction.StrToDouble(sTemp3))
                    {
                        ScoresDst -= 1;
                        sTemp3 = pf.GetMsgStr("M19", "13");
                        doc1.Append(pf.SetXmlNode("M1918", sTemp3, sTemp));
                        ImportantColumn = false;//重要项标识
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "13");
                    doc1.Append(pf.SetXmlNode("M1918", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }

                //(14)装运方式
                sTemp = pf.GetXmlNode(docM07, "M0719").ToUpper();
                // Both sides are upper-cased, so shipping mode matches regardless of case.
                sTemp2 = pf.GetXmlNode(doc, "M1919").ToUpper();
                sTemp3 = sTemp;
                if (!(JudgeFunction.StrEquals(sTemp2, sTemp3)))
                {
                    ScoresDst -= 1;
                    sTemp3 = pf.GetMsgStr("M19", "14");
                    doc1.Append(pf.SetXmlNode("M1919", sTemp3, sTemp));
                    ImportantColumn = false;//重要项标识
                }
  
                //得分不低于通过点，则单据可以通过
                Scores = (ScoresDst / ScoresAll) * 100;
                if (Scores < Degree)
                {
                    sReslt[0] = "1";
                }
                else
                {
                    sReslt[0] = "0";
                }
                sReslt[2] = Scores.ToString();
                #endregion
            }
            catch (Exception e)
            {
                // The exception is logged, and the messages gathered before it are still returned,
                // together with the fail flag.
                sReslt[0] = "1";//验证不通过
                LogManager.Instance.Write(LogLevel.Error, e);
            }

            // Passing needs both a score at or above the rate and no important-field mismatch.
            // Both outcomes append a closing summary entry with id "pass" that differs only in its
            // type and message.
            if (sReslt[0] == "0" && ImportantColumn == true)
            {
                doc1.Append(@"<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                doc1.Append(@"<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            doc1.Append(@"</r>");

            sReslt[1] = doc1.ToString();
            return sReslt;
        }
    }
}
