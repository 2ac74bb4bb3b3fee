/*
 * Builds a fixed-size, centred window that hosts a CompanyInfoWebCtrl filling the whole client
 * area. InitializeComponent sets up the window and picks an English or Chinese title from the UI
 * language setting. The constructor then creates the control, passing it this form, and adds it to
 * the form. The Load handler is empty, so all content comes from the hosted control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Sydelia.Logger;
using Sydelia.SimTradeV4.Client;
using Sydelia.SimTradeV4.Client.Utility;
using Sydelia.SimTradeV4.Client.OperationLogic;
using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.SimMessage;
using Sydelia.March.Message.Binary;
using Sydelia.March;

namespace Sydelia.SimTradeV4.Client.CompanyAdmin
{
	/// <summary>
	/// 基本资料
	/// </summary>
	public class CompanyInfoWebForm : Form
	{
        #region 变量定义
        private CompanyInfoWebCtrl companyInfoWebCtrl1;

        #endregion
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// 构造函数
        /// </summary>
		public CompanyInfoWebForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
            // The control is created by hand after InitializeComponent, not inside it, and
            // receives this form as its constructor argument.
            companyInfoWebCtrl1 = new CompanyInfoWebCtrl(this);
            this.SuspendLayout();
            // 
            // companyInfoWebCtrl1
            // 
            this.companyInfoWebCtrl1.Dock = System.Windows.Forms.DockStyle.Fill;
            // Location and size match the 914 by 618 client area, although Dock set to Fill makes
            // the control follow the form's size anyway.
            this.companyInfoWebCtrl1.Location = new System.Drawing.Point(0, 0);
            this.companyInfoWebCtrl1.Name = "companyInfoWebCtrl1";
            this.companyInfoWebCtrl1.Size = new System.Drawing.Size(914, 618);
            this.companyInfoWebCtrl1.TabIndex = 0;
            // 
            // CompanyInfoWebForm
            // 
            this.Controls.Add(this.companyInfoWebCtrl1);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here; the base Dispose disposes child
			// controls such as the hosted control.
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
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(914, 618);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CompanyInfoWebForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            string name = ApplicationManager.Instance.CommonSettings.UILanguage;
            if (name == "Default")
            {
                this.Text = "基本资料";
            }
            else
            {
                this.Text = "Basic information";
            }
            this.Load += new System.EventHandler(this.CompanyInfoWebForm_Load);

        }
        #endregion
        #region 事件
        private void CompanyInfoWebForm_Load(object sender, EventArgs e)
        {
            
        }
        #endregion
    }
}
