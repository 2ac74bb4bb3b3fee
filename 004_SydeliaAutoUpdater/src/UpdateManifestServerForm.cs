/*
 * Asks the user for a site address and derives the update settings from it. On confirm, the
 * handler walks the address's path one segment at a time and requests login.aspx under each prefix
 * with HttpRequest. The first reply whose XML root carries manifestUrl and baikeUrl attributes is
 * saved through ConfigManager, together with the login address, and the form closes.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Resources;
using System.Xml;

namespace Sydelia.AutoUpdater
{
    public class UpdateManifestServerForm : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelTitle;
        private System.Windows.Forms.TextBox updateManifestUrlTextBox;
        private System.Windows.Forms.Button connectUrlButton;
        private System.ComponentModel.Container components = null;


        
        
        public UpdateManifestServerForm()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(UpdateManifestServerForm));
            this.labelTitle = new System.Windows.Forms.Label();
            this.updateManifestUrlTextBox = new System.Windows.Forms.TextBox();
            this.connectUrlButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // labelTitle
            // 
            this.labelTitle.Location = new System.Drawing.Point(24, 16);
            this.labelTitle.Name = "labelTitle";
            this.labelTitle.Size = new System.Drawing.Size(427, 16);
            this.labelTitle.TabIndex = 1;
            this.labelTitle.Text = "请输入网站首页地址：";
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // updateManifestUrlTextBox
            // 
            this.updateManifestUrlTextBox.Location = new System.Drawing.Point(24, 40);
            this.updateManifestUrlTextBox.Name = "updateManifestUrlTextBox";
            this.updateManifestUrlTextBox.Size = new System.Drawing.Size(424, 21);
            this.updateManifestUrlTextBox.TabIndex = 2;
            this.updateManifestUrlTextBox.Text = "";
            // 
            // connectUrlButton
            // 
            this.connectUrlButton.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.connectUrlButton.Location = new System.Drawing.Point(184, 72);
            this.connectUrlButton.Name = "connectUrlButton";
            this.connectUrlButton.Size = new System.Drawing.Size(104, 26);
            this.connectUrlButton.TabIndex = 3;
            this.connectUrlButton.Text = "确定";
            this.connectUrlButton.Click += new System.EventHandler(this.connectUrlButton_Click);
            // 
            // UpdateManifestServerForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(475, 107);
            this.Controls.Add(this.connectUrlButton);
            this.Controls.Add(this.updateManifestUrlTextBox);
            this.Controls.Add(this.labelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(400, 100);
            this.Name = "UpdateManifestServerForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Update";
            this.ResumeLayout(false);

        }

		#endregion

        private void connectUrlButton_Click(object sender, System.EventArgs e)
        {
            string input = updateManifestUrlTextBox.Text;

            if (input.Trim().Equals(""))
            {
                MessageBox.Show("更新服务器地址不能为空。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }

            try
            {
                // Relative or malformed input throws here and reaches the outer catch, which
                // reports an invalid URL.
                Uri input_uri = new Uri(input);

                HttpRequest req = new HttpRequest();
                req.WinForm = this;

                // For input ending "/a/", the segments are "/" and "a/", so login.aspx is tried at
                // the site root first, then under "/a/".
                string s = input_uri.Scheme + "://" + input_uri.Authority;
                for (int i = 0; i < input_uri.Segments.Length; i++)
                {
                    s = s + input_uri.Segments[i];
                    try
                    {
                        string valid_location = s + @"login.aspx";
                        string content = req.Get(new Uri(valid_location));
                        XmlDocument d = new XmlDocument();
                        d.LoadXml(content);
                        XmlNode item = d.DocumentElement;
                        // A missing attribute makes the indexer return null and the InnerText
                        // access throw; that is caught below like a failed request, so the next
                        // prefix is tried.
                        string manifestUrl = item.Attributes["manifestUrl"].InnerText;
                        string baikeUrl = item.Attributes["baikeUrl"].InnerText;

                        ConfigManager.Instance.SetValue("manifesturl", manifestUrl);
                        ConfigManager.Instance.SetValue("pocibmainweburl", valid_location);
                        ConfigManager.Instance.SetValue("pocibbaikeurl", baikeUrl);
                        // The settings are written before Close, and break stops the loop at the
                        // first prefix that works.
                        this.Close();
                        break;
                    }
                    catch (System.Exception)
                    {
                        // The error is shown only when the last prefix fails, so misses on earlier
                        // prefixes stay silent.
                        if (i == input_uri.Segments.Length - 1)
                        {
                            MessageBox.Show("输入的地址不能获取更新文件。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                        }
                        continue;
                    }
                }
            }
            catch (System.Exception)
            {
                MessageBox.Show("不是合法的 URL 地址。", "提示", MessageBoxButtons.OK, MessageBoxIcon.Stop);
                return;
            }
        }
    }
}
