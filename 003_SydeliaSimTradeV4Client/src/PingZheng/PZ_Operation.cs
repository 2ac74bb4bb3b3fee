/*
 * Reads and updates voucher rows in table M00, turns them into XML and opens the forms that show
 * them. The load methods return a DataSet named "ROOT" whose table is "M00", so its XML has the
 * ROOT/M00 shape that the XML helpers address through "//ROOT/M00/<node>". The update methods
 * change columns of the rows matching M0001 and M0002, and either return "0" or rethrow. strGetXml
 * and CreatXml shape XML through an XSD read by Utility.XsdReader, while GetNewXml and GetNewXml1
 * convert a node's text to a display form and back.
 */
using System;
using System.Xml;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.PingZheng
{
	/// <summary>
	/// PZ_Operation 的摘要说明。
	/// </summary>
	public class PZ_Operation
	{
		public PZ_Operation()
		{
		}

        /// <summary>
        /// 加载凭证
        /// </summary>
        /// <param name="M0001">所属单位</param>
        /// <param name="M0002">凭证编号</param>
        /// <returns>凭证Dataset</returns>
        public DataSet LoadDoc(string M0001, string M0002)
        {
            // Naming the DataSet "ROOT" and the filled table "M00" gives GetXml output of the form
            // <ROOT><M00>...</M00></ROOT>, which the XPath helpers below rely on.
            DataSet ds = new DataSet("ROOT");

            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    // The connection is opened explicitly and closed before leaving; the using
                    // block still disposes it if Fill throws.
                    myconnection.Open();
                    string str;
                    str = "select M0001,M0002,M0004,M0005,M0016,M0011,M0012,M0018,M0014,M0022,M0023,M0024,M0025,M0026 " +
                        "from M00 " +
                        "where M0001=@M0001 and M0002=@M0002";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    // A null unit is sent as an empty string. M0002 must be a whole number,
                    // because int.Parse throws on anything else and that exception reaches the
                    // caller.
                    myCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarWChar)).Value = M0001 ?? "";
                    myCommand.Parameters.Add(new OleDbParameter("@M0002", OleDbType.Integer)).Value = int.Parse(M0002);
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(myCommand);
                    myOleDbAdapter.Fill(ds, "M00");
                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                // Rethrows the same exception object, so callers see the original OleDb or parse
                // exception type.
                throw toError;
            }
            return ds;
        }

        //重载LoadDoc(string M0001, string M0002)函数，目的是为了解决同步数据时，相应self.poc_datasource丢失的问题
        public DataSet LoadDoc(string M0001, string M0022, int M0005)
        {
            DataSet ds = new DataSet("ROOT");
            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    myconnection.Open();
                    string str;
                    // Unlike the two-argument LoadDoc, this selects every column and filters by
                    // M0022 and M0005, so several rows can come back.
                    str = "select * " +
                        "from M00 " +
                        "where M0001=@M0001 and M0022=@M0022 and M0005=@M0005";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    myCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarWChar)).Value = M0001 ?? "";
                    // Parsed with the invariant culture, so M0022 must use "." as its decimal
                    // point whatever the machine's regional settings are.
                    myCommand.Parameters.Add(new OleDbParameter("@M0022", OleDbType.Numeric)).Value = decimal.Parse(M0022, System.Globalization.CultureInfo.InvariantCulture);
                    myCommand.Parameters.Add(new OleDbParameter("@M0005", OleDbType.Integer)).Value = M0005;
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(myCommand);
                    myOleDbAdapter.Fill(ds, "M00");
                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return ds;
        }

        public DataSet LoadDocM0022(string M0001, string M0022)
        {
            DataSet ds = new DataSet("ROOT");
            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    myconnection.Open();
                    string str;
                    // Uses the same column list as LoadDoc(M0001, M0002) but is keyed by M0022
                    // instead of the voucher number, so it may return more than one row.
                    str = "select M0001,M0002,M0004,M0005,M0016,M0011,M0012,M0018,M0014,M0022,M0023,M0024,M0025,M0026 " +
                        "from M00 " +
                        "where M0001=@M0001 and M0022=@M0022";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    myCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarWChar)).Value = M0001 ?? "";
                    myCommand.Parameters.Add(new OleDbParameter("@M0022", OleDbType.Numeric)).Value = decimal.Parse(M0022, System.Globalization.CultureInfo.InvariantCulture);
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(myCommand);
                    myOleDbAdapter.Fill(ds, "M00");
                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return ds;
        }

        /// <summary>
        /// 加载结汇凭证
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0022"></param>
        /// <returns></returns>
        public DataSet LoadDocM86(string M0001, string M0022)
        {
            DataSet ds = new DataSet("ROOT");
            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    myconnection.Open();
                    string str;
                    // M0005 is fixed at 86 in the SQL, and M0018 is left out of the column list.
                    str = "select M0001,M0002,M0004,M0005,M0016,M0011,M0012,M0014,M0022,M0023,M0024,M0025,M0026 " +
                        "from M00 " +
                        "where M0001=@M0001 and M0005=86 and M0022=@M0022";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    myCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarWChar)).Value = M0001 ?? "";
                    myCommand.Parameters.Add(new OleDbParameter("@M0022", OleDbType.Numeric)).Value = decimal.Parse(M0022, System.Globalization.CultureInfo.InvariantCulture);
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(myCommand);
                    myOleDbAdapter.Fill(ds, "M00");
                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return ds;
        }
        /// <summary>
        /// 读取分录的科目选择表
        /// </summary>
        /// <param name="M0005"> 单据编号</param>
        /// <returns> 返回分录的科目选择表</returns>

        public DataSet LoadA14(string M0005)
        {
            DataSet ds = new DataSet();
            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    myconnection.Open();
                    string str = "select A1402,A1403,A1404,A1411 from A14 where A1401=@A1401";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    myCommand.Parameters.Add(new OleDbParameter("@A1401", OleDbType.Integer)).Value = int.Parse(M0005);
                    OleDbDataAdapter myOleDbAdapter = new OleDbDataAdapter(myCommand);
                    // Filled without a table name, so the rows land in a table called "Table"
                    // inside a DataSet called "NewDataSet"; callers reach it as Tables[0].
                    myOleDbAdapter.Fill(ds);

                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return ds;
        }
        public string InsertDoc(string M0001, string M0002, float M0012, Byte[] M0018, string M0013, string M0017, float M0016)
        {
            string I7401;

            I7401 = "";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    // Rewrites M0018, M0012, M0013 and M0016 of the rows matching M0001 and M0002;
                    // if no row matches, nothing changes and "0" is still returned.
                    string strSql = "update M00 set M0018=@M0018,M0012=@M0012,M0013=@M0013,M0016=@M0016 where M0001=@M0001 and M0002=@M0002";

                    // OleDb binds parameters in the order they are added, so the Add calls below
                    // follow the order of the names in the SQL; reordering either side would write
                    // values into the wrong columns.
                    OleDbCommand myCommand = new OleDbCommand(strSql, conn);

                    // 创建新参数
                    OleDbParameter parameter;
                    parameter = new OleDbParameter("@M0018", OleDbType.VarBinary);
                    parameter.Value = M0018;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0012", OleDbType.Numeric);
                    parameter.Value = M0012;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0013", OleDbType.Numeric);
                    // M0013 arrives as text and is parsed with the current culture, so a malformed
                    // value throws before the update runs.
                    parameter.Value = float.Parse(M0013);
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0016", OleDbType.Numeric);
                    parameter.Value = M0016;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0001", OleDbType.VarChar, 40);
                    parameter.Value = M0001;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0002", OleDbType.Integer, 64);
                    parameter.Value = int.Parse(M0002);
                    myCommand.Parameters.Add(parameter);

                    myCommand.ExecuteNonQuery();

                    // Reached only after ExecuteNonQuery returns, and every failure is rethrown,
                    // so the method either returns "0" or throws.
                    I7401 = "0";

                    myCommand.Dispose();
                    conn.Close();
                }
            }
            catch (Exception toError)
            {
                // 向外层抛出错误
                throw toError;
            }
            return I7401;
        }

        public string InsertDoc_M07(string M0001, string M0002, string M0004, float M0012, Byte[] M0018, string M0013, string M0017, float M0016)
        {
            string I7401;

            I7401 = "";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    // The same update as InsertDoc with M0004 also written; its parameter is added
                    // second to match its place in the SQL.
                    string strSql = "update M00 set M0018=@M0018,M0004=@M0004,M0012=@M0012,M0013=@M0013,M0016=@M0016 where M0001=@M0001 and M0002=@M0002";

                    OleDbCommand myCommand = new OleDbCommand(strSql, conn);

                    // 创建新参数
                    OleDbParameter parameter;
                    parameter = new OleDbParameter("@M0018", OleDbType.VarBinary);
                    parameter.Value = M0018;
                    myCommand.Parameters.Add(parameter);


                    parameter = new OleDbParameter("@M0004", OleDbType.VarChar, 40);
                    parameter.Value = M0004;
                    myCommand.Parameters.Add(parameter);


                    parameter = new OleDbParameter("@M0012", OleDbType.Numeric);
                    parameter.Value = M0012;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0013", OleDbType.Numeric);
                    parameter.Value = float.Parse(M0013);
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0016", OleDbType.Numeric);
                    parameter.Value = M0016;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0001", OleDbType.VarChar, 40);
                    parameter.Value = M0001;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0002", OleDbType.Integer, 64);
                    parameter.Value = int.Parse(M0002);
                    myCommand.Parameters.Add(parameter);

                    myCommand.ExecuteNonQuery();

                    I7401 = "0";

                    myCommand.Dispose();
                    conn.Close();
                }
            }
            catch (Exception toError)
            {
                // 向外层抛出错误
                throw toError;
            }
            return I7401;
        }

        /// <summary>
        /// 更新凭证缴验结果
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0002"></param>
        /// <param name="M0016"></param>
        /// <returns></returns>
        public string UpCheckDoc(string M0001, string M0002,  float M0016)
        {
            string I7401;

            I7401 = "";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    // Writes only M0016 of the rows keyed by M0001 and M0002.
                    string strSql = "update M00 set M0016=@M0016 where M0001=@M0001 and M0002=@M0002";

                    OleDbCommand myCommand = new OleDbCommand(strSql, conn);

                    // 创建新参数
                    OleDbParameter parameter;
                    parameter = new OleDbParameter("@M0016", OleDbType.Numeric);
                    parameter.Value = M0016;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0001", OleDbType.VarChar, 40);
                    parameter.Value = M0001;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0002", OleDbType.Integer, 64);
                    parameter.Value = int.Parse(M0002);
                    myCommand.Parameters.Add(parameter);

                    myCommand.ExecuteNonQuery();

                    I7401 = "0";

                    myCommand.Dispose();
                    conn.Close();
                }
            }
            catch (Exception toError)
            {
                // 向外层抛出错误
                throw toError;
            }
            return I7401;
        }
        /// <summary>
        /// 修改改账，替换印章，修改签发人等
        /// </summary>
        /// <param name="M0001"></param>
        /// <param name="M0002"></param>
        /// <param name="M0018"></param>
        /// <param name="M0017"></param>
        /// <returns></returns>
        public string InsertDoc_M07_GaiZhang(string M0001, string M0002, Byte[] M0018, string M0017)
        {
            string I7401;

            I7401 = "";
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    conn.Open();
                    // Writes only the binary M0018 column and leaves the numeric columns as they
                    // were.
                    string strSql = "update M00 set M0018=@M0018 where M0001=@M0001 and M0002=@M0002";

                    OleDbCommand myCommand = new OleDbCommand(strSql, conn);

                    // 创建新参数
                    OleDbParameter parameter;
                    parameter = new OleDbParameter("@M0018", OleDbType.VarBinary);
                    parameter.Value = M0018;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0001", OleDbType.VarChar, 40);
                    parameter.Value = M0001;
                    myCommand.Parameters.Add(parameter);

                    parameter = new OleDbParameter("@M0002", OleDbType.Integer, 64);
                    parameter.Value = int.Parse(M0002);
                    myCommand.Parameters.Add(parameter);

                    myCommand.ExecuteNonQuery();

                    I7401 = "0";

                    myCommand.Dispose();
                    conn.Close();
                }
            }
            catch (Exception toError)
            {
                // 向外层抛出错误
                throw toError;
            }
            return I7401;
        }

        /// <summary>
        /// 加载凭证是否存在
        /// </summary>
        /// <param name="M0001">所属单位</param>
        /// <param name="M0002">凭证编号</param>
        /// <returns>凭证Dataset</returns>
        public bool LoadM00(string M0001, string M0002)
        {
            bool bExist = false;
            DataSet ds = new DataSet();

            try
            {
                using (OleDbConnection myconnection = DBObject.GetConnection())
                {
                    myconnection.Open();
                    string str;
                    // Selecting the constant 1 is enough, because existence is judged only by
                    // whether the first table has any row.
                    str = "select 1 " +
                        "from M00 " +
                        "where M0001=@M0001 and M0002=@M0002";
                    OleDbCommand myCommand = new OleDbCommand(str, myconnection);
                    myCommand.Parameters.Add(new OleDbParameter("@M0001", OleDbType.VarWChar)).Value = M0001 ?? "";
                    myCommand.Parameters.Add(new OleDbParameter("@M0002", OleDbType.Integer)).Value = int.Parse(M0002);
                    OleDbDataAdapter dda = new OleDbDataAdapter(myCommand);
                    dda.Fill(ds);
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        bExist = true;
                    }
                    myconnection.Close();
                }
            }
            catch (Exception toError)
            {
                throw toError;
            }
            return bExist;
        }

        /// <summary>
        /// 取特定凭证的单据编号值
        /// </summary>
        /// <param name="Strxml">所在凭证XML</param>
        /// <param name="StrNode">节点名</param>
        /// <param name="DanJuNo">编号</param>
        /// <returns></returns>
        public string GetDanJuNo(string Strxml, string StrNode, string DanJuNo)
        {
            XmlDocument xmlDoc = new XmlDocument();
            // LoadXml throws on malformed input, and neither this method nor the XML helpers below
            // catch it, so the caller receives the XmlException.
            xmlDoc.LoadXml(Strxml);
            
            // StrNode is concatenated into the XPath, so it must be a plain element name under
            // M00; a name that is not found leaves the XML unchanged.
            XmlNode node = xmlDoc.SelectSingleNode("//ROOT/M00/" + StrNode + "");
            if (node!=null)
            {
                // Only an empty node is filled. For example, with StrNode "N", the element <N></N>
                // and DanJuNo "5", the result contains <N>5</N>; existing text is kept.
                if (node.InnerText == "")
                {
                    node.InnerText = DanJuNo;
                }
            }

            
            // The whole document is returned re-serialised, even when the node was missing or
            // already filled.
            return xmlDoc.InnerXml;
        }

        public string GetDanJuEndTrim(string Strxml, string StrNode, string DanJuNo)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Strxml);

            XmlNode node = xmlDoc.SelectSingleNode("//ROOT/M00/" + StrNode + "");
            if (node!=null)
            {
                // Unlike GetDanJuNo, this overwrites the node unconditionally. TrimEnd with an
                // empty array strips trailing white space, so "A12  " becomes "A12".
                node.InnerText = DanJuNo.TrimEnd(new char[0]);
            }
            return xmlDoc.InnerXml;

        }

        public string GetNewXml(string s1, string s2, string GetFlag)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(s1);

            XmlNode node = xmlDoc.SelectSingleNode("//ROOT/M00/" + s2 + "");
            if (node!=null)
            {
                // For M3035 the decimal point becomes a comma, or a comma is appended when there
                // is none: "12.5" gives "12,5" and "12" gives "12,".
                if (s2 == "M3035")
                {
                    if (node.InnerText.IndexOf(".") == -1)
                    {
                        node.InnerText = node.InnerText.Insert(node.InnerText.Length, ",");
                    }
                    else
                    {
                        node.InnerText = node.InnerText.Replace(".", ",");
                    }
                }

                if (s2 == "M3010")              //取第3到第8位
                {
                    try
                    {
                        // Keeps the six characters starting at index 2, so "AB123456CD" gives
                        // "123456". Text shorter than eight characters makes Substring throw, and
                        // the catch keeps the text as it was.
                        node.InnerText = node.InnerText.Substring(2, 6);
                    }
                    catch
                    {
                        node.InnerText = node.InnerText;
                    }
                }

                // These last two rules run after the node-specific ones and apply to every node.
                // "0" becomes empty text, and "1" becomes a mark chosen by GetFlag; any other
                // GetFlag leaves "1" in place.
                if (node.InnerText == "0")
                {
                    node.InnerText = "";
                }

                if (node.InnerText == "1")
                {
                    switch (GetFlag)
                    {
                        case "0":
                            node.InnerText = "√";
                            break;
                        case "1":
                            node.InnerText = "×";
                            break;
                        case "2":
                            node.InnerText = "○";
                            break;

                    }
                }
            }

            return xmlDoc.InnerXml;

        }


        /// <summary>
        /// 特殊报表内容处理
        /// </summary>
        /// <param name="s1"></param>
        /// <param name="s2"></param>
        /// <param name="GetFlag"></param>
        /// <returns></returns>
        public string GetNewXml1(string s1, string s2, string GetFlag)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(s1);

            XmlNode node = xmlDoc.SelectSingleNode("//ROOT/M00/" + s2 + "");

            if (node!=null)
            {
                // Reverses the general rules of GetNewXml: empty text becomes "0" and any of the
                // three marks becomes "1". The M3035 and M3010 changes are not undone.
                if (node.InnerText == "")
                {
                    node.InnerText = "0";
                }

                if (node.InnerText == "√" || node.InnerText == "×" || node.InnerText == "○")
                {
                    node.InnerText = "1";
                }
            }

            return xmlDoc.InnerXml;

        }

        /// <summary>
        /// 显示M00凭证
        /// </summary>
        /// <param name="M0001">所属单位</param>
        /// <param name="M0002">凭证编号</param>
        /// 
        public void ShowM00(string M0001, string M0002)
        {
            M00 MF = new M00();
            MF.M0001 = M0001;
            MF.M0002 = M0002;
            DataSet dsTemp = new DataSet();
            // Queries LoadDoc by M0001 and M0002; if no row matches, Rows[0] throws before the
            // window is shown.
            dsTemp = LoadDoc(M0001, M0002);
            // Only M0004, M0005 and M0011 are copied from the row; the overload below takes these
            // values directly instead of querying.
            MF.M0004 = dsTemp.Tables[0].Rows[0]["M0004"].ToString();
            MF.M0005 = dsTemp.Tables[0].Rows[0]["M0005"].ToString();
            MF.M0011 = dsTemp.Tables[0].Rows[0]["M0011"].ToString();
            MF.Show();
        }

        public void ShowM00(string M0001, string M0002, string M0004, string M0005, string M0011)
        {
            M00 MF = new M00();

            MF.M0001 = M0001;
            MF.M0002 = M0002;
            MF.M0004 = M0004;
            MF.M0005 = M0005;
            MF.M0011 = M0011;

            MF.Show();
        }
        /// <summary>
        /// 显示缴验结果界面
        /// </summary>
        /// <param name="A1402">科目</param>
        /// <param name="A1403">科目名称</param>
        /// <param name="M0004">标题3</param>
        /// <param name="M0011">是否可编辑</param>
        /// <param name="DocXml">Xml</param>
        /// <param name="ErrXml">Err</param>
        public void ShowCheckDocForm(string A1402, string A1403, string M0004, string M0011, string DocXml, string ErrXml)
        {
            // The fields are set before Show because CheckDocForm reads A1402 and A1403 in its
            // Load handler.
            CheckDocForm MF = new CheckDocForm();
            MF.A1402 = A1402;
            MF.A1403 = A1403;
            MF.M0004 = M0004;
            MF.M0011 = M0011;
            MF.DocXml = DocXml;
            MF.ErrXml = ErrXml;
            MF.Show();

        }

        /// <summary>
        /// 将DataSet转换成XML拼接字符串，并使用XML-SCHEMA过滤掉节点上的属性
        /// </summary>
        /// <param name="ds">DataSet</param>
        /// <param name="fs">XSD文件路径</param>
        /// <returns></returns>
        public string strGetXml(DataSet ds, string fs)
        {
            string strsend = "";
            // The stream receives ds's XML and is rewound before being read back into the
            // schema-shaped DataSet.
            System.IO.MemoryStream xmlms = new System.IO.MemoryStream();

            try
            {
                // Returns an empty string when ds is null or its first table has no rows.
                if (ds != null)
                {
                    if (ds.Tables[0].Rows.Count != 0)
                    {
                        ds.WriteXml(xmlms);
                        DataSet ds1 = new DataSet();

                        string xsdFile = fs;
                        using (System.IO.Stream stream = Utility.XsdReader.Read(xsdFile))
                        {
                            ds1.ReadXmlSchema(stream);

                            xmlms.Position = 0;
                            // The data is read into a DataSet that already holds the XSD, so the
                            // output follows the schema's tables and columns rather than those of
                            // ds.
                            ds1.ReadXml(xmlms);
                            strsend = ds1.GetXml();

                            XmlDocument doc = new XmlDocument();
                            doc.LoadXml(strsend);
                            XmlNode xn = doc.SelectSingleNode("//ROOT");
                            // Strips every attribute of the ROOT element before the final string
                            // is taken; if ROOT is missing, xn is null and the resulting exception
                            // is swallowed with the others.
                            xn.Attributes.RemoveAll();
                            strsend = doc.InnerXml;
                        }
                    }
                }

            }
            catch (Exception err)
            {
                // Any exception is swallowed. strsend then holds "" or, if the failure came after
                // GetXml, the XML with ROOT's attributes still in place.
                string Strr = err.Message.ToString();
            }

            return strsend;

        }
        /// <summary>
        /// 创建凭证XML
        /// </summary>
        /// <param name="A1402">成功标识(生成XML用)</param>
        /// <returns></returns>
        public string CreatXml(string A1402)
        {
            string strXml = "";

            // 读取XML
            string xsdFile = string.Format("{0}.xsd", A1402);
            // The schema file name is built from A1402, so each A1402 value needs its own XSD.
            using (System.IO.Stream stream = Utility.XsdReader.Read(xsdFile))
            {
                DataSet dstemp = new DataSet();

                // When the schema names its dataset ROOT and its table M00, the empty M00 element
                // becomes one row with no values, giving a blank voucher in the XSD's shape.
                // Unlike strGetXml, errors here reach the caller.
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes("<ROOT><M00 /></ROOT>");
                System.IO.MemoryStream ms = new System.IO.MemoryStream(bytes);

                dstemp.ReadXmlSchema(stream);
                dstemp.ReadXml(ms);
                strXml = dstemp.GetXml();
            }
            return strXml;

        }

        public System.Xml.XmlDocument SetXmlNode(XmlDocument xd, string StrNode, string DanJuNo)
        {
            // Changes the caller's document in place and returns the same instance; unlike
            // GetDanJuNo, it overwrites existing text.
            XmlNode node = xd.SelectSingleNode("//ROOT/M00/" + StrNode + "");
            if (node != null)
            {
                node.InnerText = DanJuNo;
            }


            return xd;
        }
        /// <summary>
        /// 缴验是否通过
        /// </summary>
        /// <param name="Strxml">当前凭证的XML</param>
        /// <param name="StrNode">缴验节点</param>
        /// <returns>1(通过)/0(不通过)</returns>
        public string GetXmlIsNull(string Strxml, string StrNode)
        {
            string Reutrns = "1";
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(Strxml);

            XmlNode node = xmlDoc.SelectSingleNode("//ROOT/M00/" + StrNode + "");
            if (node!=null)
            {
                // Only an existing but empty node gives "0"; a node missing from the XML counts as
                // passed and gives "1".
                if (node.InnerText == "")
                {
                    Reutrns = "0";
                }
            }
            

            return Reutrns;
        }      
       
    }
}
