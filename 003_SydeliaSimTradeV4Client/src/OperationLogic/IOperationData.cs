namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// Marks the data of one operation; processors and check behaviours cast it to the concrete
    /// OperationDataBy... type they handle.
    /// </summary>
    public interface IOperationData
    {
    }
}
