namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// Message codes of the table sync (SyncDatabase.cs); the numbers are those of
    /// Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public class Operations
    {
        public const int SyncDatabaseRequest = MessageId.SyncDatabase;
        public const int SyncDatabaseReply = MessageId.SyncDatabaseReply;
        public const int LoginSubSessionReply = MessageId.LoginSubSessionReply;
        // Injected by ReSyncC02 as if received on the main session. No code names its value;
        // the sub-session logon is the code of that name.
        public const int SubSessionRequest = MessageId.LoginSubSession;
    }

    /// <summary>
    /// Int0 of the logon reply.
    /// </summary>
    public class UserState
    {
        public const int Ok = 0;
    }
}
