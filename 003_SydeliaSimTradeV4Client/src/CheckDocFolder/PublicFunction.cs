/*
 * Runs the database and XML lookups used when checking trade documents. Each database method opens
 * its own OleDb connection from DBObject.GetConnection and runs one query with positional
 * parameters against a table such as M00, M01, A04, A08, B04, B05, B06 or X07, then returns a
 * string, number, DataSet or document. Stored documents sit in M00 column M0018 as UTF-8 bytes and
 * are selected by M0001, M0022 and a type value M0005; several helpers decode them to text. The
 * contract helpers parse the type 7 document and look up its M0803 item codes in B04, one query
 * per code. The class has no fields, so calls share no state and can come in any order. Many
 * methods rethrow errors, while others return a default instead, and the existence checks return
 * "0" for found and "1" for not found.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Data.OleDb;
using System.Windows.Forms;
using System.Data;
using System.Xml;

namespace Sydelia.SimTradeV4.Client.CheckDocFolder
{
    /// <summary>
    /// 公共函数类
    /// </summary>
    public class PublicFunction
    {
        /// <summary>
        /// There is no state to set up; each method gets a fresh connection, so nothing carries
        /// over between calls on the same instance.
        /// </summary>
        public PublicFunction()
        {
        }

        /// <summary>
        /// 得到业务数据编号
        /// </summary>
        /// <param name="M0001">企业编号</param>
        /// <param name="M0002">企业业务流水号</param>
        /// <returns></returns>
        public string GetBusinessNo(string M0001, string M0002)
        {
            // Returned unchanged when no M00 row matches, so "0" means not found; a matching row
            // whose M0022 is null gives "" because DBNull.ToString() is empty.
            string sReturnValue = "0";
            DataSet ds = new DataSet();
            try
            {
                // OleDb fills each ? by position from the Parameters collection in the order of
                // the Add calls and ignores the names, so the Add calls must follow the order of
                // the placeholders in the SQL; the same rule holds for every query in this class.
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select M0022 from M00 where M0001=? and M0002=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    // M0002 arrives as a string but is bound as BigInt; the provider converts it
                    // when the command runs, so a non-numeric value fails at that point and
                    // reaches the caller through the rethrow.
                    dbCmd.Parameters.Add("@M0002", OleDbType.BigInt).Value = M0002;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    // The result table is named M01 although the query reads M00; only the lookup
                    // just below depends on that name.
                    dataAdapter.Fill(ds, "M01");
                    if (ds.Tables["M01"].Rows.Count > 0)
                    {
                        // If several M00 rows share the same M0001 and M0002, only the first one
                        // returned is used.
                        sReturnValue = ds.Tables["M01"].Rows[0]["M0022"].ToString();

                    }
                    // The using block disposes the connection even when Fill throws, so these
                    // explicit Dispose and Close calls only run on the success path.
                    dbCmd.Dispose();
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                // Any provider or conversion error is rethrown, so the caller sees the failure
                // rather than the "0" default.
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 得到单证通过率
        /// </summary>
        /// <returns>相应user单证通过率</returns>
        public double GetDocPassRate(string A1401)
        {
            // 50 is the fallback: it is returned when no A14 row matches, or when A1407 cannot be
            // parsed as a double.
            double sPassRate = 50d;
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select A1407 from A14 where A1401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询

                    // A1401 is a string bound as TinyInt, so it must convert to the provider's
                    // tiny integer type; a value that does not convert fails when the query runs
                    // and is rethrown.
                    dbCmd.Parameters.Add("@A1401", OleDbType.TinyInt).Value = A1401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "A14");

                    if (ds.Tables["A14"].Rows.Count > 0)
                    {
                        try
                        {
                            // double.Parse uses the current culture; text that does not parse, or
                            // a null column (which becomes ""), falls into the empty catch and
                            // keeps the 50 default. Example: A1407 stored as 85 gives 85.0.
                            sPassRate = double.Parse(ds.Tables["A14"].Rows[0]["A1407"].ToString());
                        }
                        catch
                        {
                        }
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sPassRate;
        }

        /// <summary>
        /// 判断企业中户角色，若为企业中户则M0107为非零整数分别对应企业所担当的角色；若M0107=0则为管理员；若为空则是非企业中户。
        /// </summary>
        /// <param name="M0101">企业编码</param>
        /// <param name="M0102">中户号</param>
        /// <returns></returns>
        public string GetUserRole(string M0101, string M0102)
        {
            // Stays "0" when no M01 row matches; a matching row with a null M0107 gives "" through
            // DBNull.ToString().
            string sValue = "0";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select M0107 from M01 where M0101=? and M0102=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@M0101", OleDbType.VarChar, 40).Value = M0101;
                    // M0102 is bound as BigInt from a string; a non-numeric value fails when the
                    // command runs and is rethrown.
                    dbCmd.Parameters.Add("@M0102", OleDbType.BigInt).Value = M0102;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M01");
                    if (ds.Tables["M01"].Rows.Count > 0)
                    {
                        sValue = ds.Tables["M01"].Rows[0]["M0107"].ToString();
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 得到User基本信息表数据集
        /// </summary>
        /// <returns></returns>
        public DataSet GetBusinessData(string M0101, string M0102)
        {
            // After Fill the set always holds a table named M01, possibly with no rows, so a
            // caller should test Rows.Count rather than whether the table exists.
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // All M01 columns are returned; which columns these are depends on the table
                    // definition, not on this code.
                    string strSql = "select * from M01 where M0101=? and M0102=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@M0101", OleDbType.VarChar, 40).Value = M0101;
                    dbCmd.Parameters.Add("@M0102", OleDbType.BigInt).Value = M0102;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M01");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 得到xmlDoc中需要的节点
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="nodename"></param>
        /// <returns></returns>
        public string GetXmlNode(System.Xml.XmlDocument doc, string nodename)
        {
            // Returned as "" when doc, its root, the M00 child or the named child is missing: each
            // missing step raises a NullReferenceException that the empty catch absorbs.
            string strValue = "";
            try
            {
                XmlNode root = doc.DocumentElement;
                // SelectSingleNode("M00") looks only at the root's direct children, and nodename
                // is then an XPath evaluated relative to that M00 element, so "M0004" finds
                // root/M00/M0004; only the first match is read.
                XmlNode M00Node = root.SelectSingleNode("M00");
                XmlNode M0018Node = M00Node.SelectSingleNode(nodename);
                // InnerText joins the text of all descendants, so a node with child elements
                // yields their text run together, without markup.
                strValue = M0018Node.InnerText;
            }
            catch
            {
            }
            return strValue;
        }

        /// <summary>
        /// 判断合同号是否存在 1：不存在 0:存在
        /// </summary>
        /// <param name="M0001">企业编号</param>
        /// <param name="M0004">合同号</param>
        /// <param name="M0022">业务数据编号</param>
        /// <returns></returns>
        public string IsExistsContract(string M0001, string M0004, string M0022)
        {
            // The result reads inverted compared with a boolean: "1" means no other record holds
            // this contract number, "0" means there is a clash.
            string sReturnValue = "0";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0022<>? leaves out the record being checked, so a record does not clash
                    // with itself. Example: records 100 and 200 both hold contract C1 for the same
                    // M0001; checking C1 for 100 finds 200 and returns "0", while checking a
                    // number only 100 holds returns "1".
                    string strSql = "select 1 from M00 where M0001=? and M0004=? and M0022<>?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0004", OleDbType.VarChar, 40).Value = M0004;
                    // M0022 is bound as BigInt from a string; a non-numeric value fails when the
                    // query runs and is rethrown.
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count == 0)
                    {
                        sReturnValue = "1";
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 该币制已经存在 1：不存在 0:存在
        /// </summary>
        /// <param name="A0801"></param>
        /// <param name="A0803"></param>
        /// <returns></returns>
        public string IsExistsUserCurrencies(string A0801, string A0803)
        {
            // Same convention as IsExistsContract: "1" when A08 has no row for this A0801 and
            // A0803 pair, "0" when at least one exists.
            string sReturnValue = "0";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select 1 from A08 where A0801=? and A0803=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@A0801", OleDbType.VarChar, 40).Value = A0801;
                    dbCmd.Parameters.Add("@A0803", OleDbType.VarChar, 20).Value = A0803;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "A08");
                    if (ds.Tables["A08"].Rows.Count == 0)
                    {
                        sReturnValue = "1";
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 判断国别、港口是否存在；0：存在 1：不存在
        /// </summary>
        /// <param name="National"></param>
        /// <param name="Port"></param>
        /// <returns></returns>
        public string IsExistsNationalPort(string sType, string National, string Port)
        {
            // Starts at "1" (not found) and stays so for any sType other than "1" or "2", which
            // never reach the database.
            string sReturnValue = "1";
            DataSet ds = new DataSet();
            if (sType == "1" || sType == "2")
            {
                try
                {
                    using (OleDbConnection dbConn = DBObject.GetConnection())
                    {
                        dbConn.Open();
                        string strSql = "select 1 from B05";
                        // "1" checks the pair against B0504 and B0503, "2" against B0507 and
                        // B0506; in both cases National fills the first ? and Port the second, so
                        // each WHERE clause must keep that column order to match the Add calls.
                        if (sType == "1")
                        {
                            strSql = strSql + " where B0504=? and B0503=?";
                        }
                        else
                        {
                            strSql = strSql + " where B0507=? and B0506=?";
                        }
                        OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                        dbCmd.Parameters.Add("@National", OleDbType.VarChar, 80).Value = National;
                        dbCmd.Parameters.Add("@Port", OleDbType.VarChar, 40).Value = Port;
                        OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                        dataAdapter.Fill(ds, "B05");
                        // Any number of matching rows, one or more, yields "0".
                        if (ds.Tables["B05"].Rows.Count > 0)
                        {
                            sReturnValue = "0";
                        }
                        dbConn.Close();
                    }
                }
                catch (Exception e)
                {
                    throw e;
                }
            }
            return sReturnValue;
        }

        /// <summary>
        /// 判断B0501是否存在；0：存在 1：不存在
        /// </summary>
        /// <returns></returns>
        public string IsExistsB0501(string sType, string B0501)
        {
            // Unlike IsExistsNationalPort, every sType value reaches the database.
            string sReturnValue = "1";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // The join keeps only B05 rows whose B0502 matches an A04 row's A0401, and the
                    // trailing space lets the appended "and ..." clause follow directly.
                    string strSql = "select 1 from B05 a,A04 b where a.B0502=b.A0401 and a.B0501=? ";

                    // "1" requires the joined A04 row to have A0402=11; any other value, null or
                    // "2" included, uses A0402=12. These constants are written into the SQL text,
                    // so B0501 is the only bound value.
                    if (sType == "1")
                    {
                        strSql = strSql + "and b.A0402=11";
                    }
                    else
                    {
                        strSql = strSql + "and b.A0402=12";
                    }

                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@B0501", OleDbType.VarChar, 80).Value = B0501;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B05");
                    if (ds.Tables["B05"].Rows.Count > 0)
                    {
                        sReturnValue = "0";
                    }
                    dbConn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// Returns every B04 column for one product code in a table named B04; the table is empty
        /// when the code is unknown, and errors are rethrown.
        /// </summary>
        public DataSet GetProductInfo(string ProductNo)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select * from B04 where B0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询

                    dbCmd.Parameters.Add("@B0401", OleDbType.VarChar, 40).Value = ProductNo;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 得到B04表中所有的商品信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetProductInfo()
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // Only the code and name columns, sorted by B0401, with no parameters; the
                    // result covers every row of B04.
                    string strSql = "select  B0401,B0407 from B04  order by B0401 ";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// Returns all B02 columns for one B0201 value in a table named B02, empty when nothing
        /// matches.
        /// </summary>
        public DataSet GetB02Info(string B0201)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select * from B02 where B0201=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询

                    dbCmd.Parameters.Add("@B0201", OleDbType.VarChar, 20).Value = B0201;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B02");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 根据商品编码查得商品名称
        /// </summary>
        /// <param name="B0401"></param>
        /// <returns></returns>
        public string GetB0407(string B0401)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0407 from B04 where B0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0401", OleDbType.VarChar, 20).Value = B0401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    // Rows[0] is read without a row check, so an unknown code raises
                    // IndexOutOfRangeException, which is rethrown; inside GetXmlB0407Str that
                    // exception ends the loop.
                    sReturnValue = ds.Tables["B04"].Rows[0]["B0407"].ToString();
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据商品编码查得全称
        /// </summary>
        /// <param name="B0401"></param>
        /// <returns></returns>
        public string GetB0418(string B0401)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0418 from B04 where B0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0401", OleDbType.VarChar, 20).Value = B0401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    // Same no-row behaviour as GetB0407: an unknown code throws, and
                    // GetHeTongB0418 passes the exception on to its caller.
                    sReturnValue = ds.Tables["B04"].Rows[0]["B0418"].ToString();
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据Message的xml获取B0407字符串
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public string GetXmlB0407Str(System.Xml.XmlDocument doc)
        {
            // Collects the B0407 value of each M0803 element in document order.
            string strReturnValue = "";
            string strTemp = "";
            try
            {
                XmlNode root = doc.DocumentElement;
                //提运单中业务编号
                XmlNodeList TranListNode = root.SelectNodes("//M0803");
                // "//M0803" searches the whole document at any depth, not only under M00.
                for (int i = 0; i < TranListNode.Count; i++)
                {
                    System.Xml.XmlElement curElement = (System.Xml.XmlElement)TranListNode[i];
                    string M0803 = curElement.InnerText.Trim();
                    strTemp = GetB0407(M0803);
                    // A value is joined with a single space unless the result so far is empty, so
                    // an empty first name lets the second start the string. Example: codes P1 and
                    // P2 named "Tea" and "Rice" give "Tea Rice"; if P1's name is empty the result
                    // is "Rice".
                    if (strReturnValue.Equals(""))
                    {
                        strReturnValue = strTemp;
                    }
                    else
                    {
                        strReturnValue = strReturnValue + " " + strTemp;
                    }
                }
            }
            catch
            {
            }
            // When GetB0407 throws for a code missing from B04, or doc has no root, the empty
            // catch keeps whatever names were joined before the failure, so the result can be
            // partial.
            return strReturnValue;
        }

        /// <summary>
        /// 设置节点数据
        /// </summary>
        /// <param name="id"></param>
        /// <param name="msg"></param>
        /// <param name="answer"></param>
        /// <returns></returns>
        public string SetXmlNode(string id, string msg, string answer)
        {
            string strNode = "";
            try
            {
                // id and msg go into element content without escaping, so they must already be
                // valid XML text; answer sits in a CDATA section and may hold markup, but not the
                // sequence "]]>", which closes the section. Example: ("3", "Bad date", "a<b")
                // gives <i><type>error</type><id>3</id><msg>Bad
                // date</msg><asw><![CDATA[a<b]]></asw></i>.
                strNode = string.Format("<i><type>error</type><id>{0}</id><msg>{1}</msg><asw><![CDATA[{2}]]></asw></i>", id, msg, answer);
            }
            catch
            {
            }
            return strNode;
        }

        public string GetMsgStr(string X0101, string X0102)
        {
            // Stays empty when X01 has no row for the X0101 and X0102 pair; otherwise X0103 of the
            // first match.
            string strMsg = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select X0103 from X01 where X0101=? and X0102=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@X0101", OleDbType.VarChar, 10).Value = X0101;
                    dbCmd.Parameters.Add("@X0102", OleDbType.VarChar, 10).Value = X0102;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "X01");
                    if (ds.Tables["X01"].Rows.Count > 0)
                    {
                        strMsg = ds.Tables["X01"].Rows[0]["X0103"].ToString();
                    }
                    dbConn.Close();
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return strMsg;
        }

        /// <summary>
        /// 得到企业信息的数据集
        /// </summary>
        /// <returns></returns>
        public DataSet GetCompanyInfo(string A0401)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // All A04 columns for one A0401 value, in a table named A04 that is empty when
                    // nothing matches.
                    string strSql = "select * from A04 where A0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@A0401", OleDbType.VarChar, 40).Value = A0401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "A04");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 得到合同的xml
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public string GetContractInfo(string M0001, string M0022)
        {
            // Stays "" when no M00 row has M0005 = 7 for this M0001 and M0022; a caller passing
            // that to XmlDocument.LoadXml gets an XmlException, since an empty string has no root
            // element.
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=7";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        // M0018 holds the document as bytes; the cast throws InvalidCastException
                        // if the column is null, and that exception is rethrown.
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        // Decoded as UTF-8; a leading byte order mark stays in the text as the
                        // character U+FEFF.
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 得到合同B0418
        /// </summary>
        /// <returns></returns>
        public string GetHeTongB0418(string M0001, string M0022)
        {
            string strReturnValue = "";
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // No try block here: an empty or malformed contract text makes LoadXml throw, and the
            // exception reaches the caller.
            doc.LoadXml(GetContractInfo(M0001, M0022));
            XmlNode root = doc.DocumentElement;
            // Every M0803 element in the contract is selected, but only the first is used.
            XmlNodeList M0803Node = root.SelectNodes("//M0803");
            if (M0803Node.Count > 0)
            {
                System.Xml.XmlElement xmlM0803Node = (System.Xml.XmlElement)M0803Node[0];
                string strM0803 = xmlM0803Node.InnerText.Trim();
                // GetB0418 throws when the code has no B04 row, so an item code missing from B04
                // also ends in an exception for the caller.
                strReturnValue = GetB0418(strM0803);
            } else {
                strReturnValue = "";
            }
            return strReturnValue;
        }

        /// <summary>
        /// 根据编号得到叶子编号
        /// </summary>
        /// <returns></returns>
        public string GetM30(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // Same steps as GetContractInfo with M0005 = 30: the M0018 bytes of the first
                    // match decoded as UTF-8, or "" when none.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=30";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到hscode
        /// </summary>
        /// <returns></returns>
        public string GetM16(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 16 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=16";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到只保存的hscode
        /// </summary>
        /// <returns></returns>
        public string GetM68(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 68 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=68";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到明细表数据
        /// </summary>
        /// <returns></returns>
        public string GetDoc(string M0001, string M0022, int M0005)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // General form of the fixed-type lookups: the type is bound instead of written
                    // into the SQL, so GetDoc(m0001, m0022, 7) returns the same text as
                    // GetContractInfo(m0001, m0022). The int M0005 is bound as BigInt.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    dbCmd.Parameters.Add("@M0005", OleDbType.BigInt).Value = M0005;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到M31数据
        /// </summary>
        /// <returns></returns>
        public string GetM31(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 31 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=31";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到M32数据
        /// </summary>
        /// <returns></returns>
        public int GetM32Tot(string M0001, string M0022)
        {
            // count(*) always returns exactly one row, so Rows[0][0] exists even when nothing
            // matches, and the result is then 0.
            int sValue = 0;
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select count(*) from M00 where M0001=? and M0022=? and M0005=32";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;

                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    // Example: three M00 rows with M0005 = 32 for this pair give the text "3",
                    // parsed to 3.
                    sValue = int.Parse(ds.Tables["M00"].Rows[0][0].ToString());
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到M00数据集
        /// </summary>
        /// <returns></returns>
        public void GetM00(string M0001, int M0005, string M0022, ref DataSet ds)
        {
            // Fills the caller's DataSet instead of returning one, so ds must not be null; if it
            // already holds a table named M00, the rows are added to that table (or merged, if it
            // has a primary key), so two calls with the same set accumulate rows.
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // Placeholder order here is M0001, M0005, M0022, unlike the M0001, M0022,
                    // M0005 order used elsewhere, so the Add calls below follow this order.
                    string strSql = "select * from M00 where M0001=? and M0005=? and M0022=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    // M0005 is an int bound as TinyInt, so it must fit the provider's tiny integer
                    // type.
                    dbCmd.Parameters.Add("@M0005", OleDbType.TinyInt).Value = M0005;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    // There is no explicit Close; the end of the using block disposes the
                    // connection.
                    dataAdapter.Fill(ds, "M00");
                }

            }
            catch (Exception e)
            {
                throw e;
            }
        }

        /// <summary>
        /// 根据编号得到AWB数据
        /// </summary>
        /// <returns></returns>
        public string GetM19No(string M0001, string M0022)
        {
            DataSet ds = new DataSet();
            string sValue = "";
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // Reads all columns but returns only M0004 of the first M00 row with M0005 =
                    // 19, or "" when none.
                    string strSql = "select * from M00 where M0001=? and M0005=19 and M0022=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    // ds starts empty, so Tables[0] is the M00 table filled just above.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sValue = ds.Tables[0].Rows[0]["M0004"].ToString();
                    }
                    else
                    {
                        sValue = "";
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 读取每行格子最大显示数
        /// </summary>
        /// <param name="B1009"></param>
        /// <returns></returns>
        public float GetB1004(int B1009)
        {
            DataSet ds = new DataSet();
            // 0 is returned when no B10 row has this B1009.
            float value = 0;
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B1004 from B10 where B1009=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);
                    dbCmd.Parameters.Add("@B1009", OleDbType.Integer).Value = B1009;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B10");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        // float.Parse follows the current culture; a null B1004 becomes "" and
                        // throws FormatException, which is rethrown. Example: B1004 stored as 12
                        // gives 12f.
                        value = float.Parse(ds.Tables[0].Rows[0]["B1004"].ToString());
                    }
                    else
                    {
                        value = 0;
                    }
                }
            }
            catch (Exception e)
            {
                throw e;
            }
            return value;
        }

        /// <summary>
        /// 读取唛头
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public string GetDocMNo(string M0001, string M0022, int type)
        {
            DataSet ds = new DataSet();
            string sValue = "";
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // type is an int written into the SQL text, while M0001 and M0022 stay bound,
                    // so there are two placeholders and the Add calls fill them in order. Example:
                    // type 19 gives the same query and result as GetM19No.
                    string strSql = "select * from M00 where M0001=? and M0005=" + type + " and M0022=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sValue = ds.Tables[0].Rows[0]["M0004"].ToString();
                    }
                    else
                    {
                        sValue = "";
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到M05数据
        /// </summary>
        /// <returns></returns>
        public string GetM05(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 5 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=5";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 得到合同提运单号M0803
        /// </summary>
        /// <returns></returns>
        public string GetHeTongPRNo(string M0001, string M0022)
        {
            string strReturnValue = "";
            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            // As in GetHeTongB0418, LoadXml is not guarded, so a missing type 7 document (empty
            // text) throws XmlException to the caller.
            doc.LoadXml(GetContractInfo(M0001, M0022));
            XmlNode root = doc.DocumentElement;
            XmlNodeList M0803Node = root.SelectNodes("//M0803");
            if (M0803Node.Count > 0)
            {
                System.Xml.XmlElement xmlM0803Node = (System.Xml.XmlElement)M0803Node[0];
                // Returns the first M0803 text trimmed, with no B04 lookup; "" when the contract
                // has no M0803 element.
                strReturnValue = xmlM0803Node.InnerText.Trim();
            }
            return strReturnValue;
        }

        /// <summary>
        /// 根据type得到M0018中的内容
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <param name="Type"></param>
        /// <returns></returns>
        public XmlDocument GetM0018ByType(string M0001, string M0022, string Type)
        {
            // Returned empty, with no DocumentElement, when no row matches or when anything fails;
            // a caller must test DocumentElement for null, since no exception comes back.
            XmlDocument xmlM0018 = new XmlDocument();
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    // Type is a string bound as BigInt; a non-numeric value fails when the query
                    // runs and ends in the logging catch below.
                    dbCmd.Parameters.Add("@M0005", OleDbType.BigInt).Value = Type;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        // Tables[0] and Tables["M00"] are the same table here, since ds starts
                        // empty.
                        byte[] buf = (byte[])ds.Tables[0].Rows[0]["M0018"];
                        string sXml = System.Text.Encoding.UTF8.GetString(buf);
                        // Text that is not well-formed XML throws XmlException here, which the
                        // catch logs rather than passes on.
                        xmlM0018.LoadXml(sXml);
                    }
                    dataAdapter.Dispose();
                    dbConn.Dispose();
                }

            }
            catch (Exception ex)
            {
                //记录错误日志
                Sydelia.Logger.LogManager.Instance.Write(Sydelia.Logger.LogLevel.Fatal, ex);
            }
            return xmlM0018;
        }

        /// <summary>
        /// 得到币制A0802
        /// </summary>
        /// <returns></returns>
        public string GetA0802(string A0801, string A0803)
        {
            DataSet ds = new DataSet();
            string sValue = "";
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select A0802 from A08 where A0801=? and A0803=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@A0801", OleDbType.VarChar, 40).Value = A0801;
                    dbCmd.Parameters.Add("@A0803", OleDbType.VarChar, 20).Value = A0803;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "A08");
                    // Returns A0802 of the first A08 row for the A0801 and A0803 pair, "" when
                    // none; IsExistsUserCurrencies runs the same filter as an existence test.
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        sValue = ds.Tables[0].Rows[0]["A0802"].ToString();
                    }
                    else
                    {
                        sValue = "";
                    }
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 得到银行的信息
        /// </summary>
        /// <returns></returns>
        public DataSet GetYHInfo(string A0426)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // A0402 = 8 is fixed in the SQL, so only A04 rows with that value and a
                    // matching A0426 are returned, in a table named A04.
                    string strSql = "select * from A04 where A0402=8 and A0426=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@A0426", OleDbType.VarChar, 40).Value = A0426;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "A04");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 得到X07
        /// </summary>
        /// <returns></returns>
        public DataSet GetX07(string X070102)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // isnull turns a null part into "", so the parameter must equal X0701 and
                    // X0702 written back to back. Example: X0701 = "AB" and X0702 = "12" match
                    // "AB12"; X0701 = "AB" with X0702 null matches "AB".
                    string strSql = "select * from X07 where isnull(X0701,'')+isnull(X0702,'')=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@X070102", OleDbType.VarChar, 40).Value = X070102;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "X07");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 得到不重复X0713种类大小
        /// </summary>
        /// <returns></returns>
        public int GetdistinctX0713(string X070102)
        {
            // 0 is also the result of any failure, because the catch below is empty, so a caller
            // cannot tell an error from a count of zero.
            int iValue = 0;
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // The input is a comma-separated list whose values may be in single quotes; a
                    // bad quote makes SplitValueList throw FormatException, and a null input
                    // throws on its Length, both ending in the empty catch with 0.
                    List<string> values = SplitValueList(X070102);
                    // One ? is made per value, so the IN list and the parameters added below have
                    // the same length; an empty input gives "in ()", which is not valid SQL, and
                    // the failure yields 0.
                    string strSql = "select distinct(X0713) from X07 where isnull(X0701,'')+isnull(X0702,'') in (" + BuildPlaceholders(values.Count) + ")";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    // Parameters are added in list order so the n-th value fills the n-th ?; their
                    // names play no part in binding.
                    for (int i = 0; i < values.Count; i++)
                    {
                        dbCmd.Parameters.Add("@X070102_" + i, OleDbType.VarChar).Value = values[i];
                    }
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "X07");
                    // Each distinct X0713 value, null counted once, is one row, so the row count
                    // is the number of different values. Example: matching rows with X0713 of A, A
                    // and B give 2.
                    iValue = ds.Tables[0].Rows.Count;
                    dbConn.Close();
                }
            }
            catch
            {
            }
            return iValue;
        }

        /// <summary>
        /// 得到不重复B0403种类大小
        /// </summary>
        /// <returns></returns>
        public int GetdistinctB0403(string B0401)
        {
            int iValue = 0;
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    List<string> values = SplitValueList(B0401);
                    // Same list handling as GetdistinctX0713, matched on B0401 directly. Example:
                    // "'P1','P2','P3'" with B0403 values U, U and V gives 2; a code not in B04
                    // adds nothing, and repeated codes count once.
                    string strSql = "select distinct(B0403) from B04 where B0401 in (" + BuildPlaceholders(values.Count) + ")";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    for (int i = 0; i < values.Count; i++)
                    {
                        dbCmd.Parameters.Add("@B0401_" + i, OleDbType.VarChar).Value = values[i];
                    }
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    iValue = ds.Tables[0].Rows.Count;
                    dbConn.Close();
                }
            }
            catch
            {
            }
            return iValue;
        }

        /// <summary>
        /// 把逗号分隔的值列表（可带单引号）拆分为各个值
        /// </summary>
        private static List<string> SplitValueList(string list)
        {
            // Parses left to right with a single index: each pass of the outer loop skips leading
            // spaces, reads one value, then steps over the comma after it.
            List<string> values = new List<string>();
            int i = 0;
            // Example: "'a''b', c ,'d'" gives a'b, c and d. An empty string gives no values and a
            // trailing comma adds none, while ",," between values or a string of only spaces each
            // add one empty value.
            while (i < list.Length)
            {
                while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
                StringBuilder sb = new StringBuilder();
                // A value that starts with a quote runs to its closing quote; spaces outside the
                // quotes are dropped, spaces inside are kept.
                if (i < list.Length && list[i] == '\'')
                {
                    i++;
                    while (true)
                    {
                        // An opening quote with no closing quote before the end of the text is a
                        // format error.
                        if (i >= list.Length) throw new FormatException();
                        if (list[i] == '\'')
                        {
                            // Two quotes in a row inside a quoted value stand for one literal
                            // quote, as in SQL string literals, so 'it''s' yields it's.
                            if (i + 1 < list.Length && list[i + 1] == '\'') { sb.Append('\''); i += 2; continue; }
                            i++;
                            break;
                        }
                        sb.Append(list[i++]);
                    }
                    while (i < list.Length && char.IsWhiteSpace(list[i])) i++;
                    // After the closing quote only spaces may come before the comma or the end of
                    // the text; input such as 'a'b raises FormatException.
                    if (i < list.Length && list[i] != ',') throw new FormatException();
                    values.Add(sb.ToString());
                }
                else
                {
                    while (i < list.Length && list[i] != ',') sb.Append(list[i++]);
                    // An unquoted value runs up to the next comma and is trimmed; any quote inside
                    // it is kept as an ordinary character, so a'b stays a'b.
                    values.Add(sb.ToString().Trim());
                }
                // Steps over the comma that ended the value; at the end of the text this moves i
                // past the length and ends the loop.
                i++;
            }
            return values;
        }

        /// <summary>
        /// 生成指定个数的参数占位符
        /// </summary>
        private static string BuildPlaceholders(int count)
        {
            // Example: count 3 gives "?,?,?", count 0 gives "", and a negative count throws when
            // the array is created.
            string[] marks = new string[count];
            for (int i = 0; i < count; i++) marks[i] = "?";
            return string.Join(",", marks);
        }

        /// <summary>
        /// 得到合同B0414
        /// </summary>
        /// <returns></returns>
        public string GetHeTongB0414(string M0001, string M0022)
        {
            // Stays "" when the contract has no M0803 element, or when the first step fails,
            // because the catch below is empty; a missing type 7 document makes LoadXml throw and
            // gives "".
            string strReturnValue = "";
            try
            {
                string strCode = "";
                string strTemp = "";
                System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
                doc.LoadXml(GetContractInfo(M0001, M0022));
                XmlNode root = doc.DocumentElement;
                XmlNodeList M0803Node = root.SelectNodes("//M0803");
                if (M0803Node.Count > 0)
                {
                    for (int i = 0; i < M0803Node.Count; i++)
                    {
                        System.Xml.XmlElement xmlM0803Node = (System.Xml.XmlElement)M0803Node[i];
                        string strM0803 = xmlM0803Node.InnerText.Trim();
                        // The first code's value is the reference; each later code is compared
                        // with it ignoring case and outer spaces, and any difference sets the
                        // literal "件", which stays because a later match never resets it. Example:
                        // "PCS" and " pcs" keep "PCS"; "PCS" and "SET" give "件".
                        if (i == 0)
                        {
                            // GetB0414 throws for an unknown code; the loop then stops and the
                            // value set before the failure is returned, so a failure on the first
                            // code leaves "" while a failure later keeps the first code's value or
                            // "件".
                            strCode = GetB0414(strM0803);
                            strReturnValue = strCode.Trim();
                        }
                        else
                        {
                            strTemp = GetB0414(strM0803);
                            if (strTemp.ToLower().Trim() != strCode.ToLower().Trim())
                            {
                                strReturnValue = "件";
                            }
                        }
                    }
                }
                else
                {
                    strTemp = "";
                }
            }
            catch
            {
            }
            return strReturnValue;
        }

        /// <summary>
        /// 根据B0401，获取B0414
        /// </summary>
        /// <param name="B0401"></param>
        /// <returns></returns>
        public string GetB0414(string B0401)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // The value comes from column B0412C; an unknown code makes Rows[0] throw, and
                    // the exception is rethrown.
                    string strSql = "select B0412C from B04 where B0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0401", OleDbType.VarChar, 20).Value = B0401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    sReturnValue = ds.Tables["B04"].Rows[0]["B0412C"].ToString();
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据业务数据编号，获取B0617
        /// </summary>
        /// <param name="B0601"></param>
        /// <returns></returns>
        public string GetB0617(string B0601)
        {
            // The three B06 lookups that follow swallow every error, so "" can mean no matching
            // row, a null column or a failed query alike.
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0617 from B06 where B0601=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0601", OleDbType.VarChar, 20).Value = B0601;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B06");
                    sReturnValue = ds.Tables["B06"].Rows[0]["B0617"].ToString();
                    dbConn.Close();
                }

            }
            catch
            {
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据业务数据编号，获取B0602
        /// </summary>
        /// <param name="B0601"></param>
        /// <returns></returns>
        public string GetB0602(string B0601)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0602 from B06 where B0601=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0601", OleDbType.VarChar, 20).Value = B0601;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B06");
                    // Unlike GetB0617 and GetB0609, this value is trimmed before it is returned.
                    sReturnValue = ds.Tables["B06"].Rows[0]["B0602"].ToString().Trim();
                    dbConn.Close();
                }

            }
            catch
            {
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据企业业务流水号，获取B0609
        /// </summary>
        /// <param name="B0601"></param>
        /// <returns></returns>
        public string GetB0609(string B0601)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0609 from B06 where B0601=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0601", OleDbType.VarChar, 20).Value = B0601;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B06");
                    sReturnValue = ds.Tables["B06"].Rows[0]["B0609"].ToString();
                    dbConn.Close();
                }

            }
            catch
            {
            }
            return sReturnValue;
        }

        /// <summary>
        /// 根据编号得到M26数据
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public string GetM26(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 26 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=26";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据编号得到M92数据
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public string GetM92(string M0001, string M0022)
        {
            string sValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // M0005 = 92 form of the same M0018 lookup, "" when no row matches.
                    string strSql = "select M0018 from M00 where M0001=? and M0022=? and M0005=92";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0001", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0022", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M00");
                    if (ds.Tables["M00"].Rows.Count > 0)
                    {
                        byte[] buf = (byte[])ds.Tables["M00"].Rows[0]["M0018"];
                        sValue = System.Text.Encoding.UTF8.GetString(buf);
                    }
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sValue;
        }

        /// <summary>
        /// 根据业务数据编号，获取B05
        /// </summary>
        /// <param name="B0501"></param>
        /// <returns></returns>
        public DataSet GetB05(string B0501)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // All B05 columns for one B0501 value in a table named B05, empty when
                    // unknown; IsExistsB0501 tests the same key but also needs a joined A04 row.
                    string strSql = "select * from B05 where B0501=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0501", OleDbType.VarChar, 80).Value = B0501;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B05");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }

        /// <summary>
        /// 根据Message的xml获取B0406字符串
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public string GetXmlB0406Str(System.Xml.XmlDocument doc)
        {
            string strReturnValue = "";
            string strTemp = "";
            try
            {
                XmlNode root = doc.DocumentElement;
                //提运单中业务编号
                XmlNodeList TranListNode = root.SelectNodes("//M0803");
                // Same walk as GetXmlB0407Str, but GetB0406 supplies each value and they are
                // joined with ";" instead of a space. Example: two items with units "KG" and "PCS"
                // give "KG;PCS".
                for (int i = 0; i < TranListNode.Count; i++)
                {
                    System.Xml.XmlElement curElement = (System.Xml.XmlElement)TranListNode[i];
                    // InnerXml keeps entity escapes, so a code containing "&" arrives as "&amp;".
                    // GetXmlB0407Str reads InnerText instead.
                    string M0803 = curElement.InnerXml.Trim();
                    strTemp = GetB0406(M0803);
                    if (strReturnValue.Equals(""))
                    {
                        strReturnValue = strTemp;
                    }
                    else
                    {
                        strReturnValue = strReturnValue + ";" + strTemp;
                    }
                }
            }
            catch
            {
            }
            // A code missing from B04 makes GetB0406 throw; the empty catch then returns only the
            // values joined before it.
            return strReturnValue;
        }

        /// <summary>
        /// 根据商品编码查得计量单位
        /// </summary>
        /// <param name="B0401"></param>
        /// <returns></returns>
        public string GetB0406(string B0401)
        {
            string sReturnValue = "";
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    string strSql = "select B0406 from B04 where B0401=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@B0401", OleDbType.VarChar, 20).Value = B0401;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "B04");
                    // No row check, as in GetB0407: an unknown code throws, and the exception is
                    // rethrown.
                    sReturnValue = ds.Tables["B04"].Rows[0]["B0406"].ToString();
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return sReturnValue;
        }

        /// <summary>
        /// 得到user基本信息
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public DataSet GetUserM02(string M0001, string M0022)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection dbConn = DBObject.GetConnection())
                {
                    dbConn.Open();
                    // The parameter names follow M00 columns but filter M02: M0001 is bound to
                    // M0201 and M0022 to M0202, in that order.
                    string strSql = "select * from M02 where M0201=? and M0202=?";
                    OleDbCommand dbCmd = new OleDbCommand(strSql, dbConn);//参数化查询
                    dbCmd.Parameters.Add("@M0201", OleDbType.VarChar, 40).Value = M0001;
                    dbCmd.Parameters.Add("@M0202", OleDbType.BigInt).Value = M0022;
                    OleDbDataAdapter dataAdapter = new OleDbDataAdapter(dbCmd);
                    dataAdapter.Fill(ds, "M02");
                    dbConn.Close();
                }

            }
            catch (Exception e)
            {
                throw e;
            }
            return ds;
        }
    }
}
