/*
 * Defines a soft-deletable Product, a ShopContext built on AppDbContext and an Initial migration
 * that creates its table, then demonstrates them. Main registers the context, lets AddAutoMigrate
 * migrate and seed three rows, prints Rate's precision, and updates rows through PreUpdate with
 * IgnoreNull, Select or Ignore, printing each row afterwards. Each step opens its own ShopContext,
 * so no tracked entity carries over from one step to the next. It ends with a soft delete and a
 * tenant change.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using Rapid.EntityFrameworkCore;
using Rapid.EntityFrameworkCore.Multitenancy;
using Rapid.Objects.Po;

namespace Example
{
    /// <summary>
    /// Found by AppDbContext through Entity; the context has no DbSet for it.
    /// </summary>
    public class Product : Entity, ISoftDelete
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        public decimal? Discount { get; set; }
        /// <summary>
        /// The tests expect Price and Discount to get decimal(18,2) by default, while this
        /// attribute gives Rate (10,4); the migration's columns match both.
        /// </summary>
        [DecimalPrecision(10, 4)]
        public decimal Rate { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Reads its connection string from appsettings.json and uses SQLite.
    /// </summary>
    public class ShopContext : AppDbContext<ShopContext>
    {
        public ShopContext(DbContextOptions<ShopContext> options) : base(options)
        {
            AssemblyString = typeof(ShopContext).Assembly.FullName;
        }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            base.OnConfiguring(optionsBuilder);
            // The tests expect ConnectionString to hold DefaultConnection from appsettings.json,
            // or from appsettings.Development.json when ASPNETCORE_ENVIRONMENT is Development.
            optionsBuilder.UseSqlite(ConnectionString);
        }
    }

    /// <summary>
    /// Creates the Product table.
    /// </summary>
    [DbContext(typeof(ShopContext))]
    [Migration("20261213000000_Initial")]
    public class Initial : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.CreateTable("Product", table => new
            {
                Id = table.Column<int>(nullable: false),
                Name = table.Column<string>(nullable: true),
                Price = table.Column<decimal>(precision: 18, scale: 2, nullable: false),
                Discount = table.Column<decimal>(precision: 18, scale: 2, nullable: true),
                Rate = table.Column<decimal>(precision: 10, scale: 4, nullable: false),
                IsDeleted = table.Column<bool>(nullable: false)
            }, constraints: table => table.PrimaryKey("PK_Product", m => m.Id));
        }
    }

    public static class Program
    {
        public static async System.Threading.Tasks.Task Main()
        {
            var services = new ServiceCollection();
            services.AddDbContext<ShopContext>();
            // Without the alwaysInvoke flag, the tests expect the callback to run only on the
            // start that applies a migration, so the fixed Ids 1 to 3 are not inserted again on a
            // later start.
            await services.AddAutoMigrate<ShopContext>(async context =>
            {
                context.AddRange(
                    new Product { Id = 1, Name = "Pen", Price = 1.5m, Discount = 0.5m, Rate = 0.0825m },
                    new Product { Id = 2, Name = "Mug", Price = 6m, Discount = 1m, Rate = 0.0825m },
                    new Product { Id = 3, Name = "Cap", Price = 8m, Discount = 2m, Rate = 0.0825m });
                Console.WriteLine($"Seeded {await context.SaveChangesAsync()} rows");
            });

            var rate = Open().Model.FindEntityType(typeof(Product)).FindProperty(nameof(Product.Rate));
            Console.WriteLine($"Product.Rate is decimal({rate.GetPrecision()},{rate.GetScale()})");

            // Name is null and is skipped, while the named Discount is written as null, so row 1
            // goes from Pen 1.5 0.5 to Pen 3 null.
            Open().PreUpdate(new Product { Id = 1, Price = 3m }).IgnoreNull(m => m.Discount).Excute();
            Print("IgnoreNull(Discount) on 1", 1);
            Open().PreUpdate(new Product { Id = 1, Price = 2m }).Select(m => m.Price).Excute();
            Print("Select(Price) on 1", 1);
            // Every other column is written, so Name becomes Big mug while Price 6 and Discount 1
            // stay.
            Open().PreUpdate(new Product { Id = 2, Name = "Big mug", Price = 9m }).Ignore(m => new { m.Price, m.Discount }).Excute();
            Print("Ignore(Price, Discount) on 2", 2);
            // Both null members, Name and Discount, are skipped, so row 3 reads Cap 4 2.
            await Open().PreUpdate(new Product { Id = 3, Price = 4m }).IgnoreNull().ExcuteAsync();
            Print("IgnoreNull() on 3", 3);

            // Only the flag is written, so the filtered query lists Ids 1 and 2 and the unfiltered
            // one also lists 3.
            Open().PreUpdate(new Product { Id = 3, IsDeleted = true }).Select(m => m.IsDeleted).Excute();
            Console.WriteLine($"Soft-deleted 3; query: {string.Join(", ", Open().Set<Product>().Select(m => m.Id))}; " +
                $"IgnoreQueryFilters: {string.Join(", ", Open().Set<Product>().IgnoreQueryFilters().Select(m => m.Id))}");

            var tenants = new TenantService();
            tenants.OnTenantChanged += (source, args) => Console.WriteLine($"Tenant changed: {args.OldTenant} -> {args.NewTenant}");
            Console.WriteLine($"Tenant {tenants.Tenant} of {string.Join(", ", tenants.GetTenants())}");
            // The tests expect the event to fire only when the tenant actually changes, so nothing
            // prints if it already is south.
            tenants.SetTenant("south");
        }

        private static ShopContext Open()
        {
            // No provider is set here; ShopContext adds SQLite itself in OnConfiguring.
            return new ShopContext(new DbContextOptions<ShopContext>());
        }

        private static void Print(string step, int id)
        {
            // IgnoreQueryFilters lets a row still print after it is soft-deleted; Single throws if
            // no row has this Id.
            var row = Open().Set<Product>().IgnoreQueryFilters().Single(m => m.Id == id);
            Console.WriteLine($"{step}: {row.Id} {row.Name ?? "null"} {row.Price} {row.Discount?.ToString() ?? "null"}");
        }
    }
}
