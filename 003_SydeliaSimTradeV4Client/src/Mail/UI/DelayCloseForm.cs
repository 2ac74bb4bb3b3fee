/*
 * Fixed-size, centred form with no control box, showing only a background image and a mail-sending
 * caption.
 */
using System.Drawing;
using System.Windows.Forms;
using Sydelia.SimTradeV4.Client.OperationLogic;

namespace Sydelia.SimTradeV4.Client.Mail.UI
{
	/// <summary>
    /// DelayCloseForm 的摘要说明。
	/// </summary>
	public class DelayCloseForm : System.Windows.Forms.Form
	{
		
		public DelayCloseForm()
		{ 
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(DelayCloseForm));
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(384, 262);
			this.ControlBox = false;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DelayCloseForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "邮件发送中";

		}
	}
}
