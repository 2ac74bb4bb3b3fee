/*
 * Grades a filled-in outbound clearance document against the user's contract, business record,
 * company record and related documents, and returns a pass flag, an XML list of findings and a
 * percentage score. CheckDocX first loads all reference data, then takes the document either from
 * the stored record or from the XML passed in, and runs a fixed series of header checks followed
 * by a check of every goods line. A failed header check lowers the earned total, a check that does
 * not apply to the transport or trade terms lowers both the earned and the possible total, and
 * each contract goods line is worth ten points. The score is earned divided by possible times 100,
 * compared with a pass rate; some goods-line mismatches make the message report a fail even when
 * the score passes, although the returned flag still follows the score alone. The totals and that
 * flag are fields, so an instance holds the state of one grading run.
 */
using System;
using System.Text;
using System.Data;
using System.Xml;

using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
	/// 出境货物通关单
	/// </summary>
	public class CheckDocM05
    {
        /// <summary>
        /// Filled only when CheckDocX grades the stored document; the bytes in its M0018 column are
        /// decoded as UTF-8 into the XML that is graded.
        /// </summary>
        private System.Data.DataSet ds;

        /// <summary>
        /// Together with sM0002 this is the key for every company, business, contract and document
        /// lookup in CheckDocX; the parameterless constructor leaves both at their defaults.
        /// </summary>
        private string sM0001 = "";
        private string sM0002 = "0";
        /// <summary>
        /// Pass threshold in percent, compared with Scores; CheckDocX overwrites the default 50
        /// with the rate returned for document type "5" before any check runs.
        /// </summary>
        private double Degree = 50;
        /// <summary>
        /// Possible points: starts at 31 for the header, loses one for each header check that does
        /// not apply to this shipment, and gains ten per contract goods line at the end.
        /// </summary>
        private double ScoresAll = 31;
        /// <summary>
        /// Earned points: starts equal to the header's possible points and loses one per failed
        /// check, or only the shortfall of a partial text match; a matching goods-line count adds
        /// ten per line before line deductions. CheckDocX never resets this or ScoresAll, so a
        /// second call on the same instance continues from the first call's totals.
        /// </summary>
        private double ScoresDst = 31;
        /// <summary>
        /// Final percentage, ScoresDst / ScoresAll * 100, returned as text in the third result
        /// slot.
        /// </summary>
        private double Scores = 0;
        private PingZheng.PZ_Operation Pz_ope = new PingZheng.PZ_Operation();

        /// <summary>
        /// The document being graded; public, so callers can read the loaded XML after CheckDocX.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Contract XML loaded in CheckDocX; dates (M0711), consignee, package count, net weight,
        /// source and the goods lines (M08 nodes) are graded against it.
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();
        /// <summary>
        /// Cleared by key goods-line mismatches and by a goods-line count mismatch; when false the
        /// message ends with the nopass item even if the score reaches Degree, but AllS[0] is not
        /// changed by it.
        /// </summary>
        private bool ImportantColumn = true;

        public CheckDocM05()
        {
        }

        /// <summary>
        /// M0001 and M0002 become the lookup keys used throughout CheckDocX.
        /// </summary>
        public CheckDocM05(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }

        /// <summary>
        /// 检验单据--致信版本
        /// </summary>
        /// <param name="AnXML"></param>
        /// <returns>string[] AllS = new string[3];
        /// 0--验证是否通过；0通过1未通过
        /// 1--记录详细信息--1XML形式
        /// 2--得分率
        /// </returns>
        public string[] CheckDocX(string AnXML)
        {
            #region 参数及实例化类;
            CheckDocFolder.PublicFunction publicFun = new CheckDocFolder.PublicFunction();
            double scores = 0;
            string sDoc = "";
            string sMsgInfo = "";
            System.Text.StringBuilder tSBMessage = new System.Text.StringBuilder();
            // The findings message is an XML fragment under a single r root; each failed check
            // appends one item through SetXmlNode, and the closing tag is appended last, after the
            // pass or nopass item.
            tSBMessage.Append("<r>");
            string[] AllS = new string[3];
            AllS[0] = "0";//大于得分
            AllS[1] = "";
            AllS[2] = "0";//空为0

            // These lookups run before the try block, so a failure here, such as an empty table
            // when Rows[0] is read, reaches the caller instead of being logged and turned into a
            // fail result.
            DataSet dsCompany = publicFun.GetCompanyInfo(sM0001);
            // The pass rate is read per document type; "5" is the type this class grades.
            Degree = publicFun.GetDocPassRate("5");
            string sBusTable = publicFun.GetBusinessNo(sM0001, sM0002);
            //取得合同信息
            docM07.LoadXml(publicFun.GetContractInfo(sM0001, sBusTable));
            DataSet dsB = publicFun.GetBusinessData(sM0001, sBusTable);
            // The start country M0131 and trade country M0130 of the business are each resolved
            // through GetB02Info; the country name B0202 and the customs name B0222 from those
            // rows are the expected values of several header and line checks below.
            string sTemp = dsB.Tables[0].Rows[0]["M0131"].ToString().Trim();//启运国
            DataSet ds002Start = publicFun.GetB02Info(sTemp);
            string sTemp1 = dsB.Tables[0].Rows[0]["M0130"].ToString().Trim();//贸易国(地区)
            DataSet ds002Trade = publicFun.GetB02Info(sTemp1);
            XmlDocument xmlM16 = new XmlDocument();
            // Related documents of types 16, 58 and 68 for the same business: 16 supplies the
            // vessel name and voyage for water transport, 68 the transport name otherwise, and 58
            // the freight and extra charges.
            xmlM16 = publicFun.GetM0018ByType(sM0001, sBusTable, "16");
            XmlDocument xmlM58 = new XmlDocument();
            xmlM58 = publicFun.GetM0018ByType(sM0001, sBusTable, "58");
            XmlDocument xmlM68 = new XmlDocument();
            xmlM68 = publicFun.GetM0018ByType(sM0001, sBusTable, "68");
            #endregion;
            try
            {
                // An empty AnXML means grading the saved document; if its M0018 column is empty,
                // sDoc stays empty, LoadXml throws, and the catch below turns that into a fail.
                if (AnXML == "")//取得单据数据
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
                    {
                        byte[] bytDoc = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        sDoc = System.Text.Encoding.UTF8.GetString(bytDoc);
                    }
                }
                else
                {
                    sDoc = AnXML;
                }
                doc.LoadXml(sDoc);

                string sVal;
                string sCodeVal;

                #region 开始校验

                //发(收)货人	(M0513)
                sVal = publicFun.GetXmlNode(doc, "M0513");
                // Expected text for consignor, declaring unit and producer: company code A0407 and
                // name A0403 joined by one space, so code X1 and name N give "X1 N".
                string sCompanyCode = dsCompany.Tables[0].Rows[0]["A0407"].ToString();
                string sTempName = dsCompany.Tables[0].Rows[0]["A0403"].ToString();
                sCodeVal = string.Format("{0} {1}", sCompanyCode, sTempName);
                // StringAnalyser yields a partial score; below 1 only the missing part is
                // deducted, so a score of 0.75 costs 0.25 of a point instead of a whole one.
                scores = CheckDocFolder.JudgeFunction.StringAnalyser(sCodeVal, sVal);
                if (scores < 1)
                {
                    ScoresDst = ScoresDst - (1 - scores);
                    sMsgInfo = "境内发货人填写不准确";
                    tSBMessage.Append(publicFun.SetXmlNode("M0513", sMsgInfo, sCodeVal));
                }//境内发货人填写不正确错误
                //申报单位	(M0525)

                sVal = publicFun.GetXmlNode(doc, "M0525");
                // The declaring unit is graded against the same company string as the consignor,
                // with the same partial deduction.
                scores = CheckDocFolder.JudgeFunction.StringAnalyser(sCodeVal, sVal);
                if (scores < 1)
                {
                    ScoresDst = ScoresDst - (1 - scores);
                    tSBMessage.Append(publicFun.SetXmlNode("M0525", "申报单位填写不准确", sCodeVal));
                }//申报单位填写不准确
                //出境关别	(M0509)

                sVal = publicFun.GetXmlNode(doc, "M0509").Trim();
                // The exit customs and the origin below are taken from the M0130 row (ds002Trade);
                // the final destination and the trade country from the M0131 row (ds002Start).
                string sCustoms = ds002Trade.Tables[0].Rows[0]["B0222"].ToString().Trim();
                sCodeVal = sCustoms;
                // The expected customs name comes from the trade-country row; the same value is
                // reused for the departure port and for every line's domestic source.
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = "出境关别填写不准确";
                    tSBMessage.Append(publicFun.SetXmlNode("M0509", sMsgInfo, sCodeVal));
                }//出境关别填写不准确错误
                //出境日期	(M0511)

                sVal = publicFun.GetXmlNode(doc, "M0511");
                // The exit date must parse as a date and must not be earlier than the contract
                // date M0711; a non-date and an early date each cost one point but use different
                // message numbers.
                if (CheckDocFolder.JudgeFunction.StrIsDate(sVal))
                {
                    sTemp = publicFun.GetXmlNode(docM07, "M0711");
                    DateTime dtCont = CheckDocFolder.JudgeFunction.StrToDateTime(sTemp);
                    DateTime dtSsub = CheckDocFolder.JudgeFunction.StrToDateTime(sVal);
                    if (dtSsub < dtCont)
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "3");
                        tSBMessage.Append(publicFun.SetXmlNode("M0511", sMsgInfo, ""));
                    }
                }
                else
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "2");//出境日期填写错误
                    tSBMessage.Append(publicFun.SetXmlNode("M0511", sMsgInfo, ""));
                }
                //有效截止日期	(M0512)

                sVal = publicFun.GetXmlNode(doc, "M0512");
                // The validity end date follows the same rule as the exit date, also measured
                // against contract date M0711.
                if (CheckDocFolder.JudgeFunction.StrIsDate(sVal))
                {
                    sTemp = publicFun.GetXmlNode(docM07, "M0711");
                    DateTime dtCont = CheckDocFolder.JudgeFunction.StrToDateTime(sTemp);
                    DateTime dtSsub = CheckDocFolder.JudgeFunction.StrToDateTime(sVal);
                    if (dtSsub < dtCont)
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "5");
                        tSBMessage.Append(publicFun.SetXmlNode("M0512", sMsgInfo, ""));
                    }
                }
                else
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "4");
                    tSBMessage.Append(publicFun.SetXmlNode("M0512", sMsgInfo, ""));
                }
                //境外收货人	(M0548)

                sVal = publicFun.GetXmlNode(doc, "M0548");
                // The overseas consignee is expected to match the contract's M0730 value.
                sTemp = publicFun.GetXmlNode(docM07, "M0730");
                sCodeVal = sTemp;
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = "境外收货人填写不准确";
                    tSBMessage.Append(publicFun.SetXmlNode("M0548", sMsgInfo, sCodeVal));
                }//境外收货人填写不正确错误

                //运输方式	(M0514)

                sVal = publicFun.GetXmlNode(doc, "M0514").Trim();
                // M0139 equal to "1" means water transport; any other value expects air transport.
                // The same flag picks the source of the transport name and decides whether the
                // bill number is graded at all.
                if (dsB.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    sCodeVal = "水路运输";
                    if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "8");
                        tSBMessage.Append(publicFun.SetXmlNode("M0514", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    sCodeVal = "航空运输";
                    if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "8");
                        tSBMessage.Append(publicFun.SetXmlNode("M0514", sMsgInfo, sCodeVal));
                    }
                }
                //运输工具名称	(M0515)

                sVal = publicFun.GetXmlNode(doc, "M0515").Trim();
                // Under water transport the expected name is the type-16 document's M1614 directly
                // followed by M1615, with no separator; an empty M1614 removes this check from
                // both totals instead of failing it.
                if (dsB.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    string sng16 = publicFun.GetXmlNode(xmlM16, "M1614").Trim();
                    string sCarry = publicFun.GetXmlNode(xmlM16, "M1615").Trim();
                    if (sng16 != "")
                    {
                        sCodeVal = sng16 + sCarry;
                        if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = "运输工具名称及航次号填写不准确";
                            tSBMessage.Append(publicFun.SetXmlNode("M0515", sMsgInfo, sCodeVal));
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
                    // Otherwise the type-68 document's M6813 must match exactly through StrEquals;
                    // an empty M6813 again removes the check from both totals.
                    string sng58 = publicFun.GetXmlNode(xmlM68, "M6813").Trim();
                    if (sng58 != "")
                    {
                        sCodeVal = sng58;
                        if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = "运输工具名称及航次号填写不准确";
                            tSBMessage.Append(publicFun.SetXmlNode("M0515", sMsgInfo, sCodeVal));
                        }
                    }
                    else
                    {
                        ScoresAll--;
                        ScoresDst--;
                    }
                }
                //提单/运单号	(M0516)

                sVal = publicFun.GetXmlNode(doc, "M0516").Trim();
                // The bill number is graded only for non-water shipments; for water transport its
                // point leaves both totals.
                if (dsB.Tables[0].Rows[0]["M0139"].ToString().Trim() == "1")
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                else
                {
                    string N69 = publicFun.GetDocMNo(sM0001, sBusTable, 69);//运单号
                    sCodeVal = N69;
                    // Both sides are upper-cased and the expected value is trimmed (the filled one
                    // already was), so "ab12" matches an expected "AB12 ".
                    if (sCodeVal.Trim().ToUpper() != sVal.ToUpper())
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "10");
                        tSBMessage.Append(publicFun.SetXmlNode("M0516", sMsgInfo, sCodeVal));
                    }
                }
                //生产销售单位	(M0517)

                sVal = publicFun.GetXmlNode(doc, "M0517").Trim();
                // The producer is graded against the same company string as the consignor, with
                // partial deduction.
                sCodeVal = string.Format("{0} {1}", sCompanyCode, sTempName);
                scores = CheckDocFolder.JudgeFunction.StringAnalyser(sCodeVal, sVal);
                if (scores < 1)
                {
                    ScoresDst = ScoresDst - (1 - scores);
                    sMsgInfo = "生产销售单位填写不准确";
                    tSBMessage.Append(publicFun.SetXmlNode("M0517", sMsgInfo, sCodeVal));
                }//生产销售单位填写不准确
                //监管方式	(M0518)

                sVal = publicFun.GetXmlNode(doc, "M0518").Trim();
                // Supervision mode and, below, tax nature are fixed expected strings, the same for
                // every business.
                sCodeVal = "(0110)一般贸易";
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = "监管方式选择错误";
                    tSBMessage.Append(publicFun.SetXmlNode("M0518", sMsgInfo, sCodeVal));
                }
                //征免性质	(M0519)

                sVal = publicFun.GetXmlNode(doc, "M0519").Trim();
                sCodeVal = "(101)一般征税";
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "13");
                    tSBMessage.Append(publicFun.SetXmlNode("M0519", sMsgInfo, sCodeVal));
                }//征免性质选择错误
                //许可证号	(M0533)

                sVal = publicFun.GetXmlNode(doc, "M0533").Trim();
                // The license number must match the business record's M0110 through StrEquals; the
                // expected value is not trimmed.
                sCodeVal = dsB.Tables[0].Rows[0]["M0110"].ToString();
                if (!CheckDocFolder.JudgeFunction.StrEquals(sCodeVal, sVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "39");
                    tSBMessage.Append(publicFun.SetXmlNode("M0533", sMsgInfo, sCodeVal));
                }//许可证号错误  
                //原产国(地区)	(M0522)

                sVal = publicFun.GetXmlNode(doc, "M0522").Trim();
                // The start country's name is kept for the final destination, the trade country
                // and each line's destination check.
                string sStartCountry = ds002Start.Tables[0].Rows[0]["B0202"].ToString().Trim();
                sCodeVal = ds002Trade.Tables[0].Rows[0]["B0202"].ToString().Trim();
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "15");
                    tSBMessage.Append(publicFun.SetXmlNode("M0522", sMsgInfo, sCodeVal));
                }//原产国(地区)选择错误
                //最终目的国(地区)	(M0540)


                sVal = publicFun.GetXmlNode(doc, "M0540").Trim();
                // The final destination's failure message is the trade-country text, while the
                // item id is M0540.
                sCodeVal = sStartCountry;
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    tSBMessage.Append(publicFun.SetXmlNode("M0540", "贸易国(地区)选择错误", sCodeVal));
                }//贸易国(地区)选择错误

                //贸易国(地区)	(M0523)

                sVal = publicFun.GetXmlNode(doc, "M0523");
                sTemp = sStartCountry;
                sCodeVal = sTemp;
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "16");
                    tSBMessage.Append(publicFun.SetXmlNode("M0523", sMsgInfo, sCodeVal));
                }//贸易国(地区)选择错误
                // 离境口岸	(M0524) 

                sVal = publicFun.GetXmlNode(doc, "M0524");
                // The departure port is graded against the same customs name as the exit customs
                // check.
                sCodeVal = sCustoms;
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = "离境口岸选择错误";
                    tSBMessage.Append(publicFun.SetXmlNode("M0524", sMsgInfo, sCodeVal));
                }//离境口岸选择错误   
                //包装种类	(M0535)

                sVal = publicFun.GetXmlNode(doc, "M0535").Trim();
                // A contract package kind of "件" is expected on the document as "其他"; any other
                // kind is expected exactly as stored.
                sCodeVal = publicFun.GetHeTongB0414(sM0001, sBusTable);
                sCodeVal = sCodeVal == "件" ? "其他" : sCodeVal;
                if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "24");
                    tSBMessage.Append(publicFun.SetXmlNode("M0535", sMsgInfo, sCodeVal));
                }//没有找到包装种类  
                //件数	(M0534)

                sVal = publicFun.GetXmlNode(doc, "M0534").Trim();
                sTemp = publicFun.GetXmlNode(docM07, "M0744").Trim();
                sCodeVal = sTemp;
                // Both package counts go through StrToInt and are compared as integers, not as
                // text.
                if (CheckDocFolder.JudgeFunction.StrToInt(sVal) != CheckDocFolder.JudgeFunction.StrToInt(sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "40");
                    tSBMessage.Append(publicFun.SetXmlNode("M0534", sMsgInfo, sCodeVal));
                }//件数填写错误 
                //总毛重(公斤)     	(M0536)

                sVal = publicFun.GetXmlNode(doc, "M0536").Trim();
                // Gross weight comes from the business record M0142 and, below, net weight from
                // contract M0743; both are compared as doubles through DoubleEquals.
                sCodeVal = dsB.Tables[0].Rows[0]["M0142"].ToString().Trim();
                double dValGross = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                double dGross = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                if (!CheckDocFolder.JudgeFunction.DoubleEquals(dValGross, dGross))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "25");
                    tSBMessage.Append(publicFun.SetXmlNode("M0536", sMsgInfo, sCodeVal));
                }//总毛重填写错误

                //总净重(公斤)		(M0537)
                sVal = publicFun.GetXmlNode(doc, "M0537").Trim();
                sTemp = publicFun.GetXmlNode(docM07, "M0743").Trim();
                sCodeVal = sTemp;
                double dValNet = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                double dNet = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                if (!CheckDocFolder.JudgeFunction.DoubleEquals(dValNet, dNet))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "26");
                    tSBMessage.Append(publicFun.SetXmlNode("M0537", sMsgInfo, sCodeVal));
                }//总净重填写错误  

                //成交方式	(M0526)
                string sgq = dsB.Tables[0].Rows[0]["M0106"].ToString().Trim();
                bool BudgetTaxVal = true;
                sVal = publicFun.GetXmlNode(doc, "M0526").Trim();
                // The filled value must equal the mapped label exactly, with no case folding; a
                // code outside 1 to 6 leaves BudgetTaxVal true, so nothing is deducted and
                // sCodeVal keeps the previous check's value.
                switch (sgq)
                {
                    case "1":
                        sCodeVal = "(3)FOB";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                    case "2":
                        sCodeVal = "(1)CIF";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                    case "3":
                        sCodeVal = "(2)C&F";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                    case "4":
                        sCodeVal = "(3)FOB";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                    case "5":
                        sCodeVal = "(1)CIF";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                    case "6":
                        sCodeVal = "(2)C&F";
                        if (sVal != sCodeVal)
                            BudgetTaxVal = false;
                        break;
                }
                if (!BudgetTaxVal)
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "17");
                    tSBMessage.Append(publicFun.SetXmlNode("M0526", sMsgInfo, sCodeVal));
                }
                //成交币制	(M0527)

                sVal = publicFun.GetXmlNode(doc, "M0527").Trim();
                // Under FOB (codes 1 and 4) the currency, total and total-currency checks do not
                // apply and each drops a point from both totals; under any other code the currency
                // must be "USD".
                if (sgq != "1" && sgq != "4")
                {
                    sCodeVal = "USD";
                    if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "18");
                        tSBMessage.Append(publicFun.SetXmlNode("M0527", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                //成交总价	(M0528)

                sVal = publicFun.GetXmlNode(doc, "M0528").Trim();
                if (sgq != "1" && sgq != "4")
                {
                    // The total value is expected to equal the business record's M0143, compared
                    // as doubles.
                    sCodeVal = dsB.Tables[0].Rows[0]["M0143"].ToString().Trim();
                    double sngNet = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                    double sngDoubleCod = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                    if (!CheckDocFolder.JudgeFunction.DoubleEquals(sngDoubleCod, sngNet))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "19");
                        tSBMessage.Append(publicFun.SetXmlNode("M0528", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                //总价币制	(M0561)

                sVal = publicFun.GetXmlNode(doc, "M0561").Trim();
                if (sgq != "1" && sgq != "4")
                {
                    // The total-currency code is compared with plain !=, so only an exact match of
                    // the trimmed value passes.
                    sCodeVal = "3";
                    if (sVal != sCodeVal)
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "20");
                        tSBMessage.Append(publicFun.SetXmlNode("M0561", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                // 运(保)费	(M0529)

                sVal = publicFun.GetXmlNode(doc, "M0529").Trim();
                sCodeVal = publicFun.GetXmlNode(xmlM58, "M5827").Trim();
                // && binds tighter than ||, so freight is graded when the code is "2", or when the
                // code is "5" and M5827 is non-empty; every other case, including "5" with an
                // empty M5827, removes the point from both totals.
                if (sgq == "2" || sgq == "5" && sCodeVal != "")
                {
                    string sCodeValues = sCodeVal;
                    sCodeVal = sCodeValues;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "21");
                        tSBMessage.Append(publicFun.SetXmlNode("M0529", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                // 杂费	(M0530)

                sVal = publicFun.GetXmlNode(doc, "M0530").Trim();
                sCodeVal = publicFun.GetXmlNode(xmlM58, "M5828").Trim();
                // Extra charges use the same condition as freight, but are compared as doubles
                // through DoubleEquals.
                if (sgq == "2" || sgq == "5" && sCodeVal != "")
                {
                    double sngDCodeValues = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                    double sngSvalues = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                    if (!CheckDocFolder.JudgeFunction.DoubleEquals(sngDCodeValues, sngSvalues))
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "22");
                        tSBMessage.Append(publicFun.SetXmlNode("M0530", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                //费用币制	(M0562)

                sVal = publicFun.GetXmlNode(doc, "M0562").Trim();
                // The charge currency applies to codes 2 and 5 regardless of whether the type-58
                // values are empty, and must be exactly "3".
                if (sgq == "2" || sgq == "5")
                {
                    sCodeVal = "3";
                    if (sVal != sCodeVal)
                    {
                        ScoresDst--;
                        sMsgInfo = publicFun.GetMsgStr("M05", "23");
                        tSBMessage.Append(publicFun.SetXmlNode("M0562", sMsgInfo, sCodeVal));
                    }
                }
                else
                {
                    ScoresDst--;
                    ScoresAll--;
                }
                //境内货源?(M0541)

                sVal = publicFun.GetXmlNode(doc, "M0541").Trim();
                // The domestic source field must match the contract's M0725 through StrEquals.
                sTemp = publicFun.GetXmlNode(docM07, "M0725").Trim();
                sCodeVal = sTemp;
                if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                {
                    ScoresDst--;
                    sMsgInfo = publicFun.GetMsgStr("M05", "27");
                    tSBMessage.Append(publicFun.SetXmlNode("M0541", sMsgInfo, sCodeVal));
                }
                #endregion;

                #region 表体校验;
                // Contract goods lines are the M08 nodes anywhere in the contract and document
                // lines the M06 nodes; each contract line is worth sngEach points, so 3 contract
                // lines give sngAll = 30.
                XmlNodeList nodeListM07N = docM07.SelectNodes("//M08");
                XmlNodeList nodeListDocN = doc.SelectNodes("//M06");
                int sngEach = 10;
                int sngAll = nodeListM07N.Count * sngEach;
                // Line points are credited and lines graded only when the counts match; on a
                // mismatch the earned total loses one point while the possible total still grows
                // by sngAll below, so with no other errors and 2 lines the score is 30 / 51, about
                // 58.8.
                if (nodeListM07N.Count == nodeListDocN.Count)
                {
                    ScoresDst = ScoresDst + sngAll;
                    foreach (XmlNode item in nodeListDocN)
                    {
                        // M0603 is the product number that links the document line to its contract
                        // line through GetProductNode and to product master data through
                        // GetProductInfo; a line without M0603 throws and fails the whole check.
                        string xmlNode = item.SelectSingleNode("M0603").InnerText;
                        XmlNode node = OperationLogic.OperationHelper.GetProductNode(docM07, xmlNode);
                        if (node == null)
                        {
                            // A line whose product is not in the contract loses its full ten
                            // points and is not graded further; its item is reported under M0602.
                            ScoresDst = ScoresDst - (sngEach);
                            tSBMessage.Append(publicFun.SetXmlNode("M0602", string.Format("<![CDATA[合同中没有编号为{0}的商品。]]>", xmlNode), ""));
                            continue;
                        }
                        // Product master data supplies the expected code B0402, name B0406 and
                        // spec B0408; the contract line supplies quantity M0805, unit M0816, price
                        // M0808, total M0809 and currency M0807.
                        DataSet dsProduct = publicFun.GetProductInfo(xmlNode);
                        string sgName = dsProduct.Tables[0].Rows[0]["B0402"].ToString();
                        string sElementSpec = dsProduct.Tables[0].Rows[0]["B0406"].ToString();
                        string sgSpecs = dsProduct.Tables[0].Rows[0]["B0408"].ToString();//规格型号
                        // The contract quantity is converted to an int and back to text, and the
                        // filled quantity is compared with that text through StrEquals.
                        int sngMachine = CheckDocFolder.JudgeFunction.StrToInt(node["M0805"].InnerText);
                        //商品编码	
                        sVal = item.SelectSingleNode("M0613").InnerText.Trim();
                        sCodeVal = sgName;
                        if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}商品编号(海关编码)与商品资料不符", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0613", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 商品名称		
                        sVal = item.SelectSingleNode("M0604").InnerText.Trim();
                        sCodeVal = sElementSpec;
                        // Name and spec use partial deduction; a name mismatch clears
                        // ImportantColumn, a spec mismatch does not.
                        scores = CheckDocFolder.JudgeFunction.StringAnalyser(sCodeVal, sVal);
                        if (scores < 1)
                        {
                            ScoresDst = ScoresDst - (1 - scores);
                            sMsgInfo = string.Format("商品{0}名称填写不准确", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0604", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 商品规格		
                        sVal = item.SelectSingleNode("M0605").InnerText.Trim();
                        sCodeVal = sgSpecs;
                        scores = CheckDocFolder.JudgeFunction.StringAnalyser(sCodeVal, sVal);
                        if (scores < 1)
                        {
                            ScoresDst = ScoresDst - (1 - scores);
                            sMsgInfo = string.Format("商品{0}规格型号填写不准确", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0605", sMsgInfo, sCodeVal));
                        }
                        // 数量		
                        sVal = item.SelectSingleNode("M0606").InnerText.Trim();
                        sCodeVal = sngMachine.ToString();
                        if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}销售数量与合同不符", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0606", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 单位		
                        sVal = item.SelectSingleNode("M0607").InnerText.Trim();
                        string sM0816 = "";
                        // A contract line without M0816 throws on InnerText; the empty catch
                        // leaves the expected unit as an empty string.
                        try { sM0816 = node["M0816"].InnerText.Trim(); }
                        catch { }
                        sCodeVal = sM0816;
                        if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}销售单位错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0607", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 原产国		
                        sVal = item.SelectSingleNode("M0614").InnerText.Trim();
                        sCodeVal = ds002Trade.Tables[0].Rows[0]["B0202"].ToString().Trim();
                        if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}原产国选择错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0614", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        //最终目的国 M0608
                        sVal = item.SelectSingleNode("M0608").InnerText.Trim();
                        // The line origin above is graded as the header origin, the line
                        // destination as the header final destination.
                        sCodeVal = sStartCountry;
                        if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}最终目的国选择错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0608", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 境内货源地		
                        sVal = item.SelectSingleNode("M0615").InnerText.Trim();
                        // Each line's domestic source is graded against the customs name, and a
                        // mismatch here does not clear ImportantColumn.
                        sCodeVal = sCustoms;
                        if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}境内货源地选择错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0615", sMsgInfo, sCodeVal));
                        }
                        // 单价		
                        sVal = item.SelectSingleNode("M0609").InnerText.Trim();
                        // M0808 and, below, M0809 are read before their try blocks, so a missing
                        // element throws to the outer catch and fails the whole check; the inner
                        // catch covers only conversion and comparison, deducting one point without
                        // clearing ImportantColumn.
                        string sngTradePriceValue = node["M0808"].InnerText.Trim();
                        try
                        {
                            sCodeVal = sngTradePriceValue;
                            double sngPrice = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                            double sngTradePrice = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                            if (!CheckDocFolder.JudgeFunction.DoubleEquals(sngTradePrice, sngPrice))
                            {
                                ScoresDst--;
                                sMsgInfo = string.Format("商品{0}单价与合同不符", xmlNode);
                                tSBMessage.Append(publicFun.SetXmlNode("M0609", sMsgInfo, sCodeVal));
                                ImportantColumn = false;
                            }
                        }
                        catch
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}单价请填写数字", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0609", sMsgInfo, ""));
                        }
                        // 总价		
                        sVal = item.SelectSingleNode("M0610").InnerText.Trim();
                        string sngTotalValue = node["M0809"].InnerText.Trim();
                        try
                        {
                            sCodeVal = sngTotalValue;
                            double sngPrice = CheckDocFolder.JudgeFunction.StrToDouble(sVal);
                            double sngTradePrice = CheckDocFolder.JudgeFunction.StrToDouble(sCodeVal);
                            if (!CheckDocFolder.JudgeFunction.DoubleEquals(sngTradePrice, sngPrice))
                            {
                                ScoresDst--;
                                sMsgInfo = string.Format("商品{0}总价与合同不符", xmlNode);
                                tSBMessage.Append(publicFun.SetXmlNode("M0610", sMsgInfo, sCodeVal));
                                ImportantColumn = false;
                            }
                        }
                        catch
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}总价请填写数字", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0610", sMsgInfo, ""));
                        }
                        // 币制		
                        sVal = item.SelectSingleNode("M0611").InnerText.Trim();
                        string sngResultValue = node["M0807"].InnerText.Trim();
                        // The contract's currency code M0807 is turned into currency text by
                        // GetB0602, and that text is the expected value.
                        string sDataCoin = publicFun.GetB0602(sngResultValue);
                        sCodeVal = sDataCoin;
                        if (!CheckDocFolder.JudgeFunction.StrExistsStr(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}币制选择错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0611", sMsgInfo, sCodeVal));
                            ImportantColumn = false;
                        }
                        // 征免方式		
                        sVal = item.SelectSingleNode("M0612").InnerText.Trim();
                        // The expected tax mode uses full-width parentheses, unlike the ASCII ones
                        // in the header's fixed values, and must match through StrEquals.
                        sCodeVal = "（1）照章征税";
                        if (!CheckDocFolder.JudgeFunction.StrEquals(sVal, sCodeVal))
                        {
                            ScoresDst--;
                            sMsgInfo = string.Format("商品{0}征免方式选择错误", xmlNode);
                            tSBMessage.Append(publicFun.SetXmlNode("M0612", sMsgInfo, sCodeVal));
                        }
                    }
                }
                else
                {
                    // A line-count mismatch skips all line grading; only this single point is
                    // deducted here.
                    ScoresDst--;
                    tSBMessage.Append(publicFun.SetXmlNode("M0602", "商品明细条数与合同不符。", ""));
                    ImportantColumn = false;
                }
                #endregion;

                ScoresAll = ScoresAll + sngAll;
                // With one header check not applicable and two error-free matching lines,
                // ScoresAll = 30 + 20 = 50 and ScoresDst = 50, giving 100; one wrong unit on a
                // line gives 49 / 50, or 98.
                Scores = (ScoresDst) / ScoresAll * 100;
                // A score below Degree sets the fail flag; a score equal to Degree passes.
                if (Scores < Degree)
                {
                    AllS[0] = "1";
                }
                else
                {
                    AllS[0] = "0";
                }
                AllS[2] = Scores.ToString();
            }
            catch (Exception ex)
            {
                // Any exception inside the try marks the result as failed and leaves the score
                // slot at its initial "0"; items appended before the exception stay in the
                // message.
                AllS[0] = "1";
                LogManager.Instance.Write(LogLevel.Error, ex);
            }
            // The pass item needs both the passing flag and ImportantColumn still true; otherwise
            // the nopass item is written, even when AllS[0] is "0".
            if (AllS[0] == "0" && ImportantColumn == true)
            {
                tSBMessage.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                tSBMessage.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            tSBMessage.Append("</r>");//XML序列化错误的主要原因在于遗漏root节点，若遗漏，系统会自己进行至顶至下规则。这样便会导致序列化失败！！！。
            AllS[1] = tSBMessage.ToString();
            return AllS;
        }
    }
}
