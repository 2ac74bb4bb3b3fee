/*
 * Grades a type-76 form, either passed in as XML or loaded from the saved copy, against company,
 * carrier, counterparty, business and contract records fetched through PublicFunction. The result
 * is a pass/fail verdict, an XML list of field errors and a percentage score. CheckDocX loads the
 * reference data first and then parses the form into the public doc field. It then runs a fixed
 * sequence of field checks; each failing check subtracts from ScoresDst and appends an error item
 * to a StringBuilder. The score is ScoresDst divided by ScoresAll, times 100, and is compared with
 * a pass rate also read through PublicFunction. Any exception raised while loading or checking is
 * logged and turns the result into a fail.
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    /// <summary>
    /// Keeps grading state in fields: ScoresDst starts at 31 and is only ever decreased, and the
    /// public doc and docM07 keep the last parsed form and contract after CheckDocX returns.
    /// </summary>
    public class CheckDocM76
    {
        /// <summary>
        /// Saved-document table, filled only when CheckDocX receives an empty string; column M0018
        /// of row 0 holds the form XML as UTF-8 bytes.
        /// </summary>
        DataSet ds;
        #region 变量
        /// <summary>
        /// 企业编号
        /// </summary>
        string sM0001 = "";
        /// <summary>
        /// 操作员编号
        /// </summary>
        string sM0002 = "0";
        /// <summary>
        /// 得分率
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// 总分
        /// </summary>
        double ScoresAll = 31;
        /// <summary>
        /// 实际得分
        /// </summary>
        double ScoresDst = 31;
        /// <summary>
        /// 得分率计数
        /// </summary>
        double Scores = 0;
        /// <summary>
        /// Used only to fetch the saved but unconfirmed document when no XML is passed in.
        /// </summary>
        Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();

        /// <summary>
        /// Receives the parsed form during CheckDocX and stays loaded afterwards, so callers can
        /// read the submitted values after grading.
        /// </summary>
        public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Contract document from PF.GetContractInfo; it supplies M0709, M0711, M0717, M0718,
        /// M0720, M0739 and the M0783 list that the form is checked against.
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();
        #endregion

        #region 构造函数
        /// <summary>
        /// Leaves the company ID empty and the operator ID at "0", and CheckDocX then queries with
        /// those defaults.
        /// </summary>
        public CheckDocM76()
        {

        }
        /// <summary>
        /// Both IDs feed every PublicFunction lookup in CheckDocX and the saved-document load.
        /// </summary>
        public CheckDocM76(string M0001, string M0002)
        {
            sM0001 = M0001;
            sM0002 = M0002;
        }
        #endregion

        #region 单据验证
        /// <summary>
        /// 单据验证
        /// </summary>
        /// <returns>
        /// 返回的数组，第一个是此单据是否通过（0、通过、1、不通过），第二是返回一个字符串，里面有错误提示
        /// </returns>
        public string[] CheckDocX(string AnXML)
        {
            // Holds the StringAnalyser value; every check that uses it treats anything below 1 as
            // a mismatch.
            double result = 1.0;

            string str = "";

            string AScript = "";

            string PermitDocStr = "";

            PublicFunction PF = new PublicFunction();

            // The grading company's own record; its A0407, A0409, A0413 and A0414 columns give the
            // expected values for M7612, M7644 and M7645.
            DataSet dsCom = PF.GetCompanyInfo(sM0001);
            // Overwrites the field's initial 50 on every call, so the pass line always comes from
            // the stored rate for form 76.
            Degree = PF.GetDocPassRate("76");                //及格线
            // The business number links the business row, the contract and the document numbers
            // looked up below.
            string M0004 = PF.GetBusinessNo(sM0001, sM0002);//业务序号
            DataSet dsBus = PF.GetBusinessData(sM0001, M0004);

            XmlDocument docM30 = new XmlDocument();
            PF.GetM30(sM0001, M0004);

            StringBuilder sMs = new StringBuilder();

            // The result XML has a single <r> root. Each failed check adds one item through
            // PF.SetXmlNode, and a final pass or nopass item closes the list after the try block.
            sMs.Append("<r>");
            // Slot 0 is the verdict ("0" pass, "1" fail), slot 1 the result XML and slot 2 the
            // score as text; slot 2 stays "0" if an exception cuts the checks short.
            string[] sArray = new string[3];
            sArray[0] = "0";
            sArray[1] = "";
            sArray[2] = "0";

            // Every step that can throw sits inside this try, so a failure reaches the caller as a
            // logged fail rather than an exception. This covers database rows, XML parsing,
            // int.Parse and the fixed 11-entry split.
            try
            {
                // Carrier and counterparty company records are looked up by the IDs stored in the
                // first business row. Every field check below reads row 0 of these tables, so a
                // missing row throws into the catch and fails the document.
                DataSet dsShip = PF.GetCompanyInfo(dsBus.Tables[0].Rows[0]["M0132"].ToString());//承运企业

                DataSet dsOthCmp = PF.GetCompanyInfo(dsBus.Tables[0].Rows[0]["M0133"].ToString());//其它对方企业

                // The contract is parsed before the form so its values are ready for the checks;
                // an unparsable contract string throws and fails the form.
                docM07.LoadXml(PF.GetContractInfo(sM0001, M0004));

                // An empty argument means grade the copy the user saved but has not confirmed; any
                // other value is graded directly as the form XML.
                if (AnXML == "")
                {
                    ds = Pz_ope.LoadDoc(sM0001, sM0002);
                    // DBNull.ToString() returns an empty string, so a missing saved XML skips
                    // decoding and leaves PermitDocStr empty. LoadXml then throws on the empty
                    // string and the catch fails the form.
                    if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")//确认是否录入已经保存，而未确认的单据
                    {
                        // The column stores the XML as raw bytes, which are decoded as UTF-8
                        // before parsing.
                        byte[] strArray = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        PermitDocStr = Encoding.UTF8.GetString(strArray);
                    }
                }
                else
                {
                    PermitDocStr = AnXML;
                }
                doc.LoadXml(PermitDocStr);

                // Most checks follow one pattern: read the form field, build the expected value
                // into str, and on a mismatch subtract a point and append the message with str so
                // the expected value is shown. dss1, the carrier's A0407, is reused for M7609 and
                // M7641.
                string M7607 = PF.GetXmlNode(doc, "M7607");//缩略点栏位：承运企业名称
                string dss1 = dsShip.Tables[0].Rows[0]["A0407"].ToString().Trim();
                str = dss1;
                if (!JudgeFunction.StrEquals(M7607, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "1");
                    sMs.Append(PF.SetXmlNode("M7607", AScript, str));
                }

                string M7608 = PF.GetXmlNode(doc, "M7608");//缩略点栏位：签发日期
                // A non-date costs one point. A valid date costs one point only if it is earlier
                // than the contract's M0711. No comparison is made when M0711 itself is not a
                // date.
                if (JudgeFunction.StrIsDate(M7608))
                {
                    DateTime dtM7608 = JudgeFunction.StrToDateTime(M7608);
                    string M0711 = PF.GetXmlNode(docM07, "M0711");//租用合同签订日期
                    if (JudgeFunction.StrIsDate(M0711))
                    {
                        DateTime dtM0711 = JudgeFunction.StrToDateTime(M0711);
                        if (dtM7608 < dtM0711)
                        {
                            ScoresDst -= 1;
                            AScript = PF.GetMsgStr("M76", "3");
                            sMs.Append(PF.SetXmlNode("M7608", AScript, ""));
                        }
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "2");
                    sMs.Append(PF.SetXmlNode("M7608", AScript, ""));
                }

                string M7609 = PF.GetXmlNode(doc, "M7609");//缩略点栏位：地址
                string dss7 = dsShip.Tables[0].Rows[0]["A0409"].ToString().Trim();
                // The expected address is the carrier name and A0409 joined by one space, so "X"
                // and "Y" give "X Y". Any StringAnalyser result below 1 costs a full point here.
                str = dss1 + " " + dss7;
                result = JudgeFunction.StringAnalyser(str, M7609);
                if (result < 1)
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "4");
                    sMs.Append(PF.SetXmlNode("M7609", AScript, str));
                }

                string M7610 = PF.GetXmlNode(doc, "M7610");//缩略点栏位：契约承运人
                string M7611 = PF.GetXmlNode(doc, "M7611");//缩略点栏位：法定代表人
                string dss13 = dsOthCmp.Tables[0].Rows[0]["A0408"].ToString().Trim();
                string dss14 = dsOthCmp.Tables[0].Rows[0]["A0410"].ToString().Trim();
                str = dss13;
                if (!JudgeFunction.StrEquals(M7610, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "5");
                    sMs.Append(PF.SetXmlNode("M7610", AScript, str));
                }
                str = dss14;
                if (!JudgeFunction.StrEquals(M7611, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "6");
                    sMs.Append(PF.SetXmlNode("M7611", AScript, str));
                }

                string M7612 = PF.GetXmlNode(doc, "M7612");//缩略点栏位：联系地址
                string dss21 = dsCom.Tables[0].Rows[0]["A0407"].ToString();
                string dss22 = dsCom.Tables[0].Rows[0]["A0409"].ToString();
                string dss23 = dsCom.Tables[0].Rows[0]["A0413"].ToString();
                // Three own-company columns joined with single spaces; unlike M7609, this check
                // grants partial credit.
                str = dss21 + " " + dss22 + " " + dss23;
                result = JudgeFunction.StringAnalyser(str, M7612);
                if (result < 1)
                {
                    // Deducts only the missing fraction: a StringAnalyser result of 0.75 takes
                    // 0.25 off ScoresDst instead of a full point.
                    ScoresDst -= 1 - result;
                    AScript = PF.GetMsgStr("M76", "7");
                    sMs.Append(PF.SetXmlNode("M7612", AScript, str));
                }

                // Both sides are trimmed before StringAnalyser, so leading or trailing spaces in
                // the form or contract value do not affect the match.
                string M7613 = PF.GetXmlNode(doc, "M7613").Trim();
                string M0709 = PF.GetXmlNode(docM07, "M0709");
                str = M0709;
                result = JudgeFunction.StringAnalyser(str.Trim(), M7613.Trim());
                if (result < 1)
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "8");
                    sMs.Append(PF.SetXmlNode("M7613", AScript, str));
                }

                string M7614 = PF.GetXmlNode(doc, "M7614").Trim();
                string M0739 = PF.GetXmlNode(docM07, "M0739");
                str = M0739;
                result = JudgeFunction.StringAnalyser(str.Trim(), M7614.Trim());
                if (result < 1)
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "9");
                    sMs.Append(PF.SetXmlNode("M7614", AScript, str));
                }

                string M7616 = PF.GetXmlNode(doc, "M7616").Trim();
                string M7617 = PF.GetXmlNode(doc, "M7617").Trim();
                string M0720 = PF.GetXmlNode(docM07, "M0720");
                // M7616 and M7617 work as a pair of opposite marks, and both "0" or both "1" costs
                // a point with message 12. Otherwise the contract's M0720 decides which mark must
                // be set. Because this is one else-if chain, the group costs at most one point.
                if (M7616.Trim().Equals("0") && M7617.Trim().Equals("0"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "12");
                    sMs.Append(PF.SetXmlNode("M7616", AScript, ""));
                }
                else if (M7616.Trim().Equals("1") && M7617.Trim().Equals("1"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "12");
                    sMs.Append(PF.SetXmlNode("M7616", AScript, ""));
                }
                else if (M0720.Equals("2"))
                {//承运
                    // When M0720 is "2", M7617 must not be "0", and the error is attached to
                    // M7616.
                    if (M7617.Trim().Equals("0"))
                    {
                        ScoresDst -= 1;
                        AScript = PF.GetMsgStr("M76", "11");
                        sMs.Append(PF.SetXmlNode("M7616", AScript, ""));
                    }

                }
                else if (M0720.Equals("3"))
                {//托运
                    // When M0720 is "3", M7616 must not be "0", and the error is attached to
                    // M7617.
                    if (M7616.Trim().Equals("0"))
                    {
                        ScoresDst -= 1;
                        AScript = PF.GetMsgStr("M76", "11");
                        sMs.Append(PF.SetXmlNode("M7617", AScript, ""));
                    }
                }

                string M7618 = PF.GetXmlNode(doc, "M7618");
                // The expected contract number is document number 19 for this business,
                // upper-cased before the comparison.
                string mno = PF.GetDocMNo(sM0001, M0004, 19).ToUpper();//缩略点栏位：合同编码
                str = mno;
                if (!JudgeFunction.StrEquals(M7618, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "13");
                    sMs.Append(PF.SetXmlNode("M7618", AScript, str));
                }

                string M7619 = PF.GetXmlNode(doc, "M7619");//缩略点栏位：租用证件号
                // M0717 is also the key for the M7642 lookup further down, so this read must stay
                // ahead of that check.
                string M0717 = PF.GetXmlNode(docM07, "M0717");
                str = M0717;
                if (!JudgeFunction.StrEquals(M7619, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "14");
                    sMs.Append(PF.SetXmlNode("M7619", AScript, str));
                }

                string M7620 = PF.GetXmlNode(doc, "M7620");//最大核定载重吨位
                string M0718 = PF.GetXmlNode(docM07, "M0718");
                str = M0718;
                // Compared as numbers with DoubleEquals, not as text. A non-numeric form value
                // costs the point without the contract value being parsed. dssAct and dssPlan are
                // overwritten at once, so their initial values never reach the comparison.
                if (JudgeFunction.StrIsDouble(M7620))
                {
                    double dssAct = 0.0;
                    double dssPlan = 1.0;
                    dssAct = JudgeFunction.StrToDouble(M7620);
                    dssPlan = JudgeFunction.StrToDouble(str);
                    if (!JudgeFunction.DoubleEquals(dssPlan, dssAct))
                    {
                        ScoresDst -= 1;
                        AScript = PF.GetMsgStr("M76", "15");
                        sMs.Append(PF.SetXmlNode("M7620", AScript, str));
                    }
                }
                else
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "15");
                    sMs.Append(PF.SetXmlNode("M7620", AScript, str));
                }

                string M7621 = PF.GetXmlNode(doc, "M7621").Trim();
                string M7622 = PF.GetXmlNode(doc, "M7622").Trim();
                // Each of these two pairs must have exactly one mark: both "0" gives message 16
                // and both "1" gives message 17. Any other combination passes, including empty
                // values.
                if (M7621.Trim().Equals("0") && M7622.Trim().Equals("0"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "16");
                    sMs.Append(PF.SetXmlNode("M7621", AScript, ""));
                }
                else if (M7621.Trim().Equals("1") && M7622.Trim().Equals("1"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "17");
                    sMs.Append(PF.SetXmlNode("M7621", AScript, ""));
                }

                string M7623 = PF.GetXmlNode(doc, "M7623").Trim();
                string M7624 = PF.GetXmlNode(doc, "M7624").Trim();
                // Same rule for the M7623/M7624 pair, with messages 18 and 19.
                if (M7623.Trim().Equals("0") && M7624.Trim().Equals("0"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "18");
                    sMs.Append(PF.SetXmlNode("M7623", AScript, ""));
                }
                else if (M7623.Trim().Equals("1") && M7624.Trim().Equals("1"))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "19");
                    sMs.Append(PF.SetXmlNode("M7623", AScript, ""));
                }

                string M7625 = PF.GetXmlNode(doc, "M7625");
                // Only presence is checked, so any non-blank text passes.
                if (M7625.Trim().Equals(""))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "20");
                    sMs.Append(PF.SetXmlNode("M7625", AScript, ""));
                }

                // M0783 is a semicolon list of comma-separated entries. In each entry the first
                // part is a flag, and the second and third parts are integers whose sum is the
                // expected count for one form field.
                string M0783 = PF.GetXmlNode(docM07, "M0783").Trim();
                string M7626 = PF.GetXmlNode(doc, "M7626");
                // The business row's M0106 decides, for entry 3 only, whether M7629 must carry the
                // count or stay zero.
                string M0106 = dsBus.Tables[0].Rows[0]["M0106"].ToString().Trim();
                string M7629 = PF.GetXmlNode(doc, "M7629");
                string M7630 = PF.GetXmlNode(doc, "M7630");
                string M7631 = PF.GetXmlNode(doc, "M7631");
                string M7632 = PF.GetXmlNode(doc, "M7632");
                string M7633 = PF.GetXmlNode(doc, "M7633");
                string M7634 = PF.GetXmlNode(doc, "M7634");
                string M7635 = PF.GetXmlNode(doc, "M7635");
                string M7636 = PF.GetXmlNode(doc, "M7636");
                string M7627 = PF.GetXmlNode(doc, "M7627");
                string M7628 = PF.GetXmlNode(doc, "M7628");
                // An empty M0783 skips all eleven entry checks without deducting anything.
                if (M0783 != "")
                {
                    string[] sFarry = M0783.Split(';');
                    int ii;

                    // Exactly 11 entries are read, one per pass through the ii == n ladder, in
                    // order. Fewer than 11 segments, or an entry missing a part that its check
                    // reads, throws IndexOutOfRangeException and the catch fails the form.
                    for (ii = 0; ii < 11; ii++)
                    {
                        // A non-integer in part 1 or 2 makes int.Parse throw, which also ends in a
                        // fail.
                        string[] M0784 = sFarry[ii].Split(',');
                        if (ii == 0)
                        {
                            // A blank form field is replaced by "0" before comparison, so blank
                            // and zero are handled alike in every entry check.
                            if (M7626 == "")
                            {
                                M7626 = "0";
                            }

                            // Entry 0 is checked against the sum whatever its flag is: the entry
                            // "1,3,2" expects "5".
                            str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                            if (!JudgeFunction.StrEquals(M7626, str))
                            {
                                ScoresDst -= 1;
                                AScript = PF.GetMsgStr("M76", "21");
                                sMs.Append(PF.SetXmlNode("M7626", AScript, ""));
                            }
                        }

                        if (ii == 1)
                        {
                            if (M7627 == "")
                            {
                                M7627 = "0";
                            }
                            // Entries 1 and 2 check presence only and never use the sum. Flag "1"
                            // requires a non-zero value; any other flag requires zero or blank.
                            if (M0784[0] == "1")
                            {
                                if (M7627 == "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "22");
                                    sMs.Append(PF.SetXmlNode("M7627", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7627 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "22");
                                    sMs.Append(PF.SetXmlNode("M7627", AScript, ""));
                                }
                            }
                        }

                        if (ii == 2)
                        {
                            if (M7628 == "")
                            {
                                M7628 = "0";
                            }
                            if (M0784[0] == "1")
                            {
                                if (M7628 == "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "23");
                                    sMs.Append(PF.SetXmlNode("M7628", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7628 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "23");
                                    sMs.Append(PF.SetXmlNode("M7628", AScript, ""));
                                }
                            }
                        }

                        if (ii == 3)
                        {
                            if (M7629 == "")
                            {
                                M7629 = "0";
                            }
                            // For M0106 "2" or "5" the field must equal the entry's sum; for other
                            // business types it must be zero or blank.
                            if (M0106 == "2" || M0106 == "5")//非危险货物运输、危货运输
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7629, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "24");
                                    sMs.Append(PF.SetXmlNode("M7629", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7629 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "24");
                                    sMs.Append(PF.SetXmlNode("M7629", AScript, ""));
                                }
                            }
                        }

                        if (ii == 4)
                        {
                            if (M7630 == "")
                            {
                                M7630 = "0";
                            }
                            // Entry 4, like entry 0, ignores the flag and always requires the sum.
                            str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                            if (!JudgeFunction.StrEquals(M7630, str))
                            {
                                ScoresDst -= 1;
                                AScript = PF.GetMsgStr("M76", "25");
                                sMs.Append(PF.SetXmlNode("M7630", AScript, ""));
                            }
                        }

                        if (ii == 5)
                        {
                            if (M7631 == "")
                            {
                                M7631 = "0";
                            }
                            // Entries 5 to 10 share one rule: flag "1" requires the sum, otherwise
                            // the field must be zero or blank. For example, entry "0,4,1" with
                            // M7631 "5" still costs a point because the flag is not "1".
                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7631, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "26");
                                    sMs.Append(PF.SetXmlNode("M7631", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7631 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "26");
                                    sMs.Append(PF.SetXmlNode("M7631", AScript, ""));
                                }
                            }
                        }

                        // Entries 6, 7 and 8 map to M7634, M7633 and M7632, in that reverse order,
                        // with messages 29, 28 and 27. Reordering these blocks changes which field
                        // each entry grades.
                        if (ii == 6)
                        {
                            if (M7634 == "")
                            {
                                M7634 = "0";
                            }

                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7634, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "29");
                                    sMs.Append(PF.SetXmlNode("M7634", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7634 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "29");
                                    sMs.Append(PF.SetXmlNode("M7634", AScript, ""));
                                }
                            }
                        }

                        if (ii == 7)
                        {
                            if (M7633 == "")
                            {
                                M7633 = "0";
                            }

                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7633, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "28");
                                    sMs.Append(PF.SetXmlNode("M7633", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7633 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "28");
                                    sMs.Append(PF.SetXmlNode("M7633", AScript, ""));
                                }
                            }
                        }

                        if (ii == 8)
                        {
                            if (M7632 == "")
                            {
                                M7632 = "0";
                            }
                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7632, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "27");
                                    sMs.Append(PF.SetXmlNode("M7632", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7632 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "27");
                                    sMs.Append(PF.SetXmlNode("M7632", AScript, ""));
                                }
                            }
                        }

                        if (ii == 9)
                        {
                            if (M7635 == "")
                            {
                                M7635 = "0";
                            }
                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7635, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "30");
                                    sMs.Append(PF.SetXmlNode("M7635", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7635 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "30");
                                    sMs.Append(PF.SetXmlNode("M7635", AScript, ""));
                                }
                            }
                        }

                        if (ii == 10)
                        {
                            if (M7636 == "")
                            {
                                M7636 = "0";
                            }

                            mno = PF.GetDocMNo(sM0001, M0004, 60);
                            if (M0784[0] == "1")
                            {
                                str = (int.Parse(M0784[1]) + int.Parse(M0784[2])).ToString();
                                if (!JudgeFunction.StrEquals(M7636, str))
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "31");
                                    sMs.Append(PF.SetXmlNode("M7636", AScript, ""));
                                }
                            }
                            else
                            {
                                if (M7636 != "0")
                                {
                                    ScoresDst -= 1;
                                    AScript = PF.GetMsgStr("M76", "31");
                                    sMs.Append(PF.SetXmlNode("M7636", AScript, ""));
                                }
                            }
                        }

                    }

                }

                // Compared with the same carrier name as M7607, so a form that repeats one wrong
                // name in both fields loses two points.
                string M7641 = PF.GetXmlNode(doc, "M7641");//代理企业名称
                str = dss1;
                if (!JudgeFunction.StrEquals(M7641, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "37");
                    sMs.Append(PF.SetXmlNode("M7641", AScript, str));
                }

                string M7642 = PF.GetXmlNode(doc, "M7642");//门牌号码
                // The expected value comes from a PublicFunction lookup keyed by the company ID
                // and the contract's M0717.
                string dss64 = PF.GetA0802(sM0001, M0717);
                str = dss64;
                if (!JudgeFunction.StrEquals(M7642, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "39");
                    sMs.Append(PF.SetXmlNode("M7642", AScript, str));
                }

                string M7643 = PF.GetXmlNode(doc, "M7643");//联系电话
                // Presence only, like M7625.
                if (M7643.Trim().Equals(""))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "40");
                    sMs.Append(PF.SetXmlNode("M7643", AScript, ""));
                }

                string M7644 = PF.GetXmlNode(doc, "M7644").Trim();
                // Reuses the own-company A0413 value that is already part of the M7612 expected
                // address.
                str = dss23;
                if (!JudgeFunction.StrEquals(M7644, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "41");
                    sMs.Append(PF.SetXmlNode("M7644", AScript, str));
                }

                string dss72 = PF.GetXmlNode(doc, "M7645").Trim();
                // Despite its name, M0414 holds the own company's A0414 column, not a form or
                // contract field.
                string M0414 = dsCom.Tables[0].Rows[0]["A0414"].ToString();
                str = M0414;
                if (!JudgeFunction.StrEquals(dss72, str))
                {
                    ScoresDst -= 1;
                    AScript = PF.GetMsgStr("M76", "42");
                    sMs.Append(PF.SetXmlNode("M7645", AScript, str));
                }
                // There are 31 checks, and each deducts at most one point except M7612, whose
                // deduction is 1 - result. Three full deductions give 28 / 31 * 100 ≈ 90.32.
                // Against a pass rate of 50, 16 remaining points (≈51.6) pass and 15 (≈48.4) fail.
                // ScoresDst is set only by its initializer, so a reused instance starts from the
                // previous call's remaining points.
                Scores = (ScoresDst / ScoresAll) * 100;
                if (sArray[0] == "0")
                {
                    if (Scores < Degree)
                    {
                        sArray[0] = "1";
                    }
                    else
                    {
                        sArray[0] = "0";
                    }
                }
                // Stored without rounding, formatted by double.ToString() with the current
                // culture.
                sArray[2] = Scores.ToString();
            }
            catch (Exception exp)
            {
                // Items appended before the exception stay in the result XML, followed by the
                // nopass item, while slot 2 keeps "0".
                sArray[0] = "1";
                LogManager.Instance.Write(LogLevel.Error, exp);
            }

            // The closing item always has the id "pass"; only its type and message tell a pass
            // from a nopass.
            if (sArray[0] == "0")
            {
                sMs.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
            }
            else
            {
                sMs.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
            }
            sMs.Append("</r>");
            sArray[1] = sMs.ToString();
            return sArray;
        }
        #endregion
    }
}
