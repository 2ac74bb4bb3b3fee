/*
 * Static helpers for an AxWebBrowser control. GetHTMLElement finds an element by id in the loaded
 * page, and ExecScript runs a script string in the page's window as JavaScript. Both cast the
 * control's Document to an MSHTML HTMLDocument and pass any exception to
 * SessionHelper.ProcessException. After an exception, GetHTMLElement returns null and ExecScript
 * simply returns.
 */
using System;
using mshtml;

namespace Sydelia.SimTradeV4.Client.Common
{
    /// <summary>
    /// Summary description for WebPage.
    /// </summary>
    public class WebPageProcessor
    {
        /// <summary>
        /// 获取网页指定名称的控件
        /// </summary>
        /// <param name="wb">网页对象</param>
        /// <param name="id">网页元素标记名称</param>
        /// <returns></returns>
        public static IHTMLElement GetHTMLElement(AxSHDocVw.AxWebBrowser wb, string id)
        {
            try
            {
                HTMLDocument hd = (HTMLDocument)wb.Document;

                return hd.getElementById(id);
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }

            // Reached only when the lookup threw, so null here means a failure, not just a missing
            // element.
            return null;
        }

        /// <summary>
        /// 执行Javascript
        /// </summary>
        /// <param name="wb">网页对象</param>
        /// <param name="func">Javascript函数名称</param>
        public static void ExecScript(AxSHDocVw.AxWebBrowser wb, string func)
        {
            try
            {
                HTMLDocument hd = (HTMLDocument)wb.Document;

                IHTMLWindow2 win = (IHTMLWindow2)hd.parentWindow;

                win.execScript(func, "javascript");
            }
            catch (Exception ex)
            {
                SessionHelper.ProcessException(ex);
            }
        }
    }
}
