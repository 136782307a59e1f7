namespace Flex.Xml;

/// <summary>
/// Direction of the XmlSequenceable property order.
/// </summary>
public enum Order
{
	Ascending,
	Descending
}
