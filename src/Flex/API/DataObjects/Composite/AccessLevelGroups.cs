namespace Flex.API.DataObjects.Composite
{
  /// <summary>
  /// 
  /// </summary>
  public class AccessLevelGroups
  {
    /// <summary>
    /// 
    /// </summary>
    public virtual int? UniqueKey { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual string Name { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual string Description { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? GroupType { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? RightsMask { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual int? SecurityLevel { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public virtual bool? CanAssign { get; set; }
  }
}
