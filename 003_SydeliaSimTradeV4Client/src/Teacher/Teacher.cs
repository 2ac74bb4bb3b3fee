/*
 * Runs read-only queries for a teacher view of accounts and their documents. Each method opens a
 * connection from DBObject, fills a new DataSet with a single result table and returns it. The
 * connection, command and adapter are disposed when the method exits.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace Sydelia.SimTradeV4.Client.Teacher
{
    /// <summary>
    /// 教师查询学生及单据
    /// </summary>
    public class Teacher
    {
        /// <summary>
        /// Returns the A04 rows whose A0402 is 2, with only three columns.
        /// </summary>
        public DataSet AllStudent()
        {
            DataSet ds = new DataSet();
            using (OleDbConnection conn = DBObject.GetConnection())
            using (OleDbCommand cmd = new OleDbCommand("select A0401,A0405,A0418 from A04 where A0402=2", conn))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
            {
                adapter.Fill(ds, "A04");
            }
            return ds;
        }

        /// <summary>
        /// Lists the M01 rows for the given M0101, skipping any row whose M0110 is null or empty.
        /// </summary>
        public DataSet StudentYWList(string M0101)
        {
            DataSet ds = new DataSet();
            using (OleDbConnection conn = DBObject.GetConnection())
            using (OleDbCommand cmd = new OleDbCommand("select M0102,M0103,M0104,M0110,M0107,M0105,M0106,M0139,M0109,M0127 from M01 where M0101=? and isnull(M0110,'')<>''", conn))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
            {
                // OleDb binds ? placeholders by position, not by name. A null argument is sent as
                // DBNull, and an equality test against it matches no rows.
                cmd.Parameters.AddWithValue("@M0101", (object)M0101 ?? DBNull.Value);
                adapter.Fill(ds, "M01");
            }
            return ds;
        }

        public DataSet StudentDocList(string M0001, string M0022)
        {
            DataSet ds = new DataSet();
            using (OleDbConnection conn = DBObject.GetConnection())
            using (OleDbCommand cmd = new OleDbCommand("select M0002,M0004,M0005,M0006,M0007,M0011 from M00 where M0001=? and M0022=?", conn))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
            {
                // Because binding is positional, M0001 must be added before M0022 to match the
                // placeholder order.
                cmd.Parameters.AddWithValue("@M0001", (object)M0001 ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@M0022", (object)M0022 ?? DBNull.Value);
                adapter.Fill(ds, "M00");
            }
            return ds;
        }

        public DataSet LoadA14(string M0005)
        {
            DataSet ds = new DataSet();
            using (OleDbConnection conn = DBObject.GetConnection())
            using (OleDbCommand cmd = new OleDbCommand("select A1402,A1403 from A14 where A1401=?", conn))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
            {
                cmd.Parameters.AddWithValue("@A1401", (object)M0005 ?? DBNull.Value);
                // No table name is given, so the filled table gets the default name Table.
                adapter.Fill(ds);
            }
            return ds;
        }

        /// <summary>
        /// Loads the M00 rows that match both M0001 and M0002, returning more columns than
        /// StudentDocList.
        /// </summary>
        public DataSet LoadDoc(string M0001, string M0002)
        {
            DataSet ds = new DataSet();
            using (OleDbConnection conn = DBObject.GetConnection())
            using (OleDbCommand cmd = new OleDbCommand("select M0001,M0002,M0004,M0005,M0016,M0011,M0012,M0018,M0014,M0022,M0023,M0024,M0025,M0026 from M00 where M0001=? and M0002=?", conn))
            using (OleDbDataAdapter adapter = new OleDbDataAdapter(cmd))
            {
                cmd.Parameters.AddWithValue("@M0001", (object)M0001 ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@M0002", (object)M0002 ?? DBNull.Value);
                adapter.Fill(ds, "M00");
            }
            return ds;
        }
    }
}
