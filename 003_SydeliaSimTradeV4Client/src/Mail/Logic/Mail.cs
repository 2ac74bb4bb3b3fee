/*
 * Holds one mail record as plain fields behind get/set properties, with the body text fetched on
 * demand. The IMailBox given to the constructor is kept and is used only by the Content getter.
 * That getter asks the box for the text, keyed by the integer form of Id, the first time Content
 * is read while still empty. Every other property reads and writes its backing field directly,
 * with no checks, so each holds whatever the caller assigned or the type default if never set.
 * When a box is present, Id must be set before Content is first read.
 */
using System;

namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
    /// <summary>
    /// 邮件
    /// </summary>
    public class Mail
    {
        /// <summary>
        /// Source of the body text for on-demand loading; when null, Content only ever returns what
        /// was assigned to it.
        /// </summary>
        private IMailBox mailBox = null;
        /// <summary>
        /// Starts as string.Empty rather than null because the Content getter treats the empty
        /// string as "not loaded yet"; a null here would skip loading and be returned as is.
        /// </summary>
        private string content = string.Empty;
        
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="box">邮箱</param>
        public Mail(IMailBox box)
        {
            // Stored without a null check; passing null simply turns off on-demand loading of
            // Content.
            this.mailBox = box;
        }

        /// <summary>
        /// 主键
        /// </summary>
        private string id;

        /// <summary>
        /// 主键
        /// </summary>
        public string Id
        {
            // Kept as a string, but Content passes it to int.Parse, so with a box present it must
            // be a decimal integer in int range. Otherwise reading Content throws:
            // ArgumentNullException if unset, FormatException or OverflowException for bad text.
            get
            {
                return id;
            }
            set
            {
                this.id = value;
            }
        }

        /// <summary>
        /// 职业账户
        /// </summary>
        private string account;

        /// <summary>
        /// 职业账户
        /// </summary>
        public string Account
        {
            get
            {
                return account;
            }
            set
            {
                this.account = value;
            }
        }

        /// <summary>
        /// 邮件类型
        /// </summary>
        private MailType mailType;
        
        /// <summary>
        /// 邮件类型
        /// </summary>
        public MailType MailType
        {
            get
            {
                return mailType;
            }
            set
            {
                this.mailType = value;
            }
        }

        /// <summary>
        /// 发送者
        /// </summary>
        private string sender;

        /// <summary>
        /// 发送者
        /// </summary>
        public string Sender
        {
            get
            {
                return sender;
            }
            set
            {
                this.sender = value;
            }
        }

        /// <summary>
        /// 发送者状态
        /// </summary>
        private string sendererStatus;

        /// <summary>
        /// 发送者状态
        /// </summary>
        public string SendererStatus
        {
            get
            {
                return sendererStatus;
            }
            set
            {
                this.sendererStatus = value;
            }
        }

        /// <summary>
        /// 收件人
        /// </summary>
        private string receiver;

        /// <summary>
        /// 收件人
        /// </summary>
        public string Receiver
        {
            get
            {
                return receiver;
            }
            set
            {
                this.receiver = value;
            }
        }

        /// <summary>
        /// 收件人状态
        /// </summary>
        private string receiverStatus;

        /// <summary>
        /// 收件人状态
        /// </summary>
        public string ReceiverStatus
        {
            get
            {
                return receiverStatus;
            }
            set
            {
                this.receiverStatus = value;
            }
        }

        /// <summary>
        /// 发送时间
        /// </summary>
        private DateTime sentTime;

        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SentTime
        {
            // Never assigned inside this class, so it reads DateTime.MinValue until a caller sets
            // it; ReceivedTime behaves the same way.
            get
            {
                return sentTime;
            }
            set
            {
                this.sentTime = value;
            }
        }

        /// <summary>
        /// 接收时间
        /// </summary>
        private DateTime receivedTime;

        /// <summary>
        /// 接收时间
        /// </summary>
        public DateTime ReceivedTime
        {
            get
            {
                return receivedTime;
            }
            set
            {
                this.receivedTime = value;
            }
        }

        /// <summary>
        /// 合同号
        /// </summary>
        private string contractMark;

        /// <summary>
        /// 合同号
        /// </summary>
        public string ContractMark
        {
            get
            {
                return contractMark;
            }
            set
            {
                this.contractMark = value;
            }
        }

        /// <summary>
        /// 主题
        /// </summary>
        private string topic;

        /// <summary>
        /// 主题
        /// </summary>
        public string Topic
        {
            get
            {
                return topic;
            }
            set
            {
                this.topic = value;
            }
        }

        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Content
        {
            get
            {
                // Loading runs only while the field equals string.Empty and a box exists. Example:
                // a new Mail with Id "42" and a box calls GetMailContent(42) on its first read and
                // returns the cached text on later reads.
                if (content == string.Empty && mailBox != null)
                {
                    // Assigns through the setter, so the fetched text becomes the cached value. An
                    // empty result leaves the field empty, so every later read asks the box again.
                    // A null result makes the check above fail from then on, and null is returned
                    // with no further calls.
                    this.Content = mailBox.GetMailContent(int.Parse(this.Id));
                }
                return content;
            }
            set
            {
                // Assigning string.Empty makes the next read load from the box again, while
                // assigning null stops any loading.
                this.content = value;
            }
        }

        /// <summary>
        /// 是否已读
        /// </summary>
        private bool read;

        /// <summary>
        /// 是否已读
        /// </summary>
        public bool Read
        {
            // False until a caller sets it; Deleted starts the same way.
            get
            {
                return read;
            }
            set
            {
                this.read = value;
            }
        }

        /// <summary>
        /// 优先等级
        /// </summary>
        private int grade;

        /// <summary>
        /// 优先等级
        /// </summary>
        public int Grade
        {
            get
            {
                return grade;
            }
            set
            {
                this.grade = value;
            }
        }

        /// <summary>
        /// 账户类型，1：发送方/2：接收方
        /// </summary>
        private string accountClass;

        /// <summary>
        /// 账户类型，1：发送方/2：接收方
        /// </summary>
        public string AccountClass
        {
            // Stored as text, so the 1/2 codes in the summary are the strings "1" and "2"; nothing
            // here rejects other values.
            get
            {
                return accountClass;
            }
            set
            {
                this.accountClass = value;
            }
        }

        /// <summary>
        /// 是否已删除
        /// </summary>
        private bool deleted;

        /// <summary>
        /// 是否已删除
        /// </summary>
        public bool Deleted
        {
            get
            {
                return deleted;
            }
            set
            {
                this.deleted = value;
            }
        }

        /// <summary>
        /// 分数
        /// </summary>
        private float score;

        /// <summary>
        /// 分数
        /// </summary>
        public float Score
        {
            // No range is enforced; it reads 0 until set.
            get
            {
                return score;
            }
            set
            {
                this.score = value;
            }
        }

        /// <summary>
        /// 备注
        /// </summary>
        private string note;

        /// <summary>
        /// 备注
        /// </summary>
        public string Note
        {
            get
            {
                return note;
            }
            set
            {
                this.note = value;
            }
        }

        /// <summary>
        /// 审核类型，该邮件是否是审核邮件
        /// </summary>
        private MailAuditState auditingType;

        /// <summary>
        /// 审核类型，该邮件是否是审核邮件
        /// </summary>
        public MailAuditState AuditingType
        {
            // Until set it holds the MailAuditState member whose value is 0.
            get
            {
                return auditingType;
            }
            set
            {
                this.auditingType = value;
            }
        }

        /// <summary>
        /// 审核人
        /// </summary>
        private string auditor;

        /// <summary>
        /// 审核人
        /// </summary>
        public string Auditor
        {
            get
            {
                return auditor;
            }
            set
            {
                this.auditor = value;
            }
        }

        /// <summary>
        /// 查阅文件编号
        /// </summary>
        private int dirId;

        /// <summary>
        /// 查阅文件编号
        /// </summary>
        public int DirId
        {
            // Reads 0 until set; nothing here checks it against an existing file.
            get
            {
                return dirId;
            }
            set
            {
                this.dirId = value;
            }
        }

    }
}
