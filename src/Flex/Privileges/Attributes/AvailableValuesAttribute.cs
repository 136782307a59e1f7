/*
 * Attaches a fixed list of display strings to an enum field; the indexer returns "*Unknown*" for
 * any index at or past the list's end.
 */
namespace Flex.Privileges.Attributes
{
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
 public class AvailableValuesAttribute : System.Attribute
 {
  public AvailableValuesAttribute(params string[] values)
  {
   Values = values;
  }
  public string[] Values { get; }
  public string this[int index]
  {
   get
   {
    if (index >= Values.Length)
    {
     return "*Unknown*";
    }
    return Values[index];
   }
  }
 }
}
