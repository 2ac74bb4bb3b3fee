/*
 * Hosts an embedded web browser for the teacher's start page and signs in through a short-lived
 * session. On load, the form shows a local page, opens a session and starts a background thread
 * that sends a message every 30 seconds. When the session starts, it sends the account's
 * credentials. Replies are handled on the UI thread: success stores a connection string and sends
 * the browser to a web page whose query values are DES-encoded with Encode. The session is then
 * closed. Public onClick methods open the student, score, survey and company forms.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Threading;
using System.IO;

using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.UI;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.SimTradeV4.Client.CompanyAdmin;
namespace Sydelia.SimTradeV4.Client.Teacher
{
    public class TMainForm : WebContainerForm
    {
        private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private Teacher teacherclass = new Teacher();
		/// <summary>
		/// Used only for the sign-in exchange and closed once the reply is handled.
		/// </summary>
		private ISession session = null;
		/// <summary>
		/// While this is false, any Closed event counts as a failed connection and exits the
		/// application.
		/// </summary>
		private bool sessionState = true;
         
        /// <summary>
        /// Its first 8 characters are both the DES key and the IV for Encode and Decode, so it must
        /// be at least 8 characters long.
        /// </summary>
        private string key = "KEY_HERE";
		
		/// <summary>
		/// 设计器所需的变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
        public TMainForm()
        {
            InitializeComponent();
            
        }
		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TMainForm));
            this.axWebBrowser1 = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowser1
            // 
            this.axWebBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowser1.Enabled = true;
            this.axWebBrowser1.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowser1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowser1.OcxState")));
            this.axWebBrowser1.Size = new System.Drawing.Size(1018, 723);
            this.axWebBrowser1.TabIndex = 2;
            // 
            // TMainForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(1018, 723);
            this.Controls.Add(this.axWebBrowser1);
            this.Name = "TMainForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "POCIB";
            this.Load += new System.EventHandler(this.TMainForm_Load);
            this.Closed += new System.EventHandler(this.TMainForm_Closed);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
            this.ResumeLayout(false);

		}
		#endregion

        private void TMainForm_Load(object sender, System.EventArgs e)
        {
            InitializeWebControl(this, this.axWebBrowser1, "html-Teacher-dstList.html");
            session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
            // The handlers are attached before Start so that the Started event cannot be missed.
            session.Closed += new SessionEventHandler(Session_Closed_Async);
            session.ExceptionCaught += new ExceptionEventHandler(Session_ExceptionCaught_Async);
            session.MessageReceived += new SessionEventHandler(Session_MessageReceived_Async);
            session.Started += new SessionEventHandler(Session_Started_Async);


            sessionState = false;
            session.Start();

            // As a background thread, it does not keep the process alive after the form closes.
            Thread keepAliveThread = new Thread(new ThreadStart(this.KeepAliveThreadMain));
            keepAliveThread.IsBackground = true;
            keepAliveThread.Start();
        }

        private void KeepAliveThreadMain()
        {

            try
            {
                while (true)
                {
                    try
                    {
                        // The message is sent through ApplicationManager, not this session. Send
                        // errors are ignored, so the loop keeps running until the process ends.
                        CommonMessage msg = new CommonMessage(34448);

                        ApplicationManager.Instance.Send(msg);
                    }
                    catch (Exception)
                    {

                    }
                    System.Threading.Thread.Sleep(30000);
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// 开始会话
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Session_Started_Async(object sender, SessionEventArgs e)
        {
            try
            {
                //发消息连接数据中心
              CommonMessage command =
                          new CommonMessage(34309);

                // The reply to this message arrives as id 32819 in SessionMessageReceivedHandler.
                command.String0 = ApplicationManager.Instance.Account.Username;
                command.String1 = ApplicationManager.Instance.Account.Password;

                e.Session.Send(command);
            }
            catch (Exception err)
            {
                ApplicationManager.Instance.Exit(err);
            }
        }

        /// <summary>
        /// 会话正常关闭
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Session_Closed_Async(object sender, SessionEventArgs e)
        {
            try
            {
                // A close before the sign-in reply is handled is treated as a connection failure
                // and ends the application.
                if (!sessionState)
                {
                    Exception err = new Exception("连接失败16!");
                    ApplicationManager.Instance.Exit(err);
                }
            }
            catch (Exception err)
            {
                ApplicationManager.Instance.Exit(err);
            }
        }

        private void Session_MessageReceived_Async(object sender, SessionEventArgs e)
        {
            // Session events are handed to the form's UI thread with BeginInvoke, so the handler
            // can drive the browser control and open forms.
            this.BeginInvoke(new SessionMessageReceivedDelegate(SessionMessageReceivedHandler), e);
        }

        private void SessionMessageReceivedHandler(SessionEventArgs e)
        {
            try
            {
                CommonMessage msg = e.Message as CommonMessage;
                // Ids other than the two handled here are ignored.
                switch (msg.Id)
                {
                    case 32819://连接数据中心返回消息处理

                        if (msg.Int0 == 0)
                        {
                            // On success, String0 becomes the global connection string, and
                            // String2 is the login id used to build the page address.
                            ApplicationManager.Instance.CommonSettings.ConnectionString = msg.String0;
                            string URLstr = msg.String1;
                            string LoginID = msg.String2;
                          
                            OnLoad(URLstr, LoginID);

                        }
                        else
                        {
                            // On failure, String0 is shown and the application exits.
                            SimMessageWeb.ShowSimMessageWebForm(msg.String0,0);
                            Exception err = new Exception(msg.String0);
                            ApplicationManager.Instance.Exit(err);
                        }

                        // The flag is set before Close so that this deliberate close does not
                        // trigger the failure path in Session_Closed_Async.
                        sessionState = true;
                        session.Close();
                        this.ControlWebBrowser(this.axWebBrowser1, true);
                        break;

                    case 34310:
                        // When Int0 is 0, message 32818 with the current username is sent back on
                        // the same session.
                        if (msg.Int0 == 0)
                        {
                            CommonMessage newmsg = new CommonMessage(32818);

                            newmsg.String0 = ApplicationManager.Instance.Account.Username;

                            session.Send(newmsg);
                        }
                        break;
                }
            }
            catch (Exception err)
            {
                ApplicationManager.Instance.Exit(err);
            }
        }

        /// <summary>
        /// 会话遇到异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Session_ExceptionCaught_Async(object sender, ExceptionEventArgs e)
        {
            ApplicationManager.Instance.Exit(e.Cause);
        }

        private delegate void SessionMessageReceivedDelegate(SessionEventArgs e); 

  

        public void OnLoad(string URLstr, string LoginID)
        {
            string dataBaseName = Sydelia.SimTradeV4.Client.OperationLogic.OperationHelper.DataBaseName;
            // The login id, the database name and the flag "0" are each DES-encoded with the same
            // key and placed in the query string under HRSiteUrl.
            LoginID = Encode(LoginID, key);
            dataBaseName = Encode(dataBaseName, key);
            string flag = Encode("0", key);
            string url = string.Format("{0}/Admin/UserListOfTeacher.aspx?A0113={1}&databasename={2}&UserFlag={3}", ApplicationManager.Instance.CommonSettings.HRSiteUrl, LoginID, dataBaseName, flag);
            object timeout = null, post = null, referer = null, flags = null;
            this.axWebBrowser1.Navigate(url, ref timeout, ref post, ref referer, ref flags);
        }

        private void TMainForm_Closed(object sender, System.EventArgs e)
        {
            // Closing this form ends the whole application.
            Application.Exit();
        }
		
		public void onClickDst(string dstid)
        {
			TStudentDocList TSDF = new TStudentDocList(dstid);
			// The student and score lists open as modal dialogs.
			TSDF.ShowDialog();
		}
		public void onClickDsc(string dstid)
        {
			TStudentScoreList TSDF = new TStudentScoreList(dstid);
			TSDF.ShowDialog();
		}
		/// <summary>
		/// 调查问卷
		/// </summary>
		/// <param name="Y0101"></param>
		public void onClickDiaoCha(string Y0101)
        {
			DiaoCha TSDF = new DiaoCha(Y0101);
			TSDF.ShowDialog();
		}
		/// <summary>
		/// 模拟在线
		/// </summary>
		/// <param name="A0401"></param>
		/// <param name="A0418"></param>
		public void onClickZaiXian(string A0401,string A0418)
		{
            // Overwrites the global account with the selected user before opening the company
            // form, so code that later reads the account sees that user.
            ApplicationManager.Instance.Account.Username = A0401;
            ApplicationManager.Instance.Account.ExternalUserId = A0418;

			CompanyInfoWebForm CompanyInfoWebF = new CompanyInfoWebForm();
			// Unlike the other forms, this one opens non-modally.
			CompanyInfoWebF.Show();

		}
		#region  加密和解密代码
		/// <summary>
		/// des转密
		/// </summary>
		/// <param name="str"></param>
		/// <param name="key"></param>
		/// <returns></returns>
        public static string Encode(string str,string key) 
        {
            // Uses DES with the platform defaults, CBC mode and PKCS7 padding, and returns the
            // ciphertext as uppercase hex.
            System.Security.Cryptography.DESCryptoServiceProvider dsp = new System.Security.Cryptography.DESCryptoServiceProvider(); 

            dsp.Key= System.Text.Encoding.ASCII.GetBytes(key.Substring(0,8)); 
            dsp.IV=System.Text.Encoding.ASCII.GetBytes(key.Substring(0,8)); 
 
            // The text is converted to GB2312 bytes. Padding fills up to the next 8-byte block: 3
            // bytes become 8 bytes, or 16 hex characters, and 8 bytes become 16 bytes, or 32 hex
            // characters.
            byte[] inputByteArray=System.Text.Encoding.GetEncoding("GB2312").GetBytes(str); //把字符串放到byte数组中 
            System.IO.MemoryStream ms=new System.IO.MemoryStream(); //创建其支持存储区为内存的流 
            System.Security.Cryptography.CryptoStream cs=new System.Security.Cryptography.CryptoStream(ms,dsp.CreateEncryptor(),System.Security.Cryptography.CryptoStreamMode.Write); //将数据流链接到加密转换的流 
            cs.Write(inputByteArray, 0, inputByteArray.Length); 
            cs.FlushFinalBlock(); 
            System.Text.StringBuilder ret=new System.Text.StringBuilder(); 
            foreach(byte b in ms.ToArray()) 
            { 
                // Each byte becomes two uppercase hex digits, so Decode can read the text back in
                // pairs.
                ret.AppendFormat("{0:X2}",b); 
            } 
            ms.Close(); 
            return ret.ToString();
        }
        /// <summary>
		/// des解密
		/// </summary>
		/// <param name="str"></param>
		/// <param name="key"></param>
		/// <returns></returns>
        public static string Decode(string str,string key) 
        {
            System.Security.Cryptography.DESCryptoServiceProvider dsp=new System.Security.Cryptography.DESCryptoServiceProvider(); 
            dsp.Key= System.Text.Encoding.ASCII.GetBytes(key.Substring(0,8)); 
            dsp.IV= System.Text.Encoding.ASCII.GetBytes(key.Substring(0,8)); 

            // Hex pairs are parsed back into bytes; for example, "0A1F" gives 10 and 31. A
            // trailing odd character is ignored.
            byte[] inputByteArray=new byte[str.Length/2]; 
            for(int x=0;x<str.Length/2;x++) 
            { 
                int i=(System.Convert.ToInt32(str.Substring(x*2,2),16)); 
                inputByteArray[x]=(byte)i; 
            } 

            System.IO.MemoryStream ms = new System.IO.MemoryStream(); 
            System.Security.Cryptography.CryptoStream cs=new System.Security.Cryptography.CryptoStream(ms,dsp.CreateDecryptor(),System.Security.Cryptography.CryptoStreamMode.Write); 
            cs.Write(inputByteArray, 0, inputByteArray.Length); 
            cs.FlushFinalBlock(); 
            // MemoryStream.ToArray still returns the data after Close.
            ms.Close(); 
        
            return System.Text.Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
        }
		#endregion

    }


}
