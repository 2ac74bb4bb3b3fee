/*
 * Hands out OleDb connections built from the configured connection string and tries to keep
 * database access to one connection at a time. GetConnection waits on an auto-reset event and
 * counts the connections it hands out. Each connection's Disposed handler lowers the count and
 * signals the event when the last one goes, so a connection holds the gate from GetConnection
 * until it is disposed, not just while it is open. The helper methods get their connections this
 * way, while GetConnectionFree bypasses both the gate and the count.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Threading;

namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// DBObject 的摘要说明。
    /// </summary>
    public class DBObject
    {
        static void DbConnection_Displosed(object sender, EventArgs e)
        {
            try
            {
                OleDbConnection dbConnection = sender as OleDbConnection;
                if (dbConnection != null)
                {
                    // Removing the handler means a connection disposed more than once lowers the
                    // count only once.
                    dbConnection.Disposed -= new EventHandler(DbConnection_Displosed);
                }
            }
            finally
            {
                lock (_syncRoot)
                {
                    // The post-decrement tests the old count. With one connection out, 1 <= 1 sets
                    // the event and the count drops to 0. If a timeout let a second connection in,
                    // the first disposal sees 2 and leaves the event unset, and the second sees 1
                    // and sets it.
                    if (parallelCount-- <= 1)
                    {
                        accessingDBEvent.Set();
                    }
                }
                
            }
        }
        private static object _syncRoot = new Object();
        private static int MaxWaitingTime = 2000;
        /// <summary>
        /// Starts signaled so the first caller passes at once; each successful wait resets it.
        /// </summary>
        private static AutoResetEvent accessingDBEvent = new AutoResetEvent(true);
        private static int parallelCount = 0;

        public static OleDbConnection GetConnection()
        {
            //通过信号量实现对数据库访问的串行化，等待超时后仍分配一个并发的连接
            WaitHandle[] waiters = new WaitHandle[] { accessingDBEvent };
            // After MaxWaitingTime milliseconds without the signal, the call logs and still hands
            // out a connection, so the count can exceed 1.
            if (!WaitHandle.WaitAll(waiters, MaxWaitingTime, false))
            {
                Console.WriteLine("1.1 调用者尝试获得一个 OleDbConnection 链接超时, " +
                    "已无法确保串行访问数据库, 连接池将酌情再分配一个并发的 OleDbConnection 连接, " +
                    "分配后并发的链接数量将变为: " + (parallelCount + 1).ToString());
                Logger.LogManager.Instance.Write(Logger.LogLevel.Business_Important,
                    "DBObject", 0L,
                    "DBObject.GetConnection",
                    "调用者尝试获得一个 OleDbConnection 链接超时, " +
                    "已无法确保串行访问数据库, 连接池将酌情再分配一个并发的 OleDbConnection 连接, " +
                    "分配后并发的链接数量将变为: " + (parallelCount + 1).ToString());
            }

            lock (_syncRoot)
            {
                parallelCount++;
            }

            // The connection is returned unopened; callers open it themselves or let a data
            // adapter open it.
            OleDbConnection dbConn = new OleDbConnection(
                ApplicationManager.Instance.CommonSettings.ConnectionString);
            dbConn.Disposed += new EventHandler(DbConnection_Displosed);

            return dbConn;
        }

        //附加新的数据库，而无需销毁所有的链接和释放数据库锁定后才可以接受新的数据库链接
        public static OleDbConnection GetConnectionFree()
        {
            // Not counted and not registered for Disposed, so it neither waits for the gate nor
            // releases it.
            OleDbConnection dbConn = new OleDbConnection(
                ApplicationManager.Instance.CommonSettings.ConnectionString);
            return dbConn;
        }

        public static void SqlCommand(string sql)
        {
            using (OleDbConnection conn = GetConnection())
            {
                conn.Open();
                using (OleDbCommand command = new OleDbCommand(sql, conn))
                {
                    command.ExecuteNonQuery();
                }
            }
        }
        public static DataTable GetDataTable(string sql)
        {
            // sql is a format string in which {0} becomes the current username with its quotes
            // doubled, so any literal braces in it must be doubled. A null username formats as an
            // empty string.
            using (OleDbCommand command = new OleDbCommand(string.Format(sql, EscapedUsername())))
            {
                return InternalGetDataTable(command);
            }
        }
        private static DataTable InternalGetDataTable(OleDbCommand command)
        {
            using (OleDbConnection dbConne = DBObject.GetConnection())
            {
                dbConne.Open();
                command.Connection = dbConne;
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                {
                    DataTable dataTbl = new DataTable();
                    adapter.Fill(dataTbl);
                    return dataTbl;
                }
            }
        }
        /// <summary>
        /// The caller keeps ownership of command; only the string overload disposes the command it
        /// creates.
        /// </summary>
        public static DataSet GetDataSet(OleDbCommand command)
        {
            return GetDataSet(command, null);
        }
        public static DataSet GetDataSet(OleDbCommand command, string srcTable)
        {
            return InternalGetDataSet(command, srcTable);
        }
        public static DataSet GetDataSet(string sql)
        {
            using (OleDbCommand command = new OleDbCommand(string.Format(sql, EscapedUsername())))
            {
                return InternalGetDataSet(command, null);
            }
        }
        private static DataSet InternalGetDataSet(OleDbCommand command, string srcTable)
        {
            using (OleDbConnection dbConne = DBObject.GetConnection())
            {
                dbConne.Open();
                command.Connection = dbConne;
                using (OleDbDataAdapter adapter = new OleDbDataAdapter(command))
                {
                    DataSet ds = new DataSet();
                    // A null or blank srcTable lets Fill use its default table name.
                    if (srcTable == null || srcTable.Trim() == "")
                    {
                        adapter.Fill(ds);
                    }
                    else
                    {
                        adapter.Fill(ds, srcTable);
                    }
                    return ds;
                }
            }
        }

        // 当前用户名，单引号已转义，可安全放入 SQL 字符串常量
        private static string EscapedUsername()
        {
            string username = ApplicationManager.Instance.Account.Username;
            // Doubling quotes turns a'b into a''b for use inside a quoted SQL literal; null stays
            // null.
            return username == null ? null : username.Replace("'", "''");
        }
    }
}
