/*
 * Declares the four session callbacks a session-based user implements, plus a timeout delegate
 * carrying SyncDatabaseEventArgs.
 */
using Sydelia.March;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// Has the same signature as the sync result and synchronising delegates.
    /// </summary>
    public delegate void SyncTimeOutEventHandler(object sender, SyncDatabaseEventArgs args);
    /// <summary>
    /// 基于Session的User应遵循此接口
    /// </summary>
    public interface ISessionUser
    {
        void Session_Started(object sender, SessionEventArgs e);

        void Session_MessageReceived(object sender, SessionEventArgs e);

        void Session_Closed(object sender, SessionEventArgs e);

        void Session_ExceptionCaught(object sender, ExceptionEventArgs e);
    }
}
