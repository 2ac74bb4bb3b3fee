using System;
using System.Runtime.InteropServices;

namespace Sydelia.AutoUpdater
{
	/// <summary>
	///	这个类定义了 WinINET API 所有的结构，常量和函数.
	///	一般情况下，开发者无需关心这些定义，完全可以忽略
	/// </summary>
	public class WinINet
	{
		#region WinINET APIs

        // InternetSetStatusCallback 函数
        // http://msdn.microsoft.com/library/en-us/wininet/wininet/internetsetstatuscallback.asp
        [DllImport("wininet.dll")]
        public static extern IntPtr InternetSetStatusCallback(IntPtr hInternet, CallbackDelegate callback);

        // InternetErrorDlg 函数
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern int InternetErrorDlg(
            IntPtr hWnd,
            IntPtr hRequest,
            int dwError,
            int dwFlags,
            IntPtr lppvData
            );

		// HttpQueryInfo 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/httpqueryinfo.asp
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool HttpQueryInfo(
            IntPtr hRequest,
            int dwInfoLevel,
            ref int lpvBuffer,
            ref int lpdwBufferLength,
            ref int lpdwIndex
            );

		// HttpSendRequest 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/httpsendrequest.asp
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern bool HttpSendRequest(IntPtr hRequest, string lpszHeaders, int dwHeadersLength, byte[] lpOptional, int dwOptionalLength);


		// HttpSendRequestEx 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/httpsendrequestex.asp
		[DllImport("wininet.dll", SetLastError=true, CharSet=CharSet.Auto)]
		public static extern bool HttpSendRequestEx(
			IntPtr hRequest,
			INTERNET_BUFFERS lpBuffersIn, 
			INTERNET_BUFFERS lpBuffersOut, 
			int dwFlags, 
			int dwContext);

		// HttpOpenRequest 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/httpopenrequest.asp
        public static IntPtr HttpOpenRequest(
            IntPtr hConnect,
            string lpszVerb,
            string lpszObjectName,
            string lpszVersion,
            string lpszReferer,
            IntPtr lplpszAcceptTypes,
            long dwFlags,
            IntPtr dwContext
            )
        {
            return HttpOpenRequestNative(hConnect, lpszVerb, lpszObjectName, lpszVersion, lpszReferer, lplpszAcceptTypes, unchecked((uint)dwFlags), dwContext);
        }

        [DllImport("wininet.dll", EntryPoint = "HttpOpenRequest", SetLastError = true, CharSet = CharSet.Auto)]
        private static extern IntPtr HttpOpenRequestNative(
            IntPtr hConnect,
            string lpszVerb,
            string lpszObjectName,
            string lpszVersion,
            string lpszReferer,
            IntPtr lplpszAcceptTypes,
            uint dwFlags,
            IntPtr dwContext
            );

		// InternetConnect 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetconnect.asp
        [DllImport("wininet.dll", SetLastError = true, CharSet = CharSet.Auto)]
        public static extern IntPtr InternetConnect(
            IntPtr hInternet,
            string lpszServerName,
            int nServerPort,
            string lpszUsername,
            string lpszPassword,
            int dwService,
            int dwFlags,
            IntPtr dwContext
            );

		// InternetCloseHandle 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetclosehandle.asp
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetCloseHandle(IntPtr hInternet);

		// InternetOpen 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetopen.asp
		[DllImport("wininet.dll", SetLastError=true, CharSet=CharSet.Auto)]
		public static extern IntPtr InternetOpen(
            string lpszAgent,
            int dwAccessType,
            string lpszProxyName,
            string lpszProxyBypass,
            int dwFlags
            );

		// InternetReadFile 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetreadfile.asp
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetReadFile(IntPtr hFile, byte[] lpBuffer, int dwNumberOfBytesToRead, ref int dwNumberOfBytesRead);

		// InternetQueryDataAvailable 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetquerydataavailable.asp
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetQueryDataAvailable(IntPtr hFile, ref int dwNumberOfBytesAvailable, int dwFlags, IntPtr dwContext);

		// InternetSetOption 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetsetoption.asp
        [DllImport("wininet.dll", SetLastError = true)]
        public static extern bool InternetSetOption(IntPtr hInternet, int dwOption, ref ulong lpBuffer, int dwBufferLength);

		#endregion

		#region WinINET Structs

		// INTERNET_BUFFERS
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internet_buffers_str.asp
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
		public class INTERNET_BUFFERS
		{
			/// <summary>
			/// Field order must match the native INTERNET_BUFFERS layout, because this type is
			/// handed to wininet.dll.
			/// </summary>
			public uint dwStructSize;
			public IntPtr Next;
			public string lpcszHeader;
			public uint dwHeadersLength;
			public uint dwHeadersTotal;
			public IntPtr lpvBuffer;
			public uint dwBufferLength;
			public uint dwBufferTotal;
			public uint dwOffsetLow;
			public uint dwOffsetHigh;
		}
		
		#endregion

		#region WinINET Const Enums

		// InternetOpen 方法的 lpszAccessType 参数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetopen.asp
		public const int INTERNET_OPEN_TYPE_DIRECT = 1;
		/// <summary>
		/// PRECONFIG uses the proxy settings from the registry; DIRECT bypasses any proxy.
		/// </summary>
		public const int INTERNET_OPEN_TYPE_PRECONFIG = 0;

		// InternetConnect 方法的 dwService 参数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetconnect.asp
		public const int INTERNET_SERVICE_HTTP = 3;

		// 从 Microsoft Windows Internet (WinINet) 函数发出的请求 dwFlag 参数标志
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/wininet_flags.asp
		public const int INTERNET_FLAG_SECURE = 8388608;
		public const int INTERNET_FLAG_ASYNC = 268435456;
		public const int INTERNET_FLAG_KEEP_CONNECTION = 4194304;
		public const int INTERNET_FLAG_DONT_CACHE = 67108864;
		public const int INTERNET_FLAG_PRAGMA_NOCACHE = 256;
		/// <summary>
		/// 0x80000000 does not fit in int, so this constant is long, which makes every flag
		/// combination that includes it a long.
		/// </summary>
		public const long INTERNET_FLAG_RELOAD = 2147483648;

		// InternetSetOption option
		public const int INTERNET_OPTION_SECURITY_CERTIFICATE = 35;

		// HttpQueryInfo 方法 dwInfoLevel 参数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/status_codes.asp
		public const int HTTP_STATUS_PROXY_AUTH_REQ = 407;

		// Win32 API Error Codes
		// http://msdn.microsoft.com/library/en-us/debug/base/system_error_codes.asp
		public const int ERROR_SUCCESS = 0;
		public const int ERROR_INVALID_HANDLE = 6;
		public const int ERROR_INSUFFICIENT_BUFFER = 122;
		public const int ERROR_CANCELLED = 1223;

		// SSL/TLS Certificates
		public const int INTERNET_OPTION_ERROR_MASK = 62;
		/// <summary>
		/// ulong because InternetSetOption takes this value through a ref ulong buffer.
		/// </summary>
		public const ulong INTERNET_ERROR_MASK_COMBINED_SEC_CERT = 0x00000002;

		// Constants that are used throughout WinINet.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int INTERNET_ERROR_BASE = 12000;

		// The callback function cannot modify the request and then resend it. The request must be canceled and reissued manually.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_FORCE_RETRY = 12032;

		// Indicates that a certificate had a bad date. This usually means that it is expired.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_SEC_CERT_DATE_INVALID = 12037;

		// Indicates that a security certificate had a bad common name. This means that the name on the certificate does not match the host name of the site.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_SEC_CERT_CN_INVALID = 12038;

		// The requested resource requires client side authentication.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_CLIENT_AUTH_CERT_NEEDED = 12044;

		// A security certificate has several errors, such as being out of date.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_SEC_CERT_ERRORS = 12055;

		// The function is unfamiliar with the authority that signed this certificate.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_INVALID_CA = 12045;

		// Indicates that the username or password given to AcquireCredentialsHandle is incorrect.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/constants.asp
		public const int ERROR_INTERNET_INCORRECT_PASSWORD = 12014;

		// Display a dialog box to indicate an error for wrong certificates.
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/internetconfirmzonecrossing.asp
		public const int FLAGS_ERROR_UI_FILTER_FOR_ERRORS = 0x00000001;
		public const int FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS = 0x00000002;
		public const int FLAGS_ERROR_UI_FLAGS_GENERATE_DATA = 0x00000004;

		// HttpQueryInfo 函数
		// http://msdn.microsoft.com/library/en-us/wininet/wininet/httpqueryinfo.asp
		public const int HTTP_QUERY_STATUS_CODE = 19;
		/// <summary>
		/// Combined with HTTP_QUERY_STATUS_CODE so the status arrives as an integer, not as text.
		/// </summary>
		public const int HTTP_QUERY_FLAG_NUMBER = 0x20000000;

		#endregion

        /// <summary>
        /// 定义WinINet回调状态方法
        /// </summary>
        public delegate void CallbackDelegate(
            IntPtr hInternet,
            IntPtr dwContext,
            int dwInternetStatus,
            IntPtr lpvStatusInformation,
            int dwStatusInformationLength
            );
	}
}
