/*
 * Reflection helpers for shaping settings output. ShouldSerialize asks an object's
 * ShouldSerialize-prefixed methods whether it has anything to emit. ToExpandoObject builds a
 * sparse dynamic object holding only the requested dotted property paths of a Settings instance.
 * It first removes paths already covered by a shorter requested parent. It then drops paths that
 * do not resolve to non-null objects along the way. Finally it nests the surviving paths into
 * child expandos.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using FlashReflection;

namespace Flex.API.Helpers.Settings
{
    internal static class JsonExtensions
    {
        /// <summary>
        /// Returns true if any method whose name starts with "ShouldSerialize" returns true when
        /// invoked with no arguments. Returns false for null or when no such method returns true.
        /// </summary>
        public static bool ShouldSerialize(this object self)
        {
            if (self == null)
                return false;

            var reflectionType = ReflectionCache.Instance.GetReflectionType(self.GetType(), null);
            var shouldSerializeMethods = reflectionType.Methods.Where(p => p.Name.StartsWith("ShouldSerialize"));

            return shouldSerializeMethods.Any(p => p.Invoke(self, null) is bool result && result);
        }

        public static ExpandoObject ToExpandoObject(this Flex.API.DataObjects.Settings.Settings self, string[] requestedProperties)
        {
            void BuildExpandoProperty(object obj, string requestedProperty, ExpandoObject parent)
            {
                var parts = requestedProperty.Trim().Split('.');
                ExtendExpando(parts, obj, parent);
            }

            void ExtendExpando(IEnumerable<string> list, object obj, ExpandoObject parent)
            {
                var reflectionType = ReflectionCache.Instance.GetReflectionType(obj.GetType(), null);
                var property = reflectionType?.Properties[list.First()];
                if (property == null)
                    return;

                var parentProperties = (IDictionary<string, object>)parent;

                if (list.Count() > 1)
                {
                    // An earlier path may already have created this intermediate node, as with
                    // "A.B" and then "A.C". That node is always an ExpandoObject: normalization
                    // removed every leaf path that is a prefix of a longer one, so the cast holds.
                    if (parentProperties.ContainsKey(property.Name))
                    {
                        parentProperties.TryGetValue(property.Name, out var existing);
                        ExtendExpando(list.Skip(1), property.GetValue(obj), (ExpandoObject)existing);
                        return;
                    }

                    var child = new ExpandoObject();
                    parentProperties.Add(property.Name, child);
                    ExtendExpando(list.Skip(1), property.GetValue(obj), child);
                    return;
                }

                parentProperties.Add(property.Name, property.GetValue(obj));
            }

            List<string> NormalizeToExpandoInput(string[] input)
            {
                // Sorts in place by dot count, so shallower paths come first. This mutates the
                // caller's array.
                Array.Sort(input, (x, y) => (x.Split('.').Length - 1).CompareTo(y.Split('.').Length - 1));

                // Blanks any later path that begins with an earlier path plus a dot, because the
                // parent's whole value already includes it. For example, ["A.B.C", "A", "X.Y"]
                // sorts to "A", "X.Y", "A.B.C"; "A.B.C" is blanked, leaving "A" and "X.Y".
                for (int i = 0; i < input.Length - 1; i++)
                {
                    var prefix = input[i].Trim();
                    if (string.IsNullOrEmpty(prefix))
                        continue;

                    for (int j = i + 1; j < input.Length; j++)
                    {
                        if (input[j].StartsWith(prefix + "."))
                            input[j] = string.Empty;
                    }
                }

                return input.Where(item => !string.IsNullOrEmpty(item)).ToList();
            }

            // Filtering runs before building, and it drops paths through null values. That is why
            // ExtendExpando can call GetType on every object it reaches.
            var validRequests = NormalizeToExpandoInput(requestedProperties).Where(request => PropertyPathExists(request, self));

            var expando = new ExpandoObject();
            foreach (var request in validRequests)
                BuildExpandoProperty(self, request, expando);

            // Returns null instead of an empty object when no requested path survived.
            if (((ICollection<KeyValuePair<string, object>>)expando).Count <= 0)
                return null;

            return expando;
        }

        internal static bool PropertyPathExists(string fullPropertyName, object obj)
        {
            var parts = fullPropertyName.Trim().Split('.');
            return parts.Length != 0 && PropertyChainExists(parts, obj);
        }

        internal static bool PropertyChainExists(IEnumerable<string> list, object obj)
        {
            // A null at any level makes the whole chain fail, so "A.B" fails when A is null.
            if (obj == null)
                return false;

            var reflectionType = ReflectionCache.Instance.GetReflectionType(obj.GetType(), null);
            var property = reflectionType?.Properties[list.First()];
            if (property == null)
                return false;

            return list.Count() <= 1 || PropertyChainExists(list.Skip(1), property.GetValue(obj));
        }
    }
}
