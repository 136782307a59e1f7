/*
 * Attribute holding list output options: how items are grouped, the grouping node name, how items
 * are named, and whether an index number is added; only one may be applied per target.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = false, Inherited = true)]
public class XmlListOptionsAttribute : BaseXmlAttribute
{
	public XmlListGroupingOptions GroupingOption { get; internal set; }

	public string GroupingNodeName { get; internal set; }

	public XmlItemNamingOptions ItemNamingOption { get; internal set; }

	public bool AddItemIndexNumber { get; internal set; }

	public XmlListOptionsAttribute(XmlListGroupingOptions GroupingOptions, string GroupingName, XmlItemNamingOptions ItemNamingOption, bool AddItemIndexNumber)
	{
		this.GroupingOption = GroupingOptions;
		this.GroupingNodeName = GroupingName;
		this.ItemNamingOption = ItemNamingOption;
		this.AddItemIndexNumber = AddItemIndexNumber;
	}

	/// <summary>
	/// Defaults: group under root in a node named Items, keep class names, no index numbers.
	/// </summary>
	public XmlListOptionsAttribute()
		: this(XmlListGroupingOptions.GroupUnderRoot, "Items", XmlItemNamingOptions.PreserveClassName, false)
	{
	}
}
