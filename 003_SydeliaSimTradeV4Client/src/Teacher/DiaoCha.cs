/*
 * A fixed-size dialog that hosts a web page on a host named by the server. On Load it opens a
 * session and sends the user's credentials as message 34309. A passed check (34310) makes it send
 * 32818 for the user, and a successful 32819 reply stores the returned connection string and
 * navigates the browser to a URL built from the returned host and login ID. A failure along the
 * way, including a session close before that reply, exits the application; the URL's identifiers
 * are DES-encrypted and hex-encoded by Encode, which Decode reverses.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;


using Sydelia.Logger;
using Sydelia.March;
using Sydelia.March.Message.Binary;
using Sydelia.March.Utility;
using Sydelia.SimTradeV4.Client.Common;

using Sydelia.SimTradeV4.Client.OperationLogic;
using System.Text;
using System.Security.Cryptography;


namespace Sydelia.SimTradeV4.Client.Teacher
{
	public class DiaoCha : Sydelia.SimTradeV4.Client.UI.WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		Teacher teacherclass =new Teacher();
		private System.ComponentModel.Container components = null;

		Sydelia.March.ISession session = null;
		/// <summary>
		/// False from the moment the session starts until the 32819 reply is handled; a session
		/// close while it is false is treated as a failed connection and exits the application.
		/// </summary>
		private bool sessionState = true;
	
		/// <summary>
		/// The id given by the caller, added to the page URL as the y0101 query value without
		/// encryption.
		/// </summary>
		private string y0101 = "";
		public DiaoCha(string Y0101)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			this.y0101 = Y0101;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DiaoCha));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(974, 675);
			this.axWebBrowser1.TabIndex = 3;
			// 
			// DiaoCha
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(974, 675);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DiaoCha";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "TStudentDocList";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.TStudentScoreList_Closing);
			this.Load += new System.EventHandler(this.DiaoCha_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		#region ISessionEvents Member

		private void Session_Started_Async(object sender,SessionEventArgs e)
		{
			try
			{
				// Message 34309 carries the username and password; the server's 34310 reply to it
				// drives the next step.
				CommonMessage loginMessage = new CommonMessage(34309);
				loginMessage.String0 = ApplicationManager.Instance.Account.Username;
				loginMessage.String1 = ApplicationManager.Instance.Account.Password;
				e.Session.Send(loginMessage);
			}
			catch(Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		private void Session_Closed_Async(object sender,SessionEventArgs e)
		{
			try
			{
				if(!sessionState)
				{
					Exception exp = new Exception("连接失败15!");
					ApplicationManager.Instance.Exit(exp); 
				}
			}
			catch(Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		private void Session_MessageReceived_Async(object sender,SessionEventArgs e)
		{
			SessionMessageReceivedDelegate d = new SessionMessageReceivedDelegate(SessionMessageReceivedHandler);
			// Messages are handled on the form's thread through BeginInvoke because the handler
			// navigates the browser and closes the session.
			this.BeginInvoke(d, new object[1] {e});
		}


		private delegate void SessionMessageReceivedDelegate(SessionEventArgs e);
		private void SessionMessageReceivedHandler(SessionEventArgs e)
		{
			try
			{
				CommonMessage  message = e.Message as CommonMessage ;

				CommonMessage m4010 = null;
				switch(message.Id)
				{
					case 32819:		//从服务器返回请求				
						if(message.Int0==0)
						{
							// The connection string is stored before navigating; String1 and
							// String2 carry the host and login ID for the page URL.
							ApplicationManager.Instance.CommonSettings.ConnectionString = message.String0;
							string URLstr = message.String1;
							string LoginID = message.String2 ;
							OnLoad(URLstr,LoginID);
						}
						else
						{
							// A refused request shows the server's text and then exits the
							// application.
							Sydelia.SimTradeV4.Client.SimMessage.SimMessageWeb.ShowSimMessageWebForm(message.String0, 0);
							Exception exp = new Exception(message.String0);
							ApplicationManager.Instance.Exit(exp);
						}
						// The flag is set before the session is closed so the Closed handler
						// treats this close as expected.
						sessionState = true;
						session.Close();
						this.ControlWebBrowser(axWebBrowser1,true);
						break;	
					case 34310:						//口令校验通过
						if(message.Int0 == 0)
						{
							m4010 = new CommonMessage(32818);
							m4010.String0 = ApplicationManager.Instance.Account.Username;
							session.Send(m4010);	
						}
						break;
					default:
						break;
				}
			}
			catch(Exception exp)
			{
				ApplicationManager.Instance.Exit(exp);
			}
		}

		private void Session_ExceptionCaught_Async(object sender,ExceptionEventArgs e)
		{
			ApplicationManager.Instance.Exit(e.Cause);
		}


		


		#endregion
		private void DiaoCha_Load(object sender, System.EventArgs e)
		{
			// The browser starts blank; navigation to the real page waits for the server's 32819
			// reply.
			InitializeWebControlWithFullURL(this,axWebBrowser1,"about:blank");
	
			session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			session.Closed	+= new SessionEventHandler(Session_Closed_Async);
			session.ExceptionCaught += new ExceptionEventHandler(Session_ExceptionCaught_Async);
			session.MessageReceived	+= new SessionEventHandler(Session_MessageReceived_Async);
			session.Started += new SessionEventHandler(Session_Started_Async);
			// Marks the exchange as unfinished, so a close before the 32819 reply exits the
			// application.
			sessionState = false;

			session.Start();
            this.Text = "POCIB";
		}


		public void OnLoad(string URLstr,string LoginID)
		{
			string databasename = OperationHelper.DataBaseName ;
			// The login ID, the database name and a fixed 0 flag are each encrypted with Encode
			// before going into the query string; its hex output needs no further URL escaping.
			LoginID=Encode(LoginID,"CHANGEME");

			/*		请求文件	*/
			databasename = Encode(databasename,"CHANGEME");
			string UserFlag =Encode("0","CHANGEME");
			string sURLstr=string.Format("http://{0}/Teacher/WenJuan.aspx?A0113={1}&databasename={2}&UserFlag={3}&y0101={4}",
				URLstr,LoginID,databasename,UserFlag,this.y0101);
			Object Flags = null;
			axWebBrowser1.Navigate(sURLstr,ref Flags,ref Flags,ref Flags,ref Flags);
		}

		private void TMainForm_Closed(object sender, System.EventArgs e)
		{
			System.Windows.Forms.Application.Exit();
		}

		public void onClickDst(string dstid)
		{
			// Opens a modal form for the given id; the call returns only after that dialog is
			// closed.
			TStudentDocList t= new TStudentDocList(dstid);
			t.ShowDialog();
		}

		public void onClickDsc(string dstid)
		{
			TStudentScoreList t =new TStudentScoreList(dstid);
			t.ShowDialog();
		}

		private void TStudentScoreList_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			try
			{
			// Unhooking all four handlers stops session events from reaching this form once it
			// closes; any error here is swallowed so the form still closes.
			session.Closed	-= new SessionEventHandler(Session_Closed_Async);
			session.ExceptionCaught -= new ExceptionEventHandler(Session_ExceptionCaught_Async);
			session.MessageReceived	-= new SessionEventHandler(Session_MessageReceived_Async);
			session.Started -= new SessionEventHandler(Session_Started_Async);
			}
			catch(Exception )
			{
			}
		}


		//DES加密

		/// <summary>
		/// 加密
		/// </summary>
		public static string Encode(string str,string key)
		{
			//设置密钥及密钥向量
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			// The first eight characters of the key, as ASCII, serve as both the DES key and the
			// IV, so a key shorter than eight characters makes Substring throw.
			descsp.Key = Encoding.ASCII.GetBytes(key.Substring(0,8));
			descsp.IV = Encoding.ASCII.GetBytes(key.Substring(0,8));
			// Text is turned into GB2312 bytes, and FlushFinalBlock pads the data to a whole
			// 8-byte block, so a one-byte input such as 0 gives 8 encrypted bytes.
			byte[] inputByteArray = Encoding.GetEncoding("GB2312").GetBytes(str);
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateEncryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray, 0, inputByteArray.Length);
			cs.FlushFinalBlock();
			StringBuilder ret = new StringBuilder();
			foreach (byte b in ms.ToArray())
			{
				// Each byte becomes two uppercase hex digits, so 8 encrypted bytes give a
				// 16-character string.
				ret.AppendFormat("{0:X2}", b);
			}
			ms.Close();
			return ret.ToString();
		}
		/// <summary>
		/// 解密
		/// </summary>
		public static string Decode(string str,string key)
		{
			DESCryptoServiceProvider descsp = new DESCryptoServiceProvider();
			descsp.Key = Encoding.ASCII.GetBytes(key.Substring(0,8));
			descsp.IV = Encoding.ASCII.GetBytes(key.Substring(0,8));
			// Each pair of hex digits is parsed back into one byte; integer division drops a
			// trailing odd character, and a non-hex pair makes Convert.ToInt32 throw.
			byte[] inputByteArray = new byte[str.Length/2];
			for (int x = 0; x < str.Length/2; x++)
			{
				int i = (Convert.ToInt32(str.Substring(x * 2, 2),16));
				inputByteArray[x] = ((byte)i);
			}
			MemoryStream ms = new MemoryStream();
			CryptoStream cs = new CryptoStream(ms, descsp.CreateDecryptor(), CryptoStreamMode.Write);
			cs.Write(inputByteArray,0,inputByteArray.Length);
			cs.FlushFinalBlock();
			ms.Close();

			// MemoryStream.ToArray still returns the data after Close, and the bytes are read back
			// as GB2312 to match Encode.
			return Encoding.GetEncoding("GB2312").GetString(ms.ToArray());
		}
		
	}
}
