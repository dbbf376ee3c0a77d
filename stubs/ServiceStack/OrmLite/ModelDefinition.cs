// Stand-in for ServiceStack.OrmLite (not served): how a class maps to a MySQL table, read from the
// ServiceStack.DataAnnotations attributes it carries.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;
using ServiceStack.DataAnnotations;

namespace ServiceStack.OrmLite
{
    public class FieldDefinition
    {
        public PropertyInfo PropertyInfo { get; set; }
        public string Name => PropertyInfo.Name;
        public string FieldName { get; set; }
        public Type FieldType => PropertyInfo.PropertyType;
        public bool IsPrimaryKey { get; set; }
        public bool AutoIncrement { get; set; }
        public bool IgnoreOnInsert { get; set; }
        public bool IgnoreOnUpdate { get; set; }
        public bool IsIndexed { get; set; }
        public DecimalLengthAttribute DecimalLength { get; set; }
        public DefaultAttribute Default { get; set; }
        public string CustomFieldDefinition { get; set; }
        public int? StringLength { get; set; }
        public Type ReferencesType { get; set; }

        public object GetValue(object instance) => PropertyInfo.GetValue(instance);

        public void SetValue(object instance, object value) => PropertyInfo.SetValue(instance, value);
    }

    public class ModelDefinition
    {
        private static readonly ConcurrentDictionary<Type, ModelDefinition> Cache = new();

        public Type ModelType { get; private set; }
        public string ModelName { get; private set; }
        public List<FieldDefinition> FieldDefinitions { get; } = new();
        /// <summary>[Reference] properties: child rows, not columns.</summary>
        public List<PropertyInfo> ReferenceFields { get; } = new();
        public FieldDefinition PrimaryKey { get; private set; }

        public static ModelDefinition For(Type type) => Cache.GetOrAdd(type, Build);

        public FieldDefinition GetField(string name) =>
            FieldDefinitions.FirstOrDefault(f => f.Name == name)
            ?? FieldDefinitions.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase)
                                                    || string.Equals(f.FieldName, name, StringComparison.OrdinalIgnoreCase));

        private static ModelDefinition Build(Type type)
        {
            var def = new ModelDefinition
            {
                ModelType = type,
                ModelName = type.GetCustomAttribute<AliasAttribute>(true)?.Name ?? type.Name
            };
            // Most derived declaration of each property name wins (a "new" property hides its base).
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .GroupBy(p => p.Name)
                .Select(g => g.OrderByDescending(p => Depth(p.DeclaringType)).First());
            foreach (var p in props)
            {
                if (!p.CanRead || !p.CanWrite || p.GetIndexParameters().Length > 0) continue;
                if (p.IsDefined(typeof(IgnoreAttribute), true)) continue;
                if (p.IsDefined(typeof(ReferenceAttribute), true)) { def.ReferenceFields.Add(p); continue; }
                def.FieldDefinitions.Add(new FieldDefinition
                {
                    PropertyInfo = p,
                    FieldName = p.GetCustomAttribute<AliasAttribute>(true)?.Name ?? p.Name,
                    IsPrimaryKey = p.IsDefined(typeof(PrimaryKeyAttribute), true),
                    AutoIncrement = p.IsDefined(typeof(AutoIncrementAttribute), true),
                    IgnoreOnInsert = p.IsDefined(typeof(IgnoreOnInsertAttribute), true),
                    IgnoreOnUpdate = p.IsDefined(typeof(IgnoreOnUpdateAttribute), true),
                    IsIndexed = p.IsDefined(typeof(IndexAttribute), true),
                    DecimalLength = p.GetCustomAttribute<DecimalLengthAttribute>(true),
                    Default = p.GetCustomAttribute<DefaultAttribute>(true),
                    CustomFieldDefinition = p.GetCustomAttribute<CustomFieldAttribute>(true)?.Sql,
                    StringLength = p.GetCustomAttribute<StringLengthAttribute>(true)?.MaximumLength,
                    ReferencesType = p.GetCustomAttribute<ReferencesAttribute>(true)?.Type
                });
            }
            def.PrimaryKey = def.FieldDefinitions.FirstOrDefault(f => f.IsPrimaryKey)
                             ?? def.FieldDefinitions.FirstOrDefault(f => f.Name == "Id")
                             ?? def.FieldDefinitions.FirstOrDefault();
            if (def.PrimaryKey != null) def.PrimaryKey.IsPrimaryKey = true;
            return def;
        }

        private static int Depth(Type t) { var d = 0; for (; t != null; t = t.BaseType) d++; return d; }

        /// <summary>Types stored as they are; anything else is a JSON text column.</summary>
        public static bool IsScalar(Type t)
        {
            t = Nullable.GetUnderlyingType(t) ?? t;
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal) || t == typeof(DateTime)
                   || t == typeof(DateTimeOffset) || t == typeof(TimeSpan) || t == typeof(Guid) || t == typeof(byte[]);
        }

        public static bool IsList(object value) => value is IEnumerable && value is not string && value is not byte[];
    }

    public static class OrmLiteConfig
    {
        public static ModelDefinition GetModelMetadata(Type modelType) => ModelDefinition.For(modelType);
    }
}
