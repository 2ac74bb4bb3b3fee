/*
 * Severity levels where a smaller number is more severe, which AppenderBase.Write relies on for
 * filtering; the later names are aliases for the five core values.
 */
namespace Sydelia.Logger
{
	/// <summary>日志级别枚举</summary>
	public enum LogLevel
	{
		/// <summary>
		/// Since no filter level is below 0, an item written at NONE passes every appender's
		/// filter.
		/// </summary>
		NONE = 0,
		/// <summary>致命的错误，一般表示过滤掉此错例之后无法正常工作</summary>
		FATAL = 1,
		/// <summary>一般错误</summary>
		ERROR = 2,
		/// <summary>警告</summary>
		WARNING = 3,
		/// <summary>消息</summary>
		INFO = 4,
		/// <summary>调试</summary>
		DEBUG = 5,
		/// <summary>所有日志级别</summary>
		ALL = 99,
		// 客户端写日志时所用的名称，各自代表上面对应的级别。
		Fatal = FATAL,
		High = FATAL,
		System = FATAL,
		Error = ERROR,
		ErrorLvl = ERROR,
		Exception = ERROR,
		Failure = ERROR,
		Business_Error = ERROR,
		Warn = WARNING,
		WARN = WARNING,
		Warning = WARNING,
		WarningLvl = WARNING,
		INFORMATION = INFO,
		Business_Important = INFO,
		Debug = DEBUG
	}
}
