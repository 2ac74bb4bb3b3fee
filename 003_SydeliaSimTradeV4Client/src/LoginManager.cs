/*
 * Runs the client login as a singleton. It keeps up to five recently used accounts and the proxy
 * settings in Base64-encoded configuration values. BeginLogin starts a background thread running
 * TryLogin. TryLogin POSTs the credentials as XML through WinINet, checks and stores the server's
 * XML reply in the common settings, and resolves the game, audio and proxy hosts. It then opens a
 * session. The session's Started and MessageReceived handlers carry out two more exchanges before
 * LoginSuccess is raised. CancelLogin and the two reset events let another thread stop the login
 * thread at any of its waits.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using System.Net;
using System.Xml;
using System.IO;
using Sydelia.Logger;
using Sydelia.March;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client
{
	/// <summary>
	/// Manages the used account list, proxy settings and the login process.
	/// </summary>
	public class LoginManager
	{
		#region Singleton
		/// <summary>
		/// Protected constructor for singleton.
		/// </summary>
		protected LoginManager()
		{
		}

		/// <summary>
		/// The instance.
		/// </summary>
		public static LoginManager Instance
		{
			get
			{
				// The instance is built the first time Nested is touched, so the first read of
				// this property creates it and every later read returns the same object.
				return Nested.instance;
			}
		}
		#endregion

		#region Nested
		/// <summary>
		/// Provides lazy initialization.
		/// </summary>
		private class Nested
		{
			/// <summary>
			/// Initializes the singleton instance.
			/// </summary>
			static Nested()
			{
			}

			/// <summary>
			/// The explicit static constructor on Nested stops the runtime from running this
			/// initializer early, so construction waits until Instance is first read.
			/// </summary>
			internal static readonly LoginManager instance = new LoginManager();
		}
		#endregion

		#region Used account list
		private const int MAX_ACCOUNT_NUMBER = 5;			// Max number of accounts to be displayed

		/// <summary>
		/// Ordered from most to least recently used, so index 0 is the last account inserted;
		/// InsertNewAccount keeps the count at MAX_ACCOUNT_NUMBER or below.
		/// </summary>
		private ArrayList accountList = new ArrayList(MAX_ACCOUNT_NUMBER);

		/// <summary>
		/// Gets account list.
		/// </summary>
		public ArrayList AccountList
		{
			get
			{
				return this.accountList;
			}
		}
		#endregion		

		#region Login
		/// <summary>
		/// Signalled by CancelLogin; the login thread watches it during each DNS wait and while the
		/// session runs, so one Set releases whichever wait is current.
		/// </summary>
		private AutoResetEvent cancelLoginThreadEvent = new AutoResetEvent(false);
		/// <summary>
		/// Starts signalled so CancelLogin returns at once when no login has run; TryLogin resets
		/// it on entry and sets it again in its finally block when it exits.
		/// </summary>
		private ManualResetEvent loginThreadCancelledEvent = new ManualResetEvent(true);
		/// <summary>
		/// Holds the most recent login thread; BeginLogin replaces it only after CancelLogin has
		/// stopped the previous one.
		/// </summary>
		private Thread loginThread;

		/// <summary>
		/// Struct contain information about login request.
		/// </summary>
		public struct LoginRequestState
		{
			public string UserId;
			public string Password;
			public string Line;
		}
		
		// 登陆请求信息
		private LoginRequestState loginRequestState;

		/// <summary>
		/// Body of the login thread, a blocking sequence. It POSTs the credentials, reads and
		/// checks the XML reply, and fills CommonSettings. It resolves the hosts, then creates
		/// Connectivity, Account and Session. Every failure path raises LoginFailed and then
		/// LoginDisconnected, or only LoginDisconnected on a cancel. All handlers run on this
		/// background thread.
		/// </summary>
		private void TryLogin()
		{
			OnLoginWaiting(EventArgs.Empty);

			// A Set from an earlier CancelLogin with no waiter can leave the auto-reset event
			// signalled, and a stale signal would end this new attempt at its first wait.
			this.cancelLoginThreadEvent.Reset();
			this.loginThreadCancelledEvent.Reset();

			// Create new common settings.
			ApplicationManager.Instance.CommonSettings = new CommonSettings();

			// The handles start at zero so the finally block closes only the ones that were
			// actually opened, whichever step failed.
			IntPtr hInternet = IntPtr.Zero;
			IntPtr hConnect = IntPtr.Zero;
			IntPtr hRequest = IntPtr.Zero;

			try
			{
				// Throws for a malformed LoginUrl; the outer catch turns that into LoginFailed
				// plus LoginDisconnected.
				Uri uri = new Uri(ApplicationManager.Instance.CommonSettings.LoginUrl);

				// Open internet connection.
				hInternet = WinINet.InternetOpen(
					UserAgent, 
					0,
					null, null, 0);

				if(hInternet.Equals(IntPtr.Zero))
					throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetOpen failed.");

				// Open connection to login server.
				hConnect = WinINet.InternetConnect(
					hInternet, 
					uri.Host, uri.Port, 
					null, null,
					WinINet.INTERNET_SERVICE_HTTP, 
					0, 
					IntPtr.Zero);

				if(hConnect.Equals(IntPtr.Zero))
					throw new Win32Exception(Marshal.GetLastWin32Error(), "InternetConnect failed.");
				
				// Create POST request.
				hRequest = WinINet.HttpOpenRequest(
					hConnect, 
					"POST", uri.PathAndQuery, 
					null,
					null,
					IntPtr.Zero, 
					0x00400000,		// INTERNET_FLAG_KEEP_CONNECTION
					IntPtr.Zero);

				// Each WinINet call returns a zero handle on failure, and the thread's last Win32
				// error is wrapped so the failure event carries the system error code.
				if(hRequest.Equals(IntPtr.Zero))
					throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpOpenRequest failed.");

				// Repeats only when the proxy dialog asks for a retry, sending the same POST again
				// on the same request handle; every other path returns or throws.
				while(true)
				{
					// Send POST request.
					byte[] postData = Encoding.UTF8.GetBytes(string.Format(
						"<r><i><![CDATA[{0}]]></i><p><![CDATA[{1}]]></p><l><![CDATA[{2}]]></l></r>",
						this.loginRequestState.UserId,
						this.loginRequestState.Password,
						this.loginRequestState.Line));

					// The body wraps user id, password and line in CDATA sections inside elements
					// named r, i, p and l, encoded as UTF-8.
					bool ok = WinINet.HttpSendRequest(hRequest, null, 0, postData, postData.Length);
					if(!ok)
						throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpSendRequest failed.");

					// Get HTTP status code.
					int statusCode = 0;
					// HTTP_QUERY_FLAG_NUMBER makes WinINet write the status as a 32-bit integer,
					// so the buffer is the size of an int, which is 4 bytes.
					int sizeOfStatusCode = Marshal.SizeOf(statusCode);
					int index = 0;
					ok = WinINet.HttpQueryInfo(
						hRequest,
						WinINet.HTTP_QUERY_STATUS_CODE | WinINet.HTTP_QUERY_FLAG_NUMBER,
						ref statusCode,
						ref sizeOfStatusCode,
						ref index);

					if(!ok)
						throw new Win32Exception(Marshal.GetLastWin32Error(), "HttpQueryInfo failed.");

					switch(statusCode)
					{
						// A 407 means the proxy wants credentials. The dialog result decides the
						// next step: only ERROR_INTERNET_FORCE_RETRY loops back, and every other
						// result ends the login with a Win32Exception.
						case 407:		// HTTP/1.0 407 Proxy Authentication Required
							// Tell WinINet to pop up the dialog box requesting
							// the proxy user to enter proper credentials.
							int err = WinINet.InternetErrorDlg(
								((Control)ApplicationManager.Instance.MainForm).Handle,
								hRequest,
								WinINet.ERROR_INTERNET_INCORRECT_PASSWORD,
								WinINet.FLAGS_ERROR_UI_FILTER_FOR_ERRORS | 
								WinINet.FLAGS_ERROR_UI_FLAGS_GENERATE_DATA |
								WinINet.FLAGS_ERROR_UI_FLAGS_CHANGE_OPTIONS,
								IntPtr.Zero);

							switch(err)
							{
								case WinINet.ERROR_SUCCESS:
									throw new Win32Exception(1223, 
										"InternetErrorDlg Cancel button was clicked by the user.");
									
								case WinINet.ERROR_INTERNET_FORCE_RETRY:
									//  The function needs to redo the request.
									break;

								case WinINet.ERROR_CANCELLED:
									throw new Win32Exception(1223,
										"InternetErrorDlg was canceled by the user.");

								case 6:		// ERROR_INVALID_HANDLE
									throw new Win32Exception(6,
										"InternetErrorDlg parent window's handle is invalid.");

								default:
									throw new Win32Exception(err, "InternetErrorDlg failed.");
							}
							// Leaves the status switch only, so control returns to the while loop
							// and the request is sent again.
							break;

						// Any status other than 407, including error statuses, goes to body
						// parsing, so success is judged from the XML content and not from the HTTP
						// code.
						default:

							#region Receive response

							// Receive response.
							byte[] buffer = new byte[1024];
							// The body is read in 1024-byte chunks; for example, a 2500-byte reply
							// takes three reads of 1024, 1024 and 452 bytes, then a fourth read
							// returning 0.
							int buffLen = buffer.Length;
							int bytesReceived = 0;
							int totalBytesReceived = 0;

							try
							{
								string loginResponse;
								using(MemoryStream memoryStream = new MemoryStream())
								{
									ok = false;
									while(!ok)
									{
										ok = WinINet.InternetReadFile(
											hRequest, buffer, buffLen, ref bytesReceived);

										if(!ok)
											throw new Win32Exception(Marshal.GetLastWin32Error(),
												"InternetReadFile can not read response from \"" + uri.ToString() + "\"");

										// A successful read of zero bytes marks the end of the
										// body and ends the loop; totalBytesReceived bounds the
										// decode, because GetBuffer can return an array longer
										// than the data written.
										if(bytesReceived != 0)
										{
											memoryStream.Write(buffer, 0, bytesReceived);
											totalBytesReceived += bytesReceived;
										}					
										else
										{
											ok = true;
										}
									}

									// Translate response to text string.
									loginResponse = Encoding.UTF8.GetString(
										memoryStream.GetBuffer(), 0, totalBytesReceived);
								}
								
								#endregion

								#region Parse and verify response

								// Load response text.
								XmlDocument responseDoc = new XmlDocument();
								// Malformed XML throws here and reaches the inner catch, which
								// reports it as LoginFailed.
								responseDoc.LoadXml(loginResponse);

								// Get result code
								XmlNode resultNode = responseDoc.SelectSingleNode("/r/c");

								// Get host name.
								XmlNode hostNameNode = responseDoc.SelectSingleNode("/r/h");

								// Get port.
								XmlNode portNode = responseDoc.SelectSingleNode("/r/p");

								// Get account.
								XmlNode accountNode = responseDoc.SelectSingleNode("/r/i");

								// Get web site root.
								XmlNode siteNode = responseDoc.SelectSingleNode("/r/s");

								// Get human resource web site root.
								XmlNode hrSiteNode = responseDoc.SelectSingleNode("/r/hrs");

								// Get question answer key.
								XmlNode askNode = responseDoc.SelectSingleNode("/r/ass");

								// Get start time.
								XmlNode timeNode = responseDoc.SelectSingleNode("/r/t");

								// Get value of verify.
								XmlNode valueNode = responseDoc.SelectSingleNode("/r/y");

								// Get audio server host.
								XmlNode hostIPNode = responseDoc.SelectSingleNode("/r/hs");

								// Audio server port
								XmlNode audioPortNode = responseDoc.SelectSingleNode("/r/ps");

								// Get help web site root.
								XmlNode helpSiteNode = responseDoc.SelectSingleNode("/r/bks");

								// Get jobs web site root.
								XmlNode jbSiteNode = responseDoc.SelectSingleNode("/r/jb");


								// Get product name.
								XmlNode productNameNode = responseDoc.SelectSingleNode("/r/pn");

								// Get product version.
								XmlNode productVersionNode = responseDoc.SelectSingleNode("/r/pv");

								// Get product id.
								XmlNode productIdNode = responseDoc.SelectSingleNode("/r/pid");

								// The product fields, jobs URL, help URL and audio port are
								// applied before validation, so they are stored even when the
								// reply is then rejected.
								if(productNameNode == null)
								{
									ApplicationManager.Instance.CommonSettings.ProductName =
										"POCIB 国际贸易从业技能综合实训";
								}
								else
								{
									ApplicationManager.Instance.CommonSettings.ProductName =
										productNameNode.InnerText;
								}

								if(productVersionNode == null)
								{
									ApplicationManager.Instance.CommonSettings.ProductVersion =
										"1.0.0.0";
								}
								else
								{
									ApplicationManager.Instance.CommonSettings.ProductVersion =
										productVersionNode.InnerText;
								}

								if(productIdNode == null)
								{
									ApplicationManager.Instance.CommonSettings.ProductId =
										"";
								}
								else
								{
									ApplicationManager.Instance.CommonSettings.ProductId =
										productIdNode.InnerText;
								}

							
								// A missing jobs node clears the URL to empty; a missing help or
								// audio-port node leaves the previous value untouched.
								if(jbSiteNode!=null)
								{
									ApplicationManager.Instance.CommonSettings.JobsSiteUrl=jbSiteNode.InnerText;
								}
								else
								{
									ApplicationManager.Instance.CommonSettings.JobsSiteUrl="";
								}


								if(helpSiteNode!=null)
								{
									ApplicationManager.Instance.CommonSettings.HelpUrl=helpSiteNode.InnerText;
								}

								if(audioPortNode!=null)
								{
									SessionHelper.AudioServerPort=audioPortNode.InnerText;
								}

								// The reply is accepted only if c is exactly "0" and h, p and i
								// exist. s, hrs, ass and t must exist and be non-empty. A failure
								// carries c's text, or an empty string when c is absent, into
								// QueryAccountInfoException.
								if(resultNode == null || resultNode.InnerText != "0" ||
									hostNameNode == null || 
									portNode == null || 
									accountNode == null || 
									siteNode == null ||
									siteNode.InnerText == "" ||
									hrSiteNode == null ||
									hrSiteNode.InnerText == "" ||
									askNode == null ||
									askNode.InnerText == "" ||
									timeNode == null ||
									timeNode.InnerText == "")
								{
									// Error happend.
									this.OnLoginFailed(new LoginFailedEventArgs(
										new QueryAccountInfoException(null, resultNode != null ? resultNode.InnerText : "")));
									this.OnLoginDisconnected(EventArgs.Empty);
									return;
								}

								// Only the exact values "2" or "3" in y pass; any other value, or
								// a missing node, fails with the same exception and c's text.
								if(valueNode == null || 
									(valueNode.InnerText != "2" && valueNode.InnerText != "3"))
								{
									// Error happend.
									this.OnLoginFailed(new LoginFailedEventArgs(
										new QueryAccountInfoException(null, resultNode != null ? resultNode.InnerText : "")));
									this.OnLoginDisconnected(EventArgs.Empty);
									return;
								}

								// Set simulated trade web site url.
								ApplicationManager.Instance.CommonSettings.SiteUrl = siteNode.InnerText;

								// Set human resource web site url.
								ApplicationManager.Instance.CommonSettings.HRSiteUrl = hrSiteNode.InnerText;

								// Set question answer key.
								ApplicationManager.Instance.CommonSettings.AskSiteUrl = askNode.InnerText;

								// Set start time.
								ApplicationManager.Instance.CommonSettings.StartTime = DateTime.Parse(timeNode.InnerText);

								
								// Reused for each of the up to three asynchronous DNS lookups that
								// follow.
								IAsyncResult hostARES;


								#endregion

								#region Resolve target host

								// Resolve target host.
								IPHostEntry hostEntry;
								IPAddress targetIP;
								try
								{
									// Each resolve waits on either the cancel event or the lookup.
									// WaitAny returns 0 when the cancel event is first in the
									// array and signalled, so a cancel wins over a finished lookup
									// that completed at the same moment.
									hostARES = Dns.BeginResolve(hostNameNode.InnerText, null, null);

									WaitHandle[] waitHandles = new WaitHandle[]{
																				   this.cancelLoginThreadEvent, 
																				   hostARES.AsyncWaitHandle
																			   };
									if(WaitHandle.WaitAny(waitHandles) == 0)
									{
										// User cancelled
										this.OnLoginDisconnected(EventArgs.Empty);
										return;
									}

									// Resolve IP address of server.
									hostEntry = Dns.EndResolve(hostARES);

									// The first address returned is used; an empty list throws
									// here and is wrapped, like any other lookup error, in
									// ResolveHostException.
									targetIP = hostEntry.AddressList[0];
								}
								catch(Exception ex)
								{								
									throw new ResolveHostException(ex);
								}

								// Resolve IP address of audio server.
								try
								{
									// Because the /r/hs node is read inside this try, a reply
									// without it ends as a ResolveHostException rather than as the
									// validation failure above.
									hostARES = Dns.BeginResolve(hostIPNode.InnerText, null, null);

									WaitHandle[] waitHandles = new WaitHandle[]{
																				   this.cancelLoginThreadEvent,
																				   hostARES.AsyncWaitHandle
																			   };
									if(WaitHandle.WaitAny(waitHandles) == 0)
									{
										// User cancelled
										this.OnLoginDisconnected(EventArgs.Empty);
										return;
									}

									// Resolve IP address of server.
									hostEntry = Dns.EndResolve(hostARES);

									// Stored as text on SessionHelper, alongside the audio port
									// taken from /r/ps.
									SessionHelper.AudioServerIP = hostEntry.AddressList[0].ToString();
								}
								catch(Exception ex)
								{
									throw new ResolveHostException(ex);
								}

								// Resolve proxy server, if any.
								string proxyServerHost = this.ProxyHost;
								// When a proxy is configured, its host name is swapped for its
								// first resolved address; with no proxy the raw ProxyHost string
								// is passed through.
								if(this.ProxyType != Connectivity.ProxyTypes.None)
								{
									try
									{
										hostARES = Dns.BeginResolve(this.ProxyHost, null, null);

										WaitHandle[] waitHandles = new WaitHandle[]{
																					   this.cancelLoginThreadEvent, 
																					   hostARES.AsyncWaitHandle
																				   };
										if(WaitHandle.WaitAny(waitHandles) == 0)
										{
											// User cancelled
											this.OnLoginDisconnected(EventArgs.Empty);
											return;
										}

										// Resolve IP address of proxy server.
										hostEntry = Dns.EndResolve(hostARES);

										// Only this value is replaced; port, user name and
										// password go to Connectivity exactly as loaded.
										proxyServerHost = hostEntry.AddressList[0].ToString();
									}
									catch(Exception ex)
									{								
										throw new ResolveProxyHostException(ex);
									}
								}

								#endregion

								#region Login

								// Connect to target host.
								ApplicationManager.Instance.Connectivity = new Sydelia.March.Connectivity(this.ProxyType,
									proxyServerHost, this.ProxyPort, this.ProxyUsername, this.ProxyPassword, 
									targetIP.ToString(), portNode.InnerText);
								
								// Username comes from the server's i node, while ExternalUserId
								// and Password are what the user typed; Session_Started sends
								// Username and Password.
								Account account = new Account();
								account.ExternalUserId = loginRequestState.UserId;
								account.Username = accountNode.InnerText;
								account.Password = loginRequestState.Password;
								ApplicationManager.Instance.Account = account;
								
								// The Session setter attaches this manager's handlers, so they
								// must be bound before Start fires Started.
								this.Session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
								this.Session.Start();
								// Holds the thread, and with it the WinINet handles, open for the
								// whole session until CancelLogin signals the event; only then
								// does the finally block run.
								this.cancelLoginThreadEvent.WaitOne();
								#endregion

							}
							catch(Exception ex)
							{
								// Any failure after the body is received is reported here, and the
								// method returns instead of rethrowing to the outer catch.
								this.OnLoginFailed(new LoginFailedEventArgs(ex));
								this.OnLoginDisconnected(EventArgs.Empty);
							}
							// Ends the retry loop for every non-407 status.
							return;
					}
				}
			}
			catch (Exception ex)
			{
				this.OnLoginFailed(new LoginFailedEventArgs(ex));
				this.OnLoginDisconnected(EventArgs.Empty);
			}
			finally
			{
				// The handles are closed in reverse order of opening: request, then connection,
				// then session root.
				if(!hRequest.Equals(IntPtr.Zero))
					WinINet.InternetCloseHandle(hRequest);

				if(!hConnect.Equals(IntPtr.Zero))
					WinINet.InternetCloseHandle(hConnect);

				if(!hInternet.Equals(IntPtr.Zero))
					WinINet.InternetCloseHandle(hInternet);

				// Runs on every exit path, including cancels and failures, so CancelLogin's wait
				// for this event ends as soon as the thread finishes.
				this.loginThreadCancelledEvent.Set();
			}
		}
		#endregion

		#region Event
		/// <summary>
		/// Occurs when the used account list changes.
		/// </summary>
		public event EventHandler LoginAccountListChanged;
		public event EventHandler ProxySettingsChanged;
		public event EventHandler LoginWaiting;

		/// <summary>
		/// Occurs after account verification.
		/// </summary>
		public event EventHandler LoginSuccess;

		/// <summary>
		/// Occurs while login failed.
		/// </summary>
		public event LoginFailedEventHandler LoginFailed;

		/// <summary>
		/// Occurs when the login is cancelled or fails, or the session is closed.
		/// </summary>
		public event EventHandler LoginDisconnected;

		/// <summary>
		/// Raises the LoginWaiting event.
		/// </summary>
		/// <param name="e">A EventArgs that contains the event data.</param>
		protected virtual void OnLoginWaiting(EventArgs e)
		{
			// Each On method raises its event only when it has subscribers; handlers run on the
			// calling thread, which for most raises here is the login thread or a session thread.
			if(this.LoginWaiting != null)
				this.LoginWaiting(this, e);
		}

		/// <summary>
		/// Raises the LoginSuccess event.
		/// </summary>
		/// <param name="e">A EventArgs that contains the event data.</param>
		protected virtual void OnLoginSuccess(EventArgs e)
		{
			if(this.LoginSuccess != null)
				this.LoginSuccess(this, e);
		}

		/// <summary>
		/// Raises the LoginFailed event.
		/// </summary>
		/// <param name="e">A LoginManager.LoginFailedEventArgs that contains the event data.</param>
		protected virtual void OnLoginFailed(LoginFailedEventArgs e)
		{
			if(this.LoginFailed != null)
				this.LoginFailed(this, e);
		}

		/// <summary>
		/// Raises the LoginDisconnected event.
		/// </summary>
		/// <param name="e">A EventArgs that contains the event data.</param>
		protected virtual void OnLoginDisconnected(EventArgs e)
		{
			if(this.LoginDisconnected != null)
				this.LoginDisconnected(this, e);
		}

		protected virtual void OnLoginAccountListChanged(EventArgs e)
		{
			if(this.LoginAccountListChanged != null)
				this.LoginAccountListChanged(this, e);
		}

		protected virtual void OnProxySettingsChanged(EventArgs e)
		{
			if(this.ProxySettingsChanged != null)
				this.ProxySettingsChanged(this, e);
		}
		#endregion

		
		#region User agent

		public string UserAgent
		{
			get
			{
				// Sent as the WinINet user agent; the version part comes from the running
				// application's ProductVersion.
				return "POCIB LoginManager S.W. " + Application.ProductVersion;
			}
		}

		#endregion

		#region Proxy settings
		/// <summary>
		/// These public fields are the active proxy settings; TryLogin reads them at connect time,
		/// so changes take effect on the next login.
		/// </summary>
		public Connectivity.ProxyTypes ProxyType;

		public string ProxyHost;

		public string ProxyPort;

		public string ProxyUsername;

		public string ProxyPassword;


		/// <summary>
		/// Load proxy settings.
		/// </summary>
		public void LoadProxySettings()
		{
			// Starts from no proxy, so any bad or missing configuration leaves the fields at None
			// and empty strings.
			try
			{
				this.ProxyType = Connectivity.ProxyTypes.None;
				this.ProxyHost = "";
				this.ProxyPort = "";
				this.ProxyUsername = "";
				this.ProxyPassword = "";

				// The stored value is five comma-separated Base64 tokens: type, host, port, user
				// name and password.
				string config = ConfigManager.Instance.GetValue("proxy").Trim();

				// Account configuration should be formated as 
				// {ProxyType}, {ProxyHost}, {ProxyPort}, {ProxyUsername}, {ProxyPassword}
				string[] tokens = config.Split(new char[]{','});
				// A value with any token count other than five is ignored, leaving no proxy.
				if(tokens.Length == 5)
				{
					string proxyType = Base64.DecodeBase64String(tokens[0]);
					// Type "2" maps to Http and uses all four remaining tokens. Type "1" maps to
					// Socks4 and keeps host and port only, clearing the credentials. Any other
					// type leaves None.
					if(proxyType.Length == 1)
					{
						switch(proxyType)
						{
							case "2":
								this.ProxyType = Connectivity.ProxyTypes.Http;
								this.ProxyHost = Base64.DecodeBase64String(tokens[1]);
								this.ProxyPort = Base64.DecodeBase64String(tokens[2]);
								this.ProxyUsername = Base64.DecodeBase64String(tokens[3]);
								this.ProxyPassword = Base64.DecodeBase64String(tokens[4]);

								// A port that fails to convert stays 0. For example, "abc" or "0"
								// both reset the whole setting to None, while "8080" with a
								// non-empty host is kept.
								int port = 0;
								try
								{
									port = Convert.ToInt32(this.ProxyPort);
								}
								catch(Exception)
								{}

								if( this.ProxyHost.Length == 0 || 
									this.ProxyPort.Length == 0 || port == 0)
								{
									this.ProxyType = Connectivity.ProxyTypes.None;
									this.ProxyHost = "";
									this.ProxyPort = "";
									this.ProxyUsername = "";
									this.ProxyPassword = "";
								}
							break;

							case "1":
								this.ProxyType = Connectivity.ProxyTypes.Socks4;
								this.ProxyHost = Base64.DecodeBase64String(tokens[1]);
								this.ProxyPort = Base64.DecodeBase64String(tokens[2]);
								this.ProxyUsername = "";
								this.ProxyPassword = "";

								int port2 = 0;
								try
								{
									port2 = Convert.ToInt32(this.ProxyPort);
								}
								catch(Exception)
								{}

								if( this.ProxyHost.Length == 0 || 
									this.ProxyPort.Length == 0 || port2 == 0)
								{
									this.ProxyType = Connectivity.ProxyTypes.None;
									this.ProxyHost = "";
									this.ProxyPort = "";
									this.ProxyUsername = "";
									this.ProxyPassword = "";
								}
							break;
						}
					}
				}

			}
			catch(Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Error, ex);
			}

			// Raised after the try/catch, so listeners are notified even when loading failed and
			// the fields were left at the no-proxy defaults.
			this.OnProxySettingsChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Save proxy settings.
		/// </summary>
		public void SaveProxySettings(string t, string h, string p, string u, string a)
		{
			try
			{
				// Same type codes as LoadProxySettings: "2" is Http, "1" is Socks4, and anything
				// else is None.
				this.ProxyType = t == "2" ? Connectivity.ProxyTypes.Http :
					                        (t == "1" ? Connectivity.ProxyTypes.Socks4 : Connectivity.ProxyTypes.None);
				this.ProxyHost = h;
				this.ProxyPort = p;
				this.ProxyUsername = u;
				this.ProxyPassword = a;


				int port = 0;
				try
				{
					port = Convert.ToInt32(this.ProxyPort);
				}
				catch(Exception)
				{}

				// Checks only apply when a proxy type is chosen; an invalid host or port resets
				// the in-memory fields to no proxy.
				if(this.ProxyType != Connectivity.ProxyTypes.None)
				{
					if( this.ProxyHost.Length == 0 || 
						this.ProxyPort.Length == 0 || port == 0)
					{
						this.ProxyType = Connectivity.ProxyTypes.None;
						this.ProxyHost = "";
						this.ProxyPort = "";
						this.ProxyUsername = "";
						this.ProxyPassword = "";
					}
				}

				// The caller's raw arguments are stored, not the checked fields; LoadProxySettings
				// applies the same checks again when it reads them back.
				ConfigManager.Instance.SetValue("proxy",
					string.Format("{0},{1},{2},{3},{4}", 
					Base64.EncodeBase64String(t),
					Base64.EncodeBase64String(h), 
				    Base64.EncodeBase64String(p), 
				    Base64.EncodeBase64String(u), 
				    Base64.EncodeBase64String(a)));

			}
			catch(Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Error, ex);
			}
		}
		#endregion

		#region Account
		/// <summary>
		/// Linear search comparing ExternalUserId with String.Equals, which is exact and
		/// case-sensitive. It returns the position of the first match, or -1 when the list is empty
		/// or has no match.
		/// </summary>
		private int FindAccountIndex(string userId)
		{
			int index = -1;
			foreach(Account account in this.accountList)
			{
				++index;
				
				// Compare user id.
				if(account.ExternalUserId.Equals(userId))
					return index;
				
			}

			return -1;
		}

		/// <summary>
		/// Load account list.
		/// </summary>
		public void LoadAccountList()
		{

			// The list is rebuilt from keys account0 through account4; each key is handled in its
			// own try so one bad entry does not stop the rest.
			this.accountList.Clear();

			for(int i=0; i<MAX_ACCOUNT_NUMBER; ++i)
			{
				try
				{
					string config = ConfigManager.Instance.GetValue("account" + i.ToString()).Trim();

					// Account configuration should be formated as {UserId}, {Password}
					string[] tokens = config.Split(new char[]{','});
					// An entry is taken only if it splits into exactly two tokens and its decoded
					// user id is non-empty; later duplicates of an id already loaded are skipped.
					if(tokens.Length == 2)
					{
						string userId = Base64.DecodeBase64String(tokens[0]);
						string password = Base64.DecodeBase64String(tokens[1]);
						if(userId.Length > 0)
						{
							// Check is there an duplicate account exited
							if(this.FindAccountIndex(userId) == -1)
							{
								Account account = new Account();
								account.ExternalUserId = userId;
								account.Password = password;
								// The save flag is rebuilt from the data: a stored password means
								// Both, and an empty one means UserIdOnly.
								account.SaveFlag = password.Length > 0 ? Account.AccountSaveFlag.Both
									: Account.AccountSaveFlag.UserIdOnly;

								this.accountList.Add(account);
							}
						}
					}
				}
				catch(Exception ex)
				{
					LogManager.Instance.Write(LogLevel.Error, ex);
				}
			}

			this.OnLoginAccountListChanged(EventArgs.Empty);
		}

		/// <summary>
		/// Save used account list.
		/// </summary>
		public void SaveAccountList()
		{
			// Writes keys account0 up to the current count minus one; keys above that keep
			// whatever they held before.
			for(int i=0; i<this.accountList.Count; ++i)
			{
				try
				{
					Account account = this.accountList[i] as Account;
					if(account != null)
					{
						string userId = Base64.EncodeBase64String(account.ExternalUserId);
						string password = Base64.EncodeBase64String(account.Password);

						// Both stores id and password, and UserIdOnly stores the id with an empty
						// password. Any other flag writes two empty tokens, which LoadAccountList
						// then skips because the id is empty.
						switch(account.SaveFlag)
						{
							case Account.AccountSaveFlag.Both:
								ConfigManager.Instance.SetValue("account" + i.ToString(),
									string.Format("{0}, {1}", userId, password));
								break;

							case Account.AccountSaveFlag.UserIdOnly:
								ConfigManager.Instance.SetValue("account" + i.ToString(),
									string.Format("{0}, {1}", userId, ""));
								break;

							default:
								ConfigManager.Instance.SetValue("account" + i.ToString(),
									string.Format("{0}, {1}", "", ""));
								break;
						}
					}
				}
				catch(Exception ex)
				{
					LogManager.Instance.Write(LogLevel.Error, ex);
				}
			}
		}

		/// <summary>
		/// Moves the given account to the front of the list, notifies listeners, then saves the
		/// whole list. For example, five accounts A to E plus new F gives F A B C D. Inserting C
		/// again into A B C D gives C A B D, and inserting A replaces A in place.
		/// </summary>
		public void InsertNewAccount(string userId, string password, Account.AccountSaveFlag saveFlag)
		{
			try
			{
				Account newAccount = new Account();
				newAccount.ExternalUserId = userId;
				newAccount.Password = password;
				newAccount.SaveFlag = saveFlag;

				// Check is there an duplicate account exited
				int duplicatedAt = this.FindAccountIndex(userId);
				if(duplicatedAt == -1)
				{
					// The list can only be full when it holds MAX_ACCOUNT_NUMBER entries, so
					// removing the last slot makes room for the new front entry.
					if(this.accountList.Count > MAX_ACCOUNT_NUMBER - 1)
					{
						// Remove last account item.
						this.accountList.RemoveAt(MAX_ACCOUNT_NUMBER - 1);
					}
						
					// Insert new account item to list front.
					this.accountList.Insert(0, newAccount);
				}
				else
				{
					if(duplicatedAt > 0)
					{
						// Remove duplicated account item.
						this.accountList.RemoveAt(duplicatedAt);

						// Insert new account item to list front.
						this.accountList.Insert(0, newAccount);
					}
					else
					{
						// Same account item.

						// Update account item.
						this.accountList[0] = newAccount;
					}
				}

				// Raised before saving, so listeners see the new order even if the save then fails
				// and is only logged.
				this.OnLoginAccountListChanged(EventArgs.Empty);

				// Save list to configuration file.
				this.SaveAccountList();
			}
			catch(Exception e)
			{
				LogManager.Instance.Write(LogLevel.Error, e);
			}
			
		}
		#endregion

		#region Session
		private ISession session;

		/// <summary>
		/// The account is saved to the used list before the login starts, so it stays there even if
		/// the login fails. CancelLogin then stops any earlier attempt, which also raises
		/// LoginDisconnected on every call. saveFlag 2 means Both, 1 means UserIdOnly, and any
		/// other value means None.
		/// </summary>
		public void BeginLogin(string userId, string password, int saveFlag, string line)
		{
			// Save info of the account into used account list.
			InsertNewAccount(userId, password, saveFlag == 2 ? Account.AccountSaveFlag.Both : 
				saveFlag == 1 ? Account.AccountSaveFlag.UserIdOnly : Account.AccountSaveFlag.None);
			
			try
			{
				// This must finish before loginRequestState is replaced, because the old thread
				// may still be reading it.
				this.CancelLogin();
				
				this.loginRequestState = new LoginRequestState();
				this.loginRequestState.UserId = userId;
				this.loginRequestState.Password = password;
				this.loginRequestState.Line = line;
				this.loginThread = new Thread(new ThreadStart(TryLogin));
				// A background thread does not keep the process alive when the main form closes.
				this.loginThread.IsBackground = true;
				this.loginThread.Start();
			}
			catch(Exception ex)
			{
				this.OnLoginFailed(new LoginFailedEventArgs(ex));
				this.OnLoginDisconnected(EventArgs.Empty);
			}
		}

		public ISession Session
		{
			get 
			{
				return this.session;
			}
			set
			{
				
				// Unbind events from old session
				SessionEventHandler sessionStarted = new SessionEventHandler(this.Session_Started);
				// New delegates compare equal to the ones added earlier because they share target
				// and method, so the removals below detach the handlers that were attached before.
				SessionEventHandler sessionClosed = new SessionEventHandler(this.Session_Closed);
				SessionEventHandler messageReceived = new SessionEventHandler(this.Session_MessageReceived);
				ExceptionEventHandler exceptionCaught = new ExceptionEventHandler(this.Session_ExceptionCaught);
				if(this.session != null)
				{
					this.session.Started -= sessionStarted;
					this.session.Closed -= sessionClosed;
					this.session.MessageReceived -= messageReceived;
					this.session.ExceptionCaught -= exceptionCaught;
				}
				
				// Assigning null detaches the old session's handlers and leaves none attached.
				this.session = value;
			
				// Bind events
				if(this.session != null)
				{
					this.session.Started += sessionStarted;
					this.session.Closed += sessionClosed;
					this.session.MessageReceived += messageReceived;
					this.session.ExceptionCaught += exceptionCaught;
				}
			}
		}

		/// <summary>
		/// Stops a running login and closes the current session. It signals the cancel event, waits
		/// up to 600000 ms (ten minutes) for the login thread to exit, and aborts the thread if it
		/// does not. Errors are only logged, and LoginDisconnected is raised in the finally block
		/// however the method ends.
		/// </summary>
		public void CancelLogin()
		{
			try
			{
				this.cancelLoginThreadEvent.Set();

				// The wait returns at once when the thread has already exited, or when no login
				// ever ran, because the event starts signalled.
				if(this.loginThread != null && !this.loginThreadCancelledEvent.WaitOne(600000, true))
				{
					this.loginThread.Abort();
				}

				// The session's Close result is completed here, and with the Closed handler still
				// bound, Session_Closed can raise LoginDisconnected too.
				if(this.Session != null)
				{
					this.Session.Close().Complete();
				}
			}
			catch(Exception e)
			{
				LogManager.Instance.Write(LogLevel.Warn, e);
			}
			finally
			{
				this.OnLoginDisconnected(EventArgs.Empty);
			}
		}

		/// <summary>
		/// First step after the session connects: sends message 34305 with the server-assigned user
		/// name and the typed password; a send failure is only logged.
		/// </summary>
		private void Session_Started(object sender, SessionEventArgs e)
		{
			try
			{
				// Authentication request
				CommonMessage loginRequest = new CommonMessage(34305);
				loginRequest.String0	= ApplicationManager.Instance.Account.Username;
				loginRequest.String1	= ApplicationManager.Instance.Account.Password;

				e.Session.Send(loginRequest);
			}
			catch(Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Warn, ex);
			}
		}

		/// <summary>
		/// Every session close is reported as LoginDisconnected, whether it followed a rejection, a
		/// cancel or a network loss.
		/// </summary>
		private void Session_Closed(object sender, SessionEventArgs e)
		{
			try
			{
				this.OnLoginDisconnected(EventArgs.Empty);
			}
			catch(Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Warn, ex);
			}
		}

		/// <summary>
		/// A session error is reported as a failed login followed by a disconnect, in the same
		/// order as the failure paths in TryLogin.
		/// </summary>
		private void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
		{
			this.OnLoginFailed(new LoginFailedEventArgs(e.Cause));
			this.OnLoginDisconnected(EventArgs.Empty);
		}

		/// <summary>
		/// Handles the two replies of the login exchange. 34306 answers the authentication, and on
		/// success it triggers request 33553. LoginSuccess is raised only when 33554 arrives.
		/// Message ids not listed are ignored.
		/// </summary>
		private void Session_MessageReceived(object sender, SessionEventArgs e)
		{
			CommonMessage message = e.Message as CommonMessage;

			switch(message.Id)
			{
				case 34306:		// Authentication response
					// Int0 of 0 means accepted; any other value is a reject code that
					// LoginRejectedException turns into text.
					if(message.Int0 == 0)
					{
						Account account = ApplicationManager.Instance.Account;

						// Fields of the reply are copied into the current Account and
						// CommonSettings: Int2 sets the type, String1 the name, and String2 the
						// privilege. String3 goes to the database setup, Int1 sets the UI
						// language, and String0 sets the path.
						account.Type=message.Int2.ToString();
						account.Name=message.String1;
						account.Privilege = message.String2;
						OperationHelper.ConfigDatabaseInfo(message.String3);
						ApplicationManager.Instance.CommonSettings.UILanguage = message.Int1.ToString();
						ApplicationManager.Instance.CommonSettings.PIPAPath = message.String0.ToString();
						// The application is started with this session before the last-login
						// request is sent, so the later 33554 reply is what completes the login.
						ApplicationManager.Instance.Start(e.Session);

						//发送消息验证是否是最后一次
						CommonMessage reqLastLogin = new CommonMessage(33553);
						session.Send(reqLastLogin);
						

					}
					else
					{
						// The session is closed before the failure is raised, so Session_Closed's
						// LoginDisconnected comes first.
						e.Session.Close();

						this.OnLoginFailed(new LoginFailedEventArgs(new LoginRejectedException(message.Int0)));
					}
					break;
				// Int0 of 0 sets IsMatch to 0 and any other value sets it to 1; Int1 is stored as
				// the contract validity before LoginSuccess fires.
				case 33554:		// Last login response
					if(message.Int0 == 0)
					{
						ApplicationManager.Instance.CommonSettings.IsMatch =0;
					}
					else
					{
						ApplicationManager.Instance.CommonSettings.IsMatch =1;
					}
					ApplicationManager.Instance.CommonSettings.ContractValidity = message.Int1;
					this.OnLoginSuccess(EventArgs.Empty);
					break;
			}
			
		}
		#endregion

		#region Exceptions
		/// <summary>
		/// Carries the server's result code from the login reply as text; an empty code means the c
		/// node was missing.
		/// </summary>
		public class QueryAccountInfoException : Exception
		{
			private string errorCode;

			public QueryAccountInfoException(Exception innerEx, string errorCode) : base("", innerEx)
			{
				this.errorCode = errorCode;
			}

			public override string Message
			{
				get
				{
					// Without an inner exception the message depends on the code. Code 1 has its
					// own message. Other numeric codes are shown as eight hex digits, so 255
					// becomes 000000FF. Non-numeric text, including an empty string, is shown as
					// given.
					if(this.InnerException == null)
					{
						try
						{
							int code = int.Parse(errorCode);
							if(code == 1)
								return "请选择课程后再次尝试登录。";

							return string.Format("查询账户信息时出错，不存在此账户或者密码错误。错误代码：0x{0}。",
								code.ToString("X8"));
						}
						catch(Exception)
						{
							return string.Format("查询账户信息时出错，不存在此账户或者密码错误。错误代码：{0}。",
								errorCode);
						}
					}

					// With an inner exception, only a general message is returned and the error
					// code is not shown.
					return string.Format("查询账户信息时出错。", new object[]{});
				}
			}
		}

		/// <summary>
		/// Wraps any error from resolving the proxy host, keeping the original as InnerException.
		/// </summary>
		public class ResolveProxyHostException : Exception
		{
			public ResolveProxyHostException(Exception cause) : base ("解析代理服务器主机名失败", cause)
			{}
		}

		public class ResolveHostException : Exception
		{
			public ResolveHostException(Exception cause) : base ("解析主机名失败", cause)
			{}
		}

		public class LoginRejectedException : Exception
		{
			/// <summary>
			/// Indexed by reject code minus one, so code 1 selects the first entry and code 11 the
			/// last.
			/// </summary>
			private static string[] LoginRejectError = new string[]{
																	   "该账户不存在", 
																	   "密码错误", 
																	   "该账户选择的课程已结束", 
																	   "该账户已被冻结", 
																	   "该账户未到使用期", 
																	   "该账户正在等待培训中心审核", 
																	   "请到注册网站完整填写个人详细资料",
																	   "",
																	   "服务器暂时无法连接",
																	   "",
																   		"夜间服务器关闭，请注意休息"
																   };

			private int errorCode;

			public LoginRejectedException(int errorCode)
			{
				this.errorCode = errorCode;
			}

			public override string Message
			{
				get
				{
					// Codes from 1 to the table length are looked up, so code 2 reads entry 1.
					// Zero, negative codes and codes past the end get the fallback text, and codes
					// 8 and 10 map to empty entries.
					string err = errorCode > 0 && errorCode <= LoginRejectError.Length ?
						LoginRejectError[errorCode - 1] : "未知";

					return string.Format("服务器拒绝登录，原因：{0}", err);
				}
			}
			
		}

		/// <summary>
		/// Provides data for the LoginFailed event.
		/// </summary>
		public class LoginFailedEventArgs : EventArgs
		{
			/// <summary>
			/// Whatever exception ended the attempt; TryLogin, BeginLogin and the session handlers
			/// all report through this.
			/// </summary>
			private readonly Exception cause;

			/// <summary>
			/// The cause of the login attempt failure.
			/// </summary>
			public Exception Cause
			{
				get
				{
					return cause;
				}
			}

			public LoginFailedEventArgs(Exception cause)
			{
				this.cause = cause;
			}
		}

		/// <summary>
		/// Signature of LoginFailed, so handlers get the cause without casting the event arguments.
		/// </summary>
		public delegate void LoginFailedEventHandler(object sender, LoginFailedEventArgs e);
		#endregion
	}
}
