/*
 * Property attribute that swaps a value for a default: Check returns Default when the value is
 * null or equals Matches, and otherwise returns the value itself.
 */
using System;

namespace Flex.Xml;

[AttributeUsage(AttributeTargets.Property, AllowMultiple = true, Inherited = true)]
public class XmlDefault:XmlNamedAttribute
{
	private object _default;

	public XmlDefault(object aDefault, object aMatches): base(string.Empty)
	{
		Default=aDefault;
		Matches=aMatches;
	}

	public XmlDefault(object aDefault): this(aDefault,null)
	{
	}

	public object Default
	{
		get { return _default;}
		// A null default is stored as an empty string, so Check never returns null.
		internal set { _default=value??string.Empty;}
	}

	public object Matches{get;internal set;}

	public object Check(object TargetObject)
	{
		if(TargetObject==null)
			return Default;

		if(Matches!=null && TargetObject.Equals(Matches))
			return Default;

		return TargetObject;
	}

}
