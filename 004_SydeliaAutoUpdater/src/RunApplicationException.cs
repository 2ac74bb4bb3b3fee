/*
 * Exception for a main program that could not be started, holding the file name that was run and,
 * optionally, the underlying error.
 */
using System;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 启动主程序时发生的异常
    /// </summary>
    public class RunApplicationException : System.Exception
    {
        /// <summary>
        /// 文件名称
        /// </summary>
        private string _fileName;

        public string FileName
        {
            get { return _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// The message is the fixed class name, so FileName and InnerException carry the details.
        /// </summary>
        public RunApplicationException(string fileName, System.Exception ex)
            : base("RunApplicationException", ex)
        {
            FileName = fileName;
        }

        public RunApplicationException(string fileName)
            : base("RunApplicationException")
        {
            FileName = fileName;
        }
    }
}
