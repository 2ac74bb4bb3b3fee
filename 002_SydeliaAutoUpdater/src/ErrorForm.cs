/*
 * Shows a failure in a fixed-size dialog. The constructor stores a title, a help-site base address
 * and an exception, and the Load handler writes them into a read-only rich text box: the title in
 * red, then the exception chain from GetExceptionMessage in gray. Load then replaces the designer
 * captions with localized strings. The buttons copy the text to the clipboard, close the form, or
 * try to open a help page built from the stored address.
 */
using System;

namespace Sydelia.AutoUpdater
{
	public class ErrorForm : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Button exitButton;
		private System.Windows.Forms.Label labelTitle;
		private System.Windows.Forms.RichTextBox richTextBoxMessage;
		private string _title;
		private System.Windows.Forms.Button copyButton;
		private System.Windows.Forms.Button buttonFindSolution;
		private System.Exception _exception;
		/// <summary>
		/// Base address for the help page. An empty string hides the Find Solution button at load,
		/// and the click handler then uses a built-in default.
		/// </summary>
		private string _baikeUrl;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public ErrorForm(string title, string baikeUrl, System.Exception exception)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this._title = title;
			this._baikeUrl = baikeUrl;
			this._exception = exception;
		}

		/// <summary>
		/// Clean up any resources being used.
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

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(ErrorForm));
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelTitle = new System.Windows.Forms.Label();
			this.exitButton = new System.Windows.Forms.Button();
			this.richTextBoxMessage = new System.Windows.Forms.RichTextBox();
			this.copyButton = new System.Windows.Forms.Button();
			this.buttonFindSolution = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 10);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(16, 16);
			this.pictureBox1.TabIndex = 0;
			this.pictureBox1.TabStop = false;
			// 
			// labelTitle
			// 
			this.labelTitle.Location = new System.Drawing.Point(35, 12);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(427, 16);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "Error";
			this.labelTitle.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// exitButton
			// 
			this.exitButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.exitButton.Location = new System.Drawing.Point(387, 259);
			this.exitButton.Name = "exitButton";
			this.exitButton.Size = new System.Drawing.Size(77, 26);
			this.exitButton.TabIndex = 3;
			this.exitButton.Text = "E&xit";
			this.exitButton.Click += new System.EventHandler(this.exitButton_Click);
			// 
			// richTextBoxMessage
			// 
			this.richTextBoxMessage.BackColor = System.Drawing.SystemColors.Window;
			this.richTextBoxMessage.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.richTextBoxMessage.Location = new System.Drawing.Point(12, 36);
			this.richTextBoxMessage.Name = "richTextBoxMessage";
			this.richTextBoxMessage.ReadOnly = true;
			this.richTextBoxMessage.Size = new System.Drawing.Size(452, 214);
			this.richTextBoxMessage.TabIndex = 2;
			this.richTextBoxMessage.Text = "";
			this.richTextBoxMessage.WordWrap = false;
			// 
			// copyButton
			// 
			this.copyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.copyButton.Location = new System.Drawing.Point(12, 259);
			this.copyButton.Name = "copyButton";
			this.copyButton.Size = new System.Drawing.Size(113, 26);
			this.copyButton.TabIndex = 2;
			this.copyButton.Text = "&Copy to Clipboard";
			this.copyButton.Click += new System.EventHandler(this.copyButton_Click);
			// 
			// buttonFindSolution
			// 
			this.buttonFindSolution.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonFindSolution.Location = new System.Drawing.Point(208, 259);
			this.buttonFindSolution.Name = "buttonFindSolution";
			this.buttonFindSolution.Size = new System.Drawing.Size(167, 26);
			this.buttonFindSolution.TabIndex = 1;
			this.buttonFindSolution.Text = "Find &Solution";
			this.buttonFindSolution.Click += new System.EventHandler(this.buttonFindSolution_Click);
			// 
			// ErrorForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(475, 292);
			this.Controls.Add(this.richTextBoxMessage);
			this.Controls.Add(this.exitButton);
			this.Controls.Add(this.labelTitle);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.copyButton);
			this.Controls.Add(this.buttonFindSolution);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(400, 300);
			this.Name = "ErrorForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Error";
			this.Load += new System.EventHandler(this.ErrorForm_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void ErrorForm_Load(object sender, System.EventArgs e)
		{
			if (_baikeUrl == "")
				buttonFindSolution.Hide();

			// Setting SelectionColor before each AppendText colors the text appended next.
			richTextBoxMessage.SelectionColor = System.Drawing.Color.Red;
			richTextBoxMessage.AppendText(_title);
			richTextBoxMessage.AppendText("\r\n\r\n");

			richTextBoxMessage.SelectionColor = System.Drawing.Color.Gray;
			richTextBoxMessage.AppendText("堆栈信息：\r\n");
			richTextBoxMessage.SelectionColor = System.Drawing.Color.Gray;
			richTextBoxMessage.AppendText("---------------------------------------------------------");
			richTextBoxMessage.AppendText("\r\n");
			richTextBoxMessage.SelectionColor = System.Drawing.Color.Gray;
			richTextBoxMessage.AppendText(GetExceptionMessage(this._exception));
 
			// Runs after the text is written and overrides designer captions such as "Error" with
			// strings from this assembly's Error resource set.
			System.Resources.ResourceManager resourceManager = new System.Resources.ResourceManager("Sydelia.AutoUpdater.Error", System.Reflection.Assembly.GetExecutingAssembly());
			this.Text = resourceManager.GetString("UpdateErrorCaption");
			labelTitle.Text = resourceManager.GetString("UpdateErrorTitle");
			copyButton.Text = resourceManager.GetString("UpdateErrorButtonCopy");
			exitButton.Text = resourceManager.GetString("UpdateErrorButton");
			buttonFindSolution.Text = resourceManager.GetString("UpdateErrorFindSolution");

			buttonFindSolution.Select(); 
			
			this.BringToFront();
			this.Activate();	// Activate this window

		}
		/// <summary>
		/// Expects a non-null exception. Each level gives its type name, a colon and its message,
		/// then its stack trace on the next line. Inner exceptions follow, outermost first, each
		/// after a blank line. For example: "System.InvalidOperationException:outer" and its trace,
		/// a blank line, then "System.IO.IOException:inner" and its trace.
		/// </summary>
		private string GetExceptionMessage(Exception ex)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(ex.GetType().ToString());
			if (ex.Message != null)
			{
				sb.Append(":");
				sb.Append(ex.Message);
			}

			// StackTrace is null for an exception that was never thrown, so only the type and
			// message are written in that case.
			if (ex.StackTrace != null)
			{
				sb.Append("\r\n");
				sb.Append(ex.StackTrace);
			}

			for (Exception innerEx = ex.InnerException; innerEx != null; innerEx = innerEx.InnerException)
			{
				sb.Append("\r\n\r\n");
				sb.Append(innerEx.GetType().ToString());
				if (innerEx.Message != null)
				{
					sb.Append(":");
					sb.Append(innerEx.Message);
				}

				if (innerEx.StackTrace != null)
				{
					sb.Append("\r\n");
					sb.Append(innerEx.StackTrace);
				}
			}
			return sb.ToString();
		}
  
		private void exitButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void copyButton_Click(object sender, System.EventArgs e)
		{
			string msgToCopy = richTextBoxMessage.Text;
			try
			{
				// The argument true asks for the data to stay on the clipboard after the
				// application exits. If that throws, the copy is retried without it, and a second
				// failure is ignored.
				System.Windows.Forms.Clipboard.SetDataObject(msgToCopy, true);
			}
			catch (System.Exception )
			{
				try
				{
					System.Windows.Forms.Clipboard.SetDataObject(msgToCopy, false);
				}
				catch (System.Exception)
				{
				}
			}
		}

		private void buttonFindSolution_Click(object sender, System.EventArgs e)
		{
			string url = _baikeUrl;

			if (url == "")
				url = "http://www.tradewiki.example/baike";

			try
			{
				// Appends the fixed page file name to the base after a slash. If the process can't
				// be started, the catch shows that full address and a search keyword in an
				// information box instead.
				System.Diagnostics.Process.Start("IExplore.exe", String.Format("{0}/常见客户端更新失败原因及解决方法.html",url));  //Open  in IE
			}
			catch (Exception)
			{
				System.Windows.Forms.MessageBox.Show(String.Format("打开外部链接时出现问题，请直接访问下列网址：\r\n\r\n    {0}/常见客户端更新失败原因及解决方法.html\r\n\r\n或者前往POCIB百科并搜索下列关键字：\r\n\r\n    常见客户端更新失败原因及解决方法",url),"提示",System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Information);
			}
		}
	}
}
