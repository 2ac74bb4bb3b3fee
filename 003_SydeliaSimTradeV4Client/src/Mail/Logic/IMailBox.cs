using System.Collections;

namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
    /// <summary>
    /// 信箱的接口
    /// </summary>
    public interface IMailBox
    {
        /// <summary>
        /// Returns the directory list serialised as XML text.
        /// </summary>
        string DirectoriesAsXml { get;}

        /// <summary>
        /// 初始化数据,包括文件夹与每一个文件夹中的邮箱 
        /// </summary>
        /// <returns></returns>
        bool Initialize();

        /// <summary>
        /// 用mail替换旧的mail
        /// </summary>
        /// <param name="mail"></param>
        /// <returns></returns>
        bool UpdateMail(Mail mail);

        /// <summary>
        /// 获得一个文件夹内所有mail的head组成的XmlString
        /// </summary>
        /// <param name="account"></param>
        /// <param name="dirId"></param>
        /// <returns></returns>
        string GetMails(string account, int dirId);

        /// <summary>
        /// 得到邮件的主体信息
        /// </summary>
        /// <param name="mailId"></param>
        /// <returns></returns>
        string GetMailContent(int mailId);

        /// <summary>
        /// 向指定的文件夹中添加邮件
        /// </summary>
        /// <param name="mail"></param>
        /// <param name="mailDir"></param>
        /// <returns></returns>
        bool AddMail(ref Mail mail, Directory mailDir, string account);

        /// <summary>
        /// 删除邮件
        /// </summary>
        /// <param name="mail"></param>
        /// <returns></returns>
        bool DeleteMail(Mail mail);

        /// <param name="read"></param>
        /// <param name="mail"></param>
        /// <returns></returns>
        bool ChangeMailReadState(bool read, Mail mail);

        /// <summary>
        /// 移动邮件
        /// </summary>
        /// <param name="descDirId"></param>
        /// <param name="mailId"></param>
        /// <returns></returns>
        bool MoveMail(int descDirId, string mailId);

        /// <summary>
        /// 得到指定用户的目录列表
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        System.Collections.ArrayList GetDirs(string account);

        /// <summary>
        /// 添加新目录
        /// </summary>
        /// <param name="dir"></param>
        /// <param name="dirName"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        int AddDirectory(Directory dir, string dirName, string account);

        /// <summary>
        /// 重命名目录
        /// </summary>
        /// <param name="dirName"></param>
        /// <param name="dirId"></param>
        /// <returns></returns>
        bool RenameDir(string dirName, int dirId);

        /// <summary>
        /// 删除目录
        /// </summary>
        /// <param name="dirId"></param>
        /// <returns></returns>
        bool DeleteDir(int dirId);
    }
}
