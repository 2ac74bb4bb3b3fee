/*
 * Shows a fixed-size dialog that reports a failed update. The constructor only stores a title, a
 * help-site base address and an exception. When the form loads, it fills a read-only rich text box
 * with the coloured title and the full exception chain, then replaces the captions with strings
 * from the Sydelia.AutoUpdater.Error resources. Of the three buttons, one copies that text to the
 * clipboard, one opens a fixed help page under the stored address in Internet Explorer, and one
 * closes the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using System.Text;
using System.Diagnostics;
using System.Resources;
using System.Reflection;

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
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Exception _exception;
        private string _baikeUrl;

		#region Constructor and Destructor

		/// <summary>
		/// The stored values are only read when the form loads, so they take effect the first time
		/// it is shown; the exception must not be null, because GetExceptionMessage dereferences
		/// it.
		/// </summary>
		public ErrorForm( string title, string baikeUrl, System.Exception exception ) 
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			_title = title;
            _baikeUrl = baikeUrl;
			_exception = exception;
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

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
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
            this.labelTitle.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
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
            this.richTextBoxMessage.Font = new System.Drawing.Font("宋体", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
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

		#region Event Handle

		private void ErrorForm_Load(object sender, System.EventArgs e)
		{
            // Only an empty string hides the help button; a null address leaves it visible.
            if (_baikeUrl == "")
            {
                this.buttonFindSolution.Hide();
            }

			// richTextBoxMessage
			
			// First, Title
			richTextBoxMessage.SelectionColor = Color.Red;
			// Setting SelectionColor just before each AppendText colours only the appended run, so
			// the title stays red and everything after it is gray.
			richTextBoxMessage.AppendText( _title );
			richTextBoxMessage.AppendText( "\r\n\r\n" );

			// Heading
			richTextBoxMessage.SelectionColor = Color.Gray;
			richTextBoxMessage.AppendText( "堆栈信息：\r\n" );

            // Long line
            richTextBoxMessage.SelectionColor = Color.Gray;
            richTextBoxMessage.AppendText("---------------------------------------------------------");
            richTextBoxMessage.AppendText( "\r\n" );

            // Last, exception message.
            richTextBoxMessage.SelectionColor = Color.Gray;
            richTextBoxMessage.AppendText( GetExceptionMessage(_exception) );

            // The captions are swapped after the text is built, overriding the designer's defaults
            // with the localized resource strings.
            ResourceManager Resource = new ResourceManager("Sydelia.AutoUpdater.Error", Assembly.GetExecutingAssembly());
            this.Text = Resource.GetString("UpdateErrorCaption");
            this.labelTitle.Text = Resource.GetString("UpdateErrorTitle");
            this.copyButton.Text = Resource.GetString("UpdateErrorButtonCopy");
            this.exitButton.Text = Resource.GetString("UpdateErrorButton");
            this.buttonFindSolution.Text = Resource.GetString("UpdateErrorFindSolution");

            // Gives the help button the focus, then raises and activates the window so the report
            // is in front when it opens.
            this.buttonFindSolution.Select();
            this.BringToFront();
            this.Activate();
		}

		#endregion



		#region Other Method

		/// <summary>
		/// Writes "Type:Message", then the stack trace on the next line, then repeats this for each
		/// InnerException after a blank line; a wrapper around an IOException yields
		/// "System.Exception:outer", its trace, a blank line, then "System.IO.IOException:inner"
		/// and its trace.
		/// </summary>
		private string GetExceptionMessage( Exception ex )
		{
			StringBuilder sb = new StringBuilder();

			sb.Append( ex.GetType().ToString() );
			if ( ex.Message != null )
			{
				sb.Append( ":" );
				sb.Append( ex.Message );
			}
			if ( ex.StackTrace != null )
			{
				sb.Append( "\r\n" );
				sb.Append( ex.StackTrace );
            }

            for (System.Exception temp = ex.InnerException;
				temp != null; temp=temp.InnerException)
			{
				sb.Append( "\r\n\r\n" );
				sb.Append( temp.GetType().ToString() );
				if ( temp.Message != null )
				{
					sb.Append( ":" );
					sb.Append( temp.Message );
				}

				if ( temp.StackTrace != null )
				{
					sb.Append( "\r\n" );
					sb.Append( temp.StackTrace );
				}
			}

			return sb.ToString();
		}

		#endregion

		private void exitButton_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void copyButton_Click(object sender, System.EventArgs e)
		{
            string textToSet = richTextBoxMessage.Text;
            try
            {
                // Passing true asks the clipboard to keep the text after the process exits; if
                // that throws, a plain copy is tried, and a second failure is ignored, so the
                // button then does nothing visible.
                Clipboard.SetDataObject(textToSet, true);
            }
            catch (System.Exception)
            {
                try
                {
                    Clipboard.SetDataObject(textToSet, false);
                }
                catch (System.Exception)
                {
                }
            }
		}

        private void buttonFindSolution_Click(object sender, System.EventArgs e)
        {
            // An empty stored address falls back to a built-in base address.
            string file = _baikeUrl;
            if (file == "")
            {
                file = @"http://www.product.example/baike";
            }

            try
            {
                // The page name is appended after a slash, so a base of ".../wiki" becomes
                // ".../wiki/<page>.html".
                Uri target = new Uri(String.Format(@"{0}/常见客户端更新失败原因及解决方法.html", file));
                // Any scheme other than http or https is rejected by throwing into the catch
                // below, so the user gets the manual instructions instead.
                if (target.Scheme != Uri.UriSchemeHttp && target.Scheme != Uri.UriSchemeHttps)
                {
                    throw new ArgumentException("Unsupported URL scheme.");
                }
                Process.Start("IExplore.exe", "\"" + target.AbsoluteUri + "\"");
            }
            catch (System.Exception)
            {
                // Any failure, whether a malformed URI, a rejected scheme or Process.Start
                // throwing, shows the full page address and a search keyword for the user to use
                // by hand.
                MessageBox.Show(String.Format("打开外部链接时出现问题，请直接访问下列网址：\r\n\r\n    {0}/常见客户端更新失败原因及解决方法.html\r\n\r\n或者前往POCIB百科并搜索下列关键字：\r\n\r\n    常见客户端更新失败原因及解决方法", file), "提示", MessageBoxButtons.OK, MessageBoxIcon.Information );
            }
        }


	}
}
