using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Rapid.Objects.Po;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading.Tasks;

namespace Microsoft.EntityFrameworkCore
{
    /// <summary>
    /// Partial-update helpers. PreUpdate attaches and marks an entity, Select, Ignore and
    /// IgnoreNull decide which columns are written, and Excute or ExcuteAsync saves.
    /// </summary>
    public static class AppDbContextExtensions
    {
        /// <summary>
        /// By Entity type (Entity)
        /// </summary>
        public static EntityEntry<TEntity> PreUpdate<TEntity>(this DbContext context, TEntity entity) where TEntity : Entity
        {
            // Attaching and then setting Modified flags every mapped column for update without a
            // prior query. The key flag is cleared below.
            var entityEntry = context.Attach<TEntity>(entity);
            entityEntry.State = EntityState.Modified;

            // The key is the first property whose name contains "id" in any case and that carries
            // KeyAttribute.
            var entityId = entity.GetType().GetProperties()
                .FirstOrDefault(item =>
                    item.Name.ToLower().Contains("id") &&
                    item.GetCustomAttributes().Any(m => m is System.ComponentModel.DataAnnotations.KeyAttribute));

            entityEntry.Property(entityId.Name).IsModified = false;
            return entityEntry;
        }
        /// <summary>
        /// By Property selector
        /// </summary>
        public static EntityEntry<TEntity> Select<TEntity, TResult>(this EntityEntry<TEntity> entityEntry, Expression<Func<TEntity, TResult>> selector)
            where TEntity : Rapid.Objects.Po.Entity
        {
            try
            {
                var properties = entityEntry.Entity.GetType().GetProperties()
                    .Where(m => entityEntry.Metadata.FindProperty(m.Name) != null);

                // The selector is run against the entity. An anonymous object such as m => new {
                // m.Name, m.Price } yields its property names. A single member such as m => m.Name
                // takes its name from the expression body, whatever its type or value.
                var selected = selector.Compile().Invoke(entityEntry.Entity);

                IEnumerable<string> propNames = null;
                if (!(selector.Body is MemberExpression))
                {
                    propNames = selected.GetType().GetProperties().Select(m => m.Name);
                }
                else
                {
                    // The name is read from a direct member access only, such as m => m.Price.
                    propNames = new List<string>() { ((MemberExpression)selector.Body).Member.Name };
                }
                // Only the selected columns are written. All others, the key among them, are reset.
                foreach (PropertyInfo prop in properties)
                {
                    entityEntry.Property(prop.Name).IsModified = propNames.Contains(prop.Name);
                }


                return entityEntry;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Property Ignored will not consider in updating
        /// </summary>
        public static EntityEntry<TEntity> Ignore<TEntity, TResult>(this EntityEntry<TEntity> entityEntry, Expression<Func<TEntity, TResult>> selector)
            where TEntity : Rapid.Objects.Po.Entity
        {
            try
            {
                var properties = entityEntry.Entity.GetType().GetProperties()
                    .Where(m => entityEntry.Metadata.FindProperty(m.Name) != null);

                var selected = selector.Compile().Invoke(entityEntry.Entity);

                IEnumerable<string> propNames = null;
                if (!(selector.Body is MemberExpression))
                {
                    propNames = selected.GetType().GetProperties().Select(m => m.Name);
                }
                else
                {
                    propNames = new List<string>() { ((MemberExpression)selector.Body).Member.Name };
                }
                // Every column but the key and those named by the selector is written. Navigations
                // are passed over.
                foreach (PropertyInfo prop in properties)
                {
                    entityEntry.Property(prop.Name).IsModified = !propNames.Contains(prop.Name) &&
                        !prop.CustomAttributes.Any(m => m.AttributeType.Name == "KeyAttribute");
                }


                return entityEntry;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// null will not update (Property that is null - will ignore update)
        /// </summary>
        public static EntityEntry<TEntity> IgnoreNull<TEntity, TResult>(this EntityEntry<TEntity> entityEntry, Expression<Func<TEntity, TResult>> selector)
            where TEntity : Rapid.Objects.Po.Entity
        {
            try
            {
                var properties = entityEntry.Entity.GetType().GetProperties()
                    .Where(m => entityEntry.Metadata.FindProperty(m.Name) != null);

                IEnumerable<string> propNames = null;
                var selected = selector.Compile().Invoke(entityEntry.Entity);

                if (!(selector.Body is MemberExpression))
                {
                    propNames = selected.GetType().GetProperties().Select(m => m.Name);
                }
                else
                {
                    propNames = new List<string>() { ((MemberExpression)selector.Body).Member.Name };
                }


                // Key properties and navigations are skipped. Other columns are written when
                // non-null or named by the selector, so naming a property forces even a null value
                // to be written.
                foreach (PropertyInfo prop in properties)
                {
                    //ignore key property
                    if (!prop.CustomAttributes.Any(m => m.AttributeType.Name == "KeyAttribute"))
                    {
                        //flag the property to ignore update
                        if (prop.GetValue(entityEntry.Entity) == null && !propNames.Contains(prop.Name))
                        {
                            entityEntry.Property(prop.Name).IsModified = false;
                        }
                        else
                        {
                            entityEntry.Property(prop.Name).IsModified = true;
                        }

                    }
                }


                return entityEntry;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// null will not update (Property that is null - will ignore update)
        /// </summary>
        public static EntityEntry<TEntity> IgnoreNull<TEntity>(this EntityEntry<TEntity> entityEntry) where TEntity : Rapid.Objects.Po.Entity
        {
            try
            {
                var properties = entityEntry.Entity.GetType().GetProperties();

                foreach (PropertyInfo prop in properties)
                {
                    //ignore key property
                    if (!prop.CustomAttributes.Any(m => m.AttributeType.Name == "KeyAttribute"))
                    {
                        // References to other entity types are flagged as modified and skip the
                        // null check.
                        if (prop.PropertyType.IsClass)
                        {
                            if (typeof(IEntity).IsAssignableFrom(prop.PropertyType) ||
                                typeof(IAuditedEntity).IsAssignableFrom(prop.PropertyType))
                            {
                                entityEntry.Reference(prop.Name).IsModified = true;
                                continue;
                            }
                        }


                        // A generic property type other than Nullable<T> is a navigation collection.
                        if (prop.PropertyType.IsGenericType && Nullable.GetUnderlyingType(prop.PropertyType) == null)
                        {
                            entityEntry.Collection(prop.Name).IsModified = true;
                        }
                        //flag the property to ignore update
                        else if (prop.GetValue(entityEntry.Entity) == null)
                        {
                            // A null value, including a null nullable scalar, leaves the stored
                            // column unchanged.
                            entityEntry.Property(prop.Name).IsModified = false;
                        }
                        else
                        {
                            entityEntry.Property(prop.Name).IsModified = true;
                        }
                    }
                }


                return entityEntry;

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Apply <see cref="Entity"/> for update 
        /// </summary>
        public static int Excute<TEntity>(this EntityEntry<TEntity> entityEntry) where TEntity : Rapid.Objects.Po.Entity
        {
            //save the changes
            return entityEntry.Context.SaveChanges();
        }

        /// <summary>
        /// Apply <see cref="Entity"/> for async update 
        /// </summary>
        public static async Task<int> ExcuteAsync<TEntity>(this EntityEntry<TEntity> entityEntry) where TEntity : Rapid.Objects.Po.Entity
        {
            //save the changes
            return await entityEntry.Context.SaveChangesAsync();
        }
    }
}
