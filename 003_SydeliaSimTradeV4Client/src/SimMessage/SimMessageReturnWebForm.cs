/*
 * Shows a message in an HTML page and records whether the user chose OK or exit. The caller sets
 * MessageStr before showing the form. Load points the browser at the message page, and OnLoad
 * fills the page's content from an XSLT over an empty root, then writes MessageStr into it. OK and
 * Exit set ret to true or false and close the form, so the caller reads ret afterwards.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Sydelia.SimTradeV4.Client.UI;
using mshtml;
using AxSHDocVw;
using Sydelia.SimTradeV4.Client.Utility;


namespace Sydelia.SimTradeV4.Client.SimMessage
{
	/// <summary>
	/// Summary description for SimMessageReturnWebForm.
	/// </summary>
	public class SimMessageReturnWebForm : WebContainerForm
	{
		/// <summary>
		/// Read only in OnLoad, so it must be set before the page loads.
		/// </summary>
		public string MessageStr = "";
		/// <summary>
		/// Stays false unless OK is called, so closing the form any other way reads as false.
		/// </summary>
		public bool ret = false;

		private System.ComponentModel.Container components = null;
		private AxWebBrowser axWebBrowser1;
		public SimMessageReturnWebForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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

		#region Web Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(SimMessageReturnWebForm));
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
			this.axWebBrowser1.Size = new System.Drawing.Size(488, 318);
			this.axWebBrowser1.TabIndex = 6;
			// 
			// SimMessageReturnWebForm
			// 
			this.AutoScale = false;
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(488, 318);
			this.Controls.Add(this.axWebBrowser1);
			this.Name = "SimMessageReturnWebForm";
			this.Text = "SimMessageReturnWebForm";
			this.TopMost = true;
			this.Load += new System.EventHandler(this.SimMessageReturnWebForm_Load);
			((System.ComponentModel.ISupportInitialize)(this.axWebBrowser1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void SimMessageReturnWebForm_Load(object sender, System.EventArgs e)
		{
			// The page is loaded at form load rather than in the constructor, so the browser
			// control exists by then.
			this.InitializeWebControl(this, this.axWebBrowser1, "html-SimMessage_Return.html");
		}

		public void OnLoad()
		{
			string xsltName = "html-SimMessage_Return.xslt";
			mshtml.HTMLDocument doc = (mshtml.HTMLDocument) this.axWebBrowser1.Document;
			mshtml.IHTMLElement ctrlEle = doc.getElementById("content");
			ctrlEle.innerHTML = XsltReader.Transform("<root></root>",xsltName);
			//show
			mshtml.IHTMLElement ele1 = doc.getElementById("divstr");
			// innerText puts the message in as plain text, so markup in MessageStr is not parsed
			// as HTML.
			ele1.innerText=this.MessageStr;
		}

		public void Exit()
		{
			this.ret = false;
			this.Close();
		}

		public void OK()
		{
			this.ret = true;
			this.Close();
		}
	}
}
