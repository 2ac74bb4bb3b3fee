/*
 * Lets an operation step be swapped; Execute maps its inputs to an OperationResult.
 */
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.Common
{
    public interface IDoOperationBehavior
    {
        OperationResult Execute(M01 m01, string docList, string companyNo, CompanyType ctType);
    }
}
