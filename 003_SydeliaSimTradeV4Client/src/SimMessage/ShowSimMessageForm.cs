/*
 * Shows a prompt message in an embedded browser. The parameterised constructor stores the message,
 * the module and code strings and the current account name. On Load the form sends a CommonMessage
 * with the user, module, code and "0" through ApplicationManager, then loads html-SimMessage.html
 * into the browser. OnLoad wraps the message and the help file name in XML and renders them
 * through html-SimMessage.xslt into the page's content element. Exit closes the form, and HelpMe
 * opens helpfilename through ApplicationManager.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sydelia.March.Message.Binary;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.SimMessage
{
	/// <summary>
	/// Summary description for ShowSimMessageForm.
	/// </summary>
	public class ShowSimMessageForm : WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private string sMessage;
		private int errorGrading;
		private string sModuleStr;
		private string sCodeStr;
		private string UsersID;
		/// <summary>
		/// Set by the caller before the form loads; OnLoad embeds it in the rendered XML and HelpMe
		/// opens it.
		/// </summary>
		public string helpfilename="";        

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ShowSimMessageForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

    
		public ShowSimMessageForm(string ModuleStr,string CodeStr,string strMessage,int ErrorGrading)
		{
			
			sMessage=strMessage;
			errorGrading=ErrorGrading;
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			// Read from the current account and sent as the first string of the request made on
			// Load.
			UsersID=ApplicationManager.Instance.Account.Username;
			sModuleStr=ModuleStr;
			sCodeStr=CodeStr;
      Console.WriteLine(errorGrading);
		}
 


		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ShowSimMessageForm));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(600, 420);
			this.axWebBrowser1.TabIndex = 6;
			// 
			// ShowSimMessageForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(600, 420);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ShowSimMessageForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			string languageVersion = ApplicationManager.Instance.CommonSettings.UILanguage;
			if(languageVersion=="Default"){
				this.Text = "提示";
			}else{
				this.Text = "Prompt";
			}
 
			this.TopMost = true;
			this.Load += new System.EventHandler(this.ShowSimMessageForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private void ShowSimMessageForm_Load(object sender, System.EventArgs e)
		{
			try
			{
				CommonMessage reqMsg=new CommonMessage(34595);
 
				reqMsg.String0	=this.UsersID;			//用户帐号
				reqMsg.String1	=this.sModuleStr;		//模块编号
				reqMsg.String2	=this.sCodeStr;			//资料接收单位
				reqMsg.String3	="0";

                ApplicationManager.Instance.Send(reqMsg);
			}
			catch(Exception Ex)
			{
				// A failed send is passed to ApplicationManager.Exit instead of only closing this
				// form.
				ApplicationManager.Instance.Exit(Ex);
			}
			
			//【目  的】加载业务界面(Html文件)
			//【参数说明】
			//form：					当前窗口，业务界面上的控件都关联到此窗口
			//axWebBrowser1：		    当前窗口上的控件，用来加载业务界面
			//html-SimMessage.html：		INI文件配置的相对路径下的Html文件名
			InitializeWebControl(this, axWebBrowser1, @"html-SimMessage.html");
		}

		/// <summary>
		/// HTML初始化完毕后调用此函数
		/// </summary>
		public void OnLoad()
		{
			// Both values sit inside CDATA sections, so markup characters in the message reach the
			// XSLT as text.
			string inputXml=String.Format("<root><MessageStr><![CDATA[{0}]]></MessageStr><helpfilename><![CDATA[{1}]]></helpfilename></root>",
				sMessage,helpfilename);

			string strDataXslt = @"html-SimMessage.xslt";
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument)axWebBrowser1.Document;
			mshtml.IHTMLElement outputEle = doc.getElementById("content");
			outputEle.innerHTML=XsltReader.Transform(inputXml,strDataXslt);
	 
		}
		/// <summary>
		/// 关闭窗口
		/// </summary>
		public void Exit()
		{
			this.Close();

		}

        public void HelpMe()
        {
            ApplicationManager.Instance.OpenLink(helpfilename);
        }
	}
}
