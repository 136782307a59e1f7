/*
 * Base attribute for those carrying a Name string; XmlFormat uses it as a method name.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class XmlNamedAttribute : BaseXmlAttribute
{
	public string Name { get; set; }
	public XmlNamedAttribute(string aName)
	{
		Name = aName;
	}

}
