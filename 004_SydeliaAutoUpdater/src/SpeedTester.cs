/*
 * Measures the download speed of each update server in turn on a single background thread.
 * TryTestSpeed copies the given servers into Servers and starts the thread. TestSpeed then takes
 * servers from the front, and for each one Download fetches test.zip under the server path through
 * raw WinINet calls, counting bytes and timing the transfer. Each server raises
 * ItemTestSpeedCompleted with a speed figure, or -1 on any failure, and TestSpeedCompleted fires
 * once the list is empty. Both events are raised on the worker thread, so UI handlers must marshal
 * to the UI thread themselves.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Sydelia.AutoUpdater;

using System.Resources;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

using System.IO;

namespace Sydelia.AutoUpdater
{
    /// <summary>
    /// 测速引擎
    /// </summary>
    public class SpeedTester
    {
        /// <summary>
        /// 主窗口，测速发生在此窗口中
        /// </summary>
        public Form MainForm = null;

        #region Type definitions

        /// <summary>
        /// 定义一个单线程测速完成事件委托
        /// </summary>
        /// <param name="sender">触发事件对象</param>
        /// <param name="e">事件参数</param>
        public delegate void ItemTestSpeedCompletedEventHandler(object sender, ItemTestSpeedCompletedEventArgs e);

        #endregion

        #region Event

        /// <summary>
        /// 当任意线程发出请求后，将触发此事件
        /// </summary>
        public event ItemTestSpeedCompletedEventHandler ItemTestSpeedCompleted;

        /// <summary>
        /// 当所有测速任务都执行完毕后，将触发此事件
        /// </summary>
        public event EventHandler TestSpeedCompleted;

        /// <summary>
        /// Called from Download on the worker thread, once per server, before the next server is
        /// started.
        /// </summary>
        private void OnItemTestSpeedCompleted(ItemTestSpeedCompletedEventArgs e)
        {
            if (this.ItemTestSpeedCompleted != null)
            {
                this.ItemTestSpeedCompleted(this, e);
            }
        }

        /// <summary>
        /// Fires once on the worker thread after the queue is empty; with an empty input list it
        /// fires without any item events before it.
        /// </summary>
        private void OnTestSpeedCompleted()
        {
            if (this.TestSpeedCompleted != null)
            {
                this.TestSpeedCompleted(this, EventArgs.Empty);
            }
        }

        #endregion

        /// <summary>
        /// 返回此类中构建的 WinINet Request 对象的 UserAgent 字符串
        /// </summary>
        public string UserAgent
        {
            get
            {
                // This string is sent as the User-Agent of every test request through
                // InternetOpen.
                return "POCIB SpeedTester S.W. " + Application.ProductVersion;
            }
        }

        /// <summary>
        /// 保存待测速的服务器列表
        /// </summary>
        public ArrayList Servers
        {
            get { return _servers; }
            set { _servers = value; }
        }

#pragma warning disable 0612,0618

        /// <summary>
        /// 尝试对指定的 url 链接进行测速
        /// </summary>
        /// <remarks>
        /// 这里对访问网页可能出现需认证错误进行了重试
        /// </remarks>
        public void TryTestSpeed(ArrayList servers)
        {
            // Copying into a new list keeps the caller's list intact while TestSpeed removes
            // items; a null argument throws here on the caller's thread.
            Servers = new ArrayList(servers.Count);
            foreach (object server in servers)
            {
                Servers.Add(server);
            }

            //开始启动对某链接进行访问的任务
            Thread worker_thread = new Thread(new ThreadStart(this.TestSpeed));
            // A background thread does not keep the process alive when the main window closes.
            worker_thread.IsBackground = true;
            worker_thread.Start();
        }

        /// <summary>
        /// 按照顺序逐个对待测速列表中的服务器进行访问
        /// </summary>
        private void TestSpeed()
        {
            // The queue is consumed front-first, and each server is removed before its download,
            // so Servers.Count is the number still waiting.
            while (Servers.Count > 0)
            {
                // The "as" cast turns any item that is not an UpdateServer into null; Download
                // then throws on server.Path inside its try block and reports a null server with
                // -1.
                UpdateServer server = Servers[0] as UpdateServer;
                Servers.RemoveAt(0);
                this.Download(server);
            }

            OnTestSpeedCompleted();
        }

        /// <summary>
        /// 保存当前正在测试速度的服务器列表
        /// </summary>
        private ArrayList _servers = null;

        /// <summary>
        /// 真正执行一个链接访问操作
        /// </summary>
        private void Download(UpdateServer server)
        {
            //为了支持在 WinCE 上面运行，WinINET 相关的对象必须正确的释放
            //只有这样才能确保在连续打开链接时 Session 等对象不会泄漏
            // Opens an HTTP or FTP session for a given site
            IntPtr hInternet = IntPtr.Zero;
            // Opens an HTTP or HTTPS connection to a specified site
            IntPtr hConnect = IntPtr.Zero;
            // An HTTP request handle
            IntPtr hRequest = IntPtr.Zero;

            // The clock starts before the session is opened, so the time to open, connect and send
            // counts toward the measured duration.
            DateTime startTime = DateTime.Now;

            try
            {
                string url;
                if (server.Path.EndsWith("/") || server.Path.EndsWith("\\"))
                {
                    url = server.Path + "test.zip";
                }
                else
                {
                    url = server.Path + "/test.zip";
                }

                #region Open request

                Uri uri = new Uri(url);

                // INTERNET_OPEN_TYPE_PRECONFIG makes WinINet use the system's configured proxy
                // settings.
                hInternet = WinINet.InternetOpen(this.UserAgent,//UserAgent
                    WinINet.INTERNET_OPEN_TYPE_PRECONFIG,//dwAccessType
                    null,//lpszProxyName
                    null,//lpszProxyBypass
                    0);// dwFlags

                // Each failed open throws a Win32Exception carrying the last Win32 error; the
                // catch turns it into a -1 result, and the finally block closes whatever handles
                // were already opened.
                if (hInternet.Equals(IntPtr.Zero))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetOpen failed.");

                hConnect = WinINet.InternetConnect(hInternet,//hInternet
                    uri.Host,//lpszServerName
                    uri.Port,//nServerPort
                    null,//lpszUsername
                    null,//lpszPassword
                    WinINet.INTERNET_SERVICE_HTTP,//dwService
                    0,//dwFlags
                    IntPtr.Zero);//dwContext

                if (hConnect.Equals(IntPtr.Zero))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetConnect failed.");

                // The reload, no-cache and don't-cache flags force a fresh transfer from the
                // server rather than a cached copy, so the timing reflects the network.
                hRequest = WinINet.HttpOpenRequest(hConnect,// hConnect
                    "GET",// lpszVerb
                    uri.PathAndQuery,// lpszObjectName
                    null,// lpszVersion
                    null,// lpszReferrer
                    IntPtr.Zero,// lplpszAcceptTypes
                    WinINet.INTERNET_FLAG_RELOAD |
                    WinINet.INTERNET_FLAG_PRAGMA_NOCACHE |
                    WinINet.INTERNET_FLAG_DONT_CACHE |
                    WinINet.INTERNET_FLAG_KEEP_CONNECTION,//dwFlags
                    IntPtr.Zero);

                if (hRequest.Equals(IntPtr.Zero))
                    throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpOpenRequest failed.");

                #endregion

#pragma warning restore 0612,0618

                #region Send Request

                bool bReturn;
                bool bRetry;
                // The request is resent only when the proxy credentials dialog returns
                // ERROR_INTERNET_FORCE_RETRY; every other path either throws or leaves the loop
                // after one pass.
                do
                {
                    bRetry = false;

                    bReturn = WinINet.HttpSendRequest(hRequest, null, 0, null, 0);
                    if (!bReturn)
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpSendRequest failed.");

                    int nStatusCode = 0;
                    int nStatusCodeLength = Marshal.SizeOf(nStatusCode);
                    int nIndex = 0;
                    // HTTP_QUERY_FLAG_NUMBER makes WinINet write the status as a 4-byte integer
                    // straight into nStatusCode.
                    bReturn = WinINet.HttpQueryInfo(hRequest,//hRequest
                        WinINet.HTTP_QUERY_STATUS_CODE | WinINet.HTTP_QUERY_FLAG_NUMBER,// dwInfoLevel
                        //HTTP_QUERY_STATUS_CODE Marshals the HTTP status code. The querty buffer is read as a number.
                        ref nStatusCode,// lpvBuffer
                        //[in] Pointer to a buffer that contains the query.When this API returns, the buffer contains the requested information.
                        ref nStatusCodeLength,// lpdwBufferLength
                        //[in, out] Pointer to a variable that specifies the length, in bytes, of the buffer pointed to by the lpvBuffer parameter.
                        //The types of information and the data type returned in lpBuffer are specified in the dwInfoLevel parameter.
                        //When the function completes, this variable contains the number of bytes available to be read.
                        ref nIndex);// lpdwIndex

                    if (!bReturn)
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpQueryInfo failed.");

                    // Only 404 and 407 are handled; any other status, including other errors,
                    // falls through, and its body is downloaded and timed.
                    switch (nStatusCode)
                    {
                        case 404:// File Not Found
                            throw new Win32Exception(nStatusCode, "404 File Not Found.");
                        case WinINet.HTTP_STATUS_PROXY_AUTH_REQ:// 407 Proxy Authentication Required
                            int dwFlags = WinINet.FLAGS_ERROR_UI_FILTER_FOR_ERRORS | WinINet.FLAGS_ERROR_UI_FLAGS_GENERATE_DATA | WinINet.FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS;
                            int dwError = WinINet.ERROR_INTERNET_INCORRECT_PASSWORD;
                            IntPtr lpvBuffer = IntPtr.Zero;
                            // MainForm.Handle is read on the worker thread and parents the dialog;
                            // if MainForm is null this throws, and the server is reported with -1.
                            int nReturn = WinINet.InternetErrorDlg(this.MainForm.Handle, hRequest, dwError, dwFlags, lpvBuffer);
                            // Only ERROR_INTERNET_FORCE_RETRY leads to a resend; every other
                            // return value ends this server's test as a failure.
                            switch (nReturn)
                            {
                                case WinINet.ERROR_SUCCESS:
                                    throw new Win32Exception(WinINet.ERROR_CANCELLED, "InternetErrorDlg Cancel button was clicked by the user.");
                                case WinINet.ERROR_CANCELLED:
                                    throw new Win32Exception(WinINet.ERROR_CANCELLED, "InternetErrorDlg was canceled by the user.");
                                case WinINet.ERROR_INVALID_HANDLE:
                                    throw new Win32Exception(WinINet.ERROR_INVALID_HANDLE, "InternetErrorDlg parent window's handle is invalid.");
                                case WinINet.ERROR_INTERNET_FORCE_RETRY:
                                    //resend the request
                                    bRetry = true;
                                    break;
                                default:
                                    throw new Win32Exception(nReturn, "InternetErrorDlg failed.");
                            }
                            break;
                    }

                } while (bRetry);

                #endregion

                // The body is read in 1024-byte chunks that are only counted, not kept; a
                // successful read of zero bytes marks the end of the response.
                byte[] buffer = new byte[1024];
                int dwNumberOfBytesToRead = buffer.Length;
                int dwNumberOfBytesRead = 0;
                int dwTotalNumberOfBytesAvailable = 0;

                while (true)
                {
                    bool bRead = WinINet.InternetReadFile(hRequest,//hFile
                        buffer,//lpBuffer
                        dwNumberOfBytesToRead,// dwNumberOfBytesToRead
                        ref dwNumberOfBytesRead);// dwNumberOfBytesRead

                    if (!bRead)
                        throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetReadFile can not read response from \"" + uri.ToString() + "\"");

                    if (dwNumberOfBytesRead == 0)
                        break;

                    dwTotalNumberOfBytesAvailable += dwNumberOfBytesRead;
                }

                #region Record result

                DateTime endTime = DateTime.Now;
                TimeSpan sumTime = endTime - startTime;
                double sum = sumTime.TotalSeconds;
                int speed;
                // Durations under 0.1 s are treated as 0.1 s, which also avoids dividing by zero;
                // 50,000 bytes in 2.5 s gives 50000/2.5/1000 = 20, and 50,000 bytes in 0.05 s
                // gives 50000/100 = 500.
                if (sum < 0.1)
                {
                    speed = dwTotalNumberOfBytesAvailable / 100;
                }
                else
                {
                    speed = (int)(dwTotalNumberOfBytesAvailable / sum / 1000);
                }

                // The reported speed is bytes per second divided by 1000, truncated to an int.
                OnItemTestSpeedCompleted(new ItemTestSpeedCompletedEventArgs(server, speed));

                #endregion
            }
            catch (System.Exception)
            {
                // Any exception, whether from WinINet, a 404, a cancelled dialog or a bad path,
                // reports this server with speed -1; the loop in TestSpeed then goes on to the
                // next server.
                OnItemTestSpeedCompleted(new ItemTestSpeedCompletedEventArgs(server, -1));
            }
            finally
            {
#pragma warning disable 0612,0618
                // Close any open handles
                if (!hRequest.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(hRequest);
                // Handles are closed child-first: the request, then the connection, then the
                // session, each only if it was opened.
                if (!hConnect.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(hConnect);
                if (!hInternet.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(hInternet);
#pragma warning restore 0612,0618
            }


        }
    }

}
