/*
 * Abstract base that implements IXmlSerializable explicitly by forwarding each call to
 * Serialization, which the constructor sets to an XmlSerializableAggregateObject wrapping this
 * instance.
 */
using System.IO;
using System.Xml;

namespace Flex.Xml;

public abstract class XmlSerializableObject : IXmlSerializable
{
	#region Public Implementations

	#region Constructors
	public XmlSerializableObject()
	{
		Serialization = new XmlSerializableAggregateObject(this);
	}
	#endregion
	/// <summary>
	/// The setter is internal, so code in this assembly can swap the handler, and all eight
	/// forwarding methods follow the swap.
	/// </summary>
	[XmlSkip(false)]
	public IXmlSerializable Serialization { get; internal set; }
	#region Loaders
	/// <summary>
	/// These members are explicit implementations, so callers need an IXmlSerializable reference to
	/// reach them.
	/// </summary>
	void IXmlSerializable.LoadFromFile(string aFileName)
	{
		Serialization.LoadFromFile(aFileName);
	}

	void IXmlSerializable.LoadFromStream(Stream aStream)
	{
		Serialization.LoadFromStream(aStream);
	}

	void IXmlSerializable.LoadFromXml(XmlNode aXmlNode)
	{
		Serialization.LoadFromXml(aXmlNode);
	}

	void IXmlSerializable.LoadFromString(string value)
	{
		Serialization.LoadFromString(value);
	}
	#endregion

	#region Savers
	void IXmlSerializable.SaveToFile(string aFileName)
	{
		Serialization.SaveToFile(aFileName);
	}

	void IXmlSerializable.SaveToStream(Stream aStream)
	{
		Serialization.SaveToStream(aStream);
	}

	void IXmlSerializable.SaveToXml(XmlNode aXmlNode)
	{
		Serialization.SaveToXml(aXmlNode);
	}

	string IXmlSerializable.SaveToString()
	{
		return Serialization.SaveToString();
	}
	#endregion

	#endregion
}
