/*
 * Holds the logged-in account, settings and connectivity in one shared instance, owns the main
 * session, and routes that session's events to the rest of the client. Start swaps in an
 * authenticated session under sessionLock, moves the Closed, ExceptionCaught and MessageReceived
 * handlers onto it, and then raises Started. When that session closes, or stops after an
 * exception, SessionLost clears it under the same lock and raises Stopped. Each received message
 * first goes through OpenPushedForm, which may open a recording or camera window on the UI thread
 * through MainForm, and is then passed to MessageReceived. Send reads the current session without
 * the lock and throws when there is none.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

using Sydelia.Logger;
using Sydelia.March;
using Sydelia.March.Message.Binary;

namespace Sydelia.SimTradeV4.Client
{
	/// <summary>
	/// 应用程序管理器：保存登录后的帐户、设置和连接信息，管理主会话，并运行应用程序的消息循环。
	/// </summary>
	public class ApplicationManager
	{
		/// <summary>
		/// Created eagerly by the static initializer; because the constructor is private, Instance
		/// is the only object of this class.
		/// </summary>
		private static ApplicationManager instance = new ApplicationManager();

		/// <summary>
		/// Guards only the swap of the session field in Start and SessionLost; Send and
		/// ByManualSessionMessageReceived take a snapshot of it without the lock.
		/// </summary>
		private object sessionLock = new object();
		/// <summary>
		/// 主会话。登录之前以及连接断开期间为 null。
		/// </summary>
		private ISession session;

		private Account account;
		private CommonSettings commonSettings;
		private Connectivity connectivity;
		private Form mainForm;

		/// <summary>
		/// 会话成为主会话后，在该会话的线程上引发。
		/// </summary>
		public event EventHandler Started;
		/// <summary>
		/// 主会话丢失（已关闭，或发生异常后不再运行）时，在该会话的线程上引发。
		/// </summary>
		public event EventHandler Stopped;
		/// <summary>
		/// 交给 Exit 的致命错误；MainApplicationContext 显示它们并结束程序。
		/// </summary>
		public event ExceptionEventHandler ExceptionCaught;
		/// <summary>
		/// 主会话收到的每条消息，sender 为该会话。
		/// </summary>
		public event SessionEventHandler MessageReceived;

		private ApplicationManager()
		{
		}

		public static ApplicationManager Instance
		{
			get { return instance; }
		}

		public Account Account
		{
			get { return this.account; }
			set { this.account = value; }
		}

		public CommonSettings CommonSettings
		{
			get { return this.commonSettings; }
			set { this.commonSettings = value; }
		}

		public Connectivity Connectivity
		{
			get { return this.connectivity; }
			set { this.connectivity = value; }
		}

		/// <summary>
		/// 登录窗体；用于把事件调度回界面线程，也作为代理认证对话框的所有者。
		/// </summary>
		public Form MainForm
		{
			get { return this.mainForm; }
			set { this.mainForm = value; }
		}

		/// <summary>
		/// 运行应用程序：在当前（STA）线程上以 MainApplicationContext 运行消息循环，直到程序结束才返回。
		/// </summary>
		public void Initialize()
		{
			// Application.Run blocks here until the context ends the message loop, so code after a
			// call to Initialize runs only once the program is ending.
			Application.Run(new MainApplicationContext());
		}

		/// <summary>
		/// 把已通过认证的会话设为主会话，然后引发 Started。
		/// </summary>
		public void Start(ISession session)
		{
			lock (this.sessionLock)
			{
				// 再次设置同一个会话时不能重复订阅，所以总是先从当前会话上移除事件处理程序。
				this.Detach(this.session);
				this.session = session;
				this.Attach(session);
			}

			// Copying the delegate to a local first means a subscriber that removes itself between
			// the null check and the call cannot cause a null call.
			EventHandler handler = this.Started;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// 在主会话上发送消息；没有主会话时抛出 InvalidOperationException。
		/// </summary>
		public void Send(CommonMessage message)
		{
			// The field is read once because SessionLost may set it to null on another thread
			// between the check and the Send.
			ISession current = this.session;
			if (current == null)
			{
				throw new InvalidOperationException("与服务器的连接尚未建立。");
			}
			current.Send(message);
		}

		/// <summary>
		/// 把一条消息当作主会话收到的消息交给 MessageReceived 的订阅者。
		/// </summary>
		public void ByManualSessionMessageReceived(CommonMessage message)
		{
			// With no main session, current is null and the message is still dispatched, with a
			// null sender and a null session in the event args.
			ISession current = this.session;
			this.Session_MessageReceived(current, new SessionEventArgs(current, message));
		}

		/// <summary>
		/// 以致命错误结束应用程序：引发 ExceptionCaught。
		/// </summary>
		public void Exit(Exception cause)
		{
			// The cause is logged before the handlers run, so it is recorded even when nothing
			// subscribes to ExceptionCaught.
			LogManager.Instance.Write(LogLevel.ERROR, cause);

			ExceptionEventHandler handler = this.ExceptionCaught;
			if (handler != null)
			{
				handler(this, new ExceptionEventArgs(cause));
			}
		}

		/// <summary>
		/// 用外部浏览器打开链接：CommonSettings.IEPath 指向的浏览器，否则系统默认的浏览器。
		/// 打不开时显示 OpenLinkForm，用户可复制地址并选择浏览器。
		/// </summary>
		public void OpenLink(string url)
		{
			try
			{
				// A missing settings object, or a null IEPath, falls back to the system's default
				// handler for the URL.
				string browser = this.commonSettings == null ? null : this.commonSettings.IEPath;
				if (browser != null && File.Exists(browser))
				{
					// The URL is wrapped in quotes so that a space in it reaches the browser as
					// part of one argument.
					Process.Start(browser, "\"" + url + "\"");
				}
				else
				{
					Process.Start(url);
				}
			}
			catch (Exception ex)
			{
				// Any failure, such as a browser path that cannot start or no handler for the URL,
				// is logged as a warning and the address is shown to the user instead of being
				// rethrown.
				LogManager.Instance.Write(LogLevel.WARNING, ex);
				using (Main.OpenLinkForm form = new Main.OpenLinkForm(url))
				{
					form.ShowDialog();
				}
			}
		}

		/// <summary>
		/// 打开百科（帮助网站）中关键字对应的页面：HelpUrl/关键字.html（与 DocUrlHelp 及提示信息的帮助页相同）。
		/// </summary>
		public void OpenBaike(string keyword)
		{
			// Requires CommonSettings to be set, since it is used here without a null check.
			this.OpenLink(this.commonSettings.DocUrlHelp(keyword));
		}

		#region 主会话的事件处理

		private void Attach(ISession session)
		{
			if (session != null)
			{
				session.Closed += new SessionEventHandler(this.Session_Closed);
				session.ExceptionCaught += new ExceptionEventHandler(this.Session_ExceptionCaught);
				session.MessageReceived += new SessionEventHandler(this.Session_MessageReceived);
			}
		}

		private void Detach(ISession session)
		{
			if (session != null)
			{
				// Removal uses new delegates for the same methods on the same target, and delegate
				// equality makes them match the ones added in Attach.
				session.Closed -= new SessionEventHandler(this.Session_Closed);
				session.ExceptionCaught -= new ExceptionEventHandler(this.Session_ExceptionCaught);
				session.MessageReceived -= new SessionEventHandler(this.Session_MessageReceived);
			}
		}

		private void Session_MessageReceived(object sender, SessionEventArgs e)
		{
			// Pushed forms are opened before subscribers see the message; a message that is not a
			// CommonMessage becomes null and is skipped there.
			this.OpenPushedForm(e.Message as CommonMessage);

			SessionEventHandler handler = this.MessageReceived;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// 服务器推送：StartRecord 打开声音采集窗口（String0 要朗读的文字，Int0 为 1 时须打开视频，
		/// String1 未打开视频时的提示），TakeAPhoto 打开报名视频窗口。窗口在界面线程上打开。
		/// </summary>
		private void OpenPushedForm(CommonMessage message)
		{
			// Without MainForm there is no control to marshal to the UI thread, so pushed forms
			// are ignored.
			if (message == null || this.mainForm == null)
			{
				return;
			}
			switch (message.Id)
			{
				case MessageId.StartRecord:
					// BeginInvoke queues the window creation on the UI thread and returns at once,
					// so the session thread is not held up by the new window.
					this.mainForm.BeginInvoke(new MethodInvoker(delegate
					{
						Main.RecordForm recordForm = new Main.RecordForm();
						recordForm.SetRecordInfo(message.String0, message.Int0, message.String1);
						recordForm.Show();
					}));
					break;
				case MessageId.TakeAPhoto:
					this.mainForm.BeginInvoke(new MethodInvoker(delegate
					{
						new Main.CameraForm().Show();
					}));
					break;
			}
		}

		private void Session_Closed(object sender, SessionEventArgs e)
		{
			// e.Session identifies the closed session; SessionLost ignores it unless it is still
			// the main one.
			this.SessionLost(e.Session);
		}

		private void Session_ExceptionCaught(object sender, ExceptionEventArgs e)
		{
			LogManager.Instance.Write(LogLevel.ERROR, e.Cause);

			// 会话继续运行时，事件处理程序的异常也会到达这里；只有已停止的会话才算丢失。
			ISession lost = sender as ISession;
			if (lost != null && !lost.IsStarted)
			{
				this.SessionLost(lost);
			}
		}

		/// <summary>
		/// 丢弃丢失的会话，并为它引发一次 Stopped。Stopped 在锁外引发：其处理程序等待重连对话框，
		/// 而该对话框会从另一个线程调用 Start。
		/// </summary>
		private void SessionLost(ISession lost)
		{
			lock (this.sessionLock)
			{
				// A stale session, one already replaced by Start or already lost, is ignored, so
				// Stopped fires at most once per main session even when both Closed and
				// ExceptionCaught report it.
				if (lost == null || lost != this.session)
				{
					return;
				}
				this.Detach(lost);
				this.session = null;
			}

			EventHandler handler = this.Stopped;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion
	}
}
