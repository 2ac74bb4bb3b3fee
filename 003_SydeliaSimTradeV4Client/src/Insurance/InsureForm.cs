using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.Insurance
{
	/// <summary>
	/// 投保窗口（由 InsuranceMainForm 以模态打开）。For now an empty dialog: only what
	/// InsuranceMainForm needs to open it.
	/// </summary>
	public class InsureForm : Form
	{
		public InsureForm()
		{
			this.Name = "InsureForm";
			this.Text = "投保";
			this.StartPosition = FormStartPosition.CenterParent;
		}
	}
}
