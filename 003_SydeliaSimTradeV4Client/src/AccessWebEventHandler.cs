/*
 * Declares the delegate type for access-web events, taking a sender and AccessWebEventArgs.
 */
namespace Sydelia.SimTradeV4.Client
{
    public delegate void AccessWebEventHandler(object sender, AccessWebEventArgs e);
}
