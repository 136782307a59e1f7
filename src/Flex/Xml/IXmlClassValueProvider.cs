namespace Flex.Xml;

/// <summary>
/// A class written as the text of a single node instead of as child nodes.
/// </summary>
public interface IXmlClassValueProvider
{
	string GetValue();
	void SetValue(string value);
}
