/*
 * Single entry point for running a business operation. TakeOrder asks a private factory for a
 * processor that matches the operation type. It gives the processor the caller's data and a
 * receipt-check behaviour chosen by both the operation type and the company type, then returns the
 * processor's Execute result. GetOperationData hands out a new, empty data object of the class the
 * operation type expects, which callers fill in before passing it to TakeOrder. One instance
 * exists, created lazily through the nested holder class.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationProcessor;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDocsBehavior;

namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// 操作执行器。
    /// </summary>
    public class OperationWaiter
    {
        /// <summary>
        /// Holds no state, so the one factory can serve every call on the shared instance.
        /// </summary>
        private OperationFactory operationFactory;

        /// <summary>
        /// 防止从当前类派生。
        /// </summary>
        private OperationWaiter() 
        {
            // The constructor is private, so the only instance is the one built by Nested.
            operationFactory = new OperationFactory();
        }

        /// <summary>
        /// 操作入口。
        /// </summary>
        /// <param name="type">操作类型。</param>
        /// <param name="operationData">业务数据。</param>
        /// <param name="companyType">企业类型。</param>
        /// <returns>操作结果。</returns>
        public OperationResult TakeOrder(OperationType type, IOperationData operationData, CompanyType companyType)
        {
            // Only the data is checked here. An operation type the factory does not handle makes
            // CreateOperationProcessor throw ArgumentException.
            if(operationData==null)
                throw new ArgumentNullException("operationData","这个值不能为空。");

            // A new processor object is created on every call.
            IOperationProcessor processor = operationFactory.CreateOperationProcessor(type);

            processor.SetOperationData(operationData);
            // Can be null when the operation type and company type have no check behaviour. The
            // processor receives that null as it is.
            processor.SetCheckDocsBehavior(operationFactory.CreateCheckDocsBehavior(type, companyType));
            
            // The processor's result is returned unchanged.
            return processor.Execute();
        }

        /// <summary>
        /// 獲得 OperationData
        /// </summary>
        public IOperationData GetOperationData(OperationType type)
        {
            // Returns a new object each call. It throws ArgumentException for a type with no data
            // class listed.
            return operationFactory.CreateOperationData( type);
        }
        /// <summary>
        /// 获取操作执行器实例。
        /// </summary>
        public static OperationWaiter Instance
        {
            get
            {
                // The first access runs Nested's type initialiser, which creates the instance. The
                // runtime runs a type initialiser once, even under concurrent access.
                return Nested.instance;
            }
        }

        #region 工厂类
        /// <summary>
        /// 创建操作所需的过程工厂类。
        /// </summary>
        class OperationFactory
        {
            /// <summary>
            /// 创建操作数据对象。
            /// </summary>
            /// <param name="type">操作类型。</param>
            /// <returns>相应操作类型的操作数据对象。</returns>
            public IOperationData CreateOperationData(OperationType type)
            {
                // 报检 and 办理出口收汇核销 share OperationDataByBaoJian. Three types share
                // OperationDataByDirect. 申请证明 uses the plain OperationDataBase.
                switch (type)
                {
                    case OperationType.申请证明:
                        return new OperationDataBase();                    
                    case OperationType.报检:
                    case OperationType.办理出口收汇核销://――动作:报检		操作所需数据:OperationDataByBaoJian
                        return new OperationDataByBaoJian();
                    case OperationType.DHL://――动作:DHL	操作所需数据:OperationDataByDHL
                        return new OperationDataByDHL();
                    case OperationType.提货://――动作:提货	操作所需数据:OperationDataByTiHuo
                        return new OperationDataByTiHuo();
                    case OperationType.申领出口收汇核销单://――动作:申领出口收汇核销单				操作所需数据:OperationDataByDirect
                    case OperationType.索要发票://――动作:索要发票								操作所需数据:OperationDataByDirect
                    case OperationType.申领进口付汇核销单://――动作:申领进口付汇核销单					操作所需数据:OperationDataByDirect
                        return new OperationDataByDirect();
                    case OperationType.办理进口核销备案://――动作:办理进口核销备案			操作所需数据:OperationDataByBLJKHXBA
                        return new OperationDataByBLJKHXBA();
                    case OperationType.办理进口付汇核销://――动作:办理进口付汇核销			操作所需数据:OperationDataByBLJKFHHX
                        return new OperationDataByBLJKFHHX();
                    default:
                        throw new ArgumentException("无效参数。", "type");
                }
            }

            /// <summary>
            /// 创建操作过程对象。
            /// </summary>
            /// <param name="type">操作类型。</param>
            /// <returns>操作过程对象。</returns>
            public IOperationProcessor CreateOperationProcessor(OperationType type)
            {
                // Each of the ten listed types gets its own processor class, and any other type
                // throws. CreateOperationData has a case for every type listed here.
                switch (type)
                {
                    case OperationType.申请证明://――动作:申请证明	过程对象:ShenQingZhengMingProcessor
                        return new ShenQingZhengMingProcessor();
                    case OperationType.报检://――动作:报检		过程对象:BaoJianProcessor
                        return new BaoJianProcessor();
                    case OperationType.提货://――动作:提货	过程对象:TiHuoProcessor
                        return new TiHuoProcessor();
                    case OperationType.申领出口收汇核销单://――动作:申领出口收汇核销单					过程对象:SLCKSHHXDProcessor
                        return new SLCKSHHXDProcessor();
                    case OperationType.申领进口付汇核销单://――动作:申领进口付汇核销单					过程对象:SLJKFHHXDProcessor
                        return new SLJKFHHXDProcessor();
                    case OperationType.办理出口收汇核销://――动作:办理出口收汇核销				过程对象:BLCKSHHXProcessor
                        return new BLCKSHHXProcessor();
                    case OperationType.办理进口核销备案://――动作:办理进口核销备案			过程对象:BLJKHXBAProcessor
                        return new BLJKHXBAProcessor();
                    case OperationType.办理进口付汇核销://――动作:办理进口付汇核销			过程对象:BLJKFHHXProcessor
                        return new BLJKFHHXProcessor();
                    case OperationType.索要发票://――动作:索要发票							过程对象:SuoYaoFaPiaoProcessor
                        return new SuoYaoFaPiaoProcessor();
                    case OperationType.DHL://――动作:DHL									过程对象:DHLProcessor
                        return new DHLProcessor();
                    default:
                        throw new ArgumentException("无效参数。", "type");
                }
            }

            /// <summary>
            /// 创建回执单检验行为类。
            /// </summary>
            /// <param name="oType">操作类型。</param>
            /// <param name="type">企业类型。</param>
            /// <returns>检验行为类。</returns>
            public ICheckDocsBehavior CreateCheckDocsBehavior(OperationType oType, CompanyType type)
            {
                // Only 申请证明 and 报检 depend on the company type. The other listed types ignore it.
                // 申领出口收汇核销单, 申领进口付汇核销单, 索要发票 and any unlisted type fall to default and return
                // null.
                switch (oType)
                {
                    case OperationType.申请证明://――动作:申请证明					回执单检验行为类:CIQCheckDocsBehavior			回执单检验行为类:CCPITCheckDocsBehavior			回执单检验行为类:FTECCheckDocsBehavior			回执单检验行为类:CMTCCheckDocsBehavior
                        switch (type)
                        {
                            case CompanyType.国家出入境检验检疫局:
                                return new CIQCheckDocsBehavior();
                            case CompanyType.中国国际贸易促进委员会:
                                return new CCPITCheckDocsBehavior();
                            case CompanyType.外经贸局:
                                return new FTECCheckDocsBehavior();
                            case CompanyType.化学材料检测中心:
                                return new CMTCCheckDocsBehavior();
                            default:
                                return null;
                        }
                    case OperationType.报检://――动作:报检													回执单检验行为类:BaoJianCheckDocsBehavior
                        switch (type)
                        {
                            case CompanyType.国家出入境检验检疫局:
                            // Both inspection-bureau company types share the same 报检 check
                            // behaviour; any other company type gets null.
                            case CompanyType.国家出入境检验检疫局2:
                                return new BaoJianCheckDocsBehavior();
                            default:
                                return null;
                        }
                    case OperationType.提货://――动作:提货						回执单检验行为类:TiHuoCheckDocsBehavior
                        return new TiHuoCheckDocsBehavior();
                    case OperationType.办理出口收汇核销://――动作:办理出口收汇核销				回执单检验行为类:BLCKSHHXCheckDocsBehavior
                        return new BLCKSHHXCheckDocsBehavior();
                    case OperationType.办理进口核销备案://――动作:办理进口核销备案			回执单检验行为类:BLJKHXBACheckDocsBehavior
                        return new BLJKHXBACheckDocsBehavior();
                    case OperationType.办理进口付汇核销://――动作:办理进口付汇核销			回执单检验行为类:BLJKFHHXCheckDocsBehavior
                        return new BLJKFHHXCheckDocsBehavior();
                    case OperationType.DHL://――动作:DHL									回执单检验行为类:DHLCheckDocsBehavior
                        return new DHLCheckDocsBehavior();
                    default:
                        return null;
                }
            }
        }
        #endregion

        /// <summary>
        /// 该类用于实现单例模式的 线程安全和LazyLoad。 
        /// </summary>
        class Nested
        {
            // 显式静态构造函数通知编译器: 在它创建第一个实例或引用这
            // 个类里的任何静态成员之前, 它必须调用静态构造函数, 以保证
            // 之前没有保存任何静态成员域的值. 
            static Nested()
            {
            }

            /// <summary>
            /// 实例。
            /// </summary>
            internal static readonly OperationWaiter instance = new OperationWaiter();
        }
    }
}
