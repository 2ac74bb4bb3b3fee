namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// Values of CommonSettings.IsMatch, which the login sets from the GetIsMatch reply: 0 for a
    /// normal course, 1 for a match (the "GS" page variants).
    /// </summary>
    public enum MatchType
    {
        Normal = 0,
        Match = 1,
    }
}
