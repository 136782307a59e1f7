using System;
using System.Xml;

namespace PrilaRio.Xml
{
    /// <summary>
    /// Indicates the attribute type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
    public abstract class BaseXmlAttribute : Attribute
    {
    }
}
