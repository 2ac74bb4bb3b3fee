/*
 * Provides a paging query method that fills a DataSet table named "C02" through an OleDb command
 * on a connection from DBObject, returns the DataSet, and rethrows any database error to the
 * caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.PagingSelect
{
	/// <summary>
	/// PagingSelect 的摘要说明。
	/// </summary>
	public class PagingSelectClass
	{
		public PagingSelectClass()
		{
		}

        /// <summary>
        /// 分页查询函数。
        /// </summary>
        /// <param name="TableName">含查询条件的源表(SQL语句)</param>
        /// <param name="WhereStr">查询条件</param>
        /// <param name="OrderStr">表主键字段名，注，逗号分隔的多个主键不支持</param>
        /// <param name="OrderType">排序类型，1asc，0desc</param>
        /// <param name="i">开始记录标</param>
        /// <param name="j">结束记录标</param>
        /// <returns>DataSet</returns>
        public DataSet PagingSelect(string TableName, string WhereStr, string OrderStr, string OrderType, int i, int j)
        {
            // Created outside the try, so the same instance is returned after the connection has
            // been released.
            DataSet ds = new DataSet();
            try
            {
                // The using block disposes the connection even when Fill throws.
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    string str ="";
                    OleDbCommand ddada = new OleDbCommand(str, myconnection);
                    ddada.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    ddada.Parameters["@C0201"].Value = "";
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(ddada);
                    // Fill opens the closed connection itself and closes it again afterwards,
                    // which is why no Open call appears here.
                    myOleDbAdapter.Fill(ds, "C02");
                    myOleDbAdapter.Dispose();
                    ddada.Dispose();

                    myconnection.Dispose();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return ds;
        }

    }
}
