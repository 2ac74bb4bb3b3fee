/*
 * Fixed-size dialog with two remedies for a blocked popup: it shows a URL in a read-only box for
 * manual copying, and it lets the user pick the Internet Explorer folder. Load prefills the
 * executable path from ApplicationManager's CommonSettings.IEPath or a default, "选择" rebuilds it
 * from a folder dialog, and "确定" writes it back to IEPath and closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.Main
{
    public class OpenLinkForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.Button button1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button button2;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and the Dispose check
        /// skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public OpenLinkForm(string url)
        {
            // Must run first, because InitializeComponent sets textBox1.Text to an empty string
            // and would wipe the URL if the order were swapped.
            InitializeComponent();
            this.textBox1.Text = url;
        }

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码
        /// <summary>
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
            this.button1 = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.button2 = new System.Windows.Forms.Button();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(40, 243);
            this.button1.Name = "button1";
            this.button1.TabIndex = 0;
            this.button1.Text = "选择";
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(135, 248);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(456, 23);
            this.label1.TabIndex = 2;
            // 
            // button2
            // 
            this.button2.Location = new System.Drawing.Point(608, 245);
            this.button2.Name = "button2";
            this.button2.TabIndex = 3;
            this.button2.Text = "确定";
            this.button2.Click += new System.EventHandler(this.button2_Click);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(60, 104);
            this.textBox1.Name = "textBox1";
            this.textBox1.ReadOnly = true;
            this.textBox1.Size = new System.Drawing.Size(632, 21);
            this.textBox1.TabIndex = 5;
            this.textBox1.Text = "";
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(40, 16);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(664, 16);
            this.label2.TabIndex = 6;
            this.label2.Text = "由于您的浏览器设置问题网站不能弹出，请按以下2种方式解决";
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(54, 45);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(656, 11);
            this.label3.TabIndex = 7;
            this.label3.Text = "1、手动打开网站";
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(55, 74);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(664, 16);
            this.label4.TabIndex = 8;
            this.label4.Text = "打开一个浏览器，复制以下地址手动打开网页";
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(56, 145);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(496, 16);
            this.label5.TabIndex = 9;
            this.label5.Text = "2、终极解决方法";
            // 
            // label6
            // 
            this.label6.Location = new System.Drawing.Point(56, 176);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(632, 23);
            this.label6.TabIndex = 10;
            this.label6.Text = "选择“IE安装目录地址”（IE安装目录一般为C:\\Program Files\\Internet Explorer，先尝试默认地" +
                "址）";
            // 
            // label7
            // 
            this.label7.Location = new System.Drawing.Point(56, 208);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(100, 18);
            this.label7.TabIndex = 11;
            this.label7.Text = "再点击确定即可";
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.SystemColors.Control;
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.button2,
            this.label7,
            this.label6,
            this.label5,
            this.label1,
            this.button1,
            this.label4,
            this.label3,
            this.label2,
            this.textBox1});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(712, 286);
            this.panel1.TabIndex = 12;
            // 
            // OpenLinkForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.BackColor = System.Drawing.SystemColors.ActiveCaptionText;
            this.ClientSize = new System.Drawing.Size(712, 286);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.panel1});
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(728, 324);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(728, 324);
            this.Name = "OpenLinkForm";
            this.Text = "IE设置";
            this.Load += new System.EventHandler(this.OpenLinkForm_Load);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// The dialog opens at the default IE folder; its result isn't checked, so whatever
        /// SelectedPath holds once it closes, the preset folder included, is joined with
        /// iexplore.exe into label1.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            this.folderBrowserDialog1.SelectedPath = @"C:\Program Files\Internet Explorer";
            this.folderBrowserDialog1.ShowDialog();

            this.label1.Text = System.IO.Path.Combine(this.folderBrowserDialog1.SelectedPath, "iexplore.exe");
        }

        private void OpenLinkForm_Load(object sender, System.EventArgs e)
        {
            // label1 is the single place holding the candidate path; button2 saves exactly what it
            // shows.
            this.label1.Text = ApplicationManager.Instance.CommonSettings.IEPath;
            if (this.label1.Text == "")
            {
                this.label1.Text = @"C:\Program Files\Internet Explorer\iexplore.exe";
            }
        }

        /// <summary>
        /// Writes label1 to IEPath even when the user changed nothing, so the loaded or default
        /// path becomes the stored value.
        /// </summary>
        private void button2_Click(object sender, System.EventArgs e)
        {
            ApplicationManager.Instance.CommonSettings.IEPath = this.label1.Text;
            MessageBox.Show("设置成功");
            this.Close();
        }
    }
}
