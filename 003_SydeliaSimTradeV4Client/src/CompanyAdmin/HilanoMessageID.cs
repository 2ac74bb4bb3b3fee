namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
    /// <summary>
    /// Message codes of ASoneWebCtrl; each reply is the code plus one. The numbers are those of
    /// Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public enum HilanoMessageID
    {
        // The sub-session logon: S0 user, S1 password.
        CA_UserLogin = MessageId.LoginSubSession,
        // The same payload as OperationClearUpByClient sends.
        CA_InsertM01 = MessageId.OperationClearUpByClient,
    }
}
