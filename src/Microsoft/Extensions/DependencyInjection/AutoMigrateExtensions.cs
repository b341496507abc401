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
            // it must be registered before this call.
            var context = services.BuildServiceProvider().GetService<TDbContext>();

            //call pending migration
            if (context.Database.GetMigrations().Any())
            {
                // This is reached only when the assembly defines migrations. With none, neither
                // migrating nor seeding happens.
                if (context.Database.GetPendingMigrations().Any())
                {
                    await context.Database.MigrateAsync();
                }

                //if(init migration always invoke) then invoke the init seed
                //check if no records in  the database and it's the first migration.
                if (!alwaysInvoke && context.Database.GetMigrations().Count() > 1)
                {
                    //skip seed data as there is a migration alreay applied
                    return services;
                }

                //seed data (client provider)
                if (initSeedData != null)
                {
                    // This is reached only when alwaysInvoke is true or at most one migration is
                    // defined, so in those cases seeding runs on every startup.
                    await initSeedData?.Invoke(context);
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
