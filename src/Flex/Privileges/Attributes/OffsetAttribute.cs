namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// OffsetAttribute defines the start bit location and number of bits the enumerated value take up in the database.
 /// </summary>
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
 public class OffsetAttribute : System.Attribute
 {
  /// <summary>
  /// Offset is the first bit in the rights blob and bitCount is the width, so a field spans bits
  /// offset to offset plus bitCount minus 1.
  /// </summary>
  public OffsetAttribute(int offset, int bitCount)
  {
   Offset = offset;
   BitCount = bitCount;
  }
  public int Offset { get; set; }
  public int BitCount { get; set; }
 }
}
