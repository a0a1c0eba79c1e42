// Stand-in for WMI (System.Management) and its Security Center, which these machines lack (Mono's
// own System.Management throws NotImplementedException). The FirewallProduct instances are read at
// each query from FIREWALL_PRODUCTS: entries "displayName=true" or "displayName=false" separated by
// ";"; an entry with no "=" has no enabled property.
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
        }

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
    public class ManagementObject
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

        internal static ManagementObject FirewallProduct(string entry)
        {
            var parts = entry.Split('=');
            var product = new ManagementObject();
            product._properties["displayName"] = parts[0];
            if (parts.Length > 1)
            {
                product._properties["enabled"] = Boolean.Parse(parts[1]);
            }
            return product;
        }
    }

    /// <summary>
    /// Runs a query; answers the FirewallProduct instances of FIREWALL_PRODUCTS.
    /// </summary>
    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
        }

        public IEnumerable<ManagementObject> Get()
        {
            return (Environment.GetEnvironmentVariable("FIREWALL_PRODUCTS") ?? "")
                .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(ManagementObject.FirewallProduct)
                .ToList();
        }
    }
}
