using System;
using System.Collections.Generic;
using System.Data.OleDb;
using System.Data;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// pagination tool 分页类
    /// </summary>
    public class PaginationHelper
    {
        /// <summary>
        /// define table name
        /// </summary>
        private string m_tableName;
        /// <summary>
        /// define condition
        /// </summary>
        private string m_condition;
        /// <summary>
        /// define sort statement
        /// </summary>
        private string m_sortSql;
        /// <summary>
        /// define count of records on each page
        /// </summary>
        private int m_perPageCount;
        /// <summary>
        /// define double sort statement
        /// </summary>
        private string m_doubleSortSQL = string.Empty;
        /// <summary>
        /// define double sort statement
        /// </summary>
        public string DoubleSortSQL
        {
            get { return m_doubleSortSQL; }
            set
            {
                m_doubleSortSQL = value;
                // Flips the first ordering's direction for the reversed pass: "ORDER BY ID DESC"
                // becomes "ORDER BY ID ASC", and if nothing changed (no DESC), ASC is turned into
                // DESC. The whole string is upper-cased.
                m_doubleSortSQL2 = m_doubleSortSQL.ToUpper().Replace("DESC", "ASC");
                if (m_doubleSortSQL2.ToUpper().Equals(m_doubleSortSQL.ToUpper()))
                {
                    m_doubleSortSQL2 = m_doubleSortSQL.ToUpper().Replace("ASC", "DESC");
                }
            }
        }
        /// <summary>
        /// define double sort statement
        /// </summary>
        private string m_doubleSortSQL2 = string.Empty;
        /// <summary>
        /// define double sort statement
        /// </summary>
        public string DoubleSortSQL2
        {
            get { return m_doubleSortSQL2; }
        }
        /// <summary>
        /// current page number
        /// </summary>
        private int m_curPageNo = 1;

        /// <summary>
        /// define constructor
        /// </summary>
        /// <param name="tableName">table name</param>
        /// <param name="condition">condition</param>
        /// <param name="sortSql">sort statement</param>
        /// <param name="perPageCount">每页显示数量</param>
        public PaginationHelper(string tableName, string condition, string sortSql, int perPageCount)
        {
            m_tableName = tableName;
            m_condition = condition;
            m_sortSql = sortSql;
            m_perPageCount = perPageCount;
        }

        /// <summary>
        /// number of record in the last page
        /// </summary>
        private int m_leftCount;

        /// <summary>
        /// number of record in the last page
        /// </summary>
        public int LeftCount
        {
            get { return m_leftCount; }
            set { m_leftCount = value; }
        }

        /// <summary>
        /// total number of record 
        /// </summary>
        public int DataCount
        {
            get
            {
                // Loads every matching row just to count them, on every access. Any failure reads
                // as 0 rows.
                try
                {
                    using (OleDbConnection conn = DBObject.GetConnection())
                    {
                        // The condition is appended after the table name, so it must be a whole
                        // clause or empty.
                        string sql = string.Format("SELECT * FROM {0} {1}", m_tableName, m_condition);
                        using (OleDbDataAdapter da = new OleDbDataAdapter(sql, conn))
                        {
                            DataSet ds = new DataSet();
                            da.Fill(ds, m_tableName);
                            return ds.Tables[0].Rows.Count;
                        }
                    }
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// total number of page
        /// </summary>
        public int Total
        {
            get
            {
                try
                {
                    int total = DataCount;
                    // No rows still counts as one page. Otherwise it rounds up: 23 rows at 10 per
                    // page gives 3. A zero page size makes Convert overflow, which yields 1.
                    return total == 0 ? 1 : Convert.ToInt32(Math.Ceiling((((double)total) / m_perPageCount)));
                }
                catch
                {
                    return 1;
                }
            }
        }

        /// <summary>
        /// current page number
        /// </summary>
        public int CurrentPageNubmer
        {
            get { return m_curPageNo; }
        }

        /// <summary>
        /// get information of page by designative number of page
        /// </summary>
        /// <param name="pageNo">number of page</param>
        /// <returns>the document about the current page</returns>
        private string GetContent(int pageNo)
        {
            // Rows on the requested page: with 23 rows, 10 per page and page 3, 23-30=-7, plus 10
            // gives 3. A non-negative result means a full page.
            int leftCount = DataCount - pageNo * m_perPageCount;
            if (leftCount < 0)
            {
                leftCount = leftCount + m_perPageCount;
            }
            else
            {
                leftCount = m_perPageCount;
            }
            // Reached when the page lies past the data, including page 1 of an empty table, so an
            // empty document is returned without querying.
            if (leftCount == 0)
            {
                LeftCount = m_perPageCount;
                return "<root />";
            }
            using (OleDbConnection conn = DBObject.GetConnection())
            {
                // The inner query takes the first pageNo*perPage rows, the middle one takes the
                // last leftCount of those in reversed order, and the outer one restores the order.
                // Here sortSql loses its first nine characters, so it must be at least nine long
                // or Remove throws.
                string sql = "SELECT * FROM (SELECT Top {0} * FROM (SELECT Top {1}  * FROM {2} {3} {5},{6} desc ) t1 {7},{6} asc) t2 {5} ";
                sql = string.Format(sql,
                                    leftCount,//{0},显示数量
                                    m_perPageCount * pageNo,//{1},总数量
                                    m_tableName,//{2} 表名
                                    m_condition,//{3},查询条件
                                    m_sortSql,//{4},排序语句
                                    this.DoubleSortSQL,//{5}单数据排序条件,起始ID
                                    m_sortSql.Remove(0, 9),//{6}单数据排序条件,终止ID
                                    this.DoubleSortSQL2);//{7}//双数据排序条件,终止ID
                using (OleDbDataAdapter da = new OleDbDataAdapter(sql, conn))
                {
                    DataSet ds = new DataSet();
                    da.Fill(ds, m_tableName);
                    
                    // Counts the unused slots on this page, not the rows returned.
                    LeftCount = m_perPageCount - ds.Tables[0].Rows.Count;
                    string retValue = ds.GetXml();
                    return retValue;
                }
            }
        }
        /// <summary>
        /// get information of page based upon designative action of page
        /// </summary>
        /// <param name="action">action of page</param>
        /// <returns>the document about the current page;;返回指定数据</returns>
        public string GetContent(PageAction action)
        {
            switch (action)
            {
                case PageAction.Head:
                    m_curPageNo = 1;
                    break;
                case PageAction.Pre:
                    m_curPageNo--;
                    if (m_curPageNo < 1) m_curPageNo = 1;
                    break;
                case PageAction.Next:
                    m_curPageNo++;
                    // Total is queried again here. The page is clamped so Next on the last page
                    // reloads that page.
                    if (m_curPageNo > this.Total) m_curPageNo = this.Total;
                    break;
                case PageAction.Tail:
                    m_curPageNo = this.Total;
                    break;
            }
            return GetContent(m_curPageNo);
        }
    }
}
