/*
 * Provides data-access helpers that read and write the A04, M01, A11, C02 and M00 tables through
 * OLE DB. Each method opens its own connection from DBObject.GetConnection and returns a DataSet,
 * an int or a string. Keys are bound as parameters, most string inputs are trimmed and numeric
 * keys go through int.Parse, so a null or non-numeric argument raises an exception that is
 * rethrown to the caller. Several queries put a URL prefix from ApplicationManager settings into
 * the SQL so that picture columns come back as full paths. No state is kept between calls: AddM01
 * and ModifyM01 write rows, and GetA0408 pulls one value out of XML stored in M00.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Globalization;
using System.Text;
using Sydelia.SimTradeV4.Client;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
    public class CompanyLogic
    {
        public CompanyLogic()
        {
        }
        /// <summary>
        /// 取得企业信息
        /// </summary>
        /// <param name="A0401"></param>
        /// <returns></returns>
        public DataSet GetCompanyInfo(string A0401)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    // Returns every A04 column for the key in table "A04". An unknown key gives an
                    // empty table rather than an error. The parameter is declared VarChar of size
                    // 40, and A0401 is bound without trimming.
                    string sqlstr = "select * from A04 where A0401=@A0401";
                    OleDbCommand cmd = new OleDbCommand(sqlstr, conn);
                    cmd.Parameters.Add(new OleDbParameter("@A0401", System.Data.OleDb.OleDbType.VarChar, 40));
                    cmd.Parameters["@A0401"].Value = A0401;
                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(dataSet, "A04");
                    conn.Close();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// Inserts one M01 row from string inputs. M0102 and M0107 must parse as integers, M0111 is
        /// parsed with the invariant culture, M0112 must match yyyy-MM-dd HH:mm:ss:fff exactly, and
        /// a null M0113 is stored as an empty string. Any parse or database failure is rethrown.
        /// </summary>
        public int AddM01(string M0101, string M0102, string M0103, string M0104,
             string M0107, string M0111, string M0112, string M0113)
        {
            int res = 0;
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand();
                    // M0105, M0106 and M0109 are written as 0 and M0108 as a fixed literal, so
                    // callers supply only the other eight columns.
                    string sqlstr = "insert into M01(M0101,M0102,M0103,M0104,M0105,M0106,M0107,M0108,M0109,M0111,M0112,M0113)"
                                + "values(@M0101,@M0102,@M0103,@M0104,0,0,@M0107,'NNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNNN',0,@M0111,@M0112,@M0113)";

                    // Parameters are added in the same order as their placeholders in the VALUES
                    // list. OLE DB binds by position, so reordering these Add calls would put
                    // values into the wrong columns.
                    cmd.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    cmd.Parameters["@M0101"].Value = M0101.Trim();
                    cmd.Parameters.Add(new OleDbParameter("@M0102", System.Data.OleDb.OleDbType.Integer));
                    cmd.Parameters["@M0102"].Value = int.Parse(M0102.Trim());
                    cmd.Parameters.Add(new OleDbParameter("@M0103", System.Data.OleDb.OleDbType.VarChar));
                    cmd.Parameters["@M0103"].Value = M0103.Trim();
                    cmd.Parameters.Add(new OleDbParameter("@M0104", System.Data.OleDb.OleDbType.VarChar));
                    cmd.Parameters["@M0104"].Value = M0104.Trim();
                    cmd.Parameters.Add(new OleDbParameter("@M0107", System.Data.OleDb.OleDbType.Integer));
                    cmd.Parameters["@M0107"].Value = int.Parse(M0107.Trim());
                    cmd.Parameters.Add(new OleDbParameter("@M0111", System.Data.OleDb.OleDbType.Date));
                    cmd.Parameters["@M0111"].Value = System.DateTime.Parse(M0111.Trim(), CultureInfo.InvariantCulture);
                    cmd.Parameters.Add(new OleDbParameter("@M0112", System.Data.OleDb.OleDbType.Date));
                    // The format needs a colon before the milliseconds, so an input with a dot
                    // there throws FormatException. The null provider means the current culture is
                    // used.
                    cmd.Parameters["@M0112"].Value = System.DateTime.ParseExact(M0112.Trim(), "yyyy-MM-dd HH:mm:ss:fff", null);
                    cmd.Parameters.Add(new OleDbParameter("@M0113", System.Data.OleDb.OleDbType.LongVarChar));
                    cmd.Parameters["@M0113"].Value = M0113 ?? "";

                    cmd.CommandText = sqlstr;
                    cmd.Connection = conn;
                    cmd.ExecuteNonQuery();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }
        /// <summary>
        /// Updates M0112 and M0113 of the M01 row keyed by M0101 and M0102. M0112 uses the same
        /// exact date format as AddM01, and no error is raised when no row matches.
        /// </summary>
        public int ModifyM01(string M0101, string M0102, string M0112, string M0113)
        {
            int res = 0;
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    OleDbCommand cmd = new OleDbCommand();
                    string sqlstr = "update M01 set M0112=@M0112,M0113=@M0113 where M0101=@M0101" +
                                    " and M0102=@M0102";
                    // Parameters are added in SET-then-WHERE order to match the placeholder
                    // positions in sqlstr, which positional OLE DB binding depends on.
                    cmd.Parameters.Add(new OleDbParameter("@M0112", System.Data.OleDb.OleDbType.Date));
                    cmd.Parameters["@M0112"].Value = System.DateTime.ParseExact(M0112.Trim(), "yyyy-MM-dd HH:mm:ss:fff", null);
                    cmd.Parameters.Add(new OleDbParameter("@M0113", System.Data.OleDb.OleDbType.LongVarChar, 2000));
                    cmd.Parameters["@M0113"].Value = M0113;
                    cmd.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    cmd.Parameters["@M0101"].Value = M0101.Trim();
                    cmd.Parameters.Add(new OleDbParameter("@M0102", System.Data.OleDb.OleDbType.Integer));
                    cmd.Parameters["@M0102"].Value = int.Parse(M0102.Trim());
                    cmd.CommandText = sqlstr;
                    cmd.Connection = conn;
                    cmd.ExecuteNonQuery();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return res;
        }
        /// <summary>
        /// Returns selected M01 columns for one M0101/M0102 pair in table "M01". It also returns
        /// MFace, which is M0159 prefixed with UserUrl + "/photo/".
        /// </summary>
        public DataSet GetM01OfUser(string M0101, string M0102)
        {
            DataSet dataSet = new DataSet();
            string serverpath = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "select M0103,M0104,M0107,M0111,M0113,M0108,M0105,M0106,M0130,M0131,M0110,M0139,'" + serverpath + "'+M0159 as MFace from M01 where M0101=@M0101 and M0102=@M0102";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0101"].Value = M0101.Trim();
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0102", System.Data.OleDb.OleDbType.Integer));
                    // int.Parse accepts surrounding whitespace by default, so M0102 works
                    // untrimmed here. A non-numeric value throws.
                    da.SelectCommand.Parameters["@M0102"].Value = int.Parse(M0102);
                    da.Fill(dataSet, "M01");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// Lists the M01 rows of one M0101, choosing an M0109 band by flag and either a sort order
        /// or an M0104 filter by type. Each row gets MFace, built from UserUrl as in GetM01OfUser.
        /// </summary>
        public DataSet GetM01OfUser_01(string M0101, string flag, string type, string svalue)
        {
            DataSet dataSet = new DataSet();
            string serverpath = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "";
                    bool byType = false;
                    // flag "1" keeps M0109 = 0, "2" keeps 0 < M0109 < 5, "3" keeps 5 <= M0109 < 60
                    // and joins A15 to add A1504, "4" keeps M0109 = 60, and any other flag keeps
                    // every row of the M0101. Branches "3", "4" and the default also return M0110.
                    if (flag == "1")
                    {
                        sqlstr = "select M0101,M0102,M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0108,M0113,M0139,'" + serverpath + "'+M0159 as MFace from M01 where M0101=@M0101 and M0109=0";
                    }
                    else if (flag == "2")
                    {
                        sqlstr = "select M0101,M0102,M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0108,M0113,M0139,'" + serverpath + "'+M0159 as MFace from M01 where M0101=@M0101 and M0109>0 and M0109<5";
                    }
                    else if (flag == "3")
                    {
                        // The left outer join keeps M01 rows that have no matching A15 row; A1504
                        // is null for those rows.
                        sqlstr = "select M0101,M0102,M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,M0113,M0139,'" + serverpath + "'+M0159 as MFace,A1504  from M01 left outer join A15 on  M01.M0105=A15.A1501 and M01.M0106=A15.A1502 and M01.M0109=A15.A1505  where  M0101=@M0101 and M0109>=5 and M0109<60";
                    }
                    else if (flag == "4")
                    {
                        sqlstr = "select M0101,M0102,M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,M0113,M0139,'" + serverpath + "'+M0159 as MFace from M01 where M0101=@M0101 and M0109=60";
                    }
                    else
                    {
                        sqlstr = "select M0101,M0102,M0111,M0103,M0104,M0105,M0106,M0107,M0109,M0110,M0108,M0113,M0139,'" + serverpath + "'+M0159 as MFace from M01 where M0101=@M0101";
                    }
                    // type "0" and "" both sort by M0112 newest first, and "1" sorts by M0104 and
                    // then M0112. Any other value, null included, is matched against M0104.
                    // Example: flag "4" with type "X" yields ...M0109=60 and M0104=@M0104 order by
                    // M0112 desc, with @M0104 bound to "X".
                    if (type == "0")
                    {
                        sqlstr = sqlstr + " order by M0112 desc";
                    }
                    else if (type == "1")
                    {
                        sqlstr = sqlstr + " order by M0104 asc,M0112 desc";
                    }
                    else if (type == "")
                    {
                        sqlstr = sqlstr + " order by M0112 desc";
                    }
                    else 
                    {
                        sqlstr = sqlstr + " and M0104=@M0104 order by M0112 desc";
                        byType = true;
                    }
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0101"].Value = M0101.Trim();
                    // @M0101 is added before @M0104 because @M0101 appears first in every query
                    // string. The second parameter exists only when the M0104 filter was appended.
                    if (byType)
                    {
                        da.SelectCommand.Parameters.Add(new OleDbParameter("@M0104", System.Data.OleDb.OleDbType.VarChar));
                        da.SelectCommand.Parameters["@M0104"].Value = type ?? "";
                    }
                    da.Fill(dataSet, "M01");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// Returns the distinct M0104 values of one M0101 in table "M01", narrowed by flag: "1"
        /// keeps M0109 = 0, "2" keeps 0 &lt; M0109 &lt;= 5, "3" keeps 5 &lt; M0109 &lt; 60, "4"
        /// keeps M0109 = 60, and anything else applies no M0109 filter.
        /// </summary>
        public DataSet GetM01OfUser_02(string M0101, string flag)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "";
                    if (flag == "1")
                    {
                        sqlstr = "select distinct M0104 from M01 where M0101=@M0101 and M0109=0";
                    }
                    else if (flag == "2")
                    {
                        sqlstr = "select distinct M0104 from M01 where M0101=@M0101 and M0109>0 and M0109<=5";
                    }
                    else if (flag == "3")
                    {
                        sqlstr = "select distinct M0104 from M01 where M0101=@M0101 and M0109>5 and M0109<60";
                    }
                    else if (flag == "4")
                    {
                        sqlstr = "select distinct M0104 from M01 where M0101=@M0101 and M0109=60";
                    }
                    else
                    {
                        sqlstr = "select distinct M0104 from M01 where M0101=@M0101";
                    }

                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0101"].Value = M0101.Trim();
                    da.Fill(dataSet, "M01");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// 取得产品信息
        /// </summary>
        /// <param name="A1101"></param>
        /// <returns></returns>
        public DataSet GetA11OfUser(string A1101)
        {
            string serverpath = "";
            // IsPublicVersion 0 picks the PIPAPath product folder and a name ending in _01_01.jpg;
            // any other value picks the CompanyUrl folder and a name ending in S.jpg. For example,
            // with 0 and an A1102 of P1, A1102Pic is PIPAPath/files/Products/P1_01_01.jpg.
            int z = ApplicationManager.Instance.CommonSettings.IsPublicVersion;
            if (z == 0)
            {
                serverpath = ApplicationManager.Instance.CommonSettings.PIPAPath + "/files/Products/";
            }
            else
            {
                serverpath = ApplicationManager.Instance.CommonSettings.CompanyUrl + "/14/images/b04/";
            }
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "";
                    // Both queries return every A11 column, ordered by A1102 and then by A1110R
                    // from highest to lowest.
                    if (z == 0)
                    {
                        sqlstr = "select *,'" + serverpath + "'+A1102+'_01_01.jpg' as A1102Pic from A11 where A1101=@A1101 order by A1102,A1110R desc";
                    }
                    else
                    {
                        sqlstr = "select *,'" + serverpath + "'+A1102+'S.jpg' as A1102Pic from A11 where A1101=@A1101 order by A1102,A1110R desc";
                    }
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@A1101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@A1101"].Value = A1101.Trim();
                    da.Fill(dataSet, "A11");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// 取得客户信息
        /// </summary>
        /// <param name="C0201"></param>
        /// <param name="C0203"></param>
        /// <returns></returns>
        public DataSet GetC02OfUser(string C0201, string C0203)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // Only rows with C0228 = 0 are returned, newest C0202 first. C0203 must parse
                    // as an integer.
                    string sqlstr = "select C0201,C0202,C0215,C0217,C0210,C0216,C0207,C0209,C0204,C0206,C0212 from C02 where C0201=@C0201 and C0203=@C0203 and C0228=0  order by C0202 desc";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@C0201", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@C0201"].Value = C0201.Trim();
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@C0203", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@C0203"].Value = int.Parse(C0203.Trim());
                    da.Fill(dataSet, "C02");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// Narrows the same C0228 = 0 filter to one C0202 and returns a smaller column set. All
        /// three keys are trimmed, and the two numeric ones are parsed, so a non-numeric C0203 or
        /// C0202 throws.
        /// </summary>
        public DataSet GetC02OfUser(string C0201, string C0203, string C0202)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "select C0216,C0217,C0212,C0213,C0215 from C02 where C0201=@C0201 and C0203=@C0203 and C0202=@C0202 and C0228=0";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@C0201", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@C0201"].Value = C0201.Trim();
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@C0203", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@C0203"].Value = int.Parse(C0203.Trim());
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@C0202", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@C0202"].Value = int.Parse(C0202.Trim());
                    da.Fill(dataSet, "C02");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }
        /// <summary>
        /// 取得合同
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public DataSet GetHeTongOfUser(string M0001, string M0022)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // Only M00 rows with M0005 = 7 are returned for the M0001/M0022 pair, and
                    // M0022 must parse as an integer.
                    string sqlstr = "select M0002,M0004,M0005,M0011,M0014,M0023,M0024,M0025,M0026 from M00 where M0001=@M0001 and M0005=7 and M0022=@M0022";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0001", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0001"].Value = M0001.Trim();
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0022", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@M0022"].Value = int.Parse(M0022);
                    da.Fill(dataSet, "M00");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }

        /// <summary>
        /// 取得 A04 表记录
        /// </summary>
        /// <param name="A0401"></param>
        /// <returns></returns>
        public DataSet GetA04User(string A0401)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "select A0403,A0418,A0411,A0407,A0422,A0413,A0404,A0438,A0439 from A04 where A0401=@A0401";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@A0401", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@A0401"].Value = A0401 ?? "";
                    // Fill without a table name puts the rows in a table named "Table", so callers
                    // read Tables[0] rather than "A04". A null A0401 is bound as an empty string.
                    da.Fill(dataSet);
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }

        /// <summary>
        /// 取得 M01 记录
        /// </summary>
        /// <param name="A0401"></param>
        /// <param name="M0107"></param>
        /// <returns></returns>
        public DataSet GetM01(string A0401,string M0107)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string sqlstr = "";                   
                    // Both branches keep only rows with M0109 above 5. M0107 "2" caps M0109 at 43,
                    // and any other value caps it at 48. The int.Parse below throws on a
                    // non-numeric M0107.
                    if (M0107 == "2")
                    {
                        sqlstr = "select  * from M01 where  M0101=@M0101 and M0107=@M0107 and M0109 > 5  and M0109<=43";
                    }
                    else
                    {
                        sqlstr = "select  *  from M01 where  M0101=@M0101 and M0107=@M0107 and M0109 > 5 and M0109<=48";
                    }
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0101"].Value = A0401 ?? "";
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0107", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@M0107"].Value = int.Parse(M0107);
                    da.Fill(dataSet, "M01");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }

        /// <summary>
        /// 根据M0102 取得 M01 记录
        /// </summary>
        /// <param name="M0101"></param>
        /// <param name="M0102"></param>
        /// <returns></returns>
        public DataSet GetM01ByM0102(string M0101,string M0102)
        {
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // Returns every M01 column for one M0101/M0102 pair. M0101 is bound untrimmed,
                    // with null turned into an empty string.
                    string sqlstr = "select * from M01  where M0101=@M0101 and M0102=@M0102";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0101", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0101"].Value = M0101 ?? "";
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0102", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@M0102"].Value = int.Parse(M0102);
                    da.Fill(dataSet, "M01");
                    da.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dataSet;
        }

        /// <summary>
        /// 取得退税证明书
        /// </summary>
        /// <param name="M0101"></param>
        /// <param name="M0102"></param>
        /// <param name="M0107"></param>
        /// <returns></returns>
        public string GetA0408(string M0101, string M0102, string M0107)
        {
            string sl = "";
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // Reads M0018 of the M00 row with M0005 = 7, matching M0101 against M0001 and
                    // M0102 against M0022.
                    string sqlstr = "select M0018 from M00  where M0001=@M0001 and M0022=@M0022 and M0005=7";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr,conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0001", System.Data.OleDb.OleDbType.VarChar));
                    da.SelectCommand.Parameters["@M0001"].Value = M0101 ?? "";
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@M0022", System.Data.OleDb.OleDbType.Integer));
                    da.SelectCommand.Parameters["@M0022"].Value = int.Parse(M0102);
                    da.Fill(dataSet,"M00");
                    da.Dispose();
                    conn.Dispose();
                    // With no matching row the method returns an empty string; with several rows,
                    // only the first is read.
                    if (dataSet.Tables[0].Rows.Count > 0)
                    {
                        // M0018 is cast to a byte array and decoded as UTF-8 XML. A null column
                        // value makes the cast throw and malformed XML makes LoadXml throw, and
                        // both are rethrown.
                        byte[] bytes = (byte[])dataSet.Tables[0].Rows[0]["M0018"];
                        string xmlstr = System.Text.Encoding.UTF8.GetString(bytes);
                        System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                        doc.LoadXml(xmlstr);
                        System.Xml.XmlNode node;
                        // M0107 "2" reads ROOT/M00/M0709 and any other value reads ROOT/M00/M0707.
                        // A missing node leaves the result empty.
                        if (M0107 == "2")
                        {
                            node = doc.SelectSingleNode("//ROOT/M00/M0709");

                        }
                        else
                        {
                            node = doc.SelectSingleNode("//ROOT/M00/M0707");
                        }
                        if (node != null)
                        {
                            sl = node.InnerText;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return sl;
        }
    }
}
