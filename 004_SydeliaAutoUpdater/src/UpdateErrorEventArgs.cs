/*
 * Event data for an update failure, carrying in Cause the exception that caused it.
 */
using System;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 进行更新的出错时产生的事件
    /// </summary>
    public class UpdateErrorEventArgs : System.EventArgs
    {
        // 错误原因
        private System.Exception _cause;

        public System.Exception Cause
        {
            get { return _cause; }
            set { _cause = value; }
        }

        /// <summary>
        /// Cause is stored as given and is not checked for null.
        /// </summary>
        public UpdateErrorEventArgs(System.Exception ex)
        {
            Cause = ex;
        }
    }
}
