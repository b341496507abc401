/*
 * Tests the PreUpdate helpers: each test seeds row 1 in a fresh SQLite file, updates it through a
 * new context and reads it back through AssertRow. Shelf and its plain ShelfContext give an entity
 * with navigations, used only to check which property an entry marks modified, without saving.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Threading.Tasks;
using Example;
using Microsoft.EntityFrameworkCore;
using Rapid.Objects.Po;
using Xunit;

namespace BackEnd.Tests
{
    public class Shelf : Entity
    {
        [Key]
        public int Id { get; set; }
        public string Name { get; set; }
        public Shelf Parent { get; set; }
        public List<Shelf> Children { get; set; }
    }

    /// <summary>
    /// A plain DbContext, not AppDbContext; its test calls no Excute, so the database file is not
    /// needed.
    /// </summary>
    public class ShelfContext : DbContext
    {
        public DbSet<Shelf> Shelves { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseSqlite("Data Source=shelf.db");
        }
    }

    /// <summary>
    /// Each test updates row 1 (Pen, 1.5, 0.5) through a new context, without querying it first.
    /// </summary>
    public class AppDbContextExtensionsTests : TestFolder
    {
        /// <summary>
        /// Runs after TestFolder's constructor, so test.db is made in the new folder; xUnit builds
        /// a new instance per test, so every test starts from Pen 1.5 0.5.
        /// </summary>
        public AppDbContextExtensionsTests()
        {
            using var context = Open();
            context.Database.EnsureCreated();
            context.Add(new Product { Id = 1, Name = "Pen", Price = 1.5m, Discount = 0.5m });
            context.SaveChanges();
        }

        private static void AssertRow(string name, decimal price, decimal? discount)
        {
            var row = Open().Set<Product>().Single(m => m.Id == 1);
            Assert.Equal((name, price, discount), (row.Name, row.Price, row.Discount));
        }

        [Fact]
        public void PreUpdateThenExcuteWritesTheWholeRow()
        {
            // Excute returns the count of rows written, here 1; with no selector every column is
            // written, so Discount is set to null.
            Assert.Equal(1, Open().PreUpdate(new Product { Id = 1, Name = "Mug", Price = 9m }).Excute());
            AssertRow("Mug", 9m, null);
        }

        [Fact]
        public void SelectWritesOnlyTheSelectedMember()
        {
            Open().PreUpdate(new Product { Id = 1, Name = "Mug", Price = 2m }).Select(m => m.Price).Excute();
            AssertRow("Pen", 2m, 0.5m);
            // Price, which is 0 on this object, is not written, so it stays 2.
            Open().PreUpdate(new Product { Id = 1, Name = "Cup" }).Select(m => m.Name).Excute();
            AssertRow("Cup", 2m, 0.5m);
        }

        [Fact]
        public void IgnoreWritesEveryColumnButTheIgnoredOnes()
        {
            // Name is written, while Price and Discount keep 1.5 and 0.5.
            Open().PreUpdate(new Product { Id = 1, Name = "Mug", Price = 9m }).Ignore(m => new { m.Price, m.Discount }).Excute();
            AssertRow("Mug", 1.5m, 0.5m);
        }

        [Fact]
        public void IgnoreNullWithSelectorWritesTheNamedNullAndSkipsOtherNulls()
        {
            Open().PreUpdate(new Product { Id = 1, Price = 5m }).IgnoreNull(m => m.Discount).Excute();
            AssertRow("Pen", 5m, null);
        }

        [Fact]
        public void IgnoreNullKeepsNullColumnsAndWritesNullableValues()
        {
            // The null Name is skipped while the set Discount 0.25 is written.
            Open().PreUpdate(new Product { Id = 1, Price = 4m, Discount = 0.25m }).IgnoreNull().Excute();
            AssertRow("Pen", 4m, 0.25m);
        }

        [Fact]
        public void SelectIgnoreAndIgnoreNullPassOverNavigations()
        {
            using var context = new ShelfContext();
            var shelf = new Shelf { Id = 1, Name = "Top" };
            // Each assertion checks only the entry's IsModified flag for Name, whatever the Parent
            // and Children navigations hold.
            Assert.True(context.PreUpdate(shelf).Select(m => m.Name).Property(m => m.Name).IsModified);
            Assert.False(context.PreUpdate(shelf).Ignore(m => m.Name).Property(m => m.Name).IsModified);
            Assert.True(context.PreUpdate(shelf).IgnoreNull(m => m.Name).Property(m => m.Name).IsModified);
        }

        [Fact]
        public async Task ExcuteAsyncSaves()
        {
            Assert.Equal(1, await Open().PreUpdate(new Product { Id = 1, Name = "Mug" }).Select(m => m.Name).ExcuteAsync());
            AssertRow("Mug", 1.5m, 0.5m);
        }
    }
}
