/*
 * Scores a student's 入境货物报检单 answer against the contract (docM07), company data and the transport
 * documents of the same operation. The constructor looks up the generated sea and air bill numbers
 * and loads the 海运提单, 航空运单, 提货通知单 and 提货单 documents, any of which may be null. CheckDetail runs
 * the header field checks, each tagged with a check id. It then picks a sea or air branch from
 * M0139, reads two flags from the contract's M0783 list, and finally scores the goods rows. A
 * failed must-fill check clears _bCompleteAllMustFields.
 */
using System;
using System.Xml;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
	/// <summary>
	/// CheckDocM18 的摘要说明。
	/// </summary>
	public class CheckDocM18 : CheckDocBase
	{
		#region 字段
		/// <summary>
		/// 海运提单
		/// </summary>
		private XmlDocument docM01;
		/// <summary>
		/// 航空运单
		/// </summary>
		private XmlDocument docM69;
		/// <summary>
		/// 提货通知单
		/// </summary>
		private XmlDocument docM73;
		/// <summary>
		/// 提货单
		/// </summary>
		private XmlDocument docM41; 

		
		/// <summary>
		/// 微机生成的海运提单号
		/// </summary>
		string strTiDanHao = string.Empty;
		/// <summary>
		/// 微机生成的航空运单号
		/// </summary>
		string strAirTiDanHao = string.Empty;
		#endregion

		public CheckDocM18(string m0001, string m0002, string answerXML) : base(m0001, m0002, answerXML) 
		{
			docType = DocType.入境货物报检单;
			//必填字段总数
			CheckFieldCount = 28;

			#region 获取提单号

			System.Data.DataSet ds = new System.Data.DataSet();
			publicfunction.GetM00(m0001,27,operationNo,ref ds);
			strTiDanHao = base.GetDocNumber(m0001,DocType.海运提单);
			strAirTiDanHao = base.GetDocNumber(m0001,DocType.航空运单);

			// A null result means that document was not found; CheckDetail then subtracts a point
			// instead of comparing against it.
			docM01=base.GetDocXmlDocument(m0001,DocType.海运提单);
			docM69=base.GetDocXmlDocument(m0001,DocType.航空运单);
			docM73=base.GetDocXmlDocument(m0001,DocType.提货通知单);
			docM41  = this.GetDocXmlDocument(m0001, DocType.提货单);

			#endregion 获取提单号
		}
		
		/// <summary>
		/// 实际的数据对比
		/// </summary>
		protected override void CheckDetail()
		{
			CheckWithCompany("M1707","A0407","1");
			CheckWithCompany("M1708","A0404","2");
			CheckWithNotNull("M1709","3");
			CheckWithCompany("M1710","A0413","4");
			CheckWithYearMonthDay("M1711","M1712","M1713","5");
			CheckWithCompany("M1714","A0407","6");
			CheckWithContract("M1715","M0709","7");
			CheckWithNotNull("M1716","8");
			CheckWithContract("M1717","M0707","9");

			
			CheckWithSpecialData("M1719","一般贸易","11");

			CheckWithOperationNotCase("M1721","M0110","12");
			CheckWithDate("M1724","M0711","13","14");
			CheckWithOperationAndB02NotCase("M1725","B0202","15");
			CheckWithOperationAndB02NotCase("M1727","B0202","16");
			CheckWithOperationAndDuiFangB02NotCase("M1728","B0222","17");

			// Sea shipments compare M1718 with the 提货单 field M4110 and M1789 with the generated
			// sea bill number; each missing document costs one point instead.
			if(this.IsShip("M0139"))//海运
			{
				if (docM41 == null)
				{
					this.SubScore1(1);
				}
				else
				{
					CheckWithShipOrAir("M1718","M0139","10",publicfunction.GetXmlNode(docM41,"M4110"),string.Empty);
				}

				if(docM01==null)
				{
					SubScore1(1);
				}
				else
				{
					CheckWithSpecialData("M1789",this.strTiDanHao,"26");
				}

			}
			else//空运
			{
				// Air shipments take the expected M1718 value from the air waybill field M6931.
				if(docM69==null)
				{
					SubScore1(1);
				}
				else
				{
					CheckWithShipOrAir("M1718","M0139","10",string.Empty,publicfunction.GetXmlNode(docM69,"M6931"));
				}


				//M1789提单号
				if (null == docM69 && null == docM73)
				{
					SubScore1(1);
				}
				else
				{
					// For M1789 the number in the 提货通知单 (M7309) comes first; the generated air
					// waybill number is used only when that notice is missing and the air waybill
					// exists. With neither document one point is subtracted.
					if(null != docM73)
					{
						string strAirTiDanHao=publicfunction.GetXmlNode(docM73,"M7309");
						CheckWithSpecialData("M1789",strAirTiDanHao,"26");
					}
					else
					{
						CheckWithSpecialData("M1789",this.strAirTiDanHao,"26");
					}
				}

			}
			

			CheckWithContractWithoutReturn("M1732", "M0725", "19");

			// M1733 and M1734 count toward completeness; M1735 on the next line is scored but
			// leaves the flag alone.
			if (!CheckWithSpecialData("M1733","1","20"))  _bCompleteAllMustFields=false;
			if (!CheckWithSpecialData("M1734","1","21")) _bCompleteAllMustFields=false;
			CheckWithSpecialData("M1735","1","22");
            // M0783 is a semicolon list of comma-separated entries; zero-based entries 7 and 9 set
            // the expected answer for M1737 and M1740, where a first part of "1" expects "1" and
            // anything else expects "0". An empty M0783 skips both checks.
            String tmp14 = publicfunction.GetXmlNode(docM07,"M0783");
            if(tmp14!="")
            {
                string[] M0783=tmp14.Split(';');
                for(int i=0;i<11;i++)
                {
                    string[] tmp=M0783[i].Split(',');
                    if(i==7)
                    {
                        if(tmp[0]=="1")
                        {
                            if (!CheckWithSpecialData("M1737","1","23")) _bCompleteAllMustFields=false;
                        }
                        else
                        {
                            if (!CheckWithSpecialData("M1737","0","23")) _bCompleteAllMustFields=false;
                        }
                    }
                    if(i==9)
                    {
                        if(tmp[0]=="1")
                        {
                            if (!CheckWithSpecialData("M1740","1","32")) _bCompleteAllMustFields=false;
                        }
                        else
                        {
                            if (!CheckWithSpecialData("M1740","0","32")) _bCompleteAllMustFields=false;
                        }
                    }
                }
            }
			CheckWithSpecialData("M1743","1","24");
			CheckWithCompany("M1783","A0405","25");

			CheckWithDate("M1790","M0711","27","28");

			CheckWithOperationAndB02NotCase("M1791","B0222","29");

			CheckWithDate("M1793","M0711","30","31");


			//单独处理商品部分
            XmlNodeList opCargoList = docM07.SelectNodes("//M08");
            // Each contract product is worth 9 points, added up front and then taken back for what
            // is missing; with 3 products the pool is 27.
            int score1 = opCargoList.Count * 9;

            AddScore(score1);
            XmlNodeList cargoList = docAnswer.SelectNodes("//M18");
            // With no goods rows at all the whole pool is subtracted and the remaining goods
            // checks are skipped.
            if (cargoList.Count == 0)
            {
                SubScore1(score1);
                RecordCheckInfoByUser(0, "商品明细与合同不符。", "M1803", "");
                _bCompleteAllMustFields = false;
                return;
            }

            // 入境报检商品的数目和合同上商品的数目不对应，扣分
            int intTmp2 = opCargoList.Count - cargoList.Count;
            // With 3 contract products and 2 answered rows, intTmp2 is 1 and 9 points go; with
            // more rows than products nothing is subtracted, but the mismatch is still recorded.
            if (Math.Abs(intTmp2) > 0)
            {
                if (intTmp2 > 0)
                {
                    SubScore1(intTmp2 * 9);
                }

                RecordCheckInfoByUser(0, "商品明细与合同不符。", "M1803", "");
                _bCompleteAllMustFields = false;
            }

            foreach (XmlNode node in cargoList)
            {
                string productNumber = node.SelectSingleNode("M1803").InnerText.Trim();
                XmlNode nodeOperationProduct = OperationHelper.GetProductNode(docM07, productNumber);
                // A row whose M1803 names no contract product is recorded and skipped, so none of
                // its fields are compared.
                if (null == nodeOperationProduct)
                {
                    RecordCheckInfoByUser(9, string.Format("<![CDATA[合同中没有商品编号为{0}的商品。]]>", productNumber), "M1803", "");
                    _bCompleteAllMustFields = false;
                    continue;
                }

                // Loads this product's reference data into ProductInfo, which the name, H.S. code
                // and package checks below read.
                ProductInfo.Prepare(productNumber, nodeOperationProduct);

                string count = nodeOperationProduct["M0805"].InnerText;

                // M1804 商品名称
                string productName = node["M1804"].InnerText;
                string checkid = "M1804";
                string strCause = string.Format("商品{0}名称填写不准确。", productNumber);
                string[] sourceValueNames = { ProductInfo.中文名称, ProductInfo.英文名称 };
                if (!CheckWithOneToOneByFuzzy(productName, checkid, strCause, sourceValueNames))
                {
                    _bCompleteAllMustFields = false;
                }

                if (!CheckWithOneToOneByPrecision(node["M1805"].InnerText, ProductInfo.海关代码, "M1805", string.Format("商品{0}H.S.编码与商品资料不符。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                if (!CheckWithOperationAndB02ByUser("M1806", node["M1806"].InnerText, "B0202", string.Format("商品{0}产地(中文)填写错误。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                if (!CheckWithOneToOneByPrecision(node["M1807"].InnerText, count.ToString(), "M1807", string.Format("商品{0}销售数量与合同不符。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                // M0816 here and M0817 below fall back to an empty string when the contract
                // product lacks the node, so the answer is then compared with empty.
                string M0816 = "";
                try
                {
                    M0816 = nodeOperationProduct["M0816"].InnerText.Trim();
                }
                catch
                {
                }
                if (!CheckWithOneToOneByPrecision(node["M1808"].InnerText, M0816, "M1808", string.Format("商品{0}销售单位错误。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                if (!CheckWithOneToOneByPrecision(node["M1809"].InnerText, nodeOperationProduct["M0807"].InnerText, "M1809", string.Format("商品{0}总值币别错误。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                if (!CheckWithOneToOneByDoublePrecision(node["M1810"].InnerText, nodeOperationProduct["M0809"].InnerText, "M1810", string.Format("商品{0}总值与合同不符。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

                // ProductInfo derives the expected package count from the contract quantity M0805,
                // parsed as an integer.
                if (!CheckWithOneToOneByPrecision(node["M1811"].InnerText, ProductInfo.获得外包装总数量(int.Parse(count)).ToString(), "M1811", string.Format("商品{0}包装数量计算错误。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }

				string M0817 = "";
				try
				{
					M0817=nodeOperationProduct["M0817"].InnerText.Trim();
				}
				catch
				{}


                if (!CheckWithOneToOneByPrecision(node["M1812"].InnerText, M0817, "M1812", string.Format("商品{0}包装单位错误。", productNumber)))
                {
                    _bCompleteAllMustFields = false;
                }
            }


		}
	}
}
