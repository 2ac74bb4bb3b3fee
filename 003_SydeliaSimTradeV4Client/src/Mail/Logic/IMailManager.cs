/*
 * Ties one mail UI and one mail box together through two read-write properties.
 */
namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
    /// <summary>
    /// 邮箱业务的 总监
    /// </summary>
    public interface IMailManager
    {
        IMailUI MailUI { get; set;}
        IMailBox MailBox { get; set;}
    }
}
