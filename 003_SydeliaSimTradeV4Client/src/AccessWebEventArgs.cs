using System;

namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// Event data for AccessWebEventHandler; it carries nothing beyond EventArgs.
    /// </summary>
    public class AccessWebEventArgs : EventArgs
    {
    }
}
