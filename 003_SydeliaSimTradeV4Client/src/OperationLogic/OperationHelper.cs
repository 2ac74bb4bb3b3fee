/*
 * Static helpers that look up rows in an OLE DB database through DBObject connections, read
 * contract XML, and DES-encrypt or decrypt strings as hex text. Most lookups open a connection,
 * bind values to positional '?' placeholders, fill a DataSet and read its first row. A missing row
 * therefore shows up as an exception, which each method rethrows, logs, or turns into a default
 * value. ReadString chains GetM01OfM0102 and GetA1505 to map a sequence number to a 1-based
 * character position in a flag string. ConfigDatabaseInfo fills process-wide static fields from
 * one comma-separated string. Encode and Decode must be given the same key, and they use only its
 * first eight characters.
 */
using System;
using System.IO;
using System.Xml;
using System.Data;
using System.Data.OleDb;
using System.Collections;
using Microsoft.Win32;
using System.Text;
using System.Xml.XPath;
using System.Security.Cryptography;
using System.Globalization;

using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.BusinessDialog;
using Sydelia.SimTradeV4.Client.CheckDocFolder;

namespace Sydelia.SimTradeV4.Client.OperationLogic
{
    /// <summary>
    /// Has only static members, so the four string fields below are shared by every caller in the
    /// process.
    /// </summary>
    public class OperationHelper
    {
        /// <summary>
        /// Scans every M08 element anywhere in the document and returns the first one whose M0803
        /// child text equals productNo exactly, with case and surrounding spaces counted. Returns
        /// null when none match. An M08 with no M0803 child makes SelectSingleNode return null, so
        /// the InnerText read throws; the catch logs it and returns null, which ends the search at
        /// that node.
        /// </summary>
        public static XmlNode GetProductNode(XmlDocument docM07, string productNo)
        {
            try
            {
                XmlNodeList nodeList = docM07.SelectNodes("//M08");
                foreach (XmlNode node in nodeList)
                {
                    if (node.SelectSingleNode("M0803").InnerText.Equals(productNo))
                    {
                        return node;
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
                return null;
            }
        }

        /// <summary>
        /// Written only by ConfigDatabaseInfo in this class. They keep whatever value was last
        /// assigned until the next call.
        /// </summary>
        public static string DataBaseName;
        public static string CountryName;
        public static string TeamName;
        public static string UILanguage;

        /// <summary>
        /// Example: "db1,CN,T1" sets DataBaseName "db1", CountryName "CN" and TeamName "T1".
        /// "db1,CN" has two parts, so country and team become empty. "db1" has no comma, so only
        /// DataBaseName changes and the other two keep their earlier values. Four or more parts
        /// also empty country and team.
        /// </summary>
        public static void ConfigDatabaseInfo(string info)
        {
            // A comma at index 0 fails this test, so ",a,b" is stored whole as DataBaseName.
            if (info.IndexOf(',') > 0)
            {
                string[] infoArray = info.Split(new char[] { ',' });
                OperationHelper.DataBaseName = infoArray[0];
                if (infoArray.Length == 3)
                {
                    OperationHelper.CountryName = infoArray[1];
                    OperationHelper.TeamName = infoArray[2];
                }
                else
                {
                    OperationHelper.CountryName = String.Empty;
                    OperationHelper.TeamName = String.Empty;
                }
            }
            else
            {
                OperationHelper.DataBaseName = info;
            }
        }
        
        /// <summary>
        /// 根据客户账号和合同号返回合同信息字符串
        /// </summary>
        /// <param name="account"></param>
        /// <param name="operationNo"></param>
        /// <returns></returns>
        public static string GetOperationInfoByContract(string account, int operationNo)
        {
            ForBusinessClass forBusiness = new ForBusinessClass();
            // The operation number is passed as text, and the whole DataSet is returned serialized
            // by GetXml.
            DataSet dsTable = forBusiness.GetBusinessOfUser(account, operationNo.ToString());
            return dsTable.GetXml();
        }

        public static string ReadString(OperationData.OperationDataByDirect data, int i)
        {
            // The data's M0101 and its OperationNo as text pick the contract whose flag layout is
            // used, and position i is then read from the data's M0108 string.
            return ReadString(data.M0101, data.OperationNo.ToString(), data.M0108, i);
        }

        /// <summary>
        /// 获得内容标识表M01
        /// </summary>
        /// <param name="m0101">客户账号</param>
        /// <param name="m0102">合同流水号</param>
        /// <returns>M01表</returns>
        public static M01 GetM01(string m0101, int m0102)
        {
            // Returns null after logging when no row matches. Otherwise it returns an object
            // filled from the first row; any database or parse error is rethrown to the caller.
            M01 m01 = new M01();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    // OLE DB binds parameters by position, so they must be added in the same order
                    // as the '?' marks; the names passed to AddWithValue do not affect binding.
                    string strSQL = "SELECT * FROM M01 WHERE M0101=? AND M0102=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    // Trim needs a non-null m0101, and the trimmed value is what gets matched.
                    cmd.Parameters.AddWithValue("@M0101", m0101.Trim());
                    cmd.Parameters.AddWithValue("@M0102", m0102);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "M01");

                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            LogManager.Instance.Write(LogLevel.ERROR, DateTime.Now.ToString("yyyyMMdd HHmmss, ") + "GetM01 没查到数据: m0101=" + m0101 + ",m0102=" + m0102);
                            return null;
                        }

                        // The key fields are copied from the arguments rather than the row, so the
                        // object carries m0101 untrimmed.
                        m01.M0101 = m0101;
                        m01.M0102 = m0102;
                        m01.M0104 = ds.Tables[0].Rows[0]["M0104"].ToString();
                        // A DBNull column turns into an empty string through ToString, so these
                        // int.Parse calls throw FormatException on it or on non-integer text. That
                        // exception leaves through the rethrow below.
                        m01.M0105 = int.Parse(ds.Tables[0].Rows[0]["M0105"].ToString());
                        m01.M0106 = int.Parse(ds.Tables[0].Rows[0]["M0106"].ToString());
                        m01.M0107 = int.Parse(ds.Tables[0].Rows[0]["M0107"].ToString());
                        m01.M0108 = ds.Tables[0].Rows[0]["M0108"].ToString();
                        m01.M0109 = int.Parse(ds.Tables[0].Rows[0]["M0109"].ToString());
                        // These two are trimmed, unlike M0104 and M0108.
                        m01.M0139 = ds.Tables[0].Rows[0]["M0139"].ToString().Trim();
                        m01.M0131 = ds.Tables[0].Rows[0]["M0131"].ToString().Trim();
                        return m01;
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 获得内容标识表M02
        /// </summary>
        /// <param name="m0201">M02.M0201</param>
        /// <param name="m0202">M02.M0202</param>
        /// <returns>M02表</returns>
        public static DataSet GetM02(string m0201, int m0202)
        {
            // The DataSet is returned even when it holds no rows, so callers must check the row
            // count before reading Rows[0].
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT * FROM M02 WHERE M0201=? AND M0202=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@M0201", m0201.Trim());
                    cmd.Parameters.AddWithValue("@M0202", m0202);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        dba.Fill(ds, "M02");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ds;
        }

        /// <summary>
        /// 根据账号获得币种
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static string GetMoneyType(string account)
        {
            // Any failure falls back to "RMB": no matching row (Rows[0] throws
            // IndexOutOfRangeException), a connection error, or a missing column.
            string moneyType;

            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT A0425 FROM A04 WHERE A0401=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    // A null account is bound as an empty string instead of throwing.
                    cmd.Parameters.AddWithValue("@A0401", account ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "A04");

                        moneyType = ds.Tables[0].Rows[0]["A0425"].ToString();
                    }
                }
            }
            catch
            {
                moneyType = "RMB";
            }

            return moneyType;
        }

        /// <summary>
        /// 获得客户账号表A04
        /// </summary>
        /// <param name="a0401">客户账号</param>
        /// <returns></returns>
        public static DataSet GetA04(string a0401)
        {
            // Unlike GetM01, the key is not trimmed. An empty result is returned as is and not
            // treated as an error.
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT * FROM A04 WHERE A0401=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@A0401", a0401 ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        dba.Fill(ds, "A04");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// 获得银行客户余额
        /// </summary>
        /// <param name="account">账号</param>
        /// <param name="bankNumber">银行账号</param>
        /// <param name="moneyType">币种类型</param>
        /// <returns></returns>
        public static double GetMoney(string account, string bankNumber, string moneyType)
        {
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT A0804 FROM A08 WHERE A0801=? and A0802=? and A0803=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@A0801", account ?? string.Empty);
                    cmd.Parameters.AddWithValue("@A0802", bankNumber ?? string.Empty);
                    cmd.Parameters.AddWithValue("@A0803", moneyType ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "A08");

                        return Convert.ToDouble(ds.Tables[0].Rows[0][0]);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// 通过客户账号获得银行账号
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static string GetBankNumber(string account)
        {
            // Rows[0] is read without a count check, so an account with no A04 row makes this
            // throw rather than return an empty string.
            DataSet ds = GetA04(account);

            return ds.Tables[0].Rows[0]["A0422"].ToString();
        }

        /// <summary>
        /// 获得费用说明表X05
        /// </summary>
        /// <param name="x0501">费用类型</param>
        /// <param name="x0502">费用类别子类</param>
        /// <returns></returns>
        public static X05 GetX05(string x0501, int x0502)
        {
            // Fills only X0504 and X0508 of the new X05. Any failure returns null, including a
            // missing row or a non-numeric X0504.
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT * FROM X05 WHERE X0501=? AND X0502=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@X0501", x0501 ?? string.Empty);
                    cmd.Parameters.AddWithValue("@X0502", x0502);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "X05");
                        X05 x05 = new X05();
                        // Parsed with the invariant culture, so the text must use '.' as its
                        // decimal separator whatever the system locale is.
                        x05.X0504 = float.Parse(ds.Tables[0].Rows[0]["X0504"].ToString(), CultureInfo.InvariantCulture);
                        x05.X0508 = ds.Tables[0].Rows[0]["X0508"].ToString();
                        return x05;
                    }
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 贸易方式是否可以修改
        /// </summary>
        /// <param name="m0001">贸易方式文件类型</param>
        /// <param name="m0002">贸易方式子类型</param>
        /// <returns></returns>
        public static bool IsM00ReadOnly(string m0001, string m0002)
        {
            // Returns true only when the row's M0011 text is exactly "0". The initial "1" is
            // either overwritten by the row or bypassed when Rows[0] throws, and that throw, like
            // any other error, yields false.
            try
            {
                string M0011 = "1";

                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT M0011 FROM M00 WHERE M0001=? AND M0002=?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@M0001", m0001 ?? string.Empty);
                    cmd.Parameters.AddWithValue("@M0002", m0002 ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "M00");

                        M0011 = ds.Tables[0].Rows[0]["M0011"].ToString();
                    }
                }

                return M0011 == "0";
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获得合同中产品代码数组
        /// </summary>
        /// <param name="account">客户账号</param>
        /// <param name="operationNo">合同流水号</param>
        /// <returns>合同中产品代码数组</returns>
        public static string[] GetProductsNo(string account, int operationNo)
        {
            // Returns null when GetContractInfo gives an empty string. Otherwise it returns the
            // trimmed M0803 text of every M08 element in document order, which may be an empty
            // array; duplicate codes are kept.
            PublicFunction objPF = new PublicFunction();
            string strXml = objPF.GetContractInfo(account, operationNo.ToString());
            if (strXml != string.Empty)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(strXml);

                XmlNodeList nodeList = doc.SelectNodes("//M08");
                ArrayList al = new ArrayList();
                foreach (XmlNode node in nodeList)
                {
                    string productCode = node.SelectSingleNode("M0803").InnerText.Trim();
                    al.Add(productCode);
                }

                return (string[])al.ToArray(typeof(string));
            }

            return null;
        }

        /// <summary>
        /// 取头像图片名
        /// </summary>
        /// <param name="imageName"></param>
        /// <returns></returns>
        public static string GetUserImageName(string imageName)
        {
            // Joins the configured UserUrl, "photo" and the name without escaping. For example,
            // UserUrl "base" and "a.jpg" give "base/photo/a.jpg", and a UserUrl ending in '/'
            // yields a double slash.
            return string.Format("{0}/photo/{1}", ApplicationManager.Instance.CommonSettings.UserUrl, imageName);
        }

        /// <summary>
        /// Returns true only when the summed quantity is at least goodsCount. With a stock of 8, a
        /// request for 10 fails and a request for 8 passes. Errors are logged and return false.
        /// </summary>
        public static bool CheckPruduct(string account, string goodsId, int goodsCount)
        {
            try
            {
                using (OleDbConnection oleDbConnecting = DBObject.GetConnection())
                {
                    oleDbConnecting.Open();

                    // Sums A1104 over this account's rows for goodsId, leaving out rows whose
                    // A1109 is the fixed domestic-production text. Because A1102 is fixed by the
                    // WHERE clause, GROUP BY yields at most one row.
                    string strSQL = "SELECT SUM(A1104) FROM A11 WHERE A1101=? AND A1102=? AND A1109<>'国内生产' GROUP BY A1102";
                    OleDbCommand cmd = new OleDbCommand(strSQL, oleDbConnecting);
                    cmd.Parameters.AddWithValue("@A1101", account ?? string.Empty);
                    cmd.Parameters.AddWithValue("@A1102", goodsId ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        DataSet ds = new DataSet();
                        dba.Fill(ds, "A11");

                        // No qualifying rows means no stock, which fails the check.
                        if (ds.Tables[0].Rows.Count == 0)
                        {
                            return false;
                        }

                        // If every A1104 in the group is NULL, SUM gives NULL and its empty text
                        // makes int.Parse throw; the catch turns that into false.
                        int myGoodsCount = int.Parse(ds.Tables[0].Rows[0][0].ToString());
                        if (myGoodsCount < goodsCount)
                        {
                            return false;
                        }

                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
                return false;
            }
        }
        /// <summary>
        /// 获得标准产品表B11
        /// </summary>
        /// <param name="b1102">B11.B1102</param>
        /// <param name="b1104">B11.B1104</param>
        /// <returns></returns>
        public static DataSet GetB1107(string b1102, string b1104)
        {
            // Selects only B1107, so callers get a single-column table that may be empty.
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();

                    string strSQL = "SELECT B1107  FROM b11  WHERE b1102 =? and b1104 =?";
                    OleDbCommand cmd = new OleDbCommand(strSQL, conn);
                    cmd.Parameters.AddWithValue("@b1102", b1102 ?? string.Empty);
                    cmd.Parameters.AddWithValue("@b1104", b1104 ?? string.Empty);
                    using (OleDbDataAdapter dba = new OleDbDataAdapter(cmd))
                    {
                        dba.Fill(ds, "B11");
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return ds;
        }

        /// <summary>
        /// Returns the C0210 value that sorts highest among C02 rows matching both keys whose C0212
        /// is the contract-received status text. Returns an empty string when there is none.
        /// </summary>
        public static string GetC0210(string C0201, string C0203)
        {
            string strxml = "";
            DataSet ds = new DataSet();
            
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = "select top 1 c0210 from C02 where C0201=? and C0203=? and C0212='收到合同' order by c0210 desc";
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.AddWithValue("@C0201", C0201 ?? string.Empty);
                    cmd.Parameters.AddWithValue("@C0203", C0203 ?? string.Empty);
                    OleDbDataAdapter dba = new OleDbDataAdapter(cmd);
                    // The connection is never opened here; Fill opens it and closes it again
                    // itself.
                    dba.Fill(ds, "C02");
                    dba.Dispose();
                    // The connection is disposed before the rows are read, which works because the
                    // DataSet holds its own copy of the data.
                    conn.Dispose();
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        strxml = ds.Tables[0].Rows[0]["C0210"].ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return strxml;
        }


        #region 读取M24.M2405及M26.M2605
        /// <summary>
        /// 读取指定位数上的字母
        /// </summary>
        /// <param name="M0101">客户账号 主键</param>
        /// <param name="M0102">合同流水号 主键参数</param>
        /// <param name="str">显示的串</param>
        /// <param name="i">要返回的位置参数</param>
        /// <returns></returns>
        public static string ReadString(string M0101, string M0102, string str, int i)
        {
            // Returns an empty string after logging on any failure. Failures include no M01 row, a
            // position of 0 from GetA1505 (Substring with -1), a position past the end of str, or
            // a null str.
            string returnV = string.Empty;
            try
            {
                DataSet dataS01 = GetM01OfM0102(M0101, M0102);

                // Example: with M0105 "1", M0106 "2" and i 5, GetA1505 returns "5" without a
                // query, so location is 5 and the character at str[4] is returned.
                int location = Int32.Parse(GetA1505(dataS01.Tables[0].Rows[0]["M0105"].ToString(), dataS01.Tables[0].Rows[0]["M0106"].ToString(), i.ToString()));

                returnV = str.Substring(location - 1, 1);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Write(LogLevel.ERROR, ex);
            }
            return returnV;
        }

        /// <summary>
        /// 根客户账号，合同流水号，返回内容表数据
        /// </summary>
        /// <param name="M0101"></param>
        /// <param name="M0102"></param>
        /// <returns></returns>
        private static DataSet GetM01OfM0102(string M0101, string M0102)
        {
            // Both keys are trimmed and bound as strings. The result may hold no rows, in which
            // case ReadString's Rows[0] read throws and is logged there.
            DataSet dsData = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = "select M0105,M0106 from M01 where M0101=? and M0102=?";
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.AddWithValue("@M0101", M0101.Trim());
                    cmd.Parameters.AddWithValue("@M0102", M0102.Trim());

                    OleDbDataAdapter dba = new OleDbDataAdapter(cmd);
                    dba.Fill(dsData, "M01");
                    dba.Dispose();
                    conn.Dispose();
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return dsData;
        }

        /// <summary>
        /// 根据用户设置的序号返回在这个序号下的位置
        /// </summary>
        /// <param name="A1501"></param>
        /// <param name="A1502"></param>
        /// <param name="A1503"></param>
        /// <returns></returns>
        private static string GetA1505(string A1501, string A1502, string A1503)
        {
            // Maps a user sequence number A1503 to a 1-based character position. The pair "1","2"
            // means the sequence number is already the position, so no query runs. Otherwise A15
            // supplies the position, and a missing mapping gives "0".
            string re = "0";
            if (A1501 == "1" && A1502 == "2")
            {
                return A1503;
            }

            DataSet dsSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    string strSql = "select A1505 from A15 where A1501=? and A1502=? and A1503=?";
                    OleDbCommand cmd = new OleDbCommand(strSql, conn);
                    cmd.Parameters.AddWithValue("@A1501", A1501.Trim());
                    cmd.Parameters.AddWithValue("@A1502", A1502.Trim());
                    cmd.Parameters.AddWithValue("@A1503", A1503.Trim());
                    OleDbDataAdapter dba = new OleDbDataAdapter(cmd);
                    // Fill opens and closes the connection itself, as in GetC0210.
                    dba.Fill(dsSet, "A15");
                    dba.Dispose();
                    conn.Dispose();
                    if (dsSet.Tables[0].Rows.Count > 0)
                    {
                        re = dsSet.Tables[0].Rows[0]["A1505"].ToString();
                    }
                    else
                    {
                        re = "0";
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return re;
        }
        #endregion

        #region 编码
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="str"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static string Encode(string str, string key)
        {
            //取加密码密钥,palin由字母和数字组成        
            LogManager.Instance.Write(LogLevel.INFORMATION, string.Format("mytrade编码字符串长度:{0}", str == null ? 0 : str.Length));
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // Only the first eight characters of key are used, as ASCII bytes, and they serve as
            // both the DES key and the IV. A key shorter than eight characters makes Substring
            // throw.
            descsp.Key = Encoding.ASCII.GetBytes(key.Substring(0, 8));
            descsp.IV = Encoding.ASCII.GetBytes(key.Substring(0, 8));
            //明文用GB2312编码
            byte[] palinBytes = Encoding.GetEncoding("GB2312").GetBytes(str);
            MemoryStream inputMS = new MemoryStream();

            //加密
            CryptoStream encStream = new CryptoStream(inputMS, descsp.CreateEncryptor(), CryptoStreamMode.Write);
            encStream.Write(palinBytes, 0, palinBytes.Length);
            // FlushFinalBlock writes the padded last block (PKCS7 by default), so the output
            // length is the plaintext byte count rounded up to the next multiple of 8. For
            // example, 5 bytes give 8 and 8 bytes give 16.
            encStream.FlushFinalBlock();
            //加密byte结果转换为16进制字符串。
            StringBuilder ret = new StringBuilder();
            foreach (byte b in inputMS.ToArray())
            {
                // Each cipher byte becomes two uppercase hex digits, so 16 bytes give a
                // 32-character string, which is the form Decode expects.
                ret.AppendFormat("{0:X2}", b);
            }
            inputMS.Close();
            return ret.ToString();
        }
        /// <summary>
        /// 解密
        /// </summary>
        /// <param name="str">要解密的字符串</param>
        /// <param name="key">密钥</param>
        /// <returns></returns>
        public static string Decode(string str, string key)
        {
            //取密钥,palin由字母和数字组成        
            DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
            // Must use the same eight-character key prefix as Encode, or the padding check in
            // FlushFinalBlock fails.
            descsp.Key = Encoding.ASCII.GetBytes(key.Substring(0, 8));
            descsp.IV = Encoding.ASCII.GetBytes(key.Substring(0, 8));

            // Hex pairs are read back into bytes. An odd trailing character is dropped by the
            // integer division, and base-16 parsing accepts either letter case.
            byte[] inputByteArray = new byte[str.Length / 2];
            for (int x = 0; x < str.Length / 2; x++)
            {
                int i = (Convert.ToInt32(str.Substring(x * 2, 2), 16));
                inputByteArray[x] = (byte)i;
            }
            MemoryStream ms = new MemoryStream();
            CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
            cs.Write(inputByteArray, 0, inputByteArray.Length);
            // Strips the padding. It throws CryptographicException when the key differs or the
            // data is not a whole number of 8-byte blocks.
            cs.FlushFinalBlock();
            ms.Close();
            // MemoryStream.ToArray still works after Close, which is why the stream can be closed
            // before the bytes are decoded as GB2312.
            return Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
        }
        #endregion
    }
}
