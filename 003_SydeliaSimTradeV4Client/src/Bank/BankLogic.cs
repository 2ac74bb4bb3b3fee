/*
 * Reads bank-related records over OleDb. Each public method opens its own connection from
 * DBObject.GetConnection and runs one select with positional "?" parameters. It returns a new
 * DataSet holding one table named after the source table (A04, M01, A08 or M00). No state is kept
 * between calls, so the methods can run in any order. Failures are caught and rethrown, so the
 * caller sees any database, null-argument or number-format exception.
 */
using System;
using System.Data;
using System.Data.OleDb;
using Sydelia.SimTradeV4.Client;

namespace Sydelia.SimTradeV4.Client.Bank
{
    /// <summary>
    /// 银行用户登录系统，操作类
    /// </summary>
    public class BankLogic
    {

		/// <summary>
		/// 获取银行信息
		/// </summary>
		/// <param name="A0401"></param>
		/// <returns></returns>
		public DataSet GetUserInfo(string A0401)
		{
			DataSet ds=new DataSet();
			try
			{
				// The using block closes the connection whether or not Fill throws.
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					String strSQL="select * from A04 where A0401=?";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					// OleDb binds parameters by position, not by name, so the AddWithValue calls
					// must follow the order of the ? marks. A null A0401 throws here on Trim and
					// is rethrown.
					da.SelectCommand.Parameters.AddWithValue("A0401", A0401.Trim());
					da.Fill(ds,"A04");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		   return ds;
		}

		/// <summary>
		/// 读取信用证信息
		/// </summary>
		/// <param name="M0101"></param>
		/// <returns></returns>
		public DataSet GetHeTongOfUser(string M0101)
		{
			DataSet ds=new DataSet();
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					// Joins each M01 row to the A15 row that matches on three column pairs, so M01
					// rows without a match are dropped. Only M0109 values from 5 inclusive to 60
					// exclusive pass, newest M0112 first, and M0111 comes back as yyyy-MM-dd text.
					String strSQL="select M0101,M0102,format(M0111,'yyyy-MM-dd') as M0111,M0103,M0104,M0107,M0109,M0110,M0108,A1504,M0129,M0135 "+
						" from M01,A15 where M01.M0105=A15.A1501 and M01.M0106=A15.A1502 "+
						" and M01.M0109=A15.A1505 and M0101=? and M0109>=5 and M0109<60 order by M0112 desc";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					da.SelectCommand.Parameters.AddWithValue("M0101", M0101.Trim());
					da.Fill(ds,"M01");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
			return ds;
		}


		/// <summary>
		///  读取信用证信息
		/// </summary>
		/// <param name="M0101"></param>
		/// <param name="M0102"></param>
		/// <returns></returns>
		public DataSet GetHeTongOfUser(string M0101,string M0102)
		{
			DataSet ds=new DataSet();
			// Prefix for the MFace column: with UserUrl "u" and M0159 "p.jpg", the query returns
			// "u/photo/p.jpg".
			string StrPhotoDocPath = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/";
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					// iif/isnull turn a null M0127 into 0 as fM0127. The first ? sits in the
					// select list, before the two in the where clause.
					String strSQL="select iif(isnull(M0127),0,M0127) as fM0127,M0101,M0102,format(M0111,'yyyy-MM-dd') as M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,"+
								" M0129,M0134,M0135,M0139,M0131,M0154,M0159,A1504,?+M0159 as MFace from M01,A15 where M01.M0105=A15.A1501 and M01.M0106=A15.A1502 "+
						" and M01.M0109=A15.A1505 and M0101=? and M0102=? order by M0102";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					// Added first because it fills the first ? in the select list; moving it after
					// M0101 would shift every value by one placeholder.
					da.SelectCommand.Parameters.AddWithValue("MFace", StrPhotoDocPath);
					da.SelectCommand.Parameters.AddWithValue("M0101", M0101.Trim());
					// M0102 is bound as a decimal; a non-numeric string throws FormatException,
					// which is rethrown.
					da.SelectCommand.Parameters.AddWithValue("M0102", decimal.Parse(M0102.Trim()));
					da.Fill(ds,"M01");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		   return ds;
		}
		/// <summary>
		/// 读取信用证，修改版本
		/// </summary>
		/// <param name="M0101"></param>
		/// <param name="M0102"></param>
		/// <returns></returns>
		public DataSet GetHeTongOfUser_1(string M0101,string M0102)
		{
			DataSet ds=new DataSet();
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					// Same M0101/M0102 filter as the two-argument GetHeTongOfUser but without the
					// A15 join, so a row is returned even when no A15 row matches. The A15 and
					// photo columns are left out.
					String strSQL="select M0101,M0102,format(M0111,'yyyy-MM-dd') as M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,"+
						" M0139,M0131,M0154 from M01 where M0101=? and M0102=? order by M0102";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					da.SelectCommand.Parameters.AddWithValue("M0101", M0101.Trim());
					da.SelectCommand.Parameters.AddWithValue("M0102", decimal.Parse(M0102.Trim()));
					da.Fill(ds,"M01");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
			return ds;
		}


		/// <summary>
		/// 读取企业账户信息
		/// </summary>
		/// <param name="A0801"></param>
		/// <returns></returns>
		public DataSet GetA08OfUser(string A0801)
		{
			DataSet ds=new DataSet();
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					// round(A0804-0.005, 2) shifts the amount down half a cent before rounding,
					// e.g. 12.349 becomes 12.344 and then 12.34. Only rows whose A04 row has
					// A0445=1 and an A0803 different from A0425 are returned.
					String strSQL="select A0801,A0802,A0803,round(A0804-0.005, 2) as A08041 from A08,A04 where A0801=A0401 and A0803<>A0425 and A0445=1 and A0801=?";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					// A null A0801 is sent as an empty string instead of throwing on Trim as the
					// other methods do.
					da.SelectCommand.Parameters.AddWithValue("A0801", A0801 == null ? "" : A0801);
					da.Fill(ds,"A08");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		   return ds;
		}

		/// <summary>
		/// 读取单据基本信息
		/// </summary>
		/// <param name="M0001"></param>
		/// <param name="M0022"></param>
		/// <returns></returns>
		public DataSet GetDanJuOfUser(string M0001,string M0022)
		{
			DataSet ds=new DataSet();
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					String strSQL="select M0001,M0002,M0004,M0005,M0006,M0007,M0014,M0010,M0011 from M00 where M0001=? and M0022=? and M0021='Y' order by M0005";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					da.SelectCommand.Parameters.AddWithValue("M0001", M0001.Trim());
					da.SelectCommand.Parameters.AddWithValue("M0022", decimal.Parse(M0022.Trim()));
					da.Fill(ds,"M00");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
			return ds;
		}


		/// <summary>
		///  单据信息
		/// </summary>
		/// <param name="M0001"></param>
		/// <param name="M0022"></param>
		/// <returns></returns>
		public DataSet GetXinYongZhengOfUser(string M0001,string M0022)
		{
			DataSet ds=new DataSet();
			try
			{
				using(OleDbConnection nconn=DBObject.GetConnection())
				{
					// Keeps rows whose M0005 is 30, or 32 when M0014 is 'B'; with no order by,
					// rows come back in no set order.
					String strSQL="select M0002,M0004,M0005,M0007,M0014 from M00 where M0001=? and M0022=? and ( M0005= 30 or (m0005 = 32 and m0014 = 'B'))";
					OleDbDataAdapter da=new OleDbDataAdapter(strSQL,nconn);
					da.SelectCommand.Parameters.AddWithValue("M0001", M0001.Trim());
					da.SelectCommand.Parameters.AddWithValue("M0022", decimal.Parse(M0022.Trim()));
					da.Fill(ds,"M00");
					da.Dispose();
					nconn.Dispose();
				}
			}
			catch(Exception ex)
			{
				throw(ex);
			}
		   return ds;
		}
    }
}
