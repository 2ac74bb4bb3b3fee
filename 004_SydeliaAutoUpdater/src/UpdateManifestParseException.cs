/*
 * Carries the URLs that were in use when an update manifest failed to load or parse, and Url
 * returns them one per line.
 */
using System;

namespace Sydelia.AutoUpdater
{
    public class UpdateManifestParseException : Exception
    {
        private string[] _urls;

        /// <summary>
        /// 获取出现异常或解析 XML 的所有 Url 地址
        /// </summary>
        public string Url
        {
            get
            {
                // For {"a","b",""}, Join gives "a,\r\nb,\r\n", and the trailing separator is cut
                // to leave "a,\r\nb"; a null array makes String.Join throw.
                string urls = String.Join(",\r\n", _urls);
                if (urls.EndsWith(",\r\n"))
                {
                    return urls.Remove(urls.Length - 3, 3);
                }
                return urls;
            }
        }

        public UpdateManifestParseException(string[] urls, Exception ex)
            : base("UpdateManifestParseException", ex)
        {
            _urls = urls;
        }

        public UpdateManifestParseException(string[] urls)
            : base("UpdateManifestParseException")
        {
            _urls = urls;
        }
    }
}
