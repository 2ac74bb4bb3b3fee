/*
 * Scores one filled-in document of type 原产地证明书 against the contract in docM07, company and
 * operation data, and the invoice in docM19. The constructor sets the document type, records four
 * header checks and loads the invoice once. CheckDetail runs the four header field checks, then
 * grants 7 points per contract M08 line. Each answer M04 line is then compared with the M08 line
 * found by its M0403 product number, with points deducted through the base class helpers.
 */
using System;
using System.Xml;
using Sydelia.SimTradeV4.Client;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 原产地证明书
    /// </summary>
    public class CheckDocM03 : Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc.CheckDocBase
    {
        /// <summary>
        /// The invoice document, loaded once by the constructor; when it is null, each goods line
        /// loses 2 points instead of getting the M0409 and M0410 checks.
        /// </summary>
        private System.Xml.XmlDocument docM19 = null;
        public CheckDocM03(string m0001, string m0002, string answerXML)
            : base(m0001, m0002, answerXML)
        {
            this.docType = Sydelia.SimTradeV4.Client.OperationLogic.DocType.原产地证明书;
            // Set to four; CheckDetail begins with four header field checks.
            this.CheckFieldCount = 4;
            this.docM19 = this.GetDocXmlDocument(m0001, Sydelia.SimTradeV4.Client.OperationLogic.DocType.商业发票);

        }
        #region 检查分单据项

        protected override void CheckDetail()
        {
            //发货人
            this.CheckWithCompanyByFuzzy1("M0307", "1",
                "A0408", "A0410", "A0426");
            //收款人
            this.CheckWithContractAndOperationByFuzzy1("M0308", "2", "M0131",
                "M0709", "M0739");
            //运输方式
            this.CheckWithContractByFuzzy1("M0309", "3",
                "M0722", "M0723");
            //目的地国家(地区）
            this.CheckWithOperationNotCase("M0313", "M0131", "4");

            //商品明细
            System.Xml.XmlNodeList nodeM08List = docM07.SelectNodes("//M08");
            // Each contract goods line is worth 7 points, e.g. three M08 lines add 21.
            int score = nodeM08List.Count * 7;
            this.AddScore(score);
            System.Xml.XmlNodeList nodeM04List = docAnswer.SelectNodes("//M04");
            // With no answer lines, all of those points are taken back and checking stops.
            if (nodeM04List.Count == 0)
            {
                this.SubScore1(score);
                this.RecordCheckInfoByUser(0.0, "商品明细与合同不符。", "M0403", "");
                return;
            }
            // Example: 3 contract lines and 2 answer lines give diff 1 and a 7-point loss; 2
            // contract lines and 3 answer lines give diff -1 and no loss here, but the same
            // message is recorded.
            int diff = nodeM08List.Count - nodeM04List.Count;
            if (System.Math.Abs(diff) > 0)
            {
                if (diff > 0)
                {
                    this.SubScore1(diff * 7);
                }
                this.RecordCheckInfoByUser(0.0, "商品明细与合同不符。", "M0403", "");
            }
            // For each answer line, the product is looked up by M0403. ProductInfo.Prepare then
            // loads that product, and the later checks for the line read its members.
            foreach (System.Xml.XmlNode nodeM04 in nodeM04List)
            {
                string m0403 = nodeM04.SelectSingleNode("M0403").InnerText.Trim();
                System.Xml.XmlNode nodeM08 = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.GetProductNode(docM07, m0403);
                // An answer line with no matching contract product is recorded with 7.0 and skips
                // all further checks for that line.
                if (nodeM08 == null)
                {
                    this.RecordCheckInfoByUser(7.0, string.Format("<![CDATA[合同中没有商品编号为{0}的商品。]]>", m0403), "M0403", "");
                    continue;
                }
                else
                {
                    //设置商品信息
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.Prepare(m0403, nodeM08);
                }
                string m0804 = nodeM08["M0804"].InnerText;
                string m0805 = nodeM08["M0805"].InnerText;

                //标记及唛头
                this.CheckWithContractByAnswer("M0404", "M0725",
                    nodeM04["M0404"].InnerText,
                    string.Format("商品{0}标志唛头于合同要求不符。", m0403));

               
                // M0805 is parsed as an int; a non-integer value throws out of CheckDetail.
                int number = Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.获得外包装总数量(int.Parse(m0805));
                //商品名称和规格及数量
                string strTempM0405 = nodeM04["M0405"].InnerText;
                // Full-width parentheses become ASCII ones so the splits below see every
                // parenthesis.
                strTempM0405 = strTempM0405.Replace("（", "(");
                strTempM0405 = strTempM0405.Replace("）", ")");
                string[] strM0405Arr = strTempM0405.Split('(');

                string resultStr = "";
                // The text is rebuilt with whitespace trimmed on each side of every "(", e.g. "TEN
                // ( 10 ) CARTONS" becomes "TEN (10 ) CARTONS". With no "(" at all, resultStr is
                // the trimmed text.
                if (strM0405Arr.Length > 0)
                {
                    for (int j = 0; j < strM0405Arr.Length; j++)
                    {
                        if (j == 0)
                        {
                            resultStr = resultStr + strM0405Arr[j].Trim();
                        }
                        else
                        {
                            resultStr = resultStr + "(" + strM0405Arr[j].Trim();
                        }
                    }
                }

                // A second pass trims around every ")", giving "TEN (10) CARTONS". If there is no
                // ")", strM0405Result is the first pass's result trimmed.
                string[] strM0405ArrResult = resultStr.Split(')');


               // The cleaned text is then matched against an expected text built from the number
               // in words, the number in parentheses, the outer package unit, "OF", and the
               // English name and description. M0406, M0407 and M0408 are each compared one to one
               // with product data or the contract's M0805.
               string  strM0405Result = "";
                if (strM0405ArrResult.Length > 0)
                {
                    for (int x = 0; x < strM0405ArrResult.Length; x++)
                    {
                        if (x == 0)
                        {
                            strM0405Result = strM0405Result + strM0405ArrResult[x].Trim();
                        }
                        else
                        {
                            strM0405Result = strM0405Result + ")" + strM0405ArrResult[x].Trim();
                        }
                    }
                }
                //拆分字符串
                //数量，外包装数量，外包装单位，对应包装单位英文，英文名称，英文描述
                this.CheckWithOneToOneByFuzzyM07(strM0405Result, "M0405",
                    string.Format("商品{0}包装数量及货名规格填写不准确，应填写货物包装数（英文、数字和单位）、货物英文名称、货物英文描述",
                    m0403),
                    global::digitaltest.Reportaps.Saynumeric(number),
                    string.Format("({0})", number),
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.外包装单位(number),
                    "OF",
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.英文名称,
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.英文描述);

                //HS编码
                this.CheckWithOneToOneByPrecision(nodeM04["M0406"].InnerText,
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.海关代码,
                    "M0406",
                    string.Format("商品{0}海关编码与商品基本资料不符", m0403));
                //销售数量
                this.CheckWithOneToOneByPrecision(nodeM04["M0407"].InnerText,
                    m0805,
                    "M0407",
                    string.Format("商品{0}销售数量与合同要求不符", m0403));
                //销售单位
                this.CheckWithOneToOneByPrecision(nodeM04["M0408"].InnerText,
                    Sydelia.SimTradeV4.Client.OperationLogic.ProductInfo.销售单位,
                    "M0408",
                    string.Format("商品{0}销售单位错误", m0403));

                
                // This check sits inside the loop, so a missing invoice costs 2 points per goods
                // line; otherwise M0409 must equal M1901 and M0410 must agree with M1909 at month
                // precision.
                if (this.docM19 == null)
                {
                    this.SubScore1(2);
                }
                else
                {
                    
                    //发票号码
                    this.CheckWithOneToOneByPrecision(nodeM04["M0409"].InnerText,
                        publicfunction.GetXmlNode(this.docM19, "M1901"),
                        "M0409", string.Format("发票号不正确"));
                    //发票开列日期
                    this.CheckWithSpecticalTimeByMonthPrecision(nodeM04["M0410"].InnerText,
                        publicfunction.GetXmlNode(this.docM19, "M1909"),
                        "M0410", string.Format("发票时间填写不正确"));

                }
            }



        }
        #endregion

    }
}
