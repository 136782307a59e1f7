/*
 * Named attribute carrying a fixed string Value; name and value both default to empty.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class XmlStaticNode:XmlNamedAttribute
{
	public XmlStaticNode(string aName="",string aValue=""):base(aName)
	{
		Value=aValue;
	}

	public string Value { get; private set; }
}
