/*
 * Shows a message dialog whose content is an HTML page hosted in a web browser control. The
 * constructor stores the message, caption, a numeric type and an optional keyword. Loading the
 * form loads html-alert.html, and the page then calls WebPage_Load to fill in the text and run its
 * show function. The page's buttons call the WebPage_ methods, which set DialogResult and close,
 * open the keyword lookup, or copy the message to the clipboard.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Sydelia.Logger;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Utility
{
	/// <summary>
	/// AlertForm is a dialog containing
	/// an AxWebBrowser control.
	/// </summary>
	public class AlertForm : WebContainerForm
	{
		#region 构造函数
        private AxSHDocVw.AxWebBrowser axWebBrowserMain;

		private string	text;
		private string	caption;
		private int		type;
		private string  baikekeyword;
		private System.ComponentModel.Container components = null;

		public AlertForm(string text, string caption, int type, string baikekeyword)
		{
			this.text = text;
			this.caption = caption;
			this.type = type;
			this.baikekeyword = baikekeyword;
			InitializeComponent();
            ClientSize = new Size(600, 420);
		}
		#endregion

		#region Clean up any resources being used.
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
		#endregion Clean up any resources being used.

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(AlertForm));
            this.axWebBrowserMain = new AxSHDocVw.AxWebBrowser();
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowserMain)).BeginInit();
            this.SuspendLayout();
            // 
            // axWebBrowserMain
            // 
            this.axWebBrowserMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axWebBrowserMain.Enabled = true;
            this.axWebBrowserMain.Location = new System.Drawing.Point(0, 0);
            this.axWebBrowserMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axWebBrowserMain.OcxState")));
            this.axWebBrowserMain.Size = new System.Drawing.Size(464, 250);
            this.axWebBrowserMain.TabIndex = 7;
            // 
            // AlertForm
            // 
            this.AutoScale = false;
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
            this.ClientSize = new System.Drawing.Size(464, 250);
            this.Controls.Add(this.axWebBrowserMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AlertForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "提示信息";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.AlertForm_Load);
            this.Activated += new System.EventHandler(this.AlertForm_Activated);
            ((System.ComponentModel.ISupportInitialize)(this.axWebBrowserMain)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion 

        private void AlertForm_Activated(object sender, EventArgs e)
        {
            try
            {
                // Before the page is complete there is no document to focus, so activation does
                // nothing; script errors are ignored.
                if (axWebBrowserMain.ReadyState != SHDocVw.tagREADYSTATE.READYSTATE_COMPLETE)
                {
                    return;
                }

                mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowserMain.Document;
                if (document != null)
                {
                    document.parentWindow.execScript("window.focus()", "javascript");
                }
            }
            catch (Exception)
            {
            }
        }

		#region Form Load and Web Page Events

        private void AlertForm_Load(object sender, System.EventArgs e)
        {
            InitializeWebControl(this, axWebBrowserMain, "html-alert.html");
        }

		public void WebPage_Load()
		{
			// A null or empty caption falls back to the default title.
			Text = (caption != null && caption.Length > 0) ? caption : "提示信息";

			try
			{
				mshtml.HTMLDocument document = (mshtml.HTMLDocument)axWebBrowserMain.Document;
				if (document != null)
				{
					// The message goes into the element with id "text" as plain text, so any
					// markup in it is shown literally.
					mshtml.IHTMLElement titleElement = document.getElementById("text");

					if (titleElement != null)
					{
						titleElement.innerText = text;
					}

					// The second argument is 1 when a keyword is set and 0 otherwise; type 2 with
					// a keyword runs show(2,1).
					document.parentWindow.execScript(
						string.Format("show({0},{1})", type, ((baikekeyword != null && baikekeyword.Length > 0) ? 1 : 0)),
						"javascript");

                    document.parentWindow.execScript("window.focus()", "javascript");
                    //定义Activated事件
                    this.Activated += new System.EventHandler(this.AlertForm_Activated);
				}
			}
			catch (Exception ex)
			{
				LogManager.Instance.Write(LogLevel.FATAL, ex);
            }
		}

		public void WebPage_Ok()
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		public void WebPage_Cancel()
		{
			DialogResult = DialogResult.Cancel;
			Close();
		}

		public void WebPage_Close()
		{
			DialogResult = DialogResult.OK;
			Close();
		}

		public void WebPage_OpenBaike()
		{
			// Opens the lookup for the stored keyword and closes without setting DialogResult.
			ApplicationManager.Instance.OpenBaike(baikekeyword);
			Close();
		}

		public void WebPage_Copy()
		{
			// Produces the caption, a dashed line, the text, another dashed line, then "类型：" and
			// the type number.
			string clpText = string.Format("{0}\r\n-----------------------------\r\n{1}\r\n-----------------------------\r\n类型：{2}",
				caption,
				text,
				type);

			try
			{
				// The first attempt keeps the data on the clipboard after the application exits;
				// if it throws, a plain copy is tried, and a second failure is ignored.
				Clipboard.SetDataObject(clpText, true);
			}
			catch (Exception)
			{
				try
				{
					Clipboard.SetDataObject(clpText, false);
				}
				catch (Exception)
				{
				}
			}
		}
		#endregion
	}
}
