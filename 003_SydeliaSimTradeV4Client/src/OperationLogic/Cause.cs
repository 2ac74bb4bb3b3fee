/*
 * Carries a single message text explaining a failure, which can be read and written through
 * Message.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// 错误原因
    /// </summary>
    public class Cause
    {
        private string m_message;

        public string Message
        {
            get { return m_message; }
            set { m_message = value; }
        }
    }
}
