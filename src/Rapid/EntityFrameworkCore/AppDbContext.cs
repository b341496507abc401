/*
 * A generic DbContext base that builds its model by reflection. OnModelCreating loads the assembly
 * named by AssemblyString, adds its entity classes, puts a soft-delete filter on ISoftDelete types
 * and sets decimal precision through CustomizeEntityProperty. OnConfiguring fills ConnectionString
 * from appsettings when it is null. AssemblyString is static, so it must be set before the model
 * is built, and it is shared by every instance of the same closed generic type.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.Extensions.Configuration;


namespace Rapid.EntityFrameworkCore
{
    public class AppDbContext<TDbContext> : DbContext where TDbContext:DbContext
    {

        /// <summary>
        /// Connection string name reading from app setting.
        /// </summary>
        public string ConnectionStringName { get; set; } = "DefaultConnection";

        protected Version Version { get; set; }

        public string ConnectionString { get; set; }

        /// <summary>
        /// the Assemnly of typeof.
        /// It'll pass in inherited class.
        /// </summary>
        protected static string AssemblyString { get; set; }

        public AppDbContext(DbContextOptions<TDbContext> options) : base(options)
        {
        }


        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // The configuration is optional and not reloaded. A missing file or key leaves
            // ConnectionString null.
            if(ConnectionString == null)
                ConnectionString = GetConfiguration(true, false).GetConnectionString(ConnectionStringName);
        }

        /// <summary>
        /// only initialize entities that has valid properties.
        /// </summary>
        /// <param name="modelBuilder"></param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // A type is kept only if it has a namespace, is a class with a base type, and
            // implements at least one of the four entity interfaces.
            var entityTypes = Assembly.Load(AssemblyString).GetTypes()
                .Where(type=> !string.IsNullOrEmpty(type.Namespace))
                .Where(type => type.GetTypeInfo().IsClass)
                .Where(type => type.GetTypeInfo().BaseType != null)
                .Where(type => typeof(Rapid.Objects.Po.IEntity).IsAssignableFrom(type)
                        || typeof(Rapid.Objects.Po.IAuditedEntity).IsAssignableFrom(type)
                        || typeof(Rapid.Objects.Po.IFullAuditedEntity).IsAssignableFrom(type)
                        || typeof(Rapid.Objects.Po.IMultiTenant).IsAssignableFrom(type)).ToList();

            foreach (var entityType in entityTypes)
            {
                // A type already in the model, such as one from a DbSet property, is not added a
                // second time.
                if (modelBuilder.Model.FindEntityType(entityType)==null)
                {
                    modelBuilder.Model.AddEntityType(entityType);
                }
            }
 
            // This covers every entity type in the model, including the ones EF found by
            // convention, not just the reflected ones.
            foreach (IMutableEntityType entityType in modelBuilder.Model.GetEntityTypes())
            {
                if (typeof(Rapid.Objects.Po.ISoftDelete).IsAssignableFrom(entityType.ClrType))
                {
                    entityType.AddSoftDeleteQueryFilter();
                }

                CustomizeEntityProperty.Config(entityType.GetProperties());
            }

            base.OnModelCreating(modelBuilder);
        }

        protected IConfiguration GetConfiguration(bool optional = true, bool reloadOnChange = true)
        {
            IConfigurationBuilder builder = new ConfigurationBuilder().SetBasePath(Directory.GetCurrentDirectory())
                .AddJsonFile("appsettings.json", optional, reloadOnChange);
            // The override file is added only when the variable is exactly "Development". Keys in
            // it override those in appsettings.json.
            var environmentName = Environment.GetEnvironmentVariable("ASPNETCORE_ENVIRONMENT");
            if (environmentName == "Development")
            {
                builder = builder.AddJsonFile($"appsettings.{environmentName}.json", optional, reloadOnChange);
            }

            return builder.Build();
        }
    }
}
