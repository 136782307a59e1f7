/*
 * Maps a transaction to the sub-controller number of the event's hardware, decoding the packed
 * address under the same guard as the other event resolvers.
 */
using AutoMapper;
using Flex.Common;
using Flex.EntityFrameworkCore;

namespace Flex.Hardware.DataObjects.MapperProfiles.Resolvers
{

  /// <summary>
  /// AutoMapper resolver for retreiving the sub-controller number.
  /// </summary>
  public class EventSubControllerValueResolver : IValueResolver<Transaction, DataObjects.Event, int>
  {

    /// <summary>
    /// Resolves the Event Sub-Controller number.
    /// </summary>
    public int Resolve(Transaction source, DataObjects.Event destination, int destMember, ResolutionContext context)
    {
      int packedAddress = (int)(source.PackedAddress ?? 0);

      HardwareType hwType = HardwareType.None;

      int site = 0;
      int ctrlr = 0;
      int subCtrlr = 0;
      int point = 0;

      if (source.SrcSystem == 0 && !Flex.Common.PackedAddress.IsExtended(packedAddress))
      {
        // Decode must assign all five out values from the one packed value; only subCtrlr is kept
        // and the rest are discarded.
        Flex.Common.PackedAddress.Decode(packedAddress, out hwType, out site, out ctrlr, out subCtrlr, out point);
      }

      // This is 0 when SrcSystem is not 0 or the address is extended.
      return subCtrlr;
    }

  }
}
