/*
 * Reports that a sync packet could not be decompressed, with zlib's status code in the message.
 */
using System;

namespace Sydelia.SimTradeV4.Client.Common
{
	/// <summary>
	/// 同步数据包解压缩失败；消息中带有 zlib 的返回码。
	/// </summary>
	public class UncompressePacktException : Exception
	{
		public UncompressePacktException(int status)
			: base(string.Format("解压缩数据包失败，zlib 返回码 {0}。", status))
		{
		}
	}
}
