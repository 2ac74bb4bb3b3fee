/*
 * Declares an operation processor that takes its data and a pluggable document-check behavior
 * through setters and returns an OperationResult from Execute. It also holds enums for company
 * types, document types, operation results, check results and operation types.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    public interface IOperationProcessor
    {
        OperationResult Execute();

        void SetOperationData(IOperationData data);

        void SetCheckDocsBehavior(ICheckDocsBehavior behavior);
    }

    public enum CompanyType
    {
        /// <summary>
        /// Zero is the member for when no company applies.
        /// </summary>
        无需使用 = 0,
        国家出入境检验检疫局 = 1,
        国家出入境检验检疫局2 = 2,
        中国国际贸易促进委员会 = 3,
        外经贸局 = 4,
        化学材料检测中心 = 5
    }

    /// <summary>
    /// Values are explicit and neither contiguous nor in order; for example, 报关单收汇核销联 = 71 is
    /// listed third. Compare or store the numbers, not the positions.
    /// </summary>
    public enum DocType
    {
        海运提单 = 1,
        原产地证明书 = 3,
        报关单收汇核销联 = 71,
        进口货物报关单 = 6,
        合同 = 7,
        配舱通知 = 16,
        出境货物报检单 = 17,
        入境货物报检单 = 18,
        商业发票 = 19,
        装箱单 = 21,
        出境货物通关单 = 23,
        商检证书品质证书 = 24,
        商检证书健康证书 = 25,
        货物运输保险单 = 26,
        商检证书植物检疫证书 = 27,
        出口收汇核销单 = 28,
        出口收汇核销专用联 = 36,
        信用证 = 30,
        不可撤销信用证开证申请书 = 31,
        信用证修改书 = 32,
        出口收汇核销单送审登记表 = 37,
        进口付汇核销单 = 40,
        提货单 = 41,
        汇票 = 42,
        进口付汇到货核销表 = 43,
        货物运输保险投保单 = 58,
        商检证书数量重量证书 = 59,
        普惠制产地证明书 = 60,
        输欧盟纺织品产地证 = 61,
        出口收汇核销单第三联 = 62,
        化学材料申请鉴定表 = 63,
        货物运输条件鉴定书 = 64,
        进仓通知单 = 68,
        航空运单 = 69,
        入境货物通关单 = 70,
        提货通知单 = 73,
        托收委托书 = 76,
        江苏增值税专用发票 = 81,
        进口报关单付汇证明联 = 84,
        出口收汇核销单第一二联 = 85
    }

    public enum OTResult
    {
        Success = 0,
        Fail = 1,
        SyncData = 2,
        UnKnown = 3
    }

    public enum CDResult
    {
        Success = 0,
        Fail = 1
    }

    /// <summary>
    /// Values run from 0 to 9 with no gaps.
    /// </summary>
    public enum OperationType
    {
        申请证明 = 0,
        报检 = 1,
        提货 = 2,
        申领出口收汇核销单 = 3,
        办理出口收汇核销 = 4,
        办理进口核销备案 = 5,
        办理进口付汇核销 = 6,
        索要发票 = 7,
        DHL = 8,
        申领进口付汇核销单 = 9
    }
}
