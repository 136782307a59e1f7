/*
 * Common base for every attribute the serializer looks up by reflection.
 */
using System;

namespace Flex.Xml
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public abstract class BaseXmlAttribute : Attribute
    {
    }
}
