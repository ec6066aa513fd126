// Stand-in for System.Management (WMI), which Windows answers and Mono's build does not: it throws
// NotImplementedException. It answers the one query the library makes,
//   select MACAddress FROM Win32_NetworkAdapterConfiguration where IPEnabled=TRUE
// from this machine's own network interfaces: those that are up, have an IPv4 address and are not
// loopback, each with its MAC address in the colon form WMI gives (00:1A:2B:3C:4D:5E).
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace System.Management
{
	public class ObjectQuery
	{
		public ObjectQuery(string queryString)
		{
			QueryString = queryString;
		}

		public string QueryString { get; private set; }
	}

	public class ManagementObject
	{
		private readonly Dictionary<string, object> _properties;

		internal ManagementObject(Dictionary<string, object> properties)
		{
			_properties = properties;
		}

		public object this[string propertyName]
		{
			get { return _properties[propertyName]; }
		}
	}

	public class ManagementObjectSearcher
	{
		private readonly ObjectQuery _query;

		public ManagementObjectSearcher(ObjectQuery query)
		{
			_query = query;
		}

		public ManagementObject[] Get()
		{
			string query = _query.QueryString.ToLowerInvariant();
			if (!query.Contains("from win32_networkadapterconfiguration") || !query.Contains("ipenabled=true"))
				throw new NotSupportedException("Only the IP-enabled network adapter query is answered here: " + _query.QueryString);

			return NetworkInterface.GetAllNetworkInterfaces()
				.Where(nic => nic.OperationalStatus == OperationalStatus.Up
					&& nic.NetworkInterfaceType != NetworkInterfaceType.Loopback
					&& nic.GetIPProperties().UnicastAddresses.Any(a => a.Address.AddressFamily == AddressFamily.InterNetwork))
				.Select(nic => new ManagementObject(new Dictionary<string, object>
				{
					{ "MACAddress", string.Join(":", nic.GetPhysicalAddress().GetAddressBytes().Select(b => b.ToString("X2"))) }
				}))
				.ToArray();
		}
	}
}
