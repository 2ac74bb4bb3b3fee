/*
 * Checks a submitted document against the business data behind it and gives it a score. CheckDocX
 * loads the document XML, either passed in or read from storage. It then compares the document's
 * fields with the contract, the related documents, the insurer and the company records fetched
 * through PublicFunction. Each mismatch takes a point from ScoresDst and adds an error item to the
 * result XML. The score is ScoresDst/ScoresAll*100, and the document passes when the score is not
 * below the pass rate. The counters and documents are instance fields, so one object should not
 * run two checks at once.
 */
using System;
using System.Data;
using System.Xml;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.PingZheng;
using Sydelia.SimTradeV4.Client.CheckDocFolder;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class CheckDocM54
	{
		/// <summary>
		/// The stored document row, filled only when CheckDocX is called with an empty string.
		/// </summary>
		DataSet ds   = null;
		string sM0001 = "";
		string sM0002 = "0";
		/// <summary>
		/// Pass threshold in percent; each call replaces it with the rate returned for document 54.
		/// </summary>
		double Degree = 50;
		/// <summary>
		/// There are 21 checks, and each failure decrements ScoresDst. CheckDocX resets these
		/// counters at the start of each call.
		/// </summary>
		double ScoresAll = 21;
		double ScoresDst = 21;
		/// <summary>
		/// The last computed percentage; for example, 3 failures out of 21 gives 18/21*100 ≈ 85.71.
		/// </summary>
		double Scores    = 0;

		PZ_Operation Pz_ope = new PZ_Operation();

		/// <summary>
		/// Loaded from the checked document; the other four hold the contract and the related
		/// documents it is compared with.
		/// </summary>
		public XmlDocument doc = new XmlDocument();
		public XmlDocument docM07 = new XmlDocument();
		public XmlDocument docM26 = new XmlDocument();
		public XmlDocument docM69 = new XmlDocument();
		public XmlDocument docM01 = new XmlDocument();

		string M69s = "";
		string M01s = "";
		string M26s = "";

		public CheckDocM54()
		{
		}
		public CheckDocM54(string M0001, string M0002)
		{
			sM0001 = M0001;
			sM0002 = M0002;
		}

		/// <summary>
		/// Returns three strings. [0] is "0" for pass or "1" for fail, [1] is the &lt;r&gt; XML of
		/// error items ending with a pass or nopass item, and [2] is the score as text. The lookups
		/// before the try block are not caught here, so their exceptions reach the caller.
		/// </summary>
		public string[] CheckDocX(string AnXML)
		{
			string AMessage  = "";
			string str1 = "";
			string v    = "";
			System.Text.StringBuilder doms = new System.Text.StringBuilder();
			doms.Append("<r>");

			string[] reStr = new string[3];

			reStr[0] = "0";
			reStr[1] = "";
			// Stays "0" if an exception occurs before the score is computed.
			reStr[2] = "" + "0";

			ScoresAll = 21;
			ScoresDst = 21;

			// With no resolver set, loading does not fetch external DTDs or entities that the XML
			// refers to.
			doc.XmlResolver = null;
			docM07.XmlResolver = null;
			docM26.XmlResolver = null;
			docM69.XmlResolver = null;
			docM01.XmlResolver = null;

			PublicFunction F = new PublicFunction();

			Degree = F.GetDocPassRate("54");

			string M3001 = F.GetBusinessNo(sM0001, sM0002);
			DataSet DSOrder = F.GetBusinessData(sM0001, M3001);

			docM07.LoadXml(F.GetContractInfo(sM0001, M3001));

			M26s = F.GetM26(sM0001, M3001);
			// With no related record, docM26 stays empty and fields 7 and 8 are skipped at no
			// cost.
			if(M26s != "")
			{
				docM26.LoadXml(M26s);
			}

			string M40003 = DSOrder.Tables[0].Rows[0]["M0139"].ToString();
			string M07002 = DSOrder.Tables[0].Rows[0]["M0138"].ToString();

			DataSet DS05 = F.GetB05(M07002);
			DataSet DSS2 = F.GetCompanyInfo(sM0001);

			try
			{
				#region
				if(AnXML == "")
				{
					ds = Pz_ope.LoadDoc(sM0001, sM0002);
					// M0018 holds the document as UTF-8 bytes. If it is empty, str1 stays empty,
					// LoadXml throws, and the check ends as failed.
					if(ds.Tables[0].Rows[0]["M0018"].ToString() != "")
					{
						byte[] b = (byte[])ds.Tables[0].Rows[0]["M0018"];
						str1 = System.Text.Encoding.UTF8.GetString(b);
					}
				}
				else
				{
					str1 = AnXML;
				}

				doc.LoadXml(str1);

				//字段1-记录正本数
				string str1001 = F.GetXmlNode(docM26, "M2601").Trim();
				string str1002 = F.GetXmlNode(doc, "M5407").Trim();
				v = str1001;
				// Every comparison follows the same pattern: a mismatch takes one point and adds
				// an item with the field name, the message and the expected value v.
				if(!JudgeFunction.StrEquals(v, str1002))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "1");
					doms.Append(F.SetXmlNode("M5407", AMessage, v));
				}

				//字段2-记录副本数
				string str2001 = F.GetXmlNode(docM26, "M2623").Trim();
				string str2002 = F.GetXmlNode(doc, "M5408").Trim();
				v = str2001;
				if(!JudgeFunction.StrEquals(v, str2002))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "2");
					doms.Append(F.SetXmlNode("M5408", AMessage, v));
				}

				//字段3-保险公司
				string str3001 = DS05.Tables[0].Rows[0]["B0509"].ToString();
				string str3002 = F.GetXmlNode(doc, "M5409").Trim();
				v = str3001;
				if(!JudgeFunction.StrEquals(v, str3002))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "3");
					doms.Append(F.SetXmlNode("M5409", AMessage, v));
				}

				//字段4-投保人名称
				string str4001 = F.GetXmlB0406Str(docM07);
				string str4002 = F.GetXmlNode(doc, "M5410").Trim();
				// Spaces are stripped from both names before they are compared.
				str4002 = str4002.Replace(" ","");

				v = str4001;
				if(!JudgeFunction.StrEquals(v.Replace(" ","").Trim(), str4002.Trim()))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "4");
					doms.Append(F.SetXmlNode("M5410", AMessage, v));
				}
				
				//字段5-保险单号
				M69s  = F.GetDoc(sM0001, M3001, 69);
				if(M69s != "")
				{
					docM69.LoadXml(M69s);

					string str5001 = F.GetXmlNode(docM69, "M6931").Trim();
					string str5002 = F.GetXmlNode(doc, "M5411").Trim();
					v = str5001;
					// An empty expected number skips the comparison instead of counting as a
					// mismatch.
					if(v != "")
					{
						if(!JudgeFunction.StrEquals(v, str5002))
						{
							ScoresDst--;
							AMessage = F.GetMsgStr("M54", "5");
							doms.Append(F.SetXmlNode("M5411", AMessage, v));
						}
					}
				}

				//保险单号
				M01s = F.GetDoc(sM0001,M3001,1);
				if(M01s != "")
				{
					docM01.LoadXml(M01s);

					string SDNo001 = F.GetXmlNode(docM01, "M0112").Trim();
					string SDNo002 = F.GetXmlNode(doc, "M5411").Trim();
					v = SDNo001;
					if(v != "")
					{
						if(!JudgeFunction.StrEquals(v, SDNo002))
						{
							ScoresDst--;
							AMessage = F.GetMsgStr("M54", "5");
							doms.Append(F.SetXmlNode("M5411", AMessage, v));
						}
					}
				}
				
				if(M26s != "")
				{
					//字段7-发票号
					string str7001 = F.GetXmlNode(docM26, "M2611").Trim();
					string str7002 = F.GetXmlNode(doc, "M5412").Trim();
					v = str7001;
					if(!JudgeFunction.StrEquals(v, str7002))
					{
						ScoresDst--;
						AMessage = F.GetMsgStr("M54", "6");
						doms.Append(F.SetXmlNode("M5412", AMessage, v));
					}

					//-字段8-保险金额
					string str8001 = F.GetXmlNode(docM26, "M2625").Trim();
					string str8002 = F.GetXmlNode(doc, "M5413").Trim();
					v = str8001;
					// Amounts are compared as numbers through StrToDouble and DoubleEquals, not as
					// text.
					double _D001 = JudgeFunction.StrToDouble(v);
					double _D002 = JudgeFunction.StrToDouble(str8002);
					if(!JudgeFunction.DoubleEquals(_D001, _D002))
					{
						ScoresDst--;
						AMessage = F.GetMsgStr("M54", "7");
						doms.Append(F.SetXmlNode("M5413", AMessage, v));
					}
				}

				//字段9-投保险别-是否勾选
				string str9001 = F.GetXmlNode(doc, "M5415").Trim();
				// Checkbox fields must hold exactly "1"; premium fields fail when StrToInt gives
				// zero or less.
				if(str9001 != "1")
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "8");
					doms.Append(F.SetXmlNode("M5415", AMessage, ""));
				}

				//字段10-投保险别-保险费
				string str10001 = F.GetXmlNode(doc, "M5416").Trim();
				if(JudgeFunction.StrToInt(str10001) <= 0)
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "9");
					doms.Append(F.SetXmlNode("M5416", AMessage, ""));
				}

				// Fields 11 and 12 are checked only when the order's M0139 is "1"; otherwise they
				// cost nothing.
				if(M40003 == "1")
				{
					//字段11-投保险别-是否勾选
					string str11001 = F.GetXmlNode(doc, "M5417").Trim();
					if(str11001 != "1")
					{
						ScoresDst--;
						AMessage = F.GetMsgStr("M54", "10");
						doms.Append(F.SetXmlNode("M5417", AMessage, ""));
					}

					//字段12-投保险别-保险费
					string str12001 = F.GetXmlNode(doc, "M5418").Trim();
					if(JudgeFunction.StrToInt(str12001) <= 0)
					{
						ScoresDst--;
						AMessage = F.GetMsgStr("M54", "11");
						doms.Append(F.SetXmlNode("M5418", AMessage, ""));
					}
				}

				//字段13-投保险别-平安险
				string str13001 = F.GetXmlNode(doc, "M5419").Trim();
				if(str13001 != "1")
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "12");
					doms.Append(F.SetXmlNode("M5419", AMessage, ""));
				}

				//字段14-投保险别-保险费
				string str14001 = F.GetXmlNode(doc, "M5420").Trim();
				if(JudgeFunction.StrToInt(str14001) <= 0)
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "13");
					doms.Append(F.SetXmlNode("M5420", AMessage, ""));
				}

				//字段15-投保险别-水.火险
				string str15001 = F.GetXmlNode(doc, "M5421").Trim();
				if(str15001 != "1")
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "14");
					doms.Append(F.SetXmlNode("M5421", AMessage, ""));
				}

				//字段16-投保险别-保险费
				string str16001 = F.GetXmlNode(doc, "M5422").Trim();
				if(JudgeFunction.StrToInt(str16001) <= 0)
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "15");
					doms.Append(F.SetXmlNode("M5422", AMessage, ""));
				}

				//字段17-投保险别-战争险
				string str17001 = F.GetXmlNode(doc, "M5423").Trim();
				if(str17001 != "1")
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "16");
					doms.Append(F.SetXmlNode("M5423", AMessage, ""));
				}

				//字段18-投保险别-保险费
				string str18001 = F.GetXmlNode(doc, "M5424").Trim();
				if(JudgeFunction.StrToInt(str18001) <= 0)
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "17");
					doms.Append(F.SetXmlNode("M5424", AMessage, ""));
				}

				//字段19-投保险别-附加险别-是否勾选
				string str19001 = F.GetXmlNode(doc, "M5425").Trim();
				string str19002 = F.GetXmlNode(doc, "M5426").Trim();
				// An unchecked additional cover removes the item from both totals, so it neither
				// helps nor hurts: with every other check passing, the score is 20/20*100 = 100.
				if(str19001 == "1")
				{
					if(JudgeFunction.StrToInt(str19002) <= 0)
					{
						ScoresDst--;
						AMessage = F.GetMsgStr("M54", "18");
						doms.Append(F.SetXmlNode("M5426", AMessage, ""));
					}
				}
				else
				{
					ScoresDst--;
					ScoresAll--;
				}

				//字段20-保险商签名日期-保险公司名称
				string str20001 = DSS2.Tables[0].Rows[0]["A0407"].ToString();
				string str20002 = F.GetXmlNode(doc, "M5429").Trim();
				v = str20001;
				if(!JudgeFunction.StrEquals(v, str20002))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "19");
					doms.Append(F.SetXmlNode("M5429", AMessage, v));
				}

				//字段21-保险商签名日期-公司代表
				string str21001 = DSS2.Tables[0].Rows[0]["A0409"].ToString();
				string str21002 = F.GetXmlNode(doc, "M5430").Trim();
				v = str21001;
				if(!JudgeFunction.StrEquals(v, str21002))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "20");
					doms.Append(F.SetXmlNode("M5430", AMessage, v));
				}

				//日期合法性
				string str22001 = F.GetXmlNode(doc, "M5431").Trim();
				string str22002 = F.GetXmlNode(doc, "M5432").Trim();
				string str22003 = F.GetXmlNode(doc, "M5433").Trim();
				// The three parts are joined with hyphens before StrIsDate checks them; for
				// example, 2010, 5 and 7 give "2010-5-7". A failure is reported on M5431.
				string ADate = string.Format("{0}-{1}-{2}",str22001, str22002, str22003);
				if(!JudgeFunction.StrIsDate(ADate))
				{
					ScoresDst--;
					AMessage = F.GetMsgStr("M54", "21");
					doms.Append(F.SetXmlNode("M5431", AMessage, ""));
				}

				Scores = (ScoresDst/ScoresAll)*100;
				if(Scores < Degree)//得分<标准分,则验证不通过
				{
					reStr[0] = "1";
				}
				else
				{
					reStr[0] = "0";
				}

				reStr[2] = "" + Scores;
				#endregion
			}
			catch(Exception e)
			{
				// Any exception during the checks marks the document as failed and is logged.
				reStr[0] = "1";
				LogManager.Instance.Write(LogLevel.ERROR, e);
			}

			if(reStr[0] == "0")
			{
				// The closing item uses id "pass" in both branches; only its type and message tell
				// pass from nopass.
				doms.Append("<i><type>" + "pass"    + "</type>"
					+ "<id>"   + "pass"              + "</id>"
					+ "<msg>"  + "此单据验证通过" + "</msg>"
					+ "<asw>"  + ""  + "</asw></i>");
			}
			else
			{
				doms.Append("<i><type>" + "nopass"    + "</type>"
					+ "<id>"   + "pass"              + "</id>"
					+ "<msg>"  + "此单据验证不通过" + "</msg>"
					+ "<asw>"  + ""  + "</asw></i>");
			}

			doms.Append("</r>");
			reStr[1] = doms.ToString();
			return reStr;
		}
	}
}
