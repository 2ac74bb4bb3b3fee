/*
 * Enumerates the paging moves Head, Pre, Next and Tail, numbered 1 to 4.
 */
namespace Sydelia.SimTradeV4.Client.Common
{
    public enum PageAction
    {
        Head = 1,
        Pre,
        Next,
        Tail,
    }
}
