using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.OperationLogic.OperationData
{
    //办理进口核销备案
    public partial class OperationDataByBLJKHXBA :OperationDataBase
    {
    }


}
