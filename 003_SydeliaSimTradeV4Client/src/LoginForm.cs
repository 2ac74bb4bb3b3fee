/*
 * Runs a login screen drawn as an HTML page in an embedded web browser and connects it to the
 * LoginManager and ApplicationManager singletons. LoginForm_Load subscribes to their events and
 * then loads the page; WebPage_Load asks for the account list and proxy settings, which come back
 * as change events. Each manager event handler marshals onto the form's thread with Invoke or
 * BeginInvoke. It then calls a matching Handler method that pushes data or state into the page by
 * running script functions such as loadProxySettings, refreshAccountList and switchLoginTab.
 * Public methods such as StartLogin check page input and pass it on to LoginManager, and login
 * events are detached again on success or closing.
 */
namespace Sydelia.SimTradeV4.Client
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Net.Sockets;
    using Sydelia.Logger;
    using Sydelia.SimTradeV4.Client.UI;
	using Sydelia.SimTradeV4.Client.Utility;
	using mshtml;
    using System.Text;
	using System.Resources;

    public class LoginForm : WebContainerForm
	{
        /// <summary>
        /// The docked browser fills the whole client area, so the HTML page is the whole visible
        /// interface; every Handler method reaches the page through its Document.
        /// </summary>
        private AxSHDocVw.AxWebBrowser mainWebBrowser;
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private System.ComponentModel.Container components = null;
		public LoginForm()
		{
			this.InitializeComponent();
			
			this.ClientSize = new Size(600, 350);
		}

		/// <summary>
		/// These pass-through methods return nothing; the form learns what happened only through
		/// the LoginManager events subscribed in LoginForm_Load.
		/// </summary>
		public void LoadAccountList()
		{
			LoginManager.Instance.LoadAccountList();
		}

		public void LoadProxySettings()
		{
			LoginManager.Instance.LoadProxySettings();
		}

		public void StartLogin(string userId, string password, int saveFlag, string line)
		{
			// Both values must be 1 to 40 characters after trimming, and the trimmed forms are
			// what reach BeginLogin; for example "  bob " is sent as "bob", while a password of
			// only spaces is rejected with an alert.
			if (userId == null || userId.Trim().Length == 0 || userId.Trim().Length > 40
				|| password == null || password.Trim().Length == 0|| password.Trim().Length > 40)
			{
                Utility.Alert.Show("请输入正确的用户名和密码。");
				return;
			}
			LoginManager.Instance.BeginLogin(userId.Trim(), password.Trim(), saveFlag, line);
		}

		public void CancelLogin()
		{
			LoginManager.Instance.CancelLogin();
		}

		public void SaveProxySettings(string t, string h, string p, string u, string a)
		{
			LoginManager.Instance.SaveProxySettings(t, h, p, u, a);
		}

		public void Exit()
		{
			this.Close();
		}

		private void LoginForm_Load(object sender, EventArgs e)
		{
			System.Reflection.AssemblyDescriptionAttribute clientFlavor = (System.Reflection.AssemblyDescriptionAttribute) Attribute.GetCustomAttribute(System.Reflection.Assembly.GetExecutingAssembly(), typeof(System.Reflection.AssemblyDescriptionAttribute));
			// An assembly description of exactly 14 characters is shown as the build number in the
			// title; any other length gives the alternate title text instead.
			if (clientFlavor.Description.Length == 14)
			{
				this.Text = string.Format("{0} - {1} (Build {2}) - .Net {3}", this.Text, System.Windows.Forms.Application.ProductVersion, clientFlavor.Description, Environment.Version);
			}
			else
			{
				this.Text = string.Format("{0} - 调试版 - .Net {1}", this.Text, Environment.Version);
			}
			
			// The subscriptions come before the page is loaded, so events raised by the loads that
			// WebPage_Load starts already have handlers attached.
			ApplicationManager.Instance.Started += new EventHandler(ApplicationManager_Started);
			ApplicationManager.Instance.Stopped += new EventHandler(ApplicationManager_Stopped);

			LoginManager.Instance.ProxySettingsChanged += new EventHandler(LoginManager_ProxySettingsChanged);
			LoginManager.Instance.LoginAccountListChanged += new EventHandler(LoginManager_LoginAccountListChanged);
			LoginManager.Instance.LoginFailed += new LoginManager.LoginFailedEventHandler(LoginManager_LoginFailed);
			LoginManager.Instance.LoginDisconnected += new System.EventHandler(LoginManager_LoginDisconnected);
			LoginManager.Instance.LoginWaiting += new EventHandler(LoginManager_LoginWaiting);
			LoginManager.Instance.LoginSuccess += new EventHandler(LoginManager_LoginSuccess);
            this.InitializeWebControl(this, this.mainWebBrowser, "html-login.html");
		}

		private void LoginForm_Closing(object sender, CancelEventArgs e)
		{
			this.UnBindLoginEvent(true);
		}

		private void LoginForm_Activated(object sender, EventArgs e)
		{
			//自动获得文档焦点
            try
            {
                // Failures while focusing the document are only logged, so activating the window
                // never throws.
                HTMLDocument doc = (HTMLDocument)this.mainWebBrowser.Document;
                if (doc != null)
                {
                    IHTMLWindow2 wnd = doc.parentWindow;
                    wnd.execScript("window.focus()", "javascript");
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
		}

        public void WebPage_Load()
        {
            HTMLDocument doc = (HTMLDocument)this.mainWebBrowser.Document;
            if (doc != null)
            {
                IHTMLWindow2 wnd = doc.parentWindow;
                wnd.execScript("window.focus()", "javascript");
                // Activated is hooked only once a document exists, so later activations can always
                // reach the page's window.
                this.Activated += new EventHandler(LoginForm_Activated);
            }
            this.LoadAccountList();
            this.LoadProxySettings();
        }

		private void ApplicationManager_Started(object sender, EventArgs e)
		{
			// BeginInvoke queues Hide on the form's thread without blocking the
			// ApplicationManager; Stopped shows the form again the same way.
			this.BeginInvoke(new ApplicationManagerEventHandler(this.Hide));
		}

		private void ApplicationManager_Stopped(object sender, EventArgs e)
		{
			this.BeginInvoke(new ApplicationManagerEventHandler(this.Show));
		}

		/// <summary>
		/// With exit true, the ApplicationManager hooks are removed as well as the login hooks;
		/// both callers here pass true.
		/// </summary>
		private void UnBindLoginEvent(bool exit)
		{
			if (exit)
			{
				ApplicationManager.Instance.Started -= new EventHandler(ApplicationManager_Started);
				ApplicationManager.Instance.Stopped -= new EventHandler(ApplicationManager_Stopped);
			}
			LoginManager.Instance.LoginAccountListChanged -= new EventHandler(LoginManager_LoginAccountListChanged);
			LoginManager.Instance.LoginFailed -= new LoginManager.LoginFailedEventHandler(LoginManager_LoginFailed);
			LoginManager.Instance.LoginDisconnected -= new System.EventHandler(LoginManager_LoginDisconnected);
			LoginManager.Instance.LoginWaiting -= new EventHandler(LoginManager_LoginWaiting);
			LoginManager.Instance.LoginSuccess -= new EventHandler(LoginManager_LoginSuccess);
		}

		private void LoginManager_LoginAccountListChanged(object sender, EventArgs e)
		{
			// Invoke runs the handler on the form's thread and blocks the raising thread until the
			// page has been updated.
			this.Invoke(new LoginEventHandler(this.LoginManager_LoginAccountListChangedHandler));
		}

        private void LoginManager_ProxySettingsChanged(object sender, EventArgs e)
        {
            this.Invoke(new LoginEventHandler(this.LoginManager_ProxySettingsChangedHandler));
        }

        /// <summary>
        /// Makes a value safe inside a single-quoted script literal. Backslashes are doubled first
        /// so the escapes added afterwards are not doubled again; for example O'Ne\il becomes
        /// O\'Ne\\il.
        /// </summary>
        private static string EscapeScriptString(string value)
        {
            return value.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private void LoginManager_ProxySettingsChangedHandler()
        {
            try
            {
                HTMLDocument doc = (HTMLDocument)this.mainWebBrowser.Document;
                if (doc != null)
                {
                    IHTMLWindow2 wnd = doc.parentWindow;
                    // Proxy type is sent as a code: Http is 2, Socks4 is 1, anything else is 0, as LoginManager.SaveProxySettings reads it.
                    wnd.execScript(string.Format("loadProxySettings('{0}', '{1}', '{2}', '{3}', '{4}')",
                        (LoginManager.Instance.ProxyType == Sydelia.March.Connectivity.ProxyTypes.Http) ? "2" : (LoginManager.Instance.ProxyType == Sydelia.March.Connectivity.ProxyTypes.Socks4) ? "1" : "0", EscapeScriptString(LoginManager.Instance.ProxyHost),
                        EscapeScriptString(LoginManager.Instance.ProxyPort), EscapeScriptString(LoginManager.Instance.ProxyUsername),
                        EscapeScriptString(LoginManager.Instance.ProxyPassword)), "javascript");
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

        private void LoginManager_LoginAccountListChangedHandler()
        {
            try
            {
                HTMLDocument doc = (HTMLDocument)this.mainWebBrowser.Document;
                if (doc != null)
                {
                    // Each non-null account becomes three lines: user id, password and a save code
                    // (Both is 2, UserIdOnly is 1, otherwise 0). For example ("u1", "pw", Both)
                    // gives "u1\r\npw\r\n2\r\n".
                    StringBuilder al = new StringBuilder();
                    foreach (Account account in LoginManager.Instance.AccountList)
                    {
                        if (account != null)
                            al.Append(string.Format("{0}\r\n{1}\r\n{2}\r\n", account.ExternalUserId, account.Password, account.SaveFlag == Account.AccountSaveFlag.Both ? 2 : (account.SaveFlag == Account.AccountSaveFlag.UserIdOnly ? 1 : 0)));
                    }
                    IHTMLElement accountListDiv = doc.getElementById("accountlist");
                    if (accountListDiv != null)
                    {
                        // The text is written into the div before refreshAccountList runs, so the
                        // page script sees the new list.
                        accountListDiv.innerText = al.ToString();
                        doc.parentWindow.execScript("refreshAccountList();", "javascript");
                    }

                    string IsInternet = ConfigManager.Instance.GetValue("IsInternet");
                    IHTMLElement tr_login = doc.getElementById("tr_login");
                    if (tr_login != null)
                    {
                        // The tr_login row is shown only when the IsInternet setting is present
                        // and not empty; a missing or empty value hides it.
                        if (IsInternet != null && IsInternet != "")
                        {
                            tr_login.style.display = "";
                        }
                        else
                        {
                            tr_login.style.display = "none";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

		private void LoginManager_LoginWaiting(object sender, EventArgs e)
		{
			this.Invoke(new LoginEventHandler(this.LoginManager_LoginWaitingHandler));
		}

        private void LoginManager_LoginWaitingHandler()
        {
            try
            {
                this.SwitchLoginTab("waiting");
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

		private void LoginManager_LoginSuccess(object sender, EventArgs e)
		{
			// Unbinding first means later failure, disconnect or waiting events no longer reach
			// this form, and the ApplicationManager hooks are removed as well.
			this.UnBindLoginEvent(true);
			this.Invoke(new LoginEventHandler(this.LoginManager_LoginSuccessHandler));
		}

        private void LoginManager_LoginSuccessHandler()
        {
            try
            {
                this.SwitchLoginTab("ready");
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

		private void LoginManager_LoginFailed(object sender, LoginManager.LoginFailedEventArgs e)
		{
			// The event args travel as the single object parameter and are cast back in the
			// handler; an argument of any other type produces no alert.
			this.Invoke(new LoginEventWithOneParamEventHandler(this.LoginManager_LoginFailedHandler), new object[] { e });
		}

        private void LoginManager_LoginFailedHandler(object e)
        {
            try
            {
                LoginManager.LoginFailedEventArgs f = e as LoginManager.LoginFailedEventArgs;
                if (f != null)
                {
                    string cause = "";
                    if (f.Cause is SocketException)
                    {
                        SocketException se = (SocketException)f.Cause;
                        // 10061 is the Winsock connection-refused code. It is shown in hex as
                        // 0x0000274D, and the server host is included only when CommonSettings is
                        // set.
                        if (se.ErrorCode == 10061)
                        {
                            if (ApplicationManager.Instance.CommonSettings != null)
                            {
                                cause = string.Format("服务器（{0}）未启动或者忙。错误代码是 0x{1}。",
                                    ApplicationManager.Instance.Connectivity.Host, se.ErrorCode.ToString("X8"));
                            }
                            else
                            {
                                cause = string.Format("服务器未启动或者忙。错误代码是 0x{0}。",
                                    se.ErrorCode.ToString("X8"));
                            }
                        }
                        else
                        {
                            cause = string.Format("错误代码是 0x{0}。",
                                se.ErrorCode.ToString("X8"));
                        }
                    }
                    else
                        cause = f.Cause.Message;
                    Sydelia.SimTradeV4.Client.Utility.Alert.Show(
                        string.Format("客户端尝试登录失败。\r\n{0}\r\n{1}",
                            cause,
                            Utility.Alert.GetExceptionDescription(f.Cause)),
                            System.Windows.Forms.MessageBoxIcon.Stop,
                            "常见客户端登录失败原因及解决方法");
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

		private void LoginManager_LoginDisconnected(object sender, EventArgs e)
		{
			// Unlike the other login handlers, this one uses BeginInvoke, so the disconnecting
			// thread does not wait for the page update.
			this.BeginInvoke(new LoginEventHandler(this.LoginManager_LoginDisconnectedHandler));
		}

        private void LoginManager_LoginDisconnectedHandler()
        {
            try
            {
                this.SwitchLoginTab("ready");
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

		/// <summary>
		/// These delegates match void methods with no arguments (Hide, Show and the Handler
		/// methods) or with one object argument, as Invoke and BeginInvoke need.
		/// </summary>
		private delegate void ApplicationManagerEventHandler();
		private delegate void LoginEventHandler();
		private delegate void LoginEventWithOneParamEventHandler(object param);

        /// <summary>
        /// Only single quotes are escaped here; the callers pass the fixed names "waiting" and
        /// "ready". Nothing runs if no document is loaded yet.
        /// </summary>
        private void SwitchLoginTab(string loginStatusPage)
        {
            HTMLDocument doc = (HTMLDocument)this.mainWebBrowser.Document;
            if (doc != null)
            {
                doc.parentWindow.execScript(
                    string.Format("switchLoginTab('{0}')", loginStatusPage.Replace("'", "\\'")), "javascript");
            }
        }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LoginForm));
            this.mainWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // mainWebBrowser
            // 
            this.mainWebBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainWebBrowser.Enabled = true;
            this.mainWebBrowser.Location = new System.Drawing.Point(0, 0);
            this.mainWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mainWebBrowser.OcxState")));
            this.mainWebBrowser.Size = new System.Drawing.Size(600, 350);
            this.mainWebBrowser.TabIndex = 25;
            // 
            // LoginForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(63)))), ((int)(((byte)(126)))), ((int)(((byte)(205)))));
            this.ClientSize = new System.Drawing.Size(600, 350);
            this.Controls.Add(this.mainWebBrowser);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.Name = "LoginForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "登录";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.LoginForm_Closing);
            this.Load += new System.EventHandler(this.LoginForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).EndInit();
            this.ResumeLayout(false);
       }
		#endregion
	}
}
