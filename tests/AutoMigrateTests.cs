/*
 * Starts AddAutoMigrate twice on one service collection with a seeding callback and counts the
 * rows, so the count shows how often the callback ran: once without alwaysInvoke, since only the
 * first start applies Initial, and twice with it.
 */
using System.Threading.Tasks;
using Example;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace BackEnd.Tests
{
    public class AutoMigrateTests : TestFolder
    {
        private static async Task<int> StartTwice(bool alwaysInvoke)
        {
            var services = new ServiceCollection().AddDbContext<ShopContext>();
            for (var start = 0; start < 2; start++)
            {
                await services.AddAutoMigrate<ShopContext>(async context =>
                {
                    // Id is left 0 so each seed gets a new key instead of clashing.
                    context.Add(new Product { Name = "Pen" });
                    await context.SaveChangesAsync();
                }, alwaysInvoke);
            }
            return await Open().Set<Product>().CountAsync();
        }

        [Fact]
        public async Task MigratesANewFileAndSeedsOnce()
        {
            Assert.Equal(1, await StartTwice(false));
            Assert.Equal(new[] { "20261213000000_Initial" }, Open().Database.GetAppliedMigrations());
        }

        [Fact]
        public async Task AlwaysInvokeSeedsOnEveryStart()
        {
            Assert.Equal(2, await StartTwice(true));
        }
    }
}
