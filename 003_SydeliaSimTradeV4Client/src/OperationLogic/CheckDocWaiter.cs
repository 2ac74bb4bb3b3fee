/*
 * Provides one shared object that runs document checks. TakeOrder rejects empty ids, asks a
 * private factory for the CheckDocBase subclass that matches the DocType, and returns that
 * object's CheckDoc() string array. The instance lives in the nested class and is created on first
 * access to Instance.
 */
using System;
using Sydelia.SimTradeV4.Client.OperationLogic.CheckDoc;

namespace Sydelia.SimTradeV4.Client.OperationLogic
{
	/// <summary>
	/// CheckDocWaiter 的摘要说明。
	/// </summary>
	public class CheckDocWaiter
	{
        #region  单例模式

        /// <summary>
        /// private构造方法，不被继承，防止外部对象实例化
        /// </summary>
        private CheckDocWaiter()
        {
            // The factory is created once, with the single instance, and reused by every TakeOrder
            // call.
            checkDocFactory = new CheckDocFactory();
        }

        /// <summary>
        /// 公开属性，获取类的实例
        /// </summary>
        public static CheckDocWaiter Instance
        {
            get
            {
                return Nested.instance;
            }
        }
        #region 嵌套类---惰性实例化
        /// <summary>
        /// 嵌套类---惰性实例化
        /// </summary>
        class Nested
        {
            /// <summary>
            /// The empty static constructor means the instance is created when Nested is first
            /// used, through Instance, and not earlier.
            /// </summary>
            static Nested() { }
            internal static readonly CheckDocWaiter instance = new CheckDocWaiter();
        }
        #endregion
        #endregion

        #region 实例化单据对象工厂

        /// <summary>
        /// 实例化单据对象工厂
        /// </summary>
        private class CheckDocFactory
        {
            /// <summary>
            /// 从单据对象工厂取相应的 单据 对象
            /// </summary>
            /// <param name="type"></param>
            /// <param name="m0001"></param>
            /// <param name="m0002"></param>
            /// <param name="answerXML"></param>
            /// <returns></returns>
            public CheckDocBase CreateCheckDoc(DocType type, string m0001, string m0002, string answerXML)
            {
                // Seven DocType values each map to one checker built from the same three
                // arguments. Any other value throws ArgumentException naming "type".
                switch (type)
                {
                    case DocType.原产地证明书:
                        return new DocCheck.CheckDocM03(m0001, m0002, answerXML);
                    case DocType.出境货物报检单:
                        return new CheckDocFolder.CheckDocM17(m0001, m0002, answerXML);
                    case DocType.入境货物报检单:
                        return new CheckDocFolder.CheckDocM18(m0001, m0002, answerXML);
                    case DocType.普惠制产地证明书:
                        return new DocCheck.CheckDocM60(m0001, m0002, answerXML);
                    case DocType.输欧盟纺织品产地证:
                        return new DocCheck.CheckDocM61(m0001, m0002, answerXML);
                    case DocType.进口付汇到货核销表:
                        return new DocCheck.CheckDocM43(m0001, m0002, answerXML);
                    case DocType.化学材料申请鉴定表:
                        return new DocCheck.CheckDocM63(m0001, m0002, answerXML);
                }
                //外部基类对象产生式
                throw new ArgumentException("无效参数。", "type");
            }
        }
        #endregion

        #region 单据验证派工

        /// <summary>
        /// 单据验证派工
        /// </summary>
        private CheckDocFactory checkDocFactory;

        /// <summary>
        /// 执行派工，返回派工结果数组
        /// </summary>
        /// <param name="type"></param>
        /// <param name="m0001"></param>
        /// <param name="m0002"></param>
        /// <param name="answerXML"></param>
        /// <returns></returns>
        public string[] TakeOrder(DocType type, string m0001, string m0002, string answerXML)
        {
            // An empty id is rejected before any checker is built. A null id throws
            // NullReferenceException on the Length check.
            if (m0001.Length == 0 || m0002.Length == 0)
            {
                throw new ArgumentNullException("参数不能为空。");
            }

            //工厂模式产生相应对象
            CheckDocBase obj = checkDocFactory.CreateCheckDoc(type, m0001, m0002, answerXML);
            //执行靶心
            return obj.CheckDoc();
        }
        #endregion
    }
}
