/*
 * Chooses the documents an operation must include from its M0105 code, and for codes 2 and 4 also
 * from M0139. It then passes that list with the operation's DanJuList to CheckHelper, which
 * records the outcome in result.
 */
using System;

using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior
{
    public class BLJKHXBACheckDocsBehavior : CheckDocsBehaviorBase
    {
        public override void CheckDocs(IOperationData data, ref OperationResult result)
        {
            OperationDataByBLJKHXBA operationdata = data as OperationDataByBLJKHXBA;
            DocType[] expectedtypes = null;

            // Example: M0105 = 2 with M0139 = "2" expects a contract, a commercial invoice and an
            // air waybill.
            switch (operationdata.M0105)
            {
                case 1:
                    expectedtypes = new DocType[2] { DocType.合同, DocType.不可撤销信用证开证申请书 };
                    break;
                case 3:
                    expectedtypes = new DocType[1] { DocType.合同 };
                    break;
                case 2:
                case 4:
                    string sType = operationdata.M0139;
                    // M0139 values other than "1" or "2", or an M0105 outside 1–4, leave
                    // expectedtypes null when it reaches CheckHelper.
                    if (sType.Equals("1"))
                        expectedtypes = new DocType[3] { DocType.合同, DocType.商业发票, DocType.海运提单 };
                    else if (sType.Equals("2"))
                        expectedtypes = new DocType[3] { DocType.合同, DocType.商业发票, DocType.航空运单 };
                    break;
            }
            CheckHelper(operationdata.DanJuList, expectedtypes, string.Empty, ref result);
        }
    }
}
