/*
 * Inserts each log item as a row of table X02 in a database reached through OLE DB. It uses one
 * connection, opened in the constructor and kept until the worker thread stops. Any non-Win32
 * failure in Save marks the appender closed, so later items are skipped, and the exception is
 * rethrown to the base worker, which discards it.
 */
using System;
using System.Collections;

using System.Data.OleDb;

namespace Sydelia.Logger.Appender
{
	/// <summary>
	/// 将日志写入到 MS Access 数据中
	/// </summary>
	public class MSAccessAppender : AppenderBase
	{
		public MSAccessAppender( Hashtable param )
		{
			try
			{
				isLogOpen = true;
				try
				{
					// A missing "connectionstring" entry makes the lookup null, and the resulting
					// NullReferenceException is wrapped below like a failed open.
					string connString = param[ "connectionstring" ].ToString();
					oledbConnection = new OleDbConnection( connString );
					oledbConnection.Open();
				} 
				catch( Exception oledbException )
				{
					// The wrapper is not a Win32Exception, so the handler below never sees it and
					// the constructor throws. LogManager then catches the
					// TargetInvocationException from Activator and leaves this appender out.
					throw new Exception( "尝试创建 Microsoft Access 日志时候失败。", oledbException );
				}
			} 
			catch (System.ComponentModel.Win32Exception ex)
			{
				switch ( ex.NativeErrorCode )
				{
					case 1500:
					case 1501:
						//日志系统尚未打开，可能是系统IIS Web服务器用户权限不够
						isLogOpen = false;
						break;
				}
			}
		}
		
		protected override void Save( LogItem logItem )
		{
			try
			{
				if ( isLogOpen )
				{
					// OLE DB binds "?" markers by position, not by name, so the AddWithValue calls
					// must stay in column order; X0207 is always written as an empty string
					// literal.
					string sql = "INSERT INTO X02(X0202, X0203, X0204, X0205, X0206, X0207, X0208) " +
												"VALUES(?, ?, ?, ?, ?, '', ?)";
					using ( OleDbCommand cmd = new OleDbCommand( sql, oledbConnection ) ) {
						// Null strings are replaced by empty strings before binding.
						cmd.Parameters.AddWithValue( "@X0202", (object)logItem.Owner ?? string.Empty );
						cmd.Parameters.AddWithValue( "@X0203", logItem.BizId );
						cmd.Parameters.AddWithValue( "@X0204", (object)logItem.ModuleName ?? string.Empty );
						cmd.Parameters.AddWithValue( "@X0205", (int)logItem.Level );
						cmd.Parameters.AddWithValue( "@X0206", (object)logItem.Message ?? string.Empty );
						// Timestamp is the text captured when the LogItem was built, not a
						// DateTime value.
						cmd.Parameters.AddWithValue( "@X0208", logItem.Timestamp );
						cmd.ExecuteNonQuery();
					}
				}
			} 
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Every Win32 error, including 1502, closes the appender here, so all later items
				// are skipped.
				isLogOpen = false;
				switch ( ex.NativeErrorCode )
				{
					case 1500:
					case 1501:
						//日志系统尚未打开，可能是系统IIS Web服务器用户权限不够
						isLogOpen = false;
						break;
					case 1502:
						//消息中含有一个非法的字符，有可能是在由FCKEDITOR编辑过的地方出现此问题。
						//在此块处理中，已经进行了一个错误过滤器。默认情况下，不记录含有此类消息的日志
						break;
				}
			}
			catch( System.Exception )
			{
				isLogOpen = false;
				throw;
			}
		}
		
		protected override void InternalStop()
		{
			if ( isLogOpen ) {
				oledbConnection.Close();
			}
		}

		#region Fields
		
		// 系统日志是否打开, true 已经打开， false 没有打开
		private bool isLogOpen;

		private OleDbConnection oledbConnection;
		#endregion
	}
}
