/*
 * Property attribute carrying an integer Order, fixed at construction.
 */
namespace Flex.Xml
{
	[System.AttributeUsage(System.AttributeTargets.Property, AllowMultiple = true)]
	public class XmlSequence : BaseXmlAttribute
	{
		public int Order { get; private set; }

		public XmlSequence(int order)
		{
			this.Order = order;
		}
	}
}
