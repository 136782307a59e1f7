/*
 * Turns a keycard's packed last-access address into display text made of the decoded address and
 * the description of the matching door. It returns null when no address is stored, when the
 * decoded hardware type is not a door type, or when no door matches the decoded site, SSP and SIO
 * numbers. The database context is fetched from the current request's services on each call.
 */
using System;
using System.Linq;
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;

namespace Flex.API.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// 
  /// </summary>
  public class LastAccessAddrResolver : IValueResolver<Keycard, Credential, string>
  {
    private readonly IHttpContextAccessor _contextAccessor;
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="contextAccessor"></param>
    public LastAccessAddrResolver(IHttpContextAccessor contextAccessor)
    {
      _contextAccessor = contextAccessor;
    }
    
    /// <summary>
    /// 
    /// </summary>
    /// <param name="source"></param>
    /// <param name="destination"></param>
    /// <param name="destMember"></param>
    /// <param name="context"></param>
    /// <returns></returns>
    public string Resolve(Keycard source, Credential destination, string destMember, ResolutionContext context)
    {
      // Without a stored address there is nothing to decode, so the destination member is left
      // null.
      if (!source.LastAccessAddr.HasValue)
      {
        return null;
      }

      // The context comes from the request's service provider, so this resolver only works while
      // an HTTP request is in progress.
      DraravanFusionModel fusion = _contextAccessor.HttpContext.RequestServices.GetService<DraravanFusionModel>();

      HardwareType hardwareType = HardwareType.HID;
      int siteNo = 0;
      int sspNo = 0;
      int sioNo = 0;
      int portNo = 0;

      // The HasValue check above makes the default of 0 unreachable.
      PackedAddress.Decode(source.LastAccessAddr.GetValueOrDefault(0), out hardwareType, out siteNo, out sspNo, out sioNo, out portNo);

      if (!PackedAddress.DoorTypes.Contains(hardwareType))
      {
        return null;
      }

      // The decoded SIO number is matched against the door's DoorID, and the port number is not
      // used in the lookup.
      Door lastAccessedDoor = fusion.Doors.FirstOrDefault(p => p.Site == siteNo && p.SSP == sspNo && p.DoorID == sioNo);
      if (lastAccessedDoor == null)
      {
        return null;
      }
      
      // The address text is produced from the original packed value, not rebuilt from the decoded
      // parts.
      return $"{PackedAddress.ToString(source.LastAccessAddr.Value)}: {lastAccessedDoor.Description}";
    }
  }
}
