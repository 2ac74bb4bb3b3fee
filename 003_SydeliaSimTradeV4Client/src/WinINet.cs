using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;


namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// Declarations for the WinINet API. Handles returned here are raw IntPtr values and must be
    /// released with InternetCloseHandle.
    /// </summary>
    public class WinINet
    {
        /// <summary>
        /// The unmanaged side stores this delegate. The caller must keep a reference to it while
        /// the callback is registered, or the garbage collector can free it.
        /// </summary>
        public delegate void CallbackDelegate(
            IntPtr hInternet,
            IntPtr dwContext,
            int dwInternetStatus,
            IntPtr lpvStatusInformation,
            int dwStatusInformationLength);

        [DllImport("wininet.dll")]
        public static extern IntPtr InternetSetStatusCallback(
            IntPtr hInternet,
            [MarshalAs(UnmanagedType.FunctionPtr)] CallbackDelegate callback);

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern int InternetErrorDlg(
            IntPtr hWnd,
            IntPtr hRequest,
            int dwError,
            int dwFlags,
            IntPtr lppvData);

        /// <summary>
        /// Declared with an int buffer, so it suits only numeric queries. HTTP_QUERY_STATUS_CODE
        /// combined with HTTP_QUERY_FLAG_NUMBER gives the status code as an integer.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool HttpQueryInfo(
            IntPtr hRequest,
            int dwInfoLevel,
            ref int lpvBuffer,
            ref int lpdwBufferLength,
            ref int lpdwIndex);


        [DllImport("wininet.dll", SetLastError = true,
             CharSet = CharSet.Auto)]
        public static extern bool HttpSendRequest(
            IntPtr hRequest,
            string lpszHeaders,
            int dwHeadersLength,
            byte[] lpOptional,
            int dwOptionalLength);

        /// <summary>
        /// A class rather than a struct, so it is passed by reference as the pointer that
        /// HttpSendRequestEx expects; its fields are laid out in the native order.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        public class INTERNET_BUFFERS
        {
            public uint dwStructSize;       // used for API versioning. Set to sizeof(INTERNET_BUFFERS)
            public IntPtr Next;             // chain of buffers
            public string lpcszHeader;    // pointer to headers (may be NULL)
            public uint dwHeadersLength;  // length of headers if not NULL
            public uint dwHeadersTotal;   // size of headers if not enough buffer
            public IntPtr lpvBuffer;          // pointer to data buffer (may be NULL)
            public uint dwBufferLength;   // length of data buffer if not NULL
            public uint dwBufferTotal;    // total size of chunk, or content-length if not chunked
            public uint dwOffsetLow;      // used for read-ranges (only used in HttpSendRequest2)
            public uint dwOffsetHigh;
        }

        [DllImport("wininet.dll", SetLastError = true,
             CharSet = CharSet.Auto)]
        public static extern bool HttpSendRequestEx(
            IntPtr hRequest,
            INTERNET_BUFFERS lpBuffersIn,
            INTERNET_BUFFERS lpBuffersOut,
            int dwFlags,
            int dwContext);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr HttpOpenRequest(
            IntPtr hConnect,
            string lpszVerb,
            string lpszObjectName,
            string lpszVersion,
            string lpszReferer,
            IntPtr lplpszAcceptTypes,
            int dwFlags,
            IntPtr dwContext);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]

        public static extern IntPtr InternetConnect(

          IntPtr hInternet, string lpszServerName,

          int nServerPort, string lpszUsername, 

          string lpszPassword, int dwService, int dwFlags, IntPtr dwContext);

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetCloseHandle(IntPtr hInternet);

        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr InternetOpen(
            string lpszAgent,
            int dwAccessType,
            string lpszProxyName,
            string lpszProxyBypass,
            int dwFlags);


        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetReadFile(
            IntPtr hFile,
            byte[] lpBuffer,
            int dwNumberOfBytesToRead,
            ref int dwNumberOfBytesRead);

        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetQueryDataAvailable(
            IntPtr hFile,
            ref int dwNumberOfBytesAvailable,
            int dwFlags,
            IntPtr dwContext);


        /// <summary>
        /// The value goes by ref as a 64-bit number. dwBufferLength should be 8 to match, for
        /// example when setting INTERNET_OPTION_ERROR_MASK.
        /// </summary>
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(
               IntPtr hInternet,
               int dwOption,
               ref UInt64 lpBuffer,
               int dwBufferLength);


        public const Int32 INTERNET_OPEN_TYPE_DIRECT = 1;
        /// <summary>
        /// Preconfig uses the system proxy settings, while direct bypasses any proxy.
        /// </summary>
        public const Int32 INTERNET_OPEN_TYPE_PRECONFIG = 0;
        public const Int32 INTERNET_SERVICE_HTTP = 3;
        public const Int32 INTERNET_FLAG_SECURE = 0x00800000;
        public const Int32 INTERNET_FLAG_ASYNC = 0x10000000;  // this request is asynchronous (where supported)

        // support for keeping a connection, i.e. followed by a set of InternetReadFile/WriteFile/etc, then InternetCloseItem
        public const Int32 INTERNET_FLAG_KEEP_CONNECTION = 0x00400000;  // use keep-alive semantics

        public const Int32 INTERNET_OPTION_SECURITY_CERTIFICATE = 35;
        ///<summary>
        /// HTTP status codes. A tunneling request (CONNECT request) can be refused by an upstream proxy for several reasons. 
        /// This method can be used to determine the actual status code of the error. It is useful if you want to distinguish 
        /// between failure due to a bad username/password (eg. ERROR_INTERNET_INCORRECT_PASSWORD) or proxy authentication 
        /// (eg. ERROR_INTERNET_NEED_UI)
        /// </summary>
        public const Int32 HTTP_STATUS_PROXY_AUTH_REQ = 407; // proxy authentication required

        public const Int32 ERROR_SUCCESS = 0;
        public const Int32 ERROR_INVALID_HANDLE = 6;
        public const Int32 ERROR_INSUFFICIENT_BUFFER = 122;
        public const Int32 ERROR_CANCELLED = 1223;
        public const int INTERNET_OPTION_ERROR_MASK = 62;

        /// <summary>
        /// Set through INTERNET_OPTION_ERROR_MASK so that certificate problems are reported
        /// together as ERROR_INTERNET_SEC_CERT_ERRORS.
        /// </summary>
        public const ulong INTERNET_ERROR_MASK_COMBINED_SEC_CERT = 0x00000002;

        /// <summary>
        /// WinINet error codes start from this base. For example, 12000 + 32 = 12032, which is
        /// ERROR_INTERNET_FORCE_RETRY.
        /// </summary>
        public const Int32 INTERNET_ERROR_BASE = 12000;

        public const Int32 ERROR_INTERNET_FORCE_RETRY = 12032;
        public const Int32 ERROR_INTERNET_SEC_CERT_DATE_INVALID = 12037;
        public const Int32 ERROR_INTERNET_SEC_CERT_CN_INVALID = 12038;
        public const Int32 ERROR_INTERNET_CLIENT_AUTH_CERT_NEEDED = 12044;
        public const Int32 ERROR_INTERNET_SEC_CERT_ERRORS = 12055;
        public const Int32 ERROR_INTERNET_INVALID_CA = 12045;
        public const Int32 ERROR_INTERNET_INCORRECT_PASSWORD = 12014;
        public const Int32 FLAGS_ERROR_UI_FILTER_FOR_ERRORS = 0x01;
        public const Int32 FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS = 0x02;
        public const Int32 FLAGS_ERROR_UI_FLAGS_GENERATE_DATA = 0x04;

        public const Int32 HTTP_QUERY_STATUS_CODE = 19;
        public const Int32 HTTP_QUERY_FLAG_NUMBER = 0x20000000;


    }
}
