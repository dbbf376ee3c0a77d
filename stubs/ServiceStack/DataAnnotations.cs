// Stand-in for ServiceStack.DataAnnotations (ServiceStack is not served): the mapping attributes
// that the entities carry, read by the OrmLite stand-in when it writes SQL.
using System;

namespace ServiceStack.DataAnnotations
{
    /// <summary>Table name (on a class) or column name (on a property).</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class AliasAttribute : Attribute
    {
        public string Name { get; set; }

        public AliasAttribute(string name) { Name = name; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class PrimaryKeyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AutoIncrementAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class IndexAttribute : Attribute { }

    /// <summary>Not a column.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreAttribute : Attribute { }

    /// <summary>Left out of INSERT.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreOnInsertAttribute : Attribute { }

    /// <summary>Left out of UPDATE.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class IgnoreOnUpdateAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DecimalLengthAttribute : Attribute
    {
        public int Precision { get; set; }
        public int Scale { get; set; }

        public DecimalLengthAttribute(int precision, int scale) { Precision = precision; Scale = scale; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DefaultAttribute : Attribute
    {
        public int IntValue { get; set; }

        public DefaultAttribute(int intValue) { IntValue = intValue; }
    }

    /// <summary>A child row or rows, loaded through the [References] key of the child.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ReferenceAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Class)]
    public class ReferencesAttribute : Attribute
    {
        public Type Type { get; set; }

        public ReferencesAttribute(Type type) { Type = type; }
    }

    /// <summary>The column's SQL type, as written.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CustomFieldAttribute : Attribute
    {
        public string Sql { get; set; }

        public CustomFieldAttribute(string sql) { Sql = sql; }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class StringLengthAttribute : Attribute
    {
        public const int MaxText = int.MaxValue;

        public int MaximumLength { get; set; }

        public StringLengthAttribute(int maximumLength) { MaximumLength = maximumLength; }
    }
}
