namespace com.sydelia.msg
{
    /// <summary>
    /// Request and response codes of the loan form (Bank/BankDaiKuanOperation.cs) and the
    /// teacher's score list (Teacher/TStudentScoreList.cs).
    /// </summary>
    public class SubscriptionId
    {
        // The loan amount check: S0 user, S1 amount.
        public const int ExtractOperationRequest = Sydelia.SimTradeV4.MessageId.ValidateDaiKuanMoney;
        public const int ExtractOperationResponse = Sydelia.SimTradeV4.MessageId.ValidateDaiKuanMoneyReply;
        // The loan itself: S0 the A10 row as XML.
        public const int BankAdjustRequest = Sydelia.SimTradeV4.MessageId.RequestDaiKuan;
        public const int BankAdjustResponse = Sydelia.SimTradeV4.MessageId.RequestDaiKuanReply;
        // The teacher's connection string: handled exactly like TgetSQLConn in TMainForm.
        public const int ResourceGetConnectionStringRequest = Sydelia.SimTradeV4.MessageId.TgetSQLConn;
        public const int ResourceGetConnectionStringResponse = Sydelia.SimTradeV4.MessageId.TgetSQLConnReply;
    }
}
