namespace Flex.Xml;

/// <summary>
/// Where list items are written: straight under the list's own node, or under a child node named
/// by XmlListOptionsAttribute.GroupingNodeName.
/// </summary>
public enum XmlListGroupingOptions
{
	GroupUnderRoot,
	GroupUnderNode
}
