namespace Sydelia.SimTradeV4.Client.DocCheck
{
    /// <summary>
    /// 货物运输保险投保单
    /// </summary>
    /// <remarks>
    /// No checks are written for this document yet, so CheckDocX gives what CheckDoc gives for a
    /// type without a checker: {"0", "&lt;r&gt;&lt;/r&gt;", "0"}, an empty list of findings.
    /// </remarks>
    public class CheckDocM58
    {
        public CheckDocM58(string M0001, string M0002)
        {
        }

        /// <summary>
        /// 单证审核
        /// </summary>
        /// <param name="AnXML">文档字符串</param>
        /// <returns>array</returns>
        public string[] CheckDocX(string AnXML)
        {
            return new string[] { "0", "<r></r>", "0" };
        }
    }
}
