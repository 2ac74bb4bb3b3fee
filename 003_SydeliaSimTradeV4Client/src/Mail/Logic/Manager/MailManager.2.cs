using System.Windows.Forms;

using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.Mail.Logic.Manager
{
    /// <summary>
    /// Passes the OperationResult from a sync to the handler.
    /// </summary>
    public delegate void SyncMessageListTableDelegate(OperationResult result);
    public delegate void UIEventHandler();
}
