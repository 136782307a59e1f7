/*
 * Maps a transaction to the site number of the event's hardware by decoding the transaction's
 * packed address.
 */
using System.Collections.Concurrent;
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{
  /// <summary>
  /// AutoMapper resolver for retrieving the hardware site number.
  /// </summary>
  public class EventSiteValueResolver : IValueResolver<Transaction, DataObjects.Event, int>
  {

    /// <summary>
    /// Resolves the Event Site.
    /// </summary>
    public int Resolve(Transaction source, DataObjects.Event destination, int destMember, ResolutionContext context)
    {
      // A null PackedAddress is taken as 0 and still goes through the guard below rather than
      // being skipped.
      int packedAddress = (int)(source.PackedAddress ?? 0);

      HardwareType hwType = HardwareType.None;

      int site = 0;
      int ctrlr = 0;
      int subCtrlr = 0;
      int point = 0;

      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress))
      {
        Flex.Common.PackedAddress.Decode(packedAddress, out hwType, out site, out ctrlr, out subCtrlr, out point);
      }

      // Site is 0 whenever the guard fails, the same default the other event resolvers use.
      return site;
    }

  }
}
