/*
 * Carries the candidate update servers to the SelectDefaultUpdateServer handler, which returns the
 * servers to use and asks the user only when there are at least two.
 */
using System;
using System.Collections;

namespace Sydelia.AutoUpdater
{
    //内部自动选择服务器事件参数
    public class SelectDefaultUpdateServerEventArgs : System.EventArgs
    {
        private System.Collections.ArrayList _serverList;

        public System.Collections.ArrayList ServerList
        {
            get { return _serverList; }
            set { _serverList = value; }
        }

        public SelectDefaultUpdateServerEventArgs(System.Collections.ArrayList serverList)
        {
            this.ServerList = serverList;
        }
    }
}
