/*
 * Exercises the Flex.Xml serializer through small model types. Their attributes rename elements,
 * map enum values to text, skip a property, and group a list under a node. Tests round-trip values
 * either through SaveToString and LoadFromString or through AdvancedXmlSerializer with an
 * XmlDocument. They check both the XML text and the reloaded copy.
 */
using System.Xml;
using Flex.Xml;
using Xunit;

namespace Flex.Tests;

public enum Kind { Demo, Permanent }

public class Address
{
	public string City { get; set; }
	public int Zip { get; set; }
}

[XmlRename("Holder")]
public class Holder : XmlSerializableObject
{
	public string Name { get; set; }
	public int Count { get; set; }
	public bool Active { get; set; }
	/// <summary>
	/// Pairs enum names with stored text, so Kind.Permanent is written as 1 under the renamed
	/// element Type, as the first test asserts.
	/// </summary>
	[XmlValueMap("Demo=0,Permanent=1")]
	[XmlRename("Type")]
	public Kind Kind { get; set; }
	/// <summary>
	/// The test sets this to "x" and expects no ReadOnly in the output.
	/// </summary>
	[XmlSkip(true)]
	public string ReadOnly { get; set; }
	public Address Address { get; set; } = new Address();
}

public class Box<T>
{
	public T Value { get; set; }
}

public class Line
{
	public string Text { get; set; }
}

[XmlListObject(typeof(Line), "Line")]
[XmlListOptions(XmlListGroupingOptions.GroupUnderNode, "Lines", XmlItemNamingOptions.UseCustomName, true)]
public class Lines : List<Line>
{
}

public class XmlSerializerTests
{
	[Fact]
	public void SaveAndLoad_RoundTripsRenamedMappedAndNestedValues_AndKeepsReadOnlySkipOut()
	{
		// Address = { ... } sets properties on the instance the property initializer already
		// created; no new Address is assigned.
		var source = new Holder { Name = "Acme", Count = 7, Active = true, Kind = Kind.Permanent, ReadOnly = "x", Address = { City = "Oslo", Zip = 150 } };

		string xml = ((IXmlSerializable)source).SaveToString();
		var copy = new Holder();
		((IXmlSerializable)copy).LoadFromString(xml);

		Assert.Contains("<Holder>", xml);
		Assert.Contains("<Type>1</Type>", xml);
		Assert.DoesNotContain("ReadOnly", xml);
		Assert.Equal(("Acme", 7, true, Kind.Permanent), (copy.Name, copy.Count, copy.Active, copy.Kind));
		Assert.Equal(("Oslo", 150), (copy.Address.City, copy.Address.Zip));
	}

	[Theory]
	[InlineData("0", false)]
	[InlineData("1", true)]
	[InlineData("N", true)]
	[InlineData("False", false)]
	[InlineData("true", true)]
	public void Load_ReadsBooleanText(string text, bool expected)
	{
		// Starting from the opposite value proves the load actually wrote the property, e.g. "N"
		// must turn false into true.
		var holder = new Holder { Active = !expected };
		((IXmlSerializable)holder).LoadFromString($"<Holder><Active>{text}</Active></Holder>");
		Assert.Equal(expected, holder.Active);
	}

	[Fact]
	public void List_RoundTripsUnderGroupingNodeWithIndexNumbers()
	{
		var serializer = new AdvancedXmlSerializer();
		var doc = new XmlDocument();
		serializer.Serialize(new Lines { new Line { Text = "a" }, new Line { Text = "b" } }, doc);

		var copy = new Lines();
		serializer.Deserialize(copy, doc);

		// The root and the grouping node are both named Lines. The second Line carries Num "1", so
		// numbering starts at 0.
		Assert.Equal("1", doc.SelectSingleNode("/Lines/Lines/Line[2]/@Num")?.Value);
		Assert.Equal(new[] { "a", "b" }, copy.Select(p => p.Text));
	}

	[Fact]
	public void Serialize_NamesGenericClassWithoutArity()
	{
		var doc = new XmlDocument();
		new AdvancedXmlSerializer().Serialize(new Box<int> { Value = 3 }, doc);
		// The CLR name of Box<int> is "Box`1"; the element name drops the "`1".
		Assert.Equal("Box", doc.DocumentElement.Name);
	}
}
