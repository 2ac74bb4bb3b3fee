/*
 * Grades one filled-in M31 document against the business record, the contract XML and company
 * records, and returns a pass flag, an XML list of findings and a percentage score. CheckDocX
 * takes the form from its argument, or loads the stored copy using the two keys given to the
 * constructor. It then runs a fixed sequence of field checks. Each failed check appends an item
 * through SetXmlNode, clears bPass and usually lowers ScoresDst. Sections that do not apply lower
 * ScoresAll and ScoresDst together, so they drop out of the ratio. The score fields live on the
 * instance and are never reset, so a second call starts from the values the first one left.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.Utility;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
  /// <summary>
  /// Grades one M31 document per CheckDocX call, using the keys held in sM0001 and sM0002; the
  /// instance keeps score state between calls.
  /// </summary>
  public class CheckDocM31
  {
    /// <summary>
    /// 定义变量
    /// </summary>
    DataSet ds;
    /// <summary>
    /// Both keys are passed unchanged to every data lookup in CheckDocX; the parameterless
    /// constructor leaves them at "" and "0".
    /// </summary>
    string sM0001 = "", sM0002 = "0";
    /// <summary>
    /// CheckDocX overwrites Degree with the configured pass rate. ScoresAll is the denominator and
    /// ScoresDst the numerator, and Scores becomes ScoresDst / ScoresAll * 100. For example, one
    /// full-point failure with nothing excluded gives 40 / 41 * 100 ≈ 97.56.
    /// </summary>
    double Degree = 50, ScoresAll = 41, ScoresDst = 41, Scores = 0;
    /// <summary>
    /// Used only when CheckDocX receives an empty string and must load the stored document itself.
    /// </summary>
    PZ_Operation Pz_ope = new PZ_Operation();
    /// <summary>
    /// Holds the parsed form after CheckDocX runs; it is public, so callers can read the graded XML
    /// afterwards.
    /// </summary>
    public XmlDocument doc = new XmlDocument();
    /// <summary>
    /// Holds the contract XML loaded at the start of CheckDocX; most expected values come from
    /// here.
    /// </summary>
    public XmlDocument docM07 = new XmlDocument();

    /// <summary>
    /// 无参数的构造函数
    /// </summary>
    public CheckDocM31()
    { }
    /// <summary>
    /// 带参数的构造函数
    /// </summary>
    /// <param name="M0001"></param>
    /// <param name="M0002"></param>
    public CheckDocM31(string M0001, string M0002)
    {
      // Stored without validation; they are only consumed by the lookups in CheckDocX.
      sM0001 = M0001;
      sM0002 = M0002;
    }
    /// <summary>
    /// 校验单据内容，返回校验结果
    /// </summary>
    /// <param name="AnXML"></param>
    public string[] CheckDocX(string AnXML)
    {
      // Holds the latest ratio from JudgeFunction.StringAnalyser; the code treats any value below
      // 1 as a mismatch.
      double StringSimilar = 1;
      // Reused as a counter for one-of-N checkbox groups, and as a mismatch flag in the price-term
      // and beneficiary checks.
      int nCount = 0;
      // anmessageM31 receives the message text for the current finding. AnXML1 first holds the raw
      // form XML and is later reused for the ship-date day difference. AnXML2 holds the expected
      // value that is shown with a finding.
      string anmessageM31 = "", AnXML1 = "";
      string AnXML2 = "";
      // Set to false by most findings; together with temp[0] it decides whether the closing item
      // says pass or nopass.
      bool bPass = true;
      PublicFunction func = new PublicFunction();
      // These lookups run before the try block, so an exception here reaches the caller instead of
      // being logged and turned into a failed result.
      DataSet dsCompanyInfo = func.GetCompanyInfo(sM0001);
      // The threshold, in percent, that Scores is compared against at the end.
      Degree = func.GetDocPassRate("31");
      // The business number taken from the two keys selects both the business data and the
      // contract that the checks compare against.
      string strBCIMPM0018 = func.GetBusinessNo(sM0001, sM0002);
      //业务委托内容
      DataSet dsBCINFO = func.GetBusinessData(sM0001, strBCIMPM0018);
      //合同内容
      docM07.LoadXml(func.GetContractInfo(sM0001, strBCIMPM0018));

      // Findings are appended as items under one <r> root, which is closed after the pass/nopass
      // item.
      StringBuilder errMsg = new StringBuilder();
      errMsg.Append("<r>");
      // temp[0] = "1" marks failure, temp[1] receives the findings XML, and temp[2] receives the
      // score text; the defaults mean no failure yet and a score of "0".
      string[] temp = new string[3];
      temp[0] = "0";
      temp[1] = "";
      temp[2] = "0";
      try
      {
        // An empty argument means the stored document is graded; any other value is graded as
        // given.
        if (AnXML == "")
        {
          ds = Pz_ope.LoadDoc(sM0001, sM0002);
          // If the column holds nothing, ToString yields "". AnXML1 then stays "", LoadXml throws,
          // and the catch marks the result as failed.
          if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
          {
            // The stored form is kept as bytes and decoded as UTF-8 before parsing.
            byte[] tmpByte = (byte[])ds.Tables[0].Rows[0]["M0018"];
            AnXML1 = System.Text.Encoding.UTF8.GetString(tmpByte);
          }
        }
        else
        {
          AnXML1 = AnXML;
        }
        // Malformed XML throws here; the catch sets temp[0] to "1", and the score stays "0".
        doc.LoadXml(AnXML1);
        #region 开始对装船通知单的内容进行校验
        #region M31 1-收货人
        //收货人校验
        string M3107 = func.GetXmlNode(doc, "M3107");
        // The importer key sits in business-data column M0133. Its company record's A0408 value is
        // the text M3107 must equal.
        string M0013 = dsBCINFO.Tables[0].Rows[0]["M0133"].ToString();
        DataSet importerInfo = func.GetCompanyInfo(M0013);
        string importer = importerInfo.Tables[0].Rows[0]["A0408"].ToString();
        AnXML2 = importer;
        if (!JudgeFunction.StrEquals(M3107, AnXML2))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "1");
          errMsg.Append(func.SetXmlNode("M3107", anmessageM31, AnXML2));
          bPass = false;
        }
        #endregion

        #region M31 3-合同留单日期
        //合同留单日期（出单结关）需要大于系统仿真时间，还需要大于合同日期
        string M3108 = func.GetXmlNode(doc, "M3108");
        // M3108 must parse as a date, must not be later than the simulation clock (message 3) and
        // must not be earlier than the contract date M0711 (message 4). At most one of these
        // messages is produced.
        if (JudgeFunction.StrIsDate(M3108))
        {
          // The contract date is compared only when M3108 is not later than the clock, because the
          // two checks sit on separate branches.
          DateTime clkDate = SimClock.Instance.CurrentSimTime;
          DateTime M3108Date = JudgeFunction.StrToDateTime(M3108);
          if (M3108Date > clkDate)
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "3");
            errMsg.Append(func.SetXmlNode("M3108", anmessageM31, ""));
            bPass = false;
          }
          else
          {
            string M0711 = func.GetXmlNode(docM07, "M0711");
            if (JudgeFunction.StrIsDate(M0711))
            {
              DateTime M0711Date = JudgeFunction.StrToDateTime(M0711);
              if (M3108Date < M0711Date)
              {
                ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "4");
                errMsg.Append(func.SetXmlNode("M3108", anmessageM31, ""));
                bPass = false;
              }
            }
          }
        }
        else
        {
          // An unparsable M3108 gets message 2 and costs one point.
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "2");
          errMsg.Append(func.SetXmlNode("M3108", anmessageM31, ""));
        }

        #endregion
        #region M31 5-留单类型检查
        //留单类型检查
        string M3109 = func.GetXmlNode(doc, "M3109");
        // Exactly one of the four boxes must hold "1": none gives message 5, and two or more give
        // message 61. Only the exact text "1" counts as checked.
        string M3110 = func.GetXmlNode(doc, "M3110");
        string M3111 = func.GetXmlNode(doc, "M3111");
        string M3112 = func.GetXmlNode(doc, "M3112");
        nCount = 0;
        if (M3109 == "1") { nCount++; }
        if (M3110 == "1") { nCount++; }
        if (M3111 == "1") { nCount++; }
        if (M3112 == "1") { nCount++; }
        if (nCount == 0)
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "5");
          errMsg.Append(func.SetXmlNode("M3109", anmessageM31, ""));
          bPass = false;
        }
        else if (nCount != 1)
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "61");
          errMsg.Append(func.SetXmlNode("M3109", anmessageM31, ""));
          bPass = false;
        }
        #endregion
        #region M31 6-船期
        //船期校验
        string M3113 = func.GetXmlNode(doc, "M3113").Trim();
        // Keeps the trimmed raw text unless it has 8 characters; the loading-date check later
        // reuses this value.
        string M3113Date = M3113;
        if (M3113.Length == 8)
        {
          // Turns yyyyMMdd into yyyy-MM-dd by splitting 4 + 2 + 2 characters. Eight characters
          // that are not a valid date fall to message 6.
          M3113Date = string.Format("{0}-{1}-{2}", M3113.Substring(0, 4), M3113.Substring(4, 2), M3113.Substring(6, 2));
          if (JudgeFunction.StrIsDate(M3113Date))
          {
            DateTime datM3113 = Convert.ToDateTime(M3113Date);
            DateTime datClock = Convert.ToDateTime(SimClock.Instance.CurrentSimTime);
            // TimeSpan.Days counts whole days and truncates toward zero. A ship date 3 days 20
            // hours after the clock gives 3, which is below 4 and yields message 7; dates before
            // the clock give negative values and fail too. The ship-date findings leave ScoresDst
            // unchanged.
            TimeSpan datSub = datM3113.Subtract(datClock);
            AnXML1 = datSub.Days.ToString();
            if (int.Parse(AnXML1) < 4)
            {
              bPass = false;
              anmessageM31 = func.GetMsgStr("M31", "7");
              errMsg.Append(func.SetXmlNode("M3113", anmessageM31, ""));
            }
          }
          else
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "6");
            errMsg.Append(func.SetXmlNode("M3113", anmessageM31, ""));
          }
        }
        else
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "6");
          errMsg.Append(func.SetXmlNode("M3113", anmessageM31, ""));
        }
        #endregion
        #region M31 7-装运船名
        //装运船名校验
        string M3190 = func.GetXmlNode(doc, "M3190");
        // A blank or whitespace-only vessel name is rejected.
        if (M3190.Trim() == "")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "8");
          errMsg.Append(func.SetXmlNode("M3190", anmessageM31, ""));
          bPass = false;
        }
        #endregion
        #region M31 8-可转船
        // bMsg is declared here but only filled in the goods-description section.
        string bMsg = "";
        string M3114 = func.GetXmlNode(doc, "M3114");
        string companyName = dsCompanyInfo.Tables[0].Rows[0]["A0408"].ToString();
        string companyAddr = dsCompanyInfo.Tables[0].Rows[0]["A0410"].ToString();
        // The expected text is the company's own name, a space, then its address. The deduction is
        // partial: a similarity of 0.75 costs 0.25 of a point.
        AnXML2 = string.Format("{0} {1}", companyName, companyAddr);
        StringSimilar = JudgeFunction.StringAnalyser(AnXML2, M3114);
        if (StringSimilar < 1)
        {
          ScoresDst = (double)(ScoresDst - (1 - StringSimilar));
          anmessageM31 = func.GetMsgStr("M31", "9");
          errMsg.Append(func.SetXmlNode("M3114", anmessageM31, AnXML2));
          bPass = false;
        }
        #endregion
        #region M31 9-分批校验
        // The expected text joins contract fields M0707 and M0708 with a space, and the deduction
        // is partial, as for M3114.
        string M3115 = func.GetXmlNode(doc, "M3115");
        string M0707 = func.GetXmlNode(docM07, "M0707");
        string M0708 = func.GetXmlNode(docM07, "M0708");
        AnXML2 = string.Format("{0} {1}", M0707, M0708);
        StringSimilar = JudgeFunction.StringAnalyser(AnXML2, M3115);
        if (StringSimilar < 1)
        {
          ScoresDst = (double)(ScoresDst - (1 - StringSimilar));
          anmessageM31 = func.GetMsgStr("M31", "10");
          errMsg.Append(func.SetXmlNode("M3115", anmessageM31, AnXML2));
          bPass = false;

        }
        #endregion


        #region M31 10-通知人
        //通知人校验
        string M3116 = func.GetXmlNode(doc, "M3116");
        // The notify party's company key comes from column M0132. Unlike the two checks above, any
        // similarity below 1 costs a full point.
        string M0013_1 = dsBCINFO.Tables[0].Rows[0]["M0132"].ToString();
        DataSet notifyInfo = func.GetCompanyInfo(M0013_1);
        string notifyCompanyName = notifyInfo.Tables[0].Rows[0]["A0408"].ToString();
        string notifyCompanyAddr = notifyInfo.Tables[0].Rows[0]["A0410"].ToString();
        AnXML2 = string.Format("{0} {1}", notifyCompanyName, notifyCompanyAddr);
        StringSimilar = JudgeFunction.StringAnalyser(AnXML2, M3116);
        if (StringSimilar < 1)
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "11");
          errMsg.Append(func.SetXmlNode("M3116", anmessageM31, AnXML2));
          bPass = false;
        }
        #endregion
        #region M31 11-收货人
        //收货人校验
        string M3117 = func.GetXmlNode(doc, "M3117");
        // M3117 is compared with contract field M0717 through StrEquals.
        string M0717 = func.GetXmlNode(docM07, "M0717");
        AnXML2 = M0717;
        if (!JudgeFunction.StrEquals(M3117, AnXML2))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "12");

          errMsg.Append(func.SetXmlNode("M3117", anmessageM31, AnXML2));
          bPass = false;
        }
        #endregion
        #region M31 12-货物描述
        string M3118 = func.GetXmlNode(doc, "M3118");
        string M3119 = func.GetXmlNode(doc, "M3119");
        string M0718 = func.GetXmlNode(docM07, "M0718");
        string temp1 = func.GetXmlNode(docM07, "M0719");
        AnXML2 = M0718;
        // M3118 must parse as a number and equal contract field M0718 numerically. A non-numeric
        // M3118 gets the same message 13.
        if (JudgeFunction.StrIsDouble(M3118))
        {
          double hy = 0;
          double hx = 1;
          hy = JudgeFunction.StrToDouble(M3118);
          hx = JudgeFunction.StrToDouble(AnXML2);
          if (hy != hx)
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "13");
            errMsg.Append(func.SetXmlNode("M3118", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "13");
          errMsg.Append(func.SetXmlNode("M3118", anmessageM31, AnXML2));
          bPass = false;
        }
        // M3119 must equal contract field M0719 exactly after trimming; this is a case-sensitive
        // == comparison.
        if (M3119.Trim() != temp1.Trim())
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "14");
          errMsg.Append(func.SetXmlNode("M3119", anmessageM31, ""));
          bPass = false;
        }
        #endregion

        #region M3120M3121
        // Each pair needs exactly one "1": M3120/M3121 gives message 15 when neither is set and 62
        // when both are; M3122/M3123 gives 16 and 63 the same way.
        string M3120 = func.GetXmlNode(doc, "M3120");
        string M3121 = func.GetXmlNode(doc, "M3121");
        string M3122 = func.GetXmlNode(doc, "M3122");
        string M3123 = func.GetXmlNode(doc, "M3123");
        if ((M3120 != "1") && (M3121 != "1"))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "15");
          errMsg.Append(func.SetXmlNode("M3120", anmessageM31, ""));
          bPass = false;
        }
        else if (M3120 == "1" && M3121 == "1")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "62");
          errMsg.Append(func.SetXmlNode("M3120", anmessageM31, ""));
          bPass = false;
        }




        if ((M3122 != "1") && (M3123 != "1"))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "16");
          errMsg.Append(func.SetXmlNode("M3122", anmessageM31, ""));
          bPass = false;
        }
        else if (M3122 == "1" && M3123 == "1")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "63");
          errMsg.Append(func.SetXmlNode("M3122", anmessageM31, ""));
          bPass = false;
        }
        #endregion

        #region M31 17-装运港
        //装运港1,装运港2
        string M3125 = func.GetXmlNode(doc, "M3125");
        // Full-width commas become ASCII commas, and the first two parts are trimmed and rejoined,
        // so "Shanghai， China" becomes "Shanghai,China". Parts after the second are dropped, and a
        // value without a comma is compared untrimmed.
        M3125 = M3125.Replace("，", ",");
        string[] tmpArr = M3125.Split(',');
        if (tmpArr.Length > 1)
        {
          M3125 = tmpArr[0].Trim() + "," + tmpArr[1].Trim();
        }
        string M0722 = func.GetXmlNode(docM07, "M0722");
        string temp2 = "";
        // The contract port maps to "port,country". Matching is case-sensitive, and a port not
        // listed leaves the expected value as "".
        switch (M0722)
        {
          case "Capetown":
            temp2 = "Capetown,South Africa";
            break;
          case "Liverpool":
            temp2 = "Liverpool,UK";
            break;
          case "Melbourne":
            temp2 = "Melbourne,Australia";
            break;
          case "Hamburg":
            temp2 = "Hamburg,Germany";
            break;
          case "New York":
            temp2 = "New York,America";
            break;
          case "Nagoya":
            temp2 = "Nagoya,Japan";
            break;
          case "Rio De Janeiro":
            temp2 = "Rio De Janeiro,Brazil";
            break;
          case "Santiagos":
            temp2 = "Santiagos,Cuba";
            break;
          case "Shanghai":
            temp2 = "Shanghai,China";
            break;
          case "St.Petersburg":
            temp2 = "St.Petersburg,Russia";
            break;
        }
        AnXML2 = temp2;
        if (!JudgeFunction.StrEquals(M3125, AnXML2))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "17");
          errMsg.Append(func.SetXmlNode("M3125", anmessageM31, AnXML2));
          bPass = false;
        }
        #endregion
        #region M31 18-装运日期
        // Loading-date findings set temp[0] to "1" directly, so they fail the document whatever
        // the score; they do not change ScoresDst.
        string M3126 = func.GetXmlNode(doc, "M3126").Trim();
        if (M3126.Length == 8)
        {
          M3126 = M3126.Substring(0, 4) + "-" + M3126.Substring(4, 2) + "-" + M3126.Substring(6, 2);
          if (JudgeFunction.StrIsDate(M3126))
          {
            // The loading date may not be earlier than M3108; M3108 is the raw form text and is
            // only used if StrIsDate accepts it.
            if (JudgeFunction.StrIsDate(M3108))
            {
              DateTime dat1 = JudgeFunction.StrToDateTime(M3126);
              DateTime dat2 = JudgeFunction.StrToDateTime(M3108);
              if (dat1 < dat2)
              {
                anmessageM31 = func.GetMsgStr("M31", "19");
                errMsg.Append(func.SetXmlNode("M3126", anmessageM31, ""));
                bPass = false;
                temp[0] = "1";
              }

            }

            // The loading date may not be later than the ship date. M3113Date is the reformatted
            // ship date, or the raw trimmed text when that was not 8 characters.
            if (JudgeFunction.StrIsDate(M3113Date))
            {

              DateTime dat3 = JudgeFunction.StrToDateTime(M3126);
              DateTime dat4 = JudgeFunction.StrToDateTime(M3113Date);
              if (dat3 > dat4)
              {
                anmessageM31 = func.GetMsgStr("M31", "20");
                errMsg.Append(func.SetXmlNode("M3126", anmessageM31, ""));
                bPass = false;
                temp[0] = "1";
              }
            }
          }
          else
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "18");
            errMsg.Append(func.SetXmlNode("M3126", anmessageM31, ""));
            temp[0] = "1";
          }
        }
        else
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "18");
          errMsg.Append(func.SetXmlNode("M3126", anmessageM31, ""));
          temp[0] = "1";
        }
        #endregion

        #region M31 19-目的港
        //目的港1,目的港2
        string M3127 = func.GetXmlNode(doc, "M3127");
        // Destination port gets the same comma normalisation and two-part rejoin as the port of
        // loading above.
        M3127 = M3127.Replace("，", ",");
        tmpArr = M3127.Split(',');
        if (tmpArr.Length > 1)
        {
          M3127 = tmpArr[0].Trim() + "," + tmpArr[1].Trim();
        }
        string M0723 = func.GetXmlNode(docM07, "M0723");
        string temp3 = "";
        // Same mapping as for the port of loading, applied to contract field M0723.
        switch (M0723)
        {
          case "Capetown":
            temp3 = "Capetown,South Africa";
            break;
          case "Liverpool":
            temp3 = "Liverpool,UK";
            break;
          case "Melbourne":
            temp3 = "Melbourne,Australia";
            break;
          case "Hamburg":
            temp3 = "Hamburg,Germany";
            break;
          case "New York":
            temp3 = "New York,America";
            break;
          case "Nagoya":
            temp3 = "Nagoya,Japan";
            break;
          case "Rio De Janeiro":
            temp3 = "Rio De Janeiro,Brazil";
            break;
          case "Santiagos":
            temp3 = "Santiagos,Cuba";
            break;
          case "Shanghai":
            temp3 = "Shanghai,China";
            break;
          case "St.Petersburg":
            temp3 = "St.Petersburg,Russia";
            break;
        }
        AnXML2 = temp3;
        if (!JudgeFunction.StrEquals(M3127, AnXML2))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "21");
          errMsg.Append(func.SetXmlNode("M3127", anmessageM31, AnXML2));
          bPass = false;

        }
        #endregion
        #region M31 20-价格条件
        string M3137 = func.GetXmlNode(doc, "M3137");
        string M3138 = func.GetXmlNode(doc, "M3138");
        string M3139 = func.GetXmlNode(doc, "M3139");
        string M3140 = func.GetXmlNode(doc, "M3140");
        // The contract price term is upper-cased. Each term must match its own box: FOB to M3137,
        // CFR to M3138, CIF to M3139, and CIP, FCA or CPT to M3140. The other three boxes must
        // read exactly "0", so blanks count as a mismatch. Terms outside these six pass once any
        // box is "1".
        string M0712 = func.GetXmlNode(docM07, "M0712").ToUpper();
        if ((M3137 != "1") && (M3138 != "1") && (M3139 != "1") && (M3140 != "1"))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "22");
          errMsg.Append(func.SetXmlNode("M3137", anmessageM31, AnXML2));
          bPass = false;
        }
        else
        {
          nCount = 0;
          if (M0712 == "FOB")
          {
            if (!((M3137 == "1") && (M3138 == "0") && (M3139 == "0") && (M3140 == "0")))
            { nCount = 1; }
          }
          if (M0712 == "CFR")
          {
            if (!((M3137 == "0") && (M3138 == "1") && (M3139 == "0") && (M3140 == "0")))
            { nCount = 1; }
          }
          if (M0712 == "CIF")
          {
            if (!((M3137 == "0") && (M3138 == "0") && (M3139 == "1") && (M3140 == "0")))
            { nCount = 1; }
          }
          if ((M0712 == "CIP") || (M0712 == "FCA") || (M0712 == "CPT"))
          {
            if (!((M3137 == "0") && (M3138 == "0") && (M3139 == "0") && (M3140 == "1")))
            { nCount = 1; }
          }
          if (nCount == 1)
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "23");
            errMsg.Append(func.SetXmlNode("M3137", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        // With M3140 checked and one of the three terms in the contract, M3187 must equal the term
        // text exactly. If M3140 is not checked, this point leaves the scoring.
        if (M3140 == "1")
        {
          string M3187 = func.GetXmlNode(doc, "M3187");
          if ((M0712 == "CIP" || M0712 == "FCA" || M0712 == "CPT") && (M3187.Trim() != M0712))
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "24");
            errMsg.Append(func.SetXmlNode("M3187", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          // Lowering both totals removes the point rather than failing it; nothing else excluded,
          // 41 / 41 becomes 40 / 40, still 100.
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }
        #endregion
        #region M31 22-其他条件
        //其他条件
        string M3124 = func.GetXmlNode(doc, "M3124");
        // A blank other-conditions field costs one point.
        if (M3124.Trim() == "")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "25");
          errMsg.Append(func.SetXmlNode("M3124", anmessageM31, ""));
          bPass = false;
        }
        #endregion
        #region M31 23-费用
        //费用
        string M3128 = func.GetXmlNode(doc, "M3128");
        // Exactly one fee box M3128–M3131 must be "1"; none gives message 26, several give 64.
        // Fee-section findings set temp[0] to "1" and do not change ScoresDst.
        string M3129 = func.GetXmlNode(doc, "M3129");
        string M3130 = func.GetXmlNode(doc, "M3130");
        string M3131 = func.GetXmlNode(doc, "M3131");
        nCount = 0;
        if (M3128 == "1")
        {
          nCount++;
        }
        if (M3129 == "1")
        {
          nCount++;
        }
        if (M3130 == "1")
        {
          nCount++;
        }
        if (M3131 == "1")
        {
          nCount++;
        }
        if (nCount == 0)
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "26");
          errMsg.Append(func.SetXmlNode("M3128", anmessageM31, ""));
          temp[0] = "1";
        }
        else if (nCount != 1)
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "64");
          errMsg.Append(func.SetXmlNode("M3128", anmessageM31, ""));
          temp[0] = "1";
        }

        // AnXML2 now holds the contract code M07201 for all the remaining fee checks. Code "1"
        // forbids M3129 and M3131 (message 70); any other code forbids M3128 (message 71).
        AnXML2 = func.GetXmlNode(docM07, "M07201");
        if (AnXML2 == "1")
        {
          if ((M3129 == "1") || (M3131 == "1"))
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "70");
            errMsg.Append(func.SetXmlNode("M3128", anmessageM31, ""));
            temp[0] = "1";
          }
        }
        else if (M3128 == "1")
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "71");
          errMsg.Append(func.SetXmlNode("M3128", anmessageM31, ""));
          temp[0] = "1";
        }
        // With M3131 checked, M3132 must be non-blank. A contract code from 2 to 5 also requires
        // M3132 to hold the same code; other codes impose no value.
        if (M3131 == "1")
        {
          string M3132 = func.GetXmlNode(doc, "M3132");
          if (M3132.Trim() == "")
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "27");
            errMsg.Append(func.SetXmlNode("M3132", anmessageM31, ""));
            temp[0] = "1";
          }
          if ((AnXML2 == "2" && M3132 != "2") || (AnXML2 == "3" && M3132 != "3") || (AnXML2 == "4" && M3132 != "4")
            || (AnXML2 == "5" && M3132 != "5"))
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "72");
            errMsg.Append(func.SetXmlNode("M3132", anmessageM31, ""));
            temp[0] = "1";
          }
        }

        // M3133 may not be combined with M3131 (message 28), but is required when M3129 (message
        // 66) or M3130 (message 69) is checked.
        string M3133 = func.GetXmlNode(doc, "M3133");
        if (M3131 == "1" && M3133 == "1")
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "28");
          errMsg.Append(func.SetXmlNode("M3133", anmessageM31, ""));
          temp[0] = "1";
        }
        if (M3129 == "1" && M3133 != "1")
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "66");
          errMsg.Append(func.SetXmlNode("M3133", anmessageM31, ""));
          temp[0] = "1";
        }
        if (M3130 == "1" && M3133 != "1")
        {
          bPass = false;
          anmessageM31 = func.GetMsgStr("M31", "69");
          errMsg.Append(func.SetXmlNode("M3133", anmessageM31, ""));
          temp[0] = "1";
        }
        // When M3133 is checked, M3134 must be numerically 100; the finding shows "100" as the
        // expected answer.
        if (M3133 == "1")
        {
          string M3134 = func.GetXmlNode(doc, "M3134");
          if (JudgeFunction.StrToDouble(M3134) != 100)
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "29");
            errMsg.Append(func.SetXmlNode("M3134", anmessageM31, "100"));
            temp[0] = "1";
          }
        }

        // M3135 must be filled in. M3128 requires "1". M3129 requires a value from 2 to 5 that
        // matches a contract code in that range. M3130 requires a match with any contract code
        // from 1 to 5. Findings can stack: with M3129 checked, M3135 "1" and contract code "3",
        // both 67 and 74 are added.
        if (M3133 == "1")
        {
          string M3135 = func.GetXmlNode(doc, "M3135").Trim();

          if (M3135 == "")
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "68");
            errMsg.Append(func.SetXmlNode("M3135", anmessageM31, ""));
            temp[0] = "1";
          }
          if (M3128 == "1" && M3135 != "1")
          {
            bPass = false;
            anmessageM31 = func.GetMsgStr("M31", "30");
            errMsg.Append(func.SetXmlNode("M3135", anmessageM31, ""));
            temp[0] = "1";
          }
          if (M3129 == "1")
          {
            if ((M3135 != "2") && (M3135 != "3") && (M3135 != "4") && (M3135 != "5"))
            {
              bPass = false;
              anmessageM31 = func.GetMsgStr("M31", "67");
              errMsg.Append(func.SetXmlNode("M3135", anmessageM31, ""));
              temp[0] = "1";
            }
            if ((AnXML2 == "2" && M3135 != "2") || (AnXML2 == "3" && M3135 != "3") || (AnXML2 == "4" && M3135 != "4")
              || (AnXML2 == "5" && M3135 != "5"))
            {
              bPass = false;
              anmessageM31 = func.GetMsgStr("M31", "74");
              errMsg.Append(func.SetXmlNode("M3135", anmessageM31, ""));
              temp[0] = "1";
            }
          }
          if (M3130 == "1")
          {
            if ((AnXML2 == "1" && M3135 != "1") || (AnXML2 == "2" && M3135 != "2") || (AnXML2 == "3" && M3135 != "3") || (AnXML2 == "4" && M3135 != "4")
              || (AnXML2 == "5" && M3135 != "5"))
            {
              bPass = false;
              anmessageM31 = func.GetMsgStr("M31", "74");
              errMsg.Append(func.SetXmlNode("M3135", anmessageM31, ""));
              temp[0] = "1";
            }
          }
        }
        // M3136 is required when M3133 is checked; otherwise its point is excluded from both
        // totals.
        if (M3133 == "1")
        {
          string M3136 = func.GetXmlNode(doc, "M3136");
          if (M3136.Trim() == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "31");
            errMsg.Append(func.SetXmlNode("M3136", anmessageM31, ""));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }
        #endregion
        #region M31 24-装运唛头
        string M3141 = func.GetXmlNode(doc, "M3141");
        // Only the exact value "1" satisfies the shipping-marks check.
        if (M3141 != "1")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "32");
          errMsg.Append(func.SetXmlNode("M3141", anmessageM31, ""));
          bPass = false;
        }
        #endregion
        #region M31 25-发票提交要求
        //发票提交要求
        string M0783 = func.GetXmlNode(docM07, "M0783").Trim();
        // The form values are trimmed before the comparisons. M3144 is read here, so it also gates
        // case 3 of the loop and the later insurance checks.
        string M3191 = func.GetXmlNode(doc, "M3191").Trim();
        string M3150 = func.GetXmlNode(doc, "M3150").Trim();
        string M3144 = func.GetXmlNode(doc, "M3144").Trim();
        string M3192 = func.GetXmlNode(doc, "M3192").Trim();
        string M3162 = func.GetXmlNode(doc, "M3162").Trim();
        string M3146 = func.GetXmlNode(doc, "M3146").Trim();
        string M3167 = func.GetXmlNode(doc, "M3167").Trim();
        string M3194 = func.GetXmlNode(doc, "M3194").Trim();
        string M3147 = func.GetXmlNode(doc, "M3147").Trim();
        string M3195 = func.GetXmlNode(doc, "M3195").Trim();
        string M3169 = func.GetXmlNode(doc, "M3169").Trim();
        string M3148 = func.GetXmlNode(doc, "M3148").Trim();
        string M3196 = func.GetXmlNode(doc, "M3196").Trim();
        string M3172 = func.GetXmlNode(doc, "M3172").Trim();
        string M3197 = func.GetXmlNode(doc, "M3197").Trim();
        string M3198 = func.GetXmlNode(doc, "M3198").Trim();
        string M3199 = func.GetXmlNode(doc, "M3199").Trim();
        string M31100 = func.GetXmlNode(doc, "M31100").Trim();
        string M31101 = func.GetXmlNode(doc, "M31101").Trim();
        string M31102 = func.GetXmlNode(doc, "M31102").Trim();
        string M31103 = func.GetXmlNode(doc, "M31103").Trim();
        string M31104 = func.GetXmlNode(doc, "M31104").Trim();
        string M31105 = func.GetXmlNode(doc, "M31105").Trim();
        string M3193 = func.GetXmlNode(doc, "M3193").Trim();
        string M3166 = func.GetXmlNode(doc, "M3166").Trim();



        // An empty contract string M0783 skips this whole block, with no finding and no score
        // change.
        if (M0783 != "")
        {
          // Indices 0 to 10 are read, so M0783 needs at least 11 ';'-separated segments. Each
          // segment used needs at least three ','-separated parts. Shorter input throws, and the
          // catch fails the document with score "0". Segments 1 and 2 match no case and are
          // ignored.
          string[] tmpCondition = M0783.Split(';');
          for (int i = 0; i < 11; i++)
          {
            string[] arrTmp = tmpCondition[i].Split(',');
            switch (i)
            {
              // Blank form values become "0" before the comparison, so a contract part of "0"
              // accepts an empty field.
              case 0:
                if (M3191 == "")
                  M3191 = "0";
                if (!JudgeFunction.StrEquals(M3191, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "85");
                  errMsg.Append(func.SetXmlNode("M3191", anmessageM31, ""));
                  bPass = false;
                }
                if (M3150 == "")
                  M3150 = "0";
                if (!JudgeFunction.StrEquals(M3150, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "76");
                  errMsg.Append(func.SetXmlNode("M3150", anmessageM31, ""));
                  bPass = false;
                }
                break;
              // Segment 3 is compared only when insurance box M3144 is "1". Otherwise one point is
              // excluded from both totals, although the segment has two comparisons.
              case 3:
                if (M3144 == "1")
                {
                  if (M3192 == "")
                    M3192 = "0";
                  if (!JudgeFunction.StrEquals(M3192, arrTmp[1]))
                  {
                    ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "86");
                    errMsg.Append(func.SetXmlNode("M3192", anmessageM31, ""));
                    bPass = false;
                  }

                  if (M3162 == "")
                    M3162 = "0";
                  if (!JudgeFunction.StrEquals(M3162, arrTmp[2]))
                  {
                    ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "43");
                    errMsg.Append(func.SetXmlNode("M3162", anmessageM31, ""));
                    bPass = false;
                  }
                }
                else
                {
                  ScoresAll = (double)(ScoresAll - 1);
                  ScoresDst = (double)(ScoresDst - 1);
                }
                break;
              case 4:
                if (M3193 == "")
                  M3193 = "0";
                if (!JudgeFunction.StrEquals(M3193, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "87");
                  errMsg.Append(func.SetXmlNode("M3193", anmessageM31, ""));
                  bPass = false;
                }
                if (M3166 == "")
                  M3166 = "0";
                if (!JudgeFunction.StrEquals(M3166, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "48");
                  errMsg.Append(func.SetXmlNode("M3166", anmessageM31, ""));
                  bPass = false;
                }
                break;
              // In cases 5 to 10, part 0 is compared with ==. There is no blank-to-"0"
              // substitution here, so a blank form value fails unless the contract part is also
              // empty.
              case 5:
                if (M3146 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "77");
                  bPass = false;
                  errMsg.Append(func.SetXmlNode("M3146", anmessageM31, ""));
                }
                if (M3194 == "")
                  M3194 = "0";
                if (!JudgeFunction.StrEquals(M3194, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "88");
                  errMsg.Append(func.SetXmlNode("M3194", anmessageM31, ""));
                  bPass = false;
                }
                if (M3167 == "")
                  M3167 = "0";
                if (!JudgeFunction.StrEquals(M3167, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "49");
                  errMsg.Append(func.SetXmlNode("M3167", anmessageM31, ""));
                  bPass = false;
                }
                break;
              case 6:
                if (M3147 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "78");
                  errMsg.Append(func.SetXmlNode("M3147", anmessageM31, ""));
                  bPass = false;
                }
                if (M3195 == "")
                  M3195 = "0";
                if (!JudgeFunction.StrEquals(M3195, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "89");
                  errMsg.Append(func.SetXmlNode("M3195", anmessageM31, ""));
                  bPass = false;
                }
                if (M3169 == "")
                  M3169 = "0";
                if (!JudgeFunction.StrEquals(M3169, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "51");
                  errMsg.Append(func.SetXmlNode("M3169", anmessageM31, ""));
                  bPass = false;
                }
                break;
              case 7:
                if (M3197 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "81");
                  errMsg.Append(func.SetXmlNode("M3197", anmessageM31, ""));
                  bPass = false;
                }
                if (M3198 == "")
                  M3198 = "0";
                if (!JudgeFunction.StrEquals(M3198, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "82");
                  errMsg.Append(func.SetXmlNode("M3198", anmessageM31, ""));
                  bPass = false;
                }
                if (M3199 == "")
                  M3199 = "0";
                if (!JudgeFunction.StrEquals(M3199, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "83");
                  errMsg.Append(func.SetXmlNode("M3199", anmessageM31, ""));
                  bPass = false;
                }
                break;
              case 8:
                if (M31100 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "84");
                  errMsg.Append(func.SetXmlNode("M31100", anmessageM31, ""));
                  bPass = false;
                }
                if (M31101 == "")
                  M31101 = "0";
                if (!JudgeFunction.StrEquals(M31101, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "91");
                  errMsg.Append(func.SetXmlNode("M31101", anmessageM31, ""));
                  bPass = false;
                }
                if (M31102 == "")
                  M31102 = "0";
                if (!JudgeFunction.StrEquals(M31102, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "92");
                  errMsg.Append(func.SetXmlNode("M31102", anmessageM31, ""));
                  bPass = false;
                }
                break;
              case 9:
                if (M3148 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "80");
                  errMsg.Append(func.SetXmlNode("M3148", anmessageM31, ""));
                  bPass = false;
                }
                if (M3196 == "")
                  M3196 = "0";
                if (!JudgeFunction.StrEquals(M3196, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "90");
                  errMsg.Append(func.SetXmlNode("M3196", anmessageM31, ""));
                  bPass = false;
                }
                if (M3172 == "")
                  M3172 = "0";
                if (!JudgeFunction.StrEquals(M3172, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "53");
                  errMsg.Append(func.SetXmlNode("M3172", anmessageM31, ""));
                  bPass = false;
                }
                break;
              case 10:
                if (M31103 != arrTmp[0])
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "93");
                  errMsg.Append(func.SetXmlNode("M31103", anmessageM31, ""));
                  bPass = false;
                }
                if (M31104 == "")
                  M31104 = "0";
                if (!JudgeFunction.StrEquals(M31104, arrTmp[1]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "94");
                  errMsg.Append(func.SetXmlNode("M31104", anmessageM31, ""));
                  bPass = false;
                }
                if (M31105 == "")
                  M31105 = "0";
                if (!JudgeFunction.StrEquals(M31105, arrTmp[2]))
                {
                  ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "95");
                  errMsg.Append(func.SetXmlNode("M31105", anmessageM31, ""));
                  bPass = false;
                }
                break;
            }
          }
        }
        //汇票
        string M3152 = func.GetXmlNode(doc, "M3152").Trim();
        // The draft field M3152 must match contract field M0701; AnXML2 now holds that value for
        // the findings that follow.
        string M0701 = func.GetXmlNode(docM07, "M0701").Trim();
        AnXML2 = M0701;
        if (!JudgeFunction.StrEquals(M3152, AnXML2))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "34");
          errMsg.Append(func.SetXmlNode("M3152", anmessageM31, AnXML2));
          bPass = false;
        }
        //受益人 
        string M3142 = func.GetXmlNode(doc, "M3142").Trim();
        // At least one of M3142 and M3143 must be "1" (message 35). Then M0738 "1" requires M3142
        // = "1" and M3143 = "0", and M0738 "2" requires the reverse. Any other M0738 value fails
        // with message 36.
        string M3143 = func.GetXmlNode(doc, "M3143").Trim();
        string M0738 = func.GetXmlNode(docM07, "M0738").Trim();
        if ((M3142 != "1") && (M3143 != "1"))
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "35");
          errMsg.Append(func.SetXmlNode("M3142", anmessageM31, AnXML2));
          bPass = false;
        }
        else
        {
          nCount = 0;
          if (M0738.ToLower() == "1" && M3142 == "1" && M3143 == "0")
          {
            nCount = 1;
          }
          if (M0738.ToLower() == "2" && M3142 == "0" && M3143 == "1")
          {
            nCount = 1;
          }
          if (nCount == 0)
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "36");
            errMsg.Append(func.SetXmlNode("M3142", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        //发票
        string M3153 = func.GetXmlNode(doc, "M3153").Trim();
        // With M3142 checked, FOB and FCA require M3153 = "1" and M3154 = "0", while CFR, CIF, CPT
        // and CIP require the reverse. Other terms are not checked. Without M3142 the point is
        // excluded.
        string M3154 = func.GetXmlNode(doc, "M3154").Trim();
        if (M3142 == "1")
        {
          if (M0712 == "FOB" || M0712 == "FCA")
          {
            if (!(M3153 == "1" && M3154 == "0"))
            {
              ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "37");
              errMsg.Append(func.SetXmlNode("M3153", anmessageM31, AnXML2));
              bPass = false;
            }
          }
          else if ((M0712 == "CFR" || M0712 == "CIF" || M0712 == "CPT" || M0712 == "CIP") && (!(M3153 == "0" && M3154 == "1")))
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "38");
            errMsg.Append(func.SetXmlNode("M3153", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        //发票 1票2票
        string M3158 = func.GetXmlNode(doc, "M3158").Trim();
        // The same term rule is applied to M3158/M3159 when M3143 is checked; otherwise the point
        // is excluded.
        string M3159 = func.GetXmlNode(doc, "M3159").Trim();
        if (M3143 == "1")
        {
          if (M0712 == "FOB" || M0712 == "FCA")
          {
            if (!(M3158 == "1" && M3159 == "0"))
            {
              ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "39");
              errMsg.Append(func.SetXmlNode("M3158", anmessageM31, AnXML2));
              bPass = false;
            }
          }
          else if ((M0712 == "CFR" || M0712 == "CIF" || M0712 == "CPT" || M0712 == "CIP") && (!(M3158 == "0" && M3159 == "1")))
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "40");
            errMsg.Append(func.SetXmlNode("M3158", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        //海洋保险

        if (M0712 == "CFR" || M0712 == "FOB" || M0712 == "FCA" || M0712 == "CPT")
        {
          // Under CFR, FOB, FCA or CPT, M3144 must not be "1". Under CIF or CIP only the exact
          // value "0" is rejected, so a blank M3144 passes.
          if (M3144 == "1")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "41");
            errMsg.Append(func.SetXmlNode("M3144", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else if (M0712 == "CIF" || M0712 == "CIP")
        {
          if (M3144 == "0")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "42");
            errMsg.Append(func.SetXmlNode("M3144", anmessageM31, AnXML2));
            bPass = false;
          }
        }

        // For CIF or CIP with insurance checked, the first ';' part of M0782 is compared
        // numerically with M3163 using DoubleEquals. This finding leaves the score unchanged.
        string M0782 = func.GetXmlNode(docM07, "M0782").Trim();
        if (M3144 == "1")
        {
          if (M0712.ToUpper() == "CIF" || M0712.ToUpper() == "CIP")
          {
            string M3163 = func.GetXmlNode(doc, "M3163").Trim();
            if (M0782 != "")
            {
              string[] arrAnXML2 = M0782.Split(';');
              string M3763 = arrAnXML2[0];
              double M3763db = JudgeFunction.StrToDouble(M3763);
              double M3163db = JudgeFunction.StrToDouble(M3163);
              if (!JudgeFunction.DoubleEquals(M3763db, M3163db))
              {
                anmessageM31 = func.GetMsgStr("M31", "44");
                errMsg.Append(func.SetXmlNode("M3163", anmessageM31, ""));
                bPass = false;
              }
            }
          }
        }

        // M3164 is required when insurance is checked; otherwise the point is excluded.
        string M3164 = func.GetXmlNode(doc, "M3164").Trim();
        if (M3144 == "1")
        {
          if (M3164 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "45");
            errMsg.Append(func.SetXmlNode("M3164", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }
        // This runs whenever M3144 is "1", even when M0782 is empty. Splitting "" yields one
        // element, so index 1 throws and the catch fails the document.
        string M3165 = func.GetXmlNode(doc, "M3165").Trim();
        if (M3144 == "1")
        {
          string[] arrAnXML2 = M0782.Split(';');
          string M3765 = arrAnXML2[1];

          if (!JudgeFunction.StrEquals(M3165, M3765))
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "46");
            errMsg.Append(func.SetXmlNode("M3165", anmessageM31, ""));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        //启运港检验报告
        string M3145 = func.GetXmlNode(doc, "M3145").Trim();
        // Only the exact value "1" satisfies the inspection-report check.
        if (M3145 != "1")
        {
          ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "47");
          errMsg.Append(func.SetXmlNode("M3145", anmessageM31, AnXML2));
          bPass = false;
        }

        //原产地证明
        string M3149 = func.GetXmlNode(doc, "M3149").Trim();
        // When M3149 is checked, M3174 must be filled in; otherwise the point is excluded.
        string M3174 = func.GetXmlNode(doc, "M3174").Trim();
        if (M3149 == "1")
        {
          if (M3174 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "55");
            errMsg.Append(func.SetXmlNode("M3174", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }
        #endregion

        #region M31 29-货物描述
        // Each M08 node under the contract root's M00 node becomes " code name QUANTITY： qty unit
        // PRICE： a b", using full-width colons, and the pieces are joined. A missing M00 node, or
        // a missing child of any M08, throws and fails the document.
        string M3176 = func.GetXmlNode(doc, "M3176").Trim();
        bMsg = ""; string sMsg1 = "";
        XmlNode M08 = docM07.DocumentElement;
        XmlNode fileM08 = M08.SelectSingleNode("M00");
        string M0803 = "", M0804 = "", M0806 = "", M0807 = "";
        string M0805 = "0";
        string M0808 = "0";
        if (fileM08.SelectNodes("M08").Count > 0)
        {
          // Nodes are visited in document order, so the expected text follows the contract's item
          // order.
          for (int i = 0; i < fileM08.SelectNodes("M08").Count; i++)
          {
            XmlNode fileM08Sub = fileM08.SelectNodes("M08").Item(i);
            M0803 = fileM08Sub.SelectSingleNode("M0803").InnerText;
            M0804 = fileM08Sub.SelectSingleNode("M0804").InnerText;
            M0805 = fileM08Sub.SelectSingleNode("M0805").InnerText;
            M0806 = fileM08Sub.SelectSingleNode("M0806").InnerText;
            M0807 = fileM08Sub.SelectSingleNode("M0807").InnerText;
            M0808 = fileM08Sub.SelectSingleNode("M0808").InnerText;
            sMsg1 = string.Format("{0} {1} QUANTITY： {2} {3} PRICE： {4} {5}", M0803, M0804, M0805, M0806, M0807, M0808);
            bMsg = bMsg + " " + sMsg1;
          }
        }

        AnXML2 = bMsg;
        // The deduction is partial, as for M3114, but temp[0] is also set, so any imperfect match
        // fails the document. The message text is inline rather than fetched with GetMsgStr.
        StringSimilar = JudgeFunction.StringAnalyser(AnXML2, M3176);
        if (StringSimilar < 1)
        {
          ScoresDst = (double)(ScoresDst - (1 - StringSimilar));
          anmessageM31 = "货物描述填写不准确，应包括：商品编号、商品英文名称、商品英文描述（必须与合同上商品描述完全一致）、QUANTITY：商品销售数量（与合同一致，注意单位的单复数）、PRICE：商品单价 ";
          errMsg.Append(func.SetXmlNode("M3176", anmessageM31, AnXML2));
          bPass = false;
          temp[0] = "1";
        }
        #endregion

        #region M31 30-原产地证明文件要求
        // Four flag/text pairs follow: M3178/M3183, M3180/M3184, M3181/M3185 and M3182/M3186. A
        // checked flag needs its text, and an unchecked flag removes its point from both totals.
        string M3178 = func.GetXmlNode(doc, "M3178").Trim();
        string M3183 = func.GetXmlNode(doc, "M3183").Trim();
        if (M3178 == "1")
        {
          if (M3183 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "57");
            errMsg.Append(func.SetXmlNode("M3183", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        string M3180 = func.GetXmlNode(doc, "M3180").Trim();
        string M3184 = func.GetXmlNode(doc, "M3184").Trim();
        if (M3180 == "1")
        {
          if (M3184 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "58");
            errMsg.Append(func.SetXmlNode("M3184", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        string M3181 = func.GetXmlNode(doc, "M3181").Trim();
        string M3185 = func.GetXmlNode(doc, "M3185").Trim();
        if (M3181 == "1")
        {
          if (M3185 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "59");
            errMsg.Append(func.SetXmlNode("M3185", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }

        string M3182 = func.GetXmlNode(doc, "M3182").Trim();
        string M3186 = func.GetXmlNode(doc, "M3186").Trim();
        if (M3182 == "1")
        {
          if (M3186 == "")
          {
            ScoresDst--; anmessageM31 = func.GetMsgStr("M31", "60");
            errMsg.Append(func.SetXmlNode("M3186", anmessageM31, AnXML2));
            bPass = false;
          }
        }
        else
        {
          ScoresAll = (double)(ScoresAll - 1);
          ScoresDst = (double)(ScoresDst - 1);
        }
        #endregion
        #endregion
        #region 计算检单完成度
        // Example: three exclusions and two full-point failures give (41 − 3 − 2) / (41 − 3) * 100
        // = 36 / 38 * 100 ≈ 94.74. A result below Degree sets temp[0] to "1".
        Scores = ScoresDst / ScoresAll * 100;
        if (Scores < Degree) { temp[0] = "1"; }
        temp[2] = Scores.ToString();
        #endregion
      }
      catch (Exception ex)
      {
        //检单过程中出现问题
        temp[0] = "1";
        // temp[2] stays "0" because the score is only written at the end of the try block. Items
        // appended before the exception stay in errMsg.
        Logger.LogManager.Instance.Write(Logger.LogLevel.ERROR, ex);
      }
      // Both conditions must hold for a pass item. If only bPass is false and the score reaches
      // Degree, the caller gets temp[0] = "0" while the XML ends with a nopass item.
      if (temp[0] == "0" && bPass)
      {
        errMsg.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
      }
      else
      {
        errMsg.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
      }
      errMsg.Append("</r>");
      // The root element is closed on every path, including after an exception, so temp[1] always
      // holds a complete <r> element.
      temp[1] = errMsg.ToString();
      return temp;
    }
  }
}
