namespace Rapid.EntityFrameworkCore.Multitenancy
{
    public class TenantService : ITenantService
    {
        private string _tenant;

        public TenantService()
        {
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
            // Setting the same tenant does nothing and raises no event. The string comparison is
            // ordinal and case-sensitive.
            if (tenant != _tenant)
            {
                var oldValue = _tenant;
                _tenant = tenant;               
                // Handlers run synchronously after the new value is stored, so Tenant already
                // returns the new tenant inside them.
                if (OnTenantChanged != null) OnTenantChanged(this, new TenantChangedEventArgs(oldValue, _tenant));               
            }
        }

        public string[] GetTenants()
        {
            return new string[] { };
        }
    }
}
