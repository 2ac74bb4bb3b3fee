namespace com.sydelia.msg
{
    /// <summary>
    /// Message codes under the names that the teacher and loan forms use; the numbers are those
    /// of Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public class MessageID
    {
        /// <summary>
        /// The reply to the sub-session logon (LoginSubSessionReply); Int0 0 means the logon
        /// completed.
        /// </summary>
        public const int LogonTimeout = Sydelia.SimTradeV4.MessageId.LoginSubSessionReply;
    }
}
