/*
 * Contract for a current-tenant holder: read Tenant, change it with SetTenant, list the configured
 * tenants, and get the old and new names through OnTenantChanged.
 */
using System;

namespace Rapid.EntityFrameworkCore.Multitenancy
{
    public interface ITenantService
    {
        string Tenant { get;  }

        void SetTenant(string tenant);

        string[] GetTenants();
        event TenantChangedEventHandler OnTenantChanged;       
    }

    public delegate void TenantChangedEventHandler(object source, TenantChangedEventArgs args);

    public class TenantChangedEventArgs : EventArgs
    {
        public TenantChangedEventArgs(string oldTenant, string newTenant)
        {
            OldTenant = oldTenant;
            NewTenant = newTenant;
        }

        public string OldTenant { get; private set; }
        public string NewTenant { get; private set; }
    }
}
