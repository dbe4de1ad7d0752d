// Stand-in for WMI (System.Management) of a Windows host, which Mono leaves unimplemented.
// It answers the one query the product makes, "SELECT SerialNumber FROM Win32_OperatingSystem",
// with this machine's id from /etc/machine-id. It holds no handles, so Dispose has nothing to release.
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            var collection = new ManagementObjectCollection();
            if (queryString.EndsWith("FROM Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
            {
                collection.objects.Add(new ManagementObject("SerialNumber", File.ReadAllText("/etc/machine-id").Trim()));
            }
            return collection;
        }

        public void Dispose() { }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        internal readonly List<ManagementObject> objects = new List<ManagementObject>();

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose() { }
    }

    public class ManagementObject : IDisposable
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

        public void Dispose() { }
    }
}
