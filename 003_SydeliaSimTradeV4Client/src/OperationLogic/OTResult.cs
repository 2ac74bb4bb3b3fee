/*
 * Plain data holders for the outcome of a business operation: OperationResult carries a result
 * value, a follow-up tag and an OTCause with a title, content text and an integer grade.
 */
using Sydelia.March.Message.Binary;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.OperationLogic.OperationData;

namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    public class OTCause
    {
        private string title;
        public string Title
        {
            set
            {
                title = value;
            }
            get
            {
                return title;
            }
        }
        private string content;
        public string Content
        {
            set
            {
                content = value;
            }
            get
            {
                return content;
            }
        }
        private int grade;
        public int Grade
        {
            set
            {
                grade = value;
            }
            get
            {
                return grade;
            }
        }
    }

    public class OperationResult
    {
        /// <summary>
        /// Free text that processors fill in for the follow-up step; nothing here checks its value.
        /// </summary>
        private string m_strTag;	//后续处理方式
        public string Tag
        {
            get
            {
                return m_strTag;
            }
            set
            {
                m_strTag = value;
            }
        }
        
        private OTResult m_result;	//办理结果
        public OTResult Result
        {
            get
            {
                return m_result;
            }
            set
            {
                m_result = value;
            }
        }

        private OTCause m_cause=null;	//原因
        public OTCause Cause
        {
            get
            {
                // Created on first read, so callers can assign result.Cause.Title and similar
                // without a null check; setting Cause to null just makes the next read create a
                // fresh, empty cause.
                if (m_cause == null)
                {
                    m_cause = new OTCause();
                }
                return m_cause;
            }
            set
            {
                m_cause = value;
            }
        }
    }
}
