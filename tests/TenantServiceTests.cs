/*
 * Checks TenantService against the tenants north and south that TestFolder writes into
 * appsettings.json.
 */
using System.Collections.Generic;
using Rapid.EntityFrameworkCore.Multitenancy;
using Xunit;

namespace BackEnd.Tests
{
    public class TenantServiceTests : TestFolder
    {
        [Fact]
        public void StartsOnTheFirstConfiguredTenant()
        {
            var tenants = new TenantService();
            Assert.Equal("north", tenants.Tenant);
            Assert.Equal(new[] { "north", "south" }, tenants.GetTenants());
        }

        [Fact]
        public void SetTenantRaisesOnlyOnAChange()
        {
            var tenants = new TenantService();
            var seen = new List<(string, string, string)>();
            // Recording Tenant inside the handler shows it already holds the new value when the
            // event fires.
            tenants.OnTenantChanged += (source, args) => seen.Add((args.OldTenant, args.NewTenant, tenants.Tenant));
            tenants.SetTenant("south");
            // Setting the same tenant again must raise nothing.
            tenants.SetTenant("south");
            Assert.Equal(new[] { ("north", "south", "south") }, seen);
        }
    }
}
