/*
 * Teacher-side window that shows one student's business list and documents in a hosted web
 * browser. The constructor stores the student key, and Load opens the page and uses that key as
 * the window title. OnLoad renders the business list with XSLT into the page's "content" element.
 * onselChange renders the documents of a chosen business into "content_doclist". UpdateDoc opens a
 * T_M00 form for a chosen document. The page must be loaded before these calls, because the
 * document and elements are used without null checks.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Client.ChatRoom;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Teacher
{
	/// <summary>
	/// TStudentDocList 的摘要说明。
	/// </summary>
	public class TStudentDocList : WebContainerForm
	{
		private AxSHDocVw.AxWebBrowser axWebBrowser1;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Data source for both the business list and the document list queries.
		/// </summary>
		private Teacher teacherclass=new Teacher();
		//私有变量
		private string m0101="";
		public TStudentDocList(string M0101)
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
			// Used as the key in every query and as the window title.
			m0101=M0101;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TStudentDocList));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(874, 575);
			this.axWebBrowser1.TabIndex = 3;
			// 
			// TStudentDocList
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(874, 575);
			this.Controls.Add(this.axWebBrowser1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "TStudentDocList";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "TStudentDocList";
			this.Load += new System.EventHandler(this.TStudentDocList_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void TStudentDocList_Load(object sender, System.EventArgs e)
		{
			this.InitializeWebControl(this, this.axWebBrowser1, "html-Teacher-dstDocList.html");
			this.Text=m0101;
		}
		public void OnLoad()
		{
			DataSet ds=teacherclass.StudentYWList(m0101);

			// The DataSet is serialised to XML and its CRLF line breaks are removed before the
			// XSLT transform.
			string xmlInfo = ds.GetXml().Replace("\r\n","");


			string xsltInfo = "html-Teacher-dstDocList-TopNew.xslt";
			mshtml.HTMLDocument htmlDocument = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
			mshtml.IHTMLElement dispContent = htmlDocument.getElementById("content");
			dispContent.innerHTML = Utility.XsltReader.Transform(xmlInfo, xsltInfo);

		}

		/// <summary>
		/// An empty business id does nothing; otherwise the document list element is replaced with
		/// the new rendering.
		/// </summary>
		public void onselChange(string ywid)
		{			if(ywid!="")
			{
				DataSet ds=teacherclass.StudentDocList(m0101,ywid);
				
				string xmlInfo = ds.GetXml().Replace("\r\n","");
				string xsltInfo = "html-Teacher-dstDocList.xslt";
				mshtml.HTMLDocument htmlDocument = (mshtml.HTMLDocument)this.axWebBrowser1.Document;
				mshtml.IHTMLElement dispContent = htmlDocument.getElementById("content_doclist");
				dispContent.innerHTML = Utility.XsltReader.Transform(xmlInfo, xsltInfo);
			}
		}
		public void UpdateDoc(string strM0002,string strM0004,string strM0005,string strM0011)
		{
			// A value of "0" opens nothing. Any other value opens a new, non-modal T_M00 window
			// filled with the student key and the given fields.
			if(strM0002!="0")
			{
				T_M00 m00 = new T_M00();
				m00.M0001=this.m0101;
				m00.M0002=strM0002;
				m00.M0004=strM0004;
				m00.M0005=strM0005;
				m00.M0011=strM0011;
				m00.Show();
			}

		}
	}
}
