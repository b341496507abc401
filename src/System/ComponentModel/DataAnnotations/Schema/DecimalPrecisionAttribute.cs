/*
 * Marks a decimal property with the precision and scale CustomizeEntityProperty applies. Omitted
 * arguments default to 18 and 2, the same as for unmarked properties.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace System.ComponentModel.DataAnnotations.Schema
{
    [AttributeUsage(AttributeTargets.Property, Inherited = false, AllowMultiple = false)]
    public sealed class DecimalPrecisionAttribute : Attribute
    {
        public byte Precision { get; set; }
        public byte Scale { get; set; }

        public DecimalPrecisionAttribute(byte precision = 18, byte scale = 2)
        {
            Precision = precision;
            Scale = scale;
        }
    }
}
