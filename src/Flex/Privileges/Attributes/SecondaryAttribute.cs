using System.Linq;
using Flex.Privileges.Extensions;

namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// Some UserRights are tied to other user rights. The SecondaryAttribute defines the location of another bit to use for these rights.
 /// </summary>
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
 public class SecondaryAttribute : System.Attribute
 {
  /// <summary>
  /// Copies the other right's bit position; if that right has no Offset attribute both stay 0, so
  /// bit 0 is read as the secondary bit.
  /// </summary>
  public SecondaryAttribute(UserRights right)
  {
   // If the right has no named field the attribute list is null and this line throws.
   var offset = right.GetAttributes<OffsetAttribute>().FirstOrDefault();
   if (offset != null)
   {
    Offset = offset.Offset;
    BitCount = offset.BitCount;
   }
  }
  public SecondaryAttribute(int offset, int bitCount)
  {
   Offset = offset;
   BitCount = bitCount;
  }
  public int Offset { get; set; }
  public int BitCount { get; set; }
 }
}
