using System;
using System.Data;
using System.Security.Cryptography;
using System.Web;
using System.Web.Services;
using System.Web.SessionState;
using Microsoft.Win32;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Encapsulates information about the Mercury system.
	/// </summary>
	public class MercurySystemInformation
	{
		/// <summary>
		/// IIS records its installation under this key; both a version and a web root must be
		/// present for it to count as installed.
		/// </summary>
		private const string REG_KEY_IIS_BASE = @"SOFTWARE\Microsoft\InetStp";
		private const string REG_KEY_MERCURY_BASE = @"SOFTWARE\CALVOLOR\Mercury";

		/// <summary>
		/// Determines if IIS is installed on the computer running this code
		/// </summary>
		public static bool IsIISInstalled()
		{
			bool iisInstalled = false;

			try
			{
				RegistryKey iisSubKey = Registry.LocalMachine.OpenSubKey(REG_KEY_IIS_BASE);

				if( iisSubKey != null)
				{
					// The cast expects a DWORD value; a value of another type throws and is
					// reported as not installed by the catch below.
					int nMajorVersion = (int) iisSubKey.GetValue("MajorVersion", 0);

					// Only major version 5 or later with a non-empty PathWWWRoot counts; an older
					// version or a missing root gives false.
					if( nMajorVersion >= 5 )
					{
						string strWwwRootPath = (string) iisSubKey.GetValue("PathWWWRoot", string.Empty);

						if( strWwwRootPath.Length > 0 )
						{
							iisInstalled = true;
						}
					}
					iisSubKey.Close();
				}
			}
			catch(Exception)
			{
			}

			return iisInstalled;
		}

		/// <summary>
		/// Returns the current system version of Mercury, if known.
		/// </summary>
		public static string GetSystemVersion()
		{
			// Returned unchanged when the key or Version value is missing or empty, or when
			// reading the registry throws.
			string systemVersion = "Unknown";

			try
			{
				RegistryKey mercuryRegKey = Registry.LocalMachine.OpenSubKey(REG_KEY_MERCURY_BASE);

				if( mercuryRegKey != null )
				{
					string version = (string)mercuryRegKey.GetValue("Version");
					string supplementalVersion = (string)mercuryRegKey.GetValue( "SupplementalVersion");
					mercuryRegKey.Close();

					if( (version != null) && (version.Length > 0) )
					{
						systemVersion = version;
						// If there is a supplemental version, then take the SAME version (avoid backwards compatibility problems)
						// as it's the most up-to-date
						if( (supplementalVersion != null) && (supplementalVersion.Length > 0) )
						{
							string[] origVersions = version.Split('.');
							string[] suppVersions = supplementalVersion.Split('.');

							// The supplemental version wins only when its major and minor parts
							// match the base version. For example, base 4.2.0 with supplemental
							// 4.2.7 gives 4.2.7, but with 4.3.1 the result stays 4.2.0.
							if( origVersions.Length >= 2 && suppVersions.Length >= 2 &&
								origVersions[0].CompareTo(suppVersions[0]) == 0 && origVersions[1].CompareTo(suppVersions[1]) == 0 )
							{
								systemVersion = supplementalVersion;
							}
						}
					}
				}
			}
			catch(Exception)
			{
			}

			return systemVersion;
		}
	}
}
