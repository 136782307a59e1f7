using System;
using System.Linq;

namespace Flex.Client.Logging
{
    internal static class TypeNameHelper
    {
        /// <summary>The type's name as C# writes it, e.g. "Flex.Client.Services.Hub&lt;Flex.Client.Program&gt;".</summary>
        public static string GetTypeDisplayName(Type type, bool fullName = true)
        {
            if (type.IsArray)
                return GetTypeDisplayName(type.GetElementType(), fullName) + "[]";
            var name = fullName ? type.FullName ?? type.Name : type.Name;
            if (type.IsNested)
                name = GetTypeDisplayName(type.DeclaringType, fullName) + "." + type.Name;
            if (!type.IsGenericType)
                return name;
            var tick = name.IndexOf('`');
            if (tick >= 0) name = name[..tick];
            return $"{name}<{string.Join(", ", type.GetGenericArguments().Select(t => GetTypeDisplayName(t, fullName)))}>";
        }
    }
}
