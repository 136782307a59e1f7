/*
 * Returns the first element of type T as a BaseXmlAttribute, or null.
 */
using System.Collections.Generic;
using System.Linq;

namespace Flex.Xml
{
    public static class ObjectArrayExtension
    {
        public static BaseXmlAttribute Select<T>(this IEnumerable<object> self)
        {
            return self.FirstOrDefault(q => q is T) as BaseXmlAttribute;
        }
    }
}
