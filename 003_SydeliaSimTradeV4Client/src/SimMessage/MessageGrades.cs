namespace Sydelia.SimTradeV4.Client.SimMessage
{
    // Names for the grade (ErrorGrading) that SimMessageWeb.ShowSimMessageWebForm takes. No code
    // gives their values, and ShowSimMessageForm only writes the grade to the console, so they
    // change nothing on screen. Each is one of the grades the code already passes: 0 for plain
    // and error texts, 1 for a refusal or failed check, 99 for a notice of success.

    public class SimTradeV4MessageBoxButtons
    {
        public const int OK = 0;
    }

    public class Modal
    {
        public const int None = 0;
        public const int OK = 0;
        public const int YesNo = 0;
    }

    public class SimMessageIconType
    {
        public const int Warning = 1;
    }

    public class SimMessageType
    {
        public const int Information = 99;
    }

    /// <summary>
    /// The grades of the registration page's messages.
    /// </summary>
    public enum RetMSGTimerInfoMation
    {
        TIME_XIAOSHI = 1,
        TIME_SELF = 1,
        TIME_LONG = 99,
        TIME_MANUAL = 0,
    }
}
