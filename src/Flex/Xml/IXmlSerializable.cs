using System.IO;
using System.Xml;

namespace Flex.Xml;

/// <summary>
/// Loads an object from XML and saves it to XML (node, file, stream or string). Implemented by
/// XmlSerializableAggregateObject, which does the work through AdvancedXmlSerializer, and by the
/// base classes that hand every call on to such an aggregate.
/// </summary>
public interface IXmlSerializable
{
	void LoadFromXml(XmlNode xmlNode);
	void LoadFromFile(string filename);
	void LoadFromStream(Stream stream);
	void LoadFromString(string value);

	void SaveToXml(XmlNode xmlNode);
	void SaveToFile(string filename);
	void SaveToStream(Stream stream);
	string SaveToString();
}
