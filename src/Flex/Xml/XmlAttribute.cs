/*
 * Declares a fixed XML attribute, with a name and a value, that the serializer writes on the
 * element of the annotated class or property.
 */
using System;

namespace Flex.Xml
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public class XmlAttribute : XmlNamedAttribute, IXmlAttributeWithValue
    {
        /// <summary>
        /// Value stays null until it is set.
        /// </summary>
        public XmlAttribute(string aName)
            : base(aName)
        {
        }

        public XmlAttribute(string aName, string aValue)
            : this(aName)
        {
            Value = aValue;
        }

        public string Value
        {
            get;
            set;
        }
    }
}
