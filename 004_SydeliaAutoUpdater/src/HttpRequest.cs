/*
 * Performs a blocking HTTP GET through the WinINet API and returns the response body as UTF-8
 * text. Get opens three nested handles in order (session, connection, request), sends the request,
 * checks the status code, then reads the body in 1024-byte chunks. When a proxy asks for
 * credentials, a WinINet dialog is shown over WinForm, and the request is sent again if the dialog
 * asks for a retry. Every failure becomes a Win32Exception carrying either the Win32 error or the
 * HTTP status. The finally block closes whichever handles were opened, in reverse order.
 */
using System;
using System.Text;
using System.Security.Cryptography;
using System.Resources;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;

namespace Sydelia.AutoUpdater
{
    public class HttpRequest
    {
        /// <summary>
        /// Passed to InternetConnect as the service type, so the connection speaks HTTP.
        /// </summary>
        private const int INTERNET_SERVICE_HTTP = 3;
        //INTERNET_FLAG_RELOAD | INTERNET_FLAG_NO_CACHE_WRITE | INTERNET_FLAG_KEEP_CONNECTION | INTERNET_FLAG_PRAGMA_NOCACHE
        private const long REQUEST_FLAGS = 0x84400100L;
        //HTTP_QUERY_FLAG_NUMBER | HTTP_QUERY_STATUS_CODE
        private const int QUERY_STATUS_CODE_NUMBER = 0x20000013;
        private const int HTTP_STATUS_NOT_FOUND = 404;
        private const int HTTP_STATUS_PROXY_AUTH_REQ = 407;
        /// <summary>
        /// Passed as dwFlags to InternetErrorDlg together with the incorrect-password error code
        /// below.
        /// </summary>
        private const int ERROR_UI_FLAGS = 7;
        private const int ERROR_INTERNET_INCORRECT_PASSWORD = 12014;
        private const int ERROR_SUCCESS = 0;
        private const int ERROR_INVALID_HANDLE = 6;
        private const int ERROR_CANCELLED = 1223;
        private const int ERROR_INTERNET_FORCE_RETRY = 12032;
        /// <summary>
        /// Size of each InternetReadFile chunk; the response can be any length, because chunks
        /// accumulate in a MemoryStream.
        /// </summary>
        private const int DOWNLOAD_BUFFER_LENGTH = 1024;

        /// <summary>
        /// Owner window for the proxy credential dialog; it must be set before Get runs if a proxy
        /// can answer 407, because its Handle is read there.
        /// </summary>
        public System.Windows.Forms.Form WinForm;
        public string UserAgent
        {
            get
            {
                // A fixed prefix plus the product version, sent as the User-Agent by InternetOpen.
                return "SYRANOR AutoUpdater S.W. " + System.Windows.Forms.Application.ProductVersion;
            }
        }

        public string Get(System.Uri uri)
        {
            IntPtr ptrInet = IntPtr.Zero, ptrInetConnection = IntPtr.Zero, ptrInetRequest = IntPtr.Zero;
            try
            {
                #region -InternetOpen-
                // A zero handle means failure; the last Win32 error is read at once, before any
                // other call can overwrite it.
                ptrInet = WinINet.InternetOpen(this.UserAgent, 0, null, null, 0);

                if (ptrInet.Equals(IntPtr.Zero))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    throw new Win32Exception(lastError, "InternetOpen failed.");
                }
                #endregion

                #region -InternetConnect-
                // Only the host and port come from the URI; the path and query are passed to
                // HttpOpenRequest below.
                ptrInetConnection = WinINet.InternetConnect(
                    ptrInet, uri.Host, uri.Port, null, null, INTERNET_SERVICE_HTTP, 0, IntPtr.Zero);

                if (ptrInetConnection.Equals(IntPtr.Zero))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    throw new Win32Exception(lastError, "InternetConnect failed.");
                }
                #endregion

                #region -HttpOpenRequest-
                ptrInetRequest = WinINet.HttpOpenRequest(
                    ptrInetConnection, "GET", uri.PathAndQuery, null, null, IntPtr.Zero,
                    REQUEST_FLAGS, IntPtr.Zero);
                
                if (ptrInetRequest.Equals(IntPtr.Zero))
                {
                    int lastError = Marshal.GetLastWin32Error();
                    throw new Win32Exception(lastError, "HttpOpenRequest failed.");
                }
                #endregion

                #region -Send http request-
                bool b;
                bool retry;
                // Runs once normally; it repeats only when the proxy dialog returns
                // ERROR_INTERNET_FORCE_RETRY, which resends the same request handle.
                do
                {
                    retry = false;
                    b = WinINet.HttpSendRequest(ptrInetRequest, null, 0, null, 0);

                    if (!b)
                    {
                        int lastError = Marshal.GetLastWin32Error();
                        throw new Win32Exception(lastError, "HttpSendRequest failed.");
                    }
                    else
                    {
                        int statusCode = 0;
                        // The buffer length is the 4 bytes of an int, because the query flag asks
                        // WinINet for the status as a number rather than text.
                        int bufferLength = Marshal.SizeOf(statusCode);
                        int index = 0;
                        b = WinINet.HttpQueryInfo(ptrInetRequest, QUERY_STATUS_CODE_NUMBER, ref statusCode, ref bufferLength, ref index);
                        if (!b)
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            throw new Win32Exception(lastError, "HttpQueryInfo failed.");
                        }
                        switch (statusCode)
                        {
                            case HTTP_STATUS_NOT_FOUND:
                                {
                                    // The HTTP status is stored as the exception's error code, so
                                    // 404 shows up as NativeErrorCode 404.
                                    throw new Win32Exception(HTTP_STATUS_NOT_FOUND, "404 File Not Found.");
                                }
                            case HTTP_STATUS_PROXY_AUTH_REQ:
                                {
                                    int dwFlags = ERROR_UI_FLAGS;
                                    int dwError = ERROR_INTERNET_INCORRECT_PASSWORD;
                                    IntPtr lpvReserved = IntPtr.Zero;
                                    // The credential dialog is shown modally over WinForm and sets
                                    // the proxy credentials on the request handle.
                                    int result = WinINet.InternetErrorDlg(this.WinForm.Handle, ptrInetRequest, dwError, dwFlags, lpvReserved);
                                    switch (result)
                                    {
                                        // A result of success from the dialog is treated as a
                                        // cancel, so only FORCE_RETRY leads to a resend.
                                        case ERROR_SUCCESS:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg Cancel button was clicked by the user.");
                                        case ERROR_CANCELLED:
                                            throw new Win32Exception(ERROR_CANCELLED, "InternetErrorDlg was canceled by the user.");
                                        case ERROR_INVALID_HANDLE:
                                            throw new Win32Exception(ERROR_INVALID_HANDLE, "InternetErrorDlg parent window's handle is invalid.");
                                        case ERROR_INTERNET_FORCE_RETRY:
                                            //重新发送请求
                                            retry = true;
                                            break;
                                        default:
                                            throw new Win32Exception(result, "InternetErrorDlg failed.");
                                    }
                                    break;
                                }
                            default:
                                {
                                    // Any non-2xx status falls through here; for example, 500
                                    // throws with code 500, while 200 or 206 continues to the read
                                    // loop.
                                    if (statusCode < 200 || statusCode >= 300)
                                        throw new Win32Exception(statusCode, "HTTP request failed with status " + statusCode + ".");
                                    break;
                                }
                        }
                    }
                } while (retry);
                #endregion

                #region -read response-
                Byte[] byteBuffer = new Byte[DOWNLOAD_BUFFER_LENGTH];
                Int32 numberOfBytesToRead = byteBuffer.Length;
                Int32 numberOfBytesRead = 0;
                Int32 totalBytesRead = 0;

                using (MemoryStream updateStream = new MemoryStream())
                {
                    bool finished = false;
                    while (!finished)
                    {
                        // InternetReadFile reports success with zero bytes read at the end of the
                        // response, and that ends the loop.
                        b = WinINet.InternetReadFile(ptrInetRequest, byteBuffer, numberOfBytesToRead, ref numberOfBytesRead);

                        if (!b)
                        {
                            int lastError = Marshal.GetLastWin32Error();
                            throw new Win32Exception(lastError, "InternetReadFile can not read response from \"" + uri.ToString() + "\"");
                        }

                        if (numberOfBytesRead != 0)
                        {
                            updateStream.Write(byteBuffer, 0, numberOfBytesRead);
                            totalBytesRead = totalBytesRead + numberOfBytesRead;
                        }
                        else
                        {
                            finished = true;
                        }
                    }

                    // GetBuffer returns the stream's internal array, which can be longer than the
                    // data, so decoding stops at totalBytesRead; chunks of 1024, 1024 and 452 give
                    // 2500 bytes.
                    return Encoding.UTF8.GetString(updateStream.GetBuffer(), 0, totalBytesRead);
                }
                #endregion
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // Handles are closed child-first: request, then connection, then session; a zero
                // handle means that step was never reached.
                if (!ptrInetRequest.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(ptrInetRequest);

                if (!ptrInetConnection.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(ptrInetConnection);

                if (!ptrInet.Equals(IntPtr.Zero))
                    WinINet.InternetCloseHandle(ptrInet);
            }
        }
    }
}
