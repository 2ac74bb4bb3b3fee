/*
 * Defines a chat window that can be shown and that raises load-completed and dispose events.
 */
namespace Sydelia.SimTradeV4.Client.ChatRoom
{
    public delegate void LoadCompletedEventHandler();

    public interface IChatUI
    {
        event DisposeUIEventHandler DisposeUI;

        event LoadCompletedEventHandler LoadCompleted;

        void ShowUI();
    }
}
