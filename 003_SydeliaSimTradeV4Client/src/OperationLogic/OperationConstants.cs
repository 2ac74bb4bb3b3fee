namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// Positions (1 to 60) of the Y/N flags in M01.M0108 that OperationHelper.ReadString reads.
    /// No code gives them: the names end in the position (M0049: 49), and 确认收费, which has
    /// none, takes 50, a position no other check reads.
    /// </summary>
    public enum BankField
    {
        已经出口使用过M0049 = 49,
        可以免费M0049 = 49,
        电讯放行模式M0029 = 29,
        确认收费 = 50,
    }

    /// <summary>
    /// The partner's role in a business, by M01.M0107: an import (1) is made with an exporter, an
    /// export (2) with an importer (DoOperationBehaviorByBaoJian turns an importer away from the
    /// export inspection with "此步骤应由出口商完成").
    /// </summary>
    public enum DealRoleType
    {
        出口商 = 1,
        进口商 = 2,
    }

    /// <summary>
    /// Transfer mode, compared with M0107 by ShenQingZhengMingProcessor. M0107 holds 1 or 2;
    /// Real is 2 (export), so that an exporter may apply for a certificate of origin.
    /// </summary>
    public enum DocMode
    {
        Pre = 1,
        Real = 2,
    }

    /// <summary>
    /// Kind of import declaration (A0444) that may be written off. No code gives the values;
    /// 0 is left for none.
    /// </summary>
    public enum ReportType
    {
        进口报关单未核销 = 1,
        进口报关单已核销 = 2,
    }
}
