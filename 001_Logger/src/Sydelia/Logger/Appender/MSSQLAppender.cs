/*
 * Inserts each log item as a row of table X02 in SQL Server over one SqlConnection opened in the
 * constructor. isLogOpen becomes true only after the connection opens. Save reuses one cached set
 * of typed parameters for every insert. On any failure in Save the appender closes itself; Win32
 * errors are swallowed, while others are rethrown to the base worker thread, which discards them.
 */
using System;
using System.Collections;
using System.Data.SqlClient;

namespace Sydelia.Logger.Appender
{
	/// <summary>
	/// 将日志写入到 Microsoft SQL Server 数据中
	/// </summary>
	public class MSSQLAppender : AppenderBase
	{
		private bool isLogOpen;
		private SqlConnection sqlConnection;
		private const string PARM_X0202 = "@X0202";
		private const string PARM_X0203 = "@X0203";
		private const string PARM_X0204 = "@X0204";
		private const string PARM_X0205 = "@X0205";
		private const string PARM_X0206 = "@X0206";
		private const string PARM_X0208 = "@X0208";
		/// <summary>
		/// Built on the first Save and reused afterwards; Save is only called from the base worker
		/// thread, so the array is touched by one thread.
		/// </summary>
		private SqlParameter[] cacheParameters = null;

		public MSSQLAppender( Hashtable param ) : base()
		{
			try
			{
				try
				{
					string connString = param[ "connectionstring" ].ToString();
					sqlConnection = new SqlConnection( connString );
					sqlConnection.Open();
				} 
				catch( Exception sqlException )
				{
					// The wrapper is not a Win32Exception, so it escapes the constructor and
					// LogManager leaves this appender out.
					throw new Exception( "尝试创建 Microsoft SQL 日志时候失败。", sqlException );
				}
				// Set only after Open succeeds, so after a failed open Save and InternalStop never
				// use the connection.
				isLogOpen = true;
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
					if ( cacheParameters == null ) {
						// Owner and ModuleName are declared as 40-character NVarChar and Message
						// as 3000. BizId's long maps to BigInt, and Level is stored as its number,
						// for example WARNING as 3.
						cacheParameters = new SqlParameter[] {
							new SqlParameter( PARM_X0202, System.Data.SqlDbType.NVarChar, 40 ), 
							new SqlParameter( PARM_X0203, System.Data.SqlDbType.BigInt ), 
							new SqlParameter( PARM_X0204, System.Data.SqlDbType.NVarChar, 40 ), 
							new SqlParameter( PARM_X0205, System.Data.SqlDbType.Int ), 
							new SqlParameter( PARM_X0206, System.Data.SqlDbType.NVarChar, 3000 ),
							new SqlParameter( PARM_X0208, System.Data.SqlDbType.DateTime )
						 };
					}
					
					// Null strings are sent as DBNull.Value, because SqlClient rejects a plain null.
					cacheParameters[0].Value = (object)logItem.Owner ?? DBNull.Value;
					cacheParameters[1].Value = logItem.BizId;
					cacheParameters[2].Value = (object)logItem.ModuleName ?? DBNull.Value;
					cacheParameters[3].Value = (int)logItem.Level;
					cacheParameters[4].Value = (object)logItem.Message ?? DBNull.Value;
					// Timestamp is a culture-formatted string, so SqlClient must convert it to
					// DateTime when the command runs.
					cacheParameters[5].Value = logItem.Timestamp;
					
					// Only the constant parameter names are formatted into the SQL text; the
					// values still travel as parameters.
					string sql = string.Format( "INSERT INTO X02(X0202, X0203, X0204, X0205, X0206, X0208) " +
				                          		"VALUES({0}, {1}, {2}, {3}, {4}, {5})",
										 						PARM_X0202, PARM_X0203, PARM_X0204, PARM_X0205, PARM_X0206, PARM_X0208 );
					using ( SqlCommand sqlCmd = new SqlCommand( sql, sqlConnection ) ) {
						try {
							foreach (SqlParameter p in cacheParameters) {
								sqlCmd.Parameters.Add( p );
							}
							sqlCmd.ExecuteNonQuery();
						} finally {
							// A SqlParameter can belong to only one SqlParameterCollection at a
							// time. The cached parameters must therefore be detached here before
							// the next Save adds them to a new command.
							sqlCmd.Parameters.Clear();
						}
					}
				}
			} 
			catch (System.ComponentModel.Win32Exception ex)
			{
				// Every Win32 error, including 1502, closes the appender here; the switch only
				// sets the same flag again.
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
				// After any other failure, such as a lost connection, later items are skipped and
				// this exception goes back to Run.
				isLogOpen = false;
				throw;
			}
		}
		
		protected override void InternalStop()
		{
			if ( isLogOpen )
			{
				sqlConnection.Close();
			}
		}
	}
}
