using CALBETEC.Mercury.Common.Data;

namespace CALBETEC.Mercury.Common
{
	/// <summary>
	/// Base for the components that read and write the CONFIG_SETTING table of the store database.
	/// </summary>
	public abstract class ConfigSettingComponentBase : MercuryDataComponentBase
	{
		public ConfigSettingComponentBase() : base(Database.Store)
		{
		}
	}
}
