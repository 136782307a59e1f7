using System.Reflection;

namespace Flex.Xml;

/// <summary>
/// Supplies and receives the values of the XML attributes declared through XmlDynamicAttribute.
/// The property is null when the attribute is declared on the class.
/// </summary>
public interface IXmlAttributeValueProvider
{
	string GetXmlAttributeValue(PropertyInfo property, string name);
	void SetXmlAttributeValue(string name, string value);
}
