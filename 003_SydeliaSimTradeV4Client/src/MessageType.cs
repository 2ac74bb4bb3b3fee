namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// Message codes of the chat room (ChatRoom/ChatRoomManager.cs) and of three operation
    /// processors; the numbers are those of Sydelia.SimTradeV4.MessageId.
    /// </summary>
    public enum MessageType
    {
        // The reply to the sub-session logon, Int0 0 = OK.
        BINARY_CF_ValidateAccount_Reply = MessageId.LoginSubSessionReply,
        REPLYACCOUNT = MessageId.LoginSubSessionReply,

        // Chat: which code of the chat block stands for which message is not known from the
        // code; they are paired by what each carries, and all differ, as they share one switch.
        ORDERSETROOMLOADRESULT = MessageId.JoinChatRoom,                // S0 user
        ROOMLOADRESULT = MessageId.JoinChatRoomReply,                   // I0 0 joined (S0 online list), 1 full
        CHAT_REQUEST_ADD = MessageId.SendChatInfo,                      // S0 text
        CHAT_RESPONSE_ADD = MessageId.UpdateOnlineList,                 // S0 online list
        CHAT_REQUEST_CMD = MessageId.RequestOnlineList,                 // poll
        CHAT_RESPONSE_CMD = MessageId.ChatInfoArrived,                  // S0 message, S1 time
        ROOMVERIFYPOPLE = MessageId.RequestOnlineCount,                 // heartbeat, member count
        SETROOMVERIFYPOPLE = MessageId.RequestOnlineCountReply,         // I0 member count
        CHAT_REPONSE_ROOMVERIFYPOPLE = MessageId.RequestOnlineListReply, // I0 member count
        CHATROOMLEAVE = MessageId.LeaveChatRoom,                        // S0 user
        CHAT_LEAVE = MessageId.LeaveChatRoomNotification,               // S0 the user who left
        CLOSEDCHATROOM = MessageId.LeaveChatRoomReply,                  // S0 online list

        // Operations: S0 M0101, S1 operation no., S2 M28 XML; reply I0 0 = OK.
        BINARY_CF_RequestExportHeXiaoDan = MessageId.RequestExportHeXiaoDan,
        BINARY_CF_RequestExportHeXiaoDanReply = MessageId.RequestExportHeXiaoDanReply,
        // S0 M0101, I0 operation no.; reply I0 0 = OK.
        BankConfirmBusiness = MessageId.BLJKHXBABySAFE,
        BankConfirmBusinessReply = MessageId.BLJKHXBABySAFEReply,
    }
}
