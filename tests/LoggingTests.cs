/*
 * Tests for the log4net-based Log wrapper and for the error types. Most logging tests either read
 * the shared Mercury.log file or attach a MemoryAppender to a logger that Mercury.xml does not
 * configure. That lets them inspect the level, the rendered message and the properties. One test
 * rewrites Mercury.xml to raise the level and restores it afterwards, waiting each time for the
 * configuration watcher to settle. ErrorTests check MercuryException codes and descriptions, the
 * XML error formatter and the SOAP fault constructor.
 */
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Services.Protocols;
using System.Xml;
using log4net.Appender;
using log4net.Core;
using CALBETEC.Mercury.Common;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	public class LoggingTests
	{
		private static string LogText()
		{
			// FileShare.ReadWrite lets the file open while the appender still holds it for
			// writing.
			using (FileStream stream = new FileStream(Path.Combine(TestFiles.AppPath, "Mercury.log"), FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			using (StreamReader reader = new StreamReader(stream))
			{
				return reader.ReadToEnd();
			}
		}

		/// <summary>
		/// Replaces Mercury.xml in one step, so the watcher that re-reads it never sees it half written,
		/// then waits until the watcher's re-reads are over: log4net drops what is logged while a re-read
		/// replaces the appenders.
		/// </summary>
		private static void WriteConfiguration(string configFile, string text)
		{
			log4net.Repository.ILoggerRepository repository = log4net.LogManager.GetRepository();
			// Holds the ticks of the last configuration reread, with 0 meaning none yet. The
			// handler runs on the watcher's thread, which is why both sides use Interlocked.
			long lastReread = 0;
			log4net.Repository.LoggerRepositoryConfigurationChangedEventHandler reread =
				(sender, e) => Interlocked.Exchange(ref lastReread, DateTime.UtcNow.Ticks);
			repository.ConfigurationChanged += reread;
			try
			{
				File.WriteAllText(configFile + ".new", text);
				File.Delete(configFile);
				File.Move(configFile + ".new", configFile);
				// Polls every 50 ms, for at most 5 s, until at least one reread has happened and
				// half a second has passed since the last one, because the delete and the move can
				// each trigger a reread.
				DateTime written = DateTime.UtcNow;
				while (DateTime.UtcNow - written < TimeSpan.FromSeconds(5)
					&& (Interlocked.Read(ref lastReread) == 0 || DateTime.UtcNow.Ticks - Interlocked.Read(ref lastReread) < TimeSpan.TicksPerSecond / 2))
					Thread.Sleep(50);
			}
			finally
			{
				// Unsubscribing in finally stops later rereads from calling this handler once the
				// method returns.
				repository.ConfigurationChanged -= reread;
			}
		}

		/// <summary>Catches the events of one logger that Mercury.xml does not configure.</summary>
		private static MemoryAppender Capture(string loggerName)
		{
			MemoryAppender memory = new MemoryAppender();
			((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger(loggerName).Logger).AddAppender(memory);
			return memory;
		}

		[Fact]
		public void LogWritesEveryLevelThatMercuryXmlEnablesAndNothingBelow()
		{
			string configFile = Path.Combine(TestFiles.AppPath, "Mercury.xml");
			string original = File.ReadAllText(configFile);
			try
			{
				Log log = new Log(typeof(LoggingTests));
				string id = Guid.NewGuid().ToString("N");
				// Writes one entry at each LogLevel, tagged with a fresh GUID so the checks match
				// only this run's lines in the shared file.
				foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
					log.Write(level, "{0} at {1}", id, level);
				foreach (LogLevel level in Enum.GetValues(typeof(LogLevel)))
					Assert.Contains(id + " at " + level, LogText());

				// Raising the configured level from VERBOSE to WARN must hide Info and Debug while
				// Warn still reaches the file; the Log is built again after the change.
				WriteConfiguration(configFile, original.Replace("<level value=\"VERBOSE\" />", "<level value=\"WARN\" />"));
				log = new Log(typeof(LoggingTests));
				id = Guid.NewGuid().ToString("N");
				log.Write(LogLevel.Info, id + " info");
				log.Write(LogLevel.Warn, id + " warn");
				Assert.False(log.IsLogLevelEnabledFor(LogLevel.Debug));
				Assert.DoesNotContain(id + " info", LogText());
				Assert.Contains(id + " warn", LogText());
			}
			finally
			{
				// Restoring in finally gives the other tests back the VERBOSE level even when an
				// assertion fails.
				WriteConfiguration(configFile, original);
				new Log(typeof(LoggingTests));
			}
		}

		[Fact]
		public void LogWritesDataAsHexAndFoldsExceptionsIntoTheMessage()
		{
			Log log = new Log(typeof(LoggingTests));
			string id = Guid.NewGuid().ToString("N");
			// With the true flag the bytes follow the message on a new line, as hex and then as
			// text, in the form the assertion spells out.
			log.Write(LogLevel.Info, id + " data", Encoding.ASCII.GetBytes("Roses\n"), true);
			Assert.Contains(id + " data" + Environment.NewLine + "---- 52 6F 73 65 73 A -- Roses.\n", LogText());

			MemoryAppender memory = Capture("LoggingTests.Exceptions");
			// The exception is folded into the message text: both messages appear in
			// RenderedMessage and ExceptionObject stays null.
			new Log("LoggingTests.Exceptions").Write(LogLevel.Error, "Order failed", new InvalidOperationException("no florist"));
			LoggingEvent logged = memory.GetEvents()[0];
			Assert.Contains("Order failed", logged.RenderedMessage);
			Assert.Contains("no florist", logged.RenderedMessage);
			Assert.Null(logged.ExceptionObject);
		}

		[Fact]
		public void WriteEventFlagsTheEntryForTheEventLog()
		{
			MemoryAppender memory = Capture("LoggingTests.Events");
			Log log = new Log("LoggingTests.Events");
			log.WriteEvent(LogLevel.Warn, "to the event log");
			log.Write(LogLevel.Warn, "not to the event log");
			LoggingEvent[] events = memory.GetEvents();
			// WriteEvent sets the WriteToEventLog property to true, and a plain Write sets it to
			// false.
			Assert.Equal(true, events[0].Properties["WriteToEventLog"]);
			Assert.Equal(false, events[1].Properties["WriteToEventLog"]);
		}

		[Fact]
		public void DiagnosticContextIsPushedIntoEntriesAndPopped()
		{
			Log log = new Log(typeof(LoggingTests));
			string id = Guid.NewGuid().ToString("N");
			// While the pushed context is active, file entries carry it before " - " and the
			// message; disposing removes it.
			using (log.PushDiagnosticContextMessage("order-" + id))
			{
				log.Write(LogLevel.Info, "inside " + id);
			}
			log.PushDiagnosticContextMessage("sale-" + id);
			// PopDiagnosticContextMessage returns the message pushed last.
			Assert.Equal("sale-" + id, log.PopDiagnosticContextMessage());
			Assert.Contains("order-" + id + " - inside " + id, LogText());
		}

		[Fact]
		public void MethodScopeWritesStartAndEndWithTheCallersName()
		{
			MemoryAppender memory = Capture("LoggingTests.Scope");
			Log log = new Log("LoggingTests.Scope");
			// The scope writes "Start" when created and "End" when disposed, at Verbose, naming
			// the caller as class_method. events[1] is the message written inside the scope.
			using (new LogThisMethodScope(log))
			{
				log.Write(LogLevel.Info, "working");
			}
			LoggingEvent[] events = memory.GetEvents();
			Assert.Equal("Start LoggingTests_MethodScopeWritesStartAndEndWithTheCallersName", events[0].RenderedMessage);
			Assert.Equal(Level.Verbose, events[0].Level);
			Assert.Equal("End LoggingTests_MethodScopeWritesStartAndEndWithTheCallersName", events[2].RenderedMessage);

			memory.Clear();
			((log4net.Repository.Hierarchy.Logger)log4net.LogManager.GetLogger("LoggingTests.Scope").Logger).Level = Level.Debug;
			using (new LogThisMethodScope(log))
			{
			}
			Assert.Empty(memory.GetEvents());
		}
	}

	public class ErrorTests
	{
		[Fact]
		public void MercuryExceptionCarriesItsCodeAndDescription()
		{
			// A mapped code gives its ErrorID and uses its resource description as Message.
			MercuryException mapped = new MercuryException(MercuryErrorCode.DatabaseError);
			Assert.Equal((int)MercuryErrorCode.DatabaseError, mapped.ErrorID);
			Assert.Equal("An error occurred while accessing the database.", mapped.Message);
			Assert.Equal("The value {0} is not valid for the field {1}.", new System.Resources.ResourceManager(
				"CALBETEC.Mercury.Common.CommonStrings", typeof(MercuryException).Assembly).GetString("IDLS_INVALID_ENUM_VALUE"));
			Assert.Equal("A required configuration setting is missing.", MercuryException.GetErrorDescription(MercuryErrorCode.MissingConfigurationSetting));

			// NoRecordsFound has no description, so the description is empty and ErrorID is 1.
			MercuryException unmapped = new MercuryException(MercuryErrorCode.NoRecordsFound);
			Assert.Equal(1, unmapped.ErrorID);
			Assert.Equal("", MercuryException.GetErrorDescription(MercuryErrorCode.NoRecordsFound));
		}

		[Fact]
		public void FormatMercuryXmlErrorEscapesTheMessage()
		{
			// The message holds <, >, " and &, which must be escaped and read back unchanged
			// through an XML parser; HRESULT is written as 1.
			string xml = MercuryErrorXML.FormatMercuryXMLError("Bad <order> \"7\" & more", 42);
			XmlDocument doc = new XmlDocument();
			doc.LoadXml(xml);
			Assert.Equal("Bad <order> \"7\" & more", doc.DocumentElement.GetAttribute("MSG"));
			Assert.Equal("42", doc.DocumentElement.GetAttribute("ERROR_CODE"));
			Assert.Equal("1", doc.DocumentElement.GetAttribute("HRESULT"));
			// A lone surrogate cannot be written as XML, so the fallback keeps the message and code.
			Assert.Contains("MSG=\"Bad &lt;order&gt; \uD800\" ERROR_CODE=\"42\"", MercuryErrorXML.FormatMercuryXMLError("Bad <order> \uD800", 42), StringComparison.Ordinal);
		}

		[Fact]
		public void MercurySoapExceptionThrowsASoapFaultWithCodeAndMessage()
		{
			HttpContext context = new HttpContext(new HttpRequest("Order.asmx", "http://localhost/Mercury/Order.asmx", ""), new HttpResponse(TextWriter.Null));
			// The MercurySoapException constructor itself throws the SoapException, which
			// Assert.Throws catches. Actor is the request URL, and Detail carries the error code
			// and the inner exception's description.
			SoapException fault = Assert.Throws<SoapException>(() =>
				new MercurySoapException("Order rejected", context, new MercuryException(MercuryErrorCode.DatabaseError)));
			Assert.Equal("Order rejected", fault.Message);
			Assert.Equal("http://localhost/Mercury/Order.asmx", fault.Actor);
			XmlNode details = fault.Detail.FirstChild;
			Assert.Equal("9999", details.Attributes["error-code"].Value);
			Assert.Equal("An error occurred while accessing the database.", details["errorMessage"].InnerText);
		}
	}
}
