/*
 * Holds the current tenant name in memory and raises OnTenantChanged when SetTenant switches to a
 * different value. The parameterless constructor starts on the first configured tenant.
 */
using System.IO;
using System.Linq;
using Microsoft.Extensions.Configuration;

namespace Rapid.EntityFrameworkCore.Multitenancy
{
    public class TenantService : ITenantService
    {
        private string _tenant;

        public TenantService()
        {
            // A missing or empty Tenants section yields an empty array, so this index throws
            // IndexOutOfRangeException.
            _tenant = GetTenants()[0];
        }
        public TenantService(string tenant)
        {
            _tenant = tenant;
        }

        public event TenantChangedEventHandler OnTenantChanged;

        public string Tenant { get { return _tenant; } }

        public void SetTenant(string tenant)
        {
            // The comparison is ordinal and case-sensitive. Setting the same name again changes
            // nothing and raises no event.
            if (tenant != _tenant)
            {
                var oldValue = _tenant;
                _tenant = tenant;               
                if (OnTenantChanged != null) OnTenantChanged(this, new TenantChangedEventArgs(oldValue, _tenant));               
            }
        }

        /// <summary>
        /// The "Tenants" array of appsettings.json in the current directory.
        /// </summary>
        public string[] GetTenants()
        {
            // The file is read again on every call.
            return new ConfigurationBuilder().SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", true, false).Build()
                .GetSection("Tenants").GetChildren().Select(m => m.Value).ToArray();
        }
    }
}
