/*
 * Defines the mail enumerations and the mail UI delegates. MailType starts at 0, while
 * DirectoryType starts at 1 and lists All and AllC02ByCurUser after the four boxes. MailAuditState
 * has explicit values 0 to 2. The show, close and hide delegates share the sender and EventArgs
 * signature.
 */
using System;

namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
    /// <summary>
    /// Mail类型枚举
    /// </summary>
    public enum MailType
    {
        Received,   //接收邮件
        Sent,   //已发送邮件
        Draft,  //草稿箱
        Fail,   // 发送失败
        Trash,   //删除邮件

    }

    /// <summary>
    /// Mail中文件夹类型
    /// </summary>
    public enum DirectoryType
    {
        ReceiveBox = 1,
        DraftBox,
        SentBox,
        TrashBox,
        All,
        AllC02ByCurUser,
    }

    /// <summary>
    /// 邮件审核状态机枚举
    /// </summary>
    public enum MailAuditState
    {
        None = 0,
        Auditing = 1,
        Audited = 2,
    }

    public delegate void ShowMailUIEventHandler(object sender, EventArgs args);

    public delegate void CloseMailUIEventHandler(object sender, EventArgs args);

    public delegate void HideMailUIEventHandler(object sender, EventArgs args);
}
