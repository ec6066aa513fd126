using System;
using System.IO;
using Xunit;

// The library keeps process-wide state (GeneralInfo, log4net, the working directory's files), so
// the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>Helpers shared by the tests.</summary>
	internal static class TestFiles
	{
		/// <summary>The application directory the library reads its files from.</summary>
		public static string AppPath
		{
			get { return LocalConfiguration.GetMercuryApplicationPath(); }
		}

		/// <summary>A new empty folder under the system's temporary folder.</summary>
		public static string NewFolder()
		{
			string path = Path.Combine(Path.GetTempPath(), "mercury-test-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(path);
			return path;
		}
	}
}
