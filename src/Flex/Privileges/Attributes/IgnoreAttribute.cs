namespace Flex.Privileges.Attributes
{
 /// <summary>
 /// IgnoreAttribute will cause the UserRights tree logic to ignore the values when populating the tree.
 /// </summary>
 [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
 public class IgnoreAttribute : System.Attribute
 {
  /// <summary>
  /// Carries no data apart from an optional reason; it only marks the field.
  /// </summary>
  public IgnoreAttribute() { }
  public IgnoreAttribute(string reason)
  {
   Reason = reason;
  }
  public string Reason { get; set; }
 }
}
