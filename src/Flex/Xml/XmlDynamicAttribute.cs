/*
 * Named attribute whose Value is computed on each read by asking TargetObject, cast to
 * IXmlAttributeValueProvider, for the value of TargetProperty under this Name; assigning Value
 * does nothing.
 */
using System;
using System.Reflection;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class XmlDynamicAttribute:XmlNamedAttribute, IXmlAttributeWithValue
{
	public XmlDynamicAttribute(string aName):base(aName)
	{
	}

	public string Value
	{
		get
		{
			if(TargetObject==null)
				throw new Exception("TargetObject is NULL");

			return ((IXmlAttributeValueProvider)TargetObject).GetXmlAttributeValue(this.TargetProperty,this.Name);

		}
		set
		{
		}
	}

	public object TargetObject {get;set;}
	public PropertyInfo TargetProperty {get;set;}
}
