/*
 * Progress data for a direct download: the bytes received so far and the file's total size, both
 * held as int.
 */
using System;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 进行直接下载时产生的事件
    /// </summary>
    public class DownloadingEventArgs : System.EventArgs
    {
        /// <summary>
        /// 已下载的字节
        /// </summary>
        private int _downloadedBytes;
        /// <summary>
        /// 文件总的字节
        /// </summary>
        private int _totalBytes;

        public int DownloadedBytes
        {
            get { return _downloadedBytes; }
            set { _downloadedBytes = value; }
        }

        public int TotalBytes
        {
            get { return _totalBytes; }
            set { _totalBytes = value; }
        }

        /// <summary>
        /// Neither value is checked, so a receiver that computes a percentage must handle a zero
        /// total itself.
        /// </summary>
        public DownloadingEventArgs(int downloadedBytes, int totalBytes)
        {
            this.TotalBytes = totalBytes;
            this.DownloadedBytes = downloadedBytes;
        }
    }
}
