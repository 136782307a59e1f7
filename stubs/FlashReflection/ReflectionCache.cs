// Stand-in for FlashReflection (not served here): each type's public properties and methods, read once through System.Reflection and kept.
using System.Collections;
using System.Collections.Concurrent;
using System.Reflection;

namespace FlashReflection
{
    public sealed class ReflectionCache
    {
        private readonly ConcurrentDictionary<(Type, BindingFlags), ReflectionType> _types = new();

        public static ReflectionCache Instance { get; } = new();

        public ReflectionType GetReflectionType(Type type, BindingFlags? bindingFlags = null)
        {
            var flags = bindingFlags ?? BindingFlags.Public | BindingFlags.Instance;
            return _types.GetOrAdd((type, flags), key => new ReflectionType(key.Item1, key.Item2));
        }
    }

    public sealed class ReflectionType
    {
        internal ReflectionType(Type type, BindingFlags flags)
        {
            Type = type;
            Properties = new ReflectionPropertyCollection(type.GetProperties(flags).Select(p => new ReflectionProperty(p)));
            Methods = type.GetMethods(flags).Select(p => new ReflectionMethod(p)).ToArray();
        }

        public Type Type { get; }

        public ReflectionPropertyCollection Properties { get; }

        public IReadOnlyList<ReflectionMethod> Methods { get; }
    }

    public sealed class ReflectionPropertyCollection : IEnumerable<ReflectionProperty>
    {
        private readonly List<ReflectionProperty> _items;

        internal ReflectionPropertyCollection(IEnumerable<ReflectionProperty> items) => _items = items.ToList();

        /// <summary>The property of that name, or null when the type has none.</summary>
        public ReflectionProperty this[string name] => _items.FirstOrDefault(p => p.Name == name);

        public IEnumerator<ReflectionProperty> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public sealed class ReflectionProperty
    {
        internal ReflectionProperty(PropertyInfo propertyInfo)
        {
            PropertyInfo = propertyInfo;
            Attributes = propertyInfo.GetCustomAttributes(true).Cast<Attribute>().ToArray();
        }

        public PropertyInfo PropertyInfo { get; }

        public string Name => PropertyInfo.Name;

        public IReadOnlyList<Attribute> Attributes { get; }

        public object GetValue(object instance) => PropertyInfo.GetValue(instance);

        public void SetValue(object instance, object value) => PropertyInfo.SetValue(instance, value);
    }

    public sealed class ReflectionMethod
    {
        internal ReflectionMethod(MethodInfo methodInfo) => MethodInfo = methodInfo;

        public MethodInfo MethodInfo { get; }

        public string Name => MethodInfo.Name;

        public object Invoke(object instance, object[] parameters) => MethodInfo.Invoke(instance, parameters);
    }
}
