/*
 * Tests the LocalConfiguration helpers end to end: two small subclasses wrap one XML section and
 * one database settings group, and each test sets values, saves, and checks that a newly
 * constructed instance reads them back. Other tests cover the static INI, path, registry and
 * network address helpers. The tests share outside state: the settings file path, files under
 * TestFiles.AppPath, rows of config group 4 and registry keys under LocalMachine. The tests that
 * change shared files or keys restore or delete them afterwards so later runs start the same way.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Xml;
using CALBETEC.Mercury.Common;
using CALBETEC.Mercury.Common.Data;
using Microsoft.Win32;
using Xunit;

namespace CALBETEC.Mercury.Common.Tests
{
	/// <summary>A caller's configuration class over one section of an XML settings file.</summary>
	public class ShopXmlConfiguration : LocalConfiguration
	{
		/// <summary>
		/// Static so it can be set before any instance exists, because the tests expect a newly
		/// constructed instance to already hold the file's settings; every instance reads and
		/// writes this one path.
		/// </summary>
		public static string Filename;
		public XmlConfigDataSet Settings;

		protected override void Load()
		{
			Settings = LoadXmlSettings(Filename, "Shop");
		}

		public override void Save()
		{
			SaveXmlSettings(Settings, Filename, "Shop");
		}

		public string Get(string name, string defaultValue) { return GetXmlSetting(Settings, name, defaultValue); }
		public StringCollection GetAll(string name, string[] defaultValues) { return GetXmlSetting(Settings, name, defaultValues); }
		public void Set(string name, string value) { SetXmlSetting(Settings, name, value); }
		public void SetAll(string name, StringCollection values) { SetXmlSetting(Settings, name, values); }
	}

	/// <summary>A caller's configuration class over one group of database settings.</summary>
	public class ShopDatabaseConfiguration : LocalConfiguration
	{
		public ConfigDataSet Settings;

		protected override void Load()
		{
			Settings = LoadDatabaseSettings(ConfigGroup.Fax);
		}

		public override void Save()
		{
			SaveDatabaseSettings(Settings);
		}

		public string Get(string name, string defaultValue) { return GetDatabaseSetting(Settings, name, defaultValue); }
		public void Set(string name, string value) { SetDatabaseSetting(Settings, name, value); }
		public System.Data.DataRow Stealth() { return LoadStealthConfigSettings(); }
	}

	public class ConfigurationTests
	{
		[Fact]
		public void DatabaseSettingsLoadChangeSaveAndLoadAgain()
		{
			// Resets group 4 to exactly two rows, Modem=COM1 and Header with an empty value, so
			// the row count checked below is predictable; the test relies on ConfigGroup.Fax being
			// group 4.
			DataAccess.ExecuteNonQuery(Database.Store, System.Data.CommandType.Text, "DELETE FROM CONFIG_SETTING WHERE CONFIG_GROUP_ID = 4");
			DataAccess.ExecuteNonQuery(Database.Store, System.Data.CommandType.Text, "INSERT INTO CONFIG_SETTING VALUES (4, 'Modem', 'COM1'), (4, 'Header', '')");
			ShopDatabaseConfiguration config = new ShopDatabaseConfiguration();
			// The lookup by "modem" is expected to find the row stored as "Modem", so names must
			// match without regard to case.
			Assert.Equal("COM1", config.Get("modem", "none"));
			// A stored empty value is expected to give the default, just as the missing Retries
			// does.
			Assert.Equal("none", config.Get("Header", "none"));
			Assert.Equal("none", config.Get("Retries", "none"));

			config.Set("Modem", "COM2");
			config.Set("Retries", "3");
			config.Save();

			ShopDatabaseConfiguration reloaded = new ShopDatabaseConfiguration();
			Assert.Equal("COM2", reloaded.Get("Modem", "none"));
			Assert.Equal("3", reloaded.Get("Retries", "none"));
			// Three rows: Modem updated in place, Header kept and Retries added; a second Modem
			// row instead of an update would make four.
			Assert.Equal(3, new ConfigSettingDataAccess().GetConfigSettings(ConfigGroup.Fax).CONFIG_SETTING.Rows.Count);
			// Needs the database's stealth settings row to carry this API_URL; it does not come
			// from group 4.
			Assert.Equal("http://localhost/mercurydirect", reloaded.Stealth()["API_URL"]);
		}


		[Fact]
		public void GeneralSystemConfigurationLoadsAndSavesTheCommandTimeout()
		{
			string file = TestFiles.AppPath + GeneralSystemConfiguration.CONFIGURATION_FILENAME;
			// The file text is kept so the finally block can put it back, so the expected 300
			// holds on the next run even if an assertion fails.
			string original = File.ReadAllText(file);
			try
			{
				GeneralSystemConfiguration config = new GeneralSystemConfiguration();
				Assert.Equal(300, config.DataAccessCommandTimeout);
				config.DataAccessCommandTimeout = 45;
				config.Save();
				Assert.Equal(45, new GeneralSystemConfiguration().DataAccessCommandTimeout);
			}
			finally
			{
				File.WriteAllText(file, original);
			}
		}

		[Fact]
		public void XmlSettingsHelpersReadWriteAndCreateAMissingSection()
		{
			// A new folder means the file starts with only the "Other" section, so "Shop" is
			// missing and must be created when saving.
			ShopXmlConfiguration.Filename = Path.Combine(TestFiles.NewFolder(), "shop.xml");
			File.WriteAllText(ShopXmlConfiguration.Filename, "<configuration><section name=\"Other\"/></configuration>");
			ShopXmlConfiguration config = new ShopXmlConfiguration();
			Assert.Equal("none", config.Get("Printer", "none"));
			// A missing list setting is expected to return the given defaults.
			Assert.Equal(new[] { "a" }, config.GetAll("Zones", new[] { "a" }).Cast<string>());

			config.Set("Printer", "Front desk");
			config.SetAll("Zones", new StringCollection { "North", "South" });
			config.Save();

			ShopXmlConfiguration reloaded = new ShopXmlConfiguration();
			Assert.Equal("Front desk", reloaded.Get("printer", "none"));
			Assert.Equal(new[] { "North", "South" }, reloaded.GetAll("Zones", null).Cast<string>());

			reloaded.Set("Printer", "Back office");
			// Saving "East" must replace the whole list: North and South are expected to be gone
			// on the next load.
			reloaded.SetAll("Zones", new StringCollection { "East" });
			Assert.Equal("none", reloaded.Get("Tray", "none"));
			reloaded.Save();
			ShopXmlConfiguration third = new ShopXmlConfiguration();
			Assert.Equal("Back office", third.Get("Printer", "none"));
			Assert.Equal(new[] { "East" }, third.GetAll("Zones", null).Cast<string>());
			XmlDocument doc = new XmlDocument();
			doc.Load(ShopXmlConfiguration.Filename);
			// Exactly one Shop section after two saves shows the second save updated it rather
			// than adding another, and Other is left in place.
			Assert.Single(doc.SelectNodes("//section[@name='Shop']"));
			Assert.Single(doc.SelectNodes("//section[@name='Other']"));
		}

		[Fact]
		public void StaticSettingsAndPaths()
		{
			File.WriteAllText(TestFiles.AppPath + "client.ini", "[Printing]\nPrinter=Front\nHeader=\n");
			Assert.Equal("Front", LocalConfiguration.GetMercurySetting(MercurySettingType.Client, "Printing", "Printer", "fallback"));
			Assert.Equal("", LocalConfiguration.GetMercurySetting(MercurySettingType.Client, "Printing", "Header", ""));
			// A key missing from the section gives the fallback.
			Assert.Equal("fallback", LocalConfiguration.GetMercurySetting(MercurySettingType.Client, "Printing", "Tray", "fallback"));
			// An empty section name is expected to throw ArgumentException.
			Assert.Throws<ArgumentException>(() => LocalConfiguration.GetMercurySetting(MercurySettingType.Client, "", "Printer", "x"));
			// The application path is the current directory with a trailing separator; the report
			// and schema paths are expected as fixed backslash strings on every platform.
			Assert.Equal(Environment.CurrentDirectory + Path.DirectorySeparatorChar, LocalConfiguration.GetMercuryApplicationPath());
			Assert.Equal("DocCenter", LocalConfiguration.GetDocCenterFolderName());
			Assert.Equal(@"\Reports", LocalConfiguration.GetReportPath());
			Assert.Equal(@"\\XMLSchema\", LocalConfiguration.GetXmlSchemaPath());
		}

		[Fact]
		public void InstallationTypeAndSystemInformationComeFromTheRegistry()
		{
			// CreateSubKey also opens keys that already exist; the finally block deletes both
			// trees, and passing false means a missing key does not throw.
			RegistryKey mercury = Registry.LocalMachine.CreateSubKey(LocalConfiguration.REG_KEY_MERCURY);
			RegistryKey iis = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Microsoft\InetStp");
			try
			{
				mercury.SetValue(LocalConfiguration.REG_VALUE_INSTALLATION_TYPE, 3);
				Assert.Equal(InstallationType.Server, LocalConfiguration.GetInstallationType());
				mercury.SetValue(LocalConfiguration.REG_VALUE_INSTALLATION_TYPE, 4);
				Assert.Equal(InstallationType.DotNetClient, LocalConfiguration.GetInstallationType());

				// The test expects SupplementalVersion 4.2.7 to be reported over Version 4.2.0,
				// but with 4.3.1 the result falls back to Version 4.2.0.
				mercury.SetValue("Version", "4.2.0");
				mercury.SetValue("SupplementalVersion", "4.2.7");
				Assert.Equal("4.2.7", MercurySystemInformation.GetSystemVersion());
				mercury.SetValue("SupplementalVersion", "4.3.1");
				Assert.Equal("4.2.0", MercurySystemInformation.GetSystemVersion());

				// With the web root set in both cases, IIS major version 4 is expected to count as
				// not installed and 7 as installed.
				iis.SetValue("MajorVersion", 4);
				iis.SetValue("PathWWWRoot", "/var/www");
				Assert.False(MercurySystemInformation.IsIISInstalled());
				iis.SetValue("MajorVersion", 7);
				Assert.True(MercurySystemInformation.IsIISInstalled());
			}
			finally
			{
				Registry.LocalMachine.DeleteSubKeyTree(LocalConfiguration.REG_KEY_MERCURY, false);
				Registry.LocalMachine.DeleteSubKeyTree(@"SOFTWARE\Microsoft\InetStp", false);
			}
			// After the keys are deleted, both lookups are expected to report Unknown rather than
			// throw.
			Assert.Equal(InstallationType.Unknown, LocalConfiguration.GetInstallationType());
			Assert.Equal("Unknown", MercurySystemInformation.GetSystemVersion());
		}

		[Fact]
		public void SetMercurySettingWritesIniFiles()
		{
			string client = TestFiles.AppPath + "client.ini";
			string docCenter = TestFiles.AppPath + "DocCenter";
			Directory.CreateDirectory(docCenter);
			File.WriteAllText(client, "[Other]\nPrinter=Back\n");

			LocalConfiguration.SetMercurySetting(MercurySettingType.Client, "Printing", "Printer", "Front");
			// A missing section is appended at the end of the file with its key.
			Assert.Equal("[Other]\nPrinter=Back\n[Printing]\nPrinter=Front\n", File.ReadAllText(client));
			LocalConfiguration.SetMercurySetting(MercurySettingType.Client, "printing", "PRINTER", "Counter");
			LocalConfiguration.SetMercurySetting(MercurySettingType.Client, "Other", "Tray", "2");
			// Section and key names match without regard to case: the key line takes the new
			// spelling PRINTER while the section header keeps [Printing], and the new Tray key
			// goes to the end of Other, before [Printing].
			Assert.Equal("[Other]\nPrinter=Back\nTray=2\n[Printing]\nPRINTER=Counter\n", File.ReadAllText(client));

			LocalConfiguration.SetMercurySetting(MercurySettingType.DocCenter, "Editor", "Font", "Arial");
			// DocCenter settings go to mddocgenedit.ini inside the DocCenter folder, which is
			// created beforehand so the file can be written there.
			Assert.Equal("[Editor]\nFont=Arial\n", File.ReadAllText(Path.Combine(docCenter, "mddocgenedit.ini")));

			MercuryException ex = Assert.Throws<MercuryException>(() =>
				LocalConfiguration.SetMercurySetting((MercurySettingType)99, "Editor", "Font", "Arial"));
			// An undefined setting type is expected to raise MercuryException carrying
			// MissingConfigurationSetting as its ErrorID.
			Assert.Equal((int)MercuryErrorCode.MissingConfigurationSetting, ex.ErrorID);
		}

		[Fact]
		public void LocalNicAddressIsTheMacOfAnInterfaceThatIsUp()
		{
			// Lists interfaces that are up, are not loopback and have an IPv4 address, as hex
			// pairs joined by dashes (for example 00-1A-2B-3C-4D-5E), the form LocalNicAddress is
			// expected to use.
			string[] macs = NetworkInterface.GetAllNetworkInterfaces()
				.Where(nic => nic.OperationalStatus == OperationalStatus.Up && nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& nic.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork))
				.Select(nic => string.Join("-", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))))
				.ToArray();
			string address = LocalConfiguration.LocalNicAddress;
			// With no such interface the address is expected to be empty.
			if (macs.Length == 0)
				Assert.Equal("", address);
			else
				Assert.Contains(address, macs);
		}
	}
}
