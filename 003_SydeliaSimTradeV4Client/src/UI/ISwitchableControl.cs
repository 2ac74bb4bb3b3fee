/*
 * Lets a control be switched in and out through Activate and Deactivate.
 */
namespace Sydelia.SimTradeV4.Client.UI
{
    public interface ISwitchableControl
    {
        void Activate();

        void Deactivate();
    }
}
