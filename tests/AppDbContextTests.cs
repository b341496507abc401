/*
 * Checks the model and configuration that ShopContext gets from AppDbContext: Product appears with
 * no DbSet, decimals get default or attribute precision, a scale above its precision fails,
 * soft-deleted rows are filtered, and the connection string follows the environment. BadContext
 * carries the faulty BadRate so that ShopContext's model stays valid.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using Example;
using Microsoft.EntityFrameworkCore;
using Rapid.EntityFrameworkCore;
using Xunit;

namespace BackEnd.Tests
{
    public class BadRate
    {
        public int Id { get; set; }
        /// <summary>
        /// Scale 12 is larger than precision 10, which the test expects to make model building
        /// fail.
        /// </summary>
        [DecimalPrecision(10, 12)]
        public decimal Rate { get; set; }
    }

    /// <summary>
    /// Reaches BadRate through its DbSet only, so the other contexts never see it.
    /// </summary>
    public class BadContext : AppDbContext<BadContext>
    {
        public BadContext() : base(new DbContextOptions<BadContext>())
        {
            AssemblyString = typeof(BadContext).Assembly.FullName;
        }

        public DbSet<BadRate> Rates { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
            optionsBuilder.UseSqlite(ConnectionString);
        }
    }

    public class AppDbContextTests : TestFolder
    {
        [Fact]
        public void EntityClassesOfTheAssemblyLandInTheModelWithoutDbSet()
        {
            Assert.NotNull(Open().Model.FindEntityType(typeof(Product)));
        }

        [Fact]
        public void DecimalsGetDefaultOrAttributePrecisionAndBadPrecisionFails()
        {
            var type = Open().Model.FindEntityType(typeof(Product));
            foreach (var (name, precision, scale) in new[] { ("Price", 18, 2), ("Discount", 18, 2), ("Rate", 10, 4) })
            {
                Assert.Equal(precision, type.FindProperty(name).GetPrecision());
                Assert.Equal(scale, type.FindProperty(name).GetScale());
            }
            // The constructor does not throw; reading Model builds the model, and the bad scale
            // raises the error there.
            var error = Assert.Throws<InvalidOperationException>(() => new BadContext().Model);
            Assert.Contains("Scale", error.Message);
        }

        [Fact]
        public void SoftDeletedRowsAreFilteredUnlessIgnored()
        {
            using (var context = Open())
            {
                context.Database.EnsureCreated();
                // Row 2 is stored with IsDeleted set, so only Id 1 should pass the filter.
                context.AddRange(new Product { Id = 1, Name = "Pen" }, new Product { Id = 2, Name = "Cap", IsDeleted = true });
                context.SaveChanges();
            }
            Assert.Equal(new[] { 1 }, Open().Set<Product>().Select(m => m.Id));
            // OrderBy fixes the order, since SQL gives none without it.
            Assert.Equal(new[] { 1, 2 }, Open().Set<Product>().IgnoreQueryFilters().OrderBy(m => m.Id).Select(m => m.Id));
        }

        [Fact]
        public void ConnectionStringComesFromAppSettingsOrTheDevelopmentFile()
        {
            // The Development file exists from here on, but it is read only once
            // ASPNETCORE_ENVIRONMENT is Development.
            File.WriteAllText("appsettings.Development.json", "{\"ConnectionStrings\":{\"DefaultConnection\":\"Data Source=dev.db\"}}");
            Assert.Equal("Data Source=test.db", Open().Database.GetConnectionString());
            Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", "Development");
            try
            {
                Assert.Equal("Data Source=dev.db", Open().Database.GetConnectionString());
            }
            finally
            {
                // The environment is shared by the whole process, so it is cleared even when the
                // assertion fails.
                Environment.SetEnvironmentVariable("ASPNETCORE_ENVIRONMENT", null);
            }
        }
    }
}
