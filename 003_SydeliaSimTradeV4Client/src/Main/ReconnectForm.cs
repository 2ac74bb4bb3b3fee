/*
 * Shows a small web-page dialog while it retries the server connection with growing waits and logs
 * the user back in. Start hooks the one-second timer and loads html-reconnect.html; the page calls
 * WebPage_Load, which schedules the first attempt. When the countdown ends, a new session is
 * created and started, and Session_Started sends the stored credentials. A successful 34306 reply
 * hands the session to ApplicationManager and closes the form with OK. A rejected login, a closed
 * session or a failed connect schedules the next attempt with the next wait from
 * GetReconnectInteval.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Main
{
	/// <summary>
	/// ReconnectForm is a dialog containing
	/// an AxWebBrowser control.
	/// </summary>
	public class ReconnectForm : WebContainerForm
	{

		private IContainer components;		// Required by Designer

        private Timer timerCountDown;	// Scheduling and timing control during reconnecting

        //session for session change
        private ISession session;

		/// <summary>
		/// Seconds left before the next connect; zero makes the next timer tick connect.
		/// </summary>
		private int timeLeft;

		/// <summary>
		/// The setter moves the four handlers from the old session to the new one. New delegate
		/// instances still unsubscribe, because delegate equality compares target and method.
		/// </summary>
		public ISession Session
		{
			get
			{
				return this.session;
			}
			set
			{
                SessionEventHandler started = new SessionEventHandler(Session_Started);
                SessionEventHandler closed = new SessionEventHandler(Session_Closed);
                SessionEventHandler messageReceived = new SessionEventHandler(Session_MessageReceived);
                ExceptionEventHandler exception = new ExceptionEventHandler(Session_ExceptionCaught);

                if (session != null)
				{
                    session.Started -= started;
                    session.Closed -= closed;
                    session.MessageReceived -= messageReceived;
                    session.ExceptionCaught -= exception;
				}

				this.session = value;

                if (session != null)
				{
                    session.Started += started;
                    session.Closed += closed;
                    session.MessageReceived += messageReceived;
                    session.ExceptionCaught += exception;
				}
			}
		}

        private AxSHDocVw.AxWebBrowser mainWebBrowser;

		//登录重连的次数
		private int reconnectTimes = 0;

		public ReconnectForm()
		{
			InitializeComponent();
            // Overrides the 496 x 314 size the designer code sets.
            ClientSize = new System.Drawing.Size(600, 350);
		}

        #region Clean up any resources being used.
        protected override void Dispose(bool disposing)
        {
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
		}
        #endregion Clean up any resources being used.

		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ReconnectForm));
            this.timerCountDown = new System.Windows.Forms.Timer(this.components);
            this.mainWebBrowser = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).BeginInit();
            this.SuspendLayout();
            // 
            // timerCountDown
            // 
            this.timerCountDown.Interval = 1000;
            // 
            // mainWebBrowser
            // 
            this.mainWebBrowser.Enabled = true;
            this.mainWebBrowser.Location = new System.Drawing.Point(-49, -27);
            this.mainWebBrowser.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("mainWebBrowser.OcxState")));
            this.mainWebBrowser.Size = new System.Drawing.Size(594, 368);
            this.mainWebBrowser.TabIndex = 26;
            // 
            // ReconnectForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(496, 314);
            this.Controls.Add(this.mainWebBrowser);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "ReconnectForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "自动重连服务器";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ReconnectForm_Load);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.ReconnectForm_Closing);
            ((System.ComponentModel.ISupportInitialize)(this.mainWebBrowser)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion 


		private void ReconnectForm_Load(object sender, System.EventArgs e)
		{
		}

        public void Start()
		{
			timerCountDown.Interval = 1000;
            timerCountDown.Tick += new EventHandler(TimerTickHandler);

			// The page is expected to call back WebPage_Load, and only that call starts the
			// countdown.
			InitializeWebControl(this, mainWebBrowser, "html-reconnect.html");
		}

		public void WebPage_Load()
		{
            StartReconnect();
		}

        //取消重新登陆
        public void CancelLogin()
		{
			Close();
		}

		/// <summary>
		/// Zeroing the countdown makes the next tick connect at once instead of waiting out the
		/// interval.
		/// </summary>
		public void Login()
		{
			timeLeft = 0;
		}

        //启动重新连接
		private void StartReconnect()
		{
            // The post-increment makes the first attempt wait 5 s, then 15 s and 60 s, then 600 s
            // for every later attempt; nothing here resets the counter.
            timeLeft = GetReconnectInteval(reconnectTimes++);
            timerCountDown.Start();
		}

        //显示倒计时
		private void ShowCountDown(int timeLft)
		{
			mshtml.HTMLDocument document = (mshtml.HTMLDocument)mainWebBrowser.Document;
			if (document != null)
			{
				// Passes the number to the page's showTime script function.
				document.parentWindow.execScript(string.Format("showTime('{0}')", timeLft), "javascript");//执行一段JS代码
			}
        }

        private void TimerTickHandler(object sender, EventArgs myEventArgs)
		{
			ShowCountDown(timeLeft);
			// timeLeft is compared before it is decremented. Starting at 5, ticks show 5 then 4,
			// up to 1 then 0; the sixth tick shows 0, stops the timer and connects.
			if (timeLeft-- <= 0)
			{
				ShowCountDown(-1);
			    timerCountDown.Stop();

				// Assigning through the property detaches the handlers from the previous session
				// and attaches them to the new one before Start.
				this.Session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
				this.Session.Start();   
			}
			else
			{
				ShowCountDown(timeLeft);
            }
		}

        //重连的时长
		private int GetReconnectInteval(int times)
		{
			// Wait lengths in seconds, indexed by the number of attempts already made.
			switch(times)
			{
				case 0:
					return 5;
				case 1:
					return 15;
				case 2:
					return 60;
				default:
					return 600;
            }
		}

        #region Session event handlers
        public delegate void NonParamMethodDelegate();

        /// <summary>
        /// Logs in as soon as the connection is up with message 34305 carrying the stored username
        /// and password. A send failure is logged and a new attempt is scheduled.
        /// </summary>
        private void Session_Started(object sender, SessionEventArgs e)
        {
            try
            {
                //新建一个Message，方便和后台通讯　
                CommonMessage loginMessage = new CommonMessage(34305);//业务类型

                loginMessage.String0 = ApplicationManager.Instance.Account.Username;
                loginMessage.String1 = ApplicationManager.Instance.Account.Password;

                e.Session.Send(loginMessage);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
                // BeginInvoke runs StartReconnect on the form's thread, where the WinForms timer
                // must be started, whatever thread raised the event.
                BeginInvoke(new NonParamMethodDelegate(StartReconnect));
            }
        }

        private void Session_Closed(object sender, SessionEventArgs e)
        {
            try
            {
                BeginInvoke(new NonParamMethodDelegate(StartReconnect));
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
        }

        private void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
        {
            LogManager.Instance.Write(LogLevel.ERROR, e.Cause);
            // A connect that fails raises no Closed, so the next attempt is scheduled here; a
            // session that the server ends raises Closed next, which schedules it.
            if (!((ISession)sender).IsStarted && !(e.Cause is Sydelia.March.Session.AIO.RemoteSocketClosedException))
            {
                BeginInvoke(new NonParamMethodDelegate(StartReconnect));
            }
        }

        private void Session_MessageReceived(object sender, SessionEventArgs e)
        {
            CommonMessage message = e.Message as CommonMessage;
            
            // Only the 34306 login reply is handled; other message ids are ignored.
            switch (message.Id)
            {
                case 34306:

                    if (message.Int0 == 0)
                    {
                        // 登录成功
                        Account account = ApplicationManager.Instance.Account;
                        account.Type = message.String0;
                        account.Name = message.String1;
                        account.Privilege = message.String2;
                        OperationHelper.ConfigDatabaseInfo(message.String3);
                        // Account fields and database settings are updated before the session is
                        // handed over.
                        ApplicationManager.Instance.Start(e.Session);

                        // Invoke waits until the form has closed with OK.
                        Invoke(new NonParamMethodDelegate(CloseWithOk));
                    }
                    else
                    {
                        // Closing a rejected session raises Closed, which schedules the next
                        // attempt.
                        e.Session.Close();
                    }

                    break;
            }
        }

        private void CloseWithOk()
        {
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        #endregion

        /// <summary>
        /// Detaches the handlers so events from a still-running session no longer reach the closed
        /// form; any exception is ignored.
        /// </summary>
        private void ReconnectForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                SessionEventHandler started = new SessionEventHandler(Session_Started);
                SessionEventHandler closed = new SessionEventHandler(Session_Closed);
                SessionEventHandler messageReceived = new SessionEventHandler(Session_MessageReceived);
                ExceptionEventHandler exception = new ExceptionEventHandler(Session_ExceptionCaught);
                if (Session != null)
                {
                    Session.Started -= started;
                    Session.Closed -= closed;
                    Session.MessageReceived -= messageReceived;
                    Session.ExceptionCaught -= exception;
                }
            }
            catch (Exception)
            {
            }
        }
	}
}
