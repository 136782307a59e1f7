namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// HideIfDefault will hide any UserRight if it's value is set to false;  
 /// </summary>
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
 public class HideIfDefaultAttribute : System.Attribute
 {
  /// <summary>
  /// Carries no data apart from an optional reason; it only marks the field.
  /// </summary>
  public HideIfDefaultAttribute() { }
  public HideIfDefaultAttribute(string reason)
  {
   Reason = reason;
  }
  public string Reason { get; set; }
 }
}
