using System;

namespace Sydelia.SimTradeV4.Client.ListViewEx
{
    /// <summary>
    /// 列表项的状态
    ///  The documentation sample comes from Platform SDK
    /// </summary>
    [Flags]
    public enum ListViewItemStates
    {
        /// <summary>
        /// Normal
        /// </summary>
        Default = 0x0020,

        /// <summary>
        /// Checked
        /// </summary>
        Checked = 0x0008,

        /// <summary>
        /// Focused
        /// </summary>
        Focused = 0x0010,

        /// <summary>
        /// Gray
        /// </summary>
        Grayed = 0x0002,

        /// <summary>
        /// Hot track
        /// </summary>
        Hot = 0x0040,

        /// <summary>
        /// Windows Vista and later. If the item is checked, adjusts the check indicator to reflect the indeterminate checkbox state.
        /// </summary>
        Indeterminate = 0x0100,

        /// <summary>
        /// Marked 
        /// </summary>
        Marked = 0x0080,

        /// <summary>
        /// Slected
        /// </summary>
        Selected = 0x0001,

        /// <summary>
        /// Windows 2000 only. Show keyboard cue.
        /// </summary>
        ShowKeyboardCues = 0x0200,
    }
}
