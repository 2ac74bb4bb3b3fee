/*
 * Process-wide singleton that reads appender definitions from the "//Logger/Appender" elements of
 * the assembly config and creates each one by reflection. Every Write is fanned out to all
 * registered appenders, which are kept by name. Each element needs "type", naming an AppenderBase
 * subclass with a Hashtable constructor, and "name", and may give "level" as a number. Errors
 * during setup or writing are swallowed, so a bad entry just leaves that appender out.
 */
using System;
using System.Text;
using System.Reflection;
using System.Collections;

namespace Sydelia.Logger
{
	/// <summary>
	/// 日志管理器
	/// </summary>
	public class LogManager
	{
		private LogManager()
		{
			try
			{
				appenders = Hashtable.Synchronized( new Hashtable() );
				// On failure this returns null; the foreach then throws into the outer catch,
				// leaving the manager with no appenders.
				ArrayList configList = AssemblySettings.GetConfigCollection( "//Logger/Appender" );

				foreach ( Object item in configList ) {
					string type = ((Hashtable)item)["type"].ToString();
					// Type.GetType finds types outside this assembly and mscorlib only by an
					// assembly-qualified name.
					Type appendType = Type.GetType( type );
					if ( appendType != null && appendType.IsSubclassOf( typeof( AppenderBase ) ) )
					{
						try
						{
							// The element's whole attribute table goes to the appender's
							// constructor, which reads keys such as "connectionstring".
							AppenderBase appender = (AppenderBase)Activator.CreateInstance( appendType, new Object[] {(Hashtable)item} );
							// A missing or non-numeric "level" leaves the default ALL in place.
							try
							{
								//指定可输出的日志级别
								appender.currentLogLevel = (LogLevel)Int32.Parse( ((Hashtable)item)["level"].ToString() );
							}
							catch (Exception)
							{
							}
							// A later config entry with the same name replaces the earlier one in
							// the table.
							Add( ( (Hashtable)item )["name"].ToString(), appender );
						}
						catch (TargetInvocationException)
						{
						}
						catch (Exception)
						{
						}
					}
				}
			}
			catch (Exception)
			{
			}
		}
		
		public static LogManager Instance
		{
			get
			{
				// Nested's static field is built on the first read of Instance, so configuration
				// is loaded lazily and only once.
				return LogManager.Nested.instance;
			}
		}

		/// <summary>添加一个日志输出端</summary>
		/// <param name="name">名称</param>
		/// <param name="appender">日志输出端</param>
		public void Add( string name, AppenderBase appender )
		{
			// Overwrites any appender already registered under this name without calling its Stop.
			appenders[name] = appender;
		}

		/// <summary>删除一个日志输出端</summary>
		/// <param name="name">名称</param>
		public void Remove( string name )
		{
			if ( appenders.Contains( name ) )
			{
				AppenderBase appender = appenders[name] as AppenderBase;
				if ( appender != null )
				{
					// Stop only signals the appender's worker, which then drains its queue and
					// closes on its own thread.
					appender.Stop();
				}
				appenders.Remove( name );
			}
		}

		public void Stop()
		{
			try
			{
				IDictionaryEnumerator enumer = appenders.GetEnumerator();
				while ( enumer.MoveNext() )
				{
					AppenderBase appender = enumer.Value as AppenderBase;
					if ( appender != null )
					{
						appender.Stop();
					}
				}
			} 
			catch (Exception)
			{
			}
		}

		public void Write( LogLevel level, string message )
		{
			this.Write( level, "", 0, "", message );
		}

		public void Write( LogLevel level, Exception ex )
		{
			// Resolves to the Exception overload below.
			this.Write( level, "", 0, "", ex );
		}

		public void Write( LogLevel level, string owner, long bizId, string moduleName, string message )
		{
			try
			{
				IDictionaryEnumerator enumer = appenders.GetEnumerator();
				while ( enumer.MoveNext() )
				{
					AppenderBase appender = enumer.Value as AppenderBase;
					if ( appender != null )
					{
						appender.Write( level, owner, bizId, moduleName, message );
					}
				}
			} 
			catch (Exception)
			{
			}
		}

		public void Write( LogLevel level, string owner, long bizId, string moduleName, Exception ex )
		{
			try
			{
				IDictionaryEnumerator enumer = appenders.GetEnumerator();
				while ( enumer.MoveNext() )
				{
					AppenderBase appender = enumer.Value as AppenderBase;
					if ( appender != null )
					{
						// The text is rebuilt for each appender: the exception's message and stack
						// trace, then those of each inner exception after a line break. A null ex
						// throws into the catch, so nothing is logged.
						StringBuilder str = new StringBuilder( "发生了一个异常:\r\n" );
						str.Append( ex.Message );
						str.Append( ex.StackTrace );
						for ( Exception subEx = ex.InnerException; subEx != null; subEx = subEx.InnerException )
						{
							str.Append( "\r\n" );
							str.Append( subEx.Message );
							str.Append( subEx.StackTrace );
						}
						appender.Write( level, owner, bizId, moduleName, str.ToString() );
					}
				}
			} 
			catch (Exception)
			{
			}
		}

		#region Fields
		
		/// <summary>
		/// Static, but first assigned in the private constructor, so it is set only once Instance
		/// has been read.
		/// </summary>
		private static Hashtable appenders;
		#endregion

		private class Nested
		{
			internal static readonly LogManager instance = new LogManager();
		}
	}
}
