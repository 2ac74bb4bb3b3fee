namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    /// <summary>
    /// Grid lines mode
    /// </summary>
    public enum LVGridLinesMode
    {
        /// <summary>
        /// The grid lines is not drawn
        /// </summary>
        None,

        /// <summary>
        /// The grid lines is drawn by owner
        /// </summary>
        OwnerDraw,

        /// <summary>
        /// The grid lines is drawn by system code
        /// </summary>
        SystemDraw
    }
}
