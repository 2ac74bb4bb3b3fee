/*
 * Immutable record of one log call, holding its level, owner, business id, module, message and
 * creation time.
 */
using System;

namespace Sydelia.Logger
{
	/// <summary>
	/// 日志项
	/// </summary>
	public class LogItem
	{
		private string message;
		/// <summary>日志消息</summary>
		public string Message
		{
			get { return message; }
		}

		private LogLevel level;
		/// <summary>日志级别</summary>
		public LogLevel Level
		{
			get { return level; }
		}

		private string owner;
		/// <summary>日志对应的项目名</summary>
		public string Owner
		{
			get { return owner; }
		}

		private long bizId;
		/// <summary>对应项目的 Id</summary>
		public long BizId
		{
			get { return bizId; }
		}

		private string moduleName;
		
		public string ModuleName {
			get { return moduleName; }
		}
		
		private string timestamp;
		/// <summary>
		/// 记录日志时的时间戳
		/// </summary>
		public string Timestamp {
			get { return timestamp; }
		}
		
		public LogItem( LogLevel level, string owner, long bizId, string moduleName, string message )
		{
			this.level = level;
			this.owner = owner;
			this.bizId = bizId;
			this.moduleName = moduleName;
			this.message = message;
			// The time is taken when the caller writes, not when the worker saves, so queued items
			// keep their call time; the text form follows the current culture.
			this.timestamp = DateTime.Now.ToString();
		}
	}
}
