/*
 * Attribute recording the item type of a list, with an optional custom item name that defaults to
 * an empty string.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
public class XmlListObjectAttribute : BaseXmlAttribute
{
	public Type ItemType { get; internal set; }

	public string CustomItemName { get; internal set; }


	public XmlListObjectAttribute(Type ItemType, string CustomItemName)
	{
		this.ItemType = ItemType;
		this.CustomItemName = CustomItemName;
	}

	public XmlListObjectAttribute(Type ItemType)
		: this(ItemType, string.Empty)
	{
	}
}
