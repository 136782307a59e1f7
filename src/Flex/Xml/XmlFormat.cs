/*
 * Property attribute that names a method for turning a value into text and describes how text is
 * parsed back. Convert calls that method by reflection, passing Format as its only argument when
 * set. ConvertBack parses with DateTime for dates, or with the value type's own Parse or
 * ParseExact.
 */
using System;
using System.Reflection;
using System.Globalization;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Property,AllowMultiple = true, Inherited = true)]
public class XmlFormat:XmlNamedAttribute
{
	/// <summary>
	/// DeclaredOnly limits lookup to members declared on the value's exact runtime type, not
	/// inherited ones.
	/// </summary>
	readonly BindingFlags flags= BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.InvokeMethod;

	public XmlFormat(string aMethodName,string aFormat):base(aMethodName)
	{
		CultureInfo=CultureInfo.InvariantCulture;
		Format=aFormat;
	}

	public XmlFormat(string aMethodName,params string[] aFormats):base(aMethodName)
	{
		ParseExact=true;
		Formats=aFormats;
	}

	public string    Format {get;internal set;}
	public string[]  Formats {get;internal set;}
	public bool      ParseExact {get;internal set;}
	public CultureInfo CultureInfo {get;internal set;}

	public string Convert(object targetObject)
	{
		var type=targetObject.GetType();

		if(string.IsNullOrEmpty(Format))
			return (string)type.InvokeMember(Name,flags, null, targetObject, null);
		else
			return (string)type.InvokeMember(Name,flags, null, targetObject, new object[]{Format});
	}

	public object ConvertBack(object sourceObject,string nodeText,PropertyInfo prop)
	{
		// Empty or null text yields null rather than a parsed value.
		if(string.IsNullOrEmpty(nodeText))
			return null;

		var value=prop.GetValue(sourceObject,null);
		// The type comes from the property's current value, not from the declared property type.
		var type=value.GetType();

		if(type==typeof(DateTime))
		{
			if(ParseExact)
				return DateTime.ParseExact(nodeText,Formats,CultureInfo,DateTimeStyles.None);
			else
				return DateTime.Parse(nodeText);
		}
		else
		{
			if(ParseExact)
				return type.InvokeMember("ParseExact",flags,null,value, new object[]{nodeText,Formats,CultureInfo});
			else
				return type.InvokeMember("Parse",flags,null,value, new object[]{nodeText});
		}
	}
}
