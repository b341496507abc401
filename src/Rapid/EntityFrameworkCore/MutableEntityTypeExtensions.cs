/*
 * Gives an entity type a query filter so its queries skip rows whose IsDeleted is true.
 * AppDbContext applies it to each ISoftDelete entity type.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Metadata;
using Rapid.Objects.Po;


namespace Rapid.EntityFrameworkCore
{
    //ref:https://docs.microsoft.com/en-us/ef/core/querying/filters
    internal static class MutableEntityTypeExtensions
    {
        public static void AddSoftDeleteQueryFilter(this IMutableEntityType entityType)
        {
            // The CLR type is known only at runtime, so the generic builder is closed over it by
            // reflection to produce a typed lambda.
            var methodToCall = typeof(MutableEntityTypeExtensions)
                .GetMethod(nameof(SoftDeletedFilter), BindingFlags.NonPublic | BindingFlags.Static)
                .MakeGenericMethod(entityType.ClrType);

            var filter = methodToCall.Invoke(null, new object[] { });

            entityType.SetQueryFilter((LambdaExpression)filter);
        }

        private static LambdaExpression SoftDeletedFilter<TEntity>()
                where TEntity : class, ISoftDelete
        {
            Expression<Func<TEntity, bool>> filter = m => !m.IsDeleted;

           

            return filter;
        }
    }
}
