using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.Composite
{
  /// <summary>
  /// 
  /// </summary>
  public class CardholderGroup
  {
    /// <summary>
    /// 
    /// </summary>
    public Group Group { get; set; }
    /// <summary>
    /// 
    /// </summary>
    public int Count { get; set; }
  }
}
