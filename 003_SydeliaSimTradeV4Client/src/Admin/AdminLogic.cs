/*
 * Loads one A04 row, keyed by a trimmed A0401, into a DataSet table named "A04", and rewrites
 * A0415 so it carries a photo URL prefix built from the configured UserUrl. Database errors and a
 * null A0401 raise exceptions that are rethrown to the caller.
 */
using System;
using Sydelia.SimTradeV4.Client;
using System.Data;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.Admin
{
    public class AdminLogic
    {
        public AdminLogic()
        {
        }

        /// <summary>
        /// 取得企业信息
        /// </summary>
        /// <param name="A0401"></param>
        /// <returns></returns>
        public DataSet GetA04OfUser(string A0401)
        {
            string serverpath = ApplicationManager.Instance.CommonSettings.UserUrl + "/photo/";
            DataSet dataSet = new DataSet();
            try
            {
                using (OleDbConnection conn = DBObject.GetConnection())
                {
                    // serverpath is placed in the SQL as a literal and joined with A0415, so a
                    // UserUrl of U and an A0415 of f.jpg come back as U/photo/f.jpg. No Open call
                    // is needed because Fill opens and closes the connection itself.
                    string sqlstr = "select A0401,A0402,A0426,A0425,A0403,A0404,A0405,A0406,A0428,"
                                    + "A0407,A0408,A0438,A0439,A0409,A0410,A0411,A0412,A0413,A0414,'" + serverpath
                                    + "'+A0415 as A0415,A0417,A0418,A0419,A0421,A0422,A0423,A0424,A0416,A0427,"
                                    + "A0429,A0430,A0431,A0432,A0433,A0434,A0435,A0436,A0437,A0440,A0441,A0442,A0443,A0444,A0445 "
                                    + "from A04 where A0401=@A0401";
                    OleDbDataAdapter da = new OleDbDataAdapter(sqlstr, conn);
                    da.SelectCommand.Parameters.Add(new OleDbParameter("@A0401", OleDbType.VarChar));
                    da.SelectCommand.Parameters["@A0401"].Value = A0401.Trim();
                    da.Fill(dataSet, "A04");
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
    }
}
