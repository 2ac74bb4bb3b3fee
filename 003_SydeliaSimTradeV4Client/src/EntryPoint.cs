/*
 * Starts the client only when it is given command-line arguments. With none, it shows an error and
 * returns. Each recognised flag copies the argument after it into the "loginurl" or "helpurl"
 * config value. It then hooks a UI-thread exception handler and initializes ApplicationManager.
 * Any exception thrown during this startup is logged, not shown.
 */
using System;
using System.Windows.Forms;

using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;
using System.Threading;

namespace Sydelia.SimTradeV4.Client
{
	/// <summary>
	/// 应用程序入口点
	/// </summary>
	/// <remarks>
	///		
	/// </remarks>
	public class EntryPoint
	{
		[STAThread]
		private static void Main(string[] args)
		{
            try
            {
                if (args.Length <= 0)
                {
                    MessageBox.Show("不支持直接运行此程序，请运行启动程序。", "错误", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                for (int i = 0; i < args.Length; i++)
                {
                    if (args[i] == "-pocibmainweburl")
                    {
                        // If a flag is the last argument, args[i + 1] throws. For example, args
                        // {"-pocibmainweburl"} reaches the catch below, so Initialize never runs.
                        ConfigManager.Instance.SetValue("loginurl", args[i + 1]);
                    }
                    else if (args[i] == "-pocibbaikeurl")
                    {
                        ConfigManager.Instance.SetValue("helpurl", args[i + 1]);
                    }
                }

                // The handler is registered before Initialize so that UI-thread exceptions raised
                // by anything started there reach it.
                Application.ThreadException += new ThreadExceptionEventHandler(UnhandledExceptionCaught);
                ApplicationManager.Instance.Initialize();
            }
			catch(Exception ex)
			{
				LogManager.Instance.Write(LogLevel.Error,ex);
			}
		}

		private static void UnhandledExceptionCaught(object sender, ThreadExceptionEventArgs e)
		{
			try
			{
				LogManager.Instance.Write(LogLevel.Exception, e.Exception);
				Alert.Show(string.Format("由于网络原因您的操作没有成功，请检查您的网络环境后登录系统重新操作。"), MessageBoxIcon.Error);
			}
			finally
			{
				// The exit sits in finally, so the application still closes if logging or the
				// alert itself throws.
				Application.Exit();
			}
		}

		// UnhandledExceptionCaught结束

	}
	// EntryPoint结束
}
