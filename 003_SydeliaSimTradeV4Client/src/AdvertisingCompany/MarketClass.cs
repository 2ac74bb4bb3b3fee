/*
 * Reads product rows (B0401, B0406, B0407) from table B04 into a DataSet table named B04, using
 * connections from DBObject.GetConnection. The list query splices its ORDER BY column and
 * direction into the SQL text, so both pass through SafeColumnName and SafeOrderType first. Values
 * from callers and from the account go in as parameters.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Web;
using System.Web.SessionState;

namespace Sydelia.SimTradeV4.Client.AdvertisingCompany
{
	public class MarketClass
	{
		public MarketClass()
		{
		}

		//获得品名列表
		public DataSet GetProductsList(string c0304, string ColName, string OrderType)
		{
			DataSet ds = new DataSet();
			try
			{
				string strSql = string.Empty;
                // A c0304 of "3" lists every product. A value of "4" keeps rows whose b0404
                // contains "world" or the account's A0426. Any other value leaves strSql empty.
                if (c0304 == "3")
                {
                    strSql = "select B0401,B0406,B0407 from B04 order by " + SafeColumnName(ColName) + " " + SafeOrderType(OrderType);
                }
                else if (c0304 == "4")
                {
                    strSql = "SELECT B0401,B0406,B0407 from b04  where b0404 like '%world%' or b0404 like ? " +
                        " order by " + SafeColumnName(ColName) + " " + SafeOrderType(OrderType);  
                }

				using (OleDbConnection conn = DBObject.GetConnection())
				{
					OleDbCommand com = new OleDbCommand(strSql, conn);
					if (c0304 == "4")
					{
						// OleDb binds parameters by position, so this value fills the single ?
						// placeholder and its name is not matched. An A0426 of "ab" becomes the
						// pattern "%ab%".
						com.Parameters.AddWithValue("@A0426", "%" + ApplicationManager.Instance.Account.A0426 + "%");
					}
					OleDbDataAdapter ada = new OleDbDataAdapter(com);
					ada.Fill(ds, "B04");
					ada.Dispose();
					com.Dispose();
					conn.Dispose();
				}
			}
			catch( Exception ex)
			{
				throw ex;
			}
			return ds;
		}

		//获得品名
		public DataSet GetProductsInfo(string b0401)
		{
			DataSet ds = new DataSet();
			try
			{
				string strSql = string.Empty;
				strSql = "select B0401,B0406,B0407 from B04 where B0401=?";

				using (OleDbConnection conn = DBObject.GetConnection())
				{
					OleDbCommand com = new OleDbCommand(strSql, conn);
					com.Parameters.AddWithValue("@B0401", b0401.Trim());
					OleDbDataAdapter ada = new OleDbDataAdapter(com);
					ada.Fill(ds, "B04");
					ada.Dispose();
					com.Dispose();
					conn.Dispose();
				}
			}
			catch( Exception ex)
			{
				throw ex;
			}
			return ds;
		}

		// 排序字段只允许字母、数字和下划线
		private static string SafeColumnName(string colName)
		{
			if (colName == null || colName.Trim() == "")
			{
				return "B0401";
			}
			// Every character of the trimmed name must be a letter, digit or underscore. "B0406
			// desc" fails on the space and falls back to sorting by B0401.
			foreach (char c in colName.Trim())
			{
				if (!char.IsLetterOrDigit(c) && c != '_')
				{
					return "B0401";
				}
			}
			return colName.Trim();
		}

		// 排序方式只允许 ASC 或 DESC
		private static string SafeOrderType(string orderType)
		{
			// Case and surrounding spaces are ignored, so " desc" gives DESC; null and every other
			// value sort ascending.
			if (orderType != null && orderType.Trim().ToUpper() == "DESC")
			{
				return "DESC";
			}
			return "ASC";
		}
	}
}
