namespace Flex.Xml;

/// <summary>
/// An attribute that AdvancedXmlSerializer writes as an XML attribute: Name="Value".
/// </summary>
public interface IXmlAttributeWithValue
{
	string Name { get; }
	string Value { get; }
}
