/*
 * Named attribute that adds nothing beyond the Name passed to its base.
 */
using System;

namespace Flex.Xml
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Property, AllowMultiple = true)]
	public class XmlRename : XmlNamedAttribute
	{
		public XmlRename(string aName) : base(aName)
		{
		}
	}
}
