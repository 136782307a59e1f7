/*
 * Class attribute giving a sequence kind and direction, alphabetical and ascending by default, and
 * whether properties without a sequence are included, true by default.
 */
using System;

namespace Flex.Xml;

	[AttributeUsage(AttributeTargets.Class)]
	public class XmlSequenceable : BaseXmlAttribute
	{
		public Sequence Sequence { get; private set; }
		public Order Order { get; private set; }
		public bool IncludeUnsequencedProperties { get; private set; }

		public XmlSequenceable(Sequence sequence = Sequence.Alphabetical, Order order = Order.Ascending, bool includeUnsequencedProperties = true)
		{
			this.Sequence = sequence;
			this.Order = order;
			this.IncludeUnsequencedProperties = includeUnsequencedProperties;
		}
	}
