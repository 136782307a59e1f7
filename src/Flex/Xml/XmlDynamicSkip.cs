/*
 * Named attribute whose Value asks the target object, cast to IXmlDynamicSkipProvider, whether a
 * given property is skipped; a null target throws.
 */
using System;
using System.Reflection;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
public class XmlDynamicSkip:XmlNamedAttribute
{
	public XmlDynamicSkip() : base(string.Empty)
	{
	}

	public bool Value(object targetObject, PropertyInfo targetProperty)

	{
		if (targetObject == null)
			throw new Exception("TargetObject is NULL");

		return ((IXmlDynamicSkipProvider)targetObject).GetSkipValue(targetProperty);
	}
}
