/*
 * Checks one filled-in M94 document against company, business and contract records fetched through
 * CheckDocFolder.PublicFunction, and scores it. CheckDocX parses the XML passed in or, when that
 * is empty, bytes stored for the record. It runs a fixed series of field checks. Each failure
 * lowers ScoresDst and appends an error node to an XML echo. The score is ScoresDst/ScoresAll*100,
 * compared with a pass rate that replaces Degree on each call. The scoring fields are changed by
 * each call and never reset, so a second CheckDocX on the same instance starts from the previous
 * totals.
 */
using System;
using System.Text;
using System.Xml;
using System.Data;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	/// <summary>
	/// M94 的摘要说明。
	/// </summary>
    public class CheckDocM94
	{
		/// <summary>
		/// Holds the stored record loaded by LoadDoc; its M0018 column carries the document bytes
		/// used when no XML is passed in.
		/// </summary>
		DataSet ds;
		/// <summary>
		/// First key, passed with sM0002 to LoadDoc and to the PublicFunction lookups.
		/// </summary>
		string sM0001 = "";
		/// <summary>
		/// 主键
		/// </summary>
		string sM0002 = "0";
        /// <summary>
        /// 预登记的程度为50%
        /// </summary>
        double Degree = 50;
        /// <summary>
        /// 预登记的评分为36分
        /// </summary>
        double ScoresAll = 36;
        /// <summary>
        /// 预登记所做的分数
        /// </summary>
        double ScoresDst = 36;
        /// <summary>
        /// 所得到的分值
        /// </summary>
        double Scores = 0;

		PZ_Operation Pz_ope = new PZ_Operation();
		/// <summary>
		/// Public, so the last parsed document stays readable after CheckDocX returns.
		/// </summary>
		public XmlDocument doc = new XmlDocument();
        /// <summary>
        /// Contract XML loaded in CheckDocX; the checks read M0711, M0717, M0718, M0746, M0707 and
        /// M0708 from it.
        /// </summary>
        public XmlDocument docM07 = new XmlDocument();



		/// <summary>
		/// Leaves sM0001 empty and sM0002 "0", so lookups run with those defaults.
		/// </summary>
		public CheckDocM94()
		{
		}
		/// <summary>
		/// Both keys are stored as given and drive every lookup in CheckDocX.
		/// </summary>
		public CheckDocM94(string M0001,string M0002)
		{
			sM0001 = M0001;
			sM0002 = M0002;
		}


        #region 付汇核销单预登记确认书单证验证
        /// <summary>
        /// 付汇核销单预登记确认书单证验证
        /// </summary>
        /// <param name="AnXML"></param>
        /// <returns></returns>
		//2005-11-29
        public string[] CheckDocX(string AnXML)
        {
           
            // Holds the StringAnalyser result for the name and contact checks; a value below 1
            // counts as a mismatch.
            double validateResult = 0.0;
            string errorMessage = "";

            string xmldoc = "";
            string errorValue = "";
            ///公司信息
            CheckDocFolder.PublicFunction pubfun = new CheckDocFolder.PublicFunction();
            // These lookups run before the try block. A failure here, such as an empty table
            // making Rows[0] throw, reaches the caller instead of producing a failed result.
            DataSet dsCompInfo = pubfun.GetCompanyInfo(sM0001);

            // 验证所用到的通过率
            Degree = pubfun.GetDocPassRate("79");
            // 验证初始化
            string busineessno = pubfun.GetBusinessNo(sM0001, sM0002);

            // 业务数据
            DataSet dsBusData = pubfun.GetBusinessData(sM0001, busineessno);

            // 取得出口公司信息
            DataSet dsCompInfoBE = pubfun.GetCompanyInfo(dsBusData.Tables[0].Rows[0]["M0132"].ToString());
            // 取得进口公司信息
            DataSet dsCompInfoFI = pubfun.GetCompanyInfo(dsBusData.Tables[0].Rows[0]["M0133"].ToString());


            // 合同信息
            docM07.LoadXml(pubfun.GetContractInfo(sM0001, busineessno));
            // 出口预登记
            XmlDocument xdocM30 = new XmlDocument();
            xdocM30.LoadXml(pubfun.GetM30(sM0001, busineessno));

            // Supplies M0163 and M0140 for the amount check below.
            DataSet dsbusData = pubfun.GetBusinessData(sM0001, busineessno);


            
            // Collects error nodes under an <r> root; the pass or nopass node and the closing tag
            // are added after the try.
            StringBuilder Echo = new StringBuilder();
			Echo.Append("<r>");
            // Slot 0 is the fail flag ("0" pass, "1" fail), slot 1 the echo XML, slot 2 the score
            // text. These defaults stand if an exception cuts the checks short, apart from slot 0,
            // which the catch sets to "1".
            string[] outString = new string[3];
            outString[0] = "0";
            outString[1] = "";
            outString[2] = "0";

			try
			{
				if (AnXML == "")
				{
					ds = Pz_ope.LoadDoc(sM0001, sM0002);
					// A DBNull column gives "" from ToString, so decoding is skipped and xmldoc
					// stays empty; LoadXml then throws and the catch fails the document.
					if(ds.Tables[0].Rows[0]["M0018"].ToString()!="")
					{
						
						// The stored bytes are read as UTF-8 text.
						byte[] sourcebin = (byte[])ds.Tables[0].Rows[0]["M0018"];
						xmldoc = System.Text.Encoding.UTF8.GetString(sourcebin);
					}

				}
				else
				{
					xmldoc = AnXML;
				}
				doc.LoadXml(xmldoc);


				// 付汇核销单
				// 进口单位
				string M9407 = pubfun.GetXmlNode(doc, "M9407");
                // The expected importer name comes from the company whose key is in the business
                // row's M0133.
                string A0408 = dsCompInfoFI.Tables[0].Rows[0]["A0408"].ToString().Trim();
                errorValue = A0408;
				// Every failed check takes one point off ScoresDst, looks up a message by code
				// under "M94", and appends a node with the field, the message and the expected
				// value.
				if (!CheckDocFolder.JudgeFunction.StrEquals(M9407,errorValue))
				{
					ScoresDst = ScoresDst - 1;
					errorMessage = pubfun.GetMsgStr("M94", "1");
					Echo.Append(pubfun.SetXmlNode("M9407", errorMessage, errorValue));
				}
				//申请日期
				string M9408 = pubfun.GetXmlNode(doc, "M9408");
				// The contract-date comparison runs only when both dates parse; an unparsable
				// M9408 costs a point, while an unparsable contract date costs nothing.
				if (CheckDocFolder.JudgeFunction.StrIsDate(M9408))
				{
					// 合同日期
					string ContractDate = pubfun.GetXmlNode(docM07, "M0711");
					if (CheckDocFolder.JudgeFunction.StrIsDate(ContractDate))
					{
						DateTime dtM9408 = CheckDocFolder.JudgeFunction.StrToDateTime(M9408);
						DateTime dtContractDate = CheckDocFolder.JudgeFunction.StrToDateTime(ContractDate);
						// An application date before the contract date sets the fail flag
						// directly, so the document fails whatever its score, because the score
						// comparison runs only while the flag is still "0".
						if (dtM9408 < dtContractDate)
						{
							outString[0] = "1";
							ScoresDst = ScoresDst - 1;
							errorMessage = pubfun.GetMsgStr("M94", "69");
							Echo.Append(pubfun.SetXmlNode("M9408", errorMessage, ""));
						}
					}
				}
				else
				{
					ScoresDst = ScoresDst - 1;
					errorMessage = pubfun.GetMsgStr("M94", "2");
					Echo.Append(pubfun.SetXmlNode("M9408", errorMessage, ""));
				}
                // 结算方式
                string M9409 = pubfun.GetXmlNode(doc, "M9409");
                string M9410 = pubfun.GetXmlNode(doc, "M9410");
                string M9411 = pubfun.GetXmlNode(doc, "M9411");
                // Fails when M9409 is "0" or when M9410 or M9411 is "1"; for example M9409 "1"
                // with the other two "0" passes.
                if (
                    M9409.Trim().Equals("0")
                    || M9410.Trim().Equals("1")
                    || M9411.Trim().Equals("1")
                    )
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "3");
                    Echo.Append(pubfun.SetXmlNode("M9409", errorMessage, ""));
                }

                // 货款
                string M9412 = pubfun.GetXmlNode(doc, "M9412");
                string M9413 = pubfun.GetXmlNode(doc, "M9413");
                // Both "0" and both "1" each cost a point.
                if (M9412.Trim().Equals("0") && M9413.Trim().Equals("0"))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "4");
                    Echo.Append(pubfun.SetXmlNode("M9412", errorMessage, ""));
                }

                if (M9412.Trim().Equals("1") && M9413.Trim().Equals("1"))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "5");
                    Echo.Append(pubfun.SetXmlNode("M9412", errorMessage, ""));
                }

                // 进口合同号
                string M9415 = pubfun.GetXmlNode(doc, "M9415");
                string M0717 = pubfun.GetXmlNode(docM07, "M0717");
                string M9443 = pubfun.GetXmlNode(doc, "M9443");
                errorValue = M0717;

                // A wrong M9415 costs two points and flags M9443 against the contract number too.
                // M9443 is compared with M9415 only when M9415 matches.
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9415, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "7");
                    Echo.Append(pubfun.SetXmlNode("M9415", errorMessage, errorValue));

                    // 出口合同号
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "55");
                    Echo.Append(pubfun.SetXmlNode("M9443", errorMessage, errorValue));
                }
                else
                {
                    errorValue = M9415;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(M9443, errorValue))
                    {
                        // 出口合同号
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "56");
                        Echo.Append(pubfun.SetXmlNode("M9443", errorMessage, errorValue));
                    }
                }
                ///核销总金额 本次核销累计金额 此次核销金额
                string M0163 = dsbusData.Tables[0].Rows[0]["M0163"].ToString();//出口已核销金额

                string M9416 = pubfun.GetXmlNode(doc, "M9416");
                string M0718 = pubfun.GetXmlNode(docM07, "M0718");
                string M9444 = pubfun.GetXmlNode(doc, "M9444");

                string M0140 = dsbusData.Tables[0].Rows[0]["M0140"].ToString();//出口合同金额

                // 此次核销金额
                if (CheckDocFolder.JudgeFunction.StrIsDouble(M9416))
                {
                    double dbM9416 = 0;
                    double dbM9419 = 0;
                    double dbM0717 = 1;

                    dbM9416 = CheckDocFolder.JudgeFunction.StrToDouble(M9416);
                    dbM9419 = CheckDocFolder.JudgeFunction.StrToDouble(M9444);

                    // The expected amount is contract amount minus amount already settled; M0140
                    // "1000" and M0163 "400" give 600, so M9416 must equal 600. double.Parse
                    // throws on empty or non-numeric text, and the catch then fails the document.
                    dbM0717 = double.Parse(M0140) - double.Parse(M0163);

                    if (!CheckDocFolder.JudgeFunction.DoubleEquals(dbM0717, dbM9416))
                    {
                        // The expected value reported here is the contract's M0718, not the
                        // computed difference.
                        errorValue = M0718;

                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "10");
                        Echo.Append(pubfun.SetXmlNode("M9416", errorMessage, errorValue));

                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "57");
                        Echo.Append(pubfun.SetXmlNode("M9444", errorMessage, errorValue));
                    }
                    else
                    {
                        errorValue = M9416;
                        // After M9416 matches, M9444 must equal it.
                        if (!CheckDocFolder.JudgeFunction.DoubleEquals(dbM9416, dbM9419))
                        {
                            ScoresDst = ScoresDst - 1;
                            errorMessage = pubfun.GetMsgStr("M94", "58");
                            Echo.Append(pubfun.SetXmlNode("M9444", errorMessage, errorValue));
                        }
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "10");
                    Echo.Append(pubfun.SetXmlNode("M9416", errorMessage, ""));

                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "57");
                    Echo.Append(pubfun.SetXmlNode("M9444", errorMessage, ""));
                }



                ///预计收汇日      
                string M9417 = pubfun.GetXmlNode(doc, "M9417").Trim();
                // Only presence is checked; any non-blank text passes.
                if (M9417.Trim() == "")
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "12");
                    Echo.Append(pubfun.SetXmlNode("M9417", errorMessage, ""));
                }



                //附件 共计
                string M9418 = pubfun.GetXmlNode(doc, "M9418");
                string M9419 = pubfun.GetXmlNode(doc, "M9419");
                string M9420 = pubfun.GetXmlNode(doc, "M9420");
                string M9421 = pubfun.GetXmlNode(doc, "M9421");
                string M9422 = pubfun.GetXmlNode(doc, "M9422");
                string M9423 = pubfun.GetXmlNode(doc, "M9423");

                // A non-empty M9419 turns on the checks of M9418 against the contract number and
                // of M9420 against the GetA0802 lookup of that number.
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9419, ""))
                {
                    errorValue = M0717;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(M9418, errorValue))
                    {
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "13");
                        Echo.Append(pubfun.SetXmlNode("M9418", errorMessage, errorValue));
                    }
                    string fj1 = pubfun.GetA0802(sM0001, M0717).Trim();
                    errorValue = fj1;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(M9420, errorValue))
                    {
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "23");
                        Echo.Append(pubfun.SetXmlNode("M9420", errorMessage, errorValue));
                    }
                }
                else
                {
                    // An empty M9419 counts as "0" and takes three points off both ScoresAll and
                    // ScoresDst, shrinking the possible total; with no other failure 36/36 becomes
                    // 33/33, still 100.
                    M9419 = "0";
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                }
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9422, ""))
                {
                    errorValue = M0717;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(M9421, errorValue))
                    {
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "26");
                        Echo.Append(pubfun.SetXmlNode("M9421", errorMessage, errorValue));
                    }

                    // The expected M9423 is the GetA0802 lookup of the own company's A0425 value.
                    string fj2 = pubfun.GetA0802(sM0001, dsCompInfo.Tables[0].Rows[0]["A0425"].ToString()).Trim();
                    errorValue = fj2;
                    if (!CheckDocFolder.JudgeFunction.StrEquals(M9423, errorValue))
                    {
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "34");
                        Echo.Append(pubfun.SetXmlNode("M9423", errorMessage, errorValue));
                    }
                }
                else
                {
                    M9422 = "0";
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                    ScoresAll = ScoresAll - 1;
                    ScoresDst = ScoresDst - 1;
                }


                // M9419 and M9422 must add up to M9416; for example 300 and 300 for an amount of
                // 600. If both were empty, both are "0" and M9416 must be 0.
                if (CheckDocFolder.JudgeFunction.StrIsDouble(M9419) && CheckDocFolder.JudgeFunction.StrIsDouble(M9422))
                {
                    double dbM9419 = 0;
                    double dbM9422 = 0;
                    double dbM0716 = 1;
                    dbM9419 = CheckDocFolder.JudgeFunction.StrToDouble(M9419);
                    dbM9422 = CheckDocFolder.JudgeFunction.StrToDouble(M9422);
                    dbM0716 = CheckDocFolder.JudgeFunction.StrToDouble(M9416);
                    if (!CheckDocFolder.JudgeFunction.DoubleEquals(dbM0716, (dbM9419 + dbM9422)))
                    {
                        errorValue = M9416;
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "17");
                        Echo.Append(pubfun.SetXmlNode("M9419", errorMessage, errorValue));
                    }
                }
                else
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "17");
                    Echo.Append(pubfun.SetXmlNode("M9419", errorMessage, ""));
                }


                // 出口单位
                string M9424 = pubfun.GetXmlNode(doc, "M9424");
                string DW1 = dsCompInfo.Tables[0].Rows[0]["A0408"].ToString().Trim();
                string DZ1 = dsCompInfo.Tables[0].Rows[0]["A0410"].ToString().Trim();
                // The expected exporter text is the company name, a space, then its address.
                errorValue = string.Format("{0} {1}", DW1, DZ1);

                validateResult = CheckDocFolder.JudgeFunction.StringAnalyser(errorValue,M9424);
                if (validateResult < 1)
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "36");
                    Echo.Append(pubfun.SetXmlNode("M9424", errorMessage, errorValue));
                }

                //海关代码
                string M9425 = pubfun.GetXmlNode(doc, "M9425");
                string A0403 = dsCompInfo.Tables[0].Rows[0]["A0403"].ToString().Trim();
                // An 18-character code is cut to the 9 characters at offsets 8 to 16; other
                // lengths are compared whole.
                if (A0403.Length == 18)
                {
                    A0403 = A0403.Substring(8, 9);
                }
                errorValue = A0403;
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9425, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "37");
                    Echo.Append(pubfun.SetXmlNode("M9425", errorMessage, errorValue));
                }


                //代理出口单位
                string M9428 = pubfun.GetXmlNode(doc, "M9428");
                string DW2 = dsCompInfoBE.Tables[0].Rows[0]["A0408"].ToString().Trim();
                string DZ2 = dsCompInfoBE.Tables[0].Rows[0]["A0410"].ToString().Trim();

                errorValue = string.Format("{0} {1}", DW2, DZ2);

                validateResult = CheckDocFolder.JudgeFunction.StringAnalyser(errorValue,M9428);
                if (validateResult < 1)
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "38");
                    Echo.Append(pubfun.SetXmlNode("M9428", errorMessage, errorValue));
                }

                //海关代码
                string M9429 = pubfun.GetXmlNode(doc, "M9429");
                string fj3 = pubfun.GetA0802(sM0001, dsCompInfo.Tables[0].Rows[0]["A0425"].ToString()).Trim();
                string M0746 = pubfun.GetXmlNode(docM07, "M0746");
                errorValue = M0746;
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9429, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "39");
                    Echo.Append(pubfun.SetXmlNode("M9429", errorMessage, errorValue));
                }


                //经办人 电话
                string M9430 = pubfun.GetXmlNode(doc, "M9430");
                string M0707 = pubfun.GetXmlNode(docM07, "M0707");
                string M0708 = pubfun.GetXmlNode(docM07, "M0708");
                errorValue = string.Format("{0} {1}", M0707, M0708);
                // Unlike the other checks, the penalty here is partial: a 0.75 match takes off
                // 0.25 point.
                validateResult = CheckDocFolder.JudgeFunction.StringAnalyser(errorValue,M9430);
                if (validateResult < 1)
                {
                    ScoresDst = ScoresDst - (1 - validateResult);
                    errorMessage = pubfun.GetMsgStr("M94", "41");
                    Echo.Append(pubfun.SetXmlNode("M9430", errorMessage, errorValue));
                }



                //进口核销施行办法
                string M9432 = pubfun.GetXmlNode(doc, "M9432").Trim();
                string M9433 = pubfun.GetXmlNode(doc, "M9433").Trim();
                string M9434 = pubfun.GetXmlNode(doc, "M9434").Trim();
                // With the sum check below, exactly one of M9432, M9433 and M9434 must be set; all
                // zero costs one point, and a sum above 1 costs another.
                if (M9432.Trim().Equals("0")
                    && M9433.Trim().Equals("0")
                    && M9434.Trim().Equals("0"))
                {

                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "43");
                    Echo.Append(pubfun.SetXmlNode("M9432", errorMessage, ""));
                }


                int iM9432 = CheckDocFolder.JudgeFunction.StrToInt(M9432);
                int iM9433 = CheckDocFolder.JudgeFunction.StrToInt(M9433);
                int iM9434 = CheckDocFolder.JudgeFunction.StrToInt(M9434);

                // For example "1", "1", "0" sums to 2 and fails.
                if ((iM9432 + iM9433 + iM9434) > 1)
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "44");
                    Echo.Append(pubfun.SetXmlNode("M9432", errorMessage, ""));
                }

                //进口核销单的号码
                string M9435 = pubfun.GetXmlNode(doc, "M9435");//进口核销单编号
                string M0130 = dsBusData.Tables[0].Rows[0]["M0130"].ToString().Trim();//进口核销单
                errorValue = M0130;

                // Uses StrExistsStr instead of exact equality, so the form's number is tested for
                // containing the business record's value rather than matching it.
                if (!CheckDocFolder.JudgeFunction.StrExistsStr(M9435, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "45");
                    Echo.Append(pubfun.SetXmlNode("M9435", errorMessage, errorValue));
                }




                /// 是否进口报件
                string M9437 = pubfun.GetXmlNode(doc, "M9437").Trim();//是否进口报件

                string M9438 = pubfun.GetXmlNode(doc, "M9438").Trim();//是否国内转进口型
                string M9439 = pubfun.GetXmlNode(doc, "M9439").Trim();//是否在国内转进口型
                string M9440 = pubfun.GetXmlNode(doc, "M9440").Trim();//是否项目核销
                // Any of M9439, M9440 or M9437 set to "1" fails. Otherwise M9438 must parse to 1;
                // iM9432 is reused to hold it.
                if (M9439.Trim().Equals("1")
                    || M9440.Trim().Equals("1")
                    || M9437.Trim().Equals("1"))
                {

                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "47");
                    Echo.Append(pubfun.SetXmlNode("M9438", errorMessage, ""));
                }
                else
                {
                    iM9432 = CheckDocFolder.JudgeFunction.StrToInt(M9438);

                    if (iM9432 != 1)
                    {
                        ScoresDst = ScoresDst - 1;
                        errorMessage = pubfun.GetMsgStr("M94", "47");
                        Echo.Append(pubfun.SetXmlNode("M9438", errorMessage, ""));
                    }

                }





                //本次核销金额
                string M9442 = pubfun.GetXmlNode(doc, "M9442");
                // M9442 must equal this literal exactly.
                errorValue = "101010";

                if (!CheckDocFolder.JudgeFunction.StrEquals(M9442, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "53");
                    Echo.Append(pubfun.SetXmlNode("M9442", errorMessage, errorValue));
                }

                /// 本次出口核销号
                string M9450 = pubfun.GetXmlNode(doc, "M9450");
                string M9451 = pubfun.GetXmlNode(doc, "M9451");
                string M9452 = pubfun.GetXmlNode(doc, "M9452");
                string M9453 = pubfun.GetXmlNode(doc, "M9453");
                string M9454 = pubfun.GetXmlNode(doc, "M9454");

                /// 出口单位
                string M9455 = pubfun.GetXmlNode(doc, "M9455").Trim();
                // Compared with the company name alone, without the address added for M9424.
                errorValue = DW1;
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9455, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "67");
                    Echo.Append(pubfun.SetXmlNode("M9455", errorMessage, errorValue));
                }

                /// 外汇局代码
                string M9456 = pubfun.GetXmlNode(doc, "M9456").Trim();
                // M9456 is trimmed but A0413 is not, so surrounding spaces in the stored value
                // cause a mismatch.
                string A0413 = dsCompInfo.Tables[0].Rows[0]["A0413"].ToString();
                errorValue = A0413;
                if (!CheckDocFolder.JudgeFunction.StrEquals(M9456, errorValue))
                {
                    ScoresDst = ScoresDst - 1;
                    errorMessage = pubfun.GetMsgStr("M94", "68");
                    Echo.Append(pubfun.SetXmlNode("M9456", errorMessage, errorValue));
                }


				/// 单证算分操作
				Scores = (ScoresDst/ScoresAll) * 100;
                // The score decides only when no earlier rule forced failure; for example
                // 30/36*100 ≈ 83.3 passes against a rate of 50.
                if (outString[0] == "0")
                {
                    if (Scores < Degree) //低于通过率代表不通过
                    {
                        outString[0] = "1";
                    }
                    else
                    {
                        outString[0] = "0";
                    }
                }

                // Written with double.ToString, so the text follows the current culture's number
                // format.
                outString[2] = Scores.ToString();


			}
			catch(Exception ex)
			{
				// Any exception in the checks, including bad XML or a missing row, fails the
				// document and is logged. Slot 2 keeps "0" when the failure comes before the score
				// is written.
				outString[0] = "1";
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.ERROR, ex);
			}

            // Both result nodes carry id "pass"; only type and msg tell pass from nopass.
            if (outString[0] == "0")
			{
				Echo.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
			}
			else
			{
				Echo.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
			}

			Echo.Append("</r>");

            // The echo holds the error nodes in check order, followed by the final verdict node.
            outString[1] = Echo.ToString();
			return outString;
		}
		#endregion



    }
}
