/*
 * Formats a precision access level as text of the form Site.Controller.D<level>
 * (Site.Controller.TS<days>), taking both numbers from bit fields packed inside the integer
 * AccessLevel.
 */
using AutoMapper;
using Flex.API.DataObjects.Composite;

namespace Flex.API.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// 
  /// </summary>
  public class CredentialAccessLevelAddressResolver : IValueResolver<InternalPrecisionCredentialAccessLevel, PrecisionCredentialAccessLevel, string>
  {
    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="destMember"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public string Resolve(InternalPrecisionCredentialAccessLevel source, PrecisionCredentialAccessLevel destination, string destMember, ResolutionContext context)
    {
      // Keeps bits 25 to 30, giving 0 to 63; for example, 0x04000040 gives 2.
      ushort dworAccLvl = (ushort)((source.AccessLevel & 0x7E000000) >> 25);
      // Keeps bits 5 to 16, giving 0 to 4095; 0x04000040 gives 0x40 >> 5 = 2.
      ushort wAccessDays = (ushort)((source.AccessLevel & 0x1ffe0) >> 5);
      return $"{source.Site}.{source.Controller}.D{dworAccLvl} ({source.Site}.{source.Controller}.TS{wAccessDays})";
    }
  }
}
