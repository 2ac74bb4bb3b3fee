/*
 * Writes log items to the Windows Application event log under a source named after the running
 * process's product name, creating that source when it is absent. If the constructor hits a Win32
 * error, the appender stays silent for good. In Save, codes 1500 and 1501 turn it off and 1502
 * drops only that entry. Other exceptions are rethrown to the base worker thread, which discards
 * them.
 */
using System;
using System.Collections;

using System.Data.OleDb;
using System.Diagnostics;

namespace Sydelia.Logger.Appender
{
	/// <summary>
	/// 将日志写入到Windows系统日志
	/// </summary>
	public class EventViewerAppender : AppenderBase
	{
		public EventViewerAppender( Hashtable param )
		{
			try
			{
				isEventLogOpen = true;
				Process currentProcess = Process.GetCurrentProcess();
				ProcessModule myProcessModule = currentProcess.MainModule;
				sourceName = myProcessModule.FileVersionInfo.ProductName;

				if ( !EventLog.SourceExists( sourceName ) ) {
					EventLog.CreateEventSource( sourceName, "Application" );
				}
				systemEventLog = new EventLog();
				systemEventLog.Source = sourceName;
			} 
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Any Win32 error here leaves no EventLog created, so the log is marked as closed.
				switch ( ex.NativeErrorCode )
				{
					case 1500:
					case 1501:
					default:
						//日志系统尚未打开，可能是系统IIS Web服务器用户权限不够
						isEventLogOpen = false;
						break;
				}
			}
		}
		
		protected override void Save( LogItem logItem )
		{
			try
			{
			if ( isEventLogOpen )
			{
				// FATAL and ERROR map to Error, DEBUG and INFO map to Information, and WARNING and
				// every other value, such as NONE or ALL, map to Warning.
				EventLogEntryType logType;
				switch ( logItem.Level )
				{
					case LogLevel.DEBUG:
						logType = EventLogEntryType.Information;
						break;
					case LogLevel.ERROR:
						logType = EventLogEntryType.Error;
						break;
					case LogLevel.FATAL:
						logType = EventLogEntryType.Error;
						break;
					case LogLevel.INFO:
						logType = EventLogEntryType.Information;
						break;
					case LogLevel.WARNING:
						logType = EventLogEntryType.Warning;
						break;
					default:
						logType = EventLogEntryType.Warning;
						break;
				}
					// Each entry is one multi-line text listing owner, business id, module, level
					// and message.
					systemEventLog.WriteEntry( string.Format( "所有人：{0}\r\n业务号：{1}\r\n模块：{2}\r\n级别：{3}\r\n{4}",
														 logItem.Owner, logItem.BizId, logItem.ModuleName, logItem.Level, logItem.Message ), logType );
				}
			} 
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Win32 codes other than those listed fall through unchanged, so the appender
				// stays open and only this entry is lost.
				switch ( ex.NativeErrorCode )
				{
					case 1500:
					case 1501:
						//日志系统尚未打开，可能是系统IIS Web服务器用户权限不够
						isEventLogOpen = false;
						break;
					case 1502:
						//消息中含有一个非法的字符，有可能是在由FCKEDITOR编辑过的地方出现此问题。
						//在此块处理中，已经进行了一个错误过滤器。默认情况下，不记录含有此类消息的日志
						break;
				}
			}
			catch( System.Exception )
			{
				// The rethrown exception reaches AppenderBase.Run, whose catch only releases the
				// queue lock, so the item is dropped and the worker keeps running.
				throw;
			}
		}
		
		protected override void InternalStop()
		{
			// Close is skipped when the constructor marked the log closed, because systemEventLog
			// may never have been created.
			if ( isEventLogOpen )
			{
				systemEventLog.Close();
			}
		}
		
		#region Fields
		
		private System.Diagnostics.EventLog systemEventLog;
		
		// 系统日志是否打开, true 已经打开， false 没有打开
		private bool isEventLogOpen;
		
		// 事件源名称
		private string sourceName;
		#endregion
	}
}
