/*
 * Updates and reads table C02 through OleDb, using connections and DataSet helpers from DBObject
 * with parameterized commands. SetC0215 switches rows of one C0201 from C0215=0 to 1, optionally
 * only those at or after a given C0210R, and lets exceptions reach the caller. Each GetC02
 * overload returns the matching rows in a DataSet table named "C02". On any exception it instead
 * logs through LogManager and returns null, so callers must check for null.
 */
using System;
using System.Windows.Forms;
using Sydelia.March.Message;
using Sydelia.March.Message.Binary;
using Sydelia.March;
using System.Data;
using System.Data.OleDb;
using Sydelia.Logger;

namespace Sydelia.SimTradeV4.Client
{
    public class MessageManager 
    {
        #region 构造函数
        public MessageManager()
        {
        }
        #endregion

        public void SetC0215(string C0201,string C0210R)
        {
            try
            {
                using (OleDbConnection Conn = DBObject.GetConnection())
                {
                    Conn.Open();
                    OleDbCommand SqlCmd = Conn.CreateCommand();
                   
                    // The base statement marks every row of this C0201 whose C0215 is still 0.
                    string Sql = "update C02 set C0215=1 where C0201=@C0201 and C0215=0";
                    SqlCmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    SqlCmd.Parameters["@C0201"].Value = C0201;
                    // An empty C0210R means no time limit. Only a non-empty value appends the
                    // clause and its parameter, which keeps the number of parameters equal to the
                    // number of placeholders. A null value also passes this check and is bound as
                    // DBNull.
                    if (C0210R != "")
                    {
                        // DateDiff('s', C0210R, @C0210R) is the parameter minus the column in
                        // seconds. Requiring it to be <=0 keeps rows whose C0210R is at or after
                        // the given time.
                        Sql = Sql + " and DateDiff('s',C0210R,@C0210R)<=0";
                        SqlCmd.Parameters.Add(new OleDbParameter("@C0210R", OleDbType.VarChar, 40));
                        SqlCmd.Parameters["@C0210R"].Value = (object)C0210R ?? DBNull.Value;
                    }
                    SqlCmd.CommandText = Sql;
                    SqlCmd.ExecuteNonQuery();
                    SqlCmd.Dispose();
                    Conn.Dispose();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 获取C02
        /// </summary>
        /// <param name="userid">用户ID</param>
        public DataSet GetC02(string userid, string MessageAttribute)
        {
            try
            {
                // Rows for one user with C0228=0 and the requested C0215 value, newest C0210R
                // first.
                string sql = "select * from C02 where C0201=@C0201 and C0228=0 and C0215=@C0215  order by C0210R desc";
                using (System.Data.OleDb.OleDbCommand cmd = new OleDbCommand(sql))
                {
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters["@C0201"].Value = userid;
                    cmd.Parameters.Add(new OleDbParameter("@C0215", OleDbType.Integer));
                    // A MessageAttribute that is not an integer makes int.Parse throw. That
                    // exception is caught below, so the method returns null.
                    cmd.Parameters["@C0215"].Value = int.Parse(MessageAttribute);
                    return DBObject.GetDataSet(cmd, "C02");
                }
            }
            catch (Exception err)
            {
                // The original exception is wrapped as the inner exception of the logged one.
                LogManager.Instance.Write(LogLevel.Error, "", 0L, "MessageManager-GetC02", new Exception("GetC02出错了。", err));
            }
            return null;
        }


        /// <summary>
        /// 获取C02
        /// </summary>
        /// <param name="userid">用户ID</param>
        public DataSet GetC02(string userid, string title,string MailType,int C0203)
        {
            try
            {
                // OleDb binds parameters by position, one for each placeholder in order; the
                // sender C0207 is compared with the owner C0201, the account itself.
                string sql = "select * from c02 where C0216=@C0216 and   C0207= C0201 and C0201= @C0201 and C0212=@C0212  and C0215=3 and C0203=@C0203";
                using (System.Data.OleDb.OleDbCommand cmd = new OleDbCommand(sql))
                {
                    cmd.Parameters.Add(new OleDbParameter("@C0216", OleDbType.Integer));
                    // MailType is parsed the same way, so non-numeric text also ends in a logged
                    // error and a null result.
                    cmd.Parameters["@C0216"].Value = int.Parse(MailType);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters["@C0201"].Value = userid;
                    cmd.Parameters.Add(new OleDbParameter("@C0212", OleDbType.VarChar, 80));
                    cmd.Parameters["@C0212"].Value = title;
                    // C0203 is bound as BigInt even though the argument is an int.
                    cmd.Parameters.Add(new OleDbParameter("@C0203", OleDbType.BigInt));
                    cmd.Parameters["@C0203"].Value = C0203;
                    return DBObject.GetDataSet(cmd, "C02");
                }
            }
            catch (Exception err)
            {
                LogManager.Instance.Write(LogLevel.Error, "", 0L, "MessageManager-GetC02", new Exception("GetC02出错了。", err));
            }
            return null;
        }


      

    }
}
