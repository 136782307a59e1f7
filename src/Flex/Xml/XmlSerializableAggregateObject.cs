using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Flex.Xml;

/// <summary>
/// Holds the object to serialize and hands every load and save to a new AdvancedXmlSerializer, so
/// no serializer state carries over between calls.
/// </summary>
public class XmlSerializableAggregateObject : IXmlSerializable
{
	
	#region Public Implementations
	object Container { get; set; }
	#region Constructors
	public XmlSerializableAggregateObject(object container)
	{
		// A null container throws at once instead of failing on the first load or save.
		Container = container ?? throw new Exception("An aggregate object requires a container");
	}
	#endregion

	#region Loaders
	/// <summary>
	/// Loads data to container from xml passed in
	/// </summary>
	public void LoadFromXml(XmlNode xmlNode)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Deserialize(Container, xmlNode);
	}

	/// <summary>
	/// Loads data to container from xml contained in file (filename)
	/// </summary>
	public void LoadFromFile(string filename)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Deserialize(Container, filename);
	}

	/// <summary>
	/// Loads data to container from xml contained in stream
	/// </summary>
	public void LoadFromStream(Stream stream)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Deserialize(Container, stream);
	}

	/// <summary>
	/// Loads data to container from xml contained string
	/// </summary>
	public void LoadFromString(string value)
	{
		// The string is encoded with Encoding.Default before parsing; SaveToString reads back with
		// StreamReader's default UTF-8, so both encodings must agree for non-ASCII text to
		// round-trip.
		using (var ms = new MemoryStream(System.Text.Encoding.Default.GetBytes(value)))
		{
			this.LoadFromStream(ms);
		}
	}
	#endregion

	#region Savers
	/// <summary>
	/// Dumps the container into an xml node
	/// </summary>
	public void SaveToXml(XmlNode xmlNode)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Serialize(Container, xmlNode);
	}

	/// <summary>
	/// Dumps the container into a file
	/// </summary>
	public void SaveToFile(string filename)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Serialize(Container, filename);
	}

	/// <summary>
	/// Dumps the container into a stream
	/// </summary>
	public void SaveToStream(Stream stream)
	{
		var axs = new AdvancedXmlSerializer();

		axs.Serialize(Container, stream);
	}

	/// <summary>
	/// Dumps the container into a string
	/// </summary>
	public string SaveToString()
	{
		using (var ms = new MemoryStream())
		{
			this.SaveToStream(ms);

			// The stream is at its end after saving and must be rewound before reading.
			ms.Seek(0, SeekOrigin.Begin);

			using (var sr = new StreamReader(ms))
			{
				return sr.ReadToEnd();
			}
		}
	}
	#endregion

	#endregion
}
