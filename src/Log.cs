using System;
using System.Diagnostics;
using System.Text;
using System.Runtime.ExceptionServices;
using System.IO;

using log4net;
using log4net.Core;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Wraps one log4net logger. All instances share one static watcher that reloads the
	/// configuration file when it changes, and a reference count lets the last instance to go away
	/// stop that watcher.
	/// </summary>
	public class Log : IDisposable
	{
		private const string KEY_PROPERTY_DATA = "data";
		private const string KEY_PROPERTY_TICKS = "tick_count";
		private const string KEY_PROPERTY_WRITE_TO_EVENT_LOG = "WriteToEventLog";
		private const string EVENT_LOG_NAME = "Application";
		private const string CONFIGURATION_FILENAME = "Mercury.xml";
		/// <summary>
		/// Names this class as the source of trace and event log entries. LoggingEvent takes
		/// typeof(Log) as the boundary type, so log4net reports the caller's location rather than a
		/// method of this class.
		/// </summary>
		private static readonly string _thisClassFullName = typeof(Log).FullName;
		private static string _configurationFilename;
		private static FileSystemWatcher _watcher = null;
		/// <summary>
		/// Number of live Log instances. The watcher exists while this count is above zero.
		/// </summary>
		private static int _watcherReferenceCount = 0;
		private ILog _log;
		private bool _disposed;


		public Log(Type logName)
		{
			// The Log4Net config file must exist in the same directory as the application that is using this class.
			// we need to know what the application install directory is so that we can configure the Log4Net config file to look in the correct location.
			string configPath = LocalConfiguration.GetMercuryApplicationPath();
			// An empty application path falls back to the process working directory for the
			// configuration file and its watcher.
			if (configPath.Length == 0)
			{
				configPath = Environment.CurrentDirectory;
			}

			// log4net is reconfigured from the application directory on every construction, before
			// the logger is fetched.
			Configure(Path.Combine(configPath, CONFIGURATION_FILENAME));
			_log = LogManager.GetLogger(logName);
			ConfigureFileWatcher(configPath, CONFIGURATION_FILENAME);
		}

		public Log(string logName)
		{
			// The Log4Net config file must exist in the same directory as the application that is using this class.
			// we need to know what the application install directory is so that we can configure the Log4Net config file to look in the correct location.
			string configPath = LocalConfiguration.GetMercuryApplicationPath();
			if (configPath.Length == 0)
			{
				configPath = Environment.CurrentDirectory;
			}

			Configure(Path.Combine(configPath, CONFIGURATION_FILENAME));
			_log = LogManager.GetLogger(logName);
			ConfigureFileWatcher(configPath, CONFIGURATION_FILENAME);
		}

		~Log()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		private void Dispose(bool disposing)
		{
			if (!_disposed)
			{
				// Must lock the same object as ConfigureFileWatcher so the count and the watcher
				// change together. The finalizer also comes through here, so an undisposed
				// instance releases its count when it is collected.
				lock (typeof(FileSystemWatcher))
				{
					_watcherReferenceCount--;
					if (_watcherReferenceCount <= 0 && _watcher != null)
					{
                        _watcher.Dispose();
						_watcher = null;
					}
				}

				if (disposing)
				{
					_log = null;
				}
			}

			// Set outside the check, so a second Dispose call never decrements the count again.
			_disposed = true;
		}

		private static void ConfigureFileWatcher(string configPath, string configFile)
		{
			lock (typeof(FileSystemWatcher))
			{
				_watcherReferenceCount++;
				// Only the first instance creates the watcher. Later instances only add to the
				// count, so the path chosen by the first one stays in effect.
				if (_watcher == null)
				{
					// Path.Combine adds the separator where configPath has none, e.g. for the
					// working directory.
					_configurationFilename = Path.Combine(configPath, configFile);

					_watcher = new FileSystemWatcher();
					_watcher.Path = configPath;
					_watcher.Filter = configFile;
					_watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.CreationTime;
					_watcher.Changed += new FileSystemEventHandler(OnConfigurationFileChanged);
					_watcher.Created += new FileSystemEventHandler(OnConfigurationFileChanged);
					_watcher.Deleted += new FileSystemEventHandler(OnConfigurationFileChanged);
					_watcher.Renamed += new RenamedEventHandler(OnConfigurationFileRenamed);

					_watcher.EnableRaisingEvents = true;
				}
			}
		}

		/// <summary>
		/// Raised on a thread-pool thread. The whole file is re-read on every create, change and
		/// delete.
		/// </summary>
		private static void OnConfigurationFileChanged(object source, FileSystemEventArgs e)
		{
			Configure(_configurationFilename);
		}

		private static void OnConfigurationFileRenamed(object source, RenamedEventArgs e)
		{
			Configure(_configurationFilename);
		}

		private static void Configure(string configFile)
		{
			log4net.Config.DOMConfigurator.Configure(new System.IO.FileInfo(configFile));
		}

		/// <summary>
		/// Writes an Error entry with event ID 1. The text, plus any failure from the write itself,
		/// is then always echoed to trace and console, so this method does not throw from the event
		/// log write.
		/// </summary>
		private void WriteEventLogEntry(string logName, string machineName, string eventSourceName, string message)
		{
			string logEntry = message;

			try
			{
				using (EventLog eventLog = new EventLog(logName, machineName, eventSourceName))
				{
					eventLog.WriteEntry(logEntry, EventLogEntryType.Error, 1);
				}
			}
			catch (Exception x)
			{
				logEntry += Environment.NewLine + "Error in CALBETEC.Mercury.Common.Log.WriteEventLogEntry: " + x.Message;
			}

			// If write to log fails - or we otherwise outright failed - we'd like to document the issue to the caller, in the case of a service app, that would be the command prompt window.
			LogInternalError(logEntry);
		}

		private void LogInternalError(string message)
		{
			// Trace
			Trace.WriteLine(message, _thisClassFullName);
			// Service application to report to command prompt window
			Console.Error.WriteLine(message);
			// Command prompt app to report to command prompt screen
			Console.Out.WriteLine(message);
		}

		private LoggingEvent ConstructLoggingEvent(Level level, string message, byte[] data, Exception ex, bool writeToEventLog)
		{
			// setup the thread context
			log4net.MDC.Set("machine", Environment.MachineName);

			LoggingEvent logEvent = new log4net.Core.LoggingEvent(typeof(Log), _log.Logger.Repository, _log.Logger.Name, level, message, ex);

			// Milliseconds since system start as an int. It wraps to negative after about 24.9
			// days, so only differences between nearby entries are meaningful.
			logEvent.Properties[KEY_PROPERTY_TICKS] = Environment.TickCount;		// for performance testing

			// Only a flag on the event. Nothing in this class acts on it; what reads it depends on
			// the log4net configuration.
			logEvent.Properties[KEY_PROPERTY_WRITE_TO_EVENT_LOG] = writeToEventLog;

			if (ex != null)
			{
				// Need the method that generated the exception - not this class method...
				string methodName = logEvent.LocationInformation.MethodName;

				// log4net won't put exceptions in the message text, it'll chuck it into a column by itself.
				// So we construct the exception string, toss it into the message text,
				// and ensure that it not show up in its own separate column.

				// Rebuild logging info
				LoggingEventData eventData = logEvent.GetLoggingEventData();
				eventData.Message = eventData.Message + Environment.NewLine + logEvent.GetExceptionStrRep();
				eventData.ExceptionString = null;
				// The rebuilt event carries the exception only as message text.
				logEvent = new LoggingEvent(eventData);
			}

			// Add binary data to log entry, it will be formatted to a hex display string later via the log4net layout processing..
			// However, there is an issue where log4net simply won't ignore existing BINARY data, but attempts to call .ToString()
			// on the data anyway during the rendering process, resulting in the literal 'System.Byte[]' being written to the log record
			//
			// To fix this, we'll verify that data is NOT NULL and NOT EMPTY, and otherwise skip adding that key-value-pair to
			// the event data - that way, log4net will behave properly with existing binary data..
			if (data != null && data.Length > 0)
			{
				logEvent.Properties[KEY_PROPERTY_DATA] = data;
			}

			return logEvent;
		}

		/// <summary>
		/// Every level runs the same steps. Hex conversion and formatting happen only after the
		/// level check, so disabled levels cost just the check. The params overloads pass an empty
		/// array rather than null, so their message is always a format string: a literal brace must
		/// be doubled, or the FormatException is caught below and the entry goes to the event log
		/// instead.
		/// </summary>
		private void WriteToLog(LogLevel level, string message, byte[] data, bool formatDataToHex, Exception ex, bool writeToEventLog, params object[] args)
		{
			try
			{
				switch (level)
				{
				case LogLevel.Debug:
					if (_log.Logger.IsEnabledFor(Level.Debug))
					{
						if (formatDataToHex)
						{
							// Requires non-null data. The hex text replaces the original bytes as
							// its ASCII encoding.
							string s = FormatData(data);
							data = Encoding.ASCII.GetBytes(s);
						}

						if (message != null && args != null)
						{
							message = String.Format(message, args);
						}

						_log.Logger.Log(ConstructLoggingEvent(Level.Debug, message, data, ex, writeToEventLog));
					}
					break;
				case LogLevel.Verbose:
					if (_log.Logger.IsEnabledFor(Level.Verbose))
					{
						if (formatDataToHex)
						{
							string s = FormatData(data);
							data = Encoding.ASCII.GetBytes(s);
						}

						if (message != null && args != null)
						{
							message = String.Format(message, args);
						}

						_log.Logger.Log(ConstructLoggingEvent(Level.Verbose, message, data, ex, writeToEventLog));
					}
					break;
				case LogLevel.Info:
					if (_log.Logger.IsEnabledFor(Level.Info))
					{
						if (formatDataToHex)
						{
							string s = FormatData(data);
							data = Encoding.ASCII.GetBytes(s);
						}

						if (message != null && args != null)
						{
							message = String.Format(message, args);
						}

						_log.Logger.Log(ConstructLoggingEvent(Level.Info, message, data, ex, writeToEventLog));
					}
					break;
				case LogLevel.Warn:
					if (_log.Logger.IsEnabledFor(Level.Warn))
					{
						if (formatDataToHex)
						{
							string s = FormatData(data);
							data = Encoding.ASCII.GetBytes(s);
						}

						if (message != null && args != null)
						{
							message = String.Format(message, args);
						}

						_log.Logger.Log(ConstructLoggingEvent(Level.Warn, message, data, ex, writeToEventLog));
					}
					break;
				case LogLevel.Error:
					if (_log.Logger.IsEnabledFor(Level.Error))
					{
						if (formatDataToHex)
						{
							string s = FormatData(data);
							data = Encoding.ASCII.GetBytes(s);
						}

						if (message != null && args != null)
						{
							message = String.Format(message, args);
						}

						_log.Logger.Log(ConstructLoggingEvent(Level.Error, message, data, ex, writeToEventLog));
					}
					break;
				default:
					// Reached only for a LogLevel value outside the five named ones, e.g. a cast
					// integer.
					WriteEventLogEntry(EVENT_LOG_NAME, Environment.MachineName, _thisClassFullName, "Invalid log level specified: " + level + ".  This should be an impossible condition, something must be seriously wrong!");
					break;
				}
			}
			catch (Exception x)
			{
				// It's bad juju to stop the app during a logging attempt! - just fire an event into the event log and return...
				string s = string.Format("Error occurred attempting to create a log entry.  Message that was supposed to be logged: [{0}].  Exception message was: [{1}].", message, x.Message);
				// Any failure, including formatting or hex conversion, goes to the Application
				// event log and the console instead of reaching the caller.
				WriteEventLogEntry(EVENT_LOG_NAME, Environment.MachineName, _thisClassFullName, s);
			}
		}

		/// <summary>
		/// One output line per 16 bytes: 20 bytes give a line of 16 and a line of 4, and an empty
		/// array gives an empty string. Each line is "---- ", the hex bytes without zero padding
		/// (0x0A prints "A"), an extra gap after the eighth byte, "-- ", then the characters with
		/// control codes shown as dots, ending in "\n". Bytes above 0x7F decode through ASCII as
		/// '?'.
		/// </summary>
		private string FormatData(byte[] data)
		{
			// Get the length
			int len = data.Length;
			// Capacity is only a starting hint; the output is several times longer than the input.
			StringBuilder sb = new StringBuilder(data.Length);
			string s = string.Empty;

			// Loop thru the data and make a nice view...
			int i;
			for (int line = 0; line < len; line += 16)
			{
				s = "";
				
				// Put the prefix...
				sb.Append("---- ");
				// i and line + j always point at the same byte.
				i = line;

				// Go thru each byte in a line...
				int lineLength = (len - line);
				if (lineLength > 16)
				{
					lineLength = 16;
				}
				for (int j = 0; j < lineLength; j++)
				{
					sb.Append(string.Format("{0:X}", data[i]) + " ");
					// Just make a gap in the middle...
					if (j == 7)
					{
						sb.Append("   ");
					}

					// Handle the readable data part...
					char c;
					c = Convert.ToChar(Encoding.ASCII.GetString(data, line + j, 1));
					// Check for a control char...
					if (char.IsControl(c))
					{
						s += ".";
					}
					else
					{
						s += c;
					}
					i++;
				}

				// Put a little padding at the end of the line...
				sb.Append("--" + " ");

				// Now we output the ascii version...
				sb.Append(s + "\n");
			}

			return sb.ToString();
		}

		public bool IsLogLevelEnabledFor(LogLevel level)
		{
			switch (level)
			{
				case LogLevel.Debug: return _log.Logger.IsEnabledFor(Level.Debug);
				case LogLevel.Verbose: return _log.Logger.IsEnabledFor(Level.Verbose);
				case LogLevel.Info: return _log.Logger.IsEnabledFor(Level.Info);
				case LogLevel.Warn: return _log.Logger.IsEnabledFor(Level.Warn);
				case LogLevel.Error: return _log.Logger.IsEnabledFor(Level.Error);
				default:
					WriteEventLogEntry(EVENT_LOG_NAME, Environment.MachineName, _thisClassFullName, "Invalid log level specified: " + level + ".  This should be an impossible condition, something must be seriously wrong!");
					// An unknown level is reported and counted as enabled.
					return true;
			}
		}
		
		public void Write(LogLevel level, string message, Exception ex, params object[] args)
		{
			WriteToLog(level, message, null, false, ex, false, args);
		}

		public void WriteEvent(LogLevel level, string message, Exception ex, params object[] args)
		{
			WriteToLog(level, message, null, false, ex, true, args);
		}

		public void Write(LogLevel level, string message, byte[] data, params object[] args)
		{
			WriteToLog(level, message, data, false, null, false, args);
		}

		public void Write(LogLevel level, string message, byte[] data, bool formatDataToHex, params object[] args)
		{
			WriteToLog(level, message, data, formatDataToHex, null, false, args);
		}

		public void WriteEvent(LogLevel level, string message, byte[] data, bool formatDataToHex, params object[] args)
		{
			WriteToLog(level, message, data, formatDataToHex, null, true, args);
		}

		public void Write(LogLevel level, string message, params object[] args)
		{
			WriteToLog(level, message, null, false, null, false, args);
		}

		public void WriteEvent(LogLevel level, string message, params object[] args)
		{
			WriteToLog(level, message, null, false, null, true, args);
		}

		public void Write(LogLevel level, string message, byte[] data, bool formatDataToHex, Exception ex, params object[] args)
		{
			WriteToLog(level, message, data, formatDataToHex, ex, false, args);
		}

		public void WriteEvent(LogLevel level, string message, byte[] data, bool formatDataToHex, Exception ex, params object[] args)
		{
			WriteToLog(level, message, data, formatDataToHex, ex, true, args);
		}

		public void Write(LogLevel level, Exception ex)
		{
			WriteToLog(level, null, null, false, ex, false, null);
		}

		public void WriteEvent(LogLevel level, Exception ex)
		{
			WriteToLog(level, null, null, false, ex, true, null);
		}

		public void Write(string message, byte[] data, params object[] args)
		{
			WriteToLog(LogLevel.Info, message, data, false, null, false, args);
		}

		public void WriteEvent(string message, byte[] data, params object[] args)
		{
			WriteToLog(LogLevel.Info, message, data, false, null, true, args);
		}

		public void Write(string message, byte[] data, bool formatDataToHex, Exception ex, params object[] args)
		{
			WriteToLog(LogLevel.Info, message, data, formatDataToHex, ex, false, args);
		}

		public void WriteEvent(string message, byte[] data, bool formatDataToHex, Exception ex, params object[] args)
		{
			WriteToLog(LogLevel.Info, message, data, formatDataToHex, ex, true, args);
		}

		/// <summary>
		/// NDC is per thread. Disposing the returned object pops the message, so a using block
		/// scopes it.
		/// </summary>
		public IDisposable PushDiagnosticContextMessage(string message)
		{
			return log4net.NDC.Push(message);
		}

		public string PopDiagnosticContextMessage()
		{
			return log4net.NDC.Pop();
		}

		public void ClearDiagnosticContextMessages()
		{
			log4net.NDC.Clear();
		}
	}
}
