/*
 * Component base class that implements IXmlSerializable by handing every load and save call to an
 * XmlSerializableAggregateObject built around this instance, so the component itself is what gets
 * read and written. The interface methods are explicit, so callers must go through an
 * IXmlSerializable reference.
 */
using System.ComponentModel;
using System.IO;
using System.Xml;

namespace Flex.Xml
{
	public class XmlSerializableComponent : BaseComponent, IXmlSerializable
	{
		readonly XmlSerializableAggregateObject _serialization;

		#region Public Implementations
		#region Constructors
		public XmlSerializableComponent() : base()
		{
			// Both constructors create the helper, passing this so the component becomes the
			// helper's container.
			_serialization = new XmlSerializableAggregateObject(this);
		}

		public XmlSerializableComponent(IContainer aContainer) : base(aContainer)
		{
			_serialization = new XmlSerializableAggregateObject(this);
		}
		#endregion

		#region Loaders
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

		/// <summary>
		/// Every forwarding method goes through this virtual property, so a subclass that overrides
		/// it redirects all eight load and save calls.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Browsable(false)]
		[XmlSkip(false)]
		public virtual IXmlSerializable Serialization => _serialization;
		#endregion
	}
}
