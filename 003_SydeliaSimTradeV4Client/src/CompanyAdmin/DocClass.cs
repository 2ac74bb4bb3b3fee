/*
 * Queries the local OleDb database for company documents (M00), required document types (A14) and
 * messages (C02). Each method opens its own connection from DBObject. GetC02 pages messages: it
 * calls GetC02Count to check that the page exists and GetC0202 to find the C0202 value where the
 * page starts, then takes the next pagerownum rows at or below that value in descending order. The
 * three C02 queries build the same filters from rw and type, so they must stay in step.
 * GetC02Count and GetC0202 swallow errors and return 0 or an empty string, while the other methods
 * rethrow.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
    public class DocClass
    {
        public DocClass()
        {
        }

        /// <summary>
        /// 获得当前用户的单据信息
        /// </summary>
        /// <param name="selM0001">公司编号</param>
        ///  <param name="selM0022">申报类型编号</param>
        /// <param name="selShowAll">是否显示查封的单据</param>
        /// <returns>用户的单据信息</returns>
        public DataSet GetM00OfUser(string selM0001, string selM0022, string selShowAll, string whrstr)
        {
            // whrstr needs at least two characters: the first becomes docdir and the second docUO.
            // A shorter string makes Substring throw ArgumentOutOfRangeException, which the method
            // rethrows.
            string docdir = whrstr.Substring(0, 1);
            string docUO = whrstr.Substring(1, 1);
            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // OleDb binds parameters by position, so the two Add calls below must follow
                    // the order of @M0001 and @M0022 in this text.
                    string strSql = @"select M0001,M0002,M0004,M0005,M0006,M0007,M0009,M0010,M0011 from M00 where M0001=@M0001 and M0022=@M0022 and M0021='Y'";
                    if (selShowAll == "N")
                    {
                        // With selShowAll "N", rows whose M0005 is 7 or 50 are left out. Any other
                        // value keeps them.
                        strSql = strSql + " and M0005 not in (7,50)";
                    }
                    // Flag pairs: YN adds M0011=1, NY adds M0011=0, and YY adds nothing so both
                    // values are returned. NN, or any pair without a Y, adds 1=2 so no rows come
                    // back.
                    if (docdir == "Y" || docUO == "Y")
                    {
                        if (docdir == "Y" && docUO == "N")
                        {
                            strSql = strSql + " and M0011=1";
                        }
                        if (docdir == "N" && docUO == "Y")
                        {
                            strSql = strSql + " and M0011=0";
                        }
                    }
                    else
                    {
                        strSql = strSql + " and 1=2";
                    }
                    // Rows are returned sorted by M0008 descending.
                    strSql = strSql + " order by M0008 desc";
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarChar, 40));
                    cmd.Parameters.Add(new OleDbParameter("@M0022", OleDbType.BigInt));
                    cmd.Parameters["@M0001"].Value = selM0001;
                    cmd.Parameters["@M0022"].Value = selM0022;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "M00");

                    da.Dispose();
                    cmd.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                // throw ex rethrows the same exception object but resets its stack trace to this
                // point.
                throw ex;
            }

            return ds;
        }

        #region 检查

        public DataSet NeedAddDoc(string selM0001, string selM0022)
        {
            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = @"select A1401,A1402,A1403 from A14 where A1404=0 ";
                    // If no M01 row matches, the subquery yields null and the comparison fails, so
                    // only the A1404=0 rows remain. selM0001 and selM0022 fill @M0101 and @M0102,
                    // in that positional order.
                    strSql += "or A1404=(select M0107 from M01 where M0101=@M0101 and M0102=@M0102) order by A1408";
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@M0101", OleDbType.VarChar, 40));
                    cmd.Parameters.Add(new OleDbParameter("@M0102", OleDbType.BigInt));
                    cmd.Parameters["@M0101"].Value = selM0001;
                    cmd.Parameters["@M0102"].Value = selM0022;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "A14");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        #endregion 检查

        /// <summary>
        /// Returns page pagenum (counting from 1) of pagerownum C02 messages for company selC0201.
        /// type chooses the C0208 filter, and rw the C0215 or C0222 filter.
        /// </summary>
        public DataSet GetC02(string selC0201, int type, int pagenum, int pagerownum, string rw)
        {
            DataSet ds = new DataSet();

            string mySql = "a.C0202,a.C0212,a.C0209,Format(a.C0210,'yyyy/MM/dd HH:mm:ss') As sC0210";
            try
            {
                // beforeRow is the 1-based position of the page's first row in the descending
                // list, e.g. page 3 with 10 rows per page gives (3-1)*10+1 = 21.
                int beforeRow = (pagenum - 1) * pagerownum + 1;
                int MsgCount = GetC02Count(selC0201, type, rw);
                string strSql = "";
                // Non-positive paging values, or a page starting past the last row, produce a 1=2
                // query. The DataSet then gets an empty C02 table with the same columns. Since
                // GetC02Count returns 0 on error, any error there also leads here.
                if (pagenum <= 0 || pagerownum <= 0 || beforeRow > MsgCount)
                {
                    strSql = string.Format("select {0},'' AS M0110 from C02 AS a where 1=2", mySql);
                }
                else
                {
                    // In the example, GetC0202 returns the C0202 of row 21. Taking the top
                    // pagerownum rows at or below it in descending order then yields rows 21 to
                    // 30.
                    string blockC0202 = GetC0202(selC0201, type, beforeRow, rw);
                    if (blockC0202 == "")
                    {
                        strSql = string.Format("select {0},'' AS M0110 from C02 a where 1=2", mySql);
                    }
                    else
                    {
                        // M0110 comes from the joined M01 row only when type is not 1. For type 1
                        // it is an empty string even though the join stays in the query.
                        if (type != 1)
                        {
                            strSql = string.Format("select  top {0} {1},b.M0110 from C02 AS a LEFT JOIN M01 AS b ON (a.C0203=b.M0102) AND (a.C0201=b.M0101) where a.C0228=0 and a.C0201=@C0201 and a.C0202<={2}", pagerownum.ToString(), mySql, blockC0202);
                        }
                        else
                        {
                            strSql = string.Format("select  top {0} {1},'' as M0110 from C02 AS a LEFT JOIN M01 AS b ON (a.C0203=b.M0102) AND (a.C0201=b.M0101) where a.C0228=0 and a.C0201=@C0201 and a.C0202<={2}", pagerownum.ToString(), mySql, blockC0202);
                        }

                        // For type 1 the rw filter is on C0222, otherwise on C0215. NN empties the
                        // result, YN keeps 0, NY keeps 1 and YY keeps both. Any other rw value
                        // adds no filter.
                        if (type != 1)
                        {
                            switch (rw)
                            {
                                case "NN":
                                    strSql = strSql + " and 1=2";
                                    break;

                                case "YN":
                                    strSql = strSql + " and a.C0215=0";
                                    break;

                                case "NY":
                                    strSql = strSql + " and a.C0215=1";
                                    break;

                                case "YY":
                                    strSql = strSql + " and a.C0215 in (0,1)";
                                    break;
                            }
                        }
                        else
                        {
                            switch (rw)
                            {
                                case "NN":
                                    strSql = strSql + " and 1=2";
                                    break;

                                case "YN":
                                    strSql = strSql + " and a.C0222=0";
                                    break;

                                case "NY":
                                    strSql = strSql + " and a.C0222=1";
                                    break;

                                case "YY":
                                    strSql = strSql + " and a.C0222 in (0,1)";
                                    break;
                            }
                        }

                        // type 0 keeps C0208=2, type 1 keeps C0208=3, and type 2 keeps every other
                        // value. Any other type adds no C0208 filter.
                        switch (type)
                        {
                            case 0:
                                strSql = strSql + " and a.C0208=2";
                                break;

                            case 1:
                                strSql = strSql + " and a.C0208=3";
                                break;

                            case 2:
                                // A null C0208 is mapped to 0, so those rows pass the not in test
                                // instead of failing a comparison with null.
                                strSql = strSql + " and iif(isnull(a.C0208),0,C0208) not in (2,3)";
                                break;
                        }

                        // Using the same filters and descending C0202 order as GetC02Count and
                        // GetC0202 keeps the row positions the same across the three queries.
                        strSql = strSql + " order by a.C0202 desc";
                    }
                }
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters["@C0201"].Value = selC0201;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "C02");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        public int GetC02Count(string selC0201, int type, string rw)
        {
            int result = 0;

            try
            {
                DataSet ds = new DataSet();

                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // The count is taken by loading one row per matching message and reading
                    // Rows.Count, not by an aggregate query.
                    string strSql = "select 1 from C02 where C0228=0 and C0201=@C0201";
                    if (type != 1)
                    {
                        switch (rw)
                        {
                            case "NN":
                                strSql = strSql + " and 1=2";
                                break;

                            case "YN":
                                strSql = strSql + " and C0215=0";
                                break;

                            case "NY":
                                strSql = strSql + " and C0215=1";
                                break;

                            case "YY":
                                strSql = strSql + " and C0215 in (0,1)";
                                break;
                        }
                    }
                    else
                    {
                        switch (rw)
                        {
                            case "NN":
                                strSql = strSql + " and 1=2";
                                break;

                            case "YN":
                                strSql = strSql + " and C0222=0";
                                break;

                            case "NY":
                                strSql = strSql + " and C0222=1";
                                break;

                            case "YY":
                                strSql = strSql + " and C0222 in (0,1)";
                                break;
                        }

                    }
                    switch (type)
                    {
                        case 0:
                            strSql = strSql + " and C0208=2";
                            break;

                        case 1:
                            strSql = strSql + " and C0208=3";
                            break;

                        case 2:
                            strSql = strSql + " and iif(isnull(C0208),0,C0208) not in (2,3)";
                            break;
                    }

                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters["@C0201"].Value = selC0201;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "C02");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();

                    result = ds.Tables[0].Rows.Count;
                }
            }
            catch
            {
            }
            // Any error is swallowed and 0 is returned, which GetC02 treats as having no page to
            // show.
            return result;
        }

        public string GetC0202(string selC0201, int type, int RowsID, string rw)
        {
            string result = "";

            try
            {
                DataSet ds = new DataSet();

                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = string.Format("select top {0} C0202 from C02 where C0201=@C0201 and C0228=0", RowsID.ToString());
                    if (type != 1)
                    {
                        switch (rw)
                        {
                            case "NN":
                                strSql = strSql + " and 1=2";
                                break;

                            case "YN":
                                strSql = strSql + " and C0215=0";
                                break;

                            case "NY":
                                strSql = strSql + " and C0215=1";
                                break;

                            case "YY":
                                strSql = strSql + " and C0215 in (0,1)";
                                break;
                        }
                    }
                    else
                    {
                        switch (rw)
                        {
                            case "NN":
                                strSql = strSql + " and 1=2";
                                break;

                            case "YN":
                                strSql = strSql + " and C0222=0";
                                break;

                            case "NY":
                                strSql = strSql + " and C0222=1";
                                break;

                            case "YY":
                                strSql = strSql + " and C0222 in (0,1)";
                                break;
                        }
                    }
                    switch (type)
                    {
                        case 0:
                            strSql = strSql + " and C0208=2";
                            break;

                        case 1:
                            strSql = strSql + " and C0208=3";
                            break;

                        case 2:
                            strSql = strSql + " and iif(isnull(C0208),0,C0208) not in (2,3)";
                            break;
                    }
                    strSql = strSql + " order by C0202 desc";
                    // The inner query keeps the top RowsID values in descending order, and the
                    // outer one picks the smallest of them, i.e. the value at position RowsID.
                    // Example: values 50, 40, 30, 20 with RowsID 3 give 50, 40, 30, so the result
                    // is 30. With fewer rows than RowsID, the result is the smallest value.
                    strSql = "select top 1 C0202 from (" + strSql + ") C02 order by C0202 asc";

                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters["@C0201"].Value = selC0201;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "C02");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();

                    if (ds.Tables.Count > 0)
                    {
                        // If the query returns no row, Rows[0] throws and the empty catch makes
                        // the method return "", which GetC02 turns into an empty page.
                        result = ds.Tables[0].Rows[0]["C0202"].ToString();
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        /// <summary>
        /// 消息详细信息
        /// </summary>
        /// <param name="selC0201">公司编号</param>
        /// <param name="selC0202">消息编号</param>
        /// <returns></returns>
        public DataSet MessageInfo(string selC0201, string selC0202)
        {
            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string mySql = "a.C0201,a.C0202,a.C0209,Format(a.C0210,'yyyy/MM/dd HH:mm:ss') As sC0210,a.C0212,a.C0213,b.M0110,iif(isnull(a.C0217),0,C0217) as sC0217";
                    // The LEFT JOIN keeps the message even without a matching M01 row, in which
                    // case M0110 is null. A null C0217 is returned as 0 in sC0217.
                    string strSql = string.Format("select {0} FROM C02 AS a LEFT JOIN M01 AS b ON (a.C0203=b.M0102) AND (a.C0201=b.M0101) where a.C0201=@C0201 and a.C0202=@C0202", mySql);
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters.Add(new OleDbParameter("@C0202", OleDbType.Integer));
                    cmd.Parameters["@C0201"].Value = selC0201;
                    cmd.Parameters["@C0202"].Value = selC0202;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "C02");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// 获取消息调查的状态
        /// </summary>
        /// <param name="selC0201">公司编号</param>
        /// <param name="selC0202">消息编号</param>
        /// <returns></returns>
        public int GetC0216(string selC0201, string selC0202)
        {
            int retValue = 0;

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = string.Format("select C0216 FROM C02 where C0201=@C0201 and C0202=@C0202");
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters.Add(new OleDbParameter("@C0202", OleDbType.Integer));
                    cmd.Parameters["@C0201"].Value = selC0201;
                    cmd.Parameters["@C0202"].Value = selC0202;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    DataTable dt = new DataTable();

                    da.Fill(dt);

                    // Only the first row is read. If no message matches, Rows[0] throws and the
                    // exception reaches the caller, and a null C0216 makes Convert.ToInt32 throw
                    // as well.
                    retValue = Convert.ToInt32(dt.Rows[0]["C0216"]);

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return retValue;
        }

        /// <summary>
        /// 询问消息详细信息
        /// </summary>
        /// <param name="selC0201">公司编号</param>
        /// <param name="selC0202">消息编号</param>
        /// <returns></returns>
        public DataSet MessageInfoOfSurvey(string selC0201, string selC0202)
        {
            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // Reads C02 alone, without the M01 join, and adds C0203 and C0222, with null
                    // C0217 and C0222 returned as 0.
                    string mySql = "C0201,C0202,C0203,C0209,Format(C0210,'yyyy/MM/dd HH:mm:ss') As sC0210,C0212,C0213,iif(isnull(C0217),0,C0217) as sC0217,iif(isnull(C0222),0,C0222) as sC0222";
                    string strSql = string.Format("select {0} FROM C02  where C0201=@C0201 and C0202=@C0202", mySql);
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.Add(new OleDbParameter("@C0201", OleDbType.VarChar, 40));
                    cmd.Parameters.Add(new OleDbParameter("@C0202", OleDbType.Integer));
                    cmd.Parameters["@C0201"].Value = selC0201;
                    cmd.Parameters["@C0202"].Value = selC0202;

                    OleDbDataAdapter da = new OleDbDataAdapter(cmd);
                    da.Fill(ds, "C02");

                    da.Dispose();
                    cmd.Dispose();

                    conn.Dispose();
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
