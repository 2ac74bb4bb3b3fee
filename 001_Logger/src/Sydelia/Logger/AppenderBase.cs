/*
 * Gives each appender its own background worker thread, fed through a locked queue. Write filters
 * by level and enqueues. Run wakes on the data event, dequeues one item per pass, and calls the
 * derived Save outside the lock. Stop only signals; the worker then drains the queue, calls
 * InternalStop on its own thread, and exits.
 */
using System;
using System.Collections;

using System.Threading;

namespace Sydelia.Logger
{
	/// <summary>
	/// 日志输出端抽象基类
	/// </summary>
	public abstract class AppenderBase
	{
		/// <summary>写入日志的抽象方法</summary>
		/// <param name="logItem"></param>
		protected abstract void Save( LogItem logItem );
		
		/// <summary>当前日志输出端设定的日志级别</summary>
		public LogLevel currentLogLevel = LogLevel.ALL;

		/// <summary>
		/// The events and the queue are created before the thread starts, because Run reads them at
		/// once; derived constructors run only after this, while the thread is already waiting.
		/// </summary>
		public AppenderBase()
		{
			// 通知主线程结束的事件
			m_StopEvent = new ManualResetEvent(false);
			// 有新的日志记录通知记录线程的事件
			logItemsQueueGotDataEvent = new ManualResetEvent(false);
			// 存储日志记录的队列
			logItemsQueue = new Queue();
			// 建立并启动日志记录线程
			Thread logThread = new Thread( new ThreadStart( this.Run ) );
			logThread.Start();
			logThread.IsBackground = true;
			logThread.Priority = ThreadPriority.BelowNormal;
		}

		protected void Run()
		{
			//线程锁
			System.Threading.WaitHandle[] waitThreadHandles = new WaitHandle[2];
			bool stopThread = false;

			waitThreadHandles[0] = logItemsQueueGotDataEvent;
			waitThreadHandles[1] = m_StopEvent;

			while( !stopThread )   //循环
			{
				// WaitAny reports the lowest signaled index, so pending data wins over a set stop
				// event and queued items are saved before InternalStop runs.
				int eventThatSignaled = WaitHandle.WaitAny( waitThreadHandles );
				LogItem item;
				switch ( eventThatSignaled )
				{
					case 0:
						//添加线程锁，防止在remove时，出现队列变动异常
						try
						{
							Monitor.Enter( logItemsQueue );
							//如果队列记录员不为空时记录
							if ( logItemsQueue.Count != 0 )
							{
								item = (LogItem)logItemsQueue.Dequeue();
								// Resetting inside the lock when the queue empties cannot lose a
								// signal, because Write enqueues and sets the event under the same
								// lock.
								if ( logItemsQueue.Count == 0 )
								{
									logItemsQueueGotDataEvent.Reset();
								}
								// The lock is released before Save, so slow output does not block
								// callers of Write.
								Monitor.Exit( logItemsQueue );
								//实现记录接口
								Save( item );
							}
							else
							{
								Monitor.Exit( logItemsQueue );
								logItemsQueueGotDataEvent.Reset();
							}
						}
						catch (Exception) 
						{
							// If Save threw, the lock was already released, so this check stops a
							// second Exit; the item is dropped and the loop goes on.
							if ( Monitor.IsEntered( logItemsQueue ) )
							{
								Monitor.Exit( logItemsQueue );
							}
						}

						break;

					case 1:
						//停止线程的事件
						InternalStop();
						stopThread = true;
						break;

					default:
						break;
				}
			}
		}
		
		protected virtual void InternalStop()
		{
		}
        public void Stop()
		{
			// Returns at once, without waiting for the worker to drain or close.
			m_StopEvent.Set();
		}

		/// <summary>
		/// Smaller numbers are more severe. With currentLogLevel WARNING (3), ERROR (2) is kept and
		/// INFO (4) is dropped; the default ALL (99) keeps every level.
		/// </summary>
		public void Write( LogLevel level, string owner, long bizId, string moduleName, string message )
		{
			// 过滤掉超过此日志输出端日志记录级别的日志
			if ( level > currentLogLevel )
			{
				return;
			}
			LogItem item;
			item = new LogItem( level, owner, bizId, moduleName, message );
			//通过线程锁进队列
			try
			{
				System.Threading.Monitor.Enter( logItemsQueue );
				logItemsQueue.Enqueue( item );
				logItemsQueueGotDataEvent.Set();
			} 
			catch (Exception)
			{
			} 
			finally
			{
				System.Threading.Monitor.Exit( logItemsQueue );
			}
		}

		#region Fields
		
		// 通知记录线程结束的事件
		private ManualResetEvent m_StopEvent;
		
		// 有新的日志记录的事件
		private ManualResetEvent logItemsQueueGotDataEvent;
		
		// 存储日志记录的队列
		private Queue logItemsQueue;
		#endregion
	}
}
