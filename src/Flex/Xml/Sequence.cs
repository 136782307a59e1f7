namespace Flex.Xml;

/// <summary>
/// How XmlSequenceable orders the properties of a class: by name, or by XmlSequence.Order.
/// </summary>
public enum Sequence
{
	Alphabetical,
	Numberical
}
