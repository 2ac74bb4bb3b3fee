/*
 * Opens a modal ContractUI for a company and contract template, titled with the operation name.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.Common
{
    public class ContractUIHelper
    {
        /// <summary>
        /// 用于显示合同（如M001，M100，M2003，M2005）
        /// </summary>
        public static void ShowContractUI(string companyNo, CompanyType type, string xsltName, IDoOperationBehavior behavior, string imageName, string operationName)
        {
            ContractUI frmContract = new ContractUI(companyNo, type, xsltName, imageName);
            frmContract.Text = operationName;
            // The behavior is attached before ShowDialog, which blocks until the form is closed.
            frmContract.SetDoOperationBehavior(behavior);
            frmContract.ShowDialog();
        }
    }
}
