using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using Sydelia.SimTradeV4.Client.Common;
using Sydelia.SimTradeV4.Client.UI;

namespace Sydelia.SimTradeV4.Client.Main
{
 	/// <summary>
 	/// Side toolbar that hosts a WebBrowser ActiveX control.
 	/// </summary>
 	public class LeftToolBarControl : WebContainerControl
	{
	   private AxSHDocVw.AxWebBrowser webBrowserMain;
		private System.ComponentModel.Container components = null;

		public LeftToolBarControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The ActiveX browser is in Controls, so base.Dispose releases it; components only
			// holds designer-created items.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(LeftToolBarControl));
			this.webBrowserMain= new AxSHDocVw.AxWebBrowser();
			((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).BeginInit();
			this.SuspendLayout();
			// 
			// AxWebBrowserMain
			// 
			this.webBrowserMain.Enabled = true;
			this.webBrowserMain.Location = new System.Drawing.Point(24, 24);
			this.webBrowserMain.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("webBrowserMain.OcxState")));
			this.webBrowserMain.Size = new System.Drawing.Size(544, 272);
			this.webBrowserMain.TabIndex = 1;
			
			this.Controls.Add(this.webBrowserMain);

			this.Name = "LeftToolBarControl";
			this.Size = new System.Drawing.Size(600, 320);
			((System.ComponentModel.ISupportInitialize)(this.webBrowserMain)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Does nothing; callers may call it, but no menu state changes.
		/// </summary>
		public void MenuItemSelect(string menuItemName)
		{

		}
	}
}
