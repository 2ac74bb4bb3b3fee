/*
 * Pairs a check outcome of type CDResult with a Cause that explains it.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// 智能审核的结果
    /// </summary>
    public class CheckDocsResult
    {
        private CDResult m_result;

        public CDResult Result
        {
            get { return m_result; }
            set { m_result = value; }
        }

        private Cause m_cause;

        public Cause Cause
        {
            // Creates an empty Cause on first read, so the getter never returns null, even after
            // null has been assigned.
            get
            {
                if (m_cause == null)
                {
                    m_cause = new Cause();
                }
                return m_cause;
            }
            set { m_cause = value; }
        }
    }
}
