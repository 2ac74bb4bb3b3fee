/*
 * Reads rows from an OLE DB database into a new DataSet per call: a user record, order ticket rows
 * joined to A15, C02 tickets for given parties and count, and a check for an M00 code. Each method
 * opens its own connection from DBObject.GetConnection, binds its arguments to the positional ?
 * markers, fills one named table and returns the DataSet. No state is shared between calls, and
 * any database error is thrown on to the caller.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.BusinessDialog
{
    public class ForBusinessClass
    {
        /// <summary>
        /// 根据用户编号查询用户信息
        /// </summary>
        public System.Data.DataSet GetUserInfo(string A0401)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {

                using (OleDbConnection cn = DBObject.GetConnection())
                {
                    // OLE DB binds parameters by position, not by name, so the AddWithValue calls
                    // must follow the order of the ? markers.
                    string str_sql = "select * from A04 where A0401=?";
                    OleDbDataAdapter da = new OleDbDataAdapter(str_sql, cn);
                    // Trim is called on the argument, so a null user number throws before the
                    // query runs and reaches the caller through the catch below.
                    da.SelectCommand.Parameters.AddWithValue("A0401", A0401.Trim());
                    da.Fill(ds, "A04");
                    da.Dispose();
                    cn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            return ds;
        }
        /// <summary>
        /// 根据编号和序号查询某订单票据信息。
        /// </summary>
        public System.Data.DataSet GetBusinessOfUser(string M0101, string M0102)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                using (OleDbConnection cn = DBObject.GetConnection())
                {
                    // iif(isnull(...)) turns a missing M0127 into 0 under the alias fM0127, and
                    // format returns M0111 as a yyyy-MM-dd string. The three equalities make an
                    // inner join, so an M01 row with no matching A15 row is left out.
                    string str_sql = @"select iif(isnull(M0127),0,M0127) as fM0127,M0101,M0102,format(M0111,'yyyy-MM-dd') as M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,M0139,M0131,M0154,M0159,A1504,M0129 from M01,A15 where M01.M0105=A15.A1501 and M01.M0106=A15.A1502 and M01.M0109=A15.A1505 and M0101=? and M0102=? order by M0102";

                    OleDbDataAdapter da = new OleDbDataAdapter(str_sql, cn);
                    da.SelectCommand.Parameters.AddWithValue("M0101", M0101.Trim());
                    da.SelectCommand.Parameters.AddWithValue("M0102", M0102.Trim());
                    da.Fill(ds, "M01");
                    da.Dispose();
                    cn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            return ds;
        }

        /// <summary>
        /// 根据票据贸易双方和票据张数查询票据是否已创建。
        /// </summary>
        public System.Data.DataSet GetC02User(string C0201, string C0203, string C0216)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {

                using (OleDbConnection cn = DBObject.GetConnection())
                {
                    string str_sql = "select * from C02 where C0201=? and C0203=? and C0216=?";

                    OleDbDataAdapter da = new OleDbDataAdapter(str_sql, cn);
                    da.SelectCommand.Parameters.AddWithValue("C0201", C0201.Trim());
                    da.SelectCommand.Parameters.AddWithValue("C0203", C0203.Trim());
                    da.SelectCommand.Parameters.AddWithValue("C0216", C0216.Trim());
                    da.Fill(ds, "C02");
                    da.Dispose();
                    cn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            return ds;
        }
        /// <summary>
        /// 判断汇票代码是否存在
        /// </summary>
        public System.Data.DataSet IsExistsDoc(string M0101, string M0102, string M0005)
        {
            System.Data.DataSet ds = new System.Data.DataSet();
            try
            {
                using (OleDbConnection cn = DBObject.GetConnection())
                {
                    // Only the constant 1 is selected, so the M00 table has one row per match and
                    // is empty when the code does not exist.
                    string str_sql = @"select 1 from M00 where M0001=? and M0022=? and M0005=?";
                    OleDbDataAdapter da = new OleDbDataAdapter(str_sql, cn);
                    // Here null arguments become empty strings instead of throwing. M0101 and
                    // M0102 are matched against M0001 and M0022.
                    da.SelectCommand.Parameters.AddWithValue("M0001", M0101 ?? string.Empty);
                    da.SelectCommand.Parameters.AddWithValue("M0022", M0102 ?? string.Empty);
                    da.SelectCommand.Parameters.AddWithValue("M0005", M0005 ?? string.Empty);
                    da.Fill(ds, "M00");
                    da.Dispose();
                    cn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;

            }
            return ds;
        }
    }
}
