/*
 * Grades one submitted M93 form by comparing its XML fields with company, business and contract
 * data fetched through PublicFunction for the contract code and step given to the constructor.
 * CheckDocX starts each call from 36 points and deducts for every mismatch, appending one item per
 * fault to an XML message list. It then turns the remaining points into a percentage and compares
 * that with the pass rate. It returns three strings: "0" for pass or "1" for fail, the message
 * XML, and the score. The parsed form and contract stay in the public doc and docM07 fields after
 * the call.
 */
using System;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using Sydelia.SimTradeV4.Client.CheckDocFolder;
using Sydelia.SimTradeV4.Client.PingZheng;


namespace Sydelia.SimTradeV4.Client.DocCheck
{
  /// <summary>
	/// CheckDocM93 含税差价科目销售结算报账单
	/// </summary>
	public class CheckDocM93
	{
		/// <summary>
		/// Holds the stored form row when CheckDocX reads the form from the database instead of
		/// from its argument.
		/// </summary>
		DataSet ds;

		private string sM0001="";
		private string sM0002="0";
		/// <summary>
		/// Pass threshold in percent; the 50 is only an initial value and is replaced on every
		/// CheckDocX call by GetDocPassRate.
		/// </summary>
		double Degree=50;
		/// <summary>
		/// ScoresAll is the number of points in play and ScoresDst the points left after
		/// deductions; CheckDocX resets both to 36 so repeated calls on one instance start fresh.
		/// </summary>
		double ScoresAll=36;
		double ScoresDst=36;
		double Scores=0.0;
		PZ_Operation  Pz_ope=new PZ_Operation();
		
      public XmlDocument doc=new XmlDocument();
	  public XmlDocument docM07=new XmlDocument();

		public CheckDocM93()
		{
		}

		//构造设置合同编码与单据步骤序号的方法
		public CheckDocM93(string M0001,string M0002)
		{
			sM0001=M0001;
			sM0002=M0002;
		}

		//M93 含税差价科目销售结算报账单
		public string[] CheckDocX(string AnXML)
		{
			#region 初始化
			double PrintValue=1.0;
			ScoresAll=36;
			ScoresDst=36;
			string Msgstr="";
			string XMLstr="";
			string Valuestr="";

			// These lookups run before the try block, so an exception from them propagates to the
			// caller instead of producing a failing result.
			PublicFunction PubFun=new PublicFunction();
            DataSet ds_CompanyInfo_BuyCompany=PubFun.GetCompanyInfo(sM0001);
			Degree=PubFun.GetDocPassRate("79");
			string M0003=PubFun.GetBusinessNo(sM0001,sM0002);
            DataSet ds_Business=PubFun.GetBusinessData(sM0001,M0003);
			
			//获取单据xml信息
			XmlDocument docM30=new XmlDocument();
			string AnM23XML=PubFun.GetM30(sM0001,M0003);
			DataSet ds_Business_M30=PubFun.GetBusinessData(sM0001,M0003);
			
			StringBuilder MsgXml=new StringBuilder();
			MsgXml.Append("<r>");  //定义xml开头
			
			// Defaults are pass flag "0", empty message XML and score "0"; a run that aborts into
			// the catch block returns score "0", because the score is only written after grading
			// completes.
			string[] Resultstr=new string[3];
			Resultstr[0]="0";
			Resultstr[1]="";
			Resultstr[2]="0";
			
			#endregion 

			try
			{
				// Row 0 of the business data must exist, or the catch fails the form; its M0132 and
				// M0133 columns name the upper and down companies.
				DataSet ds_CompanyInfo_UpperCompany=PubFun.GetCompanyInfo(ds_Business.Tables[0].Rows[0]["M0132"].ToString());
				DataSet ds_CompanyInfo_DownCompany=PubFun.GetCompanyInfo(ds_Business.Tables[0].Rows[0]["M0133"].ToString());

				docM07.LoadXml(PubFun.GetContractInfo(sM0001,M0003));

				if (AnXML=="")  //从数据库中取
				{
					ds=Pz_ope.LoadDoc(sM0001,sM0002);
					// A DBNull column converts to an empty string, so the cast is skipped and
					// XMLstr stays empty; LoadXml then throws, which the catch turns into a fail.
					if (ds.Tables[0].Rows[0]["M0018"].ToString()!="")
					{
						// The stored form is held as UTF-8 encoded bytes.
						byte[] MyByteArray=(byte[])ds.Tables[0].Rows[0]["M0018"];
						XMLstr=Encoding.UTF8.GetString(MyByteArray);
					}
				}
				else    //从WEBSERVICE中取
				{
					XMLstr=AnXML;
				}

				doc.LoadXml(XMLstr);

				#region 单据检验

				//9307  贸易合同号
				Valuestr=PubFun.GetXmlNode(doc,"M9307");
				// The expected contract number is the down company's A0408 column.
				string CorrentValue_M0711=ds_CompanyInfo_DownCompany.Tables[0].Rows[0]["A0408"].ToString().Trim();
				if (!JudgeFunction.StrEquals(Valuestr,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//196
					Msgstr=PubFun.GetMsgStr("M93","1");
					MsgXml.Append(PubFun.SetXmlNode("M9307",Msgstr,CorrentValue_M0711));
				}
       	
				//9308  生成结算报告的截止日期
				Valuestr=PubFun.GetXmlNode(doc,"M9308");
				if (JudgeFunction.StrIsDate(Valuestr))   //生成结算日期为日期型
				{
					string M0711Value=PubFun.GetXmlNode(docM07,"M0711");
					if (JudgeFunction.StrIsDate(M0711Value))      //合同签订
					{
						DateTime CheckDateTime=JudgeFunction.StrToDateTime(Valuestr);
						DateTime M0711DateTime=JudgeFunction.StrToDateTime(M0711Value);
						// A cutoff date earlier than the contract's M0711 date is a hard fail:
						// setting Resultstr[0] here makes the later score comparison skip, so the
						// form fails whatever its score.
						if (CheckDateTime<M0711DateTime)  
						{
							Resultstr[0]="1";
							ScoresDst=ScoresDst-1;	//194
							Msgstr=PubFun.GetMsgStr("M93","69");
							MsgXml.Append(PubFun.SetXmlNode("M9308",Msgstr,""));
						}
					}
				}
				else       
				{
					ScoresDst=ScoresDst-1;	//193
					Msgstr=PubFun.GetMsgStr("M93","2");
					MsgXml.Append(PubFun.SetXmlNode("M9308",Msgstr,""));
				}

				//9309  按月结算
				string M9309=PubFun.GetXmlNode(doc,"M9309");
				string M9310=PubFun.GetXmlNode(doc,"M9310");
				string M9311=PubFun.GetXmlNode(doc,"M9311");
				// Passes only when M9309 is not "0" and neither M9310 nor M9311 is "1".
				if (M9309.Trim().Equals("0") || M9310.Trim().Equals("1") || M9311.Trim().Equals("1"))
				{
					ScoresDst=ScoresDst-1;	//192
					Msgstr=PubFun.GetMsgStr("M93","3");
					MsgXml.Append(PubFun.SetXmlNode("M9309",Msgstr,""));
				}

				//9312  价格变动才结算
				string M9312=PubFun.GetXmlNode(doc,"M9312");
				string M9313=PubFun.GetXmlNode(doc,"M9313");
				// Exactly one of M9312 and M9313 must be "1": both "0" and both "1" each cost a
				// point.
				if (M9312.Trim().Equals("0") && M9313.Trim().Equals("0"))
				{
					ScoresDst=ScoresDst-1;	//191
					Msgstr=PubFun.GetMsgStr("M93","4");
					MsgXml.Append(PubFun.SetXmlNode("M9312",Msgstr,""));
				}

				if (M9312.Trim().Equals("1") && M9313.Trim().Equals("1"))
				{
					ScoresDst=ScoresDst-1;	//190
					Msgstr=PubFun.GetMsgStr("M93","5");
					MsgXml.Append(PubFun.SetXmlNode("M9312",Msgstr,""));
				}

				//9315 乙方名称	9343 供应商名称
				Valuestr=PubFun.GetXmlNode(doc,"M9315");
				string Value_M0717=PubFun.GetXmlNode(docM07,"M0717");
				string Checkstr=PubFun.GetXmlNode(doc,"M9343");
				CorrentValue_M0711=Value_M0717;
				// A wrong M9315 costs two points, because M9343 is then judged against the same
				// contract value; when M9315 is right, M9343 must equal it.
				if (!JudgeFunction.StrEquals(Valuestr,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//189
					Msgstr=PubFun.GetMsgStr("M93","7");
					MsgXml.Append(PubFun.SetXmlNode("M9315",Msgstr,CorrentValue_M0711));
					ScoresDst=ScoresDst-1;	//143
					Msgstr=PubFun.GetMsgStr("M93","55");
					MsgXml.Append(PubFun.SetXmlNode("M9343",Msgstr,CorrentValue_M0711));
				}
				else
				{
					CorrentValue_M0711=Valuestr;
					if (!JudgeFunction.StrEquals(Checkstr,CorrentValue_M0711))
					{
						ScoresDst=ScoresDst-1;	//141
						Msgstr=PubFun.GetMsgStr("M93","56");
						MsgXml.Append(PubFun.SetXmlNode("M9343",Msgstr,CorrentValue_M0711));
					}
				}

				//9316--M08中本次付款的增值税 1：17  2：13
				Valuestr=PubFun.GetXmlNode(doc,"M9316");
				PubFun.GetXmlNode(docM07,"M0718");
				//9344--M22中国外供应商价税合计
				Checkstr=PubFun.GetXmlNode(doc,"M9344");
				string MyRate=ds_Business_M30.Tables[0].Rows[0]["M0164"].ToString();	//根据预算中的
				string MyRate_New=ds_Business_M30.Tables[0].Rows[0]["M0163"].ToString();	//根据后备参考汇率
				if (JudgeFunction.StrIsDouble(Valuestr))
				{
					double CheckValue=0;
					double Checkstr_value=0;
					double CorrentValue_M0711_value=1;
					// double.Parse throws on a non-numeric M0163, which the catch turns into a
					// fail of the whole form.
					CorrentValue_M0711_value=double.Parse(MyRate_New);
					CheckValue=JudgeFunction.StrToDouble(Valuestr);
					Checkstr_value=JudgeFunction.StrToDouble(Checkstr);
					// A wrong M9316 costs two points, with M9344 reported alongside it; otherwise
					// M9344 must equal M9316.
					if (!JudgeFunction.DoubleEquals(CorrentValue_M0711_value,CheckValue))
					{
						CorrentValue_M0711=CorrentValue_M0711_value.ToString();
						ScoresDst=ScoresDst-1;	//187
						Msgstr=PubFun.GetMsgStr("M93","10");
						MsgXml.Append(PubFun.SetXmlNode("M9316",Msgstr,CorrentValue_M0711));
						ScoresDst=ScoresDst-1;	//193
						Msgstr=PubFun.GetMsgStr("M93","57");
						MsgXml.Append(PubFun.SetXmlNode("M9344",Msgstr,CorrentValue_M0711));
					}
					else
					{
						CorrentValue_M0711=Valuestr;
						if (!JudgeFunction.DoubleEquals(CheckValue,Checkstr_value))
						{
							ScoresDst=ScoresDst-1;	//188
							Msgstr=PubFun.GetMsgStr("M93","58");
							MsgXml.Append(PubFun.SetXmlNode("M9344",Msgstr,CorrentValue_M0711));
						}
					}
				}
				else
				{
					ScoresDst=ScoresDst-1;	//187
					Msgstr=PubFun.GetMsgStr("M93","10");
					MsgXml.Append(PubFun.SetXmlNode("M9316",Msgstr,""));
					ScoresDst=ScoresDst-1;	//193
					Msgstr=PubFun.GetMsgStr("M93","57");
					MsgXml.Append(PubFun.SetXmlNode("M9344",Msgstr,""));
				}

				//9317国内供应商名称
				string M9317=PubFun.GetXmlNode(doc,"M9317").Trim();
				if (M9317.Trim()=="")
				{
					ScoresDst=ScoresDst-1;	//185
					Msgstr=PubFun.GetMsgStr("M93","12");
					MsgXml.Append(PubFun.SetXmlNode("M9317",Msgstr,""));
				}

				#region 补充15栏金额校验与2006/3/20  新添加10栏金额与15栏金额是否一致的判断
				//9318--外方单位名称  9319--报账总金额  9320--税号  9321--传真  9322--外贸合同号
				//9323--传真
			
				string M9318=PubFun.GetXmlNode(doc,"M9318");	//外方单位名称
				string M9319=PubFun.GetXmlNode(doc,"M9319");	//报账总金额
				string M9320=PubFun.GetXmlNode(doc,"M9320");	//税号
				string M9321=PubFun.GetXmlNode(doc,"M9321");	//传真
				string M9322=PubFun.GetXmlNode(doc,"M9322");	//外贸合同号
				string M9323=PubFun.GetXmlNode(doc,"M9323");	//传真
				
				//补充15栏金额校验
				string M0802="";
				// An empty M9319 removes its three checks from scoring. M9319 becomes "0" and
				// three points leave both ScoresAll and ScoresDst, so 36/36 becomes 33/33 and the
				// score stays 100 if nothing else is wrong.
				if (!JudgeFunction.StrEquals(M9319,""))
				{
					CorrentValue_M0711=Value_M0717;
					if (!JudgeFunction.StrEquals(M9318,CorrentValue_M0711))
					{
						ScoresDst=ScoresDst-1;	//184
						Msgstr=PubFun.GetMsgStr("M93","13");
						MsgXml.Append(PubFun.SetXmlNode("M9318",Msgstr,CorrentValue_M0711));
					}

					// The expected M9320 comes from GetA0802 for the contract's M0717 party.
					M0802=PubFun.GetA0802(sM0001,Value_M0717).Trim();
					CorrentValue_M0711=M0802;
					if (!JudgeFunction.StrEquals(M9320,CorrentValue_M0711))
					{
						ScoresDst=ScoresDst-1;	//178
						Msgstr=PubFun.GetMsgStr("M93","23");
						MsgXml.Append(PubFun.SetXmlNode("M9320",Msgstr,CorrentValue_M0711));
					}
				}
				else
				{
					M9319="0";
					ScoresAll=ScoresAll-1;
					ScoresDst=ScoresDst-1;	//178
					ScoresAll=ScoresAll-1;  //31
					ScoresDst=ScoresDst-1;	//178
					ScoresAll=ScoresAll-1;  //30
					ScoresDst=ScoresDst-1;	//178
				}

				//9321--上家传真
				if (!JudgeFunction.StrEquals(M9322,""))
				{
					CorrentValue_M0711=Value_M0717;
					if (!JudgeFunction.StrEquals(M9321,CorrentValue_M0711))
					{
						ScoresDst=ScoresDst-1;	//181
						Msgstr=PubFun.GetMsgStr("M93","26");
						MsgXml.Append(PubFun.SetXmlNode("M9321",Msgstr,CorrentValue_M0711));
					}

					M0802=PubFun.GetA0802(sM0001,ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0425"].ToString()).Trim();
					CorrentValue_M0711=M0802;
					if (!JudgeFunction.StrEquals(M9323,CorrentValue_M0711))
					{
						ScoresDst=ScoresDst-1;	//176
						Msgstr=PubFun.GetMsgStr("M93","34");
						MsgXml.Append(PubFun.SetXmlNode("M9323",Msgstr,CorrentValue_M0711));
					}
				}
				else
				{
					M9322="0";
					ScoresAll=ScoresAll-1;
					ScoresDst=ScoresDst-1;	//181
					ScoresAll=ScoresAll-1;
					ScoresDst=ScoresDst-1;	//176
					ScoresAll=ScoresAll-1;
					ScoresDst=ScoresDst-1;	//176
				}
				
				// Valuestr still holds M9316 here, so that value must equal M9319 plus M9322. The
				// "0" substitutions above let an empty amount enter the sum as zero: for example,
				// 100 and empty require M9316 to be 100.
				if (JudgeFunction.StrIsDouble(M9319) && JudgeFunction.StrIsDouble(M9322))	  //判断当M08的9栏和33栏中的金额均不为0时，15栏的金额是否等于9栏和33栏之和
				{
					double CheckValue9319=0;
					double CheckValue9322=0;
					double CorrentValue_M0711_value=1;
					CheckValue9319=JudgeFunction.StrToDouble(M9319);
					CheckValue9322=JudgeFunction.StrToDouble(M9322);
					CorrentValue_M0711_value=JudgeFunction.StrToDouble(Valuestr);
					if (!JudgeFunction.DoubleEquals(CorrentValue_M0711_value,(CheckValue9319+CheckValue9322)))
					{
						CorrentValue_M0711=Valuestr;
						ScoresDst=ScoresDst-1;	//174
						Msgstr=PubFun.GetMsgStr("M93","17");
						MsgXml.Append(PubFun.SetXmlNode("M9319",Msgstr,CorrentValue_M0711));
					}
				}
				else
				{
					ScoresDst=ScoresDst-1;	//174
					Msgstr=PubFun.GetMsgStr("M93","17");
					MsgXml.Append(PubFun.SetXmlNode("M9319",Msgstr,""));
				}
				#endregion

				//9324  供应商名称
				string M9324_value=PubFun.GetXmlNode(doc,"M9324");
				string Value_M0802=ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0408"].ToString().Trim();
				string M0812=ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0410"].ToString().Trim();
				CorrentValue_M0711=string.Format("{0} {1}",Value_M0802,M0812);
				// Any StringAnalyser result below 1 costs a full point; the expected text is the
				// buyer's A0408 and A0410 joined by a space.
				PrintValue=JudgeFunction.StringAnalyser(CorrentValue_M0711,M9324_value);
				if (PrintValue<1)
				{
					ScoresDst=ScoresDst-1;	//173
					Msgstr=PubFun.GetMsgStr("M93","36");
					MsgXml.Append(PubFun.SetXmlNode("M9324",Msgstr,CorrentValue_M0711));
				}
      			
				//9325  供应商税号
				string M9325_value=PubFun.GetXmlNode(doc,"M9325");
				string Value_A0403=ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0403"].ToString().Trim();
				// An 18-character value is cut to the 9 characters starting at index 8 (positions
				// 9 to 17); any other length is compared whole.
				if (Value_A0403.Length==18)
				{
					Value_A0403=Value_A0403.Substring(8,9);
				}
				CorrentValue_M0711=Value_A0403;
				if (!JudgeFunction.StrEquals(M9325_value,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//172
					Msgstr=PubFun.GetMsgStr("M93","37");
					MsgXml.Append(PubFun.SetXmlNode("M9325",Msgstr,CorrentValue_M0711));
				}
      		
				//9328  购买单位名称
				string M9328_value=PubFun.GetXmlNode(doc,"M9328");
				string Value_A0408=ds_CompanyInfo_UpperCompany.Tables[0].Rows[0]["A0408"].ToString().Trim();
				string Value_A0403P=ds_CompanyInfo_UpperCompany.Tables[0].Rows[0]["A0410"].ToString().Trim();
				CorrentValue_M0711=string.Format("{0} {1}",Value_A0408,Value_A0403P);
				PrintValue=JudgeFunction.StringAnalyser(CorrentValue_M0711,M9328_value);
				if (PrintValue<1)
				{
					ScoresDst=ScoresDst-1;	//171
					Msgstr=PubFun.GetMsgStr("M93","38");
					MsgXml.Append(PubFun.SetXmlNode("M9328",Msgstr,CorrentValue_M0711));
				}
      	
				//9329 购买单位税号
				Valuestr=PubFun.GetXmlNode(doc,"M9329");
				M0802=PubFun.GetA0802(sM0001,ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0425"].ToString()).Trim();
				// The expected M9329 is the contract's M0746 node.
				CorrentValue_M0711=PubFun.GetXmlNode(docM07,"M0746");
				if (!JudgeFunction.StrEquals(Valuestr,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//169
					Msgstr=PubFun.GetMsgStr("M93","39");
					MsgXml.Append(PubFun.SetXmlNode("M9329",Msgstr,CorrentValue_M0711));
				}

				//9330  购买单位地址 先电话和传真
				Valuestr=PubFun.GetXmlNode(doc,"M9330");
				string M0707=PubFun.GetXmlNode(docM07,"M0707");	//电话
				string M0708=PubFun.GetXmlNode(docM07,"M0708");	//传真
				CorrentValue_M0711=string.Format("{0} {1}",M0707,M0708);
				PrintValue=JudgeFunction.StringAnalyser(CorrentValue_M0711,Valuestr);
				if (PrintValue<1)
				{
					// Unlike the other checks, this deduction is partial: a StringAnalyser result
					// of 0.75 costs 0.25 points.
					ScoresDst=ScoresDst-(1-PrintValue);	//168
					Msgstr=PubFun.GetMsgStr("M93","41");
					MsgXml.Append(PubFun.SetXmlNode("M9330",Msgstr,CorrentValue_M0711));
				}
			
				#region 是否按月结算截至日的判断
				//9332  付款方式
				//中方与中方之间固定款
				string M9332=PubFun.GetXmlNode(doc,"M9332").Trim();		//按月结算
				string M9333=PubFun.GetXmlNode(doc,"M9333").Trim();		//价格调整日结算
				string M9334=PubFun.GetXmlNode(doc,"M9334").Trim();		//预算执行完结算
				// All three flags "0" costs one point, and a sum above 1 (two or more chosen)
				// costs another; StrToInt turns each flag into a number for the count.
				if (M9332.Trim().Equals("0") && M9333.Trim().Equals("0") && M9334.Trim().Equals("0"))	//至少选择一项
				{
					ScoresDst=ScoresDst-1;	//166
					Msgstr=PubFun.GetMsgStr("M93","43");
					MsgXml.Append(PubFun.SetXmlNode("M9332",Msgstr,""));
				}
				
				int MyCount=JudgeFunction.StrToInt(M9332)+JudgeFunction.StrToInt(M9333)+JudgeFunction.StrToInt(M9334);
				if (MyCount>1)			//三选一
				{
					ScoresDst=ScoresDst-1;	//166
					Msgstr=PubFun.GetMsgStr("M93","44");
					MsgXml.Append(PubFun.SetXmlNode("M9332",Msgstr,""));
				}

				//按月结算与价格调整日结算是否有日期
				string M9335=PubFun.GetXmlNode(doc,"M9335");	//截至日期
				string CorrentValue_M0803=ds_Business.Tables[0].Rows[0]["M0130"].ToString().Trim();	//预算截止日期
				CorrentValue_M0711=CorrentValue_M0803;
				if (!JudgeFunction.StrExistsStr(M9335,CorrentValue_M0711))		//判断9335是否包括CorrentValue_M0711
				{
					ScoresDst=ScoresDst-1;	//164
					Msgstr=PubFun.GetMsgStr("M93","45");
					MsgXml.Append(PubFun.SetXmlNode("M9335",Msgstr,CorrentValue_M0711));
				}

				//9337  只选择一个价格调整日结算
				string M9337=PubFun.GetXmlNode(doc,"M9337").Trim();
				string M9338=PubFun.GetXmlNode(doc,"M9338").Trim();
				string M9339=PubFun.GetXmlNode(doc,"M9339").Trim();
				string M9340=PubFun.GetXmlNode(doc,"M9340").Trim();
				// Any of M9338, M9339 or M9340 set to "1" costs the point; otherwise M9337 must
				// convert to exactly 1.
				if (M9339.Trim().Equals("1") || M9340.Trim().Equals("1") || M9338.Trim().Equals("1"))
				{
					ScoresDst=ScoresDst-1;	//161
					Msgstr=PubFun.GetMsgStr("M93","47");
					MsgXml.Append(PubFun.SetXmlNode("M9337",Msgstr,""));
				}
				else
				{
					MyCount=JudgeFunction.StrToInt(M9337);
					if (MyCount!=1)		//一项
					{
						ScoresDst=ScoresDst-1;	//161
						Msgstr=PubFun.GetMsgStr("M93","47");
						MsgXml.Append(PubFun.SetXmlNode("M9337",Msgstr,""));
					}
				}

				//9342
				string M9342=PubFun.GetXmlNode(doc,"M9342");
				// M9342 must match this fixed literal exactly, and the literal is also reported as
				// the expected value.
				CorrentValue_M0711="101010";
				if (!JudgeFunction.StrEquals(M9342,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//142
					Msgstr=PubFun.GetMsgStr("M93","53");
					MsgXml.Append(PubFun.SetXmlNode("M9342",Msgstr,CorrentValue_M0711));
				}
				#endregion
			
				#region 补9350外贸公司名称  9351  国内供应商  9352  国内供应商税号  9353 国内供应商开户银行 9354 国内供应商开户帐号
				string M9350=PubFun.GetXmlNode(doc,"M9350");
				string M9351=PubFun.GetXmlNode(doc,"M9351");	//国内供应商名称
				string M9352=PubFun.GetXmlNode(doc,"M9352");	//国内供应商税号
				string M9353=PubFun.GetXmlNode(doc,"M9353");	//国内供应商开户银行
				string M9354=PubFun.GetXmlNode(doc,"M9354");	//国内供应商开户帐号
				
				string M9355=PubFun.GetXmlNode(doc,"M9355").Trim();
				// M9355 is judged against the buyer's A0408, and M9356 against its untrimmed
				// A0413.
				CorrentValue_M0711=Value_M0802;
				if (!JudgeFunction.StrEquals(M9355,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//181
					Msgstr=PubFun.GetMsgStr("M93","67");
					MsgXml.Append(PubFun.SetXmlNode("M9355",Msgstr,CorrentValue_M0711));
				}

      			string M9356=PubFun.GetXmlNode(doc,"M9356").Trim();
				CorrentValue_M0711=ds_CompanyInfo_BuyCompany.Tables[0].Rows[0]["A0413"].ToString();
				if (!JudgeFunction.StrEquals(M9356,CorrentValue_M0711))
				{
					ScoresDst=ScoresDst-1;	//181
					Msgstr=PubFun.GetMsgStr("M93","68");
					MsgXml.Append(PubFun.SetXmlNode("M9356",Msgstr,CorrentValue_M0711));
				}
				
				#endregion
				#endregion

				#region 初始化变量
				// Example: 36 points in play with 4 deductions gives 32/36*100 ≈ 88.9, a pass
				// against a threshold of 50; 3 deductions from 33 points gives about 90.9.
				Scores=ScoresDst/ScoresAll*100;
				
				// Skipped when the date check has already forced a fail, though the score is still
				// recorded.
				if (Resultstr[0]=="0")
				{
					if (Scores<Degree)
					{
						Resultstr[0]="1";
					}
					else
					{
						Resultstr[0]="0";
					}
				}
				Resultstr[2]=Scores.ToString();
				#endregion
			}
			catch(Exception ex)
			{
				// Any exception, such as a missing row, malformed XML or an unparsable number,
				// fails the form. Items appended before the fault remain in the message XML, and
				// the score stays "0".
				Resultstr[0]="1";
				Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.ERROR, ex);
			}

			
			#region 定义返回的xml变量值
			// The overall pass or nopass item always comes last, after the per-field items.
			if (Resultstr[0]=="0")
			{
				MsgXml.Append("<i><type>pass</type><id>pass</id><msg>此单据验证通过</msg><asw></asw></i>");
			}
			else
			{
				MsgXml.Append("<i><type>nopass</type><id>pass</id><msg>此单据验证不通过</msg><asw></asw></i>");
			}
			MsgXml.Append("</r>");  //定义xml结尾
			Resultstr[1]=MsgXml.ToString();
			#endregion
			return Resultstr;
		}


	}
}
