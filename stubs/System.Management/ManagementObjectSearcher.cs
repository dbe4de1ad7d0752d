// Stand-in for WMI (System.Management) of a Windows host, which Mono leaves unimplemented.
// It answers the one query the product makes, "SELECT SerialNumber FROM Win32_OperatingSystem",
// with this machine's id from /etc/machine-id.
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public IEnumerable<ManagementObject> Get()
        {
            if (queryString.EndsWith("FROM Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                yield return new ManagementObject("SerialNumber", File.ReadAllText("/etc/machine-id").Trim());
            }
        }
    }

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        internal ManagementObject(string propertyName, object value)
        {
            properties[propertyName] = value;
        }

        public object GetPropertyValue(string propertyName)
        {
            return properties[propertyName];
        }
    }
}
