using System;
using System.Text;
using System.Windows.Forms;

namespace Sydelia.SimTradeV4.Client.Utility
{
	/// <summary>
	/// 提示信息：以 AlertForm 模态显示一条消息。
	/// </summary>
	public class Alert
	{
		private Alert()
		{
		}

		public static void Show(string text)
		{
			Show(text, MessageBoxIcon.Information, null);
		}

		public static void Show(string text, MessageBoxIcon icon)
		{
			Show(text, icon, null);
		}

		/// <summary>
		/// The icon's value is AlertForm's type, which the page's show() receives. With a keyword
		/// the page offers a link that opens that help topic (AlertForm.WebPage_OpenBaike).
		/// </summary>
		public static void Show(string text, MessageBoxIcon icon, string baikeKeyword)
		{
			using (AlertForm form = new AlertForm(text, null, (int)icon, baikeKeyword))
			{
				form.ShowDialog();
			}
		}

		/// <summary>
		/// 异常的说明：异常及其内部异常的类型和消息，每个一行。
		/// </summary>
		public static string GetExceptionDescription(Exception exception)
		{
			StringBuilder description = new StringBuilder();
			for (Exception e = exception; e != null; e = e.InnerException)
			{
				if (description.Length > 0)
				{
					description.Append("\r\n");
				}
				description.AppendFormat("{0}: {1}", e.GetType().FullName, e.Message);
			}
			return description.ToString();
		}
	}
}
