/*
 * Sets the SQL precision and scale of each decimal and nullable decimal property of an entity
 * type, and AppDbContext calls it once per entity type. A DecimalPrecisionAttribute on the CLR
 * property supplies the values after they pass validation; otherwise 18,2 is used. Other property
 * types are left untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Reflection;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Metadata.Internal;

namespace Rapid.EntityFrameworkCore
{
    internal class CustomizeEntityProperty
    {
        /// <summary>
        /// Config the entityType properties
        /// </summary>
        /// <param name="properties"></param>
        public static void Config(IEnumerable<IMutableProperty> properties)
        {
            foreach (var property in properties)
            {
                //if property is decimal, then configre the default precision and scale
                if (property.ClrType == typeof(decimal) || property.ClrType == typeof(decimal?))
                {
                    //configure the decimal precision
                    var precisionAttr = property.PropertyInfo.GetCustomAttributes<DecimalPrecisionAttribute>().FirstOrDefault();

                    //when user configure the property precision
                    if (precisionAttr != null)
                    {
                        // Precision is a byte, so only 0 and values above 38 fail here. For
                        // example, [DecimalPrecision(40)] throws while the model is built.
                        if (precisionAttr.Precision < 1 || precisionAttr.Precision > 38)
                        {
                            throw new InvalidOperationException("Precision must be between 1 and 38.");
                        }
                        // Scale may equal precision, so (4, 4) passes, while (5, 6) throws. A byte
                        // scale can't go below zero.
                        if (precisionAttr.Precision < precisionAttr.Scale)
                        {
                            throw new InvalidOperationException("Scale must be between 0 and the Precision value!");
                        }

                        property.SetPrecision(precisionAttr.Precision);
                        property.SetScale(precisionAttr.Scale);
                    }
                    //default value for the precision with 18,2
                    else
                    {
                        property.SetPrecision(18);
                        property.SetScale(2);

                    }

                }
            }
        }
    }
}
