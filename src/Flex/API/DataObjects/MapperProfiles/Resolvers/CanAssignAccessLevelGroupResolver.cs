using AutoMapper;
using Flex.EntityFrameworkCore;

namespace Flex.API.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// 
  /// </summary>
  public class CanAssignAccessLevelGroupResolver : IValueResolver<Group, AccessLevelGroup, bool>
  {
    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="destMember"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public bool Resolve(Group source, AccessLevelGroup destination, bool destMember, ResolutionContext context)
    {
      // Every group maps with CanAssign set to true; the source, destination and context are never
      // consulted.
      return true;
    }
  }
}
