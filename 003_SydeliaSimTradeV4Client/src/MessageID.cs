namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// Message codes under the names that the market, budget and arbitration forms and
    /// SessionHelper use; the numbers are those of Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public class MessageID
    {
        // The sub-session logon that every short session sends first: S0 user, S1 password.
        public const int ValidateAccountRequest = MessageId.LoginSubSession;
        public const int ValidateAccountResponse = MessageId.LoginSubSessionReply;

        // Arbitration (仲裁): S0 M0102, S1 M0103.
        public const int CQYYTZRequest = MessageId.ZhongCaiMail;
        public const int CQYYTZResponse = MessageId.ZhongCaiMailReply;

        // The market logs in like every other sub-session.
        public const int OPERATION_REQUEST_CountryLogin = MessageId.LoginSubSession;
        public const int OPERATION_REPLY_CountryLogin = MessageId.LoginSubSessionReply;
        public const int OPERATION_REQUEST_CountryGetMarketGoodsList = MessageId.GetGoodsList;
        public const int OPERATION_REPLY_CountryGetMarketGoodsList = MessageId.GetGoodsListReply;
        public const int OPERATION_REQUEST_BuyGoods = MessageId.BuyGoods;
        public const int OPERATION_REPLY_BuyGoods = MessageId.BuyGoodsReply;
        public const int OPERATION_REQUEST_SellGoods = MessageId.SellGoods;
        public const int OPERATION_REPLY_SellGoods = MessageId.SellGoodsReply;

        public class Server
        {
            public const int IBSimTradeLogic_SaveYuSuan = MessageId.SaveYuSuan;
        }

        public class Client
        {
            public const int IBSimTradeLogic_SaveYuSuanReply = MessageId.SaveYuSuanReply;
        }

        public class SuperServer
        {
            public const int ValidateAccountReply = MessageId.LoginSubSessionReply;
        }
    }
}
