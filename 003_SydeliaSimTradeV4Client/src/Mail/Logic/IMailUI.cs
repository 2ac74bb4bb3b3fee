namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
    /// <summary>
    /// 邮箱用户界面接口 只定义编辑邮件的方法 用于Trader中回复邮件
    /// </summary>
    public interface IMailUI
    {
        //邮件管理器
        IMailManager MailManager { get; set;}
    }
}
