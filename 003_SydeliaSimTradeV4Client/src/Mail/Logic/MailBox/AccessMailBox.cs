/*
 * Reads mail rows from table C02 through DBObject and returns them as DataSet XML. It also
 * supplies a fixed XML list of the default mailbox directories. Each query is limited to one
 * account in C0201. The account text is escaped by EscapeSqlText before it is formatted into the
 * SQL string, while numeric arguments are inserted as formatted integers.
 */
using System;
using Sydelia.SimTradeV4.Client.Mail.Logic.MailBox;

namespace Sydelia.SimTradeV4.Client.Mail.Logic.MailBox
{
    /// <summary>
    /// 邮箱数据存取器
    /// </summary>
    public class AccessMailBox
    {


        /// <summary>
        /// 默认提供收件箱、草稿箱、已发送三个目录
        /// </summary>
        public string DirectoriesAsXml
        {
            get
            {
                // Three dir elements with ids 1 to 3, each marked locked=1, with the icon names
                // receive, draft and sent.
                return "<root><dir><locked>1</locked><id>1</id><name>收件箱</name><icon>receive</icon></dir>"
                    + "<dir><locked>1</locked><id>2</id><name>草稿箱</name><icon>draft</icon></dir>"
                    + "<dir><locked>1</locked><id>3</id><name>已发送</name><icon>sent</icon></dir></root>";
            }
        }


        /// <summary>
        /// 修改邮件
        /// </summary>
        public bool UpdateMail(Mail mail)
        {
            throw new Exception("该方法还未实现。");
        }






        public string GetMails(string account,int operationNo,int type)
        {
            // Selects rows for one account with the given C0203 and C0215 values and C0228=0,
            // newest C0202 first. The query is passed to the string overload, which returns the
            // DataSet as XML.
            string sql = string.Format("SELECT C0201,C0202,C0215,C0217,C0210,C0216,C0207,C0209,C0204,C0206,C0212 FROM C02 WHERE C0201='{0}' AND C0203={1} AND C0215={2} AND C0228=0 ORDER BY C0202 DESC", EscapeSqlText(account), operationNo,type);
            return GetMails(sql); 
        }
        /// <summary>
        /// 指定SQL语句获取邮件
        /// </summary>
        public string GetMails(string sql)
        {
            System.Data.DataSet ds = DBObject.GetDataSet(sql);
            return ds.GetXml();
        }

        /// <summary>
        /// 获取邮件正文
        /// </summary>
        public string GetMailContent(string account, int sn)
        {
            string sql = string.Format("SELECT C0213 FROM C02 WHERE C0201='{0}' AND C0202={1}", EscapeSqlText(account), sn);
            System.Data.DataSet ds = DBObject.GetDataSet(sql);
            // Takes the first matching row. If the account and sn match no row, Rows[0] throws
            // instead of returning an empty string.
            return ds.Tables[0].Rows[0]["C0213"].ToString();
        }
        /// <summary>
        /// 读取一封邮件
        /// </summary>
        public string GetMail(string account, int mailId)
        {
            string sql = string.Format("SELECT * FROM C02 WHERE C0201='{0}' AND C0202={1}", EscapeSqlText(account), mailId);
            System.Data.DataSet ds = DBObject.GetDataSet(sql);
            // Returns every column of the matching row as DataSet XML rather than a single value.
            return ds.GetXml();
        }

        /// <summary>
        /// 向指定目录添加一封邮件。
        /// </summary>
        /// <param name="mailDir">需要保存的目录</param>
        public bool AddMail(ref Mail mail, Directory mailDir,string account)
        {
            throw new Exception("该方法还未实现。");
        }
        /// <summary>
        /// 删除邮件
        /// </summary>
        public bool DeleteMail(Mail mail)
        {
            throw new Exception("该方法还未实现。");
        }
        /// <summary>
        /// 修改某邮件的已读状态
        /// </summary>
        /// <param name="read">true-表示已读；false-表示未读</param>
        public bool ChangeMailReadState(bool read, Mail mail)
        {
            throw new Exception("该方法还未实现。");
        }

        /// <summary>
        /// 转义SQL文本中的单引号
        /// </summary>
        private static string EscapeSqlText(string value)
        {
            // A null value becomes an empty string, and each single quote is doubled. For example,
            // O'Neil becomes O''Neil, so the text stays inside the '{0}' literal.
            return (value ?? "").Replace("'", "''");
        }
    }
}
