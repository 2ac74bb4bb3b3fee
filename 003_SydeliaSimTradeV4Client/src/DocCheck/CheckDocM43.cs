/*
 * Grades an answer for one document type against related documents. The constructor loads two
 * related documents once, and CheckDetail then runs field checks in order, each naming an answer
 * field, what it is compared with, and an item number. Arrival fields are checked only when goods
 * have arrived. When a related document is absent, a SubScore1 deduction takes the place of the
 * checks that need it.
 */
using System;

using System.Xml;

namespace Sydelia.SimTradeV4.Client.DocCheck
{
    public class CheckDocM43 : Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc.CheckDocBase
    {
        /// <summary>
        /// Loaded in the constructor and possibly null; CheckDetail tests each one before reading
        /// fields from it.
        /// </summary>
        private XmlDocument docM40 = null;
        private XmlDocument docM06 = null;


        public CheckDocM43(string m0001, string m0002, string answerXML)
            : base(m0001, m0002, answerXML)
        {
            this.docType = OperationLogic.DocType.进口付汇到货核销表;
            this.CheckFieldCount = 25;
            docM40 = GetDocXmlDocument(m0001, OperationLogic.DocType.进口付汇核销单);
            docM06 = GetDocXmlDocument(m0001, OperationLogic.DocType.进口货物报关单);
        }

        /// <summary>
        /// Maps payment codes "1" to "4" onto their settlement terms. Any other code, null
        /// included, falls to default and yields an empty string.
        /// </summary>
        private String GetPayment(String index)
        {
            switch (index)
            {
                case "1": return "L/C";
                case "2": return "D/A";
                case "3": return "D/P";
                case "4": return "T/T";
                default: return String.Empty;
            }
        }
        protected override void CheckDetail()
        {
            this.CheckWithYearMonthDay("M4307", "M4308", "M4308", "1"); // 1
            this.CheckWithCompany("M4309", "A0407", "2");// 2
            this.CheckWithCompany("M4310", "A0403", "3");// 3
            this.CheckWithNotNull("M4312", "4");//5
            this.CheckWithContract("M4313", "M0717", "5"); //6
            this.CheckWithContractByDouble("M4314", "M0718", "6");//7
            // Items 7 to 9 and 23 to 27 are checked only after arrival; otherwise the single
            // SubScore(8) call stands in for them.
            if (this.IsGoodsArrived())
            {
                this.CheckWithNotNull("M4315", "7");//8
                this.CheckWithContract("M4316", "M0717", "8");//9
                this.CheckWithContractByDouble("M4317", "M0718", "9");//10
                // Without the customs declaration, SubScore1(2) replaces the two checks that read
                // M0607 and M0612.
                if (this.docM06 == null)
                {
                    this.SubScore1(2);
                }
                else
                {
                    this.CheckWithSpecialData("M4346", publicfunction.GetXmlNode(this.docM06, "M0607"), "23");// 23
                    this.CheckWithSpecialData("M4350", publicfunction.GetXmlNode(this.docM06, "M0612"), "27");// 27

                }
                this.CheckWithCompany("M4347", "A0407", "24");// 24

                this.CheckWithContract("M4348", "M0717", "25"); // 25

                this.CheckWithContractByDouble("M4349", "M0718", "26");// 26
            }
            else
            {
                this.SubScore(8);
            }
            
            this.CheckWithNotNull("M4332", "10");// 27
            this.CheckWithCompany("M4333", "A0405", "11");// 28
            this.CheckWithYearMonthDay("M4334", "M4335", "M4336", "12");// 29
            this.CheckWithSpecialData("M4337", "1", "13");// 30
            // Without the related document, SubScore1(1) replaces the single M4001 comparison.
            if (this.docM40 == null)
            {
                this.SubScore1(1);
            }
            else
            {
                this.CheckWithSpecialData("M4338", publicfunction.GetXmlNode(this.docM40, "M4001"), "14");// 31
            }
            this.CheckWithContract("M4340", "M0717", "15");// 33
            this.CheckWithContractByDouble("M4341", "M0718", "16");// 34
            this.CheckWithDate("M4342", "M0711", "17", "18"); // 35，36


            // The stored code is turned into text before comparing, so "4" is checked as "T/T". An
            // unknown code gives an empty expected value.
            String payment = publicfunction.GetXmlNode(this.docM07, "M0720");
            this.CheckWithSpecialData2("M4343", GetPayment(payment), "结算方式填写错误");// 37

            this.CheckWithCompany("M4344", "A0411", "20");// 38
            this.CheckWithDate("M4345", "M0711", "21","22");//39
            
            

        }


    }
}
