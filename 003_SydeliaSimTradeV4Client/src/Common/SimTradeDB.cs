/*
 * Defines database sync states with explicit values 0 to 3, and two delegates for sync results and
 * sync in progress, both carrying SyncDatabaseEventArgs.
 */
namespace Sydelia.SimTradeV4.Client.Common
{
    public enum SyncState
    {
        Success = 0,
        Fail = 1,
        Timeout = 2,
        Synchronising = 3,
    }

    public delegate void SyncResultEventHandler(object sender, SyncDatabaseEventArgs args);

    public delegate void SynchronisingEventHandler(object sender, SyncDatabaseEventArgs args);
}
