/*
 * Scores one filed form against the company, trade and contract records and returns a pass flag,
 * an XML message list and a percentage score. CheckDocX loads the reference data through
 * PublicFunction, takes the form XML either from the caller or from the stored document, then runs
 * a fixed series of field checks. Each failed check lowers ScoresDst and appends an item to the
 * message list. At the end the score is ScoresDst divided by ScoresAll, compared with the pass
 * rate for document type "79", and the result is packed into a three-element string array.
 */
namespace Sydelia.SimTradeV4.Client.DocCheck
{
	using System;
	using System.Xml;
	using System.Data;
	using System.Text;
	using Sydelia.SimTradeV4.Client.CheckDocFolder;
    using Sydelia.SimTradeV4.Client.PingZheng;
	using System.Data.OleDb;

	#region CheckDocM79
	/// <summary>
	/// 备案--会委会抽验
	/// </summary>
	public class CheckDocM79
	{
		/// <summary>
		/// Filled only when CheckDocX is called with an empty string and the form has to be read
		/// from storage.
		/// </summary>
		private DataSet ds;
		/// <summary>
		/// Key for the company, business and document lookups; stays empty when the parameterless
		/// constructor is used.
		/// </summary>
		private string sM0001 = "";
		/// <summary>
		/// Document id passed to GetBusinessNo and LoadDoc together with sM0001.
		/// </summary>
		private string sM0002 = "0";

		/// <summary>
		/// Pass threshold in percent; CheckDocX overwrites it on every call with
		/// GetDocPassRate("79"), so 50 applies only until the first call.
		/// </summary>
		private double Degree = 50.0;
		/// <summary>
		/// ScoresAll is the number of scored points; ScoresDst starts equal and loses a point for
		/// each fault. Both are fields, and CheckDocX resets them to 30 at the start of each call.
		/// </summary>
		private double ScoresAll = 30.0;
		private double ScoresDst = 30.0;
		/// <summary>
		/// Last computed percentage, ScoresDst / ScoresAll * 100.
		/// </summary>
		private double Scores = 0.0;
		/// <summary>
		/// Parsed form XML from the latest CheckDocX call; docM07 holds the contract XML that the
		/// checks compare the form against.
		/// </summary>
		public XmlDocument doc = new XmlDocument();
		public XmlDocument docM07 = new XmlDocument();

        private PZ_Operation Pz_ope = new PZ_Operation();


		public CheckDocM79()
		{
		}

		public CheckDocM79(string M0001, string M0002)
		{
			sM0001 = M0001;
			sM0002 = M0002;
		}

		/// <summary>
		/// 验证单据的XML内数据是否符合显示状态！AnXML表明检查的XML字符串
		/// </summary>
		public string[] CheckDocX(string AnXML)
		{
			// Similarity ratio from StringAnalyser; any value below 1 counts as a mismatch.
			double ab = 1.0;
			ScoresAll = 30.0;
			ScoresDst = 30.0;
			string msg1 = "";
			string st1 = "";
			string st2 = "";

			PublicFunction pf = new PublicFunction();

			// 定义返回的错误信息字符串【可以增加JS语句】
			StringBuilder msg = new StringBuilder();
			msg.Append("<r>");

			// 是否符合单据状态，"0"表示符合，"1"表示不符合，
			// “符合单据状态”表示检查“独立”规则
			// [1]输出【是】则表示是主单据检查，否则输出相关关系的检查信息。
			string[] r = new string[3];
			// r[0] is the flag ("0" pass, "1" fail), r[1] is the message XML, and r[2] is the
			// score text, which stays "0" if an exception is thrown before scoring.
			r[0] = "0";
			r[1] = "";
			r[2] = "0";

			try
			{
				// Any empty result table makes Rows[0] throw, which jumps to the catch block, so
				// the form fails without a score.
				DataSet dsCompanyInfo = pf.GetCompanyInfo(sM0001);
				Degree = pf.GetDocPassRate("79");
				string no = pf.GetBusinessNo(sM0001, sM0002);
				DataSet dsTradeInfo = pf.GetBusinessData(sM0001, no);
				// Counterparty records come from trade columns M0132 and M0133; later checks
				// compare form fields against these.
				DataSet dsCompanyInfo1 = pf.GetCompanyInfo(dsTradeInfo.Tables[0].Rows[0]["M0132"].ToString());
				DataSet dsCompanyInfo2 = pf.GetCompanyInfo(dsTradeInfo.Tables[0].Rows[0]["M0133"].ToString());
				////合约，系统表单，如备案表单被修改，已这里为准
				docM07.LoadXml(pf.GetContractInfo(sM0001, no));
				pf.GetM30(sM0001,no);

				// An empty argument means the stored form is checked: field M0018 holds its XML as
				// UTF-8 bytes.
				if(AnXML == "")
				{
                    //如果是单据状态的检查
					ds = this.Pz_ope.LoadDoc(sM0001, sM0002);
				    // A DBNull cell turns into an empty string here, so the byte cast runs only
				    // when data is present.
				    if(ds.Tables[0].Rows[0]["M0018"].ToString() != "")
				    {
					    Byte[] xmlbyte = (Byte[])ds.Tables[0].Rows[0]["M0018"];
					    st1 = System.Text.Encoding.UTF8.GetString(xmlbyte);
				    }
				}
				else
				{
					st1 = AnXML;
				}
				// If neither source gave any XML, st1 is still empty, LoadXml throws, and the
				// catch block marks the form as failed.
				doc.LoadXml(st1);

				#region ///////[1]
				st2 = pf.GetXmlNode(doc, "M7907");
				st1 = dsCompanyInfo2.Tables[0].Rows[0]["A0408"].ToString().Trim();
				// The expected value goes into the message node as the third argument so it can be
				// shown next to the error.
				if(!JudgeFunction.StrEquals(st2, st1))		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "1");
					msg.Append(pf.SetXmlNode("M7907", msg1, st1));
				}
				#endregion
                #region[2](会委会开会日期>= 主末单收款日期）
                st2 = pf.GetXmlNode(doc, "M7908");
                if (JudgeFunction.StrIsDate(st2))
                {

                    string st3 = pf.GetXmlNode(docM07 , "M0711");
                    if (JudgeFunction.StrIsDate(st3))
                    {
                        DateTime dt1 = Sydelia.SimTradeV4.Client.CheckDocFolder.JudgeFunction.StrToDateTime(st2);
                        DateTime dt2 = Sydelia.SimTradeV4.Client.CheckDocFolder.JudgeFunction.StrToDateTime(st3);


                        // Unlike the other checks, this one also sets r[0] to "1", so the form
                        // fails even if the final score is above Degree.
                        if (dt1 < dt2)
                        {
                            r[0] = "1";
                            ScoresDst -= 1.0;
                            msg1 = pf.GetMsgStr("M79", "69");
                            msg.Append(pf.SetXmlNode("M7908", msg1, ""));
                        }
                    }
                }
                else
                {
                    ScoresDst -= 1.0;
                    msg1 = pf.GetMsgStr("M79", "2");
                    msg.Append(pf.SetXmlNode("M7908", msg1, ""));
                }
                #endregion
				#region ////////[3]
				string st21 = pf.GetXmlNode(doc, "M7909");
                string st22 = pf.GetXmlNode(doc, "M7910");
                string st23 = pf.GetXmlNode(doc, "M7911");
				// Any one of these three flag values counts as a single fault.
				if(st21.Trim().Equals("0") || st22.Trim().Equals("1") || st23.Trim().Equals("1"))
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "3");
					msg.Append(pf.SetXmlNode("M7909", msg1, ""));
				}
				#endregion
				#region ///////[4]
				string st41 = pf.GetXmlNode(doc, "M7912");
				string st42 = pf.GetXmlNode(doc, "M7913");
				// M7912 and M7913 must differ: both "0" and both "1" each cost a point.
				if(st41.Trim().Equals("0") && st42.Trim().Equals("0"))
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "4");
					msg.Append(pf.SetXmlNode("M7912", msg1, ""));
				}
				if(st41.Trim().Equals("1") && st42.Trim().Equals("1"))
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "5");
					msg.Append(pf.SetXmlNode("M7912", msg1, ""));
				}
				#endregion
				#region ////////[5]
				st2 = pf.GetXmlNode(doc, "M7915");
				string st51 = pf.GetXmlNode(docM07, "M0717");
				string st0 = pf.GetXmlNode(doc, "M7943");
				st1 = st51;
				// If M7915 differs from the contract's M0717, two points are lost: one for M7915
				// and one for M7943. If it matches, M7943 must also equal M7915.
				if(!JudgeFunction.StrEquals(st2, st1))		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "7");
					msg.Append(pf.SetXmlNode("M7915", msg1, st1));
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "55");
					msg.Append(pf.SetXmlNode("M7943", msg1, st1));
				}
				else
				{
					if(!JudgeFunction.StrEquals(st0 , st2))
					{
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "56");
						msg.Append(pf.SetXmlNode("M7943", msg1, st2));
					}
				}
				#endregion
				#region /////[6]
				string st61 = pf.GetXmlNode(doc, "M7916");
				string st62 = pf.GetXmlNode(docM07, "M0718");
                string st60 = pf.GetXmlNode(doc, "M7944");
    
				// A non-numeric M7916 costs two points, the same as a mismatch with the contract's
				// M0718.
				if(JudgeFunction.StrIsDouble(st61))
				{
					double d1c = 0, d1t = 0, d1d = 1;
                    
					d1c = JudgeFunction.StrToDouble(st61);
                    d1t = JudgeFunction.StrToDouble(st60);
					d1d = JudgeFunction.StrToDouble(st62);
					if(!JudgeFunction.DoubleEquals(d1d, d1c))
					{
						st1 = st62;
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "10");
						msg.Append(pf.SetXmlNode("M7916", msg1, st1));
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "57");		//底交易权限不通过
						msg.Append(pf.SetXmlNode("M7944", msg1, st1));
					}
					else
					{
						st1 = st61;
						// Reached only when M7916 matches the contract; then M7944 must hold the
						// same number.
						if(!JudgeFunction.DoubleEquals(d1c, d1t))
						{
							ScoresDst -= 1.0;
							msg1 = pf.GetMsgStr("M79", "58");
							msg.Append(pf.SetXmlNode("M7944", msg1, st1));
						}
					}
				}
				else
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "10");
					msg.Append(pf.SetXmlNode("M7916", msg1, ""));
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "57");			//底交易权限不通过	
					msg.Append(pf.SetXmlNode("M7944", msg1, ""));
				}
				#endregion
				#region ////////[12]
				string st12 = pf.GetXmlNode(doc, "M7917").Trim();
				if(st12.Trim() == "")		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "12");
					msg.Append(pf.SetXmlNode("M7917", msg1, ""));
				}
				#endregion
				#region ////////[13/14/15/16]
				string st13 = pf.GetXmlNode(doc, "M7918");
				string st14 = pf.GetXmlNode(doc, "M7919");
				string st15 = pf.GetXmlNode(doc, "M7920");
				string st16 = pf.GetXmlNode(doc, "M7921");
				string st17 = pf.GetXmlNode(doc, "M7922");
				string st18 = pf.GetXmlNode(doc, "M7923");
					// When M7919 is empty, its sub-checks do not run. Three points are taken from
					// both ScoresAll and ScoresDst, and st14 becomes "0" so the sum check below
					// can still parse it.
					if(!JudgeFunction.StrEquals(st14, ""))
					{
						st1 = st51;
						if(!JudgeFunction.StrEquals(st13, st1))		
						{	
							ScoresDst -= 1.0;
							msg1 = pf.GetMsgStr("M79", "13");
							msg.Append(pf.SetXmlNode("M7918", msg1, st1));
						}
						st1 = pf.GetA0802(sM0001, st51).Trim();
						if(!JudgeFunction.StrEquals(st15, st1))		
						{	
							ScoresDst -= 1.0;
							msg1 = pf.GetMsgStr("M79", "23");
							msg.Append(pf.SetXmlNode("M7920", msg1, st1));
						}
					}
					else
					{
						// With no other faults the ratio is unchanged: 27 / 27 * 100 = 100.
						st14 = "0";
						ScoresAll -= 1.0;
						ScoresDst -= 1.0;
						ScoresAll -= 1.0;
						ScoresDst -= 1.0;
						ScoresAll -= 1.0;
						ScoresDst -= 1.0;
					}
					// Same pattern for the second block: M7922 present means M7921 and M7923 are
					// checked, and absent means three points come off both totals and st17 becomes
					// "0".
					if(!JudgeFunction.StrEquals(st17, ""))		
					{	
					st1 = st51;
					if(!JudgeFunction.StrEquals(st16, st1))		
					{	
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "26");
						msg.Append(pf.SetXmlNode("M7921", msg1,st1));
					}
					// The expected M7923 value is derived from the filing company's own A0425,
					// while M7920 above used the contract's M0717.
					st1 = pf.GetA0802(sM0001, dsCompanyInfo.Tables[0].Rows[0]["A0425"].ToString()).Trim();
					if(!JudgeFunction.StrEquals(st18, st1))		
					{	
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "34");
						msg.Append(pf.SetXmlNode("M7923", msg1, st1));
					}
				}
				else
				{
					st17 = "0";
					ScoresAll -= 1.0;
					ScoresDst -= 1.0;
					ScoresAll -= 1.0;
					ScoresDst -= 1.0;
					ScoresAll -= 1.0;
					ScoresDst -= 1.0;
				}
				if(JudgeFunction.StrIsDouble(st14) && JudgeFunction.StrIsDouble(st17))
				{
					double d1c = 0, d2c = 0, d1d = 1;
					d1c = JudgeFunction.StrToDouble(st14);
					d2c = JudgeFunction.StrToDouble(st17);
					d1d = JudgeFunction.StrToDouble(st61);
					// M7916 must equal M7919 plus M7922. For example, 100 = 60 + 40 passes, and
					// with M7922 empty the sum is 60 + 0, so 100 fails.
					if(!JudgeFunction.DoubleEquals(d1d, d1c + d2c))
					{
						st1 = st61;
						ScoresDst -= 1.0;
						msg1 = pf.GetMsgStr("M79", "17");
						msg.Append(pf.SetXmlNode("M7919", msg1, st1));
					}
				}
				else	
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "17");
					msg.Append(pf.SetXmlNode("M7919", msg1, ""));
				}
				#endregion
				#region ////////[18]
				string st18r = pf.GetXmlNode(doc, "M7924");
 
				st2 = dsCompanyInfo.Tables[0].Rows[0]["A0408"].ToString().Trim();
				st1 = dsCompanyInfo.Tables[0].Rows[0]["A0410"].ToString().Trim();
				// The expected text is the company's A0408 and A0410 joined by a single space.
				st1 = string.Format("{0} {1}",st2,st1);

				ab =	JudgeFunction.StringAnalyser(st1, st18r);
				if(ab <1)		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "36");
					msg.Append(pf.SetXmlNode("M7924", msg1, st1));
				}
				#endregion
				#region ////////[19]
				string st19 = pf.GetXmlNode(doc, "M7925");
				st2 = dsCompanyInfo.Tables[0].Rows[0]["A0403"].ToString().Trim();
                // An 18-character value is cut to the 9 characters that start at index 8. Any
                // other length is compared unchanged.
                if (st2.Length == 18)
                {
                    st2 = st2.Substring(8, 9);
                }
				st1 = st2;
				if(!JudgeFunction.StrEquals(st19, st1))		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "37");
					msg.Append(pf.SetXmlNode("M7925", msg1, st1));
				}
				#endregion
				#region ////////[21]
				string st20 = pf.GetXmlNode(doc, "M7928");
				st2 = dsCompanyInfo1.Tables[0].Rows[0]["A0408"].ToString().Trim();
				st1 = dsCompanyInfo1.Tables[0].Rows[0]["A0410"].ToString().Trim();
				st1 = string.Format("{0} {1}",st2,st1);

				ab = JudgeFunction.StringAnalyser(st1, st20);
				if(ab <1)		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "38");
					msg.Append(pf.SetXmlNode("M7928", msg1, st1));
				}
				#endregion
				#region /////////[22]
				string st22a = pf.GetXmlNode(doc, "M7929");
				string st22b = pf.GetA0802(sM0001, dsCompanyInfo.Tables[0].Rows[0]["A0425"].ToString()).Trim();
			
				st1 = pf.GetXmlNode(docM07, "M0746");
				if(!JudgeFunction.StrEquals(st22a, st1))
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "39");
					msg.Append(pf.SetXmlNode("M7929", msg1, st1));
				}
				#endregion
				#region ////////[23]
				string st23a = pf.GetXmlNode(doc, "M7930");
				string st23b = pf.GetXmlNode(docM07, "M0707");
				string st23c = pf.GetXmlNode(docM07, "M0708");
					
				st1 = string.Format("{0} {1}",st23b,st23c);
				ab = JudgeFunction.StringAnalyser(st1, st23a);
				if(ab <1)		
				{	
					// This check takes off only the missing part of the similarity, so a ratio of
					// 0.6 costs 0.4 of a point instead of a full point.
					ScoresDst -= (1.0-ab);
					msg1 = pf.GetMsgStr("M79", "41");
					msg.Append(pf.SetXmlNode("M7930", msg1, st1));
				}
				#endregion
				#region /////[24和25]
				string st241 = pf.GetXmlNode(doc, "M7932").Trim();
				string st242 = pf.GetXmlNode(doc, "M7933").Trim();
				string st243 = pf.GetXmlNode(doc, "M7934").Trim();
				if(st241.Trim().Equals("0") && st242.Trim().Equals("0") && st243.Trim().Equals("0"))
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "43");
					msg.Append(pf.SetXmlNode("M7932", msg1, ""));
				}
				// The three flags are added together: all "0" is one fault, and a sum above 1
				// (more than one chosen) is another.
				int si24 = JudgeFunction.StrToInt(st241) + JudgeFunction.StrToInt(st242) + JudgeFunction.StrToInt(st243);
				if(si24 > 1)
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "44");
					msg.Append(pf.SetXmlNode("M7932", msg1, ""));
				}
				string st251 = pf.GetXmlNode(doc, "M7935");//确认函编号
				string st252 = dsTradeInfo.Tables[0].Rows[0]["M0130"].ToString().Trim();//备案主表的会营业部代码数据
				st1 = st252;
				// The form's M7935 is tested against the trade record's M0130 with StrExistsStr,
				// not with an equality test.
				if(!JudgeFunction.StrExistsStr(st251, st1))		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "45");
					msg.Append(pf.SetXmlNode("M7935", msg1, st1));
				}
				#endregion
				#region////[26/27/28]
				string st26 = pf.GetXmlNode(doc, "M7937").Trim();
				string st27 = pf.GetXmlNode(doc, "M7938").Trim();
				string st271 = pf.GetXmlNode(doc, "M7939").Trim();
				string st272 = pf.GetXmlNode(doc, "M7940").Trim();
				if(st271.Trim().Equals("1") || st272.Trim().Equals("1"))
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "47");
					msg.Append(pf.SetXmlNode("M7939", msg1, ""));
				}
				// Exactly one of M7937 and M7938 must be "1"; a sum of 0 or 2 costs a point.
				si24 = JudgeFunction.StrToInt(st26) + JudgeFunction.StrToInt(st27);
				if(si24 != 1)
				{
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "47");
					msg.Append(pf.SetXmlNode("M7937", msg1, ""));
				}
				#endregion
				#region ////////[33]
				string st33 = pf.GetXmlNode(doc, "M7942");
				// Fixed value that M7942 must match.
				st1 = "101010";
				if(!JudgeFunction.StrEquals(st33, st1))		
				{	
					ScoresDst -= 1.0;
					msg1 = pf.GetMsgStr("M79", "53");
					msg.Append(pf.SetXmlNode("M7942", msg1, st1));
				}
				#endregion
				#region ////////[35]
				string st35 = pf.GetXmlNode(doc, "M7950");
				string st36 = pf.GetXmlNode(doc, "M7951");
				string st37 = pf.GetXmlNode(doc, "M7952");
				string st38 = pf.GetXmlNode(doc, "M7953");
				string st39 = pf.GetXmlNode(doc, "M7954");
				#endregion
				#region ////////[36]
				string st371 = pf.GetXmlNode(doc, "M7955").Trim();
				st1 = dsCompanyInfo.Tables[0].Rows[0]["A0408"].ToString().Trim();
				if(!JudgeFunction.StrEquals(st371, st1))
				{
					ScoresDst-=1.0;
					msg1 = pf.GetMsgStr("M79","67");
					msg.Append(pf.SetXmlNode("M7955", msg1,st1));
				}
				#endregion
				#region ////////[37]
				string st372 = pf.GetXmlNode(doc, "M7956").Trim();
				st1 = dsCompanyInfo.Tables[0].Rows[0]["A0413"].ToString();
        
				if(!JudgeFunction.StrEquals(st372, st1))
				{
					ScoresDst-=1.0;
					msg1 = pf.GetMsgStr("M79","68");
					msg.Append(pf.SetXmlNode("M7956", msg1,st1));
				}
				#endregion
				// With no faults and no skipped blocks this is 30 / 30 * 100 = 100; three faults
				// give 27 / 30 * 100 = 90.
				Scores = ScoresDst / ScoresAll * 100.0;
				// The threshold applies only when no check has already forced a fail.
				if(r[0] == "0")
				{
					if(Scores < Degree)
					{r[0] = "1";}
					else
					{r[0] = "0";}
				}
				r[2] = Scores.ToString();
			}
			catch(Exception ex) 
			{
				// Any exception fails the form. The messages gathered so far are still returned,
				// followed by the fail item.
				r[0] = "1";
				Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.ERROR, ex);
			}
			// The closing item always has id "pass"; its type and text tell the caller whether the
			// form passed.
			if(r[0] == "0")
			{
				msg.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
			}
			else
			{
				msg.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
			}
			msg.Append("</r>");
			r[1] = msg.ToString();
			return r;
		}
	}
	#endregion
}
