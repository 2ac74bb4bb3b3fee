namespace Sydelia.SimTradeV4.Client.ListViewEx
{
	/// <summary>
	/// The drawing mode of the ListView
	/// </summary>
	public enum LVDrawMode
	{
		/// <summary>
		/// All drawn by system code
		/// </summary>
		None = 0,

		/// <summary>
		/// All drawn by owner
		/// </summary>
		LargeIcon = 1,

		/// <summary>
		/// All drawn by owner
		/// </summary>
		Detais = 3
	}
}
