/*
 * Scores one submitted form against the company, business, contract and product records and
 * returns a pass flag, an XML list of findings and a percentage score. CheckDocX first loads the
 * reference data, then reads the form XML, either passed in or taken from the stored record. It
 * runs fourteen field checks in order, each taking one point off ScoresDst and appending an <i>
 * node with the expected value. Finally it turns the remaining points into a percentage and
 * compares it with the pass rate read for form "37".
 */
using System;
using System.Data;
using System.Text;
using System.Xml;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.PingZheng;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
	public class CheckDocM37
	{
		/// <summary>
		/// Holds the stored record and is filled only when CheckDocX is called with an empty
		/// string.
		/// </summary>
		DataSet ds;
		string sM0001="";
		string sM0002="0";
		double Degree=50;
		/// <summary>
		/// Both counters start at 14, one point per check. They are never reset inside CheckDocX,
		/// so a second call on the same instance keeps lowering them.
		/// </summary>
		double ScoresAll=14;
		double ScoresDst=14;
		double Scores=0;
		PZ_Operation Pz_ope=new PZ_Operation();
		/// <summary>
		/// Public so callers can read the parsed form and the contract XML after CheckDocX has run.
		/// </summary>
		public XmlDocument doc=new XmlDocument();
		public XmlDocument docM07=new XmlDocument();
		public CheckDocM37()
		{
		
		}
		public CheckDocM37(string M0001,string M0002)
		{
			sM0001=M0001;
			sM0002=M0002;
		}
		/// <summary>
		/// re[0] is "0" for pass and "1" for fail, re[1] is the XML report wrapped in &lt;r&gt;,
		/// and re[2] is the score as text. The lookups before the try block are not guarded, so
		/// their exceptions reach the caller.
		/// </summary>
		public string[] CheckDocX(string AnXML)
		{
			string Strtmp="";
			string sDoc="";
			PublicFunction func=new PublicFunction();
			DataSet dsCompany=func.GetCompanyInfo(sM0001);
			this.Degree=(double)func.GetDocPassRate("37");
			// The business number derived here drives every record lookup, while the raw sM0002 is
			// still passed to LoadDoc below.
			string M0002=func.GetBusinessNo(sM0001,sM0002);
			DataSet dsM02=func.GetBusinessData(sM0001,M0002);
			docM07.LoadXml(func.GetContractInfo(sM0001,M0002));
			StringBuilder xmlstr=new StringBuilder();
			xmlstr.Append("<r>");
			string[] re=new string[3];
			re[0]="0";
			re[1]="";
			re[2]="0";
			try
			{
				string tmpa="";
				// An empty AnXML means the stored document's M0018 bytes are decoded as UTF-8. If
				// that column is empty, tmpa stays "", LoadXml throws and the catch marks the form
				// as failed.
				if(AnXML=="")
				{
					ds=Pz_ope.LoadDoc(sM0001,sM0002);
					if(ds.Tables[0].Rows[0]["M0018"].ToString()!="")
					{
						byte[] xmlbyte=(byte[])ds.Tables[0].Rows[0]["M0018"];
						tmpa=System.Text.Encoding.UTF8.GetString(xmlbyte);
					}
				}
				else
				{
					tmpa=AnXML;	
				}
				doc.LoadXml(tmpa);
				
				//海关批文编号
				string M3707=func.GetXmlNode(doc,"M3707").Trim();
				string M0407=dsCompany.Tables[0].Rows[0]["A0407"].ToString().Trim();
				sDoc=M0407;//从单位表（A0407字段）取值
				if(!JudgeFunction.StrEquals(M3707,sDoc))
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","1");
					xmlstr.Append(func.SetXmlNode("M3707",Strtmp,sDoc));
				}
				
				
				//进料日期
				string M3708=func.GetXmlNode(doc,"M3708").Trim();
				string M3709=func.GetXmlNode(doc,"M3709").Trim();
				string M3710=func.GetXmlNode(doc,"M3710").Trim();
				// Year, month and day come from three separate nodes and are joined with hyphens
				// so they can be validated as one date.
				string M3708tmp=M3708+"-"+M3709+"-"+M3710;
				if(JudgeFunction.StrIsDate(M3708tmp))
				{
					string M0711=func.GetXmlNode(docM07,"M0711");
					DateTime M0711d=JudgeFunction.StrToDateTime(M0711);
					DateTime M3708d=JudgeFunction.StrToDateTime(M3708tmp);
					// Only an entry date earlier than the contract's M0711 date is penalised.
					// Equal or later dates pass.
					if(M3708d<M0711d)
					{
						ScoresDst--;
						Strtmp=func.GetMsgStr("M37","3");
						xmlstr.Append(func.SetXmlNode("M3708",Strtmp,""));
					}

				}
				else
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","2");
					xmlstr.Append(func.SetXmlNode("M3708",Strtmp,""));
				}
				
				//运输工具名称
				string M3711=func.GetXmlNode(doc,"M3711").Trim();
				string M0728=func.GetDocMNo(sM0001,M0002,28).Trim();
				sDoc=M0728;//从M28单据中取运输工具名称（M0728字段）
				if(!JudgeFunction.StrEquals(sDoc,M3711))
				{
					ScoresDst--;
					Strtmp=func.GetMsgStr("M37","4");
					xmlstr.Append(func.SetXmlNode("M3711",Strtmp,sDoc));
				}
				
				
				
				//提运单号
				string M3712=func.GetXmlNode(doc,"M3712").Trim();
				string M0719=func.GetDocMNo(sM0001,M0002,19).Trim();
				sDoc=M0719;	//从M19单据中取运单编号（M0719字段）
				if(!JudgeFunction.StrEquals(sDoc,M3712))
				{
					ScoresDst--;
					Strtmp=func.GetMsgStr("M37","5");
					xmlstr.Append(func.SetXmlNode("M3712",Strtmp,sDoc));
				}
				
				//产品编号
				string M3713=func.GetXmlNode(doc,"M3713").Trim();
				string A0708=func.GetHeTongPRNo(sM0001,M0002);
				DataSet dsProduct=func.GetProductInfo(A0708);
				string Bprdno=dsProduct.Tables[0].Rows[0]["B0403"].ToString().Trim();
				sDoc=Bprdno;	//从产品表(B0403)取值
				if(!JudgeFunction.StrEquals(sDoc,M3713))
				{
					ScoresDst--;
					Strtmp=func.GetMsgStr("M37","6");
					xmlstr.Append(func.SetXmlNode("M3713",Strtmp,sDoc));
				}
				
				//贸易国别
				string M3714=func.GetXmlNode(doc,"M3714").Trim();
				string sGocid=dsM02.Tables[0].Rows[0]["M0131"].ToString().Trim();
				DataSet dsGoc=func.GetB02Info(sGocid);
				string GocName=dsGoc.Tables[0].Rows[0]["B0202"].ToString().Trim();
				sDoc=GocName;	//根据市放取贸易国别名称
				if(!JudgeFunction.StrEquals(sDoc,M3714))
				{
					ScoresDst--;
					Strtmp=func.GetMsgStr("M37","7");
					xmlstr.Append(func.SetXmlNode("M3714",Strtmp,sDoc));
				}
				
				//贸易方式
				string M3715=func.GetXmlNode(doc,"M3715").Trim();
				sDoc="一般贸易";	//固定值：一般贸易
				if(!JudgeFunction.StrEquals(M3715,sDoc))
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","8");
					xmlstr.Append(func.SetXmlNode("M3715",Strtmp,sDoc));
				
				}

				
				//付款方式
				bool bPay=false;
				
				// The value is upper-cased so that lower-case entries such as "l/c" still match
				// the Latin abbreviations.
				string M3716=func.GetXmlNode(doc,"M3716").Trim().ToUpper();
				string M0720=func.GetXmlNode(docM07,"M0720");
				switch(M0720.Trim())
				{
					case "1":	//信用证
						if(M3716=="信用证"||M3716=="L/C"||M3716=="6")
						{
							bPay=true;
						}
						sDoc="信用证,L/C或6";
						break;
					case "3":	//付款交单
						if(M3716=="付款交单"||M3716=="D/P"||M3716=="4")
						{
							bPay=true;
						}
						sDoc="付款交单,D/P或4";
						break;
					case "2":	//承兑交单
						if(M3716=="承兑交单"||M3716=="D/A"||M3716=="5")
						{
							bPay=true;
						}
						sDoc="承兑交单,D/A或5";
						break;
					case "4":
						if(M3716=="电汇"||M3716=="T/T"||M3716=="1")
						{
							bPay=true;
						}
						sDoc="电汇,T/T或1";
						break;
					// Any other M0720 code leaves bPay false, so this check always costs a point.
					default:
						break;
				}
				if(!bPay)
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","9");
					xmlstr.Append(func.SetXmlNode("M3716",Strtmp,sDoc));
				}
				
				
				//许可证有效期
				string M3717=func.GetXmlNode(doc,"M3717").Trim();
				// Each path costs at most one point: an invalid date, a mismatch, or a missing
				// M0512 value.
				if(JudgeFunction.StrIsDate(M3717))
				{
					string UsedTime="";
					try
					{
						XmlDocument docm05=new XmlDocument();
						docm05.LoadXml(func.GetM05(sM0001,M0002));
						UsedTime=func.GetXmlNode(docm05,"M0512");
					}
					catch
					{
						
					}
					// A blank value can also come from the swallowed exception above, when the M05
					// XML cannot be loaded.
					if(UsedTime!="")
					{
						sDoc=UsedTime;
						if(!JudgeFunction.DateStrEquals(sDoc,M3717))
						{
							ScoresDst--;
							Strtmp =func.GetMsgStr("M37","11");
							xmlstr.Append(func.SetXmlNode("M3717",Strtmp,sDoc));
						}
					}
					else
					{
						
						// Dropping both counters takes this check out of the total. For example,
						// with no other errors the score is 13/13*100 = 100.
						ScoresDst--;
						ScoresAll--;
					}
				}
				else
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","10");
					xmlstr.Append(func.SetXmlNode("M3717",Strtmp,""));
				}
				
				//币制
				string M0717=func.GetXmlNode(docM07,"M0717").Trim();
				string M3718=func.GetXmlNode(doc,"M3718").Trim();
				sDoc=M0717;
				if(!JudgeFunction.StrEquals(sDoc,M3718))
				{
					ScoresDst--;
					Strtmp =func.GetMsgStr("M37","12");
					xmlstr.Append(func.SetXmlNode("M3718",Strtmp,sDoc));
				}
				
				//总价
				string M0718=func.GetXmlNode(docM07,"M0718").Trim();
				string M3719=func.GetXmlNode(doc,"M3719").Trim();
				sDoc=M0718;
				if(JudgeFunction.StrIsDouble(M3719))
				{
					// Comparison uses exact double inequality, unlike the DoubleEquals call used
					// for the transaction price below.
					if(JudgeFunction.StrToDouble(M3719)!=JudgeFunction.StrToDouble(sDoc))
					{
						ScoresDst-=1;
						Strtmp =func.GetMsgStr("M37","13");
						xmlstr.Append(func.SetXmlNode("M3719",Strtmp,sDoc));
					}
				}
				else
				{
					ScoresDst-=1;
					Strtmp =func.GetMsgStr("M37","13");
					xmlstr.Append(func.SetXmlNode("M3719",Strtmp,sDoc));
				}
				
				//成交价格
				double dbM0140=JudgeFunction.StrToDouble(dsM02.Tables[0].Rows[0]["M0140"].ToString().Trim());
				double dbM0143=JudgeFunction.StrToDouble(dsM02.Tables[0].Rows[0]["M0143"].ToString().Trim());
				double dbM0144=JudgeFunction.StrToDouble(dsM02.Tables[0].Rows[0]["M0144"].ToString().Trim());
				string sM0137=dsM02.Tables[0].Rows[0]["M0137"].ToString().Trim();
				DataSet dsRate=OperationHelper.GetB1107(sM0137,"USD");
				double db1107=double.Parse(dsRate.Tables[0].Rows[0]["b1107"].ToString());
				// The amount is divided by the rate and rounded to two decimals through a string.
				// For example, 100 / 6.5 = 15.3846 becomes 15.38.
				double dbHuan=double.Parse((dbM0143/db1107).ToString("0.00"));
				double dbMoney=0;
				string m0106=dsM02.Tables[0].Rows[0]["M0106"].ToString().Trim();
				// For M0106 codes 1 and 4 the price is M0140 as is. For codes 2 and 5 both
				// deductions apply, so M0140=1000, dbHuan=15.38 and M0144=20 give 964.62. Any
				// other code subtracts only dbHuan.
				if(m0106=="1"||m0106=="4")
				{
					dbMoney=dbM0140;
				}
				else if(m0106=="2"||m0106=="5")
				{
					dbMoney=dbM0140-dbHuan-dbM0144;
				}
				else
				{
					dbMoney=dbM0140-dbHuan;
				}
				sDoc=dbMoney.ToString();
				
				string M3720=func.GetXmlNode(doc,"M3720").Trim();
				
				if(JudgeFunction.StrIsDouble(M3720))
				{
					double tdoc=JudgeFunction.StrToDouble(M3720);
					if(!JudgeFunction.DoubleEquals(dbMoney,tdoc))
					{
						ScoresDst-=1;
						Strtmp =func.GetMsgStr("M37","14");
						xmlstr.Append(func.SetXmlNode("M3720",Strtmp,sDoc));
					}
				}
				else
				{
					ScoresDst-=1;
					Strtmp =func.GetMsgStr("M37","14");
					xmlstr.Append(func.SetXmlNode("M3720",Strtmp,sDoc));
				}
				
				string M3721=func.GetXmlNode(doc,"M3721").Trim();
				// The second currency field is checked against the same contract currency as
				// M3718.
				sDoc=M0717;
				if(!JudgeFunction.StrEquals(sDoc,M3721))
				{
					ScoresDst-=1;
					Strtmp=func.GetMsgStr("M37","15");
					xmlstr.Append(func.SetXmlNode("M3721",Strtmp,sDoc));
				}

				//申请批文备案数量
				string M3724=func.GetXmlNode(doc,"M3724").Trim();
				// The declared quantity is compared with the contract's M0718 value, the same
				// figure used for the total price.
				sDoc=M0718;
				if(JudgeFunction.StrIsDouble(M3724))
				{
					if(JudgeFunction.StrToDouble(M3724)!=JudgeFunction.StrToDouble(sDoc))
					{
						ScoresDst-=1;
						Strtmp=func.GetMsgStr("M37","16");
						xmlstr.Append(func.SetXmlNode("M3724",Strtmp,sDoc));
					}
				}
				else
				{
					ScoresDst-=1;
					Strtmp=func.GetMsgStr("M37","16");
					xmlstr.Append(func.SetXmlNode("M3724",Strtmp,sDoc));
				}
				// The score is ScoresDst as a percentage of ScoresAll. For example, three failed
				// checks give 11/14*100 ≈ 78.57, which passes whenever the rate from
				// GetDocPassRate is at most that value.
				Scores=(double)ScoresDst/ScoresAll*100;
				if(Scores<Degree)
				{
					re[0]="1";
				}
				else
				{
					re[0]="0";
				}
				// This line is only reached without an exception. After a caught exception, re[2]
				// keeps its initial "0".
				re[2]=Scores.ToString();			
			}
			catch(Exception ex)
			{
				re[0]="1";
				Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Error,ex);
			}
			// Exactly one closing pass or nopass item is appended after all field findings,
			// including when an exception occurred.
			if(re[0]=="0")
			{
				xmlstr.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
			}
			else
			{
				xmlstr.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
			}
			xmlstr.Append("</r>");
			re[1]=xmlstr.ToString();
			return re;
		}
	}
}
