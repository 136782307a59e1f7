/*
 * Named attribute with an IsReadOnly flag; the parameterless form uses an empty name and defaults
 * the flag to false.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class XmlSkip : XmlNamedAttribute
{
	public XmlSkip(bool isReadOnly=false): this(string.Empty, isReadOnly)
	{
	}
	
	public XmlSkip(string aName, bool isReadOnly = false) : base(aName)
	{
		IsReadOnly = isReadOnly;
	}

	public bool IsReadOnly { get; private set; }
}
