/*
 * Shows a fixed-size window whose whole client area is a web browser that loads the current
 * account's photo page from the configured site. The constructor encodes the account username and
 * the database name with OperationHelper.Encode and puts both into the query string. It then sets
 * this form as the browser's OLE client site and navigates. Being a WebContainerForm, the form
 * then receives the browser's host callbacks, such as context menu and key handling.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AxSHDocVw;


using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Utility;

using Sydelia.March;
using Sydelia.March.Utility;

using System.Drawing.Imaging;

using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Admin
{
	/// <summary>
	/// 修改头像窗体
	/// </summary>
	/// <remarks>
	///		
	/// </remarks>
    public class ModifyFace : WebContainerForm
	{
		#region 私有变量
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		private Sydelia.March.ISession session = null;
		private System.ComponentModel.Container components = null;

        private System.String fA0401 = "";
        #endregion
        
		/// <summary>
		/// 无参构造函数
		/// </summary>
		/// <remarks>
		///		
		/// </remarks>
		public ModifyFace()
		{
			// 初始化组件
			InitializeComponent();

			// The username is read once here and kept in fA0401; the URL below uses only its
			// encoded form.
			this.fA0401 = ApplicationManager.Instance.Account.Username;
			session = SessionFactory.CreateSession(ApplicationManager.Instance.Connectivity);
			string databsename = OperationHelper.Encode(OperationHelper.DataBaseName, "ENCODE_KEY");
			string userid = OperationHelper.Encode(this.fA0401, "ENCODE_KEY");
			string url = ApplicationManager.Instance.CommonSettings.SiteUrl + "/Company/14/UserPhoto.aspx?userid="+ userid +"&databasename=" + databsename + "";
			Interop.MSHTMLHost.IOleObject oleObject =
				this.axWebBrowser1.GetOcx() as Interop.MSHTMLHost.IOleObject;
			// The form is set as client site before Navigate2, so the page loads under this form's
			// host handlers.
			oleObject.SetClientSite( this );
			
			// Navigate2 takes every argument by ref as object, so the URL and a shared null for
			// the unused optional arguments must be held in locals.
			object url1 = url;
			object nullobj = null;

			this.axWebBrowser1.Navigate2(ref url1,ref nullobj,ref nullobj,ref nullobj,ref nullobj);
		}

		/// <summary>
		/// 退出清理操作
		/// </summary>
		/// <remarks>
		///		
		/// </remarks>
		protected override void Dispose( bool disposing )
		{
			// When called from a finalizer (disposing false), managed components are left alone
			// and only the base cleanup runs.
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ModifyFace));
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
			this.axWebBrowser1.TabIndex = 1;
			// 
			// ModifyFace
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(600, 420);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ModifyFace";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string uiLanguage = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (uiLanguage == "Default")
            {
                this.Text = "修改头像";
            }
            else
            {
                this.Text = "Modify Avatar";
            }
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
