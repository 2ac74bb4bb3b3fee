/*
 * Holds one user's login details and loads more of that user's A04 attributes from the database.
 * The constructor subscribes each instance to the shared SyncDatabase SyncResult event. Whenever
 * an A04 table sync succeeds, RetrieveAccountInfo reads the row whose A0401 equals Username and
 * fills A0426, A0438 and A0445. For level-1 accounts it also fills A04BuildingList. Username has
 * to be set before that sync finishes for the lookup to find the right row.
 */
using System;
using System.Data;

using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.DocCheck;

namespace Sydelia.SimTradeV4.Client
{
    /// <summary>
    /// LogInForm中用到的账户类，保存用户登录的信息。
    /// </summary>
    public class Account
    {
        /// <summary>
        /// 用户账户保存选项。
        /// </summary>
        /// 
        /// <remarks>按照数值（即枚举值）升序，选项依次是：<br />
        /// 不保存任何内容，即下次登录所有框内内容均清空；<br />
        /// 仅保存用户编号，即下次登录时保持用户编号框中的内容不变，密码框中的内容为空；<br />
        /// 用户编号和密码均保存，即下次登录时保持用户编号框和密码框中的内容不变。
        /// </remarks>
        public enum AccountSaveFlag
        {
            None,
            UserIdOnly,
            Both
        }

        private string username = null;         // 登录用户编号
        private string password = null;         // 登录密码
        private string name = null;             // 用户姓名
        private string privilege = null;        // 权限，指示该用户是否能执行项目运行、配置、添加用户等操作
        private string externalUserId = null;   // 外部系统的用户编码
        /// <summary>
        /// Left unset, this is the first enum member, None, so by default nothing is restored at
        /// the next login.
        /// </summary>
        private AccountSaveFlag saveFlag;       // 保存标志，下次登录时自动还原信息的选项
        private string type = null;             // 用户的类型。QUAN为监管机关，BIAO为监管公司。
        /// <summary>
        /// Filled only by RetrieveAccountInfo from the A04 row, never by the login form.
        /// </summary>
        private string a0426 = null;
        private string a0438 = null;
        private int a0445 = 0;      // 监管公司级别
        /// <summary>
        /// Stays null until a level-1 account with a known A0426 has been loaded.
        /// </summary>
        private DataSet a04BuildingList = null;

        /// <summary>
        /// The handler is added here and never removed in this class, so each instance reloads its
        /// A04 data on every successful A04 sync.
        /// </summary>
        public Account()
        {
            SyncDatabase.Instance.SyncResult += new SyncResultEventHandler(SyncDatabase_SyncResult);
        }

        /// <summary>
        /// 账户的登录用户编号。
        /// </summary>
        public string Username
        {
            get { return username; }
            set { username = value; }
        }

        /// <summary>
        /// 账户的登录密码。
        /// </summary>
        public string Password
        {
            get { return password; }
            set { password = value; }
        }

        /// <summary>
        /// 监管机关的编码。
        /// </summary>
        public string Type
        {
            get { return type; }
            set { type = value; }
        }


        /// <summary>
        /// 账户的姓名。
        /// </summary>
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// 账户的权限，包含该账户进行修改数据库等操作的权限。
        /// </summary>
        public string Privilege
        {
            get { return privilege; }
            set { privilege = value; }
        }

        public string ExternalUserId
        {
            get { return externalUserId; }
            set { externalUserId = value; }
        }

        /// <summary>
        /// 保存标志，下次登录时自动还原框中信息的选项。
        /// </summary>
        public AccountSaveFlag SaveFlag
        {
            get { return saveFlag; }
            set { saveFlag = value; }
        }

        public string A0426
        {
            // A null value reads back as an empty string, while the other string properties return
            // null as stored.
            get { return a0426 != null ? a0426 : ""; }
            set { a0426 = value; }
        }

        /// <summary>
        /// A0445 监管公司级别
        /// </summary>
        public int A0445
        {
            get { return a0445; }
            set { a0445 = value; }
        }

        /// <summary>
        /// 当该账户为监管公司级别(A0445=1)时，保存城市区域列表
        /// </summary>
        public DataSet A04BuildingList
        {
            get { return a04BuildingList; }
            set { a04BuildingList = value; }
        }

        public string A0438
        {
            get { return a0438; }
            set { a0438 = value; }
        }

        private void RetrieveAccountInfo()
        {
            try
            {
                // Single quotes in the id are doubled, so ab'c is sent as ab''c, and a null
                // username is queried as an empty id.
                DataTable dt = DBObject.GetDataTable(string.Format("SELECT * FROM A04 WHERE A0401 = '{0}'", (username ?? "").Replace("'", "''")));
                // When no row matches, the previously loaded values stay unchanged.
                if (dt.Rows.Count > 0)
                {
                    DataRow dr = dt.Rows[0];
                    a0426 = dr["A0426"] as string;
                    // A database NULL level becomes 0, which also skips the building-list query
                    // below.
                    a0445 = dr.IsNull("A0445") ? 0 : Convert.ToInt32(dr["A0445"]);
                    a0438 = dr["A0438"] as string;
                    // The list covers rows with the same A0426 or with A0426 'world', limited to
                    // A0402 above 3; for other levels any earlier list is kept, not cleared.
                    if (a0445 == 1 && a0426 != null)
                        a04BuildingList = DBObject.GetDataSet(string.Format("SELECT * FROM A04 WHERE (A0426 = '{0}' OR A0426 = 'world') AND A0402 > 3", a0426.Replace("'", "''")));
                }
            }
            catch (Exception ex)
            {
                // The exception is logged and then rethrown, so it leaves the event handler and
                // reaches the code that raised SyncResult.
                LogManager.Instance.Write(LogLevel.WARN, ex);
                throw;
            }
        }

        private void SyncDatabase_SyncResult(object sender, SyncDatabaseEventArgs args)
        {
            // Syncs of other tables, and A04 syncs without a success state, are ignored.
            if (args.TableName == "A04" && args.SyncState == SyncState.Success)
                RetrieveAccountInfo();
        }
    }
}
