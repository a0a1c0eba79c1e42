// Stand-in for WMI (System.Management) and its Security Center, which these machines lack (Mono's
// own System.Management throws NotImplementedException). The FirewallProduct instances are read at
// each query from FIREWALL_PRODUCTS: entries "displayName=true" or "displayName=false" separated by
// ";"; an entry with no "=" has no enabled state. As on Windows, the SecurityCenter namespace gives
// the state as the property enabled, and SecurityCenter2 as bits 12 to 15 of productState.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace System.Management
{
    /// <summary>
    /// Thrown when a WMI property cannot be read.
    /// </summary>
    public class ManagementException : Exception
    {
        public ManagementException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// A WMI namespace to query.
    /// </summary>
    public class ManagementScope
    {
        public ManagementScope(string path, object options)
        {
            Path = path;
        }

        internal string Path { get; private set; }

        public void Connect()
        {
        }
    }

    /// <summary>
    /// A WQL query.
    /// </summary>
    public class ObjectQuery
    {
        public ObjectQuery(string queryString)
        {
        }
    }

    /// <summary>
    /// A WMI instance and its properties.
    /// </summary>
    public class ManagementObject : IDisposable
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        public object this[string propertyName]
        {
            get { return GetPropertyValue(propertyName); }
        }

        public object GetPropertyValue(string propertyName)
        {
            object value;
            if (!_properties.TryGetValue(propertyName, out value))
            {
                throw new ManagementException(String.Format("Not found: {0}", propertyName));
            }
            return value;
        }

        public void Dispose()
        {
        }

        internal static ManagementObject FirewallProduct(string entry, bool securityCenter2)
        {
            var parts = entry.Split('=');
            var product = new ManagementObject();
            product._properties["displayName"] = parts[0];
            if (parts.Length > 1 && securityCenter2)
            {
                product._properties["productState"] = Boolean.Parse(parts[1]) ? 0x41000u : 0x40000u;
            }
            else if (parts.Length > 1)
            {
                product._properties["enabled"] = Boolean.Parse(parts[1]);
            }
            return product;
        }
    }

    /// <summary>
    /// The instances that a query found.
    /// </summary>
    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        private readonly List<ManagementObject> _instances;

        internal ManagementObjectCollection(List<ManagementObject> instances)
        {
            _instances = instances;
        }

        public IEnumerator GetEnumerator()
        {
            return _instances.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Runs a query; answers the FirewallProduct instances of FIREWALL_PRODUCTS.
    /// </summary>
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly ManagementScope _scope;

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            _scope = scope;
        }

        public ManagementObjectCollection Get()
        {
            var securityCenter2 = _scope.Path.EndsWith("SecurityCenter2");
            return new ManagementObjectCollection((Environment.GetEnvironmentVariable("FIREWALL_PRODUCTS") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(entry => ManagementObject.FirewallProduct(entry, securityCenter2))
                .ToList());
        }

        public void Dispose()
        {
        }
    }
}
