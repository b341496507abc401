using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;


namespace Microsoft.Extensions.DependencyInjection
{
    /// <summary>
    /// Db Context Auto Migration
    /// </summary>
    public static class AutoMigrationConfigration
    {
        /// <param name="initSeedData">Seed data</param>
        /// <param name="alwaysInvoke">
        /// init seed data always invoke if true
        /// </param>
        public static async Task<IServiceCollection> AddAutoMigrate<TDbContext>(
            this IServiceCollection services, InitSeedData<TDbContext> initSeedData = null, bool alwaysInvoke = false)
                where TDbContext : DbContext
        {
            // TDbContext is resolved from a provider built from the registrations made so far, so
            // it must be registered before this call. Both are disposed when this call returns.
            await using var provider = services.BuildServiceProvider();
            var context = provider.GetService<TDbContext>();

            //call pending migration
            if (context.Database.GetMigrations().Any())
            {
                // This is reached only when the assembly defines migrations. With none, neither
                // migrating nor seeding happens.
                var firstMigration = !context.Database.GetAppliedMigrations().Any();
                if (context.Database.GetPendingMigrations().Any())
                {
                    await context.Database.MigrateAsync();
                }

                //if(init migration always invoke) then invoke the init seed
                //else only when this start migrated a database that had no migration applied.
                if (!alwaysInvoke && !firstMigration)
                {
                    //skip seed data as there is a migration alreay applied
                    return services;
                }

                //seed data (client provider)
                if (initSeedData != null)
                {
                    // This is reached only when alwaysInvoke is true or on the first migration.
                    await initSeedData.Invoke(context);
                }
            }

            return services;
        }
    }


    /// <summary>
    /// Receives the migrated context and is awaited before AddAutoMigrate returns.
    /// </summary>
    public delegate Task InitSeedData<TDbContext>(TDbContext context);
}
