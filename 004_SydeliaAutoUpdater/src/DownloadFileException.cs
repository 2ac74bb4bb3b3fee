/*
 * Exception for a failed file download that keeps the URLs that were tried and can wrap the
 * underlying error.
 */
using System;
using System.Collections.Generic;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 下载文件所发生的异常
    /// </summary>
    public class DownloadFileException : System.Exception
    {
        private string[] _urls;

        /// <summary>
        /// The URLs are joined one per line with a comma separator, and a trailing separator is cut
        /// off. Example: "a" and "" join to "a," plus CRLF, and "a" is returned.
        /// </summary>
        public string Url
        {
            get
            {
                string urls = string.Join(",\r\n", this._urls);
                if (urls.EndsWith(",\r\n"))
                {
                    return urls.Remove(urls.Length - 3, 3);
                }
                else
                {
                    return urls;
                }
            }
        }

        /// <summary>
        /// The message is fixed, so the URLs and the inner exception carry the detail.
        /// </summary>
        public DownloadFileException(string[] urls, System.Exception ex)
            : base("DownloadFileException", ex)
        {
            _urls = urls;
        }

        public DownloadFileException(string[] urls)
            : base("DownloadFileException")
        {
            _urls = urls;
        }
    }
}
