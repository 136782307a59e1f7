/*
 * Property attribute mapping property values to XML values and back, built from pairs split by
 * StringUtils.SplitNameValueString and kept in two NameValueCollection lookups.
 */
using System;
using System.Collections.Specialized;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
public class XmlValueMapAttribute : BaseXmlAttribute
{
	/// <summary>
	/// A single string is split on commas, so one argument can list several pairs.
	/// </summary>
	public XmlValueMapAttribute(string valueMappingString)
		: this(valueMappingString.Split(','))
	{
	}

	private readonly NameValueCollection _valuesToXml = new NameValueCollection();
	private readonly NameValueCollection _valuesFromXml = new NameValueCollection();

	public XmlValueMapAttribute(params string[] valueMappingString)
	{
		foreach (string s in valueMappingString)
		{
			String propValue;
			String xmlValue;

			StringUtils.SplitNameValueString(s, out propValue, out xmlValue);

			_valuesToXml.Add(propValue, xmlValue);
			_valuesFromXml.Add(xmlValue, propValue);
		}
	}

	/// <summary>
	/// Unknown keys return null; a key added twice returns its values joined by commas, as
	/// NameValueCollection does.
	/// </summary>
	public string MapToXml(string aValue)
	{
		return _valuesToXml[aValue];
	}

	public string MapFromXml(string anXmlValue)
	{
		return _valuesFromXml[anXmlValue];
	}



	public String ValueList { get; set; }

	public String XmlValueList { get; set; }
}
