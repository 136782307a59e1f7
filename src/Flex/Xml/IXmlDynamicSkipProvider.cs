using System.Reflection;

namespace Flex.Xml;

/// <summary>
/// Decides at save time whether an XmlDynamicSkip property (or, with a null property, the whole
/// object) is left out.
/// </summary>
public interface IXmlDynamicSkipProvider
{
	bool GetSkipValue(PropertyInfo property);
}
