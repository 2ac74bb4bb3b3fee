/*
 * Defines one bank operation. It exposes its page URL and receives its hosting form through a
 * write-only property. It reacts to page load and takes a request made of three strings. It also
 * supplies handlers for a session's started, message, closed and exception events.
 */
using Sydelia.March;

namespace Sydelia.SimTradeV4.Client.Bank
{
    /// <summary>
    /// Takes only the session event args, without the sender that Session_MessageReceived receives.
    /// </summary>
    public delegate void SessionMessageReceivedDelegate(Sydelia.March.SessionEventArgs e);

    public interface IBankOperation
    {
        //取该银行操作主页的URL
        string BankPageURL { get;}

        BankOperationForm BoForm { set;}

        //当页面加载完成
        void OnPageLoad();

        //银行操作请求
        void RequestOperation(string string0, string string1, string string2);

        //Session_Started, 当请求操作后Session创建完成调用
        void Session_Started(object sender, Sydelia.March.SessionEventArgs e);

        //Session_MessageReceived，操作返回结果
        void Session_MessageReceived(object sender, Sydelia.March.SessionEventArgs e);

        //Session_Closed，Session_closed
        void Session_Closed(object sender, Sydelia.March.SessionEventArgs e);

        //Session_ExceptionCaught, serssion exception occored
        void Session_ExceptionCaught(object sender, Sydelia.March.ExceptionEventArgs e);
    }
}
