/*
 * Checks operation data and writes the outcome into a caller-supplied OperationResult passed by
 * reference.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    public interface ICheckDocsBehavior
    {
        void CheckDocs(IOperationData data, ref OperationResult result);
    }
}
