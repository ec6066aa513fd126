using System;
using System.IO;
using System.Text;
using log4net.Core;
using log4net.Layout.Pattern;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Pattern converter that Mercury.xml names as %data: writes the binary data that Log attaches to
	/// an entry (the hex view when the caller asked for one) as text, and nothing when there is none.
	/// </summary>
	public class LogDataPatternConverter : PatternLayoutConverter
	{
		protected override void Convert(TextWriter writer, LoggingEvent loggingEvent)
		{
			byte[] data = loggingEvent.LookupProperty("data") as byte[];
			if (data != null)
			{
				writer.Write(Encoding.ASCII.GetString(data));
			}
		}
	}
}
