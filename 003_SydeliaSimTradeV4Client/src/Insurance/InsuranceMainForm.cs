/*
 * Shows a fixed-size form with a placeholder label and three buttons on a bottom panel. Insure
 * opens InsureForm as a modal dialog, and Exit closes this form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.Insurance
{
	public class InsuranceMainForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnInsure;
		private System.Windows.Forms.Button btnExit;
		private System.Windows.Forms.Button btnClaim;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public InsuranceMainForm()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.panel1 = new System.Windows.Forms.Panel();
			this.btnExit = new System.Windows.Forms.Button();
			this.btnClaim = new System.Windows.Forms.Button();
			this.btnInsure = new System.Windows.Forms.Button();
			this.panel2 = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.btnExit);
			this.panel1.Controls.Add(this.btnClaim);
			this.panel1.Controls.Add(this.btnInsure);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panel1.Location = new System.Drawing.Point(0, 368);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(650, 48);
			this.panel1.TabIndex = 0;
			// 
			// btnExit
			// 
			this.btnExit.Location = new System.Drawing.Point(377, 14);
			this.btnExit.Name = "btnExit";
			this.btnExit.TabIndex = 2;
			this.btnExit.Text = "离开";
			this.btnExit.Click += new System.EventHandler(this.btnExit_Click);
			// 
			// btnClaim
			// 
			this.btnClaim.Location = new System.Drawing.Point(287, 14);
			this.btnClaim.Name = "btnClaim";
			this.btnClaim.TabIndex = 1;
			this.btnClaim.Text = "索赔";
			// 
			// btnInsure
			// 
			this.btnInsure.Location = new System.Drawing.Point(199, 14);
			this.btnInsure.Name = "btnInsure";
			this.btnInsure.TabIndex = 0;
			this.btnInsure.Text = "投保";
			this.btnInsure.Click += new System.EventHandler(this.btnInsure_Click);
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.label1);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(0, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(650, 368);
			this.panel2.TabIndex = 1;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("宋体", 42F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((Byte)(134)));
			this.label1.Location = new System.Drawing.Point(152, 136);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 56);
			this.label1.TabIndex = 0;
			this.label1.Text = "这里是FLASH";
			// 
			// InsuranceMainForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(650, 416);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.panel1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "InsuranceMainForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "InsuranceMainForm";
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void btnExit_Click(object sender, System.EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// ShowDialog blocks until the insure form closes, and this form cannot be used meanwhile.
		/// </summary>
		private void btnInsure_Click(object sender, System.EventArgs e)
		{
			InsureForm form = new InsureForm();
			form.ShowDialog();
		}
	}
}
