/*
 * Drives the application's lifetime, starting with the login form as the main form and following
 * the ApplicationManager's Started, Stopped and ExceptionCaught events. Started shows the main
 * window that fits the account type, and `isRestarting` makes sure it is only built once. Stopped
 * shows a modal reconnect dialog. An exception is logged and reported once, then the process ends.
 * Closing the login form or the main window also ends the process through ExitProcess.
 */
using System;
using System.Threading;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// 应用程序的启动类。
    /// </summary>
    public class MainApplicationContext : ApplicationContext
    {

        private delegate void ApplicationManagerEventHandler();
        private delegate void ApplicationManagerWithOneParamEventHandler(object param);
        /// <summary>
        /// Static and changed only through `Interlocked`, so only the first ExitApplication call,
        /// from any thread, gets past its guard.
        /// </summary>
        private static int exitTimes = 0; //应用程序的退出次数。

        public static System.Windows.Forms.Form aaForm;
        private System.Windows.Forms.Form loginForm;
        private System.Windows.Forms.Form mainForm;
        private Sydelia.SimTradeV4.Client.Main.ReconnectForm reconnectForm;
        /// <summary>
        /// Set after the first ShowUI, so later Started events do not open a second main window.
        /// </summary>
        private bool isRestarting = false;
        private object reconnectObj = new object();

        /// <summary>
        /// 初始化 MainApplicationContext 类的新实例。
        /// </summary>
        public MainApplicationContext()
        {
            this.loginForm = new LoginForm();
            // The login form is the context's main form. Its Closed event ends the whole process
            // through LoginFormClosed.
            this.MainForm = this.loginForm;
            this.MainForm.Closed += new System.EventHandler(this.LoginFormClosed);
            // Event handlers marshal onto this form's thread, so it has to be set before any
            // ApplicationManager event is raised.
            ApplicationManager.Instance.MainForm = this.MainForm;
            ApplicationManager.Instance.Started += new System.EventHandler(this.ApplicationManager_Started);
            ApplicationManager.Instance.Stopped += new System.EventHandler(this.ApplicationManager_Stopped);
            ApplicationManager.Instance.ExceptionCaught += new Sydelia.March.ExceptionEventHandler(this.ApplicationManager_ExceptionCaught);
        }
        #region 产生GUI面应用程序管理器对应的控件输入器（事件处理方法）
        
        //应用程序管理器的控制方法。
        private void ApplicationManager_Started(object sender, System.EventArgs e)
        {
            ((Control)this.MainForm).BeginInvoke(new ApplicationManagerEventHandler(this.ShowUI));
        
        }
        //应用程序管理器的控制方法。
        private void ApplicationManager_Stopped(object sender, System.EventArgs e)
        {
            ((Control)this.MainForm).Invoke(new ApplicationManagerEventHandler(this.ReconnectApplication));
        
        }
        //应用程序管理器的控制方法。
        private void ApplicationManager_ExceptionCaught(object sender, Sydelia.March.ExceptionEventArgs e)
        {
            Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.High, "主窗体产生了一个异常: " + e.Cause.Message + e.Cause.StackTrace);
            // `Invoke` blocks the raising thread until ExitApplication has run on the form's
            // thread.
            this.MainForm.Invoke(new ApplicationManagerWithOneParamEventHandler(this.ExitApplication), new object[] {e.Cause});
        
        }
        #endregion
        #region 产生GUI面应用程序管理器对应的方法
        
        /// <summary>
        /// Company accounts ("2") must first pass the data-sync dialog with a Yes result, or the
        /// process exits. Teacher accounts ("3") open the teacher window. Any other type opens
        /// nothing, but still sets `isRestarting`.
        /// </summary>
        private void ShowUI()
        {
            if (!this.isRestarting)
            {
                #region 启动应用框架
                Account account = ApplicationManager.Instance.Account;

               
                if (account.Type == "2")   //企业帐户。
                {
                    // The sync dialog is disposed by `using` before the main form is created.
                    using (Sydelia.SimTradeV4.Client.Main.SyncDataForm syncDataForm = new Sydelia.SimTradeV4.Client.Main.SyncDataForm())
                    {
                        if (syncDataForm.ShowDialog() != DialogResult.Yes)
                        {
                            ShowMessageBox("同步数据失败。");
                            this.ExitProcess();
                            return;
                        }
                    }

                    this.mainForm = new MainForm();
                    this.mainForm.Closed += new System.EventHandler(this.MainFormClosed);
                    this.mainForm.Show();
                }
                else if (account.Type == "3")   //老师帐户。
                {
                    this.mainForm = new Sydelia.SimTradeV4.Client.Teacher.TMainForm();
                    this.mainForm.Closed += new System.EventHandler(this.MainFormClosed);
                    this.mainForm.Show();
                }

                // Set even when no window was opened, so a later Started event does nothing.
                this.isRestarting = true;
                #endregion
            }
        }

        private void ShowMessageBox(object message)
        { 
            Sydelia.SimTradeV4.Client.Utility.Alert.Show (message.ToString());

        }
        //应用重新登录。
        private void ReconnectApplication()
        {
            // A non-null `reconnectForm` means a dialog is already showing, so a second Stopped
            // event does not open another one.
            if (this.reconnectForm == null)
            {
                this.reconnectForm = new Sydelia.SimTradeV4.Client.Main.ReconnectForm();
                this.reconnectForm.Start();
                // The dialog is owned by `mainForm`. Any result other than OK ends the process.
                if (this.reconnectForm.ShowDialog(this.mainForm) != DialogResult.OK)
                {
                    //关闭应用
                    this.ExitProcess();
                }
                this.reconnectForm = null;
            }
        }

        private void ExitApplication(object exception)
        {
            // The first call raises the count from 0 to 1 and continues. The second raises it to 2
            // and returns at once.
            if (Interlocked.Increment(ref exitTimes) > 1) return;

            System.Exception exceptionEx = exception as System.Exception;
            // A parameter that is not an Exception does nothing here, yet the count has already
            // gone up, so every later call also returns.
            if (exceptionEx != null)
            {
                string message = "";
                try
                {
                    Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.High, exceptionEx);
                    
                    // A closed remote socket gets the "connection lost" text. Any other exception
                    // gets the network-failure text.
                    if (exceptionEx is Sydelia.March.Session.AIO.RemoteSocketClosedException)
                    {
                        message = string.Format("{0}", "应用程序与服务器的连接已经断开，请关闭后重新登录。");    
                    }
                    else
                    {
                        message = string.Format("{0}", "由于网络原因您的操作没有成功，请检查您的网络环境后登录系统重新操作!");
                    }
                                        
                    Sydelia.SimTradeV4.Client.Utility.Alert.Show(message,  MessageBoxIcon.Error);
                }
                catch
                {
                    // If logging or the application's own alert throws, a plain message box shows
                    // whatever message was built. The finally block exits either way.
                    MessageBox.Show(message,  "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                finally
                {
                    this.ExitProcess();
                }
            }
        }

        /// <summary>
        /// Ends the message loop, hides the main window (ignoring any error), then ends the process
        /// with exit code 0, including after an error.
        /// </summary>
        private void ExitProcess()
        {
            base.ExitThread();
            try
            {
                if (mainForm != null)
                {
                    mainForm.Visible = false;
                }
            }
            catch (System.Exception)
            { }

            System.Environment.Exit(0);
        }

        /// <summary>
        /// Closing the login form, for any reason, ends the process.
        /// </summary>
        private void LoginFormClosed(object sender, System.EventArgs e)
        {
            this.ExitProcess();
        }

        private void MainFormClosed(object sender, System.EventArgs e)
        {
            this.ExitProcess();
        }
        #endregion
    }
}
