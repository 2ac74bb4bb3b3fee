/*
 * Declares the chat room manager contract and its callback types. Run and Stop control the manager
 * and SendChatInfo sends one ChatInfo. Events report connecting, connected, a full room,
 * online-list updates with a type code, arriving chat info, a chatter leaving by account, and
 * closing.
 */
namespace Sydelia.SimTradeV4.Client.ChatRoom
{
    public delegate void ConnectingEventHandler();

    public delegate void ConnectedEventHandler();

    public delegate void DisposeUIEventHandler();

    public delegate void ChatRoomFullDelegate();

    public delegate void ChaterLeaveEventHandler(string account);

    public delegate void ChatRoomMemberCountArrivedHandler(int count);
    public delegate void ClosedEventHandler();

    public delegate void RequestedOnlineListEventHandler(string onlineList, int type);

    /// <summary>
    /// Pairs a time string with a message string; as struct fields, both are null in a default
    /// value.
    /// </summary>
    public struct ChatInfo
    {
        public string time;
        public string message;
    }

    public delegate void ChatInfoArrivedEventHandler(ChatInfo chatInfo);
    public interface IChatRoomManager
    {
        event ConnectingEventHandler Connecting;

        event ConnectedEventHandler Connected;

        event ChatRoomFullDelegate ChatRoomFull;

        event RequestedOnlineListEventHandler UpdateOnlineList;

        event ChatInfoArrivedEventHandler ChatInfoArrived;

        event ClosedEventHandler Closed;

        event ChaterLeaveEventHandler ChaterLeave;

        void SendChatInfo(ChatInfo chatInfo);

        void Run();

        void Stop();
    }
}
