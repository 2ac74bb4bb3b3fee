/*
 * Plain data holder with a float X0504, starting at 0, and a string X0508, starting null, each
 * behind an unchecked get/set property.
 */
namespace Sydelia.SimTradeV4.Client.OperationLogic
{
	/// <summary>
	/// X05 的摘要说明。
	/// </summary>
	public class X05
	{
		#region  Member Attributes
		private float x0504 = 0;
		private string x0508;
		#endregion
		

		#region Public Property

		public float X0504
		{
			get
			{
				return x0504;
			}
			set
			{
				x0504 = value;
			}
		}

		public string X0508
		{
			get 
			{
				return x0508;
			}
			set 
			{
				x0508 = value;
			}
		}
		#endregion
		public X05()
		{
		}
	}
}
