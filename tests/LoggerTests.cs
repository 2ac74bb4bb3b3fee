/*
 * Checks the logger's configured appenders by recording every LogItem handed to RecordingAppender
 * in one shared, synchronized list, then polling that list for messages written through
 * LogManager.Instance. Each test filters by its own message text, so items left by other tests
 * don't disturb it.
 */
using System;
using System.Collections;
using System.Linq;
using System.Threading;
using Sydelia.Logger;
using Xunit;

namespace Sydelia.Tests
{
	/// <summary>An appender that the test config (Sydelia.Logger.dll.config) names; it keeps what it is given.</summary>
	public class RecordingAppender : AppenderBase
	{
		public static readonly ArrayList Saved = ArrayList.Synchronized(new ArrayList());
		public RecordingAppender(Hashtable settings) { }
		protected override void Save(LogItem logItem) { Saved.Add(logItem); }
	}

	public class LoggerTests
	{
		static LogItem[] WaitFor(string text, int count)
		{
			// Polls up to 100 times, 50 ms apart (about 5 s), and returns early once count
			// matching items are there. After that it returns whatever matched, which may be
			// fewer.
			for (int i = 0; i < 100; i++)
			{
				LogItem[] items = RecordingAppender.Saved.ToArray().Cast<LogItem>().Where(x => x.Message.Contains(text)).ToArray();
				if (items.Length >= count)
					return items;
				Thread.Sleep(50);
			}
			return RecordingAppender.Saved.ToArray().Cast<LogItem>().Where(x => x.Message.Contains(text)).ToArray();
		}

		[Fact]
		public void ConfigChoosesAppendersAndEachFiltersByItsLevel()
		{
			// "errors" keeps levels up to ERROR (2), "all" keeps everything; System.Object is no appender.
			LogManager.Instance.Write(LogLevel.Error, "owner", 7, "module", "an error");
			LogManager.Instance.Write(LogLevel.Warn, "a warning");
			LogManager.Instance.Write(LogLevel.High, "a fatal one");
			LogManager.Instance.Write(LogLevel.Debug, "a debug line");

			LogItem[] errors = WaitFor("an error", 2);
			Assert.Equal(2, errors.Length);
			Assert.Equal(LogLevel.ERROR, errors[0].Level);
			Assert.Equal(7, errors[0].BizId);
			Assert.Equal(2, WaitFor("a fatal one", 2).Length);
			// WaitFor with a count of 1 returns at the first match, so this pause lets a second
			// copy arrive before Single checks that there is only one.
			Thread.Sleep(300);
			Assert.Single(WaitFor("a warning", 1));
			Assert.Single(WaitFor("a debug line", 1));
		}

		[Fact]
		public void ExceptionTextHoldsEveryInnerException()
		{
			LogManager.Instance.Write(LogLevel.Exception, new Exception("outer failure", new InvalidOperationException("inner cause")));
			LogItem item = WaitFor("outer failure", 1).First();
			Assert.StartsWith("发生了一个异常:", item.Message);
			Assert.Contains("inner cause", item.Message);
		}
	}
}
