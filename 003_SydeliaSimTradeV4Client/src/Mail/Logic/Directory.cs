/*
 * Models one mailbox folder and keeps each of its mails twice: as Mail objects in a Hashtable
 * keyed by id, and as Mail elements in mailXmlDoc. The first read of the Mail property fetches the
 * folder's XML from the IMailBox, and the setter rebuilds every Mail object from that XML. Setting
 * IsValid to false makes the next read fetch again. MoveMail and DeleteMail call the mailbox first
 * and then update both the XML and the table, so the two stay in step.
 */
using System;
using System.Collections;
using System.Xml;
using System.Diagnostics;
using Sydelia.SimTradeV4.Client.Mail;
using Sydelia.SimTradeV4.Client.Mail.Logic;
using Sydelia.SimTradeV4.Client.Common;

namespace Sydelia.SimTradeV4.Client.Mail.Logic
{
	/// <summary>
	/// 邮箱目录
	/// </summary>
	public class Directory
	{
		//目录编号
		private int id;
		//目录名称
		private string name;
		//目录上级编号
		private int parentId;
		//邮件
		private Hashtable mailDatas;

        //更新邮箱
        private IMailBox mailBox = null;
        /// <summary>
        /// Last XML string assigned through the Mail setter. It stays empty until the first load,
        /// which is what CheckMailXML tests.
        /// </summary>
        private string mailXML = string.Empty;
        /// <summary>
        /// Has no root element until the Mail setter loads XML, so appending a mail before that
        /// fails inside the try and returns false.
        /// </summary>
        private XmlDocument mailXmlDoc = null;

        //更新邮箱
        private bool isValid = false;//是否已经更新邮件列表
        /// <summary>
        /// Setting this to false makes the next read of Mail fetch from the mailbox again.
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid;
            }
            set
            {
                isValid = value;
            }
        }
        /// <summary>
        /// Account name passed to GetMails when the folder is loaded.
        /// </summary>
        private string account = string.Empty;
        //修改邮箱图标
        private string iconName;
		/// <summary>
		/// 目录编号
		/// </summary>
		public int Id
		{
			get
			{
				return id;
			}
			set 
			{
				id = value;
			}
		}

		/// <summary>
		/// 目录名称
		/// </summary>
		public string Name
		{
			get
			{

				return name;
			}
			set 
			{
				name = value;
			}
		}
        /// <summary>
        /// 目录图标名称
        /// </summary>
        public string IconName
        {
            get
            {

                return iconName;
            }
            set
            {
                iconName = value;
            }
        }
		/// <summary>
		/// 上级目录编号
		/// </summary>
		public int ParentId 
		{
			get 
			{
				return parentId;
			}
			set 
			{
				parentId = value;
			}
		}

		/// <summary>
		/// 邮箱目录构造函数
		/// </summary>
        public Directory(IMailBox box,string user)
		{
            account = user;
            mailDatas = new Hashtable();

            //更新邮箱列表
            mailBox = box;
            mailXmlDoc = new XmlDocument();
        }
		
        /// <summary>
        ///  向目录中增加邮件信息
        /// </summary>
        /// <param name="mail">邮件信息</param>
        /// <returns>处理结果</returns>
		public bool AddMail(Mail mail)
		{
			try
			{
				// Hashtable.Add throws on a duplicate or null id. The exception is caught, the
				// method returns false, and the table is left unchanged.
				mailDatas.Add(mail.Id, mail);
				return true;
			}
			catch (Exception ex)
			{
				Trace.WriteLine(ex.Message);
			}

			return false;
		}

        /// <summary>
        ///  向目录中增加邮件信息
        /// </summary>
        /// <param name="mailXML">邮件XML</param>
        /// <param name="mail">邮件信息</param>
        /// <returns>处理结果</returns>
        private bool AddMail(string mailXML, Mail mail)
        {
            // Wraps the given XML in a new Mail element of this folder's document, appends it to
            // the root, and then adds the object to the table.
            XmlNode node = mailXmlDoc.CreateNode(XmlNodeType.Element, "Mail", "");
            node.InnerXml = mailXML;

            try
            {
                mailXmlDoc.DocumentElement.AppendChild(node);
                AddMail(mail);
                return true;
            }
            catch (Exception ex)
            {
                System.Console.WriteLine(ex.Message);
            }

            return false;
        }

        /// <summary>
        /// 移动邮件信息
        /// </summary>
        /// <param name="descDir">目标目录</param>
        /// <param name="mailId">邮件编号</param>
        /// <returns>处理结果</returns>
        public bool MoveMail(Directory descDir, string mailId)
        {
            //如果无有效盒子通道则直接返回false
            if (mailBox == null)
            {
                return false;
            }
            // Both folders are loaded before the move so that the source XML node can be found and
            // the destination has a root to append to.
            CheckMailXML();
            descDir.CheckMailXML();
   
            // The mailbox moves the mail first. Local data changes only if that succeeds, and is
            // moved back through the mailbox if the XML is incomplete.
            bool isMoved = mailBox.MoveMail(descDir.Id, mailId);

            //如果移动成功则 将目录下的文件数据移到指定目录下
            if (isMoved)
            {
                // The id is inserted without quotes, so for mailId "12" the expression
                // //Mail/A0501[text()=12] compares the text as a number.
                XmlNode node = mailXmlDoc.SelectSingleNode("//Mail/A0501[text()=" + mailId + "]");

                if (node == null)
                {
                    //回滚
                    mailBox.MoveMail(this.Id, mailId);
                    return false;
                }

                XmlNode mailNode = node.ParentNode;
                XmlNode dirNode = mailNode.SelectSingleNode("A0521");

                if (dirNode == null)
                {
                    //回滚
                    mailBox.MoveMail(this.Id, mailId);
                    return false;
                }

                // The copied XML records the destination id in A0521 before it is added to the
                // destination folder.
                dirNode.InnerText = descDir.Id.ToString();
                XmlNode parentNode = mailNode.ParentNode;

                Mail mail = mailDatas[mailId] as Mail;
                mail.DirId = descDir.Id;
                
                // The destination gets a new element with the same inner XML, and the same Mail
                // object with its DirId updated. The original element and table entry are then
                // removed from this folder.
                descDir.AddMail(mailNode.InnerXml, mail);

                parentNode.RemoveChild(mailNode);

                mailDatas.Remove(mailId);

                return true;
            }

            return false;
        }

        /// <summary>
        /// 删除邮件信息
        /// </summary>
        /// <param name="mailId">邮件编号</param>
        /// <returns>处理结果</returns>
        public bool DeleteMail(string mailId)
        {
            // The mailbox deletion must succeed first. The entry is then removed from the table,
            // and the XML node is found with the same numeric match as MoveMail.
            if (mailBox != null && mailBox.DeleteMail(FindMail(mailId)))
            {
                try
                {
                    mailDatas.Remove(mailId);

                    XmlNode node = mailXmlDoc.SelectSingleNode("//Mail/A0501[text()=" + mailId + "]");
                    XmlNode mailNode = node.ParentNode;
                    mailNode.ParentNode.RemoveChild(mailNode);

                    return true;
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(ex.Message);
                }
            }

            return false;
        }

        //更新邮箱列表 Get Mail XML
        public string Mail
        {
            get
            {
                // Fetches only when a mailbox exists and the folder has not been loaded. Without a
                // mailbox it returns the current document, which is an empty string before any
                // load.
                if (mailBox != null && this.isValid == false)
                {
                    this.Mail = mailBox.GetMails(account, this.Id);
                    this.isValid = true;
                }
                
                return mailXmlDoc.InnerXml;
            }
            set
            {
                // Replaces the document, clears the table, and creates one Mail for each Mail
                // element. A missing child element or a value that cannot be parsed throws out of
                // the setter and leaves the table only partly filled.
                mailXML = value;
                mailXmlDoc.LoadXml(mailXML);
                mailDatas.Clear();

                XmlNodeList nodeList = mailXmlDoc.SelectNodes("//Mail");
                for (int i = 0; i < nodeList.Count; i++)
                {
                    XmlNode node = nodeList[i];
                    Mail mail = new Mail(this.mailBox);

                    mail.Id = node.SelectSingleNode("A0501").InnerText;
                    mail.Account = node.SelectSingleNode("A0502").InnerText;
                    mail.MailType = (MailType)Int32.Parse(node.SelectSingleNode("A0503").InnerText);
                    mail.Sender = node.SelectSingleNode("A0504").InnerText;
                    mail.SendererStatus = node.SelectSingleNode("A0505").InnerText;
                    mail.Receiver = node.SelectSingleNode("A0506").InnerText;
                    mail.ReceiverStatus = node.SelectSingleNode("A0507").InnerText;
                    mail.SentTime = DateTime.Parse(node.SelectSingleNode("A0508").InnerText);
                    mail.ReceivedTime = DateTime.Parse(node.SelectSingleNode("A0509").InnerText);
                    mail.Topic = node.SelectSingleNode("A0511").InnerText;
                    mail.Read = Boolean.Parse(node.SelectSingleNode("A0513").InnerText);
                    mail.Grade = Int32.Parse(node.SelectSingleNode("A0514").InnerText);
                    mail.Deleted = Boolean.Parse(node.SelectSingleNode("A0516").InnerText);
                    mail.Score = Single.Parse(node.SelectSingleNode("A0517").InnerText);
                    mail.Note = node.SelectSingleNode("A0518").InnerText;
                    mail.AuditingType = (MailAuditState)Int32.Parse(node.SelectSingleNode("A0519").InnerText);
                    // DirId is set to this folder's id rather than read from the XML.
                    mail.DirId = this.Id;

                    // If two elements share an id, AddMail rejects the second one and returns
                    // false, and that result is ignored here.
                    this.AddMail(mail);
                }
            }
        }

        /// <summary>
        /// 根据邮件编号在目录中查找
        /// </summary>
        /// <param name="mailId">邮件编号</param>
        /// <returns>邮件信息</returns>
        public Mail FindMail(string mailId)
        {
            // Returns null when the id is not in the table.
            return mailDatas[mailId] as Mail;
        }

        //更新邮箱列表
        private void CheckMailXML()
        {
            // Loads the folder through the Mail getter only if nothing has been loaded yet. If
            // there is no mailbox, mailXML stays empty.
            if (this.mailXML == string.Empty)
            {
                mailXML = this.Mail;
            }
        }
    }
}
