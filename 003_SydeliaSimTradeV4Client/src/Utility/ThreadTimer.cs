using System.Threading;
using System.Security.Permissions;
using System.Runtime.CompilerServices;


namespace Sydelia.SimTradeV4.Client.Utility
{
	/// <summary>
	/// ThreadTimer 提供线程定时器功能封装。
	/// 
	/// 实现方式：
	/// 
	/// 1、ThreadTimer的构造函数中，创建线程执行Run方法、设置线程优先级和启动线程。
	/// 2、在Run方法中，循环调用WaitOne方法等待Event：
	/// 2.1、如果在等待时间内等到Active，则结束循环，运行结束。
	/// 2.2、如果在等待时间内没有等到Active，则触发OnElapsed。
	/// 
	/// </summary>
	public sealed class ThreadTimer
	{
		/// <summary>
		/// The worker thread runs from construction and calls Elapsed every interval milliseconds
		/// until Close is called.
		/// </summary>
		private ManualResetEvent stopThreadEvent =null;
		private ManualResetEvent checkStopThreadEvent =null;
		private int interval=5000;       //毫秒
		private int forceStopTime=10000; //毫秒

        private Thread thread = null;

		public ThreadTimer()
		{
			stopThreadEvent = new ManualResetEvent(false);
			checkStopThreadEvent = new ManualResetEvent(false);
            thread = new Thread(new ThreadStart(Run));                       
			//线程优先级不应该太低，否则Elapsed等待时间会超过指定时间
            thread.Priority=ThreadPriority.Normal;
            thread.Start();
		}

		/// <summary>
		/// Signals the worker to stop and waits up to forceStopTime milliseconds for it to finish.
		/// If it has not finished by then, the thread is aborted.
		/// </summary>
		public void Close()
		{
			stopThreadEvent.Set();
			//大于interval，以免主线程Set()后，线程还没有到Set断点，WaitOne就立刻达到ForceStopTime
			if(checkStopThreadEvent.WaitOne(forceStopTime,true)==false)
			{
				if(thread!=null)
				{
					try
					{
						this.thread.Abort();
					}
					catch(System.Security.SecurityException)
					{
						//已经获得权限，不可能出现异常，何况退出时，不要弹出异常窗口。
					}
				}
			}
		}

		private void Run()
		{
			bool exit=false;

			while(exit==false)
			{
				// A stop request is noticed only between Elapsed calls, so a slow handler delays
				// shutdown.
				if(stopThreadEvent.WaitOne(interval,true))//如果激活，则退出循环。
				{
					exit=true;
				}
				else
				{
					OnElapsed();
				}				
			}
			// This tells Close that the loop ended on its own, so no abort is needed.
			checkStopThreadEvent.Set();
		}

        //回调定义
        /// <summary>
        /// 回调定义
        /// </summary>
        public delegate void ElapsedDelegate();

        //回调函数
        ElapsedDelegate at;

        //定义事件类型
        public event ElapsedDelegate Elapsed
        {
            // Synchronized accessors keep concurrent add and remove calls from losing handlers.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                at += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                at -= value;
            }
        }
        //引发事件操作
        private void OnElapsed()
        {
            // at is read once into a local, so removing a handler on another thread between the
            // check and the call does not make the call fail.
            ElapsedDelegate handler = at;
            if (handler != null)
                handler();
        }

		/// <summary>
		/// 查询周期，单位毫秒
		/// </summary>
		public int Interval
		{
			// A change to the interval takes effect at the worker's next wait.
			set{this.interval=value;}
			get{return this.interval;}
		}

		/// <summary>
		/// 强制关闭时长，单位毫秒
		/// </summary>
		public int ForceStopTime
		{
			set{this.forceStopTime=value;}
			get{return forceStopTime;}
		}

	}
}
