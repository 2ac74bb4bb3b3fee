/*
 * Exception for an update manifest that could not be loaded, keeping the URLs tried and,
 * optionally, the underlying error.
 */
using System;
using System.Collections.Generic;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 加载升级赁务清单时所发生的异常
    /// </summary>
    public class UpdateManifestLoadException : System.Exception
    {
        private string[] _urls;

        /// <summary>
        /// The URLs are joined one per line with a comma separator, and a trailing separator is
        /// removed. Example: "a" and "" join to "a," plus CRLF, and "a" is returned.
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
        /// The message is the fixed class name, so the URLs and the inner exception carry the
        /// detail.
        /// </summary>
        public UpdateManifestLoadException(string[] urls, System.Exception ex)
            : base("UpdateManifestLoadException", ex)
        {
            _urls = urls;
        }

        public UpdateManifestLoadException(string[] urls)
            : base("UpdateManifestLoadException")
        {
            _urls = urls;
        }
    }
}
