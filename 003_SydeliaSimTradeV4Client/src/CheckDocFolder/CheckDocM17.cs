/*
 * Scores an answer document of M17 fields against the contract, company data and related shipping
 * documents, using checks inherited from CheckDocBase. The constructor sets the document type and
 * field count and loads two related documents for the same m0001. CheckDetail uses one of those
 * documents, chosen by the transport test IsShip("M0139"). CheckDetail first runs the header field
 * checks, then a section driven by the contract's M0783 entries. It then compares each M18 detail
 * row with the contract's M08 products, adding and deducting points per product. Several checks
 * also clear _bCompleteAllMustFields when they fail.
 */
using System;
using System.Xml;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    /// <summary>
    /// 出境货物报检单(M17)审核类
    /// </summary>
    public class CheckDocM17 : CheckDocBase
    {
        /// <summary>
        /// Loaded in the constructor and used only for shipping. When it is null, CheckDetail
        /// deducts points instead of running its checks.
        /// </summary>
        private XmlDocument docM16 = null;
        /// <summary>
        /// Loaded in the constructor and used only when the transport test is not shipping. When it
        /// is null, CheckDetail deducts one point instead of running its check.
        /// </summary>
        private XmlDocument docM68 = null;

        /// <summary>
        /// 出境货物报检单(M17)审核类
        /// </summary>
        public CheckDocM17(string m0001, string m0002, string answerXML)
            : base(m0001, m0002, answerXML)
        {
            docType = DocType.出境货物报检单;
            // Both branches set 50, so the count does not depend on the transport test.
            if (IsShip("M0139"))
            {
                CheckFieldCount = 50;
            }
            else
            {
                CheckFieldCount = 50;
            }

            // Both related documents are looked up by the same m0001 as the answer and kept for
            // CheckDetail.
            docM16 = GetDocXmlDocument(m0001, DocType.配舱通知);
            docM68 = GetDocXmlDocument(m0001, DocType.进仓通知单);
        }

        protected override void CheckDetail()
        {
            // The results of these checks are not used here. Each call passes its own numbered tag
            // as the last argument, and the tags in this method run up to 42.
            if (!CheckWithCompany("M1707", "A0407", "1")) { }
            if (!CheckWithCompany("M1708", "A0404", "2")) { }
            if (!CheckWithNotNull("M1709", "3")) { }
            if (!CheckWithCompany("M1710", "A0413", "4")) { }
            if (!CheckWithYearMonthDay("M1711", "M1712", "M1713", "5")) { }
            if (!CheckWithNotNull("M1714", "6")) { }
            if (!CheckWithContract("M1715", "M0707", "7")) { }
            if (!CheckWithContract("M1717", "M0709", "9")) { }
            if (!CheckWithSpecialData("M1719", "一般贸易", "11")) { }
            if (!CheckWithOperationNotCase("M1721", "M0110", "13")) { }
            if (!CheckWithLettersOfCredit("M1722", "M3009", "14")) { }
            if (!CheckWithDate("M1724", "M0711", "15", "16")) { }
            if (!CheckWithOperationAndDuiFangB02NotCase("M1725", "B0202", "17")) { }
            if (!CheckWithOperationAndB02NotCase("M1727", "B0222", "18")) { }
            if (!CheckWithOperationAndDuiFangB02NotCase("M1728", "B0222", "19")) { }
            // Shipping compares three fields with the M16 document, while other transport compares
            // M1718 with the M68 document. A missing document deducts as many points as the checks
            // it skips: 3 for shipping, 1 otherwise.
            if (IsShip("M0139"))
            {
                if (docM16 == null)
                {
                    SubScore1(3);
                }
                else
                {
                    if (!CheckWithShipOrAir("M1718", "M0139", "10", publicfunction.GetXmlNode(docM16, "M1614"), String.Empty)) { }
                    if (!CheckWithShipOrAir("M1720", "M0139", "12", publicfunction.GetXmlNode(docM16, "M1616"), String.Empty)) { }
                    if (!CheckWithShipOrAir("M1730", "M0139", "20", publicfunction.GetXmlNode(docM16, "M1613"), String.Empty)) { }
                }
            }
            else
            {
                if (docM68 == null)
                {
                    SubScore1(1);
                }
                else
                {
                    if (!CheckWithShipOrAir("M1718", "M0139", "10", String.Empty, publicfunction.GetXmlNode(docM68, "M6813"))) { }
                }
            }
            if (!CheckWithContractWithoutReturn("M1732", "M0725", "21")) { }
            if (!CheckWithSpecialData("M1733", "1", "22")) { }
            if (!CheckWithSpecialDataByLettersOfCredit("M1734", "1", "23")) { }
            if (!CheckWithSpecialData("M1735", "1", "24")) { }
            if (!CheckWithSpecialData("M1737", "1", "25")) { }
            // M0783 holds ';'-separated entries, and each entry splits on ',' into a flag, a value
            // and an amount. An empty M0783 skips this whole section.
            String contractData = publicfunction.GetXmlNode(docM07, "M0783");
            if (contractData != "")
            {
                String[] contractDatas = contractData.Split(new Char[] { ';' });
                // Exactly 11 entries are read, so a string with fewer would throw, but only
                // entries 5 to 8 are checked. Each index matches exactly one block, so the order
                // of the blocks does not matter.
                for (int i = 0; i < 11; i++)
                {
                    String contractFieldData = contractDatas[i];
                    String[] contractFieldDatas = contractFieldData.Split(new Char[] { ',' });

                    if (i == 6)
                    {
                        // Example: entry 6 of "1,X,200" requires M1749 to be 1 and M1763 to equal
                        // X, and compares M1764 with 200, treating an empty M1764 as 0. A flag
                        // other than 1 only requires M1749 to be 0.
                        if (contractFieldDatas[0] == "1")
                        {
                            if (!CheckWithSpecialData("M1749", "1", "28"))
                                _bCompleteAllMustFields = false;
                            if (!CheckWithSpecialData("M1763", contractFieldDatas[1], "33"))
                            { }
                            String answerMoney = publicfunction.GetXmlNode(docAnswer, "M1764");
                            if (answerMoney == "")
                                answerMoney = "0";
                            if (!CheckWithOneToOneByPrecisionWithDocFieldIndex(answerMoney, contractFieldDatas[2], "M1764", "34"))
                            { }
                        }
                        else
                        {
                            if (!CheckWithSpecialData("M1749", "0", "28"))
                                _bCompleteAllMustFields = false;
                        }
                    }

                    if (i == 5)
                    {
                        if (contractFieldDatas[0] == "1")
                        {
                            // With the flag set, M1750 and M1751 are first tested together against
                            // 1. Each of them that holds something other than empty or 0 then has
                            // its own value and amount pair checked against the same entry.
                            if (!CheckWithSpecialData4("1", "29", new String[] { "M1750", "M1751" }))
                                _bCompleteAllMustFields = false;
                            String m1766 = publicfunction.GetXmlNode(docAnswer, "M1766");
                            String m1768 = publicfunction.GetXmlNode(docAnswer, "M1768");
                            String m1750 = publicfunction.GetXmlNode(docAnswer, "M1750");
                            String m1751 = publicfunction.GetXmlNode(docAnswer, "M1751");
                            if (m1750 != "" && m1750 != "0")
                            {
                                if (!CheckWithSpecialData("M1765", contractFieldDatas[1], "35"))
                                { }
                                if (m1766 == "")
                                    m1766 = "0";
                                if (!CheckWithOneToOneByPrecisionWithDocFieldIndex(m1766, contractFieldDatas[2], "M1766", "36"))
                                { }
                            }
                            if (m1751 != "" && m1751 != "0")
                            {
                                if (!CheckWithSpecialData("M1767", contractFieldDatas[1], "37"))
                                { }
                                if (m1768 == "")
                                    m1768 = "0";
                                if (!CheckWithOneToOneByPrecisionWithDocFieldIndex(m1768, contractFieldDatas[2], "M1768", "38"))
                                { }
                            }
                        }
                        else
                        {
                            // Without the flag, M1750 and M1751 are each checked against 0 in
                            // separate calls.
                            if (!CheckWithSpecialData4("0", "29", new String[] { "M1750" }))
                                _bCompleteAllMustFields = false;
                            if (!CheckWithSpecialData4("0", "29", new String[] { "M1751" }))
                                _bCompleteAllMustFields = false;
                        }
                    }

                    // Entry 8 follows the same flag, value and amount pattern using M1753, M1799
                    // and M1771. Entry 7 below uses M1756, M1776 and M1777.
                    if (i == 8)
                    {
                        if (contractFieldDatas[0] == "1")
                        {
                            if (!CheckWithSpecialData("M1753", "1", "30"))
                                _bCompleteAllMustFields = false;
                            if (!CheckWithSpecialData("M1799", contractFieldDatas[1], "39"))
                            { }
                            String answerMoney = publicfunction.GetXmlNode(docAnswer, "M1771");
                            if (answerMoney == "")
                                answerMoney = "0";
                            if (!CheckWithOneToOneByPrecisionWithDocFieldIndex(answerMoney, contractFieldDatas[2], "M1771", "40"))
                            { }
                        }
                        else
                        {
                            if (!CheckWithSpecialData("M1753", "0", "30"))
                                _bCompleteAllMustFields = false;
                        }
                    }

                    if (i == 7)
                    {
                        if (contractFieldDatas[0] == "1")
                        {
                            if (!CheckWithSpecialData("M1756", "1", "31"))
                                _bCompleteAllMustFields = false;
                            if (!CheckWithSpecialData("M1776", contractFieldDatas[1], "41"))
                            { }
                            String answerCount = publicfunction.GetXmlNode(docAnswer, "M1777");
                            if (answerCount == "")
                                answerCount = "0";
                            if (!CheckWithOneToOneByPrecisionWithDocFieldIndex(answerCount, contractFieldDatas[2], "M1777", "42"))
                            { }
                        }
                        else
                        {
                            if (!CheckWithSpecialData("M1756", "0", "31"))
                                _bCompleteAllMustFields = false;
                        }
                    }

                }
            }

            if (!CheckWithCompany("M1783", "A0405", "27"))
            { }

            // Each contract product adds 9 points, matching the nine fields checked per row in the
            // loop below. With 3 products the total grows by 27.
            XmlNodeList ts_Docs = docM07.SelectNodes("//M08");
            int iCountScore = ts_Docs.Count * 9;
            // 增加总分
            AddScore(iCountScore);
            XmlNodeList details = docAnswer.SelectNodes("//M18");
            // If there are no detail rows, all product points are deducted at once and the check
            // ends.
            if (details.Count == 0)
            {//没有单据明细
                SubScore1(iCountScore);
                RecordCheckInfoByUser(0f, "商品明细与合同不符。", "M1803", "");
                _bCompleteAllMustFields = false;
                return;
            }
            // Only missing rows cost points. For example, 3 products and 2 rows subtract 9, while
            // 2 products and 3 rows subtract nothing. Both cases are still recorded and mark the
            // answer incomplete.
            int iDetailsCount = ts_Docs.Count - details.Count;
            if (Math.Abs(iDetailsCount) > 0)//明细数量不对
            {
                if (iDetailsCount > 0)
                {
                    SubScore1(iDetailsCount * 9);
                }
                RecordCheckInfoByUser(0f, "商品明细与合同不符。", "M1803", "");
                _bCompleteAllMustFields = false;
            }
            foreach (XmlNode ts_Detail in details)
            {
                // Every row must contain M1803. Its trimmed text is the product number looked up
                // in the contract.
                string m1803 = ts_Detail.SelectSingleNode("M1803").InnerText.Trim();
                XmlNode productNode = OperationHelper.GetProductNode(docM07, m1803);
                if (productNode == null)
                {
                    // An unknown product number is recorded with a value of 9, and the rest of
                    // that row's checks are skipped.
                    RecordCheckInfoByUser(9f, String.Format(@"<![CDATA[合同中没有商品编号为{0}的商品。]]>", m1803), "M1803", "");
                    _bCompleteAllMustFields = false;
                    continue;
                }
                // Prepare runs before the ProductInfo values below are read, so those values
                // describe the current row's product.
                ProductInfo.Prepare(m1803, productNode);
                String saleAmount = productNode["M0805"].InnerText;
                // The name passes if it is close enough to either the Chinese or the English
                // product name.
                if (!CheckWithOneToOneByFuzzy(ts_Detail["M1804"].InnerText, "M1804", "商品" + m1803 + "名称填写不准确。",
                    new String[] { ProductInfo.中文名称, ProductInfo.英文名称 }))
                { _bCompleteAllMustFields = false; }
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1805"].InnerText, ProductInfo.海关代码,
                    "M1805", "商品" + m1803 + "H.S.编码与商品资料不符。"))
                { _bCompleteAllMustFields = false; }
                if (!CheckWithOperationAndB02ByUser("M1806", ts_Detail["M1806"].InnerText, "B0202", "商品" + m1803 + "产地(中文)填写错误。"))
                { _bCompleteAllMustFields = false; }
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1807"].InnerText, saleAmount,
                    "M1807", "商品" + m1803 + "销售数量与合同不符。"))
                { _bCompleteAllMustFields = false; }
                String saleUnit = "";
                // A product without M0816 leaves the expected sales unit empty instead of failing
                // the row.
                try { saleUnit = productNode["M0816"].InnerText.Trim(); }
                catch { }
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1808"].InnerText, saleUnit, "M1808",
                    "商品" + m1803 + "销售单位错误。")) { _bCompleteAllMustFields = false; }
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1809"].InnerText, productNode["M0807"].InnerText, "M1809",
                    "商品" + m1803 + "总值币别错误。")) { _bCompleteAllMustFields = false; }
                if (!CheckWithOneToOneByDoublePrecision(ts_Detail["M1810"].InnerText, productNode["M0809"].InnerText, "M1810",
                    "商品" + m1803 + "总值与合同不符。")) { _bCompleteAllMustFields = false; }
                // The expected package count is computed from the contract's sale amount. That
                // amount must parse as an int, or the whole check throws.
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1811"].InnerText, ProductInfo.获得外包装总数量(int.Parse(saleAmount)).ToString(),
                    "M1811", "商品" + m1803 + "包装数量计算错误。"))
                { _bCompleteAllMustFields = false; }
                String amountUnit = "";
                try { amountUnit = productNode["M0817"].InnerText.Trim(); }
                catch { }
                if (!CheckWithOneToOneByPrecision(ts_Detail["M1812"].InnerText, amountUnit, "M1812",
                    "商品" + m1803 + "包装单位错误。")) { _bCompleteAllMustFields = false; }
            }
        }


    }

}
