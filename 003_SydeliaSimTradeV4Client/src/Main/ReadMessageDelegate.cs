/*
 * Declares a parameterless void delegate type named for reading messages.
 */
namespace Sydelia.SimTradeV4.Client.Main
{
    public delegate void ReadMessageDelegate();
}
