/*
 * Declares the delegate type for SimClock events, taking a sender and SimClockEventArgs.
 */
namespace Sydelia.SimTradeV4.Client.Utility
{
    public delegate void SimClockEventHandler(object sender, SimClockEventArgs e);
}
