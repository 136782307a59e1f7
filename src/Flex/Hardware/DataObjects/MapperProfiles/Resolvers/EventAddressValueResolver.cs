using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// AutoMapper resolver for retrieving the hardware address for an event.
  /// </summary>
  public class EventAddressValueResolver : IValueResolver<Transaction, DataObjects.Event, string>
  {

    /// <summary>
    /// Resolves the Event Address.
    /// </summary>
    public string Resolve(Transaction source, DataObjects.Event destination, string destMember, ResolutionContext context)
    {
      // A stored hardware address string wins; the packed value is only formatted when the string
      // is null or empty.
      string outVal = source.HdwAddr;

      int packedAddress = (int)(source.PackedAddress ?? 0);

      // Decoding applies only to source system 0 with a non-extended packed address, so other
      // sources keep the stored string, possibly null.
      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress) && string.IsNullOrEmpty(outVal))
      {
        outVal = Flex.Common.PackedAddress.ToString(packedAddress);
      }

      return outVal;
    }

  }
}
