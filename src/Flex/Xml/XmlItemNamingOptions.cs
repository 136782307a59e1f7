namespace Flex.Xml;

/// <summary>
/// How list item nodes are named: after the item's class, or by XmlListObjectAttribute.CustomItemName.
/// </summary>
public enum XmlItemNamingOptions
{
	PreserveClassName,
	UseCustomName
}
