/*
 * Grades a filled-in document against contract data and returns a pass flag, an XML list of
 * findings and a percentage score. CheckDocX loads the contract XML into docM07, and loads the
 * document either from the caller's string or from the stored record. It then runs a fixed series
 * of field checks; each failed check subtracts points from ScoresDst and appends an item to the
 * answer XML. Product lines add seven points per contract product to both totals before their own
 * checks run. The final score is ScoresDst over ScoresAll times 100, compared with the pass rate,
 * and ImportantColumn can still force a failing verdict.
 */
using System;
using System.Text;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using System.Xml;
using System.Data;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class CheckDocM86
	{
		private DataSet ds = null;
		private string sM0001 = "";
		private string sM0002 = "0";
		/// <summary>
		/// Pass threshold in percent; CheckDocX overwrites this default with GetDocPassRate("86")
		/// before grading.
		/// </summary>
		private double Degree = 50.0;
		/// <summary>
		/// Denominator of the score: 13 fixed points, plus 7 per contract product added in the
		/// product section.
		/// </summary>
		private double ScoresAll = 13.0;
		/// <summary>
		/// Points kept. It starts equal to the fixed 13, loses 1 (or 1 - a for text similarity
		/// checks) per failed check, and gains the product weight only when product counts match.
		/// </summary>
		private double ScoresDst = 13.0;
		private double Scores = 0;
		private Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation Pz_ope = new Sydelia.SimTradeV4.Client.PingZheng.PZ_Operation();
		public XmlDocument doc = new XmlDocument();
		/// <summary>
		/// Cleared by the checks treated as essential (payment terms, place, product quantities and
		/// prices, items 14 to 18). Once false, the verdict is nopass whatever the score.
		/// </summary>
		private bool ImportantColumn = true;
		public XmlDocument docM07 = new XmlDocument();
		public CheckDocM86(){}
		/// <summary>
		/// M0001 and M0002 identify the record; CheckDocX uses them for the business number and,
		/// when no XML is passed, to load the stored document.
		/// </summary>
		public CheckDocM86(string M0001,string M0002)
		{
			sM0001 = M0001;
			sM0002 = M0002;
		}

		/// <summary>
		/// Returns three strings: [0] is "0" for pass or "1" for fail, [1] is the answer XML
		/// wrapped in &lt;r&gt;, and [2] is the score text ("0" if grading threw before scoring).
		/// </summary>
		public string[] CheckDocX(string AnXML)
		{
			double a = 0.0;
			string AnDocXMLDst = "";
			string strA="";
			string strB="";
			StringBuilder AnwserXML=new StringBuilder();
			AnwserXML.Append("<r>");
			string[] result= new string[3]; result[0]="0";result[1]="";result[2]="0";
			PublicFunction pfun=new PublicFunction();
			Degree = pfun.GetDocPassRate("86");
			string sNo=pfun.GetBusinessNo(sM0001,sM0002);
			// These three calls run before the try, so an exception from them leaves CheckDocX
			// instead of being logged and turned into a fail.
			docM07.LoadXml(pfun.GetContractInfo(sM0001,sNo));
			try
			{
				// An empty argument means grade the stored copy: column M0018 holds the document
				// as UTF-8 bytes.
				if (AnXML == "")
				{
					ds = Pz_ope.LoadDoc(sM0001, sM0002);
					// A null column gives an empty ToString, which skips the byte[] cast;
					// AnDocXMLDst then stays empty, LoadXml throws, and the catch marks the
					// document failed.
					if (ds.Tables[0].Rows[0]["M0018"].ToString() != "")
					{
						byte[] DocXML = (byte[])ds.Tables[0].Rows[0]["M0018"];
						AnDocXMLDst = System.Text.Encoding.UTF8.GetString(DocXML);
					}
				}
				else
				{
					AnDocXMLDst = AnXML;
				}
				doc.LoadXml(AnDocXMLDst);
				//检验第4项：依据信用证第13项。
				#region 4 4. 第13项“acknowledgement of payment"(收款认证人)：
				string AnM0707 = pfun.GetXmlNode(docM07, "M0707");
				string AnM0708 = pfun.GetXmlNode(docM07, "M0708");
				string AnM0847 = pfun.GetXmlNode(doc, "M8607");//收款认证人（本公司信息）、名称
				strB = String.Format("{0} {1}", AnM0707, AnM0708);
				// A result below 1 costs 1 - a, so a partial match such as a = 0.75 costs 0.25
				// rather than a full point.
				a = JudgeFunction.StringAnalyser(strB, AnM0847);
				if (a < 1)
				{
					ScoresDst -= (1 - a);
					strA = pfun.GetMsgStr("M86","1");
					AnwserXML.Append(pfun.SetXmlNode("M8607", strA, strB));
				}
				#endregion
				//检验第5项：
				#region 5 第14项“REQUIRED SIGNING OF TITLE DOCUMENT AS PER BANK'S CUSTODY INSTRUCTION"：
				string AnM0709 = pfun.GetXmlNode(docM07, "M0709");
				string AnM0739 = pfun.GetXmlNode(docM07, "M0739");
				string AnM0848 = pfun.GetXmlNode(doc, "M8608");//第14项　受益人

				strB = String.Format("{0} {1}", AnM0709, AnM0739);
				a = JudgeFunction.StringAnalyser(strB, AnM0848);
				if (a < 1)
				{
					ScoresDst -= (1 - a);
					strA = pfun.GetMsgStr("M86","2");
					AnwserXML.Append(pfun.SetXmlNode("M8608", strA, strB));
				}
				#endregion
				//检验第6项：
				#region 6 第16项签发日期应早于第23项号数：
				string AnM0849 = pfun.GetXmlNode(doc, "M8609");//第16项　签发日期
				string AnM0711 = pfun.GetXmlNode(docM07, "M0711");//第23项　号数 
				// An unparsable issue date costs a point; a parsable one costs a point only when
				// it falls before the M0711 date.
				if (JudgeFunction.StrIsDate(AnM0849))
				{
					DateTime AnDate711 = JudgeFunction.StrToDateTime(AnM0711);
					DateTime AnDate849 = JudgeFunction.StrToDateTime(AnM0849);
					if (AnDate849 < AnDate711)
					{
						ScoresDst--;
						strA = pfun.GetMsgStr("M86","4");
						AnwserXML.Append(pfun.SetXmlNode("M8609", strA, ""));
					}
				}
				else
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","3");
					AnwserXML.Append(pfun.SetXmlNode("M8609", strA, ""));
				}
				#endregion
				//检验第7项：
				#region 7 第25项应与第23项相同
				string AnM0850 = pfun.GetXmlNode(doc, "M8610");//第25项　张数
				string AnM0701 = pfun.GetXmlNode(docM07, "M0701");//第23项　套数
				strB = AnM0701;
				// Only a failed equality costs a point here, and ImportantColumn is left
				// unchanged.
				if (!JudgeFunction.StrEquals(AnM0850, AnM0701))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","5");
					AnwserXML.Append(pfun.SetXmlNode("M8610", strA, strB));
				}
				#endregion
				//检验第8项：
				#region 9. 第26项签发日期与第31项倒签日期应一致(若有"出口批号"应一致)。
				string AnM0851 = pfun.GetXmlNode(doc, "M8611");//第26项　签发日期
				strB = AnM0711;
				// The M8611 date must equal the same M0711 date used by the previous check; a
				// non-date or a different date costs one point.
				if (JudgeFunction.StrIsDate(AnM0851))
				{
					DateTime AnDate = JudgeFunction.StrToDateTime(strB);
					DateTime AnDate851 = JudgeFunction.StrToDateTime(AnM0851);
					if (AnDate851 != AnDate)
					{
						ScoresDst--;
						strA = pfun.GetMsgStr("M86","6");
						AnwserXML.Append(pfun.SetXmlNode("M8611", strA, strB));
					}
				}
				else
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","6");
					AnwserXML.Append(pfun.SetXmlNode("M8611", strA, strB));
				}
				#endregion
				//检验第10项：
				#region 10. 第31项　BENEFICIARY'S CERTIFIED COPIES OF：
				string AnM0720 = pfun.GetXmlNode(docM07, "M0720");
				string AnM31 = "";
				// Maps the contract's payment-method code to its text. An unknown code leaves it
				// empty, so the expected string then starts with a space.
				switch (AnM0720.Trim())
				{
					case "1":
						AnM31 = "L/C";
						break;
					case "2":
						AnM31 = "D/A";
						break;
					case "3":
						AnM31 = "D/P";
						break;
					case "4":
						AnM31 = "T/T";
						break;
					default:
						break;
				}
				string AnM07201 = pfun.GetXmlNode(docM07, "M07201");
				string AnM3102 = "";
				switch (AnM07201.Trim())
				{
					case "1":
						AnM3102 = "AT SIGHT";
						break;
					case "2":
						AnM3102 = "AT 30 DAYS AFTER SIGHT";
						break;
					case "3":
						AnM3102 = "AT 45 DAYS AFTER SIGHT";
						break;
					case "4":
						AnM3102 = "AT 60 DAYS AFTER SIGHT";
						break;
					case "5":
						AnM3102 = "AT 90 DAYS AFTER SIGHT";
						break;
					default:
						break;
				}
				string AnM3105 = pfun.GetXmlNode(doc, "M8612");
				strB = String.Format("{0} {1}", AnM31, AnM3102);
				// Both sides are upper-cased, so for example codes "1" and "2" expect "L/C AT 30
				// DAYS AFTER SIGHT" in any letter case.
				if (!JudgeFunction.StrEquals(AnM3105.ToUpper(), strB.ToUpper()))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","7");
					AnwserXML.Append(pfun.SetXmlNode("M8612", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第11项：
				#region 11. 第31项　INCLUDING:(应与合同要求单据相符)：
				string AnM5225 = pfun.GetXmlNode(doc, "M8613").ToUpper();
				string AnM0722 = pfun.GetXmlNode(docM07, "M0722").ToUpper();
				string AnM0723 = pfun.GetXmlNode(docM07, "M0723").ToUpper();
				// Fails unless StrExistsStr holds for both contract values against M8613; strB
				// then lists the two values in the answer.
				if (!JudgeFunction.StrExistsStr(AnM5225, AnM0722) || !JudgeFunction.StrExistsStr(AnM5225, AnM0723))
				{
					strB = String.Format("必须含有{0}和{1}", AnM0722, AnM0723);
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","8");
					AnwserXML.Append(pfun.SetXmlNode("M8613", strA, strB));
				}
				#endregion
				//检验第12项：
				#region 12. 第31项　NEGOTIABLE COPIES OF CLEAN BILLS的地点(应与标题一致)：
				string AnM0712 = pfun.GetXmlNode(docM07, "M0712").ToUpper();
				string AnM0713 = pfun.GetXmlNode(docM07, "M0713");
				string AnM0814 = pfun.GetXmlNode(doc, "M8614").ToUpper();//第31项　NEGOTIABLE COPIES OF CLEAN BILLS的地点(应与标题一致)
				string AnM3115 = "";
				// The switch is case-sensitive and M0713 is not trimmed, so only these exact
				// spellings get a country. Any other value leaves an empty suffix, and the
				// expected text ends in a space.
				switch (AnM0713)
				{
					case "Capetown":
						AnM3115 = "Capetown,South Africa";
						break;
					case "Liverpool":
						AnM3115 = "Liverpool,UK";
						break;
					case "Melbourne":
						AnM3115 = "Melbourne,Australia";
						break;
					case "Hamburg":
						AnM3115 = "Hamburg,Germany";
						break;
					case "New York":
						AnM3115 = "New York,America";
						break;
					case "Nagoya":
						AnM3115 = "Nagoya,Japan";
						break;
					case "Rio De Janeiro":
						AnM3115 = "Rio De Janeiro,Brazil";
						break;
					case "Santiagos":
						AnM3115 = "Santiagos,Cuba";
						break;
					case "Shanghai":
						AnM3115 = "Shanghai,China";
						break;
					case "St.Petersburg":
						AnM3115 = "St.Petersburg,Russia";
						break;
					default:
						break;
				}
				// For example, a contract M0712 of "abc" and M0713 of "Hamburg" expects "ABC
				// HAMBURG,GERMANY".
				strB = String.Format("{0} {1}", AnM0712, AnM3115.ToUpper());
				if (!JudgeFunction.StrEquals(AnM0814, strB))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","9");
					AnwserXML.Append(pfun.SetXmlNode("M8614", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第13项：
				#region 13. 第33项　商品的具体情况（货物作文、数量单价、金额）：
				XmlNodeList Nodes01 = docM07.SelectNodes("//M08");
				XmlNodeList Nodes20 = doc.SelectNodes("//M20");
				// Each product can lose up to seven points: mark, name and specification,
				// quantity, unit, currency, unit price and total.
				int iWordsCount = 7;
				int ScoresScore = Nodes01.Count * iWordsCount;
				// Added before the count check, so with mismatched counts the product weight stays
				// in the denominator. With two products, for example, ScoresAll becomes 27 while
				// ScoresDst gains nothing.
				ScoresAll += ScoresScore;
				if (Nodes01.Count == Nodes20.Count)
				{
					ScoresDst += ScoresScore;
					foreach (XmlNode Node20 in Nodes20)
					{
						// A document line without an M2003 child makes InnerText throw; the catch
						// then fails the whole document.
						string AnM2003 = Node20.SelectSingleNode("M2003").InnerText;//编号
						XmlNode Node08 = OperationHelper.GetProductNode(docM07, AnM2003);
						#region 检查商品是否存在于合同
						if (Node08==null)
						{
							// An unknown product loses its whole seven-point share at once, and
							// the loop skips its field checks.
							ScoresDst -= iWordsCount;
							AnwserXML.Append(pfun.SetXmlNode("M2004",String.Format("<![CDATA[合同中没有编号为{0}的商品。]]>",AnM2003),""));
							continue;
						}
						#endregion
						DataSet dsProduct = pfun.GetProductInfo(AnM2003);
						// The expected name and specification combine this product-table value
						// with the contract's M0804, joined by a space.
						string AnB0407 = dsProduct.Tables[0].Rows[0]["B0407"].ToString();//商品图片
						string AnM2004 = Node20.SelectSingleNode("M2004").InnerText;//标志唛头
						if (AnM2004.Trim() == "")
						{
							ScoresDst--;
							strA = String.Format("商品{0}标志唛头未填写", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2004", strA, ""));
						}
						string AnM2005 = Node20.SelectSingleNode("M2005").InnerText;//货名规格
						string AnM0804 = Node08["M0804"].InnerText;//合同要求货名规格
						strB=String.Format("{0} {1}",AnB0407,AnM0804);
						a = JudgeFunction.StringAnalyser(strB, AnM2005);
						if (a < 1)
						{
							ScoresDst -= (1 - a);
							strA = String.Format("商品{0}货名规格填写不准确", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2005", strA, strB));
						}
						string AnM2006 = Node20.SelectSingleNode("M2006").InnerText;//销售数量
						string AnM0805 = Node08["M0805"].InnerText;
						strB = AnM0805;
						// A non-numeric quantity is treated the same as a wrong one. Values are
						// compared as numbers, so "10" and "10.0" match.
						if (JudgeFunction.StrIsDouble(AnM2006))
						{
							if (JudgeFunction.StrToDouble(AnM2006)!=JudgeFunction.StrToDouble(strB))
							{
								ScoresDst--;
								strA = String.Format("商品{0}销售数量与合同不符", AnM2003);
								AnwserXML.Append(pfun.SetXmlNode("M2006", strA, strB));
								ImportantColumn = false;
							}
						}
						else
						{
							ScoresDst--;
							strA = String.Format("商品{0}销售数量与合同不符", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2006", strA, strB));
							ImportantColumn = false;
						}
						string AnM2007 = Node20.SelectSingleNode("M2007").InnerText.Trim();//销售单位
						string AnM0806 = Node08["M0806"].InnerText.Trim();
						strB = AnM0806;
						if (!JudgeFunction.StrEquals(AnM2007,strB))
						{
							ScoresDst--;
							strA = String.Format("商品{0}销售单位错误", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2007", strA, strB));
							ImportantColumn = false;
						}
						string AnM2008 = Node20.SelectSingleNode("M2008").InnerText.Trim();//币种
						string AnM0807 = Node08["M0807"].InnerText.Trim();
						strB = AnM0807;
						if (!JudgeFunction.StrEquals(AnM2008,strB))
						{
							ScoresDst--;
							strA = String.Format("商品{0}币别错误", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2008", strA, strB));
							ImportantColumn = false;
						}
						string AnM2009 = Node20.SelectSingleNode("M2009").InnerText.Trim();//单价
						string AnM0808 = Node08["M0808"].InnerText.Trim();
						strB = AnM0808;
						if (JudgeFunction.StrIsDouble(AnM2009))
						{
							if (JudgeFunction.StrToDouble(AnM2009)!=JudgeFunction.StrToDouble(strB))
							{
								ScoresDst--;
								strA = String.Format("商品{0}单价与合同不符", AnM2003);
								AnwserXML.Append(pfun.SetXmlNode("M2009", strA, strB));
								ImportantColumn = false;
							}
						}
						else
						{
							ScoresDst--;
							strA = String.Format("商品{0}单价与合同不符", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2009", strA, strB));
							ImportantColumn = false;
						}
						string AnM2010 = Node20.SelectSingleNode("M2010").InnerText.Trim();//总价
						string AnM0809 = Node08["M0809"].InnerText.Trim();
						strB = AnM0809;
						if (JudgeFunction.StrIsDouble(AnM2010))
						{
							if (JudgeFunction.StrToDouble(AnM2010) != JudgeFunction.StrToDouble(strB))
							{
								ScoresDst--;
								strA = String.Format("商品{0}总价与合同不符", AnM2003);
								AnwserXML.Append(pfun.SetXmlNode("M2010", strA, strB));
								ImportantColumn = false;
							}
						}
						else
						{
							ScoresDst--;
							strA = String.Format("商品{0}总价与合同不符", AnM2003);
							AnwserXML.Append(pfun.SetXmlNode("M2010", strA, strB));
							ImportantColumn = false;
						}
					}
				}
				else
				{
					// A count mismatch adds a finding without subtracting points, because the
					// product weight was never added to ScoresDst.
					AnwserXML.Append(pfun.SetXmlNode("M2004", "商品明细条数与合同不符。", ""));
				}
				#endregion
				//检验第14项：
				#region 14. 第37项　Certificate of Country of Origin(应与合同要求相符)
				string AnM0714 = pfun.GetXmlNode(docM07, "M0714").Trim();
				string AnM3714 = pfun.GetXmlNode(doc, "M8615").Trim();
				strB = AnM0714;
				if (!JudgeFunction.StrEquals(strB, AnM3714))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","10");
					AnwserXML.Append(pfun.SetXmlNode("M8615", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第15项：
				#region 15. 第37项　Inspection Certificate(应具体到值，合同有要求检验报告应具体到签发人哪一级)
				string AnM0715 = pfun.GetXmlNode(docM07, "M0715").Trim();
				string AnM3715 = pfun.GetXmlNode(doc, "M8616").Trim();
				strB = AnM0715;
				if (!JudgeFunction.StrEquals(strB, AnM3715))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","11");
					AnwserXML.Append(pfun.SetXmlNode("M8616", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第16项：
				#region 16. 第37项　Policy油轮保险单或保险凭证(应具体到值，通知谁装船，是本保险公司、还是本公司)
				string AnM0717 = pfun.GetXmlNode(docM07, "M0717").Trim();
				string AnM3717 = pfun.GetXmlNode(doc, "M8617").Trim();
				strB = AnM0717;
				if (!JudgeFunction.StrEquals(strB, AnM3717))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","12");
					AnwserXML.Append(pfun.SetXmlNode("M8617", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第17项：
				#region 17. 第37项　Beneficiary's Certificate：
				string AnM0718 = pfun.GetXmlNode(docM07, "M0718").Trim();
				string AnM3718 = pfun.GetXmlNode(doc, "M8618").Trim();
				strB = AnM0718;
				// Compared numerically: a non-numeric entry always fails, and the contract value
				// is converted without its own check.
				if (JudgeFunction.StrIsDouble(AnM3718))
				{
					if (JudgeFunction.StrToDouble(AnM3718) != JudgeFunction.StrToDouble(strB))
					{
						ScoresDst--;
						strA = pfun.GetMsgStr("M86","13");
						AnwserXML.Append(pfun.SetXmlNode("M8618", strA, strB));
						ImportantColumn = false;
					}
				}
				else
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","13");
					AnwserXML.Append(pfun.SetXmlNode("M8618", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				//检验第18项：
				#region 18. 第46项　Description of goods(应与信用证存在条款相同。例如我司最初的信用证要求形式发票，我公司却制作成商业发票，应申请改证)：
				string AnM0719 = pfun.GetXmlNode(docM07, "M0719").ToUpper();
				string AnM3719 = pfun.GetXmlNode(doc, "M8619").ToUpper();
				strB = AnM0719;
				if (!JudgeFunction.StrEquals(AnM3719, strB))
				{
					ScoresDst--;
					strA = pfun.GetMsgStr("M86","14");
					AnwserXML.Append(pfun.SetXmlNode("M8619", strA, strB));
					ImportantColumn = false;
				}
				#endregion
				// For example, with one contract product ScoresAll is 20. If one fixed check
				// fails, the score is 19 / 20 * 100 = 95.
				Scores=(ScoresDst/ScoresAll)*100;
				// Equal to the threshold counts as a pass.
				if (Scores < Degree)
				{
					result[0] = "1";
				}
				else
				{
					result[0] = "0";
				}
				result[2]=Scores.ToString();
			}
			catch (Exception ex)
			{
				// Any exception during loading or checking marks the document failed. result[2]
				// keeps its previous value, and the findings gathered so far are still returned.
				result[0] = "1";
				LogManager.Instance.Write(LogLevel.ERROR, ex);
			}
			// Both conditions must hold. A score of 95 with one failed essential check still
			// produces the nopass item.
			if (result[0] == "0" && ImportantColumn == true)
			{
				AnwserXML.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
			}
			else
			{
				AnwserXML.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
			}
			AnwserXML.Append("</r>");
			result[1] = AnwserXML.ToString();
			return result;
		}
	}
}
